// Stand-in for the game's web server, social part: follows (both ways make friends), flowers, ranks and the list of live games.
using System;
using System.Collections.Generic;
using System.Linq;
using GameMessages;

namespace GameServer
{
    public partial class WebHandlers
    {
        /// <summary>One follow; fresh until its followee has seen it in the fans list.</summary>
        class Link { public uint from, to; public int time; public bool fresh = true; }
        class Flower { public uint from, to; public int time; public bool free; }

        readonly List<Link> m_Links = new List<Link>();
        readonly List<Flower> m_Flowers = new List<Flower>();

        Link FindLink(uint from, uint to) { return m_Links.Find(l => l.from == from && l.to == to); }
        IEnumerable<Link> Fans(uint id) { return m_Links.Where(l => l.to == id); }
        IEnumerable<Link> Follows(uint id) { return m_Links.Where(l => l.from == id); }
        IEnumerable<Link> Friends(uint id) { return Follows(id).Where(l => FindLink(l.to, id) != null); }

        HttpResponseFollow Follow(HttpRequestFollow r, Player p)
        {
            Player o;
            if (!Players.TryGetValue(r.followRoleID, out o)) return Error<HttpResponseFollow>(102, "no player " + r.followRoleID);
            if (o == p) return Error<HttpResponseFollow>(1, "cannot follow self");
            if (FindLink(p.roleID, o.roleID) == null)
            {
                m_Links.Add(new Link { from = p.roleID, to = o.roleID, time = Now });
                o.newFans++;
            }
            return new HttpResponseFollow { friend = FindLink(o.roleID, p.roleID) != null };
        }

        HttpResponseBase CancelFollow(HttpRequestCancelFollow r, Player p)
        {
            Link l = FindLink(p.roleID, r.followRoleID);
            if (l != null)
            {
                m_Links.Remove(l);
                Player o = Players[l.to];
                // A fan who left before being told of is no news.
                if (l.fresh && o.newFans > 0) o.newFans--;
            }
            return new HttpResponseBase();
        }

        HttpResponseFollowList FollowList(HttpRequestFollowList r, Player p)
        {
            return new HttpResponseFollowList { followIDs = Follows(p.roleID).Select(l => l.to).ToArray(), friendIDs = Friends(p.roleID).Select(l => l.to).ToArray() };
        }

        HttpResponseRelationCount RelationCount(HttpRequestRelationCount r, Player p) { return Counts(r.requestRoleID); }

        HttpResponseRelationCount Counts(uint id)
        {
            HttpResponseRelationCount c = new HttpResponseRelationCount();
            c.followNum = Follows(id).Count();
            c.fansNum = Fans(id).Count();
            c.friendNum = Friends(id).Count();
            c.flowerTotalNum = m_Flowers.Count(f => f.to == id);
            c.flowerSenderNum = m_Flowers.Where(f => f.to == id).Select(f => f.from).Distinct().Count();
            return c;
        }

        /// <summary>The relation counts that PlayerInfo carries.</summary>
        HttpResponsePlayerInfo AddRelationCounts(HttpResponsePlayerInfo info, uint roleID)
        {
            HttpResponseRelationCount c = Counts(roleID);
            info.followNum = c.followNum;
            info.fansNum = c.fansNum;
            info.friendNum = c.friendNum;
            info.flowerTotalNum = c.flowerTotalNum;
            info.flowerSenderNum = c.flowerSenderNum;
            return info;
        }

        // Newest first, so the first rows of the fans list are the new fans the client marks. Rows are numbered from 1.
        HttpResponseFollowDetails FollowDetails(HttpRequestFollowDetails r, Player p)
        {
            IEnumerable<Link> links;
            bool fans = r.followType == (int)FollowType.FANS;
            switch ((FollowType)r.followType)
            {
                case FollowType.FOLLOW: links = Follows(p.roleID); break;
                case FollowType.FANS: links = Fans(p.roleID); break;
                case FollowType.FRIENDS: links = Friends(p.roleID).Select(l => l.time >= FindLink(l.to, l.from).time ? l : FindLink(l.to, l.from)); break;
                default: return Error<HttpResponseFollowDetails>(1, "bad followType " + r.followType);
            }
            List<Link> page = links.OrderByDescending(l => l.time).Skip(Math.Max(0, r.startID - 1)).Take(Math.Max(0, r.endID - Math.Max(1, r.startID) + 1)).ToList();
            uint self = p.roleID;
            HttpResponseFollowDetails d = Details(page.Select(l => Players[l.from == self ? l.to : l.from]).ToList());
            d.lastestStatus = page.Select(l => fans && l.fresh ? 1 : 0).ToArray();
            foreach (Link l in page)
                if (fans) l.fresh = false;
            return d;
        }

