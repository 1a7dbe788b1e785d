/*
 * Fills a rank list on the summary screen. For the individual length and kill ranks it shows the
 * local player's row and clones the template for at most five entries. For the team ranks it sorts
 * the team members by the chosen value and clones one row per member, giving tied values the same
 * rank.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InGameSummaryRankUI : MonoBehaviour
{
    public InGameOtherResultItem m_ResultItemTemplate;
    public InGameOtherResultItem m_SelfRank;
    public Transform m_Content;
    public RankType m_RankType;
    [Serializable]
    public enum RankType
    {
        LengthRank,
        KillRank,
        TeamLengthRank,
        TeamKillRank
    }

    private void Start()
    {
        // The template stays hidden; only the clones made from it are switched on.
        m_ResultItemTemplate.gameObject.SetActive(false);
        if (m_RankType == RankType.LengthRank || m_RankType == RankType.KillRank)
        {
            InitRanks();
        }
        else
        {
            InitTeamRanks();
        }
    }

    void InitRanks()
    {
        if (GameRuntimeMP.GameOverSelfRank == null)
        {
            m_SelfRank.gameObject.SetActive(false);
        }
        else
        {
            var selfRank = (m_RankType == RankType.LengthRank)
                ? GameRuntimeMP.GameOverSelfRank.lengthRank
                : GameRuntimeMP.GameOverSelfRank.killRank;
            m_SelfRank.SetInfo(selfRank.id, selfRank.rank, selfRank.param, selfRank.nameInfo);
        }
        var ranks = (m_RankType == RankType.LengthRank)
            ? GameRuntimeMP.GameOverRanks.lengthRanks
            : GameRuntimeMP.GameOverRanks.killRanks;
        // Shows at most five entries; three ranks give three rows.
        var count = ranks.Length > 5 ? 5 : ranks.Length;
        for (var i = 0; i < count; ++i)
        {
            var info = ranks[i];
            var itemUI = Instantiate(m_ResultItemTemplate);
            itemUI.gameObject.SetActive(true);
            itemUI.transform.SetParent(m_Content, false);
            itemUI.SetInfo(info.id, info.rank, info.param, info.nameInfo);
        }
    }
    void InitTeamRanks()
    {
        var totalLength = GameRuntimeMP.TeamGameOverSummary.totalLength;
        var infos = new List<GameMessages.MyTeamInfo>();
        infos.AddRange(GameRuntimeMP.TeamGameOverSummary.infos);
        // Orders members from highest to lowest by final length for the length rank, or by kill
        // length for the kill rank.
        infos.Sort((x, y) => 
        {
            if (m_RankType == RankType.TeamLengthRank)
            {
                return (int)(y.finalLength - x.finalLength);
            }else if(m_RankType == RankType.TeamKillRank){
                return (int)(y.killLength - x.killLength);
            }
            return 1;
        });
        var count = infos.Count;
        if (m_RankType == RankType.TeamKillRank)
        {
            // For the kill rank, the top member's kill length replaces the team's total length as
            // the value each row is measured against.
            totalLength = (int)infos[0].killLength;
        }
        var currRank = 0;
        // Starting at -1 makes the first member always get rank 1.
        int preParm = -1;
        for (var i = 0; i < count; ++i)
        {
            var info = infos[i];
            var nameInfo = info.nameInfo;
            var param = (int)((m_RankType == RankType.TeamLengthRank) ? info.finalLength : info.killLength);
            
            // The rank changes only when the value changes, so tied values share the same rank.
            // Values 30, 30, 20 give ranks 1, 1, 3.
            if (preParm != param)
            {
                preParm = param;
                currRank = i + 1;
            }
            
            var itemUI = Instantiate(m_ResultItemTemplate);
            itemUI.gameObject.SetActive(true);
            itemUI.transform.SetParent(m_Content, false);
            itemUI.SetTeamInfo(nameInfo, currRank, param, totalLength);
        }
    }
}
