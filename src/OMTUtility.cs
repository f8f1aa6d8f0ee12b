using System;
using System.Collections.Generic;
using System.Reflection;
using DG.Tweening;
using LorsaRio.AssetBundles;
using LorsaRio.Utility.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The game's shared helpers: localized strings, on-screen messages, data loading, monster
/// spawning, sounds, small UI tweens, random numbers, vibration and Play Games reports.
/// </summary>
public static class OMTUtility
{
    #region Strings

    /// <summary>
    /// Korean devices use "ko-kr", every other language "en-us". Used in Strings/{code}/ paths and
    /// as an asset-bundle variant.
    /// </summary>
    public static string LocaleCode
    {
        get { return Application.systemLanguage == SystemLanguage.Korean ? "ko-kr" : "en-us"; }
    }

    /// <summary>
    /// Asset-bundle quality variant: the IntroModel override in the editor when set, otherwise "hd"
    /// on screens whose short side is at least 720 pixels and "sd" below.
    /// </summary>
    public static string AssetQualitySign
    {
        get
        {
            if (Application.isEditor)
            {
                IntroModel introModel = UnityEngine.Object.FindObjectOfType<IntroModel>();
                if (introModel != null && !string.IsNullOrEmpty(introModel.overrideQualityVariant))
                {
                    return introModel.overrideQualityVariant;
                }
            }
            return Mathf.Min(Screen.width, Screen.height) >= 720 ? "hd" : "sd";
        }
    }

    /// <summary>
    /// Text of the string id from the bundle string table. A missing id gives defaultString, or
    /// "[ERROR#id]" when that is null.
    /// </summary>
    public static string GetGameString(ulong id, string defaultString = null)
    {
        return GameData.Instance.GetString(id, defaultString);
    }

    public static string GetGameStringFormat(ulong id, params object[] args)
    {
        return string.Format(GetGameString(id), args);
    }

    /// <summary>
    /// Text from the table shipped without asset bundles (Resources), with the same fallback.
    /// </summary>
    public static string GetGameStringLocal(ulong id)
    {
        return GameData.GetStringWithoutAssetBundle(id);
    }

    /// <summary>
    /// "#RRGGBB", or "#RRGGBBAA" with alpha, for rich-text colour tags.
    /// </summary>
    public static string GetColorHexCode(Color color, bool includeAlpha = false)
    {
        string hex = "#" + ToHexByte(color.r) + ToHexByte(color.g) + ToHexByte(color.b);
        return includeAlpha ? hex + ToHexByte(color.a) : hex;
    }

