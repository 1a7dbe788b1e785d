// Stand-in for the game's web server, account part: registered accounts (name, phone, SHA1 password, login key), phone codes
// made and logged in place of an SMS service, binding a guest, password, phone and auto login, and name, password, sex and age changes.
using System;
using System.Collections.Generic;
using System.Linq;
using GameMessages;
using UnityEngine;

namespace GameServer
{
    using PlatformID = GameMessages.PlatformID;

    public partial class WebHandlers
    {
        // Settings. The code has as many digits as the client's GameSettings.m_PhoneAuthDigit asks for.
        public int AccountNameCooldown = 48 * 3600, PhoneCodeDigits = 4, PhoneCodeLife = 10 * 60, BindDiamonds = 20;

        /// <summary>A registered account; its name is its player's accountName.</summary>
        public class Account { public Player player; public string openKey, phone, password, loginKey; public int nameTime; }
        class PhoneCode { public string code; public int time; }

        public readonly Dictionary<uint, Account> Accounts = new Dictionary<uint, Account>(); // by roleID
        readonly Dictionary<string, PhoneCode> m_PhoneCodes = new Dictionary<string, PhoneCode>(); // by phone:reason
        readonly System.Random m_CodeRandom = new System.Random();
        static List<SensitiveWordInfo> s_SensitiveWords;

        Account FindAccount(Func<Account, bool> match) { return Accounts.Values.FirstOrDefault(match); }

        /// <summary>The bound phone that PlayerInfo reports ("" for a guest).</summary>
        string PhoneOf(Player p) { Account a; return Accounts.TryGetValue(p.roleID, out a) ? a.phone : ""; }

        /// <summary>When the player may change its account name again (0: never changed).</summary>
        int NameTimeOf(Player p) { Account a; return Accounts.TryGetValue(p.roleID, out a) ? a.nameTime : 0; }

        // The rules of GameSettings.ValidateName, and the name must be free.
        int CheckName(string name, Player self)
        {
            if (s_SensitiveWords == null) CSVReader.LoadCSVTable(Resources.Load<TextAsset>("Tables/SensitiveWords").text, out s_SensitiveWords, 0);
            if (string.IsNullOrEmpty(name) || name.Contains(" ") || name.Length < 2 || MathUtility.CalculateStringLengthInAscii(name) > 12 ||
                s_SensitiveWords.Any(w => w.Name.Trim() != "" && name.Contains(w.Name.Trim()))) return 301;
            return Players.Values.Any(o => o != self && o.accountName == name) ? 103 : 0;
        }

        // Takes the code sent to the phone for this reason; a code is good once, until it expires.
        bool TakeCode(string phone, PhoneAuthCodeReason reason, string code)
        {
            PhoneCode c;
            string key = phone + ":" + reason;
            if (!m_PhoneCodes.TryGetValue(key, out c) || Now - c.time > PhoneCodeLife || c.code != code) return false;
            m_PhoneCodes.Remove(key);
            return true;
        }

        PlatformResponseLogin LoginOf(Account a)
        {
            return new PlatformResponseLogin { accountName = a.player.accountName, openID = a.player.openID, openKey = a.openKey, loginKey = a.loginKey, phone = a.phone };
        }

        HttpResponseBase PhoneAuthCode(PlatformRequestPhoneAuthCode r)
        {
            PhoneAuthCodeReason reason = (PhoneAuthCodeReason)r.reason;
            if (r.phone == null || r.phone.Length != 11 || !r.phone.All(char.IsDigit)) return Error<HttpResponseBase>(1, "bad phone");
            if (!Enum.IsDefined(typeof(PhoneAuthCodeReason), reason)) return Error<HttpResponseBase>(1, "bad reason");
            bool bound = FindAccount(a => a.phone == r.phone) != null;
            if (reason == PhoneAuthCodeReason.Register && bound) return Error<HttpResponseBase>(103, "phone bound");
            if (reason != PhoneAuthCodeReason.Register && !bound) return Error<HttpResponseBase>(102, "no account");
            string code = "";
            for (int i = 0; i < PhoneCodeDigits; i++) code += m_CodeRandom.Next(10);
            m_PhoneCodes[r.phone + ":" + reason] = new PhoneCode { code = code, time = Now };
            lock (WebServer.Log) WebServer.Log.WriteLine("SMS to " + r.phone + ": code " + code + " (" + reason + ")");
            return new HttpResponseBase();
        }

