/*
 * Shows a scrolling list of wheel reward records: either the public feed, polled every
 * m_RefreshInterval seconds, or the player's own, fetched on entering and when forced. The first
 * response after entering rebuilds the list. Later responses queue only records newer than any
 * already held, and UpdateContent, run each second, moves one queued record into the list. Rows
 * are pooled: hidden rows wait under m_HidePanel, and FindAnItem reuses them before cloning the
 * template. Super rewards sit at sibling 1 and are counted in m_SuperCount, so normal rows go
 * below them.
 */
using GameMessages;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardPageUI : UIEventListener
{
    [System.Serializable]
    public enum Type
    {
        PublicReward,
        MyReward,
    }

    public Type m_Type;
    public int m_RefreshInterval = 30;
    public int m_CountLimit = 100;
    public LotteryRecordItem m_RecordItemTemplate;
    public RectTransform m_HidePanel;
    public RectTransform m_Container;
    public ScrollRect m_ScrollRect;
    bool m_FirstRefresh;
    int m_SuperCount;
    List<WheelRewardInfo> m_Rewards = new List<WheelRewardInfo>();
    List<WheelRewardInfo> m_NewRewards = new List<WheelRewardInfo>();

    /// <summary>
    /// Child 0 of m_Container is never removed. Super rows go to index 1 and each normal row goes
    /// right under the supers (index 3 with 2 supers), so the newest of each kind is on top.
    /// </summary>
    int TopSiblingIndex { get { return 1 + m_SuperCount; } }

    void Awake()
    {
        m_RecordItemTemplate.gameObject.SetActive(false);
    }

    public override void OnEnterUI()
    {
        m_FirstRefresh = true;
        if (m_Type == Type.PublicReward)
        {
            // Zero delay makes the first public request immediate.
            InvokeRepeating("RequestPublicRewards", 0f, m_RefreshInterval);
        }
        else
        {
            RequestMyRewards();
        }
        InvokeRepeating("UpdateContent", 1f, 1f);

        ScrollToTop();
    }

    public override void OnExitUI()
    {
        // Stops both polling and the per-second drain; queued records stay until the next first
        // refresh clears them.
        CancelInvoke();
    }

    // called from outside
    public void PauseRequestPublicRewards()
    {
        if(m_Type == Type.PublicReward)
        {
            CancelInvoke("RequestPublicRewards");
        }
    }

    public void ForceRequestRewards()
    {
        if(m_Type == Type.MyReward)
        {
            RequestMyRewards();
        }
        else
        {
            // Cancelled before restarting so two repeating requests never run side by side; the
            // restart also fires at once.
            CancelInvoke("RequestPublicRewards");
            InvokeRepeating("RequestPublicRewards", 0f, m_RefreshInterval);
        }
    }

    void RequestMyRewards()
    {
        GameHttpManager.Inst.Send<HttpResponseWheelFlushRewardMy>(new HttpRequestWheelFlushRewardMy(),
            (HttpResponseWheelFlushRewardMy response) =>
            {
                OnRefreshRewards(response.rewardList);
            });
    }

    void RequestPublicRewards()
    {
        GameHttpManager.Inst.Send<HttpResponseWheelFlushRewardPublic>(new HttpRequestWheelFlushRewardPublic(),
            (HttpResponseWheelFlushRewardPublic response) =>
            {
                OnRefreshRewards(response.rewardList);
            });
    }

    void OnRefreshRewards(WheelRewardInfo[] rewards)
    {
        // Sorted ascending by time, so newer rows are inserted later and end above older ones, and
        // queued records drain oldest first.
        System.Array.Sort<WheelRewardInfo>(rewards, new TimeComparer());
        if (m_FirstRefresh)
        {
            m_FirstRefresh = false;
            m_Rewards.Clear();
            m_NewRewards.Clear();
            m_SuperCount = 0;

            m_Rewards.AddRange(rewards);
            InitContent();
        }
        else
        {
            // Only records strictly newer than the latest held or queued one are added. For
            // example, with a latest of 1000, records at 990, 1000 and 1005 queue only 1005. With
            // nothing held, the baseline is 0.
            var lastTime = GetLastTime();
            for (var i = 0; i < rewards.Length; i++)
            {
                WheelRewardInfo info = rewards[i];
                if (lastTime < info.time)
                {
                    m_NewRewards.Add(info);
                    Debug.Log("AddNewReward " + info.ToString());
                }
            }
        }
    }

    int GetLastTime()
    {
        int time = 0;
        for (var i = 0; i < m_NewRewards.Count; i++)
        {
            if (time < m_NewRewards[i].time)
            {
                time = m_NewRewards[i].time;
            }
        }

        for (var i = 0; i < m_Rewards.Count; i++)
        {
            if (time < m_Rewards[i].time)
            {
                time = m_Rewards[i].time;
            }
        }

        return time;
    }

    void InitContent()
    {
        // Moves every row except child 0 back to the pool.
        while (m_Container.childCount > 1)
        {
            var child = m_Container.GetChild(m_Container.childCount - 1);
            InactiveItem(child);
        }

        for (var i = 0; i < m_Rewards.Count; i++)
        {
            var reward = m_Rewards[i];
            if(reward.isSuperReward)
            {
                m_SuperCount++;
            }

            LotteryRecordItem item = FindAnItem();
            item.gameObject.SetActive(true);
            item.transform.SetParent(m_Container, false);
            item.transform.SetSiblingIndex(reward.isSuperReward ? 1 : TopSiblingIndex);
            item.SetInfo(reward.roleID, reward.roleName, reward.itemID, reward.itemCount, reward.time);
        }
    }

    void UpdateContent()
    {
        if (m_NewRewards.Count <= 0)
        {
            return;
        }
        var reward = m_NewRewards[0];
        if(reward.isSuperReward)
        {
            m_SuperCount++;
        }
        
        // At the cap, drops the first non-super record from the list; if every record is super,
        // nothing is removed.
        if (m_Rewards.Count >= m_CountLimit)
        {
            for(int i = 0; i < m_Rewards.Count; i++)
            {
                if(!m_Rewards[i].isSuperReward)
                {
                    m_Rewards.RemoveAt(i);
                    break;
                }
            }
        }
        
        // childCount includes child 0. The last child, the lowest row on screen, goes back to the
        // pool.
        if (m_Container.childCount >= m_CountLimit)
        {
            var child = m_Container.GetChild(m_Container.childCount - 1);
            InactiveItem(child);
        }
        
        AddItem(reward);
        m_Rewards.Add(reward);
        m_NewRewards.RemoveAt(0);
    }

    void AddItem(WheelRewardInfo reward)
    {
        LotteryRecordItem item = FindAnItem();
        item.gameObject.SetActive(true);
        item.transform.SetParent(m_Container, false);
        item.transform.SetSiblingIndex(reward.isSuperReward ? 1 : TopSiblingIndex);
        item.SetInfo(reward.roleID, reward.roleName, reward.itemID, reward.itemCount, reward.time);
    }

    LotteryRecordItem FindAnItem()
    {
        LotteryRecordItem item;
        if (m_HidePanel.childCount > 0)
        {
            // Does not detach the row; the caller's SetParent moves it out of m_HidePanel,
            // otherwise the same row would come back next time.
            item = m_HidePanel.GetChild(0).gameObject.GetComponent<LotteryRecordItem>();
        }
        else
        {
            item = Instantiate<LotteryRecordItem>(m_RecordItemTemplate);
        }
        return item;
    }

    void InactiveItem(Transform tran)
    {
        tran.gameObject.SetActive(false);
        tran.SetParent(m_HidePanel, false);
    }

    void ScrollToTop()
    {
        // The canvas is updated before and after so layout sizes are current when normalized
        // position 1, the top, is applied.
        Canvas.ForceUpdateCanvases();
        m_ScrollRect.verticalNormalizedPosition = 1f;
        Canvas.ForceUpdateCanvases();
    }

    class TimeComparer : IComparer<WheelRewardInfo>
    {
        public int Compare(WheelRewardInfo x, WheelRewardInfo y)
        {
            return x.time.CompareTo(y.time);
        }
    }
}
