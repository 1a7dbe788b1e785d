/*
 * Shows a signal icon picked from the reported delay, using the carrier-data or Wi-Fi sprite set
 * chosen from the reachability read at start or on reconnect. After two seconds a wait indicator
 * appears whenever the delay is outside the best band. Both are hidden when there is no
 * multiplayer scene or the game is over.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameNetworkStatus: GameNetBehaviour {
    public Image m_NetworkImg;
    public int[] m_Threshold;
    public Sprite[] m_NetworkStatesWifi, m_NetworkStatesGPS;
    public GameObject m_Wait;
    public Image m_WaitImage;

    private NetworkReachability m_InternetReachability;
    private float m_StartTime;

	// Use this for initialization
	void Start () {
        m_NetworkImg.enabled = false;
        m_InternetReachability = Application.internetReachability;
        m_StartTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
        if (InGameSceneMP.Inst == null || InGameSceneMP.Inst.IsGameOver)
        {
            m_NetworkImg.enabled = false;
            if (m_Wait != null) {
                m_Wait.SetActive(false);
            }

            return;
        }
        m_NetworkImg.enabled = true;

		int state = 0;
		int delay = InGameReport.Inst.Delay;
		// state is the index of the first threshold above the delay, or m_Threshold.Length if
		// there is none. With thresholds {100, 300}, a delay of 150 gives 1 and a delay of 400
		// gives 2, so each sprite array needs Length+1 entries.
		for (state = 0; state < m_Threshold.Length; state++) {
			if (delay < m_Threshold[state]) {
				break;
			}
		}
        if (m_InternetReachability == NetworkReachability.ReachableViaCarrierDataNetwork) {
            m_NetworkImg.sprite = m_NetworkStatesGPS [state];
        } else 
        {
            m_NetworkImg.sprite = m_NetworkStatesWifi[state];
        }

        if (m_Wait != null) {
            bool showWait = (state > 0 && (Time.time - m_StartTime) > 2.0f);
            m_Wait.SetActive(showWait);
            if (m_WaitImage != null) {
                m_WaitImage.sprite = m_NetworkImg.sprite;
            }
        }
    }

    public override void OnReConnected()
    {
        m_InternetReachability = Application.internetReachability;
    }
}
