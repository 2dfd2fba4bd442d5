/*
 * Shows one card as a row in a Unity UI list (frame, art, name, power and slot cost) and passes
 * pointer and drag events on to callbacks. init must run first: it copies the handlers from a
 * LittleCardActions, caches the RectTransform and the ancestor three levels up, and records the
 * art's original vertical offsets. changeCardData or show then draws the card through setRowCard,
 * which rebuilds the visuals only when the card id differs from the one last drawn. The view does
 * no dragging itself; each callback gets the event data and this instance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using obsaren.game;

public class LittleCardView : MonoBehaviour,
    IPointerDownHandler, IPointerUpHandler,
    IBeginDragHandler, IDragHandler, IEndDragHandler {

    [SerializeField]
    private Transform onTop;

    /// <summary>
    /// These handlers stay null until init runs. The event methods below invoke them without a
    /// check, so a pointer or drag event before init throws NullReferenceException.
    /// </summary>
    Action<CardsDDBBDataStructure, LittleCardView> OnLittleCardPointerDown;
    Action<LittleCardView> OnLittleCardPointerUp;
    Action<PointerEventData , LittleCardView> OnLittleCardBeginDrag;
    Action<PointerEventData, LittleCardView> OnLittleCardDrag;
    Action<PointerEventData, LittleCardView> OnLittleCardEndDrag;
    Action<CardsDDBBDataStructure, int> OnLittleCardDroppedOnCollection;
    public Transform parentAtDragBegin;

    CardsDDBBDataStructure cardData;

    const string assetsPath = "Collection/";

    public bool isDragging = false;

    [SerializeField]
    private Transform scrolViewRowParent;

    public int siblingIndex;
    public Vector2 initPosition;
    public float initDragTime;
    public float lastClickTime;
    public bool draggable = true;

    public Vector2 pointerPosition;
    float initOffsetMaxY;
    float initOffsetMinY;

    [SerializeField]
    Image cardBackground;

    [SerializeField]
    Image cardArtImage;

    [SerializeField]
    Image cardSpell;

    [SerializeField]
    Text cardName;

    [SerializeField]
    Text cardPower;

    [SerializeField]
    Text cardSlotCost;

    [SerializeField]
    GameObject cardSelected;

	[SerializeField]
	ParticleSystem placeCardParticles;

	RectTransform thisObjRectTransform;

    /// <summary>
    /// Id of the card last drawn. setRowCard does nothing when cardData.Id equals it, so giving
    /// this view the same card again keeps its current visuals, even if other fields changed.
    /// </summary>
    string lastCardId = string.Empty;

    public int layoutIndex;
    public int index;

    public void init(LittleCardActions actions, Transform _OnTop)
    {
        thisObjRectTransform = this.GetComponent<RectTransform>();
        parentAtDragBegin = transform.parent;
        OnLittleCardPointerDown = actions.OnLittleCardPointerDown;
        OnLittleCardPointerUp = actions.OnLittleCardPointerUp;
        OnLittleCardBeginDrag = actions.OnLittleCardBeginDrag;
        OnLittleCardDrag = actions.OnLittleCardDrag;
        OnLittleCardEndDrag = actions.OnLittleCardEndDrag;
        OnLittleCardDroppedOnCollection = actions.OnLittleCardDroppedOnCollection;
        initPosition = transform.position;
        // Needs at least three ancestors. If any level is missing, transform.parent is null at
        // that step and this line throws.
        scrolViewRowParent = transform.parent.parent.parent;
        onTop = _OnTop;
        draggable = true;
        // Captured once so that setRowCard can put the art back at these offsets before shifting
        // it for each new card.
        initOffsetMaxY = cardArtImage.rectTransform.offsetMax.y;
        initOffsetMinY = cardArtImage.rectTransform.offsetMin.y;
    }

    public void changeCardData(CardsDDBBDataStructure _cardData, int _layoutIndex, int _index) {
        this.layoutIndex = _layoutIndex;
        this.index = _index;
        cardData = _cardData;

        // cardData must be non-null here, because setRowCard reads its Id first.
        setRowCard();
    }

    public void changeParentIndex(int _layoutIndex) {
        this.layoutIndex = _layoutIndex;
    }

    public CardsDDBBDataStructure getCardData() {
        return cardData;
    }

    public void setDraggable(bool value) {
        draggable = value;
    }

    public void setParticlesOn() {
        placeCardParticles.Play();
    }

    public void setParticlesOff() {
        placeCardParticles.Stop();
    }

    void setRowCard() {
        if(lastCardId != cardData.Id) {
            lastCardId = cardData.Id;
            // A player card gets the unit frame and shows its power. Any other card gets the magic
            // frame, with power hidden and the spell icon shown.
            if (cardData.isPlayer()) {
                cardBackground.sprite = Resources.Load<Sprite>(assetsPath + "frameCardList_Unit");
                cardPower.text = cardData.Pow.ToString();
                cardPower.gameObject.SetActive(true);
                cardSpell.gameObject.SetActive(false);
            } else {
                cardBackground.sprite = Resources.Load<Sprite>(assetsPath + "frameCardList_Magic");
                cardPower.gameObject.SetActive(false);
                cardSpell.gameObject.SetActive(true);
            }

            // Resources.Load returns null when no sprite exists at this path, and the Image is
            // then left with no sprite.
            cardArtImage.sprite = Resources.Load<Sprite>(GameConstants.CardsPath + cardData.Id);
            cardArtImage.transform.localScale = new Vector3(1f, 3f, 1f);
            // Restores the original offsets first, so the art is moved from its initial y on each id change.
            // With ImgVerticalFocus 10 it rises 20 units.
            cardArtImage.rectTransform.offsetMax = new Vector2(cardArtImage.rectTransform.offsetMax.x, initOffsetMaxY);
            cardArtImage.rectTransform.offsetMin = new Vector2(cardArtImage.rectTransform.offsetMin.x, initOffsetMinY);
            cardArtImage.rectTransform.localPosition = new Vector3(cardArtImage.rectTransform.localPosition.x, cardArtImage.rectTransform.localPosition.y + (cardData.ImgVerticalFocus * 2), cardArtImage.rectTransform.localPosition.z);

            string calculatedCardName = I2.Loc.ScriptLocalization.Get("Cards/" + cardData.Id);
            // A name longer than 18 characters keeps its first 15 and gets "..." added, so a
            // 20-character name shows as 18 characters. A name of exactly 18 characters stays
            // whole.
            if (calculatedCardName.Length > 18) {
                calculatedCardName = calculatedCardName.Remove(15);
                calculatedCardName += "...";
            }
            cardName.text = calculatedCardName.ToUpper();

            cardSlotCost.text = cardData.Slots.ToString();
       }
    }

    public void show() {
        setRowCard();
        // Alpha is zeroed before the object is activated, so the card never appears at full
        // opacity before the 0.4 second DOTween fade to 1.
        this.gameObject.GetComponent<CanvasGroup>().alpha = 0;
        this.gameObject.SetActive(true);
        this.gameObject.GetComponent<CanvasGroup>().DOFade(1f, 0.4f);
    }

    public void setSelected() {
        cardSelected.SetActive(true);
    }

    public void setUnselected() {
        cardSelected.SetActive(false);
    }

    public void hide() {
        this.gameObject.SetActive(false);
    }

    public void OnBeginDrag(PointerEventData eventData) {
        // The view only reports the drag. The receiving callback decides the card's movement and
        // any reparenting.
        OnLittleCardBeginDrag(eventData, this);
    }

    public void OnDrag(PointerEventData eventData) {
        OnLittleCardDrag(eventData, this);
    }

    public void OnEndDrag(PointerEventData eventData) {
        OnLittleCardEndDrag(eventData, this);
    }

    public void OnPointerDown(PointerEventData eventData) {
        OnLittleCardPointerDown(cardData, this);
    }   

    public void OnPointerUp(PointerEventData eventData) {
        OnLittleCardPointerUp(this);
    }

    /// <summary>
    /// Makes the card fill its parent: anchors at the parent's corners, zero offsets and unit
    /// scale. Position and size then come entirely from the current parent rect.
    /// </summary>
    public void resetPosition()
    {
        thisObjRectTransform.localScale = Vector3.one;
        thisObjRectTransform.offsetMax = Vector2.zero;
        thisObjRectTransform.offsetMin = Vector2.zero;
        thisObjRectTransform.anchorMin = Vector2.zero;
        thisObjRectTransform.anchorMax = Vector2.one;
    }
}
