/*
 * Animates a grade change on the game-over screen through a chain of Invoke timers. SetGrade must
 * run first: it loads the old and new grade mappings and shows the old grade. Start then schedules
 * OnAnimate after m_AnimateDelay when GameRuntimeMP.GameOverGradeUp is set. A star gain within the
 * same grade highlights one star and then shows the new grade. A rise to a higher grade lights
 * every star in turn, shows the ShengDuan effect and then sets the new grade, followed by
 * m_OnComplete. OnDisable cancels pending steps and, if the game is over, jumps straight to the
 * new grade.
 */
using UnityEngine;
using UnityEngine.Events;

public class InGameGradeEffect : MonoBehaviour
{
	public GameObject m_LiuGuangPrefab;
	public GameObject m_DianLiangPrefab;
	public GameObject m_ShengDuanEffect;

	public UnityEvent m_OnComplete;

	public float m_AnimateDelay = 2.4f;
	public float m_LiuGuangInterval = 0.3f;
	public float m_DianLiangInterval = 0.7f;
	public float m_UpdateGradeInterval = 0.5f;

	public bool m_PlayOnce = true;

	int m_LiuCnt;
	Transform[] m_Stars;
	GradeMappingInfo m_OldMapping;
	GradeMappingInfo m_NewMapping;
	int m_NewGrade;

	GradeItem m_GradeItem;

	void Awake()
	{
		m_GradeItem = GetComponent<GradeItem>();
		// Disabling the component here keeps Start from scheduling the animation when there was no
		// grade-up.
		if (!GameRuntimeMP.GameOverGradeUp)
		{
			enabled = false;
			return;
		}

		m_ShengDuanEffect.SetActive(false);
	}

	void Start()
	{
		if (GameRuntimeMP.GameOverGradeUp)
		{
			Invoke("OnAnimate", m_AnimateDelay);
		}
	}

	void OnEnable()
	{
		m_ShengDuanEffect.SetActive(false);
	}

	void OnDisable()
	{
		CancelInvoke();
		if (InGameSceneMP.Inst != null && InGameSceneMP.Inst.IsGameOver)
		{
			try
			{
				// Snaps to the final grade when the screen closes mid-animation; any exception is
				// only logged.
				m_GradeItem.SetGrade(m_NewGrade);
			}
			catch
			{
				Debug.LogWarning("Unknow error in InGameGradeEffect OnDisable SetGrade " + m_NewGrade);
			}
		}
	}

	void OnAnimate()
	{
		// In the same grade, only a star gain animates. An equal or lower star count changes
		// nothing, and m_OnComplete is not fired.
		if (m_OldMapping.GradeId == m_NewMapping.GradeId)
		{
			if (m_NewMapping.Star > m_OldMapping.Star)
			{
				Transform tran;
				// StarCount picks the star to highlight: the item at m_Progress when it is
				// positive, otherwise the one before it.
				if (m_NewMapping.StarCount > 0)
				{
					tran = m_GradeItem.m_GradeStars.GetProgressItem(m_GradeItem.m_GradeStars.m_Progress);
				}
				else
				{
					tran = m_GradeItem.m_GradeStars.GetProgressItem(m_GradeItem.m_GradeStars.m_Progress - 1);
				}
				GameObject dianLiang = Instantiate(m_DianLiangPrefab);
				dianLiang.gameObject.SetActive(true);
				dianLiang.transform.SetParent(tran, false);
				dianLiang.transform.localPosition = new Vector3(0, 0, 0);

				Invoke("InvokeUpdateGrade", m_UpdateGradeInterval);
			}
		}
		else if (m_NewMapping.GradeId > m_OldMapping.GradeId)
		{
			m_LiuCnt = 0;
			// The star list is captured once; InvokeLiuGuang walks it by m_LiuCnt.
			m_Stars = m_GradeItem.m_GradeStars.GetAllProgressItems();
			Invoke("InvokeLiuGuang", m_LiuGuangInterval);
		}
	}

	public void SetGrade(int oldGrade, int newGrade)
	{
		LocalResources.GetGradeInfo(oldGrade, out m_OldMapping);
		LocalResources.GetGradeInfo(newGrade, out m_NewMapping);
		m_NewGrade = newGrade;

		m_GradeItem.SetGrade(oldGrade);
	}

	void InvokeUpdateGrade()
	{
		m_GradeItem.SetGrade(m_NewGrade);
		Invoke("InvokeOnComplete", m_UpdateGradeInterval);
	}

	void InvokeOnComplete()
	{
		if (m_OnComplete != null)
		{
			m_OnComplete.Invoke();
		}
	}

	void InvokeLiuGuang()
	{
		// Each tick lights one star and reschedules itself. With 5 stars at 0.3 s, the stars light
		// at 0.3 to 1.5 s, and at 1.8 s the else branch shows the effect and waits
		// m_DianLiangInterval before updating the grade.
		if (m_LiuCnt < m_Stars.Length)
		{
			GameObject liuguang = Instantiate(m_LiuGuangPrefab);
			liuguang.gameObject.SetActive(true);
			liuguang.transform.SetParent(m_Stars[m_LiuCnt]);
			liuguang.transform.localPosition = new Vector3(0, 0, 0);
			m_LiuCnt++;
			Invoke("InvokeLiuGuang", m_LiuGuangInterval);

		}
		else
		{
			m_ShengDuanEffect.SetActive(true);
			Invoke("InvokeUpdateGrade", m_DianLiangInterval);
		}
	}

	public bool IsGradeUp
	{
		get
		{
			// False until SetGrade has loaded both mappings.
			if (m_OldMapping == null || m_NewMapping == null)
			{
				return false;
			}

			return m_NewMapping.GradeId > m_OldMapping.GradeId;
		}
	}
}
