/*
 * Pauses the game behind a settings window for music volume, sound volume, environment effect and
 * vibration, all saved in PlayerPrefs. CreatePauseWindow loads and initializes a single instance
 * once. On every call it re-colours the window, selects the saved environment, stops time and
 * pauses audio. Enabling the window pushes CloseWindow onto GameData's exit stack, and disabling
 * pops it and resumes audio, so the two must stay paired. CloseWindow restores the time scale and
 * deactivates the window, which runs that disable step.
 */
using System;
using LorsaRio.AssetBundles;
using thelab.mvc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIPauseWindow : View
{
	private static UIPauseWindow _instance;

	private Slider _bgmSlider;

	private Image _bgmSlideFillImage;

	private Slider _sfxSlider;

	private Image _sfxSliderFillImage;

	private Transform _environmentToggleGroup;

	private Toggle[] _environmentToggles;

	private ToggleColorHelper[] _environmentTogglesColor;

	private Toggle _vibrationToggle;

	private ToggleColorHelper _vibrationToggleColor;

	private TextMeshProUGUI _vibrationToggleText;

	private Button _buttonResume;

	private Button _buttonExit;

	public static void CreatePauseWindow()
	{
		if (_instance == null)
		{
			GameObject windowObject = CRAssetBundleManager.LoadAssetPreloaded<GameObject>("UI/Common/PauseWindow");
			windowObject = UnityEngine.Object.Instantiate(windowObject);
			_instance = windowObject.GetComponent<UIPauseWindow>();
			_instance.Initialize();
		}
		_instance.transform.localPosition = Vector3.zero;
		_instance.transform.localScale = Vector3.one;
		_instance.gameObject.SetActive(true);
		_instance._bgmSlideFillImage.color = OMTUtility.UISceneColor;
		_instance._sfxSliderFillImage.color = OMTUtility.UISceneColor;
		// The saved environment index picks the toggle to turn on; when nothing is saved, GetInt
		// returns 0 and the first toggle is chosen.
		for (int i = 0; i < _instance._environmentToggleGroup.childCount; i++)
		{
			if (PlayerPrefs.GetInt("Environment") == i)
			{
				_instance._environmentToggles[i].isOn = true;
			}
		}
		// The on colour is the scene colour with its alpha lowered by 0.5, so an opaque colour
		// becomes half transparent.
		_instance._vibrationToggleColor.onColor = OMTUtility.UISceneColor - new Color(0f, 0f, 0f, 0.5f);
		_instance._vibrationToggleColor.UpdateToggleColor();
		_instance._buttonResume.colors = OMTUtility.UISceneColorBlock;
		_instance._buttonExit.colors = OMTUtility.UISceneColorBlock;
		Time.timeScale = 0f;
		AudioListener.pause = true;
	}

	/// <summary>
	/// Needs a window created earlier by CreatePauseWindow, because _instance is used without a
	/// check.
	/// </summary>
	public static void Close()
	{
		_instance.CloseWindow();
	}

	private void Initialize()
	{
		_bgmSlider = base.transform.Find("Window/BgmVolume/VolumeSlider").GetComponent<Slider>();
		_bgmSlider.value = PlayerPrefs.GetFloat("BgmVolume", 1f);
		_bgmSlideFillImage = _bgmSlider.fillRect.GetComponent<Image>();
		_sfxSlider = base.transform.Find("Window/SfxVolume/VolumeSlider").GetComponent<Slider>();
		_sfxSlider.value = PlayerPrefs.GetFloat("SfxVolume", 1f);
		_sfxSliderFillImage = _sfxSlider.fillRect.GetComponent<Image>();
		_environmentToggleGroup = base.transform.Find("Window/EnvironmentEffect/ToggleGroupTab");
		_environmentToggles = new Toggle[_environmentToggleGroup.childCount];
		_environmentTogglesColor = new ToggleColorHelper[_environmentToggleGroup.childCount];
		for (int i = 0; i < _environmentToggles.Length; i++)
		{
			_environmentToggles[i] = _environmentToggleGroup.GetChild(i).GetComponent<Toggle>();
			_environmentTogglesColor[i] = _environmentToggleGroup.GetChild(i).GetComponent<ToggleColorHelper>();
			_environmentTogglesColor[i].onColor = OMTUtility.UISceneColor - new Color(0f, 0f, 0f, 0.5f);
			_environmentTogglesColor[i].UpdateToggleColor();
		}
		// Index 3 is read here, so the group must have at least four toggles; that toggle is shown
		// only when the event code is not "normal".
		_environmentToggles[3].gameObject.SetActive(GameData.EventCode != "normal");
		_vibrationToggle = base.transform.Find("Window/VibrationToggle/Toggle").GetComponent<Toggle>();
		_vibrationToggleText = base.transform.Find("Window/VibrationToggle/Toggle/Text").GetComponent<TextMeshProUGUI>();
		_vibrationToggle.isOn = (PlayerPrefs.GetInt("Vibration", 1) == 1);
		_vibrationToggleColor = _vibrationToggle.GetComponent<ToggleColorHelper>();
		// Two game strings label the toggle for off and on; OnVibrationChanged makes the same
		// choice.
		_vibrationToggleText.text = ((!_vibrationToggle.isOn) ? OMTUtility.GetGameString(100010126u) : OMTUtility.GetGameString(100010125u));
		_buttonResume = base.transform.Find("Window/ButtonResume").GetComponent<Button>();
		_buttonExit = base.transform.Find("Window/ButtonExit").GetComponent<Button>();
	}

	private void OnEnable()
	{
		GameData.Instance.ExitFunctionStack.Push(CloseWindow);
	}

	private void OnDisable()
	{
		GameData.Instance.ExitFunctionStack.Pop();
		AudioListener.pause = false;
	}

	public void OnBgmVolumeChanged()
	{
		PlayerPrefs.SetFloat("BgmVolume", _bgmSlider.value);
		Notify("option.volume.bgm@change");
	}

	public void OnSfxVolumeChanged()
	{
		PlayerPrefs.SetFloat("SfxVolume", _sfxSlider.value);
		Notify("option.volume.sfx@change");
	}

	/// <summary>
	/// Each active toggle's index is cast to the environment state, so the toggle order must match
	/// the enum order. Notify then sends the change through the app.
	/// </summary>
	public void OnEnvironmentChange()
	{
		for (int i = 0; i < _environmentToggles.Length; i++)
		{
			if (_environmentToggles[i].isOn)
			{
				EnvironmentEffectSelector.SetEnvironment((EnvironmentEffectSelector.GameEnvironmentState)i, true);
			}
		}
		Notify("option.environment@change");
	}

	public void OnVibrationChanged()
	{
		// The controls are looked up again when missing, so this handler works even if it fires
		// before Initialize has cached them.
		if (!_vibrationToggle)
		{
			_vibrationToggle = base.transform.Find("Window/VibrationToggle/Toggle").GetComponent<Toggle>();
		}
		if (!_vibrationToggleText)
		{
			_vibrationToggleText = base.transform.Find("Window/VibrationToggle/Toggle/Text").GetComponent<TextMeshProUGUI>();
		}
		PlayerPrefs.SetInt("Vibration", (!_vibrationToggle.isOn) ? 0 : 1);
		_vibrationToggleText.text = ((!_vibrationToggle.isOn) ? OMTUtility.GetGameString(100010126u) : OMTUtility.GetGameString(100010125u));
	}

	public void CloseWindow()
	{
		Time.timeScale = 1f;
		base.gameObject.SetActive(false);
	}

	public void OnClickExitModeButton()
	{
		UnityAction onConfirm = null;
		// In the main game the confirm action first stops the monster spawner. Delegates combined
		// with += run in the order they were added, so ExitMode runs after it.
		if (app.GetType().ToString() == "MainGameApplication")
		{
			MainGameSpawnerView spawner = GameObject.Find("MonsterSpawner").GetComponent<MainGameSpawnerView>();
			onConfirm = spawner.StopToSpawnMonster;
		}
		onConfirm += OMTUtility.ExitMode;
		OMTUtility.ShowAlertWindow(OMTUtility.GetGameString(105000115u), OMTUtility.GetGameString(105000116u), onConfirm);
	}
}
