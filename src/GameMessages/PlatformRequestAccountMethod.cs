/*
 * Serializable HTTP request and response types. The generic argument of each request names the
 * response type it expects, and MessageID gives the requests 50010 and 50011. The phone auth code
 * request expects only the bare HttpResponseBase, while the password reset request expects
 * PlatformResponseResetPassword. PlatformResponseLogin is also the response type of the login
 * requests.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	public class PlatformResponseLogin : HttpResponseBase
	{
		public string	accountName;
		public string	openID;
		public string	openKey;
        public string	loginKey;
		public string	phone;
	}

    [Serializable, MessageID(50010)]
	public class PlatformRequestPhoneAuthCode : HttpRequestBase<HttpResponseBase>
    {
		public string	phone;
		public int		reason;					// 1 - bind, 2 - reset password
	}

    [Serializable, MessageID( 50011 )]
	public class PlatformRequestResetPassword : HttpRequestBase<PlatformResponseResetPassword>
    {
        public string	newPassword;
        public string	phone;
		public string	phoneAuthCode;
	}

	[Serializable]
	public class PlatformResponseResetPassword : HttpResponseBase
    {
		public string	accountName;
		public string	loginKey;
    }

}
