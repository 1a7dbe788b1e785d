/*
 * Confirmation popup for a flower send. OnEnable shows the cost. Confirming runs OnConfirmed,
 * saves the remember toggle as the auto-confirm flag, and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlowerConfirmUI : MonoBehaviour
{
    public Toggle m_RememberToggle;
    public Text m_Text;

    public Delegates.VoidCallback OnConfirmed;

    void OnEnable()
    {
        m_Text.text = string.Format(Localization.FlowerConfirmFormat, LocalPlayerDatabase.Settings.flowerCostCoin, Localization.Coin);
    }

    public void OnConfirmedClicked()
    {
        if (OnConfirmed != null)
            OnConfirmed();
        // Saved after the callback. A stored 1 makes FlowerButton skip this popup from then on.
        PlayerPrefs.SetInt("FlowerAutoConfirm", m_RememberToggle.isOn ? 1 : 0);
        GetComponent<UIPopup>().GoBack();
    }

    public static bool IsFlowerAutoConfirm()
    {
        return PlayerPrefs.GetInt("FlowerAutoConfirm", 0) != 0;
    }
}
