using UnityEngine;
using UnityEngine.EventSystems;


/// <summary>
///Tracks whether the scroll view is being dragged,
///so item clicks can be ignored while the list is scrolling
/// </summary>

public class ScrollViewDragControls : MonoBehaviour, IBeginDragHandler, IEndDragHandler {
	
	/// <summary>
	/// Set by the EventSystem drag callbacks; stays true from the first drag event until the drag
	/// ends.
	/// </summary>
	private bool isdragging;
	
	public bool CheckIsDragging()
	{
		return isdragging;
	}

	public void OnBeginDrag(PointerEventData data) {
		isdragging = true;
	}
	
	public void OnEndDrag(PointerEventData data) {
		isdragging = false;
	}
}
