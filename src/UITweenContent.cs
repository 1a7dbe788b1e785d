/*
 * Fades the active children of m_Content in and out in a stagger, with one delay step per row
 * (PerRow) or per child (PerItem). Start records a start time and gathers the children's
 * CanvasGroups. Show and hide requests that arrive before m_InitialDelay seconds have passed are
 * queued and replayed by Update. UpdateColumn sets the column count; in PerRow mode it counts the
 * laid-out children that share the first child's row.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class UITweenContent : UITweener
{
	public enum Mode
	{
		PerRow,
		PerItem,
	}
	public Mode m_Mode;
	public float m_To = 1f;
	public float m_From = 0f;
	public float m_DurationForward = 0.5f;
	public float m_IntervalForward = 0.1f;
	public float m_DurationBackward = 0.5f;
	public float m_IntervalBackward = 0.1f;
	public float m_InitialDelay = 0.1f;
	public Transform m_Content;
	public bool m_DeActiveOnComplete = true;

	/// <summary>
	/// Fixed once found; OnContentObjChanged does not reset it.
	/// </summary>
	int m_ColumnCount = 1;
	bool m_ColumnUpdated = false;
	UITweenElement m_TweenElement = null;
	List<CanvasGroup> m_Alphas = new List<CanvasGroup>();
	Queue<Delegates.VoidCallback> m_DelayCallbacks = new Queue<Delegates.VoidCallback>();
	float m_StartTime;

	void Start()
	{
		m_StartTime = Time.time;
		OnContentObjChanged(false);
	}

	void Update()
	{
		if (IsAfterInitialDelay())
		{
			while (m_DelayCallbacks.Count > 0)
			{
				Delegates.VoidCallback action = m_DelayCallbacks.Dequeue();
				action();
			}
		}
	}

	bool IsAfterInitialDelay()
	{
		return Time.time - m_StartTime > m_InitialDelay;
	}

	void DoActiveUI()
	{
		UpdateColumn();

		for (int i = 0; i < m_Alphas.Count; i++)
		{
			m_Alphas[i].DOKill();
			// Children in the same row share a delay: with 3 columns and an interval of 0.1,
			// children 0-2 start at once and children 3-5 after 0.1 s.
			m_Alphas[i].DOFade(m_To, m_DurationForward).SetDelay(m_IntervalForward * (i / m_ColumnCount));
		}
	}

	void DoDeActiveUI()
	{
		UpdateColumn();

		Tween lastTween = null;
		for (int i = 0; i < m_Alphas.Count; i++)
		{
			// Reversed so the last row fades out first. Child 0 gets the largest delay and, with
			// equal durations, finishes last, which is why its tween carries the deactivation
			// callback.
			int reverseIndex = m_Alphas.Count - 1 - i;
			m_Alphas[i].DOKill();
			var aTween = m_Alphas[i].DOFade(m_From, m_DurationBackward).SetDelay(m_IntervalBackward * (reverseIndex / m_ColumnCount));

			if (i == 0)
			{
				lastTween = aTween;
			}
		}

		if (lastTween != null && m_DeActiveOnComplete)
		{
			lastTween.OnComplete(() =>
			{
				if (!m_TweenElement.LogicallyActiveSelf)
					gameObject.SetActive(false);
			});
		}
	}

	public void OnContentObjChanged(bool complete)
	{
		m_Alphas.Clear();
		// Only active children are gathered. Each one's alpha is set to m_From immediately, and
		// UIAutoDestoryTweens is added even to children without a CanvasGroup.
		foreach (Transform go in m_Content)
		{
			if (!go.gameObject.activeSelf)
				continue;
			var cg = go.GetComponent<CanvasGroup>();
			if (cg != null)
			{
				cg.alpha = m_From;
				m_Alphas.Add(cg);
			}
			if (go.GetComponent<UIAutoDestoryTweens>() == null)
			{
				go.gameObject.AddComponent<UIAutoDestoryTweens>();
			}
		}
		if (complete)
		{
			CompleteUI(true);
		}
	}

	public override void OnActiveUI(UITweenElement te)
	{
		m_TweenElement = te;
		if (IsAfterInitialDelay())
		{
			DoActiveUI();
		}
		else
		{
			m_DelayCallbacks.Enqueue(DoActiveUI);
		}
	}

	public override void OnDeActiveUI(UITweenElement te)
	{
		m_TweenElement = te;
		if (IsAfterInitialDelay())
		{
			DoDeActiveUI();
		}
		else
		{
			m_DelayCallbacks.Enqueue(DoDeActiveUI);
		}
	}

	public override void CompleteUI(bool active)
	{
		for (int i = 0; i < m_Alphas.Count; i++)
		{
			m_Alphas[i].DOKill();
			m_Alphas[i].alpha = active ? m_To : m_From;
		}
	}

	public override float Duration(bool active)
	{
		// Rows minus one intervals, plus one fade: 6 children in 3 columns give (2-1)*0.1+0.5 =
		// 0.6 s forward.
		if (active)
			return (m_Alphas.Count / m_ColumnCount - 1) * m_IntervalForward + m_DurationForward;
		else
			return (m_Alphas.Count / m_ColumnCount - 1) * m_IntervalBackward + m_DurationBackward;
	}

	void UpdateColumn()
	{
		if (m_Mode == Mode.PerRow)
		{
			if (!m_ColumnUpdated)
			{
				int validIdx = 0;
				float ypos = 0f;
				foreach (Transform go in m_Content)
				{
					if (!go.gameObject.activeSelf)
						continue;
					var rt = go.GetComponent<RectTransform>();
					// Zero-height children are left out of the count.
					if (rt.rect.height == 0f)
						continue;
					if (validIdx == 0)
					{
						// first valid child
						ypos = rt.anchoredPosition.y;
					}
					else
					{
						// from second valid child
						// if position differs, it's children of 2nd column
						float dy = Mathf.Abs(rt.anchoredPosition.y - ypos);
						// A child more than half its height away from the first row starts row
						// two, and the number of children seen so far becomes the column count.
						// For y values 0, 0, -50 with height 50, the third child gives dy 50 > 25,
						// so there are 2 columns. If every child shares one row, the count stays 1
						// and the check runs again next time.
						if (dy > rt.rect.height * 0.5f)
						{
							m_ColumnCount = validIdx;
							m_ColumnUpdated = true;
							break;
						}
					}
					validIdx++;
				}
			}
		}
		else
		{
			if (!m_ColumnUpdated)
			{
				m_ColumnCount = 1;
				m_ColumnUpdated = true;
			}
		}
	}
}
