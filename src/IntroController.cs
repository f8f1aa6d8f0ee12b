/*
 * Runs the intro startup as one coroutine. Saved state is restored first. The flow then waits for
 * policy agreement and for a login mode, logs in with Google or Facebook, initializes AWS, and
 * sets up the asset bundle manager. If there is something to download it asks the user to confirm,
 * then downloads in a separate coroutine. OnNotification and OnClickPolicyAgree are the UI
 * callbacks that release the waits in Initialize. Download results go into the model, where
 * IntroView shows the elapsed time.
 */
using UnityEngine;
using System.Collections;
using thelab.mvc;
using System.Collections.Generic;
using LorsaRio.AssetBundles;
using System;

public class IntroController : Controller<IntroApplication>
{
	public IEnumerator Initialize()
	{
        // Restores the login mode and the policy flag from PlayerPrefs, so the checks below skip
        // steps finished on an earlier launch.
        app.model.Initialize();
        app.view.LoadingView.HideProgress();

        if (!app.model.policyAgreementPassed)
        {
            // The wait below ends only when OnClickPolicyAgree sets policyAgreementPassed.
            app.view.PolicyPanel.gameObject.SetActive(true);
            // Wait Policy Agree
            yield return new WaitUntil(() => app.model.policyAgreementPassed);
        }

        // Select Login Mode
        if (GameData.CurrentLoginMode == GameData.LoginMode.Null)
        {
            // OnNotification sets the mode and hides this panel when a login button is clicked,
            // which ends the WaitWhile below.
            app.view.SelectLoginPanel.gameObject.SetActive(true);
            app.view.LoadingView.SetProgress(0, 0, GameData.StringsWithoutAssetBundle[1900030002], string.Empty);
            yield return new WaitWhile(() => GameData.CurrentLoginMode == GameData.LoginMode.Null);
        }

        // GoogleLogin
        if (GameData.CurrentLoginMode == GameData.LoginMode.Google)
        {
            // An existing Google session skips the login call and its wait.
            if (GoogleLoginView.Instance.IsLogined == false)
            {
                app.view.LoadingView.SetProgress(0, 0, GameData.StringsWithoutAssetBundle[1900030003], string.Empty);

                GoogleLoginView.Instance.Initialize();
                GoogleLoginView.Instance.Login();
                yield return new WaitUntil(() => GoogleLoginView.Instance.IsLogined);
            }
        }
        // FacebookLogin
        else if (GameData.CurrentLoginMode == GameData.LoginMode.Facebook)
        {
            app.view.LoadingView.SetProgress(0, 0, GameData.StringsWithoutAssetBundle[1900030003], string.Empty);

            FacebookLoginHelper.StartLogin();
            // Polls every frame and stops only when IsLoggedIn is true. Whenever Error is
            // non-empty, it waits 0.1 s of real time and restarts the login.
            while (true)
            {
                if (FacebookLoginHelper.IsLoggedIn)
                    break;

                if (!string.IsNullOrEmpty(FacebookLoginHelper.Error))
                {
                    yield return new WaitForSecondsRealtime(0.1f);

                    // 버그 방지를 위해.
                    FacebookLoginHelper.StartLogin();
                }

                yield return null;
            }
        }

        // Runs for every mode, Guest included, so the next launch restores the choice through
        // LoadLoginMode.
        GameData.SaveLoginMode();

        // AwsManager Initialize
        app.view.LoadingView.SetProgress(0, 0, GameData.StringsWithoutAssetBundle[1900030004], string.Empty);
        AwsManager.Instance.Initialize();
        // Score reporting and the token refresh hook below depend on AWS having finished
        // initializing.
        yield return new WaitUntil(() => AwsManager.Instance.Initialized);

        if (GameData.CurrentLoginMode == GameData.LoginMode.Google)
        {
            OMTUtility.ReportLevelScore();
            OMTUtility.ReportChapterScore();

            GoogleLoginView.Instance.AutoFetchTokenOn = true;
            // After each automatic token fetch succeeds, the AWS login providers are refreshed
            // with the new token.
            GoogleLoginView.Instance.OnAutoFetchTokenSuccess = () =>
            {
                AwsManager.Instance.UpdateLoginProviders();
            };
        }

        // AssetBundle initialize
        CRAssetBundleManager.logMode = CRAssetBundleManager.LogMode.LogError;
        // Variants pick bundles by locale and asset quality.
        CRAssetBundleManager.ActiveVariants = new string[] { OMTUtility.LocaleCode, OMTUtility.AssetQualitySign };
        // The override applies only inside the editor with the model flag on. An empty override
        // URL falls back to localhost.
        if (Application.isEditor && app.model.assetbundleURLOverride == true)
        {
            if (string.IsNullOrEmpty(app.model.overrideAssetBundleURL))
                CRAssetBundleManager.BaseDownloadURL = "http://localhost";
            else
                CRAssetBundleManager.BaseDownloadURL = app.model.overrideAssetBundleURL;
        }

        // 에셋번들 다운로드
        app.view.LoadingView.SetProgress(0, 0, GameData.StringsWithoutAssetBundle[1900030005], string.Empty);
        CRAssetBundleInitializeOperation initializeOperation = CRAssetBundleManager.Initialize();
        yield return new WaitUntil(() => initializeOperation.IsDone || initializeOperation.IsError);
        // On failure the alert's only button quits the application, and the coroutine ends here.
        if (initializeOperation.IsError)
        {
            Debug.LogError(initializeOperation.Error);

            UIAlertWindow.Show(GameData.StringsWithoutAssetBundle[1900030009], GameData.StringsWithoutAssetBundle[1900030010],
                new string[] { GameData.StringsWithoutAssetBundle[1900030011] },
                new UnityEngine.Events.UnityAction[] { Application.Quit }
            );
            yield break;
        }

        // The byte count is shown in megabytes (10^6 bytes): 25,000,000 bytes displays as 25. The
        // first button starts the download and the second quits. Either way Initialize itself ends
        // here.
        if (CRAssetBundleManager.InitialDownloadSize > 0)
        {
            double downloadSize = (double)CRAssetBundleManager.InitialDownloadSize / Mathf.Pow(10, 6);
            UIAlertWindow.Show(GameData.StringsWithoutAssetBundle[1900030012],
                string.Format(GameData.StringsWithoutAssetBundle[1900030013], downloadSize),
                new string[] { GameData.StringsWithoutAssetBundle[1900030014], GameData.StringsWithoutAssetBundle[1900030015] },
                new UnityEngine.Events.UnityAction[]
                {
                    delegate () { StartCoroutine(this.DownloadAssetBundles()); },
                    delegate () { Application.Quit(); }
                }
            );
        }
        else
        {
            StartCoroutine(DownloadAssetBundles());
        }
    }

