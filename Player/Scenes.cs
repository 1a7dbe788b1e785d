// The scene list, in build order: each entry makes the src components of that scene and sets the
// values a scene file would have set. Serialized references are filled by the engine stand-in.
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The stand-in web server, from the GAME_SERVER setting (host:port on this machine).</summary>
    public static string Server { get { return "http://" + (Environment.GetEnvironmentVariable("GAME_SERVER") ?? "127.0.0.1:5080"); } }

    static T Add<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

    static T Child<T>(Component parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        // With false, the child keeps its local position instead of its world position.
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    // A popup of the lobby's popup layer, with its component.
    static T Popup<T>(UILobby lobby, string name) where T : Component
    {
        // m_PopupContainer must be set before any popup is made, as Lobby sets it first.
        T c = Child<T>(lobby.m_PopupContainer, name);
        // Callers fetch UIPopup from every popup. When T is already UIPopup, as for
        // QQNameOccupied, no second one is added.
        if (!(c is UIPopup)) c.gameObject.AddComponent<UIPopup>();
        return c;
    }

    static Button Wire(Component parent, string name, UnityEngine.Events.UnityAction onClick)
    {
        // The button is returned so a label can be hung under it, as the message box does.
        Button b = Child<Button>(parent, name);
        b.onClick.AddListener(onClick);
        return b;
    }

    // A UILobby with its popup layer: the message box (its labels sit on the buttons, as UIMessageBox
    // expects) and the tips box.
    static UILobby Lobby(string name)
    {
        UILobby lobby = Add<UILobby>(name);
        lobby.m_PopupContainer = Child<RectTransform>(lobby, "Popups");
        // The dimmer is made as a button, but the lobby keeps only its RectTransform.
        lobby.m_Dimmer = Child<Button>(lobby.m_PopupContainer, "Dimmer").GetComponent<RectTransform>();
        UIMessageBox box = Popup<UIMessageBox>(lobby, "MessageBox");
        box.m_Title = Child<Text>(box, "Title");
        box.m_Message = Child<Text>(box, "Message");
        // OK and Yes both call OnConfirm, and No calls OnCancel. Each field holds the Text child
        // of its button, not the button itself.
        box.m_OK = Child<Text>(Wire(box, "OK", box.OnConfirm), "Text");
        box.m_Yes = Child<Text>(Wire(box, "Yes", box.OnConfirm), "Text");
        box.m_No = Child<Text>(Wire(box, "No", box.OnCancel), "Text");
        lobby.m_MessageBox = box;
        lobby.m_TipsBox = Child<UITipsBox>(lobby, "Tips");
        // The tips item template is a Text object under the tips box.
        lobby.m_TipsBox.m_TipsItemTemplate = Child<Text>(lobby.m_TipsBox, "Item").gameObject;
        return lobby;
    }

    /// <summary>
    /// An empty asset that carries only its name.
    /// </summary>
    static DynamicTextAsset Table(string name) { return new DynamicTextAsset { name = name }; }

    /// <summary>GameSettings' values as the Loading scene sets them: its sizes and its 17 tables.</summary>
    public static void SetSettings(GameSettings s)
    {
        // The chained assignment sets both sizes to 2048.
        s.m_SkinTexSize = s.m_GlowTexSize = 2048;
        s.m_SkinTable = Table("Skin"); s.m_RandomNameTable = Table("RandomName"); s.m_ErrorTable = Table("Error");
        s.m_GradeTable = Table("Grade"); s.m_GradeMappingTable = Table("GradeMapping"); s.m_LocalizationTable = Table("Localization");
        s.m_RegionMap = Table("RegionMap"); s.m_BulletScreenTable = Table("BulletScreen"); s.m_SensitiveWords = Table("SensitiveWords");
        s.m_GuideTable = Table("Guide"); s.m_BoxTable = Table("Box"); s.m_DropItemTable = Table("DropItem"); s.m_MedalTable = Table("Medal");
        s.m_LotteryTable = Table("Lottery"); s.m_StoreTable = Table("Store"); s.m_AISkinTable = Table("AISkin"); s.m_ShareTipsTable = Table("ShareTips");
    }

    public static void Register()
    {
        // Clearing first lets Register run again without doubling entries. An entry's index is its
        // build index, and Program builds index 0.
        Engine.Scenes.Clear();
        RemoteIPRegionManager.s_queryCmd = Server + "/ipinfo?ip=";
        // Each entry is a scene name and the code that makes its objects when it is built.
        Engine.Scenes.Add(new("Intro", () =>
        {
            Add<IntroUI>("IntroUI").m_ShowTime = 3f;
        }));
        Engine.Scenes.Add(new("Loading", () =>
        {
            LoadingUI loading = Add<LoadingUI>("LoadingUI");
            // Version checks use the server root, while both route URLs point to /route on the
            // same server.
            loading.gameObject.AddComponent<AssetBundleUpdater>().m_VersionURL = Server;
            loading.m_ReleaseURL = loading.m_DevelopURL = Server + "/route";
            // These names, like m_ReloginScene below, must match entries of this list.
            loading.m_LoadingScene = "Loading";
            loading.m_LobbyScene = "Lobby";
            // A new player gets the basic guide, which LoadingUI takes from m_GuideId2.
            loading.m_GuideId1 = 2;
            loading.m_GuideId2 = 1;
            loading.m_LoadingSlither = Child<LoadingSlither>(loading, "LoadingSlither");
            loading.m_LoadingSlither.gameObject.AddComponent<MeshRenderer>();
            // The Loading scene has its own lobby, rooted at "UILobby" rather than "Lobby".
            // Command paths therefore differ between the two scenes.
            Lobby("UILobby");
            SetSettings(Add<GameSettings>("GameSettings"));
            Add<GameHttpManager>("GameHttpManager").m_ReloginScene = "Loading";
            Add<GameNetManager>("GameNetManager");
            Add<StatisticsReport>("StatisticsReport");
        }));
        Engine.Scenes.Add(new("Lobby", () =>
        {
            // In this scene the popups sit under Lobby/Popups, and the main page sits under
            // Lobby/Home.
            UILobby lobby = Lobby("Lobby");
            lobby.m_Home = Child<RectTransform>(lobby, "Home");
            GameLobbyUI ui = lobby.gameObject.AddComponent<GameLobbyUI>();
            ui.m_NameField = Child<InputField>(lobby.m_Home, "Name");
            Child<MoneyItem>(lobby.m_Home, "Money");
            // The container is the PlayerSpaceButton's object, and its Text child holds the info.
            ui.m_TopOneContainer = Child<PlayerSpaceButton>(lobby.m_Home, "TopOne").gameObject;
            ui.m_TopOneInfo = Child<Text>(ui.m_TopOneContainer.transform, "Text");
            RectTransform buttons = Child<RectTransform>(lobby.m_Home, "Buttons");
            ui.m_ButtonsPanel = buttons.gameObject;
            ui.m_GradeButton = Child<UIConstraintButton>(buttons, "Grade");
            ui.m_FriendButton = Child<UIConstraintButton>(buttons, "Friend");
            // These four buttons are kept by GameObject, while Grade and Friend are kept as
            // components.
            ui.m_SharingButton = Child<Button>(buttons, "Sharing").gameObject;
            ui.m_WitnessButton = Child<Button>(buttons, "Witness").gameObject;
            ui.m_MatchButton = Child<Button>(buttons, "Match").gameObject;
            ui.m_CarnivalButton = Child<Button>(buttons, "Carnival").gameObject;
            Wire(lobby.m_Home, "Play", ui.OnStartGameClicked);
            Wire(lobby.m_Home, "PlayTeam", ui.OnStartGameTeamClicked);
            Wire(lobby.m_Home, "Infinite", ui.OnStartInfiniteClicked);
            // The lambdas fix the guide number, so "click Lobby/Home/Guide1" calls
            // OnGuideButtonClicked(1).
            Wire(lobby.m_Home, "Guide1", () => ui.OnGuideButtonClicked(1));
            Wire(lobby.m_Home, "Guide2", () => ui.OnGuideButtonClicked(2));
            Wire(lobby.m_Home, "RandomName", ui.RandomName);
            NoticeUI notice = Popup<NoticeUI>(lobby, "Notice");
            notice.m_Content = Child<Text>(notice, "Content").gameObject;
            // The lobby UI keeps the notice's UIPopup, not the NoticeUI.
            ui.m_NoticeUI = notice.GetComponent<UIPopup>();
            ui.m_GradeSummaryUI = Popup<GradeSummaryUI>(lobby, "GradeSummary").GetComponent<UIPopup>();
            EnterMainGame enter = lobby.gameObject.AddComponent<EnterMainGame>();
            // Both names must match entries of the scene list.
            enter.m_GameScene = "MultiPlayer";
            enter.m_InfiniteScene = "Infinite";
            enter.m_Black = Popup<UITweenAlpha>(lobby, "Black").GetComponent<UIPopup>();
            ModuleStatusTip tip = lobby.gameObject.AddComponent<ModuleStatusTip>();
            tip.m_UpdateRebateUI = Popup<UpdateRebateUI>(lobby, "UpdateRebate").GetComponent<UIPopup>();
            tip.m_SpecialRewardUI = Popup<SpecialRewardUI>(lobby, "SpecialReward").GetComponent<UIPopup>();
            tip.m_LevelRewardUI = Popup<LevelRewardUI>(lobby, "LevelReward").GetComponent<UIPopup>();
            tip.m_GradeUpUI = Popup<GradeUpUI>(lobby, "GradeUp").GetComponent<UIPopup>();
            tip.m_QQNameOccupiedUI = Popup<UIPopup>(lobby, "QQNameOccupied");
            tip.m_FriendInvitePanel = Child<FriendInvitePanel>(lobby.m_Home, "FriendInvite");
            tip.m_FansTipText = Child<Text>(Child<Button>(lobby.m_Home, "FansTip"), "Text");
            // The container is the button that the tip text sits on.
            tip.m_FansTipContainer = tip.m_FansTipText.transform.parent.gameObject;
            tip.m_FlowerTipText = Child<Text>(Child<Button>(lobby.m_Home, "FlowerTip"), "Text");
            tip.m_FlowerTipContainer = tip.m_FlowerTipText.transform.parent.gameObject;
            AccountPopups(lobby);
            StoreAndBoxes(lobby, buttons);
            Social(lobby, buttons);
            // Last: it finds the detail and live-games popups made above.
            LobbyParts(lobby, ui, tip);
        }));
        // Guide1 and Guide2 are entries whose builders make no objects.
        Engine.Scenes.Add(new("Guide1", () => { }));
        Engine.Scenes.Add(new("Guide2", () => { }));
        // The in-game scenes are appended last, so their build indices follow Guide2.
        AddInGameScenes();
    }
}
