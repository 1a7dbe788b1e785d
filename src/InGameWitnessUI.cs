/*
 * Drives the spectator overlay: quit and join-game buttons plus two counters, one for total
 * watchers and one for those watching this player. The RPC handlers only store a changed count and
 * set a flag, and Update applies pending changes to the texts once per frame.
 */
using UnityEngine;

public class InGameWitnessUI : GameNetBehaviour
{
    public GameObject m_CtrlUI;
    public UnityEngine.UI.Text m_TotalWitnessText;
    public UnityEngine.UI.Text m_MyWitnessText;
    public GameObject m_JoinGameButton;
    private int m_TotalWitnessNum;
    private int m_MyWitnessNum;
    private bool m_Changed;

    private void Start()
    {
        // The control UI shows only in witness mode, and the join button only in single mode.
        m_CtrlUI.gameObject.SetActive(GameRuntimeMP.WitnessMode);
        m_TotalWitnessText.gameObject.SetActive(false);
        m_MyWitnessText.gameObject.SetActive(false);
        m_JoinGameButton.SetActive(GameRuntimeMP.SingleMode);
    }

    private void Update()
    {
        if (!m_Changed)
            return;
        m_Changed = false;

        // Each counter is hidden while its value is zero.
        m_TotalWitnessText.gameObject.SetActive(m_TotalWitnessNum != 0);
        m_TotalWitnessText.text = m_TotalWitnessNum.ToString();

        m_MyWitnessText.gameObject.SetActive(m_MyWitnessNum != 0);
        m_MyWitnessText.text = m_MyWitnessNum.ToString();
    }

    public void OnClickQuitGame()
    {
        InGameSceneMP.Inst.BackToLobby();
    }

    public void OnClickJoinGame()
    {
        // Joining the followed player counts as a friend join when that player is in the local
        // friend list and as a normal join otherwise; either way it starts a single-mode game.
        var type = LocalPlayerDatabase.IsInFriendList(GameRuntimeMP.GameLogin.followID) ? GameMessages.JoinType.JOIN_FRIEND : GameMessages.JoinType.JOIN_NORMAL;

        EnterMainGame.Inst.StartGame(
            GameRuntimeMP.GameLogin.name,
            GameRuntimeMP.GameLogin.followID,
            type,
            null,
            0,
            0,
            GameMessages.GamePlayMode.SINGLE,
            null);
    }

    public override void OnWitnessTotal(GameMessages.RpcWitnessTotal msg)
    {
        if (msg.num != m_TotalWitnessNum)
        {
            m_TotalWitnessNum = msg.num;
            m_Changed = true;
        }
    }

    public override void OnWitnessMy(GameMessages.RpcWitnessMy msg)
    {
        if (msg.num != m_MyWitnessNum)
        {
            m_MyWitnessNum = msg.num;
            m_Changed = true;
        }
    }
}
