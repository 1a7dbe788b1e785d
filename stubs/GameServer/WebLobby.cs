// Stand-in for the game's web server, lobby part: the match (dates, ranks, awards), the carnival wheel and its win lists, prize
// addresses, share counts and exchange codes, the update rebate, mail, feedback and QQ invites.
using System;
using System.Collections.Generic;
using System.Linq;
using GameMessages;

namespace GameServer
{
    using SkinInfo = GameMessages.SkinInfo;

    public partial class WebHandlers
    {
        // Settings. The match and the wheel start on the day the server starts (Beijing time).
        public int MatchPreDays = 6, MatchOpenHour = 0, MatchCloseHour = 24, MatchFinalists = 20, MatchRankLimit = 100, MatchBox = 7;
        public int WheelDays = 30, WheelSpinsPerDay = 3;
        public int ShareRewardDiamonds = 10, ShareRewardsPerDay = 5;
        public int RebateDiamondsPerSkin = 20, RebateGoldPerSkin = 200;
        public int InviteAwardNeed = 3, InviteBox = 2;
        /// <summary>The valid exchange codes and what each gives (DropItem ids); each gives it once to a player.</summary>
        public readonly Dictionary<string, ExchangeRewardInfo[]> ExchangeCodes = new Dictionary<string, ExchangeRewardInfo[]>
        {
            { "GUIDE1", new[] { new ExchangeRewardInfo { itemID = 1, itemCount = 200 } } },
            { "GUIDE2", new[] { new ExchangeRewardInfo { itemID = 1, itemCount = 300 }, new ExchangeRewardInfo { itemID = 2, itemCount = 10 } } },
            { "WELCOME", new[] { new ExchangeRewardInfo { itemID = 2, itemCount = 50 }, new ExchangeRewardInfo { itemID = 8, itemCount = 2 } } },
        };

        /// <summary>A player's lobby state.</summary>
        class LobbyState
        {
            public int spinDay, spinsToday, extraSpins; // free spins used on spinDay; spins won or given
            public HttpResponseRewardAddress address;
            public readonly HashSet<string> codes = new HashSet<string>();
            public int shareDay, shareToday, shareAll;
            public bool rebated, matchBox, finalBox, inviteBox;
            public int qqInvites; // counted by the QQ game hall, which a desktop build has not
            public int matchTold = -1;
            public readonly List<MailInfo> mails = new List<MailInfo>();
        }

        readonly Dictionary<uint, LobbyState> m_Lobby = new Dictionary<uint, LobbyState>();
        readonly List<LotteryItem> m_Lottery = Table<LotteryItem, List<LotteryItem>>("Lottery");
        readonly List<WheelRewardInfo> m_Wins = new List<WheelRewardInfo>();
        readonly HashSet<uint> m_ShareClaimed = new HashSet<uint>(); // newcomers whose share reward was paid
        readonly int m_LobbyStart = Today;
        uint m_NextMail = 1;

        LobbyState LobbyOf(Player p)
        {
            LobbyState l;
            if (!m_Lobby.TryGetValue(p.roleID, out l)) m_Lobby[p.roleID] = l = new LobbyState();
            return l;
        }

        // Gives a DropItem: coins, diamonds, a skin for ever (universal pieces when owned for ever), pieces, or wheel spins.
        // A Special prize is a thing sent by post.
        void Grant(Player p, int itemID, int count)
        {
            DropItem d = m_DropTable.Get(itemID);
            Dictionary<int, int> pieces = AssetsOf(p).pieces;
            SkinInfo s = Owned(p, d.TypeId);
            switch (d.Type)
            {
                case DropItemType.Gold: p.gold += count; break;
                case DropItemType.Diamond: p.diamonds += count; break;
                case DropItemType.Skin: if (s != null && s.expiredTimeStamp < 0) pieces[0] += count; else AddSkin(p, d.TypeId, -1); break;
                case DropItemType.SkinPiece: pieces[d.TypeId] = pieces.GetValueOrDefault(d.TypeId) + count; break;
                case DropItemType.UniversalDebris: pieces[0] += count; break;
                case DropItemType.Raffle: LobbyOf(p).extraSpins += count; break;
            }
        }

