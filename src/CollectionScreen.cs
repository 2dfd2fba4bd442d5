/*
 * Runs the card collection screen, which moves between three states: browsing the collection,
 * editing one deck, and crafting. Init passes each panel (filters, big card grid, deck list,
 * inside-deck editor) callbacks into the others, so the panels talk to one another only through
 * those delegates. The state field decides which sidebar panel setSidebar slides in and what the
 * back button does. The crafting panel counts surplus copies beyond two per card, and the melt-all
 * flow posts to the back end, animates the dust labels and reloads the user. OnOpenFinished starts
 * an onboarding that locks several controls, deckClicked unlocks part of them, and showDecksList
 * unlocks the rest.
 */
using System.Collections.Generic;
using DG.Tweening;
using welvalin.core;
using welvalin.ui;
using welvalin.util;
using I2.Loc;
using obsaren.API;
using obsaren.game;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class CollectionScreen : ScreenBase {
    #region PRIVATE_FIELDS
    
    private bool isConfigured;
    /// <summary>
    /// Init sets this to false and EnableControls sets it to true.
    /// </summary>
    private bool isAnimationEnded;

    /// <summary>
    /// Total dust from melting every surplus copy, recomputed by updateCraftingPanel; the melt-all
    /// animation also reads it for the current-dust text tween.
    /// </summary>
    private int dustMeltingAll = 0;

    #endregion

    #region EDITOR_FIELD

    [SerializeField] private CollectionFilters filters;
    [SerializeField] private CollectionBigCardGrid bigCardGrid;
    [SerializeField] private CollectionDecks collectionDecks;
    [SerializeField] private CollectionInsideDeck collectionInsideDeck;
    [SerializeField] private GameObject crafting;
    [SerializeField] private ZoomCardFromDeck zoomCardFromDeck;
    
    [Header("Crafting panel")]
    [SerializeField] private Text dustCraftingAll = null;
    [SerializeField] private Text dustUserCurrent = null;
    [SerializeField] private Text commonQuantity = null;
    [SerializeField] private Text rareQuantity = null;
    [SerializeField] private Text epicQuantity = null;
    [SerializeField] private Text legendaryQuantity = null;
    
    [Header("Audio")] 
    [SerializeField] private AudioClip introModals;
    [SerializeField] private AudioClip buttonActionFalse;
    [SerializeField] private AudioClip salidaColeccion;
    [SerializeField] private AudioClip edicionMazoColeccion;
    [SerializeField] private AudioClip repliegeVistas;
    [SerializeField] private AudioClip exitModal;
    #endregion
    
    #region PRIVATE_PROPERTIES

    /// <summary>
    /// Set to Collection in Init and BackToListingDeckState, to insideDeck in deckClicked and to
    /// creatingCard in buttonCraftingPressed; setSidebar and backButtonPressed branch on it.
    /// </summary>
    private CollectionState state;
    /// <summary>
    /// These are world-space x positions captured in Awake, and setSidebar slides each panel back
    /// to them after moving it to x = 250.
    /// </summary>
    private float positionCollectionDeckDefault;
    private float positionInsideDeckDefault;
    private float positionCraftingDefault;

    #endregion

    #region UNITY_METHODS

    /// <summary>
    /// Runs before Init moves anything, so the captured x values are the layout positions set in
    /// the scene.
    /// </summary>
    void Awake() {
        positionCollectionDeckDefault = collectionDecks.GetComponent<RectTransform>().position.x;
        positionInsideDeckDefault = collectionInsideDeck.GetComponent<RectTransform>().position.x;
        positionCraftingDefault = crafting.GetComponent<RectTransform>().position.x;
    }

    #endregion

    #region UI_METHODS

    /// <summary>
    /// The object is activated first so the child panels can be set up, then deactivated again at
    /// the end, so the screen is left inactive when Init returns. Each panel receives the others'
    /// methods as callbacks; for example, the inside-deck editor gets bigCardGrid.addCard and
    /// filters.updateCardCount.
    /// </summary>
    public void Init(System.Action onCloseCallback) {
        Singleton<SoundsGamePool>.instance.PlaySound(introModals);
        gameObject.SetActive(true);
        state = CollectionState.Collection;
        // OnCloseFinished clears this callback again.
        OnScreenCloseDone = onCloseCallback;
        isAnimationEnded = false;
        navigation.SelectFirstItem();

        filters.init(buttonCraftingPressed,
            backButtonPressed,
            DisableControls,
            EnableControls,
            ButtonFilterPressed,
            bigCardGrid.setFilteredCards,
            bigCardGrid.changeCardpage);

        bigCardGrid.init(DisableControls,
            EnableControls,
            collectionInsideDeck.cardDroppedOnDeck,
            filters.setFactions,
            filters.changeFaction,
            collectionInsideDeck.deckAlert);

        collectionDecks.init(DisableControls, 
            EnableControls, 
            deckClicked);

        collectionInsideDeck.init(DisableControls,
            EnableControls, 
            zoomCardFromDeck.init,
            zoomCardFromDeck.hide,
            filters.updateCardCount,
            bigCardGrid.setCardsDraggable,
            bigCardGrid.addCard,
            updateDeckSlotBars,
            BackToListingDeckState);

        updateCraftingPanel();
        // State is Collection here, so the deck list slides in while the inside-deck and crafting
        // panels fade out.
        setSidebar(false);
        gameObject.SetActive(false);

    }

    private int howManyCardsInstantiate(int value) {
        return collectionInsideDeck.idCardsInDeck(value);
    }

    /// <summary>
    /// Callback for the exit-deck alert. A true value saves the deck; any other answer returns to
    /// the deck listing without saving. Particles come back on in both cases, since
    /// showAlertExitDeck turned them off.
    /// </summary>
    private void OnBackAlertDeckSaving(bool accepted) {
        bigCardGrid.enableAllParticles();
        if (accepted) {
            collectionInsideDeck.saveDeckInfo();
        } else {
            BackToListingDeckState();
        }
    }

    /// <summary>
    /// Handed to the inside-deck editor so it can refresh the deck list's slot bar for the given
    /// deck id.
    /// </summary>
    private void updateDeckSlotBars(int deckId) {
        collectionDecks.updateSlotBar(deckId);
    }

    public override void Destroy() {
        base.Destroy();
    }


    /// <summary>
    /// Only copies beyond the second count. For each card with Quantity above 2, the surplus goes
    /// to its rarity bucket (RarityId 1–4 maps to index 0–3) and is multiplied by DustBreak. For
    /// example, a card with Quantity 5, RarityId 2 and DustBreak 20 adds 3 to the rare count and 60
    /// to dustMeltingAll. Cards with 0–2 copies add nothing.
    /// </summary>
    public void updateCraftingPanel() {
        int cardQuantity = 0;
        // The total is reset here so that repeated calls recompute it instead of adding onto it.
        dustMeltingAll = 0;
        int[] rarity = new int[4];
        for (int i = 0; i < Singleton<UserDataController>.instance.userData.collection.Count; i++) {
            cardQuantity = Singleton<UserDataController>.instance.userData.collection[i].Quantity;

            if (cardQuantity > 2) {
                CardsDDBBDataStructure card = Singleton<UserDataController>.instance.cardsDDBB.GetCardDDBBStructure(Singleton<UserDataController>.instance.userData.collection[i].Id);
                rarity[card.RarityId-1]+= (cardQuantity - 2);
                dustMeltingAll += card.DustBreak*(cardQuantity-2);
            }
        }

        // The "+" label shows the dust that melting would give, while the current-dust label shows
        // the user's stored dust.
        dustCraftingAll.text = "+" + dustMeltingAll.ToString();
        dustUserCurrent.text = Singleton<UserDataController>.instance.userData.dust.ToString();
        commonQuantity.text = rarity[0].ToString();
        rareQuantity.text = rarity[1].ToString();
        epicQuantity.text = rarity[2].ToString();
        legendaryQuantity.text = rarity[3].ToString();
    }

    #endregion


    #region ON_CLICKS

    /// <summary>
    /// The button sound plays every time. In Collection the screen closes with controls disabled.
    /// In insideDeck, unsaved changes bring up the save alert and an unchanged deck returns to the
    /// listing. In creatingCard it returns to the listing.
    /// </summary>
    private void backButtonPressed() {
        Singleton<SoundsGamePool>.instance.PlaySound(buttonActionFalse);
        if (state == CollectionState.Collection) {
            Singleton<SoundsGamePool>.instance.PlaySound(salidaColeccion);
            DisableControls();
            CloseScreen();
        } else if (CollectionState.insideDeck == state) {
            if (collectionInsideDeck.deckChanged) {
                showAlertExitDeck();
            } else {
                BackToListingDeckState();
            }
        } else if (CollectionState.creatingCard == state) {
            BackToListingDeckState();
        }
    }

    /// <summary>
    /// Particles are switched off, and the filters receive the grid's current card set to filter.
    /// </summary>
    private void ButtonFilterPressed() {
        bigCardGrid.disableAllParticles();
        filters.setCardsToFilter(bigCardGrid.getCardsToFilter());
    }

    /// <summary>
    /// The state is set before setSidebar runs, so the crafting panel is the one that slides in.
    /// </summary>
    void buttonCraftingPressed() {
        state = CollectionState.creatingCard;
        bigCardGrid.setCardsCreatingCardState();
        setSidebar(false);
    }

    /// <summary>
    /// Entry point from the deck list. It sends analytics, advances onboarding if it is at phase 1,
    /// then switches to insideDeck and loads the grid and editor with the chosen deck.
    /// </summary>
    private void deckClicked(DeckDataServer deck) {
        Dictionary<string,object> analyticsData = new Dictionary<string, object>();
        analyticsData.Add("DeckAction","DeckSelected");
        MPAnalytics.sendEvent("CollectionScreen", analyticsData);

        // This onboarding step runs only when the collection onboarding flag is set and the phase
        // is 1. It moves the phase to 3 and shows the step-3 drag-hand hint.
        if (UserDataController.isDoingCollectionOnBoard &&
            Singleton<UserDataController>.instance.userTemporaryData.onboardingCollectionPhase == 1)
        {
            analyticsData = new Dictionary<string, object>();
            analyticsData.Add("OnBoardAction","DeckSelected");
            MPAnalytics.sendEvent("CollectionOnBoard", analyticsData);
            Singleton<UserDataController>.instance.userTemporaryData.onboardingCollectionPhase = 3;
            Camera cam = FindObjectOfType<Camera>();
            if (cam != null) {
                // The hint offsets depend on the aspect ratio. A 16:9 screen (≈1.78) uses the
                // wider offsets (-300, 176) and (468, 17), while a 4:3 screen (≈1.33) uses (-250,
                // 140) and (380, 17). With no camera, the wider offsets are used.
                if (cam.aspect >= 1.6) {
                    MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.BOTTOM_CHARACTER,
                        ScriptLocalization.Get("DecksOnBoard/step3Text"), null,
                        MenuOverlayManager.PointerType.DRAG_HAND, new Vector2(-300f, 176.0f),
                        new Vector2(468f, 17f), HandPointer.EDragIconType.CARD);
                } else {
                    MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.BOTTOM_CHARACTER,
                        ScriptLocalization.Get("DecksOnBoard/step3Text"), null,
                        MenuOverlayManager.PointerType.DRAG_HAND, new Vector2(-250f, 140.0f),
                        new Vector2(380f, 17f), HandPointer.EDragIconType.CARD);
                }
            } else {
                MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.BOTTOM_CHARACTER,
                    ScriptLocalization.Get("DecksOnBoard/step3Text"), null,
                    MenuOverlayManager.PointerType.DRAG_HAND, new Vector2(-300f, 176.0f),
                    new Vector2(468f, 17f), HandPointer.EDragIconType.CARD);
            }
            // This re-enables the faction dropdown and card interaction that OnOpenFinished
            // locked. It needs an active object named "BtnFaction" in the scene.
            GameObject.Find("BtnFaction").GetComponent<Dropdown>().interactable = true;
            bigCardGrid.areCardsInteractable = true;
        }

        analyticsData = new Dictionary<string, object>();
        analyticsData.Add("DeckAction","DeckSelected");
        MPAnalytics.sendEvent("CollectionScreen", analyticsData);
        Singleton<SoundsGamePool>.instance.PlaySound(edicionMazoColeccion);
        // The state must be set before filters.changeState and setSidebar, because both read it.
        state = CollectionState.insideDeck;
        filters.changeState(state);
        // The cards and the deck record are looked up by Id in userData.decks; the passed deck
        // object supplies only its Id and FactionId.
        bigCardGrid.setCardsInsideDeckState(deck.FactionId,
            Singleton<UserDataController>.instance.userData.decks
                .Find((DeckDataServer d) => d.Id == deck.Id).Cards);
        collectionInsideDeck.giveMeDeckData(Singleton<UserDataController>.instance.userData.decks
            .Find((DeckDataServer d) => d.Id == deck.Id));
        setSidebar(false);
    }

    /// <summary>
    /// Shared way back from deck editing and crafting. It resets the state, puts the grid back into
    /// listing mode and slides the deck list back in.
    /// </summary>
    private void BackToListingDeckState() {
        Singleton<SoundsGamePool>.instance.PlaySound(repliegeVistas);
        state = CollectionState.Collection;
        filters.changeState(state);
        bigCardGrid.setCardsListingCollectionState(true);
        setSidebar(false);
    }


    /// <summary>
    /// Opens a confirmation alert whose answer goes to onBackAlertMeltAll. Grid particles stay off
    /// while the alert is shown.
    /// </summary>
    void BtnMeltAll() {
        AlertData alertData = new AlertData(ScriptLocalization.Get("DeckCollection/MeltAllAlertTitle"), "HEADER SECOND",
            ScriptLocalization.Get("DeckCollection/MeltAllAlertMessage"),
            ScriptLocalization.Get("DeckCollection/CancelarBtn"),
            ScriptLocalization.Get("DeckCollection/AceptarBtn"));
        AlertScreen alert = Core.instance.screens.GetScreen<AlertScreen>();
        alert.Init(onBackAlertMeltAll, alertData);
        alert.OpenScreen();
        bigCardGrid.disableAllParticles();
    }

    /// <summary>
    /// Particles come back on whatever the answer; the back-end melt request is sent only when the
    /// user accepts.
    /// </summary>
    private void onBackAlertMeltAll(bool accepted) {
        bigCardGrid.enableAllParticles();
        if (accepted) {
            BackEndManager.Instance.MeltAll(onMeltAllCallback, null);
        }
    }

    /// <summary>
    /// A parse exception is swallowed and handled like a null result: it is logged and nothing else
    /// happens. When Success is 1, the dust animation and a user reload both start.
    /// </summary>
    private void onMeltAllCallback(string response)
    {
        BackEndManager.ResponseMeltAllServer meltAllResponse = null;
        try {
            meltAllResponse = JsonUtility.FromJson<BackEndManager.ResponseMeltAllServer>(response);
        } catch (System.Exception) {
        }

        if (meltAllResponse == null) {
            Debug.Log("Error melting all cards; -- " + response);
            return;
        }

        if (meltAllResponse.Success == 1) {
            animateMeltAllDustDone();
            getUser();
        } else {
            Debug.Log("Error melting all cards; -- " + response);
        }
    }
    
    /// <summary>
    /// A non-null user replaces userData as a whole, and the grid is put back into crafting state
    /// so it shows the new quantities. A null user leaves the data unchanged.
    /// </summary>
    private void getUser() {
        Singleton<GetUserHelper>.instance.GetUser(delegate(UserDataPersistence user) {
            if (user != null) {
                Singleton<UserDataController>.instance.userData = user;
                bigCardGrid.setCardsCreatingCardState();
            }
        }, null);     
    }

    /// <summary>
    /// Chained tween: the "+" label scales to zero at once, then fades and scales back in with
    /// OutBack over 0.3 s after a 0.2 s delay. After that the current-dust label shakes and its
    /// text tweens to dustMeltingAll. Every duration is multiplied by TimeMultiplierForAnimations,
    /// so a multiplier of 2 turns 0.3 s into 0.6 s.
    /// </summary>
    private void animateMeltAllDustDone() {
        Singleton<SoundsGamePool>.instance.PlaySound(introModals);
        dustCraftingAll.transform.DOScale(Vector3.zero, 0).OnComplete(() => {
            dustCraftingAll.GetComponent<CanvasGroup>().DOFade(1, 0.3f*Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay(0.2f*Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).OnStart(() => {
                
            });
            dustCraftingAll.GetComponent<RectTransform>().DOScale(Vector3.one, 0.3f*Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay(0.2f*Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetEase(Ease.OutBack).OnComplete(() => {
                dustUserCurrent.transform.DOShakeScale(0.2f*Singleton<AppLauncher>.instance.TimeMultiplierForAnimations,3,15);
                dustUserCurrent.DOText(dustMeltingAll.ToString(), 0.2f*Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).OnComplete(() => {
                    // Recomputes the surplus counts from whatever userData holds at this moment
                    // and overwrites all the crafting labels. The "+" label then fades out after a
                    // 2.5 s delay.
                    updateCraftingPanel();
                    dustCraftingAll.GetComponent<CanvasGroup>().DOFade(0.0f, 0.2f*Singleton<AppLauncher>.instance.TimeMultiplierForAnimations).SetDelay(2.5f*Singleton<AppLauncher>.instance.TimeMultiplierForAnimations);
                    
                    commonQuantity.transform.DOShakeScale(0.2f*Singleton<AppLauncher>.instance.TimeMultiplierForAnimations,3,15);
                    rareQuantity.transform.DOShakeScale(0.2f*Singleton<AppLauncher>.instance.TimeMultiplierForAnimations,3,15);
                    epicQuantity.transform.DOShakeScale(0.2f*Singleton<AppLauncher>.instance.TimeMultiplierForAnimations,3,15);
                });
            });
        });
    }



    #endregion

    #region ANIMATION

    /// <summary>
    /// Zero-duration tweens snap both deck panels at once to the stored x values, applied as local
    /// positions.
    /// </summary>
    private void setSidebarDefault() {
        collectionDecks.GetComponent<RectTransform>().DOLocalMoveX(positionCollectionDeckDefault, 0);
        collectionInsideDeck.GetComponent<RectTransform>().DOLocalMoveX(positionInsideDeckDefault, 0);
    }

    /// <summary>
    /// Runs as the OnStart of the deck list slide-in. At onboarding phase 5 it marks the collection
    /// onboarding done, hides the overlays, and restores every control and deck block that
    /// OnOpenFinished made non-interactive.
    /// </summary>
    private void showDecksList() {
        collectionDecks.show();
        if(Singleton<UserDataController>.instance.userTemporaryData.onboardingCollectionPhase == 5)
        {
            MPAnalytics.sendEvent("CollectionOnBoard", 
                new Dictionary<string, object>(){{ "OnBoardAction", "DeckSaved" }});
            Singleton<UserDataController>.instance.userData.SetOnboardingCollectionDone();
            MenuOverlayManager.Instance.HideOverlays();
            GameObject.Find("BtnBack").GetComponent<Button>().interactable = true;
            GameObject.Find("BtnFaction").GetComponent<Dropdown>().interactable = true;
            GameObject.Find("BtnCrafting").GetComponent<Button>().interactable = true;
            GameObject.Find("BtnAcceptBottomElement").GetComponent<Button>().interactable = true;
            DeckBlockView[] blockViews = FindObjectsOfType<DeckBlockView>();
            foreach (var dbv in blockViews)
            {
                dbv.gameObject.GetComponent<Image>().raycastTarget = true;
                dbv.gameObject.GetComponent<CanvasGroup>().interactable = true;
            }
            bigCardGrid.areCardsInteractable = true;
        }
    }

    /// <summary>
    /// With start true, the duration and delay are 0 and everything jumps. Otherwise the active
    /// panel moves back to its default position over 0.6 s after a 0.4 s delay, and the other
    /// panels fade out over 0.3 s (duration/2). All three panels are first sent toward x = 250;
    /// only the panel matching the state is sent back.
    /// </summary>
    private void setSidebar(bool start) {
        float time = 0f;
        float duration = 0f;
        Ease ease = Ease.InOutCubic;
        if (start) {
            duration = 0;
            time = 0;
        } else {
            duration = 0.6f;
            time = 0.4f;
        }

        float deckPosX = 250;
        float slotPosX = 250;
        float craftingPosX = 250;

        collectionDecks.GetComponent<RectTransform>().DOMoveX(deckPosX, duration);
        collectionInsideDeck.GetComponent<RectTransform>().DOMoveX(slotPosX, duration);
        crafting.GetComponent<RectTransform>().DOMoveX(craftingPosX, duration);
        if (state == CollectionState.Collection) {
            // A zero-duration fade makes the incoming panel fully visible before it starts to
            // slide.
            collectionDecks.GetComponent<CanvasGroup>().DOFade(1, 0);
            collectionDecks.GetComponent<RectTransform>().DOMoveX(positionCollectionDeckDefault, duration).SetEase(ease).SetDelay(time).OnStart(showDecksList);
            // The inactive panels are hidden or deactivated only after their fade finishes, so
            // they do not vanish in mid-fade.
            collectionInsideDeck.GetComponent<CanvasGroup>().DOFade(0, duration/2).SetEase(ease).OnComplete(() => {
                collectionInsideDeck.hide();
            });
            crafting.GetComponent<CanvasGroup>().DOFade(0, duration/2).SetEase(ease).OnComplete(() => {
                crafting.SetActive(false);
            });
        } else if (CollectionState.insideDeck == state) {
            collectionInsideDeck.GetComponent<CanvasGroup>().DOFade(1, 0);
            collectionInsideDeck.GetComponent<RectTransform>().DOMoveX(positionInsideDeckDefault, duration).SetEase(ease).SetDelay(time).OnStart(() => {
                collectionInsideDeck.show();
                               });
            collectionDecks.GetComponent<CanvasGroup>().DOFade(0, duration/2).SetEase(ease).OnComplete(() => {
                collectionDecks.hide();
            });
            crafting.GetComponent<CanvasGroup>().DOFade(0, duration/2).SetEase(ease).OnComplete(() => {
                crafting.SetActive(false);
            });
        } else if (CollectionState.creatingCard == state) {
            crafting.GetComponent<CanvasGroup>().DOFade(1, 0);
            crafting.GetComponent<RectTransform>().DOMoveX(positionCraftingDefault, duration).SetEase(ease).SetDelay(time).OnStart(() => {
                crafting.SetActive(true);
            });
            collectionDecks.GetComponent<CanvasGroup>().DOFade(0, duration/2).SetEase(ease).OnComplete(() => {
                collectionDecks.hide();
            });
            collectionInsideDeck.GetComponent<CanvasGroup>().DOFade(0, duration/2).SetEase(ease).OnComplete(() => {
                collectionInsideDeck.hide();
            });
        }
    }


    /// <summary>
    /// The alert's answer goes to OnBackAlertDeckSaving, where accepting saves the deck and
    /// declining leaves without saving. Particles stay off until that callback runs.
    /// </summary>
    private void showAlertExitDeck() {
        Singleton<SoundsGamePool>.instance.PlaySound(exitModal);
        AlertData alertData = new AlertData(ScriptLocalization.Get("DeckCollection/Confirmacion"), "confirm action",
            ScriptLocalization.Get("DeckCollection/TextAlertExitDeck"),
            ScriptLocalization.Get("DeckCollection/SalirButton"),
            ScriptLocalization.Get("DeckCollection/GuardarYSalir"));
        AlertScreen alert = Core.instance.screens.GetScreen<AlertScreen>();
        alert.Init(OnBackAlertDeckSaving, alertData);
        alert.OpenScreen();
        bigCardGrid.disableAllParticles();
    }



    #endregion

   

    #region INIT_AND_UPDATE

    /// <summary>
    /// Besides the base behaviour, this marks the opening animation as ended.
    /// </summary>
    public override void EnableControls() {
        base.EnableControls();
        isAnimationEnded = true;
    }

    public override void DisableControls() {
        base.DisableControls();
    }

    /// <summary>
    /// Controls are enabled, and then an onboarding starts if onboardingCollection is 0. That
    /// onboarding sets the flag, resets the phase to 0, and shows the step-1 hint with its offset
    /// chosen by aspect ratio. It also disables the back, faction, crafting and accept controls,
    /// the deck blocks and the grid's cards. deckClicked acts at phase 1 and showDecksList at phase
    /// 5 to release these locks.
    /// </summary>
    protected override void OnOpenFinished() {
        base.OnOpenFinished();
        this.EnableControls();
        if (Singleton<UserDataController>.instance.userData.onboardingCollection == 0) {
            MPAnalytics.sendEvent("CollectionOnBoard", 
                new Dictionary<string, object>(){{ "OnBoardAction", "TutorialStarted" }});
            UserDataController.isDoingCollectionOnBoard = true;
            Singleton<UserDataController>.instance.userTemporaryData.onboardingCollectionPhase = 0;
            Camera cam = FindObjectOfType<Camera>();
            if (cam != null) {
                if (cam.aspect >= 1.6) {
                    MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.BOTTOM_CHARACTER,
                        ScriptLocalization.Get("DecksOnBoard/step1Text"), null,
                        MenuOverlayManager.PointerType.SIMPLE_HAND, new Vector2(-596.01f, 13.6f),
                        new Vector2(), HandPointer.EDragIconType.CARD);
                } else {
                    MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.BOTTOM_CHARACTER,
                        ScriptLocalization.Get("DecksOnBoard/step1Text"), null,
                        MenuOverlayManager.PointerType.SIMPLE_HAND, new Vector2(-433.01f, 13.6f),
                        new Vector2(), HandPointer.EDragIconType.CARD);
                }
            } else {
                MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.BOTTOM_CHARACTER,
                    ScriptLocalization.Get("DecksOnBoard/step1Text"), null,
                    MenuOverlayManager.PointerType.SIMPLE_HAND, new Vector2(-596.01f, 13.6f),
                    new Vector2(), HandPointer.EDragIconType.CARD);
            }
            GameObject.Find("BtnBack").GetComponent<Button>().interactable = false;
            GameObject.Find("BtnFaction").GetComponent<Dropdown>().interactable = false;
            GameObject.Find("BtnCrafting").GetComponent<Button>().interactable = false;
            GameObject.Find("BtnAcceptBottomElement").GetComponent<Button>().interactable = false;
            DeckBlockView[] blockViews = FindObjectsOfType<DeckBlockView>();
            foreach (var dbv in blockViews)
            {
                dbv.gameObject.GetComponent<Image>().raycastTarget = false;
                dbv.gameObject.GetComponent<CanvasGroup>().interactable = false;
            }
            bigCardGrid.areCardsInteractable = false;
        }
    }

    /// <summary>
    /// The stored close callback is cleared, controls are disabled and the filters are cleaned up,
    /// so nothing from this session carries over into the next Init.
    /// </summary>
    protected override void OnCloseFinished() {
        base.OnCloseFinished();
        OnScreenCloseDone = null;
      
        this.DisableControls();
        filters.CleanUp();
    }

  

    #endregion
}
