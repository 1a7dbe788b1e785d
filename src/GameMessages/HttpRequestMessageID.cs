namespace GameMessages
{
	/// <summary>
	/// Ids of the HTTP requests that have no number of their own; each is the key of its URL in the
	/// route table. They fill the free ids from 30001 up (30018 and 30022 are taken).
	/// </summary>
	public enum HttpRequestMessageID
	{
		Login = 30001,
		PlayerInfo = 30002,
		StartGame = 30003,
		GameRewards = 30004,
		Heartbeat = 30005,
		Notice = 30006,
		ModuleStatus = 30007,
		GetStorage = 30008,
		SetStorage = 30009,
		SkinStore = 30010,
		BuySkin = 30011,
		ChangeSkin = 30012,
		Follow = 30013,
		CancelFollow = 30014,
		FollowList = 30015,
		FollowDetails = 30016,
		SearchAccount = 30017,
		SendFlower = 30019,
		Ranks = 30020,
		ShareInfo = 30021,
		ReGetShareReward = 30023,
		ResetAccountName = 30024,
		ResetSexAge = 30025,
		StartUploadPhoto = 30026,
		EndUploadPhoto = 30027,
		ChangePlayerIcon = 30028,
		DeletePhoto = 30029,
		SubmitAdvice = 30030,
	}
}
