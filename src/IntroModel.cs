/*
 * Holds the intro scene's state: the policy flag, editor-only asset bundle overrides, and the
 * download result. Awake loads the built-in string table and the neon sign clip. Initialize,
 * called by IntroController, restores the login mode and the policy agreement from PlayerPrefs.
 */
using UnityEngine;
using thelab.mvc;
using TMPro;
using System;

public class IntroModel : Model<IntroApplication>
{
    private AudioClip _neonSignAudioClip;

    public bool policyAgreementPassed;

    [Header("Editor Only")]
    public bool assetbundleURLOverride;
    public string overrideAssetBundleURL;
    public string overrideQualityVariant = string.Empty;
    public bool assetBundleDownloadComplete = false;
    public TimeSpan elapsedDownloadTime = new TimeSpan();

    private void Awake()
    {
        // Loads the string table that the intro's loading and alert texts look up by ID.
        GameData.LoadStringsWithoutAssetBundleJson();
        _neonSignAudioClip = Resources.Load<AudioClip>("Sounds/Sfx/Neonsign");
    }

    public void Initialize()
    {
        LoadLoginMode();
        LoadAgreementPolicy();
    }

    public void LoadLoginMode()
    {
        string savedModeString = PlayerPrefs.GetString(GameData.LoginModePrefsKey);
        if (!string.IsNullOrEmpty(savedModeString))
        {
            // An empty or missing key leaves CurrentLoginMode unchanged. A stored string that is
            // not a LoginMode name makes Enum.Parse throw.
            GameData.CurrentLoginMode = (GameData.LoginMode)System.Enum.Parse(typeof(GameData.LoginMode), savedModeString);
        }
    }

    public void LoadAgreementPolicy()
    {
        // A missing key defaults to 0, which reads as not agreed.
        policyAgreementPassed = PlayerPrefs.GetInt(GameData.PolicyAgreementPassedPrefsKey, 0) == 1;
    }

    public void OnNeonsignAudio()
    {
        CRSoundManager.PlaySfx(_neonSignAudioClip);
    }
}
