/*
 * Base component for scripts that react to network messages. On Awake it registers itself with the
 * GameNetManager singleton. Each virtual method is an empty handler for one message type, and
 * subclasses override only the ones they need. Messages without an override are ignored by that
 * subclass, because the default bodies do nothing.
 */
using UnityEngine;
using LightNet;
using GameMessages;

public class GameNetBehaviour : LightNetBehaviour
{
    protected virtual void Awake()
    {
        // Registration depends on the manager's Awake having already set Inst. If it has not, this
        // component is not added as a listener here. Subclasses that override Awake must call
        // base.Awake to keep the registration.
        if (GameNetManager.Inst != null)
        {
            GameNetManager.Inst.AddListener(this);
        }
    }

    /// <summary>
    /// Every handler takes exactly one message argument of its own type and returns nothing. Keep
    /// the signatures as they are when overriding, since dispatch happens outside this class.
    /// </summary>
    public virtual void OnRpcDebugGizmos(RpcDebugGizmos msg)
    {
    }

    public virtual void OnRpcDebugStat(RpcDebugStat msg)
    {
    }

    public virtual void OnRemoteError(RpcError msg)
    {
    }

    /// <summary>
    /// Scene setup data arrives here. Subclasses that build state from it may need to clear that
    /// state on a later scene initialize or respawn.
    /// </summary>
    public virtual void OnSceneInitialize(RpcSceneInitialize msg)
    {
    }

    public virtual void OnReSpawn(RpcReSpawn msg)
    {
    }

    public virtual void OnBeanSpawned(RpcBeanSpawned msg)
    {
    }

    public virtual void OnBeanDevoured(RpcBeanDevoured msg)
    {
    }

    public virtual void OnBeanFromSlitherSpawned(RpcBeanFromSlitherSpawned msg)
    {
    }

    public virtual void OnBeanRefresh(RpcBeanRefresh msg)
    {
    }

    public virtual void OnBeanFromSlitherRefresh(RpcBeanFromSlitherRefresh msg)
    {
    }

    public virtual void OnSlitherHeadSync(RpcSlitherHeadSync msg)
    {
    }

    public virtual void OnSlitherBodySync(RpcSlitherBodySync msg)
    {
    }

    public virtual void OnSlitherBodyBaseSync(RpcSlitherBodyBaseSync msg)
    {
    }

    public virtual void OnSlitherBodyFactorsSync(RpcSlitherBodyFactorsSync msg)
    {
    }

    public virtual void OnRankSync(RpcRankSync msg)
    {
    }

    /// <summary>
    /// Three game-over handlers exist: ranks, the plain game-over message and, further down, the
    /// self rank. A subclass handling end of match may need to override all three.
    /// </summary>
    public virtual void OnGameOverRanks(RpcGameOverRanks msg)
    {
    }

    public virtual void OnGameOver(RpcGameOver msg)
    {
    }

    public virtual void OnMiniMapSync(RpcMiniMapSync msg)
    {
    }

    public virtual void OnPong(RpcPong msg)
    {
    }

    public virtual void OnNameSync(RpcNameSync msg)
    {
    }

    public virtual void OnInfoSync(RpcInfoSync msg)
    {
    }

    public virtual void OnWitnessTotal(RpcWitnessTotal msg)
    {
    }

    public virtual void OnWitnessMy(RpcWitnessMy msg)
    {
    }

    public virtual void OnGameOverSelfRank(RpcGameOverSelfRank msg)
    {
    }

    public virtual void OnWitnessNewAdd(RpcWitnessNewAdd msg)
    {
    }

    public virtual void OnRpcWitnessWords(RpcWitnessWords msg)
    {
    }

    public virtual void OnRpcCustomWitnessWords(RpcCustomWitnessWords msg)
    {
    }

    public virtual void OnRpcVoiceData(RpcVoiceData msg)
    {
    }

    public virtual void OnRpcSysInfoWords(RpcSysInfoWords msg)
    {
    }

    public virtual void OnRpcWantVoiceChat(RpcWantVoiceChat msg)
    {
    }

    public virtual void OnRpcVoiceChatStatus(RpcVoiceChatStatus msg)
    {
    }

    /// <summary>
    /// Confirms the UDP login. Subclasses that wait on this should not assume it comes before the
    /// other sync messages.
    /// </summary>
    public virtual void OnLoginUdpConfirmed(RpcLoginUdpConfirmed msg)
    {
    }

    public virtual void OnRpcKiller(RpcKiller msg)
    {
    }

    public virtual void OnTeamGameOverRank(RpcTeamGameOverRank msg)
    {
    }

    public virtual void OnTeamGameOverSummary(RpcTeamGameOverSummary msg)
    {
    }

    /// <summary>
    /// Adding a message type means adding another empty virtual handler here, which keeps existing
    /// subclasses compiling unchanged.
    /// </summary>
    public virtual void OnMatchGameOverSummary(RpcMatchGameOverSummary msg)
    {
    }
}
