/*
 * Keeps the signed-in player's client-side state in static fields and keeps it in step with the
 * game server. Public methods build request messages and send them through GameHttpManager;
 * private OnHttp* handlers then store or patch the responses and raise the matching change
 * callback through Invoke. Login runs as GameHttpSequence chains (platform login, game login,
 * player info, settings) whose later steps read fields filled by earlier ones, so PlayerInfo,
 * LoginInfo and Settings must be loaded before most other methods are used. Past accounts and
 * per-openID login signatures persist in PlayerPrefs as tab-separated text, and
 * LoginFailureWrapper rolls the login fields back when a platform login chain fails.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

using System.Linq;

public static class LocalPlayerDatabase
{
    /// <summary>
    /// Change notifications. Each is raised through Invoke, which skips a null delegate, so having
    /// no subscriber is allowed. Subscribers run synchronously inside the response handler that
    /// changed the data.
    /// </summary>
    public static Delegates.VoidCallback OnNoticeChanged;
    public static Delegates.VoidCallback OnTopOneChanged;
    public static Delegates.VoidCallback OnHistoryAccountsChanged;
    public static Delegates.VoidCallback OnLoginInfoChanged;
    public static Delegates.VoidCallback OnPlayerInfoChanged;
    public static Delegates.VoidCallback OnStoreInfoChanged;
    public static Delegates.VoidCallback OnPhotoListChanged;
    public static Delegates.VoidCallback OnFollowListChanged;
    public static Delegates.VoidCallback OnShareInfoChanged;
	public static Delegates.VoidCallback OnBoxInfoChanged;
    public static Delegates.VoidCallback OnWitnessListChanged;

    public static Delegates.VoidCallback OnCarnivalInfoChanged;


    /// <summary>
    /// Latest server responses, kept whole. Most are replaced outright on refresh, but PlayerInfo,
    /// PhotoList, Follows, SkinStoreInfo and BoxListInfo are also patched in place by later
    /// handlers, so those must already be non-null when the patching methods run.
    /// </summary>
    public static GameMessages.HttpResponsePhotoList PhotoList;
    public static GameMessages.HttpResponseShareInfo ShareInfo;
    public static GameMessages.HttpResponsePlayerInfo PlayerInfo;
    public static GameMessages.HttpResponseRanks TopOne;
    public static GameMessages.HttpResponseSkinStore SkinStoreInfo;
    public static GameMessages.HttpResponseNotice NoticeInfo;

    /// <summary>
    /// LoginInfo is the game-server login result. PlatformLoginInfo is the account-platform result
    /// that the Platform* methods feed into Login. LoginPlatformID records which path produced the
    /// current login, and OnHttpLogin reads it.
    /// </summary>
    public static GameMessages.HttpResponseLogin LoginInfo;
    public static List<HistoryAccount> HistoryAccounts;
    public static GameMessages.PlatformResponseLogin PlatformLoginInfo;
    public static GameMessages.PlatformID LoginPlatformID;

    public static GameMessages.HttpResponseFollowList Follows;

    public static GameMessages.HttpResponseSettings Settings;
    public static GameMessages.HttpResponseStartUploadPhoto UploadPhotoInfo;
    public static GameMessages.HttpResponseGradeSummary GradeSummaryInfo;

    public static GameMessages.HttpResponseBoxList BoxListInfo;
    public static GameMessages.HttpResponseBoxOpenByPosition BoxDropItems;

    public static GameMessages.HttpResponseWitnessList WitnessList;

    public static GameMessages.HttpResponseMatchInfo MatchInfo;

    public static GameMessages.HttpResponseRewardAddress RewardAddress;

    public static GameMessages.HttpResponseWheelInfo CarnivalInfo;

    /// <summary>
    /// Set in OnHttpLogin right after UtcTimeStamp.Now is synced to the server, so it holds server
    /// time at login; HeartBeat sends it as startTime.
    /// </summary>
    public static int LoginTime;

    /// <summary>
    /// Set once by OnRefreshPlayerInfoComplete and never cleared here, so the permission check and
    /// LOGIN event run only for the first successful login in a process.
    /// </summary>
    public static bool IsLogined;

    /// <summary>
    /// Lazily built on first access: InitializeGuideValues seeds every GuideTable id with false, so
    /// callers always see an entry for each known guide.
    /// </summary>
    private static Dictionary<int, bool> GuideValues
    {
        get
        {
            InitializeGuideValues();
            return m_GuideValues;
        }
    }
    /// <summary>
    /// True when no address has been fetched yet or the fetched address has a null or empty name.
    /// </summary>
    public static bool IsRewardAddressEmpty
    {
        get
        {
            return RewardAddress == null || string.IsNullOrEmpty(RewardAddress.name);
        }
    }

    static Dictionary<int, bool> m_GuideValues;

    /// <summary>
    /// Loads saved accounts from PlayerPrefs before any member is used. It also subscribes
    /// StoreData.Reset to OnLoginInfoChanged, so every login, account rename and failed-login
    /// rollback resets StoreData as well.
    /// </summary>
    static LocalPlayerDatabase()
    {
        HistoryAccounts = GetHistoryAccounts();
        OnLoginInfoChanged += StoreData.Reset;
    }



    /// <summary>
    /// Logs in with a stored login key in two steps. Each step is a lambda, so the second step
    /// reads PlatformLoginInfo only when it runs, after OnPlatformLogin has stored the first
    /// response. The wrapper snapshots the current login state now and restores it if the sequence
    /// fails.
    /// </summary>
    public static GameMessages.HttpAsyncCallback PlatformAutoLogin(string accountName, string loginKey, Delegates.VoidCallback onSuccess = null, Delegates.VoidCallback onFailure = null)
    {
        var failureWrapper = new LoginFailureWrapper(accountName, onFailure);
        var msg = new GameMessages.PlatformRequestAutoLogin();
        msg.accountName = accountName;
        msg.loginKey = loginKey;

        var sequence = new GameMessages.GameHttpSequence();
        sequence.Add(() =>
        {
            return GameHttpManager.Inst.Send<GameMessages.PlatformResponseLogin>(msg, OnPlatformLogin);
        });
        sequence.Add(() =>
        {
            return Login(PlatformLoginInfo.openID, PlatformLoginInfo.openKey, GameMessages.PlatformID.Official);
        });

        return sequence.Run(onSuccess, failureWrapper);
    }

    /// <summary>
    /// Same two-step chain as the other platform logins, but it starts with a bind request. The
    /// wrapper has no account name or caller callback, so a failure only rolls the state back.
    /// </summary>
    public static GameMessages.HttpAsyncCallback PlatformBind(string openID, string phone, string phoneAuthCode, string pwd, GameMessages.PlatformID pfID, Delegates.VoidCallback onSuccess = null)
    {
        var failureWrapper = new LoginFailureWrapper(null, null);
        var msg = new GameMessages.PlatformRequestBind();
        msg.openID = openID;
        msg.phone = phone;
        msg.phoneAuthCode = phoneAuthCode;
        // The password is passed through MathUtility.SHA1Encode before sending, as in every
        // password field in this class.
        msg.password = MathUtility.SHA1Encode(pwd);
        msg.pfID = (int)pfID;

        var sequence = new GameMessages.GameHttpSequence();
        sequence.Add(() =>
        {
            return GameHttpManager.Inst.Send<GameMessages.PlatformResponseLogin>(msg, OnPlatformLogin);
        });
        sequence.Add(() =>
        {
            return Login(PlatformLoginInfo.openID, PlatformLoginInfo.openKey, GameMessages.PlatformID.Official);
        });

        return sequence.Run(onSuccess, failureWrapper);
    }

    /// <summary>
    /// Password login through the account platform, then game login with the returned openID and
    /// openKey. If the chain fails, the wrapper also removes this account name from the saved
    /// history.
    /// </summary>
    public static GameMessages.HttpAsyncCallback PlatformPasswordLogin(string accountName, string password, Delegates.VoidCallback onSuccess = null)
    {
        var failureWrapper = new LoginFailureWrapper(accountName);
        var msg = new GameMessages.PlatformRequestPasswordLogin();
        msg.accountName = accountName;
        msg.password = MathUtility.SHA1Encode(password);

        var sequence = new GameMessages.GameHttpSequence();
        sequence.Add(() =>
        {
            return GameHttpManager.Inst.Send<GameMessages.PlatformResponseLogin>(msg, OnPlatformLogin);
        });
        sequence.Add(() =>
        {
            return Login(PlatformLoginInfo.openID, PlatformLoginInfo.openKey, GameMessages.PlatformID.Official);
        });

        return sequence.Run(onSuccess, failureWrapper);
    }

    /// <summary>
    /// Phone-code login. It also carries a new password, encoded like the others, and then chains
    /// into the game login.
    /// </summary>
    public static GameMessages.HttpAsyncCallback PlatformPhoneLogin(string phone, string phoneAuthCode, string newPassword, Delegates.VoidCallback onSuccess = null)
    {
        var failureWrapper = new LoginFailureWrapper();
        var msg = new GameMessages.PlatformRequestPhoneLogin();
        msg.newPassword = MathUtility.SHA1Encode(newPassword);
        msg.phone = phone;
        msg.phoneAuthCode = phoneAuthCode;

        var sequence = new GameMessages.GameHttpSequence();
        sequence.Add(() =>
        {
            return GameHttpManager.Inst.Send<GameMessages.PlatformResponseLogin>(msg, OnPlatformLogin);
        });
        sequence.Add(() =>
        {
            return Login(PlatformLoginInfo.openID, PlatformLoginInfo.openKey, GameMessages.PlatformID.Official);
        });

        return sequence.Run(onSuccess, failureWrapper);
    }



    /// <summary>
    /// Requests a phone verification code. No response handler is given, so only onSuccess observes
    /// the result.
    /// </summary>
    public static GameMessages.HttpAsyncCallback PlatformPhoneAuthCode(string phone, GameMessages.PhoneAuthCodeReason reason, Delegates.VoidCallback onSuccess = null)
    {
        var msg = new GameMessages.PlatformRequestPhoneAuthCode();
        msg.phone = phone;
        msg.reason = (int)reason;

        return GameHttpManager.Inst.Send<GameMessages.HttpResponseBase>(msg, null, onSuccess);
    }

    /// <summary>
    /// Guest login: the device ID from VirtualUniqueDeviceID is the openID and the openKey is
    /// empty. OnHttpLogin later saves the same ID as the tourist history login key.
    /// </summary>
    public static GameMessages.HttpAsyncCallback TouristLogin(Delegates.VoidCallback onSuccess = null, Delegates.VoidCallback onFailure = null)
    {
        return Login(VirtualUniqueDeviceID.ID, string.Empty, GameMessages.PlatformID.Tourist, onSuccess, onFailure);
    }

    /// <summary>
    /// Logs in with the openID and key held by QQgameToDll. It skips the platform step and goes
    /// straight to the game-server chain.
    /// </summary>
    public static GameMessages.HttpAsyncCallback QQGameLogin(Delegates.VoidCallback onSuccess = null, Delegates.VoidCallback onFailure = null)
    {
        return Login(QQgameToDll.m_Openid, QQgameToDll.m_Openkey, GameMessages.PlatformID.QQGame, onSuccess, onFailure);
    }

    /// <summary>
    /// Replaces PlayerInfo wholesale through OnHttpPlayerInfo; Login, photo upload and photo delete
    /// all call this.
    /// </summary>
    public static GameMessages.HttpAsyncCallback RefreshPlayerInfo(Delegates.VoidCallback onSuccess = null, Delegates.VoidCallback onFailure = null)
    {
        return GameHttpManager.Inst.Send<GameMessages.HttpResponsePlayerInfo>(new GameMessages.HttpRequestPlayerInfo(), OnHttpPlayerInfo, onSuccess, onFailure);
    }

    /// <summary>
    /// The rank request is sent with the fixed type and range shown; only the response's handling
    /// is defined here, in OnHttpTopOneInfo.
    /// </summary>
    public static void RefreshTopOne(Delegates.VoidCallback onSuccess = null)
    {
        var msg = new GameMessages.HttpRequestRanks();
        msg.rankType = 3;
        msg.startID = 0;
        msg.endID = 0;

        GameHttpManager.Inst.SendSlient<GameMessages.HttpResponseRanks>(msg, OnHttpTopOneInfo, onSuccess);
    }

    /// <summary>
    /// On the first call, SkinStoreInfo is seeded from the local StoreTable so the store can be
    /// shown before the server answers. OnHttpSkinStore then merges the server list into it, and
    /// that merge needs this seed to be non-null. Later calls skip the seeding and only re-request.
    /// </summary>
    public static void RefreshStore(Delegates.VoidCallback onSuccess = null)
    {
        if (SkinStoreInfo == null)
        {
            var msg = new GameMessages.HttpResponseSkinStore();
            var storeItems = LocalResources.StoreTable;
            int offset = 0;
            msg.skins = new GameMessages.SkinStoreItemInfo[storeItems.Count];
            foreach (var item in storeItems)
            {
                var info = new GameMessages.SkinStoreItemInfo();
                info.id = item.id;
                info.skinID = item.skinID;
                info.costCoin = item.costCoin;
                info.costDiamond = item.costDiamond;
                info.expiredTime = item.expiredTime;
                info.showPriority = item.pos;
                info.needPiece = item.needPieces;
                info.canUseAll = item.canUseAll;
                info.sellStartTimeStamp = item.startTimeStamp;
                info.sellEndTimeStamp = item.endTimeStamp;
                // Each keyword found anywhere in getType adds its obtain type once. For example,
                // "Buy,Compose" yields Buy plus Compose, and a getType with none of the four
                // keywords keeps 0.
                info.obtainType = 0;
                if (item.getType.IndexOf("Buy") != -1)
                {
                    info.obtainType += GameMessages.SkinObtainType.Buy;
                }
                if (item.getType.IndexOf("Compose") != -1)
                {
                    info.obtainType += GameMessages.SkinObtainType.Compose;
                }
                if (item.getType.IndexOf("Level") != -1)
                {
                    info.obtainType += GameMessages.SkinObtainType.Level;
                }
                if (item.getType.IndexOf("Grade") != -1)
                {
                    info.obtainType += GameMessages.SkinObtainType.Grade;
                }
                msg.skins[offset] = info;
                offset++;
            }

            // Assigned only after the whole array is filled, so a half-built store is never
            // visible.
            SkinStoreInfo = msg;
        }

        GameHttpManager.Inst.Send<GameMessages.HttpResponseSkinStore>(new GameMessages.HttpRequestSkinStore(), OnHttpSkinStore, onSuccess);
    }

    public static void RefreshNotice(Delegates.VoidCallback onSuccess = null)
    {
        var msg = new GameMessages.HttpRequestNotice();
        GameHttpManager.Inst.SendSlient<GameMessages.HttpResponseNotice>(msg, OnHttpNotice, onSuccess);
    }

    public static void RefreshGradeSummary(Delegates.VoidCallback onSuccess = null)
    {
        var msg = new GameMessages.HttpRequestGradeSummary();
        GameHttpManager.Inst.SendSlient<GameMessages.HttpResponseGradeSummary>(msg, OnHttpGradeSummary, onSuccess);
    }

    /// <summary>
    /// The requested fields and guideIds come from GuideTable in the same order. The captured
    /// guideIds array therefore lines up index by index with the response values in OnHttpGuide.
    /// </summary>
    public static GameMessages.HttpAsyncCallback RefreshGuide(Delegates.VoidCallback onSuccess = null)
    {
        var msg = new GameMessages.HttpRequestGetStorage();
        int[] guideIds = LocalResources.GuideTable.Select(info => info.Id).ToArray();
        msg.fields = LocalResources.GuideTable.Select(info => info.FlagName).ToArray();
        return GameHttpManager.Inst.Send<GameMessages.HttpResponseGetStorage>(msg, response =>
        {
            OnHttpGuide(response, guideIds);
        }, onSuccess);
    }

    public static GameMessages.HttpAsyncCallback RefreshPhotoList(Delegates.VoidCallback onSuccess = null)
    {

        return GameHttpManager.Inst.Send<GameMessages.HttpResponsePhotoList>(new GameMessages.HttpRequestPhotoList(), OnHttpPhotoList, onSuccess);
    }

    /// <summary>
    /// Patches only the currency and skin fields of the existing PlayerInfo, so PlayerInfo must
    /// already be loaded. Only OnPlayerInfoChanged is raised.
    /// </summary>
    public static GameMessages.HttpAsyncCallback RefreshAssetsInfo()
    {

        return GameHttpManager.Inst.Send<GameMessages.HttpResponseAssetsInfo>(new GameMessages.HttpRequestAssetsInfo(), response =>
        {
            PlayerInfo.diamonds = response.diamonds;
            PlayerInfo.gold = response.gold;
            PlayerInfo.skinsOwned = response.skinsOwned;
            PlayerInfo.skinsOwnedPiece = response.skinsOwnedPiece;
            PlayerInfo.currentSkin = response.currentSkin;
            Invoke(OnPlayerInfoChanged);
            Debug.Log("RefreshAssetsInfo");
        });


    }

    /// <summary>
    /// Stores the result without raising a change event; CheckMatchDateTime reads MatchInfo on
    /// demand.
    /// </summary>
    public static void RefreshMatchInfo(Delegates.VoidCallback onSuccess = null)
    {
        var msg = new GameMessages.HttpRequestMatchInfo();
        GameHttpManager.Inst.SendSlient<GameMessages.HttpResponseMatchInfo>(msg, response =>
        {
            MatchInfo = response;

            Debug.Log("RefreshMatchInfo");
        }, onSuccess);
    }

    /// <summary>
    /// The result feeds IsRewardAddressEmpty; no change event is raised.
    /// </summary>
    public static GameMessages.HttpAsyncCallback RefreshRewardAddress(Delegates.VoidCallback onSuccess = null)
    {
        var msg = new GameMessages.HttpRequestRewardAddress();
        return GameHttpManager.Inst.Send<GameMessages.HttpResponseRewardAddress>(msg, response =>
        {
            RewardAddress = response;

            Debug.Log("RefreshRewardAddress");
        }, onSuccess);
    }

    /// <summary>
    /// Replaces CarnivalInfo and then notifies subscribers; the call returns nothing, so it cannot
    /// be chained into a sequence.
    /// </summary>
    public static void RefreshCarnivalInfo(Delegates.VoidCallback onSuccess = null)
    {
        var msg = new GameMessages.HttpRequestWheelInfo();

        GameHttpManager.Inst.SendSlient<GameMessages.HttpResponseWheelInfo>(msg, response =>
        {
            CarnivalInfo = response;
            Invoke(OnCarnivalInfoChanged);
            Debug.Log("RefreshCarnivalInfo");
        }, onSuccess);
    }

    /// <summary>
    /// Does not edit owned skins or currency locally after a purchase; it re-fetches them through
    /// RefreshAssetsInfo.
    /// </summary>
    public static GameMessages.HttpAsyncCallback BuySkin(int id, int type, Delegates.VoidCallback onSuccess = null)
    {
        var msg = new GameMessages.HttpRequestBuySkin();
        msg.id = id;
        msg.type = type;
        return GameHttpManager.Inst.Send<GameMessages.HttpResponseBuySkin>(msg, response => { RefreshAssetsInfo(); }, onSuccess);
    }

    /// <summary>
    /// Like BuySkin, it refreshes assets from the server after the exchange instead of adjusting
    /// piece counts here.
    /// </summary>
    public static GameMessages.HttpAsyncCallback ExchangePiece(int id, int num, Delegates.VoidCallback onSuccess = null)
    {
        var msg = new GameMessages.HttpRequestExchangePiece();
        msg.id = id;
        msg.num = num;
        return GameHttpManager.Inst.Send<GameMessages.HttpResponseBase>(msg, response => { RefreshAssetsInfo(); }, onSuccess);
    }

    public static GameMessages.HttpAsyncCallback ChangeSkin(int skinID, Delegates.VoidCallback onSuccess = null)
    {
        var msg = new GameMessages.HttpRequestChangeSkin();
        msg.skinID = skinID;
        return GameHttpManager.Inst.Send<GameMessages.HttpResponseChangeSkin>(msg, OnHttpChangeSkin, onSuccess);
    }

    /// <summary>
    /// Reads LoginInfo.accountName, so this must be called after a successful login.
    /// </summary>
    public static GameMessages.HttpAsyncCallback SubmitAdvice(string advice, Delegates.VoidCallback onSuccess = null)
    {
        var msg = new GameMessages.HttpRequestSubmitAdvice();
        msg.advice = advice;
        msg.accountName = LoginInfo.accountName;
        return GameHttpManager.Inst.Send<GameMessages.HttpResponseBase>(msg, null, onSuccess);
    }

    public static GameMessages.HttpAsyncCallback ChangeSexAndAge(int sex, int age, Delegates.VoidCallback onSuccess = null, Delegates.VoidCallback onFailure = null)
    {
        var msg = new GameMessages.HttpRequestResetSexAge();
        msg.age = age;
        msg.sex = sex;
        return GameHttpManager.Inst.Send<GameMessages.HttpResponseResetSexAge>(msg, OnHttpChangeSexAndAge, onSuccess, onFailure);
    }

    /// <summary>
    /// On success, OnHttpChangeAccountName moves the saved history entry to the new name.
    /// </summary>
    public static GameMessages.HttpAsyncCallback ChangeAccountName(string newAccountName, string phone, string password, Delegates.VoidCallback onSuccess = null, Delegates.VoidCallback onFailure = null)
    {
        var msg = new GameMessages.HttpRequestResetAccountName();
        msg.newAccountName = newAccountName;
        msg.phone = phone;
        msg.password = MathUtility.SHA1Encode(password);
        return GameHttpManager.Inst.Send<GameMessages.HttpResponseResetAccountName>(msg, OnHttpChangeAccountName, onSuccess, onFailure);
    }

    /// <summary>
    /// Sends only the new name, but shares the response type and handler with ChangeAccountName.
    /// </summary>
    public static GameMessages.HttpAsyncCallback ChangeAccountNameForPC(string newAccountName, Delegates.VoidCallback onSuccess = null, Delegates.VoidCallback onFailure = null)
    {
        var msg = new GameMessages.HttpRequestResetAccountNameForPC();
        msg.newAccountName = newAccountName;
        return GameHttpManager.Inst.Send<GameMessages.HttpResponseResetAccountName>(msg, OnHttpChangeAccountName, onSuccess, onFailure);
    }

    /// <summary>
    /// On success, the handler saves the returned login key into history under the returned account
    /// name as an Official account.
    /// </summary>
    public static GameMessages.HttpAsyncCallback ChangePassword(string newPwd, string phone, string phoneAuthCode, Delegates.VoidCallback onSuccess = null, Delegates.VoidCallback onFailure = null)
    {
        var msg = new GameMessages.PlatformRequestResetPassword();
        msg.newPassword = MathUtility.SHA1Encode(newPwd);
        msg.phone = phone;
        msg.phoneAuthCode = phoneAuthCode;
        return GameHttpManager.Inst.Send<GameMessages.PlatformResponseResetPassword>(msg, OnHttpChangePassword, onSuccess, onFailure);
    }

    /// <summary>
    /// The id is captured by the lambda because the response carries nothing; OnHttpChangeIcon
    /// looks the URL up in PhotoList by this id.
    /// </summary>
    public static GameMessages.HttpAsyncCallback ChangeIcon(int id, Delegates.VoidCallback onSuccess = null, Delegates.VoidCallback onFailure = null)
    {
        var msg = new GameMessages.HttpRequestChangePlayerIcon();
        msg.id = id;
        return GameHttpManager.Inst.Send<GameMessages.HttpResponseBase>(msg, response =>
        {
            OnHttpChangeIcon(id);
        }, onSuccess, onFailure);
    }

    /// <summary>
    /// Four ordered steps: start the upload, which fills UploadPhotoInfo, then upload the icon and
    /// full images to the URLs it returned, then confirm with its id. Steps two to four read
    /// UploadPhotoInfo when they run, so they depend on the first step.
    /// </summary>
    public static GameMessages.HttpAsyncCallback UploadPhoto(Texture2D icon, Texture2D full, Delegates.VoidCallback onSuccess = null, Delegates.VoidCallback onFailure = null)
    {
        var sequence = new GameMessages.GameHttpSequence();
        sequence.Add(() =>
        {
            return GameHttpManager.Inst.Send<GameMessages.HttpResponseStartUploadPhoto>(new GameMessages.HttpRequestStartUploadPhoto(), response =>
            {
                UploadPhotoInfo = response;
            });
        });
        sequence.Add(() =>
        {
            // Both textures are encoded as JPG using the quality from GameSettings when the step
            // runs, not when UploadPhoto is called.
            return GameUploadManager.Inst.Upload(UploadPhotoInfo.uploadIconURL, UploadPhotoInfo.sign, icon.EncodeToJPG(GameSettings.Inst.m_PhotoQuality));
        });
        sequence.Add(() =>
        {
            return GameUploadManager.Inst.Upload(UploadPhotoInfo.uploadFullURL, UploadPhotoInfo.sign, full.EncodeToJPG(GameSettings.Inst.m_PhotoQuality));
        });
        sequence.Add(() =>
        {
            var msg = new GameMessages.HttpRequestEndUploadPhoto();
            msg.id = UploadPhotoInfo.id;
            return GameHttpManager.Inst.Send<GameMessages.HttpResponseEndUploadPhoto>(msg, OnHttpEndUploadPhoto);
        });

        return sequence.Run(onSuccess, onFailure);
    }

    /// <summary>
    /// The local photo arrays change only after the server confirms the delete.
    /// </summary>
    public static GameMessages.HttpAsyncCallback DeletePhoto(int id, Delegates.VoidCallback onSuccess = null, Delegates.VoidCallback onFailure = null)
    {
        var msg = new GameMessages.HttpRequestDeletePhoto();
        msg.id = id;
        return GameHttpManager.Inst.Send<GameMessages.HttpResponseBase>(msg, response =>
        {
            OnHttpDeletePhoto(id);
        }, onSuccess, onFailure);
    }

    /// <summary>
    /// The response says whether the follow made the pair friends; OnHttpFollow uses that to update
    /// the friend list too.
    /// </summary>
    public static GameMessages.HttpAsyncCallback Follow(uint id, Delegates.VoidCallback onSuccess = null)
    {
        var msg = new GameMessages.HttpRequestFollow();
        msg.followRoleID = id;
        return GameHttpManager.Inst.Send<GameMessages.HttpResponseFollow>(msg, response =>
        {
            OnHttpFollow(response.friend, id);
        }, onSuccess);
    }

    public static GameMessages.HttpAsyncCallback CancelFollow(uint id, Delegates.VoidCallback onSuccess = null)
    {
        var msg = new GameMessages.HttpRequestCancelFollow();
        msg.followRoleID = id;
        return GameHttpManager.Inst.Send<GameMessages.HttpResponseBase>(msg, response =>
        {
            OnHttpCancelFollow(id);
        }, onSuccess);
    }

    /// <summary>
    /// The free flag is sent as a byte, 1 or 0. After success, flowerCostCoin from Settings is
    /// subtracted from local gold and no diamonds are changed, so Settings must be loaded first.
    /// </summary>
    public static GameMessages.HttpAsyncCallback SendFlower(uint id, bool isFree, Delegates.VoidCallback onSuccess = null)
    {
        var msg = new GameMessages.HttpRequestSendFlower();
        msg.receiverRoleID = id;
        msg.free = isFree ? (byte)1 : (byte)0;
        return GameHttpManager.Inst.Send<GameMessages.HttpResponseBase>(msg, response =>
        {
            ChangeLocalCurrency(-Settings.flowerCostCoin, 0);
            Debug.Log("SendFlower:" + id);
        }, onSuccess);
    }

    /// <summary>
    /// After success, wordsCostCoin is subtracted from local gold; the response itself is not read.
    /// </summary>
    public static GameMessages.HttpAsyncCallback SendCustomWords(Delegates.VoidCallback onSuccess = null)
    {
        var msg = new GameMessages.HttpRequestSendCustomWords();
        return GameHttpManager.Inst.Send<GameMessages.HttpResponseWitnessList>(msg, response =>
        {
            ChangeLocalCurrency(-Settings.wordsCostCoin, 0);
            Debug.Log("SendCustomWords cost:" + Settings.wordsCostCoin);
        }, onSuccess);
    }

    /// <summary>
    /// After success, voiceChatCostCoin is subtracted from local gold.
    /// </summary>
    public static GameMessages.HttpAsyncCallback SendVoiceChat(Delegates.VoidCallback onSuccess = null)
    {
        var msg = new GameMessages.HttpRequestVoiceChat();
        return GameHttpManager.Inst.Send<GameMessages.HttpResponseBase>(msg, response =>
        {
            ChangeLocalCurrency(-Settings.voiceChatCostCoin, 0);
        }, onSuccess);
    }

    /// <summary>
    /// Stores the guide's flag as "1" on the server and marks it complete locally only after
    /// success. GuideTable.Get must know guideID for the request to be built.
    /// </summary>
    public static GameMessages.HttpAsyncCallback SetGuide(int guideID, Delegates.VoidCallback onSuccess = null)
    {
        var msg = new GameMessages.HttpRequestSetStorage();
        msg.field = LocalResources.GuideTable.Get(guideID).FlagName;
        msg.value = "1";
        return GameHttpManager.Inst.Send<GameMessages.HttpResponseBase>(msg, response =>
        {
            GuideValues[guideID] = true;
        }, onSuccess);
    }

    /// <summary>
    /// OnHttpShareInfo also overwrites the local diamond count from this response.
    /// </summary>
    public static GameMessages.HttpAsyncCallback RefreshShareInfo(Delegates.VoidCallback onSuccess = null)
    {
        var msg = new GameMessages.HttpRequestShareInfo();
        return GameHttpManager.Inst.Send<GameMessages.HttpResponseShareInfo>(msg, OnHttpShareInfo, onSuccess);
    }

    public static void RefreshFollowList(Delegates.VoidCallback onSuccess = null)
    {
        var msg = new GameMessages.HttpRequestFollowList();
        GameHttpManager.Inst.SendSlient<GameMessages.HttpResponseFollowList>(msg, OnHttpFollowList, onSuccess);
    }

    /// <summary>
    /// Patches the social counters of the existing PlayerInfo only; PlayerInfo must be loaded
    /// first.
    /// </summary>
    public static GameMessages.HttpAsyncCallback RefreshRelationCount()
    {
        var msg = new GameMessages.HttpRequestRelationCount();
        return GameHttpManager.Inst.Send<GameMessages.HttpResponseRelationCount>(msg, response =>
        {
            PlayerInfo.followNum = response.followNum;
            PlayerInfo.fansNum = response.fansNum;
            PlayerInfo.friendNum = response.friendNum;
            PlayerInfo.flowerSenderNum = response.flowerSenderNum;
            PlayerInfo.flowerTotalNum = response.flowerTotalNum;
            Invoke(OnPlayerInfoChanged);
            Debug.Log("RefreshRelationCount");
        });
    }

    /// <summary>
    /// Replaces the witness list and notifies subscribers.
    /// </summary>
    public static GameMessages.HttpAsyncCallback RefreshWitnessList(Delegates.VoidCallback onSuccess = null)
    {
        var msg = new GameMessages.HttpRequestWitnessList();
        return GameHttpManager.Inst.Send<GameMessages.HttpResponseWitnessList>(msg, response =>
        {
            WitnessList = response;
            Invoke(OnWitnessListChanged);
            Debug.Log("RefreshWitnessList");
        }, onSuccess);
    }

    /// <summary>
    /// Login runs this as its last step. Settings feeds the local coin costs deducted after
    /// flowers, words and voice chat.
    /// </summary>
    public static GameMessages.HttpAsyncCallback RefreshSettings(Delegates.VoidCallback onSuccess = null, Delegates.VoidCallback onFailure = null)
    {
        return GameHttpManager.Inst.Send<GameMessages.HttpResponseSettings>(new GameMessages.HttpRequestSettings(), response =>
        {
            Settings = response;
            Debug.Log("RefreshSettings");
        }, onSuccess, onFailure);
    }

    /// <summary>
    /// Sends the login time and current server-synced time without waiting. The caller may observe
    /// the response and completion through the two callbacks.
    /// </summary>
    public static void HeartBeat(Delegates.ObjectCallback<GameMessages.HttpResponseBase> onResponse = null, Delegates.VoidCallback onComplete = null)
    {
        var msg = new GameMessages.HttpRequestHeartbeat();
        msg.startTime = LoginTime;
        msg.nowTime = UtcTimeStamp.Now;
        GameHttpManager.Inst.SendNoWait<GameMessages.HttpResponseBase>(msg, onResponse, onComplete);
    }

    /// <summary>
    /// Sent without waiting right after login. The format is model_os_memoryM_processor; for
    /// example, 8192 MB of memory shows as "_8192M_".
    /// </summary>
    static void UploadClientAndDeviceInfo()
    {
        var msg = new GameMessages.HttpRequestUploadClientAndDeviceInfo();
        msg.deviceInfo = SystemInfo.deviceModel + "_" + SystemInfo.operatingSystem + "_" + SystemInfo.systemMemorySize + "M_" + SystemInfo.processorType;
        GameHttpManager.Inst.SendNoWait<GameMessages.HttpResponseBase>(msg, null, null);
    }

    /// <summary>
    /// Fire-and-forget event report; both parameters default to empty strings, and the call is also
    /// logged.
    /// </summary>
    public static void ReportEvent(GameMessages.Event e, string param1 = "", string param2 = "")
    {
        var msg = new GameMessages.HttpRequestReportEvent();
        msg.eventID = (int)e;
        msg.param1 = param1;
        msg.param2 = param2;
        GameHttpManager.Inst.SendNoWait<GameMessages.HttpResponseBase>(msg, null, null);
        Debug.Log("ReportEvent eventID = " + e.ToString() + " , param1 = " + param1 + " , param2 = " + param2);
    }

    /// <summary>
    /// Counts entries whose reviewState is 0. PhotoList must have been fetched; an empty array
    /// gives 0.
    /// </summary>
    public static uint GetPhotoInReviewNum()
    {
        uint num = 0;
        var states = PhotoList.reviewState;
        for (int i = 0; i < states.Length; ++i)
        {
            if (states[i] == 0)
                ++num;
        }
        return num;
    }

    /// <summary>
    /// Removes owned skins whose expiredTimeLeft is 0. The index advances only when nothing was
    /// removed, because RemoveAt shifts the next entry into slot i. For example, with [a(0), b(5)],
    /// a is removed, b moves to index 0 and is checked, then the loop ends. The event fires only if
    /// something was removed.
    /// </summary>
    public static void ValidateLocalOwnedSkin()
    {
        bool changed = false;
        int i = 0;
        while (i < PlayerInfo.skinsOwned.Length)
        {
            if (PlayerInfo.skinsOwned[i].expiredTimeLeft == 0)
            {
                changed = true;
                ArrayUtility.RemoveAt(ref PlayerInfo.skinsOwned, i);
            }
            else
                ++i;
        }

        if (changed)
        {
            Invoke(OnPlayerInfoChanged);
        }
    }

    /// <summary>
    /// Linear scan of owned skins by skinID. The first match decides, and an empty array returns
    /// false.
    /// </summary>
    public static bool IsSkinOwned(int skinID)
    {
        var infos = PlayerInfo.skinsOwned;
        for (int i = 0; i < infos.Length; ++i)
        {
            if (infos[i].skinID == skinID)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first owned entry with this skinID, or null when none matches.
    /// </summary>
    public static GameMessages.SkinInfo FindSkinsOwnedItemInfo(int skinID)
    {
        var infos = PlayerInfo.skinsOwned;
        for (int i = 0; i < infos.Length; i++)
        {
            if (infos[i].skinID == skinID)
            {
                return infos[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Matches on both skinID and expiredTime, because one skin can be listed several times with
    /// different durations. It returns null when no listing matches.
    /// </summary>
    public static GameMessages.SkinStoreItemInfo FindSkinStoreItemInfo(int skinID, int timeSce)
    {
        for (int i = 0; i < SkinStoreInfo.skins.Length; ++i)
        {
            if (SkinStoreInfo.skins[i].skinID == skinID && SkinStoreInfo.skins[i].expiredTime == timeSce)
            {
                return SkinStoreInfo.skins[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first owned piece record for the skin, or null if the player holds none.
    /// </summary>
    public static GameMessages.SkinPieceInfo FindSkinPieceInfo(int skinID)
    {
        for (int i = 0; i < PlayerInfo.skinsOwnedPiece.Length; ++i)
        {
            if (PlayerInfo.skinsOwnedPiece[i].skinID == skinID)
            {
                return PlayerInfo.skinsOwnedPiece[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Removes only the first entry with this name. It saves and raises OnHistoryAccountsChanged
    /// even when nothing matched.
    /// </summary>
    public static void DeleteHistoryAccount(string accountName)
    {
        for (int i = 0; i < HistoryAccounts.Count; i++)
        {
            if (HistoryAccounts[i].accountName == accountName)
            {
                HistoryAccounts.RemoveAt(i);
                break;
            }
        }

        SaveHistoryAccounts();
    }

    /// <summary>
    /// Writes one line per account, "name\tkey\tpfID\n", with the platform saved by enum name. Only
    /// the first Tourist entry is written and any later ones are skipped, so at most one guest
    /// account persists.
    /// </summary>
    public static void SaveHistoryAccounts()
    {
        int numTouristAccount = 0;
        var sb = new StringBuilder(256);
        foreach (var item in HistoryAccounts)
        {
            if (item.pfID == GameMessages.PlatformID.Tourist)
            {
                if (numTouristAccount == 0)
                    ++numTouristAccount;
                else
                    continue;
            }
            sb.AppendFormat("{0}\t{1}\t{2}\n", item.accountName, item.loginKey, item.pfID.ToString());
        }
        PlayerPrefs.SetString("HistoryAccounts", sb.ToString());
        PlayerPrefs.Save();
        Invoke(OnHistoryAccountsChanged);

    }

    /// <summary>
    /// Returns the first saved account with this exact name, or null.
    /// </summary>
    public static HistoryAccount FindHistoryAccount(string accountName)
    {
        for (int i = 0; i < HistoryAccounts.Count; i++)
        {
            if (HistoryAccounts[i].accountName == accountName)
            {
                return HistoryAccounts[i];
            }
        }

        return null;
    }

    /// <summary>
    /// A null Follows, meaning not fetched yet, counts as not followed.
    /// </summary>
    public static bool IsInFollowList(uint id)
    {
        if (Follows == null)
        {
            return false;
        }

        for (int i = 0; i < Follows.followIDs.Length; i++)
        {
            if (Follows.followIDs[i] == id)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// As with IsInFollowList, a null Follows returns false.
    /// </summary>
    public static bool IsInFriendList(uint id)
    {
        if (Follows == null)
        {
            return false;
        }

        for (int i = 0; i < Follows.friendIDs.Length; i++)
        {
            if (Follows.friendIDs[i] == id)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Ids that are not in GuideTable count as complete, so only known guides can report false.
    /// </summary>
    public static bool IsGuideComplete(int guideId)
    {
        if (GuideValues.ContainsKey(guideId))
            return GuideValues[guideId];
        return true;
    }

    /// <summary>
    /// Checks run in order: no match info, before preStartDate, then inside the period ending at
    /// finalDate it must fall between openHour and closeHour inclusive, otherwise the match is
    /// over. For example, with preStart=100, final=500, open=200, close=300: now=250 returns true,
    /// now=350 shows too late and now=600 shows ended. Each false result also shows a tip in the
    /// lobby.
    /// </summary>
    public static bool CheckMatchDateTime()
    {
        if (MatchInfo == null)
        {
            UILobby.Current.ShowTips(string.Format(Localization.MatchNotOpen));
            return false;
        }
        int currentTimeStamp = UtcTimeStamp.Now;
        var matchInfo = MatchInfo;
        if (matchInfo.preStartDate > currentTimeStamp)
        {
            UILobby.Current.ShowTips(string.Format(Localization.MatchDateTooEarly, UtcTimeStamp.GetDate(matchInfo.preStartDate), UtcTimeStamp.GetDate(matchInfo.openHour)));
            return false;
        }
        if (matchInfo.finalDate > currentTimeStamp)
        {
            if (currentTimeStamp < matchInfo.openHour)
            {
                UILobby.Current.ShowTips(string.Format(Localization.MatchHourTooEarly, UtcTimeStamp.GetDate(matchInfo.openHour)));
                return false;
            }
            if (currentTimeStamp > matchInfo.closeHour)
            {
                UILobby.Current.ShowTips(string.Format(Localization.MatchHourTooLate));
                return false;
            }
            return true;
        }

        UILobby.Current.ShowTips(string.Format(Localization.MatchEnd));
        return false;
    }

    /// <summary>
    /// Runs as the first step of every Platform* chain. It marks the login as Official and stores
    /// the openID and openKey that the next step passes to Login.
    /// </summary>
    static void OnPlatformLogin(GameMessages.PlatformResponseLogin msg)
    {
        LoginPlatformID = GameMessages.PlatformID.Official;
        PlatformLoginInfo = msg;
        Debug.Log("OnPlatformLogin:openID=" + PlatformLoginInfo.openID);
    }

    /// <summary>
    /// The server time is applied before LoginTime is taken, so LoginTime is in server time. Only
    /// Tourist and Official logins are saved to history, with the device ID as the tourist key. The
    /// returned sign and timestamp are cached under openID for the next Login call.
    /// </summary>
    static void OnHttpLogin(GameMessages.HttpResponseLogin msg, string openID)
    {
        UtcTimeStamp.Now = msg.serverTimeStamp;

        LoginInfo = msg;
        LoginTime = UtcTimeStamp.Now;

        if (LoginPlatformID == GameMessages.PlatformID.Tourist || LoginPlatformID == GameMessages.PlatformID.Official)
        {
            var loginKey = (LoginPlatformID == GameMessages.PlatformID.Tourist) ? VirtualUniqueDeviceID.ID : PlatformLoginInfo.loginKey;
            UpdateHistoryAccounts(msg.accountName, loginKey, LoginPlatformID);
        }

        SaveLastLoginInfo(openID, msg.lastLoginTimeStamp, msg.sign);
        UploadClientAndDeviceInfo();
        Invoke(OnLoginInfoChanged);
        Debug.Log("OnHttpLogin:roleID=" + LoginInfo.roleID);
    }

    /// <summary>
    /// Replaces PlayerInfo wholesale; any VIP info already held by BlueDiamondManager is copied
    /// into the new object, so it survives refreshes.
    /// </summary>
    static void OnHttpPlayerInfo(GameMessages.HttpResponsePlayerInfo msg)
    {
        PlayerInfo = msg;

        if (BlueDiamondManager.Inst.PlayerBlueVipInfo != null)
        {
            PlayerInfo.publicInfo.vipInfo = BlueDiamondManager.Inst.PlayerBlueVipInfo;
        }

        Invoke(OnPlayerInfoChanged);
        Debug.Log("OnHttpPlayerInfo:accountName=" + msg.publicInfo.accountName);
    }

    static void OnHttpTopOneInfo(GameMessages.HttpResponseRanks msg)
    {
        TopOne = msg;
        Invoke(OnTopOneChanged);
        Debug.Log("OnHttpTopOneInfo:" + msg.names.Length);
    }

    /// <summary>
    /// Merges by store item id into the seed built by RefreshStore: matching ids are replaced in
    /// place and new ids are appended. Only the first length entries are searched, so items
    /// appended during this call are not matched against later items in the same response.
    /// </summary>
    static void OnHttpSkinStore(GameMessages.HttpResponseSkinStore msg)
    {
        int length = SkinStoreInfo.skins.Length;
        foreach (var item in msg.skins)
        {
            bool isContained = false;
            for (int i = 0; i < length; ++i)
            {
                var old = SkinStoreInfo.skins[i];
                if (old.id == item.id)
                {
                    isContained = true;
                    SkinStoreInfo.skins[i] = item;
                    break;
                }
            }

            if (!isContained)
            {
                ArrayUtility.Add(ref SkinStoreInfo.skins, item);
            }
        }

        Invoke(OnStoreInfoChanged);
        Debug.Log("OnHttpSkinStore:" + msg.skins.Length);
    }

    /// <summary>
    /// When the player has no icon yet, the first photo whose reviewState is 2 is made the icon
    /// through ChangeIcon. The iconURL, reviewState and id arrays are read as parallel arrays
    /// sharing one index.
    /// </summary>
    static void OnHttpPhotoList(GameMessages.HttpResponsePhotoList msg)
    {
        PhotoList = msg;

        if (string.IsNullOrEmpty(PlayerInfo.publicInfo.iconURL))
        {
            int iconID = -1;
            for (int i = 0; i < msg.iconURL.Length; ++i)
            {
                if (msg.reviewState[i] == 2)
                {
                    iconID = msg.id[i];
                    break;
                }
            }

            if (iconID != -1)
                ChangeIcon(iconID);
        }

        Invoke(OnPhotoListChanged);
        Debug.Log("OnHttpPhotoList");
    }

    /// <summary>
    /// The diamond count comes from the share response, not from a separate assets refresh.
    /// </summary>
    static void OnHttpShareInfo(GameMessages.HttpResponseShareInfo msg)
    {
        Debug.Log("OnHttpShareInfo");
        ShareInfo = msg;
        PlayerInfo.diamonds = msg.newDiamonds;
        Invoke(OnShareInfoChanged);
    }

    static void OnHttpChangeSkin(GameMessages.HttpResponseChangeSkin msg)
    {
        ChangeLocalUsingSkin(msg.skinID);
        Debug.Log("OnHttpChangeSkin:" + msg.skinID);
    }

    static void OnHttpNotice(GameMessages.HttpResponseNotice msg)
    {
        NoticeInfo = msg;
        Debug.Log("OnHttpNotice");
        Invoke(OnNoticeChanged);
    }

    static void OnHttpGradeSummary(GameMessages.HttpResponseGradeSummary msg)
    {
        GradeSummaryInfo = msg;
        Debug.Log("OnHttpGradeSummary");
    }

    /// <summary>
    /// values[i] belongs to guideIds[i]. A non-empty value marks that guide complete, and an empty
    /// one leaves its current flag, so a refresh never clears a completed guide.
    /// </summary>
    static void OnHttpGuide(GameMessages.HttpResponseGetStorage msg, int[] guideIds)
    {
        for (int i = 0; i < guideIds.Length; ++i)
        {
            string value = msg.values[i];
            if (!string.IsNullOrEmpty(value))
                GuideValues[guideIds[i]] = true;
        }

        Debug.Log("OnHttpGuide");
    }

    static void OnHttpChangeSexAndAge(GameMessages.HttpResponseResetSexAge msg)
    {
        PlayerInfo.publicInfo.sex = msg.sex;
        PlayerInfo.publicInfo.age = msg.age;
        Invoke(OnPlayerInfoChanged);
        Debug.Log("OnHttpResetSexAndAge");
    }

    /// <summary>
    /// The old history entry is deleted before LoginInfo.accountName is overwritten, because that
    /// name is the lookup key. A null new name becomes empty. The history entry is re-added under
    /// the new name only when a platform login exists to supply the key.
    /// </summary>
    static void OnHttpChangeAccountName(GameMessages.HttpResponseResetAccountName msg)
    {
        DeleteHistoryAccount(LoginInfo.accountName);
        var newAccountName = (msg.newAccountName == null) ? string.Empty : msg.newAccountName;
        LoginInfo.accountName = newAccountName;
        LoginInfo.changeAccountNameTimeStamp = msg.changeAccountNameTimeStamp;
        PlayerInfo.publicInfo.accountName = newAccountName;
        if (PlatformLoginInfo != null)
        {
            PlatformLoginInfo.accountName = newAccountName;
            UpdateHistoryAccounts(newAccountName, PlatformLoginInfo.loginKey, LoginPlatformID);
        }
        Invoke(OnLoginInfoChanged);
        Invoke(OnPlayerInfoChanged);
        Debug.Log("OnHttpChangeAccountName");
    }

    /// <summary>
    /// Saves the new login key returned by the platform so later auto-logins with that account use
    /// it.
    /// </summary>
    static void OnHttpChangePassword(GameMessages.PlatformResponseResetPassword msg)
    {
        UpdateHistoryAccounts(msg.accountName, msg.loginKey, GameMessages.PlatformID.Official);
        Debug.Log("OnHttpChangePassword");
    }

    /// <summary>
    /// Appends to all four parallel arrays in the same order so one index still describes one
    /// photo. PlayerInfo is then re-fetched from the server.
    /// </summary>
    static void OnHttpEndUploadPhoto(GameMessages.HttpResponseEndUploadPhoto msg)
    {
        ArrayUtility.Add(ref PhotoList.fullURL, msg.fullURL);
        ArrayUtility.Add(ref PhotoList.iconURL, msg.iconURL);
        ArrayUtility.Add(ref PhotoList.reviewState, msg.reviewState);
        ArrayUtility.Add(ref PhotoList.id, msg.id);
        Invoke(OnPhotoListChanged);
        RefreshPlayerInfo();
        Debug.Log("OnHttpEndUploadPhoto");
    }

    /// <summary>
    /// Removes the same index from all four parallel arrays. An unknown id removes nothing, but the
    /// event and the player refresh still run.
    /// </summary>
    static void OnHttpDeletePhoto(int id)
    {
        for (int i = 0; i < PhotoList.id.Length; ++i)
        {
            if (PhotoList.id[i] == id)
            {
                ArrayUtility.RemoveAt(ref PhotoList.iconURL, i);
                ArrayUtility.RemoveAt(ref PhotoList.fullURL, i);
                ArrayUtility.RemoveAt(ref PhotoList.reviewState, i);
                ArrayUtility.RemoveAt(ref PhotoList.id, i);
                break;
            }
        }
        Invoke(OnPhotoListChanged);
        RefreshPlayerInfo();
        Debug.Log("OnHttpDeletePhoto");
    }

    /// <summary>
    /// If the id is not in PhotoList, the icon URL is set to null.
    /// </summary>
    static void OnHttpChangeIcon(int id)
    {
        string iconURL = null;
        for (int i = 0; i < PhotoList.id.Length; ++i)
        {
            if (PhotoList.id[i] == id)
            {
                iconURL = PhotoList.iconURL[i];
                break;
            }
        }
        PlayerInfo.publicInfo.iconURL = iconURL;
        Invoke(OnPlayerInfoChanged);
        Debug.Log("OnHttpChangeIcon");
    }

    /// <summary>
    /// Runs only when the id is not already followed, so repeated calls do not add duplicates. The
    /// counts shown in PlayerInfo are rebuilt from the array lengths rather than incremented.
    /// </summary>
    static void OnHttpFollow(bool friend, uint id)
    {
        if (!IsInFollowList(id))
        {
            ArrayUtility.Add(ref Follows.followIDs, id);
            if (friend)
                ArrayUtility.Add(ref Follows.friendIDs, id);
            PlayerInfo.followNum = Follows.followIDs.Length;
            PlayerInfo.friendNum = Follows.friendIDs.Length;
            Invoke(OnPlayerInfoChanged);
            Invoke(OnFollowListChanged);
            Debug.Log(string.Format("OnHttpFollow:{0}, friend={1}", id, friend));
        }
    }

    /// <summary>
    /// The friend entry is removed and counts are recomputed only when the id was actually in the
    /// follow list; otherwise nothing changes and no event fires.
    /// </summary>
    static void OnHttpCancelFollow(uint id)
    {
        if (ArrayUtility.Remove(ref Follows.followIDs, id))
        {
            ArrayUtility.Remove(ref Follows.friendIDs, id);
            PlayerInfo.followNum = Follows.followIDs.Length;
            PlayerInfo.friendNum = Follows.friendIDs.Length;
            Invoke(OnPlayerInfoChanged);
            Invoke(OnFollowListChanged);
            Debug.Log("OnHttpCancelFollow:" + id);
        }
    }

    static void OnHttpFollowList(GameMessages.HttpResponseFollowList msg)
    {
        Follows = msg;
        Invoke(OnFollowListChanged);
        Debug.Log("OnHttpFollowList");
    }


    /// <summary>
    /// Captures the login fields at construction, before the chain runs. On failure it removes the
    /// given account from history, restores all four captured values and raises both change events
    /// before calling the caller's failure callback.
    /// </summary>
    private class LoginFailureWrapper
    {
        public string accountName;
        public GameMessages.PlatformID LoginPlatformIDPre;
        public GameMessages.PlatformResponseLogin PlatformLoginInfoPre;
        public GameMessages.HttpResponseLogin LoginInfoPre;
        public GameMessages.HttpResponsePlayerInfo PlayerInfoPre;

        public Delegates.VoidCallback onFailure;

        public LoginFailureWrapper(string _accountName = null, Delegates.VoidCallback _onFailure = null)
        {
            accountName = _accountName;
            LoginPlatformIDPre = LoginPlatformID;
            PlatformLoginInfoPre = PlatformLoginInfo;
            LoginInfoPre = LoginInfo;
            PlayerInfoPre = PlayerInfo;
            onFailure = _onFailure;
        }

        public void OnFailure()
        {
            DeleteHistoryAccount(accountName);
            LoginPlatformID = LoginPlatformIDPre;
            PlatformLoginInfo = PlatformLoginInfoPre;
            LoginInfo = LoginInfoPre;
            PlayerInfo = PlayerInfoPre;
            Invoke(OnLoginInfoChanged);
            Invoke(OnPlayerInfoChanged);
            if (onFailure != null)
            {
                onFailure();
            }
        }

        /// <summary>
        /// Lets a wrapper be passed wherever a failure callback is expected, as in sequence.Run.
        /// </summary>
        public static implicit operator Delegates.VoidCallback(LoginFailureWrapper wrapper)
        {
            return wrapper.OnFailure;
        }
    }


    /// <summary>
    /// Attaches the cached sign and timestamp for this openID when a fresh entry exists, and sets
    /// LoginPlatformID before sending because OnHttpLogin reads it. Three steps follow: game login,
    /// player info, then settings, whose success runs OnRefreshPlayerInfoComplete. On failure the
    /// cached entry for openID is deleted so the next attempt sends an empty sign.
    /// </summary>
    static GameMessages.HttpAsyncCallback Login(string openID, string openKey, GameMessages.PlatformID pfID, Delegates.VoidCallback onSuccess = null, Delegates.VoidCallback onFailure = null)
    {
        var msg = new GameMessages.HttpRequestLogin();
        msg.openID = openID;
        msg.openKey = openKey;
        msg.pfID = (int)pfID;
        msg.version = Application.version;
        msg.sign = string.Empty;

        var lastLoginInfo = GetLastLoginInfo(openID);
        if (lastLoginInfo != null)
        {
            msg.lastLoginTimeStamp = lastLoginInfo.timeStamp;
            msg.sign = lastLoginInfo.sign;
        }

        LoginPlatformID = pfID;

        var sequence = new GameMessages.GameHttpSequence();
        sequence.Add(() =>
        {
            return GameHttpManager.Inst.Send<GameMessages.HttpResponseLogin>(msg, response =>
            {
                OnHttpLogin(response, openID);
            });
        });
        sequence.Add(() =>
        {
            return RefreshPlayerInfo(null);
        });
        sequence.Add(() =>
        {
            return RefreshSettings(OnRefreshPlayerInfoComplete);
        });

        return sequence.Run(onSuccess, () =>
        {
            DeleteLastLoginInfo(openID);
            if (onFailure != null)
                onFailure();
        });
    }

    /// <summary>
    /// Runs after settings load on every login; area lookup repeats each time, but the permission
    /// check and LOGIN report happen once because of IsLogined.
    /// </summary>
    static void OnRefreshPlayerInfoComplete()
    {
        AcquireLocalArea();
        if (!IsLogined)
        {
            PermissionManager.CheckPermission(PermissionListener.Permission.AUDIO.ToString());
            ReportEvent(GameMessages.Event.LOGIN, LoginInfo.roleID.ToString());
            IsLogined = true;
        }
    }

    /// <summary>
    /// Starts an asynchronous region lookup from the IP the server reported in PlayerInfo.
    /// </summary>
    static void AcquireLocalArea()
    {
        var ip = PlayerInfo.publicInfo.ip;
        var area = PlayerInfo.publicInfo.area;
        Debug.Log("AcquireLocalArea ip=" + ip + " , area = " + area);
        RemoteIPRegionManager.Inst.Acquire(ip, OnAcquireLocalAreaComplete);
    }

    /// <summary>
    /// A null or empty result leaves the area unchanged. Otherwise the localized Province and City
    /// words are stripped, the area is stored locally, and the IP and area are sent to the server
    /// without waiting.
    /// </summary>
    static void OnAcquireLocalAreaComplete(string regionInfo)
    {
        if (!string.IsNullOrEmpty(regionInfo))
        {
            if (regionInfo.Contains(Localization.Province))
                regionInfo = regionInfo.Replace(Localization.Province, string.Empty);
            if (regionInfo.Contains(Localization.City))
                regionInfo = regionInfo.Replace(Localization.City, string.Empty);
            Debug.Log("OnAcquireLocalAreaComplete " + regionInfo);
            PlayerInfo.publicInfo.area = regionInfo;

            var msg = new GameMessages.HttpRequestSaveIpAndArea();
            msg.IP = PlayerInfo.publicInfo.ip;
            msg.area = PlayerInfo.publicInfo.area;
            GameHttpManager.Inst.SendNoWait<GameMessages.HttpResponseBase>(msg, null, null);
        }
    }

    /// <summary>
    /// Appends a local owned-skin record without a server call and notifies subscribers.
    /// </summary>
    static void AddLocalOwnedSkin(int skinID, int expiredTimeStamp)
    {
        var item = new GameMessages.SkinInfo();
        item.skinID = skinID;
        item.expiredTimeStamp = expiredTimeStamp;
        ArrayUtility.Add(ref PlayerInfo.skinsOwned, item);
        Invoke(OnPlayerInfoChanged);
    }

    /// <summary>
    /// Sets the current skin to the first owned entry with skinID. If the skin is not owned,
    /// currentSkin is left as it was, but the event still fires.
    /// </summary>
    static void ChangeLocalUsingSkin(int skinID)
    {
        for (int i = 0; i < PlayerInfo.skinsOwned.Length; ++i)
        {
            if (PlayerInfo.skinsOwned[i].skinID == skinID)
            {
                PlayerInfo.currentSkin = PlayerInfo.skinsOwned[i];
                break;
            }
        }
        Invoke(OnPlayerInfoChanged);
    }

    /// <summary>
    /// Adds signed amounts to local gold and diamonds; callers pass negative values for costs, for
    /// example -Settings.flowerCostCoin and 0.
    /// </summary>
    static void ChangeLocalCurrency(int amountCoin, int amountDiamond)
    {
        PlayerInfo.gold += amountCoin;
        PlayerInfo.diamonds += amountDiamond;
        Invoke(OnPlayerInfoChanged);
    }

    /// <summary>
    /// Parses the format written by SaveHistoryAccounts. Lines without exactly three tab-separated
    /// fields are skipped, including the empty piece after the final newline, and only the first
    /// Tourist entry is kept.
    /// </summary>
    static List<HistoryAccount> GetHistoryAccounts()
    {
        var list = new List<HistoryAccount>();
        var historyAccount = PlayerPrefs.GetString("HistoryAccounts");
        if (string.IsNullOrEmpty(historyAccount))
        {
            return list;
        }

        int numTouristAccount = 0;
        var lines = historyAccount.Split('\n');
        foreach (var line in lines)
        {
            var sp = line.Split('\t');
            if (sp.Length == 3)
            {
                var item = new HistoryAccount();
                item.accountName = sp[0];
                item.loginKey = sp[1];
                item.pfID = (GameMessages.PlatformID)System.Enum.Parse(typeof(GameMessages.PlatformID), sp[2]);
                if (item.pfID == GameMessages.PlatformID.Tourist)
                {
                    if (numTouristAccount == 0)
                        ++numTouristAccount;
                    else
                        continue;
                }
                list.Add(item);
            }
        }

        return list;
    }

    /// <summary>
    /// Removes the first entry with the same name, or any existing Tourist entry when saving a
    /// tourist. It then inserts the new entry at index 0 so the newest login comes first, and
    /// persists the list.
    /// </summary>
    static void UpdateHistoryAccounts(string accountName, string loginKey, GameMessages.PlatformID pfID)
    {
        for (int i = 0; i < HistoryAccounts.Count; i++)
        {
            if (HistoryAccounts[i].accountName == accountName ||
                (pfID == GameMessages.PlatformID.Tourist && HistoryAccounts[i].pfID == GameMessages.PlatformID.Tourist))
            {
                HistoryAccounts.RemoveAt(i);
                break;
            }
        }

        var item = new HistoryAccount();
        item.accountName = accountName;
        item.loginKey = loginKey;
        item.pfID = pfID;
        HistoryAccounts.Insert(0, item);
        SaveHistoryAccounts();
    }

    /// <summary>
    /// Reads "sign\tserverTimestamp\tlocalTimestamp" for this openID. Fewer than three fields or an
    /// unparsable number returns null, so Login sends no cached sign.
    /// </summary>
    static LastLoginInfo GetLastLoginInfo(string openID)
    {
        var s = PlayerPrefs.GetString("LastLoginInfo_" + openID);
        if (string.IsNullOrEmpty(s))
        {
            return null;
        }
        var sp = s.Split('\t');
        if (sp.Length < 3)
        {
            return null;
        }
        var info = new LastLoginInfo();
        info.sign = sp[0];
        if (!int.TryParse(sp[1], out info.timeStamp))
        {
            return null;
        }
        if (!int.TryParse(sp[2], out info.localTimeStamp))
        {
            return null;
        }
        // Compared on the local clock: an entry saved at local time 1000 is rejected once LocalNow
        // passes 173800.
        if (UtcTimeStamp.LocalNow() - info.localTimeStamp > 48 * 3600) // 48 hours
        {
            return null;
        }
        return info;
    }

    /// <summary>
    /// The stored local timestamp is what GetLastLoginInfo checks its age against.
    /// </summary>
    static void SaveLastLoginInfo(string openID, int lastLoginTimeStamp, string sign)
    {
        var s = string.Format("{0}\t{1}\t{2}", sign, lastLoginTimeStamp, UtcTimeStamp.LocalNow());
        PlayerPrefs.SetString("LastLoginInfo_" + openID, s);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Called when a Login chain fails, so a stale sign is not sent again.
    /// </summary>
    static void DeleteLastLoginInfo(string openID)
    {
        PlayerPrefs.DeleteKey("LastLoginInfo_" + openID);
        PlayerPrefs.Save();
    }


    /// <summary>
    /// One remembered login, stored by SaveHistoryAccounts; for tourists, loginKey is the device
    /// ID.
    /// </summary>
    public class HistoryAccount
    {
        public string accountName;
        public string loginKey;
        public GameMessages.PlatformID pfID;
    }

    /// <summary>
    /// Cached login signature returned by GetLastLoginInfo; timeStamp is the server's last-login
    /// time and localTimestamp is when it was saved locally.
    /// </summary>
    public class LastLoginInfo
    {
        public string openID; // nolonger hold by database
        public string sign;
        public int timeStamp;
        public int localTimeStamp;
    }
    /// <summary>
    /// Replaces the box list and notifies subscribers; the call returns nothing, so it cannot be
    /// chained.
    /// </summary>
    public static void RefreshBoxList(Delegates.VoidCallback onSuccess = null)
    {
		GameHttpManager.Inst.SendSlient<GameMessages.HttpResponseBoxList>(new GameMessages.HttpRequestBoxList(), response =>
        {
            BoxListInfo = response;
            Invoke(OnBoxInfoChanged);
        }, onSuccess);
    }




    /// <summary>
    /// Ids up to and including 100000 return true; for example, 100000 is true and 100001 is false.
    /// </summary>
    public static bool IsNpc(uint id)
    {
        return id > 100000 ? false : true;
    }


    /// <summary>
    /// Updates the cooldown of the first box at this position. The event fires only when a box
    /// matched.
    /// </summary>
    public static void UpdateBoxListInfo(int boxPosition, int cdEndTimestamp)
    {
        for (int i = 0; i < BoxListInfo.boxList.Length; ++i)
        {
            if (BoxListInfo.boxList[i].boxPosition == boxPosition)
            {
				BoxListInfo.boxList[i].cdEndTimestamp = cdEndTimestamp;
                Invoke(OnBoxInfoChanged);
                break;				
            }
        }
    }

    /// <summary>
    /// When no list exists yet, a new response object is created first. The array is rebuilt
    /// through a List so the new box is appended at the end.
    /// </summary>
    public static void AddBoxListInfo(GameMessages.BoxItemInfo boxiItemInfo)
    {
        if(BoxListInfo==null)
        {
            BoxListInfo = new GameMessages.HttpResponseBoxList();
            if (BoxListInfo.boxList == null)
			{
				BoxListInfo.boxList = new GameMessages.BoxItemInfo[4];
			}
        }
        var bolist = BoxListInfo.boxList.ToList<GameMessages.BoxItemInfo>();
        bolist.Add(boxiItemInfo);

        BoxListInfo.boxList = bolist.ToArray();

        Invoke(OnBoxInfoChanged);
    }

    /// <summary>
    /// Returns the first box at this position, or null; BoxListInfo must already exist.
    /// </summary>
    public static GameMessages.BoxItemInfo FindOneBoxListInfo(int boxPosition)
    {
        for (int i = 0; i < BoxListInfo.boxList.Length; ++i)
        {
            if (BoxListInfo.boxList[i].boxPosition == boxPosition)
            {
                return BoxListInfo.boxList[i];
            }
        }

        return null;
    }

	/// <summary>
	/// Removes only the first box at this position; the event fires even if none matched.
	/// </summary>
	public static void DeleteBoxListInfo(int boxPosition)   
	{
		var bolist = BoxListInfo.boxList.ToList<GameMessages.BoxItemInfo>();
		for (int i = 0; i < bolist.Count ; i++)
		{
			if(bolist[i].boxPosition == boxPosition)
			{
				bolist.RemoveAt(i);
				break;
			}
		}
		BoxListInfo.boxList = bolist.ToArray();
		Invoke(OnBoxInfoChanged);
	}

    /// <summary>
    /// Null-safe call of a callback that may have no subscribers.
    /// </summary>
    private static void Invoke(Delegates.VoidCallback t)
    {
        if (t != null)
        {
            t();
        }
    }

    /// <summary>
    /// Builds the dictionary only once; later calls leave values set by SetGuide and OnHttpGuide
    /// untouched.
    /// </summary>
    private static void InitializeGuideValues()
    {
        if (m_GuideValues == null)
        {
            m_GuideValues = new Dictionary<int, bool>();
            for (int i = 0; i < LocalResources.GuideTable.Count; ++i)
            {
                var info = LocalResources.GuideTable[i];
                m_GuideValues[info.Id] = false;
            }
        }
    }

    /// <summary>
    /// Replaces the list with an empty one and saves, which writes an empty string to PlayerPrefs
    /// and raises OnHistoryAccountsChanged.
    /// </summary>
    public static void ClearHistoryAccounts()
    {
        HistoryAccounts = new List<HistoryAccount>();
        SaveHistoryAccounts();
        Debug.Log("ClearHistoryAccounts");
    }
}
