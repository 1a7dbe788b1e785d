/*
 * Serializable data classes for beans and slither heads, bodies and player stats. They hold fields
 * only and have no behaviour. Several float and Vector2 fields carry LightNet packing attributes
 * that pick how they are encoded.
 */
using System;
using UnityEngine;
using LightNet;


namespace GameMessages
{
	[Serializable]
	public class BeanInfo
	{
		//会话ID
		public UInt32 id;
		//位置
		[PackFloatAsUInt16(200f)]
		public Vector2 pos;
		//分值
		public float value;
	}


	[Serializable]
	public class BeanFromSlitherInfo
	{
		public int skinID;      //皮肤ID
		public UInt32[] beanIDs;
	}


	[Serializable]
	public class SlitherHeadInfo
	{
		public UInt32 id;
		[PackFloatAsUInt16(20f)]
		public float width;
		public float not_used;
		public bool accelarating;
		[PackFloatAsInt16(10f)]
		public Vector2 speed;
		[PackFloatAsUInt16(200f)]
		public Vector2 head;
	}


	[Serializable]
	public class SlitherBodyInfo
	{
		public UInt32 id;
		/// <summary>
		/// Head positions and body points are tagged with the same packing attribute, so values
		/// stay consistent between the two.
		/// </summary>
		[PackFloatAsUInt16(200f)]
		public Vector2[] points;	
	}


	[Serializable]
	public class SlitherPlayerInfo
	{
		public ushort skinID;
		public ushort playerRank;
		public short continueKillCount;
		public short totalKillCount;
		public float score;
	}


	[Serializable]
	public class SlitherBodyBaseInfo
	{
		public UInt32 id;
		[PackFloatAsUInt16NoScale]
		public Vector2[] points;
	}


	[Serializable]
	public class SlitherBodyBaseInfoCompressed
	{
		public UInt32 id;
		[PackFloatAsUInt16NoScale]
		public Vector2 head;
		[PackFloatAsInt16NoScale]
		public Vector2 headLen;
		/// <summary>
		/// The three vector fields use three different packing attributes. Changing a field's type
		/// or attribute changes how this message is encoded.
		/// </summary>
		[PackFloatAsInt8NoScale]
		public Vector2[] points;
	}


	[Serializable]
	public class SlitherBodyFactorsInfo
	{
		public UInt32 id;
		[PackFloatAsUInt16NoScale]
		public Vector2[] heads;
		/// <summary>
		/// heads and pointsCounts are separate arrays, and nothing here makes their lengths match.
		/// </summary>
		public ushort[] pointsCounts;
	}


	[Serializable]
	public class MiniSlitherInfo
	{
		public UInt32 id;
		/// <summary>
		/// head carries no packing attribute, unlike the other Vector2 fields in this file.
		/// </summary>
		public Vector2 head;
	}
}
