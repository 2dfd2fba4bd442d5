/*
 * A grid card is set up in two steps. init stores the gesture callbacks, the card's parent and its
 * world position, and changeCardData fills art, name, power and slot cost from one card record.
 * Ownership toggles an overlay and decides Draggable, while the new mark and rarity particles are
 * switched on their own. The pointer handlers do no work themselves and only pass events to the
 * stored callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using obsaren.game;

/// <summary>
/// Collection grid card that shows one card, whether the user owns it and whether it is new, and
/// forwards its tap and drag gestures to the callbacks passed to init.
/// </summary>
public class BigCardView : MonoBehaviour,
    IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {

    [SerializeField]
    private Transform onTop;

    Action<CardsDDBBDataStructure> OnBigCardClicked;
    Action<PointerEventData, BigCardView> OnBigCardBeginDrag;
    Action<PointerEventData, BigCardView> OnBigCardDrag;
    Action<PointerEventData, BigCardView> OnBigCardEndDrag;
    public Transform parentAtDragBegin;

    CardsDDBBDataStructure cardData;

    public Vector3 initPosition;
    public Vector3 pointerPosition;

    [SerializeField]
    Image cardArtImage;
    [SerializeField]
    Text cardName;
    [SerializeField]
    Text cardPower;
    [SerializeField]
    Text cardSlotCost;
    [SerializeField]
    GameObject newCardMark;
    [SerializeField]
    GameObject dontHaveOverlay;
    [SerializeField]
    ParticleSystem rarityFX;

    bool userHasCard;

    /// <summary>
    /// Must run before any tap or drag, since the handlers invoke these delegates directly.
    /// </summary>
    public void init(BigCardActions actions, Transform _OnTop)
    {
        // Recorded once at init; nothing in this class updates it later.
        parentAtDragBegin = transform.parent;
        OnBigCardClicked = actions.OnBigCardClicked;
        OnBigCardBeginDrag = actions.OnBigCardBeginDrag;
        OnBigCardDrag = actions.OnBigCardDrag;
        OnBigCardEndDrag = actions.OnBigCardEndDrag;
        // The position resetPosition restores, together with unit scale.
        initPosition = transform.position;
        onTop = _OnTop;
    }

    public void changeCardData(CardsDDBBDataStructure _cardData)
    {
        cardData = _cardData;
        // The art is loaded by card id under GameConstants.CardsPath; if no sprite is found,
        // Resources.Load gives null and the image is left without a sprite.
        cardArtImage.sprite = Resources.Load<Sprite>(GameConstants.CardsPath + cardData.Id);
        cardName.text = I2.Loc.ScriptLocalization.Get("Cards/" + cardData.Id);
        cardPower.text = cardData.Pow.ToString();
        // Power text is set for every card but shown only when isPlayer is true.
        cardPower.gameObject.SetActive(cardData.isPlayer());
        cardSlotCost.text = cardData.Slots.ToString();
    }

    public CardsDDBBDataStructure getCardData()
    {
        return cardData;
    }

    public void setUserHave()
    {
        userHasCard = true;
        dontHaveOverlay.SetActive(false);
    }

    public void setUserDontHave()
    {
        userHasCard = false;
        dontHaveOverlay.SetActive(true);
    }

    /// <summary>
    /// Only cards the user owns can be dragged into a deck.
    /// </summary>
    public bool Draggable()
    {
        return userHasCard;
    }

    public void setNewCard()
    {
        newCardMark.SetActive(true);
    }

    public void SetDefaultCard()
    {
        newCardMark.SetActive(false);
    }

    public void ShowCardRarityFX()
    {
        rarityFX.Play();
    }

    public void hideAllRarityFX()
    {
        rarityFX.Stop();
    }

    public void show()
    {
        // Alpha is zeroed before activating so the card starts invisible, then fades to full over
        // 0.4 seconds; this needs a CanvasGroup on the object.
        this.gameObject.GetComponent<CanvasGroup>().alpha = 0;
        this.gameObject.SetActive(true);
        this.gameObject.GetComponent<CanvasGroup>().DOFade(1f, 0.4f);
    }

    public void hide()
    {
        this.gameObject.SetActive(false);
    }

    public void resetPosition()
    {
        transform.localScale = Vector3.one;
        transform.position = initPosition;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnBigCardClicked(cardData);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // The drag handlers pass the view as well, so the callback knows which card moved.
        // Draggable is not checked here.
        OnBigCardBeginDrag(eventData, this);
    }

    public void OnDrag(PointerEventData eventData)
    {
        OnBigCardDrag(eventData, this);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        OnBigCardEndDrag(eventData, this);
    }
}
