/*
 * Shows one saved deck as a draggable tile with a bar that breaks its cards down by slot value,
 * and forwards clicks, drags and the copy and delete buttons to callbacks supplied through
 * DeckActions. init must run before anything else: it stores the deck, copies the callbacks and
 * counts cards per slot value, and updateInfo repeats that count from the stored deck. show fills
 * in art, faction and name text from the stored deck; every path ends in setSlotsImages, which
 * sizes each slot segment from the counts. isDragging is shared between the drag handlers and the
 * click handler so that a click arriving mid-drag does not select the deck.
 */
using System;
using obsaren.API;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using DG.Tweening;
using welvalin.util;

using UnityEngine.EventSystems;

public class DeckBlockView : MonoBehaviour, IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Callbacks copied from DeckActions in init; the click and drag ones are null-checked before
    /// use, while the copy and delete ones are called directly.
    /// </summary>
    private Action<DeckDataServer> OnClickDone;
    private Action<PointerEventData, DeckBlockView> OnDeckBeginDrag;
    private Action<PointerEventData, DeckBlockView> OnDeckDrag;
    private Action<PointerEventData, DeckBlockView> OnDeckEndDrag;
    private Action<DeckDataServer> OnCopyButton;
    private Action<int> OnDeleteButton;

    

    public Image background;
    public Image mainImage;
    public Text faction;
    public Text deckName;
    public GameObject cardsTextParent;
    public Text currentCards;
    public Text maxCards;
    [SerializeField] private GameObject slotBar;
    /// <summary>
    /// One LayoutElement per slot value, indexed like countCardSlots, so this array must hold no
    /// more than seven entries.
    /// </summary>
    [SerializeField] private LayoutElement[] slot;
    
    public bool isDragging = false;

    //avoid drag when double tap
    float lastClickTime;
    const float clickThreshold = 0.1f;
    
    Vector3 initPosition;
    
    private DeckDataServer deckData;
    /// <summary>
    /// The index is a card's slot value and the entry is how many copies in the deck have it; a
    /// card whose slot value falls outside 0 to 6 throws when counted.
    /// </summary>
    private int[] countCardSlots = new int[7]; // 0,1,2,3,4,5,6
    [SerializeField] private GameObject buttons;

    /// <summary>
    /// Bar width given to a single card: the bar's width divided by 60.
    /// </summary>
    private float slotBar1Percent;
    
    private int numberOfCards;
    private int numberOfSlots;

    private const string factionBgPath = "Factions/DeckBg/";
    private const string cardArtPathLeader = "Cards/ArtLeader/";

    //Load from data
    public void init(DeckActions actions, DeckDataServer deck)
    {
        gameObject.SetActive(true);
        deckData = deck;
        numberOfCards = 0;
        numberOfSlots = 0;
        // Counts restart from a fresh array so re-initialising a reused tile does not add to the
        // previous deck's totals.
        countCardSlots = new int[7];
        
        //Contar cuantas cartas de pd hay y calcular su coste
        for (int i = 0; i < deck.Cards.Count; i++)
        {
            int cardSlots = Singleton<UserDataController>.instance.cardsDDBB.GetCardDDBBStructure(deck.Cards[i].Id).Slots;
            // Each copy counts separately: an entry with Quantity 3 and Slots 2 adds 3 to
            // countCardSlots[2], 3 to numberOfCards and 6 to numberOfSlots.
            for (int j = 0; j < deck.Cards[i].Quantity; j++)
            {
                countCardSlots[cardSlots]++;
                numberOfCards++;
                numberOfSlots += cardSlots;
            }
        }

        name = "Deck " + deck.Name;
        OnClickDone = actions.OnClickDone;
        OnDeckBeginDrag = actions.OnDeckBeginDrag;
        OnDeckDrag = actions.OnDeckDrag;
        OnDeckEndDrag = actions.OnDeckEndDrag;
        OnCopyButton = actions.OnCopyButton;
        OnDeleteButton = actions.OnDeleteButton;
        
        // For example, a bar 300 units wide gives 5 units per card.
        slotBar1Percent = slotBar.GetComponent<RectTransform>().rect.width / 60f;  //maxPs = 60
        
        setSlotsImages();
        
    }

    /// <summary>
    /// Recounts from deckData using the same rules as init, refreshing the bar without re-copying
    /// the callbacks.
    /// </summary>
    public void updateInfo()
    {
        numberOfCards = 0;
        numberOfSlots = 0;
        
        //Contar cuantas cartas de pd hay y calcular su coste
        countCardSlots = new int[7];
        for (int i = 0; i < deckData.Cards.Count; i++)
        {
            int cardSlots = Singleton<UserDataController>.instance.cardsDDBB.GetCardDDBBStructure(deckData.Cards[i].Id).Slots;
            for (int j = 0; j < deckData.Cards[i].Quantity; j++)
            {
                countCardSlots[cardSlots]++;
                numberOfCards++;
                numberOfSlots += cardSlots;
            }
        }

        setSlotsImages();
    }
    
    public void show()
    {
        if (!deckData.Id.Equals(null))
        {
            setDeckBlock();   
        }
        gameObject.SetActive(true); 
    }

    public void hide()
    {
        gameObject.SetActive(false);
    }
    
    private void setDeckBlock()
    {
        Debug.Log("Background set: " + factionBgPath + deckData.FactionEnum);
        Debug.Log("Leader set: " + cardArtPathLeader + deckData.Hero);
        background.sprite = Resources.Load<Sprite>(factionBgPath + deckData.FactionEnum);
        mainImage.sprite = Resources.Load<Sprite>(cardArtPathLeader + deckData.Hero);
        faction.text = I2.Loc.ScriptLocalization.Get("Factions/" + deckData.FactionEnum);
        // The name is upper-cased with null treated as empty, then replaced by the localized
        // default deck name when empty.
        deckName.text = (deckData.Name ?? String.Empty).ToUpper();

        if (String.IsNullOrEmpty(deckData.Name))
        {
            deckName.text = I2.Loc.ScriptLocalization.Get("DeckCollection/DefaultDeck").ToUpper();
        }
        // Faction text falls back to a fixed, untranslated label when the deck has no faction
        // string.
        if (String.IsNullOrEmpty(deckData.FactionEnum)) 
        {
            faction.text = "NO FACTION";
        }
        
        setSlotsImages();
    }

    private void setSlotsImages()
    {
        for (int i = 0; i < slot.Length; i++)
        {
            // Segments with no cards are hidden; the others get a minimum width proportional to
            // their count, so 4 cards at 5 units per card give a segment 20 wide.
            if (countCardSlots[i] > 0)
            {
                slot[i].minWidth =  countCardSlots[i] * slotBar1Percent;
                slot[i].gameObject.SetActive(true);
            }
            else
            {
                slot[i].gameObject.SetActive(false);
            }
        }
    }

    public int getId()
    {
        return deckData.Id;
    }

    public void BtnCopy()
    {
        OnCopyButton(deckData);
        hideButtons();
    }

    public void BtnDelete()
    {
        OnDeleteButton(deckData.Id);
        hideButtons();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A click is ignored while isDragging is true.
        if (OnClickDone != null && !isDragging)
        {
            OnClickDone(deckData);
        } 
    }
    
    public void OnBeginDrag(PointerEventData eventData)
    {
        isDragging = true;
        if (OnDeckBeginDrag != null) OnDeckBeginDrag(eventData, this);
    }
    
    public void OnDrag(PointerEventData eventData)
    {
        if (OnDeckDrag != null) OnDeckDrag(eventData, this);
    }


    public void OnEndDrag(PointerEventData eventData)
    {
        // The end-drag callback runs while isDragging is still true; the flag is cleared only
        // afterwards.
        if (OnDeckEndDrag != null) OnDeckEndDrag(eventData, this);
        isDragging = false;
    }

    
    public void destroy()
    {
        // Destroy on a LayoutElement removes only that component; the tile's GameObject itself is
        // destroyed at the end of the method.
        for (int i = slot.Length - 1; i > -1; i--)
        {
            Destroy(slot[i]);
        }
        Array.Clear(slot, 0, slot.Length);
        Destroy(gameObject);
    }

    private void resetPosition()
    {
        // Zeroing both offsets makes the rect fill its anchor area exactly.
        this.gameObject.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        this.gameObject.GetComponent<RectTransform>().offsetMin = Vector2.zero;
    }

    public void showButtons()
    {
        // Slides the button panel to local x 105 in 0.1 s and, once it arrives, starts
        // hideButtons, so the buttons retreat on their own.
        buttons.transform.DOLocalMoveX(105f, 0.1f).OnComplete(hideButtons);
    }

    private void hideButtons()
    {
        // Moves the panel back to local x 320 over 0.1 s after a 3 s delay; BtnCopy and BtnDelete
        // also call this after firing their callbacks.
        buttons.transform.DOLocalMoveX(320f, 0.1f).SetDelay(3);
    }
}
