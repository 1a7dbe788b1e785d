// Stand-in for one room of the game's area server: a match on the snake_core stand-in, driven through src's SnakeCore the way LocalServerSP drives it, with AI to fill it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using GameMessages;
using UnityEngine;

namespace GameServer
{
    public partial class Room
    {
        /// <summary>A player or witness of the room; the slither id is the role id.</summary>
        public class Member
        {
            public uint RoleID, Follow;
            public bool Witness, Loaded, Alive;
            public AreaServer.Conn Conn;
            public NameInfo Name;
            public uint View;
            public float MaxLength, AccelSec, KillLength, LastScore;
            public int Kills, MaxContinue, SmallKillBig, Beans;
        }

        static readonly string[] TeamNames = { "", "红队", "绿队", "黄队" };
        static readonly AnimationCurve WidthToView = new AnimationCurve(new Keyframe(0.5f, 8), new Keyframe(3, 16));
        static List<RandNameInfo> s_Names;
        static IdBasedList<AISkinInfo> s_AISkins;

        public readonly int ID, PlayMode;
        public readonly bool Private;
        public bool Over;
        public readonly Dictionary<uint, Member> Members = new Dictionary<uint, Member>();

        readonly InGameSceneSP.SceneParams m_SceneParams = new InGameSceneSP.SceneParams();
        readonly LocalServerSP.Params m_Params = new LocalServerSP.Params();
        readonly Dictionary<uint, NameInfo> m_AI = new Dictionary<uint, NameInfo>();
        readonly Dictionary<uint, float> m_LastScore = new Dictionary<uint, float>();   // live slithers, for deaths
        readonly System.Random m_Random = new System.Random();
        readonly byte[] m_Buffer = new byte[1024 * 1024];
        readonly int m_TimeTotal;
        readonly AreaServer m_Server;
        uint m_Scene;
        float m_Start = -1, m_Time, m_PosTime, m_SecTime, m_BeanTime;
        int m_InfoSent;

        public Room(AreaServer server, int id, int playMode, bool priv, int seconds)
        {
            m_Server = server;
            ID = id;
            PlayMode = playMode;
            Private = priv;
            m_TimeTotal = seconds;
            m_Params.initialScore = 10;
            if (s_Names == null)
            {
                CSVReader.LoadCSVTable(Resources.Load<TextAsset>("Tables/RandomName").text, out s_Names, 0);
                CSVReader.LoadCSVTable(Resources.Load<TextAsset>("Tables/AISkin").text, out s_AISkins, 1);
            }
            m_Scene = CreateScene();
        }

        uint CreateScene()
        {
            InGameSceneSP.SceneParams p = m_SceneParams;
            SnakeCore.SceneParams s = new SnakeCore.SceneParams();
            s.radius = p.radius; s.physicsTimeStep = p.physicsTimeStep; s.frameStep = p.frameStep; s.collisionThreshold = p.collisionThreshold;
            s.initialBeanSigma = p.initialBeanSigma; s.initialBeanMin = p.initialBeanMin; s.initialBeanMax = p.initialBeanMax; s.initialBeanCount = p.initialBeanCount;
            s.accelarateScoreInterval = p.accelarateScoreInterval; s.accelarateScoreLost = p.accelarateScoreLost; s.accelarateScoreRatio = p.accelarateScoreRatio;
            s.baseScore = p.baseScore; s.scoreScale = p.scoreScale; s.devourBase = p.devourBase; s.devourScale = p.devourScale; s.devourDegree = p.devourDegree;
            s.dieScoreBase = p.dieScoreBase; s.dieScoreCountRatio = p.dieScoreCountRatio; s.dieScorePercent = p.dieScorePercent;
            s.dieScoreRandOffset = p.dieScoreRandOffset; s.dieScoreVisualScale = p.dieScoreVisualScale;
            s.headTestStart = p.headTestStart; s.headTestEndFactor = p.headTestEndFactor;
            s.linearAccelartion = p.linearAccelartion; s.linearDeccelartion = p.linearDeccelartion; s.linearSpeedNormal = p.linearSpeedNormal; s.linearSpeedFast = p.linearSpeedFast;
            s.killBeanCount = p.killBeanCount; s.killBeanMaxPoint = p.killBeanMaxPoint; s.killBeanScoreRatio = p.killBeanScoreRatio;
            s.compensateBeanCount = p.compensateBeanCount; s.compensateBeanThreshold = p.compensateBeanThreshold; s.compensateBeanDistance = p.compensateBeanDistance;
            s.compensateBeanRadius = p.compensateBeanRadius; s.compensateBeanInterval = p.compensateBeanInterval;
            s.aiAccelarateMinScore = p.aiAccelarateMinScore; s.aiKillMinScore = p.aiKillMinScore;
            // The curves are pinned only for the call: snake_core copies them.
            List<GCHandle> pins = new List<GCHandle>();
            Func<AnimationCurve, IntPtr> pin = c => { GCHandle h = GCHandle.Alloc(MathUtility.SampleCurveKeys(c), GCHandleType.Pinned); pins.Add(h); return h.AddrOfPinnedObject(); };
            s.scoreWidth = pin(p.scoreWidth); s.scoreWidthCount = (uint)p.scoreWidth.length;
            s.scoreLength = pin(p.scoreLength); s.scoreLengthCount = (uint)p.scoreLength.length;
            s.widthView = pin(WidthToView); s.widthViewCount = (uint)WidthToView.length;
            s.widthRotateNormal = pin(p.widthRotateNormal); s.widthRotateNormalCount = (uint)p.widthRotateNormal.length;
            s.widthRotateFast = pin(p.widthRotateFast); s.widthRotateFastCount = (uint)p.widthRotateFast.length;
            uint scene = SnakeCore.CreateScene(s);
            pins.ForEach(h => h.Free());
            return scene;
        }

