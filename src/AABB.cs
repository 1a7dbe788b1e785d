using UnityEngine;

/// <summary>
/// A world box of the 2D game. It is a value type, so a caller can Enlarge its own copy; only x and
/// y are tested.
/// </summary>
public struct AABB
{
    public Vector3 Min;
    public Vector3 Max;

    public AABB(Vector3 min, Vector3 max)
    {
        Min = min;
        Max = max;
    }

    /// <summary>
    /// Grows the box by d on each side.
    /// </summary>
    public void Enlarge(float d)
    {
        Min.x -= d;
        Min.y -= d;
        Max.x += d;
        Max.y += d;
    }

    public bool Contains(Vector2 p)
    {
        return p.x >= Min.x && p.x <= Max.x && p.y >= Min.y && p.y <= Max.y;
    }
}
