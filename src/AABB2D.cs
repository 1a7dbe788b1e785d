using UnityEngine;

/// <summary>
/// A 2D box that is grown point by point. Clear makes it empty (inverted), so the first Encapsulate
/// sets it to that point.
/// </summary>
public struct AABB2D
{
    public Vector2 Min;
    public Vector2 Max;

    public Vector2 size { get { return Max - Min; } }

    public void Clear()
    {
        Min = new Vector2(float.MaxValue, float.MaxValue);
        Max = new Vector2(float.MinValue, float.MinValue);
    }

    public void Encapsulate(Vector2 p)
    {
        Min = new Vector2(Mathf.Min(Min.x, p.x), Mathf.Min(Min.y, p.y));
        Max = new Vector2(Mathf.Max(Max.x, p.x), Mathf.Max(Max.y, p.y));
    }

    public void Enlarge(float d)
    {
        Min.x -= d;
        Min.y -= d;
        Max.x += d;
        Max.y += d;
    }

    /// <summary>
    /// Boxes that only touch count as intersecting.
    /// </summary>
    public bool Intersect(AABB2D other)
    {
        return Min.x <= other.Max.x && other.Min.x <= Max.x && Min.y <= other.Max.y && other.Min.y <= Max.y;
    }

    public static implicit operator Bounds(AABB2D b)
    {
        return new Bounds((b.Min + b.Max) * 0.5f, b.size);
    }
}
