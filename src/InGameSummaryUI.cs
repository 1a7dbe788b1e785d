/*
 * Drives the post-game summary as a run of pages indexed by the State enum, from m_StartState to
 * m_EndState. Awake hides every page and the box page. OnEnable waits for any fade-in before
 * StartShowSummary runs, which shows the box animation once when a box was won and otherwise opens
 * the current page. The forward and back handlers move one state at a time. Clicks on buttons
 * other than the navigation ones are passed to the current page so its countdown stops. While the
 * summary is up, a heartbeat is sent every 30 seconds.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InGameSummaryUI : MonoBehaviour
{

    [Serializable]
    public enum State
    {
        ShowBestAndTopScorer,
        ShowRanks,
        ShowSelfAnalysis,
        ShowTeamRank,
        ShowTeamSummary,
        ShowMatchRank,
    }

    public State m_StartState;
    public State m_EndState;
    public Button m_LeftButton;
    public Button m_RightButton;
    public Button m_AnyPlaceButton;

    private Color m_OriginColor;
    public GameObject m_FreeFlower;
    public Text m_FreeFlowerText;

    public InGameSummaryPageUI[] m_Pages;
    public InGameSummaryBoxUI m_BoxPage;
    public InGameSummaryBottomItem m_BottomItem;

    private bool m_IsShowedBoxAnimation;

    private State m_CurrentState;

    InGameSummaryPageUI CurrentPage
    {
        // The page index is the state's offset from the start state: with a start of ShowRanks (1)
        // and a current state of ShowSelfAnalysis (2), this returns m_Pages[1].
        get { return m_Pages[m_CurrentState - m_StartState]; }
    }

    void Awake()
    {
        //设置按钮状态
        if (m_StartState != m_EndState)
        {
            m_OriginColor = m_LeftButton.GetComponentInChildren<Image>().color;
            SetAroundButtonVisible(false);
            AddClickSomeButtonListener();
            // In single mode with witness mode on, paging stops at ShowRanks.
            if (GameRuntimeMP.SingleMode && GameRuntimeMP.WitnessMode)
            {
                m_EndState = State.ShowRanks;
            }
        }
        //初始化所有状态
        for (var i = 0; i < m_Pages.Length; i++)
        {
            m_Pages[i].gameObject.SetActive(false);
        }
        if (m_BoxPage != null)
        {
            m_BoxPage.gameObject.SetActive(false);
        }
        m_CurrentState = m_StartState;
    }

    void Start()
    {
        StatisticsReport.Inst.ActiveStat("InGameUI_Summary");
        InGameSceneMP.Inst.gameObject.SetActive(false);
        // The first heartbeat is sent after 30 seconds, then one every 30 seconds.
        InvokeRepeating("TimerHeartbeat", 30, 30);
        Debug.Log("OnSummary " + gameObject.name);
    }

    void OnEnable()
    {
        var animAlpha = GetComponent<UITweenAlpha>();
        if (animAlpha != null)
        {
            // Waits for the fade-in to finish before showing any content.
            Invoke("StartShowSummary", animAlpha.Duration(true));
        }
        else
        {
            StartShowSummary();
        }
    }

    public void StartShowSummary()
    {
        //显示宝箱动画
        if (m_BoxPage != null && !m_IsShowedBoxAnimation && GameRuntimeMP.GameOverBoxExist)
        {
            m_IsShowedBoxAnimation = true;
            m_BoxPage.gameObject.SetActive(true);
        }
        //显示第一个界面
        else
        {
            SetAroundButtonVisible(true);
            GotoPage(m_CurrentState);
        }
    }

    public void OnGoFoward()
    {
        if (m_CurrentState != m_EndState)
        {
            GotoPage(m_CurrentState + 1);
        }
    }

    public void OnGoBack()
    {
        if (m_CurrentState != m_StartState)
        {
            GotoPage(m_CurrentState - 1);
        }
    }

    void GotoPage(State next)
    {
        //改变按钮状态
        if (m_StartState != m_EndState)
        {
            var img = m_LeftButton.GetComponentInChildren<Image>();
            // On the first page the left button is made fully transparent rather than hidden; the
            // right button is hidden on the last page.
            img.color = next == m_StartState ? Color.clear : m_OriginColor;
            m_RightButton.gameObject.SetActive(next != m_EndState);
        }
        //改变显示状态
        m_CurrentState = next;
        for (var i = 0; i < m_Pages.Length; i++)
        {
            // A page is active only when its offset from the start state matches the target state.
            m_Pages[i].gameObject.SetActive(i + m_StartState == next);
        }
        if (m_FreeFlower != null)
        {
            m_FreeFlower.SetActive(CurrentPage.m_ShowFreeFlower);
        }
    }

    void AddClickSomeButtonListener()
    {
        // Passing true includes inactive buttons, so buttons on hidden pages also get the
        // listener.
        var btns = gameObject.GetComponentsInChildren<Button>(true);
        for (var i = 0; i < btns.Length; ++i)
        {
            if (btns[i] == m_RightButton || btns[i] == m_LeftButton || btns[i] == m_AnyPlaceButton)
            {
                continue;
            }
            var listener = btns[i].gameObject.AddComponent<EventTriggerListener>();
            listener.onClick += OnClickSomeButton;
        }
    }

    void SetAroundButtonVisible(bool visible)
    {
        if (m_StartState != m_EndState)
        {
            m_AnyPlaceButton.gameObject.SetActive(visible);
            m_LeftButton.gameObject.SetActive(visible);
            m_RightButton.gameObject.SetActive(visible);
        }
        if (m_BottomItem != null)
        {
            m_BottomItem.SetButtonVisible(visible);
        }
    }

    void TimerHeartbeat()
    {
        LocalPlayerDatabase.HeartBeat(null, null);
    }


    public void BackToLobdy()
    {
        GameRuntimeMP.Reset(true);
        InGameScene.Inst.BackToLobby();
    }

    public void OnContinue()
    {
        GameRuntimeMP.Reset(true);
        LocalPlayerDatabase.RefreshPlayerInfo(()=>
        {
            EnterMainGame.Inst.StartGame(
                GameRuntimeMP.GameLogin.name, 
                0, GameMessages.JoinType.NONE, null, 0, 0,
                GameRuntimeMP.PlayMode, null);
        }, null);
    }

    public void OnSendFlowerSuccess()
    {
        // The free-flower count is only lowered while it is positive, so it never goes below zero
        // here.
        if (GameRuntimeMP.GameOverFreeFlowerCnt > 0)
        {
            --GameRuntimeMP.GameOverFreeFlowerCnt;
            if(m_FreeFlowerText != null)
            {
                m_FreeFlowerText.text = GameRuntimeMP.GameOverFreeFlowerCnt.ToString();
            }
        }
    }

    public void OnClickSomeButton()
    {
        var currPage = CurrentPage;
        if (currPage != null)
        {
            currPage.OnClickSomeButton();
        }
    }
}
