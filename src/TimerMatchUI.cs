/*
 * Runs a per-turn countdown that ticks once a second on the shared core timer. It shows a text and
 * slider only in the last seconds, shakes the board camera near the end, and invokes a callback
 * when time runs out. StartTimer resets the count and schedules the first tick, and each
 * UpdateEachSecond schedules the next. The chain stops once a tick reaches zero or StopTimer
 * cancels the pending id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using welvalin.core;
using welvalin.util;
using welvalin.util.interfaces;

[System.Serializable]
public class TimerMatchUI
{
    [SerializeField] private Text timerOnlineText;
    [SerializeField] private Slider timerOnlineSlider;
    [SerializeField] private int showVisualTimer = 10;
    [SerializeField] private int showAlertTimer = 5;
    private int timePerTurnSeconds = 30;
    private int timeleft;

    private System.Action onTimerEnd;
	private uint timerLeftRoundId;

	public void Init(int timer)
	{
        timePerTurnSeconds = timer;
	}

    public void StartTimer(System.Action ontimerEnd)
    {
        // StopTimer clears onTimerEnd, so it must run before the new callback is stored.
        StopTimer();

        onTimerEnd = ontimerEnd;

        timeleft = timePerTurnSeconds;
        timerLeftRoundId = Core.instance.timer.StartTimerId(1f, this, delegate (TimerClass cacheAction) { (cacheAction.context as TimerMatchUI).UpdateEachSecond(); });
    }

    public void StopTimer()
    {
        if (Core.instance.timer != null)
            Core.instance.timer.StopTimerWithID(timerLeftRoundId);

        timeleft = 0;
        DeactivateVisualTimer();

        onTimerEnd = null;
    }

    public void Destroy()
    {
        StopTimer();
    }

    private void ActivateVisualTimer()
    {
        timerOnlineText.gameObject.SetActive(true);
        timerOnlineSlider.gameObject.SetActive(true);
    }

    private void DeactivateVisualTimer()
    {
        if (timerOnlineText != null)
            timerOnlineText.gameObject.SetActive(false);

        if (timerOnlineSlider != null)
            timerOnlineSlider.gameObject.SetActive(false);
    }

    private void TimerEnded()
    {
        // The callback is cleared after it runs, so a single countdown ends at most once.
        if (onTimerEnd != null)
        {
            onTimerEnd.Invoke();
        }

        onTimerEnd = null;
    }

    void UpdateEachSecond()
    {
        // The id of the tick that just fired is cleared here. It is replaced only if another tick
        // is scheduled below.
        timerLeftRoundId = 0;

        bool boardAnimating = true;
        if (boardAnimating)
        {
            timeleft--;
            if (timeleft <= 0)
            {
                timeleft = 0;
                DeactivateVisualTimer();
                TimerEnded();
            }
            else
            {
                // With the defaults of 10 and 5, the text and slider appear from 9 seconds left,
                // and the camera shakes at 4, 3, 2 and 1.
                if (timeleft < showVisualTimer)
                {
                    ActivateVisualTimer();

                    if (timeleft < showAlertTimer)
                    {
                        BoardController.instance.ShakeBoardCam();
                    }
                }
                else
                {
                    DeactivateVisualTimer();
                }

                timerLeftRoundId = Core.instance.timer.StartTimerId(1, this, delegate (TimerClass cacheAction) { (cacheAction.context as TimerMatchUI).UpdateEachSecond(); });
            }

            if (timerOnlineText != null)
                timerOnlineText.text = timeleft.ToString();
            if (timerOnlineSlider != null)
                timerOnlineSlider.DOValue(timeleft, 0.2f);
        }
    }
}
