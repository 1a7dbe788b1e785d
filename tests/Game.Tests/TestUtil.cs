using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameMessages;
using GameServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets a fresh engine, scene list and data folder, and runs frames on the real clock.</summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        Engine.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        PlayerPrefs.Reload();
        Scenes.Register();
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }

    /// <summary>Runs frames until the condition holds; fails after the timeout.</summary>
    protected static void RunUntil(Func<bool> done, float timeout = 10f)
    {
        float end = Time.realtimeSinceStartup + timeout;
        while (!done())
        {
            Assert.True(Time.realtimeSinceStartup < end, "timed out");
            Engine.Frame();
            Thread.Sleep(5);
        }
    }

    protected static void RunFor(float seconds) { float end = Time.realtimeSinceStartup + seconds; RunUntil(() => Time.realtimeSinceStartup >= end, seconds + 5f); }
}

/// <summary>Each test also gets its own web server and the area server above it, on free ports.</summary>
public abstract class ServerTest : EngineTest
{
    protected readonly AreaServer m_Area;
    protected readonly WebServer m_Web;

    protected ServerTest()
    {
        int port = FreePorts();
        m_Area = new AreaServer(port + 1).Start();
        m_Web = WebServer.Start(port);
        GameMessageRoute.Inst = null; // the route table of an earlier test's server
    }

    public override void Dispose()
    {
        m_Web.Stop();
        m_Area.Stop();
        base.Dispose();
    }

    // A web port with the two ports above it free too (area TCP and UDP).
    public static int FreePorts()
    {
        for (int port = 20000 + new System.Random().Next(20000); ; port += 3)
        {
            try
            {
                foreach (int p in new[] { port, port + 1 }) { TcpListener l = new TcpListener(IPAddress.Loopback, p); l.Start(); l.Stop(); }
                new UdpClient(new IPEndPoint(IPAddress.Loopback, port + 2)).Close();
                return port;
            }
            catch (SocketException) { }
        }
    }

    // The HTTP manager, sending to this test's web server.
    protected void AddGameHttpManager() { new GameObject("GameHttpManager").AddComponent<GameHttpManager>().URL = "http://127.0.0.1:" + m_Web.Port + "/route"; }

    // Runs frames until the HTTP call made with this success callback has succeeded.
    protected static void Call(Action<Delegates.VoidCallback> call) { bool done = false; call(() => done = true); RunUntil(() => done); }

    // Runs frames until the call made with these callbacks has been answered; true when it succeeded.
    protected static bool Try(Func<Delegates.VoidCallback, HttpAsyncCallback> call)
    {
        bool? ok = null;
        call(() => ok = true).onFailure = () => ok = false;
        RunUntil(() => ok != null);
        return ok.Value;
    }

    protected static R Send<R>(HttpRequestBase<R> request) where R : HttpResponseBase, new()
    {
        R response = null;
        Assert.True(Try(ok => GameHttpManager.Inst.Send<R>(request, r => response = r, ok)));
        return response;
    }
}
