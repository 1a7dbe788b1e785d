/*
 * Wraps two tab pages of leaderboards. It resets both to their default tabs on entry and clears
 * every board whenever the view tab changes.
 */
using UnityEngine;

public class RanksUI : UIEventListener {

    public UITabPage m_RanksButtonTabPage;
    public UITabPage m_RanksViewTabPage;

    void Awake()
    {
        m_RanksViewTabPage.OnTabChanged.AddListener(OnTabChanged);
    }

    /// <summary>
    /// Clearing every board makes the newly shown tab reload from its first page through
    /// RankViewUI.Update.
    /// </summary>
    void OnTabChanged()
    {
        for(int i = 0; i < m_RanksViewTabPage.m_Buttons.Count; i ++)
        {
            RankViewUI rankUI = m_RanksViewTabPage.m_Buttons[i].m_TabContent.GetComponent<RankViewUI>();
            rankUI.ClearItems();
        }
    }

    public override void OnEnterUI()
    {
        m_RanksButtonTabPage.SetSelectedTabIndex(m_RanksButtonTabPage.m_DefaultTabIndex);
        m_RanksViewTabPage.SetSelectedTabIndex(m_RanksViewTabPage.m_DefaultTabIndex);
    }
}
