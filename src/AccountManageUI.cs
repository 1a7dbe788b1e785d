/*
 * Drives the account management panel. It shows one of three sub-panels depending on whether the
 * login platform is Tourist, fills an account-switch dropdown from the stored history accounts,
 * and shows the bound account, phone, age and sex for non-Tourist logins. Start fills both views
 * and then subscribes them to two static LocalPlayerDatabase events, and OnDestroy removes those
 * subscriptions. Each button handler checks input lengths against GameSettings before calling a
 * LocalPlayerDatabase request whose success callback shows tips. A successful auth-code request
 * starts a once-per-second CountTime loop that keeps the code button disabled while timeIndex
 * counts down from 60.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


[RequireComponent(typeof(RectTransform))]
public class AccountManageUI : MonoBehaviour
{
    /// <summary>
    /// m_Become, m_Bind and m_Bound are the three sub-panels; UpdateSubState and
    /// OnBecomeButtonClicked each activate exactly one of them and deactivate the other two.
    /// </summary>
    public GameObject m_Become;
    public GameObject m_Bind;
    public GameObject m_Bound;
    public Text m_BoundPhoneText;
    public Toggle m_ToggleMale;
    public Toggle m_ToggleFemale;

    public Text m_Account;
    public InputField m_Age;
    public InputField m_Phone;
    public InputField m_PhoneAuthCode;
    public InputField m_Password;

    public Dropdown m_AccountDropdown;

    public UIPopup m_AccountLogin;

    public Button m_AuthCodeButton;
    public GameObject m_RedPointAccount;
    public Text m_TimeLimit;

    /// <summary>
    /// Seconds left in the auth-code cooldown; CountTime decrements it and puts it back to 60 when
    /// it reaches zero.
    /// </summary>
    int timeIndex = 60;

    /// <summary>
    /// Last sex and age loaded from PlayerInfo or sent to the server; OnChangeSexOrAge compares
    /// against these so an unchanged value sends no request.
    /// </summary>
    int m_LastSex;
    int m_LastAge;
    
    void Start()
    {
        // Populate both views immediately instead of waiting for a database event.
        UpdateContent();
        UpdateBoundContent();

        LocalPlayerDatabase.OnHistoryAccountsChanged += UpdateContent;
        LocalPlayerDatabase.OnPlayerInfoChanged += UpdateBoundContent;
    }

    void OnDestroy()
    {
        // Removing the handlers keeps the static events from holding references to this destroyed
        // component.
        LocalPlayerDatabase.OnHistoryAccountsChanged -= UpdateContent;
        LocalPlayerDatabase.OnPlayerInfoChanged -= UpdateBoundContent;
    }

    void OnEnable()
    {
        // Re-evaluated on every enable because the login platform or grade may have changed while
        // the panel was hidden.
        UpdateSubState();        
    }

    void UpdateSubState()
    {
        if (LocalPlayerDatabase.LoginPlatformID == GameMessages.PlatformID.Tourist)
        {
            m_Become.SetActive(true);
            m_Bind.SetActive(false);
            m_Bound.SetActive(false);
        }
        else
        {
            m_Become.SetActive(false);
            m_Bind.SetActive(false);
            m_Bound.SetActive(true);
        }
        // The red point shows only for Tourist logins whose grade has reached
        // redPointAccountGradeLimit; with a limit of 5, grade 5 shows it and grade 4 does not.
        m_RedPointAccount.gameObject.SetActive(false);
        if (LocalPlayerDatabase.LoginPlatformID == GameMessages.PlatformID.Tourist
            && LocalPlayerDatabase.PlayerInfo.publicInfo.grade >= LocalPlayerDatabase.Settings.redPointAccountGradeLimit)
        {
            m_RedPointAccount.gameObject.SetActive(true);
        }
    }

    void UpdateContent()
    {
        UpdateSubState();
        var options = new List<Dropdown.OptionData>();
        for (int i = 0; i < LocalPlayerDatabase.HistoryAccounts.Count; i++)
        {
            // The first history entry gets no sprite and every later entry reuses the dropdown
            // item image sprite; three history accounts give [name0 without sprite, name1, name2,
            // AddAccount].
            Sprite sprite = (i > 0) ? m_AccountDropdown.itemImage.sprite : null;
            options.Add(new Dropdown.OptionData(LocalPlayerDatabase.HistoryAccounts[i].accountName, sprite));
        }
        // The AddAccount entry is always last, and OnSwitchAccount recognises it by comparing the
        // option text with Localization.AddAccount.
        options.Add(new Dropdown.OptionData(Localization.AddAccount));
        m_AccountDropdown.options = options;
        // Selecting index 0 after the rebuild keeps the selection inside the new option list.
        ResetDropdown();
    }

    void UpdateBoundContent()
    {
        // For Tourist logins these fields are left as they are.
        if (LocalPlayerDatabase.LoginPlatformID != GameMessages.PlatformID.Tourist)
        {
            GameMessages.HttpResponsePlayerInfo info = LocalPlayerDatabase.PlayerInfo;
            m_Account.text = LocalPlayerDatabase.LoginInfo.accountName;
            m_BoundPhoneText.text = info.phone;
            m_Age.text = info.publicInfo.age.ToString();
            m_LastSex = info.publicInfo.sex;
            m_LastAge = info.publicInfo.age;
            // Sex 0 turns on the male toggle, and any other value turns on the female toggle.
            if (m_LastSex == 0)
            {
                m_ToggleMale.isOn = true;
            }
            else
            {
                m_ToggleFemale.isOn = true;
            }
        }
    }

    public void OnBecomeButtonClicked()
    {
        m_Become.SetActive(false);
        m_Bind.SetActive(true);
        m_Bound.SetActive(false);
    }

    public void OnBindButtonClicked()
    {
        // Inputs are trimmed, so leading and trailing spaces do not count toward the length checks
        // below.
        string pass = m_Password.text.Trim();
        string aCode = m_PhoneAuthCode.text.Trim();
        string ph = m_Phone.text.Trim();
        // Phone length is checked first, then auth-code length, then minimum password length; the
        // first failure shows its tip and returns without sending anything.
        if (ph.Length != GameSettings.Inst.m_PhoneDigit)
        {
            UILobby.Current.ShowTips(Localization.TipsInvalidPhone);
            return;
        }
        if (aCode.Length != GameSettings.Inst.m_PhoneAuthDigit)
        {
            UILobby.Current.ShowTips(Localization.TipsInvalidPhoneAuthCode);
            return;
        }
        if (pass.Length < GameSettings.Inst.m_MinPasswordDigit)
        {
            UILobby.Current.ShowTips(Localization.TipsInvalidPassword);
            return;
        }
        // Sends the device ID with the Tourist platform, together with phone, code and password;
        // on success two tips are shown in this order.
        LocalPlayerDatabase.PlatformBind(VirtualUniqueDeviceID.ID, ph, aCode, pass, GameMessages.PlatformID.Tourist, 
            () => 
            {
                UILobby.Current.ShowTips(Localization.TipsAccountBound);
                UILobby.Current.ShowTips(Localization.RegisterDiamondReward);
            });
    }
    
    public void OnChangeSexOrAge()
    {
        // An empty age field is refilled from PlayerInfo and nothing is sent.
        if (string.IsNullOrEmpty(m_Age.text))
        {
            m_Age.text = LocalPlayerDatabase.PlayerInfo.publicInfo.age.ToString();
            return;
        }
        if (LocalPlayerDatabase.LoginPlatformID != GameMessages.PlatformID.Tourist)
        {
            int age = int.Parse(m_Age.text);
            // Negative input is clamped, so "-3" is sent as 0.
            age = age <= 0 ? 0 : age;
            int sex = m_ToggleMale.isOn ? 0 : 1;
            if (age != m_LastAge || sex != m_LastSex)
            {
                // The cache is updated before the request completes; UpdateBoundContent is passed
                // as the last callback and reloads the fields and cache from PlayerInfo.
                m_LastAge = age;
                m_LastSex = sex;
                LocalPlayerDatabase.ChangeSexAndAge(sex, age, null, UpdateBoundContent);
            }
        }
    }

    public void OnToggleShowPassword()
    {
        if (m_Password.contentType == InputField.ContentType.Password)
        {
            m_Password.contentType = InputField.ContentType.Standard;
        }
        else
        {
            m_Password.contentType = InputField.ContentType.Password;
        }
        // Redraws the text so the new content type takes effect at once.
        m_Password.ForceLabelUpdate();
    }
    
    public void OnPhoneAuthCodeClicked()
    {        
        string ph = m_Phone.text.Trim();
        // Uses the same phone-length rule as binding, so no code is requested for a number the
        // bind step would refuse.
        if (ph.Length != GameSettings.Inst.m_PhoneDigit)
        {
            UILobby.Current.ShowTips(Localization.TipsInvalidPhone);
            return;
        }
        LocalPlayerDatabase.PlatformPhoneAuthCode(ph, GameMessages.PhoneAuthCodeReason.Register,
            () =>
            {
                UILobby.Current.ShowTips(Localization.TipsPhoneAuthCodeSent);
                m_AuthCodeButton.GetComponent<Button>().interactable = false;
                // With a start delay of 0 the first tick runs at once and shows 60.
                InvokeRepeating("CountTime", 0.0f, 1.0f);
            });
    }

    void CountTime()
    {
        if (timeIndex > 0)
        {
            // Post-decrement shows the current value before lowering it: ticks show 60 down to 1,
            // and the tick that finds 0 stops the loop, re-enables the button and restores the
            // prompt, about 60 seconds after the first tick.
            m_TimeLimit.text = (timeIndex--).ToString() + Localization.Second;
        }
        else
        {
            CancelInvoke("CountTime");
            m_AuthCodeButton.GetComponent<Button>().interactable = true;
            timeIndex = 60;
            m_TimeLimit.text = Localization.TipsGetAutoCode;
        }
    }

    /// <summary>
    /// Receives the label of a dropdown item; asking to delete the currently logged-in account does
    /// nothing.
    /// </summary>
    public void OnDeleteAccount(Text text)
    {
        string accountName = text.text;
        if (accountName != LocalPlayerDatabase.LoginInfo.accountName)
        {
            // The dropdown is closed before the confirmation box opens.
            m_AccountDropdown.Hide();
            string promptText = string.Format(Localization.MsgBoxDeleteAccount, accountName);
            UILobby.Current.ShowMessageBoxYesNo(promptText, Localization.MsgBoxConfirm, Localization.MsgBoxCancel, Localization.MsgBoxTitle,
                () =>
                {
                    LocalPlayerDatabase.DeleteHistoryAccount(accountName);
                }, null);
        }
    }
    
    public void OnSwitchAccount()
    {
        // The selection is identified by its option text, not by its index.
        string accountName = m_AccountDropdown.options[m_AccountDropdown.value].text;
        if (accountName == Localization.AddAccount)
        {
            UILobby.Current.Popup(m_AccountLogin);
            // Resetting to index 0 keeps the AddAccount entry from staying selected after the
            // login popup opens.
            ResetDropdown();
        }
        else if (accountName != LocalPlayerDatabase.LoginInfo.accountName)
        {
            // Confirm switches accounts, and cancel resets the dropdown to index 0.
            string promptText = string.Format(Localization.MsgBoxSwitchAccount, accountName);
            UILobby.Current.ShowMessageBoxYesNo(promptText, Localization.MsgBoxConfirm, Localization.MsgBoxCancel, Localization.MsgBoxTitle,
                () =>
                {
                    SwitchAccount(accountName);
                }, ResetDropdown);
        }
        // The dropdown is hidden in every branch, including when the current account is picked.
        m_AccountDropdown.Hide();
    }

    void SwitchAccount(string accountName)
    {
        LocalPlayerDatabase.HistoryAccount acc = LocalPlayerDatabase.FindHistoryAccount(accountName);
        // A name missing from the history ends here without feedback; platform IDs other than
        // Tourist and Official are also ignored below.
        if (acc == null)
        {
            return;
        }
        if (acc.pfID == GameMessages.PlatformID.Tourist)
        {
            // On failure the dropdown goes back to index 0.
            LocalPlayerDatabase.TouristLogin(OnLogined, ResetDropdown);
        }
        else if (acc.pfID == GameMessages.PlatformID.Official)
        {
            LocalPlayerDatabase.PlatformAutoLogin(accountName, acc.loginKey, OnLogined, ResetDropdown);
        }
    }

    /// <summary>
    /// Serves as the cancel and failure callback for account switching.
    /// </summary>
    void ResetDropdown()
    {
        m_AccountDropdown.value = 0;
    }

    void OnLogined()
    {
        // The name is read from LoginInfo after login, so the tip shows the account now in use.
        string promptText = string.Format(Localization.TipsAccountSwitched, LocalPlayerDatabase.LoginInfo.accountName);
        UILobby.Current.ShowTips(promptText);
    }
}
