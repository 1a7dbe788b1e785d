/*
 * Moves the player from the lobby into a game scene. For online play, StartGame asks the HTTP
 * server to start a game, OnHttpStartGame connects to the returned or overriding host, OnConnected
 * sends a login and then repeats a UDP login every half second, and the scene loads only after
 * both the scene-initialize message and the UDP confirmation arrive, in either order. Guide and
 * infinite modes skip the network and go straight to the fade. LoadScene copies the gathered login
 * state into GameRuntimeMP before switching scenes, and Update abandons an online start that runs
 * longer than m_Timeout seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class EnterMainGame : GameNetBehaviour
{
    public UIWait m_Wait;
    public UIPopup m_Black;
    public string m_GameScene;
    public string m_InfiniteScene;
    /// <summary>
    /// Seconds of real time an online start may take from StartGame until the fade is scheduled
    /// before Update gives up and disconnects.
    /// </summary>
    public float m_Timeout = 4.0f;

    private GameMessages.HttpResponseStartGame m_StartGameInfo;
    /// <summary>
    /// Null until the server's scene-initialize arrives; StartLogin clears it so only the first
    /// message of each login is kept.
    /// </summary>
    private GameMessages.RpcSceneInitialize m_SceneInitialize;
    private GameMessages.CmdLogin m_Login;
    private GameMessages.AreaIP m_AreaIP;
    private GameMessages.JoinType m_Join;
    private string m_PlayerName;
    /// <summary>
    /// Set once the server confirms the UDP login; together with m_SceneInitialize it gates
    /// TryFadeInToGame.
    /// </summary>
    private bool m_LoginUDPConfirmed;
    private bool m_WitnessMode;
    /// <summary>
    /// True from StartGame until the fade is scheduled, the connection drops, the timeout fires or
    /// the request's last delegate runs; it blocks a second StartGame and drives the timeout check.
    /// </summary>
    private bool m_Starting;
    private int m_GuideID;
    private int m_OverridePort;
    private int m_OverridePortUdp;
    private string m_OverrideHost;
    private float m_WaitStartTime;
    private Delegates.VoidCallback m_OnSuccess;

    /// <summary>
    /// Static, so the chosen scene belongs to the class rather than this instance; LoadScene reads
    /// it.
    /// </summary>
    private static string m_CurrentScene;

    public static EnterMainGame Inst;

    private void Awake()
    {
        Inst = this;
        base.Awake();
    }

    private void Start()
    {
        UIEffectController.Disable = false;
    }

    private void Update()
    {
        // Uses realtimeSinceStartup, so the timeout keeps counting even at zero time scale. With
        // m_Timeout 4 and a start at 10.0 s, the first frame after 14.0 s disconnects.
        if (m_Starting && Time.realtimeSinceStartup - m_WaitStartTime > m_Timeout)
        {
            Debug.LogWarning("Timeout Disconnecting:" + (Time.realtimeSinceStartup - m_WaitStartTime));
            UILobby.Current.ShowTips(Localization.TimeoutTips);
            UIWait.Hide();
            GameNetManager.Inst.Disconnect();
            m_Starting = false;
        }
    }

    public void StartGame(string playerName, uint followID = 0, GameMessages.JoinType join = GameMessages.JoinType.JOIN_PLAY, 
                          string overrideHost = null, int overridePort = 0, int overridePortUdp = 0, 
                          GameMessages.GamePlayMode mode = GameMessages.GamePlayMode.PLAY_SINGLE, Delegates.VoidCallback OnSuccess = null)
    {
        // Ignored while a start is already in flight or the name fails validation, so repeated
        // taps send a single request.
        if (GameSettings.Inst.ValidateName(playerName) && !m_Starting)
        {
            // Drops any pending FadeInToGame, LoadScene or repeating UDP login left from an
            // earlier attempt.
            CancelInvoke();
            UIWait.Show(m_Wait, true);
            m_WaitStartTime = Time.realtimeSinceStartup;

            m_CurrentScene = m_GameScene;
            m_Join = join;
            m_PlayerName = playerName;

            GameMessages.HttpRequestStartGame request = new GameMessages.HttpRequestStartGame();
            request.followID = followID;
            request.join = (int)join;
            request.playMode = (int)mode;

            AreaPings.AreaPing areaPing = AreaPings.FindBestAreaIP();
            request.areaID = areaPing.areaID;

            // Online starts carry no guide; LoadScene passes this zero on.
            m_GuideID = 0;

            m_Starting = true;

            m_OverrideHost = overrideHost;
            m_OverridePort = overridePort;
            m_OverridePortUdp = overridePortUdp;

            m_OnSuccess = OnSuccess;

            // OnHttpStartGame continues the chain with the reply; the last delegate clears
            // m_Starting so another StartGame is accepted without waiting for the timeout.
            GameHttpManager.Inst.Send<GameMessages.HttpResponseStartGame>(request, OnHttpStartGame, null,
                delegate ()
                {
                    m_Starting = false;
                });

            // Roughly one start in a hundred records the enter-room start time; all others store
            // zero.
            if (UnityEngine.Random.Range(0f, 1f) <= 0.01f)
            {
                GameRuntimeMP.StartEnterRoomTime = Time.time;
            }
            else
            {
                GameRuntimeMP.StartEnterRoomTime = 0;
            }
        }
    }

    public void StartGuide(string playerName, int guideID)
    {
        if (GameSettings.Inst.ValidateName(playerName))
        {
            CancelInvoke();

            GuideInfo guideInfo = LocalResources.GuideTable.Get(guideID);
            m_CurrentScene = guideInfo.SceneName;
            m_PlayerName = playerName;
            m_WitnessMode = false;
            m_GuideID = guideID;

            UILobby.Current.ShowTips(string.Format(Localization.TipsEnterGuide, guideInfo.Name));

            // No server handshake here: after half a second the fade starts directly.
            Invoke("FadeInToGame", 0.5f);
        }
    }

    public void StartInfinite(string playerName)
    {
        if (GameSettings.Inst.ValidateName(playerName))
        {
            CancelInvoke();

            m_CurrentScene = m_InfiniteScene;
            m_PlayerName = playerName;
            m_WitnessMode = false;

            UILobby.Current.ShowTips(Localization.TipsGameEnterInfinite);

            Invoke("FadeInToGame", 0.5f);
        }
    }

    private void OnHttpStartGame(GameMessages.HttpResponseStartGame response)
    {
        UIWait.Show(m_Wait, true);

        m_StartGameInfo = response;
        m_AreaIP = m_StartGameInfo.areaIP;

        // A host given to StartGame takes precedence, with its own ports, over the area address in
        // the server's reply.
        if (m_OverrideHost != null)
        {
            GameNetManager.Inst.Connect(m_OverrideHost, m_OverridePort, m_OverridePortUdp);
        }
        else
        {
            GameNetManager.Inst.Connect(m_AreaIP.ip, m_AreaIP.port, m_AreaIP.portUdp);
        }
    }

    private void StartLogin(GameMessages.CmdLogin login)
    {
        // Resets both gates so TryFadeInToGame waits for fresh replies to this login, including
        // after a reconnect.
        m_LoginUDPConfirmed = false;
        m_SceneInitialize = null;

        GameNetManager.Inst.Send(login);

        CancelInvoke("SendLoginUdp");
        // Sends a UDP login at once and every 0.5 s after until OnLoginUdpConfirmed cancels it;
        // cancelling first keeps a reconnect from stacking two repeaters.
        InvokeRepeating("SendLoginUdp", 0, 0.5f);
    }

    /// <summary>
    /// Called when the connection opens; fills the login from the HTTP reply, the saved area and
    /// the local player data.
    /// </summary>
    public override void OnConnected()
    {
        GameMessages.CmdLogin login = new GameMessages.CmdLogin();
        login.name = m_PlayerName;
        login.reconnect = false;
        login.skinID = LocalPlayerDatabase.PlayerInfo.currentSkin.skinID;
        login.publicInfo = LocalPlayerDatabase.PlayerInfo.publicInfo;
        login.roleID = LocalPlayerDatabase.LoginInfo.roleID;
        login.time = m_StartGameInfo.time;
        login.gameAuthKey = m_StartGameInfo.gameAuthKey;
        login.room = m_AreaIP.room;
        login.followID = m_StartGameInfo.followID;
        login.join = (int)m_Join;
        {
            login.teamID = 0;
        }
        login.roomGradeId = m_StartGameInfo.roomGradeId;
        login.useVoiceChat = GameSettings.Inst.VoiceChatStatus;
        // Witness mode needs both a followed player and a witness join; a witness join with
        // followID 0 is not treated as witnessing.
        m_WitnessMode = login.followID != 0 && m_Join == GameMessages.JoinType.JOIN_WITNESS;

        m_Login = login;
        StartLogin(m_Login);

        Debug.Log(string.Format("CmdLogin FollowID={0}, Join={1}, Room={2}", login.followID, m_Join, login.room));
        Debug.Log("Network Connected");
    }

    public override void OnReConnected()
    {
        // Reuses this session's login, or the one LoadScene stored in GameRuntimeMP when this
        // object has none, marked as a reconnect.
        var login = m_Login != null ? m_Login : GameRuntimeMP.GameLogin;
        login.reconnect = true;
        StartLogin(login);
    }

    public override void OnSceneInitialize(GameMessages.RpcSceneInitialize msg)
    {
        // Only the first scene-initialize per login is kept; later copies are ignored.
        if (m_SceneInitialize == null)
        {
            m_SceneInitialize = msg;
            GameRuntimeMP.EnterGameTime = DateTime.Now;
            TryFadeInToGame();

            Debug.Log("RpcSceneInitialize:" + (GameMessages.GamePlayMode)msg.playMode);
        }
    }

    public override void OnLoginUdpConfirmed(GameMessages.RpcLoginUdpConfirmed msg)
    {
        // Repeated UDP logins may bring several confirmations; only the first one counts.
        if (!m_LoginUDPConfirmed)
        {
            m_LoginUDPConfirmed = true;
            CancelInvoke("SendLoginUdp");
            TryFadeInToGame();

            Debug.Log("RpcLoginUdpConfirmed");
        }
    }

    private void TryFadeInToGame()
    {
        // Both the scene-initialize and the UDP confirmation are required; whichever arrives
        // second triggers the fade.
        if (m_SceneInitialize != null && m_LoginUDPConfirmed)
        {
            // Play modes other than these three show no tip but still proceed to the fade.
            switch (m_SceneInitialize.playMode)
            {
                case (int)GameMessages.GamePlayMode.PLAY_SINGLE:
                    UILobby.Current.ShowTips(Localization.TipsGameEnterSingle);
                    break;

                case (int)GameMessages.GamePlayMode.PLAY_MATCH:
                    UILobby.Current.ShowTips(Localization.TipsGameEnterMatch);
                    break;

                case (int)GameMessages.GamePlayMode.PLAY_GROUP:
                    UILobby.Current.ShowTips(Localization.TipsGameEnterTeam);
                    break;
            }

            // Clearing m_Starting here stops the timeout from firing during the fade.
            m_Starting = false;

            Invoke("FadeInToGame", 0.3f);
        }
    }

    private void FadeInToGame()
    {
        // Loading waits for the duration reported by the black overlay's UITweenAlpha, so the
        // scene switch follows the overlay's fade.
        Invoke("LoadScene", m_Black.GetComponent<UITweenAlpha>().Duration(true));
        UILobby.Current.Popup(m_Black);
        // Start of this component sets the flag back to false.
        UIEffectController.Disable = true;
    }

    private void SendLoginUdp()
    {
        GameNetManager.Inst.Send(new GameMessages.CmdLoginUdp());
    }

    private void LoadScene()
    {
        // Clears the runtime state, fills it with this start's data and empties results left from
        // a previous game.
        GameRuntimeMP.Reset(false);

        GameRuntimeMP.PlayerName = m_PlayerName;
        GameRuntimeMP.SceneInitialize = m_SceneInitialize;
        GameRuntimeMP.GameLogin = m_Login;
        GameRuntimeMP.GuideID = m_GuideID;
        GameRuntimeMP.WitnessMode = m_WitnessMode;
        GameRuntimeMP.GuideRewards = null;
        GameRuntimeMP.GameOverRanks = null;
        GameRuntimeMP.GameOverSelfRank = null;
        GameRuntimeMP.GameRewards = null;
        GameRuntimeMP.GameOver = null;
        GameRuntimeMP.AutoSwitchWitnessOn = false;
        GameRuntimeMP.EnteredGameFromMatch = false;

        // The callback given to StartGame runs before the scene load begins.
        if (m_OnSuccess != null)
        {
            m_OnSuccess();
        }

        InGameReport.TryInGameReport();

        SceneManager.LoadScene(m_CurrentScene);
    }

    /// <summary>
    /// Ends any pending start and hides the waiting UI; the tip appears only when no in-game scene
    /// exists.
    /// </summary>
    public override void OnDisconnected()
    {
        m_Starting = false;
        UIWait.Hide();

        if (InGameSceneMP.Inst == null)
        {
            UILobby.Current.ShowTips(Localization.TipsDisconnected);
        }
    }

    public override void OnSystemError(int code)
    {
        ShowError(code);
    }

    /// <summary>
    /// Remote errors are handled here only while no in-game scene exists: the error text is shown
    /// and the connection closed.
    /// </summary>
    public override void OnRemoteError(GameMessages.RpcError msg)
    {
        if (InGameSceneMP.Inst == null)
        {
            ShowError(msg.errorState);
            GameNetManager.Inst.Disconnect();
        }
    }

    private void ShowError(int code)
    {
        // Looks up the code in the local error table and shows its text as a tip.
        UILobby.Current.ShowTips(LocalResources.ErrorTable.Get(code).Error);
    }
}
