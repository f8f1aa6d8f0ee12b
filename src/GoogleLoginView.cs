using System;
using System.Collections;
using System.Text;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

/// <summary>
/// Google Play Games sign-in and its id token (the credential the cloud login uses). While
/// AutoFetchTokenOn is set, a token about to expire is renewed in the background and
/// OnAutoFetchTokenSuccess runs after each renewal.
/// </summary>
public class GoogleLoginView : PersistentSingleton<GoogleLoginView>
{
    /// <summary>
    /// A token closer than this to its expiry is renewed by the automatic fetch.
    /// </summary>
    static readonly TimeSpan AutoFetchMargin = TimeSpan.FromMinutes(5);

    bool _isInitialized;

    public bool AutoFetchTokenOn { get; set; }

    public Action OnAutoFetchTokenSuccess { get; set; }

    public bool FetchTokenPending { get; private set; }

    /// <summary>
    /// True from Login until the sign-in reports, whether it succeeded, failed or was cancelled.
    /// </summary>
    public bool LoginPending { get; private set; }

    public bool IsLogined
    {
        get { return PlayGamesPlatform.Instance.localUser.authenticated; }
    }

    public string LoginId
    {
        get { return PlayGamesPlatform.Instance.localUser.id; }
    }

    /// <summary>
    /// The current id token (a JWT); null when signed out.
    /// </summary>
    public string IdToken
    {
        get { return PlayGamesPlatform.Instance.GetIdToken(); }
    }

    /// <summary>
    /// Configures Play Games to issue id tokens and makes it the Social platform. An initialized
    /// instance is kept unless keepExisting is false (a fresh start after signing out).
    /// </summary>
    public void Initialize(bool keepExisting = true)
    {
        if (_isInitialized && keepExisting)
        {
            return;
        }

        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .RequestIdToken()
            .Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();
        _isInitialized = true;
    }

    /// <summary>
    /// Starts the interactive sign-in; IsLogined turns true when it succeeds.
    /// </summary>
    public void Login()
    {
        Initialize();
        LoginPending = true;
        PlayGamesPlatform.Instance.Authenticate((success) =>
        {
            LoginPending = false;
            Debug.Log("GoogleLoginView : login " + (success ? "succeeded" : "failed"));
        }, false);
    }

    public void LogOut()
    {
        PlayGamesPlatform.Instance.SignOut();
    }

    /// <summary>
    /// True when there is no id token or its exp time has passed.
    /// </summary>
    public static bool IsTokenExpired()
    {
        return DateTime.UtcNow >= GetTokenExpiry(Instance.IdToken);
    }

    /// <summary>
    /// Gets a fresh id token by signing in again (silently when interactive is false); complete
    /// gets true when a valid token came back.
    /// </summary>
    public IEnumerator FetchTokenAsync(Action<bool> complete, bool interactive = true)
    {
        Initialize();
        FetchTokenPending = true;

        bool done = false;
        bool authenticated = false;
        PlayGamesPlatform.Instance.Authenticate((success) =>
        {
            authenticated = success;
            done = true;
        }, !interactive);

        yield return new WaitUntil(() => done);

        FetchTokenPending = false;
        bool valid = authenticated && !IsTokenExpired();
        if (complete != null)
        {
            complete(valid);
        }
    }

    private void Update()
    {
        if (!AutoFetchTokenOn || FetchTokenPending || !IsLogined)
        {
            return;
        }

        if (DateTime.UtcNow + AutoFetchMargin < GetTokenExpiry(IdToken))
        {
            return;
        }

        StartCoroutine(FetchTokenAsync((success) =>
        {
            if (success && OnAutoFetchTokenSuccess != null)
            {
                OnAutoFetchTokenSuccess();
            }
        }, false));
    }

    /// <summary>
    /// The exp claim of a JWT as UTC time; MinValue when the token is missing or unreadable.
    /// </summary>
    static DateTime GetTokenExpiry(string token)
    {
        if (string.IsNullOrEmpty(token))
        {
            return DateTime.MinValue;
        }

        string[] parts = token.Split('.');
        if (parts.Length < 2)
        {
            return DateTime.MinValue;
        }

        string payload = parts[1].Replace('-', '+').Replace('_', '/');
        payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');

        JSONObject claims = new JSONObject(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
        JSONObject exp = claims.GetField("exp");
        if (exp == null)
        {
            return DateTime.MinValue;
        }
        return DateTimeOffset.FromUnixTimeSeconds((long)exp.n).UtcDateTime;
    }
}
