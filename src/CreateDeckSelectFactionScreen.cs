using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using welvalin.ui;
using welvalin.util;
using welvalin.core;
using welvalin.io;
using obsaren.API;
using obsaren.game;


/* ///////////////////////////////////////////////////////////////////
Screen to start a new custom deck.
The first thing to do when you enter to the screen is to choose your faction
/////////////////////////////////////////////////////////////////// */
public class CreateDeckSelectFactionScreen : ScreenBase
{

    /* ///////////////////////////////////////////////////////////////
    Editor variables
    /////////////////////////////////////////////////////////////// */
    #region Editor Variables                                          
    [SerializeField]
    private GameObject deckFactionPrefab;                            
    
    [SerializeField]
    private CollectionBigCardGrid grid;
    // All deck faction prefabs that you will see in the screen goes in the same parent below.
    [SerializeField]
    private Transform factionParent;
    #endregion

    #region Musica
    [Header("Audio")]
    [SerializeField]
    private AudioClip elegirFaccion;
    [SerializeField]
    private AudioClip buttonActionFalse;
    #endregion

    /* ///////////////////////////////////////////////////////////////
	Hidden variables
	/////////////////////////////////////////////////////////////// */
    private bool isConfigured;
    private bool isAnimationEnded;
    private Action<string> OnFactionSelectedCallback;
    private List<CreateDeckFactionView> factions = new List<CreateDeckFactionView>();

    /* ///////////////////////////////////////////////////////////////
	General Methods
	/////////////////////////////////////////////////////////////// */
    /* ///////////////////////////////////////////////////////////////
    Init with the close callback and the faction selected callback
    /////////////////////////////////////////////////////////////// */
    public void Init(Action onCloseCallback, Action<string> onFactionDone)
    {
        OnScreenCloseDone = onCloseCallback;
        OnFactionSelectedCallback = onFactionDone;
        isAnimationEnded = false;
        navigation.SelectFirstItem();

        // Set deck faction
        if (!isConfigured)
        {
            isConfigured = true;
            // Enum value 0 is skipped: the loop runs Length-1 times and maps i to value i+1, so
            // the enum values are taken to run 0..N without gaps.
            for (int i = 0; i < Enum.GetValues(typeof(E_CardFaction)).Length-1; i++)
            {

                E_CardFaction faction = (E_CardFaction)(i+1);
                // Copy prefab
                GameObject item = Instantiate(deckFactionPrefab);
                // Passing false keeps the prefab's local layout instead of its world position
                // under the new parent.
                item.transform.SetParent(factionParent, false);
                CreateDeckFactionView createDeckFactionView = item.GetComponent<CreateDeckFactionView>();
                factions.Add(createDeckFactionView);
                Faction ithFaction = new Faction(faction, faction.ToString()+"_small");

                // Owned copies of this faction's cards are counted, at most 2 per card; once the
                // total reaches 3 the faction is marked as not able to take more and counting
                // stops.
                bool canMoreCandsFit = true;
                int existingCards = 0;

                for (int j = 0; j < Singleton<UserDataController>.instance.userData.collection.Count; j++) {
                    
                    var card = new CardsDDBBDataStructure();
                    // The card is looked up by the id of each owned collection entry.
                    card = Singleton<UserDataController>.instance.cardsDDBB.GetCardDDBBStructure(Singleton<UserDataController>.instance.userData.collection[j].Id);
                    
                    if (card.FactionEnum == faction.ToString()) {

                        var cardQuantity = Singleton<UserDataController>.instance.userData.collection[j].Quantity;

                        if (cardQuantity > 2) { cardQuantity = 2; }

                        existingCards += cardQuantity;

                        if (existingCards >= 3) {

                            canMoreCandsFit = false;

                            break;
                        }
                    }
                }

                // factions[i] is the view added in this same pass, so index i always matches this
                // faction.
                factions[i].newBlock(ithFaction, canMoreCandsFit);
            }
        }
    }

   
    public override void Destroy()
    {
        base.Destroy();
        // Delete all deck faction blocks
        for (int i = factions.Count - 1; i > -1; i--)
        {
            factions[i].OnClickDone -= OnFactionSelected;
            Destroy(factions[i].gameObject);
        }
        factions.Clear();
    }

    /* ///////////////////////////////////////////////////////////////
    When you select a faction, you will be redirected to the next screen
    which is the screen to name the deck or return to the
    faction selection
    /////////////////////////////////////////////////////////////// */
    private void OnFactionSelected(Faction factionData)
    {

        /////////Deck Faction event/////////

        	Dictionary<string,object> dicDeckEvent = new Dictionary<string,object>();
        	dicDeckEvent.Add("DeckAction", "CreateDeckFactionSelected");
        	MPAnalytics.sendEvent("CollectionScreen", dicDeckEvent);

        ///////////////////////////////

        DisableControls();
        CloseScreen();
        Singleton<SoundsGamePool>.instance.PlaySound(this.elegirFaccion, 0f);

        // Open the deck name screen
        CreateDeckInputNameScreen screen = Core.instance.screens.GetScreen<CreateDeckInputNameScreen>();
        screen.Init(OnDeckInputNameScreenClose, factionData);
        screen.OpenScreen();
    }
    // What happen when you close the screen (Accept or Return button)
    private void OnDeckInputNameScreenClose(string response)
    {
        // Returning back to this screen
        if (response == string.Empty)
        {
            this.OpenScreen();
            this.EnableControls();
        }
        else
        {
            // Close screen
            DisableControls();
            CloseScreen();
            // Pass the created deck response on
            OnFactionSelectedCallback(response);
        }

    }
    #region SCREEN_MANAGMENT

    protected override void OnOpenFinished()
    {
        base.OnOpenFinished();
        this.EnableControls();        

        // Enable click of the block
        EnableFactionButtons();
    }
    protected override void OnCloseFinished()
    {
        base.OnCloseFinished();
        OnScreenCloseDone = null;

        DisableControls();
    }
    public override void EnableControls()
    {
        base.EnableControls();
        isAnimationEnded = true;
    }
    public override void DisableControls()
    {
        base.DisableControls();
    }
    #endregion
    private void EnableFactionButtons()
    {
        for (int i = 0; i < factions.Count; i++)
        {
            // Removing before adding keeps exactly one subscription however many times the screen
            // is reopened.
            factions[i].OnClickDone -= OnFactionSelected;
            factions[i].OnClickDone += OnFactionSelected;
        }
    }
    private void DisableFactionButtons()
    {
        for (int i = factions.Count - 1; i > -1; i--)
        {
            factions[i].OnClickDone -= OnFactionSelected;
        }
    }
    #region BUTTONS
    private void BtnBack()
    {
        // Particles on the grid are turned back on when leaving without picking a faction.
        grid.enableAllParticles();
        Singleton<SoundsGamePool>.instance.PlaySound(this.buttonActionFalse, 0f);
        DisableControls();
        DisableFactionButtons();
        CloseScreen();
    }
    #endregion
}
