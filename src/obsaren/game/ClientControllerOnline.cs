/*
 * Drives the remote player's side of an online match: it listens to an OnlinePhoton component
 * found in the scene and turns its events into game instructions, which it queues through
 * client.InstructionToProcess. A card play arrives as a Photon Hashtable and is rebuilt into an
 * instruction held in a pending field. It is shown as a row prediction for two seconds, then
 * animated as a rival movement, and only then queued. Targeted follow-ups (attack, attribute,
 * reposition, clone, transform) are stored and queued once any pending no-instruction play has
 * finished moving. Init must run before events arrive, and synced turn changes clear the pending
 * targeted instructions.
 */
using System.Collections.Generic;
using welvalin.core;
using ExitGames.Client.Photon;

namespace obsaren.game
{
    /// <summary>
    /// client, isLocal and the RivalMovementToPlay helpers come from ClientController; this
    /// subclass routes turn, bout and card-play handling through the network component instead.
    /// </summary>
    public class ClientControllerOnline : ClientController
    {
        /// <summary>
        /// Set in Init by a scene lookup; every send and subscription goes through it, and Destroy
        /// sets it back to null.
        /// </summary>
        private OnlinePhoton _photon;

        /// <summary>
        /// The rival's card resolved by the Reconstruct methods; every targeted follow-up
        /// instruction is built on it, so a follow-up event must come after the card-play event it
        /// belongs to. A play from row NONE leaves the previous value in place, or null if nothing
        /// was played yet.
        /// </summary>
        private CardController _cardUIPlayedFromInstruction;

        /// <summary>
        /// Single-target attack waiting for the preceding card movement to finish; cleared on each
        /// synced turn change and given first priority in EnqueueNextInstructionAfterMovement.
        /// </summary>
        private AttackTargetInstruction _tmpAtkTargetInstruction;

        /// <summary>
        /// Non-null while a card played without its own instruction is still being predicted or
        /// moved; targeted follow-ups check it to decide whether to queue now or wait for that
        /// movement's callback.
        /// </summary>
        private CardPlayedWithNoInstruction _tmpCardPlayedWithNoInstruction;

        /// <summary>
        /// Pending targeted instructions queued by EnqueueNextInstructionAfterMovement in the order
        /// attribute, reposition, clone, transform, transform-from, and only when no attack is
        /// pending.
        /// </summary>
        private AttributeTargetInstruction _attributeInstruction;
        private CloneTargetInstruction _cloneInstruction;
        private RepositionTargetInstruction _repositionInstruction;
        private TransformTargetInstruction _transformTargetInstruction;
        private TransformFromTargetInstruction _transformFromTargetInstruction;

        /// <summary>
        /// Card plays waiting out the two-second prediction; CheckMovementToExecute moves and
        /// queues whichever is set, and each is cleared once its movement completes.
        /// </summary>
        private CardPlayedInstruction _cardplayedInstruction;
        private CardPlayedWithTargetsInstruction _cardplayedWithTargetsInstruction;

        public ClientControllerOnline():base()
        {
        }

        public override void Init(ClientGame client, bool islocal,DeckData decklocal, DeckData deckrival)
        {
            base.Init(client,islocal,decklocal,deckrival);
            // FindObjectOfType returns null when no active OnlinePhoton exists in the scene, and
            // the subscriptions below would then throw, so one must be loaded before Init.
            _photon = UnityEngine.Object.FindObjectOfType<OnlinePhoton>();

            // Three handlers connect the network: raw game events, turn-sync completion and the
            // readiness handshake; Destroy removes the same three.
            _photon.OnNetworkEventReceived += OnPhotonEventReceived;
            _photon.OnTurnReady += OnChangeTurnSyncedPhoton;

            _photon.OnSyncReady += OnSyncReady;
        }

        public override void Destroy()
        {
            // The null guard makes Destroy harmless before Init or on a second call, since the
            // field is nulled at the end and later calls skip this block.
            if (_photon != null)
            {
                _photon.Destroy();

                // Removing the handlers keeps the component's events from reaching this controller
                // after teardown.
                _photon.OnNetworkEventReceived -= OnPhotonEventReceived;
                _photon.OnTurnReady -= OnChangeTurnSyncedPhoton;
                _photon.OnSyncReady -= OnSyncReady;
            }

            _photon = null;
        }

        public override void OnTimerEnd()
        {
            // A timer running out ends the bout the same way an explicit end does, through
            // OnEndBout.
            LogGenerator.Log("OnChangeTurnSyncedPhoton OnTimerEnd "+ UnityEngine.Time.timeSinceLevelLoad);
            OnEndBout();
        }

