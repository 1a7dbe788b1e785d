/*
 * Watches for the local player going missing in a match. Once PlayerController.Inst is null,
 * Update schedules one check, using the shorter delay while the screen is black, and cancels it if
 * the player appears.
 */
using UnityEngine;

public class InGameAnomalyCheck : MonoBehaviour 
{
    private bool m_WaitForPlayerCreated = false;
	public float m_MaxPlayerCreateDelayNormal = 3;
    public float m_MaxPlayerCreateDelayEnter = 1;

	private void Update()
	{
		if (!m_WaitForPlayerCreated && PlayerController.Inst == null)
		{
			m_WaitForPlayerCreated = true;
			Invoke("CheckPlayerCreated", (InGameUI.Inst.IsBlack()) ? m_MaxPlayerCreateDelayEnter : m_MaxPlayerCreateDelayNormal);
		}
		if (PlayerController.Inst != null)
		{
			CancelInvoke("CheckPlayerCreated");
			m_WaitForPlayerCreated = false;
		}
	}

	private void CheckPlayerCreated()
	{
		// Stays silent if the match has ended or the respawn panel is open.
		if(m_WaitForPlayerCreated && PlayerController.Inst == null && !InGameScene.Inst.IsGameOver && !InGameReSpawnUI.Inst.m_Container.activeSelf)
		{
			UILobby.Current.ShowMessageBoxOK(Localization.MsgBoxPlayerNotCreated, Localization.MsgBoxOK, Localization.MsgBoxTitle, InGameScene.Inst.BackToLobby);
            Debug.LogWarning("InGameAnomalyCheck:MsgBoxPlayerNotCreated");
		}
		m_WaitForPlayerCreated = false;
	}
}
