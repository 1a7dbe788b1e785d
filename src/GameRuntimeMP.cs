/*
 * Holds match session data in static fields: the scene setup message, game-over rank and summary
 * messages, reward responses and assorted flags. The play mode properties read
 * SceneInitialize.playMode, where 0, 1 and 2 mean single, team and match. The game-over properties
 * combine that mode with the reward response and the local player's grade. RequestGameRewards
 * fills the reward fields, either through an HTTP request chosen by play mode or, with TEST_MODE
 * on, from built-in sample data. Reset clears the free flower count and, when asked, the game-over
 * and reward data.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GameRuntimeMP
{
    /// <summary>
    /// The play mode properties below all read this message.
    /// </summary>
    public static GameMessages.RpcSceneInitialize SceneInitialize;
    public static bool AutoSwitchWitnessOn;
    public static GameMessages.CmdLogin GameLogin;
    public static GameMessages.RpcGameOverRanks GameOverRanks; //排名
    public static GameMessages.RpcGameOverSelfRank GameOverSelfRank; //自己的排名
    public static GameMessages.RpcGameOver GameOver;
    public static GameMessages.HttpResponseGameRewards GameRewards;
    public static GameMessages.AnalysisHub AnalysisHub;
    public static GameMessages.HttpResponseExchangeRewards GuideRewards;
    public static Dictionary<int,int> AreaPings = new Dictionary<int,int>();
    public static int GameOverFreeFlowerCnt = 0;
    public static DateTime EnterGameTime;
    public static int GuideID;
    public static string PlayerName;
    private static bool TEST_MODE = false; //如果没有连接服务器测试传true
    public static bool LoadFromLoading;
    public static bool EnteredGameFromMatch;
    public static bool WitnessMode;
    public static bool IsNoticeShowed;
    /// <summary>
    /// Each mode check returns false while SceneInitialize is null.
    /// </summary>
    public static bool SingleMode { get { return SceneInitialize != null && SceneInitialize.playMode == 0; } }
    public static bool TeamMode { get { return SceneInitialize != null && SceneInitialize.playMode == 1; } }
    public static bool MatchMode { get { return SceneInitialize != null && SceneInitialize.playMode == 2; } }

    /// <summary>
    /// Unlike the mode checks, this reads SceneInitialize without a null test, so SceneInitialize
    /// must be set.
    /// </summary>
    public static GameMessages.GamePlayMode PlayMode { get { return (GameMessages.GamePlayMode)SceneInitialize.playMode; } } 

    /// <summary>
    /// True only for a non-witness single game whose reward response carries a box with a position
    /// other than -1.
    /// </summary>
    public static bool GameOverBoxExist { get { return !WitnessMode && SingleMode && GameRewards != null && GameRewards.box != null && GameRewards.box.boxPosition != -1; } }

    /// <summary>
    /// Both grades must be non-negative and the new one must be higher: an old grade of 2 and a new
    /// grade of 3 give true, while a new grade of -1 gives false.
    /// </summary>
    public static bool GameOverGradeUp { get { return !WitnessMode && SingleMode && GameRewards != null && GameRewards.newGrade >= 0 && GameRewards.newGrade > LocalPlayerDatabase.PlayerInfo.publicInfo.grade && LocalPlayerDatabase.PlayerInfo.publicInfo.grade >= 0; } }

    /// <summary>
    /// Each branch stores the response in a static field from inside its response callback;
    /// onSuccess and OnFailure are handed to GameHttpManager together with that callback.
    /// </summary>
    public static void RequestGameRewards(GameMessages.GamePlayMode playMode,Delegates.VoidCallback onSuccess = null, Delegates.VoidCallback OnFailure = null)
    {
        // Builds sample rewards, ranks, a self rank and analysis data locally, then calls
        // onSuccess directly without sending any request.
        if (TEST_MODE)
        {
            GameRewards = new GameMessages.HttpResponseGameRewards();
            GameRewards.addExp = 100;
            GameRewards.newLevelInfo = LocalPlayerDatabase.PlayerInfo.publicInfo.levelInfo;
            GameRewards.newLevelInfo.level+=1;
            GameRewards.rewardCoins = 140;
            GameRewards.leftRoundTdy = 10;
            GameRewards.box = new GameMessages.BoxItemInfo();
            GameRewards.box.boxID = 1;
            GameRewards.box.boxPosition = 1;
            //Test Ranks
            GameOverRanks = new GameMessages.RpcGameOverRanks();
            // Five sample entries each for kill and length ranks, ranked 0 to 4, named NAME_0 to
            // NAME_4, with param 1000 to 1004, all built from copies of the local player's name
            // info.
            GameOverRanks.killRanks = new GameMessages.PlayerSummaryRankInfo[5];
            for (int i = 0; i < GameOverRanks.killRanks.Length; ++i)
            {
                GameOverRanks.killRanks[i] = new GameMessages.PlayerSummaryRankInfo();
                GameOverRanks.killRanks[i].rank = (short)i;
                GameOverRanks.killRanks[i].nameInfo = InGameSceneMP.Inst.PlayerNameInfo.Copy();
                GameOverRanks.killRanks[i].nameInfo.name = "NAME_" + i;
                GameOverRanks.killRanks[i].param = 1000 + i;
                GameOverRanks.killRanks[i].id = GameOverRanks.killRanks[i].nameInfo.id;
            }
            GameOverRanks.lengthRanks = new GameMessages.PlayerSummaryRankInfo[5];
            for (int i = 0; i < GameOverRanks.lengthRanks.Length; ++i)
            {
                GameOverRanks.lengthRanks[i] = new GameMessages.PlayerSummaryRankInfo();
                GameOverRanks.lengthRanks[i].rank = (short)i;
                GameOverRanks.lengthRanks[i].nameInfo = InGameSceneMP.Inst.PlayerNameInfo.Copy();
                GameOverRanks.lengthRanks[i].nameInfo.name = "NAME_" + i;
                GameOverRanks.lengthRanks[i].param = 1000 + i;
                GameOverRanks.lengthRanks[i].id = GameOverRanks.lengthRanks[i].nameInfo.id;
            }
            GameOverRanks.mvp = new GameMessages.PlayerSummaryInfo();
            GameOverRanks.mvp.totalKillCount = 10;
            GameOverRanks.mvp.length = 1000;
            GameOverRanks.mvp.maxLengthHis = 12000;
            GameOverRanks.mvp.nameInfo = InGameSceneMP.Inst.PlayerNameInfo.Copy();
            GameOverRanks.mvp.id = GameOverRanks.mvp.nameInfo.id;
            GameOverRanks.mvp.nameInfo.name = "NAME_mvp";
            GameOverSelfRank = new GameMessages.RpcGameOverSelfRank();
            GameOverSelfRank.killRank = new GameMessages.PlayerSummaryRankInfo();
            GameOverSelfRank.killRank.nameInfo = InGameSceneMP.Inst.PlayerNameInfo.Copy();
            GameOverSelfRank.killRank.id = GameOverSelfRank.killRank.nameInfo.id;
            GameOverSelfRank.killRank.param = 1000;
            GameOverSelfRank.killRank.rank = 2;
            GameOverSelfRank.lengthRank = new GameMessages.PlayerSummaryRankInfo();
            GameOverSelfRank.lengthRank.nameInfo = InGameSceneMP.Inst.PlayerNameInfo.Copy();
            GameOverSelfRank.lengthRank.id = GameOverSelfRank.killRank.nameInfo.id;
            GameOverSelfRank.lengthRank.param = 1000;
            GameOverSelfRank.lengthRank.rank = 2;

            GameOverFreeFlowerCnt = 1;
            // A new RpcGameOver provides the current values, so the analysis entries pair its
            // default current values with the GameRewards history and average fields.
            GameOver = new GameMessages.RpcGameOver();
            if (AnalysisHub == null) AnalysisHub = new GameMessages.AnalysisHub();
            AnalysisHub.accelerateSec = new GameMessages.AnalysisInfo(GameOver.accelerateSecCur, GameRewards.accelerateSecHis, GameRewards.accelerateSecAvg, 0);
            AnalysisHub.continueKill = new GameMessages.AnalysisInfo(GameOver.continueKillCur, GameRewards.continueKillHis, GameRewards.continueKillAvg, 1);
            AnalysisHub.maxLength = new GameMessages.AnalysisInfo(GameOver.maxLengthCur, GameRewards.maxLengthHis, GameRewards.maxLengthAvg, 2);
            AnalysisHub.smallKillBig = new GameMessages.AnalysisInfo(GameOver.smallKillBigCur, GameRewards.smallKillBigHis, GameRewards.smallKillBigAvg, 3);
            AnalysisHub.finalLength = new GameMessages.AnalysisInfo(GameOver.finalLengthCur, GameRewards.finalLengthHis, GameRewards.finalLengthAvg, 3);

            onSuccess();

            return;
        }
        // Team games use their own request and response types and fill TeamGameRewards rather than
        // GameRewards.
        if (playMode == GameMessages.GamePlayMode.TEAM)
        {
            GameHttpManager.Inst.Send<GameMessages.HttpResponseTeamGameRewards>(new GameMessages.HttpRequestTeamGameRewards(), (GameMessages.HttpResponseTeamGameRewards response) =>
            {
                TeamGameRewards = response;
                GameOverFreeFlowerCnt = 1;
                Debug.Log("OnTeamGameRewards");
            }, onSuccess, OnFailure);
        }
        else if (playMode == GameMessages.GamePlayMode.SINGLE)
        {
            // This callback reads the current and cup values from GameOver, so GameOver must
            // already hold the game-over message when the response arrives.
            GameHttpManager.Inst.Send<GameMessages.HttpResponseGameRewards>(new GameMessages.HttpRequestGameRewards(), (GameMessages.HttpResponseGameRewards response) =>
            {
                GameRewards = response;
                GameOverFreeFlowerCnt = 1;
                // AnalysisHub is created on first use, and all five of its entries are replaced on
                // each response.
                if (AnalysisHub == null) AnalysisHub = new GameMessages.AnalysisHub();
                AnalysisHub.accelerateSec = new GameMessages.AnalysisInfo(GameOver.accelerateSecCur, response.accelerateSecHis, response.accelerateSecAvg, GameOver.accelerateSecCup);
                AnalysisHub.continueKill = new GameMessages.AnalysisInfo(GameOver.continueKillCur, response.continueKillHis, response.continueKillAvg, GameOver.continueKillCup);
                AnalysisHub.maxLength = new GameMessages.AnalysisInfo(GameOver.maxLengthCur, response.maxLengthHis, response.maxLengthAvg, GameOver.maxLengthCup);
                AnalysisHub.smallKillBig = new GameMessages.AnalysisInfo(GameOver.smallKillBigCur, response.smallKillBigHis, response.smallKillBigAvg, GameOver.smallKillBigCup);
                AnalysisHub.finalLength = new GameMessages.AnalysisInfo(GameOver.finalLengthCur, response.finalLengthHis, response.finalLengthAvg, GameOver.finalLengthCup);
                Debug.Log("OnGameRewards");
            }, onSuccess, OnFailure);
        }
        else
        {
            // Any other mode, such as match, sends the single-mode request but only stores
            // GameRewards; the flower count and AnalysisHub stay as they were.
            GameHttpManager.Inst.Send<GameMessages.HttpResponseGameRewards>(new GameMessages.HttpRequestGameRewards(), (GameMessages.HttpResponseGameRewards response) =>
            {
                GameRewards = response;                
                Debug.Log("OnMatchGameRewards");
            }, onSuccess, OnFailure);
        }
    }

    public static bool[] NewFansNotificationState;

    /// <summary>
    /// With the default onlyFlower of true, only GameOverFreeFlowerCnt is zeroed. Passing false
    /// also drops the single, team and match game-over messages and both reward responses.
    /// AnalysisHub, SceneInitialize and the flags are left unchanged.
    /// </summary>
    public static void Reset(bool onlyFlower = true)
    {
        GameOverFreeFlowerCnt = 0;
        if (!onlyFlower)
        {
            GameOver = null;
            GameOverRanks = null;
            GameOverSelfRank = null;
            GameRewards = null;

            TeamGameOverRanks = null;
            TeamGameOverSummary = null;
            MatchGameOverSummary = null;
            TeamGameRewards = null;
        }

    }

    /// <summary>
    /// 开始进入对局的时间
    /// </summary>
    public static float StartEnterRoomTime;

    /// <summary>
    /// Team and match results; Reset(false) clears them together with the single-mode ones.
    /// </summary>
    public static GameMessages.RpcTeamGameOverRank TeamGameOverRanks;
    public static GameMessages.RpcTeamGameOverSummary TeamGameOverSummary;
    public static GameMessages.RpcMatchGameOverSummary MatchGameOverSummary;
    public static GameMessages.HttpResponseTeamGameRewards TeamGameRewards;
}
