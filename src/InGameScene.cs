/*
 * Base for an in-game scene that turns server sync messages into local state. It creates, syncs
 * and destroys Slither objects from head and body syncs, forwards bean messages to BeanManager,
 * and keeps the camera on the local player's head with a zoom chosen from the body width.
 * Subclasses provide the player ID, arena radius, center, time left, name display and command
 * sending. The last head, body and player info received for the local player are cached for other
 * code to read, and OnGameEnd sets the game-over flag through InvokeGameOver.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public abstract class InGameScene : GameNetBehaviour
{
    public Camera m_Camera;
    public AnimationCurve m_WidthToView;
    public float m_CameraViewAnimDuration = 1;
    public Transform m_Border;
    public Slither m_PlayerPrefab;
    public Slither m_OtherPrefab;
    public Transform m_SlitherContainer;
    public float m_CollisionThreshold = 0.9f;
    public TiledBackground m_Background;
    public Sprite[] m_BackgroundSprites;    
    public UnityEvent OnGameEnd;

    protected bool m_GameOver;
    protected List<Slither> m_AllSlithers = new List<Slither>();
    /// <summary>
    /// Each newly created non-local slither takes the next value; the local player always gets
    /// 10000.
    /// </summary>
    protected int m_SortingOrderCounter;
    protected GameMessages.SlitherHeadInfo m_PlayerHeadInfo;
    protected GameMessages.SlitherBodyInfo m_PlayerBodyInfo;
    protected GameMessages.SlitherPlayerInfo m_PlayerInfo;
    /// <summary>
    /// Set by the first head sync that arrives once PlayerID is non-zero.
    /// </summary>
    protected bool m_FirstHeadSynced;
    private GameMessages.RpcDebugGizmos m_RpcDebugGizmos;

    

    public static InGameScene Inst;

    /// <summary>
    /// Registers the singleton and the game-end listener before the base Awake runs.
    /// </summary>
    protected void Awake()
    { 
        Inst = this;
        OnGameEnd.AddListener(InvokeGameOver);
        base.Awake();
    }

    protected void LateUpdate()
    {
        if (PlayerController.Inst != null)
        {
            m_Camera.transform.position = PlayerController.Inst.SlitherBody.m_Head.position;
            // The zoom comes from the width curve. On a portrait screen it is divided by the
            // aspect ratio, so the narrower screen dimension spans the curve value: 10 on a
            // 1080x1920 screen becomes about 17.8.
            var size = m_WidthToView.Evaluate(PlayerController.Inst.SlitherBody.Width);
            if (Screen.width > Screen.height)
            {
                SetOrthoSize(size);
            }
            else
            {
                float ar = Screen.width / (float)Screen.height;
                SetOrthoSize(size / ar);
            }
        }
    }

    public override void OnSlitherHeadSync(GameMessages.RpcSlitherHeadSync msg)
    {
        // The first pass drops slithers missing from the message. The index advances only when
        // nothing was removed, because RemoveAt shifts the next entry into the current slot.
        for (int i = 0; i < m_AllSlithers.Count;)
        {
            var id = m_AllSlithers[i].ID;
            if (!ContainesSlitherID(msg.slithers, id))
            {
                // 让蛇自己管理销毁
                var slither = m_AllSlithers[i];
                // A visible slither plays its death and is destroyed after its die delay; an
                // invisible one is destroyed at once.
                if (slither.Body.Visible)
                {
                    Destroy(slither.gameObject, slither.Body.m_DieDestroyDelay);
                    slither.Body.Die();
                }
                else
                {
                    Destroy(slither.gameObject);
                }
                m_AllSlithers.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }

        for (int i = 0; i < msg.slithers.Length; ++i)
        {
            var data = msg.slithers[i];
            var slither = FindSlither(data.id);
            var isMine = data.id == PlayerID;
            // An unknown ID gets a new instance: the player prefab for the local ID, otherwise the
            // other prefab.
            if (slither == null)
            {
                slither = Instantiate(isMine ? m_PlayerPrefab : m_OtherPrefab);
                slither.transform.SetParent(m_SlitherContainer, false);
                slither.Body.SortingOrder = isMine ? 10000 : ++m_SortingOrderCounter;
                SetSlitherNameInfo(slither, data.id);
                m_AllSlithers.Add(slither);
            }
            // Only the local player's sync carries player info; both the head and the player info
            // are cached for the accessor properties.
            if (isMine)
            {
                m_PlayerHeadInfo = data;
                m_PlayerInfo = msg.playerInfo;
                slither.Sync(data, msg.playerInfo);
            }
            else
                slither.Sync(data);
        }
        // Checked once: if the first head sync after PlayerID is known leaves no cached player
        // head, the player is treated as dead.
        if (PlayerID != 0 && !m_FirstHeadSynced)
        {
            if (m_PlayerHeadInfo == null && PlayerController.OnPlayerDead != null)
            {
                Debug.Log("First sync no player head");
                // 第一次同步找不到自己的Head
                PlayerController.OnPlayerDead();
            }
            m_FirstHeadSynced = true;
        }
    }

    public override void OnSlitherBodySync(GameMessages.RpcSlitherBodySync msg)
    {
        for (int i = 0; i < msg.slithers.Length; ++i)
        {
            var data = msg.slithers[i];
            var slither = FindSlither(data.id);
            if (slither != null)
                slither.Sync(data);
            // The body info is cached even when no Slither object exists yet for the player.
            if (data.id == PlayerID)
                m_PlayerBodyInfo = data;
        }
    }

    public override void OnBeanSpawned(GameMessages.RpcBeanSpawned msg)
    {
        for (int i = 0; i < msg.beans.Length; ++i)
            BeanManager.Inst.AddBean(msg.beans[i]);
    }

    public override void OnBeanDevoured(GameMessages.RpcBeanDevoured msg)
    {
        // beanIDs and slitherIDs are parallel arrays read at the same index. A slither not found
        // locally passes a null eater, so its bean only fades. The kill flag applies to every bean
        // in the message.
        for (int i = 0; i < msg.beanIDs.Length; ++i)
        {
            var slither = FindSlither(msg.slitherIDs[i]);
            BeanManager.Inst.DevoureBean(msg.beanIDs[i], slither != null ? slither.Body : null, msg.kill);
        }
    }

    /// <summary>
    /// Both from-slither messages only stop the listed beans from circling.
    /// </summary>
    public override void OnBeanFromSlitherSpawned(GameMessages.RpcBeanFromSlitherSpawned msg)
    {
        for (int i = 0; i < msg.beans.Length; i++)
        {
            BeanManager.Inst.UpdateBean(msg.beans[i]);
        }
    }

    public override void OnBeanRefresh(GameMessages.RpcBeanRefresh msg)
    {
        BeanManager.Inst.Refresh(msg.beans);
    }

    public override void OnBeanFromSlitherRefresh(GameMessages.RpcBeanFromSlitherRefresh msg)
    {
        for (int i = 0; i < msg.beans.Length; i++)
        {
            BeanManager.Inst.UpdateBean(msg.beans[i]);
        }
    }

    public override void OnRpcDebugGizmos(GameMessages.RpcDebugGizmos msg)
    {
        m_RpcDebugGizmos = msg;
    }

    public abstract void SetSlitherNameInfo(Slither slither, uint id);

    public abstract void SendSlitherCmd(Vector2 turnDir, bool accelarating);

    public abstract uint PlayerID { get; }

    public abstract float Radius { get; }

    public abstract float TimeLeft { get; }

    public abstract Vector2 Center { get; }

    protected virtual void InvokeGameOver()
    {
        m_GameOver = true;
    }

    public bool IsGameOver { get { return m_GameOver; } }


    private float m_LastOrthoSizeTarget = 0;
    /// <summary>
    /// Starts a new DOTween zoom only when the target changes by more than 0.01, so a steady width
    /// does not restart the tween every frame.
    /// </summary>
    private void SetOrthoSize(float size)
    {
        if (Mathf.Abs(size - m_LastOrthoSizeTarget) > 0.01f)
        {
            m_Camera.DOOrthoSize(size, m_CameraViewAnimDuration);
            m_LastOrthoSizeTarget = size;
        }
    }

    /// <summary>
    /// Linear scan of the head sync array; the head sync's first pass calls it once per local
    /// slither.
    /// </summary>
    public bool ContainesSlitherID(GameMessages.SlitherHeadInfo[] data, uint id)
    {
        for (int i = 0; i < data.Length; i++)
            if (data[i].id == id)
                return true;
        return false;
    }

    /// <summary>
    /// Matches by GameObject name; the uint overload matches by slither ID.
    /// </summary>
    public Slither FindSlither(string name)
    {
        for (int i = 0; i < m_AllSlithers.Count; i++)
            if (m_AllSlithers[i].name == name)
                return m_AllSlithers[i];
        return null;
    }

    public Slither FindSlither(uint id)
    {
        for (int i = 0; i < m_AllSlithers.Count; i++)
            if (m_AllSlithers[i].ID == id)
                return m_AllSlithers[i];
        return null;
    }

    public GameMessages.SlitherHeadInfo PlayerHeadInfo { get { return m_PlayerHeadInfo; } }
    public GameMessages.SlitherBodyInfo PlayerBodyInfo { get { return m_PlayerBodyInfo; } }
    public GameMessages.SlitherPlayerInfo PlayerInfo { get { return m_PlayerInfo; } }
    public List<Slither> Slithers { get { return m_AllSlithers; } }


    /// <summary>
    /// Reports, refreshes the player info, and then loads the Lobby scene.
    /// </summary>
    public virtual void BackToLobby()
    {        
        InGameReport.TryInGameReport();
        LocalPlayerDatabase.RefreshPlayerInfo();
        SceneManager.LoadScene("Lobby");
    }

    /// <summary>
    /// While playing, draws the debug spheres from the last gizmo message in cyan.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (Application.isPlaying && m_RpcDebugGizmos != null)
        {
            Gizmos.color = Color.cyan;
            for (int i = 0; i < m_RpcDebugGizmos.gizmos.Length; ++i)
            {
                var g = m_RpcDebugGizmos.gizmos[i];
                Gizmos.DrawWireSphere(g.center, g.radius);
            }
        }
    }
}
