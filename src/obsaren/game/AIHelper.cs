/*
 * Holds the AI's simulation bookkeeping: candidate moves, the last processed predicted row, a
 * debugging flag and an initial heuristic value.
 */
using System.Collections.Generic;
using obsaren.game.AI;
using UnityEngine;
using welvalin.util;


namespace obsaren.game
{
	[System.Serializable]
	public class AIHelper
	{
		public List<PossibleAIMove> _AIpossibleMovesList = new List<PossibleAIMove>();
		public E_Row _LastProcesedPredictedRow;
		public bool isIADebugging;
		public int _initialBoardHeuristicLogic;
	}
}
