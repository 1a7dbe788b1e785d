/*
 * After its camera renders, blits m_Texture onto the screen.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ScreenQuad : MonoBehaviour
{
	public Texture m_Texture;

	void OnPostRender ()
	{
		Graphics.Blit(m_Texture, null as RenderTexture);
	}
}
