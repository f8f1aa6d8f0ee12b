// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (Unity's Social API): forwards to the active platform (Play Games once activated).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Unity's Social API. Until a platform is activated (PlayGamesPlatform.Activate) the device has
    /// none: the local user is not signed in and cannot sign in, and reports fail.
    /// </summary>
    public static class Social
    {
        private static ISocialPlatform _active;

        public static ISocialPlatform Active
        {
            get { return _active ?? (_active = new NoPlatform()); }
            set { _active = value; }
        }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        private sealed class NoPlatform : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser { get { return this; } }
            public string userName { get { return string.Empty; } }
            public string id { get { return "0"; } }
            public bool authenticated { get { return false; } }

            public void Authenticate(Action<bool> callback)
            {
                callback?.Invoke(false);
            }

            public void ReportScore(long score, string board, Action<bool> callback)
            {
                callback?.Invoke(false);
            }

            public void ReportProgress(string achievementID, double progress, Action<bool> callback)
            {
                callback?.Invoke(false);
            }
        }
    }
}
