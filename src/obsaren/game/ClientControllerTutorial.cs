/*
 * Plays the scripted rival in a tutorial match. Queued TutorialSteps are taken one per turn and
 * each is turned into a card-played instruction. That instruction is animated and then handed to
 * ClientGame as a rival instruction. OnTurnBegin waits one second before taking the next step.
 * OnChangeTurn keeps the rival playing while steps remain or cards can still be played, and
 * otherwise ends the turn on the board. Once the steps run out, the next step ends the bout.
 */
using UnityEngine;
using System.Collections.Generic;
using welvalin.util;
using welvalin.core;

namespace obsaren.game
{
	public class ClientControllerTutorial : ClientController
	{

		public TutorialStep currentStep;
		public Instruction currentInstruction;

		public CardController currentCard;
		public CardController currentObjCard;

		int _tutorialStep;

		public List<TutorialStep> tutorialSteps = new List<TutorialStep>();

		public TutorialController TutController = Singleton<TutorialController>.instance;

		private bool _tutorialAbsoluteInteractionControl = true;


		bool _rivalFieldHelperActive;

		public ClientControllerTutorial()
		{
			
		}


		/// <summary>
		/// In TUTORIAL_2 a step for one fixed card is queued here, so it runs before any step added
		/// later through AddTutorialStep.
		/// </summary>
		override public void Init( ClientGame client, bool islocal, DeckData decklocal, DeckData deckrival )
		{
			base.Init(client, islocal, decklocal, deckrival);

			if(Singleton<UserDataController>.instance.getGameModeSelected() == E_GameMode.TUTORIAL_2)
			{
				//coraza card from rival deck play
				TutorialStep step = new TutorialStep ();
				step.cardToPlayID = "ARMADURAS_CORAZA1";
				tutorialSteps.Add (step);
			}

			E_GameMode originalMode = Singleton<UserDataController>.instance.getGameModeSelected();
			MPAnalytics.sendEvent("Tutorial_Init", new Dictionary<string, object>{{"GameMode",originalMode.ToString()}});
		}

		public void AddTutorialStep(TutorialStep _step)
		{
			tutorialSteps.Add(_step);
		}

		public void SetTutorialUserInteraction(bool enable)
		{
			_tutorialAbsoluteInteractionControl = enable;	
		}


		public override void OnTurnBegin ()
		{
			Core.instance.timer.StartTimer (
				1.0f, 
				this, 
				(cacheAction) =>
			{
				ClientControllerTutorial instance = (cacheAction.context as ClientControllerTutorial);
				instance.NextTutorialStep();
			});
		}

		public override void OnTurnEnd ()
		{

		}

		/// <summary>
		/// Remaining steps are checked first, then whether the rival (false) can still play cards.
		/// Only when both fail does the turn end.
		/// </summary>
		public override void OnChangeTurn ()
		{
			if(tutorialSteps.Count > 0)
			{
				OnTurnBegin();
			}
			else if(LogicController.CheckIfCanPlayMoreCards(false))
			{
				OnTurnBegin();	
			}
			else
			{
				OnTurnEnd();
				client.BoardTurnEnd();
			}
		}

		public override void OnEndBout ()
		{
			OnTurnEnd();
			client.BoardEndBout();
		}

		public override void OnPassBout ()
		{
			OnTurnEnd();
		}


		/// <summary>
		/// Steps are taken first in, first out from index 0. A pass-bout step ends the bout instead
		/// of playing a card, and so does an empty list.
		/// </summary>
		void NextTutorialStep()
		{
			if(tutorialSteps.Count > 0)
			{
				TutorialStep step = tutorialSteps[0];
				currentStep = step;
				tutorialSteps.RemoveAt(0);
				if(step.isPassBoutInstruction)
				{
					OnEndBout();
				}
				else
				{
					GenerateInstructionFromTutorialStepData(step);
				}
			}
			else
			{
				OnEndBout();
			}
		}

