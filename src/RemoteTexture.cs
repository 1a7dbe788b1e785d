/*
 * Shows a downloaded image on the RawImage it requires. SetTexture puts up the preview or default
 * texture at once, then asks RemoteTextureManager.Inst for the URL, plain or alpha-masked per
 * m_UseAlphaMask. OnComplete swaps in the result, and Start applies an inspector-set m_URL.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class RemoteTexture : MonoBehaviour
{
	public string m_URL;
	public Texture m_Default;

	public void SetTexture(string url, Texture preview = null)
	{
		m_URL = url;
		m_RawImage = GetComponent<RawImage>();
		
		if(string.IsNullOrEmpty(url))
		{
			m_RawImage.texture = preview != null ? preview : m_Default;
		}
		else
		{
			m_RawImage.texture = preview != null ? preview : m_Default;
			RemoteTextureManager.Inst.Acquire(m_URL, m_UseAlphaMask,  OnComplete);
		}
		// Hides the image while no texture is available.
		m_RawImage.enabled = m_RawImage.texture != null;
	}
	public Texture GetTexture()
	{
		m_RawImage = GetComponent<RawImage>();
		if(m_RawImage != null)
		{
			return m_RawImage.texture;
		}
		return null;
	}
	private RawImage m_RawImage;

	public bool m_UseAlphaMask = true;

	private void OnComplete(Texture2D tex)
	{
		if(m_RawImage != null)
		{
			m_RawImage.texture = tex;
			m_RawImage.enabled = true;
		}
	}
	
	private void Start ()
	{
		SetTexture(m_URL);
	}
}
