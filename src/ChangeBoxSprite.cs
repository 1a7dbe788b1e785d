using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puts one box's art on the animated chest rig: "_0" and "_2" are the closed layers, "_3" the open
/// one, as BoxSprite names them.
/// </summary>
public class ChangeBoxSprite : MonoBehaviour
{
    public Image m_Box1;
    public Image m_Box2;
    public Image m_BoxOpen;

    public void SetBoxId(int boxId)
    {
        BoxInfo info = LocalResources.BoxTable.Get(boxId);
        m_Box1.sprite = SpriteSource.Inst.FindSprite(info.Icon + "_0");
        m_Box2.sprite = SpriteSource.Inst.FindSprite(info.Icon + "_2");
        m_BoxOpen.sprite = SpriteSource.Inst.FindSprite(info.Icon + "_3");
    }
}