        /// <summary>
        /// Runs when the network reports the turn sync. Drops every pending targeted follow-up so
        /// none carries into the next turn; pending card plays are not touched here and are cleared
        /// by their own movement callbacks.
        /// </summary>
        private void OnChangeTurnSyncedPhoton()
        {
            LogGenerator.Log("CLIENTCONTROLLERONLINE OnChangeTurnSyncedPhoton  "+ UnityEngine.Time.timeSinceLevelLoad);
            _tmpAtkTargetInstruction = null;
            _tmpCardPlayedWithNoInstruction = null;

            _attributeInstruction = null;
            _cloneInstruction = null;
            _repositionInstruction = null;
            _transformTargetInstruction = null;
            _transformFromTargetInstruction = null;
        }

        public override void OnTurnBegin()
        {
            LogGenerator.Log("turn begin controller online "+ UnityEngine.Time.timeSinceLevelLoad);
        }

        public override void OnTurnEnd()
        {
            LogGenerator.Log("turn end clientcontroller online "+ UnityEngine.Time.timeSinceLevelLoad);
        }

        public override void OnChangeTurn()
        {
            // While the board's current instruction is the InitMatchInstruction, no turn sync is
            // sent, so match setup does not produce a network turn change; any other current
            // instruction, or none, sends the sync.
            Instruction curinstruction = BoardController.instance.GetCurrentInstruction();
            if (curinstruction != null)
            {
                if(curinstruction is InitMatchInstruction)
                {
                    LogGenerator.Log("ClientControllerOnline init match instruction online " + UnityEngine.Time.timeSinceLevelLoad);

                    return;
                }
            }

            LogGenerator.Log("OnChangeTurn ClientControllerOnline TO SEND SYNC TURN " + UnityEngine.Time.timeSinceLevelLoad);
            SyncTurn();
        }

        public override void OnEndBout()
        {
            LogGenerator.Log("ClientControllerOnline EndBout " + UnityEngine.Time.timeSinceLevelLoad);
            this.client.BoardEndBout();      
        }

        public override void OnPassBout()
        {
            LogGenerator.Log("ClientControllerOnline PassBout " + UnityEngine.Time.timeSinceLevelLoad);          
        }

        #region SYNC

        private void SyncTurn()
        {
            // Sends event code 8 with an empty payload, so the code alone carries the message;
            // ReceiverGroup.All delivers it to the sender too, and both clients receive the same
            // event.
            LogGenerator.Log("ClientControllerOnline Send SyncTurn " + UnityEngine.Time.timeSinceLevelLoad);
            byte eventcode = 8;
            Hashtable content = new Hashtable();


            _photon.SendData(content, eventcode, ExitGames.Client.Photon.ReceiverGroup.All);
        }

        //planned to have predictions to follow the play only with players
        //if the card can move, predict it
        //if the card affects a specific row, predict it
        private void ProcessPredictionForMovements(CardController card)
        {
            // Hides any earlier predictor, then highlights the row the rival's card is expected to
            // land on. Spells use the row their skill affects, heroes and other cards use their
            // placement row, and each is converted for card.who by
            // ConvertCurrentRowIntoDestinationRow.
            GameFXController.Instance.HideFXPredictor("PredictorFX");
            LogGenerator.Log("CLIENTONLINE ProcessPredictionForMovements with card= " + card.GetId());
            if (card.CheckIsSpell())
            {
                E_Row affectedrow = card.GetSkillAffectedRow();
                E_Row landingrow = LogicController.ConvertCurrentRowIntoDestinationRow(card.who, affectedrow);
                GameFXController.Instance.ShowPredictor(landingrow, "PredictorFX");
                LogGenerator.Log("CLIENTONLINE predicted row for spell= " + landingrow);
            }
            else if (card.CheckIsHero())
            {
                E_Row landingrow = LogicController.ConvertCurrentRowIntoDestinationRow(card.who, card.GetRowPlacement());
                GameFXController.Instance.ShowPredictor(landingrow, "PredictorFX");
                LogGenerator.Log("CLIENTONLINE predicted row for hero= " + landingrow);
            }
            else
            {
                E_Row landingrow = LogicController.ConvertCurrentRowIntoDestinationRow(card.who, card.GetRowPlacement());
                GameFXController.Instance.ShowPredictor(landingrow, "PredictorFX");
                LogGenerator.Log("CLIENTONLINE predicted row= " + landingrow);
            }

            // After two seconds CheckMovementToExecute plays the real movement; the controller
            // travels as the timer context and is cast back inside the callback instead of being
            // captured.
            Core.instance.timer.StartTimer(2f, this, (TimerClass cacheAction) =>
            {
                (cacheAction.context as ClientControllerOnline).CheckMovementToExecute();
            });
        }