        void Mail(Player p, string title, string content)
        {
            LobbyOf(p).mails.Add(new MailInfo { mailID = m_NextMail++, title = title, sender = "系统", time = Now, content = content, enclosures = new MailEnclosureInfo[0] });
        }

        // ---- Match: a qualifier of MatchPreDays days, then the final day, open daily from MatchOpenHour to MatchCloseHour.

        HttpResponseMatchInfo MatchInfo(HttpRequestMatchInfo r, Player p)
        {
            int finalDay = m_LobbyStart + MatchPreDays * 86400;
            return new HttpResponseMatchInfo
            {
                preStartDate = m_LobbyStart + MatchOpenHour * 3600, preEndDate = finalDay, finalDate = finalDay + MatchCloseHour * 3600 - 1,
                openHour = Today + MatchOpenHour * 3600, closeHour = Today + MatchCloseHour * 3600 - 1,
            };
        }

        // The beans of the player's paid-out match games. Game results carry no time, so today's figures are the whole match's.
        int MatchBeans(uint roleID)
        {
            List<AreaServer.Result> games;
            return m_Games.TryGetValue(roleID, out games) ? games.Where(g => g.playMode == (int)GamePlayMode.MATCH).Sum(g => g.beans) : 0;
        }

        List<Player> MatchRanked()
        {
            return Players.Values.Where(o => MatchBeans(o.roleID) > 0).OrderByDescending(o => MatchBeans(o.roleID)).ThenBy(o => o.roleID).Take(MatchRankLimit).ToList();
        }

        int MatchRank(Player p) { return MatchRanked().IndexOf(p) + 1; }
        bool Finalist(Player p) { int k = MatchRank(p); return k > 0 && k <= MatchFinalists; }

        HttpResponseMatchRankInfo MatchRankInfo(HttpRequestMatchRankInfo r, Player p)
        {
            int beans = MatchBeans(p.roleID), rank = MatchRank(p);
            return new HttpResponseMatchRankInfo
            {
                beansToday = beans, rankToday = rank, beansTotal = beans, rankTotal = rank, maxRank = MatchRankLimit, maxRankToday = MatchRankLimit,
                topRanks = MatchRanked().Take(10).Select(o => new MatchTopRankInfo { roleID = o.roleID, accountName = o.accountName, iconURL = "" }).ToArray(),
            };
        }

        // The status after the qualifier (in the final or not) and after the final; each is told once, with the coins it pays.
        HttpResponseMatchSummary MatchSummary(HttpRequestMatchSummary r, Player p)
        {
            HttpResponseMatchInfo info = MatchInfo(null, p);
            int beans = MatchBeans(p.roleID);
            MatchSummaryStatus status = Now < info.preEndDate ? MatchSummaryStatus.None : Now > info.finalDate ? MatchSummaryStatus.End
                : Finalist(p) ? MatchSummaryStatus.EnterFinal : MatchSummaryStatus.FailFinal;
            LobbyState l = LobbyOf(p);
            bool show = status != MatchSummaryStatus.None && l.matchTold != (int)status;
            int coins = show ? beans / 10 : 0;
            l.matchTold = (int)status;
            p.gold += coins;
            return new HttpResponseMatchSummary { statusShow = show, status = (int)status, coinsReward = coins, totalBeans = beans };
        }

        static MatchAwardItemInfo Award(string ranks, params int[] items)
        {
            return new MatchAwardItemInfo { numStr = ranks, itemIds = items.Where((v, i) => i % 2 == 0).ToArray(), itemNums = items.Where((v, i) => i % 2 == 1).ToArray() };
        }

