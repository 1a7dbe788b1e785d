/*
 * Displays the preliminary and finals award lists from one match award request sent on each
 * enable. The response is stored in dataInfo, and CheckData draws the list for currType,
 * highlights that tab and scrolls to the player's row. ShowTypeAwrad switches tabs, and
 * ReceiveAward opens the box whose id the last ShowAward stored, with the box type matching the
 * tab.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MatchRankAwardUI : MonoBehaviour
{
    /// <summary>
    /// The tab values also select the m_TipsState state: Preliminary 0, Finals 1.
    /// </summary>
    const int Finals = 1;
    const int Preliminary= 0;
    public BoxOpenUI m_BoxOpenUI;

    public Transform m_Content;
    public UIScrollRect m_Scrollview;
	public MatchRankAwardItemUI m_ItemTemplate;

    public Button PreliminaryBtn;
    public Button FinalsyBtn;

    public Sprite m_defaultImg;
    public Sprite m_selectdImg;
    public Color m_defaultColor;
    public Color m_selectdColor;

    public GameObject m_RedPonitPreliminary;
    public GameObject m_RedPonitFinals;

    public UIStateItem m_TipsState;
    public Button m_ReceiveBtn;
    GameMessages.HttpResponseMatchAwardInfo dataInfo;
    int currBoxId;
    /// <summary>
    /// Finals is the tab until a response arrives.
    /// </summary>
    int currType = Finals;
    List<MatchRankAwardItemUI> m_ItemList = new List<MatchRankAwardItemUI>();

    void Start()
    {
        m_ItemTemplate.gameObject.SetActive(false);
        LocalPlayerDatabase.RefreshRewardAddress(null);
    }

    void OnEnable()
    {
        var request = new GameMessages.HttpRequestMatchAwardInfo();
        GameHttpManager.Inst.Send<GameMessages.HttpResponseMatchAwardInfo>(request, ShowAwardData);
    }

    void ShowAwardData(GameMessages.HttpResponseMatchAwardInfo info)
    {
        // Opening tab: finals if the player ranks there, else preliminary if ranked there,
        // otherwise finals.
        if (info.finalsMyRankIndex >= 0)
        {
            currType = Finals;
        }
        else if (info.myRankIndex >= 0)
        {
            currType = Preliminary;
        }
        else
        {
            currType = Finals;
        }
        if (info.finalsMyRankIndex >= 0)
        {
            m_RedPonitFinals.SetActive(true);
        }
        else
        {
            m_RedPonitFinals.SetActive(false);
        }
        if (info.myRankIndex >= 0)
        {
            m_RedPonitPreliminary.SetActive(true);
        }
        else
        {
            m_RedPonitPreliminary.SetActive(false);
        }
        // Stored so that later tab switches can redraw without a new request.
        dataInfo = info;
        CheckData();
    }

    /// <summary>
    /// Redraws from the stored dataInfo; a type other than 0 or 1 draws no list but still sets tip
    /// state 1.
    /// </summary>
    public void ShowTypeAwrad(int type)
    {
        currType = type;
        CheckData();
    }

    private void CheckData()
    {
        if (currType== Preliminary)
        {
            ShowAward(dataInfo.awardInfos, dataInfo.myRankIndex, dataInfo.boxId);
            PreliminaryBtn.GetComponent<Image>().sprite = m_selectdImg;
            PreliminaryBtn.GetComponentInChildren<Text>().color = m_selectdColor;
            FinalsyBtn.GetComponent<Image>().sprite = m_defaultImg;
            FinalsyBtn.GetComponentInChildren<Text>().color = m_defaultColor;
            if (dataInfo.myRankIndex >= 0)
            {
                m_Scrollview.ScrollToItem(dataInfo.myRankIndex, true);
            }
            else
            {
                m_Scrollview.ScrollToItem(0, true);
            }
        }
        else if (currType== Finals)
        {
            ShowAward(dataInfo.finalsAwardInfos, dataInfo.finalsMyRankIndex, dataInfo.finalsBoxId);
            PreliminaryBtn.GetComponent<Image>().sprite = m_defaultImg;
            PreliminaryBtn.GetComponentInChildren<Text>().color = m_defaultColor;
            FinalsyBtn.GetComponent<Image>().sprite = m_selectdImg;
            FinalsyBtn.GetComponentInChildren<Text>().color = m_selectdColor;
            if (dataInfo.finalsMyRankIndex >= 0)
            {
                m_Scrollview.ScrollToItem(dataInfo.finalsMyRankIndex, true);
            }
            else
            {
                m_Scrollview.ScrollToItem(0, true);
            }
        }
        // Any currType other than Preliminary selects tip state 1.
        m_TipsState.State = (currType == Preliminary) ? 0 : 1;
    }

    void ShowAward(GameMessages.MatchAwardItemInfo[] awardInfos,int myRankIndex, int boxId)
    {
        // Same pool scheme as the row's icons: 10 cached rows and 4 awards hide the last 6, while
        // 2 cached rows and 5 awards add 3 clones.
        int disCount = m_ItemList.Count - awardInfos.Length;
        if (disCount < 0)
        {
            for (int i = disCount; i < 0; i++)
            {
                MatchRankAwardItemUI box = GameObject.Instantiate(m_ItemTemplate);
                box.gameObject.SetActive (true);
			    box.transform.SetParent(m_Content.transform, false);
			    m_ItemList.Add(box);
                box.gameObject.SetActive(false);
            }
        }
        else if (disCount > 0)
        {
            for (int i = 1; i <= disCount; i++)
            {
                MatchRankAwardItemUI item = m_ItemList[m_ItemList.Count - i];
                item.gameObject.SetActive(false);
            }
        }
        // Replaced on every draw, so ReceiveAward uses the box of the tab shown last.
        currBoxId = boxId;
        // The receive button appears only if the player ranks in the list being shown.
        if (myRankIndex >= 0)
        {
            m_ReceiveBtn.gameObject.SetActive(true);
        }
        else
        {
            m_ReceiveBtn.gameObject.SetActive(false);
        }

        for (int i=0;i< awardInfos.Length; i++)
        {
            MatchRankAwardItemUI itm = m_ItemList[i];
            GameMessages.MatchAwardItemInfo info = awardInfos[i];
            // Only the row at myRankIndex is marked; -1 matches no row.
            bool hasAward = (i == myRankIndex) ? true : false;
            itm.showItemData(info, hasAward, i);
            itm.gameObject.SetActive(true);
        }
    }

    public void ReceiveAward()
    {
        if (currType== Preliminary)
        {
            BoxOpenUI.OpenBoxByTypeID(m_BoxOpenUI, currBoxId, GameMessages.BoxType.Match);
        }
        else if (currType == Finals)
        {
            BoxOpenUI.OpenBoxByTypeID(m_BoxOpenUI, currBoxId, GameMessages.BoxType.FINALMatch);
        }
    }
    
    
}
