/*
 * Popup text dialog placed next to a target RectTransform. Show stores the target, offset and
 * flip, activates the object at alpha 0 and starts UpdateAnchor. UpdateAnchor positions the
 * m_Anchor marker, waits a frame, places m_Frame above or below the marker and then reveals the
 * dialog. While a target is set, Update repeats the placement every frame so the dialog follows
 * the target.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(CanvasGroup))]
public class UITipsDialog : UILobbyElement
{
	public RectTransform m_Frame;
	public RectTransform m_Anchor;
	public UnityEngine.UI.Text m_Text;
	public float m_FrameOffset;

	RectTransform rectTransform;
	RectTransform m_AnchorTarget;
	Vector2 m_Offset;
	bool m_Flip;

	IEnumerator UpdateAnchor(string msg)
	{
		// "<br>" markers in msg become line breaks.
		m_Text.text = msg.Replace("<br>", "\n");

		float sign = m_Flip ? -1 : 1;
		// A y-scale of -1 mirrors the anchor marker when the frame goes below the target.
		m_Anchor.transform.localScale = new Vector3(1, sign, 1);
		
		if (m_AnchorTarget == null)
		{
			m_Anchor.anchoredPosition = m_Offset;
		}
		else
		{
			// Parenting without keeping world position makes the anchoredPosition target-relative,
			// shifted by half the target's height (up, or down when flipped). Reparenting back
			// with world position kept carries that point into this dialog's space.
			m_Anchor.transform.SetParent(m_AnchorTarget.transform, false);
			m_Anchor.anchoredPosition = new Vector2(m_Offset.x, m_Offset.y + sign * 0.5f * m_AnchorTarget.rect.height);
			m_Anchor.transform.SetParent(transform, true);
		}

		yield return null;

		// clamp dialog anchor within rectTransform
		float minX = (-rectTransform.rect.width + m_Frame.rect.width) * 0.5f;
		float maxX = (rectTransform.rect.width - m_Frame.rect.width) * 0.5f;
		// The frame's pivot x is 0.5, so its centre can move half the leftover width each way: a
		// dialog 800 wide with a frame 300 wide clamps x to -250..250.
		float x = Mathf.Clamp(m_Anchor.anchoredPosition.x, minX, maxX);
		if (m_Flip)
		{
			m_Frame.pivot = new Vector2(0.5f, 1f);
			// When flipped, the frame's top edge sits m_FrameOffset below the marker; otherwise
			// its bottom edge sits m_FrameOffset above the marker's top.
			m_Frame.anchoredPosition = new Vector2(x, m_Anchor.offsetMin.y - m_Anchor.rect.height - m_FrameOffset);
		}
		else
		{
			m_Frame.pivot = new Vector2(0.5f, 0f);
			m_Frame.anchoredPosition = new Vector2(x, m_Anchor.offsetMax.y + m_FrameOffset);
		}

		var uiTween = GetComponent<UITweenElement>();
		if (uiTween != null)
		{
			// With a tween element, the reveal is left to its DeActiveUI and ActiveUI calls, made
			// in that order; without one, the alpha of 0 set in Show is lifted directly.
			uiTween.DeActiveUI(Lobby.TweenManager);
			uiTween.ActiveUI(Lobby.TweenManager);
		}
		else
		{
			// we gameObject is initiall deactived, UITweenAlpha Awake() is delayed.
			GetComponent<CanvasGroup>().alpha = 1f;
		}
	}

	void Update()
	{
		// Same placement as UpdateAnchor, without the text or reveal, so the frame tracks a moving
		// target; with no target, the position set once in UpdateAnchor stays.
		if (m_AnchorTarget != null)
		{
			float sign = m_Flip ? -1 : 1;
			m_Anchor.transform.localScale = new Vector3(1, sign, 1);

			m_Anchor.transform.SetParent(m_AnchorTarget.transform, false);
			m_Anchor.anchoredPosition = new Vector2(m_Offset.x, m_Offset.y + sign * 0.5f * m_AnchorTarget.rect.height);
			m_Anchor.transform.SetParent(transform, true);

			// clamp dialog anchor within rectTransform
			float minX = (-rectTransform.rect.width + m_Frame.rect.width) * 0.5f;
			float maxX = (rectTransform.rect.width - m_Frame.rect.width) * 0.5f;
			float x = Mathf.Clamp(m_Anchor.anchoredPosition.x, minX, maxX);
			if (m_Flip)
			{
				m_Frame.pivot = new Vector2(0.5f, 1f);
				m_Frame.anchoredPosition = new Vector2(x, m_Anchor.offsetMin.y - m_Anchor.rect.height - m_FrameOffset);
			}
			else
			{
				m_Frame.pivot = new Vector2(0.5f, 0f);
				m_Frame.anchoredPosition = new Vector2(x, m_Anchor.offsetMax.y + m_FrameOffset);
			}
		}
	}

	public void Show(string msg, Vector2 offset, RectTransform anchorTarget, bool flip)
	{
		// Kept invisible until UpdateAnchor has placed the frame.
		GetComponent<CanvasGroup>().alpha = 0;

		rectTransform = GetComponent<RectTransform>();
		m_AnchorTarget = anchorTarget;
		m_Offset = offset;
		m_Flip = flip;

		gameObject.SetActive(true);
		//display delayed in case target button may not updated until next frame
		StartCoroutine(UpdateAnchor(msg));
	}

	public void Hide()
	{
		// With a tween element, hiding is left to its DeActiveUI; otherwise the object is
		// deactivated at once.
		var uiTween = GetComponent<UITweenElement>();
		if (uiTween != null)
		{
			uiTween.DeActiveUI(Lobby.TweenManager);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
