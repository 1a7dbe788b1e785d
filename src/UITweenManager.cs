using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tweening switch of a UI tree. While disabled (pushes are counted, so scopes nest), elements
/// snap to their end state instead of animating.
/// </summary>
public class UITweenManager : MonoBehaviour
{
    int m_DisableCount = 0;
    // End time of the latest hiding tween; TimeAnchor.AfterDeActive delays count from here.
    float m_DeActiveEndTime = 0f;
    // Elements that tweened since the last complete-all.
    List<UITweenElement> m_Elements = new List<UITweenElement>();

    public bool TweeningDisabled { get { return m_DisableCount > 0; } }
    public float DeActiveEndTime { get { return m_DeActiveEndTime; } }

    /// <summary>
    /// completeRunning also snaps the tweens already running to their end state.
    /// </summary>
    public void PushDisableTweening(bool completeRunning = false)
    {
        m_DisableCount++;
        if (completeRunning)
        {
            UITweenElement[] elements = m_Elements.ToArray();
            m_Elements.Clear();
            for (int i = 0; i < elements.Length; i++)
            {
                if (elements[i] != null)
                    elements[i].CompleteUI();
            }
        }
    }

    public void PopDisableTweening()
    {
        if (m_DisableCount > 0)
            m_DisableCount--;
    }

    public void OnTweenStarted(UITweenElement element, float endTime, bool active)
    {
        if (!m_Elements.Contains(element))
            m_Elements.Add(element);
        if (!active)
            m_DeActiveEndTime = Mathf.Max(m_DeActiveEndTime, endTime);
    }
}
