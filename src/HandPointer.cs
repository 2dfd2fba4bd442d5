/*
 * Animates a tutorial hand pointer. The SIMPLE type rocks between 0 and -22 degrees around z in a
 * 0.5 s yoyo loop. The DRAG type moves from the start to the end position over 2 s and restarts.
 * Animations start in OnEnable and are killed in OnDisable, so SetDragPositions only takes effect
 * on the next enable. SetDragIconType shows one of the two icon children.
 */
using UnityEngine;
using DG.Tweening;

public class HandPointer : MonoBehaviour
{
    public GameObject SlotIconType;
    public GameObject CardIconType;
    
    public EHandType       HandType;
    public EDragIconType   DragIconType;

    private Vector3 initRotation = new Vector3(0f, 0f, 0f);
    private Vector3 finalRotation = new Vector3(0f, 0f, -22f);

    /// <summary>
    /// Both default to zero, so a DRAG hand stays still until positions are set.
    /// </summary>
    private Vector3 initDragPosition = Vector3.zero;
    private Vector3 finalDragPosition = Vector3.zero;

    private float rotationTime = 0.5f;
    private float dragTime = 2.0f;

    public enum EHandType
    {
        SIMPLE,
        DRAG
    }

    public enum EDragIconType
    {
        SLOT,
        CARD
    }

    private void OnEnable()
    {
        if (HandType == EHandType.SIMPLE)
        {

            transform.localRotation = Quaternion.Euler(initRotation);
            transform.DOLocalRotate(finalRotation, rotationTime, RotateMode.Fast).SetEase(Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo);
        }
        else if (HandType == EHandType.DRAG)
        {
            transform.localPosition = initDragPosition;
            transform.DOLocalMove(finalDragPosition, dragTime, false).SetEase(Ease.InOutExpo).SetLoops(-1, LoopType.Restart);
        }
    }

    private void OnDisable()
    {
        // Stops the infinite loops. SIMPLE is returned to its start rotation, while DRAG is
        // repositioned in OnEnable instead.
        transform.DOKill();
        if (HandType == EHandType.SIMPLE)
        {
            transform.localRotation = Quaternion.Euler(initRotation);
        }
        else if (HandType == EHandType.DRAG)
        {
        }
    }

    public void SetDragIconType(EDragIconType type)
    {
        // Only the argument decides which icon shows; each case turns one icon on and the other
        // off.
        switch (type)
        {
            case EDragIconType.SLOT:
                SlotIconType.SetActive(true);
                CardIconType.SetActive(false);
                break;
            case EDragIconType.CARD:
                SlotIconType.SetActive(false);
                CardIconType.SetActive(true);
                break;
        }

    }

    public void SetDragPositions(Vector3 initPos, Vector3 finalPos)
    {
        initDragPosition = initPos;
        finalDragPosition = finalPos;
    }
}
