/*
 * Builds two meshes for a slither from its node positions: one for the body and one for a pulsing
 * glow. Each refresh first picks a body and a glow atlas id for every node from the skin table. It
 * then walks the nodes from tail to head, skips nodes outside the enlarged camera view, and emits
 * one square quad per node, with atlas UVs and a brightness value packed into each vertex's z. The
 * working lists are static and cleared on every pass, so all instances share them and each
 * instance fills its meshes before another rebuilds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SlitherNodeBody : SlitherBody
{
    const int cache = 500;
    static List<Vector3> m_VerticesBody = new List<Vector3>(cache);
    static List<Vector3> m_VerticesGlow = new List<Vector3>(cache);
    static List<Vector2> m_UVsBody = new List<Vector2>(cache);
    static List<Vector2> m_UVsGlow = new List<Vector2>(cache);
    static List<int> m_TrianglesBody = new List<int>(cache);
    static List<int> m_TrianglesGlow = new List<int>(cache);
    static List<int> m_BodyIds = new List<int>(cache);
    static List<int> m_GlowIds = new List<int>(cache);

    /// <summary>
    /// Set only when the skin entry is found, so an unknown skin id keeps the previous value; when
    /// true, node 0 is left out of the body mesh.
    /// </summary>
    bool m_UseHeadSprite;

    protected override bool UpdateMeshes(Mesh meshBody, Mesh meshGlow)
    {
        // Must run first, because the mesh pass indexes m_BodyIds and m_GlowIds by node index.
        UpdateSkinArray();
        UpdateMeshes();

        SetMesh(meshBody, m_VerticesBody, m_UVsBody, m_TrianglesBody);
        SetMesh(meshGlow, m_VerticesGlow, m_UVsGlow, m_TrianglesGlow);

        return m_VerticesBody.Count > 0;
    }

    void SetMesh(Mesh mesh, List<Vector3> v, List<Vector2> uvs, List<int> tri)
    {
        mesh.Clear();
        mesh.SetVertices(v);
        mesh.SetUVs(0, uvs);
        mesh.SetTriangles(tri, 0);
    }

    void UpdateMeshes()
    {
        m_VerticesBody.Clear();
        m_UVsBody.Clear();
        m_TrianglesBody.Clear();
        m_VerticesGlow.Clear();
        m_UVsGlow.Clear();
        m_TrianglesGlow.Clear();

        AABB viewAABB = PlayerCamera.Inst.ViewAABB;
        float halfWidth = 0.5f * Width;
        List<Vector2> posList = PosList;

        // Kept below 1 because PackLight adds it to a whole-number brightness, and a value of 1
        // would spill into that integer part.
        float opacity = Mathf.Clamp(m_Opacity, 0, 0.999f);
        float glowHalfWidth = (1.0f + m_GlowWidth) * halfWidth;
        float glowOpacity = m_Opacity * m_GlowOpacity;
        int headIndex = m_UseHeadSprite ? 1 : 0;

        // Grown by the glow half width so that a node just outside the view still draws the edge
        // of its quad that is inside the view.
        viewAABB.Enlarge(glowHalfWidth);
        // Runs from the tail, so nodes nearer the head come later in the vertex and triangle
        // lists; it stops at index 1 when a head sprite replaces node 0.
        for (int i = posList.Count - 1; i >= headIndex; --i)
        {
            Vector2 pos = posList[i];
            if (!viewAABB.Contains(pos))
                continue;

            // The direction points from the previous node to this one, away from the head; node 0
            // has no previous node, so it uses the negated up axis of the head.
            Vector2 direction = i == 0 ? -(Vector2)m_Head.up : (posList[i] - posList[i - 1]).normalized;
            Vector2 normal = MathUtility.Right(direction);

            // Each quad is a square of side Width centred on the node, with p0 and p1 on the tail
            // side and p2 and p3 on the head side.
            Vector2 p0 = posList[i] + normal * halfWidth + direction * halfWidth;
            Vector2 p1 = posList[i] - normal * halfWidth + direction * halfWidth;
            Vector2 p2 = posList[i] + normal * halfWidth - direction * halfWidth;
            Vector2 p3 = posList[i] - normal * halfWidth - direction * halfWidth;
            int idxBase = m_VerticesBody.Count;

            // 决定当前这个节点的亮度信息
            float len = i * m_DensityInterval * Width;
            // len is the distance along the body; tail-side corners take the brightness at len +
            // Width and head-side corners at len.
            float lightValue3 = PackLight(m_LightParams, len + Width, opacity);
            float lightValue4 = PackLight(m_LightParams, len, opacity);

            // Body
            m_VerticesBody.Add(MathUtility.ExpandZ(p0, lightValue3));
            m_VerticesBody.Add(MathUtility.ExpandZ(p1, lightValue3));
            m_VerticesBody.Add(MathUtility.ExpandZ(p2, lightValue4));
            m_VerticesBody.Add(MathUtility.ExpandZ(p3, lightValue4));

            // UVs
            m_UVsBody.AddRange(AcquireCacheUVs(GameSettings.TexType.Skin, m_BodyIds[i]));

            //Triangles
            AddTriangle(m_TrianglesBody, idxBase);

            // 发光体
            if (glowOpacity <= 0) continue;
            // The phase grows with time, so the glow wave travels along the body at a rate set by
            // m_GlowParams.y; x scales length, z is the amplitude and w the offset.
            float phase = - m_GlowParams.y * Time.time;
            float glowValue = glowOpacity * (Mathf.Sin(len * m_GlowParams.x + phase) * m_GlowParams.z
                + m_GlowParams.w);
            // Nodes with no positive glow get no glow quad, so glow vertices do not line up with
            // body vertices, and idxBase is taken again from the glow list.
            if (glowValue <= 0) continue;
            idxBase = m_VerticesGlow.Count;

            p0 = posList[i] + normal * glowHalfWidth + direction * glowHalfWidth;
            p1 = posList[i] - normal * glowHalfWidth + direction * glowHalfWidth;
            p2 = posList[i] + normal * glowHalfWidth - direction * glowHalfWidth;
            p3 = posList[i] - normal * glowHalfWidth - direction * glowHalfWidth;
            m_VerticesGlow.Add(MathUtility.ExpandZ(p0, glowValue));
            m_VerticesGlow.Add(MathUtility.ExpandZ(p1, glowValue));
            m_VerticesGlow.Add(MathUtility.ExpandZ(p2, glowValue));
            m_VerticesGlow.Add(MathUtility.ExpandZ(p3, glowValue));

            // UVs
            m_UVsGlow.AddRange(AcquireCacheUVs(GameSettings.TexType.Glow, m_GlowIds[i]));

            // Triangles
            AddTriangle(m_TrianglesGlow, idxBase);
        }
    }

    /// <summary>
    /// Yields slot indices in runs: once a slot has been returned countArray[idx] times, Next moves
    /// to the next slot and wraps at the end. For {2,1} it returns 0,0,1,0,0,1. Begin must be
    /// called before Next.
    /// </summary>
    struct CountArray
    {
        int idx;
        int nodeCounter;
        int[] countArray;

        public void Begin(int[] a)
        {
            countArray = a;
            idx = 0;
            nodeCounter = 0;
        }

        public int Next()
        {
            if (nodeCounter >= countArray[idx])
            {
                idx = (idx + 1) % countArray.Length;
                nodeCounter = 0;
            }
            nodeCounter++;
            return idx;
        }
    }

    void UpdateSkinArray()
    {
        m_BodyIds.Clear();
        m_GlowIds.Clear();

        List<Vector2> posList = PosList;
        // When the skin id has no table entry, every node gets atlas id 0 for both body and glow.
        SkinInfo si = LocalResources.SkinTable.Find(m_SkinID);
        if (si == null)
        {
            IEnumerable<int>  a = Enumerable.Repeat(0, posList.Count);
            m_BodyIds.AddRange(a);
            m_GlowIds.AddRange(a);
        }
        else
        {
            CountArray skinArray = new CountArray();
            CountArray glowArray = new CountArray();
            m_UseHeadSprite = !string.IsNullOrEmpty(si.HeadSpritePath);
            skinArray.Begin(si.SkinCountArray);
            glowArray.Begin(si.GlowCountArray);

            for (int i = 0; i < posList.Count; ++i)
            {
                // The glow counter advances on every node, but the skin counter advances only on
                // nodes that fall through to the repeating pattern.
                int id2 = si.GlowIndexArray[glowArray.Next()];
                int id1;
                // Priority for the body id: head index on node 0, then 0 on node 0 when a head
                // sprite is used, then tail index on the last node, else the next pattern id. With
                // one node, the head rules win.
                if (si.HeadIndex >= 0 && i == 0)
                    id1 = si.HeadIndex;
                else if (m_UseHeadSprite && i == 0)
                    id1 = 0;
                else if (si.TailIndex >= 0 && i == posList.Count - 1)
                    id1 = si.TailIndex;
                else
                    id1 = si.SkinIndexArray[skinArray.Next()];
                m_BodyIds.Add(id1);
                m_GlowIds.Add(id2);
            }
        }
    }

    /// <summary>
    /// Four corner UVs per atlas id, with one dictionary per texture type indexed by the type's
    /// integer value; created on first use.
    /// </summary>
    static Dictionary<int, Vector2[]>[] m_CacheUVs;

    Vector2[] AcquireCacheUVs(GameSettings.TexType type, int id)
    {
        if (m_CacheUVs == null)
        {
            m_CacheUVs = new Dictionary<int, Vector2[]>[2];
            m_CacheUVs[0] = new Dictionary<int, Vector2[]>();
            m_CacheUVs[1] = new Dictionary<int, Vector2[]>();
        }

        Dictionary<int, Vector2[]> cacheMap = m_CacheUVs[(int)type];
        if (!cacheMap.ContainsKey(id))
        {
            Vector2[] uvs = new Vector2[4];
            uvs[0] = GameSettings.Inst.TransformUV(type, id, new Vector2(1, 1));
            uvs[1] = GameSettings.Inst.TransformUV(type, id, new Vector2(0, 1));
            uvs[2] = GameSettings.Inst.TransformUV(type, id, new Vector2(1, 0));
            uvs[3] = GameSettings.Inst.TransformUV(type, id, new Vector2(0, 0));
            cacheMap.Add(id, uvs);
        }

        // The cached array itself is returned; AddRange copies its values into the UV list.
        return cacheMap[id];
    }

    float PackLight(Vector3 param, float len, float opacity)
    {
        // The sine over length is scaled and offset by param.y and clamped to 0..1, then stored as
        // whole percent plus opacity; d 0.734 with opacity 0.5 packs to 73.5.
        float d = Mathf.Clamp01(Mathf.Sin(len * param.x + param.z) * param.y + param.y);
        return Mathf.Floor(d * 100.0f) + opacity;
    }

    void AddTriangle(List<int> triangles, int baseIdx)
    {
        // Two triangles, 0-2-1 and 1-2-3, cover the quad; their winding order decides which face
        // is front.
        triangles.Add(0 + baseIdx);
        triangles.Add(2 + baseIdx);
        triangles.Add(1 + baseIdx);
        triangles.Add(1 + baseIdx);
        triangles.Add(2 + baseIdx);
        triangles.Add(3 + baseIdx);
    }
}
