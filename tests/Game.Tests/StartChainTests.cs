using System;
using System.IO;
using System.Reflection;
using GameMessages;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Intro → Loading → guest login → guide or lobby, against the web server started in-process.</summary>
public class StartChainTests : EngineTest
{
    // Each test has its own server on a free port (and the area server the web server starts, if not started
    // yet); the route table and guide flags of an earlier server are forgotten.
    static int UseNewServerPort()
    {
        int port = ServerTest.FreePorts();
        Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:" + port);
        Environment.SetEnvironmentVariable("GAME_AREA_PORT", (port + 1).ToString());
        GameMessageRoute.Inst = null;
        typeof(LocalPlayerDatabase).GetField("m_GuideValues", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        return port;
    }

    public override void Dispose()
    {
        Environment.SetEnvironmentVariable("GAME_SERVER", null);
        Environment.SetEnvironmentVariable("GAME_AREA_PORT", null);
        base.Dispose();
    }

    static string TextOf(string path) { return GameObject.Find(path).GetComponent<Text>().text; }

    [Fact]
    public void NewGuestLandsInTheGuideThenInTheLobbyOnceTheGuidesAreDone()
    {
        WebServer server = WebServer.Start(UseNewServerPort());
        try
        {
            Engine.BuildScene(0, LoadSceneMode.Single);
            RunUntil(() => SceneManager.GetActiveScene().name == "Guide1", 30f);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "AssetBundles", "tables")));
            Assert.Equal("Guide1", LocalResources.GuideTable.Get(1).SceneName);
            uint roleID = LocalPlayerDatabase.LoginInfo.roleID;
            var player = server.Handlers.Players[roleID];
            Assert.Equal(player.accountName, LocalPlayerDatabase.PlayerInfo.publicInfo.accountName);
            Assert.Equal(1, LocalPlayerDatabase.PlayerInfo.skinsOwned[0].skinID);

            // The guides store their flags through the storage request.
            int stored = 0;
            foreach (GuideInfo g in LocalResources.GuideTable)
                GameHttpManager.Inst.Send<HttpResponseBase>(new HttpRequestSetStorage { field = g.FlagName, value = "1" }, null, () => stored++);
            RunUntil(() => stored == LocalResources.GuideTable.Count);

            // The next start logs the same guest in and lands in the lobby.
            SceneManager.LoadScene("Loading");
            RunUntil(() => SceneManager.GetActiveScene().name == "Lobby" && GameObject.Find("Lobby/Popups/Notice/Content") != null && TextOf("Lobby/Popups/Notice/Content") != "", 30f);
            Assert.Equal(roleID, LocalPlayerDatabase.LoginInfo.roleID);
            Assert.Single(server.Handlers.Players);
            Assert.Equal(player.gold.ToString(), TextOf("Lobby/Home/Money/m_CoinText"));
            Assert.Equal(player.diamonds.ToString(), TextOf("Lobby/Home/Money/m_DiamondText"));
            Assert.Contains(player.accountName, TextOf("Lobby/Popups/Notice/Content"));
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void WithTheServerDownLoadingShowsTheNetworkErrorBox()
    {
        UseNewServerPort();
        Engine.BuildScene(0, LoadSceneMode.Single);
        RunUntil(() => GameObject.Find("UILobby/Popups/MessageBox") != null, 20f);
        Assert.Equal(string.Format(Localization.MsgBoxHttpError, Localization.ErrorNetwork), TextOf("UILobby/Popups/MessageBox/Message"));
    }
}
