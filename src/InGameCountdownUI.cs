/*
 * Counts down m_Countdown on a label in m_TickRate steps, then fires m_OnComplete. An active lobby
 * popup stops the countdown without firing it, and hiding the label marks the countdown as
 * finished.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class InGameCountdownUI : MonoBehaviour {
	public int m_Countdown = 10;
	public float m_TickRate = 1f;
    public Text m_CountdownText;
	public UnityEvent m_OnComplete;
	private float m_SecCnt;

	bool ShouldStop
	{
		get {
			return UILobby.Current.CurrentPopup () != null && UILobby.Current.CurrentPopup ().gameObject.activeSelf;
		}
	}

	void Tick () {
		m_SecCnt += m_TickRate;
		if (m_SecCnt >= m_Countdown || ShouldStop) {
			StopCountDown ();
			if (!ShouldStop && m_OnComplete != null) {
				m_OnComplete.Invoke ();
			}
		} else {
			// With a countdown of 10 and a rate of 1, the third tick shows "(7)".
			m_CountdownText.text = string.Format ("({0})", (int)(m_Countdown - m_SecCnt));
		}
	}

	// Use this for initialization
	void Start () {
		m_SecCnt = 0;
	}

	void OnEnable()
	{
		if (m_CountdownText.gameObject.activeInHierarchy) {
			InvokeRepeating ("Tick", m_TickRate, m_TickRate);
		}
	}

	void OnDisable () {
		StopCountDown ();
	}

	public void StopCountDown () {
		if (m_CountdownText.gameObject.activeSelf) {
			m_CountdownText.gameObject.SetActive (false);
			CancelInvoke ();
		}
	}
}
