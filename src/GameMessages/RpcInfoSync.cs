/*
 * Message 20001, without a Protocal attribute, carrying an info string, repeat, interval and
 * duration ints, and a type.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 20001 )]
	public class RpcInfoSync : CmdOrRpc
	{
		public string	info;
		public int		repeatTimes;
		public int		intervalSec;
		public int		durationSec;
		public int		type;
	}
}
