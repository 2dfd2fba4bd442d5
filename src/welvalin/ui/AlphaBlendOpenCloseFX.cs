/*
 * Fades a CanvasGroup's alpha to open or close a UI element, with an optional delay before the
 * fade. Open and close stop any running fade and pending delay timer, store the caller's callback,
 * set a starting alpha of 0 or 1, then fade at once or start a core timer that later calls
 * DoFadeIn or DoFadeOut. The coroutine reads _timeStartedLerping, so that field is set just before
 * each fade starts. The callback runs when the fade ends, before a fade to zero turns off input
 * and deactivates the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.ui
{   
    using Action = System.Action;

    public class AlphaBlendOpenCloseFX : MonoBehaviour, IOpenCloseEffects
    {
        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private float fadeInTime = 1f;
        [SerializeField]
        private float fadeOutTime = 1f;

        [SerializeField]
        private float delayTime;



        /// <summary>
        /// Inspector values captured in Awake, which SetFadeTimes restores when it is passed 0.
        /// </summary>
        private float _initialFadeInTime = 1f;
        private float _initialfadeOutTime = 1f;
        private float _initialdelayTime;
        /// <summary>
        /// Id of the pending delay timer; open and close stop it so an earlier delay cannot start a
        /// fade after a newer request.
        /// </summary>
        private UInt32 _delayTimerId;


        private float _timeStartedLerping;

        private Action onAlphaFinished;

        private void Awake()
        {
            _initialdelayTime = delayTime;
            _initialFadeInTime = fadeInTime;
            _initialfadeOutTime = fadeOutTime;
        }

        public void SetAlpha(float alpha)
        {
            canvasGroup.alpha = alpha;
        }

        /// <summary>
        /// A 0 argument restores the Awake value rather than meaning no time; for example
        /// SetFadeTimes(0, 0.3f, 0) restores the original fade-in and delay and sets fade-out to
        /// 0.3.
        /// </summary>
        public void SetFadeTimes(float fadeIn, float fadeOut, float delay)
        {
            fadeInTime = fadeIn == 0 ? _initialFadeInTime : fadeIn;
            fadeOutTime = fadeOut == 0 ? _initialfadeOutTime : fadeOut;

            delayTime = delay == 0 ? _initialdelayTime : delay;
        }

        public void DoOpenEffect(Action onOpenFXFinished)
        {
            StopAllCoroutines();
            welvalin.core.Core.instance.timer.StopTimerWithID(_delayTimerId);
            onAlphaFinished = onOpenFXFinished;

            canvasGroup.gameObject.SetActive(true);
            canvasGroup.blocksRaycasts = true;
            canvasGroup.interactable = true;

            canvasGroup.alpha = 0;

            if(delayTime != 0)
            {
                // The timer gets this as its context and the lambda casts it back, so the delayed
                // call reaches this instance's DoFadeIn.
                _delayTimerId = welvalin.core.Core.instance.timer.StartTimerId(delayTime, true, this, (cacheAction) => (cacheAction.context as AlphaBlendOpenCloseFX).DoFadeIn() );
            }
            else
            {
                _timeStartedLerping = Time.time;
                StartCoroutine(_DoFadeRoutine(canvasGroup, 1f, fadeInTime));
            }
        }

        public void DoCloseEffect(Action onCloseFXFinished)
        {
            // When the object is already inactive there is nothing to fade, so input is turned off
            // and the callback runs at once, leaving onAlphaFinished unchanged.
            if (!canvasGroup.gameObject.activeInHierarchy)
            {
                canvasGroup.blocksRaycasts = false;
                canvasGroup.interactable = false;
                if (onCloseFXFinished != null) onCloseFXFinished();
                return;
            }
                

            StopAllCoroutines();
            welvalin.core.Core.instance.timer.StopTimerWithID(_delayTimerId);
            onAlphaFinished = onCloseFXFinished;

            canvasGroup.alpha = 1;

            if(delayTime != 0)
            {
                _delayTimerId = welvalin.core.Core.instance.timer.StartTimerId(delayTime, true, this, (cacheAction) => (cacheAction.context as AlphaBlendOpenCloseFX).DoFadeOut());
            }
            else
            {
                _timeStartedLerping = Time.time;
                StartCoroutine(_DoFadeRoutine(canvasGroup, 0, fadeOutTime));
            }
            
        }

        private void DoFadeIn()
        {
            _timeStartedLerping = Time.time;
            StartCoroutine(_DoFadeRoutine(canvasGroup, 1f, fadeInTime));
        }

        private void DoFadeOut()
        {
            _timeStartedLerping = Time.time;
            StartCoroutine(_DoFadeRoutine(canvasGroup, 0, fadeOutTime));
        }

        private IEnumerator _DoFadeRoutine(CanvasGroup canvasGroup, float to, float time)
        {
            var from = canvasGroup.alpha;

            var timeSinceStarted = 0f;
            var percentageComplete = 0f;

            while (percentageComplete < 1f)
            {
                timeSinceStarted = Time.time - _timeStartedLerping;
                // Progress is elapsed time over duration: with time 2 and 0.5 seconds elapsed,
                // progress is 0.25 and a fade from 0 to 1 gives alpha 0.25. Mathf.Lerp clamps
                // progress above 1, and the loop ends once progress reaches 1.
                percentageComplete = timeSinceStarted / time;

                canvasGroup.alpha = Mathf.Lerp(from, to, percentageComplete);
                yield return null;
            }

            canvasGroup.alpha = to;

            if (onAlphaFinished != null) onAlphaFinished();

            if (to <= 0)
            {
                canvasGroup.blocksRaycasts = false;
                canvasGroup.interactable = false;
                canvasGroup.gameObject.SetActive(false);
            }      

            yield return null;
        }
    }
}
