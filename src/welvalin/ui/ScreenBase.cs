/*
 * Base for screens that pair an open/close effect with a Navigation whose selected item names a
 * method on the concrete screen. InitDefault runs first: it finds or adds the effect, caches the
 * screen's methods, registers OnActionDoneCallback and closes the screen. OpenScreen and
 * CloseScreen raise the Opening or Closing event, call the matching hook, then hand OnOpenFinished
 * or OnCloseFinished to the effect, which sets isOpen and raises the Done event.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace welvalin.ui
{
    public abstract class ScreenBase : MonoBehaviour
    {
        public System.Action OnScreenOpenDone;
        public System.Action OnScreenOpening;
        public System.Action OnScreenClosing;

        public System.Action OnScreenCloseDone;

        /// <summary>
        /// Reflected with DeclaredOnly on the runtime type, so only non-public instance methods
        /// declared on the concrete screen class are found, not those of ScreenBase; an index into
        /// this array identifies an action.
        /// </summary>
        protected MethodInfo[] methods;

        

        [Tooltip("Navigation items, set them in the order you want to navigate them")]
        public Navigation navigation = new Navigation();

        protected GameObject go;

        /// <summary>
        /// Screen name used by ScreensController.GetScreen(string) to find a screen by name.
        /// </summary>
        public string id
        {
            get
            {
                return gameObject.name;
            }
        }

        public bool isOpen
        {
            get;
            protected set;
        }

        private IOpenCloseEffects openCloseEffect;

        #region unnavigable stuff

        public void InitDefault()
        {
            //get open-close stuff
            SetOpenClose();

            //set flag
            isOpen = false;



            methods = this.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            //Subscribe to "this" actions listenerS
            navigation.Init();
            navigation.SetActionsListener(OnActionDoneCallback);

            //close screen
            CloseScreen();
        }

        private void SetOpenClose()
        {
            go = gameObject;

            // Falls back to adding a BasicOpenCloseFX when the object has no IOpenCloseEffects, so
            // open and close always have an effect to call.
            openCloseEffect = GetComponent<IOpenCloseEffects>();
            if (openCloseEffect == null)
                openCloseEffect = go.AddComponent<BasicOpenCloseFX>();
        }

        /// <summary>
        /// Clears the method cache and detaches this screen's listener before destroying the
        /// navigation.
        /// </summary>
        public virtual void Destroy()
        {
            if(methods != null)
            {
                Array.Clear(methods, 0, methods.Length);
                methods = null;
            }


            if( navigation != null)
            {
                navigation.SetActionsListener(null);
                navigation.Destroy();
            }
        }

        #endregion

        public GameObject GetGO()
        {
            return go;
        }

        #region screen controlo open / close FX

        public void OpenScreen()
        {
            // OpenScreen sets up the effect if InitDefault has not yet run, while CloseScreen
            // relies on InitDefault having done so.
            if (openCloseEffect == null)
                SetOpenClose();

            if (OnScreenOpening != null) OnScreenOpening();

            OnOpening();

            openCloseEffect.DoOpenEffect(OnOpenFinished);
        }

        public void CloseScreen()
        {
            if (OnScreenClosing != null) OnScreenClosing();

            OnClosening();
            
            openCloseEffect.DoCloseEffect(OnCloseFinished);
        }

        protected virtual void OnOpenFinished()
        {
            isOpen = true;

            if (OnScreenOpenDone != null) OnScreenOpenDone();
        }

        protected virtual void OnCloseFinished()
        {
            isOpen = false;

            if (OnScreenCloseDone != null) OnScreenCloseDone();
        }

        protected virtual void OnOpening()
        {

        }

        protected virtual void OnClosening()
        {
        }

        #endregion

        public virtual void EnableControls()
        {
            navigation.EnableControls();
        }

        public virtual void DisableControls()
        {
            navigation.DisableControls();
        }

        #region Actions
        //when menu action triggered callback
        //execute "thismethodname()" on <this>, considerint param objects if nit null

        protected void DoAction()
        {
            // Maps the selected item's name to its index in methods and passes that index to the
            // item; if no method matches, nothing happens.
            for (int i = 0; i < methods.Length; i++)
            {
                MethodInfo method = methods[i];

                if (method.Name.Equals(navigation.GetItemSelectedName()))
                {
                    navigation.GetCurrentSelectedItem().DoAction(i);
                    break;
                }
            }
        }

        protected void OnActionDoneCallback(int idaction, object[] parameters)
        {
            // With -1 the name lookup runs here as in DoAction; any other value is an index into
            // methods, and that method is invoked on this screen with parameters, which must match
            // its signature.
            if (idaction == -1)
            {
                for (int i = 0; i < methods.Length; i++)
                {
                    MethodInfo method = methods[i];

                    if (method.Name.Equals(navigation.GetItemSelectedName()))
                    {
                        navigation.GetCurrentSelectedItem().DoAction(i);

                        break;
                    }
                }
            }
            else
            {
                MethodInfo method = methods[idaction];
                method.Invoke(this, parameters);
            }

        }
        #endregion
    }
}
