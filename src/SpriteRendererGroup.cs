using UnityEngine;

/// <summary>
/// Gives every SpriteRenderer under it the alpha m_Alpha, each frame.
/// </summary>
public class SpriteRendererGroup : MonoBehaviour
{
    public float m_Alpha = 1f;

    void LateUpdate()
    {
        SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            Color c = renderers[i].color;
            c.a = m_Alpha;
            renderers[i].color = c;
        }
    }
}
