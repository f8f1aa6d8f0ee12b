using System;
using System.Collections.Generic;
using System.Globalization;
using Amazon.DynamoDBv2.Model;
using AwsBackend;
using UnityEngine;

/// <summary>
/// The cloud side of the game: the Cognito identity of the signed-in account (UserID), the user's
/// records loaded into User, and the Lambda calls. Every request runs on a later frame on the main
/// thread, in the order made, and its callback runs there too. While a reconnect runs, and when
/// the sign-in has expired, Lambda calls go to the reconnect window's queue and are replayed after
/// it.
/// </summary>
public class AwsManager : PersistentSingleton<AwsManager>
{
    /// <summary>
    /// Lambda reply callback; result is the function's reply text ("1", "-1", JSON...).
    /// </summary>
    public delegate void AmazonLambdaCallBack(string result);

    /// <summary>
    /// One request waiting for its frame: a Lambda call, or a sign-in or record load (Load set).
    /// </summary>
    class Request
    {
        public string FunctionName;
        public string Payload;
        public Action Callback;
        public AmazonLambdaCallBack LambdaCallback;
        public Action Load;
    }

    readonly Dictionary<string, string> _logins = new Dictionary<string, string>();
    readonly List<Request> _requests = new List<Request>();
    bool _hasIdentity;

    /// <summary>
    /// The Cognito identity id; sent as AccountId in every Lambda payload. Null before sign-in.
    /// </summary>
    public string UserID { get; private set; }

    /// <summary>
    /// True once signed in and no sign-in or user-record load is pending.
    /// </summary>
    public bool Initialized
    {
        get { return _hasIdentity && !_requests.Exists((request) => request.Load != null); }
    }

    /// <summary>
    /// Folder URL of the notice files (notice_{locale}.txt): the "Notice" folder beside the asset
    /// bundles; null when there is no download URL.
    /// </summary>
    public string NoticeURL
    {
        get
        {
            string baseUrl = LorsaRio.AssetBundles.CRAssetBundleManager.BaseDownloadURL;
            return string.IsNullOrEmpty(baseUrl) ? null : baseUrl.TrimEnd('/') + "/Notice/";
        }
    }

    #region Sign-in

    /// <summary>
    /// Takes the token of the current login mode (Google id token or Facebook access token) as the
    /// login of the next sign-in; guests have none.
    /// </summary>
    public void UpdateLoginProviders()
    {
        _logins.Clear();
        switch (GameData.CurrentLoginMode)
        {
            case GameData.LoginMode.Google:
                AddLogin(CognitoIdentity.GoogleProvider, GoogleLoginView.Instance.IdToken);
                break;
            case GameData.LoginMode.Facebook:
                AddLogin(CognitoIdentity.FacebookProvider, FacebookLoginHelper.AccessTokenString);
                break;
        }
    }

    void AddLogin(string provider, string token)
    {
        if (!string.IsNullOrEmpty(token))
        {
            _logins[provider] = token;
        }
    }

    /// <summary>
    /// Signs in on a later frame and then loads the user's records; Initialized turns true when
    /// both are done. A failed sign-in hands over to the reconnect window.
    /// </summary>
    public void Initialize()
    {
        _hasIdentity = false;
        UpdateLoginProviders();
        Enqueue(new Request
        {
            Load = () =>
            {
                if (SignIn())
                {
                    LoadUserInfoFromDB();
                    InitializeUserTable();
                }
                else
                {
                    UIReconnectWindow.RequestReconnectInvokeAction(OnInitializedInReconnect);
                }
            }
        });
    }

    void OnInitializedInReconnect()
    {
        Debug.Log("AwsManager : signed in through the reconnect.");
    }

    /// <summary>
    /// Signs in again with the current logins on a later frame; complete gets the result. The
    /// caller reloads the records.
    /// </summary>
    public void InitializeInReconnect(Action<bool> complete)
    {
        Enqueue(new Request
        {
            Load = () =>
            {
                bool success = SignIn();
                if (complete != null)
                {
                    complete(success);
                }
            }
        });
    }

    /// <summary>
    /// Gets the identity of the current logins. A guest keeps the identity saved on the device
    /// (GameData.GuestAccountId), or gets a new one that is saved.
    /// </summary>
    bool SignIn()
    {
        try
        {
            string identityId;
            if (GameData.CurrentLoginMode == GameData.LoginMode.Guest)
            {
                GameData.LoadGuestAccountId();
                identityId = GameData.GuestAccountId;
                if (string.IsNullOrEmpty(identityId))
                {
                    identityId = CognitoIdentity.GetIdentityId(new Dictionary<string, string>());
                    GameData.GuestAccountId = identityId;
                    GameData.SaveGuestAccountId();
                }
            }
            else
            {
                identityId = CognitoIdentity.GetIdentityId(new Dictionary<string, string>(_logins));
            }

            UserID = identityId;
            _hasIdentity = true;
            Debug.Log("AwsManager : signed in as " + UserID);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("AwsManager : sign-in failed : " + e.Message);
            _hasIdentity = false;
            return false;
        }
    }

