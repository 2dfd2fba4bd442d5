/*
 * Holds the screens set in the inspector, initializes them all through Init, destroys them when
 * this component is destroyed, and looks them up by type or by type and name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace welvalin.ui
{
    public class ScreensController : MonoBehaviour
    {
        [SerializeField]
        protected List<ScreenBase> screensList;

        public void Init()
        {
            for (int i = 0; i < screensList.Count; i++)
            {
                ScreenBase screen = screensList[i];
                // InitDefault closes each screen, so after Init every listed screen starts closed.
                screen.InitDefault();
            }
        }

        private void OnDestroy()
        {
            if (screensList != null)
            {
                for (int i = 0; i < screensList.Count; i++)
                {
                    ScreenBase screen = screensList[i];
                    screen.Destroy();
                }

                screensList.Clear();
            }
            
        }

        public T GetScreen<T>() where T : ScreenBase
        {
            // Returns the first screen in list order that is a T, including subclasses of T, or
            // null when none matches.
            ScreenBase r = screensList.FirstOrDefault(scr => scr is T);

            if (r != null)
                return r as T;
            else
                return default(T);
        }

        public T GetScreen<T>(string screenName) where T : ScreenBase
        {
            ScreenBase r = screensList.FirstOrDefault(scr => scr is T && scr.id == screenName);

            if (r != null)
                return r as T;
            else
                return default(T);
        }

        [ContextMenu("Get all screens")]
        void FillLocations()
        {
            // Editor menu command that replaces the list with every active ScreenBase found in the
            // loaded scenes.
            screensList = new List<ScreenBase>();

            ScreenBase[] locArray = FindObjectsOfType(typeof(ScreenBase)) as ScreenBase[];

            foreach (var loc in locArray)
            {
                screensList.Add(loc);
            }
        }
    }
}
