// Stand-in for Unity's event system data (UnityEngine.EventSystems.PointerEventData, RaycastResult, EventSystem).
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData
    {
        /// <summary>
        /// The argument is ignored; Unity stores it.
        /// </summary>
        public PointerEventData(EventSystem eventSystem = null)
        {
        }

        public Vector2 position { get; set; }

        public RaycastResult pointerCurrentRaycast { get; set; }
    }
}
