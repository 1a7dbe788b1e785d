/*
 * One incoming game invitation with an auto-cancel countdown. SetInfo shows the inviter and team
 * state, and starts Countdown once per second. Reaching zero calls Cancel, which stops the timer
 * and destroys the item. Confirm joins the inviter's game, but first asks for confirmation when
 * the inviter has no team and a lower room grade.
 */
using UnityEngine;
using GameMessages;
using UnityEngine.UI;

public class FriendInviteItem : MonoBehaviour
{
    public PlayerInfoUI m_PlayerInfo;
    public UIStateItem m_TeamState;
    public Text m_TimeText;
    public int m_AutoCancelTime = 15;

    private InviterInfo m_Info;
    private int m_SelfRoomGradeId;

    private int m_CountdownTime;

    public void SetInfo(InviterInfo info, int selfRoomGradeId)
    {
        m_Info = info;
        m_SelfRoomGradeId = selfRoomGradeId;
        m_PlayerInfo.UseOtherPlayerInfo(info.publicInfo, info.roleID);
        m_TeamState.State = (info.teamID != 0) ? 1 : 0;
        // The +1 offsets the immediate Countdown call, which decrements first. With 15, the first
        // shown value is 15, then 14, down to 0.
        m_CountdownTime = m_AutoCancelTime + 1;
        Countdown();
        InvokeRepeating("Countdown", 1, 1);
    }

    private void Countdown()
    {
        if (--m_CountdownTime <= 0)
            Cancel();
        m_TimeText.text = m_CountdownTime.ToString() + Localization.Second;
    }

    public void Confirm()
    {
        // Hidden rather than destroyed here. The yes path, through DoEnterGame, and the no path
        // both end in Cancel, which destroys the item.
        gameObject.SetActive(false);

        if (m_Info.teamID == 0 && m_SelfRoomGradeId > m_Info.roomGradeId)
        {
            UILobby.Current.ShowMessageBoxYesNo(Localization.InviteOverlvl, Localization.MsgBoxConfirm, Localization.MsgBoxCancel, Localization.MsgBoxTitle, DoEnterGame, Cancel);
        }
        else
        {
            DoEnterGame();
        }
        
    }

    public void Cancel()
    {
        CancelInvoke("Countdown");
        Destroy(gameObject);
    }

    private void DoEnterGame()
    {
        EnterMainGame.Inst.StartGame(GameLobbyUI.Inst.m_NameField.text, m_Info.roleID, JoinType.JOIN_FRIEND, null, 0, 0, GamePlayMode.SINGLE, null);
        Cancel();
    }
}
