/*
 * Shows a remaining count with a delayed pulse. SetInfo stores and writes the number and schedules
 * OnAnimate after m_AnimateDelay. OnAnimate shows the count's parent when the number is non-zero,
 * or the reach-limit image when it is zero, then uses DOTween to scale the visible element to 2
 * and back to 1 over one second.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class InGameLeftRoundTdyItem : MonoBehaviour 
{
    public Text m_LeftRoundTdy;
    public Image m_ReachLimit;

    public float m_AnimateDelay;

    int m_LeftRoundTdyNum;
    bool m_Animated;
    public bool m_PlayOnce = true;

    void OnEnable()
    {
        // With m_PlayOnce off, every enable replays the pulse at once.
        if (!m_PlayOnce)
        {
            OnAnimate();
        }
        // After one pulse, re-enabling restores the count or limit visibility without relying on a
        // new animation.
        if (m_Animated)
        {
            m_LeftRoundTdy.transform.parent.gameObject.SetActive(m_LeftRoundTdyNum != 0);
            m_ReachLimit.gameObject.SetActive(m_LeftRoundTdyNum == 0);
        }
    }

    void OnDisable()
    {
        // A delayed OnAnimate still pending is dropped here and is not rescheduled on the next
        // enable.
        CancelInvoke();
    }

    public void SetInfo(int leftRoundTdy)
    {
        m_LeftRoundTdyNum = leftRoundTdy;
        m_LeftRoundTdy.text = leftRoundTdy.ToString();
        // Cancelling first keeps repeated SetInfo calls from stacking several pulses.
        CancelInvoke();
        Invoke("OnAnimate", m_AnimateDelay);
    }

    void OnAnimate()
    {
        Transform tran = m_LeftRoundTdy.transform;
        m_LeftRoundTdy.transform.parent.gameObject.SetActive(m_LeftRoundTdyNum != 0);
        m_ReachLimit.gameObject.SetActive(m_LeftRoundTdyNum == 0);
        if (m_LeftRoundTdyNum == 0)
        {
            tran = m_ReachLimit.transform;
        }

		Sequence seq = DOTween.Sequence();
		seq.Append(tran.DOScale(2, 0.5f)).Append(tran.DOScale(1, 0.5f));
		seq.Play();

        m_Animated = true;
    }
}
