/*
 * A TCP transport that frames each outgoing packet with a 10-byte header and reassembles incoming
 * bytes into packets, using asynchronous connect and read callbacks. The header holds a 2-byte
 * protocol ID, a 4-byte total length (header plus payload) and a 4-byte CRC value computed from
 * the payload and a per-connection send counter. Callbacks on pool threads only queue connection
 * events or set flags. Run, called each frame by the owner, retries reconnection, runs the base
 * processing, then raises the queued events. A read failure sets needReConnect, which suppresses
 * sends until a retry succeeds; Close clears the endpoint, so reconnection stops.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
namespace LightNet
{
    //异步接受和发送数据
    public class LightTcpClient : LightClient
    {
        /// <summary>
        /// The 10 bytes are 2 for the protocol ID, 4 for the total length and 4 for the CRC.
        /// </summary>
        private const int LENGTH_PACK_HEADER = 10; //消息包头长度

        public Delegates.VoidCallback OnConnected;
        public Delegates.VoidCallback OnClosed;
        public Delegates.VoidCallback OnReConnected;
        
        private byte[] headerPack;
        private TcpClient m_Client;
        byte[] m_ReadBuffer;
        IPAddress m_IP;
        int m_Port;
        /// <summary>
        /// Set by CloseInternal so that a read completing after Close is ignored in
        /// ReceiveCallback.
        /// </summary>
        bool m_Closed = false;
        /// <summary>
        /// Millisecond timestamp of the last reconnect attempt, used to limit TryReConnect to one
        /// attempt per 1000 ms.
        /// </summary>
        long lastTryReconnectTick = 0;
        /// <summary>
        /// True while an asynchronous reconnect is in flight, which prevents a second attempt from
        /// overlapping it.
        /// </summary>
        bool reconnecting = false;
        bool needReConnect = false;
        /// <summary>
        /// A byte counter fed into each CRC: it wraps from 255 back to 0 and is reset to 0 on
        /// Initialize and on every reconnect.
        /// </summary>
        byte sendMsgIndex;

        private enum EventType
        {
            OnConnected,
            OnClose,
            OnReConnected,
        }

        /// <summary>
        /// Filled by callbacks on other threads and drained in Run, with both sides locking this
        /// same queue.
        /// </summary>
        Queue<EventType> m_Events = new Queue<EventType>();

        public override void Initialize(int bufferSize, int _maxDataLength)
        {
            m_ReadBuffer = new byte[bufferSize];
            headerPack = new byte[LENGTH_PACK_HEADER];
            sendMsgIndex = 0;
            base.Initialize(bufferSize, _maxDataLength);
        }
        private TcpClient CreateClient(AddressFamily addressFamily)
        {
            TcpClient client = new TcpClient(addressFamily);
            client.NoDelay = true;
            // The socket buffers are sized to match m_ReadBuffer, which is why Initialize must run
            // before any connect.
            client.ReceiveBufferSize = m_ReadBuffer.Length;
            client.SendBufferSize = m_ReadBuffer.Length;
            return client;
        }
        private BinaryWriterCache.Writer CreateBuffer(BinaryPacket packet)
        {
            byte[] data = packet.data;
            // The length field counts the header as well: a 20-byte payload writes 30.
            int length = packet.Length + LENGTH_PACK_HEADER;
            var cache = BinaryWriterCache.Acquire(length);
            cache.writer.Write(packet.protocalID);
            cache.writer.Write(length);
            // Computed by CRC.crc32 from the payload bytes and the current sendMsgIndex.
            uint crc32 = CRC.crc32(data, packet.Length,true, sendMsgIndex);
            cache.writer.Write(crc32);
            // Incremented after every framed send, so consecutive packets are checksummed with
            // different counter values.
            sendMsgIndex++;
            cache.writer.Write(data, 0, packet.Length);
            return cache;
        }
        //解析数据包
        protected void AssemblePacket(byte[] buffer, int length)
        {
            //把读到的写进去
            m_CycleReadBuffer.WriteBytes(buffer, length);
            while (true)
            {
                //检查是否包含完整的消息头
                if (m_CycleReadBuffer.GetBufferLength() < LENGTH_PACK_HEADER) break;
                //不会移动数据
                m_CycleReadBuffer.AccessBytes(headerPack, LENGTH_PACK_HEADER);
                // The length field sits after the 2-byte protocol ID, in bytes 2 to 5 of the
                // header.
                int offset = 2;
                // The header stores the total length, so a value of 30 means a 20-byte payload.
                int packetLen = BitConverter.ToInt32(headerPack, offset) - LENGTH_PACK_HEADER;

                //检查数据合法性
                if (packetLen < 0 || packetLen > maxDataLength)
                {
                    // A negative or oversized length means the byte stream can no longer be
                    // framed, so every buffered byte is dropped and parsing stops until more data
                    // arrives.
                    LogUtility.LogWarning(String.Format("Reset buffer, dataLen {0} invalid", packetLen));
                    m_CycleReadBuffer.ResetBuffer();
                    break;
                }
                //检查是否包含消息体
                if (m_CycleReadBuffer.GetBufferLength() < LENGTH_PACK_HEADER + packetLen) break;
                //创建消息
                BinaryPacket packet = new BinaryPacket();
                packet.protocalID = BitConverter.ToUInt16(headerPack, 0);
                // The header is consumed only once the whole packet is buffered, so a partial
                // packet stays intact for the next read.
                m_CycleReadBuffer.SkipBytes(LENGTH_PACK_HEADER);//去除包头

                packet.data = new byte[packetLen];
                packet.Length = packetLen;
                m_CycleReadBuffer.ReadBytes(packet.data, packetLen);
                // The loop then continues, because one read can contain several complete packets.
                PushMessage(packet);
            }
            // Compaction happens once per read, after every complete packet has been taken out.
            m_CycleReadBuffer.CompactBuffer();
        }
        //主动关闭
        public void Close(bool invokeOnClosed = true)
        {
            CloseInternal();
            if (invokeOnClosed)
            {
                if (OnClosed != null)
                {
                    OnClosed();
                }
            }
            // Clearing m_IP makes TryReConnect return early, and resetting both flags means a
            // later Connect starts without a pending retry.
            m_IP = null;
            m_Port = 0;
            reconnecting = false;
            needReConnect = false;
        }
        private void CloseInternal()
        {
            if (m_Client != null)
            {
                m_Client.Close();
                m_Client = null;
                // m_Closed becomes true only when a socket actually existed.
                m_Closed = true;
            }
        }
        public override void Run()
        {
            // Reconnection is attempted before the base processing, and the queued events are
            // raised last, on the calling thread.
            TryReConnect();
            base.Run();
            lock (m_Events)
            {
                while (m_Events.Count > 0)
                {
                    // Handlers run while m_Events is locked, so a network callback that calls
                    // PushEvent waits until the draining finishes.
                    InvokeEvent(m_Events.Dequeue());
                }
            }
        }
        public bool IsConnected { get { return m_Client != null && m_Client.Connected; } }
        /// <summary>
        /// Adopts an already connected socket and starts reading from it immediately; m_IP and
        /// m_Port are not set here, so retries use whatever an earlier Connect stored.
        /// </summary>
        public void SetExternalClient(TcpClient client)
        {
            client.NoDelay = true;
            client.ReceiveBufferSize = m_ReadBuffer.Length;
            client.SendBufferSize = m_ReadBuffer.Length;
            m_Client = client;
            m_Closed = false;
            LogEndPoint();
            ReceiveAsync(m_Client);
        }
        public override void Connect(IPAddress ip, int port)
        {
            this.m_IP = ip;
            this.m_Port = port;
            m_Client = CreateClient(ip.AddressFamily);
            // The socket is passed as the async state, so the callback finishes the connect on the
            // socket it started even if m_Client has since been replaced.
            m_Client.BeginConnect(ip, port, this.ConnectCallback, m_Client);
        }

        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                TcpClient client = ar.AsyncState as TcpClient;
                client.EndConnect(ar);
                m_Closed = false;
                LogEndPoint();
                // The event is queued rather than raised, because this callback runs off the main
                // thread.
                PushEvent(EventType.OnConnected);
                ReceiveAsync(client);

            }
            catch (Exception ex)
            {
                LogException(ex);
                // A failed connect is queued as OnClose, which Run turns into Close() and so into
                // OnClosed.
                PushEvent(EventType.OnClose);
            }
        }

        private void LogEndPoint()
        {
            LogUtility.Log("=========================TCP Local===================\n" + m_Client.Client.LocalEndPoint);
            LogUtility.Log("=========================TCP Remote===================\n" + m_Client.Client.RemoteEndPoint);
        }

        private void TryReConnect()
        {
            // lock(this) is shared with ReConnectCallback, so the reconnect flags are checked and
            // changed together.
            lock (this)
            {
                if (!needReConnect)
                    return;
                if (reconnecting)
                    return;

                if (m_IP == null)
                    return;


                // For example, with the last attempt at 5000 ms, nothing happens at 5600 ms and a
                // new attempt starts at 6000 ms or later.
                if (NowInMillisecond - lastTryReconnectTick < 1000)
                {
                    return;
                }
                lastTryReconnectTick = NowInMillisecond;
                reconnecting = true;
                // The CRC counter restarts at 0 for the new connection.
                sendMsgIndex = 0;
                //清空之前的buffer
                ResetBuffer();
                //异步重连
                CloseInternal();
                m_Client = CreateClient(m_IP.AddressFamily);
                m_Client.BeginConnect(m_IP, m_Port, this.ReConnectCallback, m_Client);
                LogUtility.LogWarning("TryReConnecting");
            }
        }

        private void ReConnectCallback(IAsyncResult ar)
        {
            lock (this)
            {
                try
                {
                    TcpClient client = ar.AsyncState as TcpClient;
                    client.EndConnect(ar);
                    m_Closed = false;
                    // The OnReConnected event is queued; in LightNetManager this leads to a new
                    // UDP client and listener notifications.
                    PushEvent(EventType.OnReConnected);
                    reconnecting = false;
                    needReConnect = false;
                    ReceiveAsync(client);
                }
                catch (Exception ex)
                {
                    LogException(ex);
                    reconnecting = false;
                    // On failure needReConnect stays true, so the next Run at least 1000 ms later
                    // tries again.
                    needReConnect = true;
                }
            }
        }
        //通用send接口,已经解决别的线程send问题
        public override void Send(BinaryPacket packet)
        {
            try
            {
                //异步reconnect时，不允许发送
                if (!needReConnect)
                {
                    // The framed header and payload are written with a blocking stream write on
                    // the calling thread, and the send counter includes the 10 header bytes.
                    var cache = CreateBuffer(packet);
                    m_Client.GetStream().Write(cache.data, 0, cache.Length);
                    AddSendCounter(cache.Length);
                    BinaryWriterCache.Release(cache);
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        public override void SendRaw(byte[] buffer)
        {
            try
            {
                //异步reconnect时，不允许发送
                if (!needReConnect)
                {
                    // Raw bytes are written as given: no header, no CRC, and sendMsgIndex does not
                    // advance.
                    m_Client.GetStream().Write(buffer, 0, buffer.Length);
                    AddSendCounter(buffer.Length);
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }
        private void ReceiveAsync(TcpClient client)
        {
            try
            {
                if (!needReConnect)
                {
                    // Every read fills the same m_ReadBuffer, so only one read is outstanding at a
                    // time.
                    client.GetStream().BeginRead(m_ReadBuffer, 0, m_ReadBuffer.Length, ReceiveCallback, client);
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
                // A failure to start a read makes the next Run begin reconnecting.
                needReConnect = true;
            }
        }
        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                if (!m_Closed)
                {
                    TcpClient client = ar.AsyncState as TcpClient;
                    int count = client.GetStream().EndRead(ar);
                    // A count of 0 means the remote side closed the connection; the queued OnClose
                    // leads to Close(), which cancels any reconnection.
                    if (count > 0)
                    {
                        AssemblePacket(m_ReadBuffer, count);
                        // The next read is issued only after this data has been assembled, because
                        // it reuses m_ReadBuffer.
                        ReceiveAsync(client);
                        AddRecvCounter(count);
                    }
                    else
                    {
                        PushEvent(EventType.OnClose);
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
                // An exception during the read, unlike an orderly close, leads to reconnection
                // rather than closing.
                needReConnect = true;
            }
        }

        private void PushEvent(EventType type)
        {
            lock (m_Events)
            {
                m_Events.Enqueue(type);
            }
        }

        private void InvokeEvent(EventType type)
        {
            switch (type)
            {
                case EventType.OnConnected:
                    if (OnConnected != null)
                    {
                        OnConnected();
                    }
                    break;
                case EventType.OnReConnected:
                    if (OnReConnected != null)
                    {
                        OnReConnected();
                    }
                    break;
                case EventType.OnClose:
                    // Close() with its default argument raises OnClosed and clears the endpoint,
                    // so no reconnect follows.
                    Close();
                    break;
            }
        }
    }
}
