using UnityEngine;

/// <summary>
/// The local (or watched) player's slither. Each frame it hands its steering to the scene driver,
/// and it tells the in-game UI when the player is created and when it dies.
/// </summary>
public class PlayerController : SlitherController
{
    public static PlayerController Inst;
    public static Delegates.VoidCallback OnPlayerDead;
    public static Delegates.VoidCallback OnPlayerRespawn;

    bool m_DeadReported;

    new void Awake()
    {
        base.Awake();
        Inst = this;
    }

    /// <summary>
    /// Start comes once the first head and body have been synced and the object is shown.
    /// </summary>
    new void Start()
    {
        base.Start();
        if (OnPlayerRespawn != null)
            OnPlayerRespawn();
    }

    new void Update()
    {
        base.Update();
        if (SlitherBody.Dead)
        {
            if (!m_DeadReported)
            {
                m_DeadReported = true;
                if (OnPlayerDead != null)
                    OnPlayerDead();
            }
        }
        else if (!GameRuntimeMP.WitnessMode)
        {
            InGameScene.Inst.SendSlitherCmd(GetTargetDirection(), GetAccelarating());
        }
    }

    void OnDestroy()
    {
        if (Inst == this)
            Inst = null;
    }
}
