/*
 * Share dialog offering a plain-text share through an Android send intent and a Facebook link
 * share, both carrying a link tagged with the player's static UUID. Init must run first because it
 * builds that link and resets the dialog. A completed share fades the buttons out and shows the
 * congratulations panel, which closes the screen after a timed delay. The Facebook button is
 * enabled only when logged in, and closing restores both panels' alpha for the next opening.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using I2.Loc;
using DG.Tweening;
using Facebook.Unity;

using welvalin.util;
using welvalin.ui;
using welvalin.networking;

public class ShareModalVIew : ScreenBase
{
    [SerializeField] GameObject MainSharers;
    [SerializeField] GameObject Congrats;
    [SerializeField] GameObject BtnShMain;
    [SerializeField] GameObject BtnShareFacebookInv;
    [SerializeField] GameObject Modal;
    [SerializeField] GameObject ButtonBack;

    [Header("Audio")]
    [SerializeField] AudioClip buttonActionFalse;

    /// <summary>
    /// Both start empty; setShareLink fills them during Init.
    /// </summary>
    string staticuuid = string.Empty;
    string shareLink = string.Empty;

    //Init
    public void Init(Action OnClose)
    {
        OnScreenCloseDone = OnClose;

        navigation.SelectFirstItem();
        // Resets the panels before the link is built, so the dialog always opens on the share
        // buttons.
        mainShow();
        setShareLink();
    }

    #region Real code
    //Button events
    void BtnBack()
    {
        SoundsGamePool.instance.PlaySound(buttonActionFalse, 0);
        DisableControls();
        CloseScreen();
    }

    void BtnShareMain()
    {
        DisableControls();
        string text = ScriptLocalization.ShareScreen.ShareMsgContent;
        // The share text and link are joined with a space in OnShareSimpleText.
        OnShareSimpleText(text, shareLink);
    }

    void BtnShareFacebookInvite()
    {
        DisableControls();

        string imagehttp = "http://a3.mzstatic.com/eu/r30/Purple122/v4/78/0b/06/780b06f5-47af-d5c5-8532-435ec1fbef79/screen520x924.jpeg";

        // shareLink must already be set by Init; the Uri constructor throws on an empty or
        // malformed string.
        Uri link        = new Uri(shareLink);
        Uri image_uri   = new Uri(imagehttp);

        string title    = ScriptLocalization.ShareScreen.ShareMsgTitle;
        string bodytext = ScriptLocalization.ShareScreen.ShareMsgContent;

        // FinishedSharingFB is the callback; it does not read the result, so the success path runs
        // whatever the share reported.
        FB.ShareLink(contentURL: link, contentTitle: title, contentDescription: bodytext, photoURL: image_uri, callback: FinishedSharingFB);
    }

    public void FinishedInvitingFB(IAppRequestResult _result)
    {
        EnableControls();
        // Logged under a separate action label from the share callback, then it takes the same
        // success path.
        MPAnalytics.sendEvent("ShareModal",
            new Dictionary<string, object>{
            { "ActionDone", "FBInvitedWebCanvas"}
            });

        onSuccess();
    }

    public void FinishedSharingFB(IShareResult _result)
    {
        EnableControls();
        MPAnalytics.sendEvent("ShareModal",
           new Dictionary<string, object>{
           { "ActionDone", "FBSharedNative"}
           });

        onSuccess();
    }

    public void onSuccess()
    {
        CanvasGroup maincontent = MainSharers.GetComponent<CanvasGroup>();
        // Making the buttons non-interactable blocks taps while the panel fades out.
        maincontent.DOFade(0, 0.7f);
        maincontent.interactable = false;

        CanvasGroup CongratsGO = Congrats.GetComponent<CanvasGroup>();

        // The second fade to 1 changes nothing and serves only as a timer: it starts after the
        // first 1 s fade, waits 5 s and runs for 1 s, so the screen closes about 7 s after
        // onSuccess.
        CongratsGO.DOFade(1, 1f).OnComplete(() => CongratsGO.DOFade(1, 1).SetDelay(5).OnComplete(() => CloseScreen()));
    }

    public void setShareLink()
    {
        if (UserDataController.instance.userData.staticUUID != null)
        {
            staticuuid = UserDataController.instance.userData.staticUUID;
            // The static UUID goes into the af_sub1 query parameter; when it is null the literal
            // "NotDefined" is sent instead.
            shareLink = "https://go.onelink.me/ONELINK_TEMPLATE_ID?pid=userinviteingame&c=firstmodal&is_retargeting=true&af_sub1=" + staticuuid;
        }
        else
        {
            shareLink = "https://go.onelink.me/ONELINK_TEMPLATE_ID?pid=userinviteingame&c=firstmodal&is_retargeting=true&af_sub1=" + "NotDefined";
        }
    }

    public void mainShow()
    {
        CanvasGroup CongratsGO = Congrats.GetComponent<CanvasGroup>();
        // A zero-duration fade hides the congratulations panel at once.
        CongratsGO.DOFade(0, 0);

        CanvasGroup maincontent = MainSharers.GetComponent<CanvasGroup>();
        maincontent.interactable = true;
    }
    #endregion

    #region Override methods
    public override void DisableControls()
    {
        base.DisableControls();
    }

    public override void EnableControls()
    {
        base.EnableControls();
    }

    public override void Destroy()
    {
        base.Destroy();
    }
    #endregion

    protected override void OnOpenFinished()
    {
        base.OnOpenFinished();

        EnableControls();
        MPAnalytics.sendEvent("ShareModal",
            new Dictionary<string, object>{
            { "ActionDone", "Shown"}}); 
        CheckButtons();
    }

    protected override void OnCloseFinished()
    {
        base.OnCloseFinished();
        DisableControls();

        CanvasGroup maincontent = MainSharers.GetComponent<CanvasGroup>();
        // Restores both panels so the next opening starts from the share buttons, since onSuccess
        // leaves them faded.
        maincontent.DOFade(1, 0f);

        CanvasGroup CongratsGO = Congrats.GetComponent<CanvasGroup>();
        CongratsGO.DOFade(0, 0);
    }

    void CheckButtons()
    {
        if (FB.IsLoggedIn)
        {

            // The Facebook button's interactable state follows FB.IsLoggedIn, checked each time
            // opening finishes.
            BtnShareFacebookInv.GetComponent<Button>().interactable = true;
        }
        else
        {
            BtnShareFacebookInv.GetComponent<Button>().interactable = false;
        }
    }

    IEnumerator ShareAndroidText(string shareText)
    {
        // Waits for the end of the frame before building the intent. The AndroidJava classes used
        // here work only in the Android player.
        yield return new WaitForEndOfFrame();
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        // A plain-text ACTION_SEND intent with the text in EXTRA_TEXT is started from Unity's
        // current activity, which opens the system share chooser.
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
    }

    public void OnShareSimpleText(string shareText, string shareUrl)
    {
        StartCoroutine(ShareAndroidText(shareText + " " + shareUrl));
        // onSuccess runs right after the coroutine is started and does not wait for the share to
        // happen.
        onSuccess();
    }
}
