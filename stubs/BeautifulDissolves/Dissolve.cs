// Stand-in for Beautiful Dissolves (BeautifulDissolves.Dissolve): nothing is drawn; a trigger fires OnDissolveStart now and OnDissolveFinish after its duration.
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace BeautifulDissolves
{
    public class Dissolve : MonoBehaviour
    {
        const float DefaultDuration = 1f;

        public AnimationCurve dissolveCurve;
        public UnityEvent OnDissolveStart = new UnityEvent();
        public UnityEvent OnDissolveFinish = new UnityEvent();

        int runs; // a new trigger supersedes the one still running

        public void TriggerDissolve() { Run(DefaultDuration); }
        public void TriggerDissolve(float duration, float amount, float speed) { Run(duration); }
        public void TriggerReverseDissolve() { Run(DefaultDuration); }
        public void TriggerReverseDissolve(float duration, float amount, float speed) { Run(duration); }

        void Run(float duration)
        {
            int run = ++runs;
            OnDissolveStart.Invoke();
            // As in Unity, an inactive object runs no coroutine, so its finish never comes.
            if (gameObject.activeInHierarchy)
                StartCoroutine(FinishAfter(duration, run));
        }

        IEnumerator FinishAfter(float duration, int run)
        {
            yield return new WaitForSeconds(duration);
            if (run == runs)
                OnDissolveFinish.Invoke();
        }
    }
}
