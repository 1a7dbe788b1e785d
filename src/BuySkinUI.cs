/*
 * Offers purchase tiers for the store item selected in StoreData and charges the player for the
 * tier they pick. Each time the selection changes or the panel is enabled, ShowBuySkinInfo looks
 * up the store offer for each duration and shows or hides the matching button and price. A button
 * handler passes the cached offer to OnBuy, which checks ownership and funds before asking
 * LocalPlayerDatabase to buy. The success callback shows a tip, records the new skin and leaves
 * the screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BuySkinUI : MonoBehaviour
{
    public GameObject m_BuySevenDayBtn;
    public GameObject m_ThirtyDayDayBtn;
    public GameObject m_BuyForeverBtn;

    /// <summary>
    /// Offers cached by ShowBuySkinInfo; a null value means that duration is not sold for the
    /// selected skin, and the Buy methods then do nothing.
    /// </summary>
    GameMessages.SkinStoreItemInfo m_BuySevenDayInfo;
        GameMessages.SkinStoreItemInfo m_BuyThirtyDayInfo;
        GameMessages.SkinStoreItemInfo m_BuyForeverInfo;

        public Text m_TimeTxt;

        public GameObject m_BuySevenDay;
        public GameObject m_BuyThirtyDay;
        public GameObject m_BuyForever;

    List<GameMessages.SkinStoreItemInfo> m_PieceInfos;
	void Start () {
            
    }

    void OnDestroy()
    {
        // Removing a handler that is no longer subscribed has no effect on a C# event, so
        // unsubscribing here as well as in OnDisable is harmless.
        StoreData.OnSelectedItemChanged -= ShowBuySkinInfo;
    }

    void OnEnable()
    {
        // Subscribing before the first refresh means any later selection change also updates the
        // tiers while the panel is visible.
        StoreData.OnSelectedItemChanged += ShowBuySkinInfo;

        ShowBuySkinInfo ();
    }

    void OnDisable()
    {
        StoreData.OnSelectedItemChanged -= ShowBuySkinInfo;
    }

        void ShowBuySkinInfo()
        {
            GameMessages.SkinStoreItemInfo info = StoreData.m_SelectInfo.GetDataInfo();
            // Items with a coin cost expose only a single tier, looked up with
            // StoreData.BuyThereDaySec. The other two tiers are always hidden in this branch.
            if (info.costCoin != 0)
            {//不是收集型的皮肤
                m_BuySevenDayInfo = LocalPlayerDatabase.FindSkinStoreItemInfo(StoreData.m_SelectInfo.GetDataInfo().skinID, StoreData.BuyThereDaySec);

                if (m_BuySevenDayInfo != null)
                {
                    m_BuySevenDayBtn.SetActive(true);
                    m_BuySevenDay.SetActive(true);

                    StoreData.SetCost(m_BuySevenDay, m_BuySevenDayInfo);

                    // The duration label is formatted with 3 here and with 7 in the other branch,
                    // matching the tier that was looked up.
                    m_TimeTxt.text = string.Format(Localization.BuyNumText, 3);
                }
                else
                {
                    m_BuySevenDay.SetActive(false);
                    m_BuySevenDayBtn.SetActive(false);
                }

                m_BuyThirtyDay.SetActive(false);

                m_ThirtyDayDayBtn.SetActive(false);

                m_BuyForever.SetActive(false);

                m_BuyForeverBtn.SetActive(false);
            }
            else
            {
                // Each duration is a separate store offer for the same skin, found by skin id plus
                // duration in seconds, so any combination of the three can exist.
                m_BuySevenDayInfo = LocalPlayerDatabase.FindSkinStoreItemInfo(StoreData.m_SelectInfo.GetDataInfo().skinID, StoreData.BuySevenDaySec);
                m_BuyThirtyDayInfo = LocalPlayerDatabase.FindSkinStoreItemInfo(StoreData.m_SelectInfo.GetDataInfo().skinID, StoreData.BuyThirtyDaySec);
                m_BuyForeverInfo = LocalPlayerDatabase.FindSkinStoreItemInfo(StoreData.m_SelectInfo.GetDataInfo().skinID, StoreData.BuyForeverSec);

                if (m_BuySevenDayInfo != null)
                {
                    m_BuySevenDayBtn.SetActive(true);
                    m_BuySevenDay.SetActive(true);

                    // SetCost receives the price container together with its offer, so the
                    // displayed price comes from the same offer that OnBuy will later send.
                    StoreData.SetCost(m_BuySevenDay, m_BuySevenDayInfo);

                    m_TimeTxt.text = string.Format(Localization.BuyNumText, 7);
                }
                else
                {
                    m_BuySevenDay.SetActive(false);

                    m_BuySevenDayBtn.SetActive(false);
                }

                if (m_BuyThirtyDayInfo != null)
                {
                    m_ThirtyDayDayBtn.SetActive(true);

                    m_BuyThirtyDay.SetActive(true);

                    StoreData.SetCost(m_BuyThirtyDay, m_BuyThirtyDayInfo);
                }
                else
                {
                    m_BuyThirtyDay.SetActive(false);

                    m_ThirtyDayDayBtn.SetActive(false);
                }

                if (m_BuyForeverInfo != null)
                {
                    m_BuyForeverBtn.SetActive(true);

                    m_BuyForever.SetActive(true);

                    StoreData.SetCost(m_BuyForever, m_BuyForeverInfo);
                }
                else
                {
                    m_BuyForever.SetActive(false);

                    m_BuyForeverBtn.SetActive(false);
                }
            }
        }

	void Update () {
	
	}

    /// <summary>
    /// The checks run in a fixed order: a permanently owned skin is refused first, then coins are
    /// checked, then diamonds. Only when all checks pass is the purchase sent. For example, with
    /// 100 gold and an offer costing 150 coins, the coin tip is shown and no request is made. Both
    /// currencies are checked for every offer, so an offer that costs nothing in one currency never
    /// fails on that one.
    /// </summary>
    public void OnBuy(GameMessages.SkinStoreItemInfo info)
    {

        string noEnough = Localization.TipsNoEnoughMoney;
            if (StoreData.HasForeverOfSkin(StoreData.m_SelectInfo.GetDataInfo().skinID))
            {
                UILobby.Current.ShowTips(Localization.HasForeverSkin);
            }
            else if (LocalPlayerDatabase.PlayerInfo.gold < info.costCoin)
            {
                // The shared shortage message is formatted with the name of the currency that ran
                // out.
                UILobby.Current.ShowTips(string.Format(noEnough, Localization.Coin));
            }
            else if (LocalPlayerDatabase.PlayerInfo.diamonds < info.costDiamond)
            {
                UILobby.Current.ShowTips(string.Format(noEnough, Localization.Diamond));
            }
            else
            {
                // The request uses the offer's own id, not the skin id, with the gold store type;
                // the result is reported only through onSuccess.
                LocalPlayerDatabase.BuySkin(info.id, StoreData.BuyStoreTypeOfGold, onSuccess);
            }
        }

        public void BuySevenDay()
        {
            if (m_BuySevenDayInfo != null)
            {
                OnBuy(m_BuySevenDayInfo);
            }
        }

        public void BuyThirtyDay()
        {
            if (m_BuyThirtyDayInfo != null)
            {
                OnBuy(m_BuyThirtyDayInfo);
            }
        }

        public void BuyForever()
        {
            if (m_BuyForeverInfo != null)
            {
                OnBuy(m_BuyForeverInfo);
            }
        }

        /// <summary>
        /// Registers the selected skin as new, then navigates back. This reads the selection at
        /// callback time, so it assumes the selection did not change while the purchase was
        /// pending.
        /// </summary>
        void onSuccess()
        {
            UILobby.Current.ShowTips(Localization.BuySuccessTxt);

            StoreData.AddNewSkins(StoreData.m_SelectInfo.GetDataInfo().skinID);
            
            UILobby.Current.GoBack();
        }
}