        private void CheckMovementToExecute()
        {
            // Checks pending card plays in a fixed order: plain played, played with targets, then
            // played with no instruction. Only the last path continues into targeted follow-ups,
            // because its completion callback is ProcessPredictionForSingleTargetAfterMovement
            // instead of a field reset. If none is set, only the predictor is hidden.
            LogGenerator.Log("CLIENTONLINE CheckMovementToExecute");
            GameFXController.Instance.HideFXPredictor("PredictorFX");
            if (_cardplayedInstruction != null)
            {
                ProcessCardPlayedForMovements(_cardplayedInstruction, () =>
                {
                    _cardplayedInstruction = null;
                });
            }
            else if (_cardplayedWithTargetsInstruction != null)
            {
                ProcessCardPlayedForMovements(_cardplayedWithTargetsInstruction, () =>
                {
                    _cardplayedWithTargetsInstruction = null;
                });
            }
            else if (_tmpCardPlayedWithNoInstruction != null)
            {
                ProcessCardPlayedForMovements(_tmpCardPlayedWithNoInstruction, ProcessPredictionForSingleTargetAfterMovement);
            }
        }

        //basically if a single target attack/skill was pending to be processed, then meanwhile movement instruction
        //the user had time to predict the new target position and add it to the attack instruction
        //for multitargets attack/skills there's no need because user is not waiting on place selection
        //for no target instructions neither because it does not wait at all to process
        private void ProcessPredictionForSingleTargetAfterMovement()
        {
            // Reached once the no-instruction play has moved, or directly when a follow-up arrives
            // with no such play pending. With a stored attack, the card at the attack's
            // destination row and target position is highlighted for one second before queueing; a
            // missing card or no stored attack queues at once.
            if (_tmpAtkTargetInstruction != null)
            {
                LogGenerator.Log("CLIENTONLINE ProcessPredictionForSingleTargetAfterMovement for card " + _tmpAtkTargetInstruction.instructionData.card.GetId());
                // Only the first position is read; the attack built in ProcessAttackToTarget holds
                // exactly one target position.
                CardController target = LogicController.GetCardFromRow(_tmpAtkTargetInstruction.destinationRow, _tmpAtkTargetInstruction.cardTargetsPositionIds[0]);
                if (target != null)
                {
                    target.ShowAsPossibleTargetRival();
                    // Passing target on lets EnqueueNextInstructionAfterMovement remove the
                    // highlight set just above.
                    Core.instance.timer.StartTimer(1f, this, (TimerClass cacheAction) =>
                    {
                        (cacheAction.context as ClientControllerOnline).EnqueueNextInstructionAfterMovement(target);
                    });
                }
                else
                {
                    LogGenerator.Log("CLIENTONLINE ProcessPredictionForSingleTargetAfterMovement, but target WAS NULL, EnqueueNextInstructionAfterMovement");
                    EnqueueNextInstructionAfterMovement(null);
                }
            }
            else
            {
                LogGenerator.Log("CLIENTONLINE ProcessPredictionForSingleTargetAfterMovement, but no attack data yet, EnqueueNextInstructionAfterMovement");
                EnqueueNextInstructionAfterMovement(null);
            }
        }

        //if there is no instruction for attack/skill before movement instruction, then we dont need to remove
        //is just an optional thing we have to do for single target instructions
        private void EnqueueNextInstructionAfterMovement(CardController card)
        {
            // Clears all three pending card-play fields, then queues at most one follow-up: the
            // attack first, otherwise attribute, reposition, clone, transform, transform-from. The
            // follow-up fields themselves stay set until the next synced turn change.
            LogGenerator.Log("CLIENTONLINE EnqueueNextInstructionAfterMovement "+ UnityEngine.Time.timeSinceLevelLoad);
            _tmpCardPlayedWithNoInstruction = null;
            _cardplayedInstruction = null;
            _cardplayedWithTargetsInstruction = null;

            if (_tmpAtkTargetInstruction != null)
            {
                if (card != null)
                {
                    // Removes the rival-target highlight shown by
                    // ProcessPredictionForSingleTargetAfterMovement; card is null when nothing was
                    // highlighted.
                    card.HideAsPossibleTargetRival();
                }

                LogGenerator.Log("CLIENTONLINE EnqueueNextInstructionAfterMovement for spell and attack was available to be queued " + UnityEngine.Time.timeSinceLevelLoad);
                // Queued with this controller's isLocal, while the instruction itself was built
                // with false as its own local flag.
                client.InstructionToProcess(_tmpAtkTargetInstruction, isLocal);
            }
            else if(_attributeInstruction != null)
            {
                client.InstructionToProcess(_attributeInstruction, isLocal);
            }
            else if(_repositionInstruction != null)
            {
                client.InstructionToProcess(_repositionInstruction, isLocal);
            }
            else if(_cloneInstruction != null)
            {
                client.InstructionToProcess(_cloneInstruction, isLocal);
            }
            else if(_transformTargetInstruction != null)
            {
                client.InstructionToProcess(_transformTargetInstruction, isLocal);
            }
            else if(_transformFromTargetInstruction != null)
            {
                client.InstructionToProcess(_transformFromTargetInstruction, isLocal);
            }
        }

