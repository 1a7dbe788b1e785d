using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Drives an offline scene: LocalServerSP runs the match on its own thread and reports through
/// GameNetManager.LocalRpc, and the scene's PlayMaker FSM calls the methods below to create the
/// player, lay out beans, set a time limit and clear the arena.
/// </summary>
public class InGameSceneSP : InGameScene
{
    /// <summary>
    /// The match rules handed to snake_core. Positions are packed in 0..200, speeds in -10..10 and
    /// widths in 0..20, so radius stays at most 100.
    /// </summary>
    [System.Serializable]
    public class SceneParams
    {
        public float radius = 50, physicsTimeStep = 0.02f, frameStep = 0.016f, collisionThreshold = 0.9f;
        public float initialBeanSigma = 0, initialBeanMin = 1, initialBeanMax = 3;
        public uint initialBeanCount = 600;
        public float accelarateScoreInterval = 0.1f, accelarateScoreLost = 0.5f, accelarateScoreRatio = 0;
        public float baseScore = 10, scoreScale = 1;
        public float devourBase = 0.6f, devourScale = 0.5f, devourDegree = 1;
        public float dieScoreBase = 0, dieScoreCountRatio = 0, dieScorePercent = 0.5f, dieScoreRandOffset = 0, dieScoreVisualScale = 1;
        public int headTestStart = 0;
        public float headTestEndFactor = 1;
        public float linearAccelartion = 20, linearDeccelartion = 20, linearSpeedNormal = 4, linearSpeedFast = 8;
        public int killBeanCount = 5, killBeanMaxPoint = 0;
        public float killBeanScoreRatio = 1;
        public int compensateBeanCount = 20;
        public float compensateBeanThreshold = 0.8f, compensateBeanDistance = 10, compensateBeanRadius = 3, compensateBeanInterval = 1;
        public float aiAccelarateMinScore = 20, aiKillMinScore = 30;
        // score -> length, score -> width, and width -> turn rate in degrees per second
        public AnimationCurve scoreLength = new AnimationCurve(new Keyframe(0, 4), new Keyframe(1000, 60));
        public AnimationCurve scoreWidth = new AnimationCurve(new Keyframe(0, 0.6f), new Keyframe(1000, 3));
        public AnimationCurve widthRotateNormal = new AnimationCurve(new Keyframe(0.5f, 240), new Keyframe(3, 120));
        public AnimationCurve widthRotateFast = new AnimationCurve(new Keyframe(0.5f, 300), new Keyframe(3, 150));
    }

    public static new InGameSceneSP Inst;

    public SceneParams m_SceneParams;
    public LocalServerSP.Params m_ServerParams;

    /// <summary>
    /// The local player's fixed id.
    /// </summary>
    private const uint LocalPlayerID = 1;

    private float m_StartTime;
    private float m_TimeLimit = -1;
    private float m_TimeLimitStart;

    new void Awake()
    {
        Inst = this;
        base.Awake();
        m_StartTime = Time.time;
        LocalServerSP.Start(m_SceneParams, m_ServerParams, m_WidthToView);
    }

    void OnDestroy()
    {
        LocalServerSP.Stop();
    }

    void OnApplicationPause(bool pause)
    {
        LocalServerSP.Pause(pause);
    }

    public void AdjustSceneParams(uint initialBeanCount, float compensateBeanThreshold, int aiCount)
    {
        LocalServerSP.AdjustSceneParams cmd = new LocalServerSP.AdjustSceneParams();
        cmd.initialBeanCount = initialBeanCount;
        cmd.compensateBeanThreshold = compensateBeanThreshold;
        cmd.aiCount = aiCount;
        LocalServerSP.AddCmd(cmd);
    }

    /// <summary>
    /// The local objects go at once, without the death effect, so no death is reported for the
    /// player.
    /// </summary>
    public void DestroyAllSlithers()
    {
        LocalServerSP.AddCmd(new LocalServerSP.DeleteAllSlithers());
        for (int i = 0; i < m_AllSlithers.Count; i++)
            Destroy(m_AllSlithers[i].gameObject);
        m_AllSlithers.Clear();
    }

    public void DestroyAllBeans()
    {
        LocalServerSP.AddCmd(new LocalServerSP.DeleteAllBeans());
        BeanManager.Inst.Clear();
    }

    /// <summary>
    /// Creates the player, or respawns it where it was killed.
    /// </summary>
    public void CreatePlayer(float initialScore, bool firstInCenter)
    {
        LocalServerSP.CreatePlayer cmd = new LocalServerSP.CreatePlayer();
        cmd.initialScore = initialScore;
        cmd.playerID = PlayerID;
        cmd.skinID = LocalServerSP.GetAISkinID(PlayerID);
        cmd.firstInCenter = firstInCenter;
        LocalServerSP.AddCmd(cmd);
    }

    /// <summary>
    /// One bean at each sample of the shape, worth between minVal and maxVal. With playerRelative
    /// the samples are offsets from the player's head.
    /// </summary>
    public void GenerateBeansFromShape(ShapeSampler ss, float minVal, float maxVal, bool playerRelative)
    {
        Vector2 offset = playerRelative && m_PlayerHeadInfo != null ? m_PlayerHeadInfo.head : Vector2.zero;
        List<Vector3> samples = ss.Sample();
        for (int i = 0; i < samples.Count; i++)
        {
            LocalServerSP.GenerateBean cmd = new LocalServerSP.GenerateBean();
            cmd.pos = (Vector2)samples[i] + offset;
            cmd.val = Random.Range(minVal, maxVal);
            LocalServerSP.AddCmd(cmd);
        }
    }

    /// <summary>
    /// Starts a new limit of timeLimit seconds from now; a negative one means no limit.
    /// </summary>
    public void ResetTimeLimit(float timeLimit)
    {
        m_TimeLimit = timeLimit;
        m_TimeLimitStart = Time.time;
    }

    public float TimeElapsed
    {
        get { return Time.time - m_StartTime; }
    }

    public string GetSlitherName(uint id)
    {
        return id == PlayerID ? GameRuntimeMP.PlayerName : LocalServerSP.GetAIName(id);
    }

    public override void SetSlitherNameInfo(Slither slither, uint id)
    {
        slither.name = GetSlitherName(id);
        slither.Body.SetSkinID((int)LocalServerSP.GetAISkinID(id));
    }

    public override void SendSlitherCmd(Vector2 turnDir, bool accelarating)
    {
        LocalServerSP.SetSlitherPlayer cmd = new LocalServerSP.SetSlitherPlayer();
        cmd.turnDir = turnDir;
        cmd.accelarating = accelarating;
        cmd.playerID = PlayerID;
        LocalServerSP.AddCmd(cmd);
    }

    public override uint PlayerID { get { return LocalPlayerID; } }

    public override float Radius { get { return m_SceneParams.radius; } }

    /// <summary>
    /// Negative when there is no limit.
    /// </summary>
    public override float TimeLeft
    {
        get { return m_TimeLimit < 0 ? -1 : m_TimeLimit - (Time.time - m_TimeLimitStart); }
    }

    /// <summary>
    /// The arena is the circle of Radius around (Radius, Radius), so it spans 0..2 Radius on
    /// each axis.
    /// </summary>
    public override Vector2 Center { get { return Vector2.one * m_SceneParams.radius; } }
}
