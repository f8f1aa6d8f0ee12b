using UnityEngine;
using thelab.mvc;

/// <summary>
/// The game's controller base: deferred UI refresh, the local save on leaving a scene, and the
/// option changes that the settings and pause windows send in every scene.
/// </summary>
public class GameController : Controller
{
    private bool _isUIUpdateMarked;

    protected virtual void Start()
    {
        UpdateUI();
    }

    private void LateUpdate()
    {
        if (_isUIUpdateMarked)
        {
            _isUIUpdateMarked = false;
            UpdateUI();
        }
    }

    /// <summary>
    /// Leaving the scene (or quitting) stores the user's local save (auto mode, force metal
    /// counters, ads and attendance state), which the scenes change without saving.
    /// </summary>
    protected virtual void OnDestroy()
    {
        User.Instance.Save();
    }

    /// <summary>
    /// Refreshes the scene UI. The base only clears a pending deferred refresh, which this call
    /// makes unnecessary.
    /// </summary>
    public virtual void UpdateUI()
    {
        _isUIUpdateMarked = false;
    }

    /// <summary>
    /// Asks for one UpdateUI at the end of the frame, however many times it is called.
    /// </summary>
    public void MarkUIUpdateFlag()
    {
        _isUIUpdateMarked = true;
    }

    /// <summary>
    /// The senders store the option in PlayerPrefs before notifying, so the volume and sleep cases
    /// apply the stored value; every option change saves the prefs. The environment applies itself
    /// (EnvironmentEffectSelector.SetEnvironment), vibration is read where it is used
    /// (OMTUtility.Vibrate) and push is only stored.
    /// </summary>
    public override void OnNotification(string p_event, Object p_target, params object[] p_data)
    {
        switch (p_event)
        {
            case CommonEventKey.BgmVolumeChange:
                CRSoundManager.UpdateBgmVolume();
                break;
            case CommonEventKey.SfxVolumeChange:
                CRSoundManager.UpdateSfxVolume();
                break;
            case CommonEventKey.PreventSleepChange:
                Screen.sleepTimeout = PlayerPrefs.GetInt(GameData.SettingKeyPreventSleep, 1) == 1 ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
                break;
            case CommonEventKey.EnvironmentChange:
            case CommonEventKey.VibrationChange:
            case CommonEventKey.PushNotificationChange:
                break;
            default:
                return;
        }
        PlayerPrefs.Save();
    }
}

/// <summary>
/// A GameController whose app is of the given application type.
/// </summary>
public class GameController<T> : GameController where T : BaseApplication
{
    public new T app
    {
        get { return (T)base.app; }
    }
}
