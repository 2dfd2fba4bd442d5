/*
 * Reads a JSON list of type names from a Resources text asset and creates one Action per name by
 * reflection. It then runs the actions strictly in order: each action's completion callback starts
 * the next one, and the optional onTasksDone fires after the last. An action that never calls
 * Complete stops the chain there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace welvalin
{
    /// <summary>
    /// Runs the actions named in a list file from Resources one after another, then calls back.
    /// </summary>
    public class ActionsController
    {
        [System.Serializable]
        private class ActionsList
        {
            public List<string> actions = new List<string>();
        }

        private List<Action> actions = new List<Action>();
        private int current;
        private System.Action onTasksDone;

        public virtual void Init(string fileName, System.Action onTasksDone = null)
        {
            this.onTasksDone = onTasksDone;
            TextAsset file = Resources.Load<TextAsset>(fileName);
            ActionsList list = JsonUtility.FromJson<ActionsList>(file.text);
            foreach (string actionName in list.actions)
            {
                // Names are unqualified, so "Foo" becomes welvalin.Foo. An unknown name gives a
                // null type, and CreateInstance then throws.
                System.Type type = typeof(Action).Assembly.GetType(typeof(Action).Namespace + "." + actionName);
                actions.Add((Action)System.Activator.CreateInstance(type));
            }
            // Starting at -1 lets the increment in StartNext land on index 0. With an empty list,
            // onTasksDone fires at once.
            current = -1;
            StartNext(null);
        }

        private void StartNext(Action completed)
        {
            current++;
            if (current < actions.Count)
            {
                actions[current].Start(StartNext);
            }
            else if (onTasksDone != null)
            {
                onTasksDone();
            }
        }

        public void Destroy()
        {
            actions.Clear();
            onTasksDone = null;
        }
    }
}
