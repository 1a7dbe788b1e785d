/*
 * Intercepts application quit while a lobby UI exists: the quit is cancelled and a yes/no box asks
 * the player. Confirming runs PrepareQuit, which sets m_Quiting so that the repeated
 * OnApplicationQuit passes through; with no lobby UI the quit proceeds at once. ExitGame reports
 * the session's online seconds and grade to the server.
 */
using UnityEngine;

public class QuitListener : MonoBehaviour
{
    bool m_Quiting;
    void OnApplicationQuit()
    {
        if (m_Quiting)
            return;

        if (UILobby.Current != null)
        {
            Application.CancelQuit();

            UILobby.Current.ShowMessageBoxYesNo(Localization.MsgBoxQuitMessage,
                                                Localization.MsgBoxQuit, Localization.MsgBoxConsidering,
                                                Localization.MsgBoxTitle, PrepareQuit);
        }
    }

    void DoQuit()
    {
        Application.Quit();
    }

    void PrepareQuit()
    {
        m_Quiting = true;

        Application.Quit();
    }

    void ExitGame(Delegates.VoidCallback onComplete = null)
    {
        // With no player info nothing is sent, and onComplete, if given, runs at once.
        if(LocalPlayerDatabase.PlayerInfo == null)
        {
            if (onComplete != null)
            {
                onComplete();
            }
            return;
        }

        GameMessages.HttpUploadExitGame msg = new GameMessages.HttpUploadExitGame();

        msg.openID = QQgameToDll.m_Openid;
        msg.openKey = QQgameToDll.m_Openkey;
        // Time.time counts seconds since the app started; here it is truncated to whole seconds.
        msg.onlineTimsSec = (int)Time.time;

        // 0520记录段位, 为了控制游戏奖励.
        msg.grade = LocalPlayerDatabase.PlayerInfo.publicInfo.grade;

        GameHttpManager.Inst.SendNoWait<GameMessages.HttpResponseBase>(msg, null, onComplete);

        MonoCrashLogger.AddOnLineTime((int)Time.time);
    }
}
