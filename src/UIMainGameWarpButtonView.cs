/*
 * Controls the button that takes the player from the main stage into a timed warp (defense) stage
 * and back. The button shows only on the main stage from chapter 3 on; clicking pauses time behind
 * a confirmation alert, and OK starts a timeslip sequence scheduled with Invoke: Initialize at 5 s
 * picks a random stage and relic reward, OnTimeslip at 8 s resets the user and clears monsters,
 * and OnTimeSlipAnimationEnd at 11 s sets the rescue timer and starts warp spawning. During the
 * warp stage FixedUpdate spawns extra object monsters once little rescue time remains, and the
 * fail and success paths show results and set the stage back to Main.
 */
using thelab.mvc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 방어 스테이지로 전환하는 버튼 관리 클래스
/// </summary>
public class UIMainGameWarpButtonView : View<MainGameApplication>
{
    [SerializeField] private Transform _disabledCover = null;

    /// <summary>
    /// Starting rescue time given to the model at warp start; FixedUpdate's threshold is 300 × 0.2
    /// = 60.
    /// </summary>
    private ulong _rescueEventTime = 300;

    /// <summary>
    /// Static so SuccessWarpStageRelic can read it without an instance; Initialize overwrites it
    /// for each warp.
    /// </summary>
    private static int _earnedWarpStageRelic = 0;

    private static float _ephemeralMonsterSpawnIntervalTime = 15f;
    private static float _ephemeralMonsterSpawnStartTime = 0.2f;
    /// <summary>
    /// Reset only when an extra monster spawns or Initialize runs, so the first spawn can come as
    /// soon as the remaining time drops to 60 or less.
    /// </summary>
    private float _ephemeralMonsterSpawnTime = 0f;

    private double _earnedWarpStageExp = 0f;

    private TextMeshProUGUI _conditionText = null;

    /// <summary>
    /// 클리어 여부
    /// </summary>
    public bool IsSuccess { get; private set; } = false;

    /// <summary>
    /// 설정에 따른 랜덤 지정된 스테이지
    /// </summary>
    public int Stage { get; private set; } = 0;

    /// <summary>
    /// 설정에 따른 랜덤 지정된 스테이지의 보상 릴릭
    /// </summary>
    public static int SuccessWarpStageRelic => _earnedWarpStageRelic;

    /// <summary>
    /// 생성된 방어 스테이지 오브젝트의 최대 체력
    /// </summary>
    public double ObjectMaxHP { get; set; } = 0f;

    /// <summary>
    /// 레퍼런스가 없을 때, 초기값 X
    /// </summary>
    private void Reset()
    {
        // The editor calls Reset when the component is added or reset, so the cover is found by
        // name only then.
        _disabledCover = transform.Find("DisabledCover");
    }

    /// <summary>
    /// 유닛 캐스팅
    /// </summary>
    private void Awake()
    {
        _conditionText = Find<TextMeshProUGUI>("ConditionText");
    }

    private void Start()
    {
        if (User.Instance.Chapter < 3)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }

