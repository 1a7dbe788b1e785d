/*
 * A UI button that makes the player accelerate while it is pressed and stop when it is released.
 * On desktop, holding the right mouse button or Space does the same. Each change goes to
 * PlayerController.Inst when one exists. The button also sets its own horizontal position from
 * GameSettings.Inst.HandStatus, and moves again whenever that setting raises OnHandStatusChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class InGameAccelarateButton : Selectable
{
    [SerializeField]
    public float m_XOffset;

    protected override void Awake()
    {
        if (GameSettings.Inst != null)
        {
            // Subscribing in Awake and unsubscribing in OnDestroy keeps the settings singleton
            // from calling UpdateSetting on a destroyed button.
            GameSettings.Inst.OnHandStatusChanged += UpdateSetting;
        }
        base.Awake();
    }

    protected override void Start()
    {
        UpdateSetting();
        base.Start();
    }

    protected override void OnDestroy()
    {
        if (GameSettings.Inst != null)
        {
            GameSettings.Inst.OnHandStatusChanged -= UpdateSetting;
        }
        base.OnDestroy();
    }

    private void UpdateSetting()
    {
        // Layout is changed only in play mode.
        if (!Application.isPlaying)
        {
            return;
        }
        RectTransform rt = GetComponent<RectTransform>();
        Vector2 anchoredPosition = rt.anchoredPosition;

        if (GameSettings.Inst != null && GameSettings.Inst.HandStatus)
        {
            // With HandStatus true the button sits m_XOffset from the anchor.
            anchoredPosition.x = m_XOffset;
        }
        else
        {
            // Otherwise x is measured back from the parent's width. For example, a parent width of
            // 800 and m_XOffset of 120 gives x = 680, against x = 120 in the other case.
            anchoredPosition.x = rt.parent.GetComponent<RectTransform>().rect.width - m_XOffset;
        }
        rt.anchoredPosition = anchoredPosition;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        SetAccelarating(false);
        base.OnPointerUp(eventData);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        SetAccelarating(true);
        base.OnPointerDown(eventData);
    }

    /// <summary>
    /// Presses and releases are dropped when there is no PlayerController instance.
    /// </summary>
    private void SetAccelarating(bool accelarate)
    {
        if (PlayerController.Inst != null)
        {
            PlayerController.Inst.SetAccelarating(accelarate);
        }
    }

    private void Update()
    {

        // Desktop only. Pressing either the right mouse button or Space starts accelerating, and
        // releasing either one stops it, even if the other is still held.
        if (!Application.isMobilePlatform)
        {
            if (Input.GetMouseButtonDown(1))
            {
                SetAccelarating(true);
            }
            else if (Input.GetKeyDown(KeyCode.Space))
            {
                SetAccelarating(true);
            }
            if (Input.GetMouseButtonUp(1))
            {
                SetAccelarating(false);
            }
            else if (Input.GetKeyUp(KeyCode.Space))
            {
                SetAccelarating(false);
            }
        }
    }
}