        #endregion

        #region PHOTON

        private void OnSyncReady(int whoonline,int totalsynced)
        {
            // Readiness handshake: while totalsynced is below 2, the event with code 0 and an
            // empty payload goes to everyone, this client included; at 2 or more the match starts
            // by queuing an InitMatchInstruction for whoonline. Example: totalsynced 1 resends,
            // totalsynced 2 starts.
            if (totalsynced < 2)
            {
                byte eventcode = 0;
                Hashtable content = new Hashtable();

                _photon.SendData(content, eventcode, ExitGames.Client.Photon.ReceiverGroup.All);
            }
            else
            {
                InitMatchInstruction initinstruction = new InitMatchInstruction(whoonline);

                client.InstructionToProcess(initinstruction, isLocal);
            }
        }

        //receiving data from photon
        private void OnPhotonEventReceived(Hashtable hash, OnlinePhoton.E_ActionCodes code)
        {
            // Dispatches on the action code decoded by OnlinePhoton. Values are read by key and
            // unboxed with direct casts, so each key must be present with exactly that boxed type,
            // or the read throws.
            switch (code)
            {
                case OnlinePhoton.E_ActionCodes.NONE:
                    break;
                case OnlinePhoton.E_ActionCodes.ENDBOUT:
                    {
                        bool islocal = (bool)hash["IsLocal"];
                        bool clientpassed = (bool)hash["ClientPassed"];

                        // End-of-bout and end-of-game arrive fully described by flags and are
                        // queued straight away, with no prediction or movement.
                        client.InstructionToProcess(new EndBoutInstruction(islocal,clientpassed), isLocal);

                    }
                    break;
                case OnlinePhoton.E_ActionCodes.HEROPOWER:
                    {
                      
                    }
                    break;
                case OnlinePhoton.E_ActionCodes.END_GAME:
                    {
                        bool islocal = (bool)hash["IsLocal"];
                        bool clientwin = (bool)hash["ClientIsWinner"];
                        bool force = (bool)hash["ForceWinner"];

                        client.InstructionToProcess(new EndGameInstruction(islocal, clientwin,force), isLocal);
                        
                    }
                    break;
                //ACTUAL CARD PLAY SYNC
                case OnlinePhoton.E_ActionCodes.CARD_PLAYED:
                    {
                        LogGenerator.Log("CLIENTONLINE Process card played and prediction "+ UnityEngine.Time.timeSinceLevelLoad);
                        // Each card-play case stores the rebuilt instruction in its own pending
                        // field and starts the two-second prediction; the instruction is queued
                        // only after CheckMovementToExecute animates it.
                        _cardplayedInstruction = ReconstructCreatePlayedInstruction(hash);

                        ProcessPredictionForMovements(_cardplayedInstruction.instructionData.card);
                    }
                    break;
                case OnlinePhoton.E_ActionCodes.CARD_PLAYED_WITH_NO_INSTRUCTION:
                    {
                        CardPlayedWithNoInstruction data = ReconstructCreatePlayedNoInstruction(hash);
                        LogGenerator.Log("CLIENTONLINE Process card played with no instruction and prediction "+ UnityEngine.Time.timeSinceLevelLoad);

                        // While this field is set, targeted follow-ups arriving in the meantime
                        // wait for the movement instead of queueing immediately.
                        _tmpCardPlayedWithNoInstruction = data;
                        ProcessPredictionForMovements(_tmpCardPlayedWithNoInstruction.instructionData.card);
                    }
                    break;
                case OnlinePhoton.E_ActionCodes.CARD_PLAYED_WITH_TARGETS:
                    {
                        LogGenerator.Log("CLIENTONLINE Process card played with targets and prediction "+ UnityEngine.Time.timeSinceLevelLoad);
                        _cardplayedWithTargetsInstruction = ReconstructCreatePlayedTargetsInstruction(hash);

                        ProcessPredictionForMovements(_cardplayedWithTargetsInstruction.instructionData.card);
                    }
                    break;
                case OnlinePhoton.E_ActionCodes.CARD_ATTACK:
                    {
                
                    }
                    break;

                case OnlinePhoton.E_ActionCodes.CARD_TARGET_ATTACK:
                    {
                        // Each Process method below builds its instruction on the last played
                        // card, stores it, and handles it now only if no no-instruction play is
                        // mid-movement.
                        ProcessAttackToTarget(hash);
                    }
                    break;
                case OnlinePhoton.E_ActionCodes.ATTRIBUTE_TARGET:
                    {
                        ProcessAttributeToTarget(hash);
                    }
                    break;
                case OnlinePhoton.E_ActionCodes.REPOSITION_TARGET:
                    {
                        ProcessRepositionToTarget(hash);
                    }
                    break;
                case OnlinePhoton.E_ActionCodes.CLONE_TARGET:
                    {
                        ProcessCloneToTarget(hash);
                    }
                    break;
                case OnlinePhoton.E_ActionCodes.TRANSFORM_TARGET:
                    {
                        ProcessTransformToTarget(hash);
                    }
                    break;
                case OnlinePhoton.E_ActionCodes.TRANSFORM_FROM_TARGET:
                    {
                        ProcessTransformFromToTarget(hash);
                    }
                    break;
            }
        }

