/*
 * Sends trimmed player feedback from the input field. A blank entry only shows a tip, while a
 * successful submit clears the field, confirms with a tip and leaves the page.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdviceUI : MonoBehaviour
{
    public InputField m_Advice;
    public Button m_AdviceButton;

    public void SubmitAdvice()
    {
        string advice = m_Advice.text.Trim();
        if(!string.IsNullOrEmpty(advice))
        {
            LocalPlayerDatabase.SubmitAdvice(advice, () => 
            {
                m_Advice.text = string.Empty;
                UILobby.Current.ShowTips(Localization.TipsAdviceSent);
                UILobby.Current.GoBack();
            });
        }
        else
        {
            UILobby.Current.ShowTips(Localization.TipsAdviceEmpty);
        }
    }
}
