/*
 * Keeps the client-side beans in a spatial container and draws them each frame as one batched mesh
 * of textured quads. Network handlers add beans, stop their circling, mark them devoured or
 * reconcile them against a full list. Update then moves each bean, either orbiting its spawn point
 * or flying toward the slither that ate it, and removes it once its scale goes negative. Devoured
 * IDs are remembered so a later refresh does not add them again. The container is created lazily
 * when the first bean is added, with bounds taken from the scene radius.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class BeanManager : MonoBehaviour
{
    /// <summary>
    /// Per-bean state; ID and Position give the spatial container the server ID and the current
    /// animated position.
    /// </summary>
    public class Bean:SpatialBased
    {
        public GameMessages.BeanInfo info;
        public Vector2 pos;
        public float bornTime;
        public float devouredTime;

        public float circlingRadius;
        public float circlingPeriod;
        public float circlingPhase;

        /// <summary>
        /// Distance from the eater's head at the moment of devouring; DevouredMove divides the live
        /// distance by it to pick a point on the scale curve.
        /// </summary>
        public float devouredDistance;

        public bool devoured;
        public bool kill;
        public SlitherBody devouredTarget;

        /// <summary>
        /// Lower-left corner of this bean's 0.2 by 0.2 cell in the texture atlas.
        /// </summary>
        public Vector2 uv;

        public override uint ID { get { return info.id; } }
        public override Vector2 Position { get { return pos; } }
    }


    /// <summary>
    /// Set in Awake; the scene's network handlers reach the manager through it.
    /// </summary>
    public static BeanManager Inst;

    public float m_BeanRadius = 0.2f;
    public float m_StartScaleTweenDuration = 0.4f;
    public float m_MaxDevouredDistance = 2.5f;
    public Vector2 m_DevouredCenterOffset = new Vector2(1, 0);
    public AnimationCurve m_DevouredSpeed;
    public AnimationCurve m_DevouredSpeedKill;
    public AnimationCurve m_DevouredScale;
    public AnimationCurve m_DevouredScaleKill;
    public AnimationCurve m_ValueScale;
    public AnimationCurve m_RandomCircleRadius;
    public AnimationCurve m_RandomCirclePeriod;

    private System.Random m_RandomNumber = new System.Random();
    private SpatialItemContainer<Bean> m_Beans = new SpatialItemContainer<Bean>();
    private MeshFilter m_MeshFilter;
    private Mesh m_Mesh;
    private List<Vector3> m_Vertices = new List<Vector3>();
    private List<Vector2> m_UVs = new List<Vector2>();
    private List<Color> m_Colors = new List<Color>();
    private List<int> m_Triangles = new List<int>();
    /// <summary>
    /// IDs that have been passed to DevoureBean, kept until Clear so that Refresh does not add back
    /// a bean that was eaten.
    /// </summary>
    private HashSet<uint> m_DevouredBeanIds = new HashSet<uint>();


    /// <summary>
    /// Five offsets per axis give 25 possible atlas cells; AddQuad spans exactly one 0.2-wide cell
    /// from the chosen corner.
    /// </summary>
    private static float[] uv_x = new float[] { 0, 0.2f, 0.4f, 0.6f, 0.8f };
    private static float[] uv_y = new float[] { 0, 0.2f, 0.4f, 0.6f, 0.8f };

    /// <summary>
    /// The mesh is created once here and its contents are replaced every frame by Update.
    /// </summary>
    private void Awake()
    {
        m_MeshFilter = GetComponent<MeshFilter>();
        m_Mesh = new Mesh();
        m_Mesh.name = name;
        m_MeshFilter.mesh = m_Mesh;
        Inst = this;
    }

    /// <summary>
    /// Runs once per container lifetime. A scene radius of 0.01 or less gets fixed bounds of plus
    /// and minus 1000000; otherwise the bounds come from twice the radius.
    /// </summary>
    private void Initialize()
    {
        if(!m_Beans.IsInitialized)
        {
            if(InGameScene.Inst.Radius <= 0.01f)
                m_Beans.Initialize(-Vector2.one * 1000000, Vector2.one * 1000000, 8, 8);
            else
                m_Beans.Initialize(Vector2.zero, Vector2.one * InGameScene.Inst.Radius * 2, 8, 8);
        }
    }

    /// <summary>
    /// Circling radius and period sample their curves at random points in 0..1, and the random
    /// phase starts the bean at a random spot on its orbit, so neighbouring beans do not move in
    /// step.
    /// </summary>
    public void AddBean(GameMessages.BeanInfo info)
    {
        Initialize();
        var bean = new Bean();
        bean.info = info;
        bean.bornTime = Time.time;
        bean.circlingPhase = UnityEngine.Random.Range(0f, 1f);
        bean.circlingRadius = m_RandomCircleRadius.Evaluate(UnityEngine.Random.Range(0f, 1f));
        bean.circlingPeriod = m_RandomCirclePeriod.Evaluate(UnityEngine.Random.Range(0f, 1f));
        bean.pos = info.pos;
        bean.uv = new Vector2(uv_x[m_RandomNumber.Next(uv_x.Length)], uv_y[m_RandomNumber.Next(uv_y.Length)]);
        m_Beans.Add(bean);
    }

    /// <summary>
    /// Sets the circling radius to zero for each listed bean, so LocalCircling holds it at its
    /// spawn position; unknown IDs are skipped.
    /// </summary>
    public void UpdateBean(GameMessages.BeanFromSlitherInfo info)
    {
        for (int i = 0; i < info.beanIDs.Length; i++)
        {
            var cid = info.beanIDs[i];
            var bean = m_Beans.Find(cid);
            if (bean != null)
                bean.circlingRadius = 0;
        }
    }

    /// <summary>
    /// Ignores unknown and already devoured beans, so a repeated message does not restart the
    /// animation. With a null target the stored distance is 0 and DevouredMove only fades the bean.
    /// </summary>
    public void DevoureBean(uint id, SlitherBody target, bool kill)
    {
        var bean = m_Beans.Find(id);
        if (bean != null && !bean.devoured)
        {
            bean.devoured = true;
            bean.kill = kill;
            bean.devouredTime = Time.time;
            bean.devouredTarget = target;
            bean.devouredDistance = target != null ? Vector2.Distance(bean.pos, target.m_Head.position):0;
            m_DevouredBeanIds.Add(id);
        }
    }

    /// <summary>
    /// Reconciles with a full server list. Local beans missing from the list are marked devoured
    /// with no target, so they fade out in Update. Then every listed bean whose ID was never
    /// devoured goes to AddBean. ContainesBeanID scans the list linearly once for each local bean.
    /// </summary>
    public void Refresh(GameMessages.BeanInfo[] list)
    {
        var it = m_Beans.All().First;
        while (it != null)
        {
            var bean = it.Value;
            var id = bean.info.id;

            if (!bean.devoured && !ContainesBeanID(list, id))
            {
                bean.devoured = true;
                bean.kill = false;
                bean.devouredTime = Time.time;
                bean.devouredTarget = null;
                bean.devouredDistance = 0;
            }

            it = it.Next;
        }

        for (int i = 0; i < list.Length; i++)
            if (!m_DevouredBeanIds.Contains(list[i].id))
                AddBean(list[i]);
    }

    /// <summary>
    /// Keeps beans within radius of center that are not devoured and whose direction from center
    /// has a dot product with dir of at least theta. With dir normalised, theta works as a cosine:
    /// 0.5 keeps beans within 60 degrees of dir. A bean exactly at center normalises to zero, gives
    /// a dot of 0, and survives only if theta is 0 or less.
    /// </summary>
    public List<Bean> FindOverlapBeans(Vector2 center, Vector2 dir, float radius, float theta)
    {
        var result = m_Beans.FindInRange(center, radius);
        int i = 0;
        while(i < result.Count)
        {
            var u = (result[i].pos - center).normalized;
            var v = Vector2.Dot(u, dir);
            if(result[i].devoured || v < theta)
                result.RemoveAt(i);
            else
                ++i;
        }
        return result;
    }

    public void Clear()
    {
        m_Beans.Clear();
        m_DevouredBeanIds.Clear();
    }

    public int BeanCount { get { return m_Beans.Count; } }

    private bool ContainesBeanID(GameMessages.BeanInfo[] data, uint id)
    {
        for (int i = 0; i < data.Length; i++)
            if (data[i].id == id)
                return true;
        return false;
    }

    /// <summary>
    /// Rebuilds the whole mesh from scratch each frame, so a bean disappears from the screen in the
    /// same frame it is removed.
    /// </summary>
    private void Update()
    {
        var viewWorld = PlayerCamera.Inst.ViewAABB;
        viewWorld.Enlarge(1 + m_BeanRadius * 2);

        m_Vertices.Clear();
        m_UVs.Clear();
        m_Colors.Clear();
        m_Triangles.Clear();

        var it = m_Beans.All().First;
        while (it != null)
        {
            var bean = it.Value;

            // Grow-in factor times the value curve: a bean born 0.2 s ago with a 0.4 s duration is
            // drawn at half its value-based size.
            var scale = Mathf.Clamp01((Time.time - bean.bornTime) / m_StartScaleTweenDuration) * m_ValueScale.Evaluate(bean.info.value);

            // Advance before the possible Remove below, so the walk continues from the next node.
            it = it.Next;

            if(bean.devoured)
                scale *= DevouredMove(bean);
            else
                LocalCircling(bean);
            
            // Only beans inside the enlarged view and with a positive scale are drawn; a scale of
            // exactly 0 is neither drawn nor removed.
            if (viewWorld.Contains(bean.pos) && scale > 0)
                AddQuad(bean.pos, m_BeanRadius * scale, m_Triangles, bean.uv);

            // A negative scale from DevouredMove ends the bean, and the eater is notified before
            // the removal.
            if (scale < 0)
            {
                if(bean.devouredTarget != null)
                    bean.devouredTarget.OnDevoured(bean);
                m_Beans.Remove(bean.ID);
            }
        }

        m_Mesh.Clear();
        m_Mesh.SetVertices(m_Vertices);
        m_Mesh.SetColors(m_Colors);
        m_Mesh.SetUVs(0, m_UVs);
        m_Mesh.SetTriangles(m_Triangles, 0);
        m_Mesh.RecalculateBounds();
    }

    /// <summary>
    /// Appends one quad of half-size r: four corners, four UVs spanning one 0.2 atlas cell, and two
    /// triangles (0,1,3) and (1,2,3) that share the diagonal from top-left to bottom-right.
    /// </summary>
    private void AddQuad(Vector3 pos, float r, List<int> triangles, Vector2 uv)
    {
        int count = m_Vertices.Count;
        m_Vertices.Add(pos + new Vector3(-r, -r, 0));
        m_Vertices.Add(pos + new Vector3(-r, r, 0));
        m_Vertices.Add(pos + new Vector3(r, r, 0));
        m_Vertices.Add(pos + new Vector3(r, -r, 0));

        m_UVs.Add(new Vector2(uv.x, uv.y));
        m_UVs.Add(new Vector2(uv.x, uv.y + 0.2f));
        m_UVs.Add(new Vector2(uv.x + 0.2f, uv.y + 0.2f));
        m_UVs.Add(new Vector2(uv.x + 0.2f, uv.y));

        triangles.Add(count);
        triangles.Add(count + 1);
        triangles.Add(count + 3);
        triangles.Add(count + 1);
        triangles.Add(count + 2);
        triangles.Add(count + 3);
    }

    /// <summary>
    /// Returns a scale multiplier; any negative result tells Update to remove the bean.
    /// </summary>
    private float DevouredMove(Bean bean)
    {
        // Without an eater the bean only shrinks: 1 at the devour moment, 0.5 after half the
        // duration, and negative after the full duration.
        if (bean.devouredTarget == null)
            return Mathf.Min(1, 1 - (Time.time - bean.devouredTime) / m_StartScaleTweenDuration);

        var body = bean.devouredTarget;
        var to = (Vector2)body.GetDevouredCenter();
        var dir = to - bean.pos;
        float distance = dir.magnitude;

        // A bean too far from the eater's devoured center is removed at once.
        if (distance > m_MaxDevouredDistance)
            return -1;

        var dirNorm = dir / distance;
        // Measures how far the bean lies ahead along the head's up direction, and is 0 when it is
        // beside or behind. Adding the body's velocity in that proportion lets beans in front keep
        // pace with a fast slither.
        var dot = Mathf.Max(Vector2.Dot(dirNorm, body.m_Head.up), 0);
        float localTime = Time.time - bean.devouredTime;
        var devouredSpeedCurve = bean.kill ? m_DevouredSpeedKill : m_DevouredSpeed;
        // Speed toward the center is the curve value at the time since devouring plus half the
        // body's speed.
        var sp = (devouredSpeedCurve.Evaluate(localTime) + body.Speed.magnitude * 0.5f) * dirNorm + body.Speed * dot;

        bean.pos += sp * Time.deltaTime;

        // Finishes once the center is within two frames of travel at the current speed.
        if (distance < sp.magnitude * Time.deltaTime * 2)
            return -1;

        var devouredScaleCurve = bean.kill ? m_DevouredScaleKill : m_DevouredScale;
        // Shrinks with relative distance: a bean that started 2 units away and is now 1 unit away
        // reads the curve at 0.5.
        return devouredScaleCurve.Evaluate(Mathf.Clamp01(distance / bean.devouredDistance));
    }

    /// <summary>
    /// Orbits the spawn point info.pos. With period 2, phase 0 and 1 s elapsed, t is about 3.14 and
    /// the offset is about (0, -radius).
    /// </summary>
    private void LocalCircling(Bean bean)
    {
        float t = 2 * 3.14f * ((Time.time - bean.bornTime) / bean.circlingPeriod + bean.circlingPhase);
        var x = bean.circlingRadius * Mathf.Sin(t);
        var y = bean.circlingRadius * Mathf.Cos(t);
        bean.pos = bean.info.pos + new Vector2(x, y);
    }


    /// <summary>
    /// Editor aid: while playing, outlines each bean with its base radius.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (Application.isPlaying)
        {
            var it = m_Beans.All().First;
            while (it != null)
            {
                Gizmos.DrawWireSphere(it.Value.pos, m_BeanRadius);
                it = it.Next;
            }
        }
    }
}