        private void ProcessCardPlayedForMovements(Instruction instruction, System.Action onMovementsDone)
        {
            // Chooses the rival movement by card kind, then queues the instruction from the
            // movement's completion callback, so the board processes it only after the animation.
            // onMovementsDone runs after queueing and is nulled inside the closure, so a second
            // call of that completion lambda does not run it again.
            if (instruction.instructionData.card.CheckIsSpell())
            {
                RivalMovementToPlaySpellCard(instruction, () =>
                {
                    client.InstructionToProcess(instruction, isLocal);
                    if (onMovementsDone != null)
                    {
                        onMovementsDone();
                        onMovementsDone = null;
                    }
                });
            }
            else if (instruction.instructionData.card.CheckIsHero())
            {
                RivalMovementToPlayHeroCard(instruction, () =>
                {
                    client.InstructionToProcess(instruction, isLocal);
                    if (onMovementsDone != null)
                    {
                        onMovementsDone();
                        onMovementsDone = null;
                    }
                });
            }
            else
            {
                RivalMovementToPlayCard(instruction, () =>
                {
                    client.InstructionToProcess(instruction, isLocal);
                    if (onMovementsDone != null)
                    {
                        onMovementsDone();
                        onMovementsDone = null;
                    }
                });
            }
        }

        private void ProcessAttackToTarget(ExitGames.Client.Photon.Hashtable hash)
        {
            // Rebuilds a single-target attack from the sender's view. TargetPositionIDS must parse
            // as one integer: a comma-separated list makes int.Parse throw a FormatException. The
            // parsed value, -1 included, becomes the only entry of targets.
            string id = (string)hash["ID"];
            int cardid = (int)hash["CardUniqueId"];
            int sync = (int)hash["WhoSync"];
            bool islocal = (bool)hash["IsLocal"];
            E_Row destinationrow = (E_Row)hash["DestinationRow"];

            int selectedskill = (int)hash["SkillId"];

            List<int> targets = new List<int>();
            string targetPositionIds = (string)hash["TargetPositionIDS"];
            int targetid = int.Parse(targetPositionIds);
            if (targetid == -1)
            {
                targets.Add(-1);
            }
            else
            {
                targets.Add(targetid);
            }

            //because we came back, we need to change the rival row destiny
            if (destinationrow == E_Row.LOCAL_FIELD)
            {
                destinationrow = E_Row.RIVAL_FIELD;
            }
            else
            {
                destinationrow = E_Row.LOCAL_FIELD;
            }

            // The card comes from _cardUIPlayedFromInstruction, the local flag is false, and a
            // fresh id comes from IdGenerator instead of the sender's ID.
            AttackTargetInstruction atktargetinstruction = new AttackTargetInstruction(IdGenerator.GetNewId(), false, _cardUIPlayedFromInstruction, selectedskill, destinationrow, targets);
            _tmpAtkTargetInstruction = atktargetinstruction;

            LogGenerator.Log("CLIENTONLINE target to process is= " + _tmpAtkTargetInstruction.instructionData.card.GetId());

            // When a no-instruction play is still predicting or moving, the attack waits in the
            // field and that play's completion picks it up; otherwise it is handled now.
            if (_tmpCardPlayedWithNoInstruction == null)
            {
                LogGenerator.Log("CLIENTONLINE ProcessAttackToTarget and movement instruction was finished " + UnityEngine.Time.timeSinceLevelLoad);
                ProcessPredictionForSingleTargetAfterMovement();
            }
        }

