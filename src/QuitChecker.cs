/*
 * Turns the Escape key, which Unity also raises for the Android back button, into a double-press
 * exit: the first press shows a quit tip, and a second press within m_TimeInterval seconds asks
 * AndroidSDKAdapter to exit. The adapter's OnExitEvent, subscribed in Awake and removed in
 * OnDestroy, runs QuitGame, which reports the current scene and quits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class QuitChecker : MonoBehaviour
{
    float m_LastEscapeTime;
    int m_Counter = 0;

    public float m_TimeInterval = 1;
    public int m_QuitCount = 2;

    private void Awake()
    {
        AndroidSDKAdapter.OnExitEvent += QuitGame;
    }

    private void OnDestroy()
    {
        AndroidSDKAdapter.OnExitEvent -= QuitGame;
    }

    void Update ()
    {
	    // With m_TimeInterval 1, a press at 10.0 and then at 10.8 exits; a press at 11.2 comes
	    // after this reset, so it counts as a new first press.
	    if(m_Counter > 0 && Time.time - m_LastEscapeTime > m_TimeInterval)
        {
            m_Counter = 0;
        }

        if(Input.GetKeyDown(KeyCode.Escape))
        {
            m_Counter++;

            if (m_Counter == 1)
            {
                UILobby.Current.ShowTips(Localization.TipsQuit);

                m_LastEscapeTime = Time.time;
            }
            else if (m_Counter > 1)
            {
                AndroidSDKAdapter.Instance.Exit();
            }
            
        }
	}

    private void ReportQuit()
    {
        Scene scene = SceneManager.GetActiveScene();
        // Only the Lobby and MultiPlayer scenes send a quit event; any other scene quits without
        // one.
        if (scene.name.Equals("Lobby"))
        {
            LocalPlayerDatabase.ReportEvent(GameMessages.Event.QUIT_GAME, 3.ToString());
        }
        else if (scene.name.Equals("MultiPlayer"))
        {
            LocalPlayerDatabase.ReportEvent(GameMessages.Event.QUIT_GAME, 4.ToString());
        }
    }

    private void QuitGame()
    {
        Debug.Log("QuitGame");
        m_Counter = 0;

        ReportQuit();

        Application.Quit();
    }
}
