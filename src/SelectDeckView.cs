/*
 * Drives one entry in a deck selection list. Configure fills in the names and images, and shows
 * either the victory count or a custom frame text. It then looks up the matching deck in the
 * user's saved decks and sizes a bar of slot segments by how many cards of each slot cost the deck
 * holds. The Set, Show and Hide methods switch the entry between empty, shown, blocked and
 * incomplete looks by toggling child objects, and the Configure variants apply one of these after
 * Configure. Releasing the pointer on the entry reports its deck id through OnClickDone.
 */
using welvalin.util;
using obsaren.API;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectDeckView : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    [SerializeField]
    private GameObject EmptyGO;
    [SerializeField]
    private GameObject contentGO;
    [SerializeField]
    private GameObject borderGO;
    [SerializeField]
    private Text nameTxt, factionNameTxt;
    [SerializeField]
    private Image cardImg, frameImg;
    [SerializeField]
    private Text newTextOnFrameTxt;
    [SerializeField]
    private Text numVictoriesTxt;
    [SerializeField]
    private Image factionLogoImg, trophyIconImg;
    [SerializeField]
    private Text TextPlayOrVictories;
    [SerializeField]
    private GameObject blockedGO;
    /// <summary>
    /// One bar segment per slot cost, matched by index to countCardSlots.
    /// </summary>
    [SerializeField]
    private LayoutElement[] slot;
    /// <summary>
    /// Card totals per slot cost at indexes 0 to 6; costs above 6 are counted at index 6.
    /// </summary>
    int[] countCardSlots = new int[7];
    [SerializeField]
    private GameObject slotBar;
    /// <summary>
    /// The width each card adds to a segment: one sixtieth of the bar's width.
    /// </summary>
    float slotBar1Percent = 0;
    [SerializeField]
    private Text reasonBlocked;
    /// <summary>
    /// Stays -1 until Configure runs, so a click before that reports -1.
    /// </summary>
    private int id = -1;

    public Action<int> OnClickDone;

    public int Id { get { return id; } }
    public string Name { get { return nameTxt.text; } }
    public string FactionName { get { return factionNameTxt.text; } }

    public void SetEmptyItem() {
        contentGO.SetActive(false);
        EmptyGO.SetActive(true);
        borderGO.SetActive(false);
        blockedGO.SetActive(false);
    }

    /// <summary>
    /// Same as SetEmptyItem, but leaves the blocked overlay turned on.
    /// </summary>
    public void SetEmptyItemBlocked() {
        contentGO.SetActive(false);
        EmptyGO.SetActive(true);
        borderGO.SetActive(false);
        blockedGO.SetActive(true);
    }

    /// <summary>
    /// Leaves contentGO alone, so the content stays as ShowItem or HideEmptyItem left it.
    /// </summary>
    public void SetBlockedItem(string reason) {
        EmptyGO.SetActive(false);
        borderGO.SetActive(true);
        blockedGO.SetActive(true);
        blockedGO.GetComponent<CanvasGroup>().alpha = 1;
        reasonBlocked.text = reason;
    }

    public void HideEmptyItem() {
        contentGO.SetActive(true);
        EmptyGO.SetActive(false);
        borderGO.SetActive(true);
        blockedGO.SetActive(false);
    }
    public void ShowItem() {
        contentGO.SetActive(true);
        EmptyGO.SetActive(false);
        borderGO.SetActive(true);
        blockedGO.SetActive(false);
    }

    /// <summary>
    /// The blocked overlay is turned on but given zero alpha, so it cannot be seen. The
    /// play/victories text is hidden and the frame text is made fully visible.
    /// </summary>
    public void SetIncompleteItem() {
        EmptyGO.SetActive(false);
        TextPlayOrVictories.gameObject.SetActive(false);
        newTextOnFrameTxt.GetComponent<CanvasGroup>().alpha = 1;
        blockedGO.SetActive(true);
        blockedGO.GetComponent<CanvasGroup>().alpha = 0;
    }

    /// <summary>
    /// ShowItem must run before SetBlockedItem, because ShowItem turns the blocked overlay off.
    /// </summary>
    public void ConfigureBlocked(int id, string name, string factionNameTxt, string numVictories, Sprite frameImg, Sprite cardImg, Sprite factionLogoImg, string reason, string newtext = null) {
        Configure(id, name, factionNameTxt, numVictories, frameImg, cardImg, factionLogoImg, newtext);
        ShowItem();
        SetBlockedItem(reason);
    }

    /// <summary>
    /// ShowItem runs first so that SetIncompleteItem's overlay settings are not undone.
    /// </summary>
    public void ConfigureIncomplete(int id, string name, string factionNameTxt, string numVictories, Sprite frameImg, Sprite cardImg, Sprite factionLogoImg,  string newtext = null) {
        Configure(id, name, factionNameTxt, numVictories, frameImg, cardImg, factionLogoImg, newtext);
        ShowItem();
        SetIncompleteItem();
    }

    /// <summary>
    /// name and factionNameTxt are upper-cased, so they must not be null. Name and FactionName
    /// later return these upper-cased texts.
    /// </summary>
    public void Configure(int id, string name, string factionNameTxt, string numVictories, Sprite frameImg, Sprite cardImg, Sprite factionLogoImg, string newtext = null) {
        this.id = id;
        nameTxt.text = name.ToUpper();
        this.factionNameTxt.text = factionNameTxt.ToUpper();
        this.cardImg.sprite = cardImg;
        this.frameImg.sprite = frameImg;
        this.factionLogoImg.sprite = factionLogoImg;
        // A non-null newtext replaces the trophy and victory count on the frame; null shows
        // numVictories instead.
        if (newtext != null) {
            newTextOnFrameTxt.enabled = true;
            newTextOnFrameTxt.text = newtext;
            trophyIconImg.enabled = false;
            numVictoriesTxt.enabled = false;
        } else {
            newTextOnFrameTxt.enabled = false;
            newTextOnFrameTxt.text = string.Empty;
            trophyIconImg.enabled = true;
            numVictoriesTxt.enabled = true;
            numVictoriesTxt.text = numVictories;
        }
        // Uses the first saved deck with this id; if none matches, the slot bar keeps whatever it
        // showed before.
        DeckDataServer deck = null;
        for (int i = 0; i < Singleton<UserDataController>.instance.userData.decks.Count; i++) {
            if (Singleton<UserDataController>.instance.userData.decks[i].Id == id) {
                deck = Singleton<UserDataController>.instance.userData.decks[i];
                SetSlotsImages(deck);
                break;
            }
        }     
    }

    private void SetSlotsImages(DeckDataServer deck) {
        // countCardSlots is cleared first, so calling Configure again on the same view counts
        // only this deck's cards.
        Array.Clear(countCardSlots, 0, countCardSlots.Length);
        for (int i = 0; i < deck.Cards.Count; i++) {
            // Example: a card with slot cost 9 is clamped to index 6, and three copies of it add 3
            // there.
            int num = Singleton<UserDataController>.instance.cardsDDBB.GetCardDDBBStructure(deck.Cards[i].Id).Slots;
            if (num >= countCardSlots.Length) {
                num = countCardSlots.Length-1;
            }
            for (int j = 0; j < deck.Cards[i].Quantity; j++) {
                countCardSlots[num]++;
            }
        }
        // Example: a bar 300 wide gives 5 per card, so 4 cards of one cost make that segment 20
        // wide. Costs with no cards hide their segment.
        slotBar1Percent = slotBar.GetComponent<RectTransform>().rect.width / 60;
        for (int i = 0; i < slot.Length; i++) {
            if (countCardSlots[i] > 0) {
                slot[i].minWidth = countCardSlots[i] * slotBar1Percent;
                slot[i].gameObject.SetActive(true);
            } else {
                slot[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The click fires on release. The empty OnPointerDown is still needed, because Unity's event
    /// system only sends pointer-up to objects that also handle pointer-down.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData) {
        if (OnClickDone != null) {
            OnClickDone(id);
        }
    }

    public void OnPointerDown(PointerEventData eventData) {
    }
}