        static readonly int[] s_AwardRows = { 1, 2, 3, 10, 20 }; // last rank of each award row
        static readonly MatchAwardItemInfo[] s_Awards = { Award("1", 1, 500, 2, 50), Award("2", 1, 400, 2, 30), Award("3", 1, 300, 2, 20), Award("4-10", 1, 200, 2, 10), Award("11-20", 1, 200) };

        // The award row of the player's rank once the stage is over; the match box comes with it and the row shows until it is opened.
        int AwardRow(Player p, bool over, ref bool given, BoxType type)
        {
            int k = MatchRank(p), row = Array.FindIndex(s_AwardRows, last => k > 0 && k <= last);
            if (!over || row < 0) return -1;
            if (!given) { given = true; GiveBox(p, MatchBox, type); }
            return DueBox(p, type) != 0 ? row : -1;
        }

        HttpResponseMatchAwardInfo MatchAwardInfo(HttpRequestMatchAwardInfo r, Player p)
        {
            HttpResponseMatchInfo info = MatchInfo(null, p);
            LobbyState l = LobbyOf(p);
            return new HttpResponseMatchAwardInfo
            {
                awardInfos = s_Awards, myRankIndex = AwardRow(p, Now >= info.preEndDate, ref l.matchBox, BoxType.Match), boxId = MatchBox,
                finalsAwardInfos = s_Awards, finalsMyRankIndex = Finalist(p) ? AwardRow(p, Now > info.finalDate, ref l.finalBox, BoxType.FINALMatch) : -1, finalsBoxId = MatchBox,
            };
        }

        // ---- The carnival wheel: WheelSpinsPerDay free spins a day plus the spins won or given, for WheelDays days.

        int SpinsLeft(LobbyState l)
        {
            if (l.spinDay != Today) { l.spinDay = Today; l.spinsToday = 0; }
            return Math.Max(0, WheelSpinsPerDay - l.spinsToday) + l.extraSpins;
        }

        HttpResponseWheelInfo WheelInfo(HttpRequestWheelInfo r, Player p)
        {
            return new HttpResponseWheelInfo { remainTimes = SpinsLeft(LobbyOf(p)), startTime = m_LobbyStart, endTime = m_LobbyStart + WheelDays * 86400 - 1 };
        }

        // The prize is one of the Lottery table's slots, drawn evenly; a thing goes to the win lists only, the rest also to the assets.
        HttpResponseWheelClick WheelClick(HttpRequestWheelClick r, Player p)
        {
            LobbyState l = LobbyOf(p);
            HttpResponseWheelInfo info = WheelInfo(null, p);
            if (Now < info.startTime || Now > info.endTime) return Error<HttpResponseWheelClick>(1, "the wheel is closed");
            if (info.remainTimes <= 0) return Error<HttpResponseWheelClick>(1, "no spins left");
            if (l.spinsToday < WheelSpinsPerDay) l.spinsToday++; else l.extraSpins--;
            int grid = m_Dice.Next(m_Lottery.Count);
            LotteryItem prize = m_Lottery[grid];
            bool thing = prize.Entity == 1;
            if (thing) Mail(p, "转盘大奖", "恭喜获得实物大奖, 将寄往你填写的收货地址。");
            else Grant(p, prize.ItemID, prize.ItemCount);
            m_Wins.Add(new WheelRewardInfo { roleID = p.roleID, roleName = p.accountName, itemID = prize.ItemID, itemCount = prize.ItemCount, time = Now, isSuperReward = thing });
            return new HttpResponseWheelClick { gridID = grid, itemID = prize.ItemID, itemCount = prize.ItemCount, remainTimes = SpinsLeft(l) };
        }

        // The last 100 wins, and every thing won.
        HttpResponseWheelFlushRewardPublic WheelFlushRewardPublic(HttpRequestWheelFlushRewardPublic r, Player p)
        {
            return new HttpResponseWheelFlushRewardPublic { rewardList = m_Wins.Where((w, i) => w.isSuperReward || i >= m_Wins.Count - 100).ToArray() };
        }

