// Stand-in for the engine's Mesh, MeshFilter, MeshRenderer, Graphics and Gizmos: meshes hold their data; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];
        public Bounds bounds;

        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
        public void SetVertices(List<Vector3> v) { vertices = v.ToArray(); }
        /// <summary>
        /// Only channel 0 is kept and other channels are dropped, while Unity stores them as
        /// further UV sets.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> v) { if (channel == 0) uv = v.ToArray(); }
        public void SetColors(List<Color> v) { colors = v.ToArray(); }
        /// <summary>
        /// The submesh index is ignored and the list replaces all triangles, and bounds are left as
        /// they were, while Unity sets only that submesh and by default recalculates bounds.
        /// </summary>
        public void SetTriangles(List<int> t, int submesh) { triangles = t.ToArray(); }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = default(Bounds); return; }
            Vector3 lo = vertices[0], hi = vertices[0];
            foreach (Vector3 p in vertices)
            {
                lo = new Vector3(Mathf.Min(lo.x, p.x), Mathf.Min(lo.y, p.y), Mathf.Min(lo.z, p.z));
                hi = new Vector3(Mathf.Max(hi.x, p.x), Mathf.Max(hi.y, p.y), Mathf.Max(hi.z, p.z));
            }
            bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public sealed class MeshRenderer : Renderer { }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : System.Attribute { }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class AddComponentMenu : System.Attribute { public AddComponentMenu(string menuName) { } }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class HideInInspector : System.Attribute { }
}
