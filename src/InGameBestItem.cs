/*
 * Fills one player card from a summary and a name record: floored final and historical length,
 * kill total, nickname, avatar, sex, follow and flower buttons, and a blue-diamond icon for
 * non-NPC players. It keeps the role ID so IsMySelf can compare it with the local player's ID.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameBestItem : MonoBehaviour
{
    public Text m_LengthHisText;
    public Text m_LengthFinalText;
    public Text m_KillTotalText;
    public Text m_NickNameText;
    public UIStateImage m_HeadFrame;
    public RemoteTexture m_HeadIcon;
    public UIStateImage m_Sex;
    public UIPopup m_PlayerDetailUI;
    public BlueDiamondIcon m_BlueVipIcon;
    public Image m_TodayBestImage;
    public FollowStateItem m_FollowStatus;
    public FlowerButton m_FlowerStatus;

    uint m_RoleID;

    public void SetInfo(GameMessages.PlayerSummaryInfo info, GameMessages.NameInfo nameInfo)
    {
        // A null summary leaves the whole card unchanged, including m_RoleID.
        if (info == null)
            return;
        var npc = nameInfo.npc;
        m_RoleID = nameInfo.id;
        if (m_LengthHisText != null)
        {
            m_LengthHisText.text = Mathf.FloorToInt(info.maxLengthHis).ToString();
        }
        m_LengthFinalText.text = Mathf.FloorToInt(info.length).ToString();
        if (m_KillTotalText != null)
        {
            m_KillTotalText.text = info.totalKillCount.ToString();
        }

        // The badge shows when the first param1 value of TopOne is below this length, e.g. 950
        // against 1200.3. Otherwise the badge is hidden and the length text's parent is moved to y
        // 0.
        if (m_TodayBestImage != null && LocalPlayerDatabase.TopOne != null && LocalPlayerDatabase.TopOne.param1[0] < info.length)
        {
            m_TodayBestImage.gameObject.SetActive(true);
        }
        else if (m_TodayBestImage != null)
        {
            m_TodayBestImage.gameObject.SetActive(false);
            var trans = m_LengthFinalText.transform.parent;
            if (trans != null)
            {
                trans.localPosition = new Vector3(trans.localPosition.x, 0f, trans.localPosition.z);
            }
        }


        // Frame state 1 marks the local player; everyone else gets 0.
        m_HeadFrame.State = nameInfo.id == InGameScene.Inst.PlayerID ? 1 : 0;
        m_Sex.State = nameInfo.publicInfo.sex;
        m_HeadIcon.SetTexture(nameInfo.publicInfo.iconURL);
        m_NickNameText.text = nameInfo.name;
        m_FollowStatus.SetFollowInfo(nameInfo.id, nameInfo.publicInfo.accountName, npc);
        m_FlowerStatus.SetFlowerInfo(nameInfo.id, nameInfo.publicInfo.accountName, npc);
        // For NPCs the blue-diamond icon is hidden instead of being given a role ID.
        if (!npc)
        {
            if (m_BlueVipIcon != null)
            {
                m_BlueVipIcon.SetRoleID(m_RoleID);
            }
        }
        else
        {
            if (m_BlueVipIcon != null)
            {
                m_BlueVipIcon.gameObject.SetActive(false);
            }
        }

    }

    public bool IsMySelf
    {
        // m_RoleID holds the ID from the last SetInfo with a non-null summary and is 0 before
        // that.
        get { return m_RoleID == InGameSceneMP.Inst.PlayerID; }
    }
}
