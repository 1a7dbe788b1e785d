// The lobby's match, carnival, share, rebate, settings, feedback, QQ invite and quit parts, their forms, and the buttons
// that open them.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // Called last in the Lobby entry: the player detail popup, the box opening and the witness page are looked up there.
    static void LobbyParts(UILobby lobby, GameLobbyUI ui, ModuleStatusTip tip)
    {
        // GetComponentInChildren(true) also searches inactive objects, so the popups built by
        // Social are found while they are hidden. Either result may still be null, which the
        // checks below allow for.
        PlayerDetailUI detail = lobby.GetComponentInChildren<PlayerDetailUI>(true);
        WitnessUI witness = lobby.GetComponentInChildren<WitnessUI>(true);
        lobby.gameObject.AddComponent<QuitChecker>();
        lobby.gameObject.AddComponent<QuitListener>();
        // The share card is sized to 640 by 360.
        Child<SharePreviewInfo>(Add<CameraSnapshotManager>("CameraSnapshot"), "ShareCard").gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(640, 360);
        tip.m_UpdateRebateUI.GetComponent<UpdateRebateUI>().m_ConfirmRebate = Popup<ConfirmRebateUI>(lobby, "ConfirmRebate").GetComponent<UIPopup>();

        // Match: the button, the page with its dates and ranks, the summary and the award list.
        MatchButton mb = ui.m_MatchButton.AddComponent<MatchButton>();
        mb.m_CountDown = Child<UITimeText>(mb, "CountDown");
        MatchUI match = Page<MatchUI>(lobby, "Match");
        // The match page is opened with GoToPage as a page, not as a popup.
        ui.m_MatchButton.GetComponent<Button>().onClick.AddListener(() => lobby.GoToPage(match.GetComponent<UIPage>()));
        string[] mine = { "Top", "Day", "All" };
        MatchUI.MyInfoItem[] infos = { match.m_MyInfoTop, match.m_MyInfoDay, match.m_MyInfoAll };
        // The names and the items pair by index. For example, i = 1 gives DayRank and DayBeans to
        // m_MyInfoDay, so the two arrays must stay in the same order.
        for (int i = 0; i < 3; i++) { infos[i].m_Rank = Child<Text>(match, mine[i] + "Rank"); infos[i].m_Bean = Child<Text>(match, mine[i] + "Beans"); }
        match.m_TimeCountdown = Child<UITimeText>(match, "Countdown");
        match.m_LeftPanel = Child<RectTransform>(match, "TopRanks").gameObject;
        // The top ranks are listed directly in the left panel, which also holds the TopRank
        // template.
        match.m_TopRankContent = match.m_LeftPanel.transform;
        MatchTopRankItem top = Child<MatchTopRankItem>(match.m_LeftPanel.transform, "TopRank");
        top.m_RankNum = Child<UIRankText>(top, "Rank");
        top.m_Icon = Child<RemoteTexture>(top, "Icon");
        top.m_PlayerSpaceButton = SpaceButton(top, detail);
        match.m_TopRankItemTemplate = top;
        match.m_RankTabPage = Child<UITabPage>(match, "RankTabs");
        // States names its items by index, so RankInfo gets RankInfo0 and RankInfo1, and Start
        // gets Start0 to Start3.
        match.m_RankInfo = States(match, "RankInfo", 2);
        match.m_StartButton = States(match, "Start", 4);
        MatchSummaryUI summary = Popup<MatchSummaryUI>(lobby, "MatchSummary");
        summary.m_State = States(summary, "State", 4);
        match.m_MatchSummaryUI = summary.GetComponent<UIPopup>();
        // Without a witness popup, m_WitnessUI stays unset.
        if (witness != null) match.m_WitnessUI = witness.GetComponent<UIPopup>();
        // Play passes false and Watch passes true to the same handler.
        Wire(match, "Play", () => match.OnStartGameClicked(false));
        Wire(match, "Watch", () => match.OnStartGameClicked(true));
        MatchRankAwardUI award = Popup<MatchRankAwardUI>(lobby, "MatchAward");
        award.m_Scrollview = Child<UIScrollRect>(award, "Scroll");
        // The scroll view's content and the award list's content are one and the same
        // RectTransform.
        award.m_Content = award.m_Scrollview.content = Child<RectTransform>(award.m_Scrollview, "Content");
        MatchRankAwardItemUI row = Child<MatchRankAwardItemUI>(award, "Row");
        row.m_RankNumTxt = Child<Text>(row, "Rank");
        row.m_RankNumTxt.gameObject.AddComponent<Outline>();
        row.m_MatchRewardItem = Child<MatchRewardItem>(row, "Item");
        row.m_MatchRewardItem.m_Tips = Child<UITipsController>(row.m_MatchRewardItem, "Tips");
        award.m_ItemTemplate = row;
        // Preliminary shows award type 0 and Finals shows type 1.
        award.PreliminaryBtn = Wire(award, "Preliminary", () => award.ShowTypeAwrad(0));
        award.FinalsyBtn = Wire(award, "Finals", () => award.ShowTypeAwrad(1));
        // Each of the two buttons gets an Image as its graphic and a Text child named "Text".
        foreach (Button b in new[] { award.PreliminaryBtn, award.FinalsyBtn }) { b.gameObject.AddComponent<Image>(); Child<Text>(b, "Text"); }
        award.m_TipsState = States(award, "Tips", 2);
        award.m_ReceiveBtn = Wire(award, "Receive", award.ReceiveAward);
        Opens(match, "Awards", award);
        // Transform.Find with a plain name searches only direct children. So the Awards button
        // must sit directly under the match page, or Find returns null.
        match.transform.Find("Awards").gameObject.AddComponent<MatchCheckAward>();

        // Carnival: the button, the wheel, the result, the prize address and the two win lists.
        ui.m_CarnivalButton.AddComponent<CarnivalButton>();
        CarnivalUI carnival = Page<CarnivalUI>(lobby, "Carnival");
        ui.m_CarnivalButton.GetComponent<Button>().onClick.AddListener(() => lobby.GoToPage(carnival.GetComponent<UIPage>()));
        carnival.m_BlockButton = Child<Button>(carnival, "Block");
        carnival.m_TurnTable = Child<TurnTable>(carnival, "Wheel");
        Wire(carnival, "Spin", carnival.OnLottery);
        Wire(carnival, "GotoMatch", carnival.OnGotoMatch);
        Wire(carnival, "GotoWitness", carnival.OnGotoWitness);
        LotteryResultUI result = Popup<LotteryResultUI>(lobby, "LotteryResult");
        result.m_ContinueButton = Wire(result, "Continue", result.OnContiueButton);
        carnival.m_LotteryResult = result.GetComponent<UIPopup>();
        RewardAddressUI address = Popup<RewardAddressUI>(lobby, "RewardAddress");
        Wire(address, "Submit", address.OnButtonClick);
        result.m_RewardAddressUI = address.GetComponent<UIPopup>();
        Opens(carnival, "Address", address);
        carnival.m_TabPage = Child<UITabPage>(carnival, "Tabs");
        carnival.m_TabPage.OnTabChanged.AddListener(carnival.OnTabChanged);
        // The loop fills index 0 with PublicWins and index 1 with MyWins. Each page's m_Type is
        // cast from the same index, so the enum's order has to match.
        carnival.m_Pages = new RewardPageUI[2];
        for (int i = 0; i < 2; i++)
        {
            string n = i == 0 ? "PublicWins" : "MyWins";
            RewardPageUI page = Child<RewardPageUI>(carnival, n);
            page.m_Type = (RewardPageUI.Type)i;
            page.m_ScrollRect = Child<ScrollRect>(page, "Scroll");
            page.m_Container = page.m_ScrollRect.content = Child<RectTransform>(page.m_ScrollRect, "Content");
            Child<Text>(page.m_Container, "Header"); // child 0 stays out of the list
            page.m_HidePanel = Child<RectTransform>(page, "Hidden");
            LotteryRecordItem record = Child<LotteryRecordItem>(page, "Record");
            record.m_AccountNameText = Child<UnderLineText>(record, "Name");
            record.m_SpaceButton = SpaceButton(record, detail);
            page.m_RecordItemTemplate = record;
            carnival.m_Pages[i] = page;
            // The tab button is named after its page, for example "MyWinsTab", and is appended to
            // m_Buttons in page order.
            UITabButton tab = Child<UITabButton>(carnival.m_TabPage, n + "Tab");
            tab.m_TabContent = page.gameObject;
            carnival.m_TabPage.m_Buttons.Add(tab);
        }
        // The match page is handed to the carnival as m_MatchPrefab.
        carnival.m_MatchPrefab = match.GetComponent<UIPage>();
        if (witness != null) carnival.m_WitnessPrefab = witness.GetComponent<UIPage>();

        // Share: the page (link, counts, exchange codes), the claim for another account and the result preview.
        ShareUI share = Page<ShareUI>(lobby, "Share");
        ui.m_SharingButton.GetComponent<Button>().onClick.AddListener(() => lobby.GoToPage(share.GetComponent<UIPage>()));
        share.m_TwoDimension = Child<RemoteTexture>(share, "QRCode");
        share.m_TabPage = Child<UITabPage>(share, "Tabs");
        // The tabs are added in the order Share, Wechat, Exchange, which fixes their positions in
        // m_Buttons.
        share.m_TabPage.m_Buttons.Add(share.m_ShareButton = Child<UITabButton>(share.m_TabPage, "ShareTab"));
        share.m_TabPage.m_Buttons.Add(share.m_WechatButton = Child<UITabButton>(share.m_TabPage, "WechatTab"));
        share.m_TabPage.m_Buttons.Add(share.m_ExchangeButton = Child<UITabButton>(share.m_TabPage, "ExchangeTab"));
        Wire(share, "Copy", share.OnCopy);
        Wire(share, "Share", share.OnShare);
        Wire(share, "Exchange", share.OnExchageReward);
        ReGetShareRewardUI reget = Popup<ReGetShareRewardUI>(lobby, "ReGetShareReward");
        Wire(reget, "Confirm", reget.ReGetShareReward);
        Opens(share, "ReGet", reget);
        // The ShareSDK component and ShareManager share one object.
        Add<cn.sharesdk.unity3d.ShareSDK>("ShareManager").gameObject.AddComponent<ShareManager>();
        SharePreviewUI preview = Popup<SharePreviewUI>(lobby, "SharePreview");
        preview.m_ShareButton = Wire(preview, "Share", preview.OnShare);

        // Settings (with the contacts of the notice) and feedback.
        SettingUI setting = Popup<SettingUI>(lobby, "Setting");
        Opens(lobby.m_Home, "Settings", setting);
        // Finds the setting's toggle button by name and wires its click to the given handler.
        UIToggleButton Toggle(string n, UnityEngine.Events.UnityAction onChange) { UIToggleButton t = Child<UIToggleButton>(setting, n); t.onButtonClicked.AddListener(onChange); return t; }
        setting.m_MusicToggle = Toggle("Music", setting.OnMusicToggleChange);
        setting.m_SoundToggle = Toggle("Sound", setting.OnSoundToggleChange);
        setting.m_HandleSwitch = Toggle("Hand", setting.OnHandSwitchChange);
        setting.m_BulletScreenToggleButton = Toggle("BulletScreen", setting.OnBulletScreenSwitchChange);
        setting.m_VoiceChatToggleButton = Toggle("VoiceChat", setting.OnVoiceChatSwitchChange);
        setting.m_SwiperToggleButton = Toggle("Swiper", setting.OnSwiperChange);
        foreach (ContactText.ContactType t in new[] { ContactText.ContactType.Contact1, ContactText.ContactType.Contact2 })
        {
            // Each contact's child is named after its enum value, "Contact1" or "Contact2".
            ContactText c = Child<ContactText>(setting, t.ToString());
            c.m_ContactType = t;
            Child<Text>(Child<Button>(c, "Button"), "Text");
        }
        AdviceUI advice = Popup<AdviceUI>(lobby, "Advice");
        advice.m_AdviceButton = Wire(advice, "Submit", advice.SubmitAdvice);
        Opens(setting, "Advice", advice);

        // QQ invites: the lobby button with its glow, and the panel.
        InviteFriendQQPanelUI invite = Popup<InviteFriendQQPanelUI>(lobby, "InviteQQ");
        invite.m_ReceiveBtn = Wire(invite, "Receive", invite.ReceiveInviteAward);
        Child<Text>(invite.m_NotReceiveBtn = Child<Button>(invite, "Received"), "Text");
        Wire(invite, "Invite", invite.OpenInviteQfriend);
        Opens(lobby.m_Home, "InviteQQ", invite);
        // As with Awards, the InviteQQ button must be a direct child of the home for Find to see
        // it.
        lobby.m_Home.Find("InviteQQ").gameObject.AddComponent<CheckInviteQQInfo>();
    }

    // A page of the lobby, with its component.
    static T Page<T>(UILobby lobby, string name) where T : Component
    {
        T c = Child<T>(lobby, name);
        // Page<UIPage> returns the component as it is. Any other T gets a UIPage added beside it.
        if (!(c is UIPage)) c.gameObject.AddComponent<UIPage>();
        return c;
    }

    // A UIStateItem with one item per state.
    static UIStateItem States(Component parent, string name, int count)
    {
        UIStateItem s = Child<UIStateItem>(parent, name);
        // Items are appended to m_Items after any that are already there, with the names name +
        // index, for example "State0" to "State3" for a count of 4.
        for (int i = 0; i < count; i++) s.m_Items.Add(Child<Text>(s, name + i).gameObject);
        return s;
    }

    static PlayerSpaceButton SpaceButton(Component parent, PlayerDetailUI detail)
    {
        PlayerSpaceButton s = Child<PlayerSpaceButton>(parent, "Space");
        // A null detail leaves m_PlayerDetailUI unset, as LobbyParts can pass one.
        if (detail != null) s.m_PlayerDetailUI = detail.GetComponent<UIPopup>();
        return s;
    }
}
