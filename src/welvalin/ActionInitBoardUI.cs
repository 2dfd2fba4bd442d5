/*
 * Initialises and opens the board screen, then completes at once.
 */
using UnityEngine;
using welvalin.core;

namespace welvalin {
	[System.Serializable]
	public class ActionInitBoardUI:Action {


		public ActionInitBoardUI() : base() {
		}

		protected override void DoStart() {
			BoardUI board = Core.instance.screens.GetScreen<BoardUI>();
			board.Init();
			board.OpenScreen();
			Complete();
		}
	}
}