        // By a part of the account name, or by the role id.
        HttpResponseFollowDetails SearchAccount(HttpRequestSearchAccount r, Player p)
        {
            string s = (r.searchAccountName ?? "").Trim();
            if (s == "") return Error<HttpResponseFollowDetails>(1, "empty name");
            List<Player> found = Players.Values.Where(o => o.accountName.IndexOf(s, StringComparison.OrdinalIgnoreCase) >= 0 || o.roleID.ToString() == s)
                .OrderBy(o => o.accountName != s).ThenBy(o => o.roleID).Take(20).ToList();
            HttpResponseFollowDetails d = Details(found);
            d.lastestStatus = new int[found.Count];
            return d;
        }

        HttpResponseFollowDetails Details(List<Player> list)
        {
            return new HttpResponseFollowDetails
            {
                names = list.Select(o => o.accountName).ToArray(), icons = list.Select(o => "").ToArray(), roleID = list.Select(o => o.roleID).ToArray(),
                grade = list.Select(o => o.grade).ToArray(), status = list.Select(Status).ToArray(), sex = list.Select(o => o.sex).ToArray(),
                ips = list.Select(o => o.ip).ToArray(), areas = list.Select(o => o.area).ToArray(), level = list.Select(o => o.level).ToArray(),
            };
        }

        // 0 offline, 1 online, 2 in a game.
        int Status(Player o)
        {
            if (m_Area.FindRoom(o.roleID) != null) return 2;
            return Now - o.lastSeen < 60 ? 1 : 0;
        }

        // Costs the settings' coins; one free flower a day.
        HttpResponseBase SendFlower(HttpRequestSendFlower r, Player p)
        {
            Player o;
            if (!Players.TryGetValue(r.receiverRoleID, out o)) return Error<HttpResponseBase>(102, "no player " + r.receiverRoleID);
            if (o == p) return Error<HttpResponseBase>(1, "cannot send to self");
            bool free = r.free != 0 && !m_Flowers.Any(f => f.from == p.roleID && f.free && f.time >= Today);
            int cost = free ? 0 : Settings(null, p).flowerCostCoin;
            if (p.gold < cost) return Error<HttpResponseBase>(201, "not enough coins");
            p.gold -= cost;
            m_Flowers.Add(new Flower { from = p.roleID, to = o.roleID, time = Now, free = free });
            o.newFlowers++;
            return new HttpResponseBase();
        }

        // The senders to requestRoleID, most flowers first; rows are numbered from 1.
        HttpResponseFlowerDetails FlowerDetails(HttpRequestFlowerDetails r, Player p)
        {
            var senders = m_Flowers.Where(f => f.to == r.requestRoleID).GroupBy(f => f.from)
                .OrderByDescending(g => g.Count()).ThenByDescending(g => g.Max(f => f.time))
                .Skip(Math.Max(0, r.startID - 1)).Take(Math.Max(0, r.endID - Math.Max(1, r.startID) + 1)).ToList();
            return new HttpResponseFlowerDetails
            {
                publicInfo = senders.Select(g => PublicInfo(Players[g.Key])).ToArray(), roleID = senders.Select(g => g.Key).ToArray(),
                flowerNum = senders.Select(g => g.Count()).ToArray(),
            };
        }

        // Start of the rank's period: today or this week (from Monday, Beijing time), else all time.
        static int Since(RankType t)
        {
            string n = t.ToString();
            if (n.Contains("_DAY_")) return Today;
            if (n.Contains("_WEEK_")) return WeekStart;
            return 0;
        }

        static int Today { get { return (Now + 8 * 3600) / 86400 * 86400 - 8 * 3600; } }

        /// <summary>This Monday's midnight; a grade season is a week.</summary>
        static int WeekStart { get { return Today - ((Now + 8 * 3600) / 86400 + 3) % 7 * 86400; } }