        int Players { get { return Members.Values.Count(m => !m.Witness); } }

        /// <summary>Room for one more player: not ending and not full.</summary>
        public bool IsOpen { get { return !Over && m_TimeTotal - m_Time > 30 && Players < m_Params.aiCount / 2; } }

        public bool Plays(uint roleID)
        {
            Member m;
            return Members.TryGetValue(roleID, out m) && !m.Witness && m.Conn != null; // a player who left is no longer in the room
        }

        public RpcSceneInitialize SceneInitialize()
        {
            RpcSceneInitialize init = new RpcSceneInitialize();
            init.sceneRadius = m_SceneParams.radius;
            init.timeTotal = m_TimeTotal;
            init.timeLeft = (int)(m_TimeTotal - m_Time);
            init.collisionDistance = m_SceneParams.collisionThreshold;
            init.playMode = PlayMode;
            init.frameStep = m_SceneParams.frameStep;
            return init;
        }

        /// <summary>A login with this room's ticket: a new member, or the same one on a reconnect.</summary>
        public void Join(AreaServer.Ticket ticket, CmdLogin login, AreaServer.Conn conn)
        {
            Member m;
            if (!Members.TryGetValue(login.roleID, out m))
            {
                m = new Member();
                m.RoleID = login.roleID;
                m.Name = new NameInfo();
                m.Name.id = login.roleID;
                if (PlayMode == (int)GamePlayMode.TEAM && !ticket.witness)
                {
                    // The smallest team gets the newcomer.
                    m.Name.teamOrderID = Enumerable.Range(1, 3).OrderBy(t => Members.Values.Count(o => !o.Witness && o.Name.teamOrderID == t)).First();
                    m.Name.teamName = TeamNames[m.Name.teamOrderID];
                }
                Members.Add(login.roleID, m);
            }
            if (m.Conn != null && m.Conn != conn)
                m.Conn.Close();
            m.Conn = conn;
            m.Witness = ticket.witness;
            m.Follow = ticket.witness ? ticket.followID : login.roleID;
            m.Loaded = false;
            m.Name.name = login.name;
            m.Name.skinID = login.skinID;
            m.Name.publicInfo = login.publicInfo;
            UseVoice(m, login.useVoiceChat); // RoomExtras.cs
            conn.Member = m;
            conn.Room = this;
            Send(m, SceneInitialize());
        }

