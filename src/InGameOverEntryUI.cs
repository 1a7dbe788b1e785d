/*
 * Tags a game-over page with the play mode it serves and exposes an event that OnEntry fires. When
 * m_EnableHeatbeat is set, it also sends a heartbeat every 30 seconds while enabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class InGameOverEntryUI : MonoBehaviour
{
	public GameMessages.GamePlayMode m_PlayMode;
	public UnityEvent m_Entry;
    public bool m_EnableHeatbeat;

	public GameMessages.GamePlayMode GamePlayMode
	{
		get { return m_PlayMode; }
	}

	public void OnEntry()
	{
		if (m_Entry != null)
		{
			m_Entry.Invoke();
		}
	}

    void OnEnable()
    {
        Debug.Log("InGameOverEntryUI " + gameObject.name);
        if (m_EnableHeatbeat)
        {
            // The first call comes 30 s after enabling and then every 30 s; OnDisable cancels it,
            // so each enable starts a fresh schedule.
            InvokeRepeating("TimerHeartbeat", 30, 30);
        }
    }

    void OnDisable()
    {
        CancelInvoke();
    }

    void TimerHeartbeat()
    {
        LocalPlayerDatabase.HeartBeat(null, null);
    }
}