        /// <summary>
        /// The rank values of a player: param1 orders the rank, param2 is the second column. Game results
        /// carry no time, so the game ranks count every paid-out game whatever their period.
        /// </summary>
        int[] RankValues(Player o, RankType t)
        {
            int since = Since(t);
            List<AreaServer.Result> games;
            if (!m_Games.TryGetValue(o.roleID, out games)) games = new List<AreaServer.Result>();
            switch (t)
            {
                case RankType.CHAMPING_DAY_RANK: case RankType.CHAMPING_WEEK_RANK: case RankType.CHAMPING_ALL_RANK:
                    return new[] { games.Count(g => g.rank == 1), games.Count };
                case RankType.LENGTH_DAY_RANK: case RankType.LENGTH_WEEK_RANK: case RankType.LENGTH_ALL_RANK:
                    return new[] { games.Select(g => g.gameOver.maxLengthCur).DefaultIfEmpty().Max(), 0 };
                case RankType.KILL_DAY_RANK: case RankType.KILL_WEEK_RANK: case RankType.KILL_ALL_RANK:
                    return new[] { games.Sum(g => g.kills), games.Select(g => g.gameOver.continueKillCur).DefaultIfEmpty().Max() };
                case RankType.GRADE_RANK: case RankType.GRADE_LAST_RANK:
                    return new[] { o.grade, 0 };
                case RankType.GRADE_CUP_RANK:
                    return new[] { games.Sum(g => g.gameOver.finalLengthCup + g.gameOver.maxLengthCup + g.gameOver.continueKillCup + g.gameOver.accelerateSecCup + g.gameOver.smallKillBigCup), 0 };
                case RankType.FANS_DAY_RANK: case RankType.FANS_WEEK_RANK: case RankType.FANS_ALL_RANK:
                    return new[] { Fans(o.roleID).Count(l => l.time >= since), Fans(o.roleID).Count() };
                case RankType.FLOWER_DAY_RANK: case RankType.FLOWER_WEEK_RANK: case RankType.FLOWER_ALL_RANK:
                    return new[] { m_Flowers.Count(f => f.to == o.roleID && f.time >= since), m_Flowers.Count(f => f.to == o.roleID) };
                default: // no matches are held
                    return new[] { 0, 0 };
            }
        }

        // Rows startID..endID (from 0) of the players with a score, best first, then the player's own row; selfRank 0 is unranked.
        HttpResponseRanks Ranks(HttpRequestRanks r, Player p)
        {
            RankType t = (RankType)r.rankType;
            bool grade = t == RankType.GRADE_RANK || t == RankType.GRADE_LAST_RANK;
            var ranked = Players.Values.Select(o => new { o, v = RankValues(o, t) }).Where(x => grade ? x.v[0] >= 0 : x.v[0] > 0)
                .OrderByDescending(x => x.v[0]).ThenByDescending(x => x.v[1]).ThenBy(x => x.o.roleID).ToList();
            var rows = ranked.Skip(Math.Max(0, r.startID)).Take(Math.Max(0, r.endID - Math.Max(0, r.startID) + 1)).ToList();
            rows.Add(new { o = p, v = RankValues(p, t) });
            return new HttpResponseRanks
            {
                names = rows.Select(x => x.o.accountName).ToArray(), icons = rows.Select(x => "").ToArray(), roleID = rows.Select(x => x.o.roleID).ToArray(),
                sex = rows.Select(x => x.o.sex).ToArray(), param1 = rows.Select(x => x.v[0]).ToArray(), param2 = rows.Select(x => x.v[1]).ToArray(),
                selfRank = ranked.FindIndex(x => x.o == p) + 1,
            };
        }

        // The players in the area server's running public rooms, with their game so far.
        HttpResponseWitnessList WitnessList(HttpRequestWitnessList r, Player p)
        {
            List<WitnessItemInfo> list = new List<WitnessItemInfo>();
            AreaServer area = m_Area;
            lock (area)
                foreach (Player o in Players.Values)
                {
                    Room room = area.FindRoom(o.roleID);
                    if (room == null || room.Private) continue;
                    Room.Member m = room.Members[o.roleID];
                    list.Add(new WitnessItemInfo
                    {
                        roleID = o.roleID, publicInfo = PublicInfo(o), maxLengthTdy = (int)m.MaxLength, maxContinueKillTdy = m.MaxContinue,
                        maxAccelerateSecTdy = (int)m.AccelSec, witnessCount = room.Members.Values.Count(w => w.Witness && w.Follow == o.roleID),
                        gameOverTime = Now + room.SceneInitialize().timeLeft,
                    });
                }
            return new HttpResponseWitnessList { witnessList = list.ToArray() };
        }
    }
}
