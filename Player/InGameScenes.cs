// The offline scenes (Infinite and the guides): InGameSceneSP with its match values, the camera, the
// slither prefabs, BeanManager, the in-game UI and the scene's PlayMaker FSM made of src's GameActions.
using System;
using System.Collections.Generic;
using GameActions;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Registers the match scene, Infinite and the two guides through InGameScene. Because of that,
    /// building again replaces each entry instead of adding a second one.
    /// </summary>
    static void AddInGameScenes()
    {
        InGameScene("MultiPlayer", MultiPlayer);
        InGameScene("Infinite", Infinite);
        // Both guides are built by Guide and differ only in their ID, their AI count and their
        // tip. Guide 1 runs with no other slithers; guide 2 asks AdjustSceneParamsSP for 3 AI
        // slithers to run into.
        InGameScene("Guide1", () => Guide(1, 0, "滑动屏幕控制方向, 沿着箭头吃掉豆子<br>按下加速按钮完成引导"));
        InGameScene("Guide2", () => Guide(2, 3, "让其他蛇撞上你的身体, 吃掉它留下的豆子<br>按下加速按钮完成引导"));
    }

    // Takes the place of an entry of the same name, keeping the build order.
    static void InGameScene(string name, Action build)
    {
        // Example: if "Infinite" already sits at index 2 of Engine.Scenes, the new builder takes
        // index 2 and the list order stays as it was. A name not yet in the list is appended at
        // the end.
        int i = Engine.Scenes.FindIndex(s => s.Key == name);
        if (i < 0) Engine.Scenes.Add(new(name, build)); else Engine.Scenes[i] = new(name, build);
    }

    static Transform Node(Component parent, string name)
    {
        Transform t = new GameObject(name).transform;
        // Passing false keeps the new object's local position, rotation and scale at their
        // defaults. So the node sits at its parent's origin, not where the new GameObject was
        // created in the world.
        t.SetParent(parent.transform, false);
        return t;
    }

    static T UI<T>(Component parent, string name) where T : Component
    {
        RectTransform rt = Child<RectTransform>(parent, name);
        // The child itself is returned only when it already is a T, which holds for T =
        // RectTransform. For any other T, a T is added beside the RectTransform. For example,
        // UI<Button> returns a Button added to the child's object.
        return rt is T ? rt as T : rt.gameObject.AddComponent<T>();
    }

    static Text Label(Component parent, string name, string text = "")
    {
        Text t = UI<Text>(parent, name);
        // The empty default leaves the text blank for the fields that the components fill while
        // the game runs.
        t.text = text;
        return t;
    }

    static Button TextButton(Component parent, string name, string text)
    {
        Button b = UI<Button>(parent, name);
        // The caption is a Text child named "Text" under the button. Callers pass "" when the
        // caption is set later.
        Label(b, "Text", text);
        return b;
    }

    /// <summary>
    /// Keyframe(time, value) gives both keys zero tangents, so the curve eases in and out rather
    /// than running straight. Halfway between the keys it still gives their mean: Curve(0.5, 8, 3,
    /// 16) yields 12 at 1.75.
    /// </summary>
    static AnimationCurve Curve(float t0, float v0, float t1, float v1) { return new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1)); }

    /// <summary>
    /// Carries what InGameBase builds on to Infinite and Guide, which add their own HUD parts,
    /// popups and FSM states to it.
    /// </summary>
    class InGame { public InGameSceneSP sp; public PlayMakerFSM fsm; public UILobby lobby; public RectTransform hud; public InGameAccelarateButton accelerate; }

    // What both kinds of offline scene hold.
    static InGame InGameBase(float radius, uint beanCount, int aiCount)
    {
        InGameSceneSP sp = Add<InGameSceneSP>("InGameScene");
        sp.m_SceneParams.radius = radius;
        sp.m_SceneParams.initialBeanCount = beanCount;
        sp.m_ServerParams.aiCount = aiCount;
        // Every player and AI starts the match with a score of 10.
        sp.m_ServerParams.initialScore = 10;
        // A single ratio entry, whose three AI level shares of 0.5, 0.3 and 0.2 add up to 1.
        sp.m_ServerParams.aiRatio = new[] { new LocalServerSP.AIRatio { level1 = 0.5f, level2 = 0.3f, level3 = 0.2f } };
        // This calls the InGameScene overload, which builds the shared camera, prefabs, beans and
        // UI. That overload sets neither sp nor fsm, so both are filled in here afterwards.
        InGame g = InGameBase(sp, radius);
        g.sp = sp;
        // The FSM gets no states here; Infinite and Guide add all of them right after this
        // returns.
        g.fsm = sp.gameObject.AddComponent<PlayMakerFSM>();
        return g;
    }

    // What every in-game scene holds around its driver: camera, prefabs, beans, HUD and respawn screen.
    static InGame InGameBase(InGameScene sp, float radius)
    {
        InGame g = new InGame();
        // Maps 0.5 to a view of 8 and 3 to a view of 16, easing between the two as Curve
        // describes.
        sp.m_WidthToView = Curve(0.5f, 8, 3, 16);
        Camera cam = Add<PlayerCamera>("Main Camera").GetComponent<Camera>();
        // Camera.main looks cameras up by this tag.
        cam.tag = "MainCamera";
        // At z -10, the z = 0 plane lies in front of the camera, which starts over (radius,
        // radius). For a guide, that is (25, 25), and the guide paths below are placed near it.
        cam.transform.position = new Vector3(radius, radius, -10);
        sp.m_Camera = cam;
        sp.m_Background = Add<TiledBackground>("Background");
        sp.m_Background.m_Camera = cam;
        sp.m_SlitherContainer = Node(sp, "Slithers");

        // The slither prefabs, kept under an inactive holder.
        Transform prefabs = Node(sp, "Prefabs");
        // While the holder is inactive, the two templates neither run nor render in the scene.
        prefabs.gameObject.SetActive(false);
        sp.m_PlayerPrefab = Slither(prefabs, "Player", true);
        sp.m_OtherPrefab = Slither(prefabs, "Other", false);

        BeanManager beans = Add<BeanManager>("BeanManager");
        beans.gameObject.AddComponent<MeshFilter>();
        beans.gameObject.AddComponent<MeshRenderer>();
        beans.m_DevouredSpeed = Curve(0, 2, 1, 10);
        beans.m_DevouredSpeedKill = Curve(0, 4, 1, 12);
        // Both fields get the same AnimationCurve object, so a change to one at run time shows in
        // the other as well.
        beans.m_DevouredScale = beans.m_DevouredScaleKill = Curve(0, 0, 1, 1);
        // A bean value of 0 gives a scale of 0.6 and a value of 10 gives 2. A value of 5, halfway,
        // gives their mean, 1.3.
        beans.m_ValueScale = Curve(0, 0.6f, 10, 2);
        beans.m_RandomCircleRadius = Curve(0, 0, 1, 0.2f);
        beans.m_RandomCirclePeriod = Curve(0, 2, 1, 4);

        // The in-game UI: a UILobby (popups, tips, message box) whose home is the HUD.
        UILobby lobby = g.lobby = Lobby("InGameUI");
        InGameUI ui = lobby.gameObject.AddComponent<InGameUI>();
        lobby.gameObject.AddComponent<InGameAnomalyCheck>();
        lobby.m_TipsDialog = UI<UITipsDialog>(lobby, "TipsDialog");
        lobby.m_TipsDialog.gameObject.SetActive(false);
        // The HUD becomes the lobby's home, so what UILobby treats as home in a match is the HUD.
        lobby.m_Home = g.hud = UI<RectTransform>(lobby, "HUD");
        // The size is the screen's pixel size at the moment the scene is built.
        g.hud.sizeDelta = new Vector2(Screen.width, Screen.height);
        // The HUD covers the screen, as an overlay canvas does: the swipe area gets presses anywhere on it.
        g.hud.localPosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        ui.m_Black = UI<CanvasGroup>(lobby, "BlackScreen");

        SwipeController swipe = UI<SwipeController>(g.hud, "Swipe");
        ((RectTransform)swipe.transform).sizeDelta = g.hud.sizeDelta;
        swipe.m_Container = Node(swipe, "Container").gameObject;
        swipe.m_Arrow = UI<RectTransform>(swipe.m_Container.transform, "Arrow");
        swipe.m_Arrow.gameObject.AddComponent<Animator>();
        swipe.m_Swiper = UI<RectTransform>(swipe.m_Container.transform, "Swiper");
        swipe.m_Swiper.gameObject.AddComponent<CanvasGroup>();
        swipe.m_SwiperHandle = UI<RectTransform>(swipe.m_Swiper, "Handle");
        // One configuration per SwiperInputType: Arrow, Swiper.
        swipe.m_Configs = new List<SwipeController.Params>
        {
            new SwipeController.Params { m_ShowArrow = true, m_ShowSwiper = false },
            new SwipeController.Params { m_FixPosition = true, m_DefaultSwiperOffset = new Vector2(200, 200) },
        };
        g.accelerate = UI<InGameAccelarateButton>(g.hud, "Accelerate");
        g.accelerate.gameObject.AddComponent<Image>();
        // The accelerate button gets an Image as its graphic and an m_XOffset of 150.
        g.accelerate.m_XOffset = 150;

        InGameRankUI rank = UI<InGameRankUI>(g.hud, "Rank");
        rank.m_RankItemPrefab = RankItem(rank, "Item");
        rank.m_MyRank = Node(rank, "MyRank").gameObject;

        InGameMiniMap map = UI<InGameMiniMap>(g.hud, "MiniMap");
        map.m_NoFriendLayout = Node(map, "Others").gameObject;
        map.m_FriendLayout = Node(map, "Friends").gameObject;
        map.m_MiniPlayer = UI<Image>(map, "Player").gameObject;
        map.m_MiniDeadPlayer = UI<Image>(map, "Dead").gameObject;
        map.m_MiniDeadPlayer.AddComponent<CanvasGroup>();
        map.m_MiniOtherTemplate = UI<Image>(map, "Other").gameObject;
        map.m_MiniTheFristPlayer = UI<Image>(map, "First").gameObject;
        map.m_MiniMyFriendPlayer = UI<Image>(map, "Friend").gameObject;
        map.m_RankOtherColor = Color.white;

        InGameKillUI kill = UI<InGameKillUI>(g.hud, "Kills");
        kill.m_TotalKill = Label(kill, "Total");
        kill.m_ContinuousKill = Label(kill, "Continuous");
        UI<InGameCountdown>(g.hud, "Countdown").gameObject.AddComponent<Text>();

        InGameNameUI names = UI<InGameNameUI>(g.hud, "Names");
        names.m_NameItemPrefab = UI<InGameNameItem>(names, "Item");
        names.m_NameItemPrefab.gameObject.AddComponent<CanvasGroup>();
        names.m_NameItemPrefab.m_NameText = Label(names.m_NameItemPrefab, "Name");
        names.m_NameItemPrefab.m_AreaText = Label(names.m_NameItemPrefab, "Area");
        names.m_NameItemPrefab.m_BlueVipIcon = UI<BlueDiamondIcon>(names.m_NameItemPrefab, "Vip");

        // The respawn screen is placed under the lobby rather than the HUD, so it is not part of
        // the lobby's home.
        InGameReSpawnUI respawn = UI<InGameReSpawnUI>(lobby, "ReSpawn");
        CanvasGroup box = UI<CanvasGroup>(respawn, "Container");
        // The respawn contents start hidden.
        box.gameObject.SetActive(false);
        respawn.m_Container = box.gameObject;
        respawn.m_Length = Label(box, "Length");
        respawn.m_Kill = Label(box, "Kill");
        respawn.m_KillerTips = Label(box, "KillerTips");
        respawn.m_ReSpawnButton = TextButton(box, "ReSpawn", "");
        respawn.m_WitnessMode = Node(box, "Witness").gameObject;
        // The format {0:0} rounds the number to a whole one, so 4.6 is shown as 5 inside the
        // parentheses.
        respawn.m_ReSpawnFormat = "复活({0:0})";
        return g;
    }

    static InGameRankItem RankItem(Component parent, string name)
    {
        InGameRankItem item = UI<InGameRankItem>(parent, name);
        item.m_Rank = UI<UIRankText>(item, "Rank");
        item.m_Rank.m_Text = Label(item.m_Rank, "Text");
        item.m_Rank.m_Image = UI<Image>(item.m_Rank, "Image");
        item.m_Score = Label(item, "Score");
        item.m_SlitherName = Label(item, "Name");
        item.m_BlueVipIcon = UI<BlueDiamondIcon>(item, "Vip");
        item.m_IsFriend = UI<Image>(item, "Friend").gameObject;
        return item;
    }

    // A slither prefab: head with its sprite, body and glow meshes.
    static Slither Slither(Transform parent, string name, bool player)
    {
        Slither s = Child<Slither>(parent, name);
        SlitherNodeBody body = s.gameObject.AddComponent<SlitherNodeBody>();
        // Only the player prefab gets a PlayerController; the Other prefab is built without one.
        if (player) s.gameObject.AddComponent<PlayerController>();
        body.m_Head = Node(s, "Head");
        // The head sprite is created under Head, but no field keeps a reference to it.
        Child<SpriteRenderer>(body.m_Head, "Sprite");
        body.m_BodyObject = Child<MeshFilter>(s, "Body").gameObject;
        body.m_BodyObject.AddComponent<MeshRenderer>();
        body.m_GlowObject = Child<MeshFilter>(s, "Glow").gameObject;
        body.m_GlowObject.AddComponent<MeshRenderer>();
        return s;
    }

    static void Infinite()
    {
        // Infinite uses an arena radius of 50, 600 initial beans and 15 AIs, against 25, 100 and 0
        // for a guide.
        InGame g = InGameBase(50, 600, 15);
        InGameInfiniteUI info = UI<InGameInfiniteUI>(g.hud, "Infinite");
        info.m_Score = Label(info, "Score");
        info.m_Time = Label(info, "Time");
        info.m_HistoryScore = Label(info, "HistoryScore");
        Button end = TextButton(g.hud, "End", "结束");

        InGameOverInfiniteUI over = Popup<InGameOverInfiniteUI>(g.lobby, "InGameOverInfinite");
        over.gameObject.SetActive(false);
        over.m_ScoreText = Label(over, "Score");
        over.m_ScoreText.gameObject.AddComponent<UINumberEffect>().m_AnimateOnStart = true;
        over.m_TotalKillCount = Label(over, "TotalKill");
        over.m_HistoryScoreText = Label(over, "HistoryScore");
        over.m_Best = Node(over, "Best").gameObject;
        TextButton(over, "Again", "再来一局").onClick.AddListener(over.OnAgainClicked);
        Button back = TextButton(over, "Back", "返回大厅");
        // The scene's OnGameEnd event opens the over popup through the in-game lobby.
        g.sp.OnGameEnd.AddListener(() => g.lobby.Popup(over.GetComponent<UIPopup>()));

        // "Again" starts the scene anew.
        EnterMainGame enter = g.lobby.gameObject.AddComponent<EnterMainGame>();
        enter.m_GameScene = "MultiPlayer";
        enter.m_InfiniteScene = "Infinite";
        enter.m_Black = Popup<UITweenAlpha>(g.lobby, "Black").GetComponent<UIPopup>();

        // The player's first slither is created in the center, and the finished event moves the
        // FSM on to Play.
        g.fsm.AddState("Start", new CreatePlayerSlitherSP { firstInCenter = true }).On(Fsm.Finished, "Play");
        // Play moves on when End is clicked, which raises GAME END, or on PLAYER RESPAWN, which
        // goes through ReSpawn and back to Play. Back is reached only from End, by a click on the
        // over popup's Back button.
        g.fsm.AddState("Play", new UITriggerEvent { gameObject = end.gameObject, onPointerClick = new FsmEvent("GAME END") })
            .On("PLAYER RESPAWN", "ReSpawn").On("GAME END", "End");
        g.fsm.AddState("ReSpawn", new CreatePlayerSlitherSP()).On(Fsm.Finished, "Play");
        g.fsm.AddState("End", new GameEnd(), new UITriggerEvent { gameObject = back.gameObject, onPointerClick = new FsmEvent("BACK") })
            .On("BACK", "Back");
        g.fsm.AddState("Back", new BackToLobby());
    }

    static void Guide(int guideID, int aiCount, string tip)
    {
        // The base builds no AI here. The Start state's AdjustSceneParamsSP sets the guide's own
        // aiCount.
        InGame g = InGameBase(25, 100, 0);
        Button back = TextButton(g.hud, "Back", "返回");
        back.onClick.AddListener(back.gameObject.AddComponent<InGameBackToLobbyUI>().OnButtonClicked);

        InGameOverGuideUI over = Popup<InGameOverGuideUI>(g.lobby, "InGameOverGuide");
        over.gameObject.SetActive(false);
        over.m_Complete = Node(over, "Complete").gameObject;
        over.m_Reward = Node(over, "Reward").gameObject;
        over.m_GradeUp = Node(over, "GradeUp").gameObject;
        over.m_GuideName = Label(over.m_Complete.transform, "GuideName");
        over.m_GuideRewardsContainer = UI<RectTransform>(over.m_Reward.transform, "Rewards");
        over.m_GuideRewardItemTemplate = UI<InGameGuideRewardItem>(over.m_GuideRewardsContainer, "Item");
        over.m_GuideRewardItemTemplate.m_Icon = UI<Image>(over.m_GuideRewardItemTemplate, "Icon");
        over.m_ContinueButton = TextButton(over, "Continue", "继续");
        over.m_ContinueButton.onClick.AddListener(over.OnContinueClicked);
        // The popup's OnEnd sends BACK. Of the guide's states, only End turns BACK into Back.
        over.OnEnd.AddListener(() => g.fsm.SendEvent("BACK"));
        g.sp.OnGameEnd.AddListener(() => g.lobby.Popup(over.GetComponent<UIPopup>()));

        // The beans to eat: along a path ahead of the player (guide 1) or on a disc around it (guide 2),
        // shown with arrows.
        PathDirectionUI path = Add<PathDirectionUI>("GuidePath");
        // The ShapeSampler is read from the PathDirectionUI's own object, so that object has to
        // carry one.
        ShapeSampler shape = path.GetComponent<ShapeSampler>();
        shape.m_Interval = 1;
        path.m_ItemTemplate = Child<CanvasGroup>(path, "Arrow");
        path.m_AlphaBase = 0.5f;
        if (guideID == 1)
        {
            path.transform.position = new Vector3(27, 25, 0);
            // The points lie in the collider's local space. From the path's origin the line runs
            // 12 units along x, rising 1 and then falling 3, for about 12.7 units in all (4.12 +
            // 4.12 + 4.47).
            Child<EdgeCollider2D>(path, "Path").points = new[] { new Vector2(0, 0), new Vector2(4, 1), new Vector2(8, 0), new Vector2(12, -2) };
        }
        else
        {
            // For guide 2, the sampler uses the Disc shape with a CircleCollider2D of radius 4
            // instead of an edge.
            shape.m_Shape = ShapeSampler.ShapeType.Disc;
            path.transform.position = new Vector3(25, 31, 0);
            Child<CircleCollider2D>(path, "Disc").radius = 4;
        }

        // Start resets the bean count and the AI count, sets the time limit and places the player
        // in the center, in that order, before the beans are generated.
        g.fsm.AddState("Start", new AdjustSceneParamsSP { initialBeanCount = 100, compensateBeanThreshold = 0.5f, aiCount = aiCount },
            new SetInGameTimeLimit(), new CreatePlayerSlitherSP { firstInCenter = true }).On(Fsm.Finished, "Beans");
        g.fsm.AddState("Beans", new GenerateBeansFromShapeSP { shape = shape, minVal = 1, maxVal = 2 },
            new ShowUITipsDialog { show = true, message = tip, anchorTarget = g.accelerate.gameObject }).On(Fsm.Finished, "Play");
        // Pressing the accelerate button (onPointerDown, not a full click) ends the guide.
        g.fsm.AddState("Play", new UITriggerEvent { gameObject = g.accelerate.gameObject, onPointerDown = new FsmEvent("GUIDE DONE") })
            .On("PLAYER RESPAWN", "ReSpawn").On("GUIDE DONE", "Complete");
        g.fsm.AddState("ReSpawn", new CreatePlayerSlitherSP()).On(Fsm.Finished, "Play");
        // ShowUITipsDialog runs here with its default values, then GuideComplete records the
        // guide's ID before the FSM moves to End.
        g.fsm.AddState("Complete", new ShowUITipsDialog(), new GuideComplete { guideID = guideID }).On(Fsm.Finished, "End");
        g.fsm.AddState("End", new GameEnd()).On("BACK", "Back");
        g.fsm.AddState("Back", new BackToLobby());
    }
}
