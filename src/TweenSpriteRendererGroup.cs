/*
 * Animates the alpha of the sibling SpriteRendererGroup from m_From to m_To over m_Duration
 * seconds of scaled game time. Play records a start time; LateUpdate then sets the alpha each
 * frame and raises m_OnEnd once when the time runs out.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(SpriteRendererGroup))]
public class TweenSpriteRendererGroup : MonoBehaviour
{
    public float m_From = 0;
    public float m_To = 1;
    public float m_Duration = 1;

    public bool m_PlayOnStart;

    public UnityEvent m_OnEnd;

    private SpriteRendererGroup m_Group;
    private float m_StartTime;
    private bool m_Playing;
    void Start()
    {
        m_Group = GetComponent<SpriteRendererGroup>();

        if (m_PlayOnStart)
            Play();
    }

    void LateUpdate()
    {
        if (m_Playing == true)
        {
            var elapsedTime = Time.time - m_StartTime;
            // m_OnEnd fires on the first frame past the duration, and alpha is still set below on
            // that frame.
            if (elapsedTime > m_Duration)
            {
                m_OnEnd.Invoke();
                m_Playing = false;
            }

            // A zero duration jumps straight to the end value; e.g. 2 seconds with 1 elapsed gives
            // 0.5, halfway. Mathf.Lerp clamps progress above 1, so the last frame sets exactly
            // m_To.
            var progress = m_Duration > 0 ? elapsedTime / m_Duration : 1f;
            var alpha = Mathf.Lerp(m_From, m_To, progress);
            m_Group.m_Alpha = alpha;
        }
    }

    public void Play()
    {
        m_StartTime = Time.time;
        m_Playing = true;
    }
}
