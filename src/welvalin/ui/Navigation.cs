/*
 * Connects a serialized list of NavigationItem objects to one listener. Init gives each item its
 * index and OnItemAction as its callback. A reported action selects that item, unselecting the
 * previous one, and forwards the action id and parameters. While controls are disabled, item
 * actions are dropped entirely, including the change of selection.
 */
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.ui
{
    /// <summary>
    /// A screen's navigation items in navigation order. A tap on an item selects it and reports the
    /// item's action to the screen's listener.
    /// </summary>
    [System.Serializable]
    public class Navigation
    {
        [SerializeField]
        private List<NavigationItem> items = new List<NavigationItem>();

        private System.Action<int, object[]> onAction;
        /// <summary>
        /// A value of -1 means nothing is selected. GetCurrentSelectedItem also treats any
        /// out-of-range index as no selection.
        /// </summary>
        private int selected = -1;
        private bool controlsEnabled = true;

        public void Init()
        {
            for (int i = 0; i < items.Count; i++)
            {
                // The item's index is its id, so the itemId passed to OnItemAction indexes items
                // directly.
                items[i].InitItem(OnItemAction, i);
                items[i].SetListener();
            }
        }

        public void SetActionsListener(System.Action<int, object[]> listener)
        {
            onAction = listener;
        }

        public void Destroy()
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] != null)
                    items[i].Destroy();
            }
            onAction = null;
        }

        public void EnableControls()
        {
            controlsEnabled = true;
        }

        public void DisableControls()
        {
            controlsEnabled = false;
        }

        public NavigationItem GetCurrentSelectedItem()
        {
            return selected >= 0 && selected < items.Count ? items[selected] : null;
        }

        public string GetItemSelectedName()
        {
            NavigationItem item = GetCurrentSelectedItem();
            return item != null ? item.GetName() : null;
        }

        public void SelectFirstItem()
        {
            if (items.Count > 0)
                Select(0);
        }

        private void Select(int index)
        {
            // Reselecting the current item does nothing, so SelectItem is never called twice in a
            // row on the same item.
            if (selected == index)
                return;
            if (GetCurrentSelectedItem() != null)
                GetCurrentSelectedItem().UnSelectItem();
            selected = index;
            items[index].SelectItem();
        }

        private void OnItemAction(int itemId, int idAction, object[] parameters)
        {
            if (!controlsEnabled)
                return;
            Select(itemId);
            // The listener is optional. Without one, a tap still changes the selection.
            if (onAction != null)
                onAction(idAction, parameters);
        }
    }
}
