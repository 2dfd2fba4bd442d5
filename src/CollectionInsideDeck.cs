/*
 * Runs the deck panel of the collection screen. A loaded deck appears as a scrollable list of
 * small card views, grouped one group per distinct card; the user edits it by dragging copies in
 * and out and then saves it to the backend. init stores the owner's callbacks once and gathers the
 * pooled card views and group parents, and giveMeDeckData fills that pool from a DeckDataServer
 * and animates it in. Index lists record which pooled views and parents are in use, while
 * currentSlots and countCardSlots track the slot total against a cap of 60. cardDroppedOnDeck adds
 * a copy, the drag handlers remove one, and saveDeckInfo with OnSaveCallback writes the groups
 * back and commits the reply to the local deck data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using System.Linq;
using obsaren.game;
using obsaren.API;
using I2.Loc;
using welvalin.core;
using welvalin.util;

public class CollectionInsideDeck : MonoBehaviour {
    #region ReferencesAndVariables

    #region Inspector
    [SerializeField] private Canvas canvas;
    [SerializeField] private Camera camera;
    [SerializeField] private Transform header;
    [SerializeField] private Image headerBackground;
    [SerializeField] private Image headerImage;
    [SerializeField] private Text headerFactionText;
    [SerializeField] private Text headerDeckNameText;
    [SerializeField] private Transform scrollView;
    [SerializeField] private Transform scrollViewContentParent;
    [SerializeField] private ScrollRect scrollRectView;
    /// <summary>
    /// One layout element per slot cost drawn in the slot bar; setSlotsImages reads countCardSlots
    /// only for indices below this array's length.
    /// </summary>
    [SerializeField] private LayoutElement[] slot = new LayoutElement[4];
    [SerializeField] private Text slotsCount;
    [SerializeField] private Text BtnAccept;
    [SerializeField] private GameObject slotBar;
    [SerializeField] private GameObject errorAlert;
    [SerializeField] private GameObject alert;
    [SerializeField] private GameObject savingDeck;
    [SerializeField] private Image BtnSave;
    [SerializeField] private Image BtnSaveExtra;
    [SerializeField] private Text slotsMainText;
    [SerializeField] private Transform onTop;
    [SerializeField] private GameObject bigCardDummy;
    [SerializeField] private GameObject littleCardDummy;
    [SerializeField] private GameObject littleCardHalfwayDummy;
    [SerializeField] private GameObject bigCardHalfwayDummy;
    [SerializeField] private Text cardCount;
    #endregion

    #region Callbacks
    
    /// <summary>
    /// Callbacks supplied once by init and invoked to tell the owning screen about holds, pointer
    /// releases, whether more cards may be added, cards returned to the collection, slot bar
    /// refreshes and finished saves.
    /// </summary>
    private System.Action disableControls;
    private System.Action enableControls;
    private System.Action<CardsDDBBDataStructure> cardHolded;
    private System.Action cardPointerUp;
    private System.Action<bool> canAddMoreCards;
    private System.Action<CardsDDBBDataStructure, int> cardDroppedOnCollection;
    private System.Action<int> updateDeckSlotBar;
    private System.Action deckSaved;

    private BigCardActions bigCardActions;
    private LittleCardActions cardInitializeData;
    private LittleCardActions littleCardActions;
    #endregion

    #region Variables
    /// <summary>
    /// Tracks which look the dragged card currently has (small card versus big card dummy), so
    /// LittleCardOnDrag runs its fade tweens only when the pointer crosses between the two areas.
    /// </summary>
    private bool cardDraggingLittleFormat = true;
    
    /// <summary>
    /// Set by any add or remove; BtnAcceptBottomElement only sends a save request while this is
    /// true, and a successful save or a reload clears it.
    /// </summary>
    public bool deckChanged;
    /// <summary>
    /// Guards deckHasChanged so the save button is switched on once per unsaved editing run instead
    /// of on every edit; deckHasSaved clears it again.
    /// </summary>
    private bool firstTimeChanged;
    private int deckToDeleteId;
    private bool isConfigured;
    private bool isAnimationEnded;
    /// <summary>
    /// Set when a drag that began on a card was handed to the scroll rect, so a pending long press
    /// on that card does not fire while the list is scrolling.
    /// </summary>
    private bool dragEventOnScrollView;
    private DeckDataServer deckData;
    /// <summary>
    /// Height of one slot unit in the slot bar: the bar's height divided by the 60-slot cap,
    /// computed once in init.
    /// </summary>
    private float slotBar1Percent;
    /// <summary>
    /// Running total of slots used by every copy in the deck, compared against 60 to decide whether
    /// the deck is full.
    /// </summary>
    private int currentSlots;
    /// <summary>
    /// Number of copies in the deck per slot cost, indexed by the card's Slots value, so a card's
    /// Slots must lie between 0 and 6.
    /// </summary>
    private int[] countCardSlots = new int[7];
    /// <summary>
    /// Pool of small card views found under the scroll content in init; cardsUsed and cardsUnnused
    /// hold indices into this array.
    /// </summary>
    [SerializeField]
    private LittleCardView[] cardsOnDeck;

    /// <summary>
    /// Indices of pooled card views currently showing a copy in the deck; together with
    /// cardsUnnused it covers 0 to 31 after resetVars.
    /// </summary>
    [SerializeField]
    private List<int> cardsUsed = new List<int>();
    /// <summary>
    /// Free card view indices; giveMeDeckData takes from the front, cardDroppedOnDeck takes from
    /// the back, and removed cards are appended at the back.
    /// </summary>
    [SerializeField]
    private List<int> cardsUnnused = new List<int>();
    /// <summary>
    /// Indices into cardParent of active group parents, each holding all copies of one card.
    /// </summary>
    [SerializeField]
    private List<int> parentsUsed = new List<int>();
    [SerializeField]
    private List<int> parentsUnnused = new List<int>();

    /// <summary>
    /// Group parents, one per distinct card; init replaces the inspector value with every object
    /// tagged LittleCardParent, and each is paired by index with the count badge in
    /// cardParentCardCount.
    /// </summary>
    [SerializeField] public GameObject[] cardParent;
    [SerializeField] private GameObject[] cardParentCardCount;
    [SerializeField] private GameObject alertText;

    #endregion
    #region Audio
    [Header("Audio")]
    [SerializeField] private AudioClip introModals;
    [SerializeField] private AudioClip buttonActionFalse;
    [SerializeField] private AudioClip buttonActionTrue;
    [SerializeField] private AudioClip ConfirmPack;
    [SerializeField] private AudioClip guardarMazoSalir;
    [SerializeField] private AudioClip cartafueraMazoFin;
    [SerializeField] private AudioClip CartaMazoStart;
    [SerializeField] private AudioClip CartaMazoFin;
    [SerializeField] private AudioClip cartaFueraMazoStart;
    #endregion
    #endregion

    #region Scenario Configuration
    private const string assetsPath = "Collection/";
    private const string factionBgPath = "Factions/DeckBg/";
    private const string cardArtPathLeader = "Cards/ArtLeader/";
    #endregion

    #region OriginalVars
    private float cardsInitX;
    [SerializeField] private CollectionBigCardGrid bigCardGrid;
    #endregion

    #region Initialize

    /// <summary>
    /// Stores the callbacks and prepares the pool only on the first call, guarded by isConfigured;
    /// every call, first or later, ends in resetVars so the panel starts empty before
    /// giveMeDeckData is called.
    /// </summary>
    public void init(System.Action _disableControls, System.Action _enableControls, System.Action<CardsDDBBDataStructure> _cardHolded, System.Action _pointerUp, System.Action<int> _updateCardCount, System.Action<bool> _canAddMoreCards, System.Action<CardsDDBBDataStructure, int> _cardDroppedOnCollection, System.Action<int> _updateDeckSlotBar, System.Action _deckSaved) {

        if (!isConfigured) {
            isConfigured = true;

            disableControls = _disableControls;
            enableControls = _enableControls;
            cardHolded = _cardHolded;
            cardPointerUp = _pointerUp;
            canAddMoreCards = _canAddMoreCards;
            cardDroppedOnCollection = _cardDroppedOnCollection;
            updateDeckSlotBar = _updateDeckSlotBar;
            deckSaved = _deckSaved;

            cardsOnDeck = new LittleCardView[32];
            cardParent = new GameObject[32];

            // Both arrays come from the scene, which replaces the 32-entry arrays created just
            // above; the loop below indexes cardParent by the card view index, so there must be at
            // least as many tagged parents as card views.
            cardsOnDeck = scrollViewContentParent.GetComponentsInChildren<LittleCardView>();
            cardParent = GameObject.FindGameObjectsWithTag("LittleCardParent");
            cardParentCardCount = GameObject.FindGameObjectsWithTag("LittleCardCount");



            // One shared handler set is given to every card view, so all pointer and drag events
            // from any card land in the handlers of this panel.
            littleCardActions = new LittleCardActions(LittleCardOnPointerDown, LittleCardOnPointerUp, LittleCardOnBeginDrag, LittleCardOnDrag, LittleCardOnEndDrag, LittleCardDroppedOnCollection);

            // Records the alert's resting height before any showAlert call relies on posToGo.
            setAlertInitPos();

            for (int i = 0; i < cardsOnDeck.Length; i++) {
                cardsOnDeck[i].init(littleCardActions, onTop);
                // A zero-length tween moves the view instantly to x 3000 so animateCardsIn can
                // later slide it to x 0.
                cardsOnDeck[i].transform.DOLocalMoveX(3000f, 0f);
                cardsOnDeck[i].hide();
                cardParent[i].SetActive(false);
            }

            //height of the slot bar covers a max value of 60
            slotBar1Percent = slotBar.GetComponent<RectTransform>().rect.height / 60f;

        }
        resetVars();

    }

    /// <summary>
    /// Returns the panel to an empty deck: zero slots, fresh per-cost counts, all 32 card and
    /// parent indices free. It also calls deckHasSaved, so the save button is disabled and its
    /// sound plays on each reset.
    /// </summary>
    private void resetVars() {
        currentSlots = 0;
        countCardSlots = new int[7];
        deckChanged = false;

        deckHasSaved();
        cardsUsed.Clear();
        cardsUnnused.Clear();

        parentsUsed.Clear();
        parentsUnnused.Clear();

        for (int i = 0; i < 32; i++) {
            cardsUnnused.Add(i);
            parentsUnnused.Add(i);
        }
    }

    public int getCurrentSlots() {
        return currentSlots;
    }

    public void giveMeDeckData(DeckDataServer deck) {

        resetVars();
        deckData = deck;

        //deck loading

        for (int i = 0; i < cardParent.Length; i++) {
            // Restores the parents' sibling order to array order, since cardDroppedOnDeck moves
            // parents around with SetSiblingIndex.
            cardParent[i].transform.SetSiblingIndex(i);
        }

        // LINQ OrderBy sorts stably and the second OrderBy becomes the primary key, so groups end
        // up sorted by hp with ties kept in name order.
        CardDataServer[] orderedCards = deckData.Cards.OrderBy(c => UserDataController.instance.cardsDDBB.cardsName[c.Id])
            .OrderBy(c => UserDataController.instance.cardsDDBB.cards[c.Id].hp)
            .ToArray();

        for (int i = 0; i < orderedCards.Length; i++) {
            //get card data
            CardsDDBBDataStructure cardToInsert = UserDataController.instance.cardsDDBB.GetCardDDBBStructure(orderedCards[i].Id);

            //set card parent
            parentsUsed.Add(parentsUnnused[0]);
            // Each distinct card takes the first free parent; the inner loop then fills it with
            // one pooled view per copy.
            parentsUnnused.RemoveAt(0);
            cardParent[parentsUsed[parentsUsed.Count - 1]].SetActive(true);
            cardParent[parentsUsed[parentsUsed.Count - 1]].transform.DOLocalMoveX(3000f, 0f);

            for (int j = 0; j < orderedCards[i].Quantity; j++) {
                //update slotbar
                currentSlots += cardToInsert.Slots;
                countCardSlots[cardToInsert.Slots]++;
                //move card
                cardsUsed.Add(cardsUnnused[0]);
                cardsUnnused.RemoveAt(0);

                // The view learns its card data, its parent index and its own pool index, which
                // later drag and drop handlers read back.
                cardsOnDeck[cardsUsed[cardsUsed.Count - 1]].changeCardData(cardToInsert, parentsUsed[parentsUsed.Count - 1], cardsUsed[cardsUsed.Count - 1]);

                cardsOnDeck[cardsUsed[cardsUsed.Count - 1]].gameObject.transform.SetParent(cardParent[parentsUsed[parentsUsed.Count - 1]].transform, false);
                cardsOnDeck[cardsUsed[cardsUsed.Count - 1]].resetPosition();
                // Copies start off screen at x 3000 with full alpha; animateCardsIn slides them in
                // after the panel is set up.
                cardsOnDeck[cardsUsed[cardsUsed.Count - 1]].transform.DOLocalMoveX(3000f, 0f);
                cardsOnDeck[cardsUsed[cardsUsed.Count - 1]].gameObject.GetComponent<CanvasGroup>().alpha = 1;
                //show animation of cards entering
                cardsOnDeck[cardsUsed[cardsUsed.Count - 1]].show();
            }

        }

        //hide leftovers
        for (int i = 0; i < cardsUnnused.Count; i++) {
            cardsOnDeck[cardsUnnused[i]].hide();
        }

        //hide unused card parents
        for (int i = 0; i < parentsUnnused.Count; i++) {
            cardParent[parentsUnnused[i]].SetActive(false);
        }

        updateCardCount();

        //update slot text
        slotsCount.text = currentSlots.ToString() + " /" + 60.ToString();

        //set faction text
        headerFactionText.text = ScriptLocalization.Get("Factions/" + deckData.FactionEnum);

        //set deckname text
        headerDeckNameText.text = deckData.Name.ToUpper();
        // These checks run after the plain name is set; an empty name gets the localized default,
        // and an empty faction overrides either with "NO FACTION".
        if (string.IsNullOrEmpty(deckData.Name)) headerDeckNameText.text = ScriptLocalization.Get("DeckCollection/DefaultDeck").ToUpper();
        if (string.IsNullOrEmpty(deckData.FactionEnum)) headerDeckNameText.text = "NO FACTION";

        //set header background and picture
        headerBackground.sprite = Resources.Load<Sprite>(factionBgPath + deck.FactionEnum);
        headerImage.sprite = Resources.Load<Sprite>(cardArtPathLeader + deck.Hero);

        // A deck that has used every pooled view or reached 60 slots is reported full at once, so
        // the owner blocks further additions.
        if (cardsUnnused.Count < 1 || currentSlots >= 60) {
            canAddMoreCards(false);
            deckIsFull();
        }
        setSlotsImages();
        animateCardsIn();
    }
    #endregion

    /// <summary>
    /// Staggers the slide-in: the first card starts after 1 second and each next one 0.05 s later;
    /// the group count badges follow on the same clock. Example: three copies start at 1.00, 1.05
    /// and 1.10 s, and the first badge fades in from 1.15 s.
    /// </summary>
    private void animateCardsIn() {

        SoundsGamePool.instance.PlaySound(introModals, 0);

        float delay = 1f;
        for (int i = 0; i < cardsUsed.Count; i++) {
            cardsOnDeck[cardsUsed[i]].transform.DOLocalMoveX(0f, 0.1f).SetDelay(delay);
            delay += 0.05f;
        }
        for (int i = 0; i < cardParentCardCount.Length; i++) {
            changeSameTypeCardCount(i, delay);
            delay += 0.05f;
        }
    }

    public void show() {
        transform.gameObject.SetActive(true);
    }

    private void deckIsFull() {
        alert.GetComponentInChildren<Text>().text = ScriptLocalization.Get("DeckCollection/WellDoneMazoCompleto").ToUpper();
        // The banner fades in over 0.3 s and, once visible, fades out again after a 3 s delay.
        alert.GetComponent<CanvasGroup>().DOFade(1f, 0.3f).OnComplete(() => { alert.GetComponent<CanvasGroup>().DOFade(0f, 0.3f).SetDelay(3); });
    }

    /// <summary>
    /// Explains why a card could not be added. The checks run in order: no free card view, then the
    /// card's slots would push the total past 60, then the user owns fewer than two copies,
    /// otherwise the per-card copy limit.
    /// </summary>
    public void deckAlert(string cardId) {
        SoundsGamePool.instance.PlaySound(buttonActionFalse, 0);
        if (cardsUnnused.Count == 0) {
            errorAlert.GetComponentInChildren<Text>().text = ScriptLocalization.Get("DeckCollection/MazoEstaCompleto").ToUpper();
        } else if (currentSlots + UserDataController.instance.cardsDDBB.GetCardDDBBStructure(cardId).Slots > 60) {
            errorAlert.GetComponentInChildren<Text>().text = ScriptLocalization.Get("DeckCollection/AddingCardMaxSlotsReached").ToUpper();
        } else if (UserDataController.instance.userData.collection.Find(c => c.Id == cardId).Quantity < 2) {
            errorAlert.GetComponentInChildren<Text>().text = ScriptLocalization.Get("DeckCollection/MoreCopiesOfThisCard").ToUpper();
        } else {
            errorAlert.GetComponentInChildren<Text>().text = ScriptLocalization.Get("DeckCollection/LimiteDeCopias").ToUpper();
        }
        errorAlert.GetComponent<CanvasGroup>().DOFade(1f, 0.3f).OnComplete(() => { errorAlert.GetComponent<CanvasGroup>().DOFade(0f, 0.3f).SetDelay(3); });
    }

    private void savingDeckAnim() {
        SoundsGamePool.instance.PlaySound(ConfirmPack, 0);
        savingDeck.GetComponent<CanvasGroup>().DOFade(1f, 0.3f);
    }

    private void hideSavingDeckAnim() {
        savingDeck.GetComponent<CanvasGroup>().DOFade(0f, 0.3f);
    }

    public void hide() {
        transform.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns how many copies of the card with this numeric id sit in the deck by counting the
    /// views in its group, or 0 when no used group's first card matches.
    /// </summary>
    public int idCardsInDeck(int id) {
        for (int i = 0; i < parentsUsed.Count; i++) {
            if (cardParent[parentsUsed[i]].GetComponentInChildren<LittleCardView>().getCardData().Id == id.ToString()) {
                return cardParent[parentsUsed[i]].GetComponentsInChildren<LittleCardView>().Length;
            }
        }
        return 0;
    }

    /// <summary>
    /// Switches the save button to its active look and makes it clickable; callers check
    /// firstTimeChanged first so this runs once per unsaved run.
    /// </summary>
    private void deckHasChanged() {
        firstTimeChanged = true;
        BtnAccept.color = new Color(255, 255, 255, 255);
        BtnSave.gameObject.GetComponent<Button>().interactable = true;
        BtnSave.sprite = Resources.Load<Sprite>("Collection/buttonDeckCreator_on");
        BtnSaveExtra.sprite = Resources.Load<Sprite>("Collection/bottomLightDeckCreatorButton_on");

    }
    private void deckHasSaved() {
        SoundsGamePool.instance.PlaySound(guardarMazoSalir, 0);
        firstTimeChanged = false;
        BtnSave.gameObject.GetComponent<Button>().interactable = false;
        BtnSave.sprite = Resources.Load<Sprite>("Collection/buttonDeckCreator_off");
        BtnSaveExtra.sprite = Resources.Load<Sprite>("Collection/bottomLightDeckCreatorButton_off");
    }

    /// <summary>
    /// Removes one copy from the deck's bookkeeping. The slot text, currentSlots and the per-cost
    /// count all drop by the card's Slots, and the view index returns to the free list. The owner
    /// is then told more cards may be added and that one copy went back to the collection.
    /// </summary>
    private void LittleCardDroppedOnCollection(CardsDDBBDataStructure card, int index) {
        if (cardsUsed.Count > 0) {
            SoundsGamePool.instance.PlaySound(cartafueraMazoFin, 0);

            deckChanged = true;
            if (!firstTimeChanged && deckChanged) deckHasChanged();
            // The on-screen counter is adjusted from its own text, separately from currentSlots,
            // so both must be changed by the same amount.
            updateSlotCount(-card.Slots);
            currentSlots -= card.Slots;
            countCardSlots[card.Slots]--;
            // The lists hold plain ints, so Remove deletes the first entry equal to the view's
            // pool index.
            cardsUsed.Remove(index);
            cardsUnnused.Add(index);

            updateCardCount();
        }

        setSlotsImages();

        slotsMainText.text = "SLOTS";
        canAddMoreCards(true);
        cardDroppedOnCollection(card, 1);
    }

    /// <summary>
    /// Frees at most one group per call: the first used parent with no active card view left is
    /// hidden and returned to the free list. The loop breaks right after changing parentsUsed, so
    /// it never keeps iterating a list it just modified.
    /// </summary>
    private void checkIfHideCardParent() {
        for (int i = 0; i < parentsUsed.Count; i++) {
            if (cardParent[parentsUsed[i]].GetComponentInChildren<LittleCardView>() == null) {
                cardParent[parentsUsed[i]].SetActive(false);
                parentsUnnused.Add(parentsUsed[i]);
                parentsUsed.Remove(parentsUsed[i]);
                break;
            }
        }
    }

    /// <summary>
    /// Shows the group's count badge only when the group holds more than one active view, fading it
    /// in after the given delay. Moving it to the last sibling draws it above the card views under
    /// Unity UI ordering.
    /// </summary>
    private void changeSameTypeCardCount(int index, float delay = 0f) {
        if (cardParent[index].GetComponentsInChildren<LittleCardView>().Length > 1) {
            cardParentCardCount[index].GetComponent<CanvasGroup>().DOFade(0, 0);
            cardParentCardCount[index].SetActive(true);
            cardParentCardCount[index].GetComponent<CanvasGroup>().DOFade(1, 0.5f).SetDelay(delay);
        } else {
            cardParentCardCount[index].SetActive(false);
        }
        cardParentCardCount[index].transform.SetAsLastSibling();
    }

    /// <summary>
    /// Adds one copy of the card to the deck. A copy of a card already in the deck joins its group;
    /// a new card gets a free parent, placed by power. Analytics and the start sound fire even when
    /// no free view remains; in that case nothing is added.
    /// </summary>
    public void cardDroppedOnDeck(CardsDDBBDataStructure cardToInsert) {

        {
            string name = "CollectionScreen";
            IDictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("DeckAction", "CardAdded");
            MPAnalytics.sendEvent(name, parameters);
        }
        {
            string name = "deckBuilder";
            IDictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("CardAddedName", cardToInsert.Id);
            parameters.Add("CardAddedRarity", cardToInsert.RarityId);
            MPAnalytics.sendEvent(name, parameters);
        }


        SoundsGamePool.instance.PlaySound(CartaMazoStart, 0);

        // During collection onboarding, adding the first card moves the onboarding from phase 3 to
        // 4. It shows the next hint and locks the accept button by finding it by name.
        if (UserDataController.isDoingCollectionOnBoard && UserDataController.instance.userTemporaryData.onboardingCollectionPhase == 3) {
            {
                string name = "CollectionOnBoard";
                IDictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("OnBoardAction", "CardAdded");
                MPAnalytics.sendEvent(name, parameters);
            }
            UserDataController.instance.userTemporaryData.onboardingCollectionPhase = 4;
            if (camera != null) {
                // Wider screens (aspect of 1.6 or more) use the first hint start position; a
                // missing camera falls back to the same values.
                if (camera.aspect >= 1.6f)
                    MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.BOTTOM_CHARACTER, I2.Loc.ScriptLocalization.Get("DecksOnBoard/step5Text"), null, MenuOverlayManager.PointerType.DRAG_HAND, new Vector2(459f, 67f), new Vector2(-215f, 67f), HandPointer.EDragIconType.SLOT);
                else
                    MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.BOTTOM_CHARACTER, I2.Loc.ScriptLocalization.Get("DecksOnBoard/step5Text"), null, MenuOverlayManager.PointerType.DRAG_HAND, new Vector2(350f, 72f), new Vector2(-215f, 67f), HandPointer.EDragIconType.SLOT);

            } else {
                MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.BOTTOM_CHARACTER, I2.Loc.ScriptLocalization.Get("DecksOnBoard/step5Text"), null, MenuOverlayManager.PointerType.DRAG_HAND, new Vector2(459f, 67f), new Vector2(-215f, 67f), HandPointer.EDragIconType.SLOT);
            }
            GameObject.Find("BtnAcceptBottomElement").GetComponent<Button>().interactable = false;
            GameObject.Find("BtnAcceptBottomElement").GetComponent<Image>().raycastTarget = false;
        }

        if (cardsUnnused.Count > 0) {

            deckChanged = true;
            if (!firstTimeChanged && deckChanged) deckHasChanged();

            bool cardFound = false;
            // Takes the most recently freed view from the back of the list, so a card just dragged
            // out is the first view reused.
            int indexCardToInsert = cardsUnnused[cardsUnnused.Count - 1];
            int parentToInsert = 0;

            cardsUsed.Add(cardsUnnused[cardsUnnused.Count - 1]);
            cardsUnnused.RemoveAt(cardsUnnused.Count - 1);

            cardsOnDeck[indexCardToInsert].setParticlesOff();

            // A group matches when its first active view shows the same card id; the new view
            // joins it and the list scrolls there.
            for (int i = 0; i < parentsUsed.Count; i++) {
                if (cardParent[parentsUsed[i]].GetComponentInChildren<LittleCardView>().getCardData().Id == cardToInsert.Id) {
                    cardsOnDeck[indexCardToInsert].transform.SetParent(cardParent[parentsUsed[i]].transform, false);
                    cardsOnDeck[indexCardToInsert].changeCardData(cardToInsert, parentsUsed[i], indexCardToInsert);
                    cardsOnDeck[indexCardToInsert].GetComponent<CanvasGroup>().alpha = 1;

                    parentToInsert = parentsUsed[i];
                    // Example: a group at sibling index 2 among 8 used groups gives 1 - 2/8 =
                    // 0.75, three quarters of the way up the list.
                    scrollView.gameObject.GetComponent<ScrollRect>().verticalNormalizedPosition = 1 - ((float)cardParent[parentToInsert].transform.GetSiblingIndex() / parentsUsed.Count);
                    cardFound = true;
                    break;
                }
            }

            int mayorCardIndex = -1;
            // No group matched, so the card opens a new group from the first free parent. Its
            // sibling position is then chosen from the power order of the groups that have cards.
            if (!cardFound) {
                parentToInsert = parentsUnnused[0];
                parentsUsed.Add(parentsUnnused[0]);
                parentsUnnused.RemoveAt(0);
                cardParent[parentToInsert].SetActive(true);
                cardsOnDeck[indexCardToInsert].GetComponent<CanvasGroup>().alpha = 1;
                cardsOnDeck[indexCardToInsert].transform.SetParent(cardParent[parentToInsert].transform, false);
                cardsOnDeck[indexCardToInsert].changeCardData(cardToInsert, parentToInsert, indexCardToInsert);

                // Collects every parent holding an active view and sorts them by the first card's
                // Pow; the loop finds the first group that should come after the new card.
                GameObject[] parentObjects = cardParent.Where(c => c.GetComponentsInChildren<LittleCardView>().Length > 0)
                    .OrderBy(c => c.GetComponentInChildren<LittleCardView>().getCardData().Pow)
                    .ToArray();
                for (int i = 0; i < parentObjects.Length; i++) {
                    if (parentObjects[i].GetComponentsInChildren<LittleCardView>().Length > 0) {
                        CardsDDBBDataStructure cardOtherCard = parentObjects[i].GetComponentInChildren<LittleCardView>().getCardData();
                        if (cardOtherCard.Pow == cardToInsert.Pow) {
                            // With equal Pow, the culture-aware name comparison decides: a group
                            // whose name compares after the new card's name is the insert point.
                            if (String.Compare(UserDataController.instance.cardsDDBB.cardsName[cardOtherCard.Id], UserDataController.instance.cardsDDBB.cardsName[cardToInsert.Id], StringComparison.CurrentCulture) == 1) {
                                mayorCardIndex = i;
                                break;
                            }
                        } else if (cardOtherCard.Pow > cardToInsert.Pow) {
                            mayorCardIndex = i;
                            break;
                        }
                    }
                }

                if (mayorCardIndex != -1) {
                    {
                        scrollView.gameObject.GetComponent<ScrollRect>().verticalNormalizedPosition = 1 - ((float)mayorCardIndex / parentObjects.Length);
                        cardParent[parentToInsert].transform.SetSiblingIndex(mayorCardIndex);
                    }
                } else {
                    // No group sorts after the new card, so the list is scrolled to its bottom
                    // end.
                    scrollView.gameObject.GetComponent<ScrollRect>().verticalNormalizedPosition = -1;
                }
            }

            cardsOnDeck[indexCardToInsert].resetPosition();
            //show animation card comming back
            cardsOnDeck[indexCardToInsert].show();
            cardsOnDeck[indexCardToInsert].setParticlesOn();

            SoundsGamePool.instance.PlaySound(CartaMazoFin, 0);
            changeSameTypeCardCount(parentToInsert);

            // Bookkeeping mirrors LittleCardDroppedOnCollection in reverse: slot total, per-cost
            // count and slot text all grow by the card's Slots.
            currentSlots += cardToInsert.Slots;
            countCardSlots[cardToInsert.Slots]++;
            updateSlotCount(cardToInsert.Slots);
            updateCardCount();
            setSlotsImages();

            // Once the pool or the 60-slot cap is exhausted, the label and the owner are told the
            // deck is complete.
            if (cardsUnnused.Count < 1 || currentSlots >= 60) {
                slotsMainText.text = "COMPLETO";
                canAddMoreCards(false);
                deckIsFull();
            }
        }
    }

    #region CardActions
    /// <summary>
    /// Starts a card drag only when the first movement is mostly sideways: |dy| / |dx| below 2.
    /// Example: delta (10, 15) gives 1.5 and drags the card, while (5, 20) gives 4 and scrolls. A
    /// zero dx yields infinity or NaN, which fails the test and scrolls.
    /// </summary>
    private void LittleCardOnBeginDrag(PointerEventData eventData, LittleCardView littleCardScript) {
        if (Math.Abs(eventData.delta.y) / Math.Abs(eventData.delta.x) < 2) {
            SoundsGamePool.instance.PlaySound(cartaFueraMazoStart, 0);
            littleCardScript.isDragging = true;
            littleCardScript.setSelected();
            littleCardScript.parentAtDragBegin = littleCardScript.transform.parent;

            littleCardScript.initDragTime = Time.realtimeSinceStartup;
            // Reparenting under onTop keeps the world position but takes the card out of its group
            // and layout while it is dragged.
            littleCardScript.transform.SetParent(onTop, true);
            bigCardDummy.GetComponent<BigCardView>().changeCardData(littleCardScript.getCardData());

            //deactivate raycasts
            littleCardScript.GetComponent<CanvasGroup>().blocksRaycasts = false;
        } else {
            dragEventOnScrollView = true;
            scrollRectView.OnBeginDrag(eventData);
            return;
        }
        // Only a real card drag reaches these calls; the scroll branch returns early.
        cardPointerUp();
        bigCardGrid.disableAllParticles();
    }

    /// <summary>
    /// Moves the dragged card under the pointer and switches its look by what the ray hits. Over
    /// this panel or an object named with "LittleCard" it stays small; elsewhere the big card dummy
    /// follows the pointer. Drags not owned by a card go to the scroll rect.
    /// </summary>
    private void LittleCardOnDrag(PointerEventData eventData, LittleCardView littleCardScript) {
        if (littleCardScript.isDragging) {
            // move card with screen touch
            Vector3 newPos = eventData.position;
            // Screen to world conversion at the canvas plane distance keeps the card on the canvas
            // plane.
            newPos.z = canvas.planeDistance;
            Vector3 worldPos = camera.ScreenToWorldPoint(newPos);

            littleCardScript.transform.position = worldPos;
            littleCardScript.pointerPosition = worldPos;

            //check if any element in my card group is the one that receives the ray
            if (eventData.pointerCurrentRaycast.isValid) {
                if (eventData.pointerCurrentRaycast.gameObject.transform.Equals(transform) ||
               eventData.pointerCurrentRaycast.gameObject.name.Contains("LittleCard")) {
                    //snap card to little card over dummy
                    littleCardHalfwayDummy.transform.position = worldPos;

                    //make little card appear
                    if (!cardDraggingLittleFormat) {
                        cardDraggingLittleFormat = true;
                        littleCardScript.gameObject.GetComponent<CanvasGroup>().DOFade(1, 0.5f);

                        //make half little card dummy appear and disappear
                        littleCardHalfwayDummy.GetComponent<CanvasGroup>().DOFade(1f, .1f).OnComplete(() => { littleCardHalfwayDummy.GetComponent<CanvasGroup>().DOFade(0f, .2f); }); ;

                        //make big card dummy disappear
                        bigCardDummy.GetComponent<CanvasGroup>().DOFade(0f, .2f);
                    }
                } else {
                    //snap card to big card dummy
                    bigCardHalfwayDummy.transform.position = worldPos;
                    bigCardDummy.transform.position = worldPos;

                    //make little card disappear
                    if (cardDraggingLittleFormat) {
                        cardDraggingLittleFormat = false;
                        littleCardScript.gameObject.GetComponent<CanvasGroup>().DOFade(0, 0.5f);

                        //make half little card dummy appear and disappear
                        bigCardHalfwayDummy.GetComponent<CanvasGroup>().DOFade(1f, .1f).OnComplete(() => { bigCardHalfwayDummy.GetComponent<CanvasGroup>().DOFade(0f, .2f); }); ;

                        //make big card dummy appear
                        bigCardDummy.GetComponent<CanvasGroup>().DOFade(1f, 0.3f);
                        // The dummies stop blocking raycasts so they do not hide the panel from
                        // the ray while they follow the pointer; LittleCardOnEndDrag turns this
                        // back on.
                        bigCardDummy.GetComponent<CanvasGroup>().blocksRaycasts = false;
                        bigCardHalfwayDummy.GetComponent<CanvasGroup>().blocksRaycasts = false;
                    }
                }
            }

        } else {
            scrollRectView.OnDrag(eventData);
        }
    }

    /// <summary>
    /// Ends a card drag by deciding whether the card left the deck. Released over something that is
    /// not this panel, the scroll view or an object two levels under the scroll content, the copy
    /// is removed and its view returned to the pool. Otherwise it goes back to its group.
    /// </summary>
    private void LittleCardOnEndDrag(PointerEventData eventData, LittleCardView littleCardScript) {
        dragEventOnScrollView = false;
        if (littleCardScript.isDragging) {

            //move dummys outside of screen to reset anims
            Vector3 cardOutPos = new Vector3(0, 2000, 0f);
            bigCardDummy.transform.position = cardOutPos;
            littleCardHalfwayDummy.transform.position = cardOutPos;
            bigCardHalfwayDummy.transform.position = cardOutPos;

            littleCardScript.isDragging = false;
            bool nullEvent = false;
            Transform pivotEvent = null;
            // When the ray hits nothing, reading gameObject.transform throws; the catch turns that
            // into nullEvent so the card returns to its group.
            try {
                pivotEvent = eventData.pointerCurrentRaycast.gameObject.transform;

            } catch (Exception) {
                nullEvent = true;
            }
            if (!nullEvent && !pivotEvent.Equals(transform) && !pivotEvent.Equals(scrollView) && !pivotEvent.parent.parent.Equals(scrollViewContentParent)) {

                LittleCardDroppedOnCollection(littleCardScript.getCardData(), littleCardScript.index);
                littleCardScript.gameObject.SetActive(false);
                // The removed view is deactivated and parked under the scroll content, which
                // empties its group for checkIfHideCardParent below.
                littleCardScript.transform.SetParent(scrollViewContentParent, false);
                changeSameTypeCardCount(littleCardScript.layoutIndex);
            } else {
                littleCardScript.transform.SetParent(littleCardScript.parentAtDragBegin, false);
                // A returned card is placed first in its group so the count badge, kept as last
                // sibling, stays above it.
                littleCardScript.transform.SetAsFirstSibling();
            }

            checkIfHideCardParent();

            //reactivate raycasts
            littleCardScript.GetComponent<CanvasGroup>().blocksRaycasts = true;
            littleCardScript.setUnselected();
            littleCardScript.resetPosition();
            littleCardScript.gameObject.GetComponent<CanvasGroup>().alpha = 1;
            bigCardDummy.GetComponent<CanvasGroup>().blocksRaycasts = true;
            bigCardHalfwayDummy.GetComponent<CanvasGroup>().blocksRaycasts = true;

        } else {
            // Scroll drags end here and skip re-enabling the big card grid particles, since they
            // were only disabled for card drags.
            scrollRectView.OnEndDrag(eventData);
            return;
        }
        bigCardGrid.enableAllParticles();
    }

    /// <summary>
    /// Detects a long press. Presses within 0.1 s of the last are ignored; otherwise the press time
    /// is stored and a 0.2 s timer checks it again. Example: down at t=0 and up at t=0.1 sets
    /// lastClickTime to 0.1, so at t=0.2 only 0.1 s has passed and no hold fires.
    /// </summary>
    private void LittleCardOnPointerDown(CardsDDBBDataStructure card, LittleCardView littleCardScript) {
        if (Time.realtimeSinceStartup - littleCardScript.lastClickTime > 0.1f) {
            littleCardScript.lastClickTime = Time.realtimeSinceStartup;
            Core.instance.timer.StartTimer(0.2f, this, (cacheAction) => {
                // The hold also needs the card to still sit four parents below scrollView (not
                // lifted onto onTop by a drag) and no scroll drag in progress.
                if (Time.realtimeSinceStartup - littleCardScript.lastClickTime >= 0.19f && littleCardScript.transform.parent.parent.parent.parent == scrollView && !dragEventOnScrollView) {
                    //Do something with long click
                    LittleCardOnHold(card);
                }
            });
        }
    }

    private void LittleCardOnPointerUp(LittleCardView littleCardScript) {
        // After a press held longer than 0.2 s, the owner's pointer-up callback runs 0.2 s later;
        // the time is stored either way for the long-press check.
        if (Time.realtimeSinceStartup - littleCardScript.lastClickTime > 0.2f) {
            Core.instance.timer.StartTimer(0.2f, this, (cacheAction) => { cardPointerUp(); });
        }
        littleCardScript.lastClickTime = Time.realtimeSinceStartup;
    }

    private void LittleCardOnHold(CardsDDBBDataStructure cardData) {
        if (cardData != null) cardHolded(cardData);
    }

    private void setDataDummyLittle(CardsDDBBDataStructure cardData) {
    }
    #endregion

    #region SlotBar
    /// <summary>
    /// Draws each slot cost as a bar segment whose height is its copy count times one slot unit.
    /// Example: a 300-unit bar gives 5 per unit, so three copies with Slots 2 make slot[2] 15 high.
    /// Costs with no copies are hidden.
    /// </summary>
    private void setSlotsImages() {
        for (int i = 0; i < slot.Length; i++) {
            if (countCardSlots[i] > 0) {
                slot[i].minHeight = countCardSlots[i] * slotBar1Percent;
                slot[i].gameObject.SetActive(true);
            } else {
                slot[i].gameObject.SetActive(false);
            }
        }
    }

    private void updateSlotCount(int value) {
        // Reads the number before the slash from the label itself; int.Parse accepts the trailing
        // space of "12 /60". Example: "12 /60" with value -3 becomes "9 /60".
        int currentAmountValue = int.Parse(slotsCount.text.Split('/')[0]);
        slotsCount.text = (currentAmountValue + value).ToString() + " /" + 60.ToString();
    }

    private void updateCardCount() {
        cardCount.text = cardsUsed.Count + " /" + 32;
    }

    //when we save or exit
    public void BtnAcceptBottomElement() {
        SoundsGamePool.instance.PlaySound(buttonActionTrue, 0);
        // Saves only when something changed; otherwise the owner is told the deck is done without
        // a backend call.
        if (deckChanged) {
            saveDeckInfo();
        } else {
            deckSaved();
        }
    }

    /// <summary>
    /// Serialises the deck as "id-count," per active group, walking parents from last to first.
    /// Example: a group holding two copies of card A adds "A-2,". It then sends the list to the
    /// backend, and OnSaveCallback handles the reply.
    /// </summary>
    public void saveDeckInfo() {
        savingDeckAnim();
        string cardsList = string.Empty;

        Dictionary<string, int> counts = new Dictionary<string, int>();

        for (int i = cardParent.Length - 1; i > -1; i--) {
            if (!cardParent[i].gameObject.activeInHierarchy) continue;
            cardsList += cardParent[i].GetComponentInChildren<LittleCardView>().getCardData().Id + "-" + cardParent[i].GetComponentsInChildren<LittleCardView>().Length + ",";
        }

        MPAnalytics.ga_sendEventWithValue("deckSaved", new Dictionary<string, object> { { "NumOfCards", cardParent.Length }, { "NumOfSlots", countCardSlots } });

        // Saving while onboarding is in phase 5 marks the collection onboarding as done and clears
        // its overlays.
        if (UserDataController.instance.userTemporaryData.onboardingCollectionPhase == 5) {
            UserDataController.instance.userData.SetOnboardingCollectionDone();
            MenuOverlayManager.Instance.HideOverlays();
        }

        MPAnalytics.sendEvent("CollectionScreen", new Dictionary<string, object>
        {
            {"DeckAction", "UserRequestSaveDeck"}
        });

        BackEndManager.Instance.UpdateDeck(deckData.Id, cardsList, OnSaveCallback, null);
    }

    /// <summary>
    /// Handles the backend reply. Unparsable JSON, which leaves reply null, or a Success other than
    /// 1 shows the raw response as the alert text. Only a successful reply carrying a card list
    /// updates both this deck and the matching deck in user data, clears the unsaved state, hides
    /// the saving overlay and tells the owner.
    /// </summary>
    private void OnSaveCallback(string response) {
        BackEndManager.UpdateDeckResponse reply = null;

        try {
            reply = JsonUtility.FromJson<BackEndManager.UpdateDeckResponse>(response);
        } catch (Exception) {
        }
        if (reply == null) {
            MPAnalytics.sendEvent("CollectionScreen", new Dictionary<string, object> { { "Error", "SavedDeckChangesBackEnd" } });
            alertText.GetComponentInChildren<Text>().text = response.ToUpper();
            Debug.Log("Deck - OnSaveCallback Error: " + response);
            showAlert();
            return;
        }

        Debug.Log("response: " + response);

        if (reply.Success == 1) {
            MPAnalytics.sendEvent("CollectionScreen", new Dictionary<string, object> { { "DeckAction", "DeckChangesSavedSuccesfully" } });
            alertText.GetComponentInChildren<Text>().text = ScriptLocalization.Get("DeckCollection/AlertTopMazoUpdated").ToUpper();
            // A success without a card list still shows the success alert, but leaves the saving
            // overlay up and does not call deckSaved.
            if (reply.Cards != null) {
                deckData.Cards.Clear();
                deckData.Cards = reply.Cards;
                updateDeckSlotBar(deckData.Id);
                //set deckdata of the original array
                for (int i = 0; i < UserDataController.instance.userData.decks.Count; i++) {
                    if (UserDataController.instance.userData.decks[i].Id == deckData.Id) {
                        UserDataController.instance.userData.decks[i].Cards = reply.Cards;
                        break;
                    }
                }

                deckChanged = false;
                deckHasSaved();
                hideSavingDeckAnim();
                deckSaved();
            }
        } else {
            MPAnalytics.sendEvent("CollectionScreen", new Dictionary<string, object> { { "Error", "SavedDeckChangesBackEnd" } });
            alertText.GetComponentInChildren<Text>().text = response.ToUpper();
            Debug.Log("Deck - OnSaveCallback Error: " + response);
        }
        showAlert();
    }

    /// <summary>
    /// Fades the alert in after 0.2 s and slides it down to its resting height in 0.5 s. After a
    /// 2.5 s pause it slides back up by 100 and fades out.
    /// </summary>
    private void showAlert() {
        alertText.GetComponent<Image>().DOFade(1f, 0.2f).SetDelay(0.2f);
        alertText.transform.DOLocalMoveY(posToGo, 0.5f).OnComplete(() => {
            alertText.transform.DOLocalMoveY(posToGo + 100, 0.5f).SetDelay(2.5f).OnComplete(() => {
                alertText.GetComponent<Image>().DOFade(0f, 0.1f);
            });
        });
    }

    /// <summary>
    /// Resting local Y of the alert, recorded by setAlertInitPos; the alert is parked 100 units
    /// above it while hidden.
    /// </summary>
    float posToGo;
    private void setAlertInitPos() {
        posToGo = alertText.transform.localPosition.y;

        alertText.GetComponent<Image>().DOFade(0f, 0.1f);
        alertText.transform.DOLocalMoveY(posToGo + 100, 0.1f);
    }
    #endregion
}
