/*
 * Groups the callbacks a small card view raises. These are a pointer down with the card data, a
 * pointer up, the three drag phases, and a drop onto the collection. The constructor copies each
 * argument into its field in the same order.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using obsaren.game;
using System;

public struct LittleCardActions
{
    public Action<CardsDDBBDataStructure, LittleCardView> OnLittleCardPointerDown;
    public Action<LittleCardView> OnLittleCardPointerUp;
    public Action<PointerEventData, LittleCardView> OnLittleCardBeginDrag;
    public Action<PointerEventData, LittleCardView> OnLittleCardDrag;
    public Action<PointerEventData, LittleCardView> OnLittleCardEndDrag;
    /// <summary>
    /// Unlike the other callbacks, this one carries no view, only the card data and an int.
    /// </summary>
    public Action<CardsDDBBDataStructure, int> OnLittleCardDroppedOnCollection;


    public LittleCardActions(Action<CardsDDBBDataStructure, LittleCardView> _OnPointerDown, Action<LittleCardView> _OnPointerUp, Action<PointerEventData, LittleCardView> _OnBeginDrag, Action<PointerEventData, LittleCardView> _OnDrag, Action<PointerEventData, LittleCardView> _OnEndDrag, Action<CardsDDBBDataStructure, int> _OnLittleCardDroppedOnCollection)
    {
        this.OnLittleCardPointerDown = _OnPointerDown;
        this.OnLittleCardPointerUp = _OnPointerUp;
        this.OnLittleCardBeginDrag = _OnBeginDrag;
        this.OnLittleCardDrag = _OnDrag;
        this.OnLittleCardEndDrag = _OnEndDrag;
        this.OnLittleCardDroppedOnCollection = _OnLittleCardDroppedOnCollection;
    }
}