		void GenerateInstructionFromTutorialStepData( TutorialStep step )
		{
			if(step.isHeroPlayInstruction)
			{
				// A hero step plays the rival hero at position 0 on RIVAL_FIELD with its current
				// HP.
				CardPlayedInstruction move = new CardPlayedInstruction(
					IdGenerator.GetNewId(),
					false,
					BoardController.instance.GetHero(E_CardWho.RIVAL),
					0,
					E_Row.RIVAL_FIELD,
					BoardController.instance.GetHero(E_CardWho.RIVAL).GetHP());
				RivalMovementToPlayHeroCard(move, ()=>{
					client.InstructionToProcess(move, false);
					TutController.RivalHeroHelper();
				});
			}
			else
			{


				// If several hand cards match the step's id, the last match wins. currentCard is
				// reset to null in each play callback, which lets the fallback below detect a miss
				// on the next step.
				foreach(CardController card in LogicController.GetCardsFromRow(E_Row.RIVAL_HAND))
				{
					if(card.GetId() == step.cardToPlayID)
					{
						currentCard = card;
					}
				}

				// The fallback takes the first card in the rival hand, so it needs the hand to
				// hold at least one card.
				if(currentCard == null)
				{
					//just if the stepid card is not found
					currentCard = LogicController.GetCardsFromRow(E_Row.RIVAL_HAND)[0];
				}

				E_Row landPlayerRow = LogicController.ConvertCurrentRowIntoDestinationRow(E_CardWho.RIVAL, currentCard.GetRowPlacement());
				if(string.IsNullOrEmpty(step.cardToTargetID))
				{
					CardPlayedInstruction move = new CardPlayedInstruction(
						IdGenerator.GetNewId(), false, currentCard, step.positionToBePlayed, landPlayerRow, currentCard.GetHP());

					if(currentCard.CheckIsSpell())
					{
						RivalMovementToPlaySpellCard(move, ()=>{
							TutController.CheckForAnchorHelper(currentCard);
							TutController.CheckForRivalField(currentCard);
							client.InstructionToProcess(move, false);
							currentCard = null;
						});
					}
					else
					{
						RivalMovementToPlayCard(move, ()=>{
							TutController.CheckForAnchorHelper(currentCard);
							TutController.CheckForRivalField(currentCard);
							client.InstructionToProcess(move, false);

							currentCard = null;
						});
					}

				}
				else
				{
					// The target row is the field opposite the landing row. A card landing on
					// RIVAL_FIELD targets LOCAL_FIELD; one landing on LOCAL_FIELD, or on any other
					// row, targets RIVAL_FIELD.
					List<int> listTargetCard = new List<int>();
					E_Row row = E_Row.RIVAL_FIELD;
					if(landPlayerRow == E_Row.LOCAL_FIELD)
					{
						row = E_Row.RIVAL_FIELD;
					}
					else if(landPlayerRow == E_Row.RIVAL_FIELD)
					{
						row = E_Row.LOCAL_FIELD;	
					}
					else
					{
						row = E_Row.RIVAL_FIELD;
					}

					// This stores the chosen target, and the list sent with the move holds the
					// target's position.
					currentObjCard = Singleton<TutorialController>.instance.GetTargetOrTopCardInRow(row, step.cardToTargetID, step.targetAvoidSpawn);
					listTargetCard.Add(currentObjCard.GetPositionID());
					CardPlayedWithTargetsInstruction move = new CardPlayedWithTargetsInstruction
					(
						IdGenerator.GetNewId(), false, currentCard, step.positionToBePlayed,
						landPlayerRow, row, currentCard.GetHP(), listTargetCard);

					// Spells, heroes and other cards each use their own rival animation. All three
					// then run the same helper checks and queue the move.
					if(currentCard.CheckIsSpell())
					{
						RivalMovementToPlaySpellCard(move, ()=>{
							TutController.CheckForAnchorHelper(currentCard);
							TutController.CheckForRivalField(currentCard);
							client.InstructionToProcess(move, false);
							currentCard = null;
						});
					}
					else if(currentCard.CheckIsHero())
					{
						RivalMovementToPlayHeroCard(move, ()=>{
							TutController.CheckForAnchorHelper(currentCard);
							TutController.CheckForRivalField(currentCard);
							client.InstructionToProcess(move, false);
							currentCard = null;
						});
					}
					else
					{
						RivalMovementToPlayCard(move, ()=>{
							TutController.CheckForAnchorHelper(currentCard);
							TutController.CheckForRivalField(currentCard);
							client.InstructionToProcess(move, false);
							currentCard = null;
						});
					}
				}
			}
		}
	}
}
