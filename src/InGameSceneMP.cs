using UnityEngine;
using System;
using System.Collections.Generic;
using GameMessages;

/// <summary>
/// Drives a network scene. The area server's syncs arrive through GameNetManager, steering goes
/// back as CmdTurn, and the game-over Rpcs fill GameRuntimeMP; the rewards are fetched before
/// OnGameEnd opens the summary.
/// </summary>
public class InGameSceneMP : InGameScene
{
    public static new InGameSceneMP Inst;

    private uint m_PlayerID;
    private NameInfo m_PlayerNameInfo;
    private Dictionary<uint, NameInfo> m_Names = new Dictionary<uint, NameInfo>();
    private SlitherBodyDataManager m_BodyDataManager = new SlitherBodyDataManager();
    private List<SlitherBodyData> m_BodyDatas = new List<SlitherBodyData>();
    private bool m_GameOverReceived;
    private bool m_Leaving;

    new void Awake()
    {
        Inst = this;
        base.Awake();
        m_PlayerNameInfo = new NameInfo();
        m_PlayerNameInfo.name = GameRuntimeMP.PlayerName;
        m_PlayerNameInfo.publicInfo = new PlayerPublicInfo();
    }

    /// <summary>
    /// The server creates the player (or starts the witness view) once the scene is ready.
    /// </summary>
    void Start()
    {
        GameNetManager.Inst.Send(new CmdSceneLoadComplete());
    }

    void OnDestroy()
    {
        if (Inst == this)
            Inst = null;
    }

    /// <summary>
    /// Own id, or the watched player's id in witness mode; 0 until the first RpcReSpawn.
    /// </summary>
    public override uint PlayerID { get { return m_PlayerID; } }

    public NameInfo PlayerNameInfo { get { return m_PlayerNameInfo; } }

    public NameInfo GetNameInfo(uint id)
    {
        NameInfo info;
        m_Names.TryGetValue(id, out info);
        return info;
    }

    /// <summary>
    /// Team names come with the members' name infos.
    /// </summary>
    public TeamInfo GetTeamInfo(int teamIndex)
    {
        TeamInfo team = new TeamInfo();
        team.teamOrderID = teamIndex;
        team.name = string.Empty;
        foreach (NameInfo info in m_Names.Values)
        {
            if (info.teamOrderID == teamIndex && !string.IsNullOrEmpty(info.teamName))
            {
                team.name = info.teamName;
                break;
            }
        }
        return team;
    }

    public bool IsNpc(uint id)
    {
        NameInfo info = GetNameInfo(id);
        return info != null && info.npc;
    }

    public override void SetSlitherNameInfo(Slither slither, uint id)
    {
        NameInfo info = GetNameInfo(id);
        if (info == null)
            return;
        slither.name = info.name;
        if (info.publicInfo != null)
            slither.Area = info.publicInfo.area;
        slither.Body.SetSkinID(info.skinID);
    }

    public override void SendSlitherCmd(Vector2 turnDir, bool accelarating)
    {
        CmdTurn cmd = new CmdTurn();
        cmd.targetDir = turnDir;
        cmd.accelarating = accelarating;
        GameNetManager.Inst.Send(cmd);
    }

    public override float Radius { get { return GameRuntimeMP.SceneInitialize.sceneRadius; } }

    /// <summary>
    /// Counted from the arrival of RpcSceneInitialize; negative when the room has no time limit.
    /// </summary>
    public override float TimeLeft
    {
        get
        {
            RpcSceneInitialize init = GameRuntimeMP.SceneInitialize;
            if (init.timeLeft < 0)
                return -1;
            return init.timeLeft - (float)(DateTime.Now - GameRuntimeMP.EnterGameTime).TotalSeconds;
        }
    }

    public override Vector2 Center { get { return Vector2.one * Radius; } }

    public override void BackToLobby()
    {
        m_Leaving = true;
        GameNetManager.Inst.Disconnect();
        base.BackToLobby();
    }

