/*
 * Forwards drag events on a pack to the pack opening screen. On begin drag, it first records this
 * pack's expansion and then starts a 0.1 second timer before calling OnPackDragBegin. Drag and end
 * drag are forwarded immediately. Start logs an error when no expansion is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using welvalin.core;

public class IPackDrag: MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public PackOpenScreen PackOpenManager;
    public E_GameExpansions packExpa;

    void Start()
    {
        if(packExpa == E_GameExpansions.NONE)
        {
            Debug.LogError("PLEASE ASSIGN EXPANSION TO DRAGGABLE PACKS IN PACK OPEN SCREEN");
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        PackOpenManager.OnPackDragging(eventData);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        PackOpenManager.SetCurrentPackExpansion(packExpa);
        
        // The instance is passed as the timer's context and read back through cacheaction.context
        // inside the callback.
        Core.instance.timer.StartTimer(0.1f, this, (cacheaction) => {

            (cacheaction.context as IPackDrag).PackOpenManager.OnPackDragBegin(eventData);
        });
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        PackOpenManager.OnPackDragEnd(eventData);
    }
}
