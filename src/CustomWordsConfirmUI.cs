/*
 * Asks the player to confirm spending the configured coin cost on custom words, then runs the
 * OnConfirmed callback, saves the remember toggle as a PlayerPrefs flag and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomWordsConfirmUI : MonoBehaviour
{
    public Toggle m_RememberToggle;
    public Text m_Text;
    public Delegates.VoidCallback OnConfirmed;

    private void OnEnable()
    {
        m_Text.text = string.Format(Localization.CustomWordsConfirmFormat, LocalPlayerDatabase.Settings.wordsCostCoin);
    }

    public void OnConfirmedClicked()
    {
        if (OnConfirmed != null)
        {
            OnConfirmed.Invoke();
        }
        PlayerPrefs.SetInt("CustomWordsAutoConfirm", m_RememberToggle.isOn ? 1 : 0);
        GetComponent<UIPopup>().GoBack();
    }


    public static bool IsCustomWordsAutoConfirm()
    {
        // If the key has never been saved it reads as 0, so auto-confirm is off.
        return PlayerPrefs.GetInt("CustomWordsAutoConfirm", 0) != 0;
    }
}
