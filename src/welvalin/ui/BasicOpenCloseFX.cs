/*
 * Opens or closes its object instantly by activating or deactivating it, with no animation, and
 * calls the given callback synchronously before returning.
 */
using System;
using UnityEngine;

namespace welvalin.ui
{
    using Action = System.Action;

    [Serializable]
    public class BasicOpenCloseFX : MonoBehaviour, IOpenCloseEffects
    {

        private Action OnOpenFXFinished;
        private Action OnCloseFXFinished;

        /// <summary>
        /// Filled with this object on the first open or close; it is protected, so a subclass may
        /// set it to another object beforehand.
        /// </summary>
        protected GameObject go;

        public virtual void DoOpenEffect(Action onOpenFXFinished)
        {
            if (go == null)
            {
                go = this.gameObject;
            }

            OnOpenFXFinished = onOpenFXFinished;
            go.SetActive(true);

            TriggerOpenFinishedEvent();
        }

        public virtual void DoCloseEffect(Action onCloseFXFinished)
        {
            if (go == null)
            {
                go = this.gameObject;
            }

            OnCloseFXFinished = onCloseFXFinished;
            go.SetActive(false);

            TriggerCloseFinishedEvent();
        }

        private void TriggerOpenFinishedEvent()
        {
            if (OnOpenFXFinished != null)
                OnOpenFXFinished();

            // Each callback is cleared after it runs, so a stored callback fires at most once.
            OnOpenFXFinished = null;
        }

        private void TriggerCloseFinishedEvent()
        {
            if (OnCloseFXFinished != null)
                OnCloseFXFinished();

            OnCloseFXFinished = null;
        }
    }
}
