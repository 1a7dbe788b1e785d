// The Lobby's store and boxes, and its social, flowers, ranks, grades and live-games screens: their pages,
// popups, item templates and home buttons. References that the scene wiring would share among rows, or fill
// with the wrong scene object, are set here.
using GameMessages;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Returns the text's GameObject for the fields that hold a GameObject rather than a Text.
    /// </summary>
    static GameObject Txt(Component parent, string name) { return Child<Text>(parent, name).gameObject; }

    // A price: its text and the coin or diamond icon.
    static GameObject Cost(Component parent, string name)
    {
        StoreItemCost c = Child<StoreItemCost>(parent, name);
        Child<Text>(c, "Text");
        Child<UIStateImage>(c, "Icon");
        // Returns the object, and SkinItem reads the StoreItemCost back from it.
        return c.gameObject;
    }

    static BoxSprite Chest(Component parent)
    {
        // A BoxSprite child named "Box" with two images, Box1 and Box2.
        BoxSprite b = Child<BoxSprite>(parent, "Box");
        b.m_Box1 = Child<Image>(b, "Box1");
        b.m_Box2 = Child<Image>(b, "Box2");
        return b;
    }

    // A skin of the store, or of a grade's reward.
    static StoreSkinItem SkinItem(Component parent, string name)
    {
        // Used both for the store's item template and for the skin on the grade page.
        StoreSkinItem item = Child<StoreSkinItem>(parent, name);
        item.m_CostNum = Cost(item, "Cost").GetComponent<StoreItemCost>();
        item.m_PieceLable = Txt(item, "Pieces");
        item.m_LevelState = Txt(item, "Level");
        item.m_TechnicalRankState = Txt(item, "Grade");
        item.m_BuyBtn = Child<Button>(item, "Buy").gameObject;
        item.m_ComposeBtn = Child<Button>(item, "Compose").gameObject;
        item.m_UseBtn = Child<Button>(item, "Use").gameObject;
        item.m_ExpiredTime = Child<UITimeText>(item, "Expire").gameObject;
        return item;
    }

    // The store page (skins, buy, compose, exchange), the chest button and the box pages.
    static void StoreAndBoxes(UILobby lobby, RectTransform buttons)
    {
        // The Back button is wired to GoBack, and the lobby keeps its RectTransform.
        lobby.m_ButtonBack = Wire(lobby, "Back", lobby.GoBack).GetComponent<RectTransform>();
        // The skin preview renders into the items' textures.
        SkinPreview preview = Add<SkinPreview>("SkinPreview");
        SlitherNodeBody body = Child<SlitherNodeBody>(preview, "Slither");
        body.m_BodyObject = Child<MeshFilter>(body, "Body").gameObject;
        body.m_BodyObject.AddComponent<MeshRenderer>();
        body.m_GlowObject = Child<MeshFilter>(body, "Glow").gameObject;
        body.m_GlowObject.AddComponent<MeshRenderer>();
        // Unlike the slither prefabs, the preview's head is the transform of a SpriteRenderer.
        body.m_Head = Child<SpriteRenderer>(body, "Head").transform;
        preview.m_SlitherPreview = body.gameObject.AddComponent<SlitherPreview>();
        // The swing magnitude eases from 0 at time 0 to 1 at time 1.
        preview.m_SlitherPreview.m_SwingMagnitude = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

        BuySkinUI buy = Popup<BuySkinUI>(lobby, "BuySkin");
        // BuySkinItemUI is added to the same object as BuySkinUI, with its own expiry text.
        buy.gameObject.AddComponent<BuySkinItemUI>().m_ExpiredTime = Child<UITimeText>(buy, "Expire").gameObject;
        buy.m_BuySevenDayBtn = Wire(buy, "BuySevenDay", buy.BuySevenDay).gameObject;
        buy.m_ThirtyDayDayBtn = Wire(buy, "BuyThirtyDay", buy.BuyThirtyDay).gameObject;
        buy.m_BuyForeverBtn = Wire(buy, "BuyForever", buy.BuyForever).gameObject;
        buy.m_BuySevenDay = Cost(buy, "SevenDayCost");
        buy.m_BuyThirtyDay = Cost(buy, "ThirtyDayCost");
        buy.m_BuyForever = Cost(buy, "ForeverCost");

        ComposeSkinUI compose = Popup<ComposeSkinUI>(lobby, "ComposeSkin");
        compose.m_MyPiece = Txt(compose, "MyPieces");
        compose.m_UniversalPiece = Txt(compose, "UniversalPieces");
        compose.m_CanUsingLable = Txt(compose, "UsingUniversal");
        // The durations: one at a time, none for ever.
        ToggleGroup group = compose.gameObject.AddComponent<ToggleGroup>();
        // With switch-off allowed, all three durations can be off at once. When one duration
        // replaces another, the group turns the old one off and the new one on. Each of these
        // fires onValueChanged, so ShowInfo runs twice per switch.
        group.allowSwitchOff = true;
        GameObject Duration(string name)
        {
            Toggle t = Child<Toggle>(compose, name);
            t.group = group;
            t.onValueChanged.AddListener(on => compose.ShowInfo());
            return t.gameObject;
        }
        compose.m_BuySevenDayToggle = Duration("SevenDays");
        compose.m_BuyThirtyDayToggle = Duration("ThirtyDays");
        compose.m_BuyForeverToggle = Duration("Forever");
        compose.ComposeBtn = Wire(compose, "Compose", compose.ComposeSkin).gameObject;

        ExchangePieceUI exchange = Page<ExchangePieceUI>(lobby, "ExchangePiece");
        exchange.m_ItemPrefab = Child<ExchangePieceSkinItem>(exchange, "Item");
        exchange.m_ItemPrefab.m_PieceLable = Txt(exchange.m_ItemPrefab, "Pieces");
        // The whole exchange item is a button that selects it.
        exchange.m_ItemPrefab.gameObject.AddComponent<Button>().onClick.AddListener(exchange.m_ItemPrefab.Selected);
        exchange.m_ExchangeBtn = Wire(exchange, "Exchange", exchange.ExchangePieceBtnClick).gameObject;
        Wire(exchange, "Add", exchange.AddExchange);
        Wire(exchange, "Reduce", exchange.ReduceExchange);
        exchange.m_ExchangeNum = Child<InputField>(exchange, "Num");
        // The value is applied when editing ends, not on every keystroke.
        exchange.m_ExchangeNum.onEndEdit.AddListener(s => exchange.ChangeExchangeNum());

        // A skin is selected by a tap; its buttons open the popups for it.
        StoreUI store = Page<StoreUI>(lobby, "Store");
        StoreSkinUI skins = store.gameObject.AddComponent<StoreSkinUI>();
        skins.m_UniversalPieceLable = Txt(store, "UniversalPieces");
        // The store's item template, from which each skin row is made.
        StoreSkinItem item = skins.m_ItemPrefab = SkinItem(store, "Item");
        item.gameObject.AddComponent<UISelectableButton>().onButtonClicked.AddListener(item.OnHighlight);
        // The two popups are looked up once and captured by the listeners below.
        UIPopup buyPopup = buy.GetComponent<UIPopup>(), composePopup = compose.GetComponent<UIPopup>();
        // OnHighlight is added before the popup listener on both buttons. A UnityEvent runs its
        // listeners in the order they were added, so the item is selected before the buy or
        // compose popup opens for it.
        item.m_BuyBtn.GetComponent<Button>().onClick.AddListener(item.OnHighlight);
        item.m_BuyBtn.GetComponent<Button>().onClick.AddListener(() => lobby.Popup(buyPopup));
        item.m_ComposeBtn.GetComponent<Button>().onClick.AddListener(item.OnHighlight);
        item.m_ComposeBtn.GetComponent<Button>().onClick.AddListener(() => lobby.Popup(composePopup));
        item.m_UseBtn.GetComponent<Button>().onClick.AddListener(item.OnUseClicked);
        // The exchange page is handed to ShowExchangePiecePanel when the button is clicked.
        skins.m_ExchangeBtn = Wire(store, "Exchange", () => skins.ShowExchangePiecePanel(exchange.GetComponent<UIPage>())).gameObject;
        Wire(buttons, "Store", () => lobby.GoToPage(store.GetComponent<UIPage>()));

        // Boxes: the chest button, the page of the 4 slots, the unlock popup and the opening page.
        BoxOpenUI open = Page<BoxOpenUI>(lobby, "BoxOpen");
        // The whole opening page is a button, and each tap calls ShowItem.
        open.gameObject.AddComponent<Button>().onClick.AddListener(open.ShowItem);
        open.m_Item = Child<OpenBoxCardItem>(open, "Card").gameObject;
        open.m_Icon = Child<Image>(open, "Icon").gameObject;
        open.m_Frame = Child<Image>(open, "Frame").gameObject;
        GameObject effect = Child<Animator>(open, "Effect").gameObject;
        effect.AddComponent<ChangeBoxSprite>();
        // m_BoxEffect holds a single effect, which carries a ChangeBoxSprite.
        open.m_BoxEffect = new[] { effect };

        BoxUnLockUI unlock = Popup<BoxUnLockUI>(lobby, "BoxUnlock");
        unlock.m_Box = Chest(unlock);
        unlock.m_OpenRightNow = Wire(unlock, "UnlockNow", unlock.UnLockNow).gameObject;
        unlock.m_OpenWithDimand = Wire(unlock, "OpenWithDiamond", unlock.UnLockWithDiamond).gameObject;
        unlock.m_Open = Wire(unlock, "Open", unlock.UnLock).gameObject;
        unlock.m_BoxOpenUI = open.GetComponent<UIPage>();

        BoxUI boxes = Page<BoxUI>(lobby, "Boxes");
        BoxItem slot = Child<BoxItem>(boxes, "Slot");
        // Tapping a slot shows its box's info.
        slot.gameObject.AddComponent<Button>().onClick.AddListener(slot.ShowBoxInfo);
        slot.m_Box = Chest(slot);
        slot.m_CostTimeText = Txt(slot, "CostTime");
        slot.m_TimeCountDown = Txt(slot, "CountDown");
        slot.m_Diamond = Txt(slot, "Diamond");
        // The slot template points at the unlock popup and at the opening page.
        slot.m_BoxUnLockInfoUI = unlock.GetComponent<UIPopup>();
        slot.m_BoxOpenUI = open.GetComponent<UIPage>();
        boxes.m_BoxItemTemplate = slot.gameObject;
        // The chest under the home buttons holds a TreasureBox, and its "Button" child opens the
        // boxes page.
        Wire(Child<TreasureBox>(buttons, "Chest"), "Button", () => lobby.GoToPage(boxes.GetComponent<UIPage>()));
        // The special and level reward boxes that the module status brings.
        ModuleStatusTip tip = lobby.GetComponent<ModuleStatusTip>();
        SpecialRewardUI special = tip.m_SpecialRewardUI.GetComponent<SpecialRewardUI>();
        special.m_Box = Chest(special);
        Wire(special, "Open", special.OnOpenClicked);
        LevelRewardUI level = tip.m_LevelRewardUI.GetComponent<LevelRewardUI>();
        level.m_Box = Chest(level);
        Wire(level, "Open", level.OnOpenClicked);
    }

    // ---- social, flowers, ranks, grades, live games ----

    // A grade that can show the locked hint (guests have no grade yet).
    static GradeItem Grade(Component parent)
    {
        GradeItem g = Child<GradeItem>(parent, "Grade");
        // The Locked text shows the hint described above.
        g.m_Locked = Txt(g, "Locked");
        return g;
    }

    static FollowStateItem Follow(Component parent)
    {
        FollowStateItem f = Child<FollowStateItem>(parent, "Follow");
        f.m_ToFollowStatus = Wire(f, "Follow", f.OnFollowClicked).gameObject;
        // Follow and Unfollow are two buttons, one for each follow status.
        f.m_FollowedStatus = Wire(f, "Unfollow", f.OnCancelFollowClicked).gameObject;
        return f;
    }

    static PlayerInfoUI Card(Component parent)
    {
        // A player info card with its grade.
        PlayerInfoUI c = Child<PlayerInfoUI>(parent, "Info");
        c.m_Grade = Grade(c);
        return c;
    }

    // A list's content under its view.
    static RectTransform Content(Component parent) { return Child<RectTransform>(Child<RectTransform>(parent, "View"), "Content"); }

    // A page selector of its own; a page change reloads the list.
    static UIPageSelector Pager(Component parent, UnityAction reload)
    {
        UIPageSelector s = Child<UIPageSelector>(parent, "Pager");
        // Every page change calls the reload handler that was passed in.
        s.OnPageChanged.AddListener(reload);
        return s;
    }

    static void Tab(UITabPage tabs, string name, GameObject content)
    {
        UITabButton b = Child<UITabButton>(tabs, name);
        b.m_TabContent = content;
        // Buttons are appended, so a tab's index is the order in which Tab was called.
        tabs.m_Buttons.Add(b);
    }

    static FlowerRankUI FlowerList(Component parent, PlayerDetailUI detail)
    {
        FlowerRankUI f = Child<FlowerRankUI>(parent, "FlowerRank");
        f.m_PageSelector = Pager(f, f.MarkDirty);
        FlowerRankItem row = f.m_ItemTemplate = Child<FlowerRankItem>(f, "Item");
        // Unlike SpaceButton, this reads detail directly, so detail must not be null here.
        row.m_PlayerDetailUI = detail.GetComponent<UIPopup>();
        // Tapping a row shows that player's detail.
        row.gameObject.AddComponent<Button>().onClick.AddListener(row.ShowPlayerDetail);
        return f;
    }

    static SocialViewUI SocialView(SocialUI social, string name, FollowType type, PlayerDetailUI detail)
    {
        SocialViewUI v = Child<SocialViewUI>(social, name);
        v.m_FollowType = type;
        v.m_Content = Content(v);
        // Here a page change clears the items, where the flower and friend lists call MarkDirty.
        v.m_PageSelector = Pager(v, v.ClearItems);
        // The row is a plain RectTransform child that gets its SocialItem here.
        SocialItem row = Child<RectTransform>(v, "Item").gameObject.AddComponent<SocialItem>();
        row.m_Grade = Grade(row);
        row.m_FollowStatus = Follow(row);
        row.m_PlayerSpaceButton = SpaceButton(row, detail);
        v.m_ItemTemplate = row.gameObject;
        Tab(social.m_TabPage, name, v.gameObject);
        return v;
    }

    // A rank row: its rank, name and values (a grade for the grade ranks).
    static GameObject RankRow(Component parent, string name, RankViewUI.ItemParams p, bool grade)
    {
        RectTransform row = Child<RectTransform>(parent, name);
        p.m_Rank = Child<UIRankText>(row, "Rank");
        p.m_Account = Child<Text>(row, "Account");
        // For the grade ranks, Param1 is a Grade child's object; for the others it is a text named
        // Param1.
        p.m_Param1 = grade ? Grade(row).gameObject : Txt(row, "Param1");
        p.m_Param2 = Txt(row, "Param2");
        return row.gameObject;
    }

    static void RankView(RanksUI ranks, string name, RankType type)
    {
        RankViewUI v = Child<RankViewUI>(ranks, name);
        v.m_RankType = type;
        v.m_Content = Content(v);
        // Both the other-player row and the player's own row use grade cells only for GRADE_RANK.
        v.m_OtherItemTemplate = RankRow(v, "Row", v.m_OtherItem, type == RankType.GRADE_RANK);
        v.m_SelfItemObject = RankRow(v, "Self", v.m_SelfItem, type == RankType.GRADE_RANK);
        Tab(ranks.m_RanksViewTabPage, name, v.gameObject);
    }

    // Social (follows, fans, search), friends, flowers, ranks, grades, the live games and the player detail popup.
    static void Social(UILobby lobby, RectTransform buttons)
    {
        // GameLobbyUI and ModuleStatusTip must already be on the lobby, because both are read
        // without a null check.
        GameLobbyUI ui = lobby.GetComponent<GameLobbyUI>();
        ModuleStatusTip tip = lobby.GetComponent<ModuleStatusTip>();

        FlowerConfirmUI confirm = Popup<FlowerConfirmUI>(lobby, "FlowerConfirm");
        confirm.m_RememberToggle = Child<Toggle>(confirm, "Remember");
        Wire(confirm, "OK", confirm.OnConfirmedClicked);
        PlayerDetailUI detail = Popup<PlayerDetailUI>(lobby, "PlayerDetail");
        UIPopup detailPopup = detail.GetComponent<UIPopup>();
        detail.m_PlayerInfo = Card(detail);
        detail.m_FollowState = Follow(detail);
        FlowerButton flower = detail.m_FlowerButton = Child<FlowerButton>(detail, "Flower");
        flower.gameObject.AddComponent<Button>();
        flower.m_FlowerConfirmUI = confirm.GetComponent<UIPopup>();
        flower.m_CoinCost = Child<RectTransform>(flower, "Cost").gameObject;
        Txt(flower.m_CoinCost.transform, "Text");
        // The detail popup is both the parent and the target, so rows in its own flower list
        // reopen that same popup.
        detail.m_FlowerRank = FlowerList(detail, detail);

        // The top player of the day: the click sets the player before the space opens.
        GameObject top = ui.m_TopOneContainer;
        // DestroyImmediate removes the old component at once, not at the end of the frame. So no
        // PlayerSpaceButton is left when a new one is added after the Button.
        Object.DestroyImmediate(top.GetComponent<PlayerSpaceButton>());
        top.AddComponent<Button>().onClick.AddListener(ui.OnTopOneClicked);
        top.AddComponent<PlayerSpaceButton>().m_PlayerDetailUI = detailPopup;

        SocialUI social = Page<SocialUI>(lobby, "Social");
        social.m_TabPage = Child<UITabPage>(social, "Tabs");
        // The tabs are added in the order Follows, Fans, Search. The social button and the fans
        // tip below pick tabs 0 and 1.
        SocialView(social, "Follows", FollowType.FOLLOW, detail);
        SocialView(social, "Fans", FollowType.FANS, detail);
        // Search uses FollowType.INVALID and adds a name input and a Search button.
        SocialViewUI search = SocialView(social, "Search", FollowType.INVALID, detail);
        search.m_SearchAccountName = Child<InputField>(search, "Name");
        Wire(search, "Search", search.OnClickSearch);
        UIPage socialPage = social.GetComponent<UIPage>();
        // Wire returns the Button, whose second listener opens the page after the tab is set.
        Wire(buttons, "Social", () => social.SetActiveTab(0)).onClick.AddListener(() => lobby.GoToPage(socialPage));
        tip.m_FansTipContainer.GetComponent<Button>().onClick.AddListener(tip.CloseFansTip);
        // The fans tip first closes itself (previous listener), then opens the Fans tab of the
        // social page.
        tip.m_FansTipContainer.GetComponent<Button>().onClick.AddListener(() => { social.SetActiveTab(1); lobby.GoToPage(socialPage); });

        FriendsUI friends = Page<FriendsUI>(lobby, "Friends");
        friends.m_PageSelector = Pager(friends, friends.MarkDirty);
        FriendItem friend = Child<FriendItem>(friends, "Item");
        friend.m_Grade = Grade(friend);
        friend.m_PlayerSpaceButton = SpaceButton(friend, detail);
        friend.m_InviteBtn = Wire(friend, "Invite", friend.Invite).gameObject;
        Txt(friend.m_InviteBtn.transform, "Text");
        friend.m_WatchBtn = Wire(friend, "Watch", friend.WatchGame).gameObject;
        friend.m_JoinBtn = Wire(friend, "Join", friend.JoinGame).gameObject;
        friends.m_ItemTemplate = friend.gameObject;
        Wire(friends, "OpenRoom", friends.OpenRoom);
        ui.m_FriendButton.gameObject.AddComponent<Button>();
        // The friend button gets a Button component, but the page is opened through its own
        // m_OnClick event.
        ui.m_FriendButton.m_OnClick.AddListener(() => lobby.GoToPage(friends.GetComponent<UIPage>()));

        // Child<UIPage> already is a UIPage, so Page adds nothing here.
        UIPage flowers = Page<UIPage>(lobby, "Flowers");
        FlowerList(flowers, detail);
        Wire(buttons, "Flowers", () => lobby.GoToPage(flowers));
        tip.m_FlowerTipContainer.GetComponent<Button>().onClick.AddListener(tip.CloseFlowerTip);
        tip.m_FlowerTipContainer.GetComponent<Button>().onClick.AddListener(() => lobby.GoToPage(flowers));

        RanksUI ranks = Page<RanksUI>(lobby, "Ranks");
        ranks.m_RanksButtonTabPage = Child<UITabPage>(ranks, "Kinds");
        ranks.m_RanksViewTabPage = Child<UITabPage>(ranks, "Tabs");
        // The tab order is Flower, Fans, Length, Grade, and only the Grade view uses grade cells.
        RankView(ranks, "Flower", RankType.FLOWER_ALL_RANK);
        RankView(ranks, "Fans", RankType.FANS_ALL_RANK);
        RankView(ranks, "Length", RankType.LENGTH_ALL_RANK);
        RankView(ranks, "Grade", RankType.GRADE_RANK);
        Wire(buttons, "Ranks", () => lobby.GoToPage(ranks.GetComponent<UIPage>()));

        // Grades: the current grade and the next two, with their skin, box and medals.
        GradeInfoUI grade = Page<GradeInfoUI>(lobby, "Grade");
        grade.m_Box = Chest(grade);
        // The box's tips controller shows the Tips text placed under the box.
        grade.m_Box.gameObject.AddComponent<UITipsController>().m_Tips = Txt(grade.m_Box, "Tips");
        grade.m_SkinItem = SkinItem(grade, "Skin");
        grade.m_PlayerInfo = Card(grade);
        grade.m_GradeItemTemplate = Child<Image>(grade, "Item").gameObject;
        grade.m_GradeItemTemplate.AddComponent<UISelectableButton>();
        grade.m_MedalItemTemplate = Child<Image>(grade, "Medal");
        Txt(grade.m_MedalItemTemplate, "Text");
        ui.m_GradeButton.gameObject.AddComponent<Button>();
        ui.m_GradeButton.m_OnClick.AddListener(() => lobby.GoToPage(grade.GetComponent<UIPage>()));
        GradeSummaryUI summary = ui.m_GradeSummaryUI.GetComponent<GradeSummaryUI>();
        summary.m_LastGradeSummary = Grade(summary);
        summary.m_NewGradeSummary = Grade(summary);
        summary.m_Box = Chest(summary);
        // Each of the six summary items gets a three-state note (Note0 to Note2) and a Value text.
        foreach (GradeSummaryUI.Item i in new[] { summary.m_LastRank, summary.m_TotalLength, summary.m_TotalKill, summary.m_MVP, summary.m_TrophyNum, summary.m_GameNum })
        {
            i.note = States(summary, "Note", 3);
            i.text = Child<Text>(summary, "Value");
        }
        Wire(summary, "Open", summary.OnOpenClicked);
        Wire(summary, "NewSeason", summary.OnOpenNewSeason);
        GradeUpUI up = tip.m_GradeUpUI.GetComponent<GradeUpUI>();
        up.m_GradeItem = Grade(up);
        // OK closes the grade-up popup through that popup's own GoBack.
        Wire(up, "OK", up.GetComponent<UIPopup>().GoBack);

        // The live games.
        WitnessUI witness = Popup<WitnessUI>(lobby, "Witness");
        WitnessItem game = witness.m_WitnessItemPrefab = Child<WitnessItem>(witness, "Item");
        game.m_HeadItem = Child<HeadItem>(game, "Head");
        game.m_HeadItem.m_GradeItem = Grade(game.m_HeadItem);
        // The head's space button opens the player detail popup.
        game.m_HeadItem.m_PlayerSpaceBtn = SpaceButton(game.m_HeadItem, detail);
        game.m_LeftTimeText = Child<UITimeText>(game, "LeftTime");
        Wire(game, "Watch", game.OnClickWitness);
        ui.m_WitnessButton.GetComponent<Button>().onClick.AddListener(() => lobby.Popup(witness.GetComponent<UIPopup>()));
    }
}
