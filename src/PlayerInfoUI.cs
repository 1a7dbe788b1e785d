using UnityEngine;
using UnityEngine.UI;
using GameMessages;

/// <summary>
/// A player card. Every widget is optional and skipped when unassigned.
/// </summary>
public class PlayerInfoUI : MonoBehaviour
{
    public Text m_AccountName;
    public RemoteTexture m_Icon;
    public UIStateImage m_Sex;
    public GradeItem m_Grade;
    public Text m_Age;
    public Text m_Region;
    public Text m_FollowNum;
    public Text m_FansNum;
    public Text m_FlowerNum;
    public BlueDiamondIcon m_BlueVipIcon;

    private uint m_RoleID;

    /// <summary>
    /// A zero roleID means the local player, as GradeInfoUI passes it.
    /// </summary>
    public void UseOtherPlayerInfo(PlayerPublicInfo info, uint roleID)
    {
        if (roleID == 0)
            roleID = LocalPlayerDatabase.LoginInfo.roleID;
        m_RoleID = roleID;

        if (m_AccountName != null)
            m_AccountName.text = info.accountName;
        if (m_Icon != null)
            m_Icon.SetTexture(info.iconURL);
        if (m_Sex != null)
            m_Sex.State = info.sex;
        if (m_Grade != null)
            m_Grade.SetGrade(info.grade);
        if (m_Age != null)
            m_Age.text = string.Format(Localization.AgeFormat, info.age);
        if (m_Region != null)
        {
            // The area reads "country region", as RemoteIPRegionManager gives it.
            string[] area = (info.area ?? string.Empty).Split(' ');
            m_Region.text = string.Format(Localization.RegionFormat, area[0], area.Length > 1 ? area[1] : string.Empty);
        }
        if (m_BlueVipIcon != null)
            m_BlueVipIcon.SetRoleID(roleID);

        if (m_FollowNum == null && m_FansNum == null && m_FlowerNum == null)
            return;
        // The local counts are at hand; another player's are asked for.
        if (roleID == LocalPlayerDatabase.LoginInfo.roleID)
        {
            var p = LocalPlayerDatabase.PlayerInfo;
            SetCounts(p.followNum, p.fansNum, p.flowerTotalNum);
        }
        else
        {
            var request = new HttpRequestRelationCount();
            request.requestRoleID = roleID;
            GameHttpManager.Inst.SendSlient<HttpResponseRelationCount>(request, response =>
            {
                // A later card for someone else makes this answer stale.
                if (this != null && m_RoleID == roleID)
                    SetCounts(response.followNum, response.fansNum, response.flowerTotalNum);
            });
        }
    }

    void SetCounts(int follow, int fans, int flowers)
    {
        if (m_FollowNum != null)
            m_FollowNum.text = string.Format(Localization.FollowNumFormat, follow);
        if (m_FansNum != null)
            m_FansNum.text = string.Format(Localization.FansNumFormat, fans);
        if (m_FlowerNum != null)
            m_FlowerNum.text = string.Format(Localization.FlowerNumFormat, flowers);
    }
}
