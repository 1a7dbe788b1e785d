using UnityEngine;

/// <summary>
/// Shows and hides its object through the UITweeners beside it: showing activates the object and
/// plays them after the delay, hiding plays them and leaves deactivation to them.
/// </summary>
public class UITweenElement : MonoBehaviour
{
    public enum TimeAnchor
    {
        Now,            // the delay counts from the call
        AfterDeActive,  // the delay counts from the end of the latest hiding tween
    }
    public TimeAnchor m_DelayAnchor = TimeAnchor.Now;
    public float m_DelayTime = 0f;

    UITweenManager m_Manager;
    // set from DeActiveUI until the next activation, while the object may still be fading out
    bool m_DeActivating = false;

    /// <summary>
    /// The state it is heading to; before any call it is the GameObject's own state.
    /// </summary>
    public bool LogicallyActiveSelf
    {
        get { return gameObject.activeSelf && !m_DeActivating; }
    }

    void OnEnable()
    {
        m_DeActivating = false;
    }

    public void SetActiveUI(UITweenManager manager, bool active)
    {
        if (active)
            ActiveUI(manager);
        else
            DeActiveUI(manager);
    }

    public void ActiveUI(UITweenManager manager)
    {
        m_Manager = manager;
        m_DeActivating = false;
        CancelInvoke("PlayActive");
        gameObject.SetActive(true);
        if (manager != null && manager.TweeningDisabled)
        {
            CompleteUI();
            return;
        }
        float delay = m_DelayTime;
        if (m_DelayAnchor == TimeAnchor.AfterDeActive && manager != null)
            delay += Mathf.Max(manager.DeActiveEndTime - Time.time, 0f);
        if (delay > 0f)
            Invoke("PlayActive", delay);
        else
            PlayActive();
    }

    void PlayActive()
    {
        UITweener[] tweeners = GetComponents<UITweener>();
        float duration = 0f;
        for (int i = 0; i < tweeners.Length; i++)
        {
            tweeners[i].OnActiveUI(this);
            duration = Mathf.Max(duration, tweeners[i].Duration(true));
        }
        if (m_Manager != null)
            m_Manager.OnTweenStarted(this, Time.time + duration, true);
    }

    public void DeActiveUI(UITweenManager manager)
    {
        CancelInvoke("PlayActive");
        if (!gameObject.activeSelf)
            return;
        m_DeActivating = true;
        UITweener[] tweeners = GetComponents<UITweener>();
        // With nothing to animate, or not in the hierarchy to run it, it snaps.
        if ((manager != null && manager.TweeningDisabled) || tweeners.Length == 0 || !gameObject.activeInHierarchy)
        {
            CompleteUI();
            return;
        }
        float duration = 0f;
        for (int i = 0; i < tweeners.Length; i++)
        {
            tweeners[i].OnDeActiveUI(this);
            duration = Mathf.Max(duration, tweeners[i].Duration(false));
        }
        if (manager != null)
            manager.OnTweenStarted(this, Time.time + duration, false);
    }

    /// <summary>
    /// Snaps to the logical state: tweeners to their end, and the object deactivated if hidden.
    /// </summary>
    public void CompleteUI()
    {
        CancelInvoke("PlayActive");
        bool active = LogicallyActiveSelf;
        UITweener[] tweeners = GetComponents<UITweener>();
        for (int i = 0; i < tweeners.Length; i++)
            tweeners[i].CompleteUI(active);
        if (!active)
            gameObject.SetActive(false);
    }
}
