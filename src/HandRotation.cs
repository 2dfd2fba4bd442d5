/*
 * Rocks a hand back and forth around a given Z angle while enabled. setInitialzRotation must run
 * before enabling, because OnEnable uses the angles it computes; disabling stops the tween and
 * restores the base angle.
 */
using UnityEngine;
using DG.Tweening;
public class HandRotation : MonoBehaviour
{
    float ZinitRotation;
    Vector3 initRotation = Vector3.zero;
    Vector3 fromRotation = Vector3.zero;
    Vector3 toRotation = Vector3.zero;
    Vector3 FromRotation = Vector3.zero;
    float rotationTime = 0.5f;

    public void setInitialzRotation(float Zrot)
    {
        ZinitRotation = Zrot;
        // With Zrot 30 the hand starts at 20, swings to 40 and back, and returns to 30 on disable.
        initRotation = new Vector3(transform.localRotation.eulerAngles.x, transform.localRotation.eulerAngles.y, ZinitRotation);
        fromRotation = new Vector3(transform.localRotation.eulerAngles.x, transform.localRotation.eulerAngles.y, ZinitRotation - 10);
        // Unlike the two angles above, X and Y here are 0 rather than the current X and Y angles.
        toRotation = new Vector3(0, 0, ZinitRotation + 10);
    }

    void OnEnable()
    {
        transform.localRotation = Quaternion.Euler(fromRotation);
        // Loops -1 with Yoyo repeats forever until OnDisable kills it.
        DG.Tweening.ShortcutExtensions.DOLocalRotate(base.transform, toRotation, rotationTime, RotateMode.Fast).SetEase(Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo);
    }

    void OnDisable()
    {
        ZinitRotation = 0;
        transform.DOKill();
        transform.localRotation = Quaternion.Euler(initRotation);
    }
}
