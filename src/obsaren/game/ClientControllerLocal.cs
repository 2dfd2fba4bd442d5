/*
 * Turns mouse or touch input into card plays for the local player through a per-frame state
 * machine in Update, which moves through NONE, SELECTED_CARD, DRAGGING_CARD and DRAG_END_CARD. A
 * press on a card hit by the layer mask selects it, and moving past a DPI-scaled threshold starts
 * a drag. On release, OnDragEnd either sends the card back or builds an instruction that is handed
 * to the client after the play animation. The turn callbacks gate this through _enableControls and
 * _timeOut: OnTurnBegin opens input, OnTurnEnd closes it, and OnTimerEnd rolls back any drag. Init
 * must run first, since it sets the drag threshold and opens the match log that Destroy closes.
 */
using System;
using obsaren;
using UnityEngine;

namespace obsaren.game
{
    public class ClientControllerLocal : ClientController
    {
        /// <summary>
        /// States of the Update machine. END_GAME is entered only by OnFinishGame, and nothing in
        /// this class leaves it, so input stops for the rest of the match.
        /// </summary>
        protected enum E_InteractionState{
            NONE,
            SELECTED_CARD,
            DRAGGING_CARD,
            DRAG_END_CARD,
            END_GAME
        };
        
        /// <summary>
        /// Set once the row predictor FX is shown for the current drag, so it is shown a single
        /// time. It is cleared when the drag ends or the timer runs out.
        /// </summary>
        public bool predicted = false;
        /// <summary>
        /// While true, Update returns at once. OnTimerEnd sets it and OnTurnBegin clears it.
        /// </summary>
        protected bool _timeOut = false;
        /// <summary>
        /// Set when a hero card is played, after which CardSelectedState refuses to drag any hero
        /// card. Nothing in this class clears it.
        /// </summary>
        protected bool _heroUsed = false;
        
        protected E_InteractionState _interactionState = E_InteractionState.NONE;

        /// <summary>
        /// Card under the current press. It is set from the raycast in CheckForInputState or
        /// OnTouchEvents, and cleared on release or after a drag ends.
        /// </summary>
        protected CardController selectedCard;
        
        /// <summary>
        /// Holds the screen-space press point while a card is selected. Once dragging starts, it is
        /// overwritten with world positions.
        /// </summary>
        private Vector3 _cardSelectedInitPosition = Vector3.zero;

        /// <summary>
        /// Minimum pointer travel in pixels before a selection becomes a drag. Init replaces this
        /// value.
        /// </summary>
        private float _cardDraggingDistanceThreshold = 2f;
        
        private Vector3 heading;
        private float distance;
        private Vector3 direction;

        /// <summary>
        /// World-space pointer position from the previous drag frame, used to derive the rotation
        /// momentum.
        /// </summary>
        private Vector3 lastMousePos;
        
        /// <summary>
        /// Bit mask for layer 8 only, so the card-pick raycasts ignore every other layer.
        /// </summary>
        private int layer = 1 << 8;
        
        /// <summary>
        /// True only during the local turn. When false, a press only previews a card and never
        /// selects it for dragging.
        /// </summary>
        protected bool _enableControls = false;

        /// <summary>
        /// Slot index of the card being played, kept alongside move.
        /// </summary>
        protected int positionIdCurrentCard = -1;

        /// <summary>
        /// Bit mask for layer 10 only. A drag or drop whose pointer ray hits this layer is treated
        /// as not placing the card.
        /// </summary>
        protected int layerFieldCollider = 1<<10;

        /// <summary>
        /// Instruction being played. The completion callbacks read this field when they run, not
        /// when they are created.
        /// </summary>
        protected CardPlayedInstruction move;

        private CardController lastPredicted;

        public ClientControllerLocal(){}
        
