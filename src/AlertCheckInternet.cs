/*
 * Shows a lost-connection alert whose retry button either runs a one-shot retry callback or, once
 * enough presses have piled up, gives up and returns to the menu. A caller registers the callback
 * with SetAction and re-enables the button with EnableButton after a retry. Each press disables
 * the button, so nothing happens until EnableButton runs again.
 */
using UnityEngine;
using welvalin.core;
using DG.Tweening;
using UnityEngine.UI;
using I2.Loc;
using System;

public class AlertCheckInternet : MonoBehaviour
{
    public GameObject alertModal;
    public GameObject  icon;
    public GameObject button;
	public Text DescriptionMessage;
    public bool exitingFromGame;
    /// <summary>
    /// Counts presses since the last give-up and returns to zero when the menu fallback fires.
    /// </summary>
    private int retryCount = 0;
    /// <summary>
    /// One-shot: it is cleared after it runs, so each retry needs a fresh SetAction call.
    /// </summary>
    Action onRetry = null;
    private int numTimesRetry = 2;

    private void animateIcon()
    {
        icon.GetComponent<CanvasGroup>().DOFade(0.4f, 0.6f).SetLoops(-1, LoopType.Yoyo);
    }

    private void changeTextMessage(bool retry)
    {
        if (retry)
        {
            DescriptionMessage.text = ScriptLocalization.Get("UI/CheckMessage2").ToUpper();
        }
        else
        {
            DescriptionMessage.text = ScriptLocalization.Get("UI/CheckMessage").ToUpper();
        }
    }

    public void SetAction(Action onrretry)
    {
        onRetry = onrretry;
    }

    public void EnableButton()
    {
        button.GetComponent<Button>().interactable = true;

        changeTextMessage(false);
    }

	public void checkConnectionButton()
	{
        retryCount += 1;
        // With numTimesRetry at 2, the first press makes the count 1 and retries, and the second
        // makes it 2, resets it and leaves the game.
        if (retryCount >= numTimesRetry)
        {
            retryCount = 0;
            exitingFromGame = true;
            button.GetComponent<Button>().interactable = false;
            // FadeInComplete switches to the menu scene only once the loading screen has faded in.
            Core.instance.ShowLoadingScreen(string.Empty, FadeInComplete);
        }
        else
        {
            exitingFromGame = false;
            button.GetComponent<Button>().interactable = false;
            CheckConnectioncallback();
        }
    }

    private void FadeInComplete()
    {
        MenuScene menu = new MenuScene();

        Core.instance.EnterNewScene(menu);
    }

    private void CheckConnectioncallback()
    {
        if (onRetry != null)
        {
            onRetry();
        }
        
        // Cleared even when it was already null, so a later press with no new SetAction retries
        // nothing.
        onRetry = null;
    }
}
