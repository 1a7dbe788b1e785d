/*
 * HTTP login and binding requests with message IDs 50001 to 50005, each typed to expect a
 * PlatformResponseLogin. They differ only in the credentials sent. Two send an account name with a
 * password or a login key, and one sends a phone with an auth code and a new password. The other
 * two send an openID and pfID with either phone credentials and a password, or an openkey and a
 * deviceID.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable, MessageID( 50001 )]
	public class PlatformRequestPasswordLogin : HttpRequestBase<PlatformResponseLogin>
	{
		public string accountName;
		public string password;
	}
	[Serializable, MessageID( 50002 )]
	public class PlatformRequestAutoLogin : HttpRequestBase<PlatformResponseLogin>
	{
		public string accountName;
		public string loginKey;
	}
	[Serializable, MessageID( 50003 )]
	public class PlatformRequestPhoneLogin : HttpRequestBase<PlatformResponseLogin>
	{
		public string phone;
		public string phoneAuthCode;
		public string newPassword;
	}

	[Serializable, MessageID( 50004 )]
	public class PlatformRequestBind : HttpRequestBase<PlatformResponseLogin>
	{
		public string openID;
		public int pfID;
		public string phone;
		public string phoneAuthCode;
		public string password;
	}

	[Serializable, MessageID( 50005 )]
	public class PlatformRequestTouristBind : HttpRequestBase<PlatformResponseLogin>
	{
		public string openID;
		public string openkey;
		public int pfID;
		public string deviceID;
    }
}
