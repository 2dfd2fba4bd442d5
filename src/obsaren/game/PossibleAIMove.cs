/*
 * Serializable record of one candidate card play: the card, its destination row and slot, an
 * optional target slot and row, and two scores, with a copy constructor.
 */
using UnityEngine;

namespace obsaren.game
{
    [System.Serializable]
    public class PossibleAIMove
    {
        public int finalHeuristic;
        public CardController cardToPlay;
        public E_Row rowToBePlayed;
        public int destPosIdToBePlayed;
        public CardController objCard;
        public bool isLocal;
        public int scoreDiff;
        /// <summary>
        /// Starts at -1 rather than 0, unlike the other fields, which keep language defaults.
        /// </summary>
        public int positionIdForTarget = -1;
        public E_Row rowTargetCard;

        public PossibleAIMove()
        {
        }

        /// <summary>
        /// Copies every field one by one. The CardController fields copy references, so both
        /// instances share the same card objects.
        /// </summary>
        public PossibleAIMove(PossibleAIMove source)
        {
            finalHeuristic = source.finalHeuristic;
            cardToPlay = source.cardToPlay;
            rowToBePlayed = source.rowToBePlayed;
            destPosIdToBePlayed = source.destPosIdToBePlayed;
            objCard = source.objCard;
            isLocal = source.isLocal;
            scoreDiff = source.scoreDiff;
            positionIdForTarget = source.positionIdForTarget;
            rowTargetCard = source.rowTargetCard;
        }
    }
}
