// Stand-in for the game's server on AWS (Cognito identity pool): gives a stable identity id per guest device or signed-in account.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Facebook.Unity;

namespace AwsBackend
{
    /// <summary>
    /// The identity pool. Without logins the device gets its guest identity (kept under
    /// Application.persistentDataPath, the same every run). With a login the provider's token is
    /// checked and the identity is derived from the provider's account id, so the same account gets
    /// the same identity on any run.
    /// </summary>
    public static class CognitoIdentity
    {
        public const string GoogleProvider = "accounts.google.com";
        public const string FacebookProvider = "graph.facebook.com";

        /// <summary>
        /// The identity id for these logins (provider → token). Throws UnauthorizedAccessException
        /// when a token is invalid or expired.
        /// </summary>
        public static string GetIdentityId(Dictionary<string, string> logins)
        {
            if (logins == null || logins.Count == 0)
            {
                return ServiceFrames.DeviceValue("cognito-guest-identity.txt", () => "local:" + Guid.NewGuid());
            }

            var login = logins.First();
            string subject;
            switch (login.Key)
            {
                case GoogleProvider:
                    subject = GoogleSubject(login.Value);
                    break;
                case FacebookProvider:
                    subject = FB.UserIdOfToken(login.Value);
                    break;
                default:
                    throw new ArgumentException("Unknown login provider " + login.Key);
            }
            if (subject == null)
            {
                throw new UnauthorizedAccessException("Invalid login token for " + login.Key);
            }
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(login.Key + "|" + subject));
            return "local:" + new Guid(hash);
        }

        /// <summary>
        /// The account id (sub) of an unexpired Google id token, or null.
        /// </summary>
        private static string GoogleSubject(string idToken)
        {
            string[] parts = (idToken ?? string.Empty).Split('.');
            if (parts.Length != 3)
            {
                return null;
            }
            string payload = parts[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            using (var json = JsonDocument.Parse(Convert.FromBase64String(payload)))
            {
                long expires = json.RootElement.GetProperty("exp").GetInt64();
                bool valid = DateTimeOffset.FromUnixTimeSeconds(expires) > DateTimeOffset.UtcNow
                    && json.RootElement.GetProperty("iss").GetString() == GoogleProvider;
                return valid ? json.RootElement.GetProperty("sub").GetString() : null;
            }
        }
    }
}
