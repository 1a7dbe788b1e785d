/*
 * Static wrapper around the native snake_core library. A scene is created from a SceneParams
 * block, and the returned id is passed to every later call, including UpdateScene and DeleteScene.
 * Slithers, beans, per-player views and the byte-buffer sync queries all hang off that scene id.
 * Single structs and vectors go to native code as one-element arrays, and outputs come back
 * through such arrays. The wrappers reuse a few static arrays for this, so each one copies its
 * result out before returning. Struct layouts are declared sequential and packed so they can be
 * read field for field by the native side.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public static class SnakeCore
{
    #region DLL import
    /// <summary>
    /// Raw P/Invoke entry points bound by name to exports of snake_core with default marshalling;
    /// the public static methods below are the wrappers over them.
    /// </summary>
    class Delegates
    {
        [DllImport("snake_core")]
        public static extern uint CreateScene(SceneParams[] sceneParams);

        [DllImport("snake_core")]
        public static extern void AdjustSceneParams(uint sceneID, SceneAdjustableParams[] p);

        [DllImport("snake_core")]
        public static extern void UpdateScene(uint sceneID, float time);

        [DllImport("snake_core")]
        public static extern void DeleteScene(uint sceneID);

        [DllImport("snake_core")]
        public static extern void DeleteAllBeans(uint sceneID);

        [DllImport("snake_core")]
        public static extern void DeleteAllSlithers(uint sceneID);

        [DllImport("snake_core")]
        public static extern uint CreateSlitherAI(uint sceneID, float initialScore, uint skinID, int aiLevel, Vector2[] pos, Vector2[] dir);

        /// <summary>
        /// Bool parameters and returns here use default P/Invoke marshalling, which passes them as
        /// 4-byte values.
        /// </summary>
        [DllImport("snake_core")]
        public static extern bool CreateSlitherPlayer(uint sceneID, uint playerID, float initialScore, uint skinID, Vector2[] pos, Vector2[] dir);

        [DllImport("snake_core")]
        public static extern void SetSlitherPlayerCmd(uint sceneID, uint playerID, Vector2[] targetDir, bool accelarating);

        /// <summary>
        /// optimalPos is only an input; outPos is marked [Out], so native results are copied back
        /// into that managed array after the call.
        /// </summary>
        [DllImport("snake_core")]
        public static extern bool FindBestFitPosition(uint sceneID, float emptySize, int maxTryCount, bool outsideFirst,
                Vector2[] optimalPos, [Out] Vector2[] outPos);

        [DllImport("snake_core")]
        public static extern bool GetSlitherInfo(uint sceneID, uint playerID, [Out] SlitherInfo[] outInfo);

        [DllImport("snake_core")]
        public static extern void GenerateBean(uint sceneID, Vector2[] pos, float valVisual, float valReal);

        [DllImport("snake_core")]
        public static extern bool IsPlayerAlive(uint sceneID, uint playerID);

        [DllImport("snake_core")]
        public static extern uint GetBeanCount(uint sceneID);

        [DllImport("snake_core")]
        public static extern uint GetAICount(uint sceneID);

        [DllImport("snake_core")]
        public static extern uint GetPlayerCount(uint sceneID);

        /// <summary>
        /// Sync queries write into a byte buffer the caller owns, with maxSize passed beside it,
        /// and return a uint from the native side.
        /// </summary>
        [DllImport("snake_core")]
        public static extern uint QueryRankSyncData(uint sceneID, uint count, byte[] buffer, uint maxSize);

        [DllImport("snake_core")]
        public static extern uint QueryMiniMapSyncData(uint sceneID, uint count, byte[] buffer, uint maxSize);

        [DllImport("snake_core")]
        public static extern uint QueryDebugGizmo(uint sceneID, byte[] buffer, uint maxSize);

        [DllImport("snake_core")]
        public static extern void QueryAILevelInfo(uint sceneID, AILevel aiLevel, int[] outCount, int[] outScore);

        /// <summary>
        /// Returns a native string pointer; the wrapper copies it into a managed string and does
        /// not free it.
        /// </summary>
        [DllImport("snake_core")]
        public static extern IntPtr QueryPerformanceStat();

        [DllImport("snake_core")]
        public static extern uint CreateView(uint sceneID, uint playerID);

        [DllImport("snake_core")]
        public static extern void DeleteView(uint sceneID, uint viewID);

        [DllImport("snake_core")]
        public static extern uint QueryPlayerHeadSyncData(uint sceneID, uint viewID, byte[] buffer, uint maxSize);

        [DllImport("snake_core")]
        public static extern uint QueryPlayerBodySyncData(uint sceneID, uint viewID, byte[] buffer, uint maxSize);

        [DllImport("snake_core")]
        public static extern uint QueryPlayerBodySyncBaseData(uint sceneID, uint viewID, byte[] buffer, uint maxSize);

        [DllImport("snake_core")]
        public static extern uint QueryPlayerBodySyncFactorData(uint sceneID, uint viewID, byte[] buffer, uint maxSize);

        [DllImport("snake_core")]
        public static extern uint QueryPlayerBeanSpawnData(uint sceneID, uint viewID, byte[] buffer, uint maxSize);

        [DllImport("snake_core")]
        public static extern uint QueryPlayerBeanDevouredData(uint sceneID, uint viewID, bool kill, byte[] buffer, uint maxSize);

        [DllImport("snake_core")]
        public static extern uint QueryPlayerBeanRefreshData(uint sceneID, uint viewID, byte[] buffer, uint maxSize);
    }
    #endregion

    #region Params for SnakeCore
    /// <summary>
    /// Sequential layout with Pack = 1 removes padding, so field order and sizes here set the exact
    /// byte layout native code receives.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SceneAdjustableParams
    {
        public uint initialBeanCount;
        public float compensateBeanThreshold;
    }

    /// <summary>
    /// Passed once to CreateScene. The IntPtr fields carry bare addresses, so the memory they point
    /// at has to stay valid while native code reads it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SceneParams
    {
        public float radius;
        public float physicsTimeStep;
        public float frameStep;
        public float collisionThreshold;
        public float initialBeanSigma;
        public float initialBeanMin;
        public float initialBeanMax;
        public uint initialBeanCount;
        public uint scoreWidthCount;
        public uint scoreLengthCount;
        public uint widthViewCount;
        public uint widthRotateNormalCount;
        public uint widthRotateFastCount;
        public IntPtr scoreWidth;
        public IntPtr scoreLength;
        public IntPtr widthView;
        public IntPtr widthRotateNormal;
        public IntPtr widthRotateFast;
        public float linearSpeedNormal;
        public float linearSpeedFast;
        public float linearAccelartion;
        public float linearDeccelartion;
        public float devourBase;
        public float devourScale;
        public float devourDegree;
        public int headTestStart;
        public float headTestEndFactor;
        public float baseScore;
        public float scoreScale;
        public float dieScoreBase;
        public float dieScorePercent;
        public float dieScoreCountRatio;
        public float dieScoreVisualScale;
        public float dieScoreRandOffset;
        public float accelarateScoreLost;
        public float accelarateScoreInterval;
        public float accelarateScoreRatio;
        public int killBeanCount;
        public int killBeanMaxPoint;
        public float killBeanScoreRatio;
        public int compensateBeanCount;
        public float compensateBeanThreshold;
        public float compensateBeanDistance;
        public float compensateBeanRadius;
        public float compensateBeanInterval;
        public float aiAccelarateMinScore;
        public float aiKillMinScore;
    }

    /// <summary>
    /// The integer value is what crosses to native code (CreateSlitherAI casts it to int), so
    /// renumbering these members changes what native code receives.
    /// </summary>
    public enum AILevel
    {
        Level1 = 0,
        Level2 = 1,
        Level3 = 2,
        Level4 = 3,
        Level5 = 4,
    }
    #endregion

    #region Synchronization structures
    /// <summary>
    /// Filled by GetSlitherInfo. Each Vector2 is two packed floats, and accelarating is an int, so
    /// it is read by comparing with zero.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SlitherInfo
    {
        public uint id;
        public uint rank;
        public uint skinID;
        public Vector2 head;
        public Vector2 speed;
        public float score;
        public float width;
        public float length;
        public int inTeamNum;
        public int continueKillCount;
        public int totalKillCount;
        public int accelarating;
        public uint lastKillerID;
    }
    #endregion

    #region Initialization
    /// <summary>
    /// Wrapping the struct in a one-element array passes it by pointer; the returned uint is the
    /// scene id the other calls take.
    /// </summary>
    public static uint CreateScene(SceneParams sceneParams)
    {
        return Delegates.CreateScene(new SceneParams[] { sceneParams });
    }

    public static void AdjustSceneParams(uint sceneID, SceneAdjustableParams p)
    {
        // Only these two fields can be changed after creation through this call.
        Delegates.AdjustSceneParams(sceneID, new SceneAdjustableParams[]{ p });
    }

    public static void UpdateScene(uint sceneID, float time)
    {
        Delegates.UpdateScene(sceneID, time);
    }

    public static void DeleteScene(uint sceneID)
    {
        Delegates.DeleteScene(sceneID);
    }
    #endregion

    #region Core Operations
    public static void DeleteAllBeans(uint sceneID)
    {
        Delegates.DeleteAllBeans(sceneID);
    }

    public static void DeleteAllSlithers(uint sceneID)
    {
        Delegates.DeleteAllSlithers(sceneID);
    }

    public static uint CreateSlitherAI(uint sceneID, float initialScore, uint skinID, AILevel aiLevel, Vector2 pos, Vector2 dir)
    {

        // pos and dir are copied into slot 0 of the shared static arrays, and the AI level is sent
        // as its integer value.
        cacheVector2_1[0] = pos;
        cacheVector2_2[0] = dir;
        return Delegates.CreateSlitherAI(sceneID, initialScore, skinID, (int)aiLevel, cacheVector2_1, cacheVector2_2);
    }

    public static bool CreateSlitherPlayer(uint sceneID, uint playerID, float initialScore, uint skinID, Vector2 pos, Vector2 dir)
    {
        // Passed the same way as CreateSlitherAI, except that the caller picks the player id and
        // gets a bool back.
        cacheVector2_1[0] = pos;
        cacheVector2_2[0] = dir;
        return Delegates.CreateSlitherPlayer(sceneID, playerID, initialScore, skinID, cacheVector2_1, cacheVector2_2);
    }

    public static void SetSlitherPlayerCmd(uint sceneID, uint playerID, Vector2 targetDir, bool accelarating)
    {
        cacheVector2_1[0] = targetDir;
        Delegates.SetSlitherPlayerCmd(sceneID, playerID, cacheVector2_1, accelarating);
    }

    public static bool FindBestFitPosition(uint sceneID, float emptySize, int maxTryCount, bool outsideFirst,
            Vector2 optimalPos, out Vector2 outPos)
    {
        // Input and output use separate scratch arrays, so optimalPos is not overwritten before
        // native code reads it. outPos is copied from slot 0 even when the call returns false, so
        // it may then hold a value from an earlier call.
        cacheVector2_1[0] = optimalPos;
        bool ret = Delegates.FindBestFitPosition(sceneID, emptySize, maxTryCount, outsideFirst,
                cacheVector2_1, cacheVector2_2);
        outPos = cacheVector2_2[0];
        return ret;
    }

    public static bool GetSlitherInfo(uint sceneID, uint playerID, out SlitherInfo info)
    {
        // info is copied from the shared cache whatever the result, so on false it may hold data
        // from an earlier call; check the return value first.
        bool ret = Delegates.GetSlitherInfo(sceneID, playerID, cacheSlitherInfo);
        info = cacheSlitherInfo[0];
        return ret;
    }

    public static void GenerateBean(uint sceneID, Vector2 pos, float valVisual, float valReal)
    {
        cacheVector2_1[0] = pos;
        Delegates.GenerateBean(sceneID, cacheVector2_1, valVisual, valReal);
    }
    #endregion

    #region Query functions
    public static bool IsPlayerAlive(uint sceneID, uint playerID)
    {
        return Delegates.IsPlayerAlive(sceneID, playerID);
    }

    public static uint GetBeanCount(uint sceneID)
    {
        return Delegates.GetBeanCount(sceneID);
    }

    public static uint GetAICount(uint sceneID)
    {
        return Delegates.GetAICount(sceneID);
    }

    public static uint GetPlayerCount(uint sceneID)
    {
        return Delegates.GetPlayerCount(sceneID);
    }
    #endregion

    #region Query functions for synchronization
    // Global structure functions
    public static uint QueryRankSyncData(uint sceneID, uint count, byte[] buffer, uint maxSize)
    {
        return Delegates.QueryRankSyncData(sceneID, count, buffer, maxSize);
    }

    public static uint QueryMiniMapSyncData(uint sceneID, uint count, byte[] buffer, uint maxSize)
    {
        return Delegates.QueryMiniMapSyncData(sceneID, count, buffer, maxSize);
    }

    public static void QueryAILevelInfo(uint sceneID, AILevel aiLevel, out int count, out int outScore)
    {
        // count and outScore are read from slot 0 of the two int caches after native code writes
        // them.
        Delegates.QueryAILevelInfo(sceneID, aiLevel, cacheInt1, cacheInt2);
        count = cacheInt1[0];
        outScore = cacheInt2[0];
    }

    // Debug functions
    public static uint QueryDebugGizmo(uint sceneID, byte[] buffer, uint maxSize)
    {
        return Delegates.QueryDebugGizmo(sceneID, buffer, maxSize);
    }

    /// <summary>
    /// Scratch arrays shared by every wrapper for passing single values by pointer; only slot 0 is
    /// read or written.
    /// </summary>
    static int[] cacheInt1 = new int[10];
    static int[] cacheInt2 = new int[10];

    static Vector2[] cacheVector2_1 = new Vector2[10];
    static Vector2[] cacheVector2_2 = new Vector2[10];

    static SlitherInfo[] cacheSlitherInfo = new SlitherInfo[10];

    public static string QueryPerformanceStat()
    {
        var ptr = Delegates.QueryPerformanceStat();
        // PtrToStringAnsi copies the characters into a managed string and returns null for a zero
        // pointer.
        return Marshal.PtrToStringAnsi(ptr);
    }

    // Player per-view functions
    public static uint CreateView(uint sceneID, uint playerID)
    {
        // The returned view id is what DeleteView and the per-view sync queries take together with
        // the scene id.
        return Delegates.CreateView(sceneID, playerID);
    }

    public static void DeleteView(uint sceneID, uint viewID)
    {
        Delegates.DeleteView(sceneID, viewID);
    }

    public static uint QueryPlayerHeadSyncData(uint sceneID, uint viewID, byte[] buffer, uint maxSize)
    {
        return Delegates.QueryPlayerHeadSyncData(sceneID, viewID, buffer, maxSize);
    }

    public static uint QueryPlayerBodySyncData(uint sceneID, uint viewID, byte[] buffer, uint maxSize)
    {
        return Delegates.QueryPlayerBodySyncData(sceneID, viewID, buffer, maxSize);
    }

    public static uint QueryPlayerBodySyncBaseData(uint sceneID, uint viewID, byte[] buffer, uint maxSize)
    {
        return Delegates.QueryPlayerBodySyncBaseData(sceneID, viewID, buffer, maxSize);
    }

    public static uint QueryPlayerBodySyncFactorData(uint sceneID, uint viewID, byte[] buffer, uint maxSize)
    {
        return Delegates.QueryPlayerBodySyncFactorData(sceneID, viewID, buffer, maxSize);
    }

    public static uint QueryPlayerBeanSpawnData(uint sceneID, uint viewID, byte[] buffer, uint maxSize)
    {
        return Delegates.QueryPlayerBeanSpawnData(sceneID, viewID, buffer, maxSize);
    }

    public static uint QueryPlayerBeanDevouredData(uint sceneID, uint viewID, bool kill, byte[] buffer, uint maxSize)
    {
        // kill is passed straight through to the native query as a separate flag.
        return Delegates.QueryPlayerBeanDevouredData(sceneID, viewID, kill, buffer, maxSize);
    }

    public static uint QueryPlayerBeanRefreshData(uint sceneID, uint viewID, byte[] buffer, uint maxSize)
    {
        return Delegates.QueryPlayerBeanRefreshData(sceneID, viewID, buffer, maxSize);
    }
    #endregion

    public static void Initialize()
    {

    }

    public static void UnLoad()
    {

    }
}
