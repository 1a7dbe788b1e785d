using UnityEngine;

/// <summary>
/// The game camera. Slithers and beans are built and drawn only inside its view box.
/// </summary>
[RequireComponent(typeof(Camera))]
public class PlayerCamera : MonoBehaviour
{
    public static PlayerCamera Inst;

    private Camera m_Camera;

    void Awake()
    {
        Inst = this;
        m_Camera = GetComponent<Camera>();
    }

    /// <summary>
    /// The world rectangle the orthographic camera sees, returned by value.
    /// </summary>
    public AABB ViewAABB
    {
        get { return MathUtility.Camra2DWorldAABB(m_Camera); }
    }
}