        private void ProcessAttributeToTarget(ExitGames.Client.Photon.Hashtable hash)
        {
            // Same reading and row flip as the attack, stored in _attributeInstruction. No target
            // highlight is shown for it, because ProcessPredictionForSingleTargetAfterMovement
            // highlights only stored attacks, and a stored attack is queued ahead of this
            // instruction.
            string id = (string)hash["ID"];
            int cardid = (int)hash["CardUniqueId"];
            int sync = (int)hash["WhoSync"];
            bool islocal = (bool)hash["IsLocal"];
            E_Row destinationrow = (E_Row)hash["DestinationRow"];

            int selectedskill = (int)hash["SkillId"];

            List<int> targets = new List<int>();
            string targetPositionIds = (string)hash["TargetPositionIDS"];
            int targetid = int.Parse(targetPositionIds);
            if (targetid == -1)
            {
                targets.Add(-1);
            }
            else
            {
                targets.Add(targetid);
            }

            //because we came back, we need to change the rival row destiny
            if (destinationrow == E_Row.LOCAL_FIELD)
            {
                destinationrow = E_Row.RIVAL_FIELD;
            }
            else
            {
                destinationrow = E_Row.LOCAL_FIELD;
            }

            AttributeTargetInstruction attributeinstructiontarget = new AttributeTargetInstruction(IdGenerator.GetNewId(), false, _cardUIPlayedFromInstruction, selectedskill, destinationrow, targets);
            _attributeInstruction = attributeinstructiontarget;

            if (_tmpCardPlayedWithNoInstruction == null)
            {
                ProcessPredictionForSingleTargetAfterMovement();
            }
        }

        private void ProcessRepositionToTarget(ExitGames.Client.Photon.Hashtable hash)
        {
            // Same reading as the attack, but the row flip covers hands as well as fields.
            string id = (string)hash["ID"];
            int cardid = (int)hash["CardUniqueId"];
            int sync = (int)hash["WhoSync"];
            bool islocal = (bool)hash["IsLocal"];
            E_Row destinationrow = (E_Row)hash["DestinationRow"];

            int selectedskill = (int)hash["SkillId"];

            List<int> targets = new List<int>();
            string targetPositionIds = (string)hash["TargetPositionIDS"];
            int targetid = int.Parse(targetPositionIds);
            if (targetid == -1)
            {
                targets.Add(-1);
            }
            else
            {
                targets.Add(targetid);
            }

            //because we came back, we need to change the rival row destiny
            if (destinationrow == E_Row.LOCAL_FIELD)
            {
                destinationrow = E_Row.RIVAL_FIELD;
            }
            else if (destinationrow == E_Row.RIVAL_FIELD)
            {
                destinationrow = E_Row.LOCAL_FIELD;
            }
            else if (destinationrow == E_Row.LOCAL_HAND)
            {
                destinationrow = E_Row.RIVAL_HAND;
            }
            else if (destinationrow == E_Row.RIVAL_HAND)
            {
                destinationrow = E_Row.LOCAL_HAND;
            }

            RepositionTargetInstruction repositionInstructionTarget = new RepositionTargetInstruction(IdGenerator.GetNewId(), false, _cardUIPlayedFromInstruction, selectedskill, destinationrow, targets);
            _repositionInstruction = repositionInstructionTarget;

            if (_tmpCardPlayedWithNoInstruction == null)
            {
                ProcessPredictionForSingleTargetAfterMovement();
            }
        }

        private void ProcessCloneToTarget(ExitGames.Client.Photon.Hashtable hash)
        {
            // Also reads HpModified. The clone constructor takes the row before the skill, the
            // reverse of the attack constructor's argument order.
            string id = (string)hash["ID"];
            int cardid = (int)hash["CardUniqueId"];
            int sync = (int)hash["WhoSync"];
            bool islocal = (bool)hash["IsLocal"];
            E_Row destinationrow = (E_Row)hash["DestinationRow"];
            int hpmodified = (int)hash["HpModified"];

            int selectedskill = (int)hash["SkillId"];

            List<int> targets = new List<int>();
            string targetPositionIds = (string)hash["TargetPositionIDS"];
            int targetid = int.Parse(targetPositionIds);
            if (targetid == -1)
            {
                targets.Add(-1);
            }
            else
            {
                targets.Add(targetid);
            }

            //because we came back, we need to change the rival row destiny
            if (destinationrow == E_Row.LOCAL_FIELD)
            {
                destinationrow = E_Row.RIVAL_FIELD;
            }
            else
            {
                destinationrow = E_Row.LOCAL_FIELD;
            }

            CloneTargetInstruction cloneinstructiontarget = new CloneTargetInstruction(IdGenerator.GetNewId(), false, _cardUIPlayedFromInstruction, destinationrow, selectedskill, hpmodified, targets);
            _cloneInstruction = cloneinstructiontarget;

            if (_tmpCardPlayedWithNoInstruction == null)
            {
                ProcessPredictionForSingleTargetAfterMovement();
            }
        }

