/*
 * Controls the lobby match button. The button stays disabled until RefreshMatchInfo calls back,
 * and then CheckState runs every half second, comparing UtcTimeStamp.Now with MatchInfo.openHour
 * and closeHour. Inside that window it shows the effect, and the red point once; outside it, a
 * countdown appears only if the opening is less than 12 hours away.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchButton : MonoBehaviour
{
    public GameObject m_Effect;
    public GameObject m_RedPoint;
    public UITimeText m_CountDown;
    /// <summary>
    /// Makes the red point appear only the first time the window is seen during this component's
    /// lifetime, even after a click has hidden it.
    /// </summary>
    bool m_TipsShowed;

    void Start()
    {
        // The button is kept in a local so the refresh callback can re-enable it.
        Button btn = GetComponentInChildren<Button>();
        btn.interactable = false;
        m_RedPoint.SetActive(false);
        m_Effect.SetActive(false);
        m_CountDown.gameObject.SetActive(false);
        GetComponentInChildren<Button>().onClick.AddListener(OnClicked);
        LocalPlayerDatabase.RefreshMatchInfo(() =>
        {
            InvokeCheckState();
            btn.interactable = true;
        });
    }

    void OnClicked()
    {
        m_RedPoint.SetActive(false);
    }

    void InvokeCheckState()
    {
        InvokeRepeating("CheckState", 0.5f, 0.5f);
    }

    void CheckState()
    {
        int now = UtcTimeStamp.Now;
        // Both ends of the window are inclusive.
        if (LocalPlayerDatabase.MatchInfo.openHour <= now && now <= LocalPlayerDatabase.MatchInfo.closeHour)
        {
            // Each activeSelf check avoids calling SetActive when the state is already right.
            if (m_CountDown.gameObject.activeSelf)
            {
                m_CountDown.gameObject.SetActive(false);
            }
            if (!m_TipsShowed)
            {
                m_RedPoint.SetActive(true);
                m_TipsShowed = true;
            }
            if (!m_Effect.activeSelf)
            {
                m_Effect.SetActive(true);
            }
        }
        else
        {
            int secs = LocalPlayerDatabase.MatchInfo.openHour - now;
            // 12 * 3600 is 43200 seconds; an opening 7200 seconds away shows the countdown, while
            // one 50000 seconds away or already passed hides it.
            if (0 < secs && secs < 12 * 3600)
            {
                m_CountDown.SetTime(secs);
                if (!m_CountDown.gameObject.activeSelf)
                {
                    m_CountDown.gameObject.SetActive(true);
                }
            }
            else if (m_CountDown.gameObject.activeSelf)
            {
                m_CountDown.gameObject.SetActive(false);
            }
            if (m_RedPoint.activeSelf)
            {
                m_RedPoint.SetActive(false);
            }
            if (m_Effect.activeSelf)
            {
                m_Effect.SetActive(false);
            }
        }
    }
}
