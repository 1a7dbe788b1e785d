/*
 * Steers a slither body each frame from a stored target direction and accelerate flag. While local
 * control is on and the body is not dead, Update eases the linear speed between the normal and
 * fast limits. It then derives a turn rate that grows with speed and shrinks with body width, and
 * turns the current heading toward the target by at most that rate. The getters are virtual, so a
 * subclass can supply input from elsewhere.
 */
using UnityEngine;

public class SlitherController : MonoBehaviour
{
    Slither m_Slither;
    SlitherBody m_SlitherBody;

    public bool m_EnableLocalControl = true;
    public float m_LinearSpeedNormal = 2.0f;
    public float m_LinearSpeedFast = 5.0f;
    public float m_LinearAccelartion = 3.0f;
    public float m_RotationFactorNormal = 2.0f;
    public float m_RotationFactorFast = 3.0f;

    Vector2 m_TargetDirection;
    bool m_IsAccelarating;
    float m_LinearSpeed;
    float m_LastPhysicsTime;

    protected void Awake()
    {
        m_Slither = GetComponent<Slither>();
        m_SlitherBody = GetComponent<SlitherBody>();
    }

    protected void Start()
    {
        // Starts the target at the body's current heading, so the snake keeps going straight until
        // input arrives.
        m_TargetDirection = m_SlitherBody.Speed.normalized;
    }

    protected void Update()
    {
        if (m_EnableLocalControl)
        {
            if (!m_SlitherBody.Dead)
                UpdateSpeed();
        }
    }

    void UpdateSpeed()
    {
        if (GetAccelarating())
            m_LinearSpeed += Time.deltaTime * m_LinearAccelartion;
        else
            m_LinearSpeed -= Time.deltaTime * m_LinearAccelartion;

        // With the defaults 2 and 5, acceleration 3 and a 0.1 s frame, speed moves 0.3 per frame
        // and takes one second to cross the whole range.
        m_LinearSpeed = Mathf.Clamp(m_LinearSpeed, m_LinearSpeedNormal, m_LinearSpeedFast);

        float speedPercent = (m_LinearSpeed - m_LinearSpeedNormal) / (m_LinearSpeedFast - m_LinearSpeedNormal);
        float rotationFactorInSpeed = Mathf.Lerp(m_RotationFactorNormal, m_RotationFactorFast, speedPercent);

        // At speed 3.5 the percent is 0.5 and the factor 2.5; with width 0.5 this gives 5 radians
        // per second, so wider bodies turn more slowly.
        float angularSpeed = rotationFactorInSpeed / m_SlitherBody.Width;

        // Only the heading is used; RotateTowards with a magnitude delta of 0 keeps it unit length
        // before it is scaled by the linear speed.
        Vector2 currentSpeed = SlitherBody.Speed.normalized;

        // 目的地向量
        Vector3 newSpeed = Vector3.RotateTowards(
                currentSpeed,
                GetTargetDirection(),
                angularSpeed * Time.deltaTime,
                0.0f
        );

        m_SlitherBody.Speed = newSpeed * m_LinearSpeed;
        m_SlitherBody.Accelarating = GetAccelarating();
    }

    public virtual void SetTargetDirection(Vector2 dir)
    {
        m_TargetDirection = dir;
    }

    public virtual void SetAccelarating(bool accelarating)
    {
        m_IsAccelarating = accelarating;
    }

    public virtual Vector2 GetTargetDirection()
    {
        return m_TargetDirection;
    }

    public virtual bool GetAccelarating()
    {
        return m_IsAccelarating;
    }

    public SlitherBody SlitherBody {
        get { return m_SlitherBody; }
    }

    public Slither Slither {
        get { return m_Slither; }
    }
}
