using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Vector helpers (component-wise, also as Vector2 extensions), hashing and string helpers.
/// </summary>
public static class MathUtility
{
    // the direction turned a quarter clockwise
    public static Vector2 Right(Vector2 dir)
    {
        return new Vector2(dir.y, -dir.x);
    }

    public static Vector3 ExpandZ(Vector2 v, float z)
    {
        return new Vector3(v.x, v.y, z);
    }

    public static Vector3 Floor(Vector3 v)
    {
        return new Vector3(Mathf.Floor(v.x), Mathf.Floor(v.y), Mathf.Floor(v.z));
    }

    public static Vector2 Div(this Vector2 a, Vector2 b)
    {
        return new Vector2(a.x / b.x, a.y / b.y);
    }

    public static Vector3 Div(Vector3 a, Vector3 b)
    {
        return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }

    public static Vector2 Mul(this Vector2 a, Vector2 b)
    {
        return new Vector2(a.x * b.x, a.y * b.y);
    }

    public static Vector3 Mul(Vector3 a, Vector3 b)
    {
        return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    // per component, unclamped
    public static Vector2 Lerp(Vector2 a, Vector2 b, Vector2 t)
    {
        return a + Mul(b - a, t);
    }

    /// <summary>
    /// Stretches v to at least min long; a zero vector stays zero.
    /// </summary>
    public static Vector2 ClampMagnitudeMin(this Vector2 v, float min)
    {
        float length = v.magnitude;
        if (length >= min || length == 0f)
            return v;
        return v * (min / length);
    }

    /// <summary>
    /// The world box an unrotated orthographic camera sees.
    /// </summary>
    public static AABB Camra2DWorldAABB(Camera camera)
    {
        Vector3 center = camera.transform.position;
        Vector3 half = new Vector3(camera.orthographicSize * camera.aspect, camera.orthographicSize, 0f);
        return new AABB(center - half, center + half);
    }

    public static long NowInMillisecond
    {
        get { return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond; }
    }

    /// <summary>
    /// One (time, value) pair per key, for the native side.
    /// </summary>
    public static Vector2[] SampleCurveKeys(AnimationCurve curve)
    {
        Keyframe[] keys = curve.keys;
        Vector2[] v = new Vector2[keys.Length];
        for (int i = 0; i < keys.Length; i++)
            v[i] = new Vector2(keys[i].time, keys[i].value);
        return v;
    }

    public static string SHA1Encode(string s)
    {
        return SHA1Encode(Encoding.UTF8.GetBytes(s));
    }

    // lowercase hex
    public static string SHA1Encode(byte[] data)
    {
        return Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(data)).ToLowerInvariant();
    }

    /// <summary>
    /// Length counting each non-ASCII (wide) character as 2.
    /// </summary>
    public static int CalculateStringLengthInAscii(string s)
    {
        int length = 0;
        for (int i = 0; i < s.Length; i++)
            length += s[i] < 128 ? 1 : 2;
        return length;
    }

    // "第12名" gives "12"
    public static string ExtractNumbers(string s)
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] >= '0' && s[i] <= '9')
                sb.Append(s[i]);
        }
        return sb.ToString();
    }
}
