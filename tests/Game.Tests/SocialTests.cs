/*
 * Checks follows, friends, flowers and ranks for two guests that take turns on the same local web
 * server. The constructor builds a lobby with a tips box and a hidden player detail popup out of
 * plain GameObjects, using Child to make each piece. It then logs in the second guest and then
 * this device's guest, so every test starts as the first guest. A test switches sides by calling
 * Login again, which also refreshes the follow list used by IsInFollowList and IsInFriendList.
 * Each test adds the UI it needs through Scene, which builds an extra additive scene and runs one
 * frame. It then reads the rows that the UI creates from server data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameMessages;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Follows, friends, flowers and ranks through src's classes (LocalPlayerDatabase and the lobby's
/// social screens) against the stand-in web server started in this process, with two guests.
/// </summary>
public class SocialTests : ServerTest
{
    UIPopup m_Detail;
    /// <summary>
    /// These are the role IDs of the first guest (this device's) and the second guest.
    /// </summary>
    uint m_A, m_B;

    public SocialTests()
    {
        PlayerPrefs.SetInt("FlowerAutoConfirm", 1);
        // The lobby with its tips and the player detail popup; the scene wiring fills the rest.
        Scene(() =>
        {
            AddGameHttpManager();
            UILobby lobby = new GameObject("Lobby").AddComponent<UILobby>();
            lobby.m_PopupContainer = Child<RectTransform>(lobby.transform, "Popups");
            UITipsBox tips = lobby.m_TipsBox = Child<UITipsBox>(lobby.transform, "Tips");
            tips.m_TipsItemTemplate = Child<RectTransform>(tips.transform, "Item").gameObject;
            Child<Text>(tips.m_TipsItemTemplate.transform, "Text");
            m_Detail = Child<UIPopup>(lobby.m_PopupContainer, "PlayerDetail");
            PlayerDetailUI detail = m_Detail.gameObject.AddComponent<PlayerDetailUI>();
            detail.m_PlayerInfo = Child<PlayerInfoUI>(m_Detail.transform, "Info");
            detail.m_PlayerInfo.m_Grade = Grade(detail.m_PlayerInfo.transform);
            detail.m_FlowerButton = Child<FlowerButton>(m_Detail.transform, "Flower");
            detail.m_FlowerButton.gameObject.AddComponent<Button>();
            detail.m_FlowerRank = FlowerRank(m_Detail.transform);
            // The popup starts hidden and is shown only when a button or row opens it.
            m_Detail.gameObject.SetActive(false);
        });
        // The second guest logs in first, so the first guest's login leaves it as the current user
        // when each test begins.
        m_B = Login("second-guest");
        m_A = Login(null);
    }

    static void Scene(Action objects)
    {
        // The key is made unique by appending the current scene count, so each call registers a
        // new entry.
        Engine.Scenes.Add(new KeyValuePair<string, Action>("SocialTest" + Engine.Scenes.Count, objects));
        // Additive loading keeps the lobby scene loaded while the new scene is added.
        Engine.BuildScene(Engine.Scenes.Count - 1, LoadSceneMode.Additive);
        // One frame lets the new components start before the test uses them.
        Engine.Frame();
    }

    static T Child<T>(Transform parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        // Returns the component if the object already has it, as happens for RectTransform, and
        // otherwise adds it.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    // A grade that can show the locked hint, as guests have no grade yet.
    static GradeItem Grade(Transform parent)
    {
        GradeItem g = Child<GradeItem>(parent, "Grade");
        g.m_Locked = Child<Text>(g.transform, "Locked").gameObject;
        return g;
    }

    // A scroll list's content under its view, scrolled so that the list asks for its first rows.
    static Transform Content(Transform parent)
    {
        RectTransform content = Child<RectTransform>(Child<RectTransform>(parent, "View"), "Content");
        content.anchoredPosition = new Vector2(0, 1);
        return content;
    }

    FlowerRankUI FlowerRank(Transform parent)
    {
        FlowerRankUI ui = Child<FlowerRankUI>(parent, "FlowerRank");
        ui.m_Content = Child<RectTransform>(ui.transform, "Content");
        ui.m_ItemTemplate = Child<FlowerRankItem>(ui.transform, "Item");
        // The template's rows open the same detail popup that the lobby holds.
        ui.m_ItemTemplate.m_PlayerDetailUI = m_Detail;
        return ui;
    }

    /// <summary>Logs in as a guest: this device's, or another device's through the same login sequence.</summary>
    static uint Login(string device)
    {
        if (device == null)
            Call(ok => LocalPlayerDatabase.TouristLogin(ok));
        else
            Call(ok => typeof(LocalPlayerDatabase).GetMethod("Login", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { device, "", GameMessages.PlatformID.Tourist, ok, null }));
        // The follow list is refreshed after every login, so the friend and follow checks describe
        // the guest that is now current.
        Call(ok => LocalPlayerDatabase.RefreshFollowList(ok));
        return LocalPlayerDatabase.LoginInfo.roleID;
    }

    /// <summary>
    /// Account names are read from the server's player store, the same names the UI must show.
    /// </summary>
    string Name(uint id) { return m_Web.Handlers.Players[id].accountName; }

    [Fact]
    public void FollowingBothWaysMakesFriends()
    {
        // The first guest finds the second by name and follows it.
        HttpRequestSearchAccount search = new HttpRequestSearchAccount();
        search.searchAccountName = Name(m_B);
        // A search by exact account name must find only the second guest.
        HttpResponseFollowDetails found = Send(search);
        Assert.Equal(new[] { m_B }, found.roleID);
        Call(ok => LocalPlayerDatabase.Follow(m_B, ok));
        Assert.True(LocalPlayerDatabase.IsInFollowList(m_B));
        // A one-way follow does not make the two guests friends yet.
        Assert.False(LocalPlayerDatabase.IsInFriendList(m_B));

        // The second sees a new fan in its fans list.
        Login("second-guest");
        HttpResponseModuleStatus status = Send(new HttpRequestModuleStatus());
        // The status is read at the position where the module array holds 1, and a value of 1
        // there reports the new fan.
        Assert.Equal(1, status.status[Array.IndexOf(status.module, 1)]);
        GameRuntimeMP.NewFansNotificationState = ArrayUtility.Create(1, true);
        SocialViewUI fans = null;
        SocialItem template = null;
        Scene(() =>
        {
            fans = new GameObject("Fans").AddComponent<SocialViewUI>();
            fans.m_FollowType = FollowType.FANS;
            fans.m_Content = Content(fans.transform);
            template = Child<SocialItem>(fans.transform, "Item");
            template.m_Grade = Grade(template.transform);
            template.m_FollowStatus = Child<FollowStateItem>(template.transform, "Follow");
            template.m_PlayerSpaceButton = Child<PlayerSpaceButton>(template.transform, "Space");
            template.m_PlayerSpaceButton.m_PlayerDetailUI = m_Detail;
            fans.m_ItemTemplate = template.gameObject;
        });
        // The relation counts are refreshed before the fans view is opened.
        Call(ok => LocalPlayerDatabase.RefreshRelationCount().onSuccess = ok);
        fans.OnEnterUI();
        // The view's items are cleared, and the wait then lasts until exactly one row is built
        // from the server's fan list.
        fans.ClearItems();
        RunUntil(() => fans.m_Content.childCount == 1);
        SocialItem row = fans.m_Content.GetChild(0).GetComponent<SocialItem>();
        Assert.Equal(Name(m_A), row.m_AccountName.text);
        Assert.False(row.m_FriendFlag.activeSelf);
        Assert.True(row.m_NewStatus.activeSelf);
        // The row shows the fan as new, not yet a friend, and offers to follow back.
        Assert.True(row.m_FollowStatus.m_ToFollowStatus.activeSelf);

        // It follows back from the row: now both are friends.
        row.m_FollowStatus.OnFollowClicked();
        RunUntil(() => LocalPlayerDatabase.IsInFriendList(m_A));
        // One frame lets the row update after the friend list changes.
        Engine.Frame();
        Assert.True(row.m_FriendFlag.activeSelf);
        Assert.True(row.m_FollowStatus.m_FollowedStatus.activeSelf);

        // Opening the fan's space shows its details and marks the fan as seen.
        PointerInput.Click(row.m_PlayerSpaceButton.gameObject);
        RunUntil(() => UILobby.Current.CurrentPopup() == m_Detail);
        Assert.Equal(string.Format(Localization.PlayerSpaceFormat, Name(m_A)), m_Detail.GetComponent<PlayerDetailUI>().m_Title.text);
        Engine.Frame();
        // The new mark is gone a frame after the fan's details were opened.
        Assert.False(row.m_NewStatus.activeSelf);

        // The first sees the friend, and the counts of both ways.
        Login(null);
        Assert.True(LocalPlayerDatabase.IsInFriendList(m_B));
        Call(ok => LocalPlayerDatabase.RefreshRelationCount().onSuccess = ok);
        Assert.Equal(1, LocalPlayerDatabase.PlayerInfo.followNum);
        Assert.Equal(1, LocalPlayerDatabase.PlayerInfo.fansNum);
        // Each count is 1: one follow, one fan, and one friend where the two follows meet.
        Assert.Equal(1, LocalPlayerDatabase.PlayerInfo.friendNum);

        // Unfollowing ends the friendship for both.
        Call(ok => LocalPlayerDatabase.CancelFollow(m_B, ok));
        Assert.False(LocalPlayerDatabase.IsInFriendList(m_B));
        Login("second-guest");
        Assert.True(LocalPlayerDatabase.IsInFollowList(m_A));
        // After the first guest unfollows, the second still follows it but the two are no longer
        // friends.
        Assert.False(LocalPlayerDatabase.IsInFriendList(m_A));
    }

    [Fact]
    public void AFlowerCostsCoinsAndShowsInTheReceiversList()
    {
        int gold = LocalPlayerDatabase.PlayerInfo.gold;
        // The flower price comes from the settings fetched at login, and the test needs it to be
        // positive.
        int cost = LocalPlayerDatabase.Settings.flowerCostCoin;
        Assert.True(cost > 0);
        FlowerButton button = null;
        Scene(() =>
        {
            button = Child<FlowerButton>(new GameObject("Flower").transform, "Button");
            button.gameObject.AddComponent<Button>();
            button.m_CoinCost = new GameObject("Cost");
            Child<Text>(button.m_CoinCost.transform, "Text");
        });
        // The button is aimed at the second guest before the click.
        button.SetFlowerInfo(m_B, Name(m_B));
        bool sent = false;
        button.OnFlowerSent = () => sent = true;
        PointerInput.Click(button.gameObject);
        RunUntil(() => sent);
        Assert.Equal(gold - cost, LocalPlayerDatabase.PlayerInfo.gold);
        // The charge shows both locally and in the server's player store.
        Assert.Equal(gold - cost, m_Web.Handlers.Players[m_A].gold);

        // The receiver's flower list shows the sender.
        Login("second-guest");
        Call(ok => LocalPlayerDatabase.RefreshRelationCount().onSuccess = ok);
        // The receiver's total counts the one flower just sent.
        Assert.Equal(1, LocalPlayerDatabase.PlayerInfo.flowerTotalNum);
        FlowerRankUI list = null;
        Scene(() => list = FlowerRank(new GameObject("Flowers").transform));
        list.OnEnterUI();
        RunUntil(() => list.m_Content.childCount == 1);
        FlowerRankItem row = list.m_Content.GetChild(0).GetComponent<FlowerRankItem>();
        Assert.Equal(Name(m_A), row.m_AccountName.text);
        // The row shows the count through the same localized format that the UI uses.
        Assert.Equal(string.Format(Localization.FlowerReceiveNumFormat, 1), row.m_FlowerNum.text);

        // Its row opens the sender's details.
        row.ShowPlayerDetail();
        // Showing the row's details opens the shared popup as the current one.
        Assert.Same(m_Detail, UILobby.Current.CurrentPopup());
        Assert.Equal(Name(m_A), m_Detail.GetComponent<PlayerDetailUI>().m_Title.text);
    }

    [Fact]
    public void RanksListThePlayersInScoreOrderWithTheOwnRow()
    {
        // Two flowers to the second guest, one back to the first.
        Call(ok => LocalPlayerDatabase.SendFlower(m_B, false, ok));
        Call(ok => LocalPlayerDatabase.SendFlower(m_B, false, ok));
        Login("second-guest");
        // After this, the second guest holds 2 flowers and the first holds 1.
        Call(ok => LocalPlayerDatabase.SendFlower(m_A, false, ok));
        Login(null);

        RankViewUI view = null;
        Scene(() =>
        {
            view = new GameObject("Ranks").AddComponent<RankViewUI>();
            view.m_RankType = RankType.FLOWER_ALL_RANK;
            view.m_Content = Content(view.transform);
            // Two sets of fields are built: one for the row template used for every player, and
            // one for the fixed row that shows the current player.
            foreach (bool self in new[] { false, true })
            {
                RankViewUI.ItemParams item = new RankViewUI.ItemParams();
                Transform t = Child<RectTransform>(view.transform, self ? "Self" : "Item");
                Child<RectTransform>(t, "Info");
                item.m_Rank = Child<UIRankText>(t, "Rank");
                item.m_Account = Child<Text>(t, "Name");
                item.m_Param1 = Child<Text>(t, "Param1").gameObject;
                if (self) { view.m_SelfItem = item; view.m_SelfItemObject = t.gameObject; }
                else { view.m_OtherItem = item; view.m_OtherItemTemplate = t.gameObject; }
            }
        });
        view.OnEnterUI();
        // Only two guests have flowers, so the rank list should build two rows.
        RunUntil(() => view.m_Content.childCount == 2);
        string[] names = Enumerable.Range(0, 2).Select(i => view.m_Content.GetChild(i).Find("Name").GetComponent<Text>().text).ToArray();
        string[] values = Enumerable.Range(0, 2).Select(i => view.m_Content.GetChild(i).Find("Param1").GetComponent<Text>().text).ToArray();
        // Rows come in descending flower order: the second guest with 2, then the first with 1.
        Assert.Equal(new[] { Name(m_B), Name(m_A) }, names);
        Assert.Equal(new[] { "2", "1" }, values);
        // The first guest's own row reports second place.
        Assert.Equal("2", view.m_SelfItem.m_Rank.text);
        Assert.Equal(Name(m_A), view.m_SelfItem.m_Account.text);

        // With no game played, the length rank lists nobody and the own row is unranked.
        HttpRequestRanks length = new HttpRequestRanks();
        length.rankType = (int)RankType.LENGTH_ALL_RANK;
        length.endID = 9;
        HttpResponseRanks ranks = Send(length);
        // The length rank is requested with an endID of 9, and the response is expected to list
        // only the first guest and report a selfRank of 0.
        Assert.Equal(new[] { m_A }, ranks.roleID);
        Assert.Equal(0, ranks.selfRank);
    }
}
