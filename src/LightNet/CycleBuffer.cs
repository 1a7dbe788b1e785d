using UnityEngine;
using System;

namespace LightNet
{
	/// <summary>
	/// 简易的循环内存队列 - 用于socket通信的数据接收时使用
	/// </summary>
	public class CycleBuffer
	{

		private byte[] buf;         /// 缓存数据
		private int readIndex;      /// 数据起始点,debugBuffer
		private int capacity;       /// 最大缓存量
		private int writeSize;      /// 目前已有的数据量

		/// <summary> 构造循环内存
		/// 
		/// </summary>
		/// <param name="capacity">Capacity.</param>
		public CycleBuffer(int capacity)
		{
			buf = new byte[capacity];
			this.capacity = capacity;
		}

		/// <summary> 获取缓存剩余空间
		/// 
		/// </summary>
		/// <returns>The empty length.</returns>
		public int GetEmptyLength()
		{
			// Free space counts only what lies past writeSize; consumed space before readIndex is
			// reclaimed only by CompactBuffer.
			return capacity - writeSize;
		}

		/// <summary> 获取已有的缓存长度
		/// 
		/// </summary>
		/// <returns>The buffer length.</returns>
		public int GetBufferLength()
		{
			// Readable bytes are the ones between readIndex and writeSize.
			lock (this)
			{
				return writeSize - readIndex;
			}
		}

		/// <summary> 整理内存数据
		/// 
		/// </summary>
		public void CompactBuffer()
		{
			lock (this)
			{
				// Shifts data to the front only after more than 1024 bytes have been consumed, so
				// small reads do not each pay for a copy.
				if (readIndex > 1024)
				{
					for (int i = readIndex; i < writeSize; ++i)
					{
						buf[i - readIndex] = buf[i];
					}
					writeSize -= readIndex;
					readIndex = 0;
				}
			}
		}

		/// <summary> 缓存清除
		/// 
		/// </summary>
		public void ResetBuffer()
		{
			lock (this)
			{
				readIndex = 0;
				writeSize = 0;
			}
		}

		/// <summary> 增长buf数组
		/// 
		/// </summary>
		/// <param name="increaseSize">Increase size.</param>
		private void IncreaseBuffer(int increaseSize)
		{
			// Grows by 20% of capacity plus the missing amount. For example, capacity 1000 and 100
			// missing bytes give 1000 + 200 + 100 = 1300.
			int newLength = capacity;
			newLength += capacity * 20/100; // 增加20%
			newLength += increaseSize;
			Array.Resize(ref buf, newLength);

			capacity = newLength;
		}

		/// <summary> 往内存写入数据
		/// 
		/// </summary>
		/// <param name="bytes">Bytes.</param>
		/// <param name="length">Length.</param>
		public void WriteBytes(byte[] bytes, int length)
		{
			lock (this)
			{
				// Grows instead of wrapping around; space before readIndex is reused only after
				// CompactBuffer.
				if( length > GetEmptyLength() )
					IncreaseBuffer(length - GetEmptyLength());
				Array.Copy(bytes, 0, buf, writeSize, length);
				writeSize += length;
			}
		}

		/// <summary> 从缓存中取出数据
		/// 
		/// </summary>
		/// <returns><c>true</c>, if bytes was readed, <c>false</c> otherwise.</returns>
		/// <param name="bytes">Bytes.</param>
		/// <param name="length">Length.</param>
		public bool ReadBytes(byte[] bytes, int length)
		{
			lock (this)
			{
				// Returns true even when fewer bytes are available than asked, including zero, so
				// callers must check GetBufferLength first.
				if (length <= 0)
				{
					return false;
				}
				if (readIndex + length > writeSize)
				{
					length = writeSize - readIndex; // 尽可能多读
				}
				Array.Copy(buf, readIndex, bytes, 0, length);
				readIndex += length;
				return true;
			}
		}

		/// <summary> 预览数据，不丢弃数据
		/// 
		/// </summary>
		/// <returns><c>true</c>, if bytes was readed, <c>false</c> otherwise.</returns>
		/// <param name="bytes">Bytes.</param>
		/// <param name="length">Length.</param>
		public bool AccessBytes(byte[] bytes, int length)
		{
			lock (this)
			{
				if (length <= 0)
				{
					return false;
				}
				if (readIndex + length > writeSize)
				{
					length = writeSize - readIndex; // 尽可能多读
				}
				// Same copy as ReadBytes but readIndex is left as is, so the next read sees the
				// same bytes.
				Array.Copy(buf, readIndex, bytes, 0, length);

				return true;
			}
		}

		/// <summary> 弃数据
		/// 
		/// </summary>
		public bool SkipBytes( int length )
		{
			lock ( this )
			{
				if (length <= 0)
				{
					return false;
				}
				if (readIndex + length > writeSize)
				{
					length = writeSize - readIndex; // 尽可能多读
				}
				// Clamped like ReadBytes, so skipping past the end only empties the buffer.
				readIndex += length;
				return true;
			}
		}
	}
}
