/*
 * Activates only the item whose index equals State and deactivates the rest. A value outside the
 * list deactivates every item but is still stored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIStateItem : MonoBehaviour {

	public List<GameObject> m_Items;

	int m_State = 0;

	public int State
    {
		get { return m_State; }
		set
        {
			for(int i=0; i<m_Items.Count; ++i)
			{
				m_Items[i].SetActive (i == value);
			}
			m_State = value;
		}
	}

	public Text ActiveText
    {
		get
        {
			// Returns null when the active item has no Text component.
			return m_Items[m_State].GetComponent<Text>();
		}
	}
}
