/*
 * Shows the infinite-mode score, the elapsed time and a saved best score. The score label is
 * rewritten only when the integer score changes, and the clock updates every second until the game
 * ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameInfiniteUI : MonoBehaviour {

	public Text m_Score;
	public Text m_Time;
	public Text m_HistoryScore;

	int m_LastScore;

	void Start () {
		int history_score = PlayerPrefs.GetInt ("InfiniteMode_HistroyScore", 0);
		// A stored 0, which is also the default when the key is missing, hides the best-score
		// label.
		if (history_score != 0) {
			m_HistoryScore.gameObject.SetActive (true);
			m_HistoryScore.text = history_score.ToString ();
		} else {
			m_HistoryScore.gameObject.SetActive (false);
		}

		InvokeRepeating ("FlushTimer", 0.1f, 1.0f);
	}

	void Update () {
		if (PlayerController.Inst != null) {
			int score = (int)PlayerController.Inst.Slither.Score;
			if (score != m_LastScore) {
				if (m_Score != null) {
					m_Score.text = score.ToString();
				}
				m_LastScore = score;
			}
		}
	}

	void FlushTimer(){
		if (InGameScene.Inst.IsGameOver) {
			CancelInvoke ("FlushTimer");
			return;
		}

		// Adds one, so 59.4 seconds elapsed shows "01:00".
		int timeLeft = (int)InGameSceneSP.Inst.TimeElapsed + 1;
		int mins = timeLeft / 60;
		int secs = timeLeft % 60;
		m_Time.text = string.Format ("{0:D2}:{1:D2}", mins, secs);
	}
}
