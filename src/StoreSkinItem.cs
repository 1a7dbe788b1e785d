/*
 * Draws one skin card in the store list and keeps its buttons, labels and live preview in step
 * with the local player's data. The container StoreSkinUI calls UpdateInfo to bind a store entry.
 * UpdateInfo hides every optional indicator, fills in name, background, piece count and price, and
 * then UpdateState turns the relevant buttons and labels back on. The visibility callbacks show or
 * hide the card's root and acquire or release its render texture. Update works only while data is
 * bound and the root is showing: it refreshes the countdown about once a second and animates the
 * preview only while the card is highlighted.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreSkinItem : MonoBehaviour
{
    public GameObject m_RootItem;
    public Text m_SkinName;
    public Color m_SatisfyColor;
    public Image m_Background;
    public StoreItemCost m_CostNum;
    public GameObject m_ExpiredTime;
    public GameObject m_TimeState;
    public GameObject m_OwnedState;
    public GameObject m_NotOwnedState;
    public GameObject m_LevelState;
    public GameObject m_TechnicalRankState;
    public GameObject m_PieceGroup;
    public GameObject m_CostGroup;
    public GameObject m_UsingIcon;
    public GameObject m_BuyBtn;
    public GameObject m_ComposeBtn;
    public GameObject m_UseBtn;
    public GameObject m_Hightlight;
    public GameObject m_PieceLable;
    public RawImage m_Preview;
    public UIPopup m_BuyConfirm;

    public Sprite m_OwnedBackground;
    public Sprite m_NotOwnedBackground;
    public GameObject m_NewSkinText;

    /// <summary>
    /// Real time of the last countdown refresh. Update compares it with Time.realtimeSinceStartup,
    /// so pausing or scaling game time does not stall the countdown.
    /// </summary>
    private float m_LastExpireUpdateTime;
    /// <summary>
    /// Accumulated animation time for the preview. It advances only while the card is highlighted,
    /// so an unhighlighted card is drawn at the frame it last reached.
    /// </summary>
    private float m_PreviewAnimatingTime;
    /// <summary>
    /// Set when the preview needs one more still render; UpdatePreview clears it after rendering.
    /// </summary>
    private bool m_PreviewDirty;
    private GameMessages.SkinStoreItemInfo m_SkinStoreItemInfo;
    private StoreSkinUI m_Container;
    /// <summary>
    /// Acquired when the card becomes visible and released when it becomes invisible. It is null
    /// until the first visible callback, and UpdatePreview checks for that.
    /// </summary>
    private RenderTexture m_RenderTexture;
    private UISelectableButton m_Button;

    void Awake()
    {
        m_Button = GetComponent<UISelectableButton>();
        // Cards start hidden, and only OnVisibleInUIMask shows the root.
        m_RootItem.SetActive(false);
    }

    void Update()
    {
        if (m_SkinStoreItemInfo != null && m_RootItem.activeSelf)
        {
            // Refreshes the countdown once more than one real second has passed. For example, a
            // refresh at 10.0 s triggers again on the first frame after 11.0 s.
            if (Time.realtimeSinceStartup - m_LastExpireUpdateTime > 1.0f)
            {
                UpdateExpiredTime();
            }
            // Highlighted cards re-render every frame with advancing time; other cards render only
            // when marked dirty.
            if (Highlighted)
            {
                m_PreviewAnimatingTime += Time.deltaTime;
                SkinPreview.Inst.Render(m_RenderTexture, m_SkinStoreItemInfo.skinID, m_PreviewAnimatingTime);
            }
            else
            {
                UpdatePreview();
            }
        }
    }

    public void UpdateInfo(StoreSkinUI container, GameMessages.SkinStoreItemInfo info)
    {
        // Hides every indicator first so nothing from a previously bound entry survives. The steps
        // below and UpdateState then turn on only what applies.
        ResetState();
        m_Container = container;
        m_SkinStoreItemInfo = info;

        // Reads the skin table without a null check. StoreSkinUI drops entries that have no table
        // entry before binding.
        m_SkinName.text = LocalResources.SkinTable.Get(info.skinID).Name;
        // A skin in use also gets the using icon, and skins in use or owned share the owned
        // background.
        if (IsSkinUsing())
        {
            if (m_UsingIcon != null)
            {
                m_UsingIcon.SetActive(true);
            }
            m_Background.sprite = m_OwnedBackground;
        }
        else if (IsSkinOwned())
        {
            m_Background.sprite = m_OwnedBackground;
        }
        else
        {
            m_Background.sprite = m_NotOwnedBackground;
        }
        
        if (m_PieceLable != null)
        {
            m_PieceLable.SetActive(true);
            GameMessages.SkinPieceInfo pieceInfo = LocalPlayerDatabase.FindSkinPieceInfo(info.skinID);
            if (pieceInfo != null)
            {
                // Shows owned pieces against needed pieces, in red when short: 3 of 5 is red,
                // while 5 of 5 uses m_SatisfyColor.
                m_PieceLable.GetComponent<Text>().text = string.Format(Localization.StoreItemNeedPiece, pieceInfo.pieceNum, m_SkinStoreItemInfo.needPiece);
                m_PieceLable.GetComponent<Text>().color = (pieceInfo.pieceNum < m_SkinStoreItemInfo.needPiece) ? Color.red : m_SatisfyColor;
            }
            else
            {
                // With no piece entry the count shows as 0, in red.
                m_PieceLable.GetComponent<Text>().text = string.Format(Localization.StoreItemNeedPiece, "0", m_SkinStoreItemInfo.needPiece);
                m_PieceLable.GetComponent<Text>().color = Color.red;
            }
        }
        m_CostNum.SetCost(info);
        // UpdateExpiredTime runs before UpdateState and may turn on m_TimeState. UpdateState never
        // hides that object; only ResetState does.
        UpdateExpiredTime();
        UpdateState();
        // Forces one preview render of the new skin on the next Update or visibility callback.
        m_PreviewDirty = true;
    }

    void OnVisibleInUIMask()
    {
        // This guard makes repeated visible callbacks harmless, so a texture is acquired only once
        // per visible period.
        if (!m_RootItem.activeSelf)
        {
            m_RootItem.SetActive(true);
            Rect r = m_Preview.rectTransform.rect;
            // The texture size is the preview rect cut down to whole pixels, so 120.7 x 80.2
            // becomes 120 x 80.
            m_RenderTexture = RenderTextureCache.Acquire((int)r.width, (int)r.height, 0);
            m_Preview.texture = m_RenderTexture;
            m_PreviewDirty = true;
            UpdatePreview();
        }
    }

    void OnInvisibleInUIMask()
    {
        if (m_RootItem.activeSelf)
        {
            // The released reference stays in m_RenderTexture. Update does nothing while the root
            // is hidden, and the next visible callback replaces the reference.
            m_RootItem.SetActive(false);
            RenderTextureCache.Release(m_RenderTexture);
        }
    }

    /// <summary>
    /// Every indicator is optional on the prefab, so each one is null-checked. Buy and compose are
    /// disabled here, and only UpdateState enables them again.
    /// </summary>
    void ResetState()
    {
        if (m_OwnedState != null)
        {
            m_OwnedState.SetActive(false);
        }
        if (m_NotOwnedState != null)
        {
            m_NotOwnedState.SetActive(false);
        }
        if (m_LevelState != null)
        {
            m_LevelState.SetActive(false);
        }
        if (m_TechnicalRankState != null)
        {
            m_TechnicalRankState.SetActive(false);
        }
        if (m_TimeState != null)
        {
            m_TimeState.SetActive(false);
        }
        if (m_ExpiredTime != null)
        {
            m_ExpiredTime.SetActive(false);
        }
        if (m_UsingIcon != null)
        {
            m_UsingIcon.SetActive(false);
        }
        if (m_PieceGroup != null)
        {
            m_PieceGroup.SetActive(false);
        }
        if (m_CostGroup != null)
        {
            m_CostGroup.SetActive(false);
        }
        if (m_PieceLable != null)
        {
            m_PieceLable.SetActive(false);
        }
        if (m_NewSkinText != null)
        {
            m_NewSkinText.SetActive(false);
        }

        if (m_BuyBtn != null)
        {
            m_BuyBtn.GetComponent<Button>().interactable = false;
        }

        if (m_ComposeBtn != null)
        {
            m_ComposeBtn.GetComponent<Button>().interactable = false;
        }
    }

    public void OnHighlight()
    {
        if (m_Container != null)
        {
            m_Container.SetHighlight(this);
        }
        // Publishes this card as the shared selection before notifying listeners, so handlers of
        // OnSelectedItemChanged see the new value.
        StoreData.m_SelectInfo = this;
        if (StoreData.OnSelectedItemChanged != null)
        {
            StoreData.OnSelectedItemChanged();
        }
        Highlighted = true;
    }

    public void OnClickNewSkin()
    {
        // Removing the skin from StoreData.m_NewsSkins also takes it out of the new-first group
        // the next time the list is sorted.
        if (StoreData.m_NewsSkins.IndexOf(m_SkinStoreItemInfo.skinID) != -1)
        {
            StoreData.m_NewsSkins.Remove(m_SkinStoreItemInfo.skinID);
        }
        if (m_NewSkinText != null)
        {
            m_NewSkinText.SetActive(false);
        }
    }

    void UpdateState()
    {
        // Buying and composing each need the matching obtain flag and no permanent ownership. A
        // skin owned for a limited time can still be bought or composed.
        bool isCanBuy = GameMessages.SkinObtainType.TestFlag(m_SkinStoreItemInfo.obtainType, GameMessages.SkinObtainType.Buy) && !StoreData.HasForeverOfSkin(m_SkinStoreItemInfo.skinID);
        if (isCanBuy)
        {
            if (m_BuyBtn != null)
            {
                m_BuyBtn.GetComponent<Button>().interactable = true;
            }
            if (m_CostGroup != null)
            {
                m_CostGroup.SetActive(true);
            }
        }
        bool isCanCompose = GameMessages.SkinObtainType.TestFlag(m_SkinStoreItemInfo.obtainType, GameMessages.SkinObtainType.Compose) && !StoreData.HasForeverOfSkin(m_SkinStoreItemInfo.skinID);
        if (isCanCompose)
        {
            if (m_ComposeBtn != null)
            {
                m_ComposeBtn.GetComponent<Button>().interactable = true;
            }
            if (m_PieceGroup != null)
            {
                m_PieceGroup.SetActive(true);
            }
       }

        // For an owned skin, a timeLeft of -1 (the same value as StoreData.BuyForeverSec) shows
        // the owned badge. The use button is enabled unless this skin is the current one.
        if (IsSkinOwned())
        {
            int timeLeft = GetExpiredTimeLeft();
            if (timeLeft == -1 && m_OwnedState != null)
            {
                m_OwnedState.SetActive(true);
            }
            if (m_UseBtn != null)
            {
                if (IsSkinUsing())
                {
                    m_UseBtn.GetComponent<Button>().interactable = false;
                }
                else
                {
                    m_UseBtn.GetComponent<Button>().interactable = true;
                }
            }
        }
        else
        {
            if (m_UseBtn != null)
            {
                m_UseBtn.GetComponent<Button>().interactable = false;
            }
            // An unowned skin shows a single unlock hint. Level takes precedence over grade, and
            // the generic not-owned state appears only when neither flag is set.
            bool isCanLevel = GameMessages.SkinObtainType.TestFlag(m_SkinStoreItemInfo.obtainType, GameMessages.SkinObtainType.Level);
            bool isCanGrade = GameMessages.SkinObtainType.TestFlag(m_SkinStoreItemInfo.obtainType, GameMessages.SkinObtainType.Grade);

            SkinInfo info = LocalResources.SkinTable.Get(m_SkinStoreItemInfo.skinID);
            if (isCanLevel)
            {
                if (m_LevelState != null)
                {
                    m_LevelState.SetActive(true);
                    // Both hint branches read UnlockCondition from the same skin table entry.
                    m_LevelState.GetComponentInChildren<Text>().text = info.UnlockCondition;
                }
            }
            else if (isCanGrade)
            {
                if (m_TechnicalRankState != null)
                {
                    m_TechnicalRankState.SetActive(true);
                    m_TechnicalRankState.GetComponentInChildren<Text>().text = info.UnlockCondition;
                }
            }
            else
            {
                if (m_NotOwnedState != null)
                {
                    m_NotOwnedState.SetActive(true);
                }
            }
        }
    }
    void UpdateExpiredTime()
    {
        int timeLeft = GetExpiredTimeLeft();
        if (m_ExpiredTime != null)
        {
            // The countdown shows only for a positive remaining time. A value of 0 (not owned) or
            // -1 hides it.
            if (timeLeft > 0)
            {
                m_ExpiredTime.SetActive(true);
                UITimeText text = m_ExpiredTime.GetComponentInChildren<UITimeText>();
                if (text != null)
                {
                    text.SetTime(timeLeft);
                }
                if (m_TimeState != null)
                {
                    m_TimeState.SetActive(true);
                }
            }
            else
            {
                m_ExpiredTime.SetActive(false);
            }
        }
        // The timestamp is updated even without a countdown object, which paces the once-a-second
        // check in Update.
        m_LastExpireUpdateTime = Time.realtimeSinceStartup;
    }

    void UpdatePreview()
    {
        // Does nothing until a texture exists, data is bound and a render is pending.
        if (!m_PreviewDirty || m_RenderTexture == null || m_SkinStoreItemInfo == null)
        {
            return;
        }
        SkinPreview.Inst.Render(m_RenderTexture, m_SkinStoreItemInfo.skinID, m_PreviewAnimatingTime);
        m_PreviewDirty = false;
    }

    int GetExpiredTimeLeft()
    {
        // Searches the owned skins in order and returns the first match's expiredTimeLeft, or 0 if
        // the skin is not owned.
        GameMessages.SkinInfo[] skins = LocalPlayerDatabase.PlayerInfo.skinsOwned;
        for (int i = 0; i < skins.Length; ++i)
        {
            if (skins[i].skinID == m_SkinStoreItemInfo.skinID)
            {
                return skins[i].expiredTimeLeft;
            }
        }
        return 0;
    }

    public bool IsSkinOwned()
    {
        return LocalPlayerDatabase.IsSkinOwned(m_SkinStoreItemInfo.skinID);
    }

    public bool IsCanCompose()
    {
        // True whenever the entry needs at least one piece, however many pieces the player holds.
        return m_SkinStoreItemInfo.needPiece > 0 ? true : false;
    }

    public bool IsSkinUsing()
    {
        // Compares with the player's current skin, read fresh on each call.
        return LocalPlayerDatabase.PlayerInfo.currentSkin.skinID == m_SkinStoreItemInfo.skinID;
    }

    public void OnUseClicked()
    {
        // The callback passed to ChangeSkin re-highlights this card, which also publishes it again
        // as the selection.
        LocalPlayerDatabase.ChangeSkin(m_SkinStoreItemInfo.skinID, () =>
        {
            OnHighlight();
        });
    }

    public bool Highlighted
    {
        get
        {
            // Without a UISelectableButton the card always counts as highlighted, so its preview
            // animates every frame and the setter does nothing.
            return m_Button != null ? m_Button.m_IsSelected : true;
        }
        set
        {
            if (m_Button != null)
            {
                m_Button.Select(value);
            }
        }
    }

    public GameMessages.SkinStoreItemInfo GetDataInfo()
    {
        return m_SkinStoreItemInfo;
    }
}
