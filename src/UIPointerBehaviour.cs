/*
 * Follows one pointer press at a time on a UI element and exposes it as flags and a live position.
 * OnPointerDown locks onto the first pointer, identified by finger id or mouse button, and ignores
 * others until that same pointer is released. PointerDown and PointerUp stay true only until the
 * next LateUpdate clears them. PointerPressing lasts for the whole press.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UIPointerBehaviour : MonoBehaviour, IPointerDownHandler,  IPointerUpHandler {

    bool m_TouchMode = false;

    bool m_PointerDown = false;
    bool m_OnPointerUpEvent = false;
    bool m_OnPointerDownEvent = false;
    bool m_OnPointerPressing = false;

    int m_PointerID;
    Vector2 m_LastPosition;


    public bool PointerPressing
    {
        get { return m_OnPointerPressing; }
    }

    public bool PointerUp
    {
        get { return m_OnPointerUpEvent; }
    }

    public bool PointerDown
    {
        get { return m_OnPointerDownEvent; }
    }

    public Vector2 PointerPosition
    {
        get
        {
            // In touch mode the position follows the tracked finger; if that finger is no longer
            // present, it falls back to the position seen at press or release.
            if (m_TouchMode)
            {
                for (int i = 0; i < Input.touchCount; ++i)
                {
                    Touch touch = Input.GetTouch(i);
                    if (touch.fingerId == m_PointerID)
                    {
                        return touch.position;
                    }
                }
                return m_LastPosition;
            }
            return Input.mousePosition;
        }
    }


    public UnityEvent OnDown;
    public UnityEvent OnUp;

    protected void LateUpdate()
    {
        // One-shot flags set by the handlers are cleared here, so they last until the end of the
        // frame they were raised in.
        m_OnPointerUpEvent = false;
        m_OnPointerDownEvent = false;

        // When nothing counted by Input.anyKey is held, the press is ended here even without an
        // OnPointerUp. The up flag is raised, but OnUp is not invoked on this path.
        if(m_OnPointerPressing && !Input.anyKey)
        {
            m_PointerDown = false;
            m_OnPointerUpEvent = true;
            m_OnPointerPressing = false;
        }
    }


    #region IPointerUpHandler implementation
    public void OnPointerUp(PointerEventData eventData)
    {
        // Only a release from the same pointer that started the press counts.
        if(m_PointerDown && m_PointerID == GetPointerID(eventData))
        {
            m_LastPosition = eventData.position;

            m_PointerDown = false;
            m_OnPointerUpEvent = true;
            m_OnPointerPressing = false;

            OnUp.Invoke();
        }
      
    }
    #endregion

    #region IPointerDownHandler implementation
    public void OnPointerDown(PointerEventData eventData)
    {
        if (!m_PointerDown)
        {
            m_LastPosition = eventData.position;

            // Unity gives mouse pointers negative ids and touches ids from 0 upward, so this picks
            // the mode for this press.
            m_TouchMode = eventData.pointerId >= 0;
            // GetPointerID reads m_TouchMode, so the mode must be set first.
            m_PointerID = GetPointerID(eventData);

            m_PointerDown = true;
            m_OnPointerDownEvent = true;
            m_OnPointerPressing = true;

            OnDown.Invoke();
        }
    }

    int GetPointerID(PointerEventData eventData)
    {
        if (m_TouchMode)
        {
            return eventData.pointerId;
        }
        // With a mouse, the button identifies the pointer, so releasing a different button does
        // not end the press.
        return (int)eventData.button;
    }

    #endregion


}
