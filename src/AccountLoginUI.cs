/*
 * Drives a login panel with two modes: account plus password, or phone plus auth code plus a new
 * password. The mode is whichever of the two sub-panels is active, and OnConfirmClicked reads that
 * to decide which fields to validate and which LocalPlayerDatabase login call to make. Requesting
 * a code disables the code button and starts a once-per-second countdown in CountTime that later
 * re-enables it. Both login paths finish in OnPlatformLogined, which shows a tip and closes the
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
public class AccountLoginUI : MonoBehaviour
{
    public InputField m_Account;
    public InputField m_Password;
    public InputField m_Phone;
    public InputField m_PhoneAuthCode;
    public InputField m_NewPassword;

    public GameObject m_PasswordLogin;
    public GameObject m_PhoneAuthCodeLogin;

    public Button m_AuthCodeButton;

    public Text m_TimeLimit;

    /// <summary>
    /// Seconds left on the auth-code cooldown; CountTime counts it down and sets it back to 60 when
    /// the cooldown ends.
    /// </summary>
    private int timeIndex = 60;
    void OnEnable()
    {
        // Each time the panel is shown it starts in password mode, whatever mode was left active
        // before.
        UsePasswordLogin();
    }

    public void UsePasswordLogin ()
    {
        m_PasswordLogin.SetActive(true);
        m_PhoneAuthCodeLogin.SetActive(false);
    }

    public void UsePhoneAuthCodeLogin()
    {
        m_PasswordLogin.SetActive(false);
        m_PhoneAuthCodeLogin.SetActive(true);
    }

    public void OnPhoneAuthCodeClicked ()
    {
        string phone = m_Phone.text.Trim();
        // Length is the only check here: if m_PhoneDigit were 11, a trimmed 10-digit entry would
        // get a tip and no request would be sent.
        if (phone.Length != GameSettings.Inst.m_PhoneDigit)
        {
            UILobby.Current.ShowTips(Localization.TipsInvalidPhone);
            return;
        }

        LocalPlayerDatabase.PlatformPhoneAuthCode(
            m_Phone.text,
            GameMessages.PhoneAuthCodeReason.Login,
              ()=> {
                  UILobby.Current.ShowTips(Localization.TipsPhoneAuthCodeSent);
                  m_AuthCodeButton.gameObject.GetComponent<Button>().interactable = false;
                  InvokeRepeating("CountTime",0,1);
              }
            );
    }

    public void OnConfirmClicked()
    {
        // The active sub-panel decides the flow, so whichever of UsePasswordLogin or
        // UsePhoneAuthCodeLogin ran last picks the branch.
        if (m_PasswordLogin.activeSelf)
        {
            string account = m_Account.text.Trim();
            string password = m_Password.text.Trim();
            // A failed name check returns with no tip of its own, unlike the password check below.
            if (!GameSettings.Inst.ValidateName(account))
            {
                return;
            }
            if (password.Length < GameSettings.Inst.m_MinPasswordDigit)
            {
                UILobby.Current.ShowTips(Localization.TipsInvalidPassword);
                return;
            }
            LocalPlayerDatabase.PlatformPasswordLogin(account,password, OnPlatformLogined);
        }
        else
        {
            string phone = m_Phone.text.Trim();
            string phoneAuthCode = m_PhoneAuthCode.text.Trim();
            // In phone mode the password comes from the new-password field and is held to the same
            // minimum length as in password mode.
            string password = m_NewPassword.text.Trim();
            if (phone.Length != GameSettings.Inst.m_PhoneDigit)
            {
                UILobby.Current.ShowTips(Localization.TipsInvalidPhone);
                return;
            }
            if (phoneAuthCode.Length != GameSettings.Inst.m_PhoneAuthDigit)
            {
                UILobby.Current.ShowTips(Localization.TipsInvalidPhoneAuthCode);
                return;
            }
            if (password.Length < GameSettings.Inst.m_MinPasswordDigit)
            {
                UILobby.Current.ShowTips(Localization.TipsInvalidPassword);
                return;
            }
            LocalPlayerDatabase.PlatformPhoneLogin(phone, phoneAuthCode,password, OnPlatformLogined);
        }
    }

    void OnPlatformLogined()
    {
        // The account name is read from LocalPlayerDatabase.LoginInfo, not from the text typed
        // into the form.
        string tips = string.Format(Localization.TipsAccountAdded, LocalPlayerDatabase.LoginInfo.accountName);
        UILobby.Current.ShowTips(tips);
        // Needs a UIPopup component on the same GameObject; both login flows close the panel here.
        GetComponent<UIPopup>().GoBack();
    }

    void CountTime ()
    {

        if (timeIndex>0)
        {
            // Post-decrement shows the value before lowering it: ticks display 60 down to 1, and
            // the tick after showing 1 finds 0 and ends the cooldown, about 60 seconds after the
            // request.
            m_TimeLimit.text = (timeIndex--).ToString()+Localization.Second;
        }
        else
        {
            // Stopping the invoke and resetting the counter to 60 lets the next code request run a
            // full countdown again.
            CancelInvoke("CountTime");
            m_AuthCodeButton.gameObject.GetComponent<Button>().interactable = true;
            timeIndex = 60;
            m_TimeLimit.text = Localization.TipsGetAutoCode;


        }
    }
}
