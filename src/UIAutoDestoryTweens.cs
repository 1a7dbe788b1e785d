/*
 * The components are looked up once in Awake; on destroy, DOKill(false) stops tweens on them
 * without jumping to their end values, and components the object lacks are skipped.
 */
using UnityEngine;
using DG.Tweening;

//UIAutoDestoryTweens是在gameObject被destory的时候,干掉CanvasGroup、RectTransform和transform上的tweens.
public class UIAutoDestoryTweens : MonoBehaviour
{
    private RectTransform rectTransform;
    private CanvasGroup m_Alpha;
    private void Awake()
    {
        m_Alpha = GetComponent<CanvasGroup>();
        rectTransform = GetComponent<RectTransform>();
    }
    void OnDestroy()
    {
        //kill掉CanvasGroup上的tween, 组件可能不存在, 所以需要判断是否为null
        if (m_Alpha != null)
        {
            m_Alpha.DOKill(false);
        }
        if (rectTransform != null)
        {
            rectTransform.DOKill(false);
        }
        // Every GameObject has a transform, so this call needs no null check.
        transform.DOKill(false);
    }
}