        private void ProcessTransformToTarget(ExitGames.Client.Photon.Hashtable hash)
        {
            // Same shape as the clone builder, storing into _transformTargetInstruction; only
            // LOCAL_FIELD maps to RIVAL_FIELD, and everything else becomes LOCAL_FIELD.
            string id = (string)hash["ID"];
            int cardid = (int)hash["CardUniqueId"];
            int sync = (int)hash["WhoSync"];
            bool islocal = (bool)hash["IsLocal"];
            E_Row destinationrow = (E_Row)hash["DestinationRow"];
            int hpmodified = (int)hash["HpModified"];

            int selectedskill = (int)hash["SkillId"];

            List<int> targets = new List<int>();
            string targetPositionIds = (string)hash["TargetPositionIDS"];
            int targetid = int.Parse(targetPositionIds);
            if (targetid == -1)
            {
                targets.Add(-1);
            }
            else
            {
                targets.Add(targetid);
            }

            //because we came back, we need to change the rival row destiny
            if (destinationrow == E_Row.LOCAL_FIELD)
            {
                destinationrow = E_Row.RIVAL_FIELD;
            }
            else
            {
                destinationrow = E_Row.LOCAL_FIELD;
            }

            TransformTargetInstruction instructiontarget = new TransformTargetInstruction(IdGenerator.GetNewId(), false, _cardUIPlayedFromInstruction, destinationrow, selectedskill, hpmodified, targets);
            _transformTargetInstruction = instructiontarget;

            if (_tmpCardPlayedWithNoInstruction == null)
            {
                ProcessPredictionForSingleTargetAfterMovement();
            }
        }

        private void ProcessTransformFromToTarget(ExitGames.Client.Photon.Hashtable hash)
        {
            // Same shape again, for _transformFromTargetInstruction.
            string id = (string)hash["ID"];
            int cardid = (int)hash["CardUniqueId"];
            int sync = (int)hash["WhoSync"];
            bool islocal = (bool)hash["IsLocal"];
            E_Row destinationrow = (E_Row)hash["DestinationRow"];
            int hpmodified = (int)hash["HpModified"];

            int selectedskill = (int)hash["SkillId"];

            List<int> targets = new List<int>();
            string targetPositionIds = (string)hash["TargetPositionIDS"];
            int targetid = int.Parse(targetPositionIds);
            if (targetid == -1)
            {
                targets.Add(-1);
            }
            else
            {
                targets.Add(targetid);
            }

            //because we came back, we need to change the rival row destiny
            if (destinationrow == E_Row.LOCAL_FIELD)
            {
                destinationrow = E_Row.RIVAL_FIELD;
            }
            else
            {
                destinationrow = E_Row.LOCAL_FIELD;
            }

            TransformFromTargetInstruction instructiontarget = new TransformFromTargetInstruction(IdGenerator.GetNewId(), false, _cardUIPlayedFromInstruction, destinationrow, selectedskill, hpmodified, targets);
            _transformFromTargetInstruction = instructiontarget;

            if (_tmpCardPlayedWithNoInstruction == null)
            {
                ProcessPredictionForSingleTargetAfterMovement();
            }
        }

        private CardPlayedInstruction ReconstructCreatePlayedInstruction(ExitGames.Client.Photon.Hashtable hash)
        {
            // Rebuilds a plain card play. The source card is the rival hero when RowFrom is HERO;
            // for any other row but NONE it is the card at PositionIDInitCard in RIVAL_HAND. The
            // card is kept in _cardUIPlayedFromInstruction for later follow-ups. RowDestination is
            // passed through unflipped, and the sender's IsLocal flag is kept.
            string id = (string)hash["ID"];
            int posid = (int)hash["PositionID"];
            int initPositionId = (int)hash["PositionIDInitCard"];
            int destination = (int)hash["RowDestination"];

            int sync = (int)hash["WhoSync"];
            bool islocal = (bool)hash["IsLocal"];
            int hpmodified = (int)hash["HpModified"];

            int rowfrom = (int)hash["RowFrom"];

            switch ((E_Row)rowfrom)
            {
                case E_Row.HERO:
                    _cardUIPlayedFromInstruction = BoardController.instance.GetHero(E_CardWho.RIVAL);
                    break;
                // With NONE the field is not reassigned, so the instruction is built on whatever
                // card the previous play left there.
                case E_Row.NONE:
                    LogGenerator.Log("CLIENTONLINE CARD PLAYED FROM ROW NONE, THIS IS AN ERROR " + UnityEngine.Time.timeSinceLevelLoad);
                    break;
                default:
                    _cardUIPlayedFromInstruction = LogicController.GetCardFromRow(E_Row.RIVAL_HAND, initPositionId);
                    break;
            }

            CardPlayedInstruction cardPlayed = new CardPlayedInstruction(IdGenerator.GetNewId(), islocal, _cardUIPlayedFromInstruction, posid, (E_Row)destination, hpmodified);
            return cardPlayed;
        }

