/*
 * Shows the match's remaining time as MM:SS, refreshed every second. In the last minute it blinks
 * the text red and white every half second and enlarges it near the end.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameCountdown : MonoBehaviour {
	public int m_RedSeconds = 30;
	public int m_LargeSeconds = 10;
	public int m_LargeFontSize = 50;
	public int m_NormalFontSize = 32;

	int mins, secs; 

	Text m_Text;

	bool flag = false;

	// Use this for initialization
	void Start () {
		m_Text = GetComponent<Text> ();
		CancelInvoke ();
		InvokeRepeating ("FlushTimer", 0, 1);
		InvokeRepeating ("ChangeColor", 0, 0.5f);
	}


	void FlushTimer(){
		// The cast truncates, so 125.7 seconds gives 2 mins and 5 secs, shown as "02:05". A
		// negative value clears the text and stops both repeating calls.
		int timeLeft = (int)InGameScene.Inst.TimeLeft;
		if (timeLeft >= 0) {
			mins = timeLeft / 60;
			secs = timeLeft % 60;
			m_Text.text = string.Format ("{0:D2}:{1:D2}", this.mins, this.secs);
		} else {
			m_Text.text = string.Empty;
			CancelInvoke ();
		}
	}

	void ChangeColor(){
		if (mins < 1) {
		    if (secs <= m_RedSeconds) {
				if (!flag) {
					flag = true;
					m_Text.color = Color.red;
					m_Text.fontSize = m_LargeFontSize;
				} else {
					flag = false;
					m_Text.color = Color.white;
				}
				m_Text.fontSize = secs <= m_LargeSeconds ? m_LargeFontSize : m_NormalFontSize;
			}
		}
	}
}
