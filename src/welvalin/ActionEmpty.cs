/*
 * Does nothing except complete after a 0.1 timer delay started in DoStart.
 */
using UnityEngine;
using welvalin.core;
using obsaren.utils;

namespace welvalin {
	[System.Serializable]
	public class ActionEmpty :Action {


		public ActionEmpty() : base() {
		}

		protected override void DoStart() {
			Core.instance.timer.StartTimer(0.1f,this, (cacheAction) => {
				(cacheAction.context as ActionEmpty).Wait();
			});
		}

		private void Wait() {
			Complete();
		}

	}
}