        public override void Init(ClientGame client,bool islocal,DeckData decklocal,DeckData deckrival)
        {
            base.Init(client,islocal,decklocal,deckrival);
            // At 320 dpi the threshold becomes 4 pixels. If Screen.dpi reports 0, the threshold is
            // 0 and any movement starts a drag.
            _cardDraggingDistanceThreshold = 2f * Screen.dpi / 160; //(dpi/160) -> multiple dpi of mobile with the dpi of dektop, (160 is dpi in desktop aprox) how much dpi has your device?,
            
            // The log name uses the culture's short time with spaces removed and colons turned
            // into underscores, so 3:45 PM gives LOCAL_MATCH_3_45PM.
            string currentDate = DateTime.Now.ToShortTimeString();
            string noWhiteSpacesdate = currentDate.Replace(" ",string.Empty);
            string noDotsDate = noWhiteSpacesdate.Replace(":", "_");
            LogGenerator.CreateLogFile("LOCAL_MATCH_"+noDotsDate);
        }

        public override void Destroy()
        {
            LogGenerator.CloseLogFile();
        }

        public override void OnTurnBegin()
        {
            // Reopens input for the turn and starts the turn timer for this side using isLocal.
            _enableControls = true;

            _timeOut = false;
            client.SetClientToNotBusy();
            client.BoardInitTimerTurn(isLocal);
        }

        public override void OnTurnEnd()
        {
            _enableControls = false;
            
            //we use this global to change turns if the player played a card
            Globals.AddValue(E_GlobalsToCheck.LOCAL_PLAYED_CARD, false);

            // Only the highlight is hidden here; selectedCard and the interaction state are left
            // to the input handlers.
            if(selectedCard!=null)
            {
                selectedCard.HideCardSelected();
            }
        }

        public override void OnChangeTurn()
        {
            // Both branches decide the same way. If CheckIfCanPlayMoreCards(true) allows another
            // card, the board processes the turn end and then calls OnTurnBegin for this side
            // again; otherwise input is closed and the board ends the turn.
            if (Globals.CheckForValue(E_GlobalsToCheck.LOCAL_PLAYED_CARD))
            {
                if (LogicController.CheckIfCanPlayMoreCards(true))
                {
                    client.ProcessBoardTurnEnd(this.OnTurnBegin);
                }
                else
                {
                    OnTurnEnd();
                    client.BoardTurnEnd();
                }
            }
            else
            {
                if (LogicController.CheckIfCanPlayMoreCards(true))
                {
                    client.ProcessBoardTurnEnd(this.OnTurnBegin);
                }
                else
                {
                    OnTurnEnd();
                    client.BoardTurnEnd();
                }
            }
        }

        public override void OnEndBout()
        {
            client.BoardEndBout();
        }

        public override void OnPassBout()
        {
            // Passing only closes input for the turn; the board is not notified here.
            OnTurnEnd();
        }

        /// <summary>
        /// Setting _timeOut first makes Update ignore input from now on. A drag, active or just
        /// dropped, is rolled back: the placeholder slot is removed and the card returns to its start
        /// position. A card that is only selected is unhighlighted and loses its selection.
        /// </summary>
        public override void OnTimerEnd()
        {
            _timeOut = true;
            
            if (_interactionState != E_InteractionState.NONE)
            {
                if (selectedCard != null)
                {
                    selectedCard.HideCardSelected();
                    selectedCard.DisableColliderForDrag();
                    if (_interactionState == E_InteractionState.DRAGGING_CARD || _interactionState == E_InteractionState.DRAG_END_CARD)
                    {
                        _interactionState = E_InteractionState.NONE;
                        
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

                        GameFXController.Instance.HideFXPredictor("PredictorFX");;
                        predicted = false;
                    }
                    else if (_interactionState == E_InteractionState.SELECTED_CARD)
                    {
                        _interactionState = E_InteractionState.NONE;
                    }
                    
                }//select card != null
            } //diferente none
            
            // Whatever state input was in, the turn is then closed and the bout end is forwarded
            // to the board.
            OnTurnEnd();
            OnEndBout();
            
        }

        public override void OnFinishGame(EndGameInstruction instruction)
        {
            OnTurnEnd();
            // Set after OnTurnEnd so that Update's END_GAME case ignores all further input.
            _interactionState = E_InteractionState.END_GAME;
        }


