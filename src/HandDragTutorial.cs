/*
 * Animates a tutorial hand on a looping drag between two local positions set beforehand, and
 * clears those positions when the object is disabled, so SetDragPositions must be called again
 * before each enable.
 */
using UnityEngine;
using DG.Tweening;

public class HandDragTutorial : MonoBehaviour
{
    Vector3 initDragPosition = Vector3.zero;
    Vector3 finalDragPosition = Vector3.zero;
    public float dragTime = 2f;

    public void SetDragPositions(Vector3 initPos, Vector3 finalPos)
    {
        initDragPosition = initPos;
        finalDragPosition = finalPos;
    }

    void OnEnable()
    {
        // A zero vector means no start was set, so the hand stays where it is.
        if(initDragPosition != Vector3.zero){
            transform.localPosition = initDragPosition;
        }

        // Equal start and end points would give no visible motion, so no tween is started.
        if(finalDragPosition != initDragPosition){
            DG.Tweening.ShortcutExtensions.DOLocalMove(base.transform, finalDragPosition, dragTime, false).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutExpo);
        }
    }

    void OnDisable()
    {
        // Clearing both points and killing the tween means a later enable with no new positions
        // neither moves nor animates the hand.
        initDragPosition = Vector3.zero;
        finalDragPosition = Vector3.zero;
        base.transform.DOKill(false);
    }
}
