// Stand-in for the game's web server, its match part: StartGame books a place on the area server (AreaServer.cs), GameRewards and TeamGameRewards pay out the room's result, InviteFriends and BeInvitedStatus carry friends' invitations.
using System;
using System.Collections.Generic;
using System.Linq;
using GameMessages;

namespace GameServer
{
    public partial class WebHandlers
    {
        public const int RoundsPerDay = 20;

        // The area server runs in the web server's program; a test may have started its own.
        readonly AreaServer m_Area = AreaServer.Running;
        readonly Dictionary<uint, List<AreaServer.Result>> m_Games = new Dictionary<uint, List<AreaServer.Result>>();
        readonly Dictionary<uint, List<int>> m_GameDays = new Dictionary<uint, List<int>>();
        readonly Dictionary<uint, List<InviterInfo>> m_Invites = new Dictionary<uint, List<InviterInfo>>(); // by invitee
        readonly HashSet<uint> m_Inviting = new HashSet<uint>(); // inviters whose next game opens a private room

        // A place in the room of followID (to join it, or to watch it as a witness), in a new private room after
        // inviting friends, or in an open public room of the mode.
        HttpResponseStartGame StartGame(HttpRequestStartGame r, Player p)
        {
            bool open = r.followID == 0 && m_Inviting.Remove(p.roleID);
            AreaServer.Ticket t = m_Area.Reserve(p.roleID, r.playMode, r.join, r.followID, open);
            if (t == null) return Error<HttpResponseStartGame>(1, "player " + r.followID + " is in no game");
            return new HttpResponseStartGame { gameAuthKey = t.key, time = t.time, followID = r.followID, roomGradeId = p.grade, areaIP = m_Area.AreaIP(t.room) };
        }

        HttpResponseBase InviteFriends(HttpRequestInviteFriends r, Player p)
        {
            foreach (uint id in (r.roleIDs ?? new uint[0]).Where(id => Players.ContainsKey(id) && id != p.roleID))
            {
                List<InviterInfo> list;
                if (!m_Invites.TryGetValue(id, out list)) m_Invites[id] = list = new List<InviterInfo>();
                list.RemoveAll(i => i.roleID == p.roleID);
                list.Add(new InviterInfo { roleID = p.roleID, roomGradeId = p.grade, teamID = r.teamID, teamServerIP = "", publicInfo = PublicInfo(p) });
            }
            m_Inviting.Add(p.roleID);
            return new HttpResponseBase();
        }

        // Each invitation is told once, when the inviter's room runs.
        HttpResponseBeInvitedStatus BeInvitedStatus(HttpRequestBeInvitedStatus r, Player p)
        {
            List<InviterInfo> list;
            InviterInfo[] ready = new InviterInfo[0];
            if (m_Invites.TryGetValue(p.roleID, out list))
            {
                ready = list.Where(i => m_Area.FindRoom(i.roleID) != null).ToArray();
                list.RemoveAll(i => ready.Contains(i));
            }
            return new HttpResponseBeInvitedStatus { inviters = ready, selfRoomGradeId = p.grade, pollingInterval = 10 };
        }

        HttpResponseGameRewards GameRewards(HttpRequestGameRewards r, Player p)
        {
            List<AreaServer.Result> games;
            AreaServer.Result res = Take(p, out games);
            if (res == null) return Error<HttpResponseGameRewards>(1, "no game to reward");
            RpcGameOver g = res.gameOver;
            // The history and average are of the games before this one.
            Func<Func<RpcGameOver, int>, int> his = f => games.Count > 0 ? games.Max(o => f(o.gameOver)) : 0;
            Func<Func<RpcGameOver, int>, int> avg = f => games.Count > 0 ? (int)games.Average(o => f(o.gameOver)) : 0;
            HttpResponseGameRewards resp = new HttpResponseGameRewards
            {
                rewardCoins = Pay(p, res, g.finalLengthCur), newGrade = p.grade, addExp = res.addExp, leftRoundTdy = res.leftRound,
                finalLengthHis = his(o => o.finalLengthCur), maxLengthHis = his(o => o.maxLengthCur), continueKillHis = his(o => o.continueKillCur),
                accelerateSecHis = his(o => o.accelerateSecCur), smallKillBigHis = his(o => o.smallKillBigCur),
                finalLengthAvg = avg(o => o.finalLengthCur), maxLengthAvg = avg(o => o.maxLengthCur), continueKillAvg = avg(o => o.continueKillCur),
                accelerateSecAvg = avg(o => o.accelerateSecCur), smallKillBigAvg = avg(o => o.smallKillBigCur),
                box = GiveBox(p, res.rank == 1 ? MvpBox : FirstBox, BoxType.Store), // the winner's box is the MVP box
            };
            resp.newLevelInfo = PublicInfo(p).levelInfo;
            games.Add(res);
            return resp;
        }

        HttpResponseTeamGameRewards TeamGameRewards(HttpRequestTeamGameRewards r, Player p)
        {
            List<AreaServer.Result> games;
            AreaServer.Result res = Take(p, out games);
            if (res == null) return Error<HttpResponseTeamGameRewards>(1, "no game to reward");
            int coins = Pay(p, res, res.gameOver.finalLengthCur + (res.teamRank == 1 ? 200 : 0));
            games.Add(res);
            return new HttpResponseTeamGameRewards { rewardCoins = coins, addExp = res.addExp, leftRoundTdy = res.leftRound, newLevelInfo = PublicInfo(p).levelInfo };
        }

        AreaServer.Result Take(Player p, out List<AreaServer.Result> games)
        {
            if (!m_Games.TryGetValue(p.roleID, out games)) m_Games[p.roleID] = games = new List<AreaServer.Result>();
            return m_Area.TakeResult(p.roleID);
        }

        // Coins for the length, the kills and a top-three place, and experience, while today's rounds last.
        int Pay(Player p, AreaServer.Result res, int length)
        {
            List<int> days;
            int today = (Now + 8 * 3600) / 86400;
            if (!m_GameDays.TryGetValue(p.roleID, out days)) m_GameDays[p.roleID] = days = new List<int>();
            days.RemoveAll(d => d != today);
            days.Add(today);
            res.leftRound = Math.Max(0, RoundsPerDay - days.Count);
            if (days.Count > RoundsPerDay) return 0;
            int coins = 10 + length / 20 + 5 * res.kills + (res.rank >= 1 && res.rank <= 3 ? 40 - 10 * res.rank : 0);
            res.addExp = 10 + length / 10 + 5 * res.kills;
            p.gold += coins;
            int level = p.level;
            for (p.exp += res.addExp; p.exp >= p.NextExp; p.level++) p.exp -= p.NextExp;
            // The level reward boxes of the Box table (levels 5 and 10) wait to be opened by type.
            if (level < 5 && p.level >= 5) GiveBox(p, 4, BoxType.Level);
            if (level < 10 && p.level >= 10) GiveBox(p, 8, BoxType.Level);
            return coins;
        }
    }
}
