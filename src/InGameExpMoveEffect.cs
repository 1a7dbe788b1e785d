/*
 * Plays a two-part effect on unscaled time. After m_DelayMove a move effect is spawned at the
 * source point, shifted by m_FromOffsetX, and slides toward the target over m_MoveDuration; after
 * m_DelayBomb a bomb effect is spawned at the target. Awake fixes both points and the velocity
 * once, OnEnable restarts the timers, Update advances the flags each frame, and OnDisable
 * deactivates and drops any spawned effects. When both parts are done, m_Finished stops Update
 * and, with m_PlayOnce, stops later enables from replaying.
 */
using UnityEngine;

public class InGameExpMoveEffect : MonoBehaviour
{
	public GameObject m_MoveEffectPrefab;
	public GameObject m_BombEffectPrefab;

	public Transform m_FromTran;
	public Transform m_ToTran;
	public float m_FromOffsetX;

	public float m_MoveDuration = 0.2f;
	public float m_DelayMove = 1f;
	public float m_DelayBomb = 1f;
	
	Vector2	m_Speed;
	float	m_StartMoveTime;
	float m_StartBombTime;
	bool m_Moving;
	bool m_Bombed;
	bool m_Finished;
	
	public bool m_PlayOnce = true;
	GameObject m_MoveEffect;
	GameObject m_BombEffect;

	public AudioItem m_Audio;

	Vector2 m_From;
	Vector2 m_To;

    void Awake()
    {
		m_From = new Vector2(m_FromTran.position.x + m_FromOffsetX, m_FromTran.position.y);
		m_To = new Vector2(m_ToTran.position.x, m_ToTran.position.y);
		// Velocity in units per second, e.g. from (0,0) to (4,2) over 0.2 s gives (20,10). The
		// transforms are read only here, so later moves of m_FromTran or m_ToTran are not
		// followed.
		m_Speed = (m_To - m_From) / m_MoveDuration;
    }

	void OnEnable()
	{
		// Replays on every enable unless m_PlayOnce is set and a run has already finished.
		if (!m_PlayOnce || (m_PlayOnce && !m_Finished))
		{
			OnAnimate();
		}
	}

	void OnDisable()
	{
		if (m_BombEffect != null)
		{
			m_BombEffect.SetActive(false);
			m_BombEffect = null;
		}

		if (m_MoveEffect != null)
		{
			m_MoveEffect.SetActive(false);
			m_MoveEffect = null;
		}
	}

	void OnAnimate()
	{
		// Both delays count from the same moment and use unscaled time, so the effect runs even
		// while Time.timeScale is changed or zero.
		m_StartMoveTime = Time.unscaledTime + m_DelayMove;
		m_StartBombTime = Time.unscaledTime + m_DelayBomb;
		m_Moving = false;
		m_Bombed = false;
		m_Finished = false;
	}

	public void ForceFinishAnimate()
	{
		m_Finished = true;
	}

	void Update()
	{
		if (m_Finished)
		{
			return;
		}
		if (!m_Moving && Time.unscaledTime - m_StartMoveTime > 0)
		{
			m_Moving = true;
			m_MoveEffect = Instantiate(m_MoveEffectPrefab);
			// Keeps the prefab's own z and takes only x and y from the source point.
			m_MoveEffect.transform.position = new Vector3(m_From.x , m_From.y, m_MoveEffect.transform.position.z);
			m_MoveEffect.AddComponent<UIEffectController>();
            SoundManager.PlayOnce(m_Audio);
		}
		// Movement is stepped per frame, so the end position can miss the target by up to one
		// frame's step.
		if (m_Moving && Time.unscaledTime - m_StartMoveTime < m_MoveDuration)
		{
			m_MoveEffect.transform.position += (Vector3)m_Speed * Time.unscaledDeltaTime ;
		}
		else if (m_Moving && m_Bombed)
		{
			// Finishes only once the move time has passed and the bomb has also spawned, whichever
			// comes later.
			m_Finished = true;
		}

		if (!m_Bombed && Time.unscaledTime - m_StartBombTime > 0)
		{
			m_Bombed = true;
			m_BombEffect = Instantiate(m_BombEffectPrefab);
			m_BombEffect.transform.position = new Vector3(m_To.x, m_To.y, m_BombEffect.transform.position.z);
			m_BombEffect.AddComponent<UIEffectController>();
		}
	}
}
