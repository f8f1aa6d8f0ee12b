using System;
using DG.Tweening;
using TMPro;
using thelab.mvc;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The game's view base: day and night, camera shake, pooled effects and floating damage texts.
/// </summary>
public class GameView : View
{
    public enum CameraShakeStrength
    {
        Weak,
        Normal,
        Strong
    }

    // Shake amplitude in world units, indexed by CameraShakeStrength.
    private static readonly float[] ShakeStrengths = { 0.1f, 0.3f, 0.6f };

    private const string LastBloodEffectPath = "Effects/Common/LastBlood";
    private const string RescueBloodEffectPath = "Effects/Common/RescueBlood";
    private const string TakeDamageEffectPath = "Effects/Common/TakeDamage";
    private const string ObjectDestroyEffectPath = "Effects/Common/ObjectDestroy";
    private const string ComboTextPath = "UI/MainGame/UIComboText";
    private const string CriticalTextPath = "UI/MainGame/UICriticalText";
    private const string TouchDamageTextPath = "UI/MainGame/UITouchDamageText";

    private const float FloatTextDuration = 0.8f;
    private const float FloatTextRise = 120f;

    /// <summary>
    /// Static, so the lobby shows the day or night picked for the last game session.
    /// </summary>
    private static bool _isDay = true;

    private Transform _effectContainer;
    private EnvironmentEffectSelector _environment;
    private UIForceMetalPanelView _forceMetalPanel;
    private float _nextClockCheck;

    public bool IsDay
    {
        get { return _isDay; }
    }

    /// <summary>
    /// The map background, shaken together with the camera by the screen effect.
    /// </summary>
    public RectTransform BackgroundTransform { get; set; }

    /// <summary>
    /// Parent of the pooled effects, made in Awake as a scene root so it unloads with the scene.
    /// </summary>
    public Transform EffectContainerTransform
    {
        get { return _effectContainer; }
    }

    public EnvironmentEffectSelector Environment
    {
        get { return _environment = this.Assert(_environment, true); }
    }

    public UIForceMetalPanelView ForceMetalPanel
    {
        get { return _forceMetalPanel = this.Assert(_forceMetalPanel); }
    }

    /// <summary>
    /// Hit effect of the force metal equipped on the current body; empty when none is equipped or
    /// it has no effect.
    /// </summary>
    public string ForceMetalEffectPath
    {
        get
        {
            ForceMetal forceMetal = User.Instance.EquippedForceMetalCurrentBodyId;
            if (forceMetal == null || forceMetal.EffectId == 0)
            {
                return string.Empty;
            }
            return string.Format("Effects/Common/{0:D10}", forceMetal.EffectId);
        }
    }

    protected virtual void Awake()
    {
        _effectContainer = new GameObject("EffectContainer").transform;
    }

    /// <summary>
    /// Once a real-time second, runs GameData's value update, which moves the server clock
    /// (DummyServer.CheckTime) and applies daily, weekly and monthly resets.
    /// </summary>
    protected virtual void Update()
    {
        if (Time.unscaledTime >= _nextClockCheck)
        {
            _nextClockCheck = Time.unscaledTime + 1f;
            if (GameData.Instance.UpdateValueAction != null)
            {
                GameData.Instance.UpdateValueAction();
            }
        }
    }

    /// <summary>
    /// Day from 6:00 to 18:00 local time, night otherwise.
    /// </summary>
    public void PickDayNight()
    {
        int hour = DateTime.Now.Hour;
        _isDay = hour >= 6 && hour < 18;
    }

    /// <summary>
    /// Applies IsDay to the scene's day/night setters that are already enabled (they apply it
    /// themselves when enabled later).
    /// </summary>
    public virtual void UpdateDayNight()
    {
        foreach (DaynightSetterAnimatorView setter in FindObjectsOfType<DaynightSetterAnimatorView>())
        {
            setter.GetComponent<Animator>().SetBool("IsDay", _isDay);
        }
        foreach (DaynightSetterColorCorrectionView setter in FindObjectsOfType<DaynightSetterColorCorrectionView>())
        {
            setter.GetComponent<ColorCorrectionCurves>().enabled = _isDay;
        }
    }

    public void ShakeCamera(CameraShakeStrength strength, float duration)
    {
        Transform cameraTransform = Camera.main.transform;
        // Finishing the running shake first puts the camera back where it was, so shakes never
        // drift it.
        cameraTransform.DOKill(true);
        cameraTransform.DOShakePosition(duration, ShakeStrengths[(int)strength]);
    }

