using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameMessages;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Two clients in one room of the stand-in servers started in this process: B plays, A watches B.
/// Each has its own GameNetManager; GameNetManager.Inst is A's, and B's while B talks. The game scene
/// (InGameSceneMP) is A's. Words, flowers and a voice message go from one to the other through src's
/// classes.
/// </summary>
public class VoiceTests : ServerTest
{
    /// <summary>One client's login to the area server, on the manager it was made under.</summary>
    class Peer : GameNetBehaviour
    {
        // Properties: the engine fills null serializable fields of components.
        public GameNetManager Net { get; private set; }
        public CmdLogin Login { get; set; }
        public RpcSceneInitialize Init { get; private set; }
        public RpcReSpawn ReSpawn { get; private set; }
        public RpcSlitherHeadSync Head { get; private set; }
        public int Killed { get; private set; }
        protected override void Awake() { base.Awake(); Net = GameNetManager.Inst; }
        public override void OnConnected() { Net.Send(Login); }
        public override void OnSceneInitialize(RpcSceneInitialize msg) { Init = msg; }
        public override void OnReSpawn(RpcReSpawn msg) { ReSpawn = msg; }
        public override void OnSlitherHeadSync(RpcSlitherHeadSync msg) { Head = msg; }
        public override void OnRpcKiller(RpcKiller msg) { Killed++; }
    }

    Peer m_A, m_B;
    uint m_IdA, m_IdB;

    public VoiceTests()
    {
        CSVReader.LoadCSVTable(Resources.Load<TextAsset>("Tables/BulletScreen").text, out LocalResources.BulletScreenTable, 0);
        CSVReader.LoadCSVTable(Resources.Load<TextAsset>("Tables/Skin").text, out LocalResources.SkinTable, 1);
        PlayerController.OnPlayerDead = null;
        PlayerController.OnPlayerRespawn = null;
        PlayerPrefs.SetInt("FlowerAutoConfirm", 1);
        GameSettings.Inst = null;
        GameObject settings = new GameObject("GameSettings");
        settings.SetActive(false);
        settings.AddComponent<GameSettings>().m_LocalizationTable = new DynamicTextAsset { name = "Localization" };
        settings.SetActive(true);
        Scene(() =>
        {
            AddGameHttpManager();
            UILobby lobby = new GameObject("Lobby").AddComponent<UILobby>();
            lobby.m_PopupContainer = Child<RectTransform>(lobby, "Popups");
            lobby.m_TipsBox = Child<UITipsBox>(lobby, "Tips");
            lobby.m_TipsBox.m_TipsItemTemplate = Child<RectTransform>(lobby.m_TipsBox, "Item").gameObject;
            Child<Text>(lobby.m_TipsBox.m_TipsItemTemplate.GetComponent<RectTransform>(), "Text");
        });

        // B logs in and plays; then A logs in (this device's guest) to watch B.
        m_B = Enter("voice-b", "Player", 0);
        m_IdB = m_B.Login.roleID;
        m_B.Net.Send(new CmdSceneLoadComplete());
        RunUntil(() => m_B.ReSpawn != null && m_B.Head != null);
        m_A = Enter(null, "Watcher", m_IdB);
        m_IdA = m_A.Login.roleID;
        GameRuntimeMP.Reset(false);
        GameRuntimeMP.PlayerName = "Watcher";
        GameRuntimeMP.SceneInitialize = m_A.Init;
        GameRuntimeMP.GameLogin = m_A.Login;
        GameRuntimeMP.WitnessMode = true;
        GameRuntimeMP.EnterGameTime = DateTime.Now;
        Engine.BuildScene(Engine.Scenes.FindIndex(s => s.Key == "MultiPlayer"), LoadSceneMode.Additive);
        RunUntil(() => InGameSceneMP.Inst.PlayerID == m_IdB);
    }

    public override void Dispose()
    {
        Environment.SetEnvironmentVariable("GAME_MIC_WAV", null);
        GameRuntimeMP.WitnessMode = false;
        base.Dispose();
    }

    static void Scene(Action objects)
    {
        Engine.Scenes.Add(new KeyValuePair<string, Action>("VoiceTest" + Engine.Scenes.Count, objects));
        Engine.BuildScene(Engine.Scenes.Count - 1, LoadSceneMode.Additive);
        Engine.Frame();
    }

