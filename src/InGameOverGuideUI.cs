/*
 * Runs the end-of-guide dialog as a small state machine that the continue button advances. It
 * opens on the completion panel. The next click goes to the reward panel if
 * GameRuntimeMP.GuideRewards exists, then to the grade-up panel if this is the grade guide and the
 * player's grade equals m_GradeShown, and finally invokes OnEnd. A step whose condition fails is
 * skipped. Each panel hides the continue button for m_MinShowDelay. While the dialog is enabled
 * the lobby dimmer's button is disabled, and on disable the reward rows are destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

public class InGameOverGuideUI : MonoBehaviour
{
	[System.Serializable]
	public class GradeUpParams
	{
		public GradeItem m_OldGrade;
		public GradeItem m_NewGrade;
	}

	public GameObject m_Complete;
	public GameObject m_Reward;
	public GameObject m_GradeUp;
	public Text m_GuideName;
	public Text m_SelfRankText;
	public int m_GradeGuideID;
	public int m_GradeShown;
	public GradeUpParams m_GradeUpParams;
	public Button m_ContinueButton;
	public UnityEvent OnEnd;

    public InGameGuideRewardItem m_GuideRewardItemTemplate;
    public RectTransform m_GuideRewardsContainer;

    int m_DiamondNum;

	enum State
	{
		ShowComplete,
		ShowReward,
		ShowGradeUp,
		End,
	}
	State m_State;

    List<InGameGuideRewardItem> m_RewardItems = new List<InGameGuideRewardItem>();
    public float m_MinShowDelay = 1f;

    void Start()
    {
        m_State = State.ShowComplete;
        // The template is hidden before any clones are made, so it never shows as an extra row.
        m_GuideRewardItemTemplate.gameObject.SetActive(false);
        ShowGuideComplete();
    }

    void OnEnable()
    {
        // Keeps the dimmer from responding to clicks while this dialog is shown; OnDisable turns
        // it back on.
        UILobby.Current.m_Dimmer.GetComponent<Button>().enabled = false;
    }

    void OnDisable()
    {
        ClearRewardItems();
        UILobby.Current.m_Dimmer.GetComponent<Button>().enabled = true;
    }

    void EnableButton()
    {
        m_ContinueButton.gameObject.SetActive(true);
    }

    void EnableButtonLater()
    {
        m_ContinueButton.gameObject.SetActive(false);
        Invoke("EnableButton", m_MinShowDelay);
    }

	void ShowGuideComplete()
	{
        EnableButtonLater();
        m_Complete.SetActive(true);
		m_Reward.SetActive(false);
		m_GradeUp.SetActive(false);
		if (m_GuideName != null)
		{
			m_GuideName.text = LocalResources.GuideTable.Get(GameRuntimeMP.GuideID).Name;
		}
        // The own rank is written only for the grade guide and only when a player controller
        // exists.
        if (GameRuntimeMP.GuideID == m_GradeGuideID && PlayerController.Inst != null && m_SelfRankText != null)
		{
            m_SelfRankText.text = string.Format(Localization.RankFormat, PlayerController.Inst.Slither.Rank);
		}
    }

	void ShowReward()
    {
        EnableButtonLater();
        m_Complete.SetActive(false);
		m_Reward.SetActive(true);
		m_GradeUp.SetActive(false);
        InitializeRewardItems();
    }

    void InitializeRewardItems()
    {
        if (GameRuntimeMP.GuideRewards != null)
        {
            GameMessages.ExchangeRewardInfo[] rwds = GameRuntimeMP.GuideRewards.rewards;
            // Rows are appended without clearing, which relies on ShowReward being reached at most
            // once per run of the state machine.
            for (int i = 0, cnt = rwds.Length; i < cnt; i++)
            {
                InGameGuideRewardItem rwdItem = Instantiate(m_GuideRewardItemTemplate);
                rwdItem.gameObject.SetActive(true);
                rwdItem.transform.SetParent(m_GuideRewardsContainer, false);
                rwdItem.Initialize(rwds[i]);
                m_RewardItems.Add(rwdItem);
            }
        }
    }

    void ClearRewardItems()
    {
        // Removes from the end so no elements shift; the GameObjects themselves are destroyed at
        // frame end.
        while (m_RewardItems.Count > 0)
        {
            int i = m_RewardItems.Count - 1;
            Destroy(m_RewardItems[i].gameObject);
            m_RewardItems.RemoveAt(i);
        }
    }

	void ShowGradeUp()
    {
        EnableButtonLater();
        m_Complete.SetActive(false);
		m_Reward.SetActive(false);
		m_GradeUp.SetActive(true);
		// Shows the step from m_GradeShown - 1 to m_GradeShown, e.g. 3 gives old 2 and new 3.
		m_GradeUpParams.m_OldGrade.SetGrade(m_GradeShown - 1);
		m_GradeUpParams.m_NewGrade.SetGrade(m_GradeShown);
    }

	void ShowEnd()
	{
		m_State = State.End;
		OnEnd.Invoke();
	}

	bool TryShowReward()
	{
		if (GameRuntimeMP.GuideRewards != null)
		{
			m_State = State.ShowReward;
			ShowReward();
			return true;
		}

		return false;
	}

	bool TryShowGradeUp()
	{
		// The grade panel needs both the grade guide and the player's current grade being exactly
		// m_GradeShown.
		if (GameRuntimeMP.GuideID == m_GradeGuideID && LocalPlayerDatabase.PlayerInfo.publicInfo.grade == m_GradeShown)
		{
			m_State = State.ShowGradeUp;
			ShowGradeUp();
			return true;
		}

		return false;
	}

	public void OnContinueClicked()
	{
		// State.End matches no case, so clicks after the end do nothing.
		switch (m_State)
		{
			case State.ShowComplete:
			if (!TryShowReward())
			{
				if (!TryShowGradeUp())
				{
					ShowEnd();
				}
			}
			break;

			case State.ShowReward:
            if (!TryShowGradeUp())
            {
                ShowEnd();
            }
			break;

			case State.ShowGradeUp:
			ShowEnd();
			break;
		}
	}
}
