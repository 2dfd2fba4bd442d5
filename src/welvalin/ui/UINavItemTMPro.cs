/*
 * Adapts one TextMeshPro-based uGUI widget on the same GameObject (a Button, Toggle, Slider,
 * TMP_Dropdown, TMP_InputField or GridLayoutGroup) to the NavigationItem methods, so navigation
 * code can move a selection marker onto it, read and write its value, and receive its events. Each
 * method looks components up with GetComponent and uses only the first match in a fixed order, so
 * a GameObject carrying several of them behaves as the first one found. Init parks the marker and
 * caches the RectTransform that GetName reads. UpdateObjectStats reports the layout and may move
 * the pivot to a slider handle. SetListener and DoAction route widget values into the inherited
 * OnActionDone callback, together with navigationItemId and the last stored idAction.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

namespace welvalin.ui
{
    /// <summary>
    /// Navigationitem for TMPro element component
    /// </summary>
    public class UINavItemTMPro : NavigationItem
    {
        /// <summary>
        /// Point the selection marker snaps to in MoveSelectionItem. Init fills it with this
        /// object's transform when it is empty, and UpdateObjectStats replaces it with a slider's
        /// handle when one exists.
        /// </summary>
        [Tooltip("If none set, the object itself will be the pivot")]
        public Transform pivotTransform;

        /// <summary>
        /// Marker placed on the pivot when selected and parked when unselected. Every method that
        /// touches it checks for null, so leaving it unassigned just turns the marker effect off.
        /// </summary>
        [Tooltip("The object that acts as selection item")]
        public Transform itemSelectionTR;

        /// <summary>
        /// Set only by UpdateObjectStats, from the slider's maxValue, the grid's constraintCount or
        /// the dropdown's option count. It stays 0 if that method never ran or found none of those
        /// components.
        /// </summary>
        private int numberOfSubItems { get; set; }

        private RectTransform widget;

        /// <summary>
        /// Uniform scale the marker grows to during the 0.1-second selection pulse, before
        /// RestoreScale sets it back to 1.
        /// </summary>
        private Vector3 _pressed = new Vector3(1.3f, 1.3f, 1.3f);

        /// <summary>
        /// Parks the marker before anything is selected and caches the RectTransform that GetName
        /// reads, so GetName relies on this having run.
        /// </summary>
        public override void Init()
        {
            MoveSelectionAway();
            widget = GetComponent<RectTransform>();
            if (pivotTransform == null) pivotTransform = transform;
        }

        /// <summary>
        /// Reports how the navigator should step through this widget. Slider is checked before
        /// GridLayoutGroup and TMP_Dropdown, and the first match returns; with none of them, both
        /// ref arguments keep their incoming values. Example: a LeftToRight slider with maxValue
        /// 10.7 gives Horizontal and 10 points, because the cast truncates. A grid with 12 children
        /// and constraintCount 3 gives Grid, 12 points and 3 sub-items. A dropdown with 4 options
        /// gives None and 4.
        /// </summary>
        public override void UpdateObjectStats(ref int totalNavPoints, ref Navigation navigationType)
        {
            if (GetComponent<Slider>() != null)
            {
                Slider slider = GetComponent<Slider>();
                numberOfSubItems = (int)slider.maxValue;
                
                // if object has a handle then set the pivot to the handle
                if(slider.handleRect != null)
                {
                    // Pointing the pivot at the handle makes the marker follow the knob rather
                    // than sit on the slider object itself.
                    pivotTransform = slider.handleRect.transform;
                }

                //check if slider is vertical or horizontal
                if(slider.direction == Slider.Direction.RightToLeft || slider.direction == Slider.Direction.LeftToRight)
                {
                    // RightToLeft and LeftToRight both count as Horizontal; TopToBottom and
                    // BottomToTop fall through to Vertical.
                    navigationType = Navigation.Horizontal;
                }
                else
                {
                    navigationType = Navigation.Vertical;
                }
                totalNavPoints = (int)slider.maxValue;
                return;
            }

            if (GetComponent<GridLayoutGroup>() != null)
            {
                GridLayoutGroup glg = GetComponent<GridLayoutGroup>();
                // The grid's constraintCount is stored as the sub-item count whatever constraint
                // mode the grid uses, while the point count comes from its children.
                numberOfSubItems = glg.constraintCount; 
                navigationType = Navigation.Grid;
                totalNavPoints = glg.transform.childCount;
                return;
            }

            if (GetComponent<TMP_Dropdown>() != null)
            {
                TMP_Dropdown dd = GetComponent<TMP_Dropdown>();
                numberOfSubItems = dd.options.Count;
                // Dropdowns report Navigation.None and give the option count as both the point
                // count and the sub-item count.
                navigationType = Navigation.None;
                totalNavPoints = dd.options.Count;
                return;
            }
            
        }

        #region SELECTION_UPDATE
        public override void SelectItem()
        {
            MoveSelectionItem();
        }

        public override void UnSelectItem()
        {
            MoveSelectionAway();
        }
        #endregion

        /// <summary>
        /// Chooses the target component from the runtime type of the value: bool goes to Toggle,
        /// float to Slider, int to TMP_Dropdown and string to TMP_InputField. Any other type, or a
        /// missing target component, does nothing. So SetItemValue(1) changes the dropdown index,
        /// SetItemValue(1f) moves the slider, and a double such as 0.5 is ignored.
        /// </summary>
        public override void SetItemValue<T>(T _value)
        {
            //bool
            if(_value is bool)
            {
                Toggle t = GetComponent<Toggle>();
                if (t != null)
                {
                    try
                    {
                        bool _b = System.Convert.ToBoolean(_value);
                        // Assigning through the isOn setter raises onValueChanged, so a listener
                        // installed by SetListener passes the new state on to OnActionDone.
                        t.isOn = _b;
                    }
                    catch (System.FormatException e)
                    {
                        t.isOn = false;
                    }
                }
                return;
            }
            //float
            if (_value is float)
            {
                Slider s = GetComponent<Slider>();
                if(s != null)
                {
                    try
                    {
                        float _b = System.Convert.ToSingle(_value);
                        // Slider clamps the assigned value to its min–max range, and raises
                        // onValueChanged when the value changes.
                        s.value = _b;
                    }
                    catch (System.FormatException e)
                    {
                        s.value = 0;
                    }
                }
                return;
            }
            //int
            if (_value is int)
            {
                TMP_Dropdown dd = GetComponent<TMP_Dropdown>();
                if (dd != null)
                {
                    try
                    {
                        int _b = System.Convert.ToInt32(_value);
                        // The int is the option index, not the option text.
                        dd.value = _b;
                    }
                    catch (System.FormatException e)
                    {
                        dd.value = 0;
                    }
                }
                return;
            }
            //string
            if(_value is string)
            {
                TMP_InputField i = GetComponent<TMP_InputField>();
                if(i != null)
                {
                    try
                    {
                        string _b = System.Convert.ToString(_value);
                        // Setting text does not raise onEndEdit, so the input-field listener from
                        // SetListener does not report this change.
                        i.text = _b;
                    }
                    catch (System.FormatException e)
                    {
                        i.text =  string.Empty;
                    }
                }
                return;
            }

            
        }

        #region GET from navigationItem

        /// <summary>
        /// Reads from the first of Slider, Toggle, TMP_Dropdown and TMP_InputField that is present,
        /// and converts with Convert.ChangeType; returns default(T) when none exists. Numeric
        /// conversion rounds rather than truncates. A slider at 3.6 read as int yields 4, and a
        /// toggle that is on read as int yields 1. Input text "abc" read as int throws
        /// FormatException.
        /// </summary>
        public override T GetValue<T>()
        {
            //check for all components
            Slider s = GetComponent<Slider>();
            if (s != null)
            {
                return (T)System.Convert.ChangeType(s.value, typeof(T));
            }

            Toggle t = GetComponent<Toggle>();
            if (t != null)
            {
                return (T)System.Convert.ChangeType(t.isOn, typeof(T));
            }

            TMP_Dropdown dd = GetComponent<TMP_Dropdown>();
            if (dd != null)
            {
                return (T)System.Convert.ChangeType(dd.value, typeof(T));
            }

            TMP_InputField i = GetComponent<TMP_InputField>();
            if(i != null)
            {
                return (T)System.Convert.ChangeType(i.text, typeof(T));
            }

            return default(T);
        }

        /// <summary>
        /// For a grid this is the first child's position, so the grid needs at least one child. For
        /// any other widget it is the pivot from the Inspector, Init or UpdateObjectStats.
        /// </summary>
        public override Vector3 GetPivotPosition()
        {
            //it differs where we have a gridlayoutgroup
            GridLayoutGroup glg = GetComponent<GridLayoutGroup>();
            if (glg != null)
                return glg.transform.GetChild(0).position;
            return pivotTransform.position;
        }

        /// <summary>
        /// Only grids have per-index pivots. It returns the child at index, which must lie between
        /// 0 and childCount - 1; any other widget gets null.
        /// </summary>
        public override Transform GetPivotTransform(int index)
        {
            //it differs where we have a gridlayoutgroup
            GridLayoutGroup glg = GetComponent<GridLayoutGroup>();
            if (glg != null)
                return glg.transform.GetChild(index);
            return null;
        }

        public override int GetNumberOfSubItems()
        {
            return numberOfSubItems;
        }

        /// <summary>
        /// Returns the GameObject's name through the RectTransform cached in Init.
        /// </summary>
        public override string GetName()
        {
            return widget.name;
        }
        #endregion

        #region NAV_LOGIC
        /// <summary>
        /// Stores idAction so the handlers report it, gives the widget UI selection, and reports
        /// its current value at once without changing it. Only the first component found is used,
        /// in the order Button, Toggle, Slider, TMP_Dropdown, TMP_InputField. Example: DoAction(5)
        /// on a Toggle that is on calls OnActionDone(navigationItemId, 5, [true]).
        /// </summary>
        public override void DoAction(int idAction)
        {
            this.idAction = idAction;
            Button b = GetComponent<Button>();
            if (b != null)
            {
                b.Select();
                OnClickDefault();
                return;
            }
            
            Toggle t = GetComponent<Toggle>();
            if (t != null)
            {
                t.Select();
                OnSetToggleValue(t.isOn);
                return;
            }

            Slider s = GetComponent<Slider>();
            if(s != null)
            {
                s.Select();
                OnSliderChangeValue(s.value);
                return;
            }

            TMP_Dropdown dd = GetComponent<TMP_Dropdown>();
            if (dd!=null)
            {
                dd.Select();
                OnDropdownChangeValue(dd.value);
                return;
            }

            TMP_InputField tmp_if = GetComponent<TMP_InputField>();
            if (tmp_if != null)
            {
                tmp_if.Select();
                OnInputfieldChangeValue(tmp_if.text);
                return;
            }
            
        }

        /// <summary>
        /// Wires only the first matching component to its handler, using the same order as
        /// DoAction. RemoveAllListeners runs first, so calling this again does not register the
        /// handler twice. It clears listeners added at runtime, not persistent ones set in the
        /// Inspector.
        /// </summary>
        public override void SetListener()
        {
            
            //check for components
            //button 
            Button b = GetComponent<Button>();
            //if activated set event to onclick
            if (b != null)
            {
                b.onClick.RemoveAllListeners();
                b.onClick.AddListener(OnClickDefault);
                return;
            }

            //toggle
            Toggle t = GetComponent<Toggle>();
            if(t != null)
            {
                t.onValueChanged.RemoveAllListeners();
                t.onValueChanged.AddListener(OnSetToggleValue);
                return;
            }

            //slider
            Slider s = GetComponent<Slider>();
            if (s != null)
            {
                s.onValueChanged.RemoveAllListeners();
                s.onValueChanged.AddListener(OnSliderChangeValue);
                return;
            }

            // dropdown
            TMP_Dropdown dd = GetComponent<TMP_Dropdown>();
            if(dd != null)
            {
                dd.onValueChanged.RemoveAllListeners();
                dd.onValueChanged.AddListener(OnDropdownChangeValue);
                return;
            }

            //input field
            TMP_InputField i = GetComponent<TMP_InputField>();
            if(i != null)
            {
                i.onEndEdit.RemoveAllListeners();
                //only update after pressing enter for example
                i.onEndEdit.AddListener(OnInputfieldChangeValue);
                return;
            }

        }

        /// <summary>
        /// Clears the runtime listeners of the same first-matching component that SetListener would
        /// have wired, including any that other code added.
        /// </summary>
        public override void RemoveListener()
        {
            Button b = GetComponent<Button>();
            if (b != null)
            {
                b.onClick.RemoveAllListeners();
                return;
            }

            Toggle t = GetComponent<Toggle>();
            if (t != null)
            {
                t.onValueChanged.RemoveAllListeners();
                return;
            }

            Slider s = GetComponent<Slider>();
            if(s != null)
            {
                s.onValueChanged.RemoveAllListeners();
                return;
            }

            TMP_Dropdown dd = GetComponent<TMP_Dropdown>();
            if(dd != null)
            {
                dd.onValueChanged.RemoveAllListeners();
                return;
            }

            TMP_InputField i = GetComponent<TMP_InputField>();
            if(i != null)
            {
                i.onEndEdit.RemoveAllListeners();
                return;
            }
        }
        #endregion

        #region LISTENER_EVENTS

        /// <summary>
        /// Button clicks carry no value, so the argument array is null. The other handlers pass a
        /// one-element array holding the boxed value. When OnActionDone has no subscriber, nothing
        /// happens.
        /// </summary>
        private void OnClickDefault()
        {
            if (OnActionDone != null)
            {
                OnActionDone(navigationItemId, idAction, null);
            }
        }

        private void OnSetToggleValue(bool _value)
        {
            if (OnActionDone != null)
            {
                OnActionDone(navigationItemId, idAction, new object[] { _value });
            }
        }

        private void OnSliderChangeValue(float _value)
        {
            if (OnActionDone != null)
            {
                OnActionDone(navigationItemId, idAction, new object[] { _value });
            }
        }

        private void OnDropdownChangeValue(int _value)
        {
            if (OnActionDone != null)
            {
                OnActionDone(navigationItemId, idAction, new object[] { _value });
            }
        }

        private void OnInputfieldChangeValue(string _value)
        {
            if (OnActionDone != null)
            {
                OnActionDone(navigationItemId, idAction, new object[] { _value });
            }
        }
        #endregion

        /// <summary>
        /// Moves the marker to a fixed position far from the origin instead of deactivating it, so
        /// the marker object stays active and keeps its scale.
        /// </summary>
        private void MoveSelectionAway()
        {
            if (itemSelectionTR != null)
            {
                itemSelectionTR.position = new Vector3(9000, 9000, 0);
            }
        }

        /// <summary>
        /// Snaps the marker to the pivot, then tweens its scale to _pressed over 0.1 seconds with
        /// linear easing. RestoreScale then sets the scale straight back to 1, giving a brief pulse
        /// rather than a lasting enlargement. The pivot must already be set, by the Inspector, Init
        /// or UpdateObjectStats.
        /// </summary>
        private void MoveSelectionItem()
        {
            if (itemSelectionTR != null)
            {
                itemSelectionTR.position = pivotTransform.position;

                itemSelectionTR.DOScale(_pressed, 0.1f).SetEase(Ease.Linear).OnComplete(RestoreScale);
            }
        }

        /// <summary>
        /// Runs as the tween's completion callback and snaps the scale back rather than tweening
        /// it. It skips the reset if the marker has been unassigned in the meantime.
        /// </summary>
        private void RestoreScale()
        {
            if (itemSelectionTR != null)
            {
                itemSelectionTR.localScale = Vector3.one;
            }
        }
    }

}