        // A guest becomes a registered account and keeps its player.
        PlatformResponseLogin Bind(PlatformRequestBind r)
        {
            Player p;
            string guest = (PlatformID)r.pfID + ":" + r.openID;
            if ((PlatformID)r.pfID != PlatformID.Tourist || !m_Accounts.TryGetValue(guest, out p)) return Error<PlatformResponseLogin>(102, "no guest " + r.openID);
            if (FindAccount(a => a.phone == r.phone) != null) return Error<PlatformResponseLogin>(103, "phone bound");
            if (!TakeCode(r.phone, PhoneAuthCodeReason.Register, r.phoneAuthCode)) return Error<PlatformResponseLogin>(104, "bad code");
            if (string.IsNullOrEmpty(r.password)) return Error<PlatformResponseLogin>(1, "no password");
            Account acc = new Account { player = p, openKey = Guid.NewGuid().ToString("N"), phone = r.phone, password = r.password, loginKey = Guid.NewGuid().ToString("N") };
            m_Accounts.Remove(guest);
            p.pfID = PlatformID.Official;
            p.openID = "official" + p.roleID;
            m_Accounts[p.pfID + ":" + p.openID] = p;
            p.diamonds += BindDiamonds;
            Accounts[p.roleID] = acc;
            return LoginOf(acc);
        }

        PlatformResponseLogin PasswordLogin(PlatformRequestPasswordLogin r)
        {
            Account a = FindAccount(o => o.player.accountName == r.accountName);
            if (a == null) return Error<PlatformResponseLogin>(102, "no account " + r.accountName);
            if (a.password != r.password) return Error<PlatformResponseLogin>(101, "wrong password");
            return LoginOf(a);
        }

        PlatformResponseLogin AutoLogin(PlatformRequestAutoLogin r)
        {
            Account a = FindAccount(o => o.player.accountName == r.accountName);
            if (a == null) return Error<PlatformResponseLogin>(102, "no account " + r.accountName);
            if (a.loginKey != r.loginKey) return Error<PlatformResponseLogin>(101, "old login key"); // the key stands for the password
            return LoginOf(a);
        }

        // Phone and code log in and set a new password; the saved login keys of the account are void then.
        PlatformResponseLogin PhoneLogin(PlatformRequestPhoneLogin r)
        {
            Account a = FindAccount(o => o.phone == r.phone);
            if (a == null) return Error<PlatformResponseLogin>(102, "no account for " + r.phone);
            if (!TakeCode(r.phone, PhoneAuthCodeReason.Login, r.phoneAuthCode)) return Error<PlatformResponseLogin>(104, "bad code");
            if (string.IsNullOrEmpty(r.newPassword)) return Error<PlatformResponseLogin>(1, "no password");
            a.password = r.newPassword;
            a.loginKey = Guid.NewGuid().ToString("N");
            return LoginOf(a);
        }

        PlatformResponseResetPassword ResetPassword(PlatformRequestResetPassword r)
        {
            Account a = FindAccount(o => o.phone == r.phone);
            if (a == null) return Error<PlatformResponseResetPassword>(102, "no account for " + r.phone);
            if (!TakeCode(r.phone, PhoneAuthCodeReason.ChangePassword, r.phoneAuthCode)) return Error<PlatformResponseResetPassword>(104, "bad code");
            if (string.IsNullOrEmpty(r.newPassword)) return Error<PlatformResponseResetPassword>(1, "no password");
            a.password = r.newPassword;
            a.loginKey = Guid.NewGuid().ToString("N");
            return new PlatformResponseResetPassword { accountName = a.player.accountName, loginKey = a.loginKey };
        }

        // The first change needs no password; each change starts the cooldown.
        HttpResponseResetAccountName ResetAccountName(HttpRequestResetAccountName r, Player p)
        {
            Account a;
            if (!Accounts.TryGetValue(p.roleID, out a)) return Error<HttpResponseResetAccountName>(102, "guest");
            if (Now < a.nameTime) return Error<HttpResponseResetAccountName>(302, "cooldown");
            if (a.nameTime != 0 && a.password != r.password) return Error<HttpResponseResetAccountName>(101, "wrong password");
            int err = CheckName(r.newAccountName, p);
            if (err != 0) return Error<HttpResponseResetAccountName>(err, "bad name " + r.newAccountName);
            p.accountName = r.newAccountName;
            a.nameTime = Now + AccountNameCooldown;
            return new HttpResponseResetAccountName { newAccountName = p.accountName, changeAccountNameTimeStamp = a.nameTime };
        }

        HttpResponseResetSexAge ResetSexAge(HttpRequestResetSexAge r, Player p)
        {
            if (r.sex < 0 || r.sex > 1 || r.age < 0 || r.age > 150) return Error<HttpResponseResetSexAge>(1, "bad sex or age");
            p.sex = r.sex;
            p.age = r.age;
            return new HttpResponseResetSexAge { sex = p.sex, age = p.age };
        }
    }
}
