/*
 * Opens and closes its object with a DOTween tween chosen by tweenType: a scale to one or zero, or
 * a local move to a vector or to a single X or Y value. Opening kills running tweens on the
 * transform and activates the object before tweening; the stored callback runs when the tween
 * completes. Closing tweens to the close target, then runs its callback and deactivates the
 * object.
 */
using System;
using DG.Tweening;
using welvalin.util;
using UnityEngine;

namespace welvalin.ui
{
    using Action = System.Action;

    public class TweenedOpenCloseFX : MonoBehaviour, IOpenCloseEffects
    {
        public enum TweenType
        {
            Scale,
            MoveXYZ,
            MoveX,
            MoveY
        }

        [SerializeField]
        private TweenType tweenType;

        [SerializeField]
        private float openTime = 0.5f;
        [SerializeField]
        private float closeTime = 0.5f;

        [SerializeField]
        private Ease easeType = Ease.Linear;

        /// <summary>
        /// Single-axis target used by MoveX and MoveY; MoveXYZ uses onOpenMoveToVec instead, and
        /// the close fields follow the same split.
        /// </summary>
        [SerializeField]
        private float onOpenMoveTo;
        [SerializeField]
        private Vector3 onOpenMoveToVec;

        [SerializeField]
        private float onCloseMoveTo;
        [SerializeField]
        private Vector3 onCloseMoveToVec;

        private Action OnOpenFXFinished;
        private Action OnCloseFXFinished;

        public void DoOpenEffect(Action onOpenFXFinished)
        {
            OnOpenFXFinished = onOpenFXFinished;
            gameObject.transform.DOKill();
            this.gameObject.SetActive(true);

            switch (tweenType)
            {
                case TweenType.Scale:
                    // Scale opens toward Vector3.one from whatever scale the transform has, for
                    // example zero after a previous close.
                    gameObject.transform.DOScale(Vector3.one, openTime).SetEase(easeType).OnComplete(TriggerOpenFinishedEvent);
                    break;
                case TweenType.MoveXYZ:
                    gameObject.transform.DOLocalMove(onOpenMoveToVec, openTime).SetEase(easeType).OnComplete(TriggerOpenFinishedEvent);
                    break;
                case TweenType.MoveX:
                    gameObject.transform.DOLocalMoveX(onOpenMoveTo, openTime).SetEase(easeType).OnComplete(TriggerOpenFinishedEvent);
                    break;
                case TweenType.MoveY:
                    gameObject.transform.DOLocalMoveY(onOpenMoveTo, openTime).SetEase(easeType).OnComplete(TriggerOpenFinishedEvent);
                    break;
                // All four TweenType values have cases, so default is reached only by a value
                // outside the enum.
                default:
                    break;
            }
        }

        public void DoCloseEffect(Action onCloseFXFinished)
        {
            OnCloseFXFinished = onCloseFXFinished;

            switch (tweenType)
            {
                case TweenType.Scale:
                    gameObject.transform.DOScale(Vector3.zero, closeTime).SetEase(easeType).OnComplete(TriggerCloseFinishedEvent);
                    break;
                case TweenType.MoveXYZ:
                    gameObject.transform.DOLocalMove(onCloseMoveToVec, closeTime).SetEase(easeType).OnComplete(TriggerCloseFinishedEvent);
                    break;
                case TweenType.MoveX:
                    gameObject.transform.DOLocalMoveX(onCloseMoveTo, closeTime).SetEase(easeType).OnComplete(TriggerCloseFinishedEvent);
                    break;
                case TweenType.MoveY:
                    gameObject.transform.DOLocalMoveY(onCloseMoveTo, closeTime).SetEase(easeType).OnComplete(TriggerCloseFinishedEvent);
                    break;
                default:
                    break;
            }
        }

        public void TriggerOpenFinishedEvent()
        {
            if (OnOpenFXFinished != null)
                OnOpenFXFinished();

            // Cleared after running, so the callback fires at most once; these handlers are public
            // and can also be invoked directly.
            OnOpenFXFinished = null;
        }

        public void TriggerCloseFinishedEvent()
        {
            if (OnCloseFXFinished != null)
                OnCloseFXFinished();

            // Deactivation comes after the callback, so the callback still sees the object active.
            this.gameObject.SetActive(false);

            OnCloseFXFinished = null;
        }
    }
}