        HttpResponseWheelFlushRewardMy WheelFlushRewardMy(HttpRequestWheelFlushRewardMy r, Player p)
        {
            return new HttpResponseWheelFlushRewardMy { rewardList = m_Wins.Where(w => w.roleID == p.roleID).ToArray() };
        }

        HttpResponseRewardAddress RewardAddress(HttpRequestRewardAddress r, Player p)
        {
            return LobbyOf(p).address ?? new HttpResponseRewardAddress();
        }

        HttpResponseBase ChangeRewardAddress(HttpRequestChangeRewardAddress r, Player p)
        {
            if (string.IsNullOrEmpty(r.name) || string.IsNullOrEmpty(r.phone) || string.IsNullOrEmpty(r.address)) return Error<HttpResponseBase>(1, "address incomplete");
            LobbyOf(p).address = new HttpResponseRewardAddress { name = r.name, phone = r.phone, address = r.address, postcode = r.postcode ?? "", qq = r.qq ?? "" };
            return new HttpResponseBase();
        }

        // ---- Share: ShareRewardDiamonds for each newcomer brought in, at most ShareRewardsPerDay a day.

        HttpResponseShareInfo Share(HttpRequestShareInfo r, Player p)
        {
            LobbyState l = LobbyOf(p);
            if (l.shareDay != Today) { l.shareDay = Today; l.shareToday = 0; }
            return new HttpResponseShareInfo { todayGetShareReward = l.shareToday, allCanGetShareReward = ShareRewardsPerDay, allGetShareReward = l.shareAll, newDiamonds = p.diamonds };
        }

        // The reward for a newcomer (an account made after the player's, by name and bound phone) that the share did not pay.
        HttpResponseReGetShareReward ReGetShareReward(HttpRequestReGetShareReward r, Player p)
        {
            LobbyState l = LobbyOf(p);
            Player o = Players.Values.FirstOrDefault(x => x.accountName == (r.otherAccount ?? "").Trim());
            if (o == null) return Error<HttpResponseReGetShareReward>(102, "no account " + r.otherAccount);
            if (o == p || o.createTime < p.createTime || PhoneOf(o) != (r.otherPhone ?? "").Trim()) return Error<HttpResponseReGetShareReward>(1, "not a newcomer of this share");
            if (Share(null, p).todayGetShareReward >= ShareRewardsPerDay) return Error<HttpResponseReGetShareReward>(1, "no more share rewards today");
            if (!m_ShareClaimed.Add(o.roleID)) return Error<HttpResponseReGetShareReward>(1, "already rewarded");
            l.shareToday++;
            l.shareAll++;
            p.diamonds += ShareRewardDiamonds;
            return new HttpResponseReGetShareReward();
        }

        HttpResponseExchangeRewards ExchangeRewards(HttpRequestExchangeRewards r, Player p)
        {
            string code = (r.exchangeCode ?? "").Trim().ToUpperInvariant();
            ExchangeRewardInfo[] rewards;
            if (!ExchangeCodes.TryGetValue(code, out rewards)) return Error<HttpResponseExchangeRewards>(501, "invalid code " + code);
            if (!LobbyOf(p).codes.Add(code)) return Error<HttpResponseExchangeRewards>(502, "code used " + code);
            foreach (ExchangeRewardInfo i in rewards) Grant(p, i.itemID, i.itemCount);
            return new HttpResponseExchangeRewards { rewards = rewards };
        }

        // ---- Update rebate: for each paid skin owned, diamonds (skins sold for diamonds) or coins (for coins), once.

        HttpResponseUpdateRebateInfo GetUpdateRebateInfo(HttpRequestGetUpdateRebateInfo r, Player p)
        {
            bool rebated = LobbyOf(p).rebated;
            Func<Func<StoreItem, bool>, int> skins = paid => rebated ? 0 : p.skins.Count(s => Live(s) && m_StoreTable.Any(i => i.skinID == s.skinID && paid(i)));
            int diamondSkins = skins(i => i.costDiamond > 0), goldSkins = skins(i => i.costCoin > 0 && i.costDiamond == 0);
            return new HttpResponseUpdateRebateInfo
            {
                diamondsSkinNum = diamondSkins, rebateDiamondsNum = diamondSkins * RebateDiamondsPerSkin, goldSkinNum = goldSkins, rebateGoldNum = goldSkins * RebateGoldPerSkin,
            };
        }

