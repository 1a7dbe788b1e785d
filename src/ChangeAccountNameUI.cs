/*
 * Handles the account-rename popup. OnEnterUI closes the popup with a wait-time tip while
 * changeAccountNameTimeStamp is still in the future; otherwise a stored value of 0 shows the
 * first-time panel and any other value shows the normal panel. OnConfirmClicked reads the new name
 * from the field of whichever panel is active, asks for a password only on the normal panel, and
 * sends the rename together with the stored phone.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(RectTransform))]
public class ChangeAccountNameUI : UIEventListener
{
    public Text m_OldAccount;
    public InputField m_NewAccount;
    public InputField m_NewAccountFirstTime;
    public InputField m_Password;
    public GameObject m_Normal;
    public GameObject m_FirstTime;

    void Start()
    {
        m_OldAccount.text = LocalPlayerDatabase.PlayerInfo.publicInfo.accountName;
    }

	public override void OnEnterUI()
	{
		// If the stored timestamp is 3600 seconds after now, the difference of 3600 is formatted
		// into the tip and the popup goes back.
		if (UtcTimeStamp.Now < LocalPlayerDatabase.LoginInfo.changeAccountNameTimeStamp)
        {
            string content = BoxTimeManager.GetFormatTime(LocalPlayerDatabase.LoginInfo.changeAccountNameTimeStamp - UtcTimeStamp.Now);
			UILobby.Current.ShowTips(string.Format(Localization.TipsCantChangeNameYet, content));
			GetComponent<UIPopup>().GoBack();
			return;
		}
		// Only a stored timestamp of exactly 0 selects the first-time panel.
		bool firstTime = LocalPlayerDatabase.LoginInfo.changeAccountNameTimeStamp == 0;
		m_Normal.SetActive(!firstTime);
		m_FirstTime.SetActive(firstTime);
	}
	
    public void OnConfirmClicked()
    {
        // Whether m_Normal is active decides which input field supplies the name.
        string accountName = m_Normal.activeSelf ? m_NewAccount.text.Trim() : m_NewAccountFirstTime.text.Trim();
        string password = m_Password.text.Trim();
        string ph = LocalPlayerDatabase.PlayerInfo.phone;
        // A name that fails ValidateName returns here without showing a tip.
        if (!GameSettings.Inst.ValidateName(accountName))
        {
            return;
        }
        if (m_Normal.activeSelf)
        {
            if (password.Length < GameSettings.Inst.m_MinPasswordDigit)
            {
                UILobby.Current.ShowTips(Localization.TipsInvalidPassword);
                return;
            }
        }
        else
        {
            // The first-time panel always sends an empty password.
            password = string.Empty;
        }
        LocalPlayerDatabase.ChangeAccountName(accountName, ph, password,
            () =>
            {
                UILobby.Current.ShowTips(Localization.TipsAccountNameChanged);
                GetComponent<UIPopup>().GoBack();
            }, null);
    }

    /// <summary>
    /// Requests a code for the ChangeAccountName reason; this panel runs no cooldown on its button.
    /// </summary>
    public void OnPhoneAuthCodelicked()
    {
        string ph = LocalPlayerDatabase.PlayerInfo.phone;
        LocalPlayerDatabase.PlatformPhoneAuthCode(ph, GameMessages.PhoneAuthCodeReason.ChangeAccountName,
            () =>
            {
                UILobby.Current.ShowTips(Localization.TipsPhoneAuthCodeSent);
            });
    }
}
