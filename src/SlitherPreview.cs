/*
 * Drives a standalone slither body outside the game scene. It lays out a fixed number of points up
 * the y axis with a sideways sine swing, whose size along the body follows an animation curve. It
 * hands the points to the body and forces a mesh rebuild only when the skin id or the animation
 * time changes.
 */
using UnityEngine;

public class SlitherPreview : MonoBehaviour
{
    public AnimationCurve m_SwingMagnitude;
    public float m_Width = 0.3f;
    public float m_SwingPeriod = 1.0f;
    public float m_CurveFrequency = 1.0f;
    public int m_PointCount = 10;

    SlitherBody m_Body;
    Vector2[] m_BodyPoints;

    float m_LastAnimatingTime = -1;

    void Start()
    {
        m_Body = GetComponent<SlitherBody>();
        m_Body.DoNotCull = true;
        m_BodyPoints = new Vector2[m_PointCount];
        // The starting value of -1 in m_LastAnimatingTime makes this first call build the points
        // even at time 0.
        SetSkinID(0, 0);
    }

    void LateUpdate()
    {
        m_Body.m_Opacity = 1.0f;
    }

    void UpdateBody(float time)
    {
        for (int i = 0; i < m_PointCount; ++i)
        {
            Vector2 offset = new Vector2();
            float tangent = i * m_Width;
            float rate = i / (float)m_PointCount;
            // Spacing along y equals the width; the swing is the curve value at the point's
            // fraction of the body times the width, and 6.28 turns m_SwingPeriod into cycles per
            // time unit.
            offset.x = Mathf.Sin(tangent * m_CurveFrequency + time * m_SwingPeriod * 6.28f) * m_SwingMagnitude.Evaluate(rate) * m_Width;
            offset.y = tangent;
            m_BodyPoints[i] = offset;
        }

        m_Body.SetHead(m_Width, m_BodyPoints[0], Vector2.zero, false);
        m_Body.SetBody(m_BodyPoints);
    }

    public void SetSkinID(int skinID, float animatingTime)
    {
        bool changed = false;
        if (m_Body.m_SkinID != skinID)
        {
            m_Body.m_SkinID = skinID;
            changed = true;
        }

        if (animatingTime != m_LastAnimatingTime)
        {
            m_LastAnimatingTime = animatingTime;
            UpdateBody(animatingTime);
            changed = true;
        }

        if (changed)
            m_Body.ForceUpdateMesh();
    }
}
