/*
 * Fills the team summary page. Outside witness mode it shows the local player's experience, coins
 * and rounds left from the team rewards. It then shows the team's rank, total length and game time
 * from the team summary, and skips either part when its data is null.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameSummaryMyTeamUI : MonoBehaviour
{
    public GameObject m_MyReward;
    public InGameExpItem m_ExpItem;
    public InGameSummaryCoinItem m_CoinItem;
    public InGameLeftRoundTdyItem m_LeftRoundTdyItem;
    public Text m_RankText;
    public Text m_LengthText;
    public Text m_GameTimeText;

    private void Start()
    {
        //观战模式隐藏自己的奖励显示
        m_MyReward.SetActive(!GameRuntimeMP.WitnessMode);

        //初始化自己的战绩
        if (!GameRuntimeMP.WitnessMode)
        {
            var reward = GameRuntimeMP.TeamGameRewards;
            if (reward != null)
            {
                m_ExpItem.SetInfo(LocalPlayerDatabase.PlayerInfo.publicInfo.levelInfo, reward.newLevelInfo, reward.addExp);
                m_CoinItem.SetRewardCoins(reward.rewardCoins);
                m_LeftRoundTdyItem.SetInfo(reward.leftRoundTdy);
            }
            else
            {
                Debug.LogWarning("InGameSummaryMyTeam GameReward is null");
            }
        }
        //初始化团队战绩
        var sum = GameRuntimeMP.TeamGameOverSummary;
        if (sum != null)
        {
            m_RankText.text = sum.rank.ToString();
            m_LengthText.text = sum.totalLength.ToString();
            var time = sum.gameTime;
            // Uses integer division and remainder: a game time of 125 shows as 2, the minute text,
            // 5, the second text.
            m_GameTimeText.text = string.Format("{0}{1}{2}{3}", time / 60, Localization.Minute, time % 60, Localization.Second);
        }
    }
}
