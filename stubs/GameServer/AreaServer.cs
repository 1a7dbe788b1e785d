// Stand-in for the game's area server: TCP and UDP on 127.0.0.1 (GAME_AREA_PORT, default 5081; UDP one above), framed as src/LightNet's clients frame packets; it logs in the players the web server's StartGame books and runs their rooms (Room.cs).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameMessages;
using LightNet;

namespace GameServer
{
    public class AreaServer
    {
        public static AreaServer Inst;
        static AreaServer s_Default;

        /// <summary>The running one, else the one on the GAME_AREA_PORT setting, started once a process.</summary>
        public static AreaServer Running { get { return Inst ?? s_Default ?? (s_Default = new AreaServer().Start()); } }

        /// <summary>A place booked by StartGame; the client logs in with its key.</summary>
        public class Ticket
        {
            public string key;
            public uint time, followID;
            public bool witness;
            public Room room;
        }

        /// <summary>One player's end of a room, paid out by the web server's GameRewards.</summary>
        public class Result
        {
            public int playMode, rank, teamRank, kills, beans;
            public RpcGameOver gameOver;
            public int addExp, leftRound; // set when paid out
        }

        /// <summary>A client connection: its TCP stream and, once CmdLoginUdp came, its UDP address.</summary>
        public class Conn
        {
            public AreaServer Server;
            public LightTcpClient Tcp;
            public IPEndPoint Udp;
            public Room Room;
            public Room.Member Member;
            public bool Closed;
            byte m_Index;
            uint m_Seq;

            public void Send(object msg)
            {
                BinaryPacket packet = LightMessageEncoder.PackMessage(msg);
                SendBody(msg.GetType(), packet.data, packet.Length);
            }

            /// <summary>
            /// Header as the clients read it: u16 protocalID, i32 length with the header, then the TCP
            /// checksum (CRC.crc32 with a byte counter) or the UDP sequence. UDP messages go by UDP when
            /// the client has it and the packet fits.
            /// </summary>
            public void SendBody(Type type, byte[] body, int n)
            {
                if (Closed)
                    return;
                bool udp = Udp != null && typeof(UdpCmdOrRpc).IsAssignableFrom(type) && n + 10 <= 4096;
                byte[] frame = new byte[n + 10];
                BitConverter.GetBytes(LightMessageRegister.MessageProtocal[type]).CopyTo(frame, 0);
                BitConverter.GetBytes(n + 10).CopyTo(frame, 2);
                BitConverter.GetBytes(udp ? m_Seq++ : CRC.crc32(body, n, true, m_Index++)).CopyTo(frame, 6);
                Buffer.BlockCopy(body, 0, frame, 10, n);
                if (udp)
                    Server.m_Udp.Send(frame, frame.Length, Udp);
                else
                    Tcp.SendRaw(frame);
            }

            public void Close()
            {
                if (!Closed)
                    Tcp.Close(false);
                Closed = true;
            }
        }

        public readonly int PortTcp, PortUdp;
        public static int RoomSeconds = Setting("GAME_ROOM_SECONDS", 300);

        TcpListener m_Listener;
        UdpClient m_Udp;
        Thread m_Thread;
        volatile bool m_Stop;
        int m_NextRoom;
        readonly List<Conn> m_Conns = new List<Conn>();
        readonly List<Conn> m_NewConns = new List<Conn>();
        readonly List<KeyValuePair<IPEndPoint, object>> m_UdpIn = new List<KeyValuePair<IPEndPoint, object>>();
        readonly Dictionary<IPEndPoint, Conn> m_UdpConns = new Dictionary<IPEndPoint, Conn>();
        readonly List<Room> m_Rooms = new List<Room>();
        readonly Dictionary<uint, Ticket> m_Tickets = new Dictionary<uint, Ticket>();
        readonly Dictionary<uint, Result> m_Results = new Dictionary<uint, Result>();

        public static int Setting(string name, int value)
        {
            int v;
            return int.TryParse(Environment.GetEnvironmentVariable(name), out v) ? v : value;
        }

        public AreaServer() : this(Setting("GAME_AREA_PORT", 5081)) { }

        public AreaServer(int port)
        {
            PortTcp = port;
            PortUdp = port + 1;
        }

