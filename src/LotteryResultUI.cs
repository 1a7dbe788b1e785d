/*
 * Result popup: SetResult shows the won item's image and title sprites, plays a sound and stores a
 * completion callback. Each time the popup is enabled, the continue button hides for
 * m_MinShowDelay seconds. Pressing it runs the callback and closes the popup; for an Entity item
 * with no saved reward address, it then opens the address popup.
 */
using UnityEngine;
using UnityEngine.UI;
using AC.Audio;

public class LotteryResultUI : MonoBehaviour
{
    public Image m_ResultImage;
    public Image m_ResultTitle;
    public Button m_ContinueButton;
    public UIPopup m_RewardAddressUI;
    public AudioItem m_Audio;
    public float m_MinShowDelay = 1f;
    public Delegates.VoidCallback m_Complete;

    /// <summary>
    /// Set when the lottery entry's Entity equals 1; decides whether continue asks for an address.
    /// </summary>
    private bool m_Entity;
    
    void OnEnable()
    {
        EnableButtonLater();
    }

    public void SetResult(int itemID, int itemCount, Delegates.VoidCallback complete)
    {
        m_Complete = complete;
        var lotteryInfo = LocalResources.GetLotteryItem(itemID, itemCount);
        if (lotteryInfo != null)
        {
            m_ResultImage.sprite = SpriteSource.Inst.FindSprite(lotteryInfo.Icon);
            m_ResultTitle.sprite = SpriteSource.Inst.FindSprite(lotteryInfo.IconTitle);
            m_Entity = (lotteryInfo.Entity == 1) ? true : false;
        } else
        {
            m_ResultImage.sprite = null;
            m_ResultTitle.sprite = null;
        }
        SoundManager.PlayOnce(m_Audio);
    }

    void EnableButton()
    {
        m_ContinueButton.gameObject.SetActive(true);
    }

    void EnableButtonLater()
    {
        m_ContinueButton.gameObject.SetActive(false);
        Invoke("EnableButton", m_MinShowDelay);
    }

    public void OnContiueButton()
    {
        // Hidden first so a second click cannot run the callback again.
        m_ContinueButton.gameObject.SetActive(false);
        if(m_Complete != null)
        {
            m_Complete();
        }

        UILobby.Current.GoBack();
        if(m_Entity && LocalPlayerDatabase.IsRewardAddressEmpty)
        {
            UILobby.Current.Popup(m_RewardAddressUI);
        }
    }
}
