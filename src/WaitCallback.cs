/*
 * Raises OnWaitComplete m_WaitTime seconds after StartWait, optionally starting at Start.
 */
using UnityEngine;
using UnityEngine.Events;

public class WaitCallback : MonoBehaviour
{
    public float m_WaitTime = 1;
    public bool m_AutoStart;
    public UnityEvent OnWaitComplete;

    public void StartWait()
    {
        // Cancelling first restarts the timer, so repeated calls fire once, after the last call;
        // the string must match the method name.
        CancelInvoke("OnComplete");
        Invoke("OnComplete", m_WaitTime );
    }

    void Start()
    {
        if (m_AutoStart)
            StartWait();
    }

    void OnComplete()
    {
        OnWaitComplete.Invoke();
    }
}
