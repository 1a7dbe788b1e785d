/*
 * Checks the LightNet codec and clients from both ends with hand-built wire data. RoundTrip and
 * Body use the encoder, and Frame adds the 10-byte header by hand, so a test can forge any
 * protocol id, length or tag. The TCP test plays the server on a loopback listener: it reads the
 * CmdLogin that Recorder sends once connected, checks its CRC, and writes a framed
 * RpcSceneInitialize back. The UDP test drives LightUdpClient with forged sequence numbers and
 * lengths, calling client.Run on each frame while it waits. Each test closes its sockets in a
 * finally block, so a failed assertion leaves no port open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using GameMessages;
using LightNet;
using UnityEngine;
using Xunit;

/// <summary>
/// src/LightNet's codec and clients: message round trips, GameNetManager against a loopback TCP+UDP
/// listener, and LightUdpClient's sequence and length checks.
/// </summary>
public class LightNetTests : EngineTest
{
    /// <summary>
    /// Keeps what GameNetManager hands to its handlers, so the test can wait on each property
    /// becoming set.
    /// </summary>
    class Recorder : GameNetBehaviour
    {
        // Properties: the engine fills null serializable fields of components.
        public bool connected { get; private set; }
        public RpcSceneInitialize init { get; private set; }
        public RpcPong pong { get; private set; }
        /// <summary>
        /// Sending the login from inside OnConnected gives the TCP test a first message to read
        /// from its side of the connection.
        /// </summary>
        public override void OnConnected() { connected = true; GameNetManager.Inst.Send(new CmdLogin { gameAuthKey = "key", name = "蛇 Tester", skinID = 3, roleID = 77 }); }
        public override void OnSceneInitialize(RpcSceneInitialize msg) { init = msg; }
        public override void OnPong(RpcPong msg) { pong = msg; }
    }

    // Reused across calls, like a receive buffer: stale bytes follow each body.
    static readonly byte[] s_Buffer = new byte[4096];

    /// <summary>The message back through UnPackMessage and, for Binary ones, through Deserialize from the reused buffer.</summary>
    static List<T> RoundTrip<T>(T msg, ushort protocalID)
    {
        BinaryPacket packet = LightMessageEncoder.PackMessage(msg);
        Assert.Equal(protocalID, packet.protocalID);
        List<T> back = new List<T> { (T)LightMessageDecoder.UnPackMessage(packet) };
        // JSON messages are checked only through UnPackMessage. Binary ones are also read by
        // Deserialize from s_Buffer, whose bytes past packet.Length are stale (0xAB from
        // MessagesRoundTrip), so a decoder that reads past its body would fail.
        if (protocalID != (ushort)ProtocalKind.Json)
        {
            Array.Copy(packet.data, s_Buffer, packet.Length);
            back.Add(LightMessageDecoder.Deserialize<T>(s_Buffer));
        }
        return back;
    }

    // A packed float comes back within half its step (it is rounded).
    static void Packed(float expected, float actual, float step) { Assert.InRange(actual, expected - step / 2 - 1e-5f, expected + step / 2 + 1e-5f); }

    /// <summary>
    /// Only the first p.Length bytes of p.data are copied out, as they are the body, and this array
    /// is what Frame wraps.
    /// </summary>
    static byte[] Body(object msg) { BinaryPacket p = LightMessageEncoder.PackMessage(msg); byte[] b = new byte[p.Length]; Array.Copy(p.data, b, p.Length); return b; }

    /// <summary>A 10-byte header (u16 protocalID, i32 length with header, u32 tag: crc on TCP, sequence on UDP) and the body.</summary>
    static byte[] Frame(ushort protocalID, byte[] body, uint tag, int length = -1)
    {
        MemoryStream s = new MemoryStream();
        BinaryWriter w = new BinaryWriter(s);
        // Example: a 6-byte body gives a length field of 16 unless the length argument overrides
        // it, which is how a frame can claim more bytes than it carries.
        w.Write(protocalID); w.Write(length < 0 ? body.Length + 10 : length); w.Write(tag); w.Write(body);
        return s.ToArray();
    }

    /// <summary>
    /// Read may return fewer bytes than asked, so it loops; a result of 0 means the peer closed the
    /// stream, which fails the assertion.
    /// </summary>
    static void ReadFull(NetworkStream s, byte[] b) { for (int n = 0; n < b.Length; ) { int r = s.Read(b, n, b.Length - n); Assert.True(r > 0, "closed"); n += r; } }

    [Fact]
    public void MessagesRoundTrip()
    {
        // Fills the shared buffer with a byte pattern so stale data, not zeros, follows each body
        // that RoundTrip copies in.
        Array.Fill(s_Buffer, (byte)0xAB);
        RpcSlitherHeadSync head = new RpcSlitherHeadSync
        {
            slithers = new[] { new SlitherHeadInfo { id = 5, width = 5.55f, accelarating = true, speed = new Vector2(-9.9f, 3.3f), head = new Vector2(12.3f, 187.65f) },
                               new SlitherHeadInfo { id = 6, width = 19.99f, speed = new Vector2(0.01f, -0.02f), head = new Vector2(199.99f, 0.004f) } },
            playerInfo = new SlitherPlayerInfo { skinID = 4, playerRank = 2, totalKillCount = -1, score = 99.5f }
        };
        foreach (RpcSlitherHeadSync r in RoundTrip(head, 9002))
        {
            Assert.Equal(2, r.slithers.Length);
            for (int i = 0; i < 2; i++)
            {
                SlitherHeadInfo a = head.slithers[i], b = r.slithers[i];
                Assert.Equal(a.id, b.id); Assert.Equal(a.accelarating, b.accelarating);
                // Tolerances follow Packed: the width step is 20/65535, about 0.000305, so the
                // decoded width must lie within about 0.000163 of 5.55; each speed component uses
                // 10/32767, and each position uses 200/65535.
                Packed(a.width, b.width, 20f / 65535); Packed(a.speed.x, b.speed.x, 10f / 32767); Packed(a.speed.y, b.speed.y, 10f / 32767);
                Packed(a.head.x, b.head.x, 200f / 65535); Packed(a.head.y, b.head.y, 200f / 65535);
            }
            // The score is compared exactly, so 99.5 has to come back unrounded.
            Assert.Equal(4, r.playerInfo.skinID); Assert.Equal(-1, r.playerInfo.totalKillCount); Assert.Equal(99.5f, r.playerInfo.score);
        }
        RpcBeanSpawned beans = new RpcBeanSpawned { beans = new[] { new BeanInfo { id = 7, pos = new Vector2(100.01f, 33.3f), value = 1.5f } } };
        foreach (RpcBeanSpawned r in RoundTrip(beans, 9005))
        {
            Assert.Equal(7u, r.beans[0].id); Assert.Equal(1.5f, r.beans[0].value);
            Packed(100.01f, r.beans[0].pos.x, 200f / 65535); Packed(33.3f, r.beans[0].pos.y, 200f / 65535);
        }
        foreach (RpcCustomWitnessWords r in RoundTrip(new RpcCustomWitnessWords { id = 9, name = "名字 é", words = "" }, 9028))
        {
            Assert.Equal(9u, r.id); Assert.Equal("名字 é", r.name); Assert.Equal("", r.words);
        }
        // Empty and null arrays both come back empty.
        foreach (RpcBeanSpawned r in RoundTrip(new RpcBeanSpawned { beans = new BeanInfo[0] }, 9005)) Assert.Empty(r.beans);
        foreach (RpcMiniMapSync r in RoundTrip(new RpcMiniMapSync(), 9014)) { Assert.Empty(r.slithers); Assert.Empty(r.slithersNpc); }
        // JSON
        CmdLogin login = new CmdLogin { gameAuthKey = "k", name = "名字", skinID = 3, reconnect = true, roleID = 77, publicInfo = new PlayerPublicInfo { accountName = "acc", grade = 4 }, join = 2, room = 5, useVoiceChat = true };
        // Comparing the JsonUtility output of both objects checks every field it serializes at
        // once, not just those listed.
        CmdLogin back = RoundTrip(login, (ushort)ProtocalKind.Json)[0];
        Assert.Equal(JsonUtility.ToJson(login), JsonUtility.ToJson(back));
        Assert.Equal("acc", back.publicInfo.accountName);
    }

    [Fact]
    public void ConnectLogsInAndDeliversRpcs()
    {
        // Port 0 lets the system pick a free port for each listener; both ports are read back and
        // passed to Connect.
        TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
        tcp.Start();
        UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        try
        {
            GameNetManager net = new GameObject("GameNetManager").AddComponent<GameNetManager>();
            Recorder rec = new GameObject("Recorder").AddComponent<Recorder>();
            net.Connect("127.0.0.1", ((IPEndPoint)tcp.LocalEndpoint).Port, ((IPEndPoint)udp.Client.LocalEndPoint).Port);
            // The listener accepts only after Connect is called, which works because the pending
            // connection is queued by the already started listener.
            Task<TcpClient> accept = tcp.AcceptTcpClientAsync();
            RunUntil(() => accept.IsCompleted && rec.connected);
            NetworkStream stream = accept.Result.GetStream();
            // With a timeout, a login that never arrives makes Read throw instead of blocking the
            // test.
            stream.ReadTimeout = 5000;
            // The CmdLogin sent from OnConnected, read with src's decoder.
            byte[] header = new byte[10];
            ReadFull(stream, header);
            // Bytes 2 to 5 of the header hold the length including the header, so the body is that
            // value minus 10; bytes 6 to 9 hold the CRC checked next.
            byte[] body = new byte[BitConverter.ToInt32(header, 2) - 10];
            ReadFull(stream, body);
            Assert.Equal(CRC.crc32(body, body.Length, true, 0), BitConverter.ToUInt32(header, 6));
            CmdLogin login = Assert.IsType<CmdLogin>(LightMessageDecoder.UnPackMessage(new BinaryPacket { protocalID = BitConverter.ToUInt16(header, 0), data = body, Length = body.Length }));
            Assert.Equal("蛇 Tester", login.name);
            Assert.Equal(77u, login.roleID);
            // An RpcSceneInitialize back reaches the handler.
            body = Body(new RpcSceneInitialize { sceneRadius = 120.5f, timeTotal = 300, timeLeft = 299, playMode = 2, frameStep = 0.1f });
            // The reply carries the CRC of its body as the tag, as the client's own login did.
            stream.Write(Frame(9009, body, CRC.crc32(body, body.Length, true, 0)));
            RunUntil(() => rec.init != null);
            Assert.Equal(120.5f, rec.init.sceneRadius);
            Assert.Equal(299, rec.init.timeLeft);
            Assert.Equal(2, rec.init.playMode);
            // A LocalRpc is handed over on the next Update.
            net.LocalRpc(new RpcPong { i = 42 });
            // LocalRpc is not delivered at once; one engine frame runs the Update that hands the
            // queued message to Recorder.
            Assert.Null(rec.pong);
            Engine.Frame();
            Assert.Equal(42, rec.pong.i);
        }
        finally
        {
            tcp.Stop();
            udp.Close();
        }
    }

    [Fact]
    public void UdpDropsOldPacketsAndResetsOnOversizedLength()
    {
        UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        LightUdpClient client = new LightUdpClient();
        List<int> got = new List<int>();
        client.Initialize(8192, 4096);
        client.OnDecodePacket = (packet, list) => { lock (list) list.Add(LightMessageDecoder.UnPackMessage(packet)); return true; };
        client.OnReceiveMessage = msg => got.Add(((RpcPong)msg).i);
        try
        {
            client.Connect(IPAddress.Loopback, ((IPEndPoint)server.Client.LocalEndPoint).Port);
            // The server learns the client's address only from a datagram the client sends, so one
            // byte goes out before the server can reply.
            client.SendRaw(new byte[1]);
            IPEndPoint from = null;
            server.Client.ReceiveTimeout = 5000;
            server.Receive(ref from);
            Action<byte[]> send = d => server.Send(d, d.Length, from);
            // Sequence 5, 3 (older: dropped), 5 again (equal: kept), 6.
            send(Frame(9015, Body(new RpcPong { i = 1 }), 5));
            send(Frame(9015, Body(new RpcPong { i = 2 }), 3));
            send(Frame(9015, Body(new RpcPong { i = 3 }), 5));
            send(Frame(9015, Body(new RpcPong { i = 4 }), 6));
            // Waiting for the last value to be 4 makes sure every datagram has been handled before
            // the list is checked, since 2 should never appear.
            RunUntil(() => { client.Run(); return got.Count >= 3 && got[got.Count - 1] == 4; });
            Assert.Equal(new[] { 1, 3, 4 }, got);
            // A length over the maximum resets the buffer; the next valid packet still arrives.
            send(Frame(9015, new byte[0], 7, 10 + 4097));
            send(Frame(9015, Body(new RpcPong { i = 5 }), 8));
            RunUntil(() => { client.Run(); return got.Count >= 4; });
            Assert.Equal(new[] { 1, 3, 4, 5 }, got);
        }
        finally
        {
            client.Close();
            server.Close();
        }
    }
}
