/*
 * Tab group that keeps one button of m_Buttons selected and the others deselected, tracking the
 * choice both as a button and as an index into the list. Clicks and SetSelectedTabIndex apply the
 * change at once while the page is active in the hierarchy; otherwise the change is queued or only
 * stored. Every enable reapplies the selection one frame later through DoEnableSelect, which falls
 * back to m_DefaultTabIndex when nothing is selected.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class UITabPage : UILobbyElement
{
	public List<UITabButton> m_Buttons;
	public int m_DefaultTabIndex;
	public UnityEvent OnTabChanged;

	UITabButton m_SelectedButton;
	int m_SelectedIndex = -1;

	/// <summary>
	/// Callbacks run in the next Update; a DoTabSelect queued while inactive runs before the
	/// DoEnableSelect queued by the following OnEnable.
	/// </summary>
	Queue<Delegates.VoidCallback> m_DelayCallbacks = new Queue<Delegates.VoidCallback>();

	void Awake()
	{
		for (int i = 0; i < m_Buttons.Count; i++)
		{
			m_Buttons[i].Initialize(this);
		}
	}

	void Update()
	{
		while (m_DelayCallbacks.Count > 0)
		{
			Delegates.VoidCallback action = m_DelayCallbacks.Dequeue();
			action();
		}
	}

	// delayed enable
	void OnEnable()
	{
		m_DelayCallbacks.Enqueue(DoEnableSelect);
	}

	void DoEnableSelect()
	{
		if (m_Buttons.Count > 0)
		{
			// The index takes priority over the stored button, so an index set while inactive,
			// which leaves the button unchanged, takes effect here.
			if (m_SelectedIndex != -1)
			{
				m_SelectedButton = m_Buttons[m_SelectedIndex];
			}

			if (m_SelectedButton == null)
			{
				m_SelectedButton = m_Buttons[m_DefaultTabIndex];
				m_SelectedIndex = m_DefaultTabIndex;
			}

			// Only the deselect calls run inside the Push/Pop pair; the chosen button's
			// Select(true) runs after the pop.
			Lobby.TweenManager.PushDisableTweening(true);
			for (int i = 0; i < m_Buttons.Count; i++)
			{
				UITabButton b = m_Buttons[i];
				if (m_SelectedButton != b)
					b.Select(false);
			}
			Lobby.TweenManager.PopDisableTweening();

			m_SelectedButton.Select(true);
		}
	}

	void DoTabSelect()
	{
		for (int i = 0; i < m_Buttons.Count; i++)
		{
			UITabButton b = m_Buttons[i];
			if (m_SelectedButton != b)
				b.Select(false);
		}
		m_SelectedButton.Select(true);

		OnTabChanged.Invoke();
	}

	/// <summary>
	/// Scans forward from idx to the first button whose own GameObject is active; with buttons
	/// [inactive, active] and idx 0 it returns 1, and it returns -1 when none is found or idx is
	/// out of range.
	/// </summary>
	int FindActiveTabIndex(int idx)
	{
		while (idx >= 0 && idx < m_Buttons.Count)
		{
			if (m_Buttons[idx].gameObject.activeSelf)
			{
				break;
			}
			else
			{
				idx++;
			}
		}
		if (idx >= 0 && idx < m_Buttons.Count)
		{
			return idx;
		}
		return -1;
	}

	public void AddTab(UITabButton button)
	{
		button.Initialize(this);
		button.m_TabContent.gameObject.SetActive(false);
		m_Buttons.Add(button);
	}

	public void OnTabButtonClicked(UITabButton button)
	{
		if (m_SelectedButton != button)
		{
			m_SelectedButton = button;
			m_SelectedIndex = m_Buttons.IndexOf(button);

			if (gameObject.activeInHierarchy)
			{
				DoTabSelect();
			}
			else
			{
				m_DelayCallbacks.Enqueue(DoTabSelect);
			}
		}
	}

	public void SetSelectedTabIndex(int idx)
	{
		idx = FindActiveTabIndex(idx);
		if (m_SelectedIndex != idx)
		{
			m_SelectedIndex = idx;
			// While inactive only the index is stored; DoEnableSelect resolves it to a button on
			// the next enable.
			if (gameObject.activeInHierarchy)
			{
				m_SelectedButton = m_Buttons[idx];
				DoTabSelect();
			}
		}
	}

	public int GetSelectedTabIndex()
	{
		return m_SelectedIndex;
	}
}
