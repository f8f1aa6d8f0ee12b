// Stand-in for Facebook.Unity (Facebook SDK for Unity): init, login with an expiring access token, token refresh, logout.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IAccessTokenRefreshResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    /// <summary>
    /// A Facebook user access token. Times are UTC.
    /// </summary>
    public class AccessToken
    {
        internal AccessToken(string tokenString, string userId, DateTime expirationTime, DateTime? lastRefresh)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            LastRefresh = lastRefresh;
        }

        /// <summary>
        /// The token of the logged-in user, or null.
        /// </summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public DateTime? LastRefresh { get; private set; }
    }

    /// <summary>
    /// The Facebook SDK. Init, login and refresh answer a frame later. Login is as the device's
    /// Facebook user (id kept under persistentDataPath), with a new token valid for
    /// AccessTokenLifetime; a refresh renews the current token.
    /// </summary>
    public sealed class FB
    {
        /// <summary>
        /// Test hook: how long a newly issued or refreshed token stays valid (Facebook's is 60 days).
        /// </summary>
        public static TimeSpan AccessTokenLifetime { get; set; } = TimeSpan.FromDays(60);

        /// <summary>
        /// Test hook: while set, every login answers with this error and signs nobody in.
        /// </summary>
        public static string LoginError { get; set; }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.ExpirationTime > DateTime.UtcNow; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            ServiceFrames.After(1, () =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        /// <summary>
        /// Logs the app-activation event.
        /// </summary>
        public static void ActivateApp()
        {
            RequireInit();
            UnityEngine.Debug.Log("Facebook: app activated");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            RequireInit();
            ServiceFrames.After(1, () =>
            {
                if (LoginError != null)
                {
                    callback?.Invoke(new Result(null, LoginError));
                    return;
                }
                AccessToken.CurrentAccessToken = NewToken(null);
                callback?.Invoke(new Result(AccessToken.CurrentAccessToken, null));
            });
        }

        public static void LogOut()
        {
            RequireInit();
            AccessToken.CurrentAccessToken = null;
        }

        public sealed class Mobile
        {
            /// <summary>
            /// Renews the current token a frame later; fails when nobody is logged in.
            /// </summary>
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                RequireInit();
                ServiceFrames.After(1, () =>
                {
                    if (AccessToken.CurrentAccessToken == null)
                    {
                        callback?.Invoke(new Result(null, "No current access token to refresh"));
                        return;
                    }
                    AccessToken.CurrentAccessToken = NewToken(DateTime.UtcNow);
                    callback?.Invoke(new Result(AccessToken.CurrentAccessToken, null));
                });
            }
        }

        /// <summary>
        /// The user of a token if it is the current, unexpired one (the identity service's check).
        /// </summary>
        internal static string UserIdOfToken(string tokenString)
        {
            AccessToken token = AccessToken.CurrentAccessToken;
            return IsLoggedIn && token.TokenString == tokenString ? token.UserId : null;
        }

        private static void RequireInit()
        {
            if (!IsInitialized)
            {
                throw new InvalidOperationException("Facebook object is not yet loaded. Did you call FB.Init()?");
            }
        }

        private static AccessToken NewToken(DateTime? lastRefresh)
        {
            string userId = ServiceFrames.DeviceValue("facebook-user.txt", () => "10" + new Random().NextInt64(1000000000000L, 9999999999999L));
            string token = "EAA" + Convert.ToBase64String(RandomNumberGenerator.GetBytes(90)).Replace('+', 'x').Replace('/', 'y');
            return new AccessToken(token, userId, DateTime.UtcNow + AccessTokenLifetime, lastRefresh);
        }

        private sealed class Result : ILoginResult, IAccessTokenRefreshResult
        {
            public Result(AccessToken accessToken, string error)
            {
                AccessToken = accessToken;
                Error = error;
            }

            public AccessToken AccessToken { get; private set; }
            public string Error { get; private set; }
            public bool Cancelled { get { return false; } }
        }
    }
}