    /// <summary>
    /// Sent when the player (or, for a witness, the watched player) is created. A new witness
    /// target is made again from the next head sync, so it gets the player's prefab.
    /// </summary>
    public override void OnReSpawn(RpcReSpawn msg)
    {
        if (m_PlayerID != msg.playerID)
        {
            RemoveSlither(m_PlayerID);
            RemoveSlither(msg.playerID);
            m_PlayerHeadInfo = null;
        }
        m_PlayerID = msg.playerID;
        m_PlayerNameInfo = msg.playerNameInfo;
        m_Names[msg.playerID] = msg.playerNameInfo;
    }

    void RemoveSlither(uint id)
    {
        Slither slither = FindSlither(id);
        if (slither != null)
        {
            m_AllSlithers.Remove(slither);
            Destroy(slither.gameObject);
        }
    }

    public override void OnNameSync(RpcNameSync msg)
    {
        for (int i = 0; i < msg.names.Length; i++)
        {
            m_Names[msg.names[i].id] = msg.names[i];
            Slither slither = FindSlither(msg.names[i].id);
            if (slither != null)
                SetSlitherNameInfo(slither, msg.names[i].id);
        }
    }

    public override void OnSlitherBodyBaseSync(RpcSlitherBodyBaseSync msg)
    {
        m_BodyDataManager.OnSlitherBodyBaseSync(msg, m_BodyDatas);
        SyncBodies();
    }

    public override void OnSlitherBodyFactorsSync(RpcSlitherBodyFactorsSync msg)
    {
        m_BodyDataManager.OnSlitherBodyFactorsSync(msg, m_BodyDatas);
        SyncBodies();
    }

    void SyncBodies()
    {
        for (int i = 0; i < m_BodyDatas.Count; i++)
        {
            Slither slither = FindSlither(m_BodyDatas[i].ID);
            if (slither != null)
                slither.Sync(m_BodyDatas[i].BaseInfo.points);
        }
    }

    public override void OnGameOverRanks(RpcGameOverRanks msg)
    {
        GameRuntimeMP.GameOverRanks = msg;
    }

    public override void OnGameOverSelfRank(RpcGameOverSelfRank msg)
    {
        GameRuntimeMP.GameOverSelfRank = msg;
    }

    public override void OnTeamGameOverRank(RpcTeamGameOverRank msg)
    {
        GameRuntimeMP.TeamGameOverRanks = msg;
    }

    public override void OnTeamGameOverSummary(RpcTeamGameOverSummary msg)
    {
        GameRuntimeMP.TeamGameOverSummary = msg;
    }

    public override void OnMatchGameOverSummary(RpcMatchGameOverSummary msg)
    {
        GameRuntimeMP.MatchGameOverSummary = msg;
    }

    /// <summary>
    /// RpcGameOver comes last, after the ranks and summaries. A witness has no rewards to fetch.
    /// </summary>
    public override void OnGameOver(RpcGameOver msg)
    {
        if (m_GameOverReceived)
            return;
        m_GameOverReceived = true;
        GameRuntimeMP.GameOver = msg;
        if (GameRuntimeMP.WitnessMode)
            EndGame();
        else
            GameRuntimeMP.RequestGameRewards(GameRuntimeMP.PlayMode, EndGame, EndGame);
    }

    void EndGame()
    {
        if (!m_GameOver)
            OnGameEnd.Invoke();
    }

    public override void OnRemoteError(RpcError msg)
    {
        UILobby.Current.ShowTips(LocalResources.ErrorTable.Get(msg.errorState).Error);
    }

    /// <summary>
    /// The server closes the connection after the game over; a loss before it ends the game.
    /// </summary>
    public override void OnDisconnected()
    {
        if (!m_GameOverReceived && !m_Leaving)
        {
            UILobby.Current.ShowTips(Localization.TipsDisconnected);
            BackToLobby();
        }
    }
}
