/*
 * Screen where the player names a new custom deck for a faction chosen earlier. Init stores the
 * close callback and the faction, and fills the input and preview with a default name.
 * OnValueChange filters what is typed. The back button closes the screen and calls the callback
 * with an empty string. The accept button closes the screen, sends an analytics event and calls
 * BackEndManager.NewDeck with the same callback. The Faction struct carries a faction value and a
 * logo path into this screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using welvalin.ui;
using welvalin.util;
using welvalin.io;
using obsaren.API;
using System.Text.RegularExpressions;


/* ///////////////////////////////////////////////////////////////////
Structure that names and logo path comes from
/////////////////////////////////////////////////////////////////// */
public struct Faction
{
    public E_CardFaction faction;
    public string logoPath;

    public Faction(E_CardFaction _name, string _logoPath)
    {
        this.faction = _name;
        this.logoPath = _logoPath;

    }
}

public class CreateDeckInputNameScreen : ScreenBase
{

    /* ///////////////////////////////////////////////////////////////
    Editor variables
    /////////////////////////////////////////////////////////////// */   
    [SerializeField]
    private Text factionText;
    [SerializeField]
    private InputField deckNameInput;
    [SerializeField]
    private Text decknamePreview;    

    #region Musica
    [Header("Audio")]
    [SerializeField]
    private AudioClip buttonActionFalse;
    #endregion

    /* ///////////////////////////////////////////////////////////////
	Hidden variables
	/////////////////////////////////////////////////////////////// */
    private bool isConfigured;
    private bool isAnimationEnded;
    private Action<string> OnClose;
    private Faction factionData;

    /* ///////////////////////////////////////////////////////////////
	General Methods
	/////////////////////////////////////////////////////////////// */
    public void Init(Action<string> onCloseCallback, Faction _factionData)
    {
        OnClose = onCloseCallback;
        factionData = _factionData;
        isAnimationEnded = false;
        navigation.SelectFirstItem();

        factionText.text = factionData.faction.ToString().ToUpper();
        

        // The default name is the first five letters of the faction name followed by " CUSTOM", so
        // "Example" would give "EXAMP CUSTOM". Substring(0,5) throws for a faction name shorter
        // than five characters.
        string text = factionData.faction.ToString().Substring(0,5).ToUpper();
        text += " CUSTOM".ToUpper();

        deckNameInput.text = text;
        decknamePreview.text = text;
    }
    #region SCREEN_MANAGMENT

    protected override void OnOpenFinished()
    {
        base.OnOpenFinished();

        EnableControls();
    }
    protected override void OnCloseFinished()
    {
        base.OnCloseFinished();
        // Clears the close callback so a later opening does not reuse it.
        OnScreenCloseDone = null;

        DisableControls();
    }
    public override void EnableControls()
    {
        base.EnableControls();
        // isAnimationEnded turns true only here, after the open animation; Init sets it back to
        // false.
        isAnimationEnded = true;
    }
    public override void DisableControls()
    {
        base.DisableControls();
    }
    #endregion
    private void BtnBack()
    {
        Singleton<SoundsGamePool>.instance.PlaySound(this.buttonActionFalse, 0f);
        DisableControls();
        this.CloseScreen();
        
        // An empty string tells the faction screen that the player backed out, and that screen
        // then reopens itself.
        OnClose(string.Empty);
    }

    #region validate name
    /* ///////////////////////////////////////////////////////////////
	Validate name
	/////////////////////////////////////////////////////////////// */
    public void OnValueChange(string _value)
    {
        // Removes every character other than ASCII letters, digits and spaces, then uppercases the
        // rest, so "Dark-Deck!" becomes "DARKDECK".
        _value = Regex.Replace(_value, "[^a-zA-Z0-9 ]", string.Empty);
        deckNameInput.text = _value.ToUpper();
        decknamePreview.text = _value.ToUpper();

    }
    #endregion
    private void BtnAccept()
    {
        Singleton<SoundsGamePool>.instance.PlaySound(this.buttonActionFalse, 0f);
        // Controls are disabled before closing so that further input is ignored while the request
        // is made.
        DisableControls();
        this.CloseScreen();

        /////////Deck New event/////////

        	Dictionary<string,object> dicDeckEvent = new Dictionary<string,object>();
        	dicDeckEvent.Add("DeckAction", "CreateDeckRequest");
        	MPAnalytics.sendEvent("CollectionScreen", dicDeckEvent);

        ///////////////////////////////

        BackEndManager.Instance.NewDeck((int)factionData.faction, deckNameInput.text, string.Empty, OnClose, null);
    }
}
