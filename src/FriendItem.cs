/*
 * One row of the friends list, filled from index i of a follow-details response whose arrays are
 * read as parallel. A grade of zero or more shows the grade badge; a negative grade shows the
 * level text instead. The status picks the action buttons, and any status other than 0, 1 or 2
 * leaves them unchanged. Invite adds or removes this friend in FriendsUI's invite list and
 * relabels the button. Watch and join start a game aimed at this friend's role ID with different
 * join types.
 */
using UnityEngine;
using UnityEngine.UI;
using GameMessages;

public class FriendItem : MonoBehaviour 
{
	public BlueDiamondIcon m_BlueVipIcon;
    public Text m_AccountName;
    public RemoteTexture m_Icon;
    public UIStateItem m_OnlineStatus;   
    public GradeItem m_Grade;
    public Text m_Level;
    public UIStateImage m_Sex;
    public PlayerSpaceButton m_PlayerSpaceButton;
    public GameObject m_InviteBtn;
    public GameObject m_WatchBtn;
    public GameObject m_JoinBtn;
    public void SetInfo(HttpResponseFollowDetails msg, int i, int idxInPage, bool isInvited = false)
    {
        m_RoleID = msg.roleID[i];
        m_AccountName.text = msg.names[i];
        // idxInPage counts across pages, not just within this page.
        m_PlayerSpaceButton.SetPlayerID(m_RoleID, idxInPage);
        m_Icon.SetTexture(msg.icons[i]);
        m_Grade.SetGrade(msg.grade[i]);
        m_Grade.gameObject.SetActive(msg.grade[i] >= 0);
        m_Level.text = string.Format(Localization.LevelFormat, msg.level[i]);
        m_Level.gameObject.SetActive(msg.grade[i] < 0);
        m_Sex.State = msg.sex[i];
        // Only sets the invited state. A false value leaves m_Invited and the label as the
        // template had them.
        if (isInvited)
        {
            m_Invited = true;
            m_InviteBtn.GetComponentInChildren<Text>().text = Localization.InvitedTxt;
        }
        // The online status and blue VIP icon are optional, and rows without them skip those
        // steps.
        if(m_OnlineStatus != null)
            m_OnlineStatus.State = msg.status[i];       
		if(m_BlueVipIcon != null)			
			m_BlueVipIcon.SetRoleID(m_RoleID);
        SetButtonStatus(msg.status[i]);
    }

    private void SetButtonStatus(int status)
    {
        // Status 0 hides all buttons, 1 shows only invite, and 2 shows watch and join.
        if(status == 0)
        {
            m_InviteBtn.SetActive(false);
            m_WatchBtn.SetActive(false);
            m_JoinBtn.SetActive(false);
        }
        else if (status == 1)
        {
            m_InviteBtn.SetActive(true);
            m_WatchBtn.SetActive(false);
            m_JoinBtn.SetActive(false);
        }
        else if (status == 2)
        {
            m_InviteBtn.SetActive(false);
            m_WatchBtn.SetActive(true);
            m_JoinBtn.SetActive(true);
        }
    }

    public void Invite()
    {
        // m_Invited mirrors FriendsUI's list. InviteItem returns false only once the list is full,
        // which shows the full tip.
        if (!m_Invited)
        {
            if (FriendsUI.Inst.InviteItem(m_RoleID))
            {
                m_Invited = true;
                m_InviteBtn.GetComponentInChildren<Text>().text = Localization.InvitedTxt;
                UILobby.Current.ShowTips(string.Format(Localization.InvitedTips, m_AccountName.text));
            }
            else
                UILobby.Current.ShowTips(Localization.InviteFullTips);
        }
        else
        {
            // Relabels only if the ID was actually removed from the list, otherwise nothing
            // changes.
            if (FriendsUI.Inst.CancelInviteItem(m_RoleID))
            {
                m_Invited = false;
                m_InviteBtn.GetComponentInChildren<Text>().text = Localization.InvitingTxt;
                UILobby.Current.ShowTips(string.Format(Localization.InviteCancelTips, m_AccountName.text));
            }
        }
    }

    public void WatchGame()
    {
        // Same call as JoinGame except the join type, which enters as a witness.
        EnterMainGame.Inst.StartGame(GameLobbyUI.Inst.m_NameField.text, m_RoleID, JoinType.JOIN_WITNESS, null, 0, 0, GamePlayMode.SINGLE, null);
    }

    public void JoinGame()
    {
        EnterMainGame.Inst.StartGame(GameLobbyUI.Inst.m_NameField.text, m_RoleID, JoinType.JOIN_FRIEND, null, 0, 0, GamePlayMode.SINGLE, null);
    }

    private uint m_RoleID;
    private bool m_Invited;
}
