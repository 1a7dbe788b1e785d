/*
 * Binary message 9030 with a short rank, a total length, a game time and a MyTeamInfo array.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[Protocal( ProtocalKind.Binary )]
	[MessageID( 9030 )]
	public class RpcTeamGameOverSummary : CmdOrRpc
	{
        public short rank;
		public	int	totalLength;
		public	int	gameTime;
		public	MyTeamInfo[]	infos;
	}
}