    static string ToHexByte(float channel)
    {
        return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f).ToString("X2");
    }

    #endregion

    #region Scene colour

    static readonly Color LobbySceneColor = new Color(1f, 0.5f, 0f, 1f);

    /// <summary>
    /// Accent colour per chapter in the main game (chapter 1 first).
    /// </summary>
    static readonly Color[] ChapterSceneColors =
    {
        new Color(1f, 0.5f, 0f, 1f),
        new Color(0f, 0.78f, 1f, 1f),
        new Color(0.35f, 0.9f, 0.3f, 1f),
        new Color(0.7f, 0.4f, 1f, 1f),
        new Color(1f, 0.3f, 0.3f, 1f),
        new Color(1f, 0.85f, 0.2f, 1f),
        new Color(1f, 0.4f, 0.8f, 1f),
    };

    /// <summary>
    /// The chapter's accent colour in MainGameMode; the lobby colour in every other scene.
    /// </summary>
    public static Color UISceneColor
    {
        get
        {
            if (SceneManager.GetActiveScene().name != "MainGameMode")
            {
                return LobbySceneColor;
            }
            int chapter = Mathf.Clamp(User.Instance.Chapter, 1, ChapterSceneColors.Length);
            return ChapterSceneColors[chapter - 1];
        }
    }

    /// <summary>
    /// Button colours in the scene colour: lighter when highlighted, darker when pressed.
    /// </summary>
    public static ColorBlock UISceneColorBlock
    {
        get
        {
            Color color = UISceneColor;
            ColorBlock block = new ColorBlock();
            block.normalColor = color;
            block.highlightedColor = new Color(color.r + (1f - color.r) * 0.2f, color.g + (1f - color.g) * 0.2f, color.b + (1f - color.b) * 0.2f, color.a);
            block.pressedColor = new Color(color.r * 0.75f, color.g * 0.75f, color.b * 0.75f, color.a);
            block.disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            block.colorMultiplier = 1f;
            block.fadeDuration = 0.1f;
            return block;
        }
    }

    #endregion

    #region Messages and windows

    /// <summary>
    /// Alert with an OK button that only closes it.
    /// </summary>
    public static void ShowAlertWindow(string title, string message)
    {
        ShowAlertWindow(title, message, null);
    }

    /// <summary>
    /// Alert with one OK button running onOk (may be null) as it closes.
    /// </summary>
    public static void ShowAlertWindow(string title, string message, UnityAction onOk)
    {
        UIAlertWindow.Show(title, message, new[] { GameData.GetStringWithoutAssetBundle(1900030014) }, new[] { onOk });
    }

    /// <summary>
    /// Confirmation with OK (onOk) and Cancel (onCancel); either may be null and only closes.
    /// </summary>
    public static void ShowAlertWindow(string title, string message, UnityAction onOk, UnityAction onCancel)
    {
        UIAlertWindow.Show(title, message,
            new[] { GameData.GetStringWithoutAssetBundle(1900030014), GameData.GetStringWithoutAssetBundle(1900030015) },
            new[] { onOk, onCancel });
    }

    public static void ShowToastMessage(string message, Sprite icon = null)
    {
        UIToastMessage.Show(message, icon);
    }

    public static void ShowSystemMessage(string message)
    {
        UISystemMessage.Show(message);
    }

    public static void ShowPauseWindow()
    {
        UIPauseWindow.CreatePauseWindow();
    }

    /// <summary>
    /// Leaves the main game for the lobby. In MainGameMode the run ends with an exit time slip (its
    /// exp is granted and reported to the server), and the lobby is told the scene and the exp so
    /// it can show the result.
    /// </summary>
    public static void ExitMode()
    {
        string sceneName = SceneManager.GetActiveScene().name;
        MainGameModel model = UnityEngine.Object.FindObjectOfType<MainGameModel>();

        if (sceneName == "MainGameMode" && model != null)
        {
            MainGameStage stage = model.CurrentStage;
            double earnedExp = stage == MainGameStage.Event ? MainGameModel.EventTimeslipExp : MainGameModel.TimeslipExp;

            User.Instance.Timeslip(true, stage);

            MainLobbyModel.LastSceneName = sceneName;
            MainLobbyModel.LastSceneEarnedExp = earnedExp;
        }

        Time.timeScale = 1f;
        LoadingManager.LoadSceneWithLoading("MainLobby");
    }

    #endregion

    #region Data

    /// <summary>
    /// Parses a text asset of an already loaded (preloaded) bundle; null when it is missing.
    /// </summary>
    public static JSONObject LoadJsonAsset(string bundleName, string assetName)
    {
        TextAsset textAsset = CRAssetBundleManager.LoadAssetPreloaded<TextAsset>(bundleName, assetName);
        if (textAsset == null)
        {
            LogError("LoadJsonAsset : " + bundleName + "/" + assetName + " not found.");
            return null;
        }
        return new JSONObject(textAsset.text);
    }

    /// <summary>
    /// Builds the CommonWeapon of a Weapon table row (cells IconId, Type, AttackPower, AttackSpeed,
    /// Cost, KnockbackPower, BodyId, AttackCount, all strings).
    /// </summary>
    public static IWeapon WeaponInitialize(JSONObject json, ulong id, string name)
    {
        return new CommonWeapon(id, name,
            json.GetField("IconId").str.ToUnsignedLong(),
            (CommonWeapon.WeaponType)json.GetField("Type").str.ToInt(),
            json.GetField("AttackPower").str.ToDouble(),
            json.GetField("AttackSpeed").str.ToFloat(),
            json.GetField("Cost").str.ToDouble(),
            json.GetField("KnockbackPower").str.ToFloat(),
            (User.ClassType)json.GetField("BodyId").str.ToInt(),
            json.GetField("AttackCount").str.ToInt());
    }

    /// <summary>
    /// Builds the mission of a Mission table row (cells Type, CompletionCount, RewardType,
    /// RewardAmount). The life cycle picks Daily, Weekly or Monthly; a mission without one is a
    /// tutorial mission when its id is in the 60004xxxx group and a boss mission otherwise.
    /// </summary>
    public static IMission MissionInitialize(JSONObject json, ulong id, int lifeCycle, string name, string explain)
    {
        int type = json.GetField("Type").str.ToInt();
        double completionCount = json.GetField("CompletionCount").str.ToDouble();
        int rewardType = json.GetField("RewardType").str.ToInt();
        ulong rewardAmount = json.GetField("RewardAmount").str.ToUnsignedLong();

        switch ((LifeCycleType)lifeCycle)
        {
            case LifeCycleType.Daily:
                return new DailyMission(id, lifeCycle, name, explain, type, completionCount, rewardType, rewardAmount);
            case LifeCycleType.Weekly:
                return new WeeklyMission(id, lifeCycle, name, explain, type, completionCount, rewardType, rewardAmount);
            case LifeCycleType.Monthly:
                return new MonthlyMission(id, lifeCycle, name, explain, type, completionCount, rewardType, rewardAmount);
        }

        if (id / 10000 % 10 == 4)
        {
            return new TutorialMission(id, lifeCycle, name, explain, type, completionCount, rewardType, rewardAmount);
        }
        return new BossMission(id, lifeCycle, name, explain, type, completionCount, rewardType, rewardAmount);
    }

    /// <summary>
    /// Applies the equipped force metal to one attack: while it is in use, the attack is counted
    /// (which consumes metal every ConsumeAttackCount attacks) and the damage is multiplied by its
    /// Value.
    /// </summary>
    public static double UseForceMetal(double damage)
    {
        User user = User.Instance;
        if (!user.IsUseForceMetal)
        {
            return damage;
        }

        ForceMetal forceMetal = user.EquippedForceMetalCurrentBodyId;
        if (forceMetal == null)
        {
            return damage;
        }

        user.AddForceMetalAttackCountCurrentBodyId();
        return damage * forceMetal.Value;
    }

    public static bool IsNullOrEmpty<T>(this T[] array)
    {
        return array == null || array.Length == 0;
    }

    #endregion

    #region Spawning

    static string GetMonsterPrefabPath(Monster monster)
    {
        return "Monsters/" + monster.prefabId.ToString("0000000000");
    }

    /// <summary>
    /// Instantiates the monster's prefab (bundle "monsters") at the position and returns its view
    /// component of the given type. Null when the prefab is missing.
    /// </summary>
    public static MonoBehaviour SpawnMonster(Monster monster, Type viewType, Vector3 position)
    {
        string path = GetMonsterPrefabPath(monster);
        GameObject prefab = CRAssetBundleManager.LoadAssetPreloaded<GameObject>(path);
        if (prefab == null)
        {
            LogError("SpawnMonster : " + path + " not found.");
            return null;
        }

        GameObject instance = UnityEngine.Object.Instantiate(prefab);
        instance.transform.position = position;

        return instance.GetComponent(viewType) as MonoBehaviour;
    }

    /// <summary>
    /// Takes the monster's prefab from its object pool (created on first use), places it and
    /// returns its view T, wired to the pool dispatcher so it can be returned later.
    /// </summary>
    public static T SpawnPoolableMonster<T>(Monster monster, Vector3 position) where T : MonoBehaviour
    {
        CRObjectPoolDispatcher dispatcher = CRObjectPoolManager.PopObject(GetMonsterPrefabPath(monster));
        if (dispatcher == null)
        {
            LogError("SpawnPoolableMonster : " + GetMonsterPrefabPath(monster) + " not found.");
            return null;
        }

        dispatcher.transform.position = position;

        T view = dispatcher.GetComponent<T>();
        IPoolableMonster poolable = view as IPoolableMonster;
        if (poolable != null)
        {
            poolable.PoolEventDispatcher = dispatcher;
        }
        return view;
    }

    /// <summary>
    /// Adds a flat fake shadow under the target: a child "Shadow" with a tinted SpriteRenderer
    /// (showing the target's sprite, rotated by eulerAngles, drawn sortingOffset orders from the
    /// target's, e.g. -3 behind it) and a ShadowSprite that keeps it in step.
    /// </summary>
    public static ShadowSprite AttachShadow(Transform target, Color color, Vector3 eulerAngles, int sortingOffset = 0)
    {
        GameObject shadowObject = new GameObject("Shadow");
        shadowObject.transform.SetParent(target, false);
        shadowObject.transform.localPosition = Vector3.zero;
        shadowObject.transform.localEulerAngles = eulerAngles;

        SpriteRenderer shadowRenderer = shadowObject.AddComponent<SpriteRenderer>();
        SpriteRenderer source = target.GetComponent<SpriteRenderer>();
        if (source != null)
        {
            shadowRenderer.sprite = source.sprite;
            shadowRenderer.sortingOrder = source.sortingOrder;
        }
        shadowRenderer.color = color;
        shadowRenderer.sortingOrder += sortingOffset;

        return shadowObject.AddComponent<ShadowSprite>();
    }

    /// <summary>
    /// Copies a component's public fields and settable properties onto the same component type of
    /// the destination (added when missing) and returns that copy.
    /// </summary>
    public static T CopyComponent<T>(T original, GameObject destination) where T : Component
    {
        Type type = original.GetType();
        Component copy = destination.GetComponent(type);
        if (copy == null)
        {
            copy = destination.AddComponent(type);
        }

        foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            field.SetValue(copy, field.GetValue(original));
        }

        foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0 || UncopiedProperties.Contains(property.Name))
            {
                continue;
            }
            try
            {
                property.SetValue(copy, property.GetValue(original));
            }
            catch (Exception e)
            {
                // Some engine properties refuse values in the current state; the rest still copy.
                Log("CopyComponent : " + type.Name + "." + property.Name + " not copied (" + e.Message + ")");
            }
        }
        return copy as T;
    }

    static readonly HashSet<string> UncopiedProperties = new HashSet<string> { "name", "tag", "hideFlags", "parent" };

    #endregion

    #region Sounds

    /// <summary>
    /// Monster clip name in the "sounds/sfx/monster" bundle: {Race}_{kind}_{index:00}, e.g.
    /// "Male_HitReaction_01". A monster without prefab info uses the Child race.
    /// </summary>
    public static string GetSfxPath(string kind, int index, MonsterPrefabInfo prefabInfo)
    {
        MonsterPrefabInfo.MonsterPrefabRace race = prefabInfo != null ? prefabInfo.MonsterRace : MonsterPrefabInfo.MonsterPrefabRace.Child;
        return string.Format("{0}_{1}_{2:00}", race, kind, index);
    }

    /// <summary>
    /// The monster's first clip of the kind ("Idle", "Attack"). Loaded in the background: null
    /// until the load has finished once.
    /// </summary>
    public static AudioClip GetMonsterSfxClip(string kind, MonsterPrefabInfo prefabInfo)
    {
        return CRSoundManager.GetSfxClipAsync("sounds/sfx/monster", GetSfxPath(kind, 1, prefabInfo));
    }

    #endregion

    #region Tweens and screen

    /// <summary>
    /// Lights the image up white and fades it out over the duration.
    /// </summary>
    public static void StartFlashUITween(Image image, float duration)
    {
        image.DOKill(true);
        image.color = new Color(1f, 1f, 1f, 0.8f);
        image.DOColor(new Color(1f, 1f, 1f, 0f), duration);
    }

    /// <summary>
    /// Jumps the transform to the scale and eases it back to its resting scale over the duration.
    /// </summary>
    public static void StartPopScaleTween(Transform target, Vector3 scale, float duration)
    {
        target.DOKill(true);
        Vector3 restingScale = target.localScale;
        target.localScale = scale;
        target.DOScale(restingScale, duration).SetEase(Ease.OutExpo);
    }

    /// <summary>
    /// Anchored position in a screen canvas (centred anchors) of a point seen by the main camera.
    /// </summary>
    public static Vector2 WorldToUIPosition(Vector3 worldPosition, RectTransform canvas)
    {
        Vector3 viewport = Camera.main.WorldToViewportPoint(worldPosition);
        Vector2 size = canvas.sizeDelta;
        return new Vector2(viewport.x * size.x - size.x * 0.5f, viewport.y * size.y - size.y * 0.5f);
    }

    /// <summary>
    /// Vibrates when the Vibration setting is on (default on). The platform call has no length, so
    /// milliseconds only documents the caller's intent.
    /// </summary>
    public static void Vibrate(long milliseconds)
    {
        if (PlayerPrefs.GetInt(GameData.SettingKeyVibration, 1) == 1)
        {
            Handheld.Vibrate();
        }
    }

    #endregion

    #region Random

    /// <summary>
    /// Random number in [0, max).
    /// </summary>
    public static uint Random(uint max)
    {
        return (uint)UnityEngine.Random.Range(0, (int)max);
    }

    /// <summary>
    /// Random number in [min, max).
    /// </summary>
    public static uint RandomRange(int min, int max)
    {
        return (uint)UnityEngine.Random.Range(min, max);
    }

    #endregion

    #region Play Games

    /// <summary>
    /// Posts the user's level to the level leaderboard when signed in to Play Games.
    /// </summary>
    public static void ReportLevelScore()
    {
        ReportScore(User.Instance.Level, GPGSIds.leaderboard_level_leaderboard);
    }

    public static void ReportChapterScore()
    {
        ReportScore(User.Instance.Chapter, GPGSIds.leaderboard_chapter_leaderboard);
    }

    static void ReportScore(long score, string leaderboardId)
    {
        if (!Social.localUser.authenticated)
        {
            return;
        }
        Social.ReportScore(score, leaderboardId, (success) =>
        {
            Log("ReportScore " + leaderboardId + " = " + score + " : " + success);
        });
    }

    /// <summary>
    /// Unlocks the achievement of the user's current chapter and level, when it has one.
    /// </summary>
    public static void ReportChapterLevelAchievement()
    {
        if (!Social.localUser.authenticated)
        {
            return;
        }

        string achievementId;
        string key = User.Instance.Chapter + "_" + User.Instance.Level;
        if (!GameData.GPGSChapterLevelIds.TryGetValue(key, out achievementId))
        {
            return;
        }

        Social.ReportProgress(achievementId, 100.0, (success) =>
        {
            Log("ReportProgress " + achievementId + " : " + success);
        });
    }

    #endregion

    #region Log

    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
    }

    public static void LogErrorFormat(string format, params object[] args)
    {
        Debug.LogErrorFormat(format, args);
    }

    #endregion
}
