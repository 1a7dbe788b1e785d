/*
 * Paged list of senders who gave flowers to the local player, or to another player after
 * UseOtherPlayerInfo. Calls only set a dirty flag. The next Update requests the current page, and
 * the response replaces the rows with clones of the template. OnEnterUI returns to page 1 and
 * subscribes UpdatePageInfo to player-info changes. OnExitUI unsubscribes and clears the other
 * player.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using GameMessages;

public class FlowerRankUI : UIEventListener
{
    public Text m_TotalNum;
    public UIPageSelector m_PageSelector;
    public int m_ItemNumPerPage = 8;
    public FlowerRankItem m_ItemTemplate;
    public Transform m_Content;
    public GameObject m_Empty;
    public GameObject m_NoneEmpty;

    private bool m_Dirty;
    private uint m_OtherPlayerID;
    private HttpResponsePlayerInfo m_OtherPlayerInfo;
    private List<FlowerRankItem> m_Items = new List<FlowerRankItem>();

    void Awake()
    {
        // Only clones made in UpdateContent are shown.
        m_ItemTemplate.gameObject.SetActive(false);
    }

    void Update()
    {
        if (m_Dirty)
        {
            RequestPageContent();
            // Cleared after the request, so any number of MarkDirty calls within one frame send a
            // single request.
            m_Dirty = false;
        }
    }

    private void RequestPageContent()
    {
        UpdatePageInfo();

        if (m_PageSelector.TotalNum > 0)
        {
            var request = new HttpRequestFlowerDetails();
            // An m_OtherPlayerID of 0 means no other player is set.
            request.requestRoleID = m_OtherPlayerID != 0 ? m_OtherPlayerID : LocalPlayerDatabase.LoginInfo.roleID;
            // Maps the page to a 1-based inclusive ID range: page 3 with 8 per page gives IDs 17
            // to 24.
            request.startID = (m_PageSelector.CurrentNum - 1) * m_ItemNumPerPage + 1;
            request.endID = request.startID + m_ItemNumPerPage - 1;

            GameHttpManager.Inst.Send<HttpResponseFlowerDetails>(request, UpdateContent);
            m_Empty.SetActive(false);
            m_NoneEmpty.SetActive(true);
        }
        else
        {
            m_Empty.SetActive(true);
            m_NoneEmpty.SetActive(false);
        }
    }

    private void UpdateContent(HttpResponseFlowerDetails msg)
    {
        ClearItems();
        // The three response arrays are read as parallel, so index i in each describes the same
        // sender.
        for (int i = 0; i < msg.publicInfo.Length; i++)
        {
            var go = Instantiate(m_ItemTemplate);
            go.SetInfo(msg.publicInfo[i], msg.flowerNum[i], msg.roleID[i]);
            go.gameObject.SetActive(true);
            go.gameObject.transform.SetParent(m_Content, false);
            m_Items.Add(go);
        }
        Debug.Log(name + ":UpdateContent");
    }

    private void UpdatePageInfo()
    {
        var info = (m_OtherPlayerID != 0) ? m_OtherPlayerInfo : LocalPlayerDatabase.PlayerInfo;
        m_TotalNum.text = string.Format(Localization.FlowerReceiveNumFormat, info.flowerTotalNum);

        // Ceiling division: 17 senders at 8 per page gives (17+7)/8 = 3 pages. With 0 senders
        // there are 0 pages, which RequestPageContent shows as the empty state.
        int pageNum = (info.flowerSenderNum + m_ItemNumPerPage - 1) / m_ItemNumPerPage;
        m_PageSelector.SetPageNum(m_PageSelector.CurrentNum, pageNum);

        // The selector is shown only when there is more than one page.
        m_PageSelector.gameObject.SetActive(pageNum > 1);
    }

    private void ClearItems()
    {
        for (int i = 0; i < m_Items.Count; i++)
        {
            Destroy(m_Items[i].gameObject);
        }
        m_Items.Clear();
    }

    public void UseOtherPlayerInfo(uint id, HttpResponsePlayerInfo info)
    {
        m_OtherPlayerID = id;
        m_OtherPlayerInfo = info;
        MarkDirty();
    }

    public override void OnEnterUI()
    {
        ClearItems();
        // Moves to page 1 and keeps the previous page total until UpdatePageInfo recomputes it.
        m_PageSelector.SetPageNum(1, m_PageSelector.TotalNum);

        LocalPlayerDatabase.OnPlayerInfoChanged += UpdatePageInfo;
        MarkDirty();
    }

    public override void OnExitUI()
    {
        // Resets the target so the next entry shows the local player unless UseOtherPlayerInfo is
        // called again.
        m_OtherPlayerID = 0;
        LocalPlayerDatabase.OnPlayerInfoChanged -= UpdatePageInfo;
    }

    public void MarkDirty()
    {
        m_Dirty = true;
    }
}
