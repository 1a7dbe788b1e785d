using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GameMessages;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// A short room played through src's classes (GameHttpManager, GameNetManager, InGameSceneMP) against
/// the stand-in web and area servers started in this process.
/// </summary>
public class MultiplayerTests : EngineTest
{
    /// <summary>Does the login part of EnterMainGame and records what the scene's listeners get.</summary>
    class Client : GameNetBehaviour
    {
        // Properties: the engine fills null serializable fields of components.
        public CmdLogin login { get; set; }
        public RpcSceneInitialize init { get; private set; }
        public bool udpConfirmed, disconnected;
        public RpcSlitherHeadSync head { get; private set; }
        public RpcRankSync rank { get; private set; }
        public RpcMiniMapSync map { get; private set; }
        public RpcPong pong { get; private set; }
        public readonly List<RpcKiller> killers = new List<RpcKiller>();
        public readonly List<RpcReSpawn> respawns = new List<RpcReSpawn>();
        public override void OnConnected() { GameNetManager.Inst.Send(login); InvokeRepeating("SendLoginUdp", 0, 0.5f); }
        void SendLoginUdp() { GameNetManager.Inst.Send(new CmdLoginUdp()); }
        public override void OnSceneInitialize(RpcSceneInitialize msg) { init = msg; }
        public override void OnLoginUdpConfirmed(RpcLoginUdpConfirmed msg) { udpConfirmed = true; CancelInvoke("SendLoginUdp"); }
        public override void OnSlitherHeadSync(RpcSlitherHeadSync msg) { head = msg; }
        public override void OnRankSync(RpcRankSync msg) { rank = msg; }
        public override void OnMiniMapSync(RpcMiniMapSync msg) { map = msg; }
        public override void OnPong(RpcPong msg) { pong = msg; }
        public override void OnRpcKiller(RpcKiller msg) { killers.Add(msg); }
        public override void OnReSpawn(RpcReSpawn msg) { respawns.Add(msg); }
        public override void OnDisconnected() { disconnected = true; }
        public SlitherHeadInfo Mine { get { return head == null ? null : head.slithers.FirstOrDefault(s => s.id == InGameScene.Inst.PlayerID); } }
    }

    AreaServer m_Area;
    WebServer m_Web;
    Client m_Client;

    public MultiplayerTests()
    {
        int port = FreePorts();
        AreaServer.RoomSeconds = 20;
        m_Area = new AreaServer(port + 1).Start();
        m_Web = WebServer.Start(port);
        new GameObject("GameHttpManager").AddComponent<GameHttpManager>().URL = "http://127.0.0.1:" + port + "/route";
        new GameObject("GameNetManager").AddComponent<GameNetManager>();
        m_Client = new GameObject("Client").AddComponent<Client>();
        // The tables GameSettings loads in the lobby.
        CSVReader.LoadCSVTable(Resources.Load<TextAsset>("Tables/Skin").text, out LocalResources.SkinTable, 1);
        CSVReader.LoadCSVTable(Resources.Load<TextAsset>("Tables/Error").text, out LocalResources.ErrorTable, 0);
        PlayerController.OnPlayerDead = null;
        PlayerController.OnPlayerRespawn = null;
    }

    public override void Dispose()
    {
        m_Web.Stop();
        m_Area.Stop();
        base.Dispose();
    }

    // A web port with the two ports above it free too (area TCP and UDP).
    static int FreePorts()
    {
        for (int port = 20000 + new System.Random().Next(20000); ; port += 3)
        {
            try
            {
                foreach (int p in new[] { port, port + 1 }) { TcpListener l = new TcpListener(IPAddress.Loopback, p); l.Start(); l.Stop(); }
                new UdpClient(new IPEndPoint(IPAddress.Loopback, port + 2)).Close();
                return port;
            }
            catch (SocketException) { }
        }
    }

    // Runs frames until the HTTP call made with this success callback has succeeded.
    static void Call(Action<Delegates.VoidCallback> call) { bool done = false; call(() => done = true); RunUntil(() => done); }