        public void Handle(Member m, object msg)
        {
            if (msg is CmdSceneLoadComplete)
            {
                m.Loaded = true;
                SendNames(m, m_AI.Values.Concat(Members.Values.Where(o => !o.Witness).Select(o => o.Name)).ToArray());
                RpcInfoSync info = new RpcInfoSync();
                info.info = string.Format("欢迎进入{0}号房间", ID);
                info.durationSec = 3;
                Send(m, info);
                if (m.Witness)
                    Watch(m, m.Follow);
                else if (!m.Alive)
                    Spawn(m);
                else
                    SendReSpawn(m, m);
            }
            else if (msg is CmdTurn)
            {
                if (!m.Witness)
                    SnakeCore.SetSlitherPlayerCmd(m_Scene, m.RoleID, ((CmdTurn)msg).targetDir, ((CmdTurn)msg).accelarating);
            }
            else if (msg is CmdPing)
            {
                RpcPong pong = new RpcPong();
                pong.i = ((CmdPing)msg).i;
                Send(m, pong);
            }
            else if (msg is CmdReSpawn)
            {
                if (!m.Witness && !m.Alive && m.Loaded)
                    Spawn(m);
            }
            else if (msg is CmdWantNameInfo)
            {
                SendNames(m, m_AI.Values.Concat(Members.Values.Where(o => !o.Witness).Select(o => o.Name)).ToArray());
            }
            else if (msg is CmdSwitchWitness)
            {
                if (m.Witness && Plays((uint)((CmdSwitchWitness)msg).followID))
                    Watch(m, (uint)((CmdSwitchWitness)msg).followID);
            }
            else if (msg is CmdSendWords)
            {
                RpcWitnessWords words = new RpcWitnessWords();
                words.type = (uint)WitnessWordsType.Witness;
                words.id = m.RoleID;
                words.name = m.Name.name;
                words.wordID = ((CmdSendWords)msg).wordID;
                SendToAudience(m, words);
            }
            else
                HandleExtras(m, msg); // RoomExtras.cs
        }

        void Spawn(Member m)
        {
            // A free place inside the arena, heading for the middle.
            Vector2 pos, center = Vector2.one * m_SceneParams.radius;
            SnakeCore.FindBestFitPosition(m_Scene, m_Params.emptySize, m_Params.tryFitCount, false, Vector2.zero, out pos);
            SnakeCore.CreateSlitherPlayer(m_Scene, m.RoleID, m_Params.initialScore, (uint)m.Name.skinID, pos, (center - pos).normalized);
            m.Alive = true;
            m_LastScore[m.RoleID] = m_Params.initialScore;
            Watch(m, m.RoleID);
            Broadcast(NameSync(m.Name));
        }

        /// <summary>Points the member's view at a slither and tells the client whose it is.</summary>
        void Watch(Member m, uint id)
        {
            m.Follow = id;
            SnakeCore.DeleteView(m_Scene, m.View);
            m.View = SnakeCore.CreateView(m_Scene, id);
            Member target;
            if (Members.TryGetValue(id, out target))
                SendReSpawn(m, target);
        }

        void SendReSpawn(Member m, Member target)
        {
            RpcReSpawn rpc = new RpcReSpawn();
            rpc.playerID = target.RoleID;
            rpc.playerNameInfo = target.Name;
            SnakeCore.SlitherInfo info;
            if (SnakeCore.GetSlitherInfo(m_Scene, target.RoleID, out info))
                rpc.initialPos = info.head;
            Send(m, rpc);
        }

        void SendNames(Member m, NameInfo[] names)
        {
            RpcNameSync sync = new RpcNameSync();
            sync.names = names;
            Send(m, sync);
        }

        RpcNameSync NameSync(NameInfo name)
        {
            RpcNameSync sync = new RpcNameSync();
            sync.names = new NameInfo[] { name };
            return sync;
        }

        string NameText(uint id)
        {
            NameInfo name;
            Member m;
            if (m_AI.TryGetValue(id, out name))
                return name.name;
            return Members.TryGetValue(id, out m) ? m.Name.name : string.Empty;
        }

