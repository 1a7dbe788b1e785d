// Stand-in for the game's web server logic: the players it holds in memory, and one method per HTTP request.
// A method (TRequest, Player) answers a request of a logged-in player (roleID and authKey checked); (TRequest) answers anyone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using GameMessages;

namespace GameServer
{
    using PlatformID = GameMessages.PlatformID;
    using SkinInfo = GameMessages.SkinInfo;

    public class Player
    {
        public uint roleID;
        public PlatformID pfID;
        public string openID;
        public string authKey;
        public string accountName;
        public string ip = "";
        public string area = "";
        public string deviceInfo = "";
        public int sex, age, grade = -1;
        public int level = 1, exp;
        public int gold, diamonds;
        public List<SkinInfo> skins = new List<SkinInfo>();
        public int currentSkin;
        public int createTime, lastLoginTime, lastSeen;
        public int newFans, newFlowers; // told once through ModuleStatus
        public readonly Dictionary<string, string> storage = new Dictionary<string, string>();
        public readonly List<string> events = new List<string>();

        public int NextExp { get { return level * 100; } }
    }

    public partial class WebHandlers
    {
        public const uint FirstRoleID = 100001; // ids up to 100000 are NPCs to the client
        public const int NewGold = 1000, NewDiamonds = 100, DefaultSkin = 1;

        public readonly Dictionary<uint, Player> Players = new Dictionary<uint, Player>();
        readonly Dictionary<string, Player> m_Accounts = new Dictionary<string, Player>(); // by pfID:openID
        readonly string m_Secret = Guid.NewGuid().ToString("N");
        string m_IP; // of the request being answered

        static int Now { get { return UtcTimeStamp.LocalNow(); } }

        static T Error<T>(int code, string msg) where T : HttpResponseBase, new() { return new T { errorCode = code, errorMsg = msg }; }

        internal HttpResponseBase Call(MethodInfo m, object req, string ip)
        {
            m_IP = ip;
            if (m.GetParameters().Length == 1) return (HttpResponseBase)m.Invoke(this, new[] { req });
            Player p;
            uint roleID = (uint)req.GetType().GetField("roleID").GetValue(req);
            if (!Players.TryGetValue(roleID, out p) || p.authKey != (string)req.GetType().GetField("authKey").GetValue(req))
                return Error<HttpResponseBase>(2, "not logged in");
            p.lastSeen = Now;
            return (HttpResponseBase)m.Invoke(this, new[] { req, p });
        }

        internal string Describe(object req)
        {
            FieldInfo f = req.GetType().GetField("roleID");
            return f != null ? " role=" + f.GetValue(req) : "";
        }

