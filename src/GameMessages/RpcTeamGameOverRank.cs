/*
 * Binary message 9029 carrying a TeamSummaryRankInfo array, each entry a short rank and a
 * NameInfo.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[Protocal( ProtocalKind.Binary )]
	[MessageID( 9029 )]
	public class RpcTeamGameOverRank : CmdOrRpc
	{
		public	TeamSummaryRankInfo[]	ranks;
	}
}
