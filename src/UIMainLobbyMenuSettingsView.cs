/*
 * Fills the settings window from saved preferences and login state, and handles log-out, data
 * wipe, and switching to a Google Play or Facebook login. Awake finds the controls and reads both
 * login flags once. Start then sets the sliders, the toggles, and the login button text and colour
 * from them, and the login handlers also rely on these cached flags. Every completed login or
 * log-out saves the login mode and reloads the Intro scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using thelab.mvc;

public class UIMainLobbyMenuSettingsView : View<MainLobbyApplication>
{
    #region Components
    private SliderView _bgmSlider;
    private SliderView _sfxSlider;
    private Toggle[] _environmentToggles;
    private Toggle _autoSleepToggleOn;
    private Toggle _autoSleepToggleOff;

    private TextMeshProUGUI _googlePlayLoginText;
    private TextMeshProUGUI _facebookLoginText;

    private Image _googlePlayLoginImage;
    private Image _facebookLoginImage;
    #endregion

    private bool _isGooglePlayLoggedin;
    private bool _isFacebookLoggedin;

    private void Awake()
    {
        InitializeComponents();
    }
    private void Start()
    {
        // Stored volumes range from 0 to 1 with a default of 1, and the sliders show them as
        // 0..100, so a volume that was never saved shows 100.
        _bgmSlider.slider.value = PlayerPrefs.GetFloat("BgmVolume", 1) * 100;
        _sfxSlider.slider.value = PlayerPrefs.GetFloat("SfxVolume", 1) * 100;
        for (int i = 0; i < _environmentToggles.Length; i++)
        {
            // A toggle is on when its sibling index equals the current environment's enum value,
            // so the child order must match the enum.
            _environmentToggles[i].isOn = (int)EnvironmentEffectSelector.CurrentEnvironment == _environmentToggles[i].transform.GetSiblingIndex();
            ToggleView removeToggleView = _environmentToggles[i].GetComponent<ToggleView>();
            if(removeToggleView != null)
            {
                Destroy(removeToggleView);
            }
            ToggleView settingToggleView = _environmentToggles[i].gameObject.AddComponent<ToggleView>();
            // A fresh ToggleView replaces any existing one. Replace strips "@change", so its
            // notification is "settings.environment".
            settingToggleView.notification = "settings.environment@change".Replace("@change", string.Empty);
        }
        // A missing PreventSleep key counts as 1, which selects the On toggle.
        if (PlayerPrefs.GetInt("PreventSleep", 1) == 1)
            _autoSleepToggleOn.isOn = true;
        else
            _autoSleepToggleOff.isOn = true;

        if( _isGooglePlayLoggedin == true )
            _googlePlayLoginText.text = OMTUtility.GetGameString(105000193) + "\n" + GoogleLoginView.Instance.LoginId;
        else
            _googlePlayLoginText.text = OMTUtility.GetGameString(105000192);

        // Buttons for logged-out services get a dark translucent tint, and logged-in ones get a
        // translucent orange.
        _googlePlayLoginImage.color = _isGooglePlayLoggedin == false ? new Color(0.1333f, 0.0667f, 0.0f, 0.5f) : new Color(1.0f, 0.5f, 0.0f, 0.5f);

        if (_isFacebookLoggedin == true)
            _facebookLoginText.text = OMTUtility.GetGameString(105000193) + "\n" + FacebookLoginHelper.Instance.LoginId;
        else
            _facebookLoginText.text = OMTUtility.GetGameString(105000192);

        _facebookLoginImage.color = _isFacebookLoggedin == false ? new Color(0.1333f, 0.0667f, 0.0f, 0.5f) : new Color(1.0f, 0.5f, 0.0f, 0.5f);
    }

    private void InitializeComponents()
    {
        _bgmSlider = transform.Find("Window/UIContent/BgmVolume/VolumeSlider").GetComponent<SliderView>();
        _sfxSlider = transform.Find("Window/UIContent/SfxVolume/VolumeSlider").GetComponent<SliderView>();

        Transform environmentToggleParent = transform.Find("Window/UIContent/EnvironmentEffect/ToggleGroupTab");
        _environmentToggles = new Toggle[environmentToggleParent.childCount];
        for (int i = 0; i < _environmentToggles.Length; i++)
        {
            _environmentToggles[i] = environmentToggleParent.GetChild(i).GetComponent<Toggle>();
        }
        // Index 3 is shown only when the event code is not "normal", so the tab needs at least
        // four toggles.
        _environmentToggles[3].gameObject.SetActive(GameData.EventCode != "normal");
        _autoSleepToggleOn = transform.Find("Window/UIContent/AutoSleep/ToggleGroupTab/ToggleOn").GetComponent<Toggle>();
        _autoSleepToggleOff = transform.Find("Window/UIContent/AutoSleep/ToggleGroupTab/ToggleOff").GetComponent<Toggle>();

        _googlePlayLoginText = transform.Find("Window/UIContent/GooglePlay/Button/Text").GetComponent<TextMeshProUGUI>();
        _facebookLoginText = transform.Find("Window/UIContent/Facebook/Button/Text").GetComponent<TextMeshProUGUI>();

        _googlePlayLoginImage = transform.Find("Window/UIContent/GooglePlay/Button").GetComponent<Image>();
        _facebookLoginImage = transform.Find("Window/UIContent/Facebook/Button").GetComponent<Image>();

        _isGooglePlayLoggedin = GoogleLoginView.Instance.IsLogined;
        // Both flags are read only once, here, so later login changes are not reflected in these
        // fields.
        _isFacebookLoggedin = FacebookLoginHelper.IsLoggedIn;
    }

    public void LogOutPopUp()
    {
        // The first button runs OnLogOut, and the second button is given no action.
        UIAlertWindow.Show(OMTUtility.GetGameString(105000069), OMTUtility.GetGameString(105000188),
            new string[]
                {GameData.StringsWithoutAssetBundle[1900030014], GameData.StringsWithoutAssetBundle[1900030015]},
            new UnityEngine.Events.UnityAction[] {OnLogOut, null});
    }

    private void OnLogOut()
    {
        // Only Google and Facebook sessions are signed out; any other mode is simply reset to Null
        // below.
        switch (GameData.CurrentLoginMode)
        {
            case GameData.LoginMode.Google:
                GoogleLoginView.Instance.LogOut();
                break;
            case GameData.LoginMode.Facebook:
                FacebookLoginHelper.Logout();
                break;
        }

        GameData.CurrentLoginMode = GameData.LoginMode.Null;
        GameData.SaveLoginMode();
        SceneManager.LoadScene("Intro");
    }

    #region Wipe Data
    public void OnInitializationData()
    {
        OMTUtility.ShowAlertWindow(OMTUtility.GetGameString(105000185), OMTUtility.GetGameString(105000186),
            CreateResetDataWindow);
    }
    private void CreateResetDataWindow()
    {
        UIResetDataWindow.CreateResetDataWindow();
    }
    #endregion
    public void OnGooglePlayLogin()
    {
        // Clears whichever session is cached as active before signing into Google. When there is
        // none, the current AWS user id is saved as the guest account id.
        if(_isFacebookLoggedin)
        {
            FacebookLoginHelper.Logout();
        }
        else if(_isGooglePlayLoggedin)
        {
            GoogleLoginView.Instance.LogOut();
        }
        else
        {
            GameData.GuestAccountId = AwsManager.Instance.UserID;
            GameData.SaveGuestAccountId();
        }
        GoogleLoginView.Instance.Initialize(false);
        StartCoroutine(GooglePlayLogin());
    }

    IEnumerator GooglePlayLogin()
    {
        // Real-time waits ignore Time.timeScale. After the login starts, the coroutine polls every
        // frame until Google reports a login, then saves the mode and reloads Intro.
        yield return new WaitForSecondsRealtime(0.1f);
        GoogleLoginView.Instance.Login();
        yield return new WaitUntil(() => GoogleLoginView.Instance.IsLogined);
        GameData.CurrentLoginMode = GameData.LoginMode.Google;
        GameData.SaveLoginMode();
        SceneManager.LoadScene("Intro");
    }

    public void StartFacebookLogin()
    {
        // The Google state comes from the cached flag, while the Facebook state is read live.
        if (_isGooglePlayLoggedin)
        {
            GoogleLoginView.Instance.LogOut();
        }
        else if(FacebookLoginHelper.IsLoggedIn)
        {
            FacebookLoginHelper.Logout();
        }
        else
        {
            GameData.GuestAccountId = AwsManager.Instance.UserID;
            GameData.SaveGuestAccountId();
        }
        
        StartCoroutine(FacebookLoginCoroutine());
    }


    IEnumerator FacebookLoginCoroutine()
    {
        // Waits one frame before the first login attempt.
        yield return null;
        FacebookLoginHelper.StartLogin();
        int errorCount = 0;
        while (true)
        {
            if (!string.IsNullOrEmpty(FacebookLoginHelper.Error))
            {
                // Errors seen while the count is 0 or 1 each trigger a new attempt after 0.1 s, so
                // the third error shows the alert instead. The alert's confirm action still saves
                // Facebook as the login mode and reloads Intro.
                if (errorCount == 2)
                {
                    OMTUtility.ShowAlertWindow(OMTUtility.GetGameStringLocal(1900030043), FacebookLoginHelper.Error, delegate ()
                    {
                        GameData.CurrentLoginMode = GameData.LoginMode.Facebook;
                        GameData.SaveLoginMode();
                        SceneManager.LoadScene("Intro");
                    });
                    yield break;
                }

                yield return new WaitForSecondsRealtime(0.1f);
                errorCount++;
                FacebookLoginHelper.StartLogin();
            }
            // This is checked in the same pass as the error, so a successful login ends the loop
            // and falls through to saving the mode.
            if (FacebookLoginHelper.IsLoggedIn)
            {
                break;
            }
            yield return null;
        }

        GameData.CurrentLoginMode = GameData.LoginMode.Facebook;
        GameData.SaveLoginMode();
        SceneManager.LoadScene("Intro");
    }
}