        public void Update(float now)
        {
            if (m_Start < 0)
                m_Start = now;
            float dt = now - m_Start - m_Time;
            m_Time = now - m_Start;
            SnakeCore.UpdateScene(m_Scene, m_Time);
            CheckDeaths(dt);
            foreach (Member m in Members.Values)
            {
                if (!m.Loaded || m.Conn == null)
                    continue;
                Query<RpcBeanSpawned>(m, SnakeCore.QueryPlayerBeanSpawnData(m_Scene, m.View, m_Buffer, (uint)m_Buffer.Length));
                for (int k = 1; k >= 0; k--)
                {
                    uint n = SnakeCore.QueryPlayerBeanDevouredData(m_Scene, m.View, k == 1, m_Buffer, (uint)m_Buffer.Length);
                    if (n > 0 && !m.Witness)
                        m.Beans += LightNet.LightMessageDecoder.Deserialize<RpcBeanDevoured>(m_Buffer).slitherIDs.Count(id => id == m.RoleID);
                    Query<RpcBeanDevoured>(m, n);
                }
            }
            if (m_Time - m_PosTime >= m_Params.posSyncInterval)
            {
                m_PosTime = m_Time;
                foreach (Member m in Members.Values)
                {
                    if (!m.Loaded || m.Conn == null)
                        continue;
                    Query<RpcSlitherHeadSync>(m, SnakeCore.QueryPlayerHeadSyncData(m_Scene, m.View, m_Buffer, (uint)m_Buffer.Length));
                    Query<RpcSlitherBodySync>(m, SnakeCore.QueryPlayerBodySyncData(m_Scene, m.View, m_Buffer, (uint)m_Buffer.Length));
                }
            }
            if (m_Time - m_SecTime >= 1)
            {
                m_SecTime = m_Time;
                EverySecond();
            }
            if (m_Time - m_BeanTime >= m_Params.refreshBeanInterval)
            {
                m_BeanTime = m_Time;
                foreach (Member m in Members.Values)
                    if (m.Loaded && m.Conn != null)
                        Query<RpcBeanRefresh>(m, SnakeCore.QueryPlayerBeanRefreshData(m_Scene, m.View, m_Buffer, (uint)m_Buffer.Length));
            }
            if (m_Time >= m_TimeTotal)
                GameOver();
        }

        void Query<T>(Member m, uint n)
        {
            if (n > 0)
                m.Conn.SendBody(typeof(T), m_Buffer, (int)n);
        }

        /// <summary>
        /// Finds the slithers that died this step, tells dead players who killed them, and counts the
        /// killers' kills, streaks and victims.
        /// </summary>
        void CheckDeaths(float dt)
        {
            foreach (Member m in Members.Values)
            {
                SnakeCore.SlitherInfo info;
                if (m.Alive && SnakeCore.GetSlitherInfo(m_Scene, m.RoleID, out info))
                {
                    m.MaxLength = Mathf.Max(m.MaxLength, info.score);
                    m.MaxContinue = Mathf.Max(m.MaxContinue, info.continueKillCount);
                    if (info.accelarating != 0)
                        m.AccelSec += dt;
                }
            }
            foreach (uint id in m_LastScore.Keys.ToList())
            {
                if (SnakeCore.IsPlayerAlive(m_Scene, id))
                {
                    SnakeCore.SlitherInfo live;
                    SnakeCore.GetSlitherInfo(m_Scene, id, out live);
                    m_LastScore[id] = live.score;
                    continue;
                }
                float score = m_LastScore[id];
                m_LastScore.Remove(id);
                SnakeCore.SlitherInfo info;
                SnakeCore.GetSlitherInfo(m_Scene, id, out info);
                uint killerID = info.lastKillerID;
                string victimName = NameText(id);
                Member victim, killer;
                if (Members.TryGetValue(id, out victim))
                {
                    victim.Alive = false;
                    victim.LastScore = score;
                    victim.Kills += info.totalKillCount;
                    RpcKiller rpc = new RpcKiller();
                    rpc.killer = killerID;
                    foreach (Member o in Members.Values)
                        if (o.Follow == id)
                            Send(o, rpc);
                }
                else
                {
                    m_AI.Remove(id);
                }
                SnakeCore.SlitherInfo k;
                if (killerID == 0 || !SnakeCore.GetSlitherInfo(m_Scene, killerID, out k))
                    continue;
                if (Members.TryGetValue(killerID, out killer))
                {
                    killer.KillLength += score;
                    if (k.score < score)
                        killer.SmallKillBig++;
                }
                // Streaks of three and more are announced, and so is the end of one.
                RpcSysInfoWords words = new RpcSysInfoWords();
                words.playerIDs = new uint[] { killerID, id };
                words.names = new string[] { NameText(killerID), victimName };
                if (info.continueKillCount >= 3)
                {
                    words.wordID = 16;
                    words.param = info.continueKillCount;
                    Broadcast(words);
                }
                else if (k.continueKillCount >= 3)
                {
                    words.wordID = 10;
                    words.param = k.continueKillCount;
                    Broadcast(words);
                }
            }
        }

