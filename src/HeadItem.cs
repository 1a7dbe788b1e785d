/*
 * Fills a player head card from a PlayerPublicInfo: icon, name, sex, grade or level, VIP icon and
 * a link to the player's space. Every UI reference is optional and skipped when unassigned, so
 * card layouts can leave any of them out.
 */
using GameMessages;
using UnityEngine;
using UnityEngine.UI;

public class HeadItem : MonoBehaviour
{
    public Text m_AccountNameText;
    public RemoteTexture m_HeadIcon;
    public UIStateImage m_Sex;
    public BlueDiamondIcon m_BlueVipIcon;
    public GradeItem m_GradeItem;
    public Text m_LevelText;

    public PlayerSpaceButton m_PlayerSpaceBtn;

    private uint m_RoleID = 0;

    public void SetInfo(uint roleID, PlayerPublicInfo info)
    {
        // A null info leaves the card, including the stored role ID, unchanged.
        if (info == null)
        {
            return;
        }
        m_RoleID = roleID;

        if (m_PlayerSpaceBtn != null)
        {
            m_PlayerSpaceBtn.SetPlayerID(m_RoleID, -1);
        }
        if (m_Sex != null)
        {
            m_Sex.State = info.sex;
        }
        if (m_HeadIcon != null)
        {
            m_HeadIcon.SetTexture(info.iconURL);
        }
        if (m_AccountNameText != null)
        {
            m_AccountNameText.text = info.accountName;
        }
        if (m_GradeItem != null)
        {
            m_GradeItem.SetGrade(info.grade);
        }
        if (m_LevelText != null)
        {
            // The level text is shown only for a negative grade; for grade 0 or above it is hidden
            // and its text is left as it was.
            m_LevelText.gameObject.SetActive(info.grade < 0);
            if (info.grade < 0)
            {
                m_LevelText.text = "Lv " + info.levelInfo.level;
            }
        }
        if (m_BlueVipIcon != null)
        {
            m_BlueVipIcon.SetRoleID(m_RoleID);
        }
    }
}
