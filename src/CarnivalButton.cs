/*
 * Keeps a carnival entry button disabled until carnival info has been refreshed, and shows an
 * attention effect while an event is running with plays left. Start subscribes CheckState to the
 * carnival-info change event before asking for the refresh, and OnDestroy removes that
 * subscription.
 */
using UnityEngine;
using DG.Tweening;

public class CarnivalButton : MonoBehaviour
{
    public GameObject m_Effect;
    private bool m_TipsShowed;

    void Start()
    {
        var btn = GetComponentInChildren<UnityEngine.UI.Button>();
        // The button stays disabled until the refresh callback below enables it.
        btn.interactable = false;
        m_Effect.SetActive(false);

        LocalPlayerDatabase.OnCarnivalInfoChanged += CheckState;
        LocalPlayerDatabase.RefreshCarnivalInfo(() => { btn.interactable = true; });
    }
    private void OnDestroy()
    {
        LocalPlayerDatabase.OnCarnivalInfoChanged -= CheckState;
    }

    void CheckState()
    {
        if (LocalPlayerDatabase.CarnivalInfo != null)
        {
            int now = UtcTimeStamp.Now;
            // The effect shows at most once per component. If the window closes or remainTimes
            // reaches 0, the effect is hidden, and because m_TipsShowed stays true it is not shown
            // again.
            if (LocalPlayerDatabase.CarnivalInfo.startTime <= now && now <= LocalPlayerDatabase.CarnivalInfo.endTime
                && LocalPlayerDatabase.CarnivalInfo.remainTimes > 0)
            {
                if (!m_TipsShowed)
                {
                    m_Effect.SetActive(true);
                    m_TipsShowed = true;
                }
            }
            else
            {
                if (m_Effect.activeSelf)
                {
                    m_Effect.SetActive(false);
                }
            }
        }
    }
}
