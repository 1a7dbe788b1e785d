/*
 * Serializable record of a short rank and a NameInfo, used by RpcTeamGameOverRank.
 */
using System;
using UnityEngine;

namespace GameMessages
{
	[Serializable]
	public class TeamSummaryRankInfo
	{
        public short rank;
        public NameInfo nameInfo;
	}
}