    /// <summary>
    /// The game scene, as a scene file holds it: the driver, the camera, the beans and the slither
    /// prefabs under an inactive root. The engine wires the rest.
    /// </summary>
    static void GameScene()
    {
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject cam = new GameObject("Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<PlayerCamera>();
        GameObject beans = new GameObject("Beans");
        beans.AddComponent<MeshFilter>();
        beans.AddComponent<MeshRenderer>();
        BeanManager bm = beans.AddComponent<BeanManager>();
        bm.m_DevouredSpeed = bm.m_DevouredSpeedKill = bm.m_DevouredScale = bm.m_DevouredScaleKill = bm.m_ValueScale = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
        bm.m_RandomCircleRadius = bm.m_RandomCirclePeriod = new AnimationCurve(new Keyframe(0, 0.1f), new Keyframe(1, 1));
        InGameSceneMP scene = new GameObject("InGameScene").AddComponent<InGameSceneMP>();
        scene.m_Camera = cam.GetComponent<Camera>();
        scene.m_WidthToView = new AnimationCurve(new Keyframe(0.5f, 8), new Keyframe(3, 20));
        scene.m_PlayerPrefab = SlitherPrefab("PlayerSlither", prefabs.transform, true);
        scene.m_OtherPrefab = SlitherPrefab("OtherSlither", prefabs.transform, false);
        scene.m_SlitherContainer = new GameObject("Slithers").transform;
        scene.OnGameEnd = new UnityEngine.Events.UnityEvent();
    }

    static Slither SlitherPrefab(string name, Transform parent, bool player)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        SlitherNodeBody body = go.AddComponent<SlitherNodeBody>();
        body.m_BodyObject = Part("Body", go.transform);
        body.m_GlowObject = Part("Glow", go.transform);
        body.m_Head = new GameObject("Head").transform;
        body.m_Head.SetParent(go.transform, false);
        new GameObject("Sprite").AddComponent<SpriteRenderer>().transform.SetParent(body.m_Head, false);
        Slither slither = go.AddComponent<Slither>();
        if (player)
            go.AddComponent<PlayerController>();
        return slither;
    }

    static GameObject Part(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();
        return go;
    }

    /// <summary>Logs in as a guest, starts a game over HTTP and logs in to the area server, as EnterMainGame does.</summary>
    HttpResponseStartGame Enter(GamePlayMode mode, uint followID = 0, JoinType join = JoinType.NONE)
    {
        Call(ok => LocalPlayerDatabase.TouristLogin(ok));
        Call(ok => LocalPlayerDatabase.RefreshPlayerInfo(ok));
        Call(ok => LocalPlayerDatabase.RefreshSettings(ok));
        HttpResponseStartGame start = null;
        HttpRequestStartGame request = new HttpRequestStartGame { followID = followID, join = (int)join, playMode = (int)mode, areaID = AreaPings.FindBestAreaIP().areaID };
        Call(ok => GameHttpManager.Inst.Send<HttpResponseStartGame>(request, r => start = r, ok));
        Assert.NotNull(start);
        Assert.Equal("127.0.0.1", start.areaIP.ip);
        Assert.Equal(m_Area.PortUdp, start.areaIP.portUdp);
        m_Client.login = new CmdLogin
        {
            gameAuthKey = start.gameAuthKey, name = "Tester", skinID = LocalPlayerDatabase.PlayerInfo.currentSkin.skinID, roleID = LocalPlayerDatabase.LoginInfo.roleID,
            time = start.time, publicInfo = LocalPlayerDatabase.PlayerInfo.publicInfo, followID = start.followID, join = (int)join, room = start.areaIP.room,
        };
        GameNetManager.Inst.Connect(start.areaIP.ip, start.areaIP.port, start.areaIP.portUdp);
        RunUntil(() => m_Client.init != null && m_Client.udpConfirmed);
        Assert.Equal((int)mode, m_Client.init.playMode);
        // What EnterMainGame.LoadScene keeps for the game scene.
        GameRuntimeMP.Reset(false);
        GameRuntimeMP.PlayerName = "Tester";
        GameRuntimeMP.SceneInitialize = m_Client.init;
        GameRuntimeMP.GameLogin = m_Client.login;
        GameRuntimeMP.WitnessMode = followID != 0 && join == JoinType.JOIN_WITNESS;
        GameRuntimeMP.EnterGameTime = DateTime.Now;
        Engine.Scenes.Add(new KeyValuePair<string, Action>("MultiPlayerTest", GameScene));
        Engine.BuildScene(Engine.Scenes.Count - 1, UnityEngine.SceneManagement.LoadSceneMode.Single);
        return start;
    }