        void EverySecond()
        {
            ExtrasEverySecond(); // RoomExtras.cs
            // AI fill the room up to the AI count, five a second.
            for (int i = 0; i < 5 && m_AI.Count + Players < m_Params.aiCount; i++)
            {
                Vector2 pos;
                SnakeCore.FindBestFitPosition(m_Scene, m_Params.emptySize, m_Params.tryFitCount, m_Random.NextDouble() < m_Params.aiOutsideRatio, Vector2.zero, out pos);
                SnakeCore.AILevel level = (SnakeCore.AILevel)m_Random.Next(0, 5);
                int[] skins = s_AISkins.Find((int)level + 1).SkinIDs;
                uint skin = (uint)skins[m_Random.Next(0, skins.Length)];
                uint id = SnakeCore.CreateSlitherAI(m_Scene, m_Params.initialScore, skin, level, pos, Vector2.right);
                if (id != 0)
                {
                    NameInfo name = new NameInfo();
                    name.id = id;
                    name.npc = true;
                    name.skinID = (int)skin;
                    name.name = s_Names[m_Random.Next(0, s_Names.Count)].Name;
                    name.publicInfo = new PlayerPublicInfo();
                    m_AI[id] = name;
                    m_LastScore[id] = m_Params.initialScore;
                    Broadcast(NameSync(name));
                }
            }
            if (PlayMode == (int)GamePlayMode.TEAM)
            {
                SendTeamSyncs();
            }
            else
            {
                uint n = SnakeCore.QueryRankSyncData(m_Scene, m_Params.rankCount, m_Buffer, (uint)m_Buffer.Length);
                foreach (Member m in Members.Values)
                    if (m.Loaded && m.Conn != null)
                        Query<RpcRankSync>(m, n);
                n = SnakeCore.QueryMiniMapSyncData(m_Scene, m_Params.rankCount, m_Buffer, (uint)m_Buffer.Length);
                foreach (Member m in Members.Values)
                    if (m.Loaded && m.Conn != null)
                        Query<RpcMiniMapSync>(m, n);
            }
            RpcWitnessTotal total = new RpcWitnessTotal();
            total.num = Members.Values.Count(m => m.Witness);
            Broadcast(total);
            foreach (Member m in Members.Values)
            {
                RpcWitnessMy my = new RpcWitnessMy();
                my.num = Members.Values.Count(o => o.Witness && o.Follow == m.RoleID);
                if (!m.Witness)
                    Send(m, my);
            }
            int left = (int)(m_TimeTotal - m_Time);
            if ((left <= 60 && m_InfoSent == 0) || (left <= 10 && m_InfoSent == 1))
            {
                m_InfoSent++;
                RpcInfoSync info = new RpcInfoSync();
                info.info = string.Format("比赛还剩{0}秒", left);
                info.durationSec = 3;
                Broadcast(info);
            }
        }

        /// <summary>
        /// In team play the ranks are the teams (id = team number, score = the members' sum), and the
        /// minimap splits the slithers by team, the AI as NPCs.
        /// </summary>
        void SendTeamSyncs()
        {
            RpcRankSync rank = new RpcRankSync();
            rank.topRanks = Enumerable.Range(1, 3).Select(t => TeamRank(t)).Where(r => r.slitherNum > 0).OrderByDescending(r => r.score).ToArray();
            rank.totalPlayerNum = m_LastScore.Count;
            Broadcast(rank);
            if (SnakeCore.QueryMiniMapSyncData(m_Scene, 1000, m_Buffer, (uint)m_Buffer.Length) == 0)
                return;
            RpcMiniMapSync map = LightNet.LightMessageDecoder.Deserialize<RpcMiniMapSync>(m_Buffer);
            Func<int, MiniSlitherInfo[]> team = t => map.slithers.Where(s => Members.ContainsKey(s.id) && Members[s.id].Name.teamOrderID == t).ToArray();
            map.slithersRed = team(1);
            map.slithersGreen = team(2);
            map.slithersYellow = team(3);
            map.slithersNpc = map.slithers.Where(s => m_AI.ContainsKey(s.id)).ToArray();
            map.slithers = map.slithers.Take((int)m_Params.rankCount).ToArray();
            Broadcast(map);
        }