    private void OnGameCenterAuthenticated(bool success, string error)
    {
        if (success == true)
        {
        }
    }

    /// <summary>
    /// Maps the three login button click events to a login mode and hides the selection panel. Any
    /// other event name changes nothing beyond the base handling.
    /// </summary>
    public override void OnNotification(string p_event, UnityEngine.Object p_target, params object[] p_data)
    {
        base.OnNotification(p_event, p_target, p_data);

        switch(p_event)
        {
            case "SetLoginMode_Google@click":
                GameData.CurrentLoginMode = GameData.LoginMode.Google;
                app.view.SelectLoginPanel.gameObject.SetActive(false);
                break;
            case "SetLoginMode_Facebook@click":
                GameData.CurrentLoginMode = GameData.LoginMode.Facebook;
                app.view.SelectLoginPanel.gameObject.SetActive(false);
                break;
            case "SetLoginMode_Guest@click":
                GameData.CurrentLoginMode = GameData.LoginMode.Guest;
                app.view.SelectLoginPanel.gameObject.SetActive(false);
                break;
        }
    }

    public void PlayTitleBGM()
    {
        var path = "Sounds/Bgm/Intro";
        // Loaded from Resources on every call.
        var clip = Resources.Load<AudioClip>(path);
        CRSoundManager.PlayBgm(clip);
    }

    public void ToMainLobby()
    {
        // LoadingManager records the scene name and opens the Loading scene, which then loads the
        // target.
        LoadingManager.LoadSceneWithLoading("MainLobby");
    }
  
    IEnumerator DownloadAssetBundles()
    {
        // Keeps the screen awake during the download. It is restored to the system setting after a
        // successful finish.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        DateTime startDownloadTime = DateTime.Now;
        Debug.Log("Start Downloading Time : " + startDownloadTime);

        CRAssetBundleManager.CustomSeparator = "@";
        CRAssetBundleInitialDownloadOperation downloadOperation = CRAssetBundleManager.StartInitialDownload();
        while (!downloadOperation.IsDone && !downloadOperation.IsError)
        {
            // Progress is updated after the yield. The first argument is the fraction of bundles
            // done, so bundle 3 of 12 gives 0.25 and the label "3 / 12". The second argument is
            // the current bundle's progress.
            yield return null;

            // Update download progress.
            app.view.LoadingView.SetProgress(((float)downloadOperation.currentBundleIndex / downloadOperation.bundleCount), downloadOperation.Progress, GameData.StringsWithoutAssetBundle[1900030006],
                string.Format("{0} / {1}", downloadOperation.currentBundleIndex, downloadOperation.bundleCount));
        }

        // On error assetBundleDownloadComplete stays false, so IntroView's overlay shows no
        // elapsed time.
        if (downloadOperation.IsError)
        {
            // Handle error.
            app.view.LoadingView.SetProgress(0, 0, GameData.StringsWithoutAssetBundle[1900030007], string.Empty);
            yield break;
        }

        // Handle success.
        DateTime endDownloadTime = DateTime.Now;
        Debug.Log("Download Finished : " + endDownloadTime + "\n Elapsed Time : " + (endDownloadTime - startDownloadTime).ToString());

        // IntroView.OnGUI displays this value once the flag below is true.
        app.model.elapsedDownloadTime = (endDownloadTime - startDownloadTime);
        app.model.assetBundleDownloadComplete = true;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        app.view.LoadingView.SetProgress(1, 1, GameData.StringsWithoutAssetBundle[1900030008], string.Empty);
        // The skip button becomes available only after a completed download.
        app.view.LoadingView.SetVisibleSkipButton(true);
    }

    public void OnClickPolicyAgree()
    {
        app.model.policyAgreementPassed = true;
        // Stores 1 so that LoadAgreementPolicy reads true on later launches and the policy panel
        // is skipped.
        PlayerPrefs.SetInt(GameData.PolicyAgreementPassedPrefsKey, (app.model.policyAgreementPassed == false) ? 0 : 1);
    }
}
