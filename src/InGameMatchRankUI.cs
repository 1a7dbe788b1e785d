/*
 * Builds the match results page on start. It hides the in-game scene, then fills in the local
 * player's rank, floored length, profile info and name. It lists up to m_RankCount entries from
 * the summary's ranks array by cloning a hidden row template. GameRuntimeMP.MatchGameOverSummary
 * must be set before Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameMatchRankUI : MonoBehaviour
{
	public UIRankText m_MyRank;
	public Text m_MyLength;
    public Text m_RewardCount;
	public Text m_MyName;

	public GameObject m_Reward;
	public GameObject m_ContiueButton;

	public PlayerInfoUI m_PlayerInfoUI;
	public InGameOtherResultItem m_ResultItemTemplate;
	public Transform m_Content;

	public int m_RankCount = 5;

	void Start()
	{
		InGameSceneMP.Inst.gameObject.SetActive(false);
        m_ResultItemTemplate.gameObject.SetActive(false);
		
		GameMessages.MatchSummaryRankInfo self = GameRuntimeMP.MatchGameOverSummary.self;
        GameMessages.MatchSummaryRankInfo[] ranks = GameRuntimeMP.MatchGameOverSummary.ranks;

        m_MyRank.text = string.Format(Localization.RankFormat, self.rank);
		m_MyLength.text = Mathf.FloorToInt(self.length).ToString();
		m_PlayerInfoUI.UseOtherPlayerInfo(self.nameInfo.publicInfo, self.nameInfo.id);
		m_MyName.text = self.nameInfo.name;
        // In witness mode the reward and continue button stay hidden and the bean count is not
        // written.
        m_Reward.gameObject.SetActive(!GameRuntimeMP.WitnessMode);
        m_ContiueButton.SetActive(!GameRuntimeMP.WitnessMode);
        if (!GameRuntimeMP.WitnessMode)
        {
            m_RewardCount.text = string.Format(Localization.CountFormat, self.beans);
        }

		// Caps the list: 8 ranks with m_RankCount 5 show the first 5, and 3 ranks show all 3, in
		// array order.
		int rankCount = (ranks.Length > m_RankCount) ? m_RankCount : ranks.Length;
		for (int i = 0; i < rankCount; i++)
		{
            GameMessages.MatchSummaryRankInfo info = ranks[i];
			InGameOtherResultItem resultItem = Instantiate(m_ResultItemTemplate);
			resultItem.gameObject.SetActive(true);
			resultItem.transform.SetParent(m_Content, false);
			resultItem.SetMatchInfo(info.nameInfo.id, info.rank, info.length, info.beans, info.nameInfo);
		}
	}
}
