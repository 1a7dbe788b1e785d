/*
 * Binary-protocol message 8108 with an id, a seq number, an end flag and a byte array;
 * RpcVoiceData reuses these fields.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[Protocal( ProtocalKind.Binary )]
	[MessageID( 8108 )]
	public class CmdVoiceChat : CmdOrRpc
	{
		public	uint	id;
		public	int		seq;
		public	bool	end;
		public 	byte[]	data;
	}
}
