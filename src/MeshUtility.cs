using UnityEngine;
using System.Collections.Generic;

public static class MeshUtility
{
    /// <summary>
    /// A strip width wide along the shape's samples, in the shape's local space: two vertices per
    /// sample, u running 0..1 along the strip and v 0..1 across it.
    /// </summary>
    public static void SampleStripMesh(ShapeSampler ss, float width, List<Vector3> vertices, List<Vector2> uv, List<int> triangles)
    {
        List<Vector3> samples = ss.Sample();
        int n = samples.Count;
        float half = width * 0.5f;
        for (int i = 0; i < n; i++)
        {
            Vector3 p = ss.transform.InverseTransformPoint(samples[i]);
            Vector2 dir = ((Vector2)ss.transform.InverseTransformPoint(samples[Mathf.Min(i + 1, n - 1)])
                - (Vector2)ss.transform.InverseTransformPoint(samples[Mathf.Max(i - 1, 0)])).normalized;
            Vector3 side = new Vector3(-dir.y, dir.x, 0) * half;
            float u = n > 1 ? i / (float)(n - 1) : 0;
            vertices.Add(p - side);
            vertices.Add(p + side);
            uv.Add(new Vector2(u, 0));
            uv.Add(new Vector2(u, 1));
            if (i > 0)
            {
                int b = vertices.Count - 4;
                triangles.Add(b);
                triangles.Add(b + 1);
                triangles.Add(b + 2);
                triangles.Add(b + 1);
                triangles.Add(b + 3);
                triangles.Add(b + 2);
            }
        }
    }
}
