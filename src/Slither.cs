/*
 * Holds the latest head and player data synced for one slither, hands positions to its
 * SlitherBody, and exposes those values as properties that read 0 until data arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using GameMessages;
public class Slither : MonoBehaviour
{
    GameMessages.SlitherHeadInfo m_HeadInfo = null;
    GameMessages.SlitherPlayerInfo m_PlayerInfo = null;
    protected SlitherBody m_Body;
    protected string m_SlitherName = string.Empty;

    /// <summary>
    /// Copies the stored name, empty unless set earlier, onto the GameObject.
    /// </summary>
    protected void Awake()
    {
        m_Body = GetComponent<SlitherBody>();
        base.name = m_SlitherName;
    }
    /// <summary>
    /// Leaving out playerInfo clears any earlier player info, so Score, Rank and both kill counts
    /// drop back to 0.
    /// </summary>
    public void Sync(GameMessages.SlitherHeadInfo info, GameMessages.SlitherPlayerInfo playerInfo = null)
    {
        m_HeadInfo = info;
        m_PlayerInfo = playerInfo;
        m_Body.SetHead(info.width, info.head, info.speed, info.accelarating);
    }
    public void Sync(GameMessages.SlitherBodyInfo info)
    {
        m_Body.SetBody(info.points);
    }
    public void Sync(IList<Vector2> points)
    {
        m_Body.SetBody(points);
    }
    public float Width
    {
        get
        {
            return m_HeadInfo != null ? m_HeadInfo.width : 0;
        }
    }
    public float Score
    {
        get
        {
            return m_PlayerInfo != null ? m_PlayerInfo.score : 0;
        }
    }
    public int Rank
    {
        get 
        {
            return m_PlayerInfo != null ? m_PlayerInfo.playerRank: 0;
        }
    }
    public int ContinueKill
    {
        get
        {
            return m_PlayerInfo != null ? m_PlayerInfo.continueKillCount : 0;
        }
    }
    public int TotalKill
    {
        get
        {
            return m_PlayerInfo != null ? m_PlayerInfo.totalKillCount : 0;
        }
    }
    public uint ID
    {
        get
        {
            return m_HeadInfo != null ? m_HeadInfo.id : 0;
        }
    }
    public SlitherBody Body
    {
        get
        {
            return m_Body;
        }
    }
    /// <summary>
    /// Hides the GameObject name: null or empty is stored as an empty string, and the GameObject's
    /// name is set to the same value.
    /// </summary>
    public new string name
    {
        get
        { 
            return m_SlitherName;
        }
        set
        {
            if (!string.IsNullOrEmpty(value))
            {
                m_SlitherName = value;
                base.name = value;
            }
            else
            {
                m_SlitherName = string.Empty;
                base.name = string.Empty;
            }
        }
    }
    public string Area { get; set; }
}
