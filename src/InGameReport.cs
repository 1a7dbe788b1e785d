/*
 * Measures frame rate and ping round-trip time during a match and reports them when the game ends.
 * Update keeps a per-second FPS value. SendPing and OnPong form a loop that keeps one ping
 * outstanding and records its round trip in milliseconds. When reporting is enabled, two timers
 * sample FPS and Delay into low-FPS, yellow and red counters. Report turns each nonzero counter
 * into a rate event and resets it.
 */
using UnityEngine;

public class InGameReport : GameNetBehaviour
{
    public static InGameReport Inst;

    public float m_PingInterval = 1f;

    public float m_NetworkStatusInterval = 1f;
    /// <summary>
    /// Thresholds in milliseconds, compared against Delay.
    /// </summary>
    public float m_NetYellowDelay = 200f;
    public float m_NetRedDelay = 500f;

    public float f_UpdateInterval = 1f;
    public float f_FpsRecordInterval = 1f;
    public float f_LowFps = 30;

    private float f_LastInterval;
    private int i_Frames;
    private int f_Fps;
    private int m_LowFpsCount = 0;

    private int m_NetYellowCount = 0;//网络延迟黄色出现次数
    private int m_NetRedCount = 0;//网络延迟红色出现次数

    private int m_DelayMS;//网络通讯的延迟
    private long m_PingTime;
    private bool m_PingStarted;

    private float m_StartTime;

    private enum NetState
    {
        Yellow = 1,
        Red = 2,
    }

    private void Awake()
    {
        // Unlike GameSettings, each new instance replaces Inst without a duplicate check.
        Inst = this;
        m_LowFpsCount = 0;
        m_NetYellowCount = 0;
        m_NetRedCount = 0;
        base.Awake();
    }

    private void Start()
    {
        m_StartTime = Time.time;
        SendPing();


        if (LocalPlayerDatabase.Settings.enableInGameReport)
        {
            // Sampling begins 5 seconds after Start.
            InvokeRepeating("RecordNetworkStatus", 5, m_NetworkStatusInterval);
            InvokeRepeating("RecordLowFPS", 5, f_FpsRecordInterval);
        }
    }

    private void Update()
    {
        i_Frames++;

        if (Time.realtimeSinceStartup > (f_LastInterval + f_UpdateInterval))
        {
            // Example: 58 frames over 1.02 s gives 56.86, truncated to 56.
            f_Fps = (int)(i_Frames / (Time.realtimeSinceStartup - f_LastInterval));
            i_Frames = 0;
            f_LastInterval = Time.realtimeSinceStartup;
        }
    }

    private void OnApplicationPause(bool pause)
    {
        // On resume the counting window restarts, so time spent paused does not drag the FPS value
        // down.
        if (!pause)
        {
            f_LastInterval = Time.realtimeSinceStartup;
            i_Frames = 0;
        }
    }

    public override void OnPong(GameMessages.RpcPong msg)
    {
        m_PingStarted = false;

        m_DelayMS = (int)(MathUtility.NowInMillisecond - m_PingTime);

        // The next ping is scheduled only after a pong, so at most one ping is in flight.
        Invoke("SendPing", m_PingInterval);
    }

    public override void OnGameOver(GameMessages.RpcGameOver msg)
    {
        Report();
    }

    private void Report()
    {
        if (LocalPlayerDatabase.Settings.enableInGameReport)
        {
            ReportNetworkStatus();
            ReportLowFPS();
        }
    }

    /// <summary>
    /// Does nothing without an instance. Since Report zeroes its counters, a second call only sends
    /// what accumulated in between.
    /// </summary>
    public static void TryInGameReport()
    {
        if (Inst != null)
        {
            Inst.Report();
        }
    }

    public override void OnReConnected()
    {
        // A ping sent before the reconnect may never be answered, so the pending flag is cleared
        // and the loop restarted.
        m_PingStarted = false;
        CancelInvoke("SendPing");
        Invoke("SendPing", m_PingInterval);
    }

    private void SendPing()
    {
        // When disconnected, nothing is sent or scheduled, and the loop stays stopped until
        // OnReConnected restarts it.
        if (GameNetManager.Inst.IsConnected)
        {
            GameMessages.CmdPing msg = new GameMessages.CmdPing();
            msg.i = 0;

            m_PingTime = MathUtility.NowInMillisecond;
            m_PingStarted = true;

            GameNetManager.Inst.Send(msg);
        }
    }

    private void RecordLowFPS()
    {
        if (IsInGame && f_Fps < f_LowFps)
        {
            m_LowFpsCount++;
        }
    }

    private void ReportLowFPS()
    {
        if (m_LowFpsCount > 0)
        {
            // The divisor is elapsed seconds since Start, at least 1. Example: 12 samples over 240
            // s reports "0.05".
            float minutes = Mathf.Max(Time.time - m_StartTime, 1);
            LocalPlayerDatabase.ReportEvent(GameMessages.Event.LOW_FPS, (m_LowFpsCount / minutes).ToString(), string.Empty);
            m_LowFpsCount = 0;
        }
    }

    private void RecordNetworkStatus()
    {
        if (!IsInGame)
        {
            return;
        }
        float delay = Delay;

        // Red is checked first, so each sample lands in at most one bucket. With the defaults, 600
        // counts as red, 300 as yellow and 150 as neither.
        if (delay > m_NetRedDelay)
        {
            m_NetRedCount++;
            return;
        }
        if (delay > m_NetYellowDelay)
        {
            m_NetYellowCount++;
        }
    }

    private void ReportNetworkStatus()
    {
        float minutes = Mathf.Max(Time.time - m_StartTime, 1);

        if (m_NetRedCount > 0)
        {

            LocalPlayerDatabase.ReportEvent(GameMessages.Event.NET_DELAY, ((int)NetState.Red).ToString(), (m_NetRedCount / minutes).ToString());
            m_NetRedCount = 0;
        }

        if (m_NetYellowCount > 0)
        {
            LocalPlayerDatabase.ReportEvent(GameMessages.Event.NET_DELAY, ((int)NetState.Yellow).ToString(), (m_NetYellowCount / minutes).ToString());
            m_NetYellowCount = 0;
        }
    }

    public int Delay
    {
        get
        {
            // While a pong is awaited, the time elapsed so far is returned if it exceeds the last
            // measurement, so a stalled reply shows up. Example: last delay 80, waiting 250 gives
            // 250.
            if (m_PingStarted)
            {
                long realTime = MathUtility.NowInMillisecond - m_PingTime;
                return (int)((realTime > m_DelayMS) ? realTime : m_DelayMS);
            }

            return m_DelayMS;
        }
    }

    public int FPS
    {
        get
        {
            return f_Fps;
        }
    }

    private bool IsInGame
    {
        get
        {
            return InGameScene.Inst != null && !InGameScene.Inst.IsGameOver;
        }
    }
}
