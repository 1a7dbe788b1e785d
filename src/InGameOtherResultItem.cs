/*
 * Fills one result row for another player and is shared by the match and team result pages.
 * SetPlayerInfo writes name, sex, head icon and follow state from the NameInfo. SetInfo adds the
 * rank and a floored value, and SetMatchInfo also writes the bean reward. SetTeamInfo adds a
 * flower button and, when a slider is assigned, the player's share of the total as a raw value or
 * a percentage. Several widgets are optional and are skipped when unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class InGameOtherResultItem : MonoBehaviour
{
	public UIRankText m_Rank;
	public Text m_ItemName;
	public Text m_ParamText;
    public FollowStateItem m_FollowStatus;
    public RemoteTexture m_HeadIcon;
    public UIStateImage m_Sex;
    public BlueDiamondIcon m_BlueVipIcon;
    public InGameFlowerButton m_FlowerButton;

    UInt32 m_RoleID;

	//for team use
	public Slider m_Slider;
	public bool m_ShowPercentage;

    //for match use
    public Text m_RewardText;

    void SetPlayerInfo(GameMessages.NameInfo nameInfo)
    {
        bool isNPC = nameInfo.npc;
        m_RoleID = nameInfo.id;
        m_ItemName.text = nameInfo.name;
        m_Sex.State = nameInfo.publicInfo.sex;
        m_HeadIcon.SetTexture(nameInfo.publicInfo.iconURL);
        if (m_FollowStatus != null)
        {
            m_FollowStatus.SetFollowInfo(nameInfo.id, nameInfo.publicInfo.accountName, false);
            // NPC rows hide the follow widget and the blue-diamond icon; for real players the icon
            // gets the role id instead.
            m_FollowStatus.gameObject.SetActive(!isNPC);
        }

        if (!isNPC)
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

	public void SetInfo(UInt32 id, int rank, float param, GameMessages.NameInfo nameInfo)
	{
        SetPlayerInfo(nameInfo);

		if (m_Rank != null)
		{
			m_Rank.text = rank.ToString();
		}
		// The value is floored, so 12.9 shows as "12".
		m_ParamText.text = Mathf.FloorToInt(param).ToString();
    }

    public void SetMatchInfo(UInt32 id, int rank, float param, int beans, GameMessages.NameInfo nameInfo)
    {
        SetInfo(id, rank, param, nameInfo);
        m_RewardText.text = beans.ToString();
    }

	public void SetTeamInfo(GameMessages.NameInfo nameInfo, int rank, int param, int total)
	{
        SetPlayerInfo(nameInfo);
		if (m_Rank != null)
		{
			m_Rank.text = rank.ToString();
		}
        if (m_FlowerButton != null)
        {
            m_FlowerButton.SetFlowerInfo(nameInfo.id, nameInfo.name);
        }

        if (m_Slider != null)
        {
			// Multiplying by 1.0f forces float division: 30 of 120 gives 0.25, shown as "25.0%"
			// because the % format multiplies by 100, or as "30" otherwise.
			float percent = param * 1.0f / total;
			if (m_ShowPercentage)
			{
				m_ParamText.text = string.Format("{0:0.0%}", percent);
			}
			else
			{
				m_ParamText.text = param.ToString();
			}

            m_Slider.value = percent;
        }
	}
}
