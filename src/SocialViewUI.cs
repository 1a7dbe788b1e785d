/*
 * Lists follow, fans or search results for one tab by cloning SocialItem rows from a template
 * under m_Content. With a page selector, Update requests one page of m_ItemNumPerPage entries
 * whenever the page is marked dirty. Without one, it requests m_PullCount more entries as the
 * content scrolls near its end. UpdateContent appends rows from each response, ClearItems destroys
 * them and marks the page dirty, and OnListVauleChange hides the first child of rows scrolled out
 * of view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SocialViewUI : UIEventListener
{
    public GameMessages.FollowType m_FollowType;
    public Transform m_Content;
    public GameObject m_ItemTemplate;
    public int m_ItemNumPerPage = 5;
    public int m_PullCount = 10;
    /// <summary>
    /// The remaining distance, in view heights, that triggers a pull. For example, with content
    /// 1000 high, a view 200 high and threshold 1, a pull starts once the scroll position passes
    /// 600, that is, when less than 200 remains below the view.
    /// </summary>
    public float m_PullThreshold = 1f;
    public InputField m_SearchAccountName;
    public UIPageSelector m_PageSelector;

    private List<RectTransform> m_Items = new List<RectTransform>();
    private RectTransform m_ContentRect;
    private RectTransform m_ViewRect;
    /// <summary>
    /// m_Pulling blocks a second scroll request while one is outstanding, m_PullAll stops scroll
    /// requests after a short reply, and m_PageDirty asks Update to fetch the current page.
    /// </summary>
    private bool m_Pulling;
    private bool m_PullAll;
    private bool m_PageDirty;

    private void Awake()
    {
        InitializeComponents();
        // The template stays inactive; only its clones are activated.
        m_ItemTemplate.gameObject.SetActive(false);
    }

    void InitializeComponents()
    {
        if (m_ContentRect == null)
        {
            m_ContentRect = m_Content.GetComponent<RectTransform>();
        }
        if (m_ViewRect == null)
        {
            // The viewport is taken to be the direct parent of m_Content.
            m_ViewRect = m_Content.parent.GetComponent<RectTransform>();
        }
    }

    void Update()
    {
        //以分页方式来拉取数据
        if (m_PageSelector != null)
        {
            if (m_PageDirty)
            {
                UpdatePageInfo();

                //更新数据
                if (m_PageSelector.TotalNum > 0)
                {
                    // IDs are 1-based and inclusive: page 3 with 5 per page asks for 11 to 15.
                    int startID = (m_PageSelector.CurrentNum - 1) * m_ItemNumPerPage + 1;
                    int endID = startID + m_ItemNumPerPage - 1;
                    RequestPageContent(startID, endID);
                }

                m_PageDirty = false;
            }

            // Paged mode returns here, so the scroll-pull logic below runs only when no page
            // selector is set.
            return;
        }

        //以拉动方式来拉取数据
        if (!m_Pulling && !m_PullAll)
        {
            if (m_ContentRect.anchoredPosition.y > (m_ContentRect.rect.height - m_ViewRect.rect.height * (1 + m_PullThreshold)))
            {
                // Requests the next block after the rows already shown; with 10 rows and
                // m_PullCount 10 it asks for 11 to 20.
                RequestPageContent(m_Items.Count + 1, m_Items.Count + m_PullCount);
            }
        }
    }

    public override void OnEnterUI()
    {
        LocalPlayerDatabase.OnPlayerInfoChanged += UpdatePageInfo;
    }

    public override void OnExitUI()
    {
        LocalPlayerDatabase.OnPlayerInfoChanged -= UpdatePageInfo;
        // Leaving drops all rows; ClearItems also sets m_PageDirty so the list reloads on return.
        ClearItems();
    }

    void RequestPageContent(int startID, int endID)
    {
        // The INVALID type sends no request.
        if (m_FollowType != GameMessages.FollowType.INVALID)
        {
            GameMessages.HttpRequestFollowDetails request = new GameMessages.HttpRequestFollowDetails();
            request.followType = (int)m_FollowType;
            request.startID = startID;
            request.endID = endID;
            // Set before sending, so Update does not issue the same scroll request again while
            // waiting for the reply.
            m_Pulling = true;
            GameHttpManager.Inst.Send(request, (GameMessages.HttpResponseFollowDetails response) =>
            {
                UpdateContent(response);
            });
        }
    }

    public void OnListVauleChange()
    {
        float viewHeight = m_ViewRect.rect.height;
        for (int i = 0; i < m_Items.Count; ++i)
        {
            // Shifting the row offsets by the scroll position puts them in viewport terms. A row
            // is hidden when its shifted bottom is above 0 or its shifted top is below
            // -viewHeight, that is, when it lies wholly outside that band.
            float min = m_Items[i].offsetMin.y + m_ContentRect.anchoredPosition.y;
            float max = m_Items[i].offsetMax.y + m_ContentRect.anchoredPosition.y;
            bool itemNotVisible = min > 0 || max < -viewHeight;
            ActiveItem(m_Items[i].gameObject, !itemNotVisible);
        }
    }

    void ActiveItem(GameObject go, bool active)
    {
        // Only the first child is toggled; the row object itself stays active.
        GameObject avatarIcon = go.transform.GetChild(0).gameObject;
        // activeSelf is checked first so that SetActive is called only on a real change.
        if (avatarIcon.activeSelf != active)
        {
            avatarIcon.SetActive(active);
        }
    }

    void UpdateContent(GameMessages.HttpResponseFollowDetails msg)
    {
        // A response without roleID adds no rows.
        if (msg.roleID == null)
        {
            return;
        }

        for (int i = 0; i < msg.roleID.Length; ++i)
        {
            GameObject item = GameObject.Instantiate(m_ItemTemplate);
            // In paged mode the row gets its overall index across pages, so row 2 on page 3 with 5
            // per page is 12; scroll mode uses the current row count.
            int idxInPage = m_PageSelector != null ? (m_PageSelector.CurrentNum - 1) * m_ItemNumPerPage + i : m_Items.Count;
            item.GetComponent<SocialItem>().SetInfo(msg, i, idxInPage, m_FollowType);
            item.gameObject.SetActive(true);
            item.gameObject.transform.SetParent(m_Content, false);
            m_Items.Add(item.GetComponent<RectTransform>());
        }

        // A reply shorter than m_PullCount is treated as the end of the list, and scroll pulling
        // stops until ClearItems resets the flag.
        if (msg.roleID.Length < m_PullCount)
        {
            m_PullAll = true;
        }

        m_Pulling = false;

        Debug.Log(name + ":UpdateContent");
    }
    public void ClearItems()
    {
        m_PullAll = false;
        m_Pulling = false;
        m_PageDirty = true;

        if (m_ContentRect != null)
        {
            // Scrolls back to the top so the emptied list starts from its first entry.
            m_ContentRect.anchoredPosition = Vector2.zero;
        }

        for (int i = 0; i < m_Items.Count; ++i)
        {
            GameObject.Destroy(m_Items[i].gameObject);
        }
        m_Items.Clear();
    }

    public void ResetPageIndex()
    {
        if (m_PageSelector != null)
        {
            // Returns to page 1 and keeps the current total.
            m_PageSelector.SetPageNum(1, m_PageSelector.TotalNum);
        }
    }

    void UpdatePageInfo()
    {
        if (m_PageSelector != null)
        {
            int totalPageNum = 0;
            if (m_FollowType == GameMessages.FollowType.FOLLOW)
            {
                // Ceiling division: 12 follows at 5 per page gives (12+4)/5 = 3 pages, while 0
                // follows gives 0 pages and hides the selector.
                totalPageNum = (LocalPlayerDatabase.PlayerInfo.followNum + m_ItemNumPerPage - 1) / m_ItemNumPerPage;
            }
            else if (m_FollowType == GameMessages.FollowType.FANS)
            {
                totalPageNum = (LocalPlayerDatabase.PlayerInfo.fansNum + m_ItemNumPerPage - 1) / m_ItemNumPerPage;
            }
            else
            {
                //推荐好友暂时无分页
                totalPageNum = 0;
            }
            // Keeps the current page number and updates only the total.
            m_PageSelector.SetPageNum(m_PageSelector.CurrentNum, totalPageNum);
            m_PageSelector.gameObject.SetActive(totalPageNum > 0);
        }
    }

    public void OnClickSearch()
    {
        // The search runs only for a name that GameSettings accepts; otherwise the list is left
        // unchanged.
        if (GameSettings.Inst.ValidateName(m_SearchAccountName.text))
        {
            // Existing rows are cleared first so the search results replace them.
            ClearItems();
            GameMessages.HttpRequestSearchAccount request = new GameMessages.HttpRequestSearchAccount();
            request.searchAccountName = m_SearchAccountName.text;
            GameHttpManager.Inst.Send(request, (GameMessages.HttpResponseFollowDetails response) =>
            {
                UpdateContent(response);
            });
        }
    }
}
