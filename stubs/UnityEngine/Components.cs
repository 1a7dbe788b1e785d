// Stand-in for the engine's built-in components: CanvasGroup, Camera, Renderer/SpriteRenderer and AudioSource. They hold their data and draw or play nothing.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    public enum CameraClearFlags { Skybox = 1, Depth = 3 }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public float depth;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderTexture targetTexture;
        float m_Aspect;

        // Width over height of the target (the screen without a target texture), unless set.
        public float aspect { get { return m_Aspect > 0f ? m_Aspect : (float)PixelWidth / PixelHeight; } set { m_Aspect = value; } }
        int PixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        int PixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public void CopyFrom(Camera other)
        {
            orthographicSize = other.orthographicSize; orthographic = other.orthographic; depth = other.depth; cullingMask = other.cullingMask; clearFlags = other.clearFlags;
            targetTexture = other.targetTexture; m_Aspect = other.m_Aspect;
            transform.position = other.transform.position; transform.rotation = other.transform.rotation;
        }
        public void Render() { }
        // Orthographic: the view is 2 orthographicSize high and aspect times as wide, centred on the camera.
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(l.x / (2f * orthographicSize * aspect) + 0.5f, l.y / (2f * orthographicSize) + 0.5f, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float x = (s.x / PixelWidth - 0.5f) * 2f * orthographicSize * aspect, y = (s.y / PixelHeight - 0.5f) * 2f * orthographicSize;
            return transform.position + transform.rotation * new Vector3(x, y, s.z);
        }
        public static Camera main { get { foreach (GameObject go in Engine.AllObjects()) if (go.tag == "MainCamera" && go.activeInHierarchy) return go.GetComponent<Camera>(); return null; } }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        [SerializeField] Material m_Material;
        bool m_Instanced;

        // The renderer's own copy of its material, made on first use, as the engine does.
        public Material material
        {
            get
            {
                if (!m_Instanced) { m_Material = m_Material != null ? new Material(m_Material) : new Material((Shader)null); m_Instanced = true; }
                return m_Material;
            }
            set { m_Material = value; m_Instanced = true; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    // A region of a texture: rect and pivot in pixels; bounds in world units at pixelsPerUnit.
    public class Sprite : Object
    {
        Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        float m_PixelsPerUnit = 100f;

        public Rect rect { get { return m_Rect; } }
        public Vector2 pivot { get { return m_Pivot; } }
        public Bounds bounds
        {
            get { Vector2 s = m_Rect.size; return new Bounds((s * 0.5f - m_Pivot) / m_PixelsPerUnit, s / m_PixelsPerUnit); }
        }
    }
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = clip != null; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = clip != null; }
    }
}
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UnityEngine.EventSystems.UIBehaviour
    {
        static Material s_DefaultMaterial;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        // Without its own material a graphic uses the shared default one.
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : s_DefaultMaterial ?? (s_DefaultMaterial = new Material((Shader)null) { name = "Default UI Material" }); }
            set { m_Material = value; }
        }
        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }
}
