/*
 * Runs both sides of a card match. It creates one client controller for the local side and one for
 * the rival from a mode-to-type table, gives each side its own instruction queue, and sends board
 * events back to the matching controller. An instruction passed to InstructionToProcess marks the
 * client busy and joins its side's queue. When that queue reports completion, a short
 * animation-scaled timer calls ClientChangeTurn for that side. Turn begin and turn end run the
 * board's card triggers first, and only after they finish do they notify the controller or move
 * the board turn. Init must run before most other members, since they use the controllers and
 * queues it creates.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using welvalin.util;
using welvalin.core;
using obsaren.game;

using System.Linq;



public class ClientGame : MonoBehaviour 
{
	/// <summary>
	/// Each side has its own queue, so local and rival instructions are processed and cancelled
	/// independently of each other.
	/// </summary>
	InstructionsController _instructionsLocalController;
	InstructionsController _instructionsRivalController;
	
	ClientController _clientControllerLocal;		
	ClientController _clientControllerRival;	
	
	/// <summary>
	/// Set whenever an instruction is queued. It is cleared only by CancelCurrentInstruction or
	/// SetClientToNotBusy, never when a queue finishes on its own.
	/// </summary>
	bool _clientIsBusy;
	
	/// <summary>
	/// Holds the callback given to ProcessBoardTurnEnd until the TURN_END trigger finishes. A
	/// second call before then replaces the first callback.
	/// </summary>
	private System.Action onCompleteTurnEndTrigger;

	/*Instances of clientcontroller*/
	Dictionary<E_ClientControllerType, Type> clientFactory = new Dictionary<E_ClientControllerType, Type>() {
		{ E_ClientControllerType.TEST_BOT,		typeof(ClientControllerBot) },
		{ E_ClientControllerType.AI,      		typeof(ClientControllerAIGeneric) },
		{ E_ClientControllerType.LOCAL,       	typeof(ClientControllerLocal) },
		{ E_ClientControllerType.LOCALONLINE,  	typeof(ClientControllerLocalOnline) },
		{ E_ClientControllerType.RIVALONLINE,  	typeof(ClientControllerOnline) },
		{ E_ClientControllerType.TUTORIAL,  	typeof(ClientControllerTutorial) },
		{ E_ClientControllerType.LOCAL_TUTORIAL,typeof(ClientControllerTutorialLocal) }
	};

	/// <summary>
	/// Each mode is looked up in the factory table and created through its parameterless
	/// constructor, so a mode missing from the table throws KeyNotFoundException. The rival
	/// controller gets the decks in swapped order, so each controller treats its own deck as the
	/// local one.
	/// </summary>
	public void Init(E_ClientControllerType modeClient, E_ClientControllerType modeRival, DeckData localdeck, DeckData rivaldeck)
	{
		_instructionsLocalController = new InstructionsController();
		_instructionsRivalController = new InstructionsController();
		_clientControllerLocal = (ClientController) Activator.CreateInstance (clientFactory[modeClient]);
		_clientControllerRival = (ClientController) Activator.CreateInstance (clientFactory[modeRival]);
		_clientControllerLocal.Init(this, true, localdeck, rivaldeck);
		_clientControllerRival.Init (this, false, rivaldeck, localdeck);	
		
		// The local hand is always face up. The rival hand is face up only when
		// ShowRivalCardsInHand is set.
		BoardController.instance.ShowCardsBack(E_Row.LOCAL_HAND, false);
		if(Singleton<AppLauncher>.instance.ShowRivalCardsInHand)
		{
			BoardController.instance.ShowCardsBack(E_Row.RIVAL_HAND, false);
		}
		else
		{
			//here hidde rival cards for the normal game only
			BoardController.instance.ShowCardsBack(E_Row.RIVAL_HAND, true);
		}
	}

	void OnDestroy()
	{
		_clientControllerLocal.Destroy();
		_clientControllerRival.Destroy();
	}

	/// <summary>
	/// Cancels only the chosen side's current instruction, but clears the shared busy flag
	/// whichever side is cancelled.
	/// </summary>
	public void CancelCurrentInstruction(bool islocal)
	{
		if(islocal)
		{
			_instructionsLocalController.CancelCurrentInstruction();
		}
		else
		{
			_instructionsRivalController.CancelCurrentInstruction();
		}
		
		_clientIsBusy = false;
	}
	
	/// <summary>
	/// Starts the same delayed turn-change path that a finished queue starts, without touching
	/// either queue.
	/// </summary>
	public void FinishInstructions(bool islocal)
	{
		if(islocal)
		{
			OnAllInstructionsLocalExecutedCallback();
			
		}
		else
		{
			OnAllInstructionsRivalExecutedCallback();

		}
	}
	
	/// <summary>
	/// A null instruction is dropped and leaves the busy flag unchanged. Otherwise the instruction
	/// is appended, and the queue is told to process with the completion callback for that side.
	/// </summary>
	public void InstructionToProcess(Instruction instruction, bool islocal)
	{
		if(instruction == null)
			return;
		
		
		LogGenerator.Log("CLIENTGAME InstructionToProcess for local? "+islocal+" name "+instruction.GetType().Name+" "+Time.timeSinceLevelLoad);
		
		_clientIsBusy = true;
		if(islocal)
		{
			_instructionsLocalController.AddInstruction(instruction);
			_instructionsLocalController.ProcessNextInstructionsQueue(OnAllInstructionsLocalExecutedCallback);
		}
		else
		{
			_instructionsRivalController.AddInstruction(instruction);
			_instructionsRivalController.ProcessNextInstructionsQueue(OnAllInstructionsRivalExecutedCallback);
		}
	}
	
	/// <summary>
	/// The delay is 0.2 s times the animation multiplier; a multiplier of 2 gives 0.4 s. The timer
	/// passes this component back as context, and the lambda casts it to reach the instance.
	/// </summary>
	private void OnAllInstructionsLocalExecutedCallback()
	{
		Core.instance.timer.StartTimer
		(
			0.2f * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations, 
			this, 
			(cacheAction) =>
			{
				ClientGame instance = (cacheAction.context as ClientGame);
				instance.DelayedCompletedLocalInstructions();
			}
		);
	}
	
	private void DelayedCompletedLocalInstructions()
	{
		LogGenerator.Log("------");
		LogGenerator.Log("CLIENTGAME DelayedCompletedLocalInstructions - Calling ClientChangeTurn(true) "+Time.timeSinceLevelLoad);
		
		ClientChangeTurn(true);
	}
	
	/// <summary>
	/// A turn change is scheduled here only when the rival's current instruction is not an
	/// EndBoutInstruction.
	/// </summary>
	private void OnAllInstructionsRivalExecutedCallback()
	{
		EndBoutInstruction instruction = _instructionsRivalController.GetCurrentInstruction() as EndBoutInstruction;
		if(instruction == null)
		{
			Core.instance.timer.StartTimer
			(
				0.2f * Singleton<AppLauncher>.instance.TimeMultiplierForAnimations, 
				this, 
				(cacheAction) =>
				{
					ClientGame instance = (cacheAction.context as ClientGame);
					instance.DelayedCompletedRivalInstructions();
				}
			);
		}
		else
		{
			//client change turn is called from clientcontroller block finish game instruction actions
		}
		
	}
	
	private void DelayedCompletedRivalInstructions()
	{
		LogGenerator.Log("------");
		LogGenerator.Log("CLIENTGAME DelayedCompletedRivalInstructions - Calling ClientChangeTurn(false) "+Time.timeSinceLevelLoad);
		
		ClientChangeTurn(false);
	}
	
	/// <summary>
	/// Each controller returns its own deck from GetLocalDeck, so the rival's deck comes from the
	/// rival controller.
	/// </summary>
	public DeckData GetDeck(bool islocal)
	{
		return islocal ? _clientControllerLocal.GetLocalDeck() : _clientControllerRival.GetLocalDeck();
	}
	
	public bool CheckIfClientIsBusy()
	{
		return _clientIsBusy;
	}
	
	public void SetClientToNotBusy()
	{
		_clientIsBusy = false;
	}
	
	/// <summary>
	/// Runs the TURN_BEGIN card skills on the board first. The side's OnTurnBegin is called only
	/// from the callback, after those skills finish.
	/// </summary>
	public void TurnBegin(bool islocal)
	{
		LogGenerator.Log("CLIENTGAME turn begin to process cards "+Time.timeSinceLevelLoad);
		if(islocal)
		{
			BoardController.instance.ProcessTurnCardsTrigger(E_SkillTriggerType.TURN_BEGIN, OnTurnTriggerFinishedLocalCallback);			
		}
		else
		{
			BoardController.instance.ProcessTurnCardsTrigger(E_SkillTriggerType.TURN_BEGIN, OnTurnTriggerFinishedRivalCallback);
		}
	}

	private void OnTurnTriggerFinishedLocalCallback()
	{
		LogGenerator.Log("CLIENTGAME OnTurnTriggerFinishedLocalCallback "+Time.timeSinceLevelLoad);
		_clientControllerLocal.OnTurnBegin ();
	}

	private void OnTurnTriggerFinishedRivalCallback()
	{
		LogGenerator.Log("CLIENTGAME OnTurnTriggerFinishedRivalCallback "+Time.timeSinceLevelLoad);
		
		_clientControllerRival.OnTurnBegin ();
	}
	
	public void ClientChangeTurn(bool islocal)
	{
		if(islocal)
		{
			_clientControllerLocal.OnChangeTurn ();
		}
		else
		{
			_clientControllerRival.OnChangeTurn ();
		}
	}
	
	public void ClientEndBout(bool islocal)
	{
		if(islocal)
		{
			_clientControllerLocal.OnEndBout ();
		}
		else
		{
			_clientControllerRival.OnEndBout ();
		}
	}
	
	public void ClientPassBout(bool islocal)
	{
		if(islocal)
		{
			_clientControllerLocal.OnPassBout ();
		}
		else
		{
			_clientControllerRival.OnPassBout ();
		}
	}
	
	/// <summary>
	/// Both turns are ended before either controller is told the game has ended.
	/// </summary>
	public void ClientEndGame()
	{
		_clientControllerLocal.OnTurnEnd ();
		_clientControllerRival.OnTurnEnd ();
		_clientControllerLocal.OnGameEnd ();
		_clientControllerRival.OnGameEnd ();
	}
	
	public void ClientFinishGame(EndGameInstruction instruction, bool islocal)
	{
		if(islocal)
		{
			_clientControllerLocal.OnFinishGame (instruction);
		}
		else
		{
			_clientControllerRival.OnFinishGame (instruction);
		}
	}

	/// <summary>
	/// Forwarded only when the local controller is a ClientControllerLocalOnline and
	/// CheckSendInstructionDelayed returns true. In every other case the call does nothing.
	/// </summary>
	public void ClientPlayTargetCard(E_SkillType skilltype, int skillId, int cardPositionId, E_Row currentRow)
	{
		ClientControllerLocalOnline clientLocal = _clientControllerLocal as ClientControllerLocalOnline;
		if(clientLocal != null && clientLocal.CheckSendInstructionDelayed())
		{
			clientLocal.PlayTargetedCard(skilltype, skillId, cardPositionId, currentRow);
		}
	}

	public void BoardAddCardSpellToBoard(CardController card, bool islocal)
	{
		BoardController.instance.AddCardSpellToBoard(card, islocal);
	}

	public void BoardShowTurnBoutFX()
	{
		BoardController.instance.ShowVisualTurnBoutFX();
	}

	/// <summary>
	/// The callback is chosen by side, so a timeout reaches only that side's OnTimerEnd.
	/// </summary>
	public void BoardInitTimerTurn(bool isLocal)
	{
		if(isLocal)
		{
			BoardController.instance.InitTurnTimer(OnTimeOutLocalCallback);
		}
		else
		{
			BoardController.instance.InitTurnTimer(OnTimeOutRivalCallback);
		}
	}
	
	public void BoardStopTimerTurn()
	{
		BoardController.instance.StopTurnTimer();
	}
	
	private void OnTimeOutLocalCallback()
	{
		_clientControllerLocal.OnTimerEnd();
	}
	
	private void OnTimeOutRivalCallback()
	{
		_clientControllerRival.OnTimerEnd();
	}
	
	/// <summary>
	/// Empties both queues before the board handles the timeout.
	/// </summary>
	public void BoardTimerEnded()
	{
		//cancel all instructions
		_instructionsLocalController.CancelAll();
		_instructionsRivalController.CancelAll();
		BoardController.instance.Timeout();
	}
	
	/// <summary>
	/// After the TURN_END skills this path always changes the board turn. ProcessBoardTurnEnd
	/// instead lets the caller decide what happens next.
	/// </summary>
	public void BoardTurnEnd()
	{
		LogGenerator.Log("CLIENTGAME BoardTurnEnd to process end turn cards "+Time.timeSinceLevelLoad);
		
		BoardController.instance.ProcessTurnCardsTrigger(E_SkillTriggerType.TURN_END, OnTurnEndTriggerFinishedCallback);	//the callback should call BoardChangeTurn
	}
	
	private void OnTurnEndTriggerFinishedCallback()
	{
		LogGenerator.Log("CLIENTGAME BoardTurnEnd OnTurnEndTriggerFinishedCallback "+Time.timeSinceLevelLoad);
		
		BoardChangeTurn();
	}
	
	/// <summary>
	/// localClient is only written to the log; both overloads behave the same.
	/// </summary>
	public void ProcessBoardTurnEnd(bool localClient, System.Action oncompleteTurnEndTrigger)
	{
		onCompleteTurnEndTrigger = oncompleteTurnEndTrigger;
		LogGenerator.Log("CLIENTGAME ProcessBoardTurnEnd with local or rival "+localClient+" "+Time.timeSinceLevelLoad);
		
		BoardController.instance.ProcessTurnCardsTrigger(E_SkillTriggerType.TURN_END, OnProcessTurnEndTriggerFinishedCallback);
	}

	public void ProcessBoardTurnEnd( System.Action oncompleteTurnEndTrigger)
	{
		onCompleteTurnEndTrigger = oncompleteTurnEndTrigger;
		LogGenerator.Log("CLIENTGAME ProcessBoardTurnEnd "+Time.timeSinceLevelLoad);
		
		BoardController.instance.ProcessTurnCardsTrigger(E_SkillTriggerType.TURN_END, OnProcessTurnEndTriggerFinishedCallback);
	}
	
	/// <summary>
	/// The stored callback is cleared after it runs, so a later trigger completion does not run it
	/// again.
	/// </summary>
	private void OnProcessTurnEndTriggerFinishedCallback()
	{
		LogGenerator.Log("CLIENTGAME OnProcessTurnEndTriggerFinishedCallback "+Time.timeSinceLevelLoad);
		
		if(onCompleteTurnEndTrigger != null)
		{
			onCompleteTurnEndTrigger();
		}
		onCompleteTurnEndTrigger = null;
	}
	
	public void BoardTurnBegin()
	{
		
	}
	
	public void BoardChangeTurn()
	{
		LogGenerator.Log("CLIENTGAME BoardChangeTurn "+Time.timeSinceLevelLoad);
		
		BoardController.instance.ChangeBoardTurn();
	}
	
	public void BoardEndBout()
	{
		BoardController.instance.ForceEndBout();
	}
	
	public void BoardEndBoutFromtimeout()
	{
		BoardController.instance.ForceEndBoutFromTimeout();
	}
	
	public void BoardForceWinner(E_PlayerType player)
	{
		BoardController.instance.ForceWinner(player);
	}
	
	/// <summary>
	/// Returns the rival only when its runtime type is exactly ClientControllerTutorial. Any other
	/// type, including a subclass, gives null.
	/// </summary>
	public ClientControllerTutorial GetTutorialController()
	{
		if(_clientControllerRival.GetType() == typeof(ClientControllerTutorial))
		{
			return _clientControllerRival as ClientControllerTutorial;
		}
		return null;
	}
	
	public ClientControllerTutorialLocal GetLocalController()
	{
		if(_clientControllerLocal.GetType() == typeof(ClientControllerTutorialLocal))
		{
			return _clientControllerLocal as ClientControllerTutorialLocal;
		}
		return null;
	}


	/// <summary>
	/// Only the local controller is updated each frame; the rival controller gets no Update call
	/// from here.
	/// </summary>
	void Update()
	{
		if(_clientControllerLocal != null)
		{
			_clientControllerLocal.Update();
		}
	}
	
}
