/*
 * Tweens the RectTransform's anchored position from m_From to m_To on each enable, optionally
 * ping-ponging forever, and kills the tween on disable.
 */
using UnityEngine;
using DG.Tweening;

public class TweenAnchorPosition : MonoBehaviour
{
    public Vector2 m_From;
    public Vector2 m_To;
    public float m_Duration = 1;
    public float m_Delay;
    public Ease m_Ease;
    public bool m_Loop;

    private Tweener tween;

    void OnEnable()
    {
        RectTransform t = GetComponent<RectTransform>();
        // Resetting to m_From first makes each enable replay the move from its start point.
        t.anchoredPosition = m_From;

        tween = t.DOAnchorPos(m_To, m_Duration).SetEase(m_Ease).SetDelay(m_Delay);

        if (m_Loop)
        {
            tween.SetLoops(-1, LoopType.Yoyo);
        }
    }

    void OnDisable()
    {
        tween.Kill(false);
    }
}
