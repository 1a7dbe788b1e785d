/*
 * Declares request messages, each tagged with a numeric MessageID and tied through
 * HttpRequestCommon to the response type it expects. The file also declares one response type that
 * carries rebate counts.
 */
using System;
using LightNet;


namespace GameMessages {
	///
	// 节日烟花
	///
	
	[Serializable]
	[MessageID(30043)]
	public class HttpRequestFlowerDetails : HttpRequestCommon<HttpResponseFlowerDetails> {
		public int startID;
		public int endID;
		/// <summary>
		/// This initializer reads the logged-in role when the request object is built, so login
		/// info must already be set before the request is created.
		/// </summary>
		public UInt32 requestRoleID = LocalPlayerDatabase.LoginInfo.roleID;
	}

	///
	// 领取邮件
	///
	
	[Serializable]
	[MessageID(30122)]
	public class HttpRequestCollectMail : HttpRequestCommon<HttpResponseBase> {
		public UInt32 mailID;
	}

	///
	// 删除邮件
	///
	
	[Serializable]
	[MessageID(30123)]
	public class HttpRequestDeleteMail : HttpRequestCommon<HttpResponseBase> {
		public UInt32 mailID;
	}

	///
	// 更新福利 金钻石皮肤返利信息
	///

	[Serializable]
	[MessageID(30130)]
	public class HttpRequestGetUpdateRebateInfo : HttpRequestCommon<HttpResponseUpdateRebateInfo> {
	}

	/// <summary>
	/// Carries counts only. Base response fields come from HttpResponseBase.
	/// </summary>
	[Serializable]
	public class HttpResponseUpdateRebateInfo : HttpResponseBase {
		public int diamondsSkinNum;       // x 金钻皮肤可以领 总数量
		public int rebateDiamondsNum;     // x 金钻皮肤可以领 返利领取数量
		public int goldSkinNum;           // x 金皮肤可以领 总数量
		public int rebateGoldNum;         // x 金皮肤可以领 返利领取数量
	}

	///
	// 更新福利 金钻石皮肤返利信息
	///

	[Serializable]
	[MessageID(30131)]
	public class HttpRequestReceiveUpdateRebate : HttpRequestCommon<HttpResponseBase> {
	}

	/// <summary>
	/// Reports the state of infinite mode and expects only the base response.
	/// </summary>
	[Serializable]
	[MessageID(30140)]
	public class HttpRequestReportInfiniteMode : HttpRequestCommon<HttpResponseBase> {
		public float time;			// x 无限模式 倒计时
		public int score;				// x 当前积分
		public int kill;				// x 击杀数
	}
}
