/*
 * Binary-protocol message 6003 carrying one string, chat.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 6003 )]
	[Protocal( ProtocalKind.Binary )]
	public class CmdTeamChat : CmdOrRpc
	{
		public	string	chat;
	}
}
