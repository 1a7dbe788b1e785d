/*
 * Holds the state that both client kinds share: a cyclic read buffer, a list of decoded messages
 * that the socket thread fills and Run drains on the caller's thread, byte counters that are
 * updated with Interlocked and turned into per-second rates in Run, and optional per-protocol
 * packet counts. Initialize must run before the buffer is used.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;

namespace LightNet
{
    /// <summary>
    /// Base of the TCP and UDP clients. Packets are decoded on the socket thread through
    /// OnDecodePacket into a pending list, which Run hands to OnReceiveMessage on the caller's
    /// thread.
    /// </summary>
    public abstract class LightClient
    {
        /// <summary>
        /// Receives each packet and the pending list and adds the decoded messages to that list;
        /// its bool result is not used here.
        /// </summary>
        public Func<BinaryPacket, List<object>, bool> OnDecodePacket;
        public Delegates.ObjectCallback<object> OnReceiveMessage;

        protected CycleBuffer m_CycleReadBuffer;
        protected int maxDataLength;

        private List<object> m_Messages = new List<object>();   // 待派发的消息, 由socket线程写入
        /// <summary>
        /// Run moves the pending messages here under the lock and dispatches them from here, so
        /// handlers run without holding the lock.
        /// </summary>
        private List<object> m_Dispatching = new List<object>();
        private int m_SendCounter, m_RecvCounter;               // 本秒的字节数
        /// <summary>
        /// Rates are the byte counts of the last finished second; totals grow from the start and
        /// nothing here resets them.
        /// </summary>
        private int m_SendRate, m_RecvRate, m_SendTotal, m_RecvTotal;
        private long m_RateTick;
        private bool m_EnableStatFlow;
        private Dictionary<ushort, int[]> m_Flow = new Dictionary<ushort, int[]>();   // protocalID -> {packets, bytes}

        public int SendRate { get { return m_SendRate; } }
        public int RecvRate { get { return m_RecvRate; } }
        public int SendTotal { get { return m_SendTotal; } }
        public int RecvTotal { get { return m_RecvTotal; } }
        public bool EnableStatFlow { set { m_EnableStatFlow = value; } }

        // 每个协议号收到的包数和字节数, 每行以换行结束
        public string StatFlow
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // PushMessage updates the counts from the socket thread, so reading them takes the
                // same lock.
                lock (m_Flow)
                {
                    foreach (var kv in m_Flow)
                    {
                        sb.AppendFormat("{0}: {1} packets, {2} bytes\n", kv.Key, kv.Value[0], kv.Value[1]);
                    }
                }
                return sb.ToString();
            }
        }

        public virtual void Initialize(int bufferSize, int maxDataLength)
        {
            m_CycleReadBuffer = new CycleBuffer(bufferSize);
            this.maxDataLength = maxDataLength;
        }

        public abstract void Connect(IPAddress ip, int port);
        public abstract void Send(BinaryPacket packet);
        public abstract void SendRaw(byte[] buffer);

        // 主线程调用: 统计每秒流量, 派发收到的消息(解码失败的为null)
        public virtual void Run()
        {
            long now = NowInMillisecond;
            // Example: if 3000 bytes were added since the last tick, SendRate becomes 3000 and the
            // counter restarts at 0. Exchange reads and zeroes in one step, so bytes the socket
            // thread adds in between are not lost. A late Run makes the rate cover more than one
            // second.
            if (now - m_RateTick >= 1000)
            {
                m_RateTick = now;
                m_SendRate = Interlocked.Exchange(ref m_SendCounter, 0);
                m_RecvRate = Interlocked.Exchange(ref m_RecvCounter, 0);
            }
            lock (m_Messages)
            {
                m_Dispatching.AddRange(m_Messages);
                m_Messages.Clear();
            }
            for (int i = 0; i < m_Dispatching.Count; i++)
            {
                if (OnReceiveMessage != null)
                {
                    OnReceiveMessage(m_Dispatching[i]);
                }
            }
            m_Dispatching.Clear();
        }

        // socket线程调用
        protected void PushMessage(BinaryPacket packet)
        {
            if (m_EnableStatFlow)
            {
                lock (m_Flow)
                {
                    int[] flow;
                    if (!m_Flow.TryGetValue(packet.protocalID, out flow))
                    {
                        m_Flow[packet.protocalID] = flow = new int[2];
                    }
                    flow[0]++;
                    flow[1] += packet.Length;
                }
            }
            if (OnDecodePacket != null)
            {
                // Decoded messages go straight into the pending list that Run drains.
                OnDecodePacket(packet, m_Messages);
            }
        }

        // 清空接收缓存中未成包的数据
        protected void ResetBuffer()
        {
            m_CycleReadBuffer.ResetBuffer();
        }

        /// <summary>
        /// Milliseconds from UTC ticks, used only for the once-a-second rate tick.
        /// </summary>
        protected long NowInMillisecond { get { return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond; } }

        protected void LogException(Exception ex)
        {
            LogUtility.LogWarning(GetType().Name + ": " + ex);
        }

        /// <summary>
        /// Each sent byte counts toward both the current second and the running total.
        /// </summary>
        protected void AddSendCounter(int bytes)
        {
            Interlocked.Add(ref m_SendCounter, bytes);
            Interlocked.Add(ref m_SendTotal, bytes);
        }

        protected void AddRecvCounter(int bytes)
        {
            Interlocked.Add(ref m_RecvCounter, bytes);
            Interlocked.Add(ref m_RecvTotal, bytes);
        }
    }
}
