/*
 * Downloads textures by URL and keeps one cache entry per URL holding the original and a lazily
 * built copy multiplied by m_AlphaMask. Acquire serves a cached variant at once; otherwise it
 * queues the callback per variant and starts DownloadTexture when that variant has no queue for
 * the URL. When a download finishes, InvokePending answers the plain queue and then the masked
 * queue, and both queues for the URL are removed. The single instance is set in Awake and survives
 * scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RemoteTextureManager : MonoBehaviour {
	public Texture2D m_AlphaMask;

	private class TexValue
	{
		public Texture2D texOriginal;
		public Texture2D texAlphaMasked;
	}
	private Dictionary<string, TexValue> m_Cache = new Dictionary<string, TexValue>();
	private Dictionary<string, List<Delegates.ObjectCallback<Texture2D>>> m_Pending = new Dictionary<string, List<Delegates.ObjectCallback<Texture2D>>>();
	private Dictionary<string, List<Delegates.ObjectCallback<Texture2D>>> m_PendingAlphaMasked = new Dictionary<string, List<Delegates.ObjectCallback<Texture2D>>>();

	public static RemoteTextureManager Inst;
	
	private void Awake()
	{
		// A second manager destroys itself, leaving the first one as Inst.
		if(Inst != null)
		{
			Destroy(gameObject);
			return;
		}
		Inst = this;
		DontDestroyOnLoad(gameObject);
	}

	private IEnumerator DownloadTexture(string url)
	{
		using (WWW www = new WWW(url))
		{
			yield return www;
			
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogWarning("RemoteTextureManager:" + www.error);
			}
			else
			{
				Texture2D tex = www.texture;
				if(tex != null)
				{
					TexValue val = new TexValue();
					val.texOriginal = tex;
					m_Cache[url] = val;

					InvokePending(url, m_Pending, val, false);
					InvokePending(url, m_PendingAlphaMasked, val, true);
				}
			}
			// Removed on every path; after an error or a missing texture the queued callbacks get
			// no reply.
			m_Pending.Remove(url);
			m_PendingAlphaMasked.Remove(url);
		}
	}
	private void InvokePending(string url, Dictionary<string, List<Delegates.ObjectCallback<Texture2D>>> pending, TexValue val, bool useAlphaMask)
	{
		List<Delegates.ObjectCallback<Texture2D>> callbacks = null;
		if(pending.TryGetValue(url, out callbacks))
		{
			// The masked copy is built once per URL and reused later by GetTexture.
			if(useAlphaMask && val.texAlphaMasked == null)
			{
				val.texAlphaMasked = GenerateAlphaMaksedTexture(val.texOriginal);
			}
			Texture2D tex = useAlphaMask ? val.texAlphaMasked : val.texOriginal;
			for(int i = 0; i < callbacks.Count; ++i)
			{
				callbacks[i](tex);
			}
			callbacks.Clear();
		}
	}
	private Texture2D GetTexture(string url, bool useAlphaMask)
	{
		if(!m_Cache.ContainsKey(url))
			return null;

		TexValue tex = m_Cache[url];
		if(useAlphaMask && tex.texAlphaMasked == null)
		{
			tex.texAlphaMasked = GenerateAlphaMaksedTexture(tex.texOriginal);
		}
		return useAlphaMask ? tex.texAlphaMasked : tex.texOriginal;
	}

	private Texture2D GenerateAlphaMaksedTexture(Texture2D tex)
	{
		Texture2D dest = new Texture2D(tex.width, tex.height, TextureFormat.RGBA32, false);
		Color[] cols = tex.GetPixels();
		for(int x=0; x<tex.width; ++x)
		{
			for(int y=0; y<tex.height; ++y)
			{
				// The mask is sampled bilinearly at the pixel's normalized position, so any mask
				// size stretches over the texture; x=50 in a 100-wide image samples u=0.5. All
				// four channels, alpha included, are multiplied.
				Color mask = m_AlphaMask.GetPixelBilinear((float)x / (float)tex.width, (float)y / (float)tex.height);
				cols[y * tex.width + x] *= mask;
			}
		}
		dest.SetPixels(cols);
		dest.Apply(false, true);//不可读以释放原始CPU内存, 以便节省内存
		return dest;
	}

	public void Acquire(string url, bool useAlphaMask, Delegates.ObjectCallback<Texture2D> onComplete)
	{
		Texture2D tex = GetTexture(url, useAlphaMask);
		if(tex != null)
		{
			onComplete(tex);
		}
		else
		{
			// Queues are checked per variant only, so requesting the plain and masked forms of an
			// uncached URL starts two downloads.
			Dictionary<string, List<Delegates.ObjectCallback<Texture2D>>> pending = useAlphaMask ? m_PendingAlphaMasked : m_Pending;
			if(pending.ContainsKey(url))
			{
				pending[url].Add(onComplete);
			}
			else
			{
				List<Delegates.ObjectCallback<Texture2D>> callbacks = new List<Delegates.ObjectCallback<Texture2D>>();
				callbacks.Add(onComplete);
				pending.Add(url, callbacks);
				StartCoroutine(DownloadTexture(url));
			}
		}
	}
}
