/*
 * Paged friends list that also holds the friends picked for invitation. The static Inst is set in
 * Start and lets FriendItem rows reach InviteItem and CancelInviteItem. Player-info changes and
 * OnEnterUI only mark the page dirty. Update then recomputes the page count from friendNum, and
 * either requests that page's friends or clears the rows and shows the empty marker. OpenRoom
 * sends the picked role IDs as invitations without waiting for a reply, then starts a game.
 */
using UnityEngine;
using System.Collections.Generic;
using GameMessages;

public class FriendsUI : UIEventListener
{
    public GameObject m_Empty;
    public GameObject m_ItemTemplate;
    public Transform m_Content;
    public UIPageSelector m_PageSelector;
    public int m_ItemNumPerPage = 8;
    public int m_InviateLimit = 5;

    private bool m_PageDirty;
    private List<GameObject> m_Items = new List<GameObject>();
    private List<uint> m_InvitedRoleIDs = new List<uint>();

    public static FriendsUI Inst;

    void Start()
    {
        Inst = this;
        m_ItemTemplate.gameObject.SetActive(false);
        // Subscribed in Start and removed in OnDestroy, so the handler lives exactly as long as
        // this object.
        LocalPlayerDatabase.OnPlayerInfoChanged += MarkDirty;
    }

    void OnDestroy()
    {
        LocalPlayerDatabase.OnPlayerInfoChanged -= MarkDirty;
    }

    void Update()
    {
        // Without a page selector, no paging or request happens at all.
        if (m_PageSelector != null && m_PageDirty)
        {
            UpdatePageInfo();

            if (m_PageSelector.TotalNum > 0)
            {
                // Page 2 with 8 per page requests IDs 9 to 16, inclusive and 1-based.
                int startID = (m_PageSelector.CurrentNum - 1) * m_ItemNumPerPage + 1;
                int endID = startID + m_ItemNumPerPage - 1;
                RequestPageContent(startID, endID);
            }
            else
            {
                ClearItems();
                m_Empty.SetActive(true);
            }

            m_PageDirty = false;
        }
    }

    private void UpdatePageInfo()
    {
        // Ceiling division: 9 friends gives (9+7)/8 = 2 pages, and 0 friends gives 0 pages and the
        // empty branch in Update.
        int pageNum = (LocalPlayerDatabase.PlayerInfo.friendNum + m_ItemNumPerPage - 1) / m_ItemNumPerPage;
        m_PageSelector.SetPageNum(m_PageSelector.CurrentNum, pageNum);

        m_PageSelector.gameObject.SetActive(pageNum > 1);
    }

    private void RequestPageContent(int startID, int endID)
    {
        var request = new HttpRequestFollowDetails();
        // Follow type 3 selects friends, as the existing note says.
        request.followType = 3;//friends
        request.startID = startID;
        request.endID = endID;
        GameHttpManager.Inst.Send<HttpResponseFollowDetails>(request, UpdateContent);
    }

    private void UpdateContent(HttpResponseFollowDetails msg)
    {
        ClearItems();

        // A missing array is treated the same as an empty page.
        if (msg.roleID == null)
        {
            m_Empty.SetActive(true);
            return;
        }

        for (int i = 0; i < msg.roleID.Length; i++)
        {
            var go = Instantiate(m_ItemTemplate);
            // Index across pages: on page 2 with 8 per page, the third row (i = 2) gets 10.
            // Without a selector it is the count of rows added so far.
            int idxInPage = m_PageSelector != null ? (m_PageSelector.CurrentNum - 1) * m_ItemNumPerPage + i : m_Items.Count;

            var roleID = msg.roleID[i];
            // Rebuilt rows take their invited state from the list, so moving away from a page and
            // back keeps the labels.
            bool isInvited = m_InvitedRoleIDs.Contains(roleID);
            go.GetComponent<FriendItem>().SetInfo(msg, i, idxInPage, isInvited);
            go.SetActive(true);
            go.transform.SetParent(m_Content, false);
            m_Items.Add(go);
        }
        m_Empty.SetActive(m_Items.Count == 0);
        Debug.Log(name + ":UpdateContent");
    }

    public override void OnEnterUI()
    {
        LocalPlayerDatabase.RefreshFollowList(null);
        m_Empty.SetActive(false);
        m_PageSelector.SetPageNum(1, m_PageSelector.TotalNum);
        // Each entry to the screen starts with no friends picked.
        m_InvitedRoleIDs.Clear();
        MarkDirty();
    }

    private void ClearItems()
    {
        for (int i = 0; i < m_Items.Count; i++)
        {
            Destroy(m_Items[i].gameObject);
        }
        m_Items.Clear();
    }

    public void MarkDirty()
    {
        m_PageDirty = true;
    }

    public bool InviteItem(uint roleID)
    {
        // Once the list holds m_InviateLimit IDs (5 by default), every call returns false. Below
        // that, an ID already present returns true without being added twice.
        if (m_InvitedRoleIDs.Count >= m_InviateLimit)
            return false;
        if (!m_InvitedRoleIDs.Contains(roleID))
            m_InvitedRoleIDs.Add(roleID);
        return true;
    }
    public bool CancelInviteItem(uint roleID)
    {
        // Returns false when the ID was not listed, and FriendItem then leaves its label alone.
        return m_InvitedRoleIDs.Remove(roleID);
    }

    public void OpenRoom()
    {
        uint[] ids = m_InvitedRoleIDs.ToArray();
        var request = new HttpRequestInviteFriends
        {
            roleIDs = ids,
        };
        GameHttpManager.Inst.SendNoWait<HttpResponseBase>(request);
        // Starts a single-play game with target role ID 0 and JoinType.NONE right after the
        // invitation request.
        EnterMainGame.Inst.StartGame(GameLobbyUI.Inst.m_NameField.text, 0, JoinType.NONE, null, 0, 0, GamePlayMode.SINGLE, null);
    }
}
