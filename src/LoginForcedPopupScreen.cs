/*
 * Runs a screen that asks the player to confirm or change a nickname, then sends them to the
 * online screen or to the menu. Init stores the close callback, fills the labels from saved user
 * data and hides the tip and pointer. When opening finishes, the tip and pointer fade in, and
 * after two seconds the input gets focus unless a redirect has already started. A saved name goes
 * to local user data and to the backend. Accepting saves modalChangeNicknameShown as 2, which
 * makes a later open of this screen go straight to the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using welvalin.ui;
using welvalin.util;
using welvalin.core;
using DG.Tweening;
using I2.Loc;
using System;
using UnityEngine.EventSystems;
using System.Text.RegularExpressions;
using System.Collections.Generic;
public class LoginForcedPopupScreen : ScreenBase
{

    [SerializeField]
    Text HonorLabel;

    [SerializeField]
    InputField UsernameInput;

    [SerializeField]
    Text UsernamePreview;

    [SerializeField]
    GameObject Tip;

    [SerializeField]
    GameObject PointerHand;

    [SerializeField]
    Button ButtonContinue;

    /// <summary>
    /// Set to true once a redirect has begun, so the two-second focus timer leaves the input alone;
    /// OnClosedOnlineScreen sets it back to false.
    /// </summary>
    bool gameSelected = false;

    /// <summary>
    /// Deck count read in setDefaultData; RedirectToOnline sends players with zero decks to the
    /// menu instead of the online screen.
    /// </summary>
    int CountDecks;

    [Header("Audio")]
    [SerializeField]
    AudioClip buttonActionTrue;
    [SerializeField]
    AudioClip buttonActionFalse;
    public void Init(Action onclose)
    {
        OnScreenCloseDone = onclose;
        navigation.SelectFirstItem();
        setDefaultData();
        defaultStyle();
    }

    public override void Destroy()
    {
        base.Destroy();
    }

    private void defaultStyle()
    {
        // Zero-duration fades hide both hints at once, so animateTip and animatePointer can fade
        // them in from alpha 0.
        Tip.GetComponent<CanvasGroup>().DOFade(0, 0);
        PointerHand.GetComponent<CanvasGroup>().DOFade(0, 0);
    }
    private void animateTip()
    {
        Tip.GetComponent<CanvasGroup>().DOFade(1, .5f).SetDelay(.8f);
    }
    private void animatePointer()
    {
        PointerHand.GetComponent<CanvasGroup>().DOFade(1, .4f).SetDelay(.6f).SetEase(Ease.OutBounce).SetDelay(4);
        // Pulses the hand between its current scale and 1.2 with no end, each half-cycle lasting
        // 0.4 seconds.
        PointerHand.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), .4f).SetLoops(-1, LoopType.Yoyo).SetDelay(4);
    }
    private void setDefaultData()
    {
        HonorLabel.text = Singleton<UserDataController>.instance.userData.trophies.ToString();
        UsernamePreview.text = Singleton<UserDataController>.instance.userData.nickname + "";
        UsernameInput.text = Singleton<UserDataController>.instance.userData.nickname + "";

        CountDecks = Singleton<UserDataController>.instance.userData.decks.Count;
    }

    private void autoFocusInput()
    {
        // Selecting the field only marks it in the EventSystem; the synthetic pointer click is
        // what activates the InputField, as if the player had tapped it.
        EventSystem.current.SetSelectedGameObject(UsernameInput.gameObject);
        UsernameInput.OnPointerClick(new PointerEventData(EventSystem.current));
    }

    public void OnChangeValue(string _value)
    {

        // Keeps only ASCII letters and digits, then uppercases the result, so "ab-c 1" becomes
        // "ABC1" in both the preview and the field.
        _value = Regex.Replace(_value, "[^a-zA-Z0-9]", string.Empty);

        UsernamePreview.text = _value.ToUpper();
        UsernameInput.text = _value.ToUpper();
    }

    private void BtnChangeName(string _value)
    {
        // An empty name is rejected: the error is logged to analytics, an alert is shown and
        // Continue is disabled.
        if (string.IsNullOrEmpty(_value))
        {
            MPAnalytics.sendEvent("ChangeUsername", new Dictionary<string, object>
            {
                {"Change", "Error"}
            });

            Singleton<SoundsGamePool>.instance.PlaySound(buttonActionFalse, 0f);
            showErrorModal();
            ButtonContinue.interactable = false;
        }
        else
        {
            Debug.Log(" >> name changed " + _value);

            UsernameInput.text = _value;
            ButtonContinue.interactable = true;
            Singleton<SoundsGamePool>.instance.PlaySound(buttonActionTrue, 0f);

            // The name is stored locally first; the backend response is only logged and the
            // no-internet callback does nothing, so the local value stands either way.
            Singleton<UserDataController>.instance.userData.SetNickName(_value);

            BackEndManager.Instance.SetNickname(_value, (response) => {
                Debug.Log(response);

            }, (noInternet) => {
                //No internet
            });

            MPAnalytics.sendEvent("ChangeUsername", new Dictionary<string, object>
            {
                {"Change", "Done"}
            });
        }


    }

    private void BtnAccept(){
        // checkDoneModal tests for the value 2; saving it before the redirect means a later open
        // of this screen goes straight to the menu.
        Singleton<UserDataController>.instance.appInternalConfig.modalChangeNicknameShown = 2;
        Singleton<UserDataController>.instance.appInternalConfig.Save();

        RedirectToOnline();
    }
    
    private void showErrorModal(){
        AlertData alertData = new AlertData(ScriptLocalization.Get("Store/TransError"), ScriptLocalization.Get("Store/TransError"), ScriptLocalization.Get("Store/LoginModal_ErrorNoNickname"), ScriptLocalization.Get("Store/LoginModal_ButtonErrorUpdate"));

        AlertScreen screen = Core.instance.screens.GetScreen<AlertScreen>();
        // EnableControls is handed to the alert as its callback.
        screen.Init(EnableControls, alertData);
        screen.OpenScreen();
    }

    private void RedirectToOnline(){
        Debug.Log("Redirect to ONLINE VIEW");

        // Drops the callback given to Init before closing, because control moves on to another
        // screen instead of returning to the caller.
        OnScreenCloseDone = null;

        gameSelected = true;
        DisableControls();
        CloseScreen();

        if(CountDecks > 0){
            MPAnalytics.sendEvent("ChangeUsername", new Dictionary<string, object>
            {
                {"Redirect", "Online"}
            });
            // Preselects local deck 1 before opening the online screen, whose close callback
            // reopens this one.
            Singleton<UserDataController>.instance.deckLocalSelected = 1;

            OnlineScreen screen = Core.instance.screens.GetScreen<OnlineScreen>();
            screen.Init(OnClosedOnlineScreen);
            screen.OpenScreen();
        }else{
             MPAnalytics.sendEvent("ChangeUsername", new Dictionary<string, object>
            {
                {"Redirect", "Menu"}
            });
            Debug.Log("El usuario no tiene decks");

            redirectMenu();
        }
    }

    private void redirectMenu(){
        MenuScreen screen = Core.instance.screens.GetScreen<MenuScreen>();
        screen.Init();
        screen.OpenScreen();
    }

    private void checkDoneModal(){
        if(Singleton<UserDataController>.instance.appInternalConfig.modalChangeNicknameShown == 2){
            Debug.Log("Modal yet show... redirect MENU");
            OnScreenCloseDone = null;
            gameSelected = true;
            DisableControls();
            CloseScreen();
            redirectMenu();
        }
    }

    protected override void OnOpenFinished()
    {
        base.OnOpenFinished();

        EnableControls();

        MPAnalytics.sendEvent("ChangeUsername", new Dictionary<string, object>
        {
            {"View", "Open"}
        });

        animateTip();
        animatePointer();

        // Runs after the hints start animating; if the flag is already 2, it closes this screen to
        // the menu and sets gameSelected, which stops the focus timer below.
        checkDoneModal();

        // The screen is passed as the timer's context and read back inside the callback.
        Core.instance.timer.StartTimer(2f, this, (cacheAction) =>
        {
            LoginForcedPopupScreen popup = cacheAction.context as LoginForcedPopupScreen;
            if (!popup.gameSelected)
            {
                popup.autoFocusInput();
            }
        });
    }

    protected override void OnCloseFinished()
    {
        base.OnCloseFinished();

        OnScreenCloseDone = null;


    }

    void OnClosedOnlineScreen()
    {
        // Clearing the flag lets the focus timer run again on reopening; since BtnAccept saved the
        // flag as 2 before this redirect, the open flow's checkDoneModal then sends the player to
        // the menu.
        gameSelected = false;
        OpenScreen();
    }

    public override void EnableControls()
    {
        base.EnableControls();
    }

    public override void DisableControls()
    {
        base.DisableControls();
    }

}