        /// <summary>Whether a rebate waits for the player (ModuleStatus tells it as module 9).</summary>
        public bool RebateDue(Player p)
        {
            HttpResponseUpdateRebateInfo i = GetUpdateRebateInfo(null, p);
            return i.rebateDiamondsNum + i.rebateGoldNum > 0;
        }

        HttpResponseBase ReceiveUpdateRebate(HttpRequestReceiveUpdateRebate r, Player p)
        {
            HttpResponseUpdateRebateInfo i = GetUpdateRebateInfo(null, p);
            if (i.rebateDiamondsNum + i.rebateGoldNum == 0) return Error<HttpResponseBase>(1, "no rebate");
            p.diamonds += i.rebateDiamondsNum;
            p.gold += i.rebateGoldNum;
            LobbyOf(p).rebated = true;
            return new HttpResponseBase();
        }

        // ---- Mail

        HttpResponseMailList MailList(HttpRequestMailList r, Player p)
        {
            return new HttpResponseMailList { mailList = LobbyOf(p).mails.ToArray() };
        }

        MailInfo FindMail(Player p, uint id) { return LobbyOf(p).mails.Find(m => m.mailID == id); }

        HttpResponseBase ReadMail(HttpRequestReadMail r, Player p)
        {
            MailInfo m = FindMail(p, r.mailID);
            if (m == null) return Error<HttpResponseBase>(1, "no mail " + r.mailID);
            m.read = true;
            return new HttpResponseBase();
        }

        // The enclosures go to the player once.
        HttpResponseBase CollectMail(HttpRequestCollectMail r, Player p)
        {
            MailInfo m = FindMail(p, r.mailID);
            if (m == null) return Error<HttpResponseBase>(1, "no mail " + r.mailID);
            foreach (MailEnclosureInfo e in m.enclosures) Grant(p, e.itemID, e.itemCount);
            m.enclosures = new MailEnclosureInfo[0];
            m.read = true;
            return new HttpResponseBase();
        }

        HttpResponseBase DeleteMail(HttpRequestDeleteMail r, Player p)
        {
            return LobbyOf(p).mails.RemoveAll(m => m.mailID == r.mailID) > 0 ? new HttpResponseBase() : Error<HttpResponseBase>(1, "no mail " + r.mailID);
        }

        // ---- Feedback and invites

        HttpResponseBase SubmitAdvice(HttpRequestSubmitAdvice r, Player p)
        {
            string advice = (r.advice ?? "").Trim();
            if (advice == "") return Error<HttpResponseBase>(1, "empty advice");
            lock (WebServer.Log) WebServer.Log.WriteLine("advice from " + p.roleID + " (" + p.accountName + "): " + advice);
            return new HttpResponseBase();
        }

        // Friends invited through the QQ game hall; the invite box comes at InviteAwardNeed (awardType 1 while it waits, 2 once opened).
        HttpInviteQQFriendInfo GetInviteQQFriendInfo(HttpGetInviteQQFriendInfo r, Player p)
        {
            LobbyState l = LobbyOf(p);
            if (!l.inviteBox && l.qqInvites >= InviteAwardNeed) { l.inviteBox = true; GiveBox(p, InviteBox, BoxType.Invite); }
            return new HttpInviteQQFriendInfo
            {
                awardTxt = m_BoxTable.Get(InviteBox).Name, boxId = InviteBox, inviteNum = l.qqInvites,
                awardType = !l.inviteBox ? 0 : DueBox(p, BoxType.Invite) != 0 ? 1 : 2,
            };
        }
    }
}
