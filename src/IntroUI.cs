/*
 * Fades the intro in after a short delay, then loads the next scene in build order additively. The
 * intro hides once loading has nearly finished and at least m_ShowTime has passed since loading
 * began.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class IntroUI : MonoBehaviour
{
	public CanvasGroup m_Intro;
	public float m_DelayTime = 0.1f;
	public float m_FadeInTime = 0.3f;
	public float m_ShowTime = 1.0f;

	void Start()
	{
		m_Intro.alpha = 0.0f;
		Invoke("BeginFadeIn", m_DelayTime);
	}

	void BeginFadeIn()
	{
		m_Intro.DOFade(1.0f, m_FadeInTime).
			OnComplete(LoadScene);
	}

	void LoadScene()
	{
		StartCoroutine(LoadSceneCoroutine());
	}

	System.Collections.IEnumerator LoadSceneCoroutine()
	{
		var time = Time.realtimeSinceStartup;
		var asyncOperation = SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex + 1, LoadSceneMode.Additive);

		while (!asyncOperation.isDone && asyncOperation.progress < 0.9f) {
			yield return new WaitForEndOfFrame();
		}

		yield return null;

		// For example, with m_ShowTime 1 and 0.4 s spent loading, it waits 0.6 s more; a load
		// longer than 1 s waits 0.
		var dt = Mathf.Max(0.0f, m_ShowTime - (Time.realtimeSinceStartup - time));
		yield return new WaitForSeconds(dt);

		gameObject.SetActive(false);
	}
}