        public AreaServer Start()
        {
            Inst = this;
            // CmdLoginUdp's field initializer reads the client's login info.
            if (LocalPlayerDatabase.LoginInfo == null)
                LocalPlayerDatabase.LoginInfo = new HttpResponseLogin();
            m_Listener = new TcpListener(IPAddress.Loopback, PortTcp);
            m_Listener.Start();
            m_Udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, PortUdp));
            new Thread(Accept) { IsBackground = true }.Start();
            new Thread(ReceiveUdp) { IsBackground = true }.Start();
            m_Thread = new Thread(Run) { IsBackground = true };
            m_Thread.Start();
            Console.WriteLine("area server on 127.0.0.1:{0} (TCP), {1} (UDP)", PortTcp, PortUdp);
            return this;
        }

        public void Stop()
        {
            if (Inst == this)
                Inst = null;
            if (s_Default == this)
                s_Default = null;
            m_Stop = true;
            m_Listener.Stop();
            m_Udp.Close();
            m_Thread.Join();
            lock (this)
            {
                m_Rooms.ForEach(r => r.Close());
                m_Conns.ForEach(c => c.Close());
            }
        }

        /// <summary>
        /// Books a place for StartGame: in the room where followID plays (to join or, as a witness,
        /// to watch it), in a new private room, or in an open public room of the mode. Null when
        /// followID plays nowhere.
        /// </summary>
        public Ticket Reserve(uint roleID, int playMode, int join, uint followID, bool privateRoom)
        {
            lock (this)
            {
                Ticket t = new Ticket();
                t.followID = followID;
                t.witness = followID != 0 && join == (int)JoinType.JOIN_WITNESS;
                t.key = Guid.NewGuid().ToString("N");
                t.time = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                if (followID != 0)
                    t.room = FindRoom(followID);
                else if (privateRoom)
                    t.room = NewRoom(playMode, true);
                else
                    t.room = m_Rooms.Find(r => !r.Private && r.PlayMode == playMode && r.IsOpen) ?? NewRoom(playMode, false);
                if (t.room == null)
                    return null;
                m_Tickets[roleID] = t;
                return t;
            }
        }

        Room NewRoom(int playMode, bool priv)
        {
            Room room = new Room(this, ++m_NextRoom, playMode, priv, RoomSeconds);
            m_Rooms.Add(room);
            return room;
        }

        /// <summary>The running room roleID plays in, or null.</summary>
        public Room FindRoom(uint roleID)
        {
            lock (this)
            {
                return m_Rooms.Find(r => !r.Over && r.Plays(roleID));
            }
        }

        /// <summary>The address StartGame hands out; room is non-zero for a private room.</summary>
        public AreaIP AreaIP(Room room)
        {
            AreaIP ip = new AreaIP();
            ip.ip = "127.0.0.1";
            ip.areaID = 1;
            ip.port = PortTcp;
            ip.portUdp = PortUdp;
            ip.room = room != null && room.Private ? room.ID : 0;
            return ip;
        }

        public void AddResult(uint roleID, Result result)
        {
            lock (this)
            {
                m_Results[roleID] = result;
            }
        }

        /// <summary>The result of roleID's last room, once; null when there is none to pay out.</summary>
        public Result TakeResult(uint roleID)
        {
            lock (this)
            {
                Result r;
                if (m_Results.TryGetValue(roleID, out r))
                    m_Results.Remove(roleID);
                return r;
            }
        }

        void Accept()
        {
            try
            {
                while (!m_Stop)
                {
                    TcpClient client = m_Listener.AcceptTcpClient();
                    Conn conn = new Conn();
                    conn.Server = this;
                    conn.Tcp = new LightTcpClient();
                    conn.Tcp.Initialize(8192, 128 * 1024);
                    conn.Tcp.OnDecodePacket = Decode;
                    conn.Tcp.OnReceiveMessage = msg => Handle(conn, msg, null);
                    conn.Tcp.OnClosed = () => conn.Closed = true;
                    conn.Tcp.SetExternalClient(client);
                    lock (m_NewConns)
                        m_NewConns.Add(conn);
                }
            }
            catch (Exception)
            {
            }
        }

        static bool Decode(BinaryPacket packet, List<object> list)
        {
            object msg = LightMessageDecoder.UnPackMessage(packet);
            lock (list)
            {
                if (msg != null)
                    list.Add(msg);
            }
            return msg != null;
        }

        /// <summary>Each datagram holds one or more whole packets.</summary>
        void ReceiveUdp()
        {
            try
            {
                while (!m_Stop)
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] data = m_Udp.Receive(ref from);
                    for (int at = 0; at + 10 <= data.Length;)
                    {
                        int length = BitConverter.ToInt32(data, at + 2);
                        if (length < 10 || at + length > data.Length)
                            break;
                        BinaryPacket packet = new BinaryPacket();
                        packet.protocalID = BitConverter.ToUInt16(data, at);
                        packet.Length = length - 10;
                        packet.data = new byte[packet.Length];
                        Buffer.BlockCopy(data, at + 10, packet.data, 0, packet.Length);
                        object msg = LightMessageDecoder.UnPackMessage(packet);
                        if (msg != null)
                            lock (m_UdpIn)
                                m_UdpIn.Add(new KeyValuePair<IPEndPoint, object>(from, msg));
                        at += length;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Everything but the socket reads runs here, under the server's lock.</summary>
        void Run()
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!m_Stop)
            {
                lock (this)
                {
                    try
                    {
                        Tick(clock);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("area server: " + e);
                    }
                }
                Thread.Sleep(8);
            }
        }

        void Tick(Stopwatch clock)
        {
            lock (m_NewConns)
            {
                m_Conns.AddRange(m_NewConns);
                m_NewConns.Clear();
            }
            foreach (Conn c in m_Conns.ToArray())
            {
                c.Tcp.Run();
                if (!c.Closed && !c.Tcp.IsConnected)
                    c.Close();
            }
            foreach (Conn c in m_Conns.Where(c => c.Closed).ToList())
            {
                m_Conns.Remove(c);
                if (c.Udp != null)
                    m_UdpConns.Remove(c.Udp);
                if (c.Member != null && c.Member.Conn == c)
                    c.Member.Conn = null;
            }
            List<KeyValuePair<IPEndPoint, object>> udp;
            lock (m_UdpIn)
            {
                udp = new List<KeyValuePair<IPEndPoint, object>>(m_UdpIn);
                m_UdpIn.Clear();
            }
            foreach (var kv in udp)
            {
                Conn c;
                m_UdpConns.TryGetValue(kv.Key, out c);
                Handle(c, kv.Value, kv.Key);
            }
            float now = (float)clock.Elapsed.TotalSeconds;
            foreach (Room room in m_Rooms.ToArray())
            {
                if (!room.Over)
                    room.Update(now);
                if (room.Over)
                {
                    m_Rooms.Remove(room);
                    foreach (var kv in m_Tickets.Where(kv => kv.Value.room == room).ToList())
                        m_Tickets.Remove(kv.Key);
                }
            }
        }

        // A message that fails is logged and dropped, so it can't stop the others.
        void Handle(Conn c, object msg, IPEndPoint udp)
        {
            try
            {
                HandleMessage(c, msg, udp);
            }
            catch (Exception e)
            {
                Console.WriteLine("area server: " + msg.GetType().Name + ": " + e);
            }
        }

        void HandleMessage(Conn c, object msg, IPEndPoint udp)
        {
            Ticket t;
            if (msg is CmdLogin)
            {
                CmdLogin login = (CmdLogin)msg;
                if (!m_Tickets.TryGetValue(login.roleID, out t) || t.key != login.gameAuthKey || t.room.Over)
                {
                    RpcError error = new RpcError();
                    error.errorState = 2;
                    c.Send(error);
                    c.Close();
                    return;
                }
                t.room.Join(t, login, c);
            }
            else if (msg is CmdLoginUdp)
            {
                // Until the TCP login is in, the client's retries are ignored.
                uint roleID = ((CmdLoginUdp)msg).roleID;
                if (udp == null || !m_Tickets.TryGetValue(roleID, out t) || !t.room.Members.ContainsKey(roleID))
                    return;
                Conn owner = t.room.Members[roleID].Conn;
                if (owner == null)
                    return;
                owner.Udp = udp;
                m_UdpConns[udp] = owner;
                owner.Send(new RpcLoginUdpConfirmed());
            }
            else if (c != null && c.Member != null && !c.Room.Over)
            {
                c.Room.Handle(c.Member, msg);
            }
        }
    }
}
