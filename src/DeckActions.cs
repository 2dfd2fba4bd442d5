/*
 * Bundles the callbacks a deck block raises: a click, the three drag phases, a copy and a delete.
 * The constructor copies each argument into its matching field, so a null argument leaves that
 * callback null.
 */
using System;
using UnityEngine;
using obsaren.API;

public struct DeckActions
{
    public Action<DeckDataServer> OnClickDone;
    public Action<UnityEngine.EventSystems.PointerEventData, DeckBlockView> OnDeckBeginDrag;
    public Action<UnityEngine.EventSystems.PointerEventData, DeckBlockView> OnDeckDrag;
    public Action<UnityEngine.EventSystems.PointerEventData, DeckBlockView> OnDeckEndDrag;
    public Action<DeckDataServer> OnCopyButton;
    /// <summary>
    /// Delete passes an int, while click and copy pass the whole DeckDataServer.
    /// </summary>
    public Action<int> OnDeleteButton;

    public DeckActions(Action<DeckDataServer> _OnClickDone, Action<UnityEngine.EventSystems.PointerEventData, DeckBlockView> _OnDeckBeginDrag, Action<UnityEngine.EventSystems.PointerEventData, DeckBlockView> _OnDeckDrag, Action<UnityEngine.EventSystems.PointerEventData, DeckBlockView> _OnDeckEndDrag, Action<DeckDataServer> _OnCopyButton, Action<int> _OnDeleteButton)
    {
        this.OnClickDone = _OnClickDone;
        this.OnDeckBeginDrag = _OnDeckBeginDrag;
        this.OnDeckDrag = _OnDeckDrag;
        this.OnDeckEndDrag = _OnDeckEndDrag;
        this.OnCopyButton = _OnCopyButton;
        this.OnDeleteButton = _OnDeleteButton;
    }
}
