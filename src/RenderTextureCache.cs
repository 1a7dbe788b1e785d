/*
 * Pools RenderTextures by width, height and depth, so Acquire reuses one that Release handed back
 * and creates a new texture only when the matching queue is empty. Callers own an acquired texture
 * until they pass it to Release.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class RenderTextureCache {
	private static Dictionary<ulong, Queue<RenderTexture>> m_Pool = new Dictionary<ulong, Queue<RenderTexture>>();

	public static RenderTexture Acquire(int width, int height, int depth)
	{
		ulong key = GetKey(width, height, depth);
		Queue<RenderTexture> texs;
		if(m_Pool.TryGetValue(key, out texs))
		{
			if(texs.Count > 0)
				return texs.Dequeue();
		}
		return new RenderTexture(width, height, depth);
	}
	public static void Release(RenderTexture tex)
	{
		if(tex == null)
			return;
		ulong key = GetKey(tex.width, tex.height, tex.depth);
		Queue<RenderTexture> texs;
		if(m_Pool.TryGetValue(key, out texs))
		{
			texs.Enqueue(tex);
		}
		else
		{
			texs = new Queue<RenderTexture>();
			texs.Enqueue(tex);
			m_Pool.Add(key, texs);
		}
	}
	private static ulong GetKey(int width, int height, int depth)
	{
		ulong key = 0;
		// Width fills bits 0-15, height bits 16-31 and depth bits 32-39; 1024x768 with depth 24
		// gives 1024 | 768<<16 | 24<<32.
		key |= ((ulong)width & 0xFFFF);
		key |= (((ulong)height & 0xFFFF) << 16);
		key |= (((ulong)depth & 0xFF) << 32);
		return key;
	}
}
