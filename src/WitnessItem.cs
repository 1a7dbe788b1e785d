/*
 * One entry in the spectate list: shows the watched player's head card, a single highlighted stat
 * for today, a viewer count, and the time until that player's game ends. A once-per-second timer,
 * running while the item is enabled, updates the remaining time and hides the item when it reaches
 * zero; clicking starts the game in witness mode on that player.
 */
using GameMessages;
using UnityEngine;
using UnityEngine.UI;

public class WitnessItem : MonoBehaviour
{
    public HeadItem m_HeadItem;
    /// <summary>
    /// Thresholds that pick which of today's stats SetInfo highlights; each is compared with a
    /// strict greater-than.
    /// </summary>
    public int m_MaxAccelerateSecTdyLimit = 30;
    public int m_MaxContinueKillTdyLimit = 15;
    public int m_MaxLengthTdyLimit = 25000;
    public Text m_TdyDataText;
    public Text m_TdyDataNumText;
    public Text m_WitnessCountText;
    public UITimeText m_LeftTimeText;

    private uint m_OtherPlayerID;
    private int m_GameOverTimeStamp;

    void OnEnable()
    {
        InvokeRepeating("UpdateLeftTime", 0f, 1f);
    }

    void OnDisable()
    {
        CancelInvoke();
    }

    void UpdateLeftTime()
    {
        // m_GameOverTimeStamp is 0 until SetInfo runs, which gives 0 seconds left, so SetInfo has
        // to be called before the first tick or the item hides itself.
        if (m_LeftTimeText != null && m_GameOverTimeStamp >= 0)
        {
            int sec = Mathf.Max(0, m_GameOverTimeStamp - UtcTimeStamp.Now);
            m_LeftTimeText.SetTime(sec);
            if (sec == 0)
            {
                // Hiding stops the timer through OnDisable and leaves an inactive child that
                // WitnessUI.CheckList takes as a cue to refresh the list.
                this.gameObject.SetActive(false);
            }
        }
    }

    public void SetInfo(WitnessItemInfo info)
    {
        m_OtherPlayerID = info.roleID;
        m_GameOverTimeStamp = info.gameOverTime;
        m_HeadItem.SetInfo(info.roleID, info.publicInfo);
        //比赛排名
        if (info.matchRank > 0)
        {
            m_TdyDataText.text = Localization.MatchRankTxt;
            m_TdyDataNumText.text = info.matchRank.ToString();
        }
        //今日最快4 > 30s
        else if (info.maxAccelerateSecTdy > m_MaxAccelerateSecTdyLimit || (info.maxContinueKillTdy <= m_MaxContinueKillTdyLimit && info.maxLengthTdy <= m_MaxLengthTdyLimit))                
        {            
            m_TdyDataText.text = Localization.MaxAccelerateSec;
            m_TdyDataNumText.text = info.maxAccelerateSecTdy + Localization.Second;
        }
        //击杀 > 15
        else if (info.maxContinueKillTdy > m_MaxContinueKillTdyLimit)
        {
            m_TdyDataText.text = Localization.MaxContinueKill;
            m_TdyDataNumText.text = info.maxContinueKillTdy.ToString();
        }
        //长度 > 25000
        else if (info.maxLengthTdy > m_MaxLengthTdyLimit)
        {
            m_TdyDataText.text = Localization.MaxLengthTdy;
            m_TdyDataNumText.text = info.maxLengthTdy.ToString();
        }

        //观战人数
        m_WitnessCountText.text = FakeWitnessCount(info.witnessCount).ToString();
    }

    /// <summary>
    /// Unity's integer Random.Range excludes its upper bound: 3 viewers become 4 to 6, 10 become 13
    /// to 15, and 20 become (int)26.0 plus 1 to 4, that is 27 to 30.
    /// </summary>
    private int FakeWitnessCount(int realCount)
    {
        if (realCount < 5)
        {
            return realCount + Random.Range(1, 4);
        }
        else if (realCount < 20)
        {
            return realCount + Random.Range(3, 6);
        }
        else
        {
            return (int)(realCount * 1.3f) + Random.Range(1, 5);
        }
    }

    public void OnClickWitness()
    {
        // Joins as a spectator of m_OtherPlayerID using the name currently typed in the lobby; the
        // WITNESS event is reported from the callback passed to StartGame.
        EnterMainGame.Inst.StartGame(GameLobbyUI.Inst.m_NameField.text, m_OtherPlayerID, JoinType.JOIN_WITNESS, null, 0, 0, GamePlayMode.SINGLE, () =>
        {
            LocalPlayerDatabase.ReportEvent(GameMessages.Event.WITNESS, 5.ToString(), string.Empty);
        });
    }
}