        string Sign(Player p, int time)
        {
            return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(p.roleID + ":" + time + ":" + m_Secret))).ToLowerInvariant();
        }

        Player CreatePlayer(PlatformID pfID, string openID)
        {
            Player p = new Player { roleID = FirstRoleID + (uint)Players.Count, pfID = pfID, openID = openID, createTime = Now };
            p.accountName = "游客" + p.roleID;
            p.gold = NewGold;
            p.diamonds = NewDiamonds;
            p.skins.Add(new SkinInfo { skinID = DefaultSkin, expiredTimeStamp = -1 });
            p.currentSkin = DefaultSkin;
            Players[p.roleID] = p;
            m_Accounts[pfID + ":" + openID] = p;
            return p;
        }

        // A guest logs in by device id and is made on the first login; other platforms need an existing account.
        HttpResponseLogin Login(HttpRequestLogin r)
        {
            Player p;
            if (string.IsNullOrEmpty(r.openID)) return Error<HttpResponseLogin>(1, "no openID");
            if (!m_Accounts.TryGetValue((PlatformID)r.pfID + ":" + r.openID, out p))
            {
                if ((PlatformID)r.pfID != PlatformID.Tourist) return Error<HttpResponseLogin>(102, "no account");
                p = CreatePlayer(PlatformID.Tourist, r.openID);
            }
            // A sign handed out at the last login, sent back with its time, proves that earlier login.
            bool resumed = r.sign != "" && r.lastLoginTimeStamp == p.lastLoginTime && r.sign == Sign(p, p.lastLoginTime);
            p.authKey = Guid.NewGuid().ToString("N");
            p.ip = m_IP;
            p.lastLoginTime = p.lastSeen = Now;
            p.events.Add(Now + " login" + (resumed ? " resumed" : ""));
            return new HttpResponseLogin
            {
                authKey = p.authKey, accountName = p.accountName, roleID = p.roleID, serverTimeStamp = Now,
                lastLoginTimeStamp = p.lastLoginTime, sign = Sign(p, p.lastLoginTime), changeAccountNameTimeStamp = NameTimeOf(p),
            };
        }

        PlayerPublicInfo PublicInfo(Player p)
        {
            return new PlayerPublicInfo
            {
                accountName = p.accountName, ip = p.ip, iconURL = "", sex = p.sex, age = p.age, grade = p.grade, area = p.area,
                vipInfo = new BlueVipInfo { pfID = (int)p.pfID },
                levelInfo = new LevelInfo { level = p.level, curExp = p.exp, nextExp = p.NextExp },
            };
        }

        HttpResponsePlayerInfo PlayerInfo(HttpRequestPlayerInfo r, Player self)
        {
            Player p;
            if (!Players.TryGetValue(r.requestRoleID, out p)) return Error<HttpResponsePlayerInfo>(102, "no player " + r.requestRoleID);
            int today = (Now + 8 * 3600) / 86400 * 86400 - 8 * 3600; // days turn at midnight, Beijing time
            return AddRelationCounts(new HttpResponsePlayerInfo
            {
                publicInfo = PublicInfo(p), phone = PhoneOf(p), gold = p.gold, diamonds = p.diamonds,
                serverOverDayTimeStamp = today + 86400,
                skinsOwned = p.skins.ToArray(), currentSkin = p.skins.FirstOrDefault(s => s.skinID == p.currentSkin) ?? new SkinInfo(),
                skinsOwnedPiece = Pieces(p),
            }, p.roleID);
        }

        // The GAME_UNLOCK_LEVEL setting puts every screen's unlock level at that level (1 opens them all to a new player).
        static int Unlock(int level) { int l; return int.TryParse(Environment.GetEnvironmentVariable("GAME_UNLOCK_LEVEL"), out l) ? l : level; }

        HttpResponseSettings Settings(HttpRequestSettings r, Player p)
        {
            return new HttpResponseSettings
            {
                showDebugInfo = false, flowerCostCoin = 10, flowerContinueInterval = 3, wordsCostCoin = 10,
                enableSharing = false, enableExchange = true, enableInGameReport = true, voiceChatCostCoin = 10,
                redPointAccountGradeLimit = 1, gradeUnlockLevel = Unlock(3), witnessUnlockLevel = Unlock(2), inviteUnlockLevel = Unlock(2),
                matchUnlockLevel = Unlock(5), carnivalUnlockLevel = Unlock(3), noCrashReportSecsLimit = 60, queryWitnessInterval = 10,
                areaIPs = new[] { m_Area.AreaIP(null) }, // the area server (WebGame.cs)
                shareInfo = new ShareInfo { shareURL = "", iconURL = "", shareTitle = "", shareDesc = "" },
            };
        }

        HttpResponseBase UploadClientAndDeviceInfo(HttpRequestUploadClientAndDeviceInfo r, Player p)
        {
            p.deviceInfo = r.deviceInfo ?? "";
            return new HttpResponseBase();
        }

        HttpResponseBase SaveIpAndArea(HttpRequestSaveIpAndArea r, Player p)
        {
            p.ip = r.IP ?? "";
            p.area = r.area ?? "";
            return new HttpResponseBase();
        }

        HttpResponseBase ReportEvent(HttpRequestReportEvent r, Player p)
        {
            p.events.Add(Now + " " + (Event)r.eventID + " " + r.param1 + " " + r.param2);
            return new HttpResponseBase();
        }

        HttpResponseGetStorage GetStorage(HttpRequestGetStorage r, Player p)
        {
            string v;
            return new HttpResponseGetStorage { values = (r.fields ?? new string[0]).Select(f => p.storage.TryGetValue(f ?? "", out v) ? v : "").ToArray() };
        }

        HttpResponseBase SetStorage(HttpRequestSetStorage r, Player p)
        {
            if (string.IsNullOrEmpty(r.field)) return Error<HttpResponseBase>(1, "no field");
            p.storage[r.field] = r.value ?? "";
            return new HttpResponseBase();
        }

        HttpResponseBase Heartbeat(HttpRequestHeartbeat r, Player p)
        {
            return new HttpResponseBase();
        }

        HttpResponseNotice Notice(HttpRequestNotice r, Player p)
        {
            int online = Players.Values.Count(o => Now - o.lastSeen < 60);
            return new HttpResponseNotice
            {
                notice = string.Format("欢迎你, {0} (Lv {1})! 当前在线 {2} 人, 共 {3} 位玩家。", p.accountName, p.level, online, Players.Count),
                contact1 = "QQ群 10001", contact2 = "客服邮箱 service@127.0.0.1",
            };
        }

        // Tells each news once: new fans (1) and new flowers (2).
        HttpResponseModuleStatus ModuleStatus(HttpRequestModuleStatus r, Player p)
        {
            List<int> module = new List<int>(), status = new List<int>();
            if (p.newFans > 0) { module.Add(1); status.Add(p.newFans); }
            if (p.newFlowers > 0) { module.Add(2); status.Add(p.newFlowers); }
            p.newFans = p.newFlowers = 0;
            // Boxes waiting to be opened by type (WebStore.cs), and the rebate (WebLobby.cs).
            foreach (KeyValuePair<int, BoxType> b in new[] { new KeyValuePair<int, BoxType>(3, BoxType.Level), new KeyValuePair<int, BoxType>(7, BoxType.Special) })
                if (DueBox(p, b.Value) != 0) { module.Add(b.Key); status.Add(DueBox(p, b.Value)); }
            if (RebateDue(p)) { module.Add(9); status.Add(1); }
            return new HttpResponseModuleStatus { module = module.ToArray(), status = status.ToArray() };
        }

        // No graded match has ended since the last summary.
        HttpResponseGradeSummary GradeSummary(HttpRequestGradeSummary r, Player p)
        {
            return new HttpResponseGradeSummary { isValid = 0, lastGrade = p.grade, newGrade = p.grade, nextSummaryTimeStamp = WeekStart + 7 * 86400 };
        }
    }
}
