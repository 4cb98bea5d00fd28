// Stand-in for Unity's UI (UnityEngine.UI) and event system (UnityEngine.EventSystems): the
// components hold what the scripts set on them, and each button the call that the scene's On Click
// list binds it to; there is no canvas renderer. The start turns typed commands into the taps and drags that the event
// system would send.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : Component
    {
        public Color color = Color.white;

        public bool raycastTarget = true;

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text;

        public Font font;
    }

    public class Button : Component
    {
        public bool interactable = true;

        public Image image;

        public PersistentCall onClick;
    }

    /// <summary>
    /// A call that the scene stores for an event: the component, the name of its method and the
    /// argument as the inspector holds it.
    /// </summary>
    [System.Serializable]
    public class PersistentCall
    {
        public Component target;

        public string methodName;

        public string argument;
    }

    public class InputField : Component
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;

        public Camera pressEventCamera;

        public GameObject pointerDrag;

        public bool dragging;
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>
        /// The screen point in the rectangle's own space, from its pivot, on an overlay canvas
        /// where screen and canvas points are the same.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera camera,
            out Vector2 localPoint)
        {
            var local = Quaternion.Inverse(rect.rotation) * ((Vector3) screenPoint - rect.position);
            var scale = rect.lossyScale;
            localPoint = new Vector2(local.x / scale.x, local.y / scale.y);
            return true;
        }
    }
}
