/*
 * Spins the wheel image so it stops inside a chosen grid cell, then calls back. StartTurn stores
 * the cell index, the callback and the current angle. Turn, invoked 0.2 s later, picks a random
 * target angle inside the cell. With m_UseTween, a DOTween rotation does the spin. Otherwise
 * Update runs a state machine: SPEEDUP accelerates toward m_MaxSpeed for m_SpeedUpDuration, then a
 * constant deceleration is derived so SPEEDDOWN covers the remaining angle plus m_SpeedDownCircles
 * turns. A tick sound plays each time the angle has moved more than one grid width since the last
 * tick.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using AC.Audio;

public class TurnTable : MonoBehaviour
{
    enum State
    {
        READY,
        SPEEDUP,
        SPEEDDOWN
    }

    public AudioItem m_Audio;
    public AudioItem m_BackAudio;
    public RawImage m_WheelImage;
    public float m_TweenDuration = 10f;
    public float m_TweenCircles = 10f;
    public bool m_Clockwise = false;
    public bool m_UseTween = false;

    public int m_GridCount = 10;
    public int m_StartAngle = 18;
    public int m_MaxSpeed = 720;
    public float m_ToMaxDuration = 2f;
    public float m_SpeedUpDuration = 4f;

    public int m_GridIdx = 0;
    public int m_MinSpeed = 5;
    public float m_SpeedDownCircles = 6f;
    /// <summary>
    /// Degrees left out of the braking distance. The deceleration would stop the wheel that much
    /// early, so it covers those degrees creeping at m_MinSpeed.
    /// </summary>
    public Vector2 m_MinRoadAngle = new Vector2(10f, 30f);
    /// <summary>
    /// Margin in degrees kept from both cell edges when picking the target.
    /// </summary>
    public int offset = 10;
    int m_GridAngle;
    float m_SpeedUpAcc;
    State m_State;
    float m_StartTime;
    float m_AngleCountUp;
    float m_AngleCountDown;
    int m_TargetAngle;
    float m_SpeedDownAcc;
    float m_SpeedDownAngle;
    float m_LastSpeed;
    float m_LastAudioAngle;
    Delegates.VoidCallback m_OnComplete;

    void OnEnable()
    {
        m_WheelImage.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
    }
    
    void Turn()
    {
        // Example: 10 cells give 36° each. Cell 2 with offset 10 draws an int in [82, 98), max
        // excluded, plus m_StartAngle 18, so the target is 100 to 115.
        m_GridAngle = 360 / m_GridCount;
        // Reaches m_MaxSpeed in m_ToMaxDuration: 720 / 2 = 360 degrees per second squared.
        m_SpeedUpAcc = m_MaxSpeed / m_ToMaxDuration;
        m_TargetAngle = Random.Range(m_GridAngle * m_GridIdx + offset, m_GridAngle * (m_GridIdx + 1) - offset) + m_StartAngle;
        if (m_Clockwise)
        {
            // Clockwise spins use negative angles and speeds throughout.
            m_TargetAngle = m_TargetAngle - 360;
            m_SpeedUpAcc = -m_SpeedUpAcc;
        }

        m_StartTime = Time.unscaledTime;
        m_LastSpeed = 0f;
        m_LastAudioAngle = m_AngleCountUp;

        SoundManager.PlayOnce(m_BackAudio);

        if (!m_UseTween)
        {
            m_State = State.SPEEDUP;
        }
        else
        {
            // FastBeyond360 lets the rotation run through full turns. m_State stays READY, so
            // Update only plays ticks.
            m_WheelImage.rectTransform.DORotate(new Vector3(0f, 0f, (m_Clockwise?-1:1)*m_TweenCircles*360f + m_TargetAngle), m_TweenDuration, RotateMode.FastBeyond360).OnComplete(delegate () {
                if(m_OnComplete != null)
                {
                    m_OnComplete();
                }
            });
        }
    }

    public void StartTurn(int idx, Delegates.VoidCallback onComplete = null)
    {
        Debug.Log("StartTurn " + idx);
        m_GridIdx = idx;
        m_OnComplete = onComplete;
        m_AngleCountUp = m_WheelImage.transform.rotation.eulerAngles.z;
        Invoke("Turn", 0.2f);
    }

    void Update()
    {
        if (m_UseTween)
        {
            TryPlayTickAudio(m_WheelImage.rectTransform.rotation.eulerAngles.z);
            return;
        }
        if (m_State == State.SPEEDUP)
        {
            var time = Time.unscaledTime - m_StartTime;
            var dt = Time.unscaledDeltaTime;
            if (time < m_SpeedUpDuration)
            {
                // Speed is constant once at the limit; otherwise each angle step is the trapezoid
                // mean of the old and new speed times dt.
                if (m_LastSpeed >= m_MaxSpeed || m_LastSpeed <= -m_MaxSpeed)
                {
                    m_AngleCountUp += m_LastSpeed * dt;
                }
                else
                {
                    var speed = m_LastSpeed + m_SpeedUpAcc * dt;
                    speed = Mathf.Clamp(speed, -m_MaxSpeed, m_MaxSpeed);
                    m_AngleCountUp += (m_LastSpeed + speed) * dt * 0.5f;
                    m_LastSpeed = speed;
                }

                // C# % keeps the sign, so clockwise angles stay in (-360, 0].
                m_AngleCountUp = m_AngleCountUp % 360f;
                m_WheelImage.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, m_AngleCountUp));
            }
            else
            {
                if(m_Clockwise)
                {
                    m_SpeedDownAngle = -360f - (m_AngleCountUp % 360f) - (360f * m_SpeedDownCircles) + m_TargetAngle;
                }
                else
                {
                    // Distance to the target after the extra turns. At 200° with 6 circles and
                    // target 110, it is 360 - 200 + 2160 + 110 = 2430, and 200 + 2430 = 2630,
                    // which is 110 modulo 360.
                    m_SpeedDownAngle = 360f - (m_AngleCountUp % 360f) + (360f * m_SpeedDownCircles) + m_TargetAngle;
                }
                float roadAngle = Random.Range(m_MinRoadAngle.x, m_MinRoadAngle.y);
                if(m_Clockwise)
                {
                    roadAngle = -roadAngle;
                }
                // Derived from v² = 2ad over the distance less roadAngle. For example, v 720,
                // distance 2430 and road 20 give -259200 / 2410 ≈ -107.6 °/s². For clockwise spins
                // both signs flip, so it still slows the wheel.
                m_SpeedDownAcc = -m_LastSpeed*m_LastSpeed*0.5f/(m_SpeedDownAngle - roadAngle);
                m_AngleCountDown = 0f;
                // SPEEDDOWN is checked by a separate if, so it starts in this same frame.
                m_State = State.SPEEDDOWN;
            }
            TryPlayTickAudio(m_AngleCountUp);
        }
        if (m_State == State.SPEEDDOWN)
        {
            var dt = Time.unscaledDeltaTime;
            if ((Mathf.Abs(m_AngleCountDown) < Mathf.Abs(m_SpeedDownAngle)))
            {
                var speed = m_LastSpeed + m_SpeedDownAcc * dt;
                if (m_Clockwise)
                {
                    speed = Mathf.Clamp(speed, m_LastSpeed, -m_MinSpeed);
                }
                else
                {
                    // Speed never rises above the last value nor drops below m_MinSpeed. The count
                    // is clamped to the distance, so the wheel lands exactly on the target.
                    speed = Mathf.Clamp(speed, m_MinSpeed, m_LastSpeed);
                }
                var dAngle = (m_LastSpeed + speed) * dt * 0.5f;
                
                m_LastSpeed = speed;
                m_AngleCountDown += dAngle;
                if (m_Clockwise)
                {
                    m_AngleCountDown = Mathf.Clamp(m_AngleCountDown, m_SpeedDownAngle, 0f);
                } else
                {
                    m_AngleCountDown = Mathf.Clamp(m_AngleCountDown, 0f, m_SpeedDownAngle);
                }
                m_WheelImage.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, m_AngleCountUp + m_AngleCountDown));
            }
            else
            {
                Debug.Log("m_TargetAngle = " + m_TargetAngle);
                Debug.Log("m_AngleCountUp = " + m_AngleCountUp);
                Debug.Log("m_AngleCountDown = " + m_AngleCountDown);
                // Leaving SPEEDDOWN makes the callback fire once.
                m_State = State.READY;
                if(m_OnComplete != null)
                {
                    m_OnComplete();
                }
            }
            TryPlayTickAudio(m_AngleCountUp + m_AngleCountDown);
        }
    }

    void TryPlayTickAudio(float angle)
    {
        float delta = angle - m_LastAudioAngle;
        if(Mathf.Abs(delta) > m_GridAngle)
        {
            m_LastAudioAngle = angle;
            SoundManager.PlayOnce(m_Audio);
        }
    }
}
