using UnityEngine;

/// <summary>
/// A player's QQ blue-diamond badge; hidden unless the player is a blue-diamond VIP.
/// </summary>
public class BlueDiamondIcon : MonoBehaviour
{
    public UIStateImage m_Icon;     // 0 blue diamond, 1 super blue diamond
    public GameObject m_YearFlag;

    public void SetRoleID(uint roleID)
    {
        var info = BlueDiamondManager.Inst.GetVipInfo(roleID);
        bool vip = info != null && (info.isVip || info.isSuperVip);
        gameObject.SetActive(vip);
        if (vip)
        {
            m_Icon.State = info.isSuperVip ? 1 : 0;
            m_YearFlag.SetActive(info.isYearVip);
        }
    }
}
