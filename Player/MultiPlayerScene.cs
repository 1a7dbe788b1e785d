// The MultiPlayer scene: InGameSceneMP on the shared in-game base, with the network HUD (ping, info and system
// words), back to lobby, settings, the witness, words, flower, bullet-screen and voice-chat parts, and the
// game-over summary pages of the three play modes, opened by InGameOverEntry when the game ends.
using GameMessages;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using State = InGameSummaryUI.State;

public static partial class Scenes
{
    /// <summary>
    /// Builds the whole scene in one pass. The local functions below are only called, so their
    /// position in the method does not matter, but the call order does: Summary must allocate each
    /// m_Pages array before SummaryPage fills it.
    /// </summary>
    static void MultiPlayer()
    {
        InGameSceneMP mp = Add<InGameSceneMP>("InGameScene");
        // The shared base returns the lobby, HUD and accelerate control that every later step
        // hangs its parts on.
        InGame g = InGameBase(mp, 0);
        UILobby lobby = g.lobby;
        RectTransform hud = g.hud;
        // Continue and Join start a game from here.
        EnterMainGame enter = lobby.gameObject.AddComponent<EnterMainGame>();
        // EnterMainGame gets two scene names, one for the normal game and one for the infinite
        // mode; the names are passed as they stand.
        enter.m_GameScene = "MultiPlayer";
        enter.m_InfiniteScene = "Infinite";
        // Popup builds a UITweenAlpha node, and EnterMainGame keeps its UIPopup rather than the
        // tween itself.
        enter.m_Black = Popup<UITweenAlpha>(lobby, "Black").GetComponent<UIPopup>();
        // A button with its label, wired as a scene wires it.
        Button Press(Component parent, string name, string text, UnityAction onClick)
        {
            // Press returns the Button, so callers that need the node keep its gameObject and the
            // others drop the result.
            Button b = TextButton(parent, name, text);
            b.onClick.AddListener(onClick);
            return b;
        }
        // One confirmation popup is made before Flower, so every flower button built later points
        // at this same popup.
        FlowerConfirmUI confirm = Popup<FlowerConfirmUI>(lobby, "FlowerConfirm");
        Wire(confirm, "Confirm", confirm.OnConfirmedClicked);
        Wire(confirm, "Cancel", confirm.GetComponent<UIPopup>().GoBack);

        // A flower button: its Button, the coin cost it shows, and the confirmation popup.
        T Flower<T>(Component parent, string name) where T : FlowerButton
        {
            // The generic parameter lets result rows and best items build InGameFlowerButton with
            // the same children as the plain FlowerButton.
            T f = UI<T>(parent, name);
            TextButton(f, "Button", "送花");
            f.m_CoinCost = Label(f, "CoinCost").gameObject;
            // Each flower stores the shared popup's UIPopup, not the FlowerConfirmUI.
            f.m_FlowerConfirmUI = confirm.GetComponent<UIPopup>();
            return f;
        }

        // The ping with the network status, the server's info line and its system words (kills).
        InGameNetworkStatus net = UI<InGameNetworkStatus>(hud, "Network");
        InGameReport report = net.gameObject.AddComponent<InGameReport>();
        // The thresholds are read from the InGameReport just added, so they are that component's
        // values at this moment. The cast to int drops any fraction, and the array order is yellow
        // then red.
        net.m_Threshold = new[] { (int)report.m_NetYellowDelay, (int)report.m_NetRedDelay };
        // Both sprite arrays get three slots, and no sprite is set in them here.
        net.m_NetworkStatesWifi = new Sprite[3];
        net.m_NetworkStatesGPS = new Sprite[3];
        // The info line is a plain label whose GameObject also carries InGameInfoUI.
        Label(hud, "Info").gameObject.AddComponent<InGameInfoUI>();
        InGameSysInfo sys = UI<InGameSysInfo>(hud, "SysInfo");
        // The system words sit under a CanvasGroup node, which is stored as a GameObject and used
        // as the parent of the text and the follow item.
        sys.m_Content = UI<CanvasGroup>(sys, "Content").gameObject;
        Label(sys.m_Content.transform, "Text");
        sys.m_FollowStatus = UI<FollowStateItem>(sys.m_Content.transform, "Follow");
        Button back = TextButton(hud, "Back", "返回");
        // The handler component lives on the Back button's own GameObject, and its OnButtonClicked
        // is the button's listener.
        back.onClick.AddListener(back.gameObject.AddComponent<InGameBackToLobbyUI>().OnButtonClicked);
        // The skill UI is added to the accelerate control that the base built.
        g.accelerate.gameObject.AddComponent<InGameSkillUI>();

        SettingUI setting = Popup<SettingUI>(lobby, "Setting");
        // The HUD's Settings button opens the popup through the lobby, and its Close button goes
        // back through the same UIPopup.
        Wire(hud, "Settings", () => lobby.Popup(setting.GetComponent<UIPopup>()));
        Wire(setting, "Close", setting.GetComponent<UIPopup>().GoBack);
        // Switch builds a toggle under the settings popup and wires its click event to the given
        // handler. The returned toggle is stored in the matching SettingUI field.
        UIToggleButton Switch(string n, UnityAction onChange)
        {
            UIToggleButton t = UI<UIToggleButton>(setting, n);
            t.onButtonClicked.AddListener(onChange);
            return t;
        }
        setting.m_MusicToggle = Switch("Music", setting.OnMusicToggleChange);
        setting.m_SoundToggle = Switch("Sound", setting.OnSoundToggleChange);
        setting.m_HandleSwitch = Switch("Hand", setting.OnHandSwitchChange);
        setting.m_BulletScreenToggleButton = Switch("BulletScreen", setting.OnBulletScreenSwitchChange);
        setting.m_VoiceChatToggleButton = Switch("VoiceChat", setting.OnVoiceChatSwitchChange);
        setting.m_SwiperToggleButton = Switch("Swiper", setting.OnSwiperChange);

        // Witnessing: the viewer counts, quit and join, the auto switch, and the team switch panel.
        InGameWitnessUI witness = UI<InGameWitnessUI>(hud, "Witness");
        witness.m_TotalWitnessText = Label(witness, "Total");
        witness.m_MyWitnessText = Label(witness, "My");
        Transform ctrl = UI<RectTransform>(witness, "Ctrl");
        witness.m_CtrlUI = ctrl.gameObject;
        Press(ctrl, "Quit", "退出", witness.OnClickQuitGame);
        // Quit is only wired, while Join is also stored so the witness UI can reach its
        // GameObject.
        witness.m_JoinGameButton = Press(ctrl, "Join", "加入游戏", witness.OnClickJoinGame).gameObject;
        InGameAutoSwitchButton auto = UI<InGameAutoSwitchButton>(ctrl, "AutoSwitch");
        // The auto switch has two separate labels, one for on and one for off, rather than one
        // label with changing text.
        auto.m_TextOn = Label(auto, "On", "自动切换 开").gameObject;
        auto.m_TextOff = Label(auto, "Off", "自动切换 关").gameObject;
        InGameTeamSwitchPanel team = UI<InGameTeamSwitchPanel>(ctrl, "TeamSwitch");
        // The switch item built under the panel is kept only as a prefab for the panel's entries.
        InGameSwitchItem switchItem = UI<InGameSwitchItem>(team, "Item");
        switchItem.m_Name = Label(switchItem, "Name");
        team.m_SwitchItemPrefab = switchItem.gameObject;
        // Wire returns the created element, so the click-to-close area can be stored as a
        // GameObject that hides the panel.
        team.m_ClickToClosePanel = Wire(team, "ClickToClose", team.OnHideSwitchPanel).gameObject;
        team.m_SwitchPanelBtn = TextButton(team, "Switch", "切换").gameObject;
        team.m_SwitchPanel = UI<UITabPage>(team, "Panel");
        team.m_WitnessNameText = Label(team, "WitnessName");
        FriendInvitePanel invite = UI<FriendInvitePanel>(hud, "FriendInvite");
        invite.m_ItemTemplate = UI<FriendInviteItem>(invite, "Item");
        // Only the item template gets a TeamState item and Confirm and Cancel buttons, wired to
        // the template's own methods.
        invite.m_ItemTemplate.m_TeamState = UI<UIStateItem>(invite.m_ItemTemplate, "TeamState");
        Wire(invite.m_ItemTemplate, "Confirm", invite.m_ItemTemplate.Confirm);
        Wire(invite.m_ItemTemplate, "Cancel", invite.m_ItemTemplate.Cancel);
        // GetComponent expects an InGameUI already on the lobby object; the invite panel is
        // registered there.
        lobby.GetComponent<InGameUI>().m_FriendInvitePanel = invite;

        // A witness's quick words and flowers; the player's bullet screen shows them.
        RectTransform panel = UI<RectTransform>(hud, "WitnessPanel");
        // The witness panel's status component sets m_WitnessPanel, while the bullet screen's one
        // added later keeps its default.
        panel.gameObject.AddComponent<InGameActiveStatus>().m_WitnessPanel = true;
        InGameWordsPanel words = UI<InGameWordsPanel>(panel, "Words");
        // Clicking the background area hides the words panel.
        words.m_ClickPanel = Wire(panel, "ClickPanel", words.HideSelf).gameObject;
        // Moving the click area to the first sibling makes it draw beneath the other children of
        // the panel, so it only takes clicks that miss them.
        words.m_ClickPanel.transform.SetAsFirstSibling();
        InGameWordsItem wordItem = UI<InGameWordsItem>(words, "Item");
        Label(wordItem, "Text");
        // The built item is kept as the template for the words list.
        words.m_InGameWordItem = wordItem.gameObject;
        words.m_BulletScreen = TextButton(panel, "WordsButton", "弹幕").gameObject;
        FlowerButton flowers = Flower<FlowerButton>(panel, "Flowers");
        // The send-flowers button also carries InGameFlowerContinueButton, and the words panel
        // keeps the same object as m_SendFlowers.
        flowers.gameObject.AddComponent<InGameFlowerContinueButton>();
        words.m_SendFlowers = flowers.gameObject;
        BulletData bullets = UI<BulletData>(hud, "BulletScreen");
        bullets.gameObject.AddComponent<InGameActiveStatus>();
        // Each bullet line is made from this label, which the area keeps as its prefab.
        bullets.gameObject.AddComponent<InGameBulletScreenArea>().m_LinePrefab = Label(bullets, "Line");

        // Voice chat: record (from the microphone) and send, play what others send, mute the speaker.
        InGameVoiceChatUI voice = UI<InGameVoiceChatUI>(hud, "Voice");
        // SoundRecoder is added beside the voice UI on the same GameObject.
        voice.gameObject.AddComponent<SoundRecoder>();
        voice.m_RecordStateItem = UI<UIStateItem>(voice, "RecordState");
        // The order of adding sets the state indices: Active is entry 0 and Inactive is entry 1.
        voice.m_RecordStateItem.m_Items.Add(Label(voice.m_RecordStateItem, "Active", "可录音").gameObject);
        voice.m_RecordStateItem.m_Items.Add(Label(voice.m_RecordStateItem, "Inactive", "占用中").gameObject);
        voice.m_StartRecordGO = Press(voice, "Record", "语音", voice.OnClickStartRecord).gameObject;
        // The countdown is a plain node whose text label is stored on its own.
        voice.m_CountDownGO = Node(voice, "CountDown").gameObject;
        voice.m_CountDown = Label(voice.m_CountDownGO.transform, "Text");
        Transform play = Node(voice, "Play");
        voice.m_PlayGO = play.gameObject;
        voice.m_SpokesManName = Label(play, "Name");
        voice.m_FollowStatus = UI<FollowStateItem>(play, "Follow");
        voice.m_BanStateitem = UI<UIStateItem>(play, "BanState");
        // Ban is entry 0 and UnBan entry 1 of the ban state item, each wired to its own handler.
        voice.m_BanStateitem.m_Items.Add(Press(voice.m_BanStateitem, "Ban", "屏蔽", voice.OnClickBan).gameObject);
        voice.m_BanStateitem.m_Items.Add(Press(voice.m_BanStateitem, "UnBan", "取消屏蔽", voice.OnClickUnBan).gameObject);
        voice.m_Volume = UI<InGameVolume>(voice, "Volume");
        // Five bars named Bar0 to Bar4 are added to the volume list in that order.
        for (int i = 0; i < 5; i++) voice.m_Volume.m_GoList.Add(UI<Image>(voice.m_Volume, "Bar" + i).gameObject);
        voice.m_CoinCost = Label(voice, "CoinCost").gameObject;
        voice.m_CoinAnchor = Node(voice, "CoinAnchor");
        voice.m_NeedPermissionTip = "需要麦克风权限才能发送语音";

        // Game over: the summary of the room's play mode, as a page of the in-game UI.
        InGameOverEntry over = UI<InGameOverEntry>(lobby, "GameOver");
        // The game-over entry starts hidden and is shown by the scene's OnGameEnd event.
        over.gameObject.SetActive(false);
        mp.OnGameEnd.AddListener(() => over.gameObject.SetActive(true));
        // Each summary spans a range of states. Match starts and ends at the same state, so it has
        // one page and no page-turning buttons.
        InGameSummaryUI single = Summary("Single", GamePlayMode.SINGLE, State.ShowBestAndTopScorer, State.ShowSelfAnalysis);
        InGameSummaryUI teams = Summary("Team", GamePlayMode.TEAM, State.ShowTeamRank, State.ShowTeamSummary);
        InGameSummaryUI match = Summary("Match", GamePlayMode.MATCH, State.ShowMatchRank, State.ShowMatchRank);
        // The entry order is Single, Team, Match, and each entry is the InGameOverEntryUI that
        // Summary created.
        over.m_Entrys = new[] { single.GetComponent<InGameOverEntryUI>(), teams.GetComponent<InGameOverEntryUI>(), match.GetComponent<InGameOverEntryUI>() };

        InGameSummaryUI Summary(string name, GamePlayMode mode, State start, State end)
        {
            // The entry node lives under the lobby, and the summary UI and a UIPage are added to
            // that same object.
            InGameOverEntryUI entry = UI<InGameOverEntryUI>(lobby, name);
            entry.m_PlayMode = mode;
            entry.gameObject.AddComponent<UIPage>();
            InGameSummaryUI s = entry.gameObject.AddComponent<InGameSummaryUI>();
            s.m_StartState = start;
            s.m_EndState = end;
            // Left, Right and the any-place area exist only when a summary has more than one page;
            // all three except Left move forward.
            if (start != end)
            {
                s.m_LeftButton = Press(s, "Left", "<", s.OnGoBack);
                // Only the Left button gets an extra Image component here.
                s.m_LeftButton.gameObject.AddComponent<Image>();
                s.m_RightButton = Press(s, "Right", ">", s.OnGoFoward);
                s.m_AnyPlaceButton = Wire(s, "AnyPlace", s.OnGoFoward);
            }
            // Every summary has a button back to the lobby, whatever its page count.
            Press(s, "Back", "返回大厅", s.BackToLobdy);
            // Subtracting the enum values gives the page count minus one. For Match, start equals
            // end, so the array has length 1.
            s.m_Pages = new InGameSummaryPageUI[end - start + 1];
            return s;
        }

        // A page of a summary, at its state, with a Continue button whose countdown goes on to the next page, or on
        // the last page continues.
        InGameSummaryPageUI SummaryPage(InGameSummaryUI s, State state, string name)
        {
            InGameSummaryPageUI p = UI<InGameSummaryPageUI>(s, name);
            // The page goes in at its state's offset from the start state, so a state outside the
            // summary's range throws an index error.
            s.m_Pages[state - s.m_StartState] = p;
            Button c = Press(p, "Continue", "继续", s.OnContinue);
            // The countdown lives on the Continue button itself, and its text is a child label.
            p.m_CountDown = c.gameObject.AddComponent<InGameCountdownUI>();
            p.m_CountDown.m_CountdownText = Label(c, "Countdown");
            // When the countdown ends, the last page continues just as a press of Continue does,
            // and an earlier page moves forward. Match's single page is its last, so it continues.
            p.m_CountDown.m_OnComplete.AddListener(state == s.m_EndState ? s.OnContinue : s.OnGoFoward);
            return p;
        }

        // A row of a result list: rank, name, value, and its own follow, flower and icon parts.
        InGameOtherResultItem Row(Component parent, string name)
        {
            // Row is used both for list templates and for the own-rank row. Every row gets a
            // follow item, a head texture, a sex image, an icon and its own flower button.
            InGameOtherResultItem r = UI<InGameOtherResultItem>(parent, name);
            r.m_Rank = UI<UIRankText>(r, "Rank");
            r.m_ItemName = Label(r, "Name");
            r.m_ParamText = Label(r, "Value");
            r.m_FollowStatus = UI<FollowStateItem>(r, "Follow");
            r.m_HeadIcon = UI<RemoteTexture>(r, "Head");
            r.m_Sex = UI<UIStateImage>(r, "Sex");
            r.m_BlueVipIcon = UI<BlueDiamondIcon>(r, "Vip");
            r.m_FlowerButton = Flower<InGameFlowerButton>(r, "Flower");
            return r;
        }

        // Builds one rank list on a page. Its item row is a template, and its content node holds
        // the listed rows.
        void Ranks(Component page, string name, InGameSummaryRankUI.RankType type)
        {
            InGameSummaryRankUI r = UI<InGameSummaryRankUI>(page, name);
            r.m_RankType = type;
            r.m_ResultItemTemplate = Row(r, "Item");
            r.m_SelfRank = Row(r, "Self");
            // The enum order decides the own row. Types declared before TeamLengthRank show it,
            // while TeamLengthRank and later hide it.
            r.m_SelfRank.gameObject.SetActive(type < InGameSummaryRankUI.RankType.TeamLengthRank);
            r.m_Content = Node(r, "Content");
        }

        // Best and top scorer share this layout: name, final length, kill total, head frame and
        // icon, and their own follow and flower parts.
        InGameBestItem Best(Component parent, string name)
        {
            InGameBestItem b = UI<InGameBestItem>(parent, name);
            b.m_NickNameText = Label(b, "Name");
            b.m_LengthFinalText = Label(b, "Length");
            b.m_KillTotalText = Label(b, "Kills");
            b.m_HeadFrame = UI<UIStateImage>(b, "Frame");
            b.m_HeadIcon = UI<RemoteTexture>(b, "Head");
            b.m_Sex = UI<UIStateImage>(b, "Sex");
            b.m_BlueVipIcon = UI<BlueDiamondIcon>(b, "Vip");
            b.m_FollowStatus = UI<FollowStateItem>(b, "Follow");
            b.m_FlowerStatus = Flower<InGameFlowerButton>(b, "Flower");
            return b;
        }

        // The own rewards: experience, coins and the rounds left today.
        void Rewards(Transform parent, out InGameExpItem exp, out InGameSummaryCoinItem coins, out InGameLeftRoundTdyItem rounds)
        {
            // The three reward items are returned through out parameters, so callers write them
            // straight into their own UI's fields.
            exp = UI<InGameExpItem>(parent, "Exp");
            exp.m_LevelText = Label(exp, "Level");
            exp.m_ExpGainText = Label(exp, "Gain");
            // The gain label also carries a UINumberEffect on its GameObject.
            exp.m_ExpGainText.gameObject.AddComponent<UINumberEffect>();
            exp.m_SpeedToProgress = Curve(0, 1, 1, 1);
            coins = UI<InGameSummaryCoinItem>(parent, "Coins");
            coins.m_CoinText = Label(coins, "Text");
            rounds = UI<InGameLeftRoundTdyItem>(parent, "LeftRounds");
            // The rounds-left text sits inside a Left node rather than directly under the item.
            rounds.m_LeftRoundTdy = Label(Node(rounds, "Left"), "Text");
        }

        // Single: the best player and top scorer, the length and kill ranks, the own analysis.
        InGameSummaryPageUI best = SummaryPage(single, State.ShowBestAndTopScorer, "BestAndTopScorer");
        // Only the best-and-top-scorer page sets the free flower flag.
        best.m_ShowFreeFlower = true;
        InGameBestAndTopScorerUI bt = best.gameObject.AddComponent<InGameBestAndTopScorerUI>();
        bt.m_Best = Best(best, "Best");
        bt.m_TopScorer = Best(best, "TopScorer");
        // The page's countdown component doubles as the best UI's continue button.
        bt.m_ContinueButton = best.m_CountDown;
        InGameSummaryPageUI ranks = SummaryPage(single, State.ShowRanks, "Ranks");
        InGameSummaryRanksUI ranksUI = ranks.gameObject.AddComponent<InGameSummaryRanksUI>();
        ranksUI.m_ContiueCountDown = ranks.m_CountDown;
        // The witness-end label starts hidden on the ranks page.
        ranksUI.m_WitnessMode = Label(ranks, "WitnessMode", "观战结束").gameObject;
        ranksUI.m_WitnessMode.SetActive(false);
        Ranks(ranks, "LengthRank", InGameSummaryRankUI.RankType.LengthRank);
        Ranks(ranks, "KillRank", InGameSummaryRankUI.RankType.KillRank);
        InGameSummaryPageUI self = SummaryPage(single, State.ShowSelfAnalysis, "SelfAnalysis");
        InGameSelfAnalysisUI analysis = self.gameObject.AddComponent<InGameSelfAnalysisUI>();
        analysis.m_GradeItem = UI<GradeItem>(self, "Grade");
        analysis.m_GradeItem.m_Locked = Label(analysis.m_GradeItem, "Locked").gameObject;
        // The own analysis gets its experience, coin and rounds items filled through Rewards.
        Rewards(self.transform, out analysis.m_ExpItem, out analysis.m_CoinItem, out analysis.m_LeftRoundTdyItem);
        // The reward box: its arrival comes first; then the bottom bar's box opens the unlock popup, and opening
        // the box shows its items.
        InGameSummaryBoxUI arrival = single.m_BoxPage = UI<InGameSummaryBoxUI>(single, "BoxReward");
        arrival.m_OnAnimateComplete.AddListener(single.StartShowSummary);
        arrival.m_ChangeBoxSprite = UI<ChangeBoxSprite>(arrival, "Box");
        InGameSummaryBottomItem bottom = single.m_BottomItem = UI<InGameSummaryBottomItem>(single, "Bottom");
        // Wire returns the Box element, which then parents the bar's box sprite.
        bottom.m_Box = Wire(bottom, "Box", bottom.ShowBoxInfo);
        bottom.m_BoxSprite = UI<BoxSprite>(bottom.m_Box, "Sprite");
        BoxUnLockUI unlock = Popup<BoxUnLockUI>(lobby, "BoxUnlock");
        unlock.m_Box = UI<BoxSprite>(unlock, "Box");
        unlock.m_OpenRightNow = Press(unlock, "UnlockNow", "解锁", unlock.UnLockNow).gameObject;
        unlock.m_OpenWithDimand = Press(unlock, "OpenWithDiamond", "钻石开启", unlock.UnLockWithDiamond).gameObject;
        unlock.m_Open = Press(unlock, "Open", "开启", unlock.UnLock).gameObject;
        // The bottom bar keeps the unlock popup's UIPopup, which its box opens.
        bottom.m_BoxUnLockInfoUI = unlock.GetComponent<UIPopup>();
        BoxOpenUI open = UI<BoxOpenUI>(lobby, "BoxOpen");
        open.gameObject.AddComponent<UIPage>();
        // A Button added to the whole open page makes any click on it show the item.
        open.gameObject.AddComponent<Button>().onClick.AddListener(open.ShowItem);
        open.m_Item = UI<OpenBoxCardItem>(open, "Card").gameObject;
        open.m_Icon = UI<Image>(open, "Icon").gameObject;
        open.m_Frame = UI<Image>(open, "Frame").gameObject;
        // The effect array has one Animator node, which also gets ChangeBoxSprite.
        open.m_BoxEffect = new[] { UI<Animator>(open, "Effect").gameObject };
        open.m_BoxEffect[0].AddComponent<ChangeBoxSprite>();
        // The unlock popup and the bottom bar both hold the same UIPage of the open view.
        unlock.m_BoxOpenUI = bottom.m_BoxOpenUI = open.GetComponent<UIPage>();

        // Team: the teams' length and kill ranks, then the own team's summary and the own rewards.
        InGameSummaryPageUI teamRanks = SummaryPage(teams, State.ShowTeamRank, "TeamRanks");
        // Both team lists use rank types at or after TeamLengthRank, so their own-rank rows are
        // hidden.
        Ranks(teamRanks, "TeamLengthRank", InGameSummaryRankUI.RankType.TeamLengthRank);
        Ranks(teamRanks, "TeamKillRank", InGameSummaryRankUI.RankType.TeamKillRank);
        InGameSummaryPageUI mine = SummaryPage(teams, State.ShowTeamSummary, "TeamSummary");
        InGameSummaryMyTeamUI myTeam = mine.gameObject.AddComponent<InGameSummaryMyTeamUI>();
        myTeam.m_RankText = Label(mine, "Rank");
        myTeam.m_LengthText = Label(mine, "Length");
        myTeam.m_GameTimeText = Label(mine, "GameTime");
        myTeam.m_MyReward = Node(mine, "MyReward").gameObject;
        // The rewards are built under the MyReward node, whose transform is passed because the
        // node is stored as a GameObject.
        Rewards(myTeam.m_MyReward.transform, out myTeam.m_ExpItem, out myTeam.m_CoinItem, out myTeam.m_LeftRoundTdyItem);

        // Match: the own rank, length and beans, and the top ranks.
        InGameSummaryPageUI matchPage = SummaryPage(match, State.ShowMatchRank, "MatchRank");
        InGameMatchRankUI matchRank = matchPage.gameObject.AddComponent<InGameMatchRankUI>();
        matchRank.m_MyRank = UI<UIRankText>(matchPage, "MyRank");
        matchRank.m_MyName = Label(matchPage, "MyName");
        matchRank.m_MyLength = Label(matchPage, "MyLength");
        matchRank.m_RewardCount = Label(matchPage, "Beans");
        matchRank.m_PlayerInfoUI = UI<PlayerInfoUI>(matchPage, "PlayerInfo");
        // The match UI keeps the countdown's GameObject as its continue button.
        matchRank.m_ContiueButton = matchPage.m_CountDown.gameObject;
        matchRank.m_ResultItemTemplate = Row(matchPage, "Item");
        // Match rows add a Beans label to the common row parts, set only on this template.
        matchRank.m_ResultItemTemplate.m_RewardText = Label(matchRank.m_ResultItemTemplate, "Beans");
        matchRank.m_Content = Node(matchPage, "Content");
    }
}
