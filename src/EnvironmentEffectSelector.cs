using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Environment-effect setting (weather and ambient particles). The chosen state is shared by the
/// whole game and saved under the "Environment" setting; each selector in a scene shows the effect
/// group of that state and hides the others; the groups are its children, in enum order.
/// </summary>
public class EnvironmentEffectSelector : MonoBehaviour
{
    /// <summary>
    /// Order matches the settings toggles (sibling index = value).
    /// </summary>
    public enum GameEnvironmentState
    {
        High = 0,
        Low = 1,
        Off = 2,
        EventEffect = 3,
    }

    static readonly List<EnvironmentEffectSelector> _activeSelectors = new List<EnvironmentEffectSelector>();
    static GameEnvironmentState _currentEnvironment;
    static bool _isLoaded;

    /// <summary>
    /// The state in use; read from the saved setting the first time.
    /// </summary>
    public static GameEnvironmentState CurrentEnvironment
    {
        get
        {
            if (!_isLoaded)
            {
                LoadEnvironmentSetting();
            }
            return _currentEnvironment;
        }
    }

    /// <summary>
    /// Takes the saved state (High when none is saved) and applies it to every active selector.
    /// </summary>
    public static void LoadEnvironmentSetting()
    {
        ApplyState((GameEnvironmentState)PlayerPrefs.GetInt(GameData.SettingKeyEnvironment, (int)GameEnvironmentState.High));
    }

    /// <summary>
    /// Applies the state to every active selector, saving it as the setting when save is true
    /// (false for a temporary state such as an event stage), and returns it.
    /// </summary>
    public static GameEnvironmentState SetEnvironment(GameEnvironmentState state, bool save)
    {
        if (save)
        {
            PlayerPrefs.SetInt(GameData.SettingKeyEnvironment, (int)state);
            PlayerPrefs.Save();
        }
        ApplyState(state);
        return state;
    }

    static void ApplyState(GameEnvironmentState state)
    {
        _currentEnvironment = state;
        _isLoaded = true;
        foreach (EnvironmentEffectSelector selector in _activeSelectors.ToArray())
        {
            selector.UpdateEnvironmentEffect();
        }
    }

    private void OnEnable()
    {
        _activeSelectors.Add(this);
        UpdateEnvironmentEffect();
    }

    private void OnDisable()
    {
        _activeSelectors.Remove(this);
    }

    /// <summary>
    /// Shows the effect group of the current state and hides the rest.
    /// </summary>
    public void UpdateEnvironmentEffect()
    {
        int current = (int)CurrentEnvironment;
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(i == current);
        }
    }
}
