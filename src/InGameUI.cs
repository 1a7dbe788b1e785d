/*
 * Handles the match screen's shared presentation: a static Inst, background music that follows the
 * music setting, music volume fades, and a black overlay that starts opaque until FadeScreen fades
 * it out. App pause and focus are passed on to the Android adapter.
 */
using UnityEngine;
using DG.Tweening;

public class InGameUI : MonoBehaviour {
	public static InGameUI Inst;
	private BGMCtrl m_BGMCtrl;

	public float m_FadeDuration = 0.5f;
	public float m_BGMFadeVolume = 0.1f;
	public float m_BGMFadeDuration = 0.3f;
	public CanvasGroup m_Black;
	public GameObject m_MatchTips;
	public FriendInvitePanel m_FriendInvitePanel;

	void Awake()
	{
		Inst = this;
		m_BGMCtrl = GetComponent<BGMCtrl>();

		// The handler is removed again in OnDestroy, so later setting changes do not call a
		// destroyed UI.
		if (GameSettings.Inst != null) {
			GameSettings.Inst.OnMusicChanged += UpdateSettings;
		}
	}
	void OnDestroy()
	{
		if (GameSettings.Inst != null) {
			GameSettings.Inst.OnMusicChanged -= UpdateSettings;
		}
	}
	// Use this for initialization
	void Start () {

		if (m_MatchTips != null) {
			m_MatchTips.SetActive (GameRuntimeMP.MatchMode);
		}

		m_Black.gameObject.SetActive (true);
		m_Black.alpha = 1f;

		PlayBGM (GameSettings.Inst.MusicEnable);

        if (GameRuntimeMP.WitnessMode)
        {
            m_FriendInvitePanel.StartPollingQuery();
        }
        if (StatisticsReport.Inst!=null)
        {
            StatisticsReport.Inst.LossStat("InGameUI");
            StatisticsReport.Inst.ActiveStat("InGameUI");
        }

    }
    void UpdateSettings()
	{
		PlayBGM (GameSettings.Inst.MusicEnable);
		SoundManager.Enable (GameSettings.Inst.SoundEnable);
	}

	void PlayBGM(bool play)
	{
		// Acts only when the state changes, so repeated calls with the same flag do not restart
		// the music.
		if (m_BGMCtrl != null && m_BGMCtrl.IsPlaying != play) {
			if (play) {
				m_BGMCtrl.Play ();
			} else {
				m_BGMCtrl.Stop ();
			}
		}
	}

	public void FadeBGM(bool fade, float fadeVolume = -1)
	{
		if ( m_BGMCtrl!= null && m_BGMCtrl.AudioSource != null) {
			// Stops any running fade first so two fades never overlap. -1 means m_BGMFadeVolume is
			// used, and unfading returns to volume 1.
			m_BGMCtrl.AudioSource.DOKill ();
			if (fade) {
				fadeVolume = (fadeVolume == -1) ? m_BGMFadeVolume : fadeVolume;
				m_BGMCtrl.AudioSource.DOFade (fadeVolume, m_BGMFadeDuration);
			} else {
				m_BGMCtrl.AudioSource.DOFade (1f, m_BGMFadeDuration);
			}
		}
	}

	public void SetBlack() {
		m_Black.gameObject.SetActive (true);
		m_Black.alpha = 1f;
	}

	public void FadeScreen () {
		m_Black.DOFade (0f, m_FadeDuration).OnComplete (() => m_Black.gameObject.SetActive (false));
	}

	public bool IsBlack() {
		// An overlay that is still fading counts as not black.
		return m_Black.gameObject.activeSelf && m_Black.alpha > 0.99f;
	}

	void OnApplicationPause (bool pause)
	{
		AndroidSDKAdapter.Instance.OnApplicationPause (pause);
	}

	void OnApplicationFocus (bool focus)
	{
		AndroidSDKAdapter.Instance.OnApplicationFocus (focus);
	}
}