        /// <summary>
        /// Hero and spell plays always use slot 0 and the LOCAL_FIELD row, whatever the card's own
        /// row placement.
        /// </summary>
        protected CardPlayedInstruction CreateInstructionForPlayingHeroOrSpellCard(CardController card)
        {
            CardPlayedInstruction instruction = new CardPlayedInstruction(IdGenerator.GetNewId(),true,card,0,E_Row.LOCAL_FIELD,card.GetHP());
            return instruction;
        }
        
        /// <summary>
        /// This type takes HP before the row, the reverse of the CardPlayedInstruction argument
        /// order.
        /// </summary>
        protected CardPlayedWithNoInstruction CreateInstructionForPlayingHeroOrSpellCardWithoutTarget(CardController card)
        {
            CardPlayedWithNoInstruction instruction = new CardPlayedWithNoInstruction(IdGenerator.GetNewId(),true,card,0,card.GetHP(),E_Row.LOCAL_FIELD);
            return instruction;
        }
        
        /// <summary>
        /// Unit plays use the card's own row placement and the slot chosen in OnDragEnd.
        /// </summary>
        protected CardPlayedInstruction CreateInstructionForPlayingCard(CardController card, int positionId)
        {
            CardPlayedInstruction instruction = new CardPlayedInstruction(IdGenerator.GetNewId(),true,card,positionId,card.GetRowPlacement(),card.GetHP());
            return instruction;
        }
        
        protected CardPlayedWithNoInstruction CreateInstructionForPlayingCardWithoutTargets(CardController card, int positionId)
        {
            CardPlayedWithNoInstruction instruction = new CardPlayedWithNoInstruction(IdGenerator.GetNewId(),true,card,positionId,card.GetHP(),card.GetRowPlacement());
            return instruction;
        }

        /// <summary>
        /// Runs when CardSelectedState sees the pointer pass the threshold. Only LOCAL cards in the
        /// local hand or hero row can start a drag; any other card returns here without a state
        /// change and stays selected.
        /// </summary>
        protected virtual void OnDragBegin(CardController card)
        {
            if (!_enableControls) return;
            
            if (card.GetRow() == E_Row.LOCAL_HAND || card.GetRow() == E_Row.HERO)
            {
                if (card.who == E_CardWho.LOCAL)
                {
                    // For a spell, the predictor highlights the row the spell affects. Heroes and
                    // units highlight the row they are placed in.
                    if (card.CheckIsSpell())
                    {
                        E_Row rowSpell = card.GetSkillAffectedRow();
                        if (!predicted)
                        {
                            GameFXController.Instance.ShowPredictor(rowSpell, "PredictorFX");
                            predicted = true;
                        }
                    }
                    else if (card.CheckIsHero())
                    {
                        if (!predicted)
                        {
                            GameFXController.Instance.ShowPredictor(card.GetRowPlacement(), "PredictorFX");
                            predicted = true;
                        }
                    }
                    else
                    {
                        if (!predicted)
                        {
                            GameFXController.Instance.ShowPredictor(card.GetRowPlacement(), "PredictorFX");;
                            predicted = true;
                        }
                    }
                    
                    // The card is detached and pinned at its current position, so later moves come
                    // from the drag rather than from its parent row.
                    card.Unparent();
                    card.SetPosition(card.GetCurrentPosition());

                    // selectedCard is the same card as the parameter here, since the only caller
                    // passes it.
                    if (selectedCard.cardDragController != null)
                    {
                        selectedCard.cardDragController.enabled = true;
                    }

                    _interactionState = E_InteractionState.DRAGGING_CARD;
                    // Opens a placeholder slot in the target row so the row can make room during
                    // the drag. OnDragEnd and OnTimerEnd remove it.
                    LogicController.InsertEmptyCardForDrag(card.GetRowPlacement());
                    card.EnableColliderForDrag();
                    card.transform.localScale = new Vector3(1.2f,1.2f,1.2f);
                    
                    BoardController.instance.HideCardPreview(1f);
                }
            }
        }

