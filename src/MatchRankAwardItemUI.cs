/*
 * Shows one row of a rank-award list. The background and my-rank icon depend on whether the row is
 * the player's rank, the rank label is styled by row index, and the reward icons come from a pool
 * of MatchRewardItem clones of a hidden template that are reused across calls. The two mask
 * callbacks switch only m_RootItem on and off.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class MatchRankAwardItemUI : MonoBehaviour
{
    public Sprite m_Bg1; 
    public Sprite m_Bg2;
    public GameObject m_RootItem;
    public GameObject m_MyRankIcon;
    public Image m_Bg;
    public BoxOpenUI m_BoxOpenUI;

    public MatchRewardItem m_MatchRewardItem;
    List<MatchRewardItem> m_ItemList = new List<MatchRewardItem>();
    public Transform m_HorizontalGroup;
    public Text m_RankNumTxt;

    public Color fristColor;
    public Color firstOutLineColor;
    public Color secondColor;
    public Color secondOutLineColor;
    public Color thridColor;
    public Color thridOutLineColor;
    public Color defualtColor;

    // Use this for initialization
    void Start()
    {
        // The template stays hidden; only its clones are displayed.
        m_MatchRewardItem.gameObject.SetActive(false);
    }

    public void showItemData(GameMessages.MatchAwardItemInfo info,bool hasAward, int index)
    {
        if (!hasAward)
        {
            m_Bg.sprite = m_Bg1;
            m_MyRankIcon.SetActive(false);
        }
        else
        {
            m_Bg.sprite = m_Bg2;
            m_MyRankIcon.SetActive(true);
        }
        UpdateTxtColor(index, info.numStr);
        // Pool sizing: with 5 pooled icons and 3 item ids, disCount is 2 and the last two are
        // hidden; with 1 pooled icon and 3 ids, it is -2 and two clones are added. The pool never
        // shrinks.
        int disCount = m_ItemList.Count - info.itemIds.Length;
        if (disCount > 0)
        {
            for (int i = 1; i <= disCount; i++)
            {
                MatchRewardItem item = m_ItemList[m_ItemList.Count - i];
                item.gameObject.SetActive(false);
            }
        }
        else
        if (disCount < 0)
        {
            for (int i = disCount; i < 0; i++)
            {
                MatchRewardItem box = GameObject.Instantiate(m_MatchRewardItem);
                box.gameObject.SetActive(true);
                box.transform.SetParent(m_HorizontalGroup.transform, false);
                m_ItemList.Add(box);
                // New clones start inactive; the loop below activates one per item id.
                box.gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < info.itemIds.Length; i++)
        {
            int itemId = info.itemIds[i];
            // itemNums is read at the same index as itemIds.
            int num = info.itemNums[i];
            MatchRewardItem itm = m_ItemList[i];
            itm.gameObject.SetActive(true);
            var dropItem = LocalResources.DropItemTable.Get(itemId);
            itm.m_Img.sprite = SpriteSource.Inst.FindSprite(dropItem.Icon);
            itm.SetTips(dropItem.Tips);
            // A count of 1 shows an empty label, and a non-null Title replaces the count text.
            itm.m_Num.text = num == 1 ? string.Empty : num.ToString();
            if (dropItem.Title!=null)
            {
                itm.m_Num.text = dropItem.Title;
            }
        }
    }

    private void UpdateTxtColor(int index,string str)
    {
        var outLine = m_RankNumTxt.GetComponent<Outline>();
        outLine.enabled = true;
        // Rows 0 to 2 wrap numStr in MatchRankingTxt with their own text and outline colours; any
        // other index shows numStr unchanged with the outline turned off.
        switch (index)
        {
            case 0:
                m_RankNumTxt.text = String.Format(Localization.MatchRankingTxt, str);
                m_RankNumTxt.color = fristColor;
                outLine.effectColor = firstOutLineColor;
                break;
            case 1:
                m_RankNumTxt.text = String.Format(Localization.MatchRankingTxt, str);
                m_RankNumTxt.color = secondColor;
                outLine.effectColor = secondOutLineColor;
                break;
            case 2:
                m_RankNumTxt.text = String.Format(Localization.MatchRankingTxt, str);
                m_RankNumTxt.color = thridColor;
                outLine.effectColor = thridOutLineColor;
                break;
            default:
                m_RankNumTxt.text = str;
                m_RankNumTxt.color = defualtColor;
                outLine.enabled = false;
                break;
        }
    }


    /// <summary>
    /// Only m_RootItem is toggled; this component's own object stays active.
    /// </summary>
    void OnVisibleInUIMask()
    {
        if (!m_RootItem.activeSelf)
        {
            m_RootItem.SetActive(true);
        }
    }
    void OnInvisibleInUIMask()
    {
        if (m_RootItem.activeSelf)
        {
            m_RootItem.SetActive(false);
        }
    }
}
