/*
 * Runs the in-game leaderboard. It builds MAX_RANK_NUM rows for the top ranks, plus a separate row
 * for the local player that is shown only when the player is not among the top entries. The rows
 * are built once in Awake. OnRankSync fills names, scores, colours, friend marks and VIP icons,
 * and Update refreshes the player's own score and rank each frame. If a sync leaves a name empty,
 * Update asks the server for names with CmdWantNameInfo, at most TryCount times in all.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameMessages;

public class InGameRankUI : GameNetBehaviour
{
    private const int MAX_RANK_NUM = 10;

    public InGameRankItem m_RankItemPrefab;
    public GameObject m_MyRank;
    private List<InGameRankItem> m_RankList = new List<InGameRankItem>();
    private InGameRankItem m_MyRankItem;
    private bool m_PlayerInTopRanks;

    /// <summary>
    /// Both start at 0; Update rewrites the score and rank text only when these values change.
    /// </summary>
    private int m_LastScore;
    private int m_LastRank;

    /// <summary>
    /// Set by OnRankSync when any row has no name, and cleared by Update on its next pass.
    /// </summary>
    private bool m_ExistEmptyNameInfo;

    /// <summary>
    /// Counted down once for each request attempt.
    /// </summary>
    private int TryCount = 3;

    #region Monobehaviour

    private void Awake()
    {
        base.Awake();
        m_RankItemPrefab.gameObject.SetActive(false);
        // All rows are made once here and reused by every sync.
        for (int i = 0; i < MAX_RANK_NUM; ++i)
        {
            InGameRankItem item = UnityEngine.Object.Instantiate<InGameRankItem>(m_RankItemPrefab);
            item.gameObject.SetActive(true);
            item.transform.SetParent(this.transform, false);
            item.m_Rank.text = string.Empty;
            item.m_Score.text = string.Empty;
            item.m_SlitherName.text = string.Empty;
            item.m_BlueVipIcon.gameObject.SetActive(false);
            item.m_SlitherName.color =
            item.m_Score.color =
            item.m_Rank.color = Color.white;
            m_RankList.Add(item);
        }

        // The player's own row is parented under m_MyRank and coloured green, unlike the white top
        // rows.
        InGameRankItem myItem = UnityEngine.Object.Instantiate<InGameRankItem>(m_RankItemPrefab);
        myItem.gameObject.SetActive(true);
        myItem.transform.SetParent(m_MyRank.transform, false);
        myItem.m_Rank.text = string.Empty;
        myItem.m_Score.text = string.Empty;
        myItem.m_SlitherName.text = string.Empty;
        myItem.m_BlueVipIcon.gameObject.SetActive(false);
        myItem.m_SlitherName.color =
        myItem.m_Score.color =
        myItem.m_Rank.color = Color.green;
        m_MyRankItem = myItem;
        PlayerController.OnPlayerRespawn += OnPlayerRespawn;
    }


    /// <summary>
    /// Points each VIP icon at a role ID: the player's row at InGameScene.Inst.PlayerID, and top
    /// row i at topRanks[i].id.
    /// </summary>
    void UpdateBlueVipInfo(RpcRankSync msg)
    {
        if (m_MyRankItem.m_BlueVipIcon != null)
        {
            m_MyRankItem.m_BlueVipIcon.SetRoleID(InGameScene.Inst.PlayerID);
        }
        for (int i = 0; i < msg.topRanks.Length; ++i)
        {
            if (m_RankList[i].m_BlueVipIcon != null)
            {
                m_RankList[i].m_BlueVipIcon.SetRoleID(msg.topRanks[i].id);
            }
        }
    }

    private void OnDestroy()
    {
        PlayerController.OnPlayerRespawn -= OnPlayerRespawn;
    }

    void Update()
    {
        // Shows "-" when there is no player, the player is dead, or Rank is 0.
        if (PlayerController.Inst == null
            || PlayerController.Inst.SlitherBody.Dead
            || PlayerController.Inst.Slither.Rank == 0)
        {
            m_MyRankItem.m_Score.text = "-";
            m_MyRankItem.m_Rank.text = "-";
        }
        else
        {
            // The score is floored for display, so 153.9 shows as 153.
            int score = Mathf.FloorToInt(PlayerController.Inst.Slither.Score);
            int rank = PlayerController.Inst.Slither.Rank;
            if (score != m_LastScore)
            {
                m_LastScore = score;
                m_MyRankItem.m_Score.text = score.ToString();
            }

            if (rank != m_LastRank)
            {
                m_LastRank = rank;
                m_MyRankItem.m_Rank.text = rank.ToString();
            }
        }

        // The player's name is filled in once, the first time a player exists while the text is
        // empty.
        if (PlayerController.Inst != null
            && m_MyRankItem.m_SlitherName.text.Length == 0)
        {
            m_MyRankItem.m_SlitherName.text = PlayerController.Inst.Slither.name;
        }

        if (m_ExistEmptyNameInfo && GameNetManager.Inst != null)
        {
            // This is a post-decrement. With TryCount 3, requests go out while the counter reads
            // 3, 2 and 1, so three requests in total.
            if (TryCount-- > 0)
            {
                var msg = new CmdWantNameInfo();
                GameNetManager.Inst.Send(msg);
            }
            m_ExistEmptyNameInfo = false;
        }
    }

    /// <summary>
    /// In witness mode, on respawn the own row shows the name from
    /// InGameSceneMP.Inst.PlayerNameInfo.
    /// </summary>
    private void OnPlayerRespawn()
    {
        if (m_MyRankItem != null && InGameSceneMP.Inst != null && GameRuntimeMP.WitnessMode)
        {
            m_MyRankItem.m_SlitherName.text = InGameSceneMP.Inst.PlayerNameInfo.name;
        }
    }

    #endregion Monobehaviour

    public override void OnRankSync(RpcRankSync msg)
    {
        // Reset before the loop; any top entry matching PlayerID sets it again.
        m_PlayerInTopRanks = false;
        for (int i = 0; i < msg.topRanks.Length; ++i)
        {
            if (i < MAX_RANK_NUM)
            {
                m_RankList[i].m_Rank.text = string.Empty + (i + 1).ToString();
                m_RankList[i].m_Score.text = Mathf.FloorToInt(msg.topRanks[i].score).ToString();
                // In team mode the id is used as a team index, and the row reads the team name
                // followed by slitherNum in brackets, such as name(5).
                if (GameRuntimeMP.TeamMode)
                    m_RankList[i].m_SlitherName.text = string.Format("{0}({1})", InGameSceneMP.Inst.GetTeamInfo((int)msg.topRanks[i].id).name, msg.topRanks[i].slitherNum);
                else if (InGameSceneMP.Inst != null)
                {
                    NameInfo n = InGameSceneMP.Inst.GetNameInfo(msg.topRanks[i].id);
                    m_RankList[i].m_SlitherName.text = n != null ? n.name : string.Empty;
                }
                else
                {
                    string sliCome = InGameSceneSP.Inst.GetSlitherName(msg.topRanks[i].id);
                    m_RankList[i].m_SlitherName.text = sliCome != null ? sliCome : string.Empty;
                }
                // An empty name here makes Update send a name request.
                if (string.IsNullOrEmpty(m_RankList[i].m_SlitherName.text))
                {
                    m_ExistEmptyNameInfo = true;
                }
                InGameRankItem item = m_RankList[i];
                if (msg.topRanks[i].id == InGameScene.Inst.PlayerID)
                {
                    item.m_Rank.color =
                    item.m_SlitherName.color =
                    item.m_Score.color = Color.green;
                    m_PlayerInTopRanks = true;
                }
                else
                {
                    item.m_Rank.color =
                    item.m_SlitherName.color =
                    item.m_Score.color = Color.white;
                }

                if (LocalPlayerDatabase.IsInFriendList(msg.topRanks[i].id) == true)
                {
                    m_RankList[i].m_IsFriend.SetActive(true);
                }
                else
                {
                    m_RankList[i].m_IsFriend.SetActive(false);
                }

            }
        }
        UpdateBlueVipInfo(msg);
        // The own row is hidden when the player already appears among the top rows.
        m_MyRank.SetActive(!m_PlayerInTopRanks);

        // Rows past the received count have their texts blanked; their colours and friend marks
        // stay as they were.
        if (MAX_RANK_NUM > msg.topRanks.Length)
        {
            for (int i = msg.topRanks.Length; i < InGameRankUI.MAX_RANK_NUM; ++i)
            {
                m_RankList[i].m_Rank.text = string.Empty;
                m_RankList[i].m_Score.text = string.Empty;
                m_RankList[i].m_SlitherName.text = string.Empty;
            }
        }
    }
}
