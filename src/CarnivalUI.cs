/*
 * Drives the carnival lottery screen. It copies LocalPlayerDatabase.CarnivalInfo into the
 * remaining-draw and open-date labels. On a draw it checks the time window and the remaining count
 * before sending a wheel-click request. The response is kept in m_WheelResponse and the TurnTable
 * spins to the returned grid; 0.3 s after the spin ends, DoLotteryResult opens the result popup.
 * Public-reward polling on page 0 is paused when the request goes out and restarted by the popup's
 * continue callback, which forces both reward pages to refresh.
 */
using DG.Tweening;
using GameMessages;
using UnityEngine;
using UnityEngine.UI;
using AC.Audio;

public class CarnivalUI : UIEventListener
{
    public AudioItem m_ClickLotteryAudio;
    public Text m_OpenTimeText;
    public Text m_LotteryTimesText;
	public Button m_BlockButton;
    public TurnTable m_TurnTable;
    public RawImage m_HeadImage;
    public UIPopup m_LotteryResult;
    public UIPage m_WitnessPrefab;
    public UIPage m_MatchPrefab;
    public RewardPageUI[] m_Pages;

    public UITabPage m_TabPage;

    HttpResponseWheelInfo m_WheelInfo;
    HttpResponseWheelClick m_WheelResponse;

    /// <summary>
    /// Assumes m_Pages is ordered like the tabs; a selected index past the array end throws.
    /// </summary>
    RewardPageUI ActivePage
    {
        get
        {
            return m_Pages[m_TabPage.GetSelectedTabIndex()];
        }
    }

    void Start()
    {
        LocalPlayerDatabase.RefreshRewardAddress();
        // Paired with the removal in OnDestroy; without that, the static event would keep calling
        // into a destroyed component.
        LocalPlayerDatabase.OnCarnivalInfoChanged += OnCarnivalInfoChanged;
    }

    void OnDestroy()
    {
        LocalPlayerDatabase.OnCarnivalInfoChanged -= OnCarnivalInfoChanged;
    }

    public override void OnEnterUI()
    {
        EnableBlockButton(false);
        m_TabPage.SetSelectedTabIndex(0);
        OnCarnivalInfoChanged();
    }

    public void OnTabChanged()
    {
        int activeIndex = m_TabPage.GetSelectedTabIndex();
        for(int i = 0; i < m_TabPage.m_Buttons.Count; i++)
        {
            // The selected tab goes to sibling index 1 and the rest to 0. With two buttons under
            // one parent, the selected one ends up last and is drawn on top.
            m_TabPage.m_Buttons[i].transform.SetSiblingIndex(i == activeIndex ? 1 : 0);
        }
    }

    void OnCarnivalInfoChanged()
    {
        m_WheelInfo = LocalPlayerDatabase.CarnivalInfo;
        m_LotteryTimesText.text = m_WheelInfo.remainTimes.ToString();
        m_OpenTimeText.text = string.Format("{0}-{1}", FormatDate(m_WheelInfo.startTime), FormatDate(m_WheelInfo.endTime));
        Debug.Log("OnCarnivalInfoChanged");
    }

    public void OnLottery()
    {
        if (UtcTimeStamp.Now < m_WheelInfo.startTime)
        {
            UILobby.Current.ShowTips(Localization.ActivityTooEarly);
            return;
        }

        if (UtcTimeStamp.Now > m_WheelInfo.endTime)
        {
            UILobby.Current.ShowTips(Localization.ActivityTooLate);
            return;
        }

        if (m_WheelInfo.remainTimes <= 0)
        {
            UILobby.Current.ShowTips(Localization.LotteryTimesEmptyTips);
            return;
        }

        GameHttpManager.Inst.Send<HttpResponseWheelClick>(new HttpRequestWheelClick(), OnLotteryResponse);
        // PauseRequestPublicRewards does nothing on a MyReward page, so page 0 must be the public
        // list for polling to stop during the draw.
        m_Pages[0].PauseRequestPublicRewards();
    }

    void OnLotteryResponse(HttpResponseWheelClick response)
    {
        // Kept for DoLotteryResult, which reads it only after the spin has finished.
        m_WheelResponse = response;
        LocalPlayerDatabase.RefreshCarnivalInfo();
        // The block button object stays active from here until DoLotteryResult turns it off.
        EnableBlockButton(true);
        m_TurnTable.StartTurn(response.gridID, OnTurnTableComplete);
        Debug.Log("Lottery gridID=" + response.gridID + " , itemID=" + response.itemID + " , itemCount=" + response.itemCount);
    }

    void OnTurnTableComplete()
    {
        Invoke("DoLotteryResult", 0.3f);
    }

    void DoLotteryResult()
    {
        EnableBlockButton(false);
        UILobby.Current.Popup(m_LotteryResult);
        // Relies on CurrentPopup being the popup just opened. Its continue callback restarts the
        // polling paused in OnLottery.
        UILobby.Current.CurrentPopup().GetComponent<LotteryResultUI>().SetResult(m_WheelResponse.itemID, m_WheelResponse.itemCount, delegate() {
            m_Pages[0].ForceRequestRewards();
            m_Pages[1].ForceRequestRewards();
        });
        LocalPlayerDatabase.RefreshAssetsInfo();
    }

    void EnableBlockButton(bool enable)
    {
        m_BlockButton.gameObject.SetActive(enable);
    }

    string FormatDate(int timeStamp)
    {
        System.DateTime time = UtcTimeStamp.GetDate(timeStamp);
        return string.Format(Localization.MonthDayFormat, time.Month, time.Day);
    }
    public void OnPlayAudio()
    {
        SoundManager.PlayOnce(m_ClickLotteryAudio);
    }

    public void OnGotoMatch()
    {
        if(LocalPlayerDatabase.CheckMatchDateTime())
        {
            UILobby.Current.GoToPage(m_MatchPrefab);
        }
    }

    public void OnGotoWitness()
    {
        if(LocalPlayerDatabase.CheckMatchDateTime())
        {
            UILobby.Current.GoToPage(m_WitnessPrefab);
        }            
    }
}
