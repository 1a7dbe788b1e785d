/*
 * Runs the death screen. Show is driven by PlayerController.OnPlayerDead: it fades in the
 * container with the length and kill streak, and the respawn button then counts down and clicks
 * itself at zero. A click sends CmdReSpawn when logged in, fires the PlayMaker respawn event on
 * the scene and hides the panel. OnRpcKiller fills the killer tip, and LateUpdate hides the panel
 * once the player lives again or the game ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InGameReSpawnUI : GameNetBehaviour
{
    public static InGameReSpawnUI Inst;

    public GameObject m_Container;
    public Text m_Length;
    public Text m_Kill;
    public Text m_KillerTips;
    public Button m_ReSpawnButton;
    public GameObject m_WitnessMode;
    public string m_ReSpawnFormat;
    public float m_CountDownTime = 3;
    public float m_ShowDelayTime = 2;
    public float m_ShowDuration = 0.5f;
    public string m_FsmReSpawnEventName = "PLAYER RESPAWN";

    float m_StartTime;
    Text m_ButtonText;
    bool m_AutoClicked;
    CanvasGroup m_Alpha;
    
    void Start()
    {
        Inst = this;
        m_ReSpawnButton.onClick.AddListener(OnReSpawnClicked);
        m_Alpha = m_Container.GetComponent<CanvasGroup>();
        PlayerController.OnPlayerDead += Show;
    }

    private void OnDestroy()
    {
        // Removes the handler from the static event so it no longer calls Show on this destroyed
        // object.
        PlayerController.OnPlayerDead -= Show;
    }

    private void LateUpdate()
    {
        if ((PlayerController.Inst != null && PlayerController.Inst.SlitherBody.Dead == false) || InGameScene.Inst.IsGameOver)
        {
            // 玩家复活 或 路人复活 游戏结束，结算界面刷新关闭
            m_Container.SetActive(false);
        }

        if (m_ReSpawnButton.gameObject.activeSelf && m_Container.activeSelf)
        {
            // The count also spans the fade-in delay: with defaults 3 and 2 the label starts at 5
            // and stays at 0 once five seconds have passed since Show.
            float time = Mathf.Max(m_CountDownTime + m_ShowDelayTime - (Time.time - m_StartTime), 0f);
            m_ButtonText.text = string.Format(m_ReSpawnFormat, time);
            // The flag makes sure the zero seen on later frames triggers only one click.
            if (m_AutoClicked == false && time == 0f)
            {
                m_ReSpawnButton.onClick.Invoke();
                m_AutoClicked = true;
            }
        }
    }

    void Show()
    {
        m_Container.SetActive(true);
        m_Alpha.alpha = 0;
        // On a black screen, the screen is faded back and the panel fades in at once; otherwise
        // the panel waits m_ShowDelayTime first.
        if (InGameUI.Inst.IsBlack())
        {
            InGameUI.Inst.FadeScreen();
            m_Alpha.DOFade(1, m_ShowDuration);
        }
        else
        {
            m_Alpha.DOFade(1, m_ShowDuration).SetDelay(m_ShowDelayTime);
        }

        if (PlayerController.Inst != null)
        {
            m_Length.text = Mathf.FloorToInt(PlayerController.Inst.Slither.Score).ToString();
            m_Kill.text = PlayerController.Inst.Slither.ContinueKill.ToString();
        }
        m_WitnessMode.SetActive(GameRuntimeMP.WitnessMode);
        // In witness mode the button is hidden, so LateUpdate's countdown and auto-click, which
        // require it active, do nothing.
        m_ReSpawnButton.gameObject.SetActive(!m_WitnessMode.activeSelf);
        // This caches the label that LateUpdate writes the countdown into.
        m_ButtonText = m_ReSpawnButton.GetComponentInChildren<Text>();
        m_StartTime = Time.time;
        m_AutoClicked = false;
    }

    void OnReSpawnClicked()
    {
        if (GameRuntimeMP.GameLogin != null)
        {
            GameNetManager.Inst.Send(new GameMessages.CmdReSpawn());
        }
        var fsm = InGameScene.Inst.GetComponent<PlayMakerFSM>();
        if (fsm != null)
            fsm.SendEvent(m_FsmReSpawnEventName);
        m_Container.SetActive(false);
    }

    public override void OnRpcKiller(GameMessages.RpcKiller msg)
    {
        var killerId = msg.killer;
        // Killer ID 0 gets the boundary tip instead of a name lookup.
        if (killerId == 0)
        {
            m_KillerTips.text = Localization.HitBoundTip;
            return;
        }
        var slither = InGameScene.Inst.FindSlither(killerId);
        if (slither != null)
        {
            m_KillerTips.text = string.Format(Localization.HitSomeOneTip, slither.name);
        }
        else
        {
            // An unknown killer clears the tip so no earlier name remains.
            m_KillerTips.text = string.Empty;
        }
    }
}
