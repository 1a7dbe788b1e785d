/*
 * Runs the game's HTTP traffic through one persistent, singleton component and defines the
 * serializable message and data types that traffic carries. Send and SendSlient queue requests,
 * and Update starts one SendRequest coroutine whenever no request is pending. That coroutine
 * refreshes the route table if it is missing or too old, posts the packed request to the URL for
 * its message ID, parses the JSON reply into the caller's response type, and then runs the
 * callbacks or ShowError. The m_Pending flag stays set until the request succeeds, fails silently,
 * or the user dismisses the error dialog, so queued requests wait behind a failing one. SendNoWait
 * skips the queue, the flag and the wait UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using SimpleJson;
using LightNet;
using Spine.Unity;
using GameMessages;

/// <summary>
/// 游戏侧负责与 Web 服务器通信的组件
/// </summary>
public class GameHttpManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later instance destroys its own GameObject, so this always
    /// refers to the surviving manager.
    /// </summary>
    public static GameHttpManager Inst;
    public string m_ReloginScene;
	/// <summary>
	/// Seconds passed to WWWTimeOut.Wait, both for the route-table fetch and for each request.
	/// </summary>
	public float m_Timeout = 4.0f;
	/// <summary>
	/// Seconds, compared against the gap in Time.realtimeSinceStartup since the last successful
	/// route load.
	/// </summary>
	public float m_RouteValidTime = 10 * 60; // 10分钟有效期
	
    /// <summary>
    /// 等待请求结果的提示窗口
    /// </summary>
    public UIWait m_Waiting;

    /// <summary>
    /// Drained by Update one item at a time, and only while m_Pending is false; OnRelogin empties
    /// it.
    /// </summary>
    private Queue<RequestItem> m_RequestQueue = new Queue<RequestItem>();
    /// <summary>
    /// Kept after dequeue so OnRetry can resend the same item without putting it back in the queue.
    /// </summary>
    private RequestItem m_LastRequest; // 当前 pending 请求对象
    /// <summary>
    /// Gates the queue: set by Update, cleared on success in SendRequest, by ShowError's non-dialog
    /// branches, by the dialog's dismiss buttons, or by OnRelogin.
    /// </summary>
    private bool m_Pending = false;
    private string m_URL;
    /// <summary>
    /// Starts at 0 and is updated only after a successful route fetch.
    /// </summary>
    private float m_LastRouteUpdateTime; // 上次更新路由表的时间
            
    /// <summary>
    /// Address of the route table that InitializeRoute downloads, not of individual messages.
    /// </summary>
    public string URL
    {
        get { return m_URL; }
        set { m_URL = value; }
    }

    void Awake()
    {
        if (Inst != null)
        {
            Destroy(gameObject);
            return;
        }
        Inst = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// onSuccess and onFailure come from HttpAsyncCallback. onResponse is held as object because
    /// its delegate type depends on R, so it is called later through DynamicInvoke with an instance
    /// of typeResponse.
    /// </summary>
    private class RequestItem : HttpAsyncCallback
    {
        public object request;
        public object onResponse;
        public Type typeResponse;
        public bool silent; // 不显示 Waitting 提示
    }

    /// <summary>
    /// Only one queued request is in flight at a time, because the flag is raised before the
    /// coroutine starts.
    /// </summary>
    void Update()
    {
        if (m_RequestQueue.Count > 0 && m_Pending == false)
        {
            m_Pending = true;
            m_LastRequest = m_RequestQueue.Dequeue();
            StartCoroutine(SendRequest(m_LastRequest));
        }
    }

    /// <summary>
    /// 发送请求并在请求成功后调用委托方法
    /// </summary>
    public HttpAsyncCallback Send<R>(HttpRequestBase<R> requset, Delegates.ObjectCallback<R> onResponse, Delegates.VoidCallback onSuccess = null, Delegates.VoidCallback onFailure = null)
        where R : HttpResponseBase, new()
    {
        // R is recorded as typeResponse so ParseJson can build the concrete response type once the
        // reply arrives.
        var item = new RequestItem();
        item.request = requset;
        item.onResponse = onResponse;
        item.typeResponse = typeof(R);
        item.onSuccess = onSuccess;
        item.onFailure = onFailure;
        item.silent = false;
        m_RequestQueue.Enqueue(item);
        return item; // 可用于判断 IsDone
    }

    /// <summary>
    /// 静默发送请求（不显示请求等待提示）
    /// </summary>
    public void SendSlient<R>(HttpRequestBase<R> requset, Delegates.ObjectCallback<R> onResponse, Delegates.VoidCallback onSuccess = null)
        where R : HttpResponseBase, new()
    {
        // No onFailure is stored, and silent errors only clear m_Pending in ShowError, so failures
        // of these requests reach no caller code.
        var item = new RequestItem();
        item.request = requset;
        item.onResponse = onResponse;
        item.typeResponse = typeof(R);
        item.onSuccess = onSuccess;
        item.onFailure = null;
        item.silent = true;
        m_RequestQueue.Enqueue(item);
    }

	/// <summary>
	/// Example: the route loads at 100 s and a request comes at 750 s; 750 - 100 = 650 &gt; 600, so
	/// Inst is dropped and refetched. On a fetch error Inst stays null, so callers check it after
	/// yielding.
	/// </summary>
	IEnumerator InitializeRoute(bool silent, Delegates.VoidCallback onFailure)
	{
		if(GameMessageRoute.Inst != null && Time.realtimeSinceStartup - m_LastRouteUpdateTime > m_RouteValidTime)
		{ // 路由表已过时
			GameMessageRoute.Inst = null;
		}
		if(GameMessageRoute.Inst == null)
		{
			// The random rnd value gives each route fetch a distinct query string.
			var www = new WWWTimeOut(URL + "?rnd=" + ( UnityEngine.Random.Range(0, int.MaxValue)) );
			yield return www.Wait(m_Timeout);
			if (string.IsNullOrEmpty(www.error))
			{
				GameMessageRoute.Initialize(www.text);
				m_LastRouteUpdateTime = Time.realtimeSinceStartup;
				Debug.Log("GameMessageRoute Updated");
			}
			else
			{
                ShowError(FormatHttpError(www.error), canReLogin: true, canRetry: true, silent: silent, onFailure: onFailure);
            }
		}
	}

    /// <summary>
    /// 启动协程实际执行网络操作
    /// </summary>
    IEnumerator SendRequest(RequestItem item)
    {
        // The wait window is shown here and hidden only after the message request finishes.
        if (item.silent == false)
        {
            UIWait.Show(m_Waiting, false);
        }

        // 请求前等待一帧，以避免反复请求控制在一帧内
        yield return new WaitForEndOfFrame();

		// Yielding the nested enumerator makes this coroutine wait for the route refresh before
		// continuing.
		yield return InitializeRoute(item.silent, item.onFailure);
		// Any error has already been passed to ShowError inside InitializeRoute, so this path just
		// stops.
		if(GameMessageRoute.Inst == null)
		{ // 路由列表初始化错误
			yield break;
		}

		// 获取消息Url
		ushort msgID;
		// The encoder returns the message ID along with the form, and the route table maps that ID
		// to the endpoint URL.
		var form = LightMessageEncoder.PackMessageWWWForm(item.request, out msgID);
		var www = new WWWTimeOut(GameMessageRoute.Inst.GetURL(msgID), form);
		// 等待请求结果
		yield return www.Wait(m_Timeout);
        if (item.silent == false)
        {
            UIWait.Hide();
        }

        // Transport failures offer both retry and relogin, unlike server-reported errors further
        // down.
        if (string.IsNullOrEmpty(www.error) == false)
        {
    		ShowError(FormatHttpError(www.error), canReLogin: true, canRetry: true, silent: item.silent, onFailure: item.onFailure);
        }
        else
        {
			bool canReLogin = false;
			string json = www.text;
			// The response is null if the JSON does not parse into typeResponse. GetErrorMessage
			// then falls back to reading errorCode directly.
			var response = ParseJson(json, item.typeResponse);
			string errMsg = GetErrorMessage(response, json, item.request, ref canReLogin);
			
            if (errMsg == null)
            {
                try
                {
                    // The response can still be null here, when parsing failed but the fallback
                    // read an errorCode of 0.
                    var deleg = item.onResponse as Delegate;
                    if (deleg != null)
                    {
						m_DelegParams[0] = response;
						deleg.DynamicInvoke(m_DelegParams);
                    }
                    if (item.onSuccess != null)
                    {
                        item.onSuccess();
                    }
                }
                catch (Exception ex)
                {
					// An exception from the caller's callbacks is treated as fatal and offers
					// relogin. m_Pending is still cleared just after.
					UILobby.Current.ShowMessageBoxOK(Localization.ErrorUnknown, Localization.MsgBoxReLogin, Localization.MsgBoxTitle, OnRelogin);
					Debug.LogException(ex);
                }
				// 解析正确时将 m_Pending 设为 false，错误时将在点击后恢复 m_Pending=false
				m_Pending = false;
			}
			else
			{
				// Errors reported by the server are not retryable; canReLogin comes from
				// GetErrorMessage.
				ShowError(errMsg, canReLogin: canReLogin, canRetry: false, silent: item.silent, onFailure: item.onFailure);
			}
        }
        
    }

    /// <summary>
    /// 请求网络数据，不等待结果
    /// </summary>
    public void SendNoWait<R>(HttpRequestBase<R> request, Delegates.ObjectCallback<R> onResponse=null, Delegates.VoidCallback onComplete = null)
        where R : HttpResponseBase, new()
    {
        // The item is not queued and leaves m_Pending untouched, so it can run alongside a queued
        // request.
        var item = new RequestItem();
        item.request = request;
        item.onResponse = onResponse;
        item.typeResponse = typeof(R);
        item.onSuccess = onComplete;
        StartCoroutine(SendRequestNoWait(item));
    }

    /// <summary>
    /// onComplete runs after transport errors and error responses as well as successes. It is
    /// skipped only when the route fails or a callback throws.
    /// </summary>
    IEnumerator SendRequestNoWait(RequestItem item)
    {
		yield return InitializeRoute(true, null);
		if(GameMessageRoute.Inst == null)
		{ // 路由列表初始化错误
			yield break;
		}
		// 获取消息Url
		ushort msgID;
		var form = LightMessageEncoder.PackMessageWWWForm(item.request, out msgID);
		var www = new WWWTimeOut(GameMessageRoute.Inst.GetURL(msgID), form);
		// 等待请求结果
		yield return www.Wait(m_Timeout);
		
        try
        {
            if (string.IsNullOrEmpty(www.error) == false)
			{
				Debug.LogWarning(string.Format("{0}:{1}", item.request.GetType().Name, www.error));
			}
            else if(item.onResponse != null)
            {
                string json = www.text;
                var response = ParseJson(json, item.typeResponse);
                // Unlike SendRequest, a null response or non-zero errorCode is only logged, and
                // onResponse is not called.
                if (response != null && response.errorCode == 0)
                {
                    var deleg = item.onResponse as Delegate;
                    if (deleg != null)
                    {
						m_DelegParams[0] = response;
						deleg.DynamicInvoke(m_DelegParams);
                    }
                }
                else
                {
                    Debug.LogWarning("Error:" + json);
                }
            }
            if (item.onSuccess != null)
            {
                item.onSuccess();
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning(item.request.GetType().Name + ":" + ex.Message);
        }
    }

	/// <summary>
	/// Returns null both on a parse exception and when the parsed object is not an
	/// HttpResponseBase.
	/// </summary>
	HttpResponseBase ParseJson(string json, Type type)
	{
		try
		{
			return JsonUtility.FromJson(json, type) as HttpResponseBase;
		}
		catch(Exception)
		{
			return null;
		}
	}

	/// <summary>
	/// Returns null on success, otherwise the text to show. When neither the typed parse nor
	/// TryGetErrorCode works, the raw JSON is returned and relogin is allowed. Example: errorCode
	/// 1005 with no ErrorTable entry gives the text "1005" inside MsgBoxHttpError, and canReLogin
	/// keeps its incoming value.
	/// </summary>
	string GetErrorMessage(HttpResponseBase responseBase, string json, object request, ref bool canReLogin)
	{
		int errCode = 0;
		string errMsg = null;
		
		if(responseBase == null && !TryGetErrorCode(json,out errCode, out errMsg))
		{
			canReLogin = true;
			Debug.LogWarning(string.Format("{0}:{1}\n{2}", request.GetType().Name, json, errMsg));
			return json;
		}
		else 
		{
			// A typed response's own code and message replace anything the fallback read.
			if(responseBase != null && responseBase.errorCode != 0)
			{
				errMsg = responseBase.errorMsg;
				errCode = responseBase.errorCode;
			}

			if(errCode != 0)
			{
				var msg = string.Empty;
				var err = LocalResources.ErrorTable.Find(errCode);
				var err2Str = errCode.ToString();
				if(null == err)
				{
					msg = err2Str;
            	}
				else
				{
					msg = err.Error;
					// Table entries decide whether relogin is offered; unknown codes leave
					// canReLogin as the caller set it.
					canReLogin = err.CanReLogin;
				}
				Debug.LogWarning(string.Format("{0}:{1}\n{2}",request.GetType().Name, msg, errMsg));
				return string.Format(Localization.MsgBoxHttpError, msg);
			}
		}
		return null;
	}
	
	/// <summary>
	/// 格式化Http错误消息
	/// </summary>
	string FormatHttpError(string err)
	{
		// Every transport error produces the same localized network-error text inside the HTTP
		// error template.
		return string.Format(Localization.MsgBoxHttpError, Localization.ErrorNetwork);
	}

	/// <summary>
	/// 当服务器返回失败后尝试再次解析
	/// </summary>
	/// <param name="json">Json字符串</param>
	/// <param name="errCode">出错编号</param>
	/// <param name="errMsg">出错信息</param>
	bool TryGetErrorCode(string json, out int errCode, out string errMsg)
	{
		// Succeeds only when the text is a JSON object with both errorMsg and errorCode and the
		// code parses as an int. Any exception while reading the keys is logged, and the method
		// returns false with zeroed outputs.
		try
		{
			var obj = SimpleJson.SimpleJson.DeserializeObject(json) as JsonObject;
			if(obj != null)
			{
				try
				{
					errMsg = obj["errorMsg"].ToString();
					return int.TryParse(obj["errorCode"].ToString(), out errCode);
				}
				catch(Exception ex)
				{
					Debug.LogWarning(ex);
				}
			}
		}
        catch (Exception)
        {
        }
		errCode = 0;
		errMsg = null;
		return false;
    }

	/// <summary>
	/// A single one-element argument array is reused by both send paths and filled just before each
	/// DynamicInvoke.
	/// </summary>
	private object[] m_DelegParams = new object[1];

    /// <summary>
    /// Decides whether m_Pending is cleared now or after user input. Silent, no-lobby, tip-only and
    /// exception cases clear it immediately. Dialog cases clear it from the OK or relogin button,
    /// and retry leaves it set. onFailure runs only from the dismiss button or the tip branch.
    /// </summary>
    public void ShowError(string message, bool canReLogin, bool canRetry, bool silent, Delegates.VoidCallback onFailure)
    {
        if (silent)
        { // 静默格式下不显示错误窗口(通常是重复的请求)
            m_Pending = false;
            return;
        }

		if(UILobby.Current != null)
		{ // 是否已进入大厅对象
			try
			{
				// Retry plus relogin gives no OK button, so the request stays pending until the
				// user chooses one of them.
				if (canReLogin && canRetry)
				{
					UILobby.Current.ShowMessageBoxYesNo(message, Localization.MsgBoxRetry, Localization.MsgBoxReLogin, Localization.MsgBoxTitle, OnRetry, OnRelogin);
				}
				else if (canReLogin)
				{
					UILobby.Current.ShowMessageBoxYesNo(message, Localization.MsgBoxReLogin, Localization.MsgBoxOK, Localization.MsgBoxTitle, OnRelogin, delegate {
						m_Pending = false;
                        if (onFailure != null)
                            onFailure();
					});
				}
				else if (canRetry)
				{
					UILobby.Current.ShowMessageBoxYesNo(message, Localization.MsgBoxRetry, Localization.MsgBoxOK, Localization.MsgBoxTitle, OnRetry, delegate {
						m_Pending = false;
                        if (onFailure != null)
                            onFailure();
                    });
				}
				else
				{ // 不可改进，只能显示错误消息
					m_Pending = false;
                    UILobby.Current.ShowTips(message);
                    if (onFailure != null)
                        onFailure();
                }
			}
			catch (Exception ex)
			{ // 可能仍处于大厅前的过场画面中
				UILobby.Current.ShowMessageBoxOK(Localization.ErrorUnknown, Localization.MsgBoxReLogin, Localization.MsgBoxTitle, OnRelogin);
				Debug.LogException(ex);
				m_Pending = false;
				return;
			}
		}
		else
		{ // 没有进入大厅，不做处理
			m_Pending = false;
		}
    }

    /// <summary>
    /// m_Pending is still true, so Update starts nothing else while this resend runs.
    /// </summary>
    private void OnRetry()
    {
        StartCoroutine(SendRequest(m_LastRequest));
    }

    /// <summary>
    /// The queue is cleared before the scene load. This manager persists through DontDestroyOnLoad,
    /// so stale requests would otherwise run in the new scene.
    /// </summary>
    private void OnRelogin()
    {
        m_Pending = false;
        m_RequestQueue.Clear();
        SceneManager.LoadScene(m_ReloginScene);
    }
}

namespace GameMessages
{
    /// <summary>
    /// 白皮信息
    /// </summary>
    [Serializable]
    public class SkinInfo
    {
        public int skinID;
        public int expiredTimeStamp; // 过期时间
        /// <summary>
        /// A negative stamp yields -1. Otherwise the remaining time is clamped at 0: stamp 1000
        /// with now 940 gives 60, and with now 1100 gives 0.
        /// </summary>
        public int expiredTimeLeft {
            get {
                return (expiredTimeStamp < 0) ? -1 : Math.Max(0, expiredTimeStamp - UtcTimeStamp.Now);
            }
        }
    }

    /// <summary>
    /// 白皮碎片信息
    /// </summary>
    [Serializable]
    public class SkinPieceInfo
    {
        public int skinID;
        public int pieceNum; //碎片数量
    }

    /// <summary>
    /// 白皮售卖类型, 用比特来表示每一位
    /// </summary>
    public class SkinObtainType
    {
        /// <summary>
        /// Values are single bits, so one obtainType can combine them: 5 means Buy and Level, and
        /// TestFlag(5, Compose) computes 5 &amp; 2 = 0, giving false.
        /// </summary>
        public static int Buy = 1;
        public static int Compose = 2;
        public static int Level = 4;
        public static int Grade = 8;

        public static bool TestFlag(int obtainType, int flag)
        {
            return (obtainType & flag) != 0;
        }
    }

    /// <summary>
    /// 白皮商店条目消息
    /// </summary>
    [Serializable]
    public class SkinStoreItemInfo
    {
        public int id;
        public int skinID;
        public int costCoin;
        public int costDiamond;
        public int sellStartTimeStamp;
        public int sellEndTimeStamp;
        public int showPriority;
        public int expiredTime;  //过期后移除, (-1表示永久)
        public int obtainType;
        public int needPiece; //合成需要碎片数量
		public int canUseAll; // 是否是万能皮肤
    }

	/// <summary>
	/// 玩家公开信息
    /// </summary>
	[Serializable]
	public class PlayerPublicInfo
	{
		/// <summary>玩家账号</summary>
		public string accountName;
		/// <summary>玩家上次登录的IP</summary>
		public string ip;
		/// <summary>玩家头像</summary>
		public string iconURL;
		/// <summary>玩家性别</summary>
		public int sex;
		/// <summary>玩家年龄</summary>
		public int age;
		/// <summary>段位等级</summary>
		public int grade;
		/// <summary>地区</summary>
		public string area;
		/// <summary>VIP信息</summary>
		public BlueVipInfo vipInfo;
        /// <summary> 玩家等级信息 </summary>
        public LevelInfo levelInfo;
	}

    /// <summary>
    /// 区服信息-记录区服的IP信息
    /// </summary>
    [Serializable]
    public class AreaIP
	{
        /// <summary>
        /// ip地址
        /// </summary>
        public string ip;

        /// <summary>
        /// 大区ID
        /// </summary>
        public int areaID;

        /// <summary>
        /// 端口
        /// </summary>
        public int port;

        /// <summary>
        /// Udp端口
        /// </summary>
        public int portUdp;

        /// <summary>
        /// 在线人数
        /// </summary>
        public int room;
    }

    /// <summary>
    /// 等级信息
    /// </summary>
    [Serializable]
    public class LevelInfo
    {
        /// <summary>
        /// 当前等级
        /// </summary>
        public int level;

        /// <summary>
        /// 当前经验
        /// </summary>
        public int curExp;

        /// <summary>
        /// 升级所需经验
        /// </summary>
        public int nextExp;
    }

	/// <summary>
	/// 分享信息
    /// </summary>
	[Serializable]
	public class ShareInfo
	{
		public string shareURL;
		public string iconURL;
		public string shareTitle;
		public string shareDesc;
		// 微信
		public string wechatAppID;
		public string wechatAppKey;
		// QQ
		public string qqAppID;
		public string qqAppKey;
	}

	/// <summary>
	/// 段位统计项
	/// </summary>
	[Serializable]
	public class GradeSummaryItem
	{
		/// <summary>当前统计值</summary>
		public int value;
		/// <summary>备注参数1</summary>
		public int noteParam;
		/// <summary>备注类型</summary>
		public GradeSummaryNoteType noteType;
	}
	
	/// <summary>
	/// 战斗统计信息
	/// </summary>
	[Serializable]
	public class AnalysisInfo
	{
		public AnalysisInfo(int cur, int his, int avg, int cup)
		{
			curValue = cur;
			hisValue = his;
			avgValue = avg;
			this.cup = cup;
		}
		
		/// <summary>
		/// Strictly greater, so matching the historical value is not counted as best: cur 30 with
		/// his 30 gives false.
		/// </summary>
		public bool IsBest
		{
			get
			{
				return curValue > hisValue;
			}
		}
		
		public int curValue; //  当前值
		public int hisValue; //  历史最大值
		public int avgValue; //  平均值
		public int cup;      //  杯数(战斗中只显示最大长度的获胜杯数)
	}

	/// <summary>
	/// 战斗详情统计
	/// </summary>
	[Serializable]
	public class AnalysisHub
	{
		public AnalysisInfo finalLength; // 最终长度, Index==0
		public AnalysisInfo maxLength; // 最长长度, Index==1
		public AnalysisInfo continueKill; // 连斩, Index==2
		public AnalysisInfo accelerateSec; // 加速时间, Index==3
		public AnalysisInfo smallKillBig; // 以小杀大, Index==4
    }

    /// <summary>
    /// 宝箱条目消息
    /// </summary>
    [Serializable]
    public class BoxItemInfo
    {
        /// <summary>
        /// 宝箱所在格子编号
        /// </summary>
        public int boxPosition;

        /// <summary>
        /// 宝箱类型
        /// </summary>
        public int boxID;

        /// <summary>
        /// 解锁结束时间
        /// </summary>
        public int cdEndTimestamp;
    }

    /// <summary>
    /// 道具信息
    /// </summary>
    [Serializable]
    public class ItemInfo
    {
        // 道具ID
        public int itemID;

        // 道具数量
        public int itemCount;
    }

    /// <summary>
    /// 围观玩家信息
    /// </summary>
    [Serializable]
    public class WitnessItemInfo
    {
        // 围观玩家角色ID号
        public uint roleID;

        //玩家个人信息
        public PlayerPublicInfo publicInfo;

        // 今日最大连斩
        public int maxContinueKillTdy;

        // 今日最大加速时间
        public int maxAccelerateSecTdy;

        // 今日最电蛇长度
        public int maxLengthTdy;

        // 排位赛名次
        public int matchRank;

        // 累积围观人数
        public int witnessCount;

        // 游戏结束时间戳
        public int gameOverTime;
    }

    /// <summary>
    ///  邀请人信息-记录同玩的组队玩家的个人信息
    /// </summary>
    [Serializable]
    public class InviterInfo
    {
        public uint roleID;
        public int roomGradeId;
        public int teamID;
        public string teamServerIP;
        public int teamServerPort;
        public PlayerPublicInfo publicInfo;
    }

    /// <summary>
    /// 这是一个请求关系数量的请求
    /// </summary>
    [Serializable]
    [MessageID(30018)]
    public class HttpRequestRelationCount : HttpRequestCommon<HttpResponseRelationCount>
    {
        /// <summary>
        /// Read from the login info when the request object is constructed, so the login data must
        /// be set before the request is created.
        /// </summary>
        public uint requestRoleID = LocalPlayerDatabase.LoginInfo.roleID;
    }

    /// <summary>
    /// 玩家的角色简单信息
    /// </summary>
    [Serializable]
    public class PlayerRoleInfo
    {       
        /// <summary>
        /// 角色ID
        /// </summary>
        public uint roleID;

        /// <summary>
        /// 玩家公开信息
        /// </summary>
        public PlayerPublicInfo publicInfo;
    }

    /// <summary>
    /// 查询玩家照片的请求
    /// </summary>
    [Serializable]
    [MessageID(30022)]
    public class HttpRequestPhotoList : HttpRequestCommon<HttpResponsePhotoList>
    {
        /// <summary>
        /// Same rule as the relation-count request: the role ID is captured at construction.
        /// </summary>
        public uint requestRoleID = LocalPlayerDatabase.LoginInfo.roleID;
    }

    /// <summary>
    /// 比赛TOP50记录
    /// </summary>
    [Serializable]
    public class MatchTopRankInfo
    {
        public uint roleID;
        public string accountName;
        public string iconURL;
    }

}
