/*
 * Shows the bound phone and sends a password change confirmed by a phone auth code. Confirm checks
 * the minimum password length and then the exact code length before sending anything. Requesting a
 * code disables the code button and starts a 60-second CountTime countdown that re-enables it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(RectTransform))]
public class ChangePasswordUI : MonoBehaviour
{
    public Text m_Phone;
    public InputField m_PhoneAuthCode;
    public InputField m_NewPassword;

    public Button m_AuthCodeButton;
    public Text m_TimeLimit;
    int timeIndex = 60;

    void Start()
    {
        m_Phone.text = LocalPlayerDatabase.PlayerInfo.phone;
    }

    public void OnConfirmClicked()
    {
        // These values are used without trimming, so spaces count toward the length checks below.
        string password = m_NewPassword.text;
        string aCode = m_PhoneAuthCode.text;
        string ph = LocalPlayerDatabase.PlayerInfo.phone;
        if (password.Length < GameSettings.Inst.m_MinPasswordDigit)
        {
            UILobby.Current.ShowTips(Localization.TipsInvalidPassword);
            return;
        }
        if (aCode.Length != GameSettings.Inst.m_PhoneAuthDigit)
        {
            UILobby.Current.ShowTips(Localization.TipsInvalidPhoneAuthCode);
            return;
        }
        // On success a tip is shown and the popup goes back; no failure callback is passed.
        LocalPlayerDatabase.ChangePassword(password, ph, aCode, 
            () =>
            {
                UILobby.Current.ShowTips(Localization.TipsPasswordChanged);
                GetComponent<UIPopup>().GoBack();
            }, null);
    }

    public void OnPhoneAuthCodelicked()
    {
        string ph = LocalPlayerDatabase.PlayerInfo.phone;
        LocalPlayerDatabase.PlatformPhoneAuthCode(ph, GameMessages.PhoneAuthCodeReason.ChangePassword,
            () =>
            {
                m_AuthCodeButton.GetComponent<Button>().interactable = false;
                // Starting with no delay shows 60 at once, then one tick each second after that.
                InvokeRepeating("CountTime", 0.0f, 1.0f);
                UILobby.Current.ShowTips(Localization.TipsPhoneAuthCodeSent);
            });
    }
    
    void CountTime()
    {
        // Shows 60 down to 1; the tick that finds 0 stops the loop, re-enables the button and
        // resets the counter to 60.
        if (timeIndex > 0)
        {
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
}
