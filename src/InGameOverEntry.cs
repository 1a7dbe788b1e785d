/*
 * On start, opens the lobby page of the first non-null entry whose play mode equals
 * GameRuntimeMP.PlayMode; if none matches, no page is opened.
 */
using UnityEngine;

public class InGameOverEntry : MonoBehaviour
{
	public InGameOverEntryUI[] m_Entrys;

	void Start()
	{
		for (int i = 0; i < m_Entrys.Length; i++)
		{
			if (m_Entrys[i] != null)
			{
				if (m_Entrys[i].GamePlayMode == GameRuntimeMP.PlayMode)
				{
					UILobby.Current.GoToPage(m_Entrys[i].gameObject.GetComponent<UIPage>());
					break;
				}
			}
		}
	}
}
