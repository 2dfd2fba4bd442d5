using UnityEngine;

namespace welvalin
{
    /// <summary>
    /// One step of a scene's boot list: DoStart does the work and calls Complete when it is done.
    /// </summary>
    [System.Serializable]
    public abstract class Action : Object
    {
        private System.Action<Action> onCompleted;

        public Action()
        {
        }

        public void Start(System.Action<Action> onActionCompleted)
        {
            onCompleted = onActionCompleted;
            DoStart();
        }

        protected virtual void DoStart()
        {
            Complete();
        }

        protected void Complete()
        {
            System.Action<Action> callback = onCompleted;
            onCompleted = null;
            if (callback != null)
                callback(this);
        }
    }
}
