/*
 * A value type carrying five delegates for a BigCardView, whose init copies the click delegate and
 * the three drag delegates. The click and deck-drop delegates take only the card's data. The drag
 * delegates also get the pointer event and the view itself.
 */
using System;
using UnityEngine.EventSystems;
using obsaren.game;

/// <summary>
/// Bundles the callbacks a big collection card raises when tapped, dragged or dropped on the deck.
/// </summary>
public struct BigCardActions
{
    public Action<CardsDDBBDataStructure> OnBigCardClicked;
    public Action<PointerEventData, BigCardView> OnBigCardBeginDrag;
    public Action<PointerEventData, BigCardView> OnBigCardDrag;
    public Action<PointerEventData, BigCardView> OnBigCardEndDrag;
    public Action<CardsDDBBDataStructure> OnBigCardDroppedOnDeck;

    /// <summary>
    /// Each argument goes, in order, to the field of the same role.
    /// </summary>
    public BigCardActions(Action<CardsDDBBDataStructure> _OnClicked, Action<PointerEventData, BigCardView> _OnBeginDrag, Action<PointerEventData, BigCardView> _OnDrag, Action<PointerEventData, BigCardView> _OnEndDrag, Action<CardsDDBBDataStructure> _OnBigCardDroppedOnDeck)
    {
        this.OnBigCardClicked = _OnClicked;
        this.OnBigCardBeginDrag = _OnBeginDrag;
        this.OnBigCardDrag = _OnDrag;
        this.OnBigCardEndDrag = _OnEndDrag;
        this.OnBigCardDroppedOnDeck = _OnBigCardDroppedOnDeck;
    }
}