        RankInfo TeamRank(int team)
        {
            RankInfo r = new RankInfo();
            r.id = (uint)team;
            foreach (Member m in Members.Values)
            {
                if (m.Witness || m.Name.teamOrderID != team)
                    continue;
                r.slitherNum++;
                r.score += Score(m);
            }
            return r;
        }

        float Score(Member m)
        {
            float score;
            return m_LastScore.TryGetValue(m.RoleID, out score) ? score : m.LastScore;
        }

        // Words go to the player the sender plays or watches, and to that player's witnesses.
        void SendToAudience(Member m, object msg)
        {
            uint target = m.Witness ? m.Follow : m.RoleID;
            foreach (Member o in Members.Values)
                if (o.RoleID == target || (o.Witness && o.Follow == target))
                    Send(o, msg);
        }

        void Send(Member m, object msg)
        {
            if (m.Conn != null)
                m.Conn.Send(msg);
        }

        void Broadcast(object msg)
        {
            foreach (Member m in Members.Values)
                if (m.Loaded)
                    Send(m, msg);
        }

        class Entry
        {
            public uint id;
            public float length, maxLength;
            public int kills;
            public NameInfo name;
            public Member member;
        }

        /// <summary>
        /// The time is up: everyone gets the ranks, their own ranks and their game summary (RpcGameOver
        /// last), team or match summaries in those modes; the players' results are kept for the web
        /// server's rewards and the connections closed.
        /// </summary>
        void GameOver()
        {
            List<Entry> all = new List<Entry>();
            foreach (Member m in Members.Values.Where(o => !o.Witness))
            {
                SnakeCore.SlitherInfo info;
                SnakeCore.GetSlitherInfo(m_Scene, m.RoleID, out info);
                all.Add(new Entry { id = m.RoleID, length = Score(m), maxLength = m.MaxLength, kills = m.Kills + (m.Alive ? info.totalKillCount : 0), name = m.Name, member = m });
            }
            foreach (uint id in m_AI.Keys)
            {
                SnakeCore.SlitherInfo info;
                SnakeCore.GetSlitherInfo(m_Scene, id, out info);
                all.Add(new Entry { id = id, length = info.score, maxLength = info.score, kills = info.totalKillCount, name = m_AI[id] });
            }
            List<Entry> byLength = all.OrderByDescending(e => e.length).ToList();
            List<Entry> byKills = all.OrderByDescending(e => e.kills).ThenByDescending(e => e.length).ToList();
            Func<List<Entry>, Entry, PlayerSummaryRankInfo> rankOf = (list, e) =>
            {
                PlayerSummaryRankInfo r = new PlayerSummaryRankInfo();
                r.id = e.id;
                r.rank = (short)(list.IndexOf(e) + 1);
                r.param = list == byKills ? e.kills : e.length;
                r.nameInfo = e.name;
                return r;
            };
            RpcGameOverRanks ranks = new RpcGameOverRanks();
            ranks.lengthRanks = byLength.Take(10).Select(e => rankOf(byLength, e)).ToArray();
            ranks.killRanks = byKills.Take(10).Select(e => rankOf(byKills, e)).ToArray();
            Entry best = byKills[0];
            ranks.mvp = new PlayerSummaryInfo();
            ranks.mvp.id = best.id;
            ranks.mvp.length = best.length;
            ranks.mvp.maxLengthHis = best.maxLength;
            ranks.mvp.totalKillCount = best.kills;
            ranks.mvp.nameInfo = best.name;

            List<Entry> players = all.Where(e => e.member != null).ToList();
            Func<Func<Entry, float>, Entry, byte> cup = (stat, e) => (byte)(stat(e) > 0 && players.All(o => stat(o) <= stat(e)) ? 1 : 0);
            List<int> teams = Enumerable.Range(1, 3).OrderByDescending(t => TeamRank(t).score).ToList();
            RpcTeamGameOverRank teamRanks = new RpcTeamGameOverRank();
            teamRanks.ranks = teams.Where(t => TeamRank(t).slitherNum > 0).Select(t =>
            {
                TeamSummaryRankInfo r = new TeamSummaryRankInfo();
                r.rank = (short)(teams.IndexOf(t) + 1);
                r.nameInfo = players.Where(e => e.name.teamOrderID == t).OrderByDescending(e => e.length).First().name;
                return r;
            }).ToArray();
            Func<Entry, MatchSummaryRankInfo> matchOf = e =>
            {
                MatchSummaryRankInfo r = new MatchSummaryRankInfo();
                r.rank = (short)(byLength.IndexOf(e) + 1);
                r.beans = e.member != null ? e.member.Beans : 0;
                r.length = e.length;
                r.nameInfo = e.name;
                return r;
            };

            foreach (Member m in Members.Values)
            {
                // A witness sees the summary of the player it watches.
                Entry self = players.Find(e => e.id == (m.Witness ? m.Follow : m.RoleID));
                Member sm = self != null ? self.member : new Member();
                RpcGameOver over = new RpcGameOver();
                if (self != null)
                {
                    over.finalLengthCup = cup(e => e.length, self);
                    over.maxLengthCup = cup(e => e.maxLength, self);
                    over.continueKillCup = cup(e => e.member.MaxContinue, self);
                    over.accelerateSecCup = cup(e => e.member.AccelSec, self);
                    over.smallKillBigCup = cup(e => e.member.SmallKillBig, self);
                }
                over.finalLengthCur = self != null ? (int)self.length : 0;
                over.maxLengthCur = (int)sm.MaxLength;
                over.continueKillCur = sm.MaxContinue;
                over.accelerateSecCur = (int)sm.AccelSec;
                over.smallKillBigCur = sm.SmallKillBig;
                if (PlayMode == (int)GamePlayMode.TEAM)
                {
                    Send(m, teamRanks);
                    RpcTeamGameOverSummary summary = new RpcTeamGameOverSummary();
                    int team = self != null ? self.name.teamOrderID : 0;
                    summary.rank = (short)(teams.IndexOf(team) + 1);
                    summary.totalLength = (int)TeamRank(team).score;
                    summary.gameTime = (int)m_Time;
                    summary.infos = players.Where(e => e.name.teamOrderID == team).Select(e =>
                    {
                        MyTeamInfo info = new MyTeamInfo();
                        info.id = e.id;
                        info.finalLength = e.length;
                        info.killLength = e.member.KillLength;
                        info.nameInfo = e.name;
                        return info;
                    }).ToArray();
                    Send(m, summary);
                }
                if (PlayMode == (int)GamePlayMode.MATCH)
                {
                    RpcMatchGameOverSummary summary = new RpcMatchGameOverSummary();
                    summary.self = self != null ? matchOf(self) : new MatchSummaryRankInfo();
                    summary.ranks = byLength.Take(10).Select(matchOf).ToArray();
                    Send(m, summary);
                }
                Send(m, ranks);
                if (self != null)
                {
                    RpcGameOverSelfRank selfRank = new RpcGameOverSelfRank();
                    selfRank.lengthRank = rankOf(byLength, self);
                    selfRank.killRank = rankOf(byKills, self);
                    Send(m, selfRank);
                }
                Send(m, over);
                if (!m.Witness)
                {
                    AreaServer.Result result = new AreaServer.Result();
                    result.playMode = PlayMode;
                    result.rank = byLength.IndexOf(self) + 1;
                    result.teamRank = teams.IndexOf(self.name.teamOrderID) + 1;
                    result.kills = self.kills;
                    result.beans = sm.Beans;
                    result.gameOver = over;
                    m_Server.AddResult(m.RoleID, result);
                }
            }
            Close();
        }

        /// <summary>Ends the room: the connections are closed and the scene deleted.</summary>
        public void Close()
        {
            Over = true;
            foreach (Member m in Members.Values)
                if (m.Conn != null)
                    m.Conn.Close();
            SnakeCore.DeleteScene(m_Scene);
        }
    }
}
