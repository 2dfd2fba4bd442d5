// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal int depth;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go?.transform; } }

        internal override string GetName() { return go is null ? base.GetName() : go.name; }
        internal override void SetName(string value) { if (go is null) base.SetName(value); else go.name = value; }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                if (this is MonoBehaviour mb && !(go is null))
                    World.RefreshBehaviour(mb);
            }
        }

        internal void SetEnabledQuietly(bool value) { isEnabled = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return World.StartCoroutine(this, routine, null);
        }

        // Starts the IEnumerator method of that name (any access), with value as its one argument if it takes one.
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo m = Messages.FindMethod(GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
            return World.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
        }

        public void StopCoroutine(string methodName) { World.StopCoroutines(this, methodName, null); }
        public void StopCoroutine(IEnumerator routine) { World.StopCoroutines(this, null, routine); }
        public void StopAllCoroutines() { World.StopCoroutines(this, null, null); }

        // Calls the method of that name after time seconds of game time.
        public void Invoke(string methodName, float time) { World.AddInvoke(this, methodName, time); }
    }

    // What StartCoroutine returns; yielding it waits until that coroutine ends.
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal object waitFor;
        internal float resumeAt;
        internal int frame;
        internal bool done;
        internal Coroutine waiter;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    // A yield instruction that holds its coroutine while keepWaiting is true.
    public abstract class CustomYieldInstruction
    {
        /// <summary>
        /// Unlike Unity's class, this one does not implement IEnumerator, so it cannot be iterated
        /// itself.
        /// </summary>
        public abstract bool keepWaiting { get; }
    }
}
