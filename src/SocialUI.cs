/*
 * Social panel header that shows follow and fan counts and, on entry, asks for fresh counts and
 * the follow list. Player-info changes only mark it dirty, so Update redraws it at most once per
 * frame. Switching tabs clears every tab's list and resets its page, so a tab is queried again
 * when it is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class SocialUI : UIEventListener
{
    public Text m_Follow;
    public Text m_Fans;
    public UITabPage m_TabPage;
    private bool m_Dirty;
    /// <summary>
    /// Static, so a tab chosen through SetActiveTab before the panel opens survives until the next
    /// OnEnterUI; -1 means no choice is pending.
    /// </summary>
    private static int m_ActiveTabID = -1;

    void Awake()
    {
        m_TabPage.OnTabChanged.AddListener(OnTabChanged);
    }

    //离开时重置社交信息，切回时显示时重新查询社交信息
    void OnTabChanged()
    {
        for (int i = 0; i < m_TabPage.m_Buttons.Count; i++)
        {
            // Each tab's content is expected to carry a SocialViewUI component.
            SocialViewUI s = m_TabPage.m_Buttons[i].m_TabContent.GetComponent<SocialViewUI>();
            s.ClearItems();
            s.ResetPageIndex();
        }
    }

    void MarkDirty()
    {
        m_Dirty = true;
    }

    void Update()
    {
        if (m_Dirty)
        {
            UpdateItems();
            m_Dirty = false;
        }
    }

    public override void OnEnterUI()
    {
        LocalPlayerDatabase.OnPlayerInfoChanged += MarkDirty;

        LocalPlayerDatabase.RefreshRelationCount();
        LocalPlayerDatabase.RefreshFollowList(null);

        // Draws the cached counts right away; later changes arrive through OnPlayerInfoChanged and
        // MarkDirty.
        UpdateItems();
        UpdateTabIndex();
    }

    public override void OnExitUI()
    {
        LocalPlayerDatabase.OnPlayerInfoChanged -= MarkDirty;
    }

    void UpdateItems()
    {
        m_Follow.text = string.Format(Localization.FollowNumFormat, LocalPlayerDatabase.PlayerInfo.followNum);
        m_Fans.text = string.Format(Localization.FansNumFormat, LocalPlayerDatabase.PlayerInfo.fansNum);
    }

    private void UpdateTabIndex()
    {
        if (m_ActiveTabID != -1) 
        {
            m_TabPage.SetSelectedTabIndex(m_ActiveTabID);
            // The pending index is applied once and then cleared.
            m_ActiveTabID = -1;
        }
    }

    public void SetActiveTab(int tabIndex)
    {
        m_ActiveTabID = tabIndex;
    }
}
