using GameMessages;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The Infinite scene of the scene list, run through src's classes without a server: the player's
/// slither eats, is steered by SwipeController and sped up by InGameAccelarateButton, dies at the edge
/// and is created again through InGameReSpawnUI and the scene's FSM; the end shows InGameOverInfiniteUI.
/// </summary>
public class InfiniteTests : EngineTest
{
    public InfiniteTests()
    {
        // What Loading leaves behind: settings with the tables loaded, the managers and the player's info.
        GameObject settings = new GameObject("GameSettings");
        settings.SetActive(false);
        GameSettings s = settings.AddComponent<GameSettings>();
        Scenes.SetSettings(s);
        settings.SetActive(true);
        s.ReLoadLocalResources();
        new GameObject("GameNetManager").AddComponent<GameNetManager>();
        GameMessageRoute.Inst = null;
        new GameObject("GameHttpManager").AddComponent<GameHttpManager>().URL = "http://127.0.0.1:1/route";
        LocalPlayerDatabase.LoginInfo = new HttpResponseLogin { roleID = 7 };
        LocalPlayerDatabase.PlayerInfo = new HttpResponsePlayerInfo { publicInfo = new PlayerPublicInfo(), currentSkin = new GameMessages.SkinInfo { skinID = 1 } };
        GameRuntimeMP.PlayerName = "Tester";
    }

    static T Find<T>(string path) { return GameObject.Find(path).GetComponent<T>(); }

    static Slither Me { get { return PlayerController.Inst != null ? PlayerController.Inst.Slither : null; } }

    static Vector2 HeadDir { get { return InGameScene.Inst.PlayerHeadInfo.speed.normalized; } }

    [Fact]
    public void PlayerEatsTurnsSpeedsUpDiesAndRespawns()
    {
        SceneManager.LoadScene("Infinite");
        RunUntil(() => Me != null && Me.Score > 0);
        PlayMakerFSM fsm = InGameScene.Inst.GetComponent<PlayMakerFSM>();
        Assert.Equal("Play", fsm.ActiveStateName);
        Assert.Equal("Tester", Me.name);
        float start = Me.Score;

        // Going on through the beans, the score grows (an AI may kill it first: then respawn).
        RunUntil(() =>
        {
            if (Me == null && Find<InGameReSpawnUI>("InGameUI/ReSpawn").m_Container.activeSelf) fsm.SendEvent("PLAYER RESPAWN");
            return Me != null && Me.Score > start + 1f;
        }, 40f);
        Assert.Equal(((int)Me.Score).ToString(), Find<Text>("InGameUI/HUD/Infinite/Score").text);

        // A drag on the swipe area turns the head up.
        SwipeController swipe = Find<SwipeController>("InGameUI/HUD/Swipe");
        Input.mousePosition = new Vector3(640, 360, 0);
        Input.SetKey(KeyCode.Mouse0, true);
        swipe.OnPointerDown(new PointerEventData(null) { pointerId = -1, button = PointerEventData.InputButton.Left, position = Input.mousePosition });
        RunFor(0.1f);
        Input.mousePosition = new Vector3(640, 760, 0);
        RunUntil(() => Me != null && HeadDir.y > 0.95f, 5f);

        // Space speeds it up, and it goes on up until it leaves the arena (or runs into a slither).
        Input.SetKey(KeyCode.Space, true);
        RunUntil(() => Me != null && InGameScene.Inst.PlayerHeadInfo.speed.magnitude > 6f, 5f);
        Assert.True(PlayerController.Inst.GetAccelarating());
        RunUntil(() => Me == null || Me.Body.Dead, 30f);
        Input.SetKey(KeyCode.Space, false);
        Input.SetKey(KeyCode.Mouse0, false);

        InGameReSpawnUI respawn = Find<InGameReSpawnUI>("InGameUI/ReSpawn");
        RunUntil(() => respawn.m_Container.activeSelf && Me == null, 5f);
        Assert.NotEqual("", respawn.m_KillerTips.text); // the edge, or the slither it ran into

        // The respawn button has the FSM create the player again.
        PointerInput.Click(GameObject.Find("InGameUI/ReSpawn/Container/ReSpawn"));
        Assert.Equal("Play", fsm.ActiveStateName);
        RunUntil(() => Me != null && !Me.Body.Dead && Me.Score > 0, 5f);
        Assert.False(respawn.m_Container.activeSelf);

        // The end button ends the game on InGameOverInfiniteUI, which keeps the best score.
        int score = (int)InGameScene.Inst.PlayerInfo.score;
        PointerInput.Click(GameObject.Find("InGameUI/HUD/End"));
        Assert.True(InGameScene.Inst.IsGameOver);
        RunFor(0.1f);
        Assert.NotNull(GameObject.Find("InGameUI/Popups/InGameOverInfinite"));
        Assert.True(PlayerPrefs.GetInt("InfiniteMode_HistroyScore", 0) >= score);
        Assert.Equal("End", fsm.ActiveStateName);
    }
}