        /// <summary>
        /// Decides the outcome of a release. A pointer ray that hits the layer-10 collider sends
        /// the card back. Otherwise spells and heroes are played at once, and units are played only
        /// if their row has a free space.
        /// </summary>
        protected virtual void OnDragEnd(CardController card)
        {
            card.HideCardSelected();
            
            //Check if its a card Local hand and if its local player.
            if (card.GetRow() == E_Row.LOCAL_HAND || card.GetRow() == E_Row.HERO)
            {
                if (card.who == E_CardWho.LOCAL)
                {
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit = new RaycastHit();
                    
                    // On a hit, the placeholder is removed and the row is re-sorted before the
                    // card returns, so the row closes the gap.
                    if (Physics.Raycast(ray, out hit, 100, layerFieldCollider))
                    {
                        Transform objectHit = hit.transform;
                        LogicController.RemoveEmptyCard(card.GetRowPlacement());
                        card.DisableColliderForDrag();
                        LogicController.SortRowAnimated(card.GetRowPlacement(),null);
                        
                        move = null;
                        
                        //go back to initPos
                        if (card.GetCardType() == E_CardType.HERO)
                        {
                            card.SetBackToInitPositionHero();
                        }
                        else
                        {
                            card.SetBackToInitPosition();
                        }
                    }
                    else
                    {
                        // The placeholder is removed first, before any slot index or row count is
                        // read below.
                        LogicController.RemoveEmptyCard(card.GetRowPlacement());
                        card.DisableColliderForDrag();
                        //its spell
                        if (card.CheckIsSpell())
                        {
                            // Input is switched off before the animation so no new selection can
                            // start while the spell plays.
                            _enableControls = false;
                            move = CreateInstructionForPlayingHeroOrSpellCard(card);
                            positionIdCurrentCard = 0;
                            card.PlaySoundDrop();
                            _enableControls = false;
                            // The lambda reads the field move when it runs, so move must still
                            // hold this instruction when the animation completes.
                            LocalMovementToPlaySpellCard(move,()=>
                            {
                                client.InstructionToProcess(move,isLocal);
                            });

                        }
                        //Hero Card
                        else if (card.GetCardType() == E_CardType.HERO)
                        {
                            // Unlike spells and units, a hero play leaves _enableControls on.
                            // _heroUsed then blocks dragging any hero card.
                            move = CreateInstructionForPlayingHeroOrSpellCard(card);
                            positionIdCurrentCard = 0;
                            _heroUsed = true;
                            LocalMovementToPlayHeroCard(move,()=>
                            {
                                client.InstructionToProcess(move,isLocal);
                            });
                        }
                        else //its normal card, units
                        {
                            if (LogicController.CheckFreeSpaceInRow(card.GetRowPlacement()))
                            {
                                int positionId = LogicController.GetCurrentCardPositionID(card.GetRowPlacement());
                                
                                _enableControls = false;//turn off controls after playing card
                                // At -1, the side of the row's centre the card was dropped on
                                // picks the slot. On the right the card is appended, so a row with
                                // 3 cards gives slot 3; on the left it goes to slot 0.
                                if (positionId == -1)
                                {
                                    if (LogicController.CheckIfCardPositionIsAtTheRightOfCenterPoint(card))
                                    {
                                        move = CreateInstructionForPlayingCard(card, LogicController.GetNumberOfCardsOnRow(card.GetRowPlacement()));
                                        positionIdCurrentCard = LogicController.GetNumberOfCardsOnRow(card.GetRowPlacement());
                                    }
                                    else
                                    {
                                        move = CreateInstructionForPlayingCard(card, 0);
                                        positionIdCurrentCard = 0;
                                    }
                                }
                                else
                                {
                                    move = CreateInstructionForPlayingCard(card, positionId);
                                    positionIdCurrentCard = positionId;
                                }

                                LocalMovementToPlayCard(move,()=>
                                {
                                    client.InstructionToProcess(move,isLocal);
                                });
                            }
                            else
                            {
                                // When the row is full, it is re-sorted, the card returns, and the
                                // 1.2 drag scale is reset to one.
                                LogicController.SortRowAnimated(card.GetRowPlacement(), null);
                                move = null;

                                //go back to initPos
                                if (card.GetCardType() == E_CardType.HERO)
                                {
                                    card.SetBackToInitPositionHero();
                                }
                                else
                                {
                                    card.SetBackToInitPosition();
                                }

                                card.transform.localScale = Vector3.one;
                            }

                        }
                    }
                }
            }
            // Runs for every release, including cards that failed the checks above, so the
            // predictor never outlives the drag.
            GameFXController.Instance.HideFXPredictor("PredictorFX");
            predicted = false;
        }

