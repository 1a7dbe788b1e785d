using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[Protocal( ProtocalKind.Binary )]
	[MessageID( 9031 )]
	public class RpcMatchGameOverSummary : CmdOrRpc
	{
		/// <summary>
		/// All fields are zero when the player has no points.
		/// </summary>
		public MatchSummaryRankInfo	self;	// has all zero filled if has no point
		public MatchSummaryRankInfo[] ranks;
	}
}
