using System;
using System.Collections;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Facebook sign-in and its access token (the credential the cloud login uses). The static login
/// API keeps the last error in Error, empty while a login runs or after it succeeded.
/// </summary>
public class FacebookLoginHelper : PersistentSingleton<FacebookLoginHelper>
{
    static readonly string[] ReadPermissions = { "public_profile" };

    public static string Error { get; private set; } = string.Empty;

    public static bool IsLoggedIn
    {
        get { return FB.IsInitialized && FB.IsLoggedIn; }
    }

    /// <summary>
    /// The current access token string; null when logged out.
    /// </summary>
    public static string AccessTokenString
    {
        get { return AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.TokenString : null; }
    }

    public string LoginId
    {
        get { return AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.UserId : string.Empty; }
    }

    public bool OnRefreshTokenPending { get; private set; }

    /// <summary>
    /// Starts a login (initializing the SDK first when needed); IsLoggedIn turns true on success,
    /// Error is set on failure or cancel.
    /// </summary>
    public static void StartLogin()
    {
        Error = string.Empty;
        Instance.StartCoroutine(Instance.LoginCoroutine());
    }

    IEnumerator LoginCoroutine()
    {
        yield return InitializeSdk();

        FB.LogInWithReadPermissions(ReadPermissions, (ILoginResult result) =>
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                Error = result.Error;
            }
            else if (result.Cancelled)
            {
                Error = "Login cancelled";
            }
            else
            {
                Error = string.Empty;
            }
        });
    }

    IEnumerator InitializeSdk()
    {
        if (FB.IsInitialized)
        {
            yield break;
        }

        bool done = false;
        FB.Init(() =>
        {
            FB.ActivateApp();
            done = true;
        });
        yield return new WaitUntil(() => done);
    }

    public static void Logout()
    {
        if (FB.IsInitialized)
        {
            FB.LogOut();
        }
    }

    /// <summary>
    /// True when there is no access token or its expiration time has passed.
    /// </summary>
    public static bool IsTokenExpired()
    {
        AccessToken token = AccessToken.CurrentAccessToken;
        return token == null || token.ExpirationTime <= DateTime.UtcNow;
    }

    /// <summary>
    /// Renews the current access token; complete gets true when a valid token came back.
    /// </summary>
    public IEnumerator RefreshAccessTokenAsync(Action<bool> complete)
    {
        OnRefreshTokenPending = true;
        yield return InitializeSdk();

        bool done = false;
        string error = null;
        FB.Mobile.RefreshCurrentAccessToken((IAccessTokenRefreshResult result) =>
        {
            error = result.Error;
            done = true;
        });
        yield return new WaitUntil(() => done);

        OnRefreshTokenPending = false;
        if (!string.IsNullOrEmpty(error))
        {
            Debug.LogWarning("FacebookLoginHelper : token refresh failed : " + error);
        }

        if (complete != null)
        {
            complete(string.IsNullOrEmpty(error) && !IsTokenExpired());
        }
    }
}
