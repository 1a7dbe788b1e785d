/*
 * Runs a single-player snake match on a background thread by driving the native SnakeCore scene
 * and sending its results back to the game as local RPCs. Start copies the scene settings,
 * registers a set of timers and launches Run, which ticks each timer against a pausable stopwatch
 * until Stop sets the stop flag. Game code on other threads submits changes as Cmd objects through
 * AddCmd, and Update drains that queue on the server thread before advancing the scene. The timer
 * callbacks share one byte buffer for serialized query results, and the AI name and skin table is
 * locked because other threads read it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using GameMessages;

#pragma warning disable 649

public static class LocalServerSP
{
    /// <summary>
    /// A unit of work that can be queued from any thread and is executed on the server thread at
    /// the start of the next Update tick.
    /// </summary>
    public interface Cmd
    {
        void Execute();
    }
    /// <summary>
    /// Registers a callback with the loop in Run; this is not Unity's MonoBehaviour method. Start
    /// adds every timer before starting the thread, and Run iterates the list without a lock.
    /// </summary>
    private static void InvokeRepeating(Delegates.VoidCallback cb, float interval)
    {
        TimerCallback tc = new TimerCallback();
        tc.cb = cb;
        tc.interval = interval;
        m_TimerCallback.Add(tc);
    }
    /// <summary>
    /// Frame tick, run on the server thread. The lock is held while the commands execute, so AddCmd
    /// calls from other threads wait until the whole queue has run.
    /// </summary>
    private static void Update()
    {
        lock (m_CmdQueue)
        {
            while (m_CmdQueue.Count > 0)
            {
                Cmd cmd = m_CmdQueue.Dequeue();
                // Commands run before UpdateScene so that queued input and spawns take effect in
                // this same frame.
                cmd.Execute();
            }
        }
        float time = (float)m_Time.Elapsed.TotalSeconds;
        // The time passed is total elapsed stopwatch seconds, which freeze while paused because
        // Run stops the stopwatch.
        SnakeCore.UpdateScene(m_SceneID, time);
        // Death of the tracked local player is reported once: after the RpcKiller is sent,
        // m_PlayerID is reset to 0, so later frames skip this check until CreatePlayer sets a new
        // ID.
        if (m_PlayerID != 0 && !SnakeCore.IsPlayerAlive(m_SceneID, m_PlayerID))
        {
            SnakeCore.SlitherInfo info;
            if (SnakeCore.GetSlitherInfo(m_SceneID, m_PlayerID, out info))
            {
                RpcKiller rpc = new RpcKiller();
                rpc.killer = info.lastKillerID;
                GameNetManager.Inst.LocalRpc(rpc);
            }
            m_PlayerID = 0;
        }
        // Each query writes a serialized message into cacheBuffer and returns a positive value
        // when there is something to send; the message is deserialized before the next query
        // reuses the buffer.
        if (SnakeCore.QueryPlayerBeanSpawnData(m_SceneID, m_ViewID, cacheBuffer, (uint)cacheBuffer.Length) > 0)
        {
            RpcBeanSpawned rpc = LightNet.LightMessageDecoder.Deserialize<RpcBeanSpawned>(cacheBuffer);
            GameNetManager.Inst.LocalRpc(rpc);
        }
        // The devoured data is queried twice, once with the flag true and once with it false, and
        // each non-empty result is sent as its own RpcBeanDevoured.
        if (SnakeCore.QueryPlayerBeanDevouredData(m_SceneID, m_ViewID, true, cacheBuffer, (uint)cacheBuffer.Length) > 0)
        {
            RpcBeanDevoured rpc = LightNet.LightMessageDecoder.Deserialize<RpcBeanDevoured>(cacheBuffer);
            GameNetManager.Inst.LocalRpc(rpc);
        }
        if (SnakeCore.QueryPlayerBeanDevouredData(m_SceneID, m_ViewID, false, cacheBuffer, (uint)cacheBuffer.Length) > 0)
        {
            RpcBeanDevoured rpc = LightNet.LightMessageDecoder.Deserialize<RpcBeanDevoured>(cacheBuffer);
            GameNetManager.Inst.LocalRpc(rpc);
        }
    }
    /// <summary>
    /// Sends head and body sync for the current view at posSyncInterval rather than every frame.
    /// </summary>
    private static void PositionSync()
    {
        if (SnakeCore.QueryPlayerHeadSyncData(m_SceneID, m_ViewID, cacheBuffer, (uint)cacheBuffer.Length) > 0)
        {
            RpcSlitherHeadSync rpc = LightNet.LightMessageDecoder.Deserialize<RpcSlitherHeadSync>(cacheBuffer);
            GameNetManager.Inst.LocalRpc(rpc);
        }
        if (SnakeCore.QueryPlayerBodySyncData(m_SceneID, m_ViewID, cacheBuffer, (uint)cacheBuffer.Length) > 0)
        {
            RpcSlitherBodySync rpc = LightNet.LightMessageDecoder.Deserialize<RpcSlitherBodySync>(cacheBuffer);
            GameNetManager.Inst.LocalRpc(rpc);
        }
    }
    /// <summary>
    /// Adds at most one AI per call while the scene has fewer than aiCount, so refilling after many
    /// deaths takes several intervals; with the default interval of 1 second, replacing 5 AIs takes
    /// about 5 seconds.
    /// </summary>
    private static void CompensateAI()
    {
        if (SnakeCore.GetAICount(m_SceneID) < m_Params.aiCount)
        {
            Vector2 pos;
            // With aiOutsideRatio 0.7, a draw of 0.65 asks for outside placement and a draw of
            // 0.75 does not.
            bool outside = m_Random.NextDouble() < m_Params.aiOutsideRatio ? true : false;
            SnakeCore.FindBestFitPosition(m_SceneID, m_Params.emptySize, m_Params.tryFitCount, outside, Vector2.zero, out pos);
            SnakeCore.AILevel level = RandomAILevel();
            uint skinID = RandomAISKinID(level);
            uint playerID = SnakeCore.CreateSlitherAI(m_SceneID, m_Params.initialScore, skinID, level, pos, Vector2.right);
            // Locked because GetAIName and GetAISkinID read this table from other threads.
            lock (m_AIInfo)
            {
                AIInfo info;
                info = new AIInfo();
                // Names are drawn at random from the table, so two AIs can share a name.
                info.name = LocalResources.RandomNameTable[m_Random.Next(0, LocalResources.RandomNameTable.Count)].Name;
                info.skinID = skinID;
                info.level = level;
                m_AIInfo[playerID] = info;
            }
        }
    }
    private static void RefreshBean()
    {
        if (SnakeCore.QueryPlayerBeanRefreshData(m_SceneID, m_ViewID, cacheBuffer, (uint)cacheBuffer.Length) > 0)
        {
            RpcBeanRefresh rpc = LightNet.LightMessageDecoder.Deserialize<RpcBeanRefresh>(cacheBuffer);
            GameNetManager.Inst.LocalRpc(rpc);
        }
    }
    /// <summary>
    /// rankCount limits the number of entries requested; the minimap query below passes the same
    /// count.
    /// </summary>
    private static void QueryRank()
    {
        if (SnakeCore.QueryRankSyncData(m_SceneID, m_Params.rankCount, cacheBuffer, (uint)cacheBuffer.Length) > 0)
        {
            RpcRankSync rpc = LightNet.LightMessageDecoder.Deserialize<RpcRankSync>(cacheBuffer);
            GameNetManager.Inst.LocalRpc(rpc);
        }
    }
    private static void QueryMinimap()
    {
        if (SnakeCore.QueryMiniMapSyncData(m_SceneID, m_Params.rankCount, cacheBuffer, (uint)cacheBuffer.Length) > 0)
        {
            RpcMiniMapSync rpc = LightNet.LightMessageDecoder.Deserialize<RpcMiniMapSync>(cacheBuffer);
            GameNetManager.Inst.LocalRpc(rpc);
        }
    }
    /// <summary>
    /// Builds the text only while the debug panel is shown; its timer calls it once per second.
    /// </summary>
    private static void QueryStat()
    {
        if (DebugInfoUI.show)
        {
            string str = string.Empty;
            str += string.Format("Server Time:{0:N1}\n", (float)m_Time.Elapsed.TotalSeconds) ;
            str += string.Format("Server Bean:{0}\n", SnakeCore.GetBeanCount(m_SceneID)) ;
            str += string.Format("Server AI:{0}\n", SnakeCore.GetAICount(m_SceneID)) ;
            // Casts 0 to 4 to AILevel and labels them Level1 to Level5, each with its total and,
            // in parentheses, its alive count.
            for (int i = 0; i < 5; i++)
            {
                int total, alive;
                SnakeCore.QueryAILevelInfo(m_SceneID, (SnakeCore.AILevel)i, out total, out alive);
                str += string.Format("--Level{0}:{1}({2})\n", i + 1, total, alive);
            }
            str += string.Format("{0}", SnakeCore.QueryPerformanceStat()) ;
            RpcDebugStat stat = new RpcDebugStat();
            stat.stat = str;
            GameNetManager.Inst.LocalRpc(stat);
        }
    }
    /// <summary>
    /// Thread body. SnakeCore initialization and scene creation happen here on the server thread,
    /// not in Start.
    /// </summary>
    private static void Run()
    {
        UnityEngine.Debug.Log("LocalServer Started");
        SnakeCore.Initialize();
        m_SceneID = SnakeCore.CreateScene(m_SceneParams);
        // Seeded from the current tick count, so AI levels, skins, names and placement differ
        // between runs.
        m_Random = new System.Random((int)(System.DateTime.Now.Ticks));
        try
        {
            while (!m_Stop)
            {
                if (!m_Pause)
                {
                    // The stopwatch starts on the first unpaused pass and is stopped while paused,
                    // so every timer sees game time that excludes pauses.
                    if (!m_Time.IsRunning)
                    {
                        m_Time.Start();
                    }
                    float time = (float)m_Time.Elapsed.TotalSeconds;
                    // All timers compare the same time against their own last firing, so callbacks
                    // that are due fire in one pass in registration order: Update, PositionSync,
                    // QueryRank, QueryMinimap, CompensateAI, RefreshBean, QueryStat.
                    int tcCount = m_TimerCallback.Count;
                    for (int i = 0; i < tcCount; i++)
                    {
                        m_TimerCallback[i].Update(time);
                    }
                }
                else
                {
                    if (m_Time.IsRunning)
                    {
                        m_Time.Stop();
                    }
                }
                // Polls at half the frame interval so a due frame is not late by much; with the
                // default 0.016 seconds this sleeps 8 ms.
                Thread.Sleep((int)(m_Params.frameInterval * 0.5f * 1000f));
            }
        }
        catch (System.Exception e)
        {
            // An exception ends the loop but still falls through to the cleanup below.
            UnityEngine.Debug.LogException(e);
        }
        // Cleanup resets the shared state so a later Start begins empty; clearing the timer list
        // means Start registers fresh timers each time.
        m_Time.Stop();
        SnakeCore.DeleteScene(m_SceneID);
        SnakeCore.UnLoad();
        GameNetManager.Inst.ClearLocalRpc();
        m_AIInfo.Clear();
        m_TimerCallback.Clear();
        m_CmdQueue.Clear();
        m_ViewID = 0;
        UnityEngine.Debug.Log("LocalServer Stopped");
    }
    
    /// <summary>
    /// Each call appends seven timers to the list, which Run empties only when it stops, and
    /// replaces the stopwatch and thread.
    /// </summary>
    public static void Start(InGameSceneSP.SceneParams sceneParam, Params param, AnimationCurve widthToview)
    {
        m_SceneParams = new SnakeCore.SceneParams();
        m_SceneParams.radius = sceneParam.radius;
        m_SceneParams.physicsTimeStep = sceneParam.physicsTimeStep;
        m_SceneParams.frameStep = sceneParam.frameStep;
        m_SceneParams.collisionThreshold = sceneParam.collisionThreshold;
        m_SceneParams.initialBeanSigma = sceneParam.initialBeanSigma;
        m_SceneParams.initialBeanMin = sceneParam.initialBeanMin;
        m_SceneParams.initialBeanMax = sceneParam.initialBeanMax;
        m_SceneParams.initialBeanCount = sceneParam.initialBeanCount;
        m_SceneParams.accelarateScoreInterval = sceneParam.accelarateScoreInterval;
        m_SceneParams.accelarateScoreLost = sceneParam.accelarateScoreLost;
        m_SceneParams.accelarateScoreRatio = sceneParam.accelarateScoreRatio;
        m_SceneParams.baseScore = sceneParam.baseScore;
        m_SceneParams.scoreScale = sceneParam.scoreScale;
        m_SceneParams.devourBase = sceneParam.devourBase;
        m_SceneParams.devourScale = sceneParam.devourScale;
        m_SceneParams.devourDegree = sceneParam.devourDegree;
        m_SceneParams.dieScoreBase = sceneParam.dieScoreBase;
        m_SceneParams.dieScoreCountRatio = sceneParam.dieScoreCountRatio;
        m_SceneParams.dieScorePercent = sceneParam.dieScorePercent;
        m_SceneParams.dieScoreRandOffset = sceneParam.dieScoreRandOffset;
        m_SceneParams.dieScoreVisualScale = sceneParam.dieScoreVisualScale;
        m_SceneParams.headTestStart = sceneParam.headTestStart;
        m_SceneParams.headTestEndFactor = sceneParam.headTestEndFactor;
        m_SceneParams.linearAccelartion = sceneParam.linearAccelartion;
        m_SceneParams.linearDeccelartion = sceneParam.linearDeccelartion;
        m_SceneParams.linearSpeedNormal = sceneParam.linearSpeedNormal;
        m_SceneParams.linearSpeedFast = sceneParam.linearSpeedFast;
        m_SceneParams.killBeanCount = sceneParam.killBeanCount;
        m_SceneParams.killBeanMaxPoint = sceneParam.killBeanMaxPoint;
        m_SceneParams.killBeanScoreRatio = sceneParam.killBeanScoreRatio;
        m_SceneParams.compensateBeanCount = sceneParam.compensateBeanCount;
        m_SceneParams.compensateBeanThreshold = sceneParam.compensateBeanThreshold;
        m_SceneParams.compensateBeanDistance = sceneParam.compensateBeanDistance;
        m_SceneParams.compensateBeanRadius = sceneParam.compensateBeanRadius;
        m_SceneParams.compensateBeanInterval = sceneParam.compensateBeanInterval;
        m_SceneParams.aiAccelarateMinScore = sceneParam.aiAccelarateMinScore;
        m_SceneParams.aiKillMinScore = sceneParam.aiKillMinScore;
        // Each curve is passed as a pointer to its sampled keys plus the curve's key count.
        m_SceneParams.scoreLength = MarshalCurve(sceneParam.scoreLength);
        m_SceneParams.scoreLengthCount = (uint)sceneParam.scoreLength.length;
        m_SceneParams.scoreWidth = MarshalCurve(sceneParam.scoreWidth);
        m_SceneParams.scoreWidthCount = (uint)sceneParam.scoreWidth.length;
        m_SceneParams.widthView = MarshalCurve(widthToview);
        m_SceneParams.widthViewCount = (uint)widthToview.length;
        m_SceneParams.widthRotateNormal = MarshalCurve(sceneParam.widthRotateNormal);
        m_SceneParams.widthRotateNormalCount = (uint)sceneParam.widthRotateNormal.length;
        m_SceneParams.widthRotateFast = MarshalCurve(sceneParam.widthRotateFast);
        m_SceneParams.widthRotateFastCount = (uint)sceneParam.widthRotateFast.length;

        // Params is a class stored by reference, so when AdjustSceneParams changes aiCount,
        // CompensateAI sees it and the caller's object changes too.
        m_Params = param;
        InvokeRepeating(Update, param.frameInterval);
        InvokeRepeating(PositionSync, param.posSyncInterval);
        InvokeRepeating(QueryRank, param.rankSyncInterval);
        InvokeRepeating(QueryMinimap, param.minimapSyncInterval);
        InvokeRepeating(CompensateAI, param.compensateAIInterval);
        InvokeRepeating(RefreshBean, param.refreshBeanInterval);
        // Debug stats are refreshed every second; this interval is not taken from Params.
        InvokeRepeating(QueryStat, 1);
        m_Stop = false;
        // The stopwatch is created before the thread starts because Run and the timers read it.
        m_Time = new System.Diagnostics.Stopwatch();
        m_Thread = new Thread(Run);
        m_Thread.Start();
    }
    /// <summary>
    /// Sets the stop flag and waits at most one second for Run to finish its cleanup; the sampled
    /// curve arrays are then released.
    /// </summary>
    public static void Stop()
    {
        UnityEngine.Debug.Log("LocalServer Stopping...");
        if (m_Thread != null)
        {
            m_Stop = true;
            m_Thread.Join(1000);
        }
        cacheVector2.Clear();
    }
    public static void Pause(bool pause)
    {
        m_Pause = pause;
    }
    public static bool IsPaused
    {
        get
        {
            return m_Pause;
        }
    }
    /// <summary>
    /// Can be called from any thread; the command runs at the next Update tick on the server
    /// thread.
    /// </summary>
    public static void AddCmd(Cmd cmd)
    {
        lock (m_CmdQueue)
        {
            m_CmdQueue.Enqueue(cmd);
        }
    }
    /// <summary>
    /// Returns an empty string for IDs that are not AIs created by CompensateAI.
    /// </summary>
    public static string GetAIName(uint id)
    {
        lock (m_AIInfo)
        {
            AIInfo info;
            if (m_AIInfo.TryGetValue(id, out info))
            {
                return info.name;
            }
            return string.Empty;
        }
    }
    public static uint GetAISkinID(uint id)
    {
        lock (m_AIInfo)
        {
            AIInfo info;
            if (m_AIInfo.TryGetValue(id, out info))
            {
                return info.skinID;
            }
            // Any ID not in the AI table, such as the local player's, gets the local player's
            // currently selected skin.
            return (uint)LocalPlayerDatabase.PlayerInfo.currentSkin.skinID;
        }
    }
    /// <summary>
    /// Steering input for one slither; turnDir and accelarating are passed straight to the core.
    /// </summary>
    public struct SetSlitherPlayer : Cmd
    {
        public Vector2 turnDir;
        public bool accelarating;
        public uint playerID;
        public void Execute()
        {
            SnakeCore.SetSlitherPlayerCmd(m_SceneID, playerID, turnDir, accelarating);
        }
    }
    public struct GenerateBean : Cmd
    {
        public Vector2 pos;
        public float val;
        public void Execute()
        {
            // The same value is passed for both of the core's value arguments.
            SnakeCore.GenerateBean(m_SceneID, pos, val, val);
        }
    }
    /// <summary>
    /// Spawns or respawns the local player and rebinds the view to it; setting m_PlayerID makes
    /// Update watch this slither for death.
    /// </summary>
    public struct CreatePlayer : Cmd
    {
        public float initialScore;
        public uint playerID;
        public uint skinID;
        public bool firstInCenter;
        public void Execute()
       { 
           Vector2 pos = Vector2.zero;
           m_PlayerID = playerID;
           
           SnakeCore.SlitherInfo info;
           // A slither with this ID that has a last killer was killed, so it respawns near where
           // its head was; otherwise a first spawn with firstInCenter starts at the scene center,
           // and anything else searches from the origin.
           if (SnakeCore.GetSlitherInfo(m_SceneID, playerID, out info))
           {
               if (info.lastKillerID != 0)
               {
                   pos = info.head;
               }
           }
           else 
           {
               if (firstInCenter)
               {
                   // The center is radius on both axes, so a radius of 100 gives (100, 100).
                   pos = m_SceneParams.radius * Vector2.one;// center
               }
               
           }
           // The chosen point is only a starting hint; the core tries tryFitCount times to find
           // emptySize of clear space and writes the result back into pos.
           SnakeCore.FindBestFitPosition(m_SceneID, m_Params.emptySize, m_Params.tryFitCount, true, pos, out pos);
           SnakeCore.CreateSlitherPlayer(m_SceneID, playerID, initialScore, skinID, pos, Vector2.right);
           // The previous view is deleted before a new one is created for this player, and every
           // later per-player query uses the new m_ViewID.
           SnakeCore.DeleteView(m_SceneID, m_ViewID);
           m_ViewID = SnakeCore.CreateView(m_SceneID, playerID);
           UnityEngine.Debug.Log("CreatePlayer");
       }
        
    }
    /// <summary>
    /// Bean settings go to the core, while aiCount changes only the local target that CompensateAI
    /// fills toward.
    /// </summary>
    public struct AdjustSceneParams : Cmd
    {
        public uint initialBeanCount;
        public float compensateBeanThreshold;
        public int aiCount;
        public void Execute()
        {
            SnakeCore.SceneAdjustableParams param = new SnakeCore.SceneAdjustableParams();
            param.initialBeanCount = initialBeanCount;
            param.compensateBeanThreshold = compensateBeanThreshold;
            m_Params.aiCount = aiCount;
            SnakeCore.AdjustSceneParams(m_SceneID, param);
        }
    }
    public struct DeleteAllSlithers : Cmd
    {
        public void Execute()
        {
            SnakeCore.DeleteAllSlithers(m_SceneID);
        }
    }
    public struct DeleteAllBeans : Cmd
    {
        public void Execute()
        {
            SnakeCore.DeleteAllBeans(m_SceneID);
        }
    }
    
    /// <summary>
    /// One keyframe of the AI level mix: time is in server stopwatch seconds, and the level fields
    /// are relative weights that are normalized when used.
    /// </summary>
    [System.Serializable]
    public class AIRatio
    {
        public float time;
        public float level1;
        public float level2;
        public float level3;
        public float level4;
        public float level5;
    }
    [System.Serializable]
    public class Params
    {
        /// <summary>
        /// The search takes the first keyframe at or after the current time, which assumes the
        /// array is in ascending time order.
        /// </summary>
        public AIRatio[] aiRatio;
        /// <summary>
        /// Clear space and number of tries passed to FindBestFitPosition for both AI and player
        /// spawns.
        /// </summary>
        public float emptySize = 3f;
        public int tryFitCount = 10;
        /// <summary>
        /// Entry limit for both the rank and the minimap sync queries.
        /// </summary>
        public uint rankCount = 10;
        public int aiCount = 30;
        public float aiOutsideRatio = 0.7f;
        public float initialScore= 0.2f;
        /// <summary>
        /// Intervals are in seconds; 0.05 sends position sync about 20 times a second, and a
        /// frameInterval of 0.016 ticks the scene about 60 times a second.
        /// </summary>
        public float posSyncInterval = 0.05f;
        public float rankSyncInterval = 1f;
        public float minimapSyncInterval = 1f;
        public float compensateAIInterval = 1f;
        public float refreshBeanInterval = 5f;
        public float frameInterval = 0.016f;
    }
    /// <summary>
    /// Blends the two keyframes around the current time linearly: with keyframes at 0 and 60
    /// seconds and the clock at 30, index is 1 and lerp is 0.5, giving the midpoint weights. At or
    /// before the first keyframe its weights are used as they are; past the last, Mathf.Lerp clamps
    /// to the last keyframe's weights.
    /// </summary>
    private static AIRatio UpdateCurrentAIRatio()
    {
        float currentTime = (float)m_Time.Elapsed.TotalSeconds;
        int index = m_Params.aiRatio.Length - 1;
        for (int i = 0; i < m_Params.aiRatio.Length; i++)
        { 
            if (m_Params.aiRatio[i].time >= currentTime)
            {
                index = i;
                break;
            }
        }
        if (index == 0)
        {
            m_CurrentAIRatio.level1 = m_Params.aiRatio[0].level1;
            m_CurrentAIRatio.level2 = m_Params.aiRatio[0].level2;
            m_CurrentAIRatio.level3 = m_Params.aiRatio[0].level3;
            m_CurrentAIRatio.level4 = m_Params.aiRatio[0].level4;
            m_CurrentAIRatio.level5 = m_Params.aiRatio[0].level5;
        }
        else
        {
            float lerp = (currentTime - m_Params.aiRatio[index - 1].time) / (m_Params.aiRatio[index].time - m_Params.aiRatio[index - 1].time);
            m_CurrentAIRatio.level1 = Mathf.Lerp(m_Params.aiRatio[index - 1].level1, m_Params.aiRatio[index].level1, lerp);
            m_CurrentAIRatio.level2 = Mathf.Lerp(m_Params.aiRatio[index - 1].level2, m_Params.aiRatio[index].level2, lerp);
            m_CurrentAIRatio.level3 = Mathf.Lerp(m_Params.aiRatio[index - 1].level3, m_Params.aiRatio[index].level3, lerp);
            m_CurrentAIRatio.level4 = Mathf.Lerp(m_Params.aiRatio[index - 1].level4, m_Params.aiRatio[index].level4, lerp);
            m_CurrentAIRatio.level5 = Mathf.Lerp(m_Params.aiRatio[index - 1].level5, m_Params.aiRatio[index].level5, lerp);
        }
        // Normalizes the weights so they sum to 1, so 2, 1, 1, 0, 0 become 0.5, 0.25, 0.25, 0, 0.
        // The returned object is the shared m_CurrentAIRatio, overwritten on each call.
        float sum = m_CurrentAIRatio.level1 + m_CurrentAIRatio.level2 + m_CurrentAIRatio.level3 + m_CurrentAIRatio.level4 + m_CurrentAIRatio.level5;
        m_CurrentAIRatio.level1 /= sum;
        m_CurrentAIRatio.level2 /= sum;
        m_CurrentAIRatio.level3 /= sum;
        m_CurrentAIRatio.level4 /= sum;
        m_CurrentAIRatio.level5 /= sum;
        return m_CurrentAIRatio;
    }
    /// <summary>
    /// Picks a level by cumulative thresholds: with weights 0.5, 0.3, 0.1, 0.05, 0.05, a dice of
    /// 0.85 is not below 0.5 or 0.8 but is below 0.9, giving Level3. Anything not below the first
    /// four sums falls to Level5.
    /// </summary>
    private static SnakeCore.AILevel RandomAILevel()
    {
        AIRatio ratio = UpdateCurrentAIRatio();
        float dice = (float)m_Random.NextDouble();
        if (dice < ratio.level1)
        {
            return SnakeCore.AILevel.Level1;
        }
        else if (dice < ratio.level1 + ratio.level2)
        {
            return SnakeCore.AILevel.Level2;
        }
        else if (dice < ratio.level1 + ratio.level2 + ratio.level3)
        {
            return SnakeCore.AILevel.Level3;
        }
        else if (dice < ratio.level1 + ratio.level2 + ratio.level3 + ratio.level4)
        {
            return SnakeCore.AILevel.Level4;
        }
        else 
        {
            return SnakeCore.AILevel.Level5;
        }
    }
    /// <summary>
    /// The skin table key is the level's integer value plus one, and one skin is chosen at random
    /// from that entry's list.
    /// </summary>
    private static uint RandomAISKinID(SnakeCore.AILevel level)
    {
        AISkinInfo info = LocalResources.AISkinTable.Find((int)level + 1);
        return (uint)info.SkinIDs[m_Random.Next(0, info.SkinIDs.Length)];
    }
    private struct AIInfo
    {
        public string name;
        public uint skinID;
        public SnakeCore.AILevel level;
    }
    /// <summary>
    /// Fires when more than interval seconds have passed since its last firing; lastTime starts at
    /// 0, so the first call comes one interval after the stopwatch starts. lastTime becomes the
    /// actual firing time, so with interval 1 a firing at 1.004 moves the next due point past
    /// 2.004.
    /// </summary>
    private class TimerCallback
    {
        public Delegates.VoidCallback cb;
        public float interval;
        private float lastTime;
        public void Update(float time)
        {
            if (time - lastTime > interval)
            {
                if (cb != null)
                {
                    cb.Invoke();
                }
                lastTime = time;
            }
        }
    }
    /// <summary>
    /// Returns the address of the first sampled key; the array is kept in cacheVector2 so it stays
    /// referenced while the scene uses the pointer, and Stop clears that list.
    /// </summary>
    private static IntPtr MarshalCurve(AnimationCurve curve)
    {
        Vector2[] v = MathUtility.SampleCurveKeys(curve);
        IntPtr ptr = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(v, 0);
        cacheVector2.Add(v);//prevent GC
        return ptr;
    }
    private static Thread m_Thread;
    private static Queue<Cmd> m_CmdQueue = new Queue<Cmd>();
    private static List<TimerCallback> m_TimerCallback = new List<TimerCallback>();
    /// <summary>
    /// AI display data keyed by player ID, written on the server thread and read from other threads
    /// under the lock.
    /// </summary>
    private static Dictionary<uint, AIInfo> m_AIInfo = new Dictionary<uint, AIInfo>();

    private static AIRatio m_CurrentAIRatio = new AIRatio();

    /// <summary>
    /// Set by Stop and read by Run's loop.
    /// </summary>
    private static bool m_Stop;
    private static bool m_Pause;
    private static uint m_SceneID;
    /// <summary>
    /// The view whose data every per-player query reads; 0 until CreatePlayer and again after Run
    /// cleans up.
    /// </summary>
    private static uint m_ViewID;
    /// <summary>
    /// Local player being watched for death; 0 when there is none.
    /// </summary>
    private static uint m_PlayerID;
    private static SnakeCore.SceneParams m_SceneParams;
    private static Params m_Params;
    private static System.Diagnostics.Stopwatch m_Time;
    private static System.Random m_Random;
    /// <summary>
    /// One shared 1 MiB buffer for every serialized query result, used only by the timer callbacks
    /// on the server thread.
    /// </summary>
    private static byte[] cacheBuffer = new byte[1024 * 1024];

    private static List<Vector2[]> cacheVector2 = new List<Vector2[]>();
}
