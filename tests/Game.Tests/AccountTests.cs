using System;
using System.IO;
using System.Text.RegularExpressions;
using GameMessages;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using PlatformID = GameMessages.PlatformID;

/// <summary>
/// Accounts through src's LocalPlayerDatabase against the stand-in web server started in this process: binding a guest,
/// password, phone and auto login, name and password changes, and the refusals with the Error table's messages.
/// </summary>
public class AccountTests : ServerTest
{
    const string Phone = "13800138000";
    UITipsBox m_Tips;
    TextWriter m_Log = WebServer.Log;
    StringWriter m_Sms = new StringWriter();

    public AccountTests()
    {
        WebServer.Log = m_Sms; // the codes the server texts show in its log
        AddGameHttpManager();
        // A lobby, where a refusal shows as a tip, and the settings with the tables they load.
        GameObject lobby = new GameObject("Lobby");
        lobby.AddComponent<UITweenManager>();
        m_Tips = new GameObject("Tips").AddComponent<UITipsBox>();
        m_Tips.m_TipsItemTemplate = new GameObject("Item").AddComponent<Text>().gameObject;
        m_Tips.m_MaxCount = int.MaxValue; // each tip stays, for counting
        lobby.AddComponent<UILobby>().m_TipsBox = m_Tips;
        GameSettings.Inst = null;
        GameObject settings = new GameObject("GameSettings");
        settings.SetActive(false);
        settings.AddComponent<GameSettings>().m_LocalizationTable = new DynamicTextAsset { name = "Localization" };
        settings.SetActive(true);
        CSVReader.LoadCSVTable(Resources.Load<TextAsset>("Tables/Error").text, out LocalResources.ErrorTable, 0);
        CSVReader.LoadCSVTable(Resources.Load<TextAsset>("Tables/SensitiveWords").text, out LocalResources.SensitiveWordTable, 0);
        LocalPlayerDatabase.HistoryAccounts.Clear();
        LocalPlayerDatabase.PlatformLoginInfo = null;
        Call(ok => LocalPlayerDatabase.TouristLogin(ok));
    }

    public override void Dispose()
    {
        WebServer.Log = m_Log;
        base.Dispose();
    }

    string LastTip() { return m_Tips.transform.GetChild(m_Tips.transform.childCount - 1).GetComponent<Text>().text; }

    // Runs frames until the call is refused with a tip; the tip shows the Error table's message.
    void Refused(int error, Action call)
    {
        int tips = m_Tips.transform.childCount;
        call();
        RunUntil(() => m_Tips.transform.childCount > tips);
        Assert.Equal(string.Format(Localization.MsgBoxHttpError, LocalResources.ErrorTable.Get(error).Error), LastTip());
    }

    // Asks for a code and reads it from the server's log, as the phone would get it.
    string Code(PhoneAuthCodeReason reason)
    {
        Call(ok => LocalPlayerDatabase.PlatformPhoneAuthCode(Phone, reason, ok));
        Match m = Regex.Match(m_Sms.ToString(), "SMS to " + Phone + ": code (\\d+) \\(" + reason + "\\)", RegexOptions.RightToLeft);
        Assert.True(m.Success);
        Assert.Equal(GameSettings.Inst.m_PhoneAuthDigit, m.Groups[1].Value.Length);
        return m.Groups[1].Value;
    }

    uint Bind(string password)
    {
        uint guest = LocalPlayerDatabase.LoginInfo.roleID;
        string code = Code(PhoneAuthCodeReason.Register);
        Call(ok => LocalPlayerDatabase.PlatformBind(VirtualUniqueDeviceID.ID, Phone, code, password, PlatformID.Tourist, ok));
        Assert.Equal(guest, LocalPlayerDatabase.LoginInfo.roleID);
        return guest;
    }

    void PasswordLogin(string name, string password) { Call(ok => LocalPlayerDatabase.PlatformPasswordLogin(name, password, ok)); }

