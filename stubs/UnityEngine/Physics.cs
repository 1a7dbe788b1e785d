// Stand-in for the engine's 2D colliders: they hold their shape, and nothing collides.
namespace UnityEngine
{
    public class Collider2D : Behaviour { }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public sealed class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
        public int pointCount { get { return points.Length; } }
    }
}
