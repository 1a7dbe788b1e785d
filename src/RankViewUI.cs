/*
 * Shows one leaderboard as a scroll list that loads pages on demand, plus a fixed row for the
 * player's own entry. While the UI is entered, Update asks for the next m_PullCount entries
 * whenever the scroll nears the end of the loaded content. m_Pulling blocks overlapping requests,
 * and m_PullAll stops paging once a short page arrives. Each response carries the page rows
 * followed by one final entry for the local player. Scroll changes hide the detail child of rows
 * outside the viewport.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class RankViewUI : UIEventListener
{
    [System.Serializable]
    public class ItemParams
    {
        public UIRankText m_Rank;
        public RemoteTexture m_Icon;
        public UIStateImage m_Sex;
        public Text m_Account;
        public PlayerSpaceButton m_PlayerSpaceButton;
        public GameObject m_Param1;
        public GameObject m_Param2;
        public BlueDiamondIcon m_BlueVipIcon;
        public Image m_Background;
    }

    public GameMessages.RankType m_RankType;
    public Transform m_Content;
    public GameObject m_OtherItemTemplate;
    public ItemParams m_OtherItem;
    public GameObject m_SelfItemObject;
    public ItemParams m_SelfItem;
    public GameObject m_SelfNotInRankParam1;
	public int m_TopRank = 3;
    public Sprite m_RankBackgroundTop;
    public Sprite m_RankBackgroundNormal;

    public int m_PullCount = 10;
    public float m_PullThreshold = 1f;

    private RectTransform m_ContentRect;
    private RectTransform m_ViewRect;
    private List<RectTransform> m_Items = new List<RectTransform>();

    private bool m_Pulling;
    private bool m_PullAll;
    private bool m_Entered;

    void Awake()
    {
        InitializeComponents();

        m_OtherItemTemplate.SetActive(false);

        if (m_SelfItemObject != null)
        {
            m_SelfItemObject.SetActive(false);
        }
    }
	
	void Update ()
    {
        if (!m_Entered)
        {
            return;
        }

        if (m_Pulling || m_PullAll)
        {
            return;
        }

        // The pull happens once the scroll offset passes the content height minus the view height
        // times (1 + threshold). For example, with content 2000, view 500 and threshold 1, it
        // pulls past y = 1000. Empty content has height 0, so the first page is requested straight
        // away.
        if (m_ContentRect.anchoredPosition.y > m_ContentRect.rect.height - m_ViewRect.rect.height * (1 + m_PullThreshold))
        {
            // The range runs from the current item count to count + m_PullCount - 1. With 10 per
            // page, that is 0–9 and then 10–19.
            RequestRanks(m_Items.Count, m_Items.Count + m_PullCount - 1);
        }
	}

    /// <summary>
    /// Turns a row's detail child on only while the row overlaps the viewport. For this test the
    /// row offsets are shifted by the content's scroll position, so the top edge of the view is 0
    /// and the bottom edge is -viewHeight.
    /// </summary>
    public void OnListVauleChange()
    {
        float viewHeight = m_ViewRect.rect.height;
        for (int i = 0; i < m_Items.Count; i++)
        {
            float itemMinY = m_Items[i].offsetMin.y + m_ContentRect.anchoredPosition.y;
            float itemMaxY = m_Items[i].offsetMax.y + m_ContentRect.anchoredPosition.y;
            
            bool active = (itemMinY <= 0 && itemMaxY >= -viewHeight);

            ActiveItem(m_Items[i].gameObject, active);
        }
    }

    void ActiveItem(GameObject go, bool active)
    {
        GameObject goDynamicInfo = go.transform.GetChild(0).gameObject;
        // Calls SetActive only when the state differs, which avoids toggling every row on every
        // scroll event.
        if (goDynamicInfo.activeSelf != active)
        {
            goDynamicInfo.SetActive(active);
        }
    }

    private void RequestRanks(int startID, int endID)
    {
        GameMessages.HttpRequestRanks req = new GameMessages.HttpRequestRanks();
        req.rankType = (int)m_RankType;
        req.startID = startID;
        req.endID = endID;

        m_Pulling = true;

        GameHttpManager.Inst.Send<GameMessages.HttpResponseRanks>(req, OnHttpRanks, null);
    }

    void InitializeComponents()
    {
        if (m_ContentRect == null)
        {
            m_ContentRect = m_Content.GetComponent<RectTransform>();
        }

        if (m_ViewRect == null)
        {
            m_ViewRect = m_Content.parent.GetComponent<RectTransform>();
        }
    }

    public override void OnEnterUI()
    {
        m_Entered = true;
    }

    public override void OnExitUI()
    {
        ClearItems();

        m_Entered = false;
    }

    /// <summary>
    /// Resets the paging flags and scroll position and destroys every loaded row, so the next
    /// Update starts paging again from 0.
    /// </summary>
    public void ClearItems()
    {
        m_PullAll = false;
        m_Pulling = false;
        if (m_ContentRect != null)
        {
            m_ContentRect.anchoredPosition = Vector2.zero;
        }

        for (int i = 0; i < m_Items.Count; i++)
        {
            Object.Destroy(m_Items[i].gameObject);
        }
        m_Items.Clear();
    }

    void OnHttpRanks(GameMessages.HttpResponseRanks msg)
    {
        if (msg.roleID.Length > 0)
		{
			ShowInfo(msg);
		}

		// The last entry is the player's own, so names.Length - 1 is the page size. A page shorter
		// than m_PullCount means the board is exhausted.
		if(msg.names.Length - 1 < m_PullCount)
		{
			m_PullAll = true;
		}
    }

    private void ShowInfo(GameMessages.HttpResponseRanks msg)
    {
        // Writes each row into the template's parameters first and then clones the template. Each
        // clone therefore carries the values just set.
        for (int i = 0; i < msg.names.Length - 1; i++)
        {
            SetItemInfo(m_OtherItem, msg, i);
            

            GameObject go = Object.Instantiate<GameObject>(m_OtherItemTemplate);
            go.SetActive(true);
            go.transform.SetParent(m_Content, false);
            m_Items.Add(go.GetComponent<RectTransform>());
        }

        // The final array entry fills the fixed self row.
        if (m_SelfItemObject != null && msg.names.Length > 0)
        {
            m_SelfItemObject.SetActive(true);
            SetItemInfo(m_SelfItem, msg, msg.names.Length - 1);
        }

        // Clearing this lets Update request the next page.
        m_Pulling = false;

        Debug.Log(name + ":OnHttpRanks");
    }

    void SetItemInfo(ItemParams item,GameMessages.HttpResponseRanks msg, int i)
    {
        // Each rank type decides how many parameter columns are shown. Grade-based boards render
        // param1 through GradeItem instead of plain text.
        switch (m_RankType)
        {
            case GameMessages.RankType.CHAMPING_DAY_RANK:
            case GameMessages.RankType.KILL_DAY_RANK:
            case GameMessages.RankType.CHAMPING_WEEK_RANK:
            case GameMessages.RankType.KILL_WEEK_RANK:
            case GameMessages.RankType.FANS_DAY_RANK:
            case GameMessages.RankType.FANS_WEEK_RANK:
            case GameMessages.RankType.FLOWER_DAY_RANK:
            case GameMessages.RankType.FLOWER_WEEK_RANK:{
                item.m_Param1.GetComponent<Text>().text = msg.param1[i].ToString();
                item.m_Param2.GetComponent<Text>().text = msg.param2[i].ToString();}
                break;
            case GameMessages.RankType.CHAMPING_ALL_RANK:
            case GameMessages.RankType.LENGTH_DAY_RANK:
            case GameMessages.RankType.LENGTH_ALL_RANK:
            case GameMessages.RankType.KILL_ALL_RANK:
            case GameMessages.RankType.LENGTH_WEEK_RANK:
            case GameMessages.RankType.GRADE_CUP_RANK:
            case GameMessages.RankType.FANS_ALL_RANK:
            case GameMessages.RankType.FLOWER_ALL_RANK:
            case GameMessages.RankType.MATCH_DAY_RANK:
            case GameMessages.RankType.MATCH_ALL_RANK:
                item.m_Param1.GetComponent<Text>().text = msg.param1[i].ToString();
                break;
            case GameMessages.RankType.GRADE_RANK:
            case GameMessages.RankType.GRADE_LAST_RANK:
            case GameMessages.RankType.MATCH_FAMOUS_RANK:
                item.m_Param1.GetComponent<GradeItem>().SetGrade(msg.param1[i]);
                break;
        }

        if (i == msg.names.Length - 1)
        {
            int selfRank = msg.selfRank;

			// A self rank of 0 means the player is not on this board. In that case the NotInRank
			// text is shown, and the optional not-in-rank object replaces param1.
			if(selfRank == 0)
			{
				item.m_Rank.text = Localization.NotInRank;
			}else{
				item.m_Rank.text = selfRank.ToString();
			}

            if (m_SelfNotInRankParam1 != null)
            {
                m_SelfNotInRankParam1.SetActive(selfRank == 0);
                item.m_Param1.gameObject.SetActive(!(selfRank == 0));
            }

            if(m_SelfItem.m_BlueVipIcon != null)
            {
                m_SelfItem.m_BlueVipIcon.SetRoleID(LocalPlayerDatabase.LoginInfo.roleID);
            }
        }
        else
        {
            // A page row is added to m_Items only after this call, so its rank is the current
            // count plus one. The first row gets rank 1.
            item.m_Rank.text = (m_Items.Count + 1).ToString();
        }

        if (item.m_Background != null)
        {
            // The first m_TopRank loaded rows use the top background, and all later rows use the
            // normal one.
            item.m_Background.sprite = (m_Items.Count < m_TopRank ? m_RankBackgroundTop : m_RankBackgroundNormal);
        }

        if (item.m_Account != null)
        {
            item.m_Account.text = msg.names[i];
        }

        if (item.m_Sex != null)
        {
            item.m_Sex.State = msg.sex[i];
        }

        if (item.m_Icon != null)
        {
            // For the local player's own role id, the icon comes from the local profile instead of
            // the URL in the response.
            string url = msg.roleID[i] == LocalPlayerDatabase.LoginInfo.roleID ? LocalPlayerDatabase.PlayerInfo.publicInfo.iconURL : msg.icons[i];
            item.m_Icon.gameObject.GetComponent<RemoteTexture>().SetTexture(url);
        }

        if (item.m_PlayerSpaceButton != null)
        {
            item.m_PlayerSpaceButton.SetPlayerID(msg.roleID[i]);
        }

        if (item.m_BlueVipIcon != null)
        {
            item.m_BlueVipIcon.SetRoleID(msg.roleID[i]);
        }
    }
}
