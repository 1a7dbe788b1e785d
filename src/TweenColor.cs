/*
 * Tweens the Graphic's colour from m_From to m_To on each enable, with no delay, optionally
 * ping-ponging forever, and kills it on disable.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class TweenColor : MonoBehaviour
{
    public Color m_From = Color.white;
    public Color m_To = Color.white;
    public float m_Duration = 1;
    public bool m_Loop;
    public Ease m_Ease;

    private Tweener tween;

    void OnEnable()
    {
        Graphic g = GetComponent<Graphic>();
        g.color = m_From;

        // Blendable colour tweens change the colour by deltas, so they can combine with other
        // blendable colour tweens on the same Graphic.
        tween = g.DOBlendableColor(m_To, m_Duration).SetEase(m_Ease);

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
