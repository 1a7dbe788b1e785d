using UnityEngine;
using System.Collections.Generic;

namespace CubicSpline
{
    /// <summary>
    /// Reused float arrays. An acquired array may be longer than asked for, so callers pass the
    /// count they use along with it.
    /// </summary>
    public static class FloatArrayCache
    {
        private static List<float[]> m_Free = new List<float[]>();

        public static float[] Acquire(int minLength)
        {
            for (int i = m_Free.Count - 1; i >= 0; i--)
            {
                float[] a = m_Free[i];
                if (a.Length >= minLength)
                {
                    m_Free.RemoveAt(i);
                    return a;
                }
            }
            return new float[Mathf.Max(minLength, 16)];
        }

        public static void Release(float[] a)
        {
            if (a != null)
                m_Free.Add(a);
        }
    }

    /// <summary>
    /// Natural cubic spline through a polyline, parametrised by chord length.
    /// </summary>
    public class CubicSpline
    {
        /// <summary>
        /// Resamples the n points (x, y) every dt along the curve, from the first point to the last
        /// (the last step may be shorter), into xs and ys from FloatArrayCache, which the caller
        /// releases. Repeated points are skipped. Returns the curve length.
        /// </summary>
        public static float FitParametricDt(int n, float[] x, float[] y, float dt, out int count, out float[] xs, out float[] ys)
        {
            float[] t = FloatArrayCache.Acquire(n);
            float[] px = FloatArrayCache.Acquire(n);
            float[] py = FloatArrayCache.Acquire(n);
            int m = 0;
            for (int i = 0; i < n; i++)
            {
                if (m > 0)
                {
                    float d = new Vector2(x[i] - px[m - 1], y[i] - py[m - 1]).magnitude;
                    if (d < 0.00001f)
                        continue;
                    t[m] = t[m - 1] + d;
                }
                else
                {
                    t[0] = 0;
                }
                px[m] = x[i];
                py[m] = y[i];
                m++;
            }

            float length = m > 0 ? t[m - 1] : 0;
            dt = Mathf.Max(dt, 0.0001f);
            count = m == 0 ? 0 : Mathf.CeilToInt(length / dt - 0.001f) + 1;
            xs = FloatArrayCache.Acquire(count);
            ys = FloatArrayCache.Acquire(count);
            float[] mx = SecondDerivatives(t, px, m);
            float[] my = SecondDerivatives(t, py, m);

            int seg = 0;
            for (int k = 0; k < count; k++)
            {
                float s = Mathf.Min(k * dt, length);
                if (m < 2)
                {
                    xs[k] = px[0];
                    ys[k] = py[0];
                    continue;
                }
                while (seg < m - 2 && s > t[seg + 1])
                    seg++;
                xs[k] = Evaluate(t, px, mx, seg, s);
                ys[k] = Evaluate(t, py, my, seg, s);
            }

            FloatArrayCache.Release(mx);
            FloatArrayCache.Release(my);
            FloatArrayCache.Release(t);
            FloatArrayCache.Release(px);
            FloatArrayCache.Release(py);
            return length;
        }

        /// <summary>
        /// Second derivatives at the knots, zero at both ends, by the tridiagonal (Thomas) solve.
        /// </summary>
        static float[] SecondDerivatives(float[] t, float[] p, int m)
        {
            float[] M = FloatArrayCache.Acquire(m);
            float[] c = FloatArrayCache.Acquire(m);
            if (m > 0)
            {
                M[0] = 0;
                M[m - 1] = 0;
            }
            c[0] = 0;
            for (int i = 1; i < m - 1; i++)
            {
                float h0 = t[i] - t[i - 1], h1 = t[i + 1] - t[i];
                float rhs = 6 * ((p[i + 1] - p[i]) / h1 - (p[i] - p[i - 1]) / h0);
                float den = 2 * (h0 + h1) - h0 * c[i - 1];
                c[i] = h1 / den;
                M[i] = (rhs - h0 * M[i - 1]) / den;
            }
            for (int i = m - 3; i >= 1; i--)
                M[i] -= c[i] * M[i + 1];
            FloatArrayCache.Release(c);
            return M;
        }

        static float Evaluate(float[] t, float[] p, float[] M, int j, float s)
        {
            float h = t[j + 1] - t[j];
            float a = (t[j + 1] - s) / h, b = (s - t[j]) / h;
            return a * p[j] + b * p[j + 1] + ((a * a * a - a) * M[j] + (b * b * b - b) * M[j + 1]) * h * h / 6;
        }
    }
}
