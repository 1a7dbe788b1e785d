/*
 * A Selectable that invokes onPressDown and onPressUp on each pointer down and up. It invokes them
 * before the base Selectable updates its own visual state.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class UIPressable : Selectable
{
	public UnityEvent onPressDown;
	
	public UnityEvent onPressUp;

	public override void OnPointerUp (PointerEventData eventData)
    {
		onPressUp.Invoke ();
		base.OnPointerUp (eventData);
	}

	public override void OnPointerDown (PointerEventData eventData)
	{
		onPressDown.Invoke ();
		base.OnPointerDown (eventData);
	}
}
