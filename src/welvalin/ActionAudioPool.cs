/*
 * Boot step that triggers SoundsGamePool's InitLoadAllSounds and completes as soon as that call
 * returns.
 */
using welvalin.core;
using welvalin.util;
using UnityEngine;

namespace welvalin
{ 
	public class ActionAudioPool : Action
	{

		protected override void DoStart()
		{
			Singleton<SoundsGamePool>.instance.InitLoadAllSounds();
            Complete();
        }

    }
}
