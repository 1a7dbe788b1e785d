/*
 * Turns witness and flower network messages into bullet-screen text lines that are handed out one
 * at a time by DequeueWords. Plain witness words and custom words are kept in two bounded queues.
 * Flower gifts are first collected per sender in a pending list, where repeat gifts raise a count.
 * Update moves each pending entry into the flower queue once its collection window has passed. All
 * three queues are emptied when the watched player changes or the bullet screen is turned off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BulletData : GameNetBehaviour
{
    /// <summary>
    /// One sender's pending flower gifts; count goes up once per matching message, and startTime is
    /// when the first one arrived.
    /// </summary>
    private class FlowerWords
    {
        public uint id;
        public string name;
        public int wordID;
        public int count;
        public float startTime;
    }

    private uint m_LastPlayerID;

    /// <summary>
    /// Seconds a pending flower entry keeps collecting gifts before Update releases it for display.
    /// </summary>
    public int m_FlowerSetInterval = 2;
    /// <summary>
    /// Upper bound on each of the plain and custom queues; once it is exceeded, the oldest message
    /// is dropped.
    /// </summary>
    public int m_WordsCacheLength = 100;
    /// <summary>
    /// Compared against a random value in [0,1]; the higher it is, the more often a higher-priority
    /// queue wins.
    /// </summary>
    public float m_AppearProb = 0.75f;

    Queue<GameMessages.RpcWitnessWords> m_Msgs = new Queue<GameMessages.RpcWitnessWords>();
    Queue<GameMessages.RpcCustomWitnessWords> m_CustomMsgs = new Queue<GameMessages.RpcCustomWitnessWords>();
    Queue<FlowerWords> m_FlowerMsgs = new Queue<FlowerWords>();
    List<FlowerWords> m_FlowerItemList = new List<FlowerWords>();

    private void Start()
    {
        PlayerController.OnPlayerRespawn += OnPlayerRespawn;
        if (GameSettings.Inst != null)
        {
            GameSettings.Inst.OnBulletScreenChanged += UpdateSettings;
        }
    }

    private void OnDestroy()
    {
        PlayerController.OnPlayerRespawn -= OnPlayerRespawn;
        if (GameSettings.Inst != null)
        {
            GameSettings.Inst.OnBulletScreenChanged -= UpdateSettings;
        }
    }

    private void Update()
    {
        if (m_FlowerItemList.Count == 0)
        {
            return;
        }
        // Walks backwards so that RemoveAt does not shift entries that have not been checked yet.
        for (var i = m_FlowerItemList.Count - 1; i >= 0 ; i--)
        {
            // Uses a strict comparison on unscaled time: an entry started at 10.0 with an interval
            // of 2 is released at 12.1, not at 12.0.
            if (Time.unscaledTime - m_FlowerItemList[i].startTime > m_FlowerSetInterval)
            {
                m_FlowerMsgs.Enqueue(m_FlowerItemList[i]);
                m_FlowerItemList.RemoveAt(i);
            }
        }
    }

    void OnPlayerRespawn()
    {
        // The first respawn only records the player id; later respawns clear the queues only when
        // the id has changed.
        if (m_LastPlayerID == 0)
        {
            m_LastPlayerID = InGameSceneMP.Inst.PlayerID;
        }
        if (m_LastPlayerID != InGameSceneMP.Inst.PlayerID)
        {
            Clear();
            m_LastPlayerID = InGameSceneMP.Inst.PlayerID;
        }
    }

    void Clear()
    {
        m_Msgs.Clear();
        m_CustomMsgs.Clear();
        m_FlowerMsgs.Clear();
        var areas = gameObject.GetComponent<InGameBulletScreenArea>();
        if (areas != null)
        {
            areas.Clear();
        }
    }

    void UpdateSettings()
    {
        if (!GameSettings.Inst.BulletScreenStatus)
        {
            Clear();
        }
    }

    /// <summary>
    /// Tries the queues in the order flower, custom, plain. The first two are taken with
    /// probability m_AppearProb, or always when every queue below them is empty. Returns an empty
    /// string when nothing is queued.
    /// </summary>
    public string DequeueWords()
    {
        string result = string.Empty;
        if (m_FlowerMsgs.Count > 0)
        {
            if (UnityEngine.Random.Range(0f, 1f) < m_AppearProb || (m_CustomMsgs.Count == 0 && m_Msgs.Count == 0))
            {
                var info = m_FlowerMsgs.Dequeue();
                var receiverName = Localization.You;
                // When the watched player is not the local role, the receiver is shown as
                // "accountName(name)" rather than the localized "you" text.
                if (InGameSceneMP.Inst.PlayerID != LocalPlayerDatabase.LoginInfo.roleID)
                {
                    receiverName = string.Format("{0}({1})", InGameSceneMP.Inst.PlayerNameInfo.publicInfo.accountName,
                        InGameSceneMP.Inst.PlayerNameInfo.name);
                }
                result = string.Format(LocalResources.BulletScreenTable.Get(info.wordID).ContentOther,
                    info.name, receiverName, info.count);
                return result;
            }
        }
        if (m_CustomMsgs.Count > 0)
        {
            if (UnityEngine.Random.Range(0f, 1f) < m_AppearProb || m_Msgs.Count == 0)
            {
                var msg = m_CustomMsgs.Dequeue();
                result = string.Format(LocalResources.BulletScreenTable.Get(7).ContentOther, msg.name, msg.words);
                return result;
            }
        }
        if (m_Msgs.Count > 0)
        {
            var msg = m_Msgs.Dequeue();
            result = string.Format(LocalResources.BulletScreenTable.Get(msg.wordID).ContentOther, msg.name);
        }
        return result;
    }

    public override void OnRpcCustomWitnessWords(GameMessages.RpcCustomWitnessWords msg)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        m_CustomMsgs.Enqueue(msg);
        // Enqueue first, then trim, so the queue never stays above m_WordsCacheLength.
        if (m_CustomMsgs.Count > m_WordsCacheLength)
        {
            m_CustomMsgs.Dequeue();
        }
    }

    public override void OnRpcWitnessWords(GameMessages.RpcWitnessWords msg)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        //送出花 前一个人送给自己的在飘花
        if (msg.type == (uint)WitnessWordsType.Witness && msg.wordID == 0)
        {
            // A new entry starts at count 0, so the first gift becomes 1. Messages of any other
            // type fall through both branches and are dropped.
            var info = FindFlowerItem(msg);
            info.count++;
        }
        else if (msg.type == (uint)WitnessWordsType.Witness)
        {
            m_Msgs.Enqueue(msg);
            if (m_Msgs.Count > m_WordsCacheLength)
            {
                m_Msgs.Dequeue();
            }
        }
    }

    /// <summary>
    /// Matches only entries that are still pending. Once Update has released a sender's entry, a
    /// later gift from that sender starts a new entry with a fresh window.
    /// </summary>
    FlowerWords FindFlowerItem(GameMessages.RpcWitnessWords msg)
    {
        for (var i = 0; i < m_FlowerItemList.Count; i++)
        {
            if (m_FlowerItemList[i].id == msg.id)
            {
                return m_FlowerItemList[i];
            }
        }
        var info = new FlowerWords();
        info.count = 0;
        info.id = msg.id;
        info.name = msg.name;
        info.wordID = msg.wordID;
        info.startTime = Time.unscaledTime;
        m_FlowerItemList.Add(info);
        return info;
    }

}
