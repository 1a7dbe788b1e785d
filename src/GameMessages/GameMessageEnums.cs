/*
 * Holds the enums shared by game messages: box kinds, analytics events, social follow and join
 * modes, mail, match summary states, modules, online status, phone code reasons, photo review,
 * platform login IDs and leaderboard types. Several enums give explicit, non-contiguous numbers,
 * so their values must be sent and stored as those numbers and never derived from declaration
 * order.
 */
using System;

namespace GameMessages
{
	public enum BoxType
	{
		Store,
		Level,
		GradeSummary,
		Special,
		Invite,
		Match,
		FINALMatch,
	}

	public enum Event
	{
		/// <summary>
		/// Numbering jumps from 9 to 20, so values 10 to 19 are not members of this enum.
		/// </summary>
		QUIT_GAME = 1,
		STOP_GAME = 2,
		ERROR_QUIT = 3,
		WITNESS = 4,
		JOIN_ROOM = 5,
		SWIPE_INPUT_TYPE = 6,
		LOGIN = 7,
		NON_MONO_CRASH = 8,
		MONO_CRASH = 9,
		JOIN_ROME_TIME = 20,
		NET_DELAY = 21,
		LOW_FPS = 22,
	}

	public enum EventParam
	{
		SOCIAL_PAGE = 1,
		RANKS_PAGE = 2,
		LOBBY_SCENE = 3,
		MULTIPLAYER_SCENE = 4,
		WITNESS_PAGE = 5,
		WITNESS_DETAIL_PAGE = 6,
	}

	public enum FollowType
	{
		NONE,
		FOLLOW,
		FANS,
		FRIENDS,
		/// <summary>
		/// INVALID is an alias of NONE and both are 0, so a switch cannot tell them apart.
		/// </summary>
		INVALID = NONE,
	}

	/// <summary>
	/// Serializable lets this enum be saved as a field value; the PLAY_ names are aliases sharing
	/// 0, 1 and 2 with the first three members.
	/// </summary>
	[Serializable]
	public enum GamePlayMode
	{
		SINGLE,
		TEAM,
		MATCH,
		PLAY_SINGLE = SINGLE,
		PLAY_GROUP = TEAM,
		PLAY_MATCH = MATCH,
	}

	public enum GradeSummaryNoteType
	{
		None,
		Rank,
		Best,
		Percent,
		Round,
	}

	public enum InviteAwardTypeForQQ
	{
		NotAward,
		CanReceive,
		Received,
	}

	public enum JoinType
	{
		NONE,
		JOIN_WITNESS,
		JOIN_NORMAL,
		JOIN_FRIEND,
		/// <summary>
		/// JOIN_PLAY shares the value 0 with NONE, so a default JoinType reads as either name.
		/// </summary>
		JOIN_PLAY = NONE,
	}

	public enum MailType
	{
		Text,
		Enclosure,
	}

	public enum MatchSummaryStatus
	{
		None,
		FailFinal,
		EnterFinal,
		EnterFinalSpecial,
		End,
	}

	public enum ModuleType
	{
		FANS = 1,
		FLOWERS = 2,
		LEVEL_BOX = 3,
		SKINS = 4,
		QQNAME_OCCUPIED = 5,
		GRADE_SUMMARY_BOX = 6,
		SPECIAL_BOX = 7,
		PLAY_WITH_FRIEND = 8,
		UPDATE_REBATE = 9,
	}

	public enum OnlineStatus
	{
		OFFLINE,
		ONLINE,
		INGAME,
	}

	public enum PhoneAuthCodeReason
	{
		Login = 1,
		ChangeAccountName = 2,
		ChangePassword = 3,
		Register = 4,
	}

	public enum PhotoReviewState
	{
		InReview,
		Rejected,
		Passed,
	}

	public enum PlatformError
	{
		/// <summary>
		/// The only member is negative, so a default PlatformError (0) matches no named value.
		/// </summary>
		LOGINKEY_EXPIRED = -1000,
	}

	public enum PlatformID
	{
		Tourist,
		Official,
		QQGame,
		QQZone,
	}

	public enum RankType
	{
		/// <summary>
		/// Values are explicit and out of declaration order: WEEK entries 7, 8 and 9 sit after
		/// numbers 1 to 6, and 19 to 24 and 27 are unused.
		/// </summary>
		CHAMPING_DAY_RANK = 1,
		CHAMPING_WEEK_RANK = 7,
		CHAMPING_ALL_RANK = 2,
		LENGTH_DAY_RANK = 3,
		LENGTH_WEEK_RANK = 8,
		LENGTH_ALL_RANK = 4,
		KILL_DAY_RANK = 5,
		KILL_WEEK_RANK = 9,
		KILL_ALL_RANK = 6,
		GRADE_RANK = 10,
		GRADE_CUP_RANK = 11,
		GRADE_LAST_RANK = 12,
		FANS_DAY_RANK = 13,
		FANS_WEEK_RANK = 14,
		FANS_ALL_RANK = 15,
		FLOWER_DAY_RANK = 16,
		FLOWER_WEEK_RANK = 17,
		FLOWER_ALL_RANK = 18,
		MATCH_DAY_RANK = 25,
		MATCH_ALL_RANK = 26,
		MATCH_FAMOUS_RANK = 28,
	}
}
