// Stand-in for UnityEngine.Advertisements (Unity Ads): shows the ad and reports Finished a few frames later.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public enum PlacementState
    {
        Ready,
        NotAvailable,
        Waiting
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    /// <summary>
    /// Unity Ads, initialized on first use (as the Services integration does) and ready two frames
    /// later. A show lasts three frames and ends Finished, unless AdsStandIn says otherwise.
    /// </summary>
    public static class Advertisement
    {
        private const int InitializeFrames = 2;
        private const int ShowFrames = 3;

        private static bool _initializeStarted;
        private static bool _initialized;

        public static bool isShowing { get; private set; }

        public static bool IsReady()
        {
            return GetPlacementState() == PlacementState.Ready;
        }

        public static bool IsReady(string placementId)
        {
            return GetPlacementState() == PlacementState.Ready;
        }

        public static PlacementState GetPlacementState()
        {
            if (!_initializeStarted)
            {
                _initializeStarted = true;
                ServiceFrames.After(InitializeFrames, () => _initialized = true);
            }
            if (!_initialized)
            {
                return PlacementState.NotAvailable;
            }
            return isShowing ? PlacementState.Waiting : PlacementState.Ready;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Action<ShowResult> callback = showOptions != null ? showOptions.resultCallback : null;
            if (!IsReady(placementId))
            {
                Debug.LogWarning("Unity Ads: placement " + placementId + " is not ready");
                ServiceFrames.After(1, () => callback?.Invoke(ShowResult.Failed));
                return;
            }

            isShowing = true;
            ShowResult result = AdsStandIn.TakeNextResult();
            ServiceFrames.After(ShowFrames, () =>
            {
                isShowing = false;
                callback?.Invoke(result);
            });
        }
    }

    /// <summary>
    /// Test hook (host-facing, never called by the game): sets how the next ad show ends.
    /// </summary>
    public static class AdsStandIn
    {
        private static ShowResult _nextResult = ShowResult.Finished;

        /// <summary>
        /// Test hook: the next Advertisement.Show reports this result instead of Finished.
        /// </summary>
        public static void ReportNextShowAs(ShowResult result)
        {
            _nextResult = result;
        }

        internal static ShowResult TakeNextResult()
        {
            ShowResult result = _nextResult;
            _nextResult = ShowResult.Finished;
            return result;
        }
    }
}
