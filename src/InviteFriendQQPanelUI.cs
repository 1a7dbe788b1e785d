/*
 * Panel that shows the QQ friend invite count and award status. While enabled it refreshes the
 * shared invite info at once and then every 5 seconds, updating the count text and buttons after
 * each response; disabling stops the polling and sends one more refresh with no callback. Claiming
 * opens the invite box through BoxOpenUI using the last fetched boxId, then goes back from the
 * popup and refreshes carnival info.
 */
using UnityEngine;
using UnityEngine.UI;

public class InviteFriendQQPanelUI : MonoBehaviour
{

	void OnEnable()
    {
        CheckInviteInfo();
        InvokeRepeating("CheckInviteInfo", 5, 5);
    }

    void OnDisable()
    {
        InviteQQfriend.RefreshInviteQQFriendInfo(null);
        CancelInvoke("CheckInviteInfo");
    }

    public void OpenInviteQfriend()
    {
        QQgameToDll.Inst.openQQInviteBox();
    }

    public void ReceiveInviteAward()
    {
        GameMessages.HttpInviteQQFriendInfo inviteFriend = InviteQQfriend.MyInviteQQFriendInfo;  
        BoxOpenUI.OpenBoxByTypeID(m_BoxOpenUI, inviteFriend.boxId, GameMessages.BoxType.Invite, ()=> 
        {
            GetComponent<UIPopup>().GoBack();
            LocalPlayerDatabase.RefreshCarnivalInfo(null);
        });
    }

    private void CheckInviteInfo()
    {
        InviteQQfriend.RefreshInviteQQFriendInfo(UpdateInviteInfo);        
    }

    private void UpdateInviteInfo()
    {
        if (InviteQQfriend.MyInviteQQFriendInfo != null)
        {
            GameMessages.HttpInviteQQFriendInfo inviteFriend = InviteQQfriend.MyInviteQQFriendInfo;
            m_InviteNumTxt.GetComponent<Text>().text = string.Format(Localization.InviteQfriendNumTxt, inviteFriend.inviteNum, inviteFriend.awardTxt);
            // awardType 1 shows the claim button; 0 hides it; any other value hides it and labels
            // the other button as received. Missing info is treated like 0.
            if (inviteFriend.awardType == 1)
            {
                m_ReceiveBtn.gameObject.SetActive(true);
                m_NotReceiveBtn.GetComponentInChildren<Text>().text = Localization.ReceiveStr;
            }
            else if (inviteFriend.awardType == 0)
            {
                m_ReceiveBtn.gameObject.SetActive(false);
                m_NotReceiveBtn.GetComponentInChildren<Text>().text = Localization.ReceiveStr;
            }
            else
            {
                m_ReceiveBtn.gameObject.SetActive(false);
                m_NotReceiveBtn.GetComponentInChildren<Text>().text = Localization.ReceivedStr;
            }
        }
        else
        {
            m_ReceiveBtn.gameObject.SetActive(false);
            m_NotReceiveBtn.GetComponentInChildren<Text>().text = Localization.ReceiveStr;
        }
    }

    public BoxOpenUI m_BoxOpenUI;
    public Text m_InviteNumTxt;
    public Button m_ReceiveBtn;
    public Button m_NotReceiveBtn;
}
