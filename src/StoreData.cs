/*
 * Holds store state that the store UI and its cards share: the skins flagged as new, the selected
 * card, change callbacks, and lookups over the local player's skins and pieces. Every member is
 * static, so this state outlives any one store screen, and Reset clears only the new-skin list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreData
{
    public static List<int> m_NewsSkins = new List<int>();

    public static int UniversalPieceId = 0;

    public static int BuyStoreTypeOfGold = 0;
    public static int BuyStoreTypeOfPiece = 1;

    /// <summary>
    /// Durations in seconds: 259200 is three days, 2592000 thirty days and 604800 seven days.
    /// BuyForeverSec is -1, which fits the negative expiredTimeStamp test in HasForeverOfSkin.
    /// </summary>
    public static int BuyThereDaySec = 259200;
    public static int BuyThirtyDaySec = 2592000;
    public static int BuySevenDaySec = 604800;
    public static int BuyForeverSec = -1;
    /// <summary>
    /// These values are compared with SkinInfo.IsCanShaw when StoreSkinUI filters the store list.
    /// </summary>
    public static int IsCanShowTrue = 1;
    public static int IsCanShowFalse = 0;
    public static void SetCost(GameObject gameObject, GameMessages.SkinStoreItemInfo info)
    {
        StoreItemCost cost = gameObject.GetComponent<StoreItemCost>();
        cost.SetCost(info);
    }

    public static bool HasAnyOnePiece()
    {
        GameMessages.SkinPieceInfo[] pieceInfos = LocalPlayerDatabase.PlayerInfo.skinsOwnedPiece;
        for (int i = 0; i < pieceInfos.Length; ++i)
        {
            // The lookup is keyed by the seven-day duration, and a null result skips that piece
            // entry.
            GameMessages.SkinStoreItemInfo sInfo = LocalPlayerDatabase.FindSkinStoreItemInfo(pieceInfos[i].skinID,StoreData.BuySevenDaySec);
            if (sInfo == null)
            {
                continue;
            }
            bool isCanCompose = GameMessages.SkinObtainType.TestFlag(sInfo.obtainType, GameMessages.SkinObtainType.Compose);

            // Returns true on the first piece entry with a nonzero skin id, a composable store
            // entry, at least one piece and a skin the player owns. Id 0 is UniversalPieceId, so
            // universal pieces never count.
            if (pieceInfos[i].skinID != 0 && isCanCompose && LocalPlayerDatabase.IsSkinOwned(pieceInfos[i].skinID) && pieceInfos[i].pieceNum > 0)
            {
                return true;
            }
        }
        return false;
    }

    public static bool HasForeverOfSkin(int skinID)
    {
        GameMessages.SkinInfo info = LocalPlayerDatabase.FindSkinsOwnedItemInfo(skinID);
        if (info != null)
        {
            // A negative expiredTimeStamp counts as owned forever. A skin missing from the owned
            // list gives false.
            return info.expiredTimeStamp < 0 ? true : false;
        }
        return false;
    }

    public static bool IsCanExchange(int skinID)
    {
        GameMessages.SkinPieceInfo[] pieceInfos = LocalPlayerDatabase.PlayerInfo.skinsOwnedPiece;
        for (int i = 0; i < pieceInfos.Length; ++i)
        {
            // True as soon as any piece entry exists for the skin, whatever its pieceNum, so a
            // count of zero still qualifies.
            if (pieceInfos[i].skinID == skinID)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// StoreSkinItem.OnHighlight writes this, and StoreSkinUI reads it to restore the highlight on
    /// a rebind.
    /// </summary>
    public static StoreSkinItem m_SelectInfo;
    public static ExchangePieceSkinItem m_ExchangePieceSelectInfo;

    public static Delegates.VoidCallback OnSelectedItemChanged;
    public static Delegates.VoidCallback OnSelectedExchangeItemChanged;
    public static Delegates.VoidCallback OnHasNewSkins;
    public static void AddNewSkins(int skinID)
    {
        // Skips duplicates and skins already owned. A successful add turns on the lobby's new-skin
        // icon when the lobby UI exists.
        if (m_NewsSkins.IndexOf(skinID) == -1 && !LocalPlayerDatabase.IsSkinOwned(skinID))
        {
            m_NewsSkins.Add(skinID);
            if (GameLobbyUI.Inst != null)
            {
                GameLobbyUI.Inst.m_NewSkinIcon.gameObject.SetActive(true);
            }
        }
    }

    public static void Reset()
    {
        // Replaces the list instead of clearing it, so code still holding the old list reference
        // keeps its contents.
        m_NewsSkins = new List<int>();
        if (GameLobbyUI.Inst != null)
        {
            GameLobbyUI.Inst.m_NewSkinIcon.gameObject.SetActive(false);
        }
    }
}
