/*
 * A Unity component that owns one TCP client and an optional UDP client, connects them to a
 * server, and dispatches decoded server messages to listeners of type T. Awake maps each
 * single-parameter public method declared on T to its parameter type. OnReceiveMessage later looks
 * up an incoming message's runtime type in that map and invokes the matching method on every
 * listener. Connect stores the endpoint and, when the host is not an IP literal, resolves it
 * asynchronously; Update then starts the TCP connection on the main thread and pumps both clients
 * every frame. The UDP client is created only when TCP connects or reconnects, and only if a
 * non-zero UDP port was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace LightNet
{
    /// <summary>
    /// 消息管理器,代表用户端会话层
    /// </summary>
    public class LightNetManager<T> : MonoBehaviour where T : LightNetBehaviour
    {
        /// <summary>
        /// Passed to both clients' Initialize as the buffer size; the TCP client also uses it for
        /// its socket send and receive buffer sizes.
        /// </summary>
        public int NetBufferSize = 8192;
        /// <summary>
        /// Largest payload, excluding the 10-byte header, that the TCP client accepts before it
        /// resets its read buffer.
        /// </summary>
        public int MaxTcpPacketSize = 128 * 1024;
        public int MaxUdpPacketSize = 4 * 1024;

        private List<T> m_Listeners = new List<T>();
        private LightTcpClient m_TcpClient;
        private LightUdpClient m_UdpClient;

        /// <summary>
        /// Filled once in Awake and keyed by parameter type, so each message type maps to exactly
        /// one callback method.
        /// </summary>
        private Dictionary<Type, MethodInfo> m_MessageType2Callback = new Dictionary<Type, MethodInfo>();
        private IPAddress m_IP;
        private string m_Host;
        private int m_Port;
        private int m_PortUdp;
        private bool m_EnableStatFlow;
        /// <summary>
        /// Set by the DNS callback on a thread-pool thread and consumed in Update, so client
        /// creation happens on the main thread.
        /// </summary>
        private bool m_DNSResolved = false;
        /// <summary>
        /// A single argument array reused for every MethodInfo.Invoke call, which avoids allocating
        /// one per dispatched message.
        /// </summary>
        private object[] m_CachedParams = new object[1];

        protected void Awake()
        {
            Type type = typeof(T);
            // DeclaredOnly leaves out methods inherited from LightNetBehaviour, including
            // OnSystemError(int), which would otherwise be mapped to int.
            MethodInfo[] methods = type.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
            foreach (MethodInfo method in methods)
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length == 1)
                {
                    // If two declared one-parameter methods share a parameter type, Add throws and
                    // Awake stops there.
                    m_MessageType2Callback.Add(parameters[0].ParameterType, method);
                }
            }
        }

        private void OnDestroy()
        {
            Disconnect();
        }
        protected void Update()
        {
            // This check runs before Run, so a newly resolved host has its TCP client created and
            // started in the same frame.
            if (m_DNSResolved)
            {
                OnDNSResolved();
                m_DNSResolved = false;
            }
            if (m_TcpClient != null)
            {
                // The TCP client's queued connect, close and reconnect events are raised from
                // inside this call, and therefore on the main thread.
                m_TcpClient.Run();
            }
            if (m_UdpClient != null)
            {
                m_UdpClient.Run();
            }
        }

        private int GetSendRate(LightClient client)
        {
            return (client != null) ? client.SendRate : 0;
        }
        private int GetRecvRate(LightClient client)
        {
            return (client != null) ? client.RecvRate : 0;
        }

        private int GetSendTotal(LightClient client)
        {
            return (client != null) ? client.SendTotal : 0;
        }

        private int GetRecvTotal(LightClient client)
        {
            return (client != null) ? client.RecvTotal : 0;
        }

        private string GetStateFlow(LightClient client)
        {
            return (client != null) ? client.StatFlow : string.Empty;
        }

        private void SetStateFlow(LightClient client, bool v)
        {
            if (client != null)
            {
                client.EnableStatFlow = v;
            }
        }

        /// <summary>
        /// Each total is the sum of both clients, and a missing client counts as 0.
        /// </summary>
        public int SendRate { get { return GetSendRate(m_TcpClient) + GetSendRate(m_UdpClient); } }
        public int SendTotal { get { return GetSendTotal(m_TcpClient) + GetSendTotal(m_UdpClient); } }
        public int RecvRate { get { return GetRecvRate(m_TcpClient) + GetRecvRate(m_UdpClient); } }
        public int RecvTotal { get { return GetRecvTotal(m_TcpClient) + GetRecvTotal(m_UdpClient); } }
        public string StatFlow
        {
            get
            {
                return string.Format("=====TCP=====\n{0}=====UDP=====\n{1}", GetStateFlow(m_TcpClient), GetStateFlow(m_UdpClient));
            }
        }
        public bool EnableStatFlow
        {
            get { return m_EnableStatFlow; }
            // Applies the flag only to clients that exist at this moment.
            set
            {
                SetStateFlow(m_TcpClient, value);
                SetStateFlow(m_UdpClient, value);
                m_EnableStatFlow = value;
            }
        }
        /// <summary>
        /// False before the first Connect and after Disconnect, because m_TcpClient is null then.
        /// </summary>
        public bool IsConnected { get { return (m_TcpClient != null) ? m_TcpClient.IsConnected : false; } }
        public string Host { get { return m_Host; } }
        public int Port { get { return m_Port; } }
        public void AddListener(T listener)
        {
            m_Listeners.Add(listener);
        }
        //端登陆
        public void Connect(string ip, int portTcp, int portUdp = 0)
        {
            m_Host = ip;
            m_Port = portTcp;
            m_PortUdp = portUdp;
            // An IP literal skips DNS, and the connection is started synchronously within this
            // call; any other string starts an asynchronous lookup.
            if (IPAddress.TryParse(ip, out m_IP))
            {
                OnDNSResolved();
            }
            else
            {
                Dns.BeginGetHostEntry(m_Host, OnGetHostEntryCallback, null);
                Debug.Log("Resolving Dns " + m_Host);
            }
        }
        private void OnGetHostEntryCallback(IAsyncResult ar)
        {
            // Only the first resolved address is used, and its AddressFamily later decides whether
            // an IPv4 or IPv6 socket is created.
            m_IP = Dns.EndGetHostEntry(ar).AddressList[0];
            m_DNSResolved = true;
        }
        private void OnDNSResolved()
        {
            try
            {
                if (m_TcpClient != null)
                {
                    // Close(false) drops the previous client without raising OnClosed, so
                    // listeners do not see a disconnect when the manager connects again.
                    m_TcpClient.Close(false);
                }
                m_TcpClient = new LightTcpClient();
                m_TcpClient.OnConnected = OnConnected;
                m_TcpClient.OnClosed = OnDisconnected;
                m_TcpClient.OnReConnected = OnReConnected;
                m_TcpClient.OnDecodePacket = OnDecodePacket;
                m_TcpClient.OnReceiveMessage = OnReceiveMessage;
                m_TcpClient.Initialize(NetBufferSize, MaxTcpPacketSize);
                m_TcpClient.Connect(m_IP, m_Port);
                Debug.Log("Connecting to " + m_IP + ":" + m_Port);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e.Message);
                // A failure to start the connection is reported to listeners as a disconnect.
                OnDisconnected();
            }
        }
        private void CreateUdpClient()
        {
            // UDP is optional: a portUdp of 0, which is Connect's default, means no UDP client is
            // created.
            if (m_PortUdp != 0 && m_IP != null)
            {
                if (m_UdpClient != null)
                {
                    // Any earlier UDP client is closed first, because a new one is built on every
                    // connect and reconnect.
                    m_UdpClient.Close();
                }
                m_UdpClient = new LightUdpClient();
                m_UdpClient.Initialize(NetBufferSize, MaxUdpPacketSize);
                m_UdpClient.OnDecodePacket = OnDecodePacket;
                m_UdpClient.OnReceiveMessage = OnReceiveMessage;
                m_UdpClient.Connect(m_IP, m_PortUdp);
            }
        }
        //端离开
        public void Disconnect()
        {
            // The TCP Close() call uses its default invokeOnClosed=true, so listeners receive
            // OnDisconnected; this also runs when the component is destroyed.
            if (m_TcpClient != null)
            {
                m_TcpClient.Close();
                m_TcpClient = null;
            }
            if (m_UdpClient != null)
            {
                m_UdpClient.Close();
                m_UdpClient = null;
            }

        }

        //发送客户端命令,由客户端调用
        public void Send<M>(M msg) where M : CmdOrRpc
        {
            // Only UdpCmdOrRpc messages go over UDP, and only while a UDP client exists;
            // everything else, including UDP messages sent without a UDP client, goes over TCP.
            if (m_UdpClient != null && msg is UdpCmdOrRpc)
            {
                SendUdp(msg);
            }
            else
            {
                SendTcp(msg);
            }
        }
        private void SendTcp<M>(M msg) where M : CmdOrRpc
        {
            // When there is no TCP client the message is not sent and nothing is reported.
            if (m_TcpClient != null)
            {
                BinaryPacket packet = LightMessageEncoder.PackMessage(msg);
                m_TcpClient.Send(packet);
            }
        }

        private void SendUdp<M>(M msg) where M : CmdOrRpc
        {
            if (m_UdpClient != null)
            {
                BinaryPacket packet = LightMessageEncoder.PackMessage(msg);
                m_UdpClient.Send(packet);
            }
        }
        public void SendRawUdp(byte[] data)
        {
            if (m_UdpClient != null)
            {
                m_UdpClient.SendRaw(data);
            }
        }
        public void SendRawTcp(byte[] data)
        {
            if (m_TcpClient != null)
            {
                m_TcpClient.SendRaw(data);
            }
        }
        private void ValidateListeners()
        {
            //清空killed的
            int index = 0;
            while (index < m_Listeners.Count)
            {
                T listener = m_Listeners[index];
                // T derives from MonoBehaviour, so Unity's overloaded == also treats destroyed
                // listeners as null, and this loop removes them.
                if (listener == null)
                {
                    m_Listeners.RemoveAt(index);
                }
                else
                {
                    index++;
                }
            }
        }

        //通知监听器
        private void OnConnected()
        {
            // The UDP client is created before listeners are notified, so a listener can already
            // send over UDP from its OnConnected.
            CreateUdpClient();
            ValidateListeners();
            for (int i = 0; i < m_Listeners.Count; i++)
            {
                m_Listeners[i].OnConnected();
            }
        }

        //通知监听器
        private void OnDisconnected()
        {
            ValidateListeners();
            for (int i = 0; i < m_Listeners.Count; i++)
            {
                m_Listeners[i].OnDisconnected();
            }
        }

        private void OnSystemError(int err)
        {
            ValidateListeners();
            for (int i = 0; i < m_Listeners.Count; i++)
            {
                m_Listeners[i].OnSystemError(err);
            }
        }

        //通知监听器
        private void OnReConnected()
        {
            Debug.Log("ReConnected");
            CreateUdpClient();
            ValidateListeners();
            for (int i = 0; i < m_Listeners.Count; i++)
            {
                m_Listeners[i].OnReConnected();
            }
        }

        //检查message是否已经重名,如果重名可以放弃之前的
        private bool OnDecodePacket(BinaryPacket packet, List<object> msgList)
        {
            // The packet is decoded outside the lock; msgList is locked only while it is inspected
            // and changed.
            object msg = LightMessageDecoder.UnPackMessage(packet);
            lock (msgList)
            {

                if (msg != null)
                {
                    Type type = msg.GetType();
                    if (LightMessageRegister.MessageDiscardable[type])
                    {
                        //如果已经重复，就不再添加
                        for (int i = 0; i < msgList.Count; i++)
                        {
                            var cache = msgList[i];
                            if (cache != null && cache.GetType() == type)
                            {
                                // The queued message of the same type is replaced in place and
                                // keeps its position. For example, with [PosA, Chat] queued, a new
                                // discardable PosB gives [PosB, Chat], and false reports that no
                                // entry was added.
                                msgList[i] = msg;
                                return false;
                            }
                        }
                    }
                    //不能放弃：创建、聊天等消息
                    msgList.Add(msg);
                    return true;
                }
                // An undecodable packet is queued as null, and a null that reaches
                // OnReceiveMessage is reported as system error 1001.
                msgList.Add(null);
            }
            return false;
        }

        //接受服务器端响应命令
        protected void OnReceiveMessage(object msg)
        {
            ValidateListeners();
            if (msg == null)
            {
                Debug.LogWarning("Unkown Message from Server");
                OnSystemError(1001);
                return;
            }
            Type type = msg.GetType();
            //查表匹配
            if (!m_MessageType2Callback.ContainsKey(type))
            {
                Debug.LogWarning("Unkown Message:" + type.Name);
                // Error code 1000 means the message decoded correctly but T declares no method
                // taking its type.
                OnSystemError(1000);
                return;
            }
            var method = m_MessageType2Callback[type];
            m_CachedParams[0] = msg;
            for (int i = 0; i < m_Listeners.Count; i++)
            {
                var listener = m_Listeners[i];
                // Every listener receives the message, in the order the listeners were added.
                method.Invoke(listener, m_CachedParams);
            }
        }
    }
}
