// Stand-in for the engine's built-in components: CanvasGroup, Camera, Renderer/SpriteRenderer and AudioSource. They hold their data and draw or play nothing.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public static Camera main { get { foreach (GameObject go in Engine.AllObjects()) if (go.tag == "MainCamera" && go.activeInHierarchy) return go.GetComponent<Camera>(); return null; } }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
    }
}
namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }
}
