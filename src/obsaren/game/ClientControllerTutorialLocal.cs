/*
 * Handles the local player during a tutorial. It extends ClientControllerLocal and uses
 * TutorialController flags to decide which card drags may start. Each play, pass or game end is
 * reported to the tutorial as a completed step. OnTurnBegin re-enables controls and asks the
 * tutorial for its next step. Per-frame input runs only while the tutorial's interaction flag is
 * true.
 */
using UnityEngine;
using System.Collections.Generic;
using welvalin.util;

namespace obsaren.game
{
	public class ClientControllerTutorialLocal : ClientControllerLocal
	{


		public TutorialStep currentStep;
		public Instruction currentInstruction;

		public CardUI currentCard;
		public CardUI currentObjCard;

		public List<TutorialStep> tutorialSteps = new List<TutorialStep>();

		public TutorialController TutController = Singleton<TutorialController>.instance;

		public override void Init( ClientGame client, bool islocal, DeckData decklocal, DeckData deckrival )
		{
			base.Init(client, islocal, decklocal, deckrival);
			Debug.Log("init tutorial local");
			TutController.SetTutorialInit();
		}


		/// <summary>
		/// Does not call the base turn-begin. It resets the control and timeout flags itself and
		/// then lets the tutorial drive the turn.
		/// </summary>
		public override void OnTurnBegin ()
		{
			_enableControls = true;
			_timeOut = false;
			TutController.HideMessages(true);
			TutController.SetUserInteraction(true);
			TutController.GetNextTutorialStep();
		}

		public override void OnTurnEnd ()
		{
			base.OnTurnEnd();
		}

		public override void OnChangeTurn ()
		{
			base.OnChangeTurn();

		}

		override public void OnEndBout ()
		{
			OnTurnEnd();
			client.BoardEndBout();
		}

		/// <summary>
		/// The pass-bout requirement is cleared before the step is marked complete.
		/// </summary>
		override public void OnPassBout ()
		{
			TutController.SetPassBoutLocal(false);
			TutController.completedTutorialStep();
			OnTurnEnd();
		}

		/// <summary>
		/// The pass-bout flag is cleared before the base game-end handling runs. The step is
		/// completed afterwards.
		/// </summary>
		override public void OnFinishGame( EndGameInstruction instruction )
		{
			TutController.SetPassBoutLocal(false);
			base.OnFinishGame( instruction );
			TutController.completedTutorialStep();
		}

