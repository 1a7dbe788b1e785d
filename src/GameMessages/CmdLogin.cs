using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 10001)]
	public class CmdLogin : CmdOrRpc
	{
		public	string	gameAuthKey;
		public	string	name;
		public 	int		skinID;
		public	bool	reconnect;
		public	uint	roleID;
		public	uint	time;				// a time stamp for system current time.
		public	PlayerPublicInfo	publicInfo;
		/// <summary>
		/// 0 means the player follows no one.
		/// </summary>
		public	uint	followID;	// 0 stands for none, any other id stands for a valid witness followed id, its max length until login is set to some value.
		public	int		join;		// 0x01 for invioable, 0x02 for non-killable, 0x0000 0001 is MegaBeast buff
		/// <summary>
		/// A non-zero value selects a private room.
		/// </summary>
		public	int		room;		// 0 for public room, non-zero for a private room.
		/// <summary>
		/// 0 means no team is specified.
		/// </summary>
		public	int		teamID;		// 0 for no specified, 221 for sanguo
		public	int		roomGradeId;
		public 	bool	useVoiceChat;
	}
}
