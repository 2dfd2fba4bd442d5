/*
 * Shows a tutorial text box that fades in with a scale shake, and shows a call-to-action only when
 * CTA text is given. A touch handler invokes the callback set by SetAction. Disabling the object
 * resets both alphas and clears the callback, so SetAction must be called again after each hide.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class TutorialMessage : MonoBehaviour
{
    public Text messageText;
    public Text CTAtxt;
    public CanvasGroup CTACanvasGroup;
    public Image backImage;
    public Action OnMessageClosedAction;

    public void ShowMessage(string mssgText, string CTA = "")
    {
        messageText.text = mssgText;

        // With CTA text the panel blocks raycasts and can receive the touch; without it, touches
        // pass through.
        if(CTA != string.Empty){
            CTAtxt.text = CTA;
            CTACanvasGroup.alpha = 1;
            GetComponent<CanvasGroup>().blocksRaycasts = true;
        }else{
            GetComponent<CanvasGroup>().blocksRaycasts = false;
        }

        MessageFadeIn();
    }
    void MessageFadeIn()
    {
        // Completing any running shake first makes each new shake start from the finished scale.
        backImage.transform.DOComplete();
        this.GetComponent<CanvasGroup>().DOFade(1f, 0.15f);
        backImage.transform.DOShakeScale(0.2f, 1f, 1, 10, true);
    }

    public void HideMessage()
    {
        this.DOComplete();
        this.GetComponent<CanvasGroup>().DOFade(0f, .1f);
        // Deactivating at once runs OnDisable, which sets alpha to 0 without waiting for the fade.
        this.gameObject.SetActive(false);
    }

    public void OnMessageTouched()
    {
        if (OnMessageClosedAction != null)
        {
            OnMessageClosedAction();
        }
    }

    public void SetAction(Action act)
    {
        OnMessageClosedAction = act;
    }

    void OnDisable()
    {
        this.GetComponent<CanvasGroup>().alpha = 0;
        CTACanvasGroup.alpha = 0;
        // Clearing the callback stops a stale action from firing on a later message.
        OnMessageClosedAction = null;
    }
}
