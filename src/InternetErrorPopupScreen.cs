/*
 * Popup shown on a connection error, with a pulsing icon and a retry button. Init stores the retry
 * callback and shows the first or the third message, depending on noMoreRetry. Pressing retry runs
 * the callback, disables controls and switches to the second message. Opening starts an endless
 * fade loop on the icon, and closing stops that loop and restores the icon's alpha.
 */
using UnityEngine;
using welvalin.ui;
using welvalin.core;
using UnityEngine.UI;
using welvalin.navigation;
using DG.Tweening;
using I2.Loc;

public class InternetErrorPopupScreen : ScreenBase
{
    [SerializeField]
    public GameObject icon;
    [SerializeField]
    public Text DescriptionMessage;

    System.Action OnButtonRetryPressed;

    private bool noMoreRetry;

    public void Init(System.Action onButtonRetryPressed, bool noMoreRetry = false)
    {
        this.noMoreRetry = noMoreRetry;
        this.OnButtonRetryPressed = onButtonRetryPressed;
        this.navigation.SelectFirstItem();
        if (noMoreRetry)
        {
            changeTextMessage(2);
        }
        else
        {
            changeTextMessage(0);
        }
        
    }

    
    /// <summary>
    /// Maps 0, 1 and 2 to three localized keys and uppercases the text; any other value falls back
    /// to the message used for 0.
    /// </summary>
    private void changeTextMessage(int value)
    {
        switch (value)
        {
            case 0:
                DescriptionMessage.text = ScriptLocalization.Get("UI/CheckMessage").ToUpper();
                break;
            case 1:
                DescriptionMessage.text = ScriptLocalization.Get("UI/CheckMessage2").ToUpper();
                break;
            case 2:
                DescriptionMessage.text = ScriptLocalization.Get("UI/CheckMessage3").ToUpper();
                break;
            default:
                DescriptionMessage.text = ScriptLocalization.Get("UI/CheckMessage").ToUpper();
                break;

        }
    }


    public override void EnableControls()
    {
        base.EnableControls();
    }

    public override void DisableControls()
    {
        base.DisableControls();
    }

    protected override void OnOpenFinished()
    {
        base.OnOpenFinished();
        this.EnableControls();
        animateIcon();
    }
    protected override void OnCloseFinished()
    {
        base.OnCloseFinished();
        OnScreenCloseDone = null;

        DisableControls();
        // Stops the endless yoyo tween. Without this, the fade would keep running on the hidden
        // icon, and each reopening would start another loop on the same group.
        icon.GetComponent<CanvasGroup>().DOKill();
        icon.GetComponent<CanvasGroup>().alpha = 0.8f;
    }

    private void BtnRetry()
    {

        // With no callback set, the button does nothing: controls stay enabled and the message
        // stays the same.
        if (OnButtonRetryPressed != null)
        {
            OnButtonRetryPressed();
            DisableControls();
            changeTextMessage(1);
        }
    }
    
    private void animateIcon()
    {
        // A loop count of -1 repeats forever. Yoyo fades from the current alpha (0.8 after a
        // close) to 0.4 over 0.6 seconds and back again.
        icon.GetComponent<CanvasGroup>().DOFade(0.4f, 0.6f).SetLoops(-1, LoopType.Yoyo);
    }
}
