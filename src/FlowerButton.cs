/*
 * Sends a flower to the player given to SetFlowerInfo when the child button is clicked. A click is
 * refused with a tip if the target is the logged-in player, an NPC, or the player's gold is below
 * the configured flower cost. Otherwise the send happens at once when the saved auto-confirm flag
 * is on, or later through the confirm popup's callback. SetFlowerInfo must run before any click,
 * because OnClicked and SendFlower read the ID and NPC flag it stores. On success, a tip names the
 * receiver and OnFlowerSent is raised.
 */
using UnityEngine;
using UnityEngine.UI;
using GameMessages;

public class FlowerButton : MonoBehaviour
{
    public UIPopup m_FlowerConfirmUI;
    public Delegates.VoidCallback OnFlowerSent;
    public GameObject m_CoinCost;
    public bool m_ShowOnSelfOrNPC;

    protected uint m_ID;
    private string m_ReceiverName;
    protected bool m_IsNpc;

    public void Awake()
    {
        GetComponentInChildren<Button>().onClick.AddListener(OnClicked);
    }

    public void SetFlowerInfo(uint id, string name, bool npc = false)
    {
        m_ID = id;
        m_ReceiverName = name;
        m_IsNpc = npc;

        // With m_ShowOnSelfOrNPC set, a self or NPC target only turns the button grey with no
        // outline. Clicks still reach OnClicked, which refuses them.
        if (m_ShowOnSelfOrNPC && (m_ID == LocalPlayerDatabase.LoginInfo.roleID || m_IsNpc))
        {
            var stateImg = gameObject.GetComponentInChildren<UIStateImage>();
            if (stateImg != null) stateImg.State = 1; // Grey
            var outline = gameObject.GetComponentInChildren<Outline>();
            if (outline != null) outline.enabled = false; // No Outline for GREY
        }
    }

    public virtual void OnClicked()
    {
        if (m_ID == LocalPlayerDatabase.LoginInfo.roleID)
        {
            UILobby.Current.ShowTips(Localization.TipsCannotSendFlowerToSelf);
            return;
        }
          
        if (m_IsNpc)
        {
            UILobby.Current.ShowTips(Localization.TipsCannotSendFlowerToOther);
            return;
        }

        if (LocalPlayerDatabase.PlayerInfo.gold < LocalPlayerDatabase.Settings.flowerCostCoin)
        {
            UILobby.Current.ShowTips(string.Format(Localization.TipsNoEnoughMoney, Localization.Coin));
            return;
        }

        if (FlowerConfirmUI.IsFlowerAutoConfirm())
        {
            ShowCoinCostAnim();
            SendFlower();
        }
        else
        {
            // Hands SendFlower to the popup as OnConfirmed, so the send waits for the player's
            // confirmation. This path plays no coin animation.
            UILobby.Current.Popup(m_FlowerConfirmUI);
            UILobby.Current.CurrentPopup().GetComponent<FlowerConfirmUI>().OnConfirmed = SendFlower;
        }
    }

    public void ShowCoinCostAnim()
    {
        var go = Instantiate(m_CoinCost);
        go.transform.SetParent(transform, false);
        // Shows the cost as a negative number, so a cost of 10 reads "-10".
        go.GetComponentInChildren<Text>().text = "-" + LocalPlayerDatabase.Settings.flowerCostCoin.ToString();
    }

    protected virtual void SendFlower()
    {
        // Success goes to OnSendFlowerSuccess. The method is virtual so subclasses can replace how
        // the send is made.
        LocalPlayerDatabase.SendFlower(m_ID, false, OnSendFlowerSuccess);
    }

    protected void OnSendFlowerSuccess()
    {
        UILobby.Current.ShowTips(string.Format(Localization.TipsFlowerSent, m_ReceiverName));
        if (OnFlowerSent != null)
            OnFlowerSent();
    }
}
