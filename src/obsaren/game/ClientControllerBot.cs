/*
 * Fills in the ClientController turn callbacks for this controller. Turn begin and turn change
 * only log, and turn end clears the pending move. A bout end is forwarded to the client board, and
 * a pass does nothing.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace obsaren.game
{
    public class ClientControllerBot : ClientController
    {

        private enum E_AIState
        {
            PLAYINGCARD,
            PLAYEDCARD,
            ATTACKING,
            NONE
        }

        private Action<Instruction> onCompletedInstruction;
        private Action<E_SkillTriggerType> onCompleteAction;

        private E_AIState aiState = E_AIState.NONE;

        private CardPlayedInstruction move;

        private int totalCardsInRow;

        private CardController currentCardPlayed;

        private int totalcardsPlayedTEST;

        private int randNum = -1;


        public ClientControllerBot(){}
        
        public override void Init(ClientGame client,bool islocal,DeckData decklocal,DeckData deckrival)
        {
            base.Init(client,islocal,decklocal,deckrival);
            // Reads the card count of the RIVAL_HAND row once, after the base Init has run.
            totalCardsInRow = LogicController.GetNumberOfCardsOnRow(E_Row.RIVAL_HAND);
        }

        public override void OnTurnBegin()
        {
            Debug.Log("TurnBegin AI");
            
        }

        public override void OnTurnEnd()
        {
            Debug.Log("TurnEnd");
            // Clears the pending move so it does not carry into the next turn.
            move = null;
        }

        public override void OnChangeTurn()
        {
            Debug.Log("ChangeTurn client AI");
        }

        public override void OnEndBout()
        {
            client.BoardEndBout();
        }

        public override void OnPassBout()
        {
            
        }
    }//class
}//namespace
