/*
 * Runs the loading screen in order: asset bundle update, login, guide refresh, then an async load
 * of either a guide scene or the lobby. Progress reports only raise a target, and Update moves the
 * shown value toward it at a capped rate while a timeout-based floor keeps the bar moving. An
 * update error, declined download, failed tourist login or failed guide refresh reloads
 * m_LoadingScene to start over.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using DG.Tweening;
using GameMessages;

public class LoadingUI : MonoBehaviour
{
	/// <summary>
	/// This equals 1/1048576, so 2097152 bytes become 2.0 in the formatted size.
	/// </summary>
	private const float BytesToMB = 9.536743E-07f;
    public float m_MaxTime = 5.0f;
	public float m_CompleteWaitTime = 0.5f;
	public float m_ProgressInterplation = 1.0f;
	public UnityEngine.UI.Text m_DownloadProgress;
	public UnityEngine.UI.Text m_OverallProgress;
	public LoadingSlither m_LoadingSlither;

	public int m_GuideId1;
	public int m_GuideId2;
	
	public string m_LoadingScene;
	public string m_LobbyScene;
	public string m_ReleaseURL;
	public string m_DevelopURL;
	
	AssetBundleUpdater m_Updater;
	float m_StartTime;
	float m_UpdateScale;
	float m_ProgressCurrent;
	float m_ProgressTarget;

    void Awake()
	{
        // Besides StartLogin, the SDK login event is the other route into tourist login;
        // StartLogin does nothing when AndroidSDKAdapter.LoginByChannel is set.
        AndroidSDKAdapter.OnLoginEvent += LoginAsTourist;
        AndroidSDKAdapter.Instance.Initialize();
        PermissionListener.Instance.Initialize();
        m_Updater = GetComponent<AssetBundleUpdater>();
		m_Updater.OnError = OnUpdateError;
		m_Updater.OnProgress = OnUpdateProgress;
		m_Updater.OnComplete = OnUpdateComplete;
		m_Updater.OnDownloadConfirm = OnDownloadConfirm;
		m_Updater.OnDownloadProgress = OnDownloadProgress;
	}
	
	void Start()
	{
		m_DownloadProgress.gameObject.SetActive(false);
		m_StartTime = Time.time;
		
		StatisticsReport.Inst.LossStat("LoadingUI");
	}
	
	void OnDownloadConfirm(int size)
	{
		var msg = string.Format(Localization.MsgBoxDownloadConfirm, size * BytesToMB);
		UILobby.Current.ShowMessageBoxYesNo(msg, Localization.MsgBoxOK, Localization.MsgBoxCancel, Localization.MsgBoxTitle, 
			() => { m_Updater.ConfirmDownload(); },
			Reload);
	}

    void OnDestroy()
    {
        AndroidSDKAdapter.OnLoginEvent -= LoginAsTourist;
    }

    void OnDownloadProgress(int downloadSize, int totalSize)
	{
		// reset the timeout
		m_StartTime = Time.time;

		if(!m_DownloadProgress.gameObject.activeSelf)
		{
			m_DownloadProgress.gameObject.SetActive(true);
		}

		// When the download finishes, the complete text fades out over 0.5 s after a 1 s delay.
		if(downloadSize == totalSize)
		{
			m_DownloadProgress.text = Localization.DownloadComplete;
			m_DownloadProgress.DOFade(0f, 0.5f).SetDelay(1.0f);
		}
		else
		{
			m_DownloadProgress.text = string.Format(Localization.DownloadProgressFormat, 
			                                        downloadSize * BytesToMB,
			                                        totalSize * BytesToMB);
		}
	}
	
	void OnUpdateError(string err)
	{
		var msg = string.Format(Localization.MsgBoxHttpError, Localization.ErrorNetwork);
		UILobby.Current.ShowMessageBoxOK(msg, Localization.MsgBoxOK, Localization.MsgBoxTitle, Reload); 
	}
	
	void OnUpdateProgress(float progress)
	{
		// m_UpdateScale starts at 0 and becomes 0.7 only once a progress strictly between 0 and 1
		// arrives, so the update phase fills at most the first 70% of the bar and the scene load
		// fills the rest.
		if(progress > 0.0f && progress < 1.0f)
		{
			m_UpdateScale = 0.7f;
		}
		
		SetProgress(progress * m_UpdateScale);
	}
	
	void OnUpdateComplete()
	{
		// The server URL is chosen by the updater's environment before resources reload and login
		// starts.
		if(m_Updater.IsReleaseEnvironment)
		{
			GameHttpManager.Inst.URL = m_ReleaseURL;
		}
		else
		{
			GameHttpManager.Inst.URL = m_DevelopURL;
		}

		Debug.Log("Using URL:" + GameHttpManager.Inst.URL);
		GameSettings.Inst.ReLoadLocalResources();
		StartLogin();
	}
	
	System.Collections.IEnumerator StartLoadScene()
	{
		// guide or lobby
		bool loadGuide = !LocalPlayerDatabase.IsGuideComplete(m_GuideId1) && 
			!LocalPlayerDatabase.IsGuideComplete(m_GuideId2);

		// The guide loads only when neither guide id is complete, and in that case it is always
		// the second guide's scene.
		GameRuntimeMP.GuideID = loadGuide ? m_GuideId2 : 0;
		GameRuntimeMP.LoadFromLoading = !loadGuide;

		var asyncOperation = SceneManager.LoadSceneAsync(loadGuide ? 
             LocalResources.GuideTable.Get(GameRuntimeMP.GuideID).SceneName : m_LobbyScene);
		asyncOperation.allowSceneActivation = false;
		
		// With activation held back, Unity stops progress at 0.9, which is why the loop ends
		// there. For example, with m_UpdateScale 0.7 and progress 0.45, the target becomes 0.7 +
		// 0.3 * 0.5 = 0.85.
		while(!asyncOperation.isDone && asyncOperation.progress < 0.9f)
		{
            SetProgress(m_UpdateScale + (1.0f - m_UpdateScale) * asyncOperation.progress / 0.9f);
			yield return new WaitForEndOfFrame();
		}
		
        m_ProgressTarget = 1.0f;
		
		// Waits for the bar itself, driven by Update, to reach 1, so the scene never activates
		// before the bar shows 100%.
		while(m_LoadingSlither.GetProgress() < 1.0f)
        {
			yield return null;
		}
		
		// wait a short while
		yield return new WaitForSeconds(m_CompleteWaitTime);
		asyncOperation.allowSceneActivation = true;
    }
	
	void SetProgress(float p)
	{
		m_ProgressTarget = Mathf.Max(m_ProgressTarget, p);
	}
	
	void Update()
	{
		if(m_Updater.Break)
		{
			return;
		}

		if(m_ProgressTarget > m_ProgressCurrent)
		{
			m_ProgressCurrent += Mathf.Min(Time.deltaTime, 0.05f) * m_ProgressInterplation;
		}

		m_ProgressCurrent = Mathf.Min(m_ProgressCurrent, m_ProgressTarget);

		// For example, with m_MaxTime 5, the bar shows at least 50% 2.5 s after m_StartTime.
		// Download progress resets m_StartTime, and the check below keeps the bar from dropping
		// when this floor falls.
		float t = Mathf.Clamp01((Time.time - m_StartTime) / m_MaxTime);
		float p = Mathf.Max(m_ProgressCurrent, t);

		if(p >= m_LoadingSlither.GetProgress())
		{
			m_LoadingSlither.SetProgress(p);
			m_OverallProgress.text = string.Format("{0}%", (int)(p * 100));
		}
	}
	
	void StartLogin()
	{
        if (!AndroidSDKAdapter.LoginByChannel)
        {
            // Only the most recent history account is tried: an Official account logs in
            // automatically, and if that fails a message box leads to tourist login.
            if (LocalPlayerDatabase.HistoryAccounts.Count > 0)
            {
                var historyAccount = LocalPlayerDatabase.HistoryAccounts[0];
                if (historyAccount.pfID == PlatformID.Official)
                {
                    LocalPlayerDatabase.PlatformAutoLogin(historyAccount.accountName, historyAccount.loginKey,
                        PrepareGameInfo,
                        () => { UILobby.Current.ShowMessageBoxOK(Localization.MsgBoxTouristLogin, Localization.MsgBoxOK, Localization.MsgBoxTitle, LoginAsTourist); });
                }
                else
                {
                    LoginAsTourist();
                }
            }
            else
            {
                LoginAsTourist();
            }
        }
    }

	
	void LoginAsTourist()
	{
        Debug.Log("LoginAsTourist");
        LocalPlayerDatabase.TouristLogin(PrepareGameInfo, Reload);
	}
	
	void PrepareGameInfo()
	{
		var sequence = new GameMessages.GameHttpSequence();
		sequence.Add(() => LocalPlayerDatabase.RefreshGuide());
		sequence.Run(() => StartCoroutine(StartLoadScene()), Reload);
	}
	
	void Reload()
	{
        Debug.Log("Reload");
        SceneManager.LoadScene(m_LoadingScene);
	}
}
