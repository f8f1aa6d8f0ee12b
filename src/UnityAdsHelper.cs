/*
 * Shows the Unity Ads "rewardedVideo" placement and reports its outcome. IsPendingAds is true from
 * a successful ShowRewardedAd until HandleShowResult runs, which logs the result and passes it to
 * OnCompleteAds.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsHelper : MonoBehaviour
{
    public System.Action<ShowResult> OnCompleteAds;
    public bool IsPendingAds { get; private set; }

    public bool ShowRewardedAd()
    {
        // Returns false without showing anything if the placement is not ready or another ad is
        // already on screen.
        if(Advertisement.IsReady("rewardedVideo") && !Advertisement.isShowing)
        {
            ShowOptions options = new ShowOptions { resultCallback = HandleShowResult };
            IsPendingAds = true;
            Advertisement.Show("rewardedVideo", options);
            Debug.Log(Advertisement.GetPlacementState());
            return true;
        }

        return false;
    }

    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }

        // Pending is cleared before the callback, so OnCompleteAds can start another ad.
        IsPendingAds = false;

        if (OnCompleteAds != null)
        {
            OnCompleteAds(result);
        }
    }
}
