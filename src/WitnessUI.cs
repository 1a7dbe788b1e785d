/*
 * Lobby panel that shows up to three spectatable games drawn from LocalPlayerDatabase.WitnessList.
 * Fetches are throttled by m_RefreshInterval; within the interval the cached list is just redrawn.
 * UpdateContent runs then and whenever OnWitnessListChanged fires, dropping the local player and
 * finished games, then reuses, creates or destroys WitnessItem children to match. A five-second
 * poll tries a refresh when any item has hidden itself.
 */
using GameMessages;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class WitnessUI : UIEventListener
{
    public WitnessItem m_WitnessItemPrefab = null;
    public Transform m_Container = null;
    public Text m_NoWitnessTip;
    public Button m_ChangeWitnessBtn;
    public int m_RefreshInterval = 60;   // 1分钟

    private int m_LastRefreshTime = 0;

    private void Start()
    {
        LocalPlayerDatabase.OnWitnessListChanged += UpdateContent;
        m_ChangeWitnessBtn.onClick.AddListener(OnChangeClicked);
        m_WitnessItemPrefab.gameObject.SetActive(false);

        //获取从服务器配置的更新间隔
        m_RefreshInterval = LocalPlayerDatabase.Settings.queryWitnessInterval == 0 ? m_RefreshInterval : LocalPlayerDatabase.Settings.queryWitnessInterval;

        // Every 5 seconds, starting 5 seconds in, looks for items that hid themselves after their
        // game ended.
        InvokeRepeating("CheckList", 5f, 5f);
    }

    private void OnDestroy()
    {
        CancelInvoke();
        // Removes the handler added in Start so the destroyed panel is no longer called when the
        // list changes.
        LocalPlayerDatabase.OnWitnessListChanged -= UpdateContent;
    }

    public override void OnEnterUI()
    {
        m_NoWitnessTip.gameObject.SetActive(false);
        TryRefreshWitnessList();
    }

    private void TryRefreshWitnessList()
    {
        // 通过时间控制刷新频度
        if (UtcTimeStamp.Now - m_LastRefreshTime > m_RefreshInterval)
        {
            // This branch draws nothing itself; drawing is left to the UpdateContent handler
            // subscribed in Start.
            LocalPlayerDatabase.RefreshWitnessList(() =>
            {
                m_LastRefreshTime = UtcTimeStamp.Now;
            });
        }
        else
        {
            UpdateContent();
        }
    }

    private void OnChangeClicked()
    {
        TryRefreshWitnessList();
        // Checks the list as it stands when TryRefreshWitnessList returns; the tip reuses the text
        // of m_NoWitnessTip.
        if (LocalPlayerDatabase.WitnessList.witnessList == null || LocalPlayerDatabase.WitnessList.witnessList.Length == 0)
        {
            UILobby.Current.ShowTips(m_NoWitnessTip.text);
        }
    }

    private bool CanShow(WitnessItemInfo info)
    {
        return info != null
            && info.roleID != LocalPlayerDatabase.LoginInfo.roleID
            && info.gameOverTime > UtcTimeStamp.Now;
    }

    private void CheckList()
    {
        for (int i = 0; i < m_Container.childCount; ++i)
        {
            GameObject item = m_Container.GetChild(i).gameObject;
            if (item == null || !item.activeSelf)
            {
                TryRefreshWitnessList();
                break;
            }
        }
    }

    private void UpdateContent()
    {
        WitnessItemInfo[] list = LocalPlayerDatabase.WitnessList.witnessList;
        int num = list != null ? list.Length : 0;
        List<WitnessItemInfo> infoList = new List<WitnessItemInfo>();

        // With three or fewer entries each showable one is kept in order; with more, entries are
        // drawn at random without repeats until three are kept or the pool runs out, so 10 entries
        // of which 8 are finished yield only 2.
        if (num <= 3)
        {
            for (int i = 0; i <= num - 1; ++i)
            {
                if (CanShow(list[i]))
                {
                    infoList.Add(list[i]);
                }
            }
        }
        else
        {
            List<WitnessItemInfo> templist = new List<WitnessItemInfo>();
            templist.AddRange(list);
            while (infoList.Count < 3)
            {
                if (templist.Count <= 0)
                {
                    break;
                }
                int random = Random.Range(0, templist.Count);
                WitnessItemInfo item = templist[random];
                if (item != null && CanShow(item))
                {
                    infoList.Add(item);
                }
                templist.RemoveAt(random);
            }
        }

        m_NoWitnessTip.gameObject.SetActive(infoList.Count == 0);

        for (int i = 0; i < infoList.Count; ++i)
        {
            WitnessItem item;
            if (i < m_Container.childCount)
            {
                // Existing children are reused by index, so every container child is expected to
                // carry a WitnessItem.
                item = m_Container.GetChild(i).gameObject.GetComponent<WitnessItem>();
            }
            else
            {
                item = Instantiate(m_WitnessItemPrefab);
                item.transform.SetParent(m_Container, false);
            }
            item.gameObject.SetActive(true);
            item.SetInfo(infoList[i]);
        }

        while (m_Container.childCount > infoList.Count)
        {
            // DestroyImmediate removes the child at once so childCount shrinks; with Destroy the
            // count would not drop until the end of the frame and this loop would never stop.
            DestroyImmediate(m_Container.GetChild(m_Container.childCount - 1).gameObject);
        }
    }
}