        /// <summary>
        /// Called each drag frame after CardDraggingState stores the new pointer position. Spells
        /// and heroes only follow the pointer. Units also re-sort their row around the dragged
        /// card, but only when the pointer ray misses layer 10 and CheckFreeSpaceInRowWithFakeCard
        /// allows it.
        /// </summary>
        protected virtual void OnDrag(CardController card)
        {
            if (card.GetRow() == E_Row.LOCAL_HAND || card.GetRow() == E_Row.HERO)
            {
                if (card.who == E_CardWho.LOCAL)
                {
                    card.SetPosition( card.GetCurrentMovementPosition() );

                    if (!card.CheckIsSpell() && !card.CheckIsHero())
                    {
                        //Check if we are between the area where the player can ,interact and place cards to move to the proper place
                        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                        RaycastHit hit = new RaycastHit();
                        if (Physics.Raycast(ray, out hit, 100, layerFieldCollider))
                        {
                            //for center position
                        }
                        else
                        {
                            if(LogicController.CheckFreeSpaceInRowWithFakeCard(card.GetRowPlacement()))
                            {
                                LogicController.SortRowOnDrag(card, card.GetRowPlacement());
                            }

                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// A card for which CheckIfTargetIsEnabled returns true gets no highlight or preview on
        /// press. OnTouchEnd skips it on release as well.
        /// </summary>
        protected virtual void OnTouch(CardController card)
        {
            if (card.CheckIfTargetIsEnabled())
            {
                return;
            }
            
            card.ShowCardSelected();
            LogicController.ShowCardPreview(card, null);     
        }

        protected virtual void OnTouchEnd(CardController card)
        {
            if (card.CheckIfTargetIsEnabled())
            {
                return;
            }
            card.HideCardSelected();
            BoardController.instance.HideCardPreview(0f);
        }

        /// <summary>
        /// Input path while controls are off: a press only previews a card and a release hides it.
        /// The state is set back to NONE, so nothing can be dragged.
        /// </summary>
        private void OnTouchEvents()
        {
            if (Input.GetMouseButtonDown(0))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit = new RaycastHit();
                // The ray length here is 100, against 500 in CheckForInputState.
                if (Physics.Raycast(ray, out hit, 100, layer))
                {
                    selectedCard = hit.transform.GetComponent<CardController>();
                    if (selectedCard != null)
                    {
                        // Cards in RIVAL_HAND are never highlighted or previewed.
                        if (selectedCard.GetRow() != E_Row.RIVAL_HAND)
                        {
                            OnTouch(selectedCard);
                        }
                    }
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (selectedCard != null)
                {
                    OnTouchEnd(selectedCard);
                    _interactionState = E_InteractionState.NONE;
                }

                selectedCard = null;
            }
        }
        /// <summary>
        /// Handler for the NONE state. With controls on, a press on a card outside RIVAL_HAND
        /// records the screen press point and moves to SELECTED_CARD. A press that hits nothing
        /// leaves the state at NONE.
        /// </summary>
        private void CheckForInputState()
        {
            if(!_enableControls)
            {
                OnTouchEvents();
                return;
            }
            
            if (Input.GetMouseButtonDown(0))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit = new RaycastHit();
                if (Physics.Raycast(ray, out hit, 500, layer))
                {
                    selectedCard = hit.transform.GetComponent<CardController>();
                    if (selectedCard != null)
                    {
                        if (selectedCard.GetRow() != E_Row.RIVAL_HAND)
                        {
                            _cardSelectedInitPosition = Input.mousePosition;
                            OnTouch(selectedCard);
                            _interactionState = E_InteractionState.SELECTED_CARD;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handler for SELECTED_CARD. A release ends the selection; otherwise, during the turn,
        /// pointer travel beyond the threshold starts a drag.
        /// </summary>
        private void CardSelectedState()
        {
            if (Input.GetMouseButtonUp(0))
            {
                OnTouchEnd(selectedCard);
                selectedCard = null;
                _interactionState = E_InteractionState.NONE;
                
            }
            else if(_enableControls)
            {
                // Once a hero has been played, any hero card is dropped from selection and the
                // state returns to NONE.
                if (selectedCard.GetCardType() == E_CardType.HERO && _heroUsed == true)
                {
                    selectedCard = null;
                    _interactionState = E_InteractionState.NONE;
                    return;
                }

                // Both points are in screen pixels here. For example, a 3-pixel move passes a
                // threshold of 2.
                heading = Input.mousePosition - _cardSelectedInitPosition;
                distance = heading.magnitude;
                if (distance > _cardDraggingDistanceThreshold)
                {
                    // From here on the field holds world positions, matching what
                    // CardDraggingState writes.
                    _cardSelectedInitPosition = selectedCard.transform.position;
                    OnDragBegin(selectedCard);
                }
            }
        }

        /// <summary>
        /// Handler for DRAGGING_CARD. A release hands the drop to the next frame through
        /// DRAG_END_CARD; otherwise the card follows the pointer.
        /// </summary>
        private void CardDraggingState()
        {
            if (Input.GetMouseButtonUp(0))
            {
                _interactionState = E_InteractionState.DRAG_END_CARD;
            }
            else
            {
                // The pointer is unprojected at the card's current depth from the camera, so the
                // card stays at that depth.
                float distance_to_screen = Camera.main.WorldToScreenPoint(selectedCard.transform.position).z;
                Vector3 worldPosMouse = (Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,
                    Input.mousePosition.y, distance_to_screen)));

                // Previous minus current position, so the momentum points against the motion. Only
                // the x and z parts are passed on.
                Vector3 deltaMouse = (lastMousePos - worldPosMouse);
                if (selectedCard.cardDragController != null)
                {
                    selectedCard.cardDragController.SetRotationMomentum((new Vector2(deltaMouse.x, deltaMouse.z)));
                }

                lastMousePos = worldPosMouse;


                _cardSelectedInitPosition = worldPosMouse;
                selectedCard.SetCurrentMovementPosition(worldPosMouse); 
                OnDrag(selectedCard);
            }
        }

        /// <summary>
        /// Handler for DRAG_END_CARD: resolves the drop and always returns the state to NONE.
        /// </summary>
        private void CardEndDraggingState()
        {
            OnDragEnd(selectedCard);
            selectedCard = null;
            _interactionState = E_InteractionState.NONE;
        }

        /// <summary>
        /// Runs one state handler per frame. After a timeout it does nothing until OnTurnBegin
        /// clears _timeOut.
        /// </summary>
        public override void Update()
        {
            if (_timeOut) return;
            switch (_interactionState)
            {
                case E_InteractionState.NONE:
                    CheckForInputState();
                    break;
                case E_InteractionState.SELECTED_CARD:
                    CardSelectedState();
                    break;
                case E_InteractionState.DRAGGING_CARD:
                    CardDraggingState();
                    break;
                case E_InteractionState.DRAG_END_CARD:
                    CardEndDraggingState();
                    break;
                case E_InteractionState.END_GAME:
                    
                    break;
                default:
                    break;
            }
        }

    }//class
}//namespace
