/*
 * Turns the pointer click, down, up, enter and exit events that the UI event system sends to this
 * object into parameterless callbacks, and drops the event data.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Hands the pointer events of its object to plain callbacks. Get adds one when missing.
/// </summary>
public class EventTriggerListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    public Delegates.VoidCallback onClick;
    public Delegates.VoidCallback onDown;
    public Delegates.VoidCallback onUp;
    public Delegates.VoidCallback onEnter;
    public Delegates.VoidCallback onExit;

    /// <summary>
    /// Returns the listener already on the object and adds one only when there is none, so repeated
    /// calls from different scripts share one set of callbacks and each can subscribe with +=.
    /// </summary>
    public static EventTriggerListener Get(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null)
            listener = go.AddComponent<EventTriggerListener>();
        return listener;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A callback with no subscribers is null, so each handler checks before calling.
        if (onClick != null)
            onClick();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (onDown != null)
            onDown();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (onUp != null)
            onUp();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (onEnter != null)
            onEnter();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (onExit != null)
            onExit();
    }
}
