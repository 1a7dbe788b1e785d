using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Finds sprites by name: from m_Sprites, else from Resources/Sprites. Made on first use when no
/// scene holds one.
/// </summary>
public class SpriteSource : MonoBehaviour
{
    public Sprite[] m_Sprites;

    Dictionary<string, Sprite> m_Dict;
    static SpriteSource s_Inst;

    public static SpriteSource Inst
    {
        get
        {
            if (s_Inst == null)
            {
                s_Inst = new GameObject("SpriteSource").AddComponent<SpriteSource>();
                DontDestroyOnLoad(s_Inst.gameObject);
            }
            return s_Inst;
        }
    }

    void Awake()
    {
        s_Inst = this;
    }

    /// <summary>
    /// null when there is no sprite of that name.
    /// </summary>
    public Sprite FindSprite(string name)
    {
        if (m_Dict == null)
        {
            m_Dict = new Dictionary<string, Sprite>();
            if (m_Sprites != null)
            {
                for (int i = 0; i < m_Sprites.Length; i++)
                {
                    if (m_Sprites[i] != null)
                        m_Dict[m_Sprites[i].name] = m_Sprites[i];
                }
            }
        }
        if (string.IsNullOrEmpty(name))
            return null;
        Sprite sprite;
        if (!m_Dict.TryGetValue(name, out sprite))
        {
            sprite = Resources.Load<Sprite>("Sprites/" + name);
            m_Dict[name] = sprite;
        }
        return sprite;
    }
}
