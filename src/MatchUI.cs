/*
 * Lobby screen for a match with a preliminary phase and a final. OnEnterUI requests the match
 * summary and flags the ranking. Update sends the rank request on the next frame, and
 * UpdateRankInfo fills the player's rank rows and up to four top entries. Dates and open hours
 * come from LocalPlayerDatabase.MatchInfo. While enabled, UpdateTimerState runs every half second
 * and uses the current time to pick the start button state, the phase effect and the pre-open
 * countdown. The summary status changes what the daily rank rows and the start button show.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MatchUI : UIEventListener
{
    public Text m_PreDate;
    public Text m_FinalDate;
    public Text m_OpenHour;
    /// <summary>
    /// Compared with openHour minus the current timestamp. With 600, the countdown shows only when
    /// that gap is between 1 and 599.
    /// </summary>
    public int m_PreOpenTime = 600;

    [System.Serializable]
    public class MyInfoItem
    {
        public Text m_Rank;
        public Text m_Bean;
    }
    public MyInfoItem m_MyInfoTop;
    public MyInfoItem m_MyInfoDay;
    public MyInfoItem m_MyInfoAll;
    public UITimeText m_TimeCountdown;

    public GameObject m_LeftPanel;
    public Transform m_TopRankContent;
    public MatchTopRankItem m_TopRankItemTemplate;
    public UITabPage m_RankTabPage;
    public UIStateItem m_RankInfo;

    public UIStateItem m_StartButton;

    public GameObject m_EffectFxPre;
    public GameObject m_EffectFxFinal;
    public UIPopup m_MatchSummaryUI;
    public UIPopup m_WitnessUI;

    private List<MatchTopRankItem> m_Items = new List<MatchTopRankItem>();
    private GameMessages.HttpResponseMatchSummary m_MatchSummaryInfo;

    void Start()
    {
        m_TopRankItemTemplate.gameObject.SetActive(false);
        // Stays hidden until UpdateTimerState first runs and shows it.
        m_StartButton.gameObject.SetActive(false);
        m_LeftPanel.SetActive(false);
        m_EffectFxPre.SetActive(false);
        m_EffectFxFinal.SetActive(false);
    }

    void OnEnable()
    {
        // First runs after half a second, and OnDisable stops it, so the timer only ticks while
        // enabled.
        InvokeRepeating("UpdateTimerState", 0.5f, 0.5f);
    }

    void OnDisable()
    {
        CancelInvoke("UpdateTimerState");
    }

    private bool m_RankDirty;
    void Update()
    {
        if (m_RankDirty)
        {
            var request = new GameMessages.HttpRequestMatchRankInfo();
            GameHttpManager.Inst.Send<GameMessages.HttpResponseMatchRankInfo>(request, UpdateRankInfo);
            // Cleared after sending, so flags set within one frame produce one request.
            m_RankDirty = false;
        }
    }

    public override void OnEnterUI()
    {
        m_RankInfo.State = 0;
        // The rank request is deferred to Update rather than sent here.
        m_RankDirty = true;

        var request = new GameMessages.HttpRequestMatchSummary();
        GameHttpManager.Inst.Send<GameMessages.HttpResponseMatchSummary>(request, OnMatchSummary);
    }

    private void OnMatchSummary(GameMessages.HttpResponseMatchSummary info)
    {
        m_MatchSummaryInfo = info;
        UpdateContent();

        // A status of 1 to 4 becomes popup state 0 to 3 through status - 1; for example, status 4
        // gives state 3.
        if(info != null && info.statusShow && info.status != 0)
        {
            UILobby.Current.Popup(m_MatchSummaryUI);
            var matchSummary = UILobby.Current.CurrentPopup().GetComponent<MatchSummaryUI>();
            matchSummary.m_State.State = info.status - 1;
            matchSummary.m_BeansNum.text = info.totalBeans.ToString();
            matchSummary.m_CoinsNum.text = info.coinsReward.ToString();
        }
    }

    private void UpdateContent()
    {
        var info = LocalPlayerDatabase.MatchInfo;
        if (info != null)
        {
            // FormatDate gives a two-digit month and day joined by a dot. The preliminary range
            // puts a dash between two of these.
            m_PreDate.text = string.Format("{0}-{1}", FormatDate(info.preStartDate), FormatDate(info.preEndDate));
            m_FinalDate.text = FormatDate(info.finalDate);
            m_OpenHour.text = string.Format("{0:HH:mm}-{1:HH:mm}", UtcTimeStamp.GetDate(info.openHour), UtcTimeStamp.GetDate(info.closeHour));
            UpdateTimerState();
        }
    }

    private void UpdateRankInfo(GameMessages.HttpResponseMatchRankInfo msg)
    {
        if (msg.topRanks == null || msg.topRanks.Length == 0)
        {
            m_LeftPanel.SetActive(false);
        }
        else
        {
            m_LeftPanel.SetActive(true);

            // The top and day rows both get the daily values. The all row uses totals and passes
            // daily as false, so it always shows the plain rank.
            SetMyInfo(m_MyInfoTop, msg.beansToday, msg.rankToday, msg.maxRankToday);
            SetMyInfo(m_MyInfoDay, msg.beansToday, msg.rankToday, msg.maxRankToday);
            SetMyInfo(m_MyInfoAll, msg.beansTotal, msg.rankTotal, msg.maxRank, false);
            UpdateTopRanks(msg.topRanks);
        }
        Debug.Log(name + ":UpdateRankInfo");

    }
    private void SetMyInfo(MyInfoItem item, int bean, int rank, int maxRank, bool daily = true)
    {
        item.m_Bean.text = bean.ToString();
        // The plain rank is shown with no summary, for the totals row, or at status 0. Rank 0
        // means out of ranking and shows MatchOutOfRank with maxRank.
        if (m_MatchSummaryInfo == null || !daily || m_MatchSummaryInfo.status == 0)
            item.m_Rank.text = (rank == 0) ? string.Format(Localization.MatchOutOfRank,maxRank) : rank.ToString();
        else
        {
            switch (m_MatchSummaryInfo.status)
            {
                case 2:
                case 3:
                    // For statuses 2 and 3, the real rank appears only after preEndDate; before
                    // that the row reads MatchEnterFinal. Statuses outside 1 to 4 leave the text
                    // unchanged.
                    if (UtcTimeStamp.Now > LocalPlayerDatabase.MatchInfo.preEndDate)
                        item.m_Rank.text = (rank == 0) ? string.Format(Localization.MatchOutOfRank,maxRank) : rank.ToString();
                    else
                        item.m_Rank.text = Localization.MatchEnterFinal;
                    break;
                case 1:
                    item.m_Rank.text = Localization.MatchFailFinal;
                    break;
                case 4:
                    item.m_Rank.text = Localization.MatchEnd;
                    break;
            }
        }
    }
    private void UpdateTopRanks(GameMessages.MatchTopRankInfo[] topRanks)
    {
        // Old rows are destroyed first, so each response fully replaces the list.
        for (int i = 0; i < m_Items.Count; i++)
        {
            Destroy(m_Items[i].gameObject);
        }
        m_Items.Clear();

        // At most four entries are shown, even when the server sends more.
        for (int i = 0; i < topRanks.Length && i < 4; i++)
        {
            var go = GameObject.Instantiate(m_TopRankItemTemplate);
            go.gameObject.SetActive(true);
            go.transform.SetParent(m_TopRankContent, false);
            // The index i is passed as the entry's position in the list, starting at 0.
            go.SetInfo(i, topRanks[i].roleID, topRanks[i]);
            m_Items.Add(go);
        }
    }

    private string FormatDate(int timeStamp)
    {
        var time = UtcTimeStamp.GetDate(timeStamp);
        return string.Format("{0:00}.{1:00}", time.Month, time.Day);
    }
    
    private void UpdateTimerState()
    {
        m_StartButton.gameObject.SetActive(true);

        var info = LocalPlayerDatabase.MatchInfo;
        int now = UtcTimeStamp.Now;
        // Three time windows: before preStartDate the button waits. Before finalDate, the pre
        // effect plays until preEndDate, then the final effect. From finalDate on, only the
        // ranking remains.
        if (info.preStartDate > now)
        {
            m_StartButton.State = 0; // wait

            m_EffectFxPre.SetActive(false);
            m_EffectFxFinal.SetActive(false);
        }
        else if (info.finalDate > now)
        {
            if (info.preEndDate > now)
            {
                m_EffectFxPre.SetActive(true);
                m_EffectFxFinal.SetActive(false);
            }
            else
            {
                m_EffectFxPre.SetActive(false);
                m_EffectFxFinal.SetActive(true);
            }

            // No summary or status 0, 2 or 3 allows the challenge. Status 1 switches to witness
            // and 4 to the end state. Any other status keeps the previous button state.
            if (m_MatchSummaryInfo == null || m_MatchSummaryInfo.status == 0 || m_MatchSummaryInfo.status == 2 || m_MatchSummaryInfo.status == 3)
            {
                m_StartButton.State = 1; // challenge
                // If openHour is 300 ahead and m_PreOpenTime is 600, the countdown shows 300. A
                // gap of zero or less, or 600 or more, hides it.
                int timeDiff = info.openHour - now;
                if (timeDiff > 0 && timeDiff < m_PreOpenTime)
                {
                    m_TimeCountdown.gameObject.SetActive(true);
                    m_TimeCountdown.SetTime(timeDiff);
                }
                else
                    m_TimeCountdown.gameObject.SetActive(false);
            }
            else if(m_MatchSummaryInfo.status == 1)
            {
                m_StartButton.State = 3; // witness
            }
            else if (m_MatchSummaryInfo.status == 4)
            {
                m_StartButton.State = 2; // end, rank only
            }
        }
        else
        {
            m_StartButton.State = 2; // end, rank only
            m_EffectFxPre.SetActive(false);
            m_EffectFxFinal.SetActive(false);
        }
    }

    public void OnStartGameClicked(bool witness)
    {
        // When CheckMatchDateTime returns false, the click does nothing.
        if (LocalPlayerDatabase.CheckMatchDateTime())
        {
            if (witness)
            {
                UILobby.Current.Popup(m_WitnessUI);
            }
            else
            {
                // Enters match mode, and OnMatchEntered runs as the callback once the game is
                // entered.
                EnterMainGame.Inst.StartGame(GameLobbyUI.Inst.m_NameField.text, 0, GameMessages.JoinType.NONE, null, 0, 0, GameMessages.GamePlayMode.MATCH, OnMatchEntered);
            }
        }
    }

    void OnMatchEntered()
    {
        GameRuntimeMP.EnteredGameFromMatch = true;
    }

    public void OnExpandClicked()
    {
        m_RankInfo.State = 1;
        // Expanding resets the tabs to the default one and clears every tab's rank view. Each
        // tab's content is expected to carry a RankViewUI.
        m_RankTabPage.SetSelectedTabIndex(m_RankTabPage.m_DefaultTabIndex);
        for (int i = 0; i < m_RankTabPage.m_Buttons.Count; i++)
        {
            var item = m_RankTabPage.m_Buttons[i];
            var view = item.m_TabContent.GetComponent<RankViewUI>();
            view.ClearItems();
        }
    }

    public void OnShrinkClicked()
    {
        m_RankInfo.State = 0;
        // Shrinking re-requests the rank info for the compact panel on the next frame.
        m_RankDirty = true;
    }
}
