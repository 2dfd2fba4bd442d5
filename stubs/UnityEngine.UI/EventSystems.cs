// Stand-in for Unity's event system (UnityEngine.EventSystems): no raycasting; the host and tests call the handlers directly.
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_current;

        // The scene's event system; made on first use, as every UI scene holds one.
        public static EventSystem current
        {
            get
            {
                // Unity's EventSystem.current gives null when the scene has none; this stub makes
                // one instead.
                if (s_current == null)
                    s_current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_current;
            }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        void OnEnable()
        {
            if (s_current == null)
                s_current = this;
        }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is not kept here.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }

        public bool isValid { get { return gameObject != null; } }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public bool useDragThreshold { get; set; } = true;
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
