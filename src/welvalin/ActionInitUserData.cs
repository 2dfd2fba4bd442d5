/*
 * Passes its own Complete to UserDataController.Init, so the step ends when Init calls back; the
 * GET_USER flag is set once Init returns.
 */
using welvalin.core;
using welvalin.util;
using obsaren.API;
using UnityEngine;

namespace welvalin
{ 
	public class ActionInitUserData : Action
	{

		protected override void DoStart()
		{
			Debug.Log("init task of loading UUID and GetUser");

			Singleton<UserDataController>.instance.Init(Complete);

			Globals.AddValue(E_GlobalsToCheck.GET_USER, true);
		}
	}
}
