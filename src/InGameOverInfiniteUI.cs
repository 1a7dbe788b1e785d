/*
 * Shows the infinite-mode game-over screen. On start it reads the player's result and shows the
 * score through UINumberEffect, the kills and the stored best. A new best is saved in PlayerPrefs
 * and its marker appears after 0.5 s. The kill, score and elapsed time are reported over HTTP
 * without waiting for a reply, and the local single-player server is stopped after 2 s. Share
 * fills a preview with the shown score and pops it up; Again starts a new infinite game.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameOverInfiniteUI : MonoBehaviour
{
    public Text m_ScoreText;
    public Text m_TotalKillCount;
    public Text m_HistoryScoreText;
    public GameObject m_Best;
    public UIPopup m_PreviewUI;

    private int m_Score;

    void Start()
    {
        GameMessages.SlitherPlayerInfo info;
        info = InGameScene.Inst.PlayerInfo;
        // Without player info, nothing is shown, reported or stopped.
        if (info != null)
        {
            int bestScore = PlayerPrefs.GetInt("InfiniteMode_HistroyScore", 0);
            int score = (int)info.score;
            m_Score = score;
            m_HistoryScoreText.text = bestScore.ToString();
            m_ScoreText.GetComponent<UINumberEffect>().SetNum(score);
            if (m_TotalKillCount != null)
            {
                m_TotalKillCount.text = info.totalKillCount.ToString();
            }

            // Compares the raw score but saves the truncated one, so 100.7 against a best of 100
            // counts as new and saves 100. A tie keeps the marker hidden.
            if (bestScore < info.score)
            {
                bestScore = score;
                PlayerPrefs.SetInt("InfiniteMode_HistroyScore", bestScore);
                Invoke("ShowBest", 0.5f);
            }
            else
            {
                m_Best.SetActive(false);
            }

            GameMessages.HttpRequestReportInfiniteMode request = new GameMessages.HttpRequestReportInfiniteMode();
            request.kill    = info.totalKillCount;
            request.score   = score;
            request.time    = InGameSceneSP.Inst.TimeElapsed;
            // With no callbacks the response is ignored.
            GameHttpManager.Inst.SendNoWait<GameMessages.HttpResponseBase>(request, null, null);
            Debug.LogFormat("InGameOverInfinite:time={0}, score={1}, kill={2}", request.time, request.score, request.kill);

            Invoke("StopScene", 2.0f);
        }
    }

    void StopScene()
    {
        // The server is stopped only if the single-player scene still exists when the 2 s timer
        // fires.
        if (InGameSceneSP.Inst != null)
        {
            LocalServerSP.Stop();
        }
    }

    void ShowBest()
    {
        m_Best.SetActive(true);
    }

    void OnEnable()
    {
        UILobby.Current.m_Dimmer.GetComponent<Button>().enabled = false;
    }

    void OnDisable()
    {
        UILobby.Current.m_Dimmer.GetComponent<Button>().enabled = true;
    }

    public void OnAgainClicked()
    {
        EnterMainGame.Inst.StartInfinite(GameRuntimeMP.PlayerName);
    }

    public void OnShare()
    {
        if (CameraSnapshotManager.Inst != null)
        {
            SharePreviewInfo previewInfo = CameraSnapshotManager.Inst.gameObject.GetComponentInChildren<SharePreviewInfo>(true);
            if (previewInfo != null)
            {
                previewInfo.SetPreviewInfo(LocalPlayerDatabase.LoginInfo.roleID, LocalPlayerDatabase.PlayerInfo.publicInfo, SharePreviewInfo.ShareType.Infinite);
                previewInfo.SetInfiniteScore(m_Score);
                // The popup opens only when both the snapshot manager and its preview component,
                // including an inactive one, are found.
                UILobby.Current.Popup(m_PreviewUI);
            }
        }
    }
}
