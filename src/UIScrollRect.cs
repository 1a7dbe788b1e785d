/*
 * A ScrollRect with optional previous and next buttons that step the content by whole items, plus
 * a deferred scroll-to-index. Item size is the content's length along the scroll axis divided by
 * the count of active children, so items are treated as equal in size. Each Update recounts active
 * children and shows a button only while the content can still move more than half an item that
 * way. It then applies any pending ScrollToItem request. Button moves snap to the nearest item
 * boundary and tween with DOTween.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIScrollRect : ScrollRect {

	public Button 	m_PreButton = null;
    public Button	m_NextButton = null;
	public float	m_ButtonScrollAmount = 1.0f;
	public float	m_ButtonScrollDuration = 0.2f;

	/// <summary>
	/// This holds the pending request; Update consumes it once and clears it. Several calls before
	/// that leave only the last.
	/// </summary>
	private ScrollToItemParam m_ScrollToItemParam;

	/// <summary>
	/// This is refreshed at the start of each Update. Until then it is 0, and ItemSize falls back
	/// to the whole content length.
	/// </summary>
	private int	 	m_ActiveChildCount;

	protected override void Awake ()
	{
		if (m_PreButton != null)
			m_PreButton.onClick.AddListener (OnPrelClicked);
		if (m_NextButton != null)
			m_NextButton.onClick.AddListener (OnNextClicked);

		base.Awake ();
	}
	
	void Update () 
	{
		m_ActiveChildCount = GetActiveChildCount ();
		bool valid = m_ActiveChildCount > 0;
		// For content 1000 wide with 10 active children, an item is 100 and the threshold is 50.
		float snapThreshold = 0.5f * ItemSize;
		if (horizontal)
        {
			if(m_PreButton!=null)
            {
                // Previous shows once the content has moved left past half an item. Next shows
                // while the content's far edge lies beyond the viewport by more than half an item.
                m_PreButton.gameObject.SetActive(valid && content.anchoredPosition.x < -snapThreshold);                
			}
			if(m_NextButton!=null)
            {
                m_NextButton.gameObject.SetActive(valid && content.anchoredPosition.x + content.rect.width > viewport.rect.width + snapThreshold);
			}
			if(m_ScrollToItemParam != null)
            {
				DoScrollToItem ();
				m_ScrollToItemParam = null;
			}
		}
		else
        {
			if(m_PreButton!=null)
            {
				// On the vertical axis, the content's y grows as it scrolls forward, so previous
				// needs y above the threshold.
				m_PreButton.gameObject.SetActive(valid && content.anchoredPosition.y > snapThreshold );
			}
			if(m_NextButton!=null)
            {
				m_NextButton.gameObject.SetActive(valid && -content.anchoredPosition.y + content.rect.height > viewport.rect.height + snapThreshold );
			}
			if(m_ScrollToItemParam != null)
            {
				DoScrollToItem ();
				m_ScrollToItemParam = null;
			}
		}
	}
	
	void OnPrelClicked()
    {
        float itemSize = ItemSize;
		if (horizontal)
        {
			// The target may pass the start by elasticity times an item and no further. With item
			// 100 and x at -230, the snap gives -200, plus 100 gives -100, which is below the
			// bound.
			float bound = itemSize * elasticity;
            float pos = SnapPostion(content.anchoredPosition.x, itemSize) + itemSize * m_ButtonScrollAmount;
			ShortcutExtensions46.DOAnchorPosX (content, Mathf.Min (pos, bound), m_ButtonScrollDuration);
		}
		else
        {
			float bound = - itemSize * elasticity;
			float pos = SnapPostion(content.anchoredPosition.y, itemSize) - itemSize * m_ButtonScrollAmount;
			ShortcutExtensions46.DOAnchorPosY (content, Mathf.Max (pos, bound), m_ButtonScrollDuration);
		}
	}
	
	void OnNextClicked()
    {
        float itemSize = ItemSize;
		if (horizontal)
        {


			// The lowest x is the content overhang plus an elastic margin. With content 1000,
			// viewport 400, item 100 and elasticity 0.1, the bound is -610. From x -560, the snap
			// gives -600, then -700 is clamped to -610.
			float bound = -content.rect.width + viewport.rect.width - itemSize * elasticity;
			float pos = SnapPostion( content.anchoredPosition.x, itemSize) - itemSize * m_ButtonScrollAmount;
			ShortcutExtensions46.DOAnchorPosX (content, Mathf.Max (pos, bound), m_ButtonScrollDuration);
		}
		else
        {
            float bound = content.rect.height - viewport.rect.height + itemSize * elasticity;
            float pos = SnapPostion(content.anchoredPosition.y, itemSize) + itemSize * m_ButtonScrollAmount;
            ShortcutExtensions46.DOAnchorPosY (content, Mathf.Min (pos, bound), m_ButtonScrollDuration);
		}
	}
	
	float SnapPostion(float pos, float unit)
    {
		// Rounds pos to the nearest multiple of unit, so a partly scrolled list moves relative to
		// a whole-item position.
		return Mathf.Round (pos / unit) * unit;
	}

	private float ItemSize
    {
		get 
		{
			return (horizontal ? content.rect.width : content.rect.height) / Mathf.Max(m_ActiveChildCount, 1);
		}
	}

	private int GetActiveChildCount()
    {
		int cnt = 0;
		for(int i=0;i<content.transform.childCount; ++i)
		{
			// activeSelf counts a child's own flag, regardless of its parents.
			cnt += content.transform.GetChild(i).gameObject.activeSelf ? 1 : 0;
		}
		return cnt;
	}

	private void DoScrollToItem()
    {
        float itemSize = ItemSize;
		// The tweened path allows the elastic margin past the far end, while the instant path
		// stops exactly at the end. In both, only the far end is clamped.
		if(m_ScrollToItemParam.tween)
        {
			if(horizontal)
            {
				float pos =  -itemSize* m_ScrollToItemParam.idx ;
				float bound = -content.rect.width + viewport.rect.width - itemSize * elasticity;
				ShortcutExtensions46.DOAnchorPosX (content, Mathf.Max (pos, bound), m_ButtonScrollDuration);
			}
			else
            {
				float pos = itemSize *  m_ScrollToItemParam.idx ;
				float bound = content.rect.height - viewport.rect.height + itemSize * elasticity;
				ShortcutExtensions46.DOAnchorPosY (content, Mathf.Min (pos, bound), m_ButtonScrollDuration);
			}
		}
		else
        {
			if(horizontal)
            {
				float pos =  -itemSize* m_ScrollToItemParam.idx ;
				float bound = -content.rect.width + viewport.rect.width;
				// With item 100, content 1000 and viewport 400, index 8 gives -800, which is
				// clamped to -600, so the last item sits at the viewport's end.
				content.anchoredPosition = new Vector2( Mathf.Max(pos, bound), content.anchoredPosition.y);
			}
			else
            {
				float pos = itemSize *  m_ScrollToItemParam.idx ;
				float bound = content.rect.height - viewport.rect.height;
				content.anchoredPosition = new Vector2( content.anchoredPosition.x, Mathf.Min(pos, bound));
			}
		}

	}

	/// <summary>
	/// The position is worked out in the next Update, after active children are recounted, so items
	/// activated after this call but before then are included.
	/// </summary>
	public void ScrollToItem(int idx, bool tween=false)
	{
		m_ScrollToItemParam = new ScrollToItemParam ();
		m_ScrollToItemParam.idx = idx;
		m_ScrollToItemParam.tween = tween;
	}

	private class ScrollToItemParam
    {
		public int idx;
		public bool tween;
	}
}
