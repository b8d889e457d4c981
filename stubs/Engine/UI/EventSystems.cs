// Stand-in for UnityEngine.EventSystems (event system, pointer data, drag handlers) (engine not available here).
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        public static bool pointerOverUI;

        public GameObject currentSelectedGameObject { get; set; }

        /// <summary>
        /// Returns the static flag set by the host rather than raycasting the pointer against UI,
        /// as Unity does.
        /// </summary>
        public bool IsPointerOverGameObject() => pointerOverUI;

        void OnEnable() => current = this;
    }

    public class PointerEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }

    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
