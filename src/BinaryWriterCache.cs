/*
 * Pools Writer objects, each a byte array with a BinaryWriter over a MemoryStream built on that
 * array. Acquire reuses a queued Writer, growing it if its array is shorter than n, or else makes
 * a new one, and Release puts it back in the queue. A count of writers handed out logs a warning
 * once more than 64 are held.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public static class BinaryWriterCache
{
	public class Writer
	{
		public BinaryWriter writer;
		public byte[] data;
		public int Length
		{
			get { return writer != null ? (int)writer.BaseStream.Position : 0; }
		}
	}

	const int cacheCountLimit = 64;

	static int usingCount;
	static Queue<Writer> cache = new Queue<Writer>();
	public static Writer Acquire(int n)
	{
		++usingCount;
		if (usingCount > cacheCountLimit)
		{
			LogUtility.LogWarning("Possible memory leak in BinaryWriterCache");
		}

		if (cache.Count != 0)
		{
			var w = cache.Dequeue();
			if (w.data.Length < n)
			{
				Array.Resize(ref w.data, RoundCount(n));
				// Array.Resize swaps in a new array, so a fresh stream over that new array
				// replaces the old writer.
				w.writer = new BinaryWriter(new MemoryStream(w.data));
			}
			else
			{
				w.writer.Seek(0, SeekOrigin.Begin);
			}
			return w;
		}
		else
		{
			var w = new Writer();
			w.data = new byte[RoundCount(n)];
			w.writer = new BinaryWriter(new MemoryStream(w.data));
			return w;
		}
	}

	static int RoundCount(int n)
	{
		// Rounds up to a whole multiple of 1000: n=1 gives 1000, n=1000 stays 1000, n=1001 gives
		// 2000.
		return (n + 999) / 1000 * 1000;
	}

	public static void Release(Writer a)
	{
		--usingCount;
		cache.Enqueue(a);
	}

	public static int UsingCount
	{
		get { return usingCount; }
	}
}