    [Fact]
    public void AGuestBindsAPhoneAndItsPasswordLogsIn()
    {
        uint guest = LocalPlayerDatabase.LoginInfo.roleID;
        int diamonds = m_Web.Handlers.Players[guest].diamonds;
        Assert.Equal(PlatformID.Tourist, LocalPlayerDatabase.LoginPlatformID);

        // A wrong code is refused; the one texted binds the guest, which keeps its player.
        Code(PhoneAuthCodeReason.Register);
        Refused(104, () => LocalPlayerDatabase.PlatformBind(VirtualUniqueDeviceID.ID, Phone, "0000x", "secret1", PlatformID.Tourist));
        Bind("secret1");
        string name = LocalPlayerDatabase.LoginInfo.accountName;
        Assert.Equal(PlatformID.Official, LocalPlayerDatabase.LoginPlatformID);
        Assert.Equal(Phone, LocalPlayerDatabase.PlatformLoginInfo.phone);
        Assert.Equal(diamonds + m_Web.Handlers.BindDiamonds, LocalPlayerDatabase.PlayerInfo.diamonds);
        WebHandlers.Account account = m_Web.Handlers.Accounts[guest];
        Assert.Equal(MathUtility.SHA1Encode("secret1"), account.password);
        Assert.Single(m_Web.Handlers.Players);
        // The phone can't be bound twice.
        Refused(103, () => LocalPlayerDatabase.PlatformPhoneAuthCode(Phone, PhoneAuthCodeReason.Register));

        // The account is saved, and after a restart auto-logs in with its login key.
        Assert.Contains(name + "\t" + account.loginKey + "\tOfficial", PlayerPrefs.GetString("HistoryAccounts"));
        PlayerPrefs.Reload();
        LocalPlayerDatabase.HistoryAccounts = (System.Collections.Generic.List<LocalPlayerDatabase.HistoryAccount>)typeof(LocalPlayerDatabase)
            .GetMethod("GetHistoryAccounts", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
        LocalPlayerDatabase.HistoryAccount saved = LocalPlayerDatabase.HistoryAccounts[0];
        Assert.Equal(name, saved.accountName);
        LocalPlayerDatabase.LoginInfo = null;
        Call(ok => LocalPlayerDatabase.PlatformAutoLogin(saved.accountName, saved.loginKey, ok));
        Assert.Equal(guest, LocalPlayerDatabase.LoginInfo.roleID);
        Refused(101, () => LocalPlayerDatabase.PlatformAutoLogin(name, "stale"));

        // A wrong password is refused, and the logged-in account stays; the right one logs in.
        Refused(101, () => LocalPlayerDatabase.PlatformPasswordLogin(name, "wrong-password"));
        Refused(102, () => LocalPlayerDatabase.PlatformPasswordLogin("nobody", "secret1"));
        Assert.Equal(guest, LocalPlayerDatabase.LoginInfo.roleID);
        LocalPlayerDatabase.LoginInfo = null;
        PasswordLogin(name, "secret1");
        Assert.Equal(guest, LocalPlayerDatabase.LoginInfo.roleID);
        Assert.Equal(PlatformID.Official, LocalPlayerDatabase.HistoryAccounts[0].pfID);

        // The device's next guest login makes a new guest.
        Call(ok => LocalPlayerDatabase.TouristLogin(ok));
        Assert.NotEqual(guest, LocalPlayerDatabase.LoginInfo.roleID);
    }

    [Fact]
    public void TheNameAndPasswordChangeAndTheNewOnesLogIn()
    {
        uint role = Bind("secret1");

        // The first change needs no password; then the cooldown holds.
        Refused(301, () => LocalPlayerDatabase.ChangeAccountName("外挂王", Phone, ""));
        Call(ok => LocalPlayerDatabase.ChangeAccountName("小蛇", Phone, "", ok));
        Assert.Equal("小蛇", LocalPlayerDatabase.LoginInfo.accountName);
        Assert.Equal("小蛇", LocalPlayerDatabase.HistoryAccounts[0].accountName);
        Assert.Equal("小蛇", m_Web.Handlers.Players[role].accountName);
        Assert.True(LocalPlayerDatabase.LoginInfo.changeAccountNameTimeStamp > UtcTimeStamp.Now);
        Refused(302, () => LocalPlayerDatabase.ChangeAccountName("大蛇", Phone, "secret1"));
        // After it, the password is needed.
        m_Web.Handlers.Accounts[role].nameTime = UtcTimeStamp.LocalNow() - 1;
        Refused(101, () => LocalPlayerDatabase.ChangeAccountName("大蛇", Phone, "wrong-password"));
        Call(ok => LocalPlayerDatabase.ChangeAccountName("大蛇", Phone, "secret1", ok));
        PasswordLogin("大蛇", "secret1");
        Assert.Equal(role, LocalPlayerDatabase.LoginInfo.roleID);
        Refused(102, () => LocalPlayerDatabase.PlatformPasswordLogin("小蛇", "secret1"));

        // The password changes with a code texted to the bound phone.
        string oldKey = LocalPlayerDatabase.HistoryAccounts[0].loginKey;
        Refused(104, () => LocalPlayerDatabase.ChangePassword("secret2", Phone, "0000x"));
        string code = Code(PhoneAuthCodeReason.ChangePassword);
        Call(ok => LocalPlayerDatabase.ChangePassword("secret2", Phone, code, ok));
        Assert.NotEqual(oldKey, LocalPlayerDatabase.HistoryAccounts[0].loginKey);
        Refused(101, () => LocalPlayerDatabase.PlatformPasswordLogin("大蛇", "secret1"));
        Refused(101, () => LocalPlayerDatabase.PlatformAutoLogin("大蛇", oldKey));
        LocalPlayerDatabase.LoginInfo = null;
        PasswordLogin("大蛇", "secret2");
        Assert.Equal(role, LocalPlayerDatabase.LoginInfo.roleID);

        // Phone and code log in and set another password; a code is good once.
        code = Code(PhoneAuthCodeReason.Login);
        Call(ok => LocalPlayerDatabase.PlatformPhoneLogin(Phone, code, "secret3", ok));
        Assert.Equal(role, LocalPlayerDatabase.LoginInfo.roleID);
        Refused(104, () => LocalPlayerDatabase.PlatformPhoneLogin(Phone, code, "secret4"));
        PasswordLogin("大蛇", "secret3");

        // Sex and age.
        Call(ok => LocalPlayerDatabase.ChangeSexAndAge(1, 20, ok));
        Assert.Equal(1, LocalPlayerDatabase.PlayerInfo.publicInfo.sex);
        Assert.Equal(20, m_Web.Handlers.Players[role].age);
    }

    [Fact]
    public void ANicknameWithASensitiveWordOrTheWrongLengthIsRefusedWithItsTip()
    {
        GameSettings s = GameSettings.Inst;
        Assert.False(s.ValidateName("我的外挂"));
        Assert.Equal(Localization.TipsContainsSensitiveWord, LastTip());
        Assert.False(s.ValidateName("蛇"));
        Assert.Equal(Localization.TipsNameTooShort, LastTip());
        Assert.False(s.ValidateName("一二三四五六七"));
        Assert.Equal(Localization.TipsNameTooLong, LastTip());
        Assert.False(s.ValidateName("a b"));
        Assert.Equal(Localization.TipsNameNoSpace, LastTip());
        int tips = m_Tips.transform.childCount;
        Assert.True(s.ValidateName("一二三四五六"));
        Assert.True(s.ValidateName("snake_123456"));
        Assert.Equal(tips, m_Tips.transform.childCount);

        // The server holds to the same rules, and a name is taken once.
        uint role = Bind("secret1");
        Refused(301, () => LocalPlayerDatabase.ChangeAccountName("snake_1234567", Phone, ""));
        HttpResponseLogin other = null;
        Call(ok => GameHttpManager.Inst.Send<HttpResponseLogin>(new HttpRequestLogin { openID = "other-device", sign = "" }, r => other = r, ok));
        Refused(103, () => LocalPlayerDatabase.ChangeAccountName(other.accountName, Phone, ""));
    }
}
