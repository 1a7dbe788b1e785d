/*
 * Scales the transform from m_From to m_To on each enable after m_Delay, optionally ping-ponging
 * forever, and kills the tween on disable.
 */
using UnityEngine;
using DG.Tweening;

public class TweenScale : MonoBehaviour
{
    public Vector3 m_From = Vector3.zero;
    public Vector3 m_To = Vector3.one;
    public float m_Duration = 1;
    public float m_Delay;
    public bool m_Loop;
    public Ease m_Ease;

    private Tweener tween;

    void OnEnable()
    {
        // Starting from m_From, zero by default, means each enable replays the grow from nothing.
        transform.localScale = m_From;

        tween = transform.DOScale(m_To, m_Duration).SetEase(m_Ease).SetDelay(m_Delay);

        if (m_Loop)
            tween.SetLoops(-1, LoopType.Yoyo);
    }

    void OnDisable()
    {
        tween.Kill(false);
    }
}