        private CardPlayedWithNoInstruction ReconstructCreatePlayedNoInstruction(ExitGames.Client.Photon.Hashtable hash)
        {
            // Reads the same keys and resolves the card the same way as
            // ReconstructCreatePlayedInstruction; only the constructor differs, with hp placed
            // before the row.
            string id = (string)hash["ID"];
            int posid = (int)hash["PositionID"];
            int initPositionId = (int)hash["PositionIDInitCard"];
            int destination = (int)hash["RowDestination"];

            int sync = (int)hash["WhoSync"];
            bool islocal = (bool)hash["IsLocal"];
            int hpmodified = (int)hash["HpModified"];

            int rowfrom = (int)hash["RowFrom"];

            switch ((E_Row)rowfrom)
            {
                case E_Row.HERO:
                    _cardUIPlayedFromInstruction = BoardController.instance.GetHero(E_CardWho.RIVAL);
                    break;
                case E_Row.NONE:
                    LogGenerator.Log("CLIENTONLINE CARD PLAYED FROM ROW NONE, THIS IS AN ERROR " + UnityEngine.Time.timeSinceLevelLoad);
                    break;
                default:
                    _cardUIPlayedFromInstruction = LogicController.GetCardFromRow(E_Row.RIVAL_HAND, initPositionId);
                    break;
            }

            CardPlayedWithNoInstruction cardnoinstructionplayed = new CardPlayedWithNoInstruction(IdGenerator.GetNewId(), islocal, _cardUIPlayedFromInstruction, posid, hpmodified, (E_Row)destination);
            return cardnoinstructionplayed;
        }

        private CardPlayedWithTargetsInstruction ReconstructCreatePlayedTargetsInstruction(ExitGames.Client.Photon.Hashtable hash)
        {
            // Adds target parsing: with MultipleTargets set, TargetPositionIDS is split on commas,
            // so "0,2,3" gives targets 0, 2 and 3; otherwise it must be a single integer. Any
            // non-numeric piece, including an empty one from a trailing comma, makes int.Parse
            // throw.
            string id = (string)hash["ID"];
            int posid = (int)hash["PositionID"];
            int initPositionId = (int)hash["PositionIDInitCard"];
            int destination = (int)hash["RowDestination"];

            int sync = (int)hash["WhoSync"];
            bool islocal = (bool)hash["IsLocal"];

            List<int> targets = new List<int>();
            string targetPositionIds = (string)hash["TargetPositionIDS"];
            bool multtargets = (bool)hash["MultipleTargets"];
            int hpmodified = (int)hash["HpModified"];
            int rowfrom = (int)hash["RowFrom"];

            if (multtargets)
            {
                string[] split = targetPositionIds.Split(',');

                foreach (string s in split)
                {
                    targets.Add(int.Parse(s));
                }
            }
            else
            {
                targets.Add(int.Parse(targetPositionIds));
            }

            switch ((E_Row)rowfrom)
            {
                case E_Row.HERO:
                    _cardUIPlayedFromInstruction = BoardController.instance.GetHero(E_CardWho.RIVAL);
                    break;
                case E_Row.NONE:
                    LogGenerator.Log("CLIENTONLINE CARD PLAYED FROM ROW NONE, THIS IS AN ERROR " + UnityEngine.Time.timeSinceLevelLoad);
                    break;
                default:
                    _cardUIPlayedFromInstruction = LogicController.GetCardFromRow(E_Row.RIVAL_HAND, initPositionId);
                    break;
            }


            //because we came back, we need to change the row destiny
            E_Row whichrow = E_Row.NONE;
            // A raw destination of 2 maps to RIVAL_FIELD and any other value to LOCAL_FIELD. The
            // raw value is still passed as the destination row, with whichrow given alongside it.
            if (destination == 2)
            {
                whichrow = E_Row.RIVAL_FIELD;
            }
            else
            {
                whichrow = E_Row.LOCAL_FIELD;
            }

            CardPlayedWithTargetsInstruction cardtargetsplayed = new CardPlayedWithTargetsInstruction(IdGenerator.GetNewId(), islocal, _cardUIPlayedFromInstruction, posid, (E_Row)destination, whichrow, hpmodified, targets);

            return cardtargetsplayed;
        }

        #endregion
    }
}
