/*
 * On/off switch that cross-fades two CanvasGroups and slides a knob, toggled by a click or by
 * dragging the pointer more than half the slide span. OnPointerDown resets a one-toggle-per-press
 * guard and, when a slider exists, starts drag tracking. Update checks that tracking each frame
 * until OnPointerUp ends it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

public class UIToggleButton : UISelectableButton
{
	public CanvasGroup m_On;
	public CanvasGroup m_Off;
	public RectTransform m_Slider;
	public bool m_IsOn;
	public float m_SlideFrom;
	public float m_SlideTo;
	public float m_SlideDuration = 0.2f;
	public AudioItem m_SoundOn;
	public AudioItem m_SoundOff;

	bool m_Draging;
	/// <summary>
	/// Set by the first OnClicked in a press and cleared in OnPointerDown, so a drag toggle and any
	/// later OnClicked in the same press cannot flip the state twice.
	/// </summary>
	bool m_OnClickedCalled = false;
	Vector2 m_PointerDownPos;
	int m_DragThresholdSaved;

	protected override void OnEnable()
	{
		// Forced and completed, so the visuals snap to m_IsOn without animating.
		Toggle(m_IsOn, true, true);
	}

	protected override void OnClicked()
	{
		if (!m_OnClickedCalled)
		{
			m_OnClickedCalled = true;
			m_IsOn = !m_IsOn;
			Slide(m_IsOn);
			base.OnClicked();
		}
	}

	void Slide(bool on)
	{
		// The sound plays even when the fade groups are unassigned.
		SoundManager.PlayOnce(on ? m_SoundOn : m_SoundOff);
		if (m_On == null || m_Off == null)
		{
			return;
		}

		if (on)
		{
			m_On.gameObject.SetActive(true);
			// DOKill drops a fade still running from a previous toggle, so its OnComplete cannot
			// deactivate the group that is now fading back in.
			m_On.DOKill();
			m_On.DOFade(1, m_SlideDuration);

			m_Off.DOKill();
			m_Off.DOFade(0, m_SlideDuration).OnComplete(() =>
			{
				m_Off.gameObject.SetActive(false);
			});

			if (m_Slider != null)
			{
				m_Slider.DOAnchorPosX(m_SlideTo, m_SlideDuration);
			}
		}
		else
		{
			m_Off.gameObject.SetActive(true);
			m_Off.DOKill();
			m_Off.DOFade(1, m_SlideDuration);

			m_On.DOKill();
			m_On.DOFade(0, m_SlideDuration).OnComplete(() =>
			{
				m_On.gameObject.SetActive(false);
			});

			if (m_Slider != null)
			{
				m_Slider.DOAnchorPosX(m_SlideFrom, m_SlideDuration);
			}
		}
	}

	void Update()
	{
		if (m_Draging)
		{
			// Held at the maximum for the whole drag so the event system never starts a drag on
			// this press; OnPointerUp restores it from m_DragThresholdSaved.
			UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold = int.MaxValue;
			Vector2 delta = GetPointerPosition() - m_PointerDownPos;
			// Half the slide span: with m_SlideFrom 0 and m_SlideTo 60, an off switch turns on
			// once the pointer is more than 30 right of where it went down, and an on switch turns
			// off past 30 left.
			float drag = 0.5f * (m_SlideTo - m_SlideFrom);
			if (!m_IsOn && delta.x > drag
				|| m_IsOn && delta.x < -drag)
			{
				OnClicked();
				m_Draging = false;
			}
		}
	}

	public override void OnPointerUp(PointerEventData eventData)
	{
		if (m_Slider != null)
		{
			m_Draging = false;
			UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold = m_DragThresholdSaved;
		}
		base.OnPointerUp(eventData);
	}

	public override void OnPointerDown(PointerEventData eventData)
	{
		m_OnClickedCalled = false;
		if (m_Slider != null)
		{
			m_Draging = true;
			m_PointerDownPos = GetPointerPosition();
			// Captured here, before Update overwrites it with int.MaxValue.
			m_DragThresholdSaved = UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold;
		}
		base.OnPointerDown(eventData);
	}

	Vector2 GetPointerPosition()
	{
		// On touch platforms the first touch is used, or zero when there is no touch.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (UnityEngine.Input.touchCount > 0)
				return UnityEngine.Input.touches[0].position;
			else
				return Vector2.zero;
		}
		else
		{
			return UnityEngine.Input.mousePosition;
		}
	}

	public void Toggle(bool on, bool complete = true, bool force = false)
	{
		if (m_IsOn != on || force)
		{
			m_IsOn = on;
			Slide(m_IsOn);
			if (complete)
			{
				// DOComplete(true) jumps the fades to their end and runs their callbacks, so the
				// faded-out group is deactivated immediately.
				m_On.DOComplete(true);
				m_Off.DOComplete(true);
				if (m_Slider != null)
					m_Slider.DOComplete(true);
			}
		}
	}

	public bool On
	{
		get
		{
			return m_IsOn;
		}
	}
}
