/*
 * Pauses the game while it signs the player back in and, once the AWS session is restored, replays
 * calls that were queued in the meantime. Callers pass a plain action or a Lambda call to one of
 * the two Request methods. Each request joins a static queue, and unless a reconnect is already
 * running, the single window kept across scenes is shown and its coroutine started. The coroutine
 * refreshes the Google or Facebook token and then re-initializes the AWS manager. If that
 * succeeds, it drains the queue in order and hides the window; if it fails, it starts a new pass.
 */
using Amazon;
using LorsaRio.AssetBundles;
using DG.Tweening;
using GooglePlayGames;
using System.Collections;
using System.Collections.Generic;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIReconnectWindow : MonoBehaviour
{
    public enum ReconnectProgress
    {
        NotActivated = 0,                       // 시작하기 전
        WaitGoogleLogOut = 1,                   // 기존 구글 로그아웃대기
        WaitGoogleLogin = 2,                    // 구글 로그인 대기
        WaitAwsGetIdentitiy = 3,                // GetIdentitiy 끝날 때까지 대기
        WaitAwsDataReload = 4,                  // AWS로 부터 DB 다시 Pulling하는 시간.
        Complete = 5                            // 완료됨.
    }


    /// <summary>
    /// One queued request; which fields are filled decides how OnCompleteReconnect replays it.
    /// </summary>
    private struct FunctionInfo
    {
        public string func;
        public string eventText;
        public System.Action callback;
        public AwsManager.AmazonLambdaCallBack amazonCallback;
        public FunctionInfo(string func, string eventText, System.Action callback = null, AwsManager.AmazonLambdaCallBack amazonCallback = null)
        {
            this.func = func;
            this.eventText = eventText;
            this.callback = callback;
            this.amazonCallback = amazonCallback;
        }
    }
    
    /// <summary>
    /// Set for the whole pass until the AWS result is known; while it is true, StartReconnect and
    /// StartReconnectProcess return early, so requests that arrive mid-reconnect only join the
    /// queue.
    /// </summary>
    public static bool InReconnectProcess = false;
    /// <summary>
    /// Counts every pass, including automatic retries after an AWS failure; nothing in this class
    /// resets it.
    /// </summary>
    public static int ReconnectTryCount = 0;
    /// <summary>
    /// Static, so entries wait across passes and are replayed first-in, first-out.
    /// </summary>
    static Queue<FunctionInfo> _functionQueue = new Queue<FunctionInfo>();
    static UIReconnectWindow _instance;
    static AwsManager _awsManager;

    #region DESIGNER
    [SerializeField]
    ReconnectProgress _progress;
    #endregion
    bool _isAwsLoginCompleted;


    #region Static Functions
    static void CreateReconnectWindow()
    {
        if (_instance == null)
        {
            // Loaded from Resources and marked to survive scene loads, so one window serves every
            // scene.
            GameObject obj = Resources.Load<GameObject>("UI/Common/ReconnectWindow");
            obj = Instantiate(obj);
            _instance = obj.GetComponent<UIReconnectWindow>();
            DontDestroyOnLoad(_instance.gameObject);
        }
        _instance.transform.localPosition = Vector3.zero;
        _instance.transform.localScale = Vector3.one;
        _awsManager = AwsManager.Instance;
    }
    /// <summary>
    /// Undoes the pause set in ReconnectCoroutine; it runs only after the queue has been drained.
    /// </summary>
    static void CompleteReconnect()
    {
        Debug.Log("CompleteReconnect");
        Time.timeScale = 1;
        InReconnectProcess = false;
        _instance.gameObject.SetActive(false);
    }
    #endregion
    public static void RequestReconnectInvokeAction(System.Action callback)
    {
        Debug.Log("Requested Enqueue Action : " + callback?.Method.Name);
        // An empty function name marks the entry as a plain action when it is replayed.
        _functionQueue.Enqueue(new FunctionInfo(string.Empty, string.Empty, callback));
        StartReconnect();
    }
    public static void RequestReconnectInvokeLambda(string func, string eventText, System.Action callback = null, AwsManager.AmazonLambdaCallBack amazonCallback = null)
    {
        Debug.Log("Requested Enqueue Lambda : " + func);

        FunctionInfo info = new FunctionInfo(func, eventText, callback, amazonCallback);
        _functionQueue.Enqueue(info);
        StartReconnect();
    }
    static void StartReconnect()
    {
        if (InReconnectProcess)
            return;

        if (_instance == null)
            CreateReconnectWindow();
        if (_instance.gameObject.activeSelf == false)
            _instance.gameObject.SetActive(true);
        _instance.StartReconnectProcess();
    }

    public ReconnectProgress CurrentProgress
    {
        get
        {
            return _progress;
        }
        private set
        {
            Debug.Log("Progress Changed. " + _progress + " to " + value);
            _progress = value;
        }
    }


    void StartReconnectProcess()
    {
        if (InReconnectProcess)
            return;

        StartCoroutine(ReconnectCoroutine());
    }
    IEnumerator ReconnectCoroutine()
    {
        // Freezes scaled time for the whole pass; the waits below use WaitUntil or unscaled time,
        // which keep running while the game is paused.
        Time.timeScale = 0;
        InReconnectProcess = true;
        ++ReconnectTryCount;


        Debug.Log($"[Reconnection] Start Reconnect Process... ( try: {ReconnectTryCount})");


        _awsManager = AwsManager.Instance;


        // Google이면 FetchToken
        // Facebook이면 토큰 갱신
        bool successLogin = false;

        // The social login result does not gate the AWS step; any login mode other than Google or
        // Facebook goes straight to it.
        switch (GameData.CurrentLoginMode)
        {
            case GameData.LoginMode.Google:
                yield return StartCoroutine(GoogleReconnectCoroutine((bool success) =>
                {
                    successLogin = success;
                }));
                break;
            case GameData.LoginMode.Facebook:
                yield return StartCoroutine(FacebookReconnectCoroutine((bool success) =>
                {
                    successLogin = success;
                }));
                break;
            default:
                successLogin = true;
                break;
        }
        


        // AWS GetIdentitiy

        bool completeAWSLogin = false;
        bool successAWSLogin = false;

        Debug.Log("[Reconnection] StartAwsGetIdentitiy");
        _awsManager.UpdateLoginProviders();

        // The callback only sets flags, and the WaitUntil below polls them, so the coroutine
        // resumes on a frame after the callback has run. On success, cached async data is cleared
        // and user info and the user table are reloaded before the flags are set.
        _awsManager.InitializeInReconnect((bool success) => {
            if (success)
            {
                _awsManager.ClearAsyncData();
                _awsManager.LoadUserInfoFromDB();
                _awsManager.InitializeUserTable();
                completeAWSLogin = true;
                successAWSLogin = true;
            }
            else
            {
                completeAWSLogin = true;
            }
        });

        // AWS Login까지 완료되기만을 기다림.
        yield return new WaitUntil(() => { return completeAWSLogin; });

        
        if (successAWSLogin)
        {
            // The replay also waits for the manager to report Initialized, not just for the login
            // callback.
            yield return new WaitUntil(()=> { return _awsManager.Initialized; });
            Debug.Log("[Reconnection] AWS Login Success.");
            InReconnectProcess = false;
            OnCompleteReconnect();
        }
        else
        {
            Debug.LogError("[Reconnection] AWS Login Failed.");
            // The flag is cleared first so that StartReconnectProcess passes its guard. The retry
            // runs as a new coroutine, which increments ReconnectTryCount again. Time scale is not
            // restored on this path, so the game stays paused.
            InReconnectProcess = false;
            StartReconnectProcess();
        }
    }

    /// <summary>
    /// Refreshes the Facebook access token and checks expiry once afterwards; complete is called
    /// only when the token is valid.
    /// </summary>
    IEnumerator FacebookReconnectCoroutine(System.Action<bool> complete)
    {
        bool success = false;

        // Facebook 토큰 재 발급
        if (success == false)
        {
            yield return FacebookLoginHelper.Instance.RefreshAccessTokenAsync((bool s) =>
            {
                Debug.Log("FetchToken : " + s);
            });

            if (FacebookLoginHelper.IsTokenExpired() == false)
            {
                success = true;
                if (complete != null)
                    complete(success);
            }
        }
    }


    /// <summary>
    /// Tries a silent Google token fetch first, then falls back to interactive logout and login
    /// cycles if the token is still expired.
    /// </summary>
    IEnumerator GoogleReconnectCoroutine(System.Action<bool> complete)
    {
        Debug.Log("GoogleReconnectCoroutine");
        bool success = false;

        // Google토큰 재 발급
        if (success == false)
        {
            yield return GoogleLoginView.Instance.FetchTokenAsync((bool s) =>
            {
                Debug.Log("FetchToken : " + s);
            }, false);

            // Polls for up to two seconds of real time, roughly 120 frames at 60 fps. Unscaled
            // delta is used because scaled delta is zero while the game is paused, which would
            // keep the loop from ever ending.
            for (float t = 0; t < 2; t += Time.unscaledDeltaTime)
            {
                if (GoogleLoginView.IsTokenExpired() == false)
                {
                    success = true;
                    break;
                }
                yield return null;
            }
        }

        // 실패했으면 간단히 로그아웃했다가 다시 로그인 진행
        if (success == false)
        {
            // Up to two full logout and login cycles; each waits with no timeout until the login
            // reports, signed in or not (the player may cancel it).
            for (int i = 0; i < 2; ++i)
            {
                // Once the first cycle yields a valid token, the second cycle is skipped.
                if (success == false)
                {
                    GoogleLoginView.Instance.LogOut();
                    GoogleLoginView.Instance.Login();
                    yield return new WaitUntil(() => !GoogleLoginView.Instance.LoginPending);

                    if (GoogleLoginView.IsTokenExpired() == false)
                    {
                        success = true;
                    }
                }
            }
        }

        // Reports the final result exactly once, whichever branch produced it.
        if (complete != null)
            complete(success);
    }

    void OnCompleteReconnect()
    {
        InReconnectProcess = false;
        Debug.Log("[Reconnection] reconnect complete.");
        // A call that throws is logged and left; the replay goes on with the rest.
        while (_functionQueue.Count > 0)
        {
            try
            {
                // The entry is dequeued inside the try, so an entry whose call throws is already
                // removed and is not retried. When a function name comes with both callbacks, only
                // the Action is passed to InvokeLambda. An entry with neither a name nor a
                // callback is dropped silently.
                FunctionInfo info = _functionQueue.Dequeue();
                // Entries with no function name and a callback are plain actions; entries with a
                // function name go to Lambda, with or without a callback.
                if (string.IsNullOrEmpty(info.func) && info.callback != null)
                    info.callback();
                else if (info.callback != null)
                    _awsManager.InvokeLambda(info.func, info.eventText, info.callback);
                else if (!string.IsNullOrEmpty(info.func))
                    _awsManager.InvokeLambda(info.func, info.eventText, info.amazonCallback);
            }
            catch (System.Exception e)
            {
                Debug.LogError("[Reconnection] " + e);
                continue;
            }
        }

        Debug.Log("[Reconnection] All of queued invocation complete.");
        // Time scale is restored and the window hidden only after every queued entry has been
        // tried.
        CompleteReconnect();
    }


}
