/*
 * Serializable data holders for ranks, player names, teams and end-of-match summaries. Several of
 * the summary types embed a NameInfo.
 */
using System;
using LightNet;
using UnityEngine;

namespace GameMessages
{
	[Serializable]
	public class RankInfo
	{
		public UInt32 id;
		public float score;
		public int slitherNum;
	}


	[Serializable]
	public class NameInfo
	{
		public UInt32 id;
		public string name;
		public bool npc;
		public int teamOrderID;
		public int skinID;
		public string teamName;
		public PlayerPublicInfo publicInfo;

		/// <summary>
		/// Copies each field one by one. publicInfo is assigned, not cloned, so if PlayerPublicInfo
		/// is a reference type, the copy and the source share it.
		/// </summary>
		public NameInfo Copy()
		{
			NameInfo info = new NameInfo();
			info.id = id;
			info.name = name;
			info.npc = npc;
			info.teamOrderID = teamOrderID;
			info.skinID = skinID;
			info.teamName = teamName;
			info.publicInfo = publicInfo;

			return info;
		}
	}


    [Serializable]
    public class TeamInfo
    {
        public int teamOrderID;
        public string name;
    }


	[Serializable]
	public class PlayerSummaryInfo
	{
		public float length;
		public float maxLengthHis;
		public int totalKillCount;
        public UInt32 id;       // skin id
        public NameInfo nameInfo;
    }


    [Serializable]
    public class PlayerSummaryRankInfo
    {
        /// <summary>
        /// What param measures is not stated here. Check it against the rank type being shown.
        /// </summary>
        public float param;     // 参数
        public UInt32 id;       // skin id
        public short rank;      // 排名
        public NameInfo nameInfo;
    }


    [Serializable]
    public class MatchSummaryRankInfo
    {
        public short rank;      // 排名
        public int beans;       //吞豆数
        public float length;   // 长度
        public NameInfo nameInfo;
    }   
}
