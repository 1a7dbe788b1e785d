/*
 * Drives store purchases, piece composition and exchange, and box unlocking and opening through
 * LocalPlayerDatabase and GameHttpManager against the web server that ServerTest starts for each
 * test. The constructor sets up the HTTP manager, a lobby with a tips box, the tables, a guest
 * login and the store, in that order, so every test starts from a fresh player and store. Tests
 * change the server's record of the player directly through Me or AssetsOf, then refresh the
 * client to see the change. Call waits for success, Try reports success or failure, and Send
 * returns the response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameMessages;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The store and the boxes through src's LocalPlayerDatabase and GameHttpManager, against the stand-in web server
/// started in this process.
/// </summary>
public class StoreTests : ServerTest
{
    /// <summary>
    /// The tips box under the lobby; AssertTip searches the Text components under it.
    /// </summary>
    UITipsBox m_Tips;

    public StoreTests()
    {
        // The HTTP manager comes first because the login and store refresh below are sent through
        // it to this test's server.
        AddGameHttpManager();
        // A lobby, where a refusal shows as a tip.
        GameObject lobby = new GameObject("Lobby");
        lobby.AddComponent<UITweenManager>();
        m_Tips = new GameObject("Tips").AddComponent<UITipsBox>();
        // The template is an object carrying a Text, so each tip made from it has a Text that
        // AssertTip can find.
        m_Tips.m_TipsItemTemplate = new GameObject("Item").AddComponent<Text>().gameObject;
        lobby.AddComponent<UILobby>().m_TipsBox = m_Tips;
        // The tables GameSettings loads in the lobby.
        CSVReader.LoadCSVTable(Resources.Load<TextAsset>("Tables/Skin").text, out LocalResources.SkinTable, 1);
        CSVReader.LoadCSVTable(Resources.Load<TextAsset>("Tables/Error").text, out LocalResources.ErrorTable, 0);
        CSVReader.LoadCSVTable(Resources.Load<TextAsset>("Tables/Store").text, out LocalResources.StoreTable, 0);
        CSVReader.LoadCSVTable(Resources.Load<TextAsset>("Tables/Box").text, out LocalResources.BoxTable, 0);
        CSVReader.LoadCSVTable(Resources.Load<TextAsset>("Tables/DropItem").text, out LocalResources.DropItemTable, 0);
        // Cleared so that RefreshStore fills the store from this test's server rather than keeping
        // an earlier test's store.
        LocalPlayerDatabase.SkinStoreInfo = null;
        // Call runs frames until the success callback fires; the login must finish before the
        // store refresh.
        Call(ok => LocalPlayerDatabase.TouristLogin(ok));
        Call(ok => LocalPlayerDatabase.RefreshStore(ok));
    }

    /// <summary>
    /// Passes when any tip's text contains the Error table's message for that code.
    /// </summary>
    void AssertTip(int error) { Assert.Contains(m_Tips.GetComponentsInChildren<Text>(), t => t.text.Contains(LocalResources.ErrorTable.Get(error).Error)); }

    /// <summary>
    /// The server's own record of the logged-in player, looked up by roleID; setting its fields
    /// changes what the server holds, and the client sees the change only after a refresh.
    /// </summary>
    GameServer.Player Me { get { return m_Web.Handlers.Players[LocalPlayerDatabase.LoginInfo.roleID]; } }
    /// <summary>
    /// Returns 0 when the client has no piece entry for the skin.
    /// </summary>
    static int Pieces(int skinID) { SkinPieceInfo p = LocalPlayerDatabase.FindSkinPieceInfo(skinID); return p == null ? 0 : p.pieceNum; }
    /// <summary>
    /// The refresh returns a callback object whose onSuccess is set to Call's done flag.
    /// </summary>
    static void RefreshAssets() { Call(ok => LocalPlayerDatabase.RefreshAssetsInfo().onSuccess = ok); }

    [Fact]
    public void BuysASkinWithCoinsUsesItAndKeepsItAfterARestart()
    {
        // The store item for skin 2 with the StoreData.BuyThereDaySec period.
        SkinStoreItemInfo item = LocalPlayerDatabase.FindSkinStoreItemInfo(2, StoreData.BuyThereDaySec);
        Assert.Equal(500, item.costCoin);
        int gold = LocalPlayerDatabase.PlayerInfo.gold;
        Assert.False(LocalPlayerDatabase.IsSkinOwned(2));

        Assert.True(Try(ok => LocalPlayerDatabase.BuySkin(item.id, StoreData.BuyStoreTypeOfGold, ok)));
        // The buy's success callback can fire before the client shows the skin as owned, so frames
        // run until it does.
        RunUntil(() => LocalPlayerDatabase.IsSkinOwned(2));
        Assert.Equal(gold - 500, LocalPlayerDatabase.PlayerInfo.gold);
        Assert.Equal(gold - 500, Me.gold);
        // 259200 s is 3 × 86400; the range allows up to 10 s spent in the test and 2 s of clock
        // difference.
        Assert.InRange(LocalPlayerDatabase.FindSkinsOwnedItemInfo(2).expiredTimeLeft, 259200 - 10, 259200 + 2);

        Assert.True(Try(ok => LocalPlayerDatabase.ChangeSkin(2, ok)));
        Assert.Equal(2, LocalPlayerDatabase.PlayerInfo.currentSkin.skinID);
        // A skin not owned can't be used.
        Assert.False(Try(ok => LocalPlayerDatabase.ChangeSkin(4, ok)));

        // The next login finds the choice on the server.
        LocalPlayerDatabase.PlayerInfo = null;
        // With PlayerInfo cleared, the skin values below can only come from the server's answer to
        // the new login.
        Call(ok => LocalPlayerDatabase.TouristLogin(ok));
        Assert.Equal(2, LocalPlayerDatabase.PlayerInfo.currentSkin.skinID);
        Assert.True(LocalPlayerDatabase.IsSkinOwned(2));
    }

    [Fact]
    public void RefusesABuyWithoutEnoughCoinsOrDiamonds()
    {
        // Set on the server only; the client keeps its old values until RefreshAssets.
        Me.gold = 700;
        Me.diamonds = 10;
        SkinStoreItemInfo red = LocalPlayerDatabase.FindSkinStoreItemInfo(3, StoreData.BuyThereDaySec);
        SkinStoreItemInfo gold = LocalPlayerDatabase.FindSkinStoreItemInfo(4, StoreData.BuySevenDaySec);
        Assert.Equal(800, red.costCoin);
        Assert.Equal(20, gold.costDiamond);

        // 800 coins against 700 is refused.
        Assert.False(Try(ok => LocalPlayerDatabase.BuySkin(red.id, StoreData.BuyStoreTypeOfGold, ok)));
        AssertTip(201);
        // The diamond item, 20 against 10, is refused.
        Assert.False(Try(ok => LocalPlayerDatabase.BuySkin(gold.id, StoreData.BuyStoreTypeOfGold, ok)));
        AssertTip(202);
        // After the refresh, nothing was charged and neither skin is owned.
        RefreshAssets();
        Assert.Equal(700, LocalPlayerDatabase.PlayerInfo.gold);
        Assert.Equal(10, LocalPlayerDatabase.PlayerInfo.diamonds);
        Assert.False(LocalPlayerDatabase.IsSkinOwned(3));
        Assert.False(LocalPlayerDatabase.IsSkinOwned(4));

        // With the diamonds the 7 days are bought, and a second week adds to the first.
        Me.diamonds = 40;
        // 40 diamonds pay for two buys of 20, which leaves 0.
        Assert.True(Try(ok => LocalPlayerDatabase.BuySkin(gold.id, StoreData.BuyStoreTypeOfGold, ok)));
        Assert.True(Try(ok => LocalPlayerDatabase.BuySkin(gold.id, StoreData.BuyStoreTypeOfGold, ok)));
        RefreshAssets();
        Assert.Equal(0, LocalPlayerDatabase.PlayerInfo.diamonds);
        // Two periods of 604800 s (7 × 86400) stacked on one skin.
        Assert.InRange(LocalPlayerDatabase.FindSkinsOwnedItemInfo(4).expiredTimeLeft, 2 * 604800 - 10, 2 * 604800 + 2);
    }

    [Fact]
    public void ComposesFromPiecesAndExchangesSurplusPieces()
    {
        SkinStoreItemInfo week = LocalPlayerDatabase.FindSkinStoreItemInfo(4, StoreData.BuySevenDaySec);
        Assert.Equal(10, week.needPiece);
        // canUseAll caps how many universal pieces may stand in for the skin's own pieces.
        Assert.Equal(5, week.canUseAll);
        WebHandlers.Assets a = m_Web.Handlers.AssetsOf(Me);
        a.pieces[4] = 4;
        // Server key 0 is what the client reports under StoreData.UniversalPieceId.
        a.pieces[0] = 8;
        RefreshAssets();
        Assert.Equal(4, Pieces(4));
        Assert.Equal(8, Pieces(StoreData.UniversalPieceId));

        // 4 of its own and at most 5 universal pieces are short of 10.
        Assert.False(Try(ok => LocalPlayerDatabase.BuySkin(week.id, StoreData.BuyStoreTypeOfPiece, ok)));
        a.pieces[4] = 6;
        // 6 own pieces plus 4 of the 8 universal pieces make 10, leaving 0 own and 4 universal
        // pieces.
        Assert.True(Try(ok => LocalPlayerDatabase.BuySkin(week.id, StoreData.BuyStoreTypeOfPiece, ok)));
        RunUntil(() => LocalPlayerDatabase.IsSkinOwned(4));
        Assert.Equal(0, Pieces(4));
        Assert.Equal(4, Pieces(StoreData.UniversalPieceId));
        Assert.Equal(100, LocalPlayerDatabase.PlayerInfo.diamonds);

        // 25 pieces of the owned skin make 2 universal pieces at 10:1, and 5 are left.
        a.pieces[4] = 25;
        // 2 universal pieces cost 20 pieces, so 25 − 20 = 5 stay and the universal count goes from
        // 4 to 6.
        Assert.True(Try(ok => LocalPlayerDatabase.ExchangePiece(4, 2, ok)));
        RunUntil(() => Pieces(4) == 5);
        Assert.Equal(6, Pieces(StoreData.UniversalPieceId));
        // The 5 left are short of the 10 that one universal piece needs.
        Assert.False(Try(ok => LocalPlayerDatabase.ExchangePiece(4, 1, ok)));
        // Pieces of a skin not owned stay pieces.
        a.pieces[5] = 30;
        Assert.False(Try(ok => LocalPlayerDatabase.ExchangePiece(5, 1, ok)));
        Assert.Equal(30, a.pieces[5]);
    }

    // Opens a box; its items are then in the player's assets.
    static ItemInfo[] AssertPaid(Func<ItemInfo[]> open, int cost = 0)
    {
        RefreshAssets();
        HttpResponsePlayerInfo me = LocalPlayerDatabase.PlayerInfo;
        int gold = me.gold, diamonds = me.diamonds - cost;
        Dictionary<int, int> pieces = me.skinsOwnedPiece.ToDictionary(p => p.skinID, p => p.pieceNum);
        // A negative expiry timestamp marks a skin owned for ever.
        HashSet<int> forever = new HashSet<int>(me.skinsOwned.Where(s => s.expiredTimeStamp < 0).Select(s => s.skinID));
        ItemInfo[] items = open();
        Assert.NotEmpty(items);
        foreach (ItemInfo i in items)
        {
            DropItem d = LocalResources.DropItemTable.Get(i.itemID);
            if (d.Type == DropItemType.Gold) gold += i.itemCount;
            else if (d.Type == DropItemType.Diamond) diamonds += i.itemCount;
            // A skin owned for ever is exchanged for universal pieces.
            else if (d.Type == DropItemType.Skin && forever.Add(d.TypeId)) { }
            else { int k = d.Type == DropItemType.Skin ? 0 : d.TypeId; pieces[k] = pieces.GetValueOrDefault(k) + i.itemCount; }
        }
        RefreshAssets();
        Assert.Equal(gold, me.gold);
        Assert.Equal(diamonds, me.diamonds);
        foreach (KeyValuePair<int, int> p in pieces) Assert.Equal(p.Value, Pieces(p.Key));
        foreach (int skin in forever) Assert.True(StoreData.HasForeverOfSkin(skin));
        return items;
    }

    [Fact]
    public void UnlocksSkipsWithDiamondsAndOpensBoxes()
    {
        // A new player's first box waits in slot 0.
        Call(ok => LocalPlayerDatabase.RefreshBoxList(ok));
        // Slot 0 has no unlock end time yet.
        BoxItemInfo first = LocalPlayerDatabase.FindOneBoxListInfo(0);
        Assert.Single(LocalPlayerDatabase.BoxListInfo.boxList);
        Assert.Equal(0, first.cdEndTimestamp);
        BoxInfo box = LocalResources.BoxTable.Get(first.boxID);
        // Given on the server; it takes the next slot, 1.
        BoxItemInfo second = m_Web.Handlers.GiveBox(Me, 2, BoxType.Store);
        Assert.Equal(1, second.boxPosition);

        // One box unlocks at a time.
        HttpResponseBoxUnlock unlock = Send(new HttpRequestBoxUnlock { boxPosition = 0 });
        // The end time is OpenCostTime minutes from now, in seconds, with 5 s of slack below and 2
        // s above.
        Assert.InRange(unlock.cdEndTimestamp - UtcTimeStamp.Now, box.OpenCostTime * 60 - 5, box.OpenCostTime * 60 + 2);
        // Send bypasses LocalPlayerDatabase, so the client's box list is updated by hand.
        LocalPlayerDatabase.UpdateBoxListInfo(unlock.boxPosition, unlock.cdEndTimestamp);
        // Refused while slot 0 is unlocking.
        Assert.False(Try(ok => GameHttpManager.Inst.Send<HttpResponseBoxUnlock>(new HttpRequestBoxUnlock { boxPosition = 1 }, null, ok)));

        // Skipping costs the minutes left times the price of a minute: 60 at 0.1.
        Assert.Equal(60, box.OpenCostTime);
        // 60 minutes left at 0.1 a minute gives a cost of 6 diamonds.
        AssertPaid(() => Send(new HttpRequestBoxOpenByPosition { boxPosition = 0 }).itemList, 6);
        Call(ok => LocalPlayerDatabase.RefreshBoxList(ok));
        Assert.Null(LocalPlayerDatabase.FindOneBoxListInfo(0));
        Assert.NotNull(LocalPlayerDatabase.FindOneBoxListInfo(1));

        // Without the diamonds a locked box stays; once its time is up it opens free.
        Me.diamonds = 1;
        // 1 diamond can't pay for skipping box 1's wait.
        Assert.False(Try(ok => GameHttpManager.Inst.Send<HttpResponseBoxOpenByPosition>(new HttpRequestBoxOpenByPosition { boxPosition = 1 }, null, ok)));
        AssertTip(202);
        // Moving the server's end time into the past ends the wait, so the open below costs
        // nothing.
        m_Web.Handlers.AssetsOf(Me).slots[1].cdEndTimestamp = UtcTimeStamp.Now - 1;
        AssertPaid(() => Send(new HttpRequestBoxOpenByPosition { boxPosition = 1 }).itemList);
        Call(ok => LocalPlayerDatabase.RefreshBoxList(ok));
        Assert.Empty(LocalPlayerDatabase.BoxListInfo.boxList);

        // The newcomer's box opens once, by its type.
        Assert.Equal(WebHandlers.NewcomerBox, m_Web.Handlers.DueBox(Me, BoxType.Special));
        HttpRequestBoxOpenByTypeID special = new HttpRequestBoxOpenByTypeID { boxID = WebHandlers.NewcomerBox, boxType = (int)BoxType.Special };
        AssertPaid(() => Send(special).itemList);
        // A second open of the newcomer's box is refused.
        Assert.False(Try(ok => GameHttpManager.Inst.Send<HttpResponseBoxOpenByTypeID>(special, null, ok)));
        AssertTip(401);
    }
}