    /// <summary>
    /// Shows a pooled effect at the position and returns it to its pool after duration. A
    /// non-zero sorting order is given to every renderer of the effect.
    /// </summary>
    public void CreatePoolableEffect(string path, Vector3 position, float duration, int sortingOrder = 0)
    {
        CRObjectPoolDispatcher effect = CRObjectPoolManager.PopObject(path);
        if (effect == null)
        {
            return;
        }

        effect.transform.position = position;
        if (sortingOrder != 0)
        {
            foreach (Renderer effectRenderer in effect.GetComponentsInChildren<Renderer>(true))
            {
                effectRenderer.sortingOrder = sortingOrder;
            }
        }
        CRObjectPoolManager.PushObject(effect, duration);
    }

    public void CreateCommonEffectPool()
    {
        CRObjectPoolManager.CreateObjectPool(5, LastBloodEffectPath, EffectContainerTransform);
        CRObjectPoolManager.CreateObjectPool(2, RescueBloodEffectPath, EffectContainerTransform);
        CRObjectPoolManager.CreateObjectPool(5, TakeDamageEffectPath, EffectContainerTransform);
    }

    public void CreateObjectDestroyEffectPool()
    {
        CRObjectPoolManager.CreateObjectPool(5, ObjectDestroyEffectPath, EffectContainerTransform);
    }

    public void CreateFloatTextPool()
    {
        CRObjectPoolManager.CreateObjectPool(10, ComboTextPath, EffectContainerTransform);
        CRObjectPoolManager.CreateObjectPool(5, CriticalTextPath, EffectContainerTransform);
        CRObjectPoolManager.CreateObjectPool(10, TouchDamageTextPath, EffectContainerTransform);
    }

    public void CreateLastBloodEffect(Vector3 position, float duration)
    {
        CreatePoolableEffect(LastBloodEffectPath, position, duration);
    }

    public void RescueBloodEffect(Vector3 position, float duration)
    {
        CreatePoolableEffect(RescueBloodEffectPath, position, duration);
    }

    public void ObjectDestroyEffect(Vector3 position, float duration)
    {
        CreatePoolableEffect(ObjectDestroyEffectPath, position, duration);
    }

    /// <summary>
    /// Spreads count hit effects around the offset point of the target.
    /// </summary>
    public void CreateTakeDamageEffect(Transform target, Vector3 offset, int count)
    {
        Vector3 center = target.position + offset;
        for (int i = 0; i < count; i++)
        {
            Vector3 spread = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f), 0f);
            CreatePoolableEffect(TakeDamageEffectPath, center + spread, 1f);
        }
    }

    public void CreateComboText(int combo, double damage, Vector3 worldPosition, RectTransform canvas)
    {
        ShowFloatText(ComboTextPath, GetDamageText(combo, damage), worldPosition, canvas);
    }

    public void CreateTouchDamageText(int combo, double damage, Vector3 worldPosition, RectTransform canvas)
    {
        ShowFloatText(TouchDamageTextPath, GetDamageText(combo, damage), worldPosition, canvas);
    }

    /// <summary>
    /// The critical text prefab carries its own label.
    /// </summary>
    public void CreateCriticalText(Vector3 worldPosition, RectTransform canvas)
    {
        ShowFloatText(CriticalTextPath, null, worldPosition, canvas);
    }

    private static string GetDamageText(int combo, double damage)
    {
        string damageText = damage.ToSuffixString(2);
        return combo > 1 ? string.Format("{0}\n<size=70%>{1} COMBO</size>", damageText, combo) : damageText;
    }

    /// <summary>
    /// Puts a pooled text on the canvas over the world position, floats it up and returns it to
    /// its pool when the float ends.
    /// </summary>
    private void ShowFloatText(string path, string text, Vector3 worldPosition, RectTransform canvas)
    {
        CRObjectPoolDispatcher floatText = CRObjectPoolManager.PopObject(path);
        if (floatText == null)
        {
            return;
        }

        Transform textTransform = floatText.transform;
        textTransform.SetParent(canvas, false);
        textTransform.DOKill();
        textTransform.localPosition = OMTUtility.WorldToUIPosition(worldPosition, canvas);
        if (text != null)
        {
            floatText.GetComponentInChildren<TextMeshProUGUI>().text = text;
        }
        textTransform.DOLocalMoveY(textTransform.localPosition.y + FloatTextRise, FloatTextDuration).SetEase(Ease.OutCubic);
        CRObjectPoolManager.PushObject(floatText, FloatTextDuration);
    }
}

/// <summary>
/// A GameView whose app is of the given application type.
/// </summary>
public class GameView<T> : GameView where T : BaseApplication
{
    public new T app
    {
        get { return (T)base.app; }
    }
}
