/*
 * One row of the flower ranking. SetInfo fills the name, icon, sex state and received count, and
 * keeps the public info and role ID. ShowPlayerDetail uses these to open the detail popup for that
 * same player.
 */
using UnityEngine;
using UnityEngine.UI;
using GameMessages;

public class FlowerRankItem : MonoBehaviour
{
    public Text m_AccountName;
    public RemoteTexture m_AccountIcon;
    public UIStateImage m_SexImage;
    public Text m_FlowerNum;
    public UIPopup m_PlayerDetailUI;
	public BlueDiamondIcon m_BlueVipIcon;

    private PlayerPublicInfo m_Info;
    private uint m_RoleID;

    public void SetInfo(PlayerPublicInfo info, int flowerNum, uint roleID)
    {
        m_AccountName.text = info.accountName;
        m_AccountIcon.SetTexture(info.iconURL);
        m_SexImage.State = info.sex;
        m_FlowerNum.text = string.Format(Localization.FlowerReceiveNumFormat, flowerNum);
        m_Info = info;
        m_RoleID = roleID;
        // The blue VIP icon is optional, and rows without one skip it.
        if (m_BlueVipIcon != null)
            m_BlueVipIcon.SetRoleID(roleID);
    }

    public void ShowPlayerDetail()
    {
        UILobby.Current.Popup(m_PlayerDetailUI);
        UILobby.Current.CurrentPopup().GetComponent<PlayerDetailUI>().SetInfo(m_Info, m_RoleID, false);
    }
}
