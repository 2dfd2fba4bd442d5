/*
 * Runs the local player's side of an online match over Photon. It extends the local client
 * controller so that turn changes, card plays, targeted skills, bout ends and game ends are also
 * sent to the other client as Photon events with Hashtable payloads. Init must run first: it finds
 * the OnlinePhoton component, subscribes to its disconnect and turn-ready events, closes the room
 * and opens a match log, and Destroy undoes this. A rival-timeout timer starts when the local turn
 * ends and stops when a local turn begins or the game ends. Card plays go from OnDragEnd through
 * ProcessDragEndMovements, which caches the played card so PlayTargetedCard can later send the
 * chosen target.
 */
using welvalin.core;
using welvalin.util;
using ExitGames.Client.Photon;
using obsaren.board.client;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace obsaren.game
{
    public class ClientControllerLocalOnline : ClientControllerLocal
    {
        /// <summary>
        /// Id returned by Core.instance.timer for the pending rival timeout. It is passed to
        /// StopTimerWithID on every start and stop, and reset to 0 once that timer fires.
        /// </summary>
        private uint timerLeftRivalRoundId;
        /// <summary>
        /// Rival timeout length in seconds. Init reads it from AppLauncher, and every
        /// StartTimerForRivalTimeout call uses it.
        /// </summary>
        private int timePerTurnRivalSeconds;
        /// <summary>
        /// True from a drag-end that plays a card with a targeting skill until PlayTargetedCard
        /// sends its target. OnTimerEnd also clears it.
        /// </summary>
        private bool _foundSkillwithTarget;

        /// <summary>
        /// Photon wrapper found in the scene by Init. Every send method goes through it, and
        /// Destroy nulls it after unsubscribing.
        /// </summary>
        private OnlinePhoton photon;
        /// <summary>
        /// Last card play built by ProcessDragEndMovements. PlayTargetedCard reads its card to
        /// build the targeted-skill instruction, so it must be set before that call.
        /// </summary>
        private CardPlayedInstruction cardPlayed;

        /// <summary>
        /// Does no setup; the Photon link, timer length and log file are all set in Init.
        /// </summary>
        public ClientControllerLocalOnline()
        {
        }

        /// <summary>
        /// Tells callers whether the current card play still waits for a target. That is the case
        /// when its play was sent without a skill instruction and PlayTargetedCard has not yet run.
        /// </summary>
        public bool CheckSendInstructionDelayed()
        {
            return _foundSkillwithTarget;
        }

        /// <summary>
        /// Runs base setup first, so client and board state exist before any network message goes
        /// out.
        /// </summary>
        public override void Init(ClientGame client, bool islocal, DeckData decklocal, DeckData deckrival)
        {
            base.Init(client, islocal, decklocal, deckrival);

            // FindObjectOfType returns the first active OnlinePhoton in the scene. The lines below
            // dereference it, so one must exist when Init runs.
            photon = UnityEngine.Object.FindObjectOfType(typeof(OnlinePhoton)) as OnlinePhoton;
            // These subscriptions pair with the removals in Destroy. A rival disconnect and a
            // local network error each end the game, with opposite forced winners.
            photon.OnDisconnected += OnDisconnected;
            photon.OnDisconnectedByNetWorkError += OnDisconnectedByNetworkerror;
            photon.OnTurnReady += OnChangeTurnSyncedPhoton;

            // Closing the Photon room stops more players from joining once the match has started.
            PhotonNetwork.room.IsOpen = false;
            timePerTurnRivalSeconds = Singleton<AppLauncher>.instance.TimeperTurnRivalSeconds;

            // The init sync goes out only after the event handlers are attached.
            SyncInitGame();

            //create log for ONLINE

            string time = DateTime.Now.ToShortTimeString();
            // Example: a short time of "3:45 PM" becomes "3:45PM" here and "3_45PM" on the next
            // line, giving a log named ONLINE_MATCH3_45PM. The exact text depends on the current
            // culture's short time format.
            string removeSpaces = time.Replace(" ", string.Empty);
            string fileNameWithTime = removeSpaces.Replace(":", "_");

            LogGenerator.CreateLogFile("ONLINE_MATCH" + fileNameWithTime);
        }

        /// <summary>
        /// Tears down in reverse of Init. It closes the log and cancels any rival timeout so its
        /// callback cannot run against this controller, then releases Photon.
        /// </summary>
        public override void Destroy()
        {
            LogGenerator.CloseLogFile();

            StopTimerForRivalTimeout();

            if (photon != null)
            {
                photon.Destroy();
                // Handlers are removed so later events raised by this OnlinePhoton no longer call
                // into this controller.
                photon.OnDisconnected -= OnDisconnected;
                photon.OnDisconnectedByNetWorkError -= OnDisconnectedByNetworkerror;
                photon.OnTurnReady -= OnChangeTurnSyncedPhoton;
            }

            photon = null;
        }

        /// <summary>
        /// Marks the client not busy before the base turn logic runs. It then stops the rival
        /// timeout, because the rival's turn is over once a local turn begins.
        /// </summary>
        public override void OnTurnBegin()
        {
            LogGenerator.Log("CLIENTLOCALONLINE On turn begin " + Time.timeSinceLevelLoad);

            client.SetClientToNotBusy();
            base.OnTurnBegin();

            StopTimerForRivalTimeout();
        }

        /// <summary>
        /// After the base turn end, this starts the rival timeout, so a rival that never answers is
        /// reported through RivalTimeoutCallback.
        /// </summary>
        public override void OnTurnEnd()
        {
            LogGenerator.Log("CLIENTLOCALONLINE On turn end " + Time.timeSinceLevelLoad);
            base.OnTurnEnd();
            StartTimerForRivalTimeout();
        }

        /// <summary>
        /// Sends a SYNC_TURNS broadcast instead of calling the base turn change. Turn processing is
        /// done in OnChangeTurnSyncedPhoton, which runs on OnlinePhoton's OnTurnReady event.
        /// </summary>
        public override void OnChangeTurn()
        {
            LogGenerator.Log("CLIENTLOCALONLINE On change turn to send sync " + Time.timeSinceLevelLoad);
            SyncTurn();
        }

        /// <summary>
        /// Sends ENDBOUT to the rival instead of running base bout-end logic.
        /// </summary>
        public override void OnEndBout()
        {
            LogGenerator.Log("CLIENTLOCALONLINE On end bout " + Time.timeSinceLevelLoad);
            SendEndBout();
        }

        /// <summary>
        /// Does what OnTurnEnd does without its log line (base turn end, then the rival timeout),
        /// then sends ENDBOUT through OnEndBout.
        /// </summary>
        public override void OnPassBout()
        {
            LogGenerator.Log("CLIENTLOCALONLINE On pass bout " + Time.timeSinceLevelLoad);

            base.OnTurnEnd(); 

            StartTimerForRivalTimeout();

            OnEndBout();
        }

        /// <summary>
        /// Stops the rival timeout after the base game end, so no disconnect is reported once the
        /// match is over.
        /// </summary>
        public override void OnGameEnd()
        {
            base.OnGameEnd();
            StopTimerForRivalTimeout();
        }

        /// <summary>
        /// Handler for OnlinePhoton.OnTurnReady, branching on GetWhoOnline. Values 1 and 2 run the
        /// same checks and any other value does nothing. On the local turn, work starts only once
        /// LOCAL_PLAYED_CARD is set: if more cards can be played, the board processes end of turn
        /// and then calls OnTurnBegin; otherwise the turn ends and the board changes turn. On the
        /// rival turn, a passed bout only runs OnTurnEnd, and CheckIfUserOrRivalPassed being true
        /// processes end of turn with no callback. The remaining rival cases mirror the local ones.
        /// </summary>
        private void OnChangeTurnSyncedPhoton()
        {
            LogGenerator.Log("CLIENTLOCALONLINE, OnChangeTurnSyncedPhoton " + Time.timeSinceLevelLoad);

            // Both values lead into the same checks; the two blocks differ only in their log text.
            if (photon.GetWhoOnline() == 1) //Photon matches with local player
            {
                if (LogicController.CheckForLocalTurn() == true) //IS local turn => this is for SYNC
                {
                    
                    // With no local card played, the handler changes nothing and waits for the
                    // local player to act.
                    if (Globals.CheckForValue(E_GlobalsToCheck.LOCAL_PLAYED_CARD) == true) //if card played, start EOT, else local didn't play and we want to wait his answer
                    {
                        LogGenerator.Log("CLIENTLOCALONLINE OnChangeTurnSyncedPhoton played his card local is local turn  who online 1 " + Time.timeSinceLevelLoad);

                        //local player played a card and should have passed the turn => but he didn't click to pass turn => PROCESS EOT

                        if (LogicController.CheckIfCanPlayMoreCards(true) == true)
                        {
                            //Process EOT, check for forced card plays, ON FORCED END BOUT => OnChangeTurn
                            LogGenerator.Log("CLIENTLOCALONLINE OnChangeTurnSyncedPhoton CAN play more cards local, PROCESS EOT  who online 1 " + Time.timeSinceLevelLoad);
                            // OnTurnBegin is the completion callback, so it runs, and stops the
                            // rival timeout, after the board finishes end-of-turn processing.
                            client.ProcessBoardTurnEnd(OnTurnBegin);
                        }
                        else
                        {
                            LogGenerator.Log("CLIENTLOCALONLINE OnChangeTurnSyncedPhoton CAN'T play more cards local who online 1 , ChangeTurn " + Time.timeSinceLevelLoad);

                            // OnTurnEnd runs before BoardTurnEnd, so the rival timeout is already
                            // running when the board hands the turn over.
                            OnTurnEnd();
                            client.BoardTurnEnd();
                        }
                    }
                    else
                    {
                        LogGenerator.Log("CLIENTLOCALONLINE OnChangeTurnSyncedPhoton card was not played, but no more code to execute, who online 1 " + Time.timeSinceLevelLoad);
                    }
                }
                else //pass turn to the other player and wait for the his answer
                {                
                    LogGenerator.Log("CLIENTLOCALONLINE OnChangeTurnSyncedPhoton it's RIVAL TURN and I'm who online 1, LET'S CHECK " + Time.timeSinceLevelLoad);

                    // Checked first: when the rival has passed the bout, only OnTurnEnd runs and
                    // the board is not asked to change turn.
                    if (Globals.CheckForValue(E_GlobalsToCheck.RIVAL_PASSED_BOUT) == true)
                    {
                        LogGenerator.Log("CLIENTLOCALONLINE OnChangeTurnSyncedPhoton, RIVAL PASSED, RIVAL TURN who online 1 " + Time.timeSinceLevelLoad);
                        OnTurnEnd();
                    }
                    else if (LogicController.CheckIfUserOrRivalPassed() == true) //in this method, check if rival surrendered the game
                    {                           
                        LogGenerator.Log("CLIENTLOCALONLINE OnChangeTurnSyncedPhoton CheckIfUserOrRivalPassed() is true, RIVAL TURN who online 1 " + Time.timeSinceLevelLoad);
                        // Passing false and a null callback means OnTurnBegin is not chained here,
                        // unlike the other end-of-turn calls.
                        client.ProcessBoardTurnEnd(false, null);
                    }
                    else if (LogicController.CheckIfCanPlayMoreCards(true) == true)
                    {
                        LogGenerator.Log("CLIENTLOCALONLINE OnChangeTurnSyncedPhoton CAN play more cards RIVAL TURN  PROCESS EOT who online 1 " + Time.timeSinceLevelLoad);

                        //Process EOT, check for forced card plays, ON FORCED END BOUT => OnChangeTurn
                        client.ProcessBoardTurnEnd(OnTurnBegin);
                    }
                    else
                    {

                        LogGenerator.Log("CLIENTLOCALONLINE OnChangeTurnSyncedPhoton CAN'T play more cards RIVAL TURN, ChangeTurn who online 1 " + Time.timeSinceLevelLoad);

                        OnTurnEnd();
                        client.BoardTurnEnd();
                    }
                }

            }
            else if (photon.GetWhoOnline() == 2) //Photon matches with rival player
            {
                // Same checks as the branch for value 1.
                if (LogicController.CheckForLocalTurn() == true) //IS local turn
                {
                    if (Globals.CheckForValue(E_GlobalsToCheck.LOCAL_PLAYED_CARD) == true) //if card played, start EOT, else local didn't play and we want to wait his response
                    {
                        LogGenerator.Log("CLIENTLOCALONLINE OnChangeTurnSyncedPhoton played his card local  who online 2 " + Time.timeSinceLevelLoad);
                        if (LogicController.CheckIfCanPlayMoreCards(true) == true)
                        {
                            //Process EOT, check for forced card plays, ON FORCED END BOUT => OnChangeTurn
                            LogGenerator.Log("CLIENTLOCALONLINE OnChangeTurnSyncedPhoton CAN play more cards local turn  PROCESS EOT  who online 2 " + Time.timeSinceLevelLoad);
                            client.ProcessBoardTurnEnd(OnTurnBegin);
                        }                        
                        else
                        {
                            LogGenerator.Log("CLIENTLOCALONLINE OnChangeTurnSyncedPhoton is local turn, but I'm rival and cannot play more cards  who online 2, CHANGE TURN " + Time.timeSinceLevelLoad);
                            OnTurnEnd();
                            client.BoardTurnEnd();
                        }
                    }
                    else
                    {
                        LogGenerator.Log("CLIENTLOCALONLINE OnChangeTurnSyncedPhoton my local card was NOT played yet  is local turn  who online 2 " + Time.timeSinceLevelLoad);
                    }
                }
                else
                {
               
                    LogGenerator.Log("CLIENTLOCALONLINE OnChangeTurnSyncedPhoton it's rival turn and I'm who online 2, LET'S CHECK " + Time.timeSinceLevelLoad);


                    if (Globals.CheckForValue(E_GlobalsToCheck.RIVAL_PASSED_BOUT) == true)
                    {
                        LogGenerator.Log("CLIENTLOCALONLINE OnChangeTurnSyncedPhoton, RIVAL PASSED, rival turn who online 2 " + Time.timeSinceLevelLoad);
                        OnTurnEnd();
                    }
                    else if (LogicController.CheckIfUserOrRivalPassed() == true)
                    {
                        LogGenerator.Log("CLIENTLOCALONLINE OnChangeTurnSyncedPhoton CheckIfUserOrRivalPassed() is true, rival turn who online 2 " + Time.timeSinceLevelLoad);
                        // As in the value-1 branch, no callback is chained after this end-of-turn
                        // processing.
                        client.ProcessBoardTurnEnd(false, null); //Finish round or whatever with rival who passed
                    }
                    else if (LogicController.CheckIfCanPlayMoreCards(true) == true)
                    {
                        LogGenerator.Log("CLIENTLOCALONLINE OnChangeTurnSyncedPhoton  CAN play more cards rival turn  PROCESS EOT  who online 1 " + Time.timeSinceLevelLoad);

                        client.ProcessBoardTurnEnd(OnTurnBegin);
                    }
                    else //I want to pass and I cannot play more, change turn
                    {
                        LogGenerator.Log("CLIENTLOCALONLINE OnChangeTurnSyncedPhoton CAN'T play more cards rival turn, ChangeTurn who online 2 " + Time.timeSinceLevelLoad);
                        OnTurnEnd();
                        client.BoardTurnEnd();
                    }
                }

            }

        }

        /// <summary>
        /// The rival timeout stops before END_GAME is sent, and the interaction state is set to
        /// END_GAME last.
        /// </summary>
        public override void OnFinishGame(EndGameInstruction instruction)
        {
            LogGenerator.Log("CLIENTLOCALONLINE On finish game " + Time.timeSinceLevelLoad);

            StopTimerForRivalTimeout();

            SendEndGame(instruction);

            _interactionState = E_InteractionState.END_GAME;
        }

        /// <summary>
        /// Runs when the local turn timer expires. It marks the timeout, tells the board, undoes
        /// any half-finished card interaction and clears a pending target wait. It then ends the
        /// turn and bout as if the player had passed. OnTurnEnd starts a fresh rival timeout after
        /// the stop here, so the rival gets its full time.
        /// </summary>
        public override void OnTimerEnd()
        {
            _timeOut = true;

            StopTimerForRivalTimeout();

            client.BoardTimerEnded();

            // With no interaction in progress there is nothing to put back.
            if (_interactionState != E_InteractionState.NONE)
            {
                LogGenerator.Log("CLIENTLOCALONLINE OnTimerEnd TimerEnd different than none " + Time.timeSinceLevelLoad);

                // A state other than NONE with no selected card leaves the state unchanged.
                if (selectedCard != null)
                {
                    LogGenerator.Log("CLIENTLOCALONLINE OnTimerEnd TimerEnd card is not null " + Time.timeSinceLevelLoad);

                    selectedCard.HideCardSelected();
                    selectedCard.DisableColliderForDrag();

                    // A card that is being dragged or dropped is put back; a card that is only
                    // selected loses its selection too.
                    if (_interactionState == E_InteractionState.DRAGGING_CARD || _interactionState == E_InteractionState.DRAG_END_CARD)
                    {
                        _interactionState = E_InteractionState.NONE;

                        // Clearing move drops the play being built, and the empty card left in the
                        // local field row is removed before the card returns.
                        move = null;

                        LogicController.RemoveEmptyCard(E_Row.LOCAL_FIELD);

                        if (selectedCard.GetCardType() == E_CardType.HERO)
                        {
                            selectedCard.SetBackToInitPositionHero();
                        }
                        else
                        {
                            selectedCard.SetBackToInitPosition();
                        }
                        
                        GameFXController.Instance.HideFXPredictor("PredictorFX");
                    }
                    else if (_interactionState == E_InteractionState.SELECTED_CARD)
                    {
                        _interactionState = E_InteractionState.NONE;
                    }
                }
            }

            // Cleared so CheckSendInstructionDelayed no longer reports a pending target after the
            // timeout.
            _foundSkillwithTarget = false;
            
            // OnTurnEnd comes before OnEndBout, so the rival timeout is running when ENDBOUT is
            // sent; BoardEndBoutFromtimeout is called last.
            OnTurnEnd();

            OnEndBout();

            client.BoardEndBoutFromtimeout();
        }
        
        /// <summary>
        /// Decides what a finished drag does. Only local cards dragged from LOCAL_HAND or HERO are
        /// handled; any other drag just hides the predictor FX at the end. If a ray from the mouse
        /// hits layerFieldCollider within 100 units, the play is cancelled and the card goes back.
        /// Otherwise spells and heroes are played at position 0, other cards are inserted at a
        /// computed slot when the row has space, and a full row sends the card back.
        /// </summary>
        protected override void OnDragEnd(CardController card)
        {
            //hide quick border color on cards
            card.HideCardSelected();

            if ((card.GetRow() == E_Row.LOCAL_HAND || card.GetRow() == E_Row.HERO))
            {
                if (card.who == E_CardWho.LOCAL)
                {
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition); //Raycast into the world
                    RaycastHit hit = new RaycastHit();

                    if (Physics.Raycast(ray, out hit, 100.0f, layerFieldCollider)) //I want to use raycast instead of collision, because collisions are for the initial TOUCH
                    {
                        Transform objectHit = hit.transform;
                        // Cancel path: the empty card is removed from the target row and the row
                        // is re-sorted before the card returns to its start position.
                        LogicController.RemoveEmptyCard(card.GetRowPlacement());

                        card.DisableColliderForDrag();

                        LogicController.SortRowAnimated(card.GetRowPlacement(), null);

                        move = null;

                        if (card.GetCardType() == E_CardType.HERO)
                        {
                            card.SetBackToInitPositionHero();
                        }
                        else
                        {
                            card.SetBackToInitPosition();
                        }
                        
                        GameFXController.Instance.HideFXPredictor("PredictorFX");
                    }
                    else 
                    {
                        LogicController.RemoveEmptyCard(card.GetRowPlacement());

                        card.DisableColliderForDrag();

                        // Spell plays skip the free-space check.
                        if (card.CheckIsSpell())
                        {
                            move = null;

                            // Position 0 is recorded for the cached play and the message.
                            // ProcessDragEndMovements sends the play before
                            // LocalMovementToPlaySpellCard moves the card and hands move to the
                            // client.
                            move = CreateInstructionForPlayingHeroOrSpellCard(card);
                            card.PlaySoundDrop();

                            positionIdCurrentCard = 0;

                            // The innermost callback reads the move field when it runs, not the
                            // value it has at this point.
                            ProcessDragEndMovements(() =>
                            {
                                LocalMovementToPlaySpellCard(move, () =>
                                {
                                    client.InstructionToProcess(move, isLocal);
                                });
                            });
                        }
                        else if (card.GetCardType() == E_CardType.HERO)
                        {
                            // A hero played here goes through ProcessDragEndMovements, which caches
                            // cardPlayed and sends the play to the rival at position 0.
                            move = CreateInstructionForPlayingHeroOrSpellCard(card);

                            positionIdCurrentCard = 0;
                            // The hero flag is set before the play is sent to the rival.
                            _heroUsed = true;

                            ProcessDragEndMovements(() =>
                            {
                                LocalMovementToPlayHeroCard(move, () =>
                                {
                                    client.InstructionToProcess(move, isLocal);
                                });
                            });
                        }
                        else if (LogicController.CheckFreeSpaceInRow(card.GetRowPlacement()) == true)
                        {
                            // Finds which slot in the destination row the dragged card sits over.
                            int currentPositionId = LogicController.GetCurrentCardPositionID(card.GetRowPlacement());
                            // Input controls are turned off before the play is sent;
                            // ProcessDragEndMovements turns them off again.
                            _enableControls = false;

                            //Check if the card was dragged in an empty space, this is for inserting on the left by drag
                            if (currentPositionId == -1)
                            {
                                // Example: over empty space in a row holding 3 cards, a drop right
                                // of the centre point plays at position 3 (the end), and a drop
                                // left of it plays at 0.
                                if (LogicController.CheckIfCardPositionIsAtTheRightOfCenterPoint(card) == true)
                                {
                                    move = CreateInstructionForPlayingCard(card, LogicController.GetNumberOfCardsOnRow(card.GetRowPlacement())); //insert to the right (auto position -> end of list)
                                    positionIdCurrentCard = LogicController.GetNumberOfCardsOnRow(card.GetRowPlacement());
                                }
                                else
                                {
                                    move = CreateInstructionForPlayingCard(card, 0); //left insertion
                                    positionIdCurrentCard = 0;
                                }
                            }
                            else
                            {
                                // Otherwise the card takes the slot it was dropped over, and
                                // positionIdCurrentCard mirrors it for the message sent to the
                                // rival.
                                move = CreateInstructionForPlayingCard(card, currentPositionId); 
                                positionIdCurrentCard = currentPositionId;

                            }

                            if (card.GetCardType() == E_CardType.HERO)
                            {
                                _heroUsed = true;

                                ProcessDragEndMovements(() =>
                                {
                                    LocalMovementToPlayHeroCard(move, () =>
                                    {
                                        client.InstructionToProcess(move, isLocal);
                                    });
                                });
                            }
                            else
                            {
                                ProcessDragEndMovements(() =>
                                {
                                    LocalMovementToPlayCard(move, () =>
                                    {
                                        client.InstructionToProcess(move, isLocal);
                                    });
                                });
                            }
                        }
                        else
                        {
                            //no space available, pos is invalid
                            LogicController.SortRowAnimated(card.GetRowPlacement(), null);

                            // Full-row path: nothing is sent, and the pending move is dropped.
                            move = null;

                            if (card.GetCardType() == E_CardType.HERO)
                            {
                                card.SetBackToInitPositionHero();
                            }
                            else
                            {
                                card.SetBackToInitPosition();
                            }

                            // Only this full-row path resets the card's scale to Vector3.one.
                            card.transform.localScale = Vector3.one;
                        }

                    }
                }
            }

            //hide fxpredictor if is up
            GameFXController.Instance.HideFXPredictor("PredictorFX");
        }

        /// <summary>
        /// Passes straight to the base touch handling.
        /// </summary>
        protected override void OnTouch(CardController card)
        {
            base.OnTouch(card);
        }

        protected override void OnTouchEnd(CardController card)
        {
            base.OnTouchEnd(card);
        }

        /// <summary>
        /// Sends the rival the card play held in move, then runs onFinishedMovements; move and
        /// positionIdCurrentCard must be set first. A card without targeting skills stops the turn
        /// timer and goes out as CARD_PLAYED. One with targeting skills goes out as
        /// CARD_PLAYED_WITH_NO_INSTRUCTION, leaves the turn timer running and sets
        /// _foundSkillwithTarget. In that case the target is sent later by PlayTargetedCard, using
        /// the cardPlayed cached here.
        /// </summary>
        private void ProcessDragEndMovements(Action onFinishedMovements)
        {

            _enableControls = false;

            // The destination row is converted for E_CardWho.RIVAL before it goes into either
            // message.
            E_Row nodeDestinationOnRival = LogicController.ConvertCurrentRowIntoDestinationRow(E_CardWho.RIVAL, move.rowDestinationId);

            //cache instruction, aux for sending found target instruction
            cardPlayed = new CardPlayedInstruction(IdGenerator.GetNewId(), false, move.instructionData.card, positionIdCurrentCard, nodeDestinationOnRival, move.instructionData.card.GetHP());          
            _foundSkillwithTarget = move.instructionData.card.CheckForTargetSkills();
            
            if (_foundSkillwithTarget == false)
            {
                //stop timer for turn
                client.BoardStopTimerTurn();
                LogGenerator.Log("CLIENTLOCALONLINE SendCardPlayed " + move.instructionData.card.GetId() + " " + Time.timeSinceLevelLoad);

                SendCardPlayed(cardPlayed);
            }
            else
            {
                LogGenerator.Log("CLIENTLOCALONLINE SendCardPlayed with no instruction= " + move.instructionData.card.GetId() + " " + Time.timeSinceLevelLoad);
                CardPlayedWithNoInstruction cardPlayedWithNoInstruction = new CardPlayedWithNoInstruction(IdGenerator.GetNewId(), false, move.instructionData.card, positionIdCurrentCard, move.instructionData.card.GetHP(), nodeDestinationOnRival);
                    
                SendCardPlayedNoInstruction(cardPlayedWithNoInstruction);
            }

            // The callback runs synchronously after the send, so the message goes out before the
            // local movement begins.
            if (onFinishedMovements != null)
            {
                onFinishedMovements();
            }

            onFinishedMovements = null;
        }

        /// <summary>
        /// Stops the previous rival timer first, so restarting from OnTurnEnd, OnPassBout or
        /// OnTimerEnd leaves only one pending timeout. The callback gets this controller back
        /// through the timer's context and calls RivalTimeoutCallback on it.
        /// </summary>
        private void StartTimerForRivalTimeout()
        {
            Core.instance.timer.StopTimerWithID(timerLeftRivalRoundId);
            timerLeftRivalRoundId = Core.instance.timer.StartTimerId(timePerTurnRivalSeconds, this,
                (cacheAction) =>
                {
                    (cacheAction.context as ClientControllerLocalOnline).RivalTimeoutCallback();
                });
        }

        /// <summary>
        /// Called on turn begin, timer end, game end and Destroy. After RivalTimeoutCallback has
        /// run, the id it stops is 0.
        /// </summary>
        private void StopTimerForRivalTimeout()
        {
            Core.instance.timer.StopTimerWithID(timerLeftRivalRoundId);
        }

        /// <summary>
        /// Runs when the rival does not answer within timePerTurnRivalSeconds. It clears the id and
        /// passes the case to photon.OnPhotonPlayerDisconnected with a null player.
        /// </summary>
        private void RivalTimeoutCallback()
        {
            timerLeftRivalRoundId = 0;
            photon.OnPhotonPlayerDisconnected(null);
        }
        
        /// <summary>
        /// Sends SYNC_INIT_GAME with an empty Hashtable to ReceiverGroup.All, so this client gets
        /// its own event as well as the rival; the event code alone is the message.
        /// </summary>
        private void SyncInitGame()
        {
            byte code = (byte)OnlinePhoton.E_ActionCodes.SYNC_INIT_GAME;

            Hashtable content = new Hashtable()
            {
                //nothing for now
            };

            photon.SendData(content, code, ReceiverGroup.All);
        }

        /// <summary>
        /// Same pattern as SyncInitGame with the SYNC_TURNS code, also sent to all clients
        /// including this one.
        /// </summary>
        private void SyncTurn()
        {
            LogGenerator.Log("CLIENTLOCALONLINE SyncTurn " + Time.timeSinceLevelLoad);
            byte code = (byte)OnlinePhoton.E_ActionCodes.SYNC_TURNS;
            Hashtable content = new Hashtable()
            {
            };

            photon.SendData(content, code, ReceiverGroup.All);
        }

        /// <summary>
        /// ENDBOUT goes only to the other client, with IsLocal false and ClientPassed true.
        /// </summary>
        private void SendEndBout()
        {
            byte code = (byte)OnlinePhoton.E_ActionCodes.ENDBOUT;

            Hashtable content = new Hashtable()
            {
                {"IsLocal",false}, //rival is always local player
                {"ClientPassed",true}
            };

            photon.SendData(content, code, ReceiverGroup.Others);
        }

        /// <summary>
        /// Forwards the end-game result to the other client: the instruction's isLocal, whether the
        /// client is the winner, and its forceWinner value.
        /// </summary>
        private void SendEndGame(EndGameInstruction instruction)
        {
            byte code = (byte)OnlinePhoton.E_ActionCodes.END_GAME;

            Hashtable content = new Hashtable()
            {
                {"IsLocal",instruction.instructionData.isLocal},
                {"ClientIsWinner",instruction.clientIsWinner},
                {"ForceWinner", instruction.forceWinner}
            };

            photon.SendData(content, code, ReceiverGroup.Others);
        }

        /// <summary>
        /// Targeted-skill message, one of six that PlayTargetedCard builds the same way. WhoSync
        /// carries this client's GetWhoOnline value. TargetPositionIDS starts empty and is replaced
        /// by the first target position as a string.
        /// </summary>
        private void SendAttackToTarget(AttackTargetInstruction instruction)
        {
            LogGenerator.Log("CLIENTLOCALONLINE SendAttackToTarget " + Time.timeSinceLevelLoad);

            byte code = (byte)OnlinePhoton.E_ActionCodes.CARD_TARGET_ATTACK;
            Hashtable content = new Hashtable()
            {
                {"ID", instruction.instructionData.card.GetId()},
                {"CardUniqueId",instruction.instructionData.card.uniqueId},
                {"IsLocal",instruction.instructionData.isLocal},
                {"DestinationRow",instruction.destinationRow},
                {"RowFrom",instruction.instructionData.card.GetRow()},
                {"SkillId",instruction.instructionData.skillId},
                {"TargetPositionIDS",string.Empty },
                {"WhoSync",photon.GetWhoOnline() }
            };

            string cardtarget = string.Empty;
            // Only the first target is sent. PlayTargetedCard gives each instruction a one-element
            // list; for example, target position 2 is sent as "2".
            cardtarget = instruction.cardTargetsPositionIds[0].ToString();
            content["TargetPositionIDS"] = cardtarget;

            photon.SendData(content, code, ReceiverGroup.Others);
        }


        /// <summary>
        /// Same fields as the attack message, under the ATTRIBUTE_TARGET code.
        /// </summary>
        private void SendAttributeToTarget(AttributeTargetInstruction instruction)
        {
            byte code = (byte)OnlinePhoton.E_ActionCodes.ATTRIBUTE_TARGET;
            Hashtable content = new Hashtable()
            {
                {"ID",instruction.instructionData.card.GetId()},
                {"CardUniqueId",instruction.instructionData.card.uniqueId},
                {"IsLocal",instruction.instructionData.isLocal},
                {"DestinationRow",instruction.destinationRow},
                {"RowFrom",instruction.instructionData.card.GetRow()},
                {"SkillId",instruction.instructionData.skillId},
                {"TargetPositionIDS",string.Empty},
                {"WhoSync",photon.GetWhoOnline()}
            };

            string cardtarget = string.Empty;
            cardtarget = instruction.cardTargetsPositionIds[0].ToString();
            content["TargetPositionIDS"] = cardtarget;

            photon.SendData(content, code, ReceiverGroup.Others);
        }

        /// <summary>
        /// Same fields as the attack message, under the REPOSITION_TARGET code.
        /// </summary>
        private void SendRepositionToTarget(RepositionTargetInstruction instruction)
        {
            byte code = (byte)OnlinePhoton.E_ActionCodes.REPOSITION_TARGET;
            Hashtable content = new Hashtable()
            {
                {"ID",instruction.instructionData.card.GetId()},
                {"CardUniqueId",instruction.instructionData.card.uniqueId},
                {"IsLocal",instruction.instructionData.isLocal},
                {"DestinationRow",instruction.destinationRow},
                {"RowFrom",instruction.instructionData.card.GetRow()},
                {"SkillId",instruction.instructionData.skillId},
                {"TargetPositionIDS",string.Empty },
                { "WhoSync",photon.GetWhoOnline()}
            };

            string cardtarget = string.Empty;
            cardtarget = instruction.cardTargetsPositionIds[0].ToString();
            content["TargetPositionIDS"] = cardtarget;

            photon.SendData(content, code, ReceiverGroup.Others);
        }

        /// <summary>
        /// Adds HpModified, which PlayTargetedCard fills with the played card's HP.
        /// </summary>
        private void SendCloneToTarget(CloneTargetInstruction instruction)
        {
            byte code = (byte)OnlinePhoton.E_ActionCodes.CLONE_TARGET;
            Hashtable content = new Hashtable()
            {
                {"ID",instruction.instructionData.card.GetId()},
                {"CardUniqueId",instruction.instructionData.card.uniqueId},
                {"IsLocal",instruction.instructionData.isLocal},
                {"DestinationRow",instruction.destinationRow},
                {"HpModified",instruction.hpModified},
                {"RowFrom",instruction.instructionData.card.GetRow()},
                {"SkillId",instruction.instructionData.skillId},
                {"TargetPositionIDS",string.Empty },
                { "WhoSync",photon.GetWhoOnline()}
            };

            string cardtarget = string.Empty;
            cardtarget = instruction.cardTargetsPositionIds[0].ToString();
            content["TargetPositionIDS"] = cardtarget;

            photon.SendData(content, code, ReceiverGroup.Others);
        }

        /// <summary>
        /// Sent by ProcessDragEndMovements for plays without a targeting skill. PositionID is the
        /// slot chosen on drop; PositionIDInitCard is the card's own position id when the message
        /// is built. RowDestination is cast to int.
        /// </summary>
        private void SendCardPlayed(CardPlayedInstruction instruction)
        {
            byte code = (byte)OnlinePhoton.E_ActionCodes.CARD_PLAYED;
            Hashtable content = new Hashtable()
            {
                {"ID",instruction.instructionData.card.GetId()},
                {"PositionID",instruction.positionId},
                {"PositionIDInitCard",instruction.instructionData.card.GetPositionID()},
                {"RowDestination",(int)instruction.rowDestinationId},
                {"CardUniqueId",instruction.instructionData.card.uniqueId},
                {"IsLocal",instruction.instructionData.isLocal},
                {"HpModified",instruction.hpModified},
                {"RowFrom",instruction.instructionData.card.GetRow()},
                { "WhoSync",photon.GetWhoOnline()}
            };

            photon.SendData(content, code, ReceiverGroup.Others);

        }

        /// <summary>
        /// Same keys as SendCardPlayed, under CARD_PLAYED_WITH_NO_INSTRUCTION. It is used when the
        /// card still needs a target, and the skill follows in a later targeted message.
        /// </summary>
        private void SendCardPlayedNoInstruction(CardPlayedWithNoInstruction instruction)
        {
            byte code = (byte)OnlinePhoton.E_ActionCodes.CARD_PLAYED_WITH_NO_INSTRUCTION;
            Hashtable content = new Hashtable()
            {
                {"ID",instruction.instructionData.card.GetId()},
                {"PositionID",instruction.positionId},
                {"PositionIDInitCard",instruction.instructionData.card.GetPositionID()},
                {"RowDestination",(int)instruction.rowDestinationId},
                {"CardUniqueId",instruction.instructionData.card.uniqueId},
                {"IsLocal",instruction.instructionData.isLocal},
                {"HpModified",instruction.hpModified},
                {"RowFrom",instruction.instructionData.card.GetRow()},
                { "WhoSync",photon.GetWhoOnline()}
            };

            photon.SendData(content, code, ReceiverGroup.Others);

        }

        /// <summary>
        /// Same keys as the clone message, under TRANSFORM_TARGET.
        /// </summary>
        private void SendTransformToTarget(TransformTargetInstruction instruction)
        {
            byte code = (byte)OnlinePhoton.E_ActionCodes.TRANSFORM_TARGET;
            Hashtable content = new Hashtable()
            {
                {"ID",instruction.instructionData.card.GetId()},
                {"CardUniqueId",instruction.instructionData.card.uniqueId},
                {"IsLocal",instruction.instructionData.isLocal},
                {"DestinationRow",instruction.destinationRow},
                {"HpModified",instruction.hpModified},
                {"RowFrom",instruction.instructionData.card.GetRow()},
                {"SkillId",instruction.instructionData.skillId},
                {"TargetPositionIDS",string.Empty },
                { "WhoSync",photon.GetWhoOnline()}
            };

            string cardtarget = string.Empty;
            cardtarget = instruction.cardTargetsPositionIds[0].ToString();
            content["TargetPositionIDS"] = cardtarget;

            photon.SendData(content, code, ReceiverGroup.Others);
        }

        /// <summary>
        /// Same keys as the clone message, under TRANSFORM_FROM_TARGET.
        /// </summary>
        private void SendTransformFromToTarget(TransformFromTargetInstruction instruction)
        {
            byte code = (byte)OnlinePhoton.E_ActionCodes.TRANSFORM_FROM_TARGET;
            Hashtable content = new Hashtable()
            {
                {"ID",instruction.instructionData.card.GetId()},
                {"CardUniqueId",instruction.instructionData.card.uniqueId},
                {"IsLocal",instruction.instructionData.isLocal},
                {"DestinationRow",instruction.destinationRow},
                {"HpModified",instruction.hpModified},
                {"RowFrom",instruction.instructionData.card.GetRow()},
                {"SkillId",instruction.instructionData.skillId},
                {"TargetPositionIDS",string.Empty },
                { "WhoSync",photon.GetWhoOnline()}
            };

            string cardtarget = string.Empty;
            cardtarget = instruction.cardTargetsPositionIds[0].ToString();
            content["TargetPositionIDS"] = cardtarget;

            photon.SendData(content, code, ReceiverGroup.Others);
        }

        /// <summary>
        /// Sends the target chosen for the card cached in cardPlayed, so it must follow a
        /// ProcessDragEndMovements call. It clears the pending-target flag and stops the turn timer
        /// first. Each case wraps cardPositionId in a one-element list and sends with isLocal
        /// false. A skill type outside the six cases sends nothing, but the flag and timer are
        /// still changed.
        /// </summary>
        public void PlayTargetedCard(E_SkillType skilltype, int skillId, int cardPositionId, E_Row currentRow)
        {
            LogGenerator.Log("CLIENTLOCALONLINE PlayTargetedCard " + Time.timeSinceLevelLoad);

            _foundSkillwithTarget = false;
            client.BoardStopTimerTurn();

            switch (skilltype)
            {
                case E_SkillType.POWER_TARGET: //attack
                    AttackTargetInstruction attackInstruction = new AttackTargetInstruction(IdGenerator.GetNewId(), false, cardPlayed.instructionData.card, skillId, currentRow, new List<int> { cardPositionId });
                    SendAttackToTarget(attackInstruction);
                    break;
                case E_SkillType.REPOSITION_TARGET: //reposition
                    RepositionTargetInstruction repositionInstruction = new RepositionTargetInstruction(IdGenerator.GetNewId(), false, cardPlayed.instructionData.card, skillId, currentRow, new List<int> { cardPositionId });
                    SendRepositionToTarget(repositionInstruction);
                    break;
                case E_SkillType.CLONE_SINGLE_TARGET:
                    // Clone and transform instructions take the row before the skill id, and also
                    // carry the card's current HP.
                    CloneTargetInstruction cloneInstruction = new CloneTargetInstruction(IdGenerator.GetNewId(), false, cardPlayed.instructionData.card, currentRow, skillId, cardPlayed.instructionData.card.GetHP(), new List<int> { cardPositionId });
                    SendCloneToTarget(cloneInstruction);
                    break;
                case E_SkillType.ATTRIBUTE_TARGET:
                    AttributeTargetInstruction attributeInstruction = new AttributeTargetInstruction(IdGenerator.GetNewId(), false, cardPlayed.instructionData.card, skillId, currentRow, new List<int> { cardPositionId });
                    SendAttributeToTarget(attributeInstruction);
                    break;
                case E_SkillType.TRANSFORM_SINGLE_TARGET:
                    TransformTargetInstruction transformInstruction = new TransformTargetInstruction(IdGenerator.GetNewId(), false, cardPlayed.instructionData.card, currentRow, skillId, cardPlayed.instructionData.card.GetHP(), new List<int> { cardPositionId });
                    SendTransformToTarget(transformInstruction);
                    break;
                case E_SkillType.TRANSFORM_FROM_TARGET:
                    TransformFromTargetInstruction transformFromInstruction = new TransformFromTargetInstruction(IdGenerator.GetNewId(), false, cardPlayed.instructionData.card, currentRow, skillId, cardPlayed.instructionData.card.GetHP(), new List<int> { cardPositionId });
                    SendTransformFromToTarget(transformFromInstruction);
                    break;
            }
        }

        /// <summary>
        /// Handler for OnlinePhoton.OnDisconnected; the flag is written before BoardForceWinner is
        /// called.
        /// </summary>
        private void OnDisconnected()
        {
            Singleton<UserDataController>.instance.rivalDisconnected = true;
            //rival got disconnected, win local player
            client.BoardForceWinner(E_PlayerType.LOCAL);
        }
        
        /// <summary>
        /// Handler for OnDisconnectedByNetWorkError; the flag is set to false, unlike the
        /// rival-disconnect path.
        /// </summary>
        private void OnDisconnectedByNetworkerror()
        {
            Singleton<UserDataController>.instance.rivalDisconnected = false;
            //local got disconnected, win rival player
            client.BoardForceWinner(E_PlayerType.RIVAL);
        }

    }
}
