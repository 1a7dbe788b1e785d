/*
 * Stacks short text tips cloned from a template, with the newest at y 0 and each older tip
 * m_ItemOffset further along; once m_MaxCount tips exist, the oldest is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UITipsBox : MonoBehaviour
{
	public GameObject m_TipsItemTemplate;
	public float m_ItemOffset;
	// max tips item count
	public int m_MaxCount = 5;

	List<GameObject> m_Items = new List<GameObject>();
	// shown messages, including destroyed items
	Queue<string> m_Messages = new Queue<string>();

	void Start()
	{
		// The template is hidden so only its clones show.
		m_TipsItemTemplate.SetActive(false);
	}

	/// <summary>
	/// Drops list entries whose objects were destroyed elsewhere, since Unity compares destroyed
	/// objects equal to null.
	/// </summary>
	void ValidateItems()
	{
		for (int i = 0; i < m_Items.Count; )
		{
			if (m_Items[i] == null)
			{
				m_Items.RemoveAt(i);
			}
			else
			{
				i++;
			}
		}
	}

	public void Show(string msg)
	{
		m_Messages.Enqueue(msg);
		GameObject item = Instantiate(m_TipsItemTemplate);
		item.SetActive(true);
		item.transform.SetParent(transform, false);
		item.GetComponentInChildren<Text>().text = msg;

		ValidateItems();
		// Trimming to m_MaxCount - 1 before the insert caps the list at m_MaxCount: 5 items with a
		// max of 5 drop to 4, then return to 5.
		while (m_Items.Count >= m_MaxCount)
		{
			Destroy(m_Items[m_Items.Count - 1]);
			m_Items.RemoveAt(m_Items.Count - 1);
		}
		m_Items.Insert(0, item);

		for (int i = 0; i < m_Items.Count; i++)
		{
			RectTransform rectTransform = m_Items[i].GetComponent<RectTransform>();
			Vector2 pos = rectTransform.anchoredPosition;
			// Index 0 is the newest tip; with an offset of 40, the third item sits at y 80.
			pos.y = m_ItemOffset * i;
			rectTransform.anchoredPosition = pos;
		}
	}
}
