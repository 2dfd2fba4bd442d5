/*
 * Renders one faction choice in the deck-creation screen and turns a pointer press into either a
 * selection callback or a blocked-faction alert. newBlock must be called first: it stores the
 * faction, names the object and runs setFactionData, which loads the background and logo sprites
 * from Resources and decides whether the block is disabled. That decision is kept in
 * buttonDisabled, which OnPointerDown reads on each press after playing the confirm sound.
 */
using System;
using welvalin.core;
using welvalin.ui;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;

using DG.Tweening;

using welvalin.util;

public class CreateDeckFactionView : ScreenBase, IPointerDownHandler
{
    /// <summary>
    /// Invoked with the stored faction when an enabled block is pressed; if it is left unset, a
    /// press on an enabled block only plays the sound.
    /// </summary>
    public Action<Faction> OnClickDone;
    [SerializeField] private GameObject mask;
    [SerializeField] private Image background;
    [SerializeField] private Image factionLogo;
    [SerializeField] private Text mainText;
    [SerializeField] private Text secondText;
    [SerializeField] private Image statusImage;
    [SerializeField] private Image borderDefault;
    [SerializeField] private Image borderNewFaction;
    [SerializeField] private Image borderBlockedNew;
    [SerializeField] private Image borderBlocked;
    
    /// <summary>
    /// Set to true for the neutral faction or when newBlock is told the faction is disabled, and
    /// never set back to false here; OnPointerDown uses it to choose between OnClickDone and the
    /// blocked alert.
    /// </summary>
    private bool buttonDisabled = false;
    
    private Faction factionData;

    /// <summary>
    /// Resources folder for backgrounds; the file name appended to it is the faction name in upper
    /// case.
    /// </summary>
    private const string createDeckBgPath = "Factions/CreateDeckBg/";

    [Header("Audio")] 
    [SerializeField] private AudioClip ConfirmPack;
    
    public void newBlock(Faction faction, bool disabled)
    {
        factionData = faction;
        name = "Faction " + faction.faction;
        setFactionData(disabled);
    }

    public void show()
    {
        gameObject.SetActive(true);
    }

    public void hide()
    {
        gameObject.SetActive(false);
    }

    private void setFactionData(bool disabled)
    {
        // The background is loaded for every faction, neutral included, before the branch below.
        background.sprite = Resources.Load<Sprite>(createDeckBgPath + factionData.faction.ToString().ToUpper());

        // The neutral faction is always shown as a faded, blocked tile whatever the disabled
        // argument says: text and logo are hidden, the blocked-new border replaces the default one
        // and the whole CanvasGroup goes to 0.1 alpha at once through a zero-duration tween.
        if (factionData.faction.ToString().ToUpper() == "NEUTRAL")
        {
            mainText.gameObject.SetActive(false);
            secondText.gameObject.SetActive(false);
            factionLogo.gameObject.SetActive(false);
            borderDefault.gameObject.SetActive(false);
            borderBlockedNew.gameObject.SetActive(true);
            GetComponent<CanvasGroup>().DOFade(0.1f, 0);
            buttonDisabled = true;
        }
        else //Resto de facciones
        {
            mainText.text = factionData.faction.ToString().ToUpper();
            secondText.text = factionData.faction.ToString().ToUpper();
            
            // Unlike the background path, the logo path keeps the enum's own casing and appends
            // "_small".
            factionLogo.sprite = Resources.Load<Sprite>(GameConstants.FactionLogos + factionData.faction.ToString() + "_small");
            // A disabled faction keeps its names visible but dims the mask to 0.2 alpha, swaps the
            // logo for the blocked border and marks the button disabled.
            if(disabled){
                mask.GetComponent<CanvasGroup>().alpha = .2f;
                factionLogo.gameObject.SetActive(false);
                borderBlocked.gameObject.SetActive(true);
                buttonDisabled = true;
            }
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
    
    public void OnPointerDown(PointerEventData eventData)
    {    
        // The sound plays on every press, blocked or not.
        Singleton<SoundsGamePool>.instance.PlaySound(ConfirmPack, 0f);

       if (!buttonDisabled)
       {
            if (OnClickDone != null)
            {
                OnClickDone(factionData);
            }
       }
       else
       {
            // The header key is passed twice; the last two arguments are the body text and the
            // back-button label.
            AlertData setData = new AlertData(
                                        ScriptLocalization.Get("UI/CreateDeckBlockedHeader"),
                                        ScriptLocalization.Get("UI/CreateDeckBlockedHeader"),
                                        ScriptLocalization.Get("UI/CreateDeckBlockedText"),
                                        ScriptLocalization.Get("UI/Back"));

            AlertScreen alertScreen = Core.instance.screens.GetScreen<AlertScreen>();
            // This view's EnableControls is handed to the alert as its callback.
            alertScreen.Init(EnableControls, setData);
            alertScreen.OpenScreen();
        }
    }
}