    [Fact]
    public void PlaysARoomDiesRespawnsAndGetsTheSummaryWithRewards()
    {
        Enter(GamePlayMode.SINGLE);
        uint me = LocalPlayerDatabase.LoginInfo.roleID;
        int gold = m_Web.Handlers.Players[me].gold;

        // The server makes the player once the scene is loaded, names it, and syncs its view.
        RunUntil(() => InGameSceneMP.Inst.PlayerID == me && PlayerController.Inst != null);
        Assert.Equal("Tester", InGameSceneMP.Inst.PlayerNameInfo.name);
        Assert.True(InGameSceneMP.Inst.TimeLeft > 10 && InGameSceneMP.Inst.TimeLeft <= 20);
        Assert.Equal(Vector2.one * m_Client.init.sceneRadius, InGameSceneMP.Inst.Center);
        RunUntil(() => m_Client.Mine != null && m_Client.rank != null && m_Client.map != null && InGameSceneMP.Inst.Slithers.Count > 1);
        Assert.Contains(m_Client.map.slithers, s => s.id == me);
        Assert.Contains(InGameSceneMP.Inst.Slithers, s => InGameSceneMP.Inst.IsNpc(s.ID) && s.name != "");
        Assert.Equal("Tester", InGameSceneMP.Inst.FindSlither(me).name);

        // Ping and pong.
        GameNetManager.Inst.Send(new CmdPing { i = 7 });
        RunUntil(() => m_Client.pong != null);
        Assert.Equal(7, m_Client.pong.i);

        // The player controller steers with CmdTurn: the head turns to the way it is told, then to the
        // border, where the player dies.
        SlitherHeadInfo h = m_Client.Mine;
        Vector2 outward = (h.head - InGameSceneMP.Inst.Center).normalized;
        Vector2 side = new Vector2(-outward.y, outward.x);
        PlayerController.Inst.SetTargetDirection(side);
        RunUntil(() => m_Client.Mine != null && Vector2.Dot(m_Client.Mine.speed.normalized, side) > 0.95f);
        bool dead = false;
        PlayerController.OnPlayerDead += () => dead = true;
        PlayerController.Inst.SetTargetDirection(outward);
        RunUntil(() => dead, 15);
        RunUntil(() => m_Client.killers.Count > 0);
        Assert.Equal(0u, m_Client.killers[0].killer);

        // CmdReSpawn, as the respawn screen sends it, brings the player back.
        GameNetManager.Inst.Send(new CmdReSpawn());
        RunUntil(() => m_Client.respawns.Count == 2 && PlayerController.Inst != null && !PlayerController.Inst.SlitherBody.Dead);
        Assert.Equal(me, m_Client.respawns[1].playerID);

        // At the time limit: the ranks, the summary, the rewards from the web server, then the end.
        RunUntil(() => InGameSceneMP.Inst.IsGameOver, 25);
        Assert.NotNull(GameRuntimeMP.GameOverRanks.mvp.nameInfo);
        Assert.True(GameRuntimeMP.GameOverRanks.lengthRanks.Length > 0);
        Assert.Equal(me, GameRuntimeMP.GameOverSelfRank.lengthRank.id);
        Assert.True(GameRuntimeMP.GameOverSelfRank.lengthRank.rank >= 1);
        Assert.NotNull(GameRuntimeMP.GameOver);
        Assert.True(GameRuntimeMP.GameRewards.rewardCoins > 0);
        Assert.Equal(gold + GameRuntimeMP.GameRewards.rewardCoins, m_Web.Handlers.Players[me].gold);
        Assert.NotNull(GameRuntimeMP.AnalysisHub.finalLength);
        RunUntil(() => m_Client.disconnected);
    }
}
