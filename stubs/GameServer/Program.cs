// The stand-in game servers' start: reads the GAME_SERVER setting (host:port, default 127.0.0.1:5080) and serves until stopped.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string server = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "127.0.0.1:5080";
            int port = int.Parse(server.Substring(server.LastIndexOf(':') + 1));
            WebServer web = WebServer.Start(port);
            Console.WriteLine("web server on http://127.0.0.1:" + port + "/");
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.WaitOne();
            web.Stop();
            return 0;
        }
    }
}
