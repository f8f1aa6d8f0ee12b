// Stand-in for GooglePlayGames (Google Play Games plugin for Unity): sign-in, id token, leaderboard and achievement reports.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// What sign-in asks for (an id token, a server auth code).
    /// </summary>
    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        private PlayGamesClientConfiguration(Builder builder)
        {
            IsRequestingIdToken = builder.RequestsIdToken;
            IsRequestingAuthCode = builder.RequestsAuthCode;
        }

        public bool IsRequestingIdToken { get; }
        public bool IsRequestingAuthCode { get; }

        public class Builder
        {
            internal bool RequestsIdToken;
            internal bool RequestsAuthCode;

            public Builder RequestIdToken()
            {
                RequestsIdToken = true;
                return this;
            }

            public Builder RequestServerAuthCode(bool forceRefresh)
            {
                RequestsAuthCode = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(this);
            }
        }
    }
}

namespace GooglePlayGames
{
    /// <summary>
    /// Play Games sign-in: succeeds a frame after Authenticate as the device's Google account (its
    /// id kept under persistentDataPath). Each Authenticate, also while signed in, issues a new id
    /// token, an unsigned JWT (iss, sub = account id, iat, exp). Reports are recorded for the host.
    /// </summary>
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        private static PlayGamesPlatform _instance;
        private static PlayGamesClientConfiguration _configuration = PlayGamesClientConfiguration.DefaultConfiguration;

        private string _idToken;
        private string _serverAuthCode;

        /// <summary>
        /// Test hook: how long a newly issued id token stays valid (Google's is one hour).
        /// </summary>
        public static TimeSpan IdTokenLifetime { get; set; } = TimeSpan.FromHours(1);

        /// <summary>
        /// Test hook: that many of the next sign-ins fail (the player cancels, or a silent one finds
        /// nobody signed in); each reports false and signs nobody in.
        /// </summary>
        public static int SignInsToFail { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return _instance ?? (_instance = new PlayGamesPlatform()); }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// Makes Play Games the active platform of Unity's Social API.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            UnityEngine.Social.Active = Instance;
            return Instance;
        }

        /// <summary>
        /// The signed-in player (Social.localUser).
        /// </summary>
        public ILocalUser localUser
        {
            get { return this; }
        }

        public bool authenticated { get; private set; }

        public string id
        {
            get { return GetUserId(); }
        }

        public string userName
        {
            get { return GetUserDisplayName(); }
        }

        /// <summary>
        /// Issue and expiry time (UTC) of the current id token.
        /// </summary>
        public DateTime IdTokenIssuedAt { get; private set; }
        public DateTime IdTokenExpiresAt { get; private set; }

        /// <summary>
        /// Scores reported while signed in (leaderboard id, score), oldest first.
        /// </summary>
        public List<KeyValuePair<string, long>> ReportedScores { get; } = new List<KeyValuePair<string, long>>();

        /// <summary>
        /// Achievement progress reported while signed in (achievement id, percent), oldest first.
        /// </summary>
        public List<KeyValuePair<string, double>> ReportedProgress { get; } = new List<KeyValuePair<string, double>>();

        public void Authenticate(Action<bool> callback)
        {
            Authenticate(callback, false);
        }

        public void Authenticate(Action<bool> callback, bool silent)
        {
            ServiceFrames.After(1, () =>
            {
                if (SignInsToFail > 0)
                {
                    SignInsToFail--;
                    callback?.Invoke(false);
                    return;
                }
                authenticated = true;
                DateTime now = DateTime.UtcNow;
                IdTokenIssuedAt = now;
                IdTokenExpiresAt = now + IdTokenLifetime;
                _idToken = _configuration.IsRequestingIdToken ? MakeIdToken(now, IdTokenExpiresAt) : null;
                _serverAuthCode = _configuration.IsRequestingAuthCode ? "4/" + Guid.NewGuid().ToString("N") : null;
                callback?.Invoke(true);
            });
        }

        public bool IsAuthenticated()
        {
            return authenticated;
        }

        /// <summary>
        /// The current id token (when RequestIdToken was configured); null when signed out.
        /// </summary>
        public string GetIdToken()
        {
            return authenticated ? _idToken : null;
        }

        public string GetServerAuthCode()
        {
            return authenticated ? _serverAuthCode : null;
        }

        public string GetUserId()
        {
            return authenticated ? "g" + AccountId : "0";
        }

        public string GetUserDisplayName()
        {
            return authenticated ? "Player " + AccountId.Substring(AccountId.Length - 4) : string.Empty;
        }

        public void SignOut()
        {
            authenticated = false;
            _idToken = null;
            _serverAuthCode = null;
            IdTokenIssuedAt = DateTime.MinValue;
            IdTokenExpiresAt = DateTime.MinValue;
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool accepted = authenticated;
            if (accepted)
            {
                ReportedScores.Add(new KeyValuePair<string, long>(board, score));
            }
            ServiceFrames.After(1, () => callback?.Invoke(accepted));
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool accepted = authenticated;
            if (accepted)
            {
                ReportedProgress.Add(new KeyValuePair<string, double>(achievementID, progress));
            }
            ServiceFrames.After(1, () => callback?.Invoke(accepted));
        }

        // The device's Google account id, the same every run.
        private static string AccountId
        {
            get { return ServiceFrames.DeviceValue("playgames-account.txt", () => "1" + new System.Random().NextInt64(10000000000000000L, 99999999999999999L)); }
        }

        private static string MakeIdToken(DateTime issued, DateTime expires)
        {
            var payload = new { iss = "accounts.google.com", sub = AccountId, iat = new DateTimeOffset(issued).ToUnixTimeSeconds(),
                exp = new DateTimeOffset(expires).ToUnixTimeSeconds(), jti = Guid.NewGuid().ToString("N") };
            return Base64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Base64Url(JsonSerializer.Serialize(payload)) + ".";
        }

        private static string Base64Url(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
