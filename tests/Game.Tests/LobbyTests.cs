/*
 * Checks three lobby features against the local web server: a wheel spin, an exchange code that
 * pays only once, and settings that persist across a restart. The constructor loads the Error,
 * DropItem and Lottery tables into LocalResources, because the spin and exchange checks look up
 * prize slots and item types there. Each server test logs in as a guest and snapshots the balances
 * it cares about. It then sends one request through GameHttpManager, refreshes LocalPlayerDatabase
 * and compares the new values with the snapshot. The settings test uses no server; it writes
 * GameSettings values, destroys the component, and reads them back through a new instance.
 */
using System.Linq;
using GameMessages;
using UnityEngine;
using Xunit;

/// <summary>
/// The lobby's wheel, exchange codes and settings through src's classes (LocalPlayerDatabase, GameHttpManager,
/// GameSettings), against the stand-in web server started in this process.
/// </summary>
public class LobbyTests : ServerTest
{
    public LobbyTests()
    {
        // The HTTP manager has to exist before any test calls Send or a LocalPlayerDatabase method
        // that uses it.
        AddGameHttpManager();
        CSVReader.LoadCSVTable(Resources.Load<TextAsset>("Tables/Error").text, out LocalResources.ErrorTable, 0);
        CSVReader.LoadCSVTable(Resources.Load<TextAsset>("Tables/DropItem").text, out LocalResources.DropItemTable, 0);
        CSVReader.LoadCSVTable(Resources.Load<TextAsset>("Tables/Lottery").text, out LocalResources.LotteryTable, 0);
    }

    /// <summary>
    /// RefreshAssetsInfo returns an object whose onSuccess is set to Call's completion callback.
    /// The player's assets have therefore been refreshed by the time Call returns.
    /// </summary>
    static void RefreshAssets() { Call(ok => LocalPlayerDatabase.RefreshAssetsInfo().onSuccess = ok); }

    /// <summary>
    /// Adds up pieceNum over every owned-piece entry with this skinID, so duplicate entries are
    /// summed and a skin with no entries gives 0. The spin test passes 0 to count universal debris.
    /// </summary>
    static int Pieces(int skinID) { return LocalPlayerDatabase.PlayerInfo.skinsOwnedPiece.Where(s => s.skinID == skinID).Sum(s => s.pieceNum); }

    [Fact]
    public void WheelSpinLowersSpinsLeftAndPaysThePrize()
    {
        Call(ok => LocalPlayerDatabase.TouristLogin(ok));
        Call(ok => LocalPlayerDatabase.RefreshCarnivalInfo(ok));
        RefreshAssets();
        // These spin count and balance snapshots are the baseline for every later comparison, so
        // they must be taken after both refreshes.
        int spins = LocalPlayerDatabase.CarnivalInfo.remainTimes;
        HttpResponsePlayerInfo before = LocalPlayerDatabase.PlayerInfo;
        int gold = before.gold, diamonds = before.diamonds;
        Assert.True(spins > 0);

        HttpResponseWheelClick spin = null;
        Call(ok => GameHttpManager.Inst.Send<HttpResponseWheelClick>(new HttpRequestWheelClick(), r => spin = r, ok));
        // The lottery table is indexed by the returned gridID, so the slot's ItemID and ItemCount
        // must match what the server paid.
        LotteryItem slot = LocalResources.LotteryTable[spin.gridID];
        Assert.Equal(slot.ItemID, spin.itemID);
        Assert.Equal(slot.ItemCount, spin.itemCount);
        DropItem item = LocalResources.DropItemTable.Get(spin.itemID);

        // A raffle ticket is one more spin.
        Call(ok => LocalPlayerDatabase.RefreshCarnivalInfo(ok));
        // For example, with 3 spins and a raffle prize of count 2, both the response and the
        // refreshed carnival info should show 3 - 1 + 2 = 4. Any other prize type adds nothing,
        // leaving 2.
        int won = item.Type == DropItemType.Raffle ? spin.itemCount : 0;
        Assert.Equal(spins - 1 + won, spin.remainTimes);
        Assert.Equal(spins - 1 + won, LocalPlayerDatabase.CarnivalInfo.remainTimes);

        RefreshAssets();
        HttpResponsePlayerInfo after = LocalPlayerDatabase.PlayerInfo;
        // Each balance rises only when the prize is of that balance's type. For example, gold 100
        // and a Gold prize of 50 should give 150, while diamonds stay unchanged.
        Assert.Equal(gold + (item.Type == DropItemType.Gold ? spin.itemCount : 0), after.gold);
        Assert.Equal(diamonds + (item.Type == DropItemType.Diamond ? spin.itemCount : 0), after.diamonds);
        if (item.Type == DropItemType.Skin) Assert.Contains(after.skinsOwned, s => s.skinID == item.TypeId);
        if (item.Type == DropItemType.SkinPiece) Assert.Equal(spin.itemCount, Pieces(item.TypeId));
        // Universal debris is counted under skinID 0, not under the item's TypeId.
        if (item.Type == DropItemType.UniversalDebris) Assert.Equal(spin.itemCount, Pieces(0));

        // Every prize is on the player's win list, a thing (sent by post) only there.
        HttpResponseWheelFlushRewardMy mine = null;
        Call(ok => GameHttpManager.Inst.Send<HttpResponseWheelFlushRewardMy>(new HttpRequestWheelFlushRewardMy(), r => mine = r, ok));
        // A fresh guest has made exactly one spin, so its win list must hold exactly one entry.
        WheelRewardInfo win = Assert.Single(mine.rewardList);
        Assert.Equal(LocalPlayerDatabase.LoginInfo.roleID, win.roleID);
        Assert.Equal(spin.itemID, win.itemID);
        // A lottery slot with Entity 1 is reported as a super reward, and every other slot is not.
        Assert.Equal(slot.Entity == 1, win.isSuperReward);
    }

