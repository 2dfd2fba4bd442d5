/*
 * Keeps the collection screen's list of deck rows in step with the user's decks. It builds one row
 * per stored deck on the first init and sorts each row gesture into either a row swipe or a scroll
 * of the list. It also copies, creates and deletes decks through the back end. Copy and create
 * both end in newDeckCallback, which adds the returned deck as a row and opens it through
 * onDeckClick. Deletion is a chain of confirm alert, DeleteDeck, GetUser and an animated row
 * removal, and the target id is carried through each callback by withDeleteId. The deck count
 * label's text doubles as the state read by the eight-deck limit check.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;
using welvalin.core;
using welvalin.util;
using obsaren.API;
using obsaren;
using UnityEngine.EventSystems;

[Serializable]

public class CollectionDecks : MonoBehaviour {
    

    
    /// <summary>
    /// Supplied once by init; disableControls is called before any alert or hand-off to
    /// onDeckClick, and the matching enableControls comes from the alert callbacks or error paths.
    /// </summary>
    private Action disableControls;
    private Action enableControls;
    private Action<DeckDataServer> onDeckClick;

    private Image topElementbackground;
    private Text topElementMainText;
    private Text topElementBottomText;

    [SerializeField] private Transform scrollViewContentParent;
    [SerializeField] private ScrollRect scrollView;
    [SerializeField] private List<DeckBlockView> deck;
    [SerializeField] private Text decksCountText;
    [SerializeField] private Button newDeck;
    /// <summary>
    /// Holds the id between the delete request and the row removal, because the alert callback only
    /// receives a bool; it is reset to 0 once that row is gone.
    /// </summary>
    private int deckToDeleteId;
    [SerializeField] private GameObject deckPrefab;
    private DeckActions deckActions;

    private GameObject[] slots = new GameObject[4];

    /// <summary>
    /// Makes init run its setup only once, so rows are not duplicated when init is called again.
    /// </summary>
    bool isConfigured;

    [Header("Audio")]
    [SerializeField] private AudioClip buttonActionTrue;
    [SerializeField] private AudioClip bomb;
    [SerializeField] private AudioClip desplegableFaccionColeccion;
    
    [SerializeField] CollectionBigCardGrid BigCardGrid;

    /// <summary>
    /// Later calls are ignored entirely, including any new callbacks passed in.
    /// </summary>
    public void init(Action _disableControls, Action _enableControls, Action<DeckDataServer> _onDeckClick) {
        if (!isConfigured)
        {
            isConfigured = true;
            disableControls = _disableControls;
            enableControls = _enableControls;
            onDeckClick = _onDeckClick;
            deckActions = new DeckActions(OnDeckClicked,OnDeckBeginDrag,OnDeckDrag,OnDeckEndDrag,OnCopyDeck,OnDeleteDeck);
            for (int i = 0; i < UserDataController.instance.userData.decks.Count; i++)
            {
                GameObject instance = Instantiate(deckPrefab);
                instance.transform.SetParent(scrollViewContentParent, false);
                DeckBlockView slotBar = instance.GetComponent<DeckBlockView>();
                slotBar.init(deckActions, UserDataController.instance.userData.decks[i]);
                deck.Add(slotBar);
                // Indexing by i relies on the list being empty before the loop, so that deck[i] is
                // the row just added.
                deck[i].show();
            }
            // Sets the count label, which checkNumberOfDecks later parses, and the new-deck button
            // state.
            updateDeckNumbers();
        }
    }

    public void show() {
        gameObject.SetActive(true);
        // A normalized position of 1 puts the list back at the top each time it is shown.
        scrollView.verticalNormalizedPosition = 1f;
    }

    public void hide() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Refreshes only the first row whose id matches; an unknown id does nothing.
    /// </summary>
    public void updateSlotBar(int deckId) {
        for (int i = 0; i < deck.Count; i++)
        {
            if (deck[i].getId() == deckId) {
                deck[i].updateInfo();
                break;
            }
        }        
    }

    public void OnDeckClicked(DeckDataServer deckData) {
        disableControls();
        onDeckClick(deckData);
    }

    private void OnDeckBeginDrag(PointerEventData eventData, DeckBlockView deck)  {
        // Horizontal-dominant gestures belong to the row. A delta of (5,3) marks the row as
        // dragging, while (3,3) or (2,6) is handed to the scroll view.
        if (Math.Abs(eventData.delta.x) > Math.Abs(eventData.delta.y)) {
            deck.isDragging = true;
        } else {
            deck.isDragging = false;
            scrollView.OnBeginDrag(eventData);
            return;
        }
    }

    private void OnDeckDrag(PointerEventData eventData, DeckBlockView deck) {
        // Forwarding keeps the list scrollable when a vertical drag starts on top of a row.
        if (!deck.isDragging) {
            scrollView.OnDrag(eventData);
            return;
        }
    }

    private void OnDeckEndDrag(PointerEventData eventData, DeckBlockView deck) {
        if (deck.isDragging)
        {
            // Any finished horizontal swipe reveals the row's buttons; the swipe direction isn't
            // checked.
            deck.showButtons();
            deck.isDragging = false;
        } else
        {
            scrollView.OnEndDrag(eventData);
            return;
        }
    }

    private void OnCopyDeck(DeckDataServer deckData) {
        if (checkNumberOfDecks()) {
            // Builds "Id-Quantity," for each card, so cards (12,2) and (40,1) give "12-2,40-1,"
            // with a trailing comma.
            string referenceCode = string.Empty;
            for (int j = 0; j < deckData.Cards.Count; j++)
            {
                referenceCode = referenceCode + deckData.Cards[j].Id + "-" + deckData.Cards[j].Quantity + ",";
            }

            MPAnalytics.sendEvent("CollectionScreen", new Dictionary<string, object>() {
                        {"DeckAction","CopyDeckBtnPressed" }
                    });
            BackEndManager.Instance.NewDeck(deckData.FactionId, deckData.Name + " copy", referenceCode, newDeckCallback);
        } else {
            disableControls();
            // Shown when the limit is reached; OnCopyDeckAfterAlert restores controls and
            // particles when it closes.
            AlertData alertData = new AlertData(ScriptLocalization.Get("DeckCollection/DeckLimitTitle"), ScriptLocalization.Get("DeckCollection/DeckLimitTitle"), ScriptLocalization.Get("DeckCollection/DeckLimitText"), "null", ScriptLocalization.Get("DeckCollection/AceptarBtn"));
            AlertScreen alert = Core.instance.screens.GetScreen<AlertScreen>();
            alert.Init(OnCopyDeckAfterAlert, alertData);
            alert.OpenScreen();
            BigCardGrid.disableAllParticles();
        }
    }

    private void newDeckCallback(string response) {
        BackEndManager.NewDeckResponse serverResponse = null;
        // A parse failure is swallowed and leaves serverResponse null, which the next check treats
        // as a back-end error.
        try {
            serverResponse = JsonUtility.FromJson<BackEndManager.NewDeckResponse>(response);
        } catch (Exception e) { }

        if (serverResponse == null) {

            MPAnalytics.sendEvent("CollectionScreen", new Dictionary<string, object>() {
                        {"Error","CreatingDeckBackEnd" }
                    });
            enableControls();
            return;
        }

        if (serverResponse.Success == 1) {

            MPAnalytics.sendEvent("CollectionScreen", new Dictionary<string, object>() {
                        {"DeckAction","DeckCreatedSuccesfully" }
                    });
            // Keeps the stored deck list matching the rows and the count label.
            UserDataController.instance.userData.decks.Add(serverResponse.Deck);

            GameObject instance = Instantiate(deckPrefab);
            instance.transform.SetParent(scrollViewContentParent, false);
            DeckBlockView slotBar = instance.GetComponent<DeckBlockView>();
            slotBar.init(deckActions, serverResponse.Deck);
            slotBar.show();
            SoundsGamePool.instance.PlaySound(buttonActionTrue);
            deck.Add(slotBar);
            updateDeckNumbers();
            // The success path leaves controls disabled and opens the new deck; only the error
            // paths call enableControls.
            onDeckClick(serverResponse.Deck);
        } else {

            MPAnalytics.sendEvent("CollectionScreen", new Dictionary<string, object>() {
                        {"Error","CreatingDeckBackEnd" }
                    });
            enableControls();
        }

    }

    /// <summary>
    /// The id is stored in a field because the alert callback only reports whether it was accepted.
    /// </summary>
    private void OnDeleteDeck(int deckToDelete) {

        MPAnalytics.sendEvent("CollectionScreen", new Dictionary<string, object>() {
                        {"DeckAction","DeleteBtnPressed" }
        });

        deckToDeleteId = deckToDelete;
        disableControls();
        AlertData alertData = new AlertData(ScriptLocalization.Get("DeckCollection/DeletingDeckTitle"), ScriptLocalization.Get("DeckCollection/DeletingDeckTitle"), ScriptLocalization.Get("DeckCollection/DeletingDeckText"), ScriptLocalization.Get("DeckCollection/CancelarBtn"), ScriptLocalization.Get("DeckCollection/AceptarBtn"));
        AlertScreen alert = Core.instance.screens.GetScreen<AlertScreen>();
        alert.Init(OnDeleteDeckAfterAlert, alertData);
        alert.OpenScreen();
        BigCardGrid.disableAllParticles();
    }

    private void OnDeleteDeckAfterAlert(bool accepted) {
        if (accepted) {
            MPAnalytics.sendEvent("CollectionScreen", new Dictionary<string, object>() {
                        {"DeckAction","DeleteConfirmBtnPressed" }
                    });
            // Copied into a local so this request keeps its id even if another delete overwrites
            // the field before the server replies.
            int deletedId = deckToDeleteId;
            BackEndManager.Instance.DeleteDeck(deletedId, response => withDeleteId(deletedId, () => OnDeleteDone(response)));
        }
        // Runs whether or not the delete was accepted, and does not wait for the server.
        enableControls();
        BigCardGrid.enableAllParticles();
    }

    /// <summary>
    /// Sets the field to deckId only while action runs, then puts back what was there. With 7
    /// pending and a reply for 3, the action sees 3 and the field returns to 7.
    /// </summary>
    private void withDeleteId(int deckId, Action action) {
        int pendingId = deckToDeleteId;
        deckToDeleteId = deckId;
        action();
        deckToDeleteId = pendingId;
    }

    private void OnCopyDeckAfterAlert(bool accepted) {
        enableControls();
        BigCardGrid.enableAllParticles();
    }

    /// <summary>
    /// A null or failed response only sends analytics; the row stays in the list.
    /// </summary>
    private void OnDeleteDone(string response) {
        BackEndManager.ResponseServer serverResponse = null;
        try {
            serverResponse = JsonUtility.FromJson<BackEndManager.ResponseServer>(response);
        } catch (Exception e) { }

        if (serverResponse == null) {
            MPAnalytics.sendEvent("CollectionScreen", new Dictionary<string, object>() {
                        {"Error","DeleteDeckBackEnd" }
                    });
            return;
        }

        if (serverResponse.Success == 1) {
            MPAnalytics.sendEvent("CollectionScreen", new Dictionary<string, object>() {
                        {"DeckAction","DeletedDeckSuccessfully" }
                    });
            int deletedId = deckToDeleteId;
            // Fetches the user again so local data matches the server before the row is removed.
            BackEndManager.Instance.GetUser(userResponse => withDeleteId(deletedId, () => deleteDeckView(userResponse)));

        } else {
            MPAnalytics.sendEvent("CollectionScreen", new Dictionary<string, object>() {
                        {"Error","DeleteDeckBackEnd" }
                    });
        }
    }

    private void deleteDeckView(string response) {
        UserDataPersistence userData = null;
        try {
            userData = JsonUtility.FromJson<UserDataPersistence>(response);
        } catch (Exception e) { }

        if (userData == null) {
            return;
        }

        // Replaces the whole user data object with the fetched one, not just its deck list.
        if (userData != null && userData.success != 0) {
            UserDataController.instance.userData = userData;

            for (int i = 0; i < deck.Count; i++)
            {
                if (deck[i].getId() == deckToDeleteId) {
                    SoundsGamePool.instance.PlaySound(bomb);
                    DeckBlockView row = deck[i];
                    // The animation finishes later, so the id is captured here. The field is
                    // cleared only if it still holds this id, which leaves a newer pending delete
                    // untouched.
                    int removedId = deckToDeleteId;
                    // Slides the row to world x 300 over 0.5 seconds, then removes it from the
                    // list and refreshes the count.
                    row.transform.DOMoveX(300, 0.5f).OnComplete(() => {
                        row.destroy();
                        Destroy(row);
                        deck.Remove(row);
                        if (deckToDeleteId == removedId) deckToDeleteId = 0;
                        updateDeckNumbers();
                    });
                    break;
                }
            }
        }
    }

    private void updateDeckNumbers() {
        // Produces text like "5 /8"; checkNumberOfDecks reads the number back out of this string.
        decksCountText.text = deck.Count.ToString() + " /" + 8.ToString();
        if (checkNumberOfDecks())
        {
            enableNewDeckButton();
        }
        else
        {
            disableNewDeckButton();
        }
    }

    private bool checkNumberOfDecks() {
        // Parses the text before '/'. For "5 /8" the part is "5 ", and int.Parse accepts the
        // trailing space, giving 5, so the result is true. "8 /8" gives false.
        return 8 > int.Parse(decksCountText.text.Split('/')[0]);
    }

    private void enableNewDeckButton() {
        newDeck.interactable = true;
    }

    private void disableNewDeckButton() {
        newDeck.interactable = false;
    }

    /// <summary>
    /// Handler for the new-deck button. The faction screen receives enableControls to restore
    /// controls and newDeckCallback to handle the created deck.
    /// </summary>
    public void BtnAcceptBottomElement() {
        BigCardGrid.disableAllParticles();

        MPAnalytics.sendEvent("CollectionScreen", new Dictionary<string, object>() {
                        {"DeckAction","CreateNewDeckButtonPressed" }
                    });
        SoundsGamePool.instance.PlaySound(desplegableFaccionColeccion);
        disableControls();
        CreateDeckSelectFactionScreen deckSelectFaction = Core.instance.screens.GetScreen<CreateDeckSelectFactionScreen>();
        deckSelectFaction.Init(enableControls, newDeckCallback);
        deckSelectFaction.OpenScreen();
    }
}
