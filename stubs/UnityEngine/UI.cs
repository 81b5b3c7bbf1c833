// Stand-in for the Unity engine: UI, event system, events, assertions and AOT namespaces (only what callers use).
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour { public Color color { get; set; } = new Color(1, 1, 1, 1); }
    public abstract class MaskableGraphic : Graphic { }
    public class Text : MaskableGraphic { public string text { get; set; } }
    public class Image : MaskableGraphic { public float fillAmount { get; set; } = 1f; }
    /// <summary>
    /// Stores any value as given here, unlike Unity, which clamps it to the slider's range.
    /// </summary>
    public class Slider : MonoBehaviour { public float value { get; set; } }
    public class InputField : MonoBehaviour
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
    }
}

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        public delegate void ReapplyDrivenProperties(RectTransform driven);
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    public class PointerEventData : BaseEventData { }

    public class EventTrigger : MonoBehaviour
    {
        /// <summary>
        /// Each handler is empty in this stub, unlike Unity's EventTrigger, which runs the
        /// callbacks registered for that event.
        /// </summary>
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerClick(PointerEventData eventData) { }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnDrop(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnUpdateSelected(BaseEventData eventData) { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.Assertions
{
    // Callers only import this namespace.
    internal static class Placeholder { }
}

namespace AOT
{
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : System.Attribute
    {
        public MonoPInvokeCallbackAttribute(System.Type type) { }
    }
}
