/*
 * Builds and maintains the scrolling list of skin cards from the store data in
 * LocalPlayerDatabase. Store and player changes mark the list dirty, login changes request a store
 * refresh, and Update rebuilds while the list is dirty. A full rebuild filters entries by
 * duration, duplicates, visibility and sale window, sorts them with new skins first, resizes the
 * pool of cards and binds each one. While the panel stays enabled after a full rebuild, later
 * dirty marks only rebind the existing filtered list and restore the shared selection. Disabling
 * clears m_IsEnable, so the next rebuild filters again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreSkinUI : MonoBehaviour
{
    public RectTransform m_Content;
    public StoreSkinItem m_ItemPrefab;
    public GameObject m_ExchangeBtn;
    public GameObject m_UniversalPieceLable;

    private List<StoreSkinItem> m_Items = new List<StoreSkinItem>();
    private List<GameMessages.SkinStoreItemInfo> m_ShowSkinInfos = new List<GameMessages.SkinStoreItemInfo>();
    private bool m_Dirty = true;
    /// <summary>
    /// True after a full UpdateItems until OnDisable; Update uses it to choose between a full
    /// rebuild and a rebind.
    /// </summary>
    private bool m_IsEnable;

    void Start()
    {
        // The prefab object is kept inactive as a template, and ResizeItems activates each clone.
        m_ItemPrefab.gameObject.SetActive(false);
        GameSettings.Inst.OnFullScreenChanged += MarkDirtyLater;

        LocalPlayerDatabase.OnStoreInfoChanged += MarkDirty;
        LocalPlayerDatabase.OnPlayerInfoChanged += MarkDirty;
        LocalPlayerDatabase.OnLoginInfoChanged += OnLoginInfoChanged;
        // This store refresh passes no callback; the list reacts only through the change events
        // subscribed above.
        LocalPlayerDatabase.RefreshStore(null);
    }

    void OnDestroy()
    {
        GameSettings.Inst.OnFullScreenChanged -= MarkDirtyLater;

        LocalPlayerDatabase.OnStoreInfoChanged -= MarkDirty;
        LocalPlayerDatabase.OnPlayerInfoChanged -= MarkDirty;
        LocalPlayerDatabase.OnLoginInfoChanged -= OnLoginInfoChanged;
    }

    void OnLoginInfoChanged()
    {
        LocalPlayerDatabase.RefreshStore(null);
    }

    void OnEnable()
    {
        // If SkinStoreInfo is still null, UpdateItems returns without clearing m_Dirty, so while
        // the flag is set Update retries every frame.
        UpdateItems();
    }

    void OnDisable()
    {
        m_IsEnable = false;
    }

    void Update()
    {
        if (m_Dirty)
        {
            if (m_IsEnable)
            {
                UpdateItemsForOnEnable();
            }
            else
            {
                UpdateItems();
            }
        }
    }
    void MarkDirty()
    {
        m_Dirty = true;
    }

    void MarkDirtyLater()
    {
        // Delays the rebuild by 0.1 s after a full-screen change. Invoke finds the method by its
        // name string, so that string must match MarkDirty.
        Invoke("MarkDirty", 0.1f);
    }

    void UpdateItemsForOnEnable()
    {
        // Reuses the last filtered list instead of reading the store data again, and keeps the
        // selected card if there is one.
        ResizeItems(m_ShowSkinInfos.Count);
        UpdateNewIcon();
        if (StoreData.m_SelectInfo != null)
        {
            // If the stored selection is not among m_Items, SetHighlight leaves every card
            // unhighlighted.
            SetHighlight(StoreData.m_SelectInfo);
        }
        else
        {
            InitializeHighlight();
        }
        ShowUniversalPieceInfo();
        m_Dirty = false;
    }
    void UpdateItems()
    {
        if (LocalPlayerDatabase.SkinStoreInfo != null)
        {
            int now = UtcTimeStamp.Now;

            List<GameMessages.SkinStoreItemInfo> storeInfoItem = IntegrationStoreInfo(LocalPlayerDatabase.SkinStoreInfo.skins);
            m_ShowSkinInfos.Clear();
            for (int i = 0; i < storeInfoItem.Count; i++)
            {
                GameMessages.SkinStoreItemInfo item = storeInfoItem[i];
                
                // A timestamp of 0 or less means no bound. With start 0 and end 1000, the entry
                // shows at now 900 and is hidden at now 1001.
                bool isOvertheStart = item.sellStartTimeStamp <= 0 || (item.sellStartTimeStamp > 0 && now >= item.sellStartTimeStamp);
                bool isNotOvertheEnd = item.sellEndTimeStamp <= 0 || (item.sellEndTimeStamp > 0 && now <= item.sellEndTimeStamp);
                if (isOvertheStart && isNotOvertheEnd)
                {
                    m_ShowSkinInfos.Add(item);
                }
            }
            // Sorting runs after filtering, so only visible entries are ordered.
            m_ShowSkinInfos.Sort(new CompareSkinStoreItemInfo());
            
            // ResizeItems must run before UpdateNewIcon, which indexes m_Items by position in
            // m_ShowSkinInfos.
            ResizeItems(m_ShowSkinInfos.Count);
            UpdateNewIcon();
            InitializeHighlight();
            ShowUniversalPieceInfo();
            m_IsEnable = true;
            // Resets the horizontal scroll to the start and keeps the vertical offset.
            m_Content.anchoredPosition = new Vector2(0, m_Content.anchoredPosition.y);
            m_Dirty = false;
        }
    }

    void UpdateNewIcon()
    {
        for (int i = 0; i < m_ShowSkinInfos.Count; ++i)
        {
            // Each card is bound to its entry here, before the new-skin label is set, because
            // UpdateInfo's reset hides that label.
            m_Items[i].UpdateInfo(this, m_ShowSkinInfos[i]);
            if (StoreData.m_NewsSkins.IndexOf(m_ShowSkinInfos[i].skinID) != -1)
            {
                m_Items[i].m_NewSkinText.SetActive(true);
            }
            else
            {
                m_Items[i].m_NewSkinText.SetActive(false);
            }
        }
    }

    List<GameMessages.SkinStoreItemInfo> IntegrationStoreInfo(GameMessages.SkinStoreItemInfo[] allSkins)
    {
        List<GameMessages.SkinStoreItemInfo> tempList = new List<GameMessages.SkinStoreItemInfo>();
        for (int i = 0; i < allSkins.Length; ++i)
        {
            GameMessages.SkinStoreItemInfo item = allSkins[i];
            // Keeps coin offers only at the three-day duration and diamond offers only at seven
            // days, so a coin entry of 2592000 seconds is skipped. An entry with both prices must
            // pass both checks.
            if (item.costCoin != 0 && item.expiredTime != StoreData.BuyThereDaySec)
            {
                continue;
            }
            if (item.costDiamond != 0 && item.expiredTime != StoreData.BuySevenDaySec)
            {
                continue;
            }
            // The first surviving entry for each skin wins, and later entries for the same skin
            // are dropped without comparison.
            if (!FindSkinStoreItemInfo(item.skinID, tempList))
            {
                SkinInfo info = LocalResources.SkinTable.Get(item.skinID);
                bool isOwned = LocalPlayerDatabase.IsSkinOwned(item.skinID);
                // Skins missing from the skin table are dropped, and so are hidden skins the
                // player does not own. Hidden skins the player owns still appear.
                if (info == null || (info.IsCanShaw == StoreData.IsCanShowFalse && !isOwned))
                {
                    continue;
                }
                tempList.Add(item);
            }
        }
        return tempList;
    }

    bool FindSkinStoreItemInfo(int skinID, List<GameMessages.SkinStoreItemInfo> tempList)
    {
        foreach (GameMessages.SkinStoreItemInfo info in tempList)
        {
            if (info.skinID == skinID)
            {
                return true;
            }
        }
        return false;
    }

    public void ShowUniversalPieceInfo()
    {
        // The universal piece count comes from the piece entry with id 0; with no such entry the
        // label shows 0.
        GameMessages.SkinPieceInfo pieceInfo = LocalPlayerDatabase.FindSkinPieceInfo(StoreData.UniversalPieceId);
        if (pieceInfo != null)
        {
            m_UniversalPieceLable.GetComponent<Text>().text = pieceInfo.pieceNum.ToString();
        }
        else
        {
            m_UniversalPieceLable.GetComponent<Text>().text = "0";
        }
    }

    void ResizeItems(int count)
    {
        // Grows by cloning the prefab under m_Content and shrinks by destroying cards from the
        // end, so existing cards are reused in place.
        while (m_Items.Count < count)
        {
            StoreSkinItem item = Instantiate(m_ItemPrefab);
            item.gameObject.SetActive(true);
            item.transform.SetParent(m_Content, false);
            m_Items.Add(item);
        }
        while (m_Items.Count > count)
        {
            int last = m_Items.Count - 1;
            Destroy(m_Items[last].gameObject);
            m_Items.RemoveAt(last);
        }
    }

    void InitializeHighlight()
    {
        for (int i = 0; i < m_Items.Count; ++i)
        {
            // Highlights the card whose skin the player is using; if none matches, no card is
            // highlighted.
            m_Items[i].Highlighted = m_Items[i].IsSkinUsing();
        }
    }

    public void SetHighlight(StoreSkinItem item)
    {
        for (int i = 0; i < m_Items.Count; ++i)
        {
            m_Items[i].Highlighted = (m_Items[i] == item);
        }
    }

    public void ShowExchangePiecePanel(UIPage page)
    {
        // Opens the exchange page only when StoreData.HasAnyOnePiece finds a qualifying piece;
        // otherwise shows a tip.
        if (StoreData.HasAnyOnePiece())
        {
            UILobby.Current.GoToPage(page);
        }
        else
        {
            UILobby.Current.ShowTips(Localization.NotCanExchangePiece);
        }
    }

    private class CompareSkinStoreItemInfo : IComparer<GameMessages.SkinStoreItemInfo>
    {
        public int Compare(GameMessages.SkinStoreItemInfo a, GameMessages.SkinStoreItemInfo b)
        {
            bool isNewsSkinA = StoreData.m_NewsSkins.IndexOf(a.skinID) != -1;
            bool isNewsSkinB = StoreData.m_NewsSkins.IndexOf(b.skinID) != -1;
            if (isNewsSkinA && isNewsSkinB || !isNewsSkinA && !isNewsSkinB)
            {
                // New skins sort before the others. Within a group, lower showPriority comes first
                // and ties put the higher skinID first: priorities 1 and 2 give 1 first, and equal
                // priorities with ids 5 and 9 give 9 first.
                return a.showPriority == b.showPriority ? -a.skinID.CompareTo(b.skinID) : a.showPriority.CompareTo(b.showPriority);
            }
            else if (isNewsSkinA)
            {
                return -1;
            }
            return 1;
        }
    }
}
