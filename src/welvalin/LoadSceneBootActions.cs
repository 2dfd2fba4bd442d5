/*
 * ActionsController subclass whose Init override only forwards the file name and completion
 * callback to the base.
 */
using welvalin.core;
using welvalin.util;
using UnityEngine;

namespace welvalin
{
    public class LoadSceneBootActions : ActionsController
    {
        public override void Init(string fileName, System.Action onTasksDone = null)
        {
            base.Init(fileName, onTasksDone);
        }
    }
}
