// The lobby's account popups (managing the account, adding one, changing its name and password), their forms, and the
// buttons that open them.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void AccountPopups(UILobby lobby)
    {
        AccountManageUI manage = Popup<AccountManageUI>(lobby, "AccountManage");
        Opens(lobby.m_Home, "Account", manage);
        // The bind form of a guest: phone, code and password.
        Transform bind = Panel(manage, "m_Bind", out manage.m_Bind);
        manage.m_Phone = Child<InputField>(bind, "m_Phone");
        manage.m_PhoneAuthCode = Child<InputField>(bind, "m_PhoneAuthCode");
        manage.m_Password = Child<InputField>(bind, "m_Password");
        manage.m_TimeLimit = Child<Text>(manage.m_AuthCodeButton = Child<Button>(bind, "m_AuthCodeButton"), "m_TimeLimit");
        // A registered account: its name and phone, sex and age (sent when they change), and its name and password changes.
        Transform bound = Panel(manage, "m_Bound", out manage.m_Bound);
        manage.m_Account = Child<Text>(bound, "m_Account");
        manage.m_BoundPhoneText = Child<Text>(bound, "m_BoundPhoneText");
        ToggleGroup sex = Child<ToggleGroup>(bound, "Sex");
        manage.m_ToggleMale = Child<Toggle>(sex, "m_ToggleMale");
        manage.m_ToggleFemale = Child<Toggle>(sex, "m_ToggleFemale");
        foreach (Toggle t in new[] { manage.m_ToggleMale, manage.m_ToggleFemale })
        {
            t.group = sex;
            t.onValueChanged.AddListener(on => { if (on) manage.OnChangeSexOrAge(); });
        }
        manage.m_Age = Child<InputField>(bound, "m_Age");
        manage.m_Age.onEndEdit.AddListener(s => manage.OnChangeSexOrAge());
        ChangeAccountNameUI name = Popup<ChangeAccountNameUI>(lobby, "ChangeAccountName");
        Opens(bound, "ChangeAccountName", name);
        name.m_NewAccount = Child<InputField>(Panel(name, "m_Normal", out name.m_Normal), "m_NewAccount");
        name.m_Password = Child<InputField>(name.m_Normal.transform, "m_Password");
        name.m_NewAccountFirstTime = Child<InputField>(Panel(name, "m_FirstTime", out name.m_FirstTime), "m_NewAccountFirstTime");
        Opens(bound, "ChangePassword", Popup<ChangePasswordUI>(lobby, "ChangePassword"));
        // The saved accounts: picking one switches to it, the last entry adds one; one is deleted by its name.
        manage.m_AccountDropdown = Child<Dropdown>(manage, "m_AccountDropdown");
        manage.m_AccountDropdown.onValueChanged.AddListener(i => manage.OnSwitchAccount());
        Text deleted = Child<Text>(manage, "DeleteName");
        Child<InputField>(manage, "DeleteAccount").onValueChanged.AddListener(s => deleted.text = s);
        Child<Button>(manage, "Delete").onClick.AddListener(() => manage.OnDeleteAccount(deleted));
        // Adding an account: the password form, or the phone form that sets a new password.
        AccountLoginUI login = Popup<AccountLoginUI>(lobby, "AccountLogin");
        manage.m_AccountLogin = login.GetComponent<UIPopup>();
        Transform password = Panel(login, "m_PasswordLogin", out login.m_PasswordLogin);
        login.m_Account = Child<InputField>(password, "m_Account");
        login.m_Password = Child<InputField>(password, "m_Password");
        Transform phone = Panel(login, "m_PhoneAuthCodeLogin", out login.m_PhoneAuthCodeLogin);
        login.m_Phone = Child<InputField>(phone, "m_Phone");
        login.m_PhoneAuthCode = Child<InputField>(phone, "m_PhoneAuthCode");
        login.m_NewPassword = Child<InputField>(phone, "m_NewPassword");
        login.m_TimeLimit = Child<Text>(login.m_AuthCodeButton = Child<Button>(phone, "m_AuthCodeButton"), "m_TimeLimit");
    }

    static Transform Panel(Component parent, string name, out GameObject panel)
    {
        panel = Child<RectTransform>(parent, name).gameObject;
        return panel.transform;
    }

    static void Opens(Component parent, string name, Component popup)
    {
        Child<Button>(parent, name).onClick.AddListener(() => UILobby.Current.Popup(popup.GetComponent<UIPopup>()));
    }
}
