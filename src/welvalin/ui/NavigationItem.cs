/*
 * Abstract base for a selectable UI element that links to neighbouring items in four directions,
 * set in the Inspector. Subclasses supply setup, selection, value access, pivots and listener
 * wiring. Awake runs Init and then UpdateObjectStats, and InitItem runs UpdateObjectStats again
 * after storing the callback and id.
 */
using System;
using UnityEngine;

namespace welvalin.ui {
	public abstract class NavigationItem : MonoBehaviour {
		//-----------------------------------------------------
		// Serialization
		// ---------

		[SerializeField]
		private NavigationItem _itemUp;

		[SerializeField]
		private NavigationItem _itemDown;

		[SerializeField]
		private NavigationItem _itemLeft;

		[SerializeField]
		private NavigationItem _itemRight;

		// ---------
		// End of serialization
		//-----------------------------------------------------

		protected int _totalNavigationPoints;
		protected Navigation _navigationType;

		protected int idAction = -1;

		/// <summary>
		/// Stored by InitItem and cleared by both Destroy and OnDestroy, so it is null before
		/// InitItem and after teardown.
		/// </summary>
		protected Action<int, int, object[]> OnActionDone;

		//-----------------------------------------------------
		// Properties
		// ---------
		public Navigation navigationType => _navigationType;
		public int navigationIndex { get; set; }
		public int navigationItemId { get; private set; }
		public int totalNavigationPoints => _totalNavigationPoints;
		public NavigationItem itemUp => _itemUp;
		public NavigationItem itemDown => _itemDown;
		public NavigationItem itemLeft => _itemLeft;
		public NavigationItem itemRight => _itemRight;
		// ---------
		//-----------------------------------------------------

		//====================================================

		private void Awake() {
			Init();
			// Init runs first, so the subclass has finished its own setup before it reports its
			// point count and layout.
			UpdateObjectStats(ref _totalNavigationPoints, ref _navigationType);
		}

		private void OnDestroy() {
			RemoveListener();
			// Clearing the links drops references to neighbouring items once this one is
			// destroyed.
			_totalNavigationPoints = 0;
			_itemDown = null;
			_itemUp = null;
			_itemRight = null;
			_itemLeft = null;
			OnActionDone = null;
		}

		//====================================================

		public abstract void Init();
		public abstract void UpdateObjectStats(ref int totalNavPoints, ref Navigation navigationType);
		public abstract void DoAction(int idAction);

		public void InitItem(Action<int, int, object[]> onaction, int id) {
			OnActionDone = onaction;
			navigationItemId = id;
			// Both fields are passed by ref, so the subclass writes into them directly, and the
			// properties read the new values.
			UpdateObjectStats(ref _totalNavigationPoints, ref _navigationType);
		}

		public abstract void SelectItem();
		public abstract void UnSelectItem();

		public abstract void SetItemValue<T>(T value);
		public abstract T GetValue<T>();
		public abstract int GetNumberOfSubItems();
		
		public abstract Vector3 GetPivotPosition();
		public abstract Transform GetPivotTransform(int index);

		public abstract string GetName();

		/// <summary>
		/// This only detaches the callback and listeners; the GameObject and its neighbour links
		/// stay in place.
		/// </summary>
		public void Destroy() {
			OnActionDone = null;
			RemoveListener();
		}

		public abstract void SetListener();
		public abstract void RemoveListener();

		//====================================================
		
		public enum Navigation {
			None,
			Horizontal,
			Vertical,
			Grid
		}
	}
}
