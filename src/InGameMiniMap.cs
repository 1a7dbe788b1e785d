/*
 * Draws the mini-map: markers for other snakes from RpcMiniMapSync, the local player's marker each
 * frame, and a fading marker where the player died after RpcKiller. OnMiniMapSync splits the
 * received snakes into a non-friend list and a friend list. It then grows pooled marker objects to
 * fit, passes each list to showMiniList to place markers, and hides pooled markers past what was
 * shown. World positions map into the panel by scaling the square of side 2·Radius around
 * InGameScene.Inst.Center to the rect's sizeDelta, with y measured downward from the top.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using GameMessages;
using DG.Tweening;

public class InGameMiniMap : GameNetBehaviour
{


    public GameObject m_MiniPlayer;
    public GameObject m_MiniDeadPlayer;
    public GameObject m_MiniOtherTemplate;
    public GameObject m_MiniTheFristPlayer;
    public GameObject m_MiniMyFriendPlayer;

    public GameObject m_NoFriendLayout;
    public GameObject m_FriendLayout;
    public Color m_RankOtherColor;
    public Sprite m_RankFirstSprite;
    public Sprite m_RankMyFriendSprite;
    /// <summary>
    /// Seconds the dead marker stays fully visible before it fades over m_DeadFadeTime seconds.
    /// </summary>
    public float m_DeadRemainTime = 5.0f;
    public float m_DeadFadeTime = 2.0f;
    private RectTransform rectTransform;
    /// <summary>
    /// Assigned in Awake to the most recently woken instance.
    /// </summary>
    public static InGameMiniMap Inst;
    /// <summary>
    /// Holds one "first" marker per team, indexed red, green, yellow, npc in that order; at most
    /// TeamNum are created.
    /// </summary>
    private List<GameObject> m_TeamTheFristPlayerList = new List<GameObject>();
    /// <summary>
    /// Pooled markers, grown on demand and not destroyed here; after a sync only the first
    /// show-count entries are meant to be visible.
    /// </summary>
    private List<GameObject> m_NoFriendMiniList = new List<GameObject>();
    private List<GameObject> m_FriendMiniList = new List<GameObject>();
    private int TeamNum = 4;
    #region Monobehaviour

    private List<MiniSlitherInfo> m_ShowFriendMiniList = new List<MiniSlitherInfo>();
    private List<MiniSlitherInfo> m_ShowNoFriendMiniList = new List<MiniSlitherInfo>();
    private int rankNum = 10; //显示Ranking玩家前10

    /// <summary>
    /// The templates are hidden so that only their clones appear on the map.
    /// </summary>
    private void Awake()
    {
        InGameMiniMap.Inst = this;
        this.rectTransform = this.GetComponent<RectTransform>();
        m_MiniOtherTemplate.SetActive(false);
        m_MiniTheFristPlayer.SetActive(false);
        m_MiniMyFriendPlayer.SetActive(false);
        this.m_MiniDeadPlayer.SetActive(false);
        base.Awake();
    }

    public override void OnMiniMapSync(RpcMiniMapSync msg)
    {

        // A missing scene or a near-zero radius would make the position scaling divide by almost
        // nothing, so the sync is ignored.
        if (InGameScene.Inst == null || InGameScene.Inst.Radius < 0.01f)
            return;

        // Both show lists are rebuilt from scratch on every sync.
        m_ShowNoFriendMiniList.Clear();
        m_ShowFriendMiniList.Clear();
        if (GameRuntimeMP.TeamMode)
        {
            m_MiniMyFriendPlayer.SetActive(false);
            // One "first" marker per team, all made on the first team-mode sync, since
            // m_TeamTheFristPlayerList[0..3] is indexed below.
            while (m_TeamTheFristPlayerList.Count < TeamNum)
            {
                GameObject obj = UnityEngine.Object.Instantiate<GameObject>(m_MiniTheFristPlayer);
                obj.SetActive(true);
                obj.transform.SetParent(m_NoFriendLayout.transform, false);
                m_TeamTheFristPlayerList.Add(obj);
                obj.SetActive(false);
            }
            foreach (MiniSlitherInfo slither1 in msg.slithersRed)
                m_ShowNoFriendMiniList.Add(slither1);

            foreach (MiniSlitherInfo slither2 in msg.slithersGreen)
                m_ShowNoFriendMiniList.Add(slither2);

            foreach (MiniSlitherInfo slither3 in msg.slithersYellow)
                m_ShowNoFriendMiniList.Add(slither3);
            foreach (MiniSlitherInfo slither4 in msg.slithersNpc)
                m_ShowNoFriendMiniList.Add(slither4);

        }
        else
        {
            // Outside team mode any team markers made earlier are hidden.
            foreach (GameObject teamFirstPlayer in m_TeamTheFristPlayerList)
            {
                teamFirstPlayer.SetActive(false);
            }
            for (int i = 0; i < msg.slithers.Length; i++)
            {
                MiniSlitherInfo info = msg.slithers[i];

                // An entry counts toward rankNum by its index in msg.slithers, so friends still
                // use up slots. With friends at indexes 1 and 3, the non-friends shown are 0, 2
                // and 4 to 9, eight in all, plus both friends.
                bool isFriend = LocalPlayerDatabase.IsInFriendList(msg.slithers[i].id);
                if (i < rankNum && !isFriend)
                {
                    m_ShowNoFriendMiniList.Add(info);
                }
                else if (isFriend)
                {
                    m_ShowFriendMiniList.Add(info);
                }
            }
        }



        // The pool only grows. For example, 12 entries to show and 9 pooled markers creates 3
        // more, each parented with worldPositionStays false and left hidden until showMiniList
        // shows it.
        if (m_ShowNoFriendMiniList.Count > m_NoFriendMiniList.Count)
        {
            for (int i = 0, count = m_ShowNoFriendMiniList.Count - m_NoFriendMiniList.Count; i < count; ++i)
            {
                GameObject obj = UnityEngine.Object.Instantiate<GameObject>(m_MiniOtherTemplate);
                obj.SetActive(true);
                obj.transform.SetParent(m_NoFriendLayout.transform, false);
                m_NoFriendMiniList.Add(obj);
                obj.SetActive(false);
            }
        }

        if (m_ShowFriendMiniList.Count > m_FriendMiniList.Count)
        {
            for (int i = 0, count = m_ShowFriendMiniList.Count - m_FriendMiniList.Count; i < count; ++i)
            {
                GameObject obj = UnityEngine.Object.Instantiate<GameObject>(m_MiniMyFriendPlayer);
                obj.SetActive(true);
                obj.transform.SetParent(m_FriendLayout.transform, false);
                m_FriendMiniList.Add(obj);
                obj.SetActive(false);
            }
        }

        // Team slices are taken in the same red, green, yellow, npc order they were appended, so
        // index is the running offset into both the show list and the pool. With 3 red and 2
        // green, red uses pool slots 0 to 2 and green slots 3 and 4. Each team's first array entry
        // gets that team's marker from m_TeamTheFristPlayerList.
        if (GameRuntimeMP.TeamMode)
        {
            int index = 0;
            if (msg.slithersRed.Length > 0)
            {
                showMiniList(m_ShowNoFriendMiniList.GetRange(index, msg.slithersRed.Length), m_NoFriendMiniList, msg.slithersRed[0].id, m_TeamTheFristPlayerList[0], Color.red, index);
                index += msg.slithersRed.Length;
            }

            if (msg.slithersGreen.Length > 0)
            {
                showMiniList(m_ShowNoFriendMiniList.GetRange(index, msg.slithersGreen.Length), m_NoFriendMiniList, msg.slithersGreen[0].id, m_TeamTheFristPlayerList[1], Color.red, index);
                index += msg.slithersGreen.Length;
            }

            if (msg.slithersYellow.Length > 0)
            {
                showMiniList(m_ShowNoFriendMiniList.GetRange(index, msg.slithersYellow.Length), m_NoFriendMiniList, msg.slithersYellow[0].id, m_TeamTheFristPlayerList[2], Color.red, index);
                index += msg.slithersYellow.Length;
            }
            if (msg.slithersNpc.Length > 0)
            {
                showMiniList(m_ShowNoFriendMiniList.GetRange(index, msg.slithersNpc.Length), m_NoFriendMiniList, msg.slithersNpc[0].id, m_TeamTheFristPlayerList[3], Color.red, index);
                index += msg.slithersNpc.Length;
            }
        }
        else
        {
            if (msg.slithers.Length > 0)
            {
                // Outside team mode the first entry of msg.slithers uses the single
                // m_MiniTheFristPlayer marker, whichever list it falls in.
                showMiniList(m_ShowNoFriendMiniList, m_NoFriendMiniList, msg.slithers[0].id, m_MiniTheFristPlayer, Color.white);

                showMiniList(m_ShowFriendMiniList, m_FriendMiniList, msg.slithers[0].id, m_MiniTheFristPlayer, Color.white);
            }
        }
        // Pooled markers past the show count are hidden; those within it were already set by
        // showMiniList.
        if (m_NoFriendMiniList.Count > m_ShowNoFriendMiniList.Count)
        {
            for (int i = m_ShowNoFriendMiniList.Count; i < m_NoFriendMiniList.Count; ++i)
            {
                GameObject obj = m_NoFriendMiniList[i];
                obj.SetActive(false);
            }
        }

        if (m_FriendMiniList.Count > m_ShowFriendMiniList.Count)
        {
            for (int i = m_ShowFriendMiniList.Count; i < m_FriendMiniList.Count; ++i)
            {
                GameObject obj = m_FriendMiniList[i];
                obj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Places one marker per infoList entry, taking pooled markers from starIndex on. The entry
    /// whose id is theFristId is drawn with theFristPlayer, and its pooled marker is hidden. The
    /// local player's entry is hidden, because Update draws m_MiniPlayer for it.
    /// </summary>
    void showMiniList(List<MiniSlitherInfo> infoList, List<GameObject> miniList, uint theFristId, GameObject theFristPlayer, Color theTeamColor, int starIndex = 0)
    {
        for (int i = 0; i < infoList.Count && i < miniList.Count; ++i)
        {
            GameObject obj = miniList[i + starIndex];

            if (infoList[i].id == theFristId)
            {
                obj.SetActive(false);
                obj = theFristPlayer;
            }


            if (infoList[i].id == InGameScene.Inst.PlayerID)
            {
                obj.SetActive(false);
            }
            else
            {

                obj.SetActive(true);

                // Normalises the head into 0..1 across the map square. With Center (0,0) and
                // Radius 100, a head at (50,-50) gives mapStart (-100,-100) and mapHead (0.75,
                // 0.25).
                Vector2 mapStart = InGameScene.Inst.Center - InGameScene.Inst.Radius * Vector2.one;
                Vector2 mapHead = (infoList[i].head - mapStart) / (InGameScene.Inst.Radius * 2.0f);

                Vector3 pos = obj.transform.localPosition;
                pos.x = mapHead.x * this.rectTransform.sizeDelta.x;
                // Y counts down from the top edge. With sizeDelta (200,200), a mapHead of
                // (0.75,0.25) gives a local position of (150,-150).
                pos.y = (1.0f - mapHead.y) * this.rectTransform.sizeDelta.y * -1.0f;
                obj.transform.localPosition = pos;

                // The team colour is applied only in team mode; otherwise the marker keeps its
                // current colour.
                if (GameRuntimeMP.TeamMode)
                    obj.GetComponent<Image>().color = theTeamColor;
            }
        }
    }

    private void Update()
    {
        // Nothing is drawn until the scene has a usable radius.
        if (InGameScene.Inst.Radius < 0.01f)
            return;


        if (PlayerController.Inst == null)
        {
            m_MiniPlayer.gameObject.SetActive(false);
            return;
        }

        // The marker is hidden while the player is dead, but its position below is still updated.
        if (PlayerController.Inst.SlitherBody.Dead)
        {
            m_MiniPlayer.gameObject.SetActive(false);
        }
        else
        {
            m_MiniPlayer.gameObject.SetActive(true);
        }

        Vector2 head = (Vector2)PlayerController.Inst.SlitherBody.m_Head.position;
        Vector2 mapStart = InGameScene.Inst.Center - InGameScene.Inst.Radius * Vector2.one;
        Vector2 mapHead = (head - mapStart) / (InGameScene.Inst.Radius * 2.0f);

        Vector3 pos = m_MiniPlayer.transform.localPosition;
        pos.x = mapHead.x * this.rectTransform.sizeDelta.x;
        pos.y = (1.0f - mapHead.y) * this.rectTransform.sizeDelta.y * -1.0f;
        m_MiniPlayer.transform.localPosition = pos;
    }

    /// <summary>
    /// On death the dead marker appears at the live marker's last position at full alpha. Any
    /// running fade is stopped and any pending reset cancelled, so a repeated death restarts the
    /// m_DeadRemainTime timer.
    /// </summary>
    public override void OnRpcKiller(RpcKiller msg)
    {
        CanvasGroup cg = m_MiniDeadPlayer.GetComponent<CanvasGroup>();
        cg.alpha = 1.0f;
        cg.DOKill();
        m_MiniDeadPlayer.SetActive(true);
        m_MiniPlayer.SetActive(false);
        m_MiniDeadPlayer.transform.localPosition = m_MiniPlayer.transform.localPosition;
        CancelInvoke(nameof(ResetMiniDeadPlayer));
        Invoke(nameof(ResetMiniDeadPlayer), m_DeadRemainTime);
    }

    /// <summary>
    /// Fades the dead marker out over m_DeadFadeTime and deactivates it when the fade ends;
    /// OnRpcKiller sets alpha back to 1 before reuse.
    /// </summary>
    private void ResetMiniDeadPlayer()
    {
        CanvasGroup cg = m_MiniDeadPlayer.GetComponent<CanvasGroup>();
        cg.DOKill();
        cg.DOFade(0.0f, m_DeadFadeTime).OnComplete(() =>
        {
            this.m_MiniDeadPlayer.SetActive(false);
        });
    }
    #endregion Monobehaviour
}
