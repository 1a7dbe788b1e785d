/*
 * Asks the server to re-grant a sharing reward tied to another account and phone number. The input
 * is checked locally first; a success response shows a tip, refreshes share info and closes the
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReGetShareRewardUI : MonoBehaviour
{
    public Text m_OtherAccountName;
    public Text m_OtherPhone;
    public void ReGetShareReward()
    {
        string otherName = m_OtherAccountName.text.Trim();
        if(!GameSettings.Inst.ValidateName(otherName))
        {
            return;
        }
        string otherPhone = m_OtherPhone.text.Trim();
        // The phone length must equal the configured digit count; for example, with 11 digits a
        // 10-character entry is rejected with a tip.
        if(otherPhone.Length != GameSettings.Inst.m_PhoneDigit)
        {
            UILobby.Current.ShowTips(Localization.TipsInvalidPhone);
            return;
        }

        GameMessages.HttpRequestReGetShareReward request = new GameMessages.HttpRequestReGetShareReward();
        request.otherAccount = m_OtherAccountName.text;
        request.otherPhone = m_OtherPhone.text;
        GameHttpManager.Inst.Send<GameMessages.HttpResponseReGetShareReward>(request, OnHttpReGetShareReward);
    }
    void OnHttpReGetShareReward(GameMessages.HttpResponseReGetShareReward msg) {
        UILobby.Current.ShowTips(Localization.TipsReGetRewardSuccess);
        LocalPlayerDatabase.RefreshShareInfo(null);
        GetComponent<UIPopup>().GoBack();
        Debug.Log("OnHttpReGetShareReward");
    }
}
