/*
 * A UDP transport that uses the same 10-byte header layout as the TCP client, except that the last
 * four header bytes hold a 32-bit send sequence number. Received datagrams go through the same
 * circular buffer and framing loop, and a packet whose sequence number is lower than the last one
 * accepted is skipped as stale. Receiving runs as a chain of BeginReceive calls until Close or an
 * error. There is no reconnect logic; LightNetManager replaces the whole client on every TCP
 * connect or reconnect.
 */
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Debug = UnityEngine.Debug;
namespace LightNet
{
    //异步接受和发送数据
    public class LightUdpClient : LightClient
    {
        private const int LENGTH_PACK_HEADER = 10; //消息包头长度

        private byte[] headerPack;
        /// <summary>
        /// Incremented once per framed send, starting from 0 after Initialize.
        /// </summary>
        private UInt32 sendMsgIndex = 0;
        /// <summary>
        /// The last accepted sequence number; an equal number is still accepted, so a repeated
        /// datagram with the same index passes.
        /// </summary>
        private UInt32 recvMsgIndex = 0;

        private bool m_Closed;
        private UdpClient m_Client;
        private IPEndPoint m_RemoteEndPoint;

        public override void Initialize(int bufferSize, int _maxDataLength)
        {
            headerPack = new byte[LENGTH_PACK_HEADER];
            sendMsgIndex = 0;
            recvMsgIndex = 0;
            base.Initialize(bufferSize, _maxDataLength);
        }
        //主动关闭
        public void Close()
        {
            if (m_Client != null)
            {
                m_Client.Close();
                m_Client = null;
                m_Closed = true;
            }
        }
        private BinaryWriterCache.Writer CreateBuffer(BinaryPacket packet)
        {
            byte[] data = packet.data;
            int length = packet.Length + LENGTH_PACK_HEADER;
            var cache = BinaryWriterCache.Acquire(length);
            cache.writer.Write(packet.protocalID);
            cache.writer.Write(length);
            // Bytes 6 to 9 hold this sequence number where the TCP header holds its CRC.
            cache.writer.Write(sendMsgIndex);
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
                int offset = 2;
                int packetLen = BitConverter.ToInt32(headerPack, offset) - LENGTH_PACK_HEADER;

                //检查数据合法性
                if (packetLen < 0 || packetLen > maxDataLength)
                {
                    LogUtility.LogWarning(String.Format("Reset buffer, dataLen {0} invalid", packetLen));
                    m_CycleReadBuffer.ResetBuffer();
                    break;
                }
                //检查是否包含消息体
                if (m_CycleReadBuffer.GetBufferLength() < LENGTH_PACK_HEADER + packetLen) break;
                //创建消息
                BinaryPacket packet = new BinaryPacket();
                packet.protocalID = BitConverter.ToUInt16(headerPack, 0);
                // Read from header bytes 6 to 9, the same place it was written by CreateBuffer.
                UInt32 newMsgIndex = BitConverter.ToUInt32(headerPack, 6);
                //进来的是以前的消息,抛弃
                if (newMsgIndex < recvMsgIndex)
                {
                    // For example, once index 7 has been accepted, a packet with index 5 is
                    // skipped whole, header and payload.
                    LogUtility.LogWarning(string.Format("Old data, discard ", packetLen));
                    m_CycleReadBuffer.SkipBytes(LENGTH_PACK_HEADER + packetLen);
                    // Breaking here leaves any later packets from this datagram in the buffer
                    // until the next datagram is appended.
                    break;
                }
                // For example, after index 9 is accepted, an index 8 arriving later is discarded.
                recvMsgIndex = newMsgIndex;
                m_CycleReadBuffer.SkipBytes(LENGTH_PACK_HEADER);//去除包头

                packet.data = new byte[packetLen];
                packet.Length = packetLen;
                m_CycleReadBuffer.ReadBytes(packet.data, packetLen);
                PushMessage(packet);
            }
            m_CycleReadBuffer.CompactBuffer();
        }
        public override void Connect(IPAddress ip, int port)
        {
            m_Client = new UdpClient(ip.AddressFamily);
            // UdpClient.Connect sends no handshake; it only fixes the default remote endpoint used
            // by Send.
            m_Client.Connect(ip, port);
            // Kept for EndReceive, which overwrites it with the endpoint each datagram came from.
            m_RemoteEndPoint = m_Client.Client.RemoteEndPoint as IPEndPoint;
            LogUtility.Log("=========================UCP Local===================\n" + m_Client.Client.LocalEndPoint);
            LogUtility.Log("=========================UCP Remote===================\n" + m_RemoteEndPoint);
            m_Closed = false;
            ReceiveAsync(m_Client);
        }
        //通用send接口,已经解决别的线程send问题
        public override void Send(BinaryPacket packet)
        {
            try
            {
                var cache = CreateBuffer(packet);
                // The datagram is sent synchronously, and its length includes the 10-byte header.
                m_Client.Send(cache.data, cache.Length);
                AddSendCounter(cache.Length);
                BinaryWriterCache.Release(cache);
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
                // Raw bytes go out unframed and do not advance sendMsgIndex.
                m_Client.Send(buffer,buffer.Length);
                AddSendCounter(buffer.Length);
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }
        private void ReceiveAsync(UdpClient client)
        {
            try
            {
                // If starting the receive fails, the error is logged and no further receives are
                // started.
                client.BeginReceive(ReceiveCallback, client);
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }
        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                if (!m_Closed)
                {
                    UdpClient client = ar.AsyncState as UdpClient;
                    byte[] data = client.EndReceive(ar, ref m_RemoteEndPoint);
                    // Each datagram is appended whole before the framing loop runs.
                    AssemblePacket(data, data.Length);
                    ReceiveAsync(client);
                    AddRecvCounter(data.Length);
                }
            }
            catch (Exception ex)
            {
                // After an exception no new BeginReceive is issued, so the receive chain ends
                // here.
                LogException(ex);
            }
        }
    }
}