    [Fact]
    public void ExchangeCodeGivesItsRewardOnce()
    {
        Call(ok => LocalPlayerDatabase.TouristLogin(ok));
        int gold = LocalPlayerDatabase.PlayerInfo.gold;

        HttpResponseExchangeRewards first = null;
        Call(ok => GameHttpManager.Inst.Send<HttpResponseExchangeRewards>(new HttpRequestExchangeRewards { exchangeCode = "GUIDE1" }, r => first = r, ok));
        ExchangeRewardInfo reward = Assert.Single(first.rewards);
        // The test depends on this code paying a single Gold item, so the gold balance is the only
        // thing it compares.
        Assert.Equal(DropItemType.Gold, LocalResources.DropItemTable.Get(reward.itemID).Type);
        Call(ok => LocalPlayerDatabase.RefreshPlayerInfo(ok));
        Assert.Equal(gold + reward.itemCount, LocalPlayerDatabase.PlayerInfo.gold);

        // The second time the server refuses it: no rewards come, and nothing is paid.
        HttpResponseExchangeRewards second = null;
        bool done = false;
        // SendNoWait reports completion through the third callback, and the test waits on that
        // callback. The response callback is expected not to run for a refused code, which leaves
        // second null.
        GameHttpManager.Inst.SendNoWait<HttpResponseExchangeRewards>(new HttpRequestExchangeRewards { exchangeCode = "GUIDE1" }, r => second = r, () => done = true);
        RunUntil(() => done);
        Assert.Null(second);
        Call(ok => LocalPlayerDatabase.RefreshPlayerInfo(ok));
        // The balance must still equal the first payout, so the repeated code paid nothing more.
        Assert.Equal(gold + reward.itemCount, LocalPlayerDatabase.PlayerInfo.gold);
    }

    static GameSettings StartSettings()
    {
        // Clears the singleton so that an instance left from the previous start is not reused.
        GameSettings.Inst = null;
        GameObject go = new GameObject("GameSettings");
        // Unity defers Awake on an inactive object until it is activated. The localization table
        // is therefore in place before the component's startup code runs.
        go.SetActive(false);
        GameSettings s = go.AddComponent<GameSettings>();
        s.m_LocalizationTable = new DynamicTextAsset { name = "Localization" };
        go.SetActive(true);
        return s;
    }

    [Fact]
    public void SettingsChangeOutlivesARestart()
    {
        GameSettings s = StartSettings();
        // These are the defaults for a fresh store; the values written below must differ from them
        // for the round trip to prove anything.
        Assert.True(s.MusicEnable);
        Assert.False(s.HandStatus);
        s.MusicEnable = false;
        s.HandStatus = true;
        s.BulletScreenStatus = false;
        s.SwiperType = SwiperInputType.Arrow;
        s.SavePlayerSettings();

        // A new start: the stored values are read again by a new GameSettings.
        UnityEngine.Object.DestroyImmediate(s.gameObject);
        // Makes the new instance read the saved values from the store rather than from anything
        // cached in memory.
        PlayerPrefs.Reload();
        s = StartSettings();
        Assert.False(s.MusicEnable);
        // Sound and voice chat were never changed, so they must keep their defaults after the
        // reload.
        Assert.True(s.SoundEnable);
        Assert.True(s.HandStatus);
        Assert.False(s.BulletScreenStatus);
        Assert.True(s.VoiceChatStatus);
        Assert.Equal(SwiperInputType.Arrow, s.SwiperType);
    }
}