    #endregion

    #region User records

    /// <summary>
    /// Loads the UserInfo record into User on a later frame. A new account first gets its starting
    /// records.
    /// </summary>
    public void LoadUserInfoFromDB()
    {
        EnqueueLoad(() =>
        {
            UserInfo info = UserTables.LoadUserInfo<UserInfo>(UserID);
            if (info == null)
            {
                CreateNewAccount();
                info = UserTables.LoadUserInfo<UserInfo>(UserID);
            }
            User.Instance.UserInfoUpdate(info);
            User.Instance.UserName = info.UserName;
        });
    }

    /// <summary>
    /// Writes the user's state (User.GetUserInfo) to the account's UserInfo record, so the next
    /// start reads what changed on the device; the fields it doesn't carry keep their stored values.
    /// Runs when the game goes to the background and when it quits, once signed in and loaded.
    /// </summary>
    void SaveUserInfoToDB()
    {
        if (!Initialized)
        {
            return;
        }
        UserInfo info = User.Instance.GetUserInfo();
        info.AccountId = UserID;
        info.BlueGem = UserTables.LoadUserInfo<UserInfo>(UserID).BlueGem;
        UserTables.SaveUserInfo(info);
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            SaveUserInfoToDB();
        }
    }

    void OnApplicationQuit()
    {
        SaveUserInfoToDB();
    }

    /// <summary>
    /// Loads the per-user tables (tutorials, missions, pets, stats, shop packages, costumes, VIP
    /// rewards, items) into User on later frames.
    /// </summary>
    public void InitializeUserTable()
    {
        EnqueueLoad(() => User.Instance.UpdateUserTutorialList(UserTables.Query(UserTables.TutorialTable, UserID)));
        EnqueueLoad(() => User.Instance.UpdateUserMissionList(UserTables.Query(UserTables.MissionTable, UserID)));
        EnqueueLoad(() => User.Instance.UpdateUserPetList(UserTables.Query(UserTables.PetTable, UserID)));
        EnqueueLoad(() => User.Instance.UpdateUserStatList(UserTables.Query(UserTables.StatTable, UserID)));
        EnqueueLoad(() => User.Instance.UpdateUserPackageList(UserTables.Query(UserTables.ShopPackageTable, UserID)));
        EnqueueLoad(() => User.Instance.UpdateUserCostumeList(UserTables.Query(UserTables.CostumeTable, UserID)));
        EnqueueLoad(() => User.Instance.UpdateUserVipRewardList(UserTables.Query(UserTables.VipRewardTable, UserID)));
        EnqueueLoad(() => User.Instance.UpdateUserItemList(UserTables.Query(UserTables.ItemTable, UserID)));
    }

    /// <summary>
    /// Starting records of a new account: chapter 1, level 1, Siyeon with every class's default
    /// costume equipped and owned, and one not-cleared row per tutorial (ids 0 up to the highest tutorial type, so
    /// User.IsTutorialClear covers every type).
    /// </summary>
    void CreateNewAccount()
    {
        UserInfo info = new UserInfo();
        info.AccountId = UserID;
        info.UserName = "Player" + UserID.Substring(Math.Max(0, UserID.Length - 4)).ToUpperInvariant();
        info.BodyId = (int)User.ClassType.Siyeon;
        info.Chapter = 1;
        info.UserLevel = 1;
        info.EquippedKevineCostume = GameData.DefaultKevineCostumeId.ToString("0000000000");
        info.EquippedSiyeonCostume = GameData.DefaultSiyeonCostumeId.ToString("0000000000");
        info.EquippedWilliamCostume = GameData.DefaultWilliamCostumeId.ToString("0000000000");
        info.EquippedMarcoCostume = GameData.DefaultMarcoCostumeId.ToString("0000000000");
        info.EquippedAtypePet = info.EquippedBtypePet = info.EquippedCtypePet = info.EquippedDtypePet = "0";
        info.EquippedKevineForceMetal = info.EquippedSiyeonForceMetal = info.EquippedWilliamForceMetal = info.EquippedMarcoForceMetal = "0";
        UserTables.SaveUserInfo(info);

        int lastTutorial = 0;
        foreach (int type in Enum.GetValues(typeof(TutorialView.TutorialEvent.Type)))
        {
            lastTutorial = Math.Max(lastTutorial, type);
        }
        for (int id = 0; id <= lastTutorial; id++)
        {
            UserTables.Put(UserTables.TutorialTable, new Dictionary<string, AttributeValue>
            {
                { "AccountId", new AttributeValue { S = UserID } },
                { "Id", new AttributeValue { N = id.ToString(CultureInfo.InvariantCulture) } },
                { "IsClear", new AttributeValue { BOOL = false } },
            });
        }
        // The default costumes are owned from the start, at level 1.
        foreach (ulong costume in new[] { GameData.DefaultKevineCostumeId, GameData.DefaultSiyeonCostumeId, GameData.DefaultWilliamCostumeId, GameData.DefaultMarcoCostumeId })
        {
            UserTables.Put(UserTables.CostumeTable, new Dictionary<string, AttributeValue>
            {
                { "AccountId", new AttributeValue { S = UserID } },
                { "Id", new AttributeValue { S = costume.ToString("0000000000") } },
                { "CostumeLevel", new AttributeValue { N = "1" } },
            });
        }
        Debug.Log("AwsManager : new account " + UserID);
    }

    void EnqueueLoad(Action load)
    {
        Enqueue(new Request
        {
            Load = () =>
            {
                try
                {
                    load();
                }
                catch (Exception e)
                {
                    Debug.LogError("AwsManager : loading user records failed : " + e);
                }
            }
        });
    }

    /// <summary>
    /// Drops the record loads not yet run and detaches the callbacks of Lambda calls not yet
    /// answered (they belong to the scene being left); the calls themselves are still sent.
    /// </summary>
    public void ClearAsyncData()
    {
        _requests.RemoveAll((request) => request.Load != null);
        foreach (Request request in _requests)
        {
            request.Callback = null;
            request.LambdaCallback = null;
        }
    }

    #endregion

    #region Lambda

    public void InvokeLambda(LambdaRequestData requestData)
    {
        InvokeLambda(requestData.FunctionName, requestData.Payload, requestData.Callback);
    }

    /// <summary>
    /// Calls the function with the JSON payload; callback runs after the reply.
    /// </summary>
    public void InvokeLambda(string functionName, string payload, Action callback)
    {
        RequestLambda(new Request { FunctionName = functionName, Payload = payload, Callback = callback });
    }

    /// <summary>
    /// Calls the function with the JSON payload; callback gets the reply. tieBreak only makes
    /// `delegate { }` arguments pick the Action overload.
    /// </summary>
    public void InvokeLambda(string functionName, string payload, AmazonLambdaCallBack callback, bool tieBreak = false)
    {
        RequestLambda(new Request { FunctionName = functionName, Payload = payload, LambdaCallback = callback });
    }

    void RequestLambda(Request request)
    {
        if (UIReconnectWindow.InReconnectProcess)
        {
            QueueForReconnect(request);
            return;
        }
        Enqueue(request);
    }

    void QueueForReconnect(Request request)
    {
        UIReconnectWindow.RequestReconnectInvokeLambda(request.FunctionName, request.Payload, request.Callback, request.LambdaCallback);
    }

    /// <summary>
    /// The sign-in is no longer valid when its provider token has expired.
    /// </summary>
    bool IsSessionExpired()
    {
        switch (GameData.CurrentLoginMode)
        {
            case GameData.LoginMode.Google:
                return GoogleLoginView.IsTokenExpired();
            case GameData.LoginMode.Facebook:
                return FacebookLoginHelper.IsTokenExpired();
            default:
                return false;
        }
    }

    void RunLambda(Request request)
    {
        if (UIReconnectWindow.InReconnectProcess || IsSessionExpired())
        {
            QueueForReconnect(request);
            return;
        }

        string reply;
        try
        {
            reply = LambdaService.Invoke(request.FunctionName, request.Payload);
        }
        catch (UnauthorizedAccessException e)
        {
            Debug.LogWarning("AwsManager : " + request.FunctionName + " refused (" + e.Message + "), reconnecting.");
            QueueForReconnect(request);
            return;
        }
        catch (Exception e)
        {
            Debug.LogError("AwsManager : " + request.FunctionName + " failed : " + e);
            return;
        }

        if (request.Callback != null)
        {
            request.Callback();
        }
        else if (request.LambdaCallback != null)
        {
            request.LambdaCallback(reply);
        }
    }

    #endregion

    void Enqueue(Request request)
    {
        _requests.Add(request);
    }

    /// <summary>
    /// Runs the requests made before this frame, oldest first; requests made meanwhile wait for
    /// the next frame. A request leaves the queue before it runs, so a callback that throws is not
    /// run again, and the requests after it wait for the next frame.
    /// </summary>
    private void Update()
    {
        Request[] batch = _requests.ToArray();
        foreach (Request request in batch)
        {
            if (!_requests.Remove(request))
            {
                continue;
            }
            if (request.Load != null)
            {
                request.Load();
            }
            else
            {
                RunLambda(request);
            }
        }
    }
}