        // Sets the active state again, now also requiring the main stage.
        UpdateButtonState();
    }

    /// <summary>
    /// 방어 스테이지에서 남은 시간이 일정 이하일 때, 일정 간격마다 긴급 몬스터 소환 실행
    /// </summary>
    private void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed step; with timeScale 0 FixedUpdate
        // does not run, so the counter stops during alerts.
        _ephemeralMonsterSpawnTime += Time.deltaTime;

        if (app.model.RescueTime <= _rescueEventTime * _ephemeralMonsterSpawnStartTime
            && _ephemeralMonsterSpawnTime >= _ephemeralMonsterSpawnIntervalTime
            && app.model.IsWarpStage)
        {
            //대상체 일반 몬스터 조건 선정 X
            app.controller.OnSpawnEphemeralMonster(new MonsterInformation(MonsterInformation.MonsterType.Object, 0, false));
            _ephemeralMonsterSpawnTime = 0f;
        }
    }

    /// <summary>
    /// 초기화 작업
    /// </summary>
    private void Initialize()
    {
        IsSuccess = false;
        ObjectMaxHP = 0f;
        _ephemeralMonsterSpawnTime = 0f;

        app.view.BackgroundAnimator.SetInteger("StageCode", (int)app.model.CurrentStage);

        app.view.MonsterKillView.UpdateKey(OMTUtility.GetGameString(101000043));

        // Each key overwrites Stage and the relic and the loop stops at the first key not below
        // the chapter, so with ascending keys 3, 6, 9 and chapter 5 key 6 wins, and past the last
        // key the last one stays. Random.Range with ints excludes the upper bound, so Stage runs
        // from 1 to that entry's Stage.
        foreach (int key in app.model.WarpStageSettings.Keys)
        {
            Stage = UnityEngine.Random.Range(1, app.model.WarpStageSettings[key].Stage + 1);
            _earnedWarpStageRelic = app.model.WarpStageSettings[key].Relic;

            if (User.Instance.Chapter <= key)
            {
                break;
            }
        }

        // Every key up to Stage updates the title and the loop stops at the first larger key: with
        // keys 1, 5, 10 and Stage 7 the title of key 5 remains.
        foreach (int key in app.model.WarpStageTitles.Keys)
        {
            if (Stage < key)
            {
                break;
            }

            app.view.MonsterKillView.UpdateValue(OMTUtility.GetGameString(app.model.WarpStageTitles[key]));
        }

        app.view.CreateObjectDestroyEffectPool();
    }

    /// <summary>
    /// 버튼 상태 업데이트
    /// </summary>
    public void UpdateButtonState()
    {
            // Hidden outside the main stage and below chapter 3, where the texts are not touched.
            gameObject.SetActive(app.model.IsMainStage && User.Instance.Chapter >= 3);

            if (User.Instance.Chapter < 3)
            {
				return;
			}

			_conditionText.text =
                OMTUtility.GetGameStringFormat(100010025, app.model.RescueEventCount, MainGameModel.MaxRescueEventSuccess);

            if (app.model.OnWarpStage)
            {
                _disabledCover.gameObject.SetActive(false);
            }
            else
            {
                _disabledCover.gameObject.SetActive(true);
            }

    }

    /// <summary>
    /// 워프 버튼 클릭
    /// </summary>
    public void EnterWarpStage()
    {
        if (app.model.IsWarpStage)
        {
            return;
        }

        // Time stops while the alert is open; cancel restores timeScale 1, and OK does so in
        // StartWarpTimeslip.
        Time.timeScale = 0f;

        string alertTitle = OMTUtility.GetGameStringFormat(105000019, OMTUtility.GetGameString(100010157));
        string alertContext = OMTUtility.GetGameStringFormat(105000020, OMTUtility.GetGameString(100010157));

        UnityAction unityActionOK = new UnityAction(StartWarpTimeslip);

        UnityAction unityActionCancel = new UnityAction(() => 
        { Time.timeScale = 1f; });

        OMTUtility.ShowAlertWindow(alertTitle, alertContext, unityActionOK, unityActionCancel);
    }

    /// <summary>
    /// 실패
    /// </summary>
    public void FailWarpStage()
    {
        Time.timeScale = 0f;
        _earnedWarpStageExp = MainGameModel.TimeslipExp;

        string title = OMTUtility.GetGameStringFormat(100010158, OMTUtility.GetGameString(100010157));
        string context = OMTUtility.GetGameString(101000008) + OMTUtility.GetGameStringFormat(100010041, OMTUtility.GetColorHexCode(OMTUtility.UISceneColor, true),
            DoubleToString.ToSuffixString(_earnedWarpStageExp, 2));

        OMTUtility.ShowAlertWindow(title, context, () =>
        {
            app.controller.StartTimeslipForced();
        });

        // These run as soon as the alert is requested, not from its OK callback, which only forces
        // the timeslip.
        _earnedWarpStageExp = 0f;
        app.model.CurrentStage = MainGameStage.Main;

        app.view.MonsterKillView.ResetUpdateKey();
    }

    /// <summary>
    /// 성공
    /// </summary>
    public void SuccessWarpStage()
    {
        IsSuccess = true;
        // Invoke takes the method name as a string, so renaming SuccessWarpStageMission or the
        // methods scheduled in StartTimeSlipAnimation breaks the call without a compile error.
        Invoke("SuccessWarpStageMission", 2f);
    }

    private void SuccessWarpStageMission()
    {
        Time.timeScale = 0f;
        _earnedWarpStageExp = MainGameModel.SuccessWarpStageExp;

        string title = OMTUtility.GetGameStringFormat(100010159, OMTUtility.GetGameString(100010157));
        string context = OMTUtility.GetGameStringFormat(100010160, OMTUtility.GetColorHexCode(OMTUtility.UISceneColor, true),
            DoubleToString.ToSuffixString(_earnedWarpStageExp, 2), _earnedWarpStageRelic.ToString());

        OMTUtility.ShowAlertWindow(title, context, new UnityAction(() => 
        {
            SuccessWarpStageTimeslip();
        }));

        _earnedWarpStageExp = 0f;
        app.model.CurrentStage = MainGameStage.Main;

        app.view.MonsterKillView.ResetUpdateKey();
    }

    private void SuccessWarpStageTimeslip()
    {
        Time.timeScale = 1f;

        // Time is resumed first, then the success animation is skipped if a timeslip is still
        // running.
        if (app.model.IsTimeslipTweening)
        {
            return;
        }

        app.view.StartWarpStageSuccessTimeslipAnimation();
    }

    /// <summary>
    /// 워프 버튼 클릭
    /// </summary>
    private void StartWarpTimeslip()
    {
        Time.timeScale = 1f;

        if (app.model.IsTimeslipTweening)
        {
            return;
        }

        OMTUtility.Vibrate(500L);

        // Counters are reset and regular spawning stops before the stage switches to Warp.
        app.model.RescueEventCount = 0;
        app.view.GoldEventPanelView.LastExecutedMonsterKillCount = 0d;

        app.view.MonsterSpawner.StopToSpawnMonster();

        StartTimeSlipAnimation();
        // Runs after CurrentStage is set to Warp, so the visibility check sees the new stage.
        UpdateButtonState();
    }

    /// <summary>
    /// 위상 변이 애니메이션 실행
    /// </summary>
    private void StartTimeSlipAnimation()
    {
        // Kept for the alert shown 11 s later in OnTimeSlipAnimationEnd, which clears it after
        // use.
        _earnedWarpStageExp = MainGameModel.TimeslipExp;

        app.model.CurrentStage = MainGameStage.Warp;

        app.view.TimeSlipAnimator.SetTrigger("TimeSlip");
        // Stays true until OnTimeSlipAnimationEnd, blocking both timeslip entry points from
        // starting a second sequence.
        app.model.IsTimeslipTweening = true;

        // Delays count from this call: setup at 5 s, reset at 8 s, end at 11 s.
        Invoke("Initialize", 5f);
        Invoke("OnTimeslip", 8f);

        Invoke("OnTimeSlipAnimationEnd", 11f);
    }

    /// <summary>
    /// 위상 변이 애니메이션 완료
    /// </summary>
    private void OnTimeSlipAnimationEnd()
    {
        // Gives the rescue timer its start value of 300, against which FixedUpdate's 60 threshold
        // is measured.
        app.model.RescueTime = _rescueEventTime;

        // The game pauses behind the alert and its OK resumes it, while the lines after it already
        // set up the warp stage.
        Time.timeScale = 0f;

        string title = OMTUtility.GetGameStringFormat(105000019, OMTUtility.GetGameString(100010157));
        string context = OMTUtility.GetGameString(101000008) + OMTUtility.GetGameStringFormat(100010041, OMTUtility.GetColorHexCode(OMTUtility.UISceneColor, true), 
            DoubleToString.ToSuffixString(_earnedWarpStageExp, 2));

        OMTUtility.ShowAlertWindow(title, context, new UnityAction(() =>
        { Time.timeScale = 1f; }));

        _earnedWarpStageExp = 0f;
        app.model.IsTimeslipTweening = false;
        app.view.UserView.IsAction = true;

        app.view.UserView.ResetAnimation();

        app.view.UIMissionNotifyView.StartNotify();
        app.view.MonsterSpawner.OnWarpStageSpawn();
    }

    /// <summary>
    /// 위상 변이 실행
    /// </summary>
    private void OnTimeslip()
    {
        // Restores health to maximum and clears every spawned monster from view and model before
        // the warp stage.
        app.model.UserHealth = app.model.User.MaxHealth;

        app.view.IsBackgroundFlow = false;
        app.view.UserView.StopMoveAnimation();
        app.view.MonsterSpawner.StopAllCoroutines();

        app.model.SpawnedCount = 0f;

        app.view.ClearSpawnedMonster();
        app.model.ClearSpawnedMonster();

        app.model.User.Timeslip(false, MainGameStage.Main);

        app.view.AwakePets();
        app.view.UserView.UpdateWeaponView();
        app.view.TouchFeverEffect.SetBool("IsFever", false);
        app.view.BulletEffect.SetBulletColor(MainGameView.BulletColorNormal);

        // Fever returns to NotReady and its audio stops before the controller refreshes fever and
        // auto-mode UI.
        app.model.CurrentFeverState = MainGameModel.FeverState.NotReady;
        app.model.FeverAudio.Stop();

        app.controller.UpdateFever();

        app.controller.UpdateAutoModeButton();
    }
}