    static T Child<T>(Component parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent.transform, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>
    /// Logs in as a guest (this device's, or another's), starts a game over HTTP (as a witness of
    /// followID, if any) and logs in to the area server on a new GameNetManager, which stays Inst.
    /// </summary>
    static Peer Enter(string device, string name, uint followID)
    {
        if (device == null)
            Call(ok => LocalPlayerDatabase.TouristLogin(ok));
        else
            Call(ok => typeof(LocalPlayerDatabase).GetMethod("Login", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { device, "", GameMessages.PlatformID.Tourist, ok, null }));
        Call(ok => LocalPlayerDatabase.RefreshPlayerInfo(ok));
        Call(ok => LocalPlayerDatabase.RefreshSettings(ok));
        JoinType join = followID != 0 ? JoinType.JOIN_WITNESS : JoinType.NONE;
        HttpResponseStartGame start = null;
        HttpRequestStartGame request = new HttpRequestStartGame { followID = followID, join = (int)join, playMode = (int)GamePlayMode.SINGLE, areaID = 1 };
        Call(ok => GameHttpManager.Inst.Send<HttpResponseStartGame>(request, r => start = r, ok));
        GameNetManager.Inst = null;
        new GameObject(name + "Net").AddComponent<GameNetManager>();
        Peer peer = new GameObject(name).AddComponent<Peer>();
        peer.Login = new CmdLogin
        {
            gameAuthKey = start.gameAuthKey, name = name, skinID = LocalPlayerDatabase.PlayerInfo.currentSkin.skinID, roleID = LocalPlayerDatabase.LoginInfo.roleID,
            time = start.time, publicInfo = LocalPlayerDatabase.PlayerInfo.publicInfo, followID = start.followID, join = (int)join, useVoiceChat = true,
        };
        peer.Net.Connect(start.areaIP.ip, start.areaIP.port);
        RunUntil(() => peer.Init != null);
        return peer;
    }

    /// <summary>Makes a scene's objects under the given client's manager, so that they listen to it.</summary>
    static T Under<T>(Peer peer, Func<T> make)
    {
        GameNetManager inst = GameNetManager.Inst;
        GameNetManager.Inst = peer.Net;
        T made = default(T);
        Scene(() => made = make());
        GameNetManager.Inst = inst;
        return made;
    }

    static string[] Lines(Component area)
    {
        return area.GetComponentsInChildren<Text>().Where(t => t.gameObject.activeSelf).Select(t => t.text).ToArray();
    }

    [Fact]
    public void WordsAndFlowersReachTheWatchedPlayerAndTheWitnessFollowsANewTargetOnDeath()
    {
        // B's bullet screen and witness counts; A's witness overlay.
        BulletData bullets = Under(m_B, () =>
        {
            GameObject go = new GameObject("BulletScreen");
            go.AddComponent<InGameBulletScreenArea>().m_Interval = 0.1f;
            return go.AddComponent<BulletData>();
        });
        InGameWitnessUI countsB = Under(m_B, () => new GameObject("WitnessB").AddComponent<InGameWitnessUI>());
        InGameWitnessUI countsA = Under(m_A, () => new GameObject("WitnessA").AddComponent<InGameWitnessUI>());
        Engine.Frame();
        RunUntil(() => countsB.m_MyWitnessText.text == "1" && countsA.m_TotalWitnessText.text == "1");
        Assert.True(countsB.m_MyWitnessText.gameObject.activeSelf);

        // A quick word from the witness shows on the watched player's bullet screen.
        GameNetManager.Inst.Send(new CmdSendWords { wordID = 3 });
        string word = string.Format(LocalResources.BulletScreenTable.Get(3).ContentOther, "Watcher");
        RunUntil(() => Lines(bullets).Contains(word));

        // A flower costs its coins on the web server, then shows as one line for the gifts of 2 s.
        int gold = m_Web.Handlers.Players[m_IdA].gold;
        Call(ok => LocalPlayerDatabase.SendFlower(m_IdB, false, ok));
        GameNetManager.Inst.Send(new CmdSendWords { wordID = 0 });
        GameNetManager.Inst.Send(new CmdSendWords { wordID = 0 });
        Assert.Equal(gold - LocalPlayerDatabase.Settings.flowerCostCoin, m_Web.Handlers.Players[m_IdA].gold);
        Assert.True(LocalPlayerDatabase.Settings.flowerCostCoin > 0);
        NameInfo b = InGameSceneMP.Inst.PlayerNameInfo;
        string flowers = string.Format(LocalResources.BulletScreenTable.Get(0).ContentOther, "Watcher", b.publicInfo.accountName + "(" + b.name + ")", 2);
        RunUntil(() => Lines(bullets).Contains(flowers));

        // B heads out of the circle and dies; the server gives A a new target, a live AI.
        RunUntil(() =>
        {
            SlitherHeadInfo head = m_B.Head.slithers.FirstOrDefault(s => s.id == m_IdB);
            if (head != null)
                m_B.Net.Send(new CmdTurn { targetDir = (head.head - Vector2.one * m_B.Init.sceneRadius).normalized, accelarating = true });
            return m_B.Killed > 0;
        }, 30);
        RunUntil(() => InGameSceneMP.Inst.PlayerID != m_IdB);
        Assert.True(InGameSceneMP.Inst.IsNpc(InGameSceneMP.Inst.PlayerID));
        Assert.Equal(InGameSceneMP.Inst.PlayerID, InGameSceneMP.Inst.PlayerNameInfo.id);
    }

    /// <summary>Writes a 16-bit mono WAV file of a rising tone and returns its samples.</summary>
    short[] WriteWav(string path, int rate, int count)
    {
        short[] s = Enumerable.Range(0, count).Select(i => (short)(Math.Sin(i * (0.05 + i * 1e-5)) * (8000 + i % 7000))).ToArray();
        using (BinaryWriter w = new BinaryWriter(File.Create(path)))
        {
            w.Write("RIFF".ToCharArray()); w.Write(36 + count * 2); w.Write("WAVEfmt ".ToCharArray());
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
            w.Write("data".ToCharArray()); w.Write(count * 2);
            foreach (short v in s) w.Write(v);
        }
        return s;
    }

    InGameVoiceChatUI VoiceUI(Peer peer)
    {
        return Under(peer, () =>
        {
            InGameVoiceChatUI ui = new GameObject("Voice" + peer.name).AddComponent<InGameVoiceChatUI>();
            ui.gameObject.AddComponent<SoundRecoder>().m_RecordTimeSec = 2;
            ui.m_CoinCost = new GameObject("CoinCost");
            ui.m_CoinCost.transform.SetParent(ui.transform, false);
            Child<Text>(ui.m_CoinCost.transform, "Text");
            return ui;
        });
    }

    [Fact]
    public void AVoiceMessageRecordedFromTheWavPlaysOnTheOtherClientAsTheSameSamples()
    {
        string wav = Path.Combine(DataDir, "mic.wav");
        Directory.CreateDirectory(DataDir);
        short[] source = WriteWav(wav, 8000, 12000);
        Environment.SetEnvironmentVariable("GAME_MIC_WAV", wav);

        // B's voice chat starts as a player's, A's as a witness's.
        GameRuntimeMP.WitnessMode = false;
        InGameVoiceChatUI talker = VoiceUI(m_B);
        GameRuntimeMP.WitnessMode = true;
        InGameVoiceChatUI listener = VoiceUI(m_A);
        Engine.Frame();
        SoundRecoder recorder = talker.GetComponent<SoundRecoder>();
        AudioSource speaker = listener.GetComponent<AudioSource>();

        // B asks for the channel and records from the WAV file.
        GameNetManager a = GameNetManager.Inst;
        GameNetManager.Inst = m_B.Net;
        talker.OnClickStartRecord();
        RunUntil(() => recorder.Volume > 0.1f);
        Assert.Equal(string.Format(Localization.YouAreSpeaking, recorder.GetRemainTime()), talker.m_CountDown.text);

        // A gets the compressed fragments, puts them together and plays them: the recorded samples.
        RunUntil(() => speaker.clip != null);
        Assert.True(listener.m_PlayGO.activeSelf);
        Assert.Equal("Player", listener.m_SpokesManName.text);
        byte[] sent = recorder.GetClipData();
        Assert.True(sent.Length >= 2 * 8000 * 19 / 10);
        float[] played = new float[speaker.clip.samples];
        speaker.clip.GetData(played, 0);
        Assert.Equal(sent.Length / 2, played.Length);
        for (int i = 0; i < played.Length; i++)
        {
            short s = (short)(played[i] * 32768f);
            Assert.Equal(BitConverter.ToInt16(sent, i * 2), s);
            Assert.Equal(i < source.Length ? source[i] : (short)0, s);
        }

        // B frees the channel after the recorded time: A's player panel closes.
        RunUntil(() => !listener.m_PlayGO.activeSelf, 5);
        GameNetManager.Inst = a;
    }
}