		/// <summary>
		/// Checks run in this order. While a pass-bout is pending, every drag is blocked with a
		/// message. When a hero is forced, only hero cards may be dragged. Otherwise non-hero cards
		/// always drag, and heroes drag only if _isHeroEnabled is set.
		/// </summary>
		override protected void OnDragBegin ( CardController card )
		{
			if(TutController._passBoutLocalInstruction)
			{
				TutController.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, TutController.timeToPassMsg, E_TutorialMessageStyle.NONE, string.Empty, null);
			}
			else
			{
				if(TutController._isLocalForcedHero)
				{
					if(card.CheckIsHero())
					{
						base.OnDragBegin(card);
					}
					else
					{
						TutController.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, TutController.heroForcedMsg, E_TutorialMessageStyle.NONE, string.Empty, null);
					}
				}
				else
				{
					if(TutController._isHeroEnabled)
					{
						base.OnDragBegin(card);
					}
					else
					{
						if(!card.CheckIsHero())
						{
							base.OnDragBegin(card);
						}
						else
						{
							TutController.ShowMessage(E_TutorialMessageType.NORMAL_MESSAGE, TutController.heroDisabledMsg, E_TutorialMessageStyle.NONE, string.Empty, null);
						}
					}
				}
			}//pass bout
		}

		/// <summary>
		/// Only local-owned cards from the hand or hero row are handled. A raycast hit on
		/// layerFieldCollider sends the card back to its start position, while a miss plays it.
		/// </summary>
		override protected void OnDragEnd ( CardController card )
		{
			card.HideCardSelected();
			if(card.GetRow() == E_Row.LOCAL_HAND || card.GetRow() == E_Row.HERO)
			{
				if(card.who == E_CardWho.LOCAL)
				{
					Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
					RaycastHit raycastHit;
					if (Physics.Raycast(ray, out raycastHit, 100f, layerFieldCollider))
					{
						Transform hitObject = raycastHit.transform;
						LogicController.RemoveEmptyCard(card.GetRowPlacement());
						card.DisableColliderForDrag();

						LogicController.SortRowAnimated(card.GetRowPlacement(), null);
						move = null;

						if(card.GetCardType() == E_CardType.HERO)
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
						LogicController.RemoveEmptyCard(card.GetRowPlacement());
						card.DisableColliderForDrag();
						// A spell always goes to LOCAL_FIELD position 0, wherever it was dropped,
						// and it disables controls until the next turn.
						if(card.CheckIsSpell())
						{
							move = null;
							move = new CardPlayedInstruction(IdGenerator.GetNewId(), true, card, 0, E_Row.LOCAL_FIELD, card.GetHP());
							positionIdCurrentCard = 0;
							
							card.PlaySoundDrop();
							_enableControls = false;

							if(card.GetCardType() == E_CardType.HERO)
							{
								_heroUsed = true;
							}

							/* control tutorial */
							TutController.completedTutorialStep();
							/* end control tutorial */


							LocalMovementToPlaySpellCard(move, ()=>{
								client.InstructionToProcess(move, isLocal);
								TutController.checkForTargetHelper(card);
							});
						}
						else if(card.GetCardType() == E_CardType.HERO)
						{
							move = CreateInstructionForPlayingHeroOrSpellCard(card);
							positionIdCurrentCard = 0;
							_heroUsed = true;

							/* control tutorial */
							TutController.completedTutorialStep();
							/* end control tutorial */

							LocalMovementToPlayHeroCard(move, ()=>{
								client.InstructionToProcess(move, isLocal);
							});
						}
						else
						{
							// A spaceFree of -1 means the card was dropped outside the open slots.
							// Right of center appends it after the existing cards (three cards
							// gives position 3); otherwise it goes to position 0.
							if(LogicController.CheckFreeSpaceInRow(card.GetRowPlacement()))
							{
								int spaceFree = LogicController.GetCurrentCardPositionID(card.GetRowPlacement());
								_enableControls = false;
									if(spaceFree == -1)
									{
										//card is placed outside the disponible space
										if(LogicController.CheckIfCardPositionIsAtTheRightOfCenterPoint(card))
										{
											move = CreateInstructionForPlayingCard(card, LogicController.GetNumberOfCardsOnRow(card.GetRowPlacement()));
											positionIdCurrentCard = LogicController.GetNumberOfCardsOnRow(card.GetRowPlacement());
										}
										else
										{
											//position left
											move = CreateInstructionForPlayingCard(card, 0);
											positionIdCurrentCard = 0;
										}
									}
									else
									{
										move = CreateInstructionForPlayingCard(card, spaceFree);
										positionIdCurrentCard = spaceFree;
									}

									if(card.GetCardType() == E_CardType.HERO)
									{
										_heroUsed = true;
										
										/* control tutorial */
										TutController.completedTutorialStep();
										/* end control tutorial */

										LocalMovementToPlayHeroCard(move, ()=>{
											client.InstructionToProcess(move, isLocal);
											TutController.isLocalHeroActive(false);
										});
									}
									else
									{
										/* control tutorial */
										TutController.completedTutorialStep();
										/* end control tutorial */

										LocalMovementToPlayCard(move, ()=>{
											client.InstructionToProcess(move, isLocal);
											TutController.checkForEOTHelper(card);
											TutController.checkForDRHelper(card);
											TutController.checkForTargetHelper(card);
											TutController.checkForDivineHelper(card);
										});
									}
							}
							else
							{
								// With no free space the row is re-sorted, the pending move is
								// dropped, and the card goes back to its start position at normal
								// scale.
								LogicController.SortRowAnimated(card.GetRowPlacement(), null);
								move = null;
								if(card.GetCardType() == E_CardType.HERO)
								{
									card.SetBackToInitPositionHero();
								}
								else
								{
									card.SetBackToInitPosition();
								}
								card.transform.localScale = Vector3.one;
							}
						}//else card is no spell
					}//else nothing was hit
				}
			}
			// Runs after every drag end, including ones not handled above, so the predictor effect
			// and the predicted flag are always reset.
			GameFXController.Instance.HideFXPredictor("PredictorFX");
			TutController.clientGame.GetLocalController().predicted = false;
		}

		override protected void OnDrag ( CardController card )
		{
			base.OnDrag(card);
		}

		override protected void OnTouch ( CardController card )
		{
			base.OnTouch(card);
		}
			
		override protected void OnTouchEnd ( CardController card )
		{
			base.OnTouchEnd(card);
			// After a touch, the tutorial messages are hidden while the target helper is active.
			if(TutController._isTargetHelperActived)
			{
				TutController.HideMessages(true);
			}
		}

		/// <summary>
		/// Base input handling is skipped entirely while the tutorial's interaction flag is false.
		/// </summary>
		public override void Update()
		{
			if(TutController._tutorialAbsoluteInteractionControl)
			{
				base.Update();
			}
		}

	}//end of class
}//end of namespace
