using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// Picks the area server to play on. Each area from the settings is pinged in the background by
/// timing a TCP connect to it; the times land in GameRuntimeMP.AreaPings (areaID -> ms, -1 when
/// unreachable) and the fastest area measured so far wins.
/// </summary>
public static class AreaPings
{
    public class AreaPing
    {
        public int areaID;
        public string ip;
        public int ping = -1;
    }

    private const int m_Timeout = 1000;

    /// <summary>
    /// Never null: with no settings or no areas the answer is area 0, which the server maps to its
    /// default area. An area not yet measured counts only when none is.
    /// </summary>
    public static AreaPing FindBestAreaIP()
    {
        AreaPing best = new AreaPing();
        if (LocalPlayerDatabase.Settings == null || LocalPlayerDatabase.Settings.areaIPs == null)
            return best;
        foreach (GameMessages.AreaIP area in LocalPlayerDatabase.Settings.areaIPs)
        {
            int ping;
            lock (GameRuntimeMP.AreaPings)
            {
                if (!GameRuntimeMP.AreaPings.TryGetValue(area.areaID, out ping))
                    ping = -1;
            }
            if (best.ip == null || (ping >= 0 && (best.ping < 0 || ping < best.ping)))
            {
                best.areaID = area.areaID;
                best.ip = area.ip;
                best.ping = ping;
            }
            PingArea(area);
        }
        return best;
    }

    static void PingArea(GameMessages.AreaIP area)
    {
        ThreadPool.QueueUserWorkItem(_ =>
        {
            int ms = -1;
            Stopwatch watch = Stopwatch.StartNew();
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    if (client.ConnectAsync(area.ip, area.port).Wait(m_Timeout))
                        ms = (int)watch.ElapsedMilliseconds;
                }
            }
            catch (System.Exception)
            {
            }
            lock (GameRuntimeMP.AreaPings)
            {
                GameRuntimeMP.AreaPings[area.areaID] = ms;
            }
        });
    }
}
