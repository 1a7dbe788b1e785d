/*
 * Drives one snake body on screen from server data. SetHead and SetBody supply the target speed,
 * width and raw body points. On each in-view Update, the raw points are resampled by cubic spline
 * into m_TargetPosList; the drawn list m_PosList is grown or trimmed toward that length,
 * optionally advanced by local simulation, and eased toward the targets. The head transform and
 * the bounds then follow m_PosList, and mesh building is left to UpdateMeshes, whose result
 * becomes Visible. Out of view, the renderers and the head are switched off and the head only
 * tracks the first raw point. InView stays false until SetBody has given at least two points.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlitherBody : MonoBehaviour {
    public Transform m_Head;
    public float m_LinearInterpolationNormal = 1.5f;
    public float m_LinearInterpolationFast = 2.0f;
    public float m_AngularInterpolationNormal = 25.0f;
    public float m_AngularInterpolationFast = 25.0f;
    public float m_TailInterpolation = 2.0f;
    public float m_DensityInterval = 0.25f;

    public float m_ShadowWidth = 0.5f;
    public float m_GlowWidth = 1.0f;

    public float m_ShadowOpacity = 1.0f;
    public float m_Opacity = 1.0f;

    public float m_DieDestroyDelay = 1.0f;

    public GameObject m_EatEffectPrefab;
    public GameObject m_DieEffectPrefab;
    public GameObject m_ReSpawnEffectPrefab;

    public GameObject m_BodyObject;
    public GameObject m_GlowObject;

    public Material[] m_SkinAtlas;
    public int m_SkinID = 0;

    public Vector3 m_LightParams = new Vector3(1.0f, 0.2f, -1.68f);
    public Vector4 m_GlowParams = new Vector4(3.0f, 0.5f, 0.5f, 0.5f);

    public bool m_LocalSimulation = false;
    public float m_PredictionFactor = 1.0f;
    public float m_GlowOpacity = 1.0f;

    IList<Vector2> m_RawBodyPoints;
    Vector2 m_Speed;
    Vector2 m_TargetSpeed;
    Vector2 m_PredictSpeed;

    float m_Width = 0;
    float m_Length = 0;

    MeshRenderer m_MeshRendererBody;
    MeshRenderer m_MeshRendererGlow;
    SpriteRenderer m_HeadSprite;

    Mesh m_MeshBody;
    Mesh m_MeshGlow;

    Animator m_Animator;

    bool m_CurveDirty = false;

    bool m_LastInView;
    bool m_Visible;
    bool m_Dead = false;
    bool m_Accelarating = false;

    int m_SortingOrder = 0;

    List<Vector2> m_PosList = new List<Vector2>();
    List<Vector2> m_TargetPosList = new List<Vector2>();
    GameObject m_EatEffect;

    Bounds m_AABB;

    /// <summary>
    /// Gives the body and glow their own new meshes, which UpdateMeshes later fills. The head stays
    /// hidden until the first in-view Update enables it. m_BodyObject, m_GlowObject and m_Head must
    /// be assigned in the inspector.
    /// </summary>
    void Awake() {
        m_Animator = GetComponent<Animator>();

        m_MeshRendererBody = m_BodyObject.GetComponent<MeshRenderer>();
        m_MeshRendererGlow = m_GlowObject.GetComponent<MeshRenderer>();
        m_HeadSprite = m_Head.GetComponentInChildren<SpriteRenderer>(true);

        m_MeshBody = new Mesh();
        m_MeshBody.name = name;
        m_BodyObject.GetComponent<MeshFilter>().mesh = m_MeshBody;

        m_MeshGlow = new Mesh();
        m_MeshGlow.name = name;
        m_GlowObject.GetComponent<MeshFilter>().mesh = m_MeshGlow;

        m_Head.gameObject.SetActive(false);
    }

    void Start() {
        SetSkinID(m_SkinID);
    }

    void Update() {
        if (m_Animator != null)
            m_Animator.SetBool("Accelarate", m_Accelarating);

        // On the first in-view frame, OnEnterView copies the targets straight into m_PosList, so
        // the body does not ease in from old positions. Later frames resample only when SetBody
        // has marked the curve dirty.
        if (InView()) {
            if (!m_LastInView) {
                OnEnterView();
            } else {
                SyncBody();
            }

            // A dead body keeps its last drawn positions, but meshes and bounds are still rebuilt
            // each frame.
            if (!m_Dead) {
                UpdatePointCount();
                LocalSimulate();
                LinearInterpolation();
                UpdateTransform();
            }

            m_Visible = UpdateMeshes(m_MeshBody, m_MeshGlow);
            UpdateBounds(true);
            m_LastInView = true;

            m_MeshRendererBody.enabled = true;
            m_MeshRendererGlow.enabled = true;
            m_Head.gameObject.SetActive(true);
        } else {
            // Snapping speed to the target while hidden means the body shows no turn lag when it
            // comes back into view.
            m_Speed = m_TargetSpeed;

            m_LastInView = false;
            m_Visible = false;
            m_MeshRendererBody.enabled = false;
            m_MeshRendererGlow.enabled = false;
            m_Head.gameObject.SetActive(false);
            UpdateBounds(false);

            // Keep updated
            if (m_RawBodyPoints != null && m_RawBodyPoints.Count > 0) {
                Vector2 curHead = m_RawBodyPoints[0];
                m_Head.position = curHead;
                m_Head.rotation = GetRotation(m_TargetSpeed);
            }
        }
    }

    /// <summary>
    /// Spawns an eat effect only while none is held, parented to the head at local (0, 1, 0) so it
    /// moves and turns with the head.
    /// </summary>
    public void OnDevoured(BeanManager.Bean bean) {
        if (m_EatEffect == null && m_EatEffectPrefab != null) {
            m_EatEffect = PoolSpawner.Spawn(m_EatEffectPrefab);
            m_EatEffect.transform.SetParent(m_Head, false);
            m_EatEffect.transform.localPosition = new Vector3(0, 1.0f, 0);
        }
    }

    /// <summary>
    /// Before any body points exist, the head and speed are placed directly and the object is
    /// deactivated; the first SetBody activates it again. Speed goes through SetSpeed, so it
    /// becomes the target that LocalSimulate eases toward.
    /// </summary>
    public void SetHead(float width, Vector2 head, Vector2 speed, bool accelarating) {
        if (m_RawBodyPoints == null) {
            m_Head.position = head;
            m_Speed = speed;
            gameObject.SetActive(false); 
        }
        SetSpeed(speed);
        m_Width = width;
        m_Accelarating = accelarating;
    }

    /// <summary>
    /// On the first call the head is placed at points[0] and the object is activated. The respawn
    /// effect appears only while m_Length is under 1.05, which holds for a fresh component whose
    /// length is still 0. The caller's list reference is kept, and the dirty flag makes the next
    /// in-view frame resample it.
    /// </summary>
    public void SetBody(IList<Vector2> points) {
        if (m_RawBodyPoints == null) {
            m_Head.position = points[0];
            m_Head.rotation = GetRotation(m_TargetSpeed);

            if (m_ReSpawnEffectPrefab != null && m_Length < 1.05f) {
                GameObject reSpawnEffect = PoolSpawner.Spawn(m_ReSpawnEffectPrefab);
                reSpawnEffect.transform.position = m_Head.position;
            }

            gameObject.SetActive(true);
        }

        m_RawBodyPoints = points;
        m_CurveDirty = true;
    }

    /// <summary>
    /// Repeated calls do nothing after the first. The die effect appears only if the head is inside
    /// the camera view box, scaled by the head's lossyScale times min(width × 2.25 + 0.8, 5). For
    /// example, width 1 gives 3.05 and width 2 is capped at 5.
    /// </summary>
    public void Die() {
        if (m_Dead) {
            return;
        }

        m_Dead = true;
        if (gameObject.activeSelf && m_Animator != null) {
            m_Animator.SetTrigger("Die");
        }
        if (m_DieEffectPrefab != null && gameObject.activeSelf) {
            if (PlayerCamera.Inst.ViewAABB.Contains(m_Head.position)) {
                GameObject dieEffect = PoolSpawner.Spawn(m_DieEffectPrefab);
                dieEffect.transform.position = m_Head.position;
                dieEffect.transform.localScale = m_Head.transform.lossyScale * Mathf.Min((m_Width * 2.25f + 0.8f), 5.0f);
            }
        }
    }

    public List<Vector2> PosList {
        get { return m_PosList; }
    }
    public IList<Vector2> RawPoints {
        get { return m_RawBodyPoints; }
    }
    public Vector2 Speed {
        get { return m_Speed; }
        set { SetSpeed(value); }
    }
    public Vector2 PredictSpeed {
        get { return m_PredictSpeed; }
        set { m_PredictSpeed = value; }
    }
    public bool Accelarating {
        get { return m_Accelarating; }
        set { m_Accelarating = value; }
    }
    public float Width {
        get { return m_Width; }
    }
    public float Length {
        get { return m_Length; }
    }
    public bool Dead {
        get { return m_Dead; }
    }
    public bool Visible {
        get { return m_Visible; }
    }
    public int SortingOrder {
        get {
            return m_SortingOrder;
        }
        // The value is pushed to the head sprite and both mesh renderers only when it changes.
        set {
            if (m_SortingOrder != value) {
                m_HeadSprite.sortingOrder = value;
                m_MeshRendererBody.sortingOrder = value;
                m_MeshRendererGlow.sortingOrder = value;
                m_SortingOrder = value;
            }
        }
    }

    public bool DoNotCull {
        get;
        set;
    }

    public void SetSkinID(int skinID) {
        SetHeadSprite(skinID);
        this.m_SkinID = skinID;
    }

    /// <summary>
    /// The sprite is replaced only when a skin record with a non-empty head path exists. Without a
    /// record the atlas index falls back to 0, and an index past the end of m_SkinAtlas leaves the
    /// body material unchanged.
    /// </summary>
    void SetHeadSprite(int skinID) {
        SkinInfo data = LocalResources.SkinTable.Find(skinID);
        if (m_HeadSprite != null && data != null && !string.IsNullOrEmpty(data.HeadSpritePath)) {
            m_HeadSprite.sprite = SpriteSource.Inst.FindSprite(data.HeadSpritePath);
        }

        int atlasId = data != null ? data.AtlasId : 0;
        if (atlasId < m_SkinAtlas.Length) {
            m_MeshRendererBody.material = m_SkinAtlas[atlasId];
        }
    }

    void OnEnterView() {
        m_Speed = m_TargetSpeed;
        m_Head.position = m_RawBodyPoints[0];
        m_Head.rotation = GetRotation(m_TargetSpeed);

        // Resamples immediately and copies the result into the drawn list, so the body appears at
        // its sampled shape with no interpolation.
        SampleCurve(m_TargetPosList, m_RawBodyPoints, m_Width, out m_Length);

        m_PosList.Clear();
        m_PosList.AddRange(m_TargetPosList);

        m_CurveDirty = false;
    }

    private void SyncBody() {
        if (!m_CurveDirty) {
            return;
        }

        SampleCurve(m_TargetPosList, m_RawBodyPoints, m_Width, out m_Length);
        m_CurveDirty = false;
    }

    /// <summary>
    /// When m_DensityInterval is below 0.01, the raw points are copied and the reported length is
    /// 0. Otherwise the coordinates go into pooled arrays, and input is cut at the first point from
    /// index 2 on that lies within 0.001 units of its predecessor. The spline is then sampled at a
    /// spacing of width × m_DensityInterval; for example, width 2 and 0.25 give 0.5. All four
    /// pooled arrays are released once the output is copied.
    /// </summary>
    void SampleCurve(List<Vector2> outPos, IList<Vector2> curve, float width, out float length) {
        outPos.Clear();

        // Very low density.. direct copy
        if (m_DensityInterval < 0.01f) {
            outPos.AddRange(curve);
            length = 0.0f;
            return;
        }

        Vector2 lastPos = curve[0];

        int pointCounts = curve.Count;
        float[] cx = CubicSpline.FloatArrayCache.Acquire(pointCounts);
        float[] cy = CubicSpline.FloatArrayCache.Acquire(pointCounts);
        for (int i = 0; i < pointCounts; ++i) {
            cx[i] = curve[i].x;
            cy[i] = curve[i].y;
            // skip pole nodes
            if (i > 1) {
                Vector2 t = lastPos - curve[i];
                float squared = t.sqrMagnitude;
                if (squared < 0.000001f) {
                    pointCounts = i;
                    break;
                }
            }
            lastPos = curve[i];
        }

        float[] x, y;
        float v = width * m_DensityInterval;
        int n;
        length = CubicSpline.CubicSpline.FitParametricDt(
            pointCounts, cx, cy, v, out n, out x, out y
        );
        for (int i = 0; i < n; ++i) {
            outPos.Add(new Vector2(x[i], y[i]));
        }

        CubicSpline.FloatArrayCache.Release(x);
        CubicSpline.FloatArrayCache.Release(y);

        CubicSpline.FloatArrayCache.Release(cx);
        CubicSpline.FloatArrayCache.Release(cy);
    }

    /// <summary>
    /// Growth duplicates the last drawn point, so m_PosList must already hold a point, which
    /// OnEnterView guarantees. With m_TailInterpolation 0, extra points are cut at once. Otherwise
    /// only the last point slides toward its neighbour by deltaTime × tail × speed × 0.5 and is
    /// dropped within 0.01 units, so at most one point goes per frame. For example, dt 0.02, tail 2
    /// and speed 5 move it 0.1 units.
    /// </summary>
    void UpdatePointCount() {
        while (m_PosList.Count < m_TargetPosList.Count) {
            m_PosList.Add(m_PosList[m_PosList.Count - 1]);
        }

        // Fast shrink
        if (m_TailInterpolation == 0) {
            while (m_PosList.Count > m_TargetPosList.Count) {
                m_PosList.RemoveAt(m_PosList.Count - 1);
            }
        } else {
            // Try slash tail
            float slashRange = Time.deltaTime * m_TailInterpolation * m_Speed.magnitude * 0.5f;
            if (m_PosList.Count > m_TargetPosList.Count) {
                int i = m_PosList.Count - 1;
                m_PosList[i] = Vector2.MoveTowards(
                    m_PosList[i],
                    m_PosList[i - 1],
                    slashRange
                );
                if ((m_PosList[i - 1] - m_PosList[i]).sqrMagnitude < 0.0001f) {
                    m_PosList.RemoveAt(i);
                }
            }
        }
    }

    void LocalSimulate() {
        // Speed is first slerped toward PredictSpeed by m_PredictionFactor (1 replaces it fully),
        // then toward the target by deltaTime × turn rate. A zero normal rate turns this off even
        // when the fast rate is set.
        if (m_AngularInterpolationNormal > 0) {
            float angularInterpolation = m_Accelarating ? m_AngularInterpolationFast : m_AngularInterpolationNormal;

            m_Speed = Vector3.Slerp(m_Speed, m_PredictSpeed, m_PredictionFactor);
            m_Speed = Vector3.Slerp(m_Speed, m_TargetSpeed, Time.deltaTime * angularInterpolation);
        }

        // Splits this frame's movement into steps of one sample spacing. For example, a move of
        // 0.25 with spacing 0.1 gives length 2.5 and three steps with fractions 1, 1 and 0.5. Each
        // step pulls the body forward and moves the head by k_s × fraction / length, and the steps
        // add up to k_s. Zero speed gives zero steps, so the division never runs.
        if (m_LocalSimulation) {
            Vector2 k_s = Time.deltaTime * m_Speed;
            float actualDensityInterval = Mathf.Max(Width * m_DensityInterval, 0.001f);
            float length = k_s.magnitude / actualDensityInterval;
            int greaterIndex = Mathf.CeilToInt(length);
            for (int i = 0; i < greaterIndex; ++i) {
                float intermediateStep = Mathf.Min(length - i, 1.0f);
                UpdateBodyPoints(intermediateStep);
                m_PosList[0] += k_s * intermediateStep / length;
            }
        }
    }

    /// <summary>
    /// Walks from tail to head, so each point moves toward its predecessor's position from before
    /// that predecessor moves. A fraction of 1 puts every point on its predecessor's old place.
    /// </summary>
    void UpdateBodyPoints(float k_s) {
        for (int i = m_PosList.Count - 1; i >= 1; --i) {
            Vector2 cur = m_PosList[i];
            Vector2 last = m_PosList[i - 1];
            Vector2 direction = last - cur;
            cur += direction * k_s;
            m_PosList[i] = cur;
        }
    }

    /// <summary>
    /// With local simulation off and a zero rate, the targets are copied directly. Otherwise each
    /// point closes min(dt × rate, 1) of its gap; for example, dt 0.02 and rate 1.5 close 3%. Drawn
    /// points past the target count, left while the tail shrinks, are not eased.
    /// </summary>
    void LinearInterpolation() {
        if (!m_LocalSimulation && m_LinearInterpolationNormal == 0) {
            m_PosList.Clear();
            m_PosList.AddRange(m_TargetPosList);
            return;
        }

        float deltaTime = Time.deltaTime;
        float linearInterpolation = m_Accelarating ? m_LinearInterpolationFast : m_LinearInterpolationNormal;
        for (int i = 0; i < m_TargetPosList.Count; ++i) {
            Vector2 pos = m_PosList[i];
            Vector2 target = m_TargetPosList[i];
            Vector2 direction = target - pos;
            float lerpFactor = Mathf.Min(deltaTime * linearInterpolation, 1.0f);
            pos += direction * lerpFactor;
            m_PosList[i] = pos;
        }
    }

    /// <summary>
    /// With angular interpolation disabled, the new speed applies at once; otherwise LocalSimulate
    /// eases toward it.
    /// </summary>
    void SetSpeed(Vector2 speed) {
        m_TargetSpeed = speed;
        if (m_AngularInterpolationNormal == 0)
            m_Speed = speed;
    }

    /// <summary>
    /// The head faces along the first drawn segment and is scaled uniformly by width, so at least
    /// two drawn points are needed.
    /// </summary>
    void UpdateTransform() {
        Vector3 position = m_PosList[0];
        Quaternion rotation = GetRotation(m_PosList[0] - m_PosList[1]);
        m_Head.rotation = rotation;
        m_Head.position = position;
        m_Head.localScale = Vector3.one * Width;
    }

    /// <summary>
    /// Uses the drawn points in view and the raw points out of view, then pads the box by Width.
    /// With no points, the cleared box is only padded.
    /// </summary>
    void UpdateBounds(bool inView) {
        AABB2D aabb = new AABB2D();
        aabb.Clear();
        if (inView) {
            for (int i = 0; i < m_PosList.Count; ++i) {
                aabb.Encapsulate(m_PosList[i]);
            }
        } else if (m_RawBodyPoints != null) {
            for (int i = 0; i < m_RawBodyPoints.Count; ++i) {
                aabb.Encapsulate(m_RawBodyPoints[i]);
            }
        }
        aabb.Enlarge(Width);
        m_AABB = aabb;
    }

    bool InView() {
        // A body with fewer than two raw points is never in view, and DoNotCull only overrides the
        // camera tests after this.
        if (m_RawBodyPoints == null || m_RawBodyPoints.Count < 2 || Camera.main == null) {
            return false;
        }

        if (DoNotCull) {
            return true;
        }

        // Culling needs an orthographic camera looking straight down +Z (forward.z at least
        // 0.999); otherwise the body counts as out of view.
        if (!Camera.main.orthographic || Camera.main.transform.forward.z < (1.0f - 0.001f)) {
            return false;
        }

        // The body is in view if any raw point lies inside the camera box enlarged by 1 + width.
        AABB aabb = PlayerCamera.Inst.ViewAABB;
        aabb.Enlarge(1.0f + m_Width);

        for (int i = 0; i < m_RawBodyPoints.Count; ++i) {
            if (aabb.Contains(m_RawBodyPoints[i])) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The mouth point sits along the head's up axis at half width × offset.x + offset.y. For
    /// example, width 2 with offset (1, 0.5) puts it 1.5 units ahead of the head.
    /// </summary>
    public Vector3 GetDevouredCenter() {
        if (BeanManager.Inst == null) {
            return m_Head.position;
        }

        float size = Width * 0.5f;
        Vector2 offset = BeanManager.Inst.m_DevouredCenterOffset;
        return m_Head.position + m_Head.up * (size * offset.x + offset.y);
    }

    /// <summary>
    /// Reapplies the skin and runs a full Update at once, outside the normal frame loop.
    /// </summary>
    public void ForceUpdateMesh() {
        SetHeadSprite(m_SkinID);
        Update();
    }

    /// <summary>
    /// Returns a Z rotation measured from +Y: acos of the y component, negated when x is positive.
    /// So (0,1) gives 0°, (1,0) gives −90° and (−1,0) gives 90°; a zero vector normalizes to zero
    /// and gives 90°.
    /// </summary>
    Quaternion GetRotation(Vector2 speed) {
        Vector2 normalized = speed.normalized;
        float sinT = normalized.y;
        float sign = normalized.x > 0 ? -1 : 1.0f;
        float angle = Mathf.Acos(sinT) * sign;
        return Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg);
    }

    /// <summary>
    /// The base class builds nothing and returns false, so Visible stays false unless a subclass
    /// overrides this to fill the two meshes.
    /// </summary>
    protected virtual bool UpdateMeshes(Mesh meshBody, Mesh meshGlow) {
        return false;
    }

    public Bounds BodyBounds {
        get { return m_AABB; }
    }

    /// <summary>
    /// In play mode, draws a sphere at each raw point, a yellow cross at the mouth point and the
    /// stored bounds.
    /// </summary>
    void OnDrawGizmosSelected() {
        if (Application.isPlaying) {

            for (int i = 0; i < m_RawBodyPoints.Count; ++i) {
                Gizmos.DrawWireSphere(m_RawBodyPoints[i], Width * 0.5f);
            }

            Gizmos.color = Color.yellow;
            Vector3 maw = GetDevouredCenter();
            Vector3 right = m_Head.right;
            Vector3 up = m_Head.up;
            Gizmos.DrawLine(maw - right * 0.2f, maw + right * 0.2f);
            Gizmos.DrawLine(maw - up * 0.2f, maw + up * 0.2f);

            Gizmos.DrawWireCube(m_AABB.center, m_AABB.size);
        }
    }
}
