/*
 * Drives the main game screen. Initialize finds the camera, canvases, HUD widgets, pets and
 * effects by their paths in the scene hierarchy, and it builds the monster registries and object
 * pools; it has to run before the members that read what it assigns. FixedUpdate ticks once per
 * second. Each tick counts the model's RescueTime down, and at zero it either fails a warp stage
 * or forces a time slip. A time slip fires an animator trigger and schedules named handlers
 * through InvokeFromSchedule. Those handlers call into the controller, and when the slip ends they
 * reset counters, quests and buttons. The other methods give the controller crosshair movement,
 * target searches along the z axis, fire effects, background scrolling and cached effect assets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LorsaRio.AssetBundles;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reaches its model, controller and sibling views through app.
/// </summary>
public class MainGameView : GameView<MainGameApplication>
{
    private MainGameSpawnerView _monsterSpawner;
    private UIUserInfoHudView _userInfoHud;
    private UIMainGameGrowthPanelView _growthPanel;
    private UIAutoButtonView _autoModeButton;
    private UICrossHair _crossHair;
    /// <summary>
    /// The crosshair's local scale, captured once during Initialize.
    /// </summary>
    private Vector3 _crosshairScale;
    private TouchBulletEffect _touchEffect;
    /// <summary>
    /// Path of the gun-fire effect that already has a pool. InitializeFireEffect compares against
    /// it, so it only makes a new pool when the path changes.
    /// </summary>
    private string _fireEffectPath;
    private Sprite _screenEffectSprite;
    /// <summary>
    /// Timer that turns background flow off after FlowBackground's duration. Each timed call
    /// replaces it, and turning flow off stops it.
    /// </summary>
    private Coroutine backgroundFlowCoroutine;
    /// <summary>
    /// Game time at which FixedUpdate runs its next one-second tick. It starts at 0, so the first
    /// fixed step ticks at once.
    /// </summary>
    private float _fLastSecond;
    /// <summary>
    /// Prefabs loaded by LoadResourceObject, keyed by asset path. Initialize replaces it with an
    /// empty dictionary.
    /// </summary>
    protected Dictionary<string, GameObject> _effectResourceContainer = new Dictionary<string, GameObject>();
    /// <summary>
    /// Starts true, but Initialize sets it false once BackgroundAnimator exists, so the map begins
    /// paused.
    /// </summary>
    private bool _isBackgroundFlow = true;

    public Camera UICamera { get; set; }

    /// <summary>
    /// Each of these getters passes its backing field to Assert and stores the result back into the
    /// field before returning it.
    /// </summary>
    public MainGameSpawnerView MonsterSpawner
    {
        get { return _monsterSpawner = this.Assert<MainGameSpawnerView>(_monsterSpawner); }
    }

    public UIUserInfoHudView UserInfoHud
    {
        get { return _userInfoHud = this.Assert<UIUserInfoHudView>(_userInfoHud); }
    }

    public UIMainGameGrowthPanelView GrowthPanel
    {
        get { return _growthPanel = this.Assert<UIMainGameGrowthPanelView>(_growthPanel); }
    }

    public UICrossHair Crosshair
    {
        get { return _crossHair = this.Assert<UICrossHair>(_crossHair); }
    }

    public UIAutoButtonView AutoModeButton
    {
        get { return _autoModeButton = this.Assert<UIAutoButtonView>(_autoModeButton); }
    }

    public TouchBulletEffect TouchEffect
    {
        get { return _touchEffect = this.Assert<TouchBulletEffect>(_touchEffect); }
    }

    public TutorialView TutorialView { get; set; }
    public UITextMeshKeyValuePairView RescueTimeView { get; set; }
    public UITextMeshKeyValuePairView MonsterKillView { get; set; }
    public UITextMeshKeyValuePairView UIMoneyText { get; set; }
    public UITextMeshKeyValuePairView UIPetCoinView { get; set; }
    public MainGamePlayerView UserView { get; set; }
    /// <summary>
    /// Indexed by the integer value of Pet.PetType. Initialize sizes it and AwakePets fills it.
    /// </summary>
    public MainGamePetView[] PetActor { get; set; }
    /// <summary>
    /// Each monster kind is tracked twice, in a dictionary keyed by id and in a list.
    /// ClearSpawnedMonster empties both. FindClosestMonster reads the dictionary, while
    /// FindClosestMonsters sorts the list.
    /// </summary>
    public Dictionary<ulong, MainGameMonsterView> MonsterViewContainer { get; set; }
    public List<MainGameMonsterView> MonsterList { get; set; }
    public Dictionary<ulong, MainGameMonsterView> UnCommonMonsterViewContainer { get; set; }
    public List<MainGameMonsterView> UnCommonMonsterList { get; set; }
    public Dictionary<ulong, MainGameMonsterView> WarpStageMonsterViewContainer { get; set; }
    public List<MainGameMonsterView> WarpStageMonsterList { get; set; }
    public Dictionary<ulong, MainGameEphemeralMonsterView> EphemeralMonsterViewContainer { get; set; }
    public List<MainGameEphemeralMonsterView> EphemeralMonsterList { get; set; }
    public MainGameBossView BossActor { get; set; }
    public Transform MonsterGroupTransform { get; private set; }
    public Canvas UICanvas { get; private set; }
    public RectTransform UICanvasRectTransform { get; private set; }
    public UIMainGameMissionNotifyView UIMissionNotifyView { get; set; }
    public MainGameGoldEventPanelView GoldEventPanelView { get; private set; }
    public UIMainGameWarpButtonView UIWarpButtonView { get; private set; }

    public bool IsCharacterPanelTweening { get; set; }
    public bool IsCharacterPanelExpanded { get; set; }

    public bool IsGrowthPanelTweening { get; set; }
    public bool IsGrowthPanelExpanded { get; set; }

    public UIMainGamePanelElement CurrentWeaponPanelElement { get; set; }

    public Dictionary<UIMainGamePanelElement.RequireType, Sprite> RequireIconContainer { get; private set; }
    public Dictionary<ulong, Sprite> GrowthIconContainer { get; private set; }

    public ConsumeParticleEffect ConsumeEffect { get; private set; }
    public UILevelupEffectView LevelupEffectView { get; private set; }
    public UIBossWarningView BossWarningSign { get; private set; }

    public Transform TouchSign { get; private set; }
    public Transform TouchAttackToEphemeralMonsterUI { get; private set; }
    public Transform UncommonEnemyHealthGroup { get; private set; }
    public UIElementGauge UncommonEnemyHealth { get; private set; }
    public TextMeshProUGUI UncommonEnemyNameText { get; private set; }
    public UIGrenadeButtonView GrenadeButton { get; private set; }
    public Animator TouchFeverEffect { get; private set; }
    public Transform FeverButtonDisabledCover { get; private set; }
    public Image FeverGauge { get; private set; }
    public TouchBulletEffect BulletEffect { get; private set; }

    public Image[] PetHpUIs { get; private set; }
    public Image[] PetHpUIBackgrounds { get; private set; }

    public Image ScreenEffect { get; private set; }
    public GrowthCutsceneView CutsceneView { get; private set; }

    public Animator BackgroundAnimator { get; private set; }

    /// <summary>
    /// Until Initialize assigns BackgroundAnimator, setting this changes nothing, not even the
    /// stored flag.
    /// </summary>
    public bool IsBackgroundFlow
    {
        get { return _isBackgroundFlow; }
        set
        {
            if (BackgroundAnimator != null)
            {
                _isBackgroundFlow = value;
                // Turning flow off by hand also stops any running FlowBackground timer.
                if (!value)
                {
                    if (backgroundFlowCoroutine != null)
                        StopCoroutine(backgroundFlowCoroutine);
                }
                // Speed 0 freezes the background animation where it is; it does not reset it.
                BackgroundAnimator.speed = _isBackgroundFlow ? 1 : 0;
            }
        }
    }
    public Animator TimeSlipAnimator { get; set; }

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Passes every sprite held in GrowthIconContainer to Resources.UnloadAsset when the view is
    /// destroyed.
    /// </summary>
    void OnDestroy()
    {
        foreach (var iconSprite in GrowthIconContainer)
        {
            Resources.UnloadAsset(iconSprite.Value);
        }
    }

    /// <summary>
    /// Pool key for the grenade effect. Initialize makes a pool of one for it under
    /// EffectContainerTransform.
    /// </summary>
    public const string GrenadeEffectPath = "Effects/Common/Grenade";

    /// <summary>
    /// Must run before the tick, pet and monster methods, which read the containers, views and
    /// animators it assigns. Every lookup uses a fixed child path, so if a child is renamed in the
    /// scene, Find returns null and the GetComponent call on it throws.
    /// </summary>
    public void Initialize()
    {
        // Day or night is picked here, and the UpdateDayNight call further down applies it to the
        // background and pets.
        PickDayNight();

        MonsterViewContainer = new Dictionary<ulong, MainGameMonsterView>();
        MonsterList = new List<MainGameMonsterView>();
        UnCommonMonsterViewContainer = new Dictionary<ulong, MainGameMonsterView>();
        UnCommonMonsterList = new List<MainGameMonsterView>();
        WarpStageMonsterViewContainer = new Dictionary<ulong, MainGameMonsterView>();
        WarpStageMonsterList = new List<MainGameMonsterView>();
        EphemeralMonsterViewContainer = new Dictionary<ulong, MainGameEphemeralMonsterView>();
        EphemeralMonsterList = new List<MainGameEphemeralMonsterView>();
        UICamera = transform.Find("UI Camera").GetComponent<Camera>();
        UICanvas = transform.Find("UI Canvas").GetComponent<Canvas>();
        UICanvasRectTransform = UICanvas.GetComponent<RectTransform>();
        UIMissionNotifyView = transform.Find("UI Canvas/UIMissionNotify").GetComponent<UIMainGameMissionNotifyView>();
        UserView = transform.Find("Player").GetComponent<MainGamePlayerView>();
        RescueTimeView = transform.Find("UI Canvas/UIRightTopGroup/UIRescueTimer").GetComponent<UITextMeshKeyValuePairView>();
        MonsterKillView = transform.Find("UI Canvas/UIMonsterKillCount").GetComponent<UITextMeshKeyValuePairView>();
        TimeSlipAnimator = transform.Find("UI Camera").GetComponent<Animator>();

        // Assigned before the event room content is added and before IsBackgroundFlow is set,
        // because the setter ignores writes while this is null.
        BackgroundAnimator = transform.Find("Canvas/MainMap").GetComponent<Animator>();

        // Any event code other than normal places the preloaded EventRoomContent prefab under the
        // map's EventRoom child.
        if (GameData.EventCode != "normal")
        {
            var eventTransform = BackgroundAnimator.transform.Find("EventRoom");
            var content = CRAssetBundleManager.LoadAssetPreloaded<GameObject>("prefabs", "EventRoomContent");
            Instantiate(content, eventTransform);
        }
        IsBackgroundFlow = false;
        MonsterGroupTransform = new GameObject("Monsters").transform;
        UIMoneyText = transform.Find("UI Canvas/UIRightTopGroup/UIMoney").GetComponent<UITextMeshKeyValuePairView>();
        UIPetCoinView = transform.Find("UI Canvas/UIRightTopGroup/UIPetCoin").GetComponent<UITextMeshKeyValuePairView>();
        UIPetCoinView.gameObject.SetActive(false);

        _crosshairScale = Crosshair.transform.localScale;

        InitializeFireEffect();

        TutorialView = gameObject.AddComponent<TutorialView>();

        GrowthIconContainer = new Dictionary<ulong, Sprite>();
        RequireIconContainer = new Dictionary<UIMainGamePanelElement.RequireType, Sprite>();
        // Loads one icon per RequireType value. The path is the member name in lower case, so a
        // member named Foo loads UI/Icon/icon_foo.
        UIMainGamePanelElement.RequireType[] requireIcons = Enum.GetValues(typeof(UIMainGamePanelElement.RequireType)) as UIMainGamePanelElement.RequireType[];
        foreach (var require in requireIcons)
        {
            RequireIconContainer.Add(require,
                CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/Icon/icon_" + require.ToString().ToLower()));
        }

        // The length equals the number of PetType values. The array has to exist before AwakePets
        // fills it and before UpdateDayNight loops over it.
        PetActor = new MainGamePetView[Enum.GetValues(typeof(Pet.PetType)).Length];
        AwakePets();

        CurrentWeaponPanelElement = transform.Find("UI Canvas/UIRightTopGroup/CurrentWeaponElement").GetComponent<UIMainGamePanelElement>();
        ConsumeEffect = transform.Find("ConsumeEffect").GetComponent<ConsumeParticleEffect>();
        LevelupEffectView = UICanvas.transform.Find("LevelupEffect").GetComponent<UILevelupEffectView>();
        LevelupEffectView.gameObject.SetActive(false);
        BossWarningSign = UICanvas.transform.Find("WarningSign").GetComponent<UIBossWarningView>();
        BossWarningSign.gameObject.SetActive(false);

        _effectResourceContainer = new Dictionary<string, GameObject>();

        // Both side panels start out expanded.
        IsCharacterPanelExpanded = IsGrowthPanelExpanded = true;
        UpdateDayNight();
        // While tutorial step 1 is not cleared, the main-game tutorial starts and the player gets
        // 300 money, on every Initialize that finds it uncleared.
        if (!User.Instance.IsTutorialClear[1])
        {
            TutorialView.TutorialStart(TutorialView.TutorialEvent.Type.MainGame);
            app.model.Money += 300;
        }

        // MainGameModel.FirstEnter is static, so the welcome message and the five-minute follow-up
        // in FirstEnter appear only for the first Initialize in the process.
        if (!MainGameModel.FirstEnter)
        {
            OMTUtility.ShowSystemMessage(GameData.Instance.Strings[101060002]);
            StartCoroutine(FirstEnter());
            MainGameModel.FirstEnter = true;
        }

        BackgroundTransform = transform.Find("Canvas/MainMap") as RectTransform;
        TouchSign = UICanvasRectTransform.Find("TouchAttack/TouchSign");
        TouchAttackToEphemeralMonsterUI = UICanvasRectTransform.Find("TouchAttackToEphemeralMonster");
        GrenadeButton = UICanvasRectTransform.Find("UIGranadeButton").GetComponent<UIGrenadeButtonView>();
        UncommonEnemyHealthGroup = UICanvas.transform.Find("UIUncommonEnemyHealth");
        UncommonEnemyHealth = UncommonEnemyHealthGroup.GetComponentInChildren<UIElementGauge>();
        UncommonEnemyNameText = UncommonEnemyHealthGroup.GetComponentInChildren<TextMeshProUGUI>();
        UncommonEnemyHealthGroup.gameObject.SetActive(false);
        app.view.GrowthPanel.Initialize();
        CRObjectPoolManager.CreateObjectPool(1, GrenadeEffectPath, EffectContainerTransform);
        CreateFloatTextPool();
        CreateCommonEffectPool();
        TouchFeverEffect = UICanvasRectTransform.Find("TouchFeverEffect").GetComponent<Animator>();
        FeverGauge = UICanvasRectTransform.Find("UIFeverGauge/Gauge").GetComponent<Image>();
        FeverButtonDisabledCover = UICanvasRectTransform.Find("UIFeverButton/DisabledCover");
        BulletEffect = transform.Find("BulletEffect").GetComponent<TouchBulletEffect>();

        UIWarpButtonView = transform.Find("UI Canvas/UIRightTopGroup/UIWarpButton").GetComponent<UIMainGameWarpButtonView>();
        EventButtonView = transform.Find("UI Canvas/UIRightTopGroup/UIEventButton").GetComponent<UIMainGameEventButtonView>();
        GoldEventPanelView = transform.Find("UI Canvas/RescueEventPanel").GetComponent<MainGameGoldEventPanelView>();

        ScreenEffect = UICanvas.transform.Find("ScreenEffect").GetComponent<Image>();
        // If this sprite is null, ActivateScreenEffect does nothing.
        _screenEffectSprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/MainGame", "ScreenEffect");
        CutsceneView = transform.Find("Front Canvas/ScenarioCutscene").GetComponent<GrowthCutsceneView>();
    }

    /// <summary>
    /// Runs its body at most once per second of scaled game time, however many fixed steps fall
    /// inside that second.
    /// </summary>
    private void FixedUpdate()
    {
        if (_fLastSecond <= Time.time)
        {
            // RescueTime only decreases while it is positive, so it stops at 0.
            if (app.model.RescueTime > 0)
                --app.model.RescueTime;
            app.view.RescueTimeView.UpdateByCallback();

            _fLastSecond = Time.time + 1;

            if (!User.Instance.IsTutorialClear[2] && MainGameModel.CanTimeslip && !TutorialView.IsDoingTutorial)
                TutorialView.TutorialStart(TutorialView.TutorialEvent.Type.TimeSlip);

            // While RescueTime is 0, this branch is reached on every tick. The only thing holding
            // it back is IsTimeslipTweening, which StartTimeSlipAnimation sets and
            // OnTimeSlipAnimationEnd clears.
            if (app.model.RescueTime <= 0 && !app.model.IsTimeslipTweening)
            {
                // On a warp stage without a successful warp, running out of time fails the stage
                // instead of starting a time slip.
                if (app.model.IsWarpStage && !UIWarpButtonView.IsSuccess)
                    UIWarpButtonView.FailWarpStage();
                else
                    app.controller.StartTimeslipForced();
            }
        }
    }

    /// <summary>
    /// Binds each PetType index to the view under PetSlot named after that type, then builds the
    /// matching HP bars above the pets.
    /// </summary>
    public void AwakePets()
    {
        for (int i = 0; i < PetActor.Length; i++)
        {
            PetActor[i] = transform.Find("PetSlot/" + ((Pet.PetType)i).ToString()).GetComponent<MainGamePetView>();
            if (GameData.Instance.GetEquippedPet((Pet.PetType)i) != null)
            {
                Pet pet = GameData.Instance.GetEquippedPet((Pet.PetType)i);
                PetActor[i].SetPet(pet);
                // Only the first two pet types get a half-transparent black drop shadow.
                if (i < 2)
                {
                    OMTUtility.AttachShadow(PetActor[i].transform, Color.black * 0.5f, new Vector3(90, 0, -30));
                }
            }
        }
        // This array is sized by Pet.TypeLength but filled by PetActor's index below, so
        // Pet.TypeLength must be at least the number of PetType values.
        PetHpUIs = new Image[Pet.TypeLength];
        PetHpUIBackgrounds = new Image[PetHpUIs.Length];

        for (int i = 0; i < PetActor.Length; ++i)
        {
            PetHpUIs[i] = transform.Find("UI Canvas/UIPetHealthPanel/" + ((Pet.PetType)i) + "/Image").GetComponent<Image>();
            PetHpUIBackgrounds[i] = transform.Find("UI Canvas/UIPetHealthPanel/" + ((Pet.PetType)i) + "/Background").GetComponent<Image>();

            // A slot without pet data hides its bar. Otherwise the bar's parent moves to the
            // canvas position of the pet's UIPoint child.
            if (PetActor[i].Data == null)
                SetVisiblePetHP(i, false);
            else
            {
                SetVisiblePetHP(i, true);
                (PetHpUIs[i].transform.parent as RectTransform).anchoredPosition = OMTUtility.WorldToUIPosition(PetActor[i].transform.Find("UIPoint").position, UICanvasRectTransform);
            }
        }
        UpdatePetHpUI();
    }

    /// <summary>
    /// Shows or hides the whole bar group by toggling the image's parent. An index at or past the
    /// end of the array is ignored.
    /// </summary>
    public void SetVisiblePetHP(int index, bool isVisible)
    {
        if (index >= PetHpUIs.Length)
            return;

        PetHpUIs[index].transform.parent.gameObject.SetActive(isVisible);
    }

    /// <summary>
    /// Refreshes the fill of each pet HP bar, skipping slots that have no pet data.
    /// </summary>
    public void UpdatePetHpUI()
    {
        for (int i = 0; i < PetActor.Length; ++i)
        {
            if (PetActor[i].Data == null)
                continue;

            float hpRate = (float)(PetActor[i].Data.currentHp / PetActor[i].Data.MaxHp);
            // Below 5% the bar and its background are disabled instead of being drawn nearly
            // empty. A rate of 0.04 hides both; 0.5 shows a half-filled bar. The enabled checks
            // avoid writing state that has not changed.
            if (hpRate >= 0.05f)
            {
                if (!PetHpUIs[i].enabled)
                    PetHpUIs[i].enabled = true;
                if (!PetHpUIBackgrounds[i].enabled)
                    PetHpUIBackgrounds[i].enabled = true;
                PetHpUIs[i].fillAmount = hpRate;
            }
            else
            {
                if (PetHpUIs[i].enabled)
                    PetHpUIs[i].enabled = false;
                if (PetHpUIBackgrounds[i].enabled)
                    PetHpUIBackgrounds[i].enabled = false;
            }
        }
    }

    /// <summary>
    /// Applies the base class's IsDay to the background animator, and tints every pet slot mid-gray
    /// at night, empty slots included.
    /// </summary>
    public override void UpdateDayNight()
    {
        base.UpdateDayNight();

        BackgroundAnimator.SetBool("IsDay", IsDay);
        foreach (var pet in PetActor)
        {
            pet.SpriteRenderer.color = IsDay ? Color.white : new Color(0.62f, 0.62f, 0.62f);
        }
    }

    /// <summary>
    /// Passes quest progress and remaining time to the growth panel element whose ElementId equals
    /// questId; if none matches, nothing happens.
    /// </summary>
    public void SetQuestProgress(ulong questId, float progress, float remainTime)
    {
        var overlapPanel = GrowthPanel.ElementList.Find(a => a.ElementId == questId);
        if(overlapPanel ==null)
			return;
		overlapPanel.SetQuestProgress(progress);
		overlapPanel.SetQuestRemainTime(remainTime);
	}
    /// <summary>
    /// Exp shown in the alert at the end of a time slip. It is held from StartTimeSlipAnimation
    /// until OnTimeSlipAnimationEnd shows it and resets it to 0.
    /// </summary>
    double _dEarnedTimeslipExp = 0;
    /// <summary>
    /// Marks the time slip as tweening, which stops FixedUpdate from forcing another one. It then
    /// fires the TimeSlip trigger on the UI camera's animator and schedules each named handler.
    /// </summary>
    public void StartTimeSlipAnimation(double exp, params InvokeSchedule[] invokeSchedules)
    {
        app.model.IsTimeslipTweening = true;
        _dEarnedTimeslipExp = exp;
        TimeSlipAnimator.SetTrigger("TimeSlip");
        foreach(var invoke in invokeSchedules)
            this.InvokeFromSchedule(invoke);
    }

    public void StartTimeSlipAnimation()
    {
        // The handlers fire by name on a schedule: the time-slip itself at 8 and the end handler
        // at 11, so the reset happens while the animation is still playing. Leaving an event
        // stage earns its exp.
        StartTimeSlipAnimation(app.model.IsEventStage ? MainGameModel.EventTimeslipExp : MainGameModel.TimeslipExp, 
            new InvokeSchedule("OnTimeSlipAnimationEnd", 11, 0),
            new InvokeSchedule("OnTimeslip", 8, 0));
    }

    /// <summary>
    /// Uses the same schedule as the normal time slip, but awards SuccessWarpStageExp and calls
    /// OnWarpTimeslip instead of OnTimeslip.
    /// </summary>
    public void StartWarpStageSuccessTimeslipAnimation()
    {
        StartTimeSlipAnimation(MainGameModel.SuccessWarpStageExp,
            new InvokeSchedule("OnTimeSlipAnimationEnd", 11, 0),
            new InvokeSchedule("OnWarpTimeslip", 8, 0));
    }

    /// <summary>
    /// Destroys the game objects held as values in the four dictionaries and the boss, then empties
    /// every registry. The lists are only cleared, not walked, so a view held only in a list keeps
    /// its game object.
    /// </summary>
    public void ClearSpawnedMonster()
    {
        foreach (var monsterView in MonsterViewContainer)
        {
            Destroy(monsterView.Value.gameObject);
        }
        foreach (var monsterView in UnCommonMonsterViewContainer)
        {
            Destroy(monsterView.Value.gameObject);
        }
        foreach (var monsterView in WarpStageMonsterViewContainer)
        {
            Destroy(monsterView.Value.gameObject);
        }
        foreach (var ephemeral in EphemeralMonsterViewContainer)
        {
            Destroy(ephemeral.Value.gameObject);
        }

        // BossActor is set to null after it is destroyed, so later checks see no boss.
        if (BossActor != null)
        {
            Destroy(BossActor.gameObject);
        }
        MonsterList.Clear();
        MonsterViewContainer.Clear();
        UnCommonMonsterList.Clear();
        UnCommonMonsterViewContainer.Clear();
        WarpStageMonsterList.Clear();
        WarpStageMonsterViewContainer.Clear();
        EphemeralMonsterList.Clear();
        EphemeralMonsterViewContainer.Clear();
        BossActor = null;
    }

    /// <summary>
    /// Private, but the schedule in StartWarpStageSuccessTimeslipAnimation refers to it by this
    /// exact name, so renaming it means changing that string too.
    /// </summary>
    void OnWarpTimeslip()
    {
        app.controller.OnWarpTimeslip();
    }

    /// <summary>
    /// Reached by name from the schedule in StartTimeSlipAnimation, so the name and that string
    /// must match.
    /// </summary>
    public void OnTimeslip()
    {
        app.controller.OnTimeslip();
    }

    /// <summary>
    /// Ends a time slip. Clearing IsTimeslipTweening lets FixedUpdate react to RescueTime again.
    /// The alert shows the earned exp in suffix notation with two decimals, and then the stored
    /// value is zeroed.
    /// </summary>
    public void OnTimeSlipAnimationEnd()
    {
        app.model.IsTimeslipTweening = false;
        OMTUtility.ShowAlertWindow(OMTUtility.GetGameString(GameString.RescueSuccess), OMTUtility.GetGameString(GameString.TimeSlipMessage) +
            OMTUtility.GetGameStringFormat(GameString.ParameterizeColorNumber, 
                OMTUtility.GetColorHexCode(OMTUtility.UISceneColor),
                DoubleToString.ToSuffixString(_dEarnedTimeslipExp, 2)));
        _dEarnedTimeslipExp = 0;

        // The rescue event counters go back to zero before the controller reinitializes and clears
        // the quests.
        app.model.RescueEventCount = 0;
        app.view.GoldEventPanelView.LastExecutedMonsterKillCount = 0;

        UserView.ResetAnimation();

        app.controller.InvokeInitialize();
        app.controller.ClearAllQuests();

        UIMissionNotifyView.StartNotify();

        // FirstTimeSlip is static, so the first-slip message appears once per process.
        if (!MainGameModel.FirstTimeSlip)
        {
            OMTUtility.ShowSystemMessage(GameData.Instance.Strings[101060004]);
            MainGameModel.FirstTimeSlip = true;
        }
        // The kill requirement and button states are refreshed last, after the model has been
        // reset.
        app.model.SetRequireMonsterKillCount();
        app.view.UIWarpButtonView.UpdateButtonState();
        app.view.EventButtonView.UpdateButtonState();
        app.view.GrowthPanel.UpdateTimeSlipSlot();
    }

    /// <summary>
    /// Starts the background scrolling. A positive time restarts the stop timer, so the latest call
    /// decides when flow stops; zero or less leaves it flowing until IsBackgroundFlow is set to
    /// false.
    /// </summary>
    public void FlowBackground(float time)
    {
        IsBackgroundFlow = true;
        if (time > 0)
        {
            if (backgroundFlowCoroutine != null)
                StopCoroutine(backgroundFlowCoroutine);
            backgroundFlowCoroutine = StartCoroutine(FlowCoroutine(time));
        }
    }

    /// <summary>
    /// Waits the given number of scaled seconds, then pauses the background through the property.
    /// </summary>
    IEnumerator FlowCoroutine(float time)
    {
        IsBackgroundFlow = true;
        if (time > 0)
        {
            yield return new WaitForSeconds(time);
            IsBackgroundFlow = false;
        }
        yield return null;
    }

    /// <summary>
    /// Picks the monster in MonsterViewContainer nearest the player, measured along z only; x and y
    /// are ignored. A distance equal to range still counts, and the result is null when nothing is
    /// in range. Example: player at z 0, monsters at z 3 and -2, range 2.5: the one at 3 is skipped
    /// and the one at -2 is returned, at distance 2.
    /// </summary>
    public MainGameMonsterView FindClosestMonster(float range)
    {
        float minDistance = float.MaxValue;
        MainGameMonsterView closestMonster = null;
        foreach (var monster in app.view.MonsterViewContainer)
        {
            if (monster.Value == null)
                continue;

            float distance;
            distance = Mathf.Abs(app.view.UserView.transform.position.z - monster.Value.transform.position.z);
            if (distance > range) continue;
            if (minDistance > distance)
            { 
                closestMonster = monster.Value;
                minDistance = distance;
            }
        }

        return closestMonster;
    }

    /// <summary>
    /// Sorts the shared MonsterList in place by ascending z, not by distance. It then copies
    /// entries from the front while each is strictly nearer than range, stopping at the first one
    /// that is not, and unused slots stay null. Example: player at z 0, monsters at z 1, 4 and 9,
    /// range 5, count 3: the result holds the monsters at 1 and 4, then null.
    /// </summary>
    public MainGameMonsterView[] FindClosestMonsters(float range, int count)
    {
        MonsterList.Sort((a, b) =>
        {
            if (a.transform.position.z > b.transform.position.z)
                return 1;
            else if (a.transform.position.z < b.transform.position.z)
                return -1;
            return 0;
        });
        MainGameMonsterView[] result = new MainGameMonsterView[count];
        for (int i = 0; i < Mathf.Min(result.Length, MonsterList.Count); i++)
        {
            float distance;
            distance = Mathf.Abs(app.view.UserView.transform.position.z - MonsterList[i].transform.position.z);
            if (distance < range)
                result[i] = MonsterList[i];
            else
                break;
        }

        return result;
    }

    /// <summary>
    /// Tweens the crosshair to the screen position of a world target and starts the player attack
    /// when it arrives. IsCrossHairMoving stays true for the whole tween.
    /// </summary>
    public void MoveCrossHair(Vector3 targetPosition)
    {
        app.model.IsCrossHairMoving = true;
        var camera = Camera.main;

        // Keeps the target's viewport position but replaces its depth with the crosshair's
        // starting z relative to the camera, so the crosshair stays in its own plane.
        targetPosition = camera.WorldToViewportPoint(targetPosition);
        var origin = Crosshair.StartingPosition;
        targetPosition.z = origin.z - camera.gameObject.transform.position.z;
        targetPosition = camera.ViewportToWorldPoint(targetPosition);

        // Higher attack speed shortens the move: AttackSpeed 2 gives 0.5 seconds, and 0.5 gives 2
        // seconds.
        float duration = 1.0f / app.model.AttackSpeed;
        var tweener = Crosshair.gameObject.transform.DOMove(targetPosition, duration).SetEase(Ease.OutCirc);
        tweener.OnComplete(() => InvokePlayerAttack());
    }

    public void InvokePlayerAttack()
    {
        app.model.IsCrossHairMoving = false;
        app.controller.OnPlayerAttack();
    }

    public static Color BulletColorNormal = new Color(1, 0.75f, 0);
    public static Color BulletColorFever = new Color(0, 0.75f, 1);
    /// <summary>
    /// Restarts the tweens with id crosshair.shot and spawns the class's fire effect at the
    /// crosshair. The force-metal effect is added only when its path is set and the user has it
    /// switched on.
    /// </summary>
    public void PlayCrossHairShot()
    {
        DOTween.Restart("crosshair.shot", true);
        Vector3 effectPosition = Crosshair.transform.position;
        CreatePoolableEffect(_fireEffectPath, effectPosition, 2);
        if (!String.IsNullOrEmpty(ForceMetalEffectPath) && app.model.User.IsUseForceMetal)
        {
            CreatePoolableEffect(ForceMetalEffectPath, effectPosition, 1);
            app.view.ForceMetalPanel.PlayHitEffect();
        }
    }

    /// <summary>
    /// Chooses the gun-fire effect from the player's class. Marco and any unlisted class use
    /// GunFire_01 and Kevine uses GunFire_00. William uses GunFire_02 plus a three-digit id taken
    /// from the equipped weapon type, so id 7 gives Effects/Common/GunFire_02_007.
    /// </summary>
    public void InitializeFireEffect()
    {
        User.ClassType type = (User.ClassType)User.Instance.BodyId;
        string effectPath;
        switch (type)
        {
            case User.ClassType.Marco:
            default:
                effectPath = String.Format("Effects/Common/GunFire_{0}", 1.ToString("00"));
                break;
            case User.ClassType.Kevine:
                effectPath = String.Format("Effects/Common/GunFire_{0}", 0.ToString("00"));
                break;
            case User.ClassType.William:
                int effectId;
                float damage;
                int weaponType = (int)app.model.EquippedWeapon.Type;
                app.model.GameData.GetWilliamEffectAttribute(weaponType, out effectId, out damage);
                effectPath = String.Format("Effects/Common/GunFire_02_{0}", effectId.ToString("000"));
                break;
        }
        // A pool of two is created only when the path changes, so calling this again with the same
        // class adds nothing.
        if (effectPath != _fireEffectPath)
        {
            _fireEffectPath = effectPath;
            CRObjectPoolManager.CreateObjectPool(2, _fireEffectPath, EffectContainerTransform);
        }
    }

    /// <summary>
    /// Shows the overlay sprite and shakes the camera and the background together. It does nothing
    /// if the sprite failed to load, and it leaves the overlay switched on.
    /// </summary>
    public void ActivateScreenEffect()
    {
        if (_screenEffectSprite != null)
        {
            ScreenEffect.sprite = _screenEffectSprite;
            ScreenEffect.gameObject.SetActive(true);
            ShakeCamera(CameraShakeStrength.Normal, 0.1f);
            BackgroundTransform.DOShakePosition(0.5f, 150);
        }
    }

    /// <summary>
    /// Shows the follow-up message after 300 seconds of scaled time; Initialize starts it once.
    /// </summary>
    IEnumerator FirstEnter()
    {
        yield return new WaitForSeconds(300f);
        OMTUtility.ShowSystemMessage(GameData.Instance.Strings[101060003]);
    }

    /// <summary>
    /// Returns the prefab at path from the cache, loading and storing it on first use. A failed
    /// load logs the path and returns null without caching anything, so a later call tries again.
    /// </summary>
    public GameObject LoadResourceObject(string path)
    {
        if (!_effectResourceContainer.ContainsKey(path))
        {
            var go = CRAssetBundleManager.LoadAssetPreloaded<GameObject>(path);
            if (go == null)
            {
                print(path + " is null");
                return null;
            }
            _effectResourceContainer.Add(path, go);
        }
        return _effectResourceContainer[path];
    }

    /// <summary>
    /// Assigned in Initialize and refreshed at the end of each time slip.
    /// </summary>
    public UIMainGameEventButtonView EventButtonView { get; set; }
}
