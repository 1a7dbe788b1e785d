/*
 * Keeps one persistent network manager and lets game code inject messages locally. Those messages
 * are queued under a lock and passed to OnReceiveMessage on the next Update, before the base
 * update runs.
 */
using UnityEngine;
using LightNet;
using System.Collections.Generic;
using GameMessages;

public class GameNetManager : LightNetManager<GameNetBehaviour>
{
    public static GameNetManager Inst;
    private List<object> m_LocalRpcMsgs = new List<object>();

    private void Awake()
    {
        // A second instance destroys its own GameObject, so only the first manager survives scene
        // loads.
        if (Inst != null)
        {
            Destroy(gameObject);
            return;
        }

        Inst = this;
        DontDestroyOnLoad(gameObject);
        base.Awake();
    }

    private void Update()
    {
        lock (m_LocalRpcMsgs)
        {
            while (m_LocalRpcMsgs.Count > 0)
            {
                var msg = m_LocalRpcMsgs[0];
                // Taking from the front processes messages in the order they were queued.
                m_LocalRpcMsgs.RemoveAt(0);
                OnReceiveMessage(msg);
            }
        }

        base.Update();
    }

    public void LocalRpc<T>(T rpc) where T : CmdOrRpc
    {
        lock (m_LocalRpcMsgs)
        {
            m_LocalRpcMsgs.Add(rpc);
        }
    }

    /// <summary>
    /// Drops queued local messages that have not yet been delivered.
    /// </summary>
    public void ClearLocalRpc()
    {
        lock (m_LocalRpcMsgs)
        {
            m_LocalRpcMsgs.Clear();
        }
    }
}
