/*
 * Renders the attached camera into a RenderTexture scaled to a target DPI, then shows it full
 * screen. A hidden dummy camera one depth higher culls everything, clears only depth and carries a
 * ScreenQuad that blits the texture. UpdateRenderTexture rebuilds the texture at start and on each
 * graphics quality change.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ScreenRenderTexture : MonoBehaviour {

	private RenderTexture m_RT;
	public int m_Antialiasing = 1;
	public float m_HighQualityDPI = 260;
	public float m_LowQualityDPI = 180;
	
	private Camera m_CameraDummy;
	private Camera m_ThisCamera;
	private ScreenQuad m_ScreenQuad;

	private void Awake()
	{
		m_ThisCamera = GetComponent<Camera>();
		
		GameObject go = new GameObject("DummyCamera");
		m_CameraDummy = go.AddComponent<Camera>();
		m_CameraDummy.CopyFrom(m_ThisCamera);
		m_CameraDummy.clearFlags = CameraClearFlags.Depth;
		// One depth higher so the dummy camera draws after this camera has filled the texture.
		m_CameraDummy.depth = m_ThisCamera.depth + 1;
		m_CameraDummy.cullingMask = 0;
		go.hideFlags = HideFlags.HideAndDontSave;
		
		m_ScreenQuad = go.AddComponent<ScreenQuad>();
		
		UpdateRenderTexture();

		if(GameSettings.Inst != null)
		{
			GameSettings.Inst.OnGraphicsQualityChanged += UpdateRenderTexture;
		}
	}

	private void OnDestroy()
	{
		if(GameSettings.Inst != null)
		{
			GameSettings.Inst.OnGraphicsQualityChanged -= UpdateRenderTexture;
		}
		if(m_CameraDummy != null)
		{
			DestroyImmediate(m_CameraDummy.gameObject);
		}
	}

	private void UpdateRenderTexture()
	{
		float dpi = (GameSettings.Inst != null && GameSettings.Inst.GraphicsQuality) ? m_HighQualityDPI : m_LowQualityDPI;
		// With 260 DPI on a 440 DPI screen the scale is about 0.59, so 1080x1920 becomes 638x1134;
		// screens below the target DPI clamp to 1, meaning native size.
		float scale = Mathf.Clamp(dpi / ScreenResolution.NativeDPI, 0.2f, 1f);
		
		int width = (int)(scale * ScreenResolution.NativeWidth);
		int height = (int)(scale * ScreenResolution.NativeHeight);
		
		RenderTexture oldRT = m_RT;
		m_RT = new RenderTexture(width, height, 16);
		m_RT.antiAliasing = m_Antialiasing;
		m_ThisCamera.targetTexture = m_RT;
		m_ScreenQuad.m_Texture = m_RT;
		// The old texture is destroyed only after both users point at the new one.
		if(oldRT != null)
			Destroy(oldRT);
	}
}
