/*
 * Plays short rooms against the local area server through the game's real client classes, for
 * single, team and match modes, and for a room joined by a friend and a witness. The constructor
 * sets the room length to 25 seconds and creates the HTTP manager, the net manager and a Client
 * recorder. It also creates GameSettings with its tables loaded, and clears PlayerController's
 * static death and respawn handlers. Enter performs the guest login, the HTTP start-game request
 * and the area-server login, waiting for both the scene data and UDP confirmation. It then fills
 * GameRuntimeMP and builds the MultiPlayer scene. Each test waits on state exposed by
 * InGameSceneMP, PlayerController and GameRuntimeMP. The Other class plays extra players that
 * speak HTTP and raw TCP themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using LightNet;
using GameMessages;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// A short room played through src's classes (GameHttpManager, GameNetManager, InGameSceneMP) against
/// the stand-in web and area servers started in this process.
/// </summary>
public class MultiplayerTests : ServerTest
{
    /// <summary>Does the login part of EnterMainGame and records what the scene's listeners get.</summary>
    class Client : GameNetBehaviour
    {
        // Properties: the engine fills null serializable fields of components.
        public CmdLogin login { get; set; }
        /// <summary>
        /// The setters are private, so these are filled only by the listener overrides below.
        /// </summary>
        public RpcSceneInitialize init { get; private set; }
        public bool udpConfirmed, disconnected;
        public RpcSlitherHeadSync head { get; private set; }
        public RpcRankSync rank { get; private set; }
        public RpcMiniMapSync map { get; private set; }
        public RpcPong pong { get; private set; }
        public RpcWitnessMy witnesses { get; private set; }
        public readonly List<RpcKiller> killers = new List<RpcKiller>();
        public readonly List<RpcReSpawn> respawns = new List<RpcReSpawn>();
        /// <summary>
        /// Sends the login over TCP as soon as the connection opens. It then repeats the UDP login
        /// every 0.5 s until OnLoginUdpConfirmed cancels it.
        /// </summary>
        public override void OnConnected() { GameNetManager.Inst.Send(login); InvokeRepeating("SendLoginUdp", 0, 0.5f); }
        void SendLoginUdp() { GameNetManager.Inst.Send(new CmdLoginUdp()); }
        public override void OnSceneInitialize(RpcSceneInitialize msg) { init = msg; }
        public override void OnLoginUdpConfirmed(RpcLoginUdpConfirmed msg) { udpConfirmed = true; CancelInvoke("SendLoginUdp"); }
        public override void OnSlitherHeadSync(RpcSlitherHeadSync msg) { head = msg; }
        public override void OnRankSync(RpcRankSync msg) { rank = msg; }
        public override void OnMiniMapSync(RpcMiniMapSync msg) { map = msg; }
        public override void OnPong(RpcPong msg) { pong = msg; }
        public override void OnWitnessMy(RpcWitnessMy msg) { witnesses = msg; }
        public override void OnRpcKiller(RpcKiller msg) { killers.Add(msg); }
        public override void OnReSpawn(RpcReSpawn msg) { respawns.Add(msg); }
        public override void OnDisconnected() { disconnected = true; }
        /// <summary>
        /// Returns null until a head sync has arrived and the scene knows the player ID.
        /// </summary>
        public SlitherHeadInfo Mine { get { return head == null ? null : head.slithers.FirstOrDefault(s => s.id == InGameScene.Inst.PlayerID); } }
    }

    Client m_Client;

    public MultiplayerTests()
    {
        // RoomSeconds is static, so each test sets its own room length; the team and match tests
        // shorten it to 8.
        AreaServer.RoomSeconds = 25;
        AddGameHttpManager();
        new GameObject("GameNetManager").AddComponent<GameNetManager>();
        m_Client = new GameObject("Client").AddComponent<Client>();
        // GameSettings with its tables, as the Loading scene has it.
        GameObject go = new GameObject("GameSettings");
        go.SetActive(false);
        GameSettings s = go.AddComponent<GameSettings>();
        // The settings are registered with Scenes before activation, so they are already set when
        // the component starts.
        Scenes.SetSettings(s);
        go.SetActive(true);
        s.ReLoadLocalResources();
        // These handlers are static and outlive a test, so they are cleared to stop a handler from
        // an earlier test from running.
        PlayerController.OnPlayerDead = null;
        PlayerController.OnPlayerRespawn = null;
    }

    /// <summary>Logs in as a guest, starts a game over HTTP and logs in to the area server, as EnterMainGame does.</summary>
    HttpResponseStartGame Enter(GamePlayMode mode, uint followID = 0, JoinType join = JoinType.NONE)
    {
        Call(ok => LocalPlayerDatabase.TouristLogin(ok));
        Call(ok => LocalPlayerDatabase.RefreshPlayerInfo(ok));
        Call(ok => LocalPlayerDatabase.RefreshSettings(ok));
        HttpResponseStartGame start = null;
        // The area comes from AreaPings' best ping, and the play mode and join type are sent as
        // ints.
        HttpRequestStartGame request = new HttpRequestStartGame { followID = followID, join = (int)join, playMode = (int)mode, areaID = AreaPings.FindBestAreaIP().areaID };
        Call(ok => GameHttpManager.Inst.Send<HttpResponseStartGame>(request, r => start = r, ok));
        Assert.NotNull(start);
        Assert.Equal("127.0.0.1", start.areaIP.ip);
        // The area server runs locally, so the address must be the loopback and the UDP port must
        // be the one it listens on.
        Assert.Equal(m_Area.PortUdp, start.areaIP.portUdp);
        m_Client.login = new CmdLogin
        {
            gameAuthKey = start.gameAuthKey, name = "Tester", skinID = LocalPlayerDatabase.PlayerInfo.currentSkin.skinID, roleID = LocalPlayerDatabase.LoginInfo.roleID,
            time = start.time, publicInfo = LocalPlayerDatabase.PlayerInfo.publicInfo, followID = start.followID, join = (int)join, room = start.areaIP.room,
        };
        GameNetManager.Inst.Connect(start.areaIP.ip, start.areaIP.port, start.areaIP.portUdp);
        // Both conditions are required: init comes over TCP, and udpConfirmed is set only after a
        // CmdLoginUdp has been answered.
        RunUntil(() => m_Client.init != null && m_Client.udpConfirmed);
        Assert.Equal((int)mode, m_Client.init.playMode);
        // What EnterMainGame.LoadScene keeps for the game scene.
        GameRuntimeMP.Reset(false);
        GameRuntimeMP.PlayerName = "Tester";
        GameRuntimeMP.SceneInitialize = m_Client.init;
        GameRuntimeMP.GameLogin = m_Client.login;
        // Witness mode is on only when a player is followed and the join type is JOIN_WITNESS.
        GameRuntimeMP.WitnessMode = followID != 0 && join == JoinType.JOIN_WITNESS;
        GameRuntimeMP.EnterGameTime = DateTime.Now;
        // The scene is built by its key in the engine's scene list, replacing what is loaded.
        Engine.BuildScene(Engine.Scenes.FindIndex(s => s.Key == "MultiPlayer"), UnityEngine.SceneManagement.LoadSceneMode.Single);
        return start;
    }

    [Fact]
    public void PlaysARoomDiesRespawnsAndGetsTheSummaryWithRewards()
    {
        Enter(GamePlayMode.SINGLE);
        uint me = LocalPlayerDatabase.LoginInfo.roleID;
        // The gold baseline is read from the server's player store, which is where the final
        // reward must land.
        int gold = m_Web.Handlers.Players[me].gold;

        // The server makes the player once the scene is loaded, names it, and syncs its view.
        RunUntil(() => InGameSceneMP.Inst.PlayerID == me && PlayerController.Inst != null);
        Assert.Equal("Tester", InGameSceneMP.Inst.PlayerNameInfo.name);
        // The room lasts 25 s, so more than 15 s should remain right after the player appears.
        Assert.True(InGameSceneMP.Inst.TimeLeft > 15 && InGameSceneMP.Inst.TimeLeft <= 25);
        Assert.Equal(Vector2.one * m_Client.init.sceneRadius, InGameSceneMP.Inst.Center);
        // More than one slither means at least one NPC has appeared besides the player.
        RunUntil(() => m_Client.Mine != null && m_Client.rank != null && m_Client.map != null && InGameSceneMP.Inst.Slithers.Count > 1);
        Assert.Contains(m_Client.map.slithers, s => s.id == me);
        Assert.Contains(InGameSceneMP.Inst.Slithers, s => InGameSceneMP.Inst.IsNpc(s.ID) && s.name != "");
        Assert.Equal("Tester", InGameSceneMP.Inst.FindSlither(me).name);

        // Ping and pong.
        GameNetManager.Inst.Send(new CmdPing { i = 7 });
        // The scene's own reports ping with 0, so only a nonzero pong can be the answer to this
        // ping.
        RunUntil(() => m_Client.pong != null && m_Client.pong.i != 0); // the scene's InGameReport pings with 0
        Assert.Equal(7, m_Client.pong.i);

        // The player controller steers with CmdTurn: the head turns to the way it is told, then to the
        // border, where the player dies (unless a body is in the way).
        SlitherHeadInfo h = m_Client.Mine;
        Vector2 outward = (h.head - InGameSceneMP.Inst.Center).normalized;
        // The side direction is the outward direction rotated by 90 degrees. For example, outward
        // (1, 0) gives side (0, 1).
        Vector2 side = new Vector2(-outward.y, outward.x);
        PlayerController.Inst.SetTargetDirection(side);
        // A dot product above 0.95 means the heading is within about 18 degrees of the requested
        // direction.
        RunUntil(() => m_Client.Mine != null && Vector2.Dot(m_Client.Mine.speed.normalized, side) > 0.95f);
        bool dead = false;
        // The handler is added only now so that it catches only the death caused by steering
        // outward.
        PlayerController.OnPlayerDead += () => dead = true;
        PlayerController.Inst.SetTargetDirection(outward);
        RunUntil(() => dead, 15);
        RunUntil(() => m_Client.killers.Count > 0);
        // The border (0), or a slither met on the way.
        uint killer = m_Client.killers[0].killer;
        // A killer other than 0 must be a slither the scene has a name for.
        Assert.True(killer == 0 || InGameSceneMP.Inst.GetNameInfo(killer) != null);

        // CmdReSpawn, as the respawn screen sends it, brings the player back.
        GameNetManager.Inst.Send(new CmdReSpawn());
        // The first respawn message came with the initial spawn. The second one answers
        // CmdReSpawn, and its body must be alive.
        RunUntil(() => m_Client.respawns.Count == 2 && PlayerController.Inst != null && !PlayerController.Inst.SlitherBody.Dead);
        Assert.Equal(me, m_Client.respawns[1].playerID);

        // At the time limit: the ranks, the summary, the rewards from the web server, then the end.
        RunUntil(() => InGameSceneMP.Inst.IsGameOver, 30);
        Assert.NotNull(GameRuntimeMP.GameOverRanks.mvp.nameInfo);
        Assert.True(GameRuntimeMP.GameOverRanks.lengthRanks.Length > 0);
        Assert.Equal(me, GameRuntimeMP.GameOverSelfRank.lengthRank.id);
        Assert.True(GameRuntimeMP.GameOverSelfRank.lengthRank.rank >= 1);
        Assert.NotNull(GameRuntimeMP.GameOver);
        Assert.True(GameRuntimeMP.GameRewards.rewardCoins > 0);
        // The server-side gold must equal the baseline plus exactly the coins that the summary
        // reports.
        Assert.Equal(gold + GameRuntimeMP.GameRewards.rewardCoins, m_Web.Handlers.Players[me].gold);
        Assert.NotNull(GameRuntimeMP.AnalysisHub.finalLength);
        // The area server closes the connection once the room has ended.
        RunUntil(() => m_Client.disconnected);
    }

    [Fact]
    public void TeamRoomRanksTeamsAndEndsWithTheTeamSummary()
    {
        AreaServer.RoomSeconds = 8;
        Enter(GamePlayMode.TEAM);
        uint me = LocalPlayerDatabase.LoginInfo.roleID;
        // The wait lasts until at least one team list on the minimap has a slither, so that the
        // team ranks are filled.
        RunUntil(() => InGameSceneMP.Inst.PlayerID == me && m_Client.map != null && m_Client.map.slithersRed.Length + m_Client.map.slithersGreen.Length + m_Client.map.slithersYellow.Length > 0);
        int team = InGameSceneMP.Inst.PlayerNameInfo.teamOrderID;
        Assert.InRange(team, 1, 3);
        // Team ranks are keyed by the team order ID, and the player's team counts only one
        // slither, the player.
        Assert.Contains(m_Client.rank.topRanks, r => r.id == team && r.slitherNum == 1);
        Assert.NotEqual("", InGameSceneMP.Inst.GetTeamInfo(team).name);
        Assert.NotEmpty(m_Client.map.slithersNpc);
        RunUntil(() => InGameSceneMP.Inst.IsGameOver, 15);
        Assert.Equal(1, GameRuntimeMP.TeamGameOverSummary.rank);
        // The team summary lists only the player, the one human in the room.
        Assert.Equal(me, GameRuntimeMP.TeamGameOverSummary.infos.Single().id);
        Assert.Equal(team, GameRuntimeMP.TeamGameOverRanks.ranks[0].nameInfo.teamOrderID);
        Assert.True(GameRuntimeMP.TeamGameRewards.rewardCoins > 0);
    }

    [Fact]
    public void MatchRoomEndsWithTheMatchSummary()
    {
        AreaServer.RoomSeconds = 8;
        Enter(GamePlayMode.MATCH);
        uint me = LocalPlayerDatabase.LoginInfo.roleID;
        RunUntil(() => InGameSceneMP.Inst.IsGameOver, 15);
        MatchSummaryRankInfo self = GameRuntimeMP.MatchGameOverSummary.self;
        Assert.Equal(me, self.nameInfo.id);
        Assert.True(self.rank >= 1 && self.length > 0);
        // Some entry in the match summary must hold first place.
        Assert.Contains(GameRuntimeMP.MatchGameOverSummary.ranks, r => r.rank == 1);
        Assert.NotNull(GameRuntimeMP.GameRewards);
    }

    /// <summary>A second player's client: HTTP by hand, and the area server over TCP only.</summary>
    class Other
    {
        /// <summary>
        /// One HttpClient is shared by every Other instance.
        /// </summary>
        static readonly HttpClient s_Http = new HttpClient();
        readonly int m_WebPort;
        public HttpResponseLogin login;
        public LightTcpClient tcp;
        public readonly List<object> got = new List<object>();

        public Other(int webPort, string device)
        {
            m_WebPort = webPort;
            // login is still null during this first post, so no role ID or auth key is added to
            // the form.
            login = Post<HttpResponseLogin>(typeof(HttpRequestLogin), "openID", device, "pfID", "0", "sign", "");
        }

        public T Post<T>(Type request, params string[] fields) where T : HttpResponseBase
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            // After login, every request carries the role ID and auth key.
            if (login != null) { form["roleID"] = login.roleID.ToString(); form["authKey"] = login.authKey; }
            // The fields come in name-value pairs, and a later pair overwrites an earlier one with
            // the same name.
            for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
            // Each request type posts to its own path, numbered by the ID registered for that
            // message type.
            string url = "http://127.0.0.1:" + m_WebPort + "/msg/" + LightMessageRegister.MessageType2ID[request];
            // The post and the body read block until finished, and the body is parsed as JSON into
            // T.
            T r = JsonUtility.FromJson<T>(s_Http.PostAsync(url, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result);
            // Any nonzero error code fails the test here, so callers receive only successful
            // responses.
            Assert.Equal(0, r.errorCode);
            return r;
        }

        public void Enter(uint followID, JoinType join)
        {
            HttpResponseStartGame start = Post<HttpResponseStartGame>(typeof(HttpRequestStartGame), "followID", followID.ToString(), "join", ((int)join).ToString(), "playMode", "0");
            tcp = new LightTcpClient();
            tcp.Initialize(8192, 128 * 1024);
            // Decoded messages are added to the list under a lock; a packet that does not decode
            // adds nothing and returns false.
            tcp.OnDecodePacket = (p, list) => { object m = LightMessageDecoder.UnPackMessage(p); lock (list) if (m != null) list.Add(m); return m != null; };
            tcp.OnReceiveMessage = m => got.Add(m);
            tcp.Connect(IPAddress.Loopback, start.areaIP.port);
            // The client makes progress only when Run is called, so it is pumped until the
            // connection is up.
            RunUntil(() => { tcp.Run(); return tcp.IsConnected; });
            tcp.Send(LightMessageEncoder.PackMessage(new CmdLogin { gameAuthKey = start.gameAuthKey, name = "Other" + login.roleID, roleID = login.roleID, followID = followID, join = (int)join, room = start.areaIP.room }));
            Until<RpcSceneInitialize>();
            // The server spawns this player only after the load-complete message, which is why
            // Until<RpcReSpawn> follows Enter.
            tcp.Send(LightMessageEncoder.PackMessage(new CmdSceneLoadComplete()));
        }

        /// <summary>
        /// Pumps the client until a message of type T has arrived and returns the first one.
        /// Because got keeps everything received, a repeated call for the same type returns that
        /// same earliest message.
        /// </summary>
        public T Until<T>() { RunUntil(() => { tcp.Run(); return got.OfType<T>().Any(); }); return got.OfType<T>().First(); }
    }

    [Fact]
    public void AnInvitedFriendJoinsTheRoomAndAWitnessWatches()
    {
        Call(ok => LocalPlayerDatabase.TouristLogin(ok));
        uint me = LocalPlayerDatabase.LoginInfo.roleID;
        // Each extra player logs in from its own device string, so each gets its own role.
        Other friend = new Other(m_Web.Port, "friend-device"), witness = new Other(m_Web.Port, "witness-device");

        // The invitation opens a private room; the friend hears of it once that room runs.
        Call(ok => GameHttpManager.Inst.Send<HttpResponseBase>(new HttpRequestInviteFriends { roleIDs = new[] { friend.login.roleID } }, null, ok));
        HttpResponseStartGame start = Enter(GamePlayMode.SINGLE);
        // A room number other than 0 marks the private room opened by the invitation.
        Assert.NotEqual(0, start.areaIP.room);
        RunUntil(() => InGameSceneMP.Inst.PlayerID == me);
        // The friend polls its invited status and must see exactly one inviter, the player.
        InviterInfo inviter = friend.Post<HttpResponseBeInvitedStatus>(typeof(HttpRequestBeInvitedStatus)).inviters.Single();
        Assert.Equal(me, inviter.roleID);

        // The friend joins as FriendInviteItem does; the player sees its name come.
        friend.Enter(me, JoinType.JOIN_FRIEND);
        // The friend's own respawn confirms that it entered the room.
        Assert.Equal(friend.login.roleID, friend.Until<RpcReSpawn>().playerID);
        RunUntil(() => InGameSceneMP.Inst.GetNameInfo(friend.login.roleID) != null);
        Assert.Equal("Other" + friend.login.roleID, InGameSceneMP.Inst.GetNameInfo(friend.login.roleID).name);

        // A witness follows the player: it is shown the player, and the player its count.
        witness.Enter(me, JoinType.JOIN_WITNESS);
        // A witness's first respawn message is about the followed player, not about the witness.
        RpcReSpawn watched = witness.Until<RpcReSpawn>();
        Assert.Equal(me, watched.playerID);
        Assert.Equal("Tester", watched.playerNameInfo.name);
        // The player's witness count shows exactly the one witness.
        RunUntil(() => m_Client.witnesses != null && m_Client.witnesses.num == 1);
        // The witness then receives head syncs, so it follows the room's movement.
        witness.Until<RpcSlitherHeadSync>();
    }
}
