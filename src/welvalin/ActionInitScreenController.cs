/*
 * Boot action that registers the scene's ScreensController with Core and initialises it, then
 * calls Complete after a 0.1-second core timer. If no controller is found, only the delayed
 * completion runs.
 */
using welvalin.core;
using welvalin.gameplay;
using welvalin.ui;
using welvalin.util;
using UnityEngine;

namespace welvalin
{
    public class ActionInitScreenController : Action
    {
        protected override void DoStart()
        {
            ScreensController screensController = FindObjectOfType<ScreensController>();
            if (screensController != null)
            {
                Core.instance.screens = screensController;

            screensController.Init();
            }

            Core.instance.timer.StartTimer(0.1f, this, (cacheAction) => { (cacheAction.context as ActionInitScreenController).Wait(); });
        }

        private void Wait()
        {
            Complete();
        }
    }
}
