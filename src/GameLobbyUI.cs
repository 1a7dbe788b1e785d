/*
 * Drives the main lobby. Awake sends the player back to the Loading scene when there is no login;
 * otherwise it hooks player-database and settings events, which OnDestroy unhooks. Start either
 * offers to rejoin an unfinished game or runs the popup chain: notice, then grade summary, then a
 * module-status request, each queued on the previous popup's close. Start also restores or
 * randomises the nickname, applies level gates and starts the repeating timers. Every start button
 * passes the name field's text to EnterMainGame.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameLobbyUI : GameNetBehaviour
{
    public InputField m_NameField;
    public UIPopup m_NoticeUI;
    public UIPopup m_GradeSummaryUI;
    public GameObject m_ButtonsPanel;
    public Text m_TopOneInfo;
    public GameObject m_TopOneContainer;
    public GameObject m_SharingButton;
    public UIConstraintButton m_GradeButton;
    public UIConstraintButton m_FriendButton;
    public GameObject m_WitnessButton;
    public GameObject m_MatchButton;
    public GameObject m_CarnivalButton;
    public GameObject m_NewSkinIcon;
    public float m_MaxPauseTime = 600;
    private UILobby m_Lobby;
    private long m_PingTime;
    /// <summary>
    /// Blocks repeated expiry handling while the replacement ChangeSkin request is pending; its
    /// callback clears it.
    /// </summary>
    private bool m_ValidatingSkinExpire;

    public static GameLobbyUI Inst;
    private void Awake()
    {
        Inst = this;
        // With no login the scene is swapped and the method returns before subscribing anything,
        // so base.Awake does not run on this path.
        if(LocalPlayerDatabase.LoginInfo == null)
        {
            SceneManager.LoadScene("Loading");
            return;
        }

        m_Lobby = GetComponent<UILobby>();
        m_TopOneContainer.SetActive(false);
        m_CarnivalButton.SetActive(false);
        m_MatchButton.SetActive(false);

        LocalPlayerDatabase.OnTopOneChanged += OnTopOneChanged;
        LocalPlayerDatabase.OnPlayerInfoChanged += OnPlayerInfoChanged;
        if(GameSettings.Inst != null)
        {
            GameSettings.Inst.OnMusicChanged += UpdateSettings;
        }
        base.Awake();
    }

    void OnDestroy()
    {
        LocalPlayerDatabase.OnTopOneChanged -= OnTopOneChanged;
        LocalPlayerDatabase.OnPlayerInfoChanged -= OnPlayerInfoChanged;
        if(GameSettings.Inst != null)
        {
            GameSettings.Inst.OnMusicChanged -= UpdateSettings;
        }
    }

    /// <summary>
    /// Shows the banner only when there is at least one role ID and param1[0] is nonzero. The
    /// roleID checks short-circuit first, so an empty list hides the banner without indexing
    /// param1.
    /// </summary>
    private void OnTopOneChanged()
    {
        if(LocalPlayerDatabase.TopOne.roleID == null || 
            LocalPlayerDatabase.TopOne.roleID.Length == 0 || 
            LocalPlayerDatabase.TopOne.param1[0] == 0)
        {
            m_TopOneContainer.SetActive(false);
            return;
        }
        m_TopOneContainer.SetActive(true);
        m_TopOneInfo.text = string.Format(Localization.TodayTopLen, LocalPlayerDatabase.TopOne.names[0], LocalPlayerDatabase.TopOne.param1[0]);
    }
    /// <summary>
    /// SetPlay is called only when the playing state differs from the setting, so a running track
    /// is not restarted; the sound setting is applied every time.
    /// </summary>
    private void UpdateSettings()
    {
        BGMCtrl bgmController = GetComponent<BGMCtrl>();
        if(bgmController != null && bgmController.IsPlaying != GameSettings.Inst.MusicEnable)
        {
            bgmController.SetPlay(GameSettings.Inst.MusicEnable);
        }
        SoundManager.Enable(GameSettings.Inst.SoundEnable);
    }

    public void OnTopOneClicked()
    {
        if(LocalPlayerDatabase.TopOne.roleID == null ||
            LocalPlayerDatabase.TopOne.roleID.Length == 0)
        {
            return;
        }
        m_TopOneContainer.GetComponent<PlayerSpaceButton>().SetPlayerID(LocalPlayerDatabase.TopOne.roleID[0]);
    }

    // Use this for initialization
    void Start()
    {
        // LoadFromLoading is cleared, so only the first arrival asks about rejoining. Choosing
        // cancel runs TryPopupDialogs, the same path as a normal entry.
        if(GameRuntimeMP.LoadFromLoading)
        {
            GameRuntimeMP.LoadFromLoading = false;
            if(LocalPlayerDatabase.PlayerInfo.isInGame)
            {
                string tips = GetGamePlayeModeTips((GameMessages.GamePlayMode)LocalPlayerDatabase.PlayerInfo.inGamePlayMode);
                m_Lobby.ShowMessageBoxYesNo(tips, Localization.MsgBoxEnterInGame, Localization.MsgBoxCancel,
                    Localization.MsgBoxTitle, OnAutoStartGame, TryPopupDialogs);
            }
            else
            {
                TryPopupDialogs();
            }
        }
        else
        {
            TryPopupDialogs();
        }
        LocalPlayerDatabase.RefreshTopOne();
        LocalPlayerDatabase.RefreshFollowList();

        // A saved nickname wins; otherwise RandomName picks one and saves it.
        string lastNickName = PlayerPrefs.GetString("LastNickName");
        if(string.IsNullOrEmpty(lastNickName))
        {
            RandomName();
        }
        else
        {
            m_NameField.text = lastNickName;
        }
        OnPlayerInfoChanged();
        // Needs OnPlayerInfoChanged above to have activated the button. It simulates a click on
        // the match button when the last game was entered from a match.
        if(m_MatchButton.activeSelf && GameRuntimeMP.EnteredGameFromMatch)
        {
            m_MatchButton.GetComponentInChildren<Button>().onClick.Invoke();
        }
        UpdateSettings();

        // InvokeRepeating takes a delay and then a period, in seconds. Skin checks start at once
        // and repeat each second, the heartbeat fires every 30 s after 30 s, and the platform
        // refresh fires after 100 s and then hourly. Methods are found by name, so renaming them
        // stops the timers.
        InvokeRepeating("ValidateLocalOwnedSkin", 0, 1);
        InvokeRepeating("TimerHeartbeat", 30, 30);
        InvokeRepeating("RefreshQQOpenInfo",100,3600);
        StatisticsReport.Inst.LossStat("GameLobbyUI");
        StatisticsReport.Inst.ActiveStat("GameLobbyUI");
    }

    /// <summary>
    /// Each gate is level &gt;= unlock level; for example, level 5 with matchUnlockLevel 5 shows
    /// the match button and level 4 hides it. Sharing shows when either sharing or exchange is
    /// enabled.
    /// </summary>
    private void OnPlayerInfoChanged()
    {
        int level = LocalPlayerDatabase.PlayerInfo.publicInfo.levelInfo.level;
        m_SharingButton.SetActive(LocalPlayerDatabase.Settings.enableSharing || LocalPlayerDatabase.Settings.enableExchange);
        m_GradeButton.SetConstraitLevel(LocalPlayerDatabase.Settings.gradeUnlockLevel, level, Localization.GradeUnlockTips);
        m_FriendButton.SetConstraitLevel(LocalPlayerDatabase.Settings.inviteUnlockLevel, level, Localization.FriendUnlockTips);
        m_WitnessButton.SetActive(level >= LocalPlayerDatabase.Settings.witnessUnlockLevel);
        m_MatchButton.SetActive(level >= LocalPlayerDatabase.Settings.matchUnlockLevel);
        m_CarnivalButton.SetActive(level >= LocalPlayerDatabase.Settings.carnivalUnlockLevel);
    }

    /// <summary>
    /// Unlisted modes fall back to the single-player prompt.
    /// </summary>
    private string GetGamePlayeModeTips(GameMessages.GamePlayMode playMode)
    {
        switch(playMode)
        {
            case GameMessages.GamePlayMode.SINGLE:
                return Localization.AlreadyInGameSingle;
            case GameMessages.GamePlayMode.TEAM:
                return Localization.AlreadyInGameTeam;
            case GameMessages.GamePlayMode.MATCH:
                return Localization.AlreadyInGameMatch;
        }
        return Localization.AlreadyInGameSingle;
    }
    
    /// <summary>
    /// Sends the stored open ID and key without waiting for a reply, and only for the one login
    /// platform it checks.
    /// </summary>
    void RefreshQQOpenInfo() {
        if (LocalPlayerDatabase.LoginPlatformID == GameMessages.PlatformID.QQGame) {
            GameMessages.HttpRefreshQQOpenInfo request = new GameMessages.HttpRefreshQQOpenInfo();
            request.openID = QQgameToDll.m_Openid;
            request.openKey = QQgameToDll.m_Openkey;
            GameHttpManager.Inst.SendNoWait<GameMessages.HttpResponseBase>(request);
        }
    }
    
    /// <summary>
    /// Runs only while the buttons panel is visible. NoticeUI sets IsNoticeShowed when it starts,
    /// so the notice appears once per run. Closing it triggers RefreshGradeSummary, so the dialogs
    /// appear one after another.
    /// </summary>
    private void TryPopupDialogs()
    {
        if(m_ButtonsPanel.activeSelf)
        {
            if(!GameRuntimeMP.IsNoticeShowed)
            {
                LocalPlayerDatabase.RefreshNotice(() =>
                {
                    m_Lobby.Popup(m_NoticeUI);
                    m_Lobby.CurrentPopup().OnCloseOnce = RefreshGradeSummary;
                });
            }
            else
            {
                RefreshGradeSummary();
            }
        }
    }

    /// <summary>
    /// isValid is zeroed before showing, so the same summary is not shown twice. Both branches end
    /// with RequestModuleStatus, either when the popup closes or right away.
    /// </summary>
    public void RefreshGradeSummary()
    {
        LocalPlayerDatabase.RefreshGradeSummary(() =>
        {
            if(LocalPlayerDatabase.GradeSummaryInfo.isValid != 0)
            {
                LocalPlayerDatabase.GradeSummaryInfo.isValid = 0;
                m_Lobby.Popup(m_GradeSummaryUI);
                m_Lobby.CurrentPopup().OnCloseOnce = ModuleStatusTip.Inst.RequestModuleStatus;
            }
            else
            {
                ModuleStatusTip.Inst.RequestModuleStatus();
            }
        });
    }
    
    void TimerHeartbeat()
    {
        LocalPlayerDatabase.HeartBeat(null);
    }

    /// <summary>
    /// Returns until player info exists. When the current skin has 0 time left and any skin is
    /// owned, it shows an expiry message and switches to skinsOwned[0]. The flag stops the
    /// per-second timer from repeating this before ChangeSkin calls back.
    /// </summary>
    private void ValidateLocalOwnedSkin()
    {
        GameMessages.HttpResponsePlayerInfo info = LocalPlayerDatabase.PlayerInfo;
        if(info == null)
        {
            return;
        }
        LocalPlayerDatabase.ValidateLocalOwnedSkin();

        if(!m_ValidatingSkinExpire && info.currentSkin.expiredTimeLeft == 0 && info.skinsOwned.Length > 0)
        {
            m_ValidatingSkinExpire = true;
            string tips = string.Format(Localization.MsgBoxSkinExpired, LocalResources.SkinTable.Get(info.currentSkin.skinID).Name);
            UILobby.Current.ShowMessageBoxOK(tips, Localization.MsgBoxOK, Localization.MsgBoxTitle);

            LocalPlayerDatabase.ChangeSkin(info.skinsOwned[0].skinID, ResetSkinExpireValidation);
        }
    }

    private void ResetSkinExpireValidation()
    {
        m_ValidatingSkinExpire = false;
    }

    private void OnAutoStartGame()
    {
        EnterMainGame.Inst.StartGame(m_NameField.text, 0, GameMessages.JoinType.NONE, null, 0, 0, (GameMessages.GamePlayMode)LocalPlayerDatabase.PlayerInfo.inGamePlayMode);
    }

    /// <summary>
    /// The day-change timer restarts only after player info reloads. Match info refreshes only when
    /// the match button is unlocked, and then the popup chain runs again.
    /// </summary>
    public void RefreshOverDayInfo()
    {
        LocalPlayerDatabase.RefreshPlayerInfo(() =>
        {
            OverDayChecker.Inst.StartTimer();
        });
        LocalPlayerDatabase.RefreshStore();
        LocalPlayerDatabase.RefreshTopOne();
        if(m_MatchButton.activeSelf)
        {
            LocalPlayerDatabase.RefreshMatchInfo();
        }
        TryPopupDialogs();
    }

    public void SaveNickName()
    {
        PlayerPrefs.SetString("LastNickName", m_NameField.text);
        PlayerPrefs.Save();
    }

    public void OnStartInfiniteClicked()
    {
        EnterMainGame.Inst.StartInfinite(m_NameField.text);
    }

    public void OnStartGameClicked()
    {
        EnterMainGame.Inst.StartGame(m_NameField.text, 0, GameMessages.JoinType.NONE, null, 0, 0, GameMessages.GamePlayMode.SINGLE);
    }

    public void OnStartGameTeamClicked()
    {
        EnterMainGame.Inst.StartGame(m_NameField.text, 0, GameMessages.JoinType.NONE, null, 0, 0, GameMessages.GamePlayMode.TEAM);
    }

    public void OnGuideButtonClicked(int guideID)
    {
        EnterMainGame.Inst.StartGuide(m_NameField.text, guideID);
    }

    /// <summary>
    /// Integer Random.Range excludes its max, so with 20 names the index runs from 0 to 19; the
    /// pick is saved at once.
    /// </summary>
    public void RandomName()
    {
        int randomIndex = UnityEngine.Random.Range(0, LocalResources.RandomNameTable.Count);
        m_NameField.text = LocalResources.RandomNameTable[randomIndex].Name;
        SaveNickName();
    }

    private int RandomSkinID()
    {
        int randomIndex = UnityEngine.Random.Range(0, LocalResources.SkinTable.Count);
        return LocalResources.SkinTable[randomIndex].Id;
    }
    
    void OnApplicationPause(bool pause) {
        AndroidSDKAdapter.Instance.OnApplicationPause(pause);
    }
    private void OnApplicationFocus(bool focus)
    {
        AndroidSDKAdapter.Instance.OnApplicationFocus(focus);
    }
}
