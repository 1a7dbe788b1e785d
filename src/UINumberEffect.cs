/*
 * Counts a UI Text up from zero to a whole-number target, with an optional symbol placed before or
 * after the digits. Awake builds the format string from the symbol and anchor, then takes the
 * Text's current contents as the target. SetNum replaces the target and Animate starts a count.
 * Update then advances the count on unscaled time until it reaches the target and invokes
 * m_OnFinished. ForceFinish writes the target straight away and also raises the finish event.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UINumberEffect : MonoBehaviour {
	[System.Serializable]
	public enum SimbolAnchor {
		None,
		First,
		Behind,
	}
	
	public string m_Simbol = string.Empty;
	public SimbolAnchor m_SimbolAnchor;
	
	public float m_Delay		= 0;
	public float m_MaxDurationTime 	= 1.0f;
	public float m_NumPerSecond 		= 10;
	public float m_MinNumThreshold		= 1.0f;
	
	public bool m_AnimateOnStart	= false;

	public AudioItem m_Audio;

	
	public UnityEngine.Events.UnityEvent m_OnFinished;

	private Text		m_NumberText;
	private float 		m_CurrentNum = 0;
	private int 		m_TargetNum = 0;
	private float 		m_Speed = 0;
	private float 		m_StartTime = 0;
	private bool 		m_Animating = false;
	private string		m_Format = null;

	private bool		m_AudioPlayed = false;
	
	void Awake()
	{
		// This must run before SetNum, because SetNum formats with m_Format, which only SetSimbol
		// builds.
		SetSimbol (m_Simbol);

		m_NumberText = GetComponent<Text> ();
		m_Animating = false;
		
		SetNum( ParseText() );
	}

	void Start()
	{
		if (m_AnimateOnStart)
		{
			Animate ();
		}
	}

	void Update () 
	{
		// Counting begins only once more than m_Delay seconds of unscaled time separate now from
		// m_StartTime, so paused time scale does not stop it.
		if (m_Animating && (Time.unscaledTime - m_StartTime) > m_Delay)
        {
			// m_AudioPlayed is never reset by Animate, so the sound plays only on this component's
			// first animation.
			if(m_Audio!=null && m_AudioPlayed==false)
            {
				m_AudioPlayed = true;
				SoundManager.PlayOnce(m_Audio);
			}


			m_CurrentNum += m_Speed * Time.unscaledDeltaTime;
			
			// The cast truncates, so the shown value lags the float count; once it reaches the
			// target it is pinned there, so an overshoot never appears.
			int num = (int)m_CurrentNum;

			if( num >= m_TargetNum )
            {
				m_Animating = false;
                num = m_TargetNum;
				
				DoFinish();
            }
			
            m_NumberText.text = string.Format(m_Format, num);
		}
	}


	int ParseText()
	{	
		int num = 0;
		// The symbol is stripped before parsing, so text carrying the symbol can still yield its
		// number.
		string text = string.IsNullOrEmpty (m_Simbol) ?
			m_NumberText.text :  m_NumberText.text.Replace (m_Simbol, string.Empty);
		// Text that is empty or not a plain integer becomes 0.
		if (!int.TryParse(text, out num))
			num = 0;
		return num;
	}

	void DoFinish()
	{
		if( m_OnFinished!=null)
        {
			m_OnFinished.Invoke();
		}
	}

	/// <summary>
	/// Only the format is rebuilt here; the text on screen keeps the old symbol until the next
	/// write.
	/// </summary>
	public void SetSimbol(string simbol)
	{
		m_Simbol = simbol;
		
		switch (m_SimbolAnchor)
		{
		case SimbolAnchor.First:
			m_Format = m_Simbol + "{0}";
			break;
		case SimbolAnchor.Behind:
			m_Format = "{0}" + m_Simbol;
			break;
		default:
			m_Format = "{0}";
			break;
		}
	}

	public void SetNum(int num)
	{
		// A target above the threshold shows 0, ready for Animate to count up; at or below it, the
		// value shows at once. With threshold 1, SetNum(1) shows 1 and SetNum(5) shows 0.
		if(num > m_MinNumThreshold)
        {
			m_TargetNum = num;
			m_NumberText.text = string.Format(m_Format, 0);
		}
		else
        {
			m_TargetNum = num;	
			m_NumberText.text = string.Format(m_Format, num);		
		}
	}

	public int GetNum()
	{
		return m_TargetNum;
	}

	public void Animate()
	{
		m_Animating = true;
		m_CurrentNum = 0;
		m_StartTime = Time.unscaledTime + m_Delay;
		// The speed is at least m_NumPerSecond but fast enough to finish within m_MaxDurationTime.
		// For a target of 50 with 10 per second and 1 second, the speed is max(10, 50) = 50, so
		// the count ends in about one second.
		m_Speed = Mathf.Max( m_NumPerSecond, (m_TargetNum - m_CurrentNum) / m_MaxDurationTime);
	}

	public void ForceFinish()
	{
		// Nothing happens when the text already parses to the target, so no second finish event
		// fires.
		if(ParseText() != m_TargetNum)
		{
			m_Animating = false;
			try
			{
				if( m_NumberText!=null )
				{
					m_NumberText.text = string.Format(m_Format, m_TargetNum);
				}
			}
			catch
			{}
			DoFinish();
		}
	}

	public bool IsAnimating()
	{
		return m_Animating;
	}		
}
