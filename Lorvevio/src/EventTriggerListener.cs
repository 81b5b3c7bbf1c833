/*
 * Component that turns Unity EventSystem pointer, selection and drag callbacks into assignable
 * delegate fields, so callers subscribe by setting onClick and similar fields instead of
 * subclassing. Each override calls its field with the listener's GameObject and the event data,
 * and does nothing when the field is null. Get returns the existing listener on the object, or
 * adds one, so repeated calls share one instance and assigning a field replaces the earlier
 * handler.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using LuaInterface;

//class in unity
public class EventTriggerListener : EventTrigger
{
    /// <summary>
    /// Passing the GameObject lets one handler serve many listeners and still tell them apart.
    /// </summary>
    public delegate void VoidDelegate(GameObject go, BaseEventData eventData);
    public VoidDelegate onClick;
    public VoidDelegate onDown;
    public VoidDelegate onEnter;
    public VoidDelegate onExit;
    public VoidDelegate onUp;
    public VoidDelegate onSelect;
    public VoidDelegate onUpdateSelect;
    public VoidDelegate onBeginDrag;
    public VoidDelegate onDrag;
    public VoidDelegate onDrop;
    public VoidDelegate onEndDrag;

    public LuaDelegate onLuaEndDrag;
   
    public static EventTriggerListener Get(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null) listener = go.AddComponent<EventTriggerListener>();
        return listener;
    }

    /// <summary>
    /// This overload takes a Transform: GetComponent searches the Transform's GameObject, and
    /// AddComponent must go through gameObject.
    /// </summary>
    public static EventTriggerListener Get(Transform go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null) listener = go.gameObject.AddComponent<EventTriggerListener>();
        return listener;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
            onClick(gameObject, eventData);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        if (onDown != null)
            onDown(gameObject, eventData);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (onEnter != null)
            onEnter(gameObject, eventData);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (onExit != null)
            onExit(gameObject, eventData);
    }
	
	public override void OnPointerUp(PointerEventData eventData)
    {
        if (onUp != null)
            onUp(gameObject, eventData);
    }
	
	public override void OnSelect(BaseEventData eventData)
    {
        if (onSelect != null)
            onSelect(gameObject, eventData);
    }
	
	/// <summary>
	/// The EventSystem calls OnUpdateSelected every frame while the object is selected, so
	/// onUpdateSelect runs once per frame.
	/// </summary>
	public override void OnUpdateSelected(BaseEventData eventData)
    {
        if (onUpdateSelect != null)
            onUpdateSelect(gameObject, eventData);
    }
	
	public override void OnBeginDrag(PointerEventData eventData)
    {
        if (onBeginDrag != null)
            onBeginDrag(gameObject, eventData);
    }
	
	/// <summary>
	/// OnDrag repeats for each pointer move during a drag, between OnBeginDrag and OnEndDrag.
	/// </summary>
	public override void OnDrag(PointerEventData eventData)
    {
        if (onDrag != null)
            onDrag(gameObject, eventData);
    }
	
	public override void OnDrop(PointerEventData eventData)
    {
        if (onDrop != null)
            onDrop(gameObject, eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (onEndDrag != null)
            onEndDrag(gameObject, eventData);
    }
}
