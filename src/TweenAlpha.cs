/*
 * Fades the CanvasGroup alpha from m_From to m_To with DOTween each time the component is enabled,
 * and kills the tween when disabled. With m_Loop the fade ping-pongs forever; with
 * m_DisableOnComplete the component disables itself once the fade ends.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(CanvasGroup))]
public class TweenAlpha : MonoBehaviour
{
    public float m_From;
    public float m_To = 1;
    public float m_Duration = 1;
    public float m_Delay;
    public bool m_Loop;
    public bool m_DisableOnComplete;
    public Ease m_Ease;

    private Tweener tween;

    void OnEnable()
    {
        CanvasGroup group = GetComponent<CanvasGroup>();
        // Setting the start alpha first makes every enable replay the fade from the beginning.
        group.alpha = m_From;

        tween = group.DOFade(m_To, m_Duration).SetEase(m_Ease).SetDelay(m_Delay);

        if (m_DisableOnComplete)
        {
            // The callback looks up the first TweenAlpha on the object; an infinite loop never
            // completes, so it does not run then.
            tween.OnComplete(delegate()
            {
                GetComponent<TweenAlpha>().enabled = false;
            });
        }

        if (m_Loop)
            tween.SetLoops(-1, LoopType.Yoyo);
    }

    void OnDisable()
    {
        // false stops the tween where it is rather than jumping to the end value.
        tween.Kill(false);
    }
}
