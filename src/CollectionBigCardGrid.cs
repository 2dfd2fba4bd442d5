/*
 * Shows cards as a paged, animated grid of eight slots and keeps each slot's copy count in step as
 * cards move between the grid and a deck. Each slot is a stack of BigCardView objects: index 0
 * shows the card as not owned, and indices 1 and up show owned or available copies. A state setter
 * or init groups cards into one list per faction and flattens them into cardsEnabled. It also
 * splits each faction into pages of up to eight, recorded in cardsInPage, so no page mixes two
 * factions. Page turns slide the panel off with DOTween, move the cursor, refill the slots and
 * slide it back, while activeEvents holds off input. init must run before anything else, because
 * it stores the callbacks and creates the per-slot lists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using welvalin.util;
using System.Linq;
using welvalin.core;
using obsaren.API;
using obsaren.game;
using I2.Loc;
using DG.Tweening;
using System;
using obsaren.core.utils;
using obsaren.game.customTween;

/// <summary>
/// Handles begin and end drag on the panel itself so a vertical swipe turns the page. Drags that
/// start on a single card come through the BigCardActions callbacks built in init.
/// </summary>
public class CollectionBigCardGrid : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    #region Variables

    /// <summary>
    /// The raycast hit under the pointer is compared with this transform to decide whether a
    /// dragged card is over the deck.
    /// </summary>
    [SerializeField] private Transform insideDeck;
    /// <summary>
    /// A dragged card is reparented here while it moves, and every copy view gets this as its drag
    /// layer through BigCardView.init.
    /// </summary>
    [SerializeField] private Transform onTop;
    /// <summary>
    /// Asked for the deck's used slot total before a drag starts, and for the LittleCardView
    /// children in each deck slot when quantities are recounted after filtering.
    /// </summary>
    [SerializeField] private CollectionInsideDeck collectionInsideDeck;
    [SerializeField] private CollectionScreen collectionScreen;
    /// <summary>
    /// init replaces the serialized canvas and camera with the first ones FindObjectOfType returns.
    /// Each screen-to-world conversion uses canvas.planeDistance as its depth.
    /// </summary>
    [SerializeField] private Canvas canvas;
    [SerializeField] private Camera camera;
    [SerializeField] private GameObject bigCardPrefab;
    /// <summary>
    /// Dummies that stand in for the dragged card: the little one while it is over the deck, and
    /// the halfway ones as brief flashes when it switches between big and little form.
    /// </summary>
    [SerializeField] private GameObject littleCardDummy;
    [SerializeField] private GameObject littleCardHalfwayDummy;
    [SerializeField] private GameObject bigCardHalfwayDummy;
    /// <summary>
    /// One parent per grid slot. New BigCardView instances for slot i are created under
    /// cardsParent[i].
    /// </summary>
    [SerializeField] private Transform[] cardsParent = new Transform[CardsPerPage];
    /// <summary>
    /// Slot i holds the stack of views for one card. init replaces each entry with a new list, so
    /// every entry is null until init runs.
    /// </summary>
    [SerializeField] private List<BigCardView>[] collectionGrid = new List<BigCardView>[CardsPerPage];

    /// <summary>
    /// Callbacks handed in by init and kept for the life of the component.
    /// </summary>
    private Action disableControls;
    private Action enableControls;
    private Action<List<string>> setFaction;
    private Action<int> updateFaction;
    private Action<string> deckCompleted;

    /// <summary>
    /// Makes the first block of init run once. Later calls only rebuild the card lists.
    /// </summary>
    private bool isConfugured = false;
    /// <summary>
    /// Equals the number of slots. Each page holds at most this many cards.
    /// </summary>
    private const int CardsPerPage = 8;
    /// <summary>
    /// Local Y the panel returns to after every slide animation.
    /// </summary>
    private float gridPanelInitYPos;
    /// <summary>
    /// Set when a drag counts as a page swipe rather than a card drag. OnEndDrag reads it and
    /// clears it.
    /// </summary>
    private bool changeCollectionPage = false;
    /// <summary>
    /// Zero-based index of the shown page.
    /// </summary>
    private int currentCollectionPage = 0;
    /// <summary>
    /// Index of the last page, which is one less than the page count. Builders start it at -1, so
    /// it stays -1 when no page is added.
    /// </summary>
    private int collectionPages = 0;
    /// <summary>
    /// Cursor into cardsEnabled. After updateCollectionPage fills a page, it points at the first
    /// card of the following page.
    /// </summary>
    private int currentCardIndex = 0;
    /// <summary>
    /// Faction id used by loadCurrentViewCards in the insideDeck state.
    /// </summary>
    private int currentDeckFaction = 0;

    //Cartas actuales según estado
    private List<List<CardsDDBBDataStructure>> currentViewCards = new List<List<CardsDDBBDataStructure>>();

    //Cantidad de las cartas actuales
    private Dictionary<string, int> currentViewCardsQuantity = new Dictionary<string, int>();

    /// <summary>
    /// Cards for every page, concatenated in faction order. Page p starts at the sum of
    /// cardsInPage[0..p-1].
    /// </summary>
    private List<CardsDDBBDataStructure> cardsEnabled = new List<CardsDDBBDataStructure>();
    /// <summary>
    /// Number of cards on each page, from 1 to 8, in the same order as cardsEnabled.
    /// </summary>
    private List<int> cardsInPage = new List<int>();
    /// <summary>
    /// Set true by setCardsInsideDeckState and false by the other state setters. Card drags toward
    /// the deck start only while it is true.
    /// </summary>
    private bool cardsDraggable = false;
    /// <summary>
    /// Pointer-delta limit in screen pixels. It is raised to 20 on screens above 480 dpi.
    /// BigCardOnBeginDrag compares it with a sum of deltas, OnBeginDrag with a ratio.
    /// </summary>
    private float thresholdDragCardPage = 5;

    //Texto donde se visualiza la página actual
    [SerializeField] private Text pageText;

    /// <summary>
    /// Cleared while a page animation or a card drop is in progress. Drag and page handlers ignore
    /// input while it is false.
    /// </summary>
    private bool activeEvents = true;

    /// <summary>
    /// Holds the click, drag and drop-on-deck callbacks shared by every BigCardView this grid
    /// creates.
    /// </summary>
    private BigCardActions bigCardActions;

    /// <summary>
    /// One count badge per slot. Its Text is the only place the count is kept:
    /// changeSameTypeCardCount parses it, adds to it and writes it back.
    /// </summary>
    [SerializeField] private GameObject[] BigCardCountText;

    private CollectionState state;

    /// <summary>
    /// World Y of the pointer when a grid swipe started. changeCardpage(float) compares it with the
    /// end Y to pick the direction.
    /// </summary>
    private float beginDragY;
    /// <summary>
    /// True between an accepted card drag start and its end. BigCardOnDrag and BigCardOnEndDrag act
    /// only while it is set.
    /// </summary>
    private bool draggingBigCard = false;

    private float dpi;

    [SerializeField] private AudioClip vistaCarta;
    [SerializeField] private AudioClip paginador;
    /// <summary>
    /// Checked by BigCardClicked. While false, tapping a card does not open the zoom screen.
    /// </summary>
    public bool areCardsInteractable = true;
    /// <summary>
    /// Tracks whether the dragged card is shown in big or little form, so each form switch starts
    /// its fades once instead of on every drag event.
    /// </summary>
    private bool cardDraggingBigFormat = true;
    #endregion

    #region Config
    /// <summary>
    /// Stores the callbacks on the first call. On every call it rebuilds the faction lists from the
    /// player's collection, counts pages, sends faction names to setFaction and draws the first
    /// page without animation.
    /// </summary>
    public void init(Action _disableControls, Action _enableControls, Action<CardsDDBBDataStructure> _droppedOnDeck, Action<List<string>> _setFaction, Action<int> _updateFaction, Action<string> _deckComplet)
    {
        if (!isConfugured)
        {
            isConfugured = true;
            gridPanelInitYPos = this.transform.localPosition.y;
            disableControls = _disableControls;
            enableControls = _enableControls;
            setFaction = _setFaction;

            updateFaction = _updateFaction;
            deckCompleted = _deckComplet;

            // The four grid handlers go to each card view. The droppedOnDeck callback is passed
            // through unchanged so BigCardDroppedOnDeck can reach it.
            bigCardActions = new BigCardActions(BigCardClicked, BigCardOnBeginDrag, BigCardOnDrag, BigCardOnEndDrag, _droppedOnDeck);

            // These override the Inspector references with whatever canvas and camera are found
            // first.
            canvas = FindObjectOfType<Canvas>();
            camera = FindObjectOfType<Camera>();

            // Gives every slot an empty stack. addBigCardView and addBigCardPlaceholder fill it
            // with views as pages are drawn.
            for (int i = 0; i < collectionGrid.Length; i++)
                collectionGrid[i] = new List<BigCardView>();

            dpi = Screen.dpi;
            // A screen above 480 dpi moves more pixels for the same finger travel, so a card drag
            // there needs 20 pixels of delta instead of 5.
            if (dpi > 480)
            {
                thresholdDragCardPage = 20;
            }

            Debug.Log("total dpi " + dpi);
        }

        // resetVarsInit removes the faction lists completely. The loop below re-creates one list
        // per E_CardFaction value, so int.Parse(FactionId) must fall inside that range.
        resetVarsInit();

        for (int j = 0; j < Enum.GetValues(typeof(E_CardFaction)).Length; j++)
        {
            currentViewCards.Add(new List<CardsDDBBDataStructure>());
        }

        // Every collection entry is looked up in the card database and appended to its faction's
        // list. A resource-flow analytics event is sent per card only while initialDeckSent is 0.
        for (int k = 0; k < UserDataController.instance.userData.collection.Count; k++)
        {
            CardsDDBBDataStructure c = UserDataController.instance.cardsDDBB.GetCardDDBBStructure(UserDataController.instance.userData.collection[k].Id);

            currentViewCards[int.Parse(c.FactionId)].Add(c);

            //analitycs -- initialDeckCards
            if (UserDataController.instance.appInternalConfig.initialDeckSent == 0)
                MPAnalytics.ga_ResourceFlow(GameAnalyticsSDK.GAResourceFlowType.Source, "cards", UserDataController.instance.userData.collection[k].Quantity, "initialDeck", c.Id);
        }

        // Setting the flag and saving it after the loop means later init calls skip the
        // initial-deck analytics.
        if (UserDataController.instance.appInternalConfig.initialDeckSent == 0)
        {
            UserDataController.instance.appInternalConfig.initialDeckSent = 1;
            UserDataController.instance.appInternalConfig.Save();
        }

        state = CollectionState.Collection;
        cardsDraggable = false;

        // Starting at -1 makes collectionPages end as the last page index. For example, factions
        // with 11 and 8 cards give cardsInPage [8, 3, 8] and collectionPages 2.
        collectionPages = -1;
        Debug.Log("Facciones " + currentViewCards.Count.ToString());

        List<string> factions = new List<string>();
        for (int i = 0; i < currentViewCards.Count; i++)
        {
            if (currentViewCards[i].Count > 0)
            {
                int cardsLeft = currentViewCards[i].Count;
                // cardsLeft - 8 > -1 is the same as cardsLeft >= 8. Full pages come off first, and
                // any remainder from 1 to 7 becomes a last short page for that faction.
                while (cardsLeft - CardsPerPage > -1)
                {
                    collectionPages++;
                    cardsInPage.Add(CardsPerPage);
                    cardsLeft -= CardsPerPage;
                }

                if (cardsLeft > 0)
                {
                    collectionPages++;
                    cardsInPage.Add(cardsLeft);
                }


                for (int j = 0; j < currentViewCards[i].Count; j++)
                    cardsEnabled.Add(currentViewCards[i][j]);

                // Only factions with cards get a dropdown entry, in faction order.
                // changeCardpage(int) depends on this order to turn a dropdown index into a page.
                factions.Add(ScriptLocalization.Get("Factions/" + currentViewCards[i][0].FactionEnum));
            }
        }

        setFaction(factions);
        // cardsInPage[0] needs the collection to produce at least one page. Calling
        // updateCollectionPage directly skips the slide used by later page changes.
        updateCollectionPage(cardsInPage[0]);
    }

    /// <summary>
    /// Like resetVars, but it also clears the swipe and draggable flags and removes the faction
    /// lists themselves rather than emptying them. Only init, which re-adds them, can call this
    /// safely.
    /// </summary>
    private void resetVarsInit()
    {
        changeCollectionPage = false;
        currentCollectionPage = 0;
        currentCardIndex = 0;
        cardsDraggable = false;

        //reseteo de la lista de listas de las cartas de la vista
        for (int i = 0; i < currentViewCards.Count; i++)
        {
            currentViewCards[i].Clear();
        }
        // After this the outer list is empty, so any faction index fails until init adds the lists
        // back.
        currentViewCards.Clear();

        //vaciado de la lista de cartas habilitadas
        cardsEnabled.Clear();

        //vaciado de la lista de cantidad de carta por página
        cardsInPage.Clear();

        //reseteo del listado de cantidad de cartas de la vista (current)
        currentViewCardsQuantity.Clear();
        //llenado del listado de la cantidad de cartas actuales con las de la coleción del jugador. (siempre la cantidad original)
        for (int i = 0; i < UserDataController.instance.userData.collection.Count; i++)
        {
            // Quantities start at the full owned count. Dictionary.Add throws if the collection
            // holds the same Id twice.
            currentViewCardsQuantity.Add(UserDataController.instance.userData.collection[i].Id, UserDataController.instance.userData.collection[i].Quantity);
        }
    }

    /// <summary>
    /// Empties each faction list but keeps the outer list, so loadCurrentViewCards can still index
    /// by faction. It does not touch collectionPages, which every caller sets to -1 itself.
    /// </summary>
    private void resetVars()
    {
        currentCollectionPage = 0;
        currentCardIndex = 0;

        //vaciado de la lista de cartas habilitadas
        cardsEnabled.Clear();

        //vaciado de la lista de cantidad de carta por página
        cardsInPage.Clear();

        //reseteo del listado de cantidad de cartas de la vista (current)
        currentViewCardsQuantity.Clear();
        //llenado del listado de la cantidad de cartas actuales con las de la coleción del jugador. (siempre la cantidad original)
        for (int i = 0; i < UserDataController.instance.userData.collection.Count; i++)
        {
            currentViewCardsQuantity.Add(UserDataController.instance.userData.collection[i].Id, UserDataController.instance.userData.collection[i].Quantity);
        }

        //reseteo de la lista de listas de las cartas de la vista
        for (int i = 0; i < currentViewCards.Count; i++)
        {
            currentViewCards[i].Clear();
        }
    }

    /// <summary>
    /// Zeroes and hides every badge before a page is drawn, so changeSameTypeCardCount adds each
    /// slot's count to 0 rather than to the previous page's value.
    /// </summary>
    private void resetCount()
    {
        for (int i = 0; i < BigCardCountText.Length; i++)
        {
            BigCardCountText[i].GetComponentInChildren<Text>().text = 0.ToString();
            BigCardCountText[i].SetActive(false);
        }
    }
    #endregion

    #region Collection Vista en CollectionScreen
    /// <summary>
    /// Switches to the plain collection view of owned cards and rebuilds pages. recalculatePages
    /// passes false because it moves to a saved page itself.
    /// </summary>
    public void setCardsListingCollectionState(bool goToFirstPage = true)
    {
        //Seteo la vista como "estado normal"
        state = CollectionState.Collection;

        //Cambio el estado de si se puede o no cambiar de página
        changeCollectionPage = false;

        cardsDraggable = false;

        // resetVars restores owned quantities and sets the page cursor to (0, 0), which goToPage
        // assumes when it walks forward.
        resetVars();

        loadCurrentViewCards();

        collectionPages = -1;

        List<string> factions = new List<string>();
        for (int j = 0; j < currentViewCards.Count; j++)
        {
            int cardsLeft = currentViewCards[j].Count;
            while (cardsLeft - CardsPerPage > -1)
            {
                collectionPages++;
                cardsInPage.Add(CardsPerPage);
                cardsLeft -= CardsPerPage;
            }

            if (cardsLeft > 0)
            {
                collectionPages++;
                cardsInPage.Add(cardsLeft);
            }

            //Llenado del diccionario/lista de cantidad inicial de cartas
            for (int k = 0; k < currentViewCards[j].Count; k++)
                cardsEnabled.Add(currentViewCards[j][k]);

            //si contiene cartas suma las facciones para desplegar un menu nuevo de facciones, siempre que se actualice este.
            if (currentViewCards[j].Count > 0)
                factions.Add(ScriptLocalization.Get("Factions/" + currentViewCards[j][0].FactionEnum));

        }

        setFaction(factions);
        // goToPage(0) does not move the cursor, because resetVars already set it to 0. It only
        // sets the faction and slides the first page in.
        if (goToFirstPage)
            goToPage(0);
    }

    /// <summary>
    /// Lists every craftable card in the database, owned or not, for crafting. Cards the player
    /// lacks have no quantity entry, so they are drawn with 0 copies.
    /// </summary>
    public void setCardsCreatingCardState()
    {
        //Seteo la vista como "state Createcard"
        state = CollectionState.creatingCard;

        //Las cartas no se pueden mover a el mazo
        cardsDraggable = false;

        resetVars();

        // In this state loadCurrentViewCards reads the card database rather than the player's
        // collection.
        loadCurrentViewCards();

        collectionPages = -1;

        List<string> factions = new List<string>();
        for (int j = 0; j < currentViewCards.Count; j++)
        {
            int cardsLeft = currentViewCards[j].Count;
            if (cardsLeft > 0)
            {
                while (cardsLeft - CardsPerPage > -1)
                {
                    collectionPages++;
                    cardsInPage.Add(CardsPerPage);
                    cardsLeft -= CardsPerPage;
                }

                if (cardsLeft > 0)
                {
                    collectionPages++;
                    cardsInPage.Add(cardsLeft);
                }

                //Llenado del diccionario/lista de cantidad inicial de cartas
                cardsEnabled.AddRange(currentViewCards[j]);

                //si contiene cartas suma las facciones para desplegar un menu nuevo de facciones, siempre que se actualice este.
                factions.Add(ScriptLocalization.Get("Factions/" + currentViewCards[j][0].FactionEnum));
            }
        }
        setFaction(factions);

        // The literal 0 is an int, so this calls the dropdown overload and moves to the first
        // page, not the swipe overload that takes a float.
        changeCardpage(0);
    }
    #endregion

    #region CardDeck Vista
    /// <summary>
    /// Shows only cards of the deck's faction plus neutral ones, makes them draggable, and sets
    /// each available count to the owned count capped at 2, minus the copies already in the deck.
    /// </summary>
    public void setCardsInsideDeckState(int _faction, List<CardDataServer> _cardsInDeck)
    {
        //Se setea la vista como "state deck"
        state = CollectionState.insideDeck;

        //se habilita que se puedan mover las cartas
        cardsDraggable = true;

        //Se obtiene la facción del mazo para mostrar las default
        currentDeckFaction = _faction;

        //reseteo de variables internas
        resetVars();

        //Se cargan las cartas actuales que se van a visualizar
        loadCurrentViewCards();

        //Reseteo del conteo de páginas
        collectionPages = -1;

        //Levanta cuantas carts en total están habilitadas y en que páginas
        List<string> factions = new List<string>();
        for (int i = 0; i < currentViewCards.Count; i++)
        {
            if (currentViewCards[i].Count > 0)
            {
                int cardsLeft = currentViewCards[i].Count;
                while (cardsLeft - CardsPerPage > -1)
                {
                    collectionPages++;
                    cardsInPage.Add(CardsPerPage);
                    cardsLeft -= CardsPerPage;
                }

                if (cardsLeft > 0)
                {
                    collectionPages++;
                    cardsInPage.Add(cardsLeft);
                }


                for (int j = 0; j < currentViewCards[i].Count; j++)
                    cardsEnabled.Add(currentViewCards[i][j]);

                factions.Add(ScriptLocalization.Get("Factions/" + currentViewCards[i][0].FactionEnum));
            }
        }

        setFaction(factions);

        //Setea las cantidades de las cartas a la carta de su mazo
        currentViewCardsQuantity.Clear();
        // Example: 3 copies owned and 1 in the deck gives min(2, 3) - 1 = 1 copy to drag. Deck
        // cards whose Id is not in the collection are skipped by the ContainsKey check.
        for (int i = 0; i < UserDataController.instance.userData.collection.Count; i++)
        {
            currentViewCardsQuantity.Add(UserDataController.instance.userData.collection[i].Id, Math.Min(2, UserDataController.instance.userData.collection[i].Quantity));
        }
        for (int i = 0; i < _cardsInDeck.Count; i++)
        {
            if (currentViewCardsQuantity.ContainsKey(_cardsInDeck[i].Id))
            {
                currentViewCardsQuantity[_cardsInDeck[i].Id] -= _cardsInDeck[i].Quantity;
            }
        }

        //Seteo el actual en la página 0, y le pasa la cantidad de cartas de la página.
        changeCardpage(0);
    }

    #endregion

    #region FloatingPanel Vista
    /// <summary>
    /// Appends cards to the existing per-faction lists according to state. It never clears them, so
    /// callers must empty the lists first.
    /// </summary>
    private void loadCurrentViewCards()
    {
        // Deck view: owned cards whose faction matches currentDeckFaction, plus cards whose
        // FactionEnum string equals NEUTRAL.
        if (state == CollectionState.insideDeck)
        {
            for (int i = 0; i < UserDataController.instance.userData.collection.Count; i++)
            {
                CardsDDBBDataStructure c = UserDataController.instance.cardsDDBB.GetCardDDBBStructure(UserDataController.instance.userData.collection[i].Id);

                if (int.Parse(c.FactionId) == currentDeckFaction || c.FactionEnum == E_CardFaction.NEUTRAL.ToString())
                    currentViewCards[int.Parse(c.FactionId)].Add(c);
            }
        }
        else if (state == CollectionState.creatingCard)
        {
            // Crafting view: every database entry with Crafteable set, whether or not the player
            // owns it.
            for (int i = 0; i < UserDataController.instance.cardsDDBB.cardsDDBB.Count; i++)
            {
                CardsDDBBDataStructure c = UserDataController.instance.cardsDDBB.cardsDDBB[i];
                if (c.Crafteable)
                {
                    currentViewCards[Convert.ToInt16(c.FactionId)].Add(c);
                }
            }
        }
        else
        {
            // Collection view: every owned card, each once, whatever its quantity.
            for (int i = 0; i < UserDataController.instance.userData.collection.Count; i++)
            {
                CardsDDBBDataStructure c = UserDataController.instance.cardsDDBB.GetCardDDBBStructure(UserDataController.instance.userData.collection[i].Id);

                currentViewCards[int.Parse(c.FactionId)].Add(c);
            }
        }
    }

    /// <summary>
    /// Reloads the state's full card set and returns it flattened in faction order. Because it
    /// rebuilds from the source, each filter starts from all cards rather than from a previous
    /// result.
    /// </summary>
    public CardsDDBBDataStructure[] getCardsToFilter()
    {
        CardsDDBBDataStructure[] cardsToFilter = new CardsDDBBDataStructure[0];
        int counter = 0;
        int index = 0;

        // Only the faction lists are replaced. cardsEnabled and cardsInPage keep the pages
        // currently shown.
        for (int i = 0; i < currentViewCards.Count; i++)
        {
            currentViewCards[i].Clear();
        }
        // The array length is the sum of all faction list sizes, counted below before it is
        // filled.
        loadCurrentViewCards();

        for (int i = 0; i < currentViewCards.Count; i++)
        {
            counter += currentViewCards[i].Count;
        }

        cardsToFilter = new CardsDDBBDataStructure[counter];

        for (int i = 0; i < currentViewCards.Count; i++)
        {
            if (currentViewCards[i].Count > 0)
            {
                for (int j = 0; j < currentViewCards[i].Count; j++)
                {
                    cardsToFilter[index] = currentViewCards[i][j];
                    index++;
                }
            }
        }

        return cardsToFilter;
    }


    /// <summary>
    /// Shows only the given cards, rebuilds the pages for them and returns to the first page. In
    /// the deck view it also recounts available copies from the deck's current contents.
    /// </summary>
    public void setFilteredCards(List<CardsDDBBDataStructure> cards)
    {
        cardsEnabled.Clear();

        resetVars();

        // Cards go into their faction lists in the order given, so pages still group by faction
        // whatever the input order.
        for (int i = 0; i < cards.Count; i++)
            currentViewCards[Convert.ToInt16(cards[i].FactionId)].Add(cards[i]);

        collectionPages = -1;

        List<string> factions = new List<string>();
        for (int j = 0; j < currentViewCards.Count; j++)
        {
            int cardsLeft = currentViewCards[j].Count;
            while (cardsLeft - CardsPerPage > -1)
            {
                collectionPages++;
                cardsInPage.Add(CardsPerPage);
                cardsLeft -= CardsPerPage;
            }

            if (cardsLeft > 0)
            {
                collectionPages++;
                cardsInPage.Add(cardsLeft);
            }

            //Llenado del diccionario/lista de cantidad inicial de cartas
            for (int k = 0; k < currentViewCards[j].Count; k++)
                cardsEnabled.Add(currentViewCards[j][k]);

            //si contiene cartas suma las facciones para desplegar un menu nuevo de facciones, siempre que se actualice este.
            if (currentViewCards[j].Count > 0)
                factions.Add(ScriptLocalization.Get("Factions/" + currentViewCards[j][0].FactionEnum));

        }

        // resetVars set quantities to the full owned counts. The deck view needs the capped count
        // minus the copies in the deck, taken here from the live deck slots.
        if (state == CollectionState.insideDeck)
        {
            currentViewCardsQuantity.Clear();
            for (int i = 0; i < UserDataController.instance.userData.collection.Count; i++)
            {
                currentViewCardsQuantity.Add(UserDataController.instance.userData.collection[i].Id, Math.Min(2, UserDataController.instance.userData.collection[i].Quantity));
            }

            // Each deck slot is charged to the Id of its first LittleCardView, by the number of
            // LittleCardViews in that slot. Example: a slot holding two copies of a card lowers
            // its count by 2.
            for (int m = 0; m < collectionInsideDeck.cardParent.Length; m++)
            {
                if (collectionInsideDeck.cardParent[m].GetComponentInChildren<LittleCardView>() != null)
                {
                    CardsDDBBDataStructure cardData = new CardsDDBBDataStructure();
                    cardData = collectionInsideDeck.cardParent[m].GetComponentInChildren<LittleCardView>().getCardData();
                    int l = collectionInsideDeck.cardParent[m].GetComponentsInChildren<LittleCardView>().Length;
                    if (currentViewCardsQuantity.ContainsKey(cardData.Id))
                    {
                        currentViewCardsQuantity[cardData.Id] -= l;
                    }
                }
            }
        }

        setFaction(factions);

        changeCardpage(0);
    }
    #endregion

    #region BigCardView

    /// <summary>
    /// Adds value to slot index's badge, shows the badge only while the total is above 0, and moves
    /// it to the last sibling so uGUI draws it after the other children of its parent.
    /// </summary>
    private void changeSameTypeCardCount(int index, int value)
    {
        // int.Parse throws if the badge text is not a number. resetCount writes "0" into every
        // badge before it is read.
        int v = int.Parse(BigCardCountText[index].GetComponentInChildren<Text>().text);
        BigCardCountText[index].GetComponentInChildren<Text>().text = (v + value).ToString();
        if (v + value > 0)
        {
            BigCardCountText[index].SetActive(true);
        }
        else
        {
            BigCardCountText[index].SetActive(false);
        }
        // Running this even when value is 0 re-applies the visibility rule and draw order.
        // addBigCardPlaceholder relies on that.
        BigCardCountText[index].transform.SetAsLastSibling();
    }

    /// <summary>
    /// A card returned to its slot after a drag is placed after its badge, so every badge is raised
    /// again. Card and page events are re-enabled here too.
    /// </summary>
    private void setCountLabelAsLastChild()
    {
        for (int i = 0; i < BigCardCountText.Length; i++)
        {
            BigCardCountText[i].transform.SetAsLastSibling();
        }
        activeEvents = true;
    }

    /// <summary>
    /// Adds quantity copies of a card to the available count. If the card's placeholder is showing
    /// on the current page, it also shows that many more copy views in its slot and raises the
    /// badge.
    /// </summary>
    public void addCard(CardsDDBBDataStructure card, int quantity = 1)
    {
        //analytics
        MPAnalytics.sendEvent("CollectionScreen", new Dictionary<string, object>() { { "DeckAction", "CardRmoved" } });
        // The analytics labels describe this as a removal: the copy comes out of the deck and back
        // into the grid.
        MPAnalytics.sendEvent("deckBuilder", new Dictionary<string, object>() { { "CardRemoved", card.Id } });

        //analytics onboard
        if (UserDataController.isDoingCollectionOnBoard && (UserDataController.instance.userTemporaryData.onboardingCollectionPhase == 4))
        {
            // Onboarding phase 4 moves to 5. The pointer position of the message depends on
            // whether the camera aspect ratio is at least 1.6, and the first position is used when
            // no camera is found.
            MPAnalytics.sendEvent("CollectionOnBoard", new Dictionary<string, object>() { { "OnBoardAction", "CardRemoved" } });
            UserDataController.instance.userTemporaryData.onboardingCollectionPhase = 5;

            Camera cameree = FindObjectOfType<Camera>();
            if (cameree != null)
            {
                if (cameree.aspect >= 1.6f)
                {
                    MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.TOP_CHARACTER, ScriptLocalization.Get("DecksOnBoard/step6Text"), null, MenuOverlayManager.PointerType.SIMPLE_HAND, new Vector2(572.0f, -342f), default(Vector2), HandPointer.EDragIconType.CARD);
                }
                else
                {
                    MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.TOP_CHARACTER, ScriptLocalization.Get("DecksOnBoard/step6Text"), null, MenuOverlayManager.PointerType.SIMPLE_HAND, new Vector2(452f, -357f), default(Vector2), HandPointer.EDragIconType.CARD);
                }
            }
            else
            {
                MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.TOP_CHARACTER, ScriptLocalization.Get("DecksOnBoard/step6Text"), null, MenuOverlayManager.PointerType.SIMPLE_HAND, new Vector2(572.0f, -342f), default(Vector2), HandPointer.EDragIconType.CARD);
            }

            // The accept button is found by object name, made clickable and made to receive
            // raycasts again.
            GameObject.Find("BtnAcceptBottomElement").GetComponent<Button>().interactable = true;
            GameObject.Find("BtnAcceptBottomElement").GetComponent<Image>().raycastTarget = true;
        }

        // An Id not seen before is added with this quantity instead of being incremented.
        if (currentViewCardsQuantity.ContainsKey(card.Id))
        {
            currentViewCardsQuantity[card.Id] += quantity;
        }
        else
        {
            currentViewCardsQuantity.Add(card.Id, quantity);
        }
        // Only the first slot whose active placeholder shows this Id is updated. If the card is
        // not on the current page, only the count changes.
        for (int j = 0; j < collectionGrid.Length; j++)
        {
            // Slots beyond the page's card count are hidden, so a stale card in them is never
            // matched.
            if (collectionGrid[j][0].gameObject.activeInHierarchy)
            {
                if (collectionGrid[j][0].getCardData().Id == card.Id)
                {
                    for (int i = 0; i < quantity; i++)
                    {
                        // Count - 1 is the number of copy views in the stack. While it is below
                        // the new quantity, a view is created. Example: quantity goes 1 to 2 with
                        // stack [placeholder, copy]: 1 < 2, so a second copy view is made.
                        if (collectionGrid[j].Count - 1 < currentViewCardsQuantity[card.Id])
                        {
                            //No existía... hay que crearla
                            GameObject g = Instantiate(bigCardPrefab);
                            g.transform.SetParent(cardsParent[j], false);
                            BigCardView bcv = g.GetComponent<BigCardView>();
                            bcv.init(bigCardActions, onTop);
                            collectionGrid[j].Add(bcv);
                            collectionGrid[j][collectionGrid[j].Count - 1].gameObject.GetComponent<CanvasGroup>().alpha = 1f;

                            collectionGrid[j][collectionGrid[j].Count - 1].changeCardData(card);
                            collectionGrid[j][collectionGrid[j].Count - 1].name = "Card " + card.Id;
                            collectionGrid[j][collectionGrid[j].Count - 1].setUserHave();
                            //card.getCollectionCardData() se rompe cuando es nueva necesito un id o cuando no ubico al usuario en la lista.
                            bool isCardNew = Convert.ToBoolean(UserDataController.instance.userData.collection.Find(s => s.Id == card.Id).New);
                            if (isCardNew)
                            {
                                collectionGrid[j][collectionGrid[j].Count - 1].setNewCard();
                            }
                            else
                            {
                                collectionGrid[j][collectionGrid[j].Count - 1].SetDefaultCard();
                            }
                            collectionGrid[j][collectionGrid[j].Count - 1].show();
                        }
                        else
                        {
                            //existe en la grilla... búsquela.
                            int b = 0;
                            // Otherwise a spare view exists. The first inactive view in the stack,
                            // scanning from index 0, is reused.
                            while (collectionGrid[j][b].gameObject.activeInHierarchy) { b++; }
                            collectionGrid[j][b].changeCardData(card);
                            collectionGrid[j][b].name = "Card " + card.Id;
                            collectionGrid[j][b].setUserHave();
                            collectionGrid[j][b].gameObject.GetComponent<CanvasGroup>().alpha = 1f;

                            bool isCardNew = Convert.ToBoolean(UserDataController.instance.userData.collection.Find(s => s.Id == card.Id).New);
                            if (isCardNew)
                            {
                                collectionGrid[j][b].setNewCard();
                            }
                            else
                            {
                                collectionGrid[j][b].SetDefaultCard();
                            }
                            collectionGrid[j][b].show();
                        }
                    }
                    // One badge update covers every copy added above.
                    changeSameTypeCardCount(j, quantity);
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Takes copies off the available count. quantity is negative and defaults to -1. If the badge
    /// drops to 0 or below, every copy view in the card's slot on the current page is hidden,
    /// leaving only the placeholder.
    /// </summary>
    private void subCard(string id, int quantity = -1)
    {
        // With a negative quantity, the count is changed by adding quantity whenever it is at
        // least that number, and set to 0 otherwise. The Id must already be a key, or the indexer
        // throws.
        if (currentViewCardsQuantity[id] >= quantity)
        {
            currentViewCardsQuantity[id] += quantity;
        }
        else
        {
            currentViewCardsQuantity[id] = 0;
        }

        // The slot is matched on the placeholder's Id without checking that it is active, and only
        // the first match is updated.
        for (int j = 0; j < collectionGrid.Length; j++)
        {
            if (collectionGrid[j][0].getCardData().Id == id)
            {
                changeSameTypeCardCount(j, quantity);
                int val = int.Parse(BigCardCountText[j].GetComponentInChildren<Text>().text);
                // Index 0, the placeholder, is left visible, so the card still shows as not owned.
                if (val <= 0)
                {
                    for (int i = 1; i < collectionGrid[j].Count; i++)
                    {
                        collectionGrid[j][i].hide();
                    }
                }
                break;
            }
        }

    }

    public void setCardsDraggable(bool value)
    {
        cardsDraggable = value;
    }

    /// <summary>
    /// Opens the zoom screen for the card after hiding rarity effects and disabling the other
    /// controls. The card can be edited in the collection and crafting views but not in the deck
    /// view.
    /// </summary>
    public void BigCardClicked(CardsDDBBDataStructure card)
    {
        Debug.Log("<<<< Click cards zoom");

        //Si ya jugué y no me quiero comprar cartas PERO ya venía de la pantalla de compra, no me deja ver la carta en grande, el componente collider2D no está activo en ese momento, habilitar el estado para poder verlo.
        if (areCardsInteractable)
        {
            SoundsGamePool.instance.PlaySound(vistaCarta);
            disableAllParticles();
            disableControls();
            ZoomCardScreen cs = Core.instance.screens.GetScreen<ZoomCardScreen>();
            bool _editable = false;
            // In the deck view the zoom screen opens read-only, so crafting cannot change counts
            // while a deck is being edited.
            if (state == CollectionState.creatingCard || state == CollectionState.Collection)
            {
                _editable = true;
            }

            // enableControls is passed for the screen to call later. OnCardCrafting receives the
            // result of any craft made there.
            cs.Init(enableControls, OnCardCrafting, card, _editable);
            cs.OpenScreen();

            //Cuando esta true; debe aceder al backend y cambiar el estado de New a false en sus datos.
            if (UserDataController.instance.userData.collection.Exists(c => c.Id == card.Id) && UserDataController.instance.userData.collection.Find(s => s.Id == card.Id).New == 1)
            {
                // Only owned cards with New equal to 1 are reported. OnClickedCallback clears the
                // flag locally when the reply succeeds.
                BackEndManager.Instance.SetNewCardViewed(card.Id, OnClickedCallback);
            }
        }
    }

    /// <summary>
    /// Applies a craft result. Outside the crafting view, updatePages asks for a full rebuild that
    /// keeps the current page. Otherwise a positive operation adds copies, and zero or negative
    /// goes to subCard.
    /// </summary>
    private void OnCardCrafting(bool updatePages, int operation, CardsDDBBDataStructure card)
    {
        // The crafting view lists cards whether owned or not, so its pages never need recounting
        // and only the counts change.
        if (updatePages == true && state != CollectionState.creatingCard)
        {
            recalculatePages();
        }
        else
        {
            // operation is the signed copy change, such as 1 for one copy crafted and -1 for one
            // destroyed.
            if (operation > 0)
            {
                addCard(card, operation);
            }
            else
            {
                subCard(card.Id, operation);
            }
        }

        collectionScreen.updateCraftingPanel();
    }

    /// <summary>
    /// Rebuilds the collection pages without moving, then walks to the page shown before. goToPage
    /// clamps it if the page count shrank.
    /// </summary>
    private void recalculatePages()
    {
        int curPage = currentCollectionPage;

        setCardsListingCollectionState(false);

        // The rebuild reset the cursor to (0, 0), which is the starting point goToPage's forward
        // walk needs.
        goToPage(curPage);
    }

    /// <summary>
    /// Handles the server reply to marking a card as viewed. On success it clears New on the
    /// collection entry and shows the default look on every view in that card's slot.
    /// </summary>
    private void OnClickedCallback(string response)
    {
        BackEndManager.ResponseCardActionServer res = null;

        try
        {
            // A reply that is not valid JSON is swallowed here and leaves res null, which is
            // logged below like a failed reply.
            res = JsonUtility.FromJson<BackEndManager.ResponseCardActionServer>(response);
        }
        catch (Exception)
        {

        }

        if (res != null)
        {
            if (res.Success == 1)
            {
                // The reply's Card Id is used, not the clicked card, so a late reply updates
                // whatever card it names.
                if (UserDataController.instance.userData.collection.Exists(c => c.Id == res.Card))
                {
                    UserDataController.instance.userData.collection.Find(c => c.Id == res.Card).New = 0;
                }
                // Only a slot on the current page showing this card is refreshed. A later page
                // draw reads the cleared flag through setNewLabel.
                for (int i = 0; i < collectionGrid.Length; i++)
                {
                    if (collectionGrid[i][0].getCardData().Id == res.Card)
                    {
                        for (int j = 0; j < collectionGrid[i].Count; j++)
                        {
                            collectionGrid[i][j].SetDefaultCard();
                        }
                        break;
                    }
                }
            }
            else
            {
                Debug.Log("Error Setting New card to Default; -- " + response);
            }
        }
        else
        {
            Debug.Log("Error Setting New card to Default; -- " + response);
        }
    }
    #endregion

    #region CardDeck BigCardView

    /// <summary>
    /// Forwards a drop to the deck only in the deck view. The dropped card still comes from the
    /// grid either way.
    /// </summary>
    private void BigCardDroppedOnDeck(CardsDDBBDataStructure card)
    {
        if (state == CollectionState.insideDeck)
        {
            bigCardActions.OnBigCardDroppedOnDeck(card);
        }
    }
    #endregion

    #region Floating Panel Grilla BigCardView Drag
    /// <summary>
    /// Decides whether a drag that starts on a card lifts it toward the deck, is refused because
    /// the deck is full, or counts as a page swipe because the pointer moved too little.
    /// </summary>
    private void BigCardOnBeginDrag(PointerEventData eventData, BigCardView bigCardScript)
    {
        Debug.Log(">>>>> Start drag card Collection");

        // The deck's used slots plus this card's slots may not exceed 60. Example: 57 used and a
        // 4-slot card gives 61, so the drag is refused.
        int slots = collectionInsideDeck.getCurrentSlots() + bigCardScript.getCardData().Slots;

        if (activeEvents)
        {
            Debug.Log(eventData.useDragThreshold);
            Debug.Log("x " + Math.Abs(eventData.delta.x));
            Debug.Log("y " + Math.Abs(eventData.delta.y));

            // Sum of the absolute x and y deltas of the first drag step. With threshold 5, a delta
            // of (3, 1) totals 4 and becomes a page swipe.
            if ((Math.Abs(eventData.delta.y) + Math.Abs(eventData.delta.x)) > thresholdDragCardPage)
            {
                // Also needs the deck view to have enabled dragging and the card's own Draggable
                // check to pass.
                if (cardsDraggable && bigCardScript.Draggable() && slots <= 60)
                {
                    disableAllParticles();

                    //se toman los datos de la actual mientras arrastra
                    Vector3 position = eventData.position;
                    // Depth is planeDistance, so ScreenToWorldPoint returns a point on the canvas
                    // plane.
                    position.z = canvas.planeDistance;
                    Vector3 camWorldPos = camera.ScreenToWorldPoint(position);
                    draggingBigCard = true;

                    bigCardScript.parentAtDragBegin = bigCardScript.transform.parent;
                    bigCardScript.initPosition = camWorldPos;

                    // worldPositionStays true keeps the card where it is on screen while it moves
                    // to the top layer. Its raycasts are then turned off so pointer raycasts
                    // during the drag reach the deck underneath.
                    bigCardScript.transform.SetParent(onTop, true);

                    littleCardDummy.GetComponent<LittleCardView>().changeCardData(bigCardScript.getCardData(), 0, 0);
                    eventData.pointerCurrentRaycast.gameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

                    //desactivar raycast de la current
                    bigCardScript.GetComponent<CanvasGroup>().blocksRaycasts = false;
                }
                else
                {
                    // Both branches only log and report the card Id through deckCompleted.
                    if (slots > 60)
                    {
                        Debug.Log("Sobrepasa máximo de slots");
                        deckCompleted(bigCardScript.getCardData().Id);

                    }
                    else
                    {
                        Debug.Log("No la draguea por mazo completo");

                        deckCompleted(bigCardScript.getCardData().Id);
                    }
                }
            }
            else
            {
                // The movement was below the threshold, so the gesture is left to OnEndDrag as a
                // page swipe.
                changeCollectionPage = true;
            }
        }
    }

    /// <summary>
    /// Moves the lifted card with the pointer. Over the deck or over an object whose name contains
    /// LittleCard, the card switches to its little form, and elsewhere it switches back.
    /// </summary>
    private void BigCardOnDrag(PointerEventData eventData, BigCardView bigCardScript)
    {
        if (draggingBigCard && cardsDraggable && state == CollectionState.insideDeck)
        {
            Vector3 position = eventData.position;
            position.z = canvas.planeDistance;
            Vector3 camWorldPos = camera.ScreenToWorldPoint(position);
            bigCardScript.transform.position = camWorldPos;
            bigCardScript.pointerPosition = camWorldPos;
            if (eventData.pointerCurrentRaycast.isValid)
            {
                // The raycast reaches these objects because the dragged card stopped blocking
                // raycasts when the drag began.
                if (eventData.pointerCurrentRaycast.gameObject.transform.Equals(insideDeck) || eventData.pointerCurrentRaycast.gameObject.name.Contains("LittleCard"))
                {
                    littleCardDummy.transform.position = camWorldPos;
                    littleCardHalfwayDummy.transform.position = camWorldPos;

                    // Switching to little form: the big card fades out over 0.5 s, the halfway
                    // dummy flashes in for 0.1 s and out for 0.2 s, and the little dummy fades in
                    // over 0.3 s.
                    if (cardDraggingBigFormat)
                    {
                        cardDraggingBigFormat = false;
                        bigCardScript.gameObject.GetComponent<CanvasGroup>().DOFade(0, 0.5f);
                        littleCardHalfwayDummy.GetComponent<CanvasGroup>().DOFade(1, 0.1f).OnComplete(() => {
                            littleCardHalfwayDummy.GetComponent<CanvasGroup>().DOFade(0, 0.2f);
                        });

                        littleCardDummy.GetComponent<CanvasGroup>().DOFade(1, 0.3f);
                    }
                }
                else
                {
                    bigCardHalfwayDummy.transform.position = camWorldPos;

                    // Switching back to big form: the big card fades in, the big halfway dummy
                    // flashes, and the little dummy fades out.
                    if (!cardDraggingBigFormat)
                    {
                        cardDraggingBigFormat = true;
                        bigCardScript.gameObject.GetComponent<CanvasGroup>().DOFade(1, 0.5f);
                        bigCardHalfwayDummy.GetComponent<CanvasGroup>().DOFade(1, 0.1f).OnComplete(() => {
                            bigCardHalfwayDummy.GetComponent<CanvasGroup>().DOFade(0, 0.2f);
                        });

                        littleCardDummy.GetComponent<CanvasGroup>().DOFade(0, 0.2f);
                    }
                }
            }
        }
    }

    //mueve la carta de vuelta y actualiza el panel o va al deck
    private void BigCardOnEndDrag(PointerEventData eventData, BigCardView bigCardScript)
    {
        // Completes a card drag: on the deck the card is added to it and one copy is subtracted
        // here; anywhere else it just returns. Either way the view goes back to its slot.
        // enableAllParticles runs even when no drag was active.
        if (activeEvents && cardsDraggable && draggingBigCard)
        {
            bigCardScript.gameObject.GetComponent<CanvasGroup>().alpha = 1f;
            // The dummies are parked at y 2000 and the card's alpha is restored, since the form
            // switch may have faded it to 0.
            Vector3 ocultNewCard = new Vector3(0, 2000f, 0);
            littleCardDummy.transform.position = ocultNewCard;
            littleCardHalfwayDummy.transform.position = ocultNewCard;
            bigCardHalfwayDummy.transform.position = ocultNewCard;
            // Blocks other card and page events until the drop below has been handled.
            activeEvents = false;

            bool nullRaycast = false;
            Transform raycastGameObjectTransform = null;
            // When nothing was hit, reading the hit object's transform throws. The catch records
            // that as a drop outside the deck.
            try
            {
                raycastGameObjectTransform = eventData.pointerCurrentRaycast.gameObject.transform;
            }
            catch
            {
                nullRaycast = true;
            }

            if (!nullRaycast)
            {
                // Order matters: the deck gets the card before subCard lowers the count and
                // possibly hides the slot's copies. The dragged view itself is then deactivated.
                if (raycastGameObjectTransform.Equals(insideDeck) || raycastGameObjectTransform.gameObject.name.Contains("LittleCard"))
                {
                    BigCardDroppedOnDeck(bigCardScript.getCardData());
                    subCard(bigCardScript.getCardData().Id, -1);
                    //Se elimina si se le mueve y se agrega, ya no se elimina si se le mueve a la vista del deck.

                    bigCardScript.gameObject.SetActive(false);
                }
            }
            // worldPositionStays false puts the card back into its slot layout. resetPosition and
            // turning raycasts back on make it usable again.
            bigCardScript.transform.SetParent(bigCardScript.parentAtDragBegin, false);
            bigCardScript.parentAtDragBegin = bigCardScript.transform.parent;
            bigCardScript.GetComponent<CanvasGroup>().blocksRaycasts = true;
            bigCardScript.resetPosition();
            setCountLabelAsLastChild();
            draggingBigCard = false; //endDrag
            activeEvents = true;
        }
        // Paired with disableAllParticles when the drag was accepted.
        enableAllParticles();
    }
    #endregion

    #region Floating Panel CollectionGrid
    /// <summary>
    /// A drag on the panel counts as a page swipe when the vertical delta is at least threshold
    /// times the horizontal one. Example: |dx| 1 and |dy| 6 give 6 &gt;= 5. With dx 0 the float
    /// division gives Infinity, which always passes.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (activeEvents)
        {
            Debug.Log("on begin drag");
            if (Math.Abs(eventData.delta.y) / Math.Abs(eventData.delta.x) >= thresholdDragCardPage)
            {
                //position
                Vector3 position = eventData.position;
                position.z = canvas.planeDistance;
                Vector3 camWorldPos = camera.ScreenToWorldPoint(position);
                // Start Y in world space, compared with the end Y in changeCardpage(float).
                beginDragY = camWorldPos.y;

                changeCollectionPage = true;
            }
        }
    }

    /// <summary>
    /// If a swipe was flagged and no animation is running, turns the page in the direction of the
    /// vertical movement.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {

        Vector3 position = eventData.position;
        position.z = canvas.planeDistance;
        Vector3 camWorldPos = camera.ScreenToWorldPoint(position);

        // Events stay off until movePageBackToInitPosition finishes the slide back.
        if (activeEvents && changeCollectionPage)
        {
            activeEvents = false;
            changeCardpage(camWorldPos.y);
            changeCollectionPage = false;
        }
    }

    /// <summary>
    /// Page button handler. On the first press in onboarding phase 0, the phase becomes 1 and the
    /// overlays are hidden.
    /// </summary>
    public void changePage(bool next)
        {
        if (UserDataController.instance.userTemporaryData.onboardingCollectionPhase == 0)
        {
            UserDataController.instance.userTemporaryData.onboardingCollectionPhase = 1;
            MenuOverlayManager.Instance.HideOverlays();
        }
        float moveTo = 1200f;
        // Going forward slides the panel up 1200 units, then setNewCardPage(false) advances the
        // page and brings it in from -1200. The isNext parameter of setNewCardPage is true on the
        // branch that steps back.
        if (next)
        {
            transform.DOLocalMoveY(moveTo, 0.3f, false).OnComplete
                (() => {
                    setNewCardPage(false, -moveTo);
                });
        }
        else
        {
            transform.DOLocalMoveY(-moveTo, 0.3f, false).OnComplete
                (() => {
                    setNewCardPage(true, moveTo);
                });
        }
    }

    /// <summary>
    /// Swipe turn: if the pointer ended higher than beginDragY, the panel moves up and the next
    /// page comes in. Otherwise the previous page comes in. Example: begin 1.0 and end 3.0 give -2,
    /// so next.
    /// </summary>
    public void changeCardpage(float end)
    {
        float moveTo = 1200f;
        if ((beginDragY - end) < 0)
        {
            transform.DOLocalMoveY(moveTo, 0.3f, false).OnComplete
                (() => {
                    setNewCardPage(false, -moveTo);
                });

        }
        else
        {
            transform.DOLocalMoveY(-moveTo, 0.3f, false).OnComplete
                (() => {
                    setNewCardPage(true, moveTo);
                });
        }
    }

    /// <summary>
    /// Jumps to the first page of the faction at dropdownIndex among the factions that have cards.
    /// Example: factions with 11 and 8 cards and index 1 give page ceil(11/8) = 2, first card 11.
    /// </summary>
    public void changeCardpage(int dropdownIndex)
    {
        Debug.Log("faction dropdownOptionSelected: " + dropdownIndex);
        currentCardIndex = 0;
        currentCollectionPage = 0;

        int cont = 0;
        // Index 0 leaves page and cursor at 0. Every state setter uses this to show the first
        // page.
        if (dropdownIndex > 0)
        {
            for (int i = 0; i < currentViewCards.Count; i++)
            {
                if (currentViewCards[i].Count() > 0)
                {
                    if (cont != dropdownIndex)
                    {
                        // Uses the same rule as the page builders, so the sum lands on the
                        // faction's first page in cardsInPage.
                        currentCollectionPage += (int)Math.Ceiling(currentViewCards[i].Count / (float)CardsPerPage);
                        currentCardIndex += currentViewCards[i].Count;
                        cont++;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        // The cursor now points at the target page's first card, as updateCollectionPage expects.
        movePage();
    }

    /// <summary>
    /// Slides the panel down 900 units, draws the page at the cursor, and then OnchangeCardFinish
    /// brings it in from +900. activeEvents is not changed here.
    /// </summary>
    private void movePage()
    {
        float moveTo = 900f;
        Debug.Log("Moviendo a " + currentCollectionPage.ToString() + "/" + cardsInPage.Count.ToString());
        // updateCollectionPage moves currentCardIndex past this page, leaving it at the next
        // page's first card.
        transform.DOLocalMoveY(-moveTo, 0.3f, false).OnComplete
                (() => { updateCollectionPage(cardsInPage[currentCollectionPage], OnchangeCardFinish, moveTo); });
    }

    /// <summary>
    /// Moves to a page by walking forward from the current one, adding each page's size to the
    /// cursor. Pages past the last are clamped to the last page.
    /// </summary>
    public void goToPage(int page)
    {
        // The clamp guarantees the walk reaches page, since at worst it wraps once back to 0.
        if (page > collectionPages)
        {
            page = collectionPages;
        }

        Debug.Log("card page before operate: " + currentCollectionPage);

        // Example: starting at (0, 0) with cardsInPage [8, 3, 8] and page 2, the cursor goes to 8,
        // then 11.
        while (currentCollectionPage != page)
        {
            if (currentCollectionPage < collectionPages)
            {
                currentCardIndex += cardsInPage[currentCollectionPage];
                currentCollectionPage++;
            }
            else
            {
                currentCollectionPage = 0;
                currentCardIndex = 0;
            }
        }

        Debug.Log("card page after operate: " + currentCollectionPage + " page: " + page);

        // The faction dropdown follows the first card of the target page.
        updateFaction(Int32.Parse(cardsEnabled[currentCardIndex].FactionId));

        movePage();
    }
    #endregion

    #region Métodos de Panel Moviéndose y Actualización texto de página
    /// <summary>
    /// Jumps the panel to moveTo at once, because a tween with zero duration ends immediately, then
    /// slides it back to the rest Y.
    /// </summary>
    private void OnchangeCardFinish(float moveTo)
    {
        transform.DOLocalMoveY(moveTo, 0, false).OnComplete
                    (() => {
                        transform.DOLocalMoveY(gridPanelInitYPos, 0.3f, false);
                    });
    }

    /// <summary>
    /// Runs when the outgoing slide ends. It sends analytics, handles onboarding phase 1, moves the
    /// page cursor back or forward with wraparound, redraws the page and slides it in from
    /// oppositeSideY.
    /// </summary>
    private void setNewCardPage(bool isNext, float oppositeSideY)
    {
        MPAnalytics.sendEvent("CollectionScreen", new Dictionary<string, object>() { { "DeckAction", "PageScrolled" } });

        // In collection onboarding phase 1 it shows the next hint, placed by the same aspect test
        // as addCard, and makes the last DeckBlockView found clickable again.
        if (UserDataController.isDoingCollectionOnBoard && (UserDataController.instance.userTemporaryData.onboardingCollectionPhase == 1))
        {
            MPAnalytics.sendEvent("CollectionOnBoard", new Dictionary<string, object>() { { "OnBoardAction", "PageScrolled" } });
            Camera cameree = FindObjectOfType<Camera>();
            if (cameree != null)
            {
                if (cameree.aspect >= 1.6f)
                {
                    MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.BOTTOM_CHARACTER, ScriptLocalization.Get("DecksOnBoard/step2Text"), null, MenuOverlayManager.PointerType.SIMPLE_HAND,
                                                                                                                    new Vector2(506.5f, 224.3f), default(Vector2), HandPointer.EDragIconType.CARD);
                }
                else
                {
                    MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.BOTTOM_CHARACTER, ScriptLocalization.Get("DecksOnBoard/step2Text"), null, MenuOverlayManager.PointerType.SIMPLE_HAND,
                                                                                                                    new Vector2(393.5f, 224.3f), default(Vector2), HandPointer.EDragIconType.CARD);
                }
            }
            else
            {
                MenuOverlayManager.Instance.ShowMessage(MenuOverlayManager.MessageType.BOTTOM_CHARACTER, ScriptLocalization.Get("DecksOnBoard/step2Text"), null, MenuOverlayManager.PointerType.SIMPLE_HAND,
                                                                                                                    new Vector2(506.5f, 224.3f), default(Vector2), HandPointer.EDragIconType.CARD);
            }

            DeckBlockView[] decksBlocks = FindObjectsOfType<DeckBlockView>();
            decksBlocks[decksBlocks.Count() - 1].gameObject.GetComponent<Image>().raycastTarget = true;
            decksBlocks[decksBlocks.Count() - 1].gameObject.GetComponent<CanvasGroup>().interactable = true;
        }

        // isNext true steps back a page. It relies on the cursor sitting just past the shown page.
        if (isNext)
        {
            if (currentCollectionPage > 0)
            {
                // The first subtraction returns to the start of the shown page and the second to
                // the start of the previous one. Example: cardsInPage [8, 3, 8] on page 1 with
                // cursor 11: 11 - 3 = 8, then page 0 and 8 - 8 = 0.
                currentCardIndex -= cardsInPage[currentCollectionPage];
                currentCollectionPage--;
                currentCardIndex -= cardsInPage[currentCollectionPage]; // evitar que ante dos cardsInPage distintas, para que no se salga del limite
            }
            else
            {
                // Wrapping back from page 0 to the last page puts the cursor at its first card.
                // Example: 19 cards with a last page of 8 give 11.
                currentCollectionPage = collectionPages;
                currentCardIndex = (cardsEnabled.Count - cardsInPage[currentCollectionPage]);
            }
        }
        else
        {
            // Going forward only moves the page index, because the cursor already points at the
            // next page's first card. After the last page it wraps to (0, 0).
            if (currentCollectionPage < collectionPages)
            {
                currentCollectionPage++;
            }
            else
            {
                currentCollectionPage = 0;
                currentCardIndex = 0;
            }
        }

        // The dropdown is set from the first card of the page about to be drawn.
        updateFaction(Int32.Parse(cardsEnabled[currentCardIndex].FactionId));

        updateCollectionPage(cardsInPage[currentCollectionPage]);

        // Also re-enables activeEvents when the slide ends.
        movePageBackToInitPosition(oppositeSideY);
    }

    //Actualización del número de página
    private void updatePageText()
    {
        // Both values are shown one-based. Example: page index 1 of last index 2 shows "2 /3".
        pageText.text = (currentCollectionPage + 1) + " /" + (collectionPages + 1);
    }

    /// <summary>
    /// Jumps the panel to the far side instantly, slides it to the rest Y in 0.3 s and only then
    /// allows input again.
    /// </summary>
    private void movePageBackToInitPosition(float oppositeSideY)
    {
        transform.DOLocalMoveY(oppositeSideY, 0, false).OnComplete
                    (() => {
                        transform.DOLocalMoveY(gridPanelInitYPos, 0.3f, false).OnComplete(() =>
                        {
                            activeEvents = true;
                        });
                    });
    }

    /// <summary>
    /// Fills the first cardsToSet slots from the cursor onward, advancing currentCardIndex once per
    /// card, and hides every view in the remaining slots. It then calls OnComplete with moveTo and
    /// turns rarity effects back on.
    /// </summary>
    private void updateCollectionPage(int cardsToSet, Action<float> OnComplete = null, float moveTo = 0)
    {
        SoundsGamePool.instance.PlaySound(paginador);
        resetCount();
        updatePageText();

        // Each slot gets the card at the cursor, its available copies, its placeholder and its New
        // label, in that order.
        for (int i = 0; i < cardsToSet; i++)
        {
            int quant = 0;
            // Cards with no quantity entry, such as unowned cards in the crafting view, are drawn
            // with 0 copies.
            if (currentViewCardsQuantity.ContainsKey(cardsEnabled[currentCardIndex].Id))
            {
                quant = currentViewCardsQuantity[cardsEnabled[currentCardIndex].Id];
            }

            addBigCardView(i, cardsEnabled[currentCardIndex], quant);

            // addBigCardView has already made sure the stack holds at least one view, so this
            // restyles index 0 as the not-owned placeholder.
            addBigCardPlaceholder(i, cardsEnabled[currentCardIndex]);

            //si en userData.collection posee esta carta y su propiedad "New" esta en "1" pone el objeto "New" de la carta en activo
            bool isCardNew = false;
            if (UserDataController.instance.userData.collection.Exists(c => c.Id == cardsEnabled[currentCardIndex].Id))
            {
                isCardNew = Convert.ToBoolean(UserDataController.instance.userData.collection.Find(s => s.Id == cardsEnabled[currentCardIndex].Id).New);

            }
            setNewLabel(i, isCardNew);
            currentCardIndex++;
        }
        // Slots past the page's card count, such as slots 3 to 7 on a 3-card page, show nothing.
        for (int i = cardsToSet; i < collectionGrid.Length; i++)
        {
            for (int j = 0; j < collectionGrid[i].Count; j++)
            {
                collectionGrid[i][j].hide();
            }
        }

        // movePage passes OnchangeCardFinish here so the incoming slide starts only after the
        // slots are filled.
        if (OnComplete != null)
        {
            OnComplete(moveTo);
            Debug.Log("update collection page callback " + moveTo);
        }

        // Runs after the hides above, over every view in every slot.
        enableAllParticles();
    }
    #endregion

    #region Métodos para Agregar Cartas
    /// <summary>
    /// Hides rarity effects on every view in all slots. Clicks and accepted drags call this first.
    /// </summary>
    public void disableAllParticles()
    {
        for (int i = 0; i < collectionGrid.Count(); i++)
        {
            for (int j = 0; j < collectionGrid[i].Count; j++)
            {
                collectionGrid[i][j].hideAllRarityFX();
            }
        }
    }

    /// <summary>
    /// Shows rarity effects on every view in all slots again, after a page draw or a drag.
    /// </summary>
    public void enableAllParticles()
    {
        for (int i = 0; i < collectionGrid.Count(); i++)
        {
            for (int j = 0; j < collectionGrid[i].Count; j++)
            {
                collectionGrid[i][j].ShowCardRarityFX();
            }
        }
    }

    /// <summary>
    /// Shows Quantity copy views at stack indices 1 to Quantity and hides the rest. The badge
    /// always gets the real Quantity, even when fewer views are shown.
    /// </summary>
    private void addBigCardView(int gridIndex, CardsDDBBDataStructure cardData, int Quantity)
    {
        int x = Quantity;
        // The collection and crafting views show at most one copy and let the badge carry the
        // count. Example: 3 owned gives one view and badge 3. In the deck view, 2 available gives
        // two views.
        if (state == CollectionState.Collection || state == CollectionState.creatingCard)
        {
            if (Quantity > 1)
                Quantity = 1;
        }

        // The stack grows until it has Quantity + 1 views, leaving room for the placeholder at
        // index 0. Views are never destroyed, only hidden.
        for (int j = collectionGrid[gridIndex].Count; j < Quantity + 1; j++)
        {
            GameObject g = Instantiate(bigCardPrefab);
            g.transform.SetParent(cardsParent[gridIndex], false);
            BigCardView bcv = g.GetComponent<BigCardView>();
            bcv.init(bigCardActions, onTop);
            collectionGrid[gridIndex].Add(bcv);
        }

        for (int j = 1; j < Quantity + 1; j++)
        {
            collectionGrid[gridIndex][j].changeCardData(cardData);
            collectionGrid[gridIndex][j].setUserHave();

            collectionGrid[gridIndex][j].name = "Card " + cardData.Id;
            collectionGrid[gridIndex][j].gameObject.GetComponent<CanvasGroup>().alpha = 1f;
            collectionGrid[gridIndex][j].show();
            collectionGrid[gridIndex][j].ShowCardRarityFX();
        }

        // Leftover views from a card that had more copies are hidden, not removed.
        for (int j = Quantity + 1; j < collectionGrid[gridIndex].Count; j++)
        {
            collectionGrid[gridIndex][j].hide();
        }

        // Adds onto the zero that resetCount wrote for this page.
        changeSameTypeCardCount(gridIndex, x);
    }

    /// <summary>
    /// Sets stack index 0 to show the card in the not-owned style and names it Placeholder plus the
    /// Id. addCard and subCard find a slot's card through this view.
    /// </summary>
    void addBigCardPlaceholder(int gridIndex, CardsDDBBDataStructure cardData)
    {
        if (collectionGrid[gridIndex].Count < 1)
        {
            GameObject g = Instantiate(bigCardPrefab);
            g.transform.SetParent(cardsParent[gridIndex], false);
            BigCardView bcv = g.GetComponent<BigCardView>();
            bcv.init(bigCardActions, null);
            collectionGrid[gridIndex].Add(bcv);
            g.SetActive(false);
        }
        // Index 0 always exists by now, either from addBigCardView or from the branch above.
        collectionGrid[gridIndex][0].changeCardData(cardData);
        collectionGrid[gridIndex][0].setUserDontHave();
        collectionGrid[gridIndex][0].show();
        // Adding 0 keeps the count and re-applies badge visibility and draw order after the
        // placeholder is shown.
        changeSameTypeCardCount(gridIndex, 0);
        collectionGrid[gridIndex][0].name = "Placeholder " + cardData.Id;
    }

    /// <summary>
    /// Gives every view in the slot, placeholder included, either the New look or the default look.
    /// </summary>
    private void setNewLabel(int gridIndex, bool active)
    {
        if (active)
        {
            for (int i = 0; i < collectionGrid[gridIndex].Count; i++)
            {
                collectionGrid[gridIndex][i].setNewCard();
            }
        }
        else
        {
            for (int i = 0; i < collectionGrid[gridIndex].Count; i++)
            {
                collectionGrid[gridIndex][i].SetDefaultCard();
            }
        }
    }
    #endregion

}
