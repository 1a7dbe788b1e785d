/*
 * Tracks a 1-based page index and a page total for previous and next buttons. It rewrites a label
 * and raises OnPageChanged on every change. SetPageNum sets both values from outside, while the
 * buttons step the index within 1..total.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPageSelector : MonoBehaviour {
	
	public Button m_PreButton;
	public Button m_NextButton;
	
	public Text m_CurPageText;
	public string m_PageFormat = "{0}/{1}";

	public bool m_HideButtonWhenPossible;
	
	public UnityEngine.Events.UnityEvent OnPageChanged;
	
	private int m_PageIndex = 1;
	private int m_PageTotal = 1;
	
	void Awake () 
	{
		m_PreButton.onClick.AddListener (	PrevPage);
		m_NextButton.onClick.AddListener (	NextPage);

	}

	/// <summary>
	/// The event fires only when either value differs. Because both start at 1, SetPageNum(1, 1) on
	/// a fresh component leaves the label unwritten. The values are not range-checked.
	/// </summary>
	public void SetPageNum(int current, int total)
	{
		if(m_PageIndex != current || m_PageTotal != total)
        {
			m_PageIndex = current;
			m_PageTotal = total;
			InvokePageChanged ();
		}
	}
	
	public int CurrentNum
    {
		get {return m_PageIndex; }
	}
	
	public int TotalNum
    {
		get {return m_PageTotal; }			
	}
	
	void NextPage()
    {
		if(m_PageIndex < m_PageTotal)
        {
			++m_PageIndex;
			InvokePageChanged ();
		}
	}


	void PrevPage()
    {
		if(m_PageIndex > 1)
        {
			--m_PageIndex;
			InvokePageChanged ();
		}
	}

	void InvokePageChanged()
    {
		// With the default format, index 2 of 5 shows "2/5".
		m_CurPageText.text = string.Format (m_PageFormat, m_PageIndex, m_PageTotal);

		if(m_HideButtonWhenPossible)
        {
            // At the first or last page, the button that cannot move is hidden.
            m_PreButton.gameObject.SetActive(m_PageIndex > 1);
            m_NextButton.gameObject.SetActive( m_PageIndex < m_PageTotal );
		}
		OnPageChanged.Invoke ();
	}
}
