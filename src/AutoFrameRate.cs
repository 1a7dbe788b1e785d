/*
 * Drops Application.targetFrameRate to m_IdleFrameRate after no key or button has been held for
 * more than m_TimeThreshold seconds of real time, and restores m_TargetFrameRate as soon as input
 * returns.
 */
using UnityEngine;

public class AutoFrameRate : MonoBehaviour
{
    public int m_TargetFrameRate = 60;
    public int m_IdleFrameRate = 30;
    public float m_TimeThreshold = 1.0f;
    private bool m_IsIdle;
    private float m_LastOpTime;

    void Start()
    {
        Application.targetFrameRate = m_TargetFrameRate;
        m_IsIdle = false;
        m_LastOpTime = Time.realtimeSinceStartup;
    }
	
	void Update ()
    {
	    if(Input.anyKey)
        {
            m_IsIdle = false;
            m_LastOpTime = Time.realtimeSinceStartup;
        }
        else if (Time.realtimeSinceStartup-m_LastOpTime > m_TimeThreshold)
        {
            m_IsIdle = true;
        }
        Application.targetFrameRate = m_IsIdle ? m_IdleFrameRate : m_TargetFrameRate;
    }
}
