/*
 * Fades this object's CanvasGroup to m_To when its UITweenElement shows it and back to m_From when
 * it hides it, optionally deactivating the object after the hide fade.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class UITweenAlpha : UITweener
{
	public float m_To = 1f;
	public float m_Duration = 0.2f;
	public bool m_ResetOnAwake = true;
	public bool m_DeActiveOnComplete = true;
	public float m_From;
	CanvasGroup m_Alpha;

	void Awake()
	{
		m_Alpha = gameObject.GetComponent<CanvasGroup>();
		// Starting at m_From lets the first show fade in.
		if (m_ResetOnAwake)
			m_Alpha.alpha = m_From;
	}

	public override void OnActiveUI(UITweenElement te)
	{
		// m_Alpha stays null until Awake runs, which for an object that starts inactive is its
		// first activation; calls before then are ignored.
		if (m_Alpha != null)
		{
			m_Alpha.DOKill();
			m_Alpha.DOFade(m_To, m_Duration);
		}
	}

	public override void OnDeActiveUI(UITweenElement te)
	{
		if (m_Alpha != null)
		{
			m_Alpha.DOKill();
			Tweener action = m_Alpha.DOFade(m_From, m_Duration);
			if (m_DeActiveOnComplete)
			{
				action.OnComplete(() =>
				{
					// Skipped if the element was made logically active again while the fade ran.
					if (!te.LogicallyActiveSelf)
						gameObject.SetActive(false);
				});
			}
		}
	}

	public override void CompleteUI(bool active)
	{
		if (m_Alpha != null)
		{
			m_Alpha.DOKill();
			m_Alpha.alpha = active ? m_To : m_From;
		}
	}

	public override float Duration(bool active)
	{
		return m_Duration;
	}

	void OnDestroy()
	{
		if (m_Alpha != null)
		{
			m_Alpha.DOKill();
		}
	}
}
