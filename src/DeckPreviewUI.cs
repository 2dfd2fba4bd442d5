/*
 * Shows a pop-up tooltip that reports how many cards one side has in its deck and in its cemetery,
 * and scales it in and out with tweens. ShowLocal and ShowRival build the text for their side,
 * call Show, and start a timer that calls Hide after timeToDisappear. A call made while the
 * tooltip is showing hides it instead, so the same input toggles it, with _isShowing as the state
 * shared between the calls.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using welvalin.core;
using I2.Loc;
using welvalin.util;

[System.Serializable]
public class DeckPreviewUI : MonoBehaviour
{
    [SerializeField] private RectTransform previewGO;
    [SerializeField] private Text infoTxt;
    [SerializeField] private float timeToDisappear = 4f;
    private bool _isShowing;

    public void ShowLocal()
    {
        if (_isShowing)
        {
            Hide();
            return;
        }

        Show();

        // Each localized fragment is unescaped so that escape sequences written in the
        // translation, such as \n, become real characters. The deck count and the cemetery count
        // are placed between the fragments.
        infoTxt.text = System.Text.RegularExpressions.Regex.Unescape(ScriptLocalization.Get("UI/DeckToolTipHave")) + BoardController.instance.GetDeck(E_CardWho.LOCAL).Count() + System.Text.RegularExpressions.Regex.Unescape(ScriptLocalization.Get("UI/DeckToolTipDeck"))
        + BoardController.instance.GetNumberOfCardsInCementery(E_CardWho.LOCAL) + System.Text.RegularExpressions.Regex.Unescape(ScriptLocalization.Get("UI/DeckToolTipCementery"));

        // The wait is multiplied by the global animation time multiplier, so with the default 4
        // seconds and a multiplier of 0.5 the tooltip hides after 2 seconds. The instance is
        // passed as context and cast back inside the callback.
        Core.instance.timer.StartTimer(timeToDisappear * AppLauncher.instance.TimeMultiplierForAnimations, this, delegate (TimerClass cacheAction)
        {
            (cacheAction.context as DeckPreviewUI).Hide();
        });
    }
    
    public void ShowRival()
    {
        if (_isShowing)
        {
            Hide();
            return;
        }

        Show();

        infoTxt.text = System.Text.RegularExpressions.Regex.Unescape(ScriptLocalization.Get("UI/DeckToolTipHave")) + BoardController.instance.GetDeck(E_CardWho.RIVAL).Count() + System.Text.RegularExpressions.Regex.Unescape(ScriptLocalization.Get("UI/DeckToolTipDeck"))
        + BoardController.instance.GetNumberOfCardsInCementery(E_CardWho.RIVAL) + System.Text.RegularExpressions.Regex.Unescape(ScriptLocalization.Get("UI/DeckToolTipCementery"));

        Core.instance.timer.StartTimer(timeToDisappear * AppLauncher.instance.TimeMultiplierForAnimations, this, delegate (TimerClass cacheAction)
        {
            (cacheAction.context as DeckPreviewUI).Hide();
        });
    }

    public void Hide()
    {
        // Running tweens are killed first so a half-finished pop-in does not fight the pop-out.
        // The scale is then snapped to 1 so the shrink always starts from full size.
        previewGO.DOKill();
        _isShowing = false;

        previewGO.localScale = Vector3.one;
        previewGO.DOScale(Vector3.zero, 0.1f).SetEase(Ease.InBack);
    }

    private void Show()
    {
        previewGO.DOKill();
        _isShowing = true;

        previewGO.localScale = Vector3.zero;
        previewGO.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
    }
}
