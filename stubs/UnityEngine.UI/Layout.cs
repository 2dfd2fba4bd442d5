// Stand-in for Unity UI scroll and layout components (UnityEngine.UI): values are held, nothing is laid out.
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        // 1 is the top, 0 the bottom.
        public float verticalNormalizedPosition { get; set; } = 1f;

        // With no layout there is no content to move; the drag calls are accepted and do nothing.
        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        public void OnDrag(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData)
        {
        }
    }

    public class GridLayoutGroup : UIBehaviour
    {
        int m_ConstraintCount = 2;

        public int constraintCount
        {
            get { return m_ConstraintCount; }
            set { m_ConstraintCount = value < 1 ? 1 : value; }
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public float minWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
    }
}
