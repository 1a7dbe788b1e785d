/*
 * Shows and hides a tips object either on hover or, with m_ClickMode, on a click of this element,
 * where a click on the tips object itself closes it; each show or hide fires the matching
 * UnityEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UITipsController : MonoBehaviour, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	public GameObject m_Tips;
	public bool m_ClickMode;
	public UnityEvent OnShowTips;
	public UnityEvent OnHideTips;

	SimpleGraphics m_SimpleGrapics;

	void OnEnable()
	{
		m_Tips.SetActive(false);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (!m_ClickMode)
			ShowSelf(true);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (!m_ClickMode)
			ShowSelf(false);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// A click while the tips are already shown does nothing; closing goes through the listener
		// set up in RegisterListener.
		if (m_ClickMode && !m_Tips.activeSelf)
			ShowSelf(true);
	}

	public void ShowSelf(bool show)
	{
		m_Tips.SetActive(show);
		if (show)
			OnShowTips.Invoke();
		else
			OnHideTips.Invoke();

		RegisterListener(show);
	}

	void RegisterListener(bool enable)
	{
		if (m_ClickMode)
		{
			// Set up only once: the tips object gets a SimpleGraphics (reused if one exists) and a
			// click listener that hides it. After that, only the component's enabled flag follows
			// the shown state.
			if (m_SimpleGrapics == null)
			{
				m_SimpleGrapics = m_Tips.GetComponent<SimpleGraphics>();
				if(m_SimpleGrapics == null)
				{
					m_SimpleGrapics = m_Tips.AddComponent<SimpleGraphics>();
				}
				var listener = m_SimpleGrapics.gameObject.AddComponent<EventTriggerListener>();
				listener.onClick = () =>
				{
					ShowSelf(false);
				};
			}

			m_SimpleGrapics.enabled = enable;
		}
	}

	public void SetTips(string tips)
	{
		// Passing true finds the Text even while the tips object is inactive.
		Text text = m_Tips.GetComponentInChildren<Text>(true);
		if (text != null)
		{
			text.text = tips;
		}
	}
}
