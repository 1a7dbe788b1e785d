/*
 * Rotates the transform from m_From towards m_To Euler angles on each enable, repeating forever,
 * and kills the rotation on disable.
 */
using UnityEngine;
using DG.Tweening;

public class TweenRotation : MonoBehaviour
{
    public Vector3 m_From;
    public Vector3 m_To;
    public float m_Duration = 1;
    public Ease m_Ease;

    private Tweener tween;

    void OnEnable()
    {
        transform.rotation = Quaternion.Euler(m_From);

        // FastBeyond360 lets angles above 360 spin fully; -1 loops restart each cycle from the
        // start.
        tween = transform.DORotate(m_To, m_Duration, RotateMode.FastBeyond360).SetLoops(-1).SetEase(m_Ease);
    }

    void OnDisable()
    {
        tween.Kill(false);
    }
}
