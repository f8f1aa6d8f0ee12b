/*
 * Holds the main game mode's tuning values and per-run state. Static counters track kills and
 * timeslip rewards, per-scene settings come from a JSON asset loaded in Awake, and derived values
 * such as the equipped weapon, kill requirement and reward factors are computed from them. Awake
 * has to run and load the settings before Initialize, SetRequireMonsterKillCount and the pool
 * methods run, because they read MonsterPresets and MonsterKillMissionIds. CurrentStage decides
 * several things: which spawn settings apply, whether LevelInGame is clamped, and how many kills
 * are required. Quest start times are kept in a dictionary with a parallel key list in
 * first-registration order.
 */
#pragma warning disable 0108
#pragma warning disable 0414
#pragma warning disable 0219

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using thelab.mvc;
using LorsaRio.Utility;

public class MainGameModel : GameModel<MainGameApplication>
{
	/// <summary>
	/// The constants below are fixed values used as-is. Only RequireEliteKillEventStage is consumed
	/// here, as the event stage's uncommon spawn condition set in Awake.
	/// </summary>
	public const float AdjustedUserZ = 3f;
	public const int RequireEliteKillEventStage = 10;
	public const float EliteCostumeCoinRate = 25f;
	public const float NamedCostumeCoinRate = 50f;
	public const float BossCostumeCoinRate = 10f;

	public const float EventElitePetCoinRate = 5f;
	public const float EventNamedPetCoinRate = 20f;
	public const float EventBossPetCoinRate = 101f;

	public static bool FirstEnter = false;
	public static bool FirstTimeSlip = false;
	public static int[] AcquiredCoins = new int[4];

	public static int ConsumedForceMetal = 0;

	public static int MaxRescueEventSuccess = 10;

	public static double MonsterKillCount = 0;

	public static double WeaponUpgradeCount = 0;
	public static double QuestUpgradeCount = 0;
	public static double QuestCompleteCount = 0;
	public static ulong EquippedForceMetalId = 0;
	public static double TotalEarnedMoney = 0;
	public static int AcquiredPetCoin = 0;

	/// <summary>
	/// Timeslip becomes available once 300 monsters have been killed this run.
	/// </summary>
	public static bool CanTimeslip { get { return MonsterKillCount >= 300; } }

	public static double TimeslipExp
	{
		get
		{
			// Evaluates left to right as (kills/30)^2 * chapter * 1.5. For example, 600 kills in
			// chapter 2 gives 20*20*2*1.5 = 1200, and a TimeslipExpGain stat of 0.1 then yields
			// 1320.
			var baseExp = MonsterKillCount / 30 * MonsterKillCount / 30 * User.Instance.Chapter * 1.5;
			return baseExp + baseExp * GameData.Instance.GetStatValue(User.StatType.TimeslipExpGain);
		}
	}

	/// <summary>
	/// The event stage pays 30 times the normal timeslip exp, and a successful warp stage pays 10
	/// times.
	/// </summary>
	public static double EventTimeslipExp { get { return TimeslipExp * 30; } }

	public static double SuccessWarpStageExp { get { return TimeslipExp * 10; } }

	/// <summary>
	/// Shares the stack owned by GameData.Instance; Awake clears it so exit actions from an earlier
	/// scene do not carry over.
	/// </summary>
	public Stack<UnityAction> ExitFunctionStack;
	public AudioSource FeverAudio;

	MonsterModel _monsterModel;

	/// <summary>
	/// Adds a MonsterModel component on first access if none is cached. Awake also creates one, so
	/// normally the cached instance is returned.
	/// </summary>
	public MonsterModel MonsterModel
	{
		get
		{
			if (_monsterModel == null)
			{
				_monsterModel = this.gameObject.AddComponent<MonsterModel>();
			}
			return _monsterModel;
		}
	}

	/// <summary>
	/// Uses the field directly, so it relies on Awake having already assigned the MonsterModel.
	/// </summary>
	public void ClearSpawnedMonster()
	{
		_monsterModel.ClearMonsters();
	}




	int _iMonsterGroupCount = 1;
	public int monsterKillCountFever = 0;

	public int MonsterGroupCount
	{
		get
		{
			return _iMonsterGroupCount;
		}
		set
		{
			_iMonsterGroupCount = value;
		}
	}

	/// <summary>
	/// Assigning this field directly skips the controller notification; CurrentFeverState is the
	/// setter that reports changes.
	/// </summary>
	public FeverState _feverState = FeverState.NotReady;

	/// <summary>
	/// 피버타임의 시간
	/// </summary>
	public float FeverTime { get; private set; }
	/// <summary>
	/// 피버를 발동하기 위해 필요한 몬스터 킬 수
	/// </summary>
	public int RequireKillCountFever { get; private set; }
	public float ShadowYAngle { get; private set; }

	public double GoldMonsterBaseReward { get; private set; }
	public double GoldEventBaseReward { get; private set; }

	public float DefaultUserDistanceDamage { get; private set; }
	public UserDistanceDamage[] UserDistanceDamages { get; private set; }

	public float DefaultGroupSpawnTime { get; private set; }
	public float MonsterIncreasePerStep { get; private set; }
	public float MonsterIncreasePerGroup { get; private set; }
	public ulong[] MonsterKillMissionIds { get; private set; }

	public Dictionary<int, WarpStageSetting> WarpStageSettings { get; private set; }
	public Dictionary<int, ulong> WarpStageTitles { get; private set; }


	/// <summary>
	/// Attack values are read through EquippedWeapon, which is refreshed whenever EquippedWeaponId
	/// is assigned.
	/// </summary>
	public double MainGameAttackPower { get { return EquippedWeapon.AttackPower; } }

	/// <summary>
	/// 무기 발당 시간. (낮을수록 빠름)
	/// </summary>
	public float AttackSpeed { get { return EquippedWeapon.AttackSpeed; } }
	/// <summary>
	/// 넉백시킬 힘
	/// </summary>
	public float KnockbackPower { get { return EquippedWeapon.KnockbackPower; } }

	/// <summary>
	/// 게임에서 계산하기 위한 유저 체력 값
	/// </summary>
	public double UserHealth { get; set; }

	/// <summary>
	/// 단계와 x성 소대의 곱. 미션 보상 값에 적용
	/// </summary>
	public double MonsterRewardFactor
	{
		get
		{
			// Chapter times group count, plus the LobbyMonsterKillReward stat as a fraction. For
			// example, chapter 3 with 2 groups gives 6, and a stat of 0.5 raises it to 9.
			var defaultModeReward = (app.model.User.Chapter * MonsterGroupCount);
			return defaultModeReward + (defaultModeReward * GameData.Instance.GetStatValue(User.StatType.LobbyMonsterKillReward));	// 스탯 보상 반영
		}
	}

	/// <summary>
	/// 위치 조정을 위해 스폰한 몬스터 수 + 스테이지에 스폰된 몬스터 마리수.
	/// </summary>
	public double SpawnedCount { get; set; }
	int _iStepCount = 0;
	/// <summary>
	/// Spanwed 하고 몇번째 스텝인지
	/// </summary>
	public int StepCount
	{
		get
		{
			return _iStepCount;
		}
		set
		{
			_iStepCount = value;
		}
	}
	float _fLastSpawnedTime;
	public float LastSpawnedTime
	{
		get
		{
			return _fLastSpawnedTime;
		}
		set
		{
			_fLastSpawnedTime = value;
		}
	}

	Vector3 _leftFront;
	public Vector3 LeftFront
	{
		get
		{
			return _leftFront;
		}
		set
		{
			_leftFront = value;
		}
	}

	Vector3 _rightBack;
	public Vector3 RightBack
	{
		get
		{
			return _rightBack;
		}
		set
		{
			_rightBack = value;
		}
	}

	Vector3 _warpStageSpawnBack;
	Vector3 _warpStageSpawnFront;

	public Vector3 WarpStageSpawnFront { get { return _warpStageSpawnFront; } }
	public Vector3 WarpStageSpawnBack { get { return _warpStageSpawnBack; } }

	// spawnSettings
	[SerializeField]
	MainGameSpawnSetting spawnSettings;
	MainGameSpawnSetting eventStageSpawnSettings;
	public MainGameWarpStageSpawnSetting warpStageSpawnSettings;

	public Dictionary<ulong, float> _questTimes;
	public List<ulong> QuestTimesKeys;

	double _dMoney = 0;
	public double Money
	{
		get
		{
			return _dMoney;
		}
		set
		{
			_dMoney = value;
		}
	}

	public double RequireMonsterKillCount { get; private set; }

	public Dictionary<MonsterInformation, ulong[]> MonsterPresets { get; private set; }
	public Dictionary<int, MonsterConstantValue> MonsterConstantTable { get; private set; }

	ClassNameInfo _classNameInfo;
	int _levelInGame;

	/// <summary>
	/// On event stages any value is stored. Otherwise the class info for the current chapter is
	/// fetched on every assignment and the level is clamped to 0..maxLevel; for example, 250
	/// becomes 200 when maxLevel is 200.
	/// </summary>
	public int LevelInGame
	{
		get { return _levelInGame; }
		set
		{
			if (IsEventStage)
			{
				_levelInGame = value;
			}
			else
			{
				_classNameInfo = app.model.GameData.GetClassNameInfo(app.model.User.Chapter);
				_levelInGame = Mathf.Clamp(value, 0, _classNameInfo.maxLevel);
			}
		}
	}

	/// <summary>
	/// Any target other than Player is used as an index into PetActor by its enum value, so pet
	/// slots must match the enum order.
	/// </summary>
	public Vector3 GetBossTargetPosition(MainGameBossView.Target target)
	{
		if (target == MainGameBossView.Target.Player)
		{
			return app.view.UserView.transform.position;
		}

		return app.view.PetActor[(int)target].transform.position;
	}

	public MainGameStage CurrentStage { get; set; }

	public MainGameStage BookedStage { get; set; }

	public bool IsMainStage { get { return CurrentStage == MainGameStage.Main; } }

	public bool IsEventStage { get { return CurrentStage == MainGameStage.Event; } }

	public bool IsWarpStage { get { return CurrentStage == MainGameStage.Warp; } }

	public FeverState CurrentFeverState
	{
		get { return _feverState; }
		set
		{
			// The controller is told only when the state actually changes, so assigning the same
			// state twice triggers no update.
			var isChanged = (_feverState != value);
			_feverState = value;

			if (isChanged)
			{
				app.controller.UpdateFeverState();
			}
		}
	}

	public bool IsAutoMode { get { return this.User.IsAutoMode; } }
	
	public bool IsTimeslipTweening { get; set; }

	public ulong RescueTime { get; set; }
	public int GrenadeCount { get; set; }
	public int GrenadeTotalCount { get; private set; }

	public bool OnGrenadeProcessing { get; set; }

	public int EliteMonsterKillCount { get; set; }

	int _rescueEventCount;
	public int RescueEventCount
	{
		get
		{
			return _rescueEventCount;
		}
		// Values at or above MaxRescueEventSuccess are capped; for example, setting 12 stores 10.
		// Lower values are stored unchanged.
		set
		{
			_rescueEventCount = value;
			if(_rescueEventCount >= MaxRescueEventSuccess)
			{
				_rescueEventCount = MaxRescueEventSuccess;
			}
		}
	}

	/// <summary>
	/// Becomes true exactly when the rescue count has reached its cap.
	/// </summary>
	public bool OnWarpStage
	{
		get
		{
			if (RescueEventCount >= MaxRescueEventSuccess)
			{
				return true;
			}

			return false;
		}
	}

	public MainGameSpawnSetting CurrentSpawnSettings { get; set; }

	ulong _equippedWeaponId;

	public ulong EquippedWeaponId
	{
		get { return _equippedWeaponId; }
		// Assigning an id immediately re-resolves EquippedWeapon through GetEquippedWeapon,
		// falling back to the body's default weapon.
		set
		{
			_equippedWeaponId = value;
			UpdateEquippedWeapon();
		}
	}

	public CommonWeapon EquippedWeapon { get; private set; }

	public MainGameMonsterView[] PlayerTargets { get; set; }
	public MainGameBossView PlayerTargetBoss { get; set; }
	public bool IsCrossHairMoving { get; set; }
	public double TotalGoldMonsterReward { get; set; }

	ComboModel _comboModel;
	public ComboModel ComboModel
	{
		get
		{
			// Resolves and caches the ComboModel through the Assert helper on each access.
			return _comboModel = this.Assert<ComboModel>(_comboModel, false);
		}
	}

	/// <summary>
	/// The order matters here. Assigning EquippedWeaponId already resolves a weapon through
	/// GameData. The event spawn settings are then derived from the serialized spawnSettings. If
	/// the scene's JSON asset is missing, every settings-derived property keeps its default value.
	/// </summary>
	void Awake()
	{
		ExitFunctionStack = GameData.Instance.ExitFunctionStack;
		ExitFunctionStack.Clear();
		EquippedForceMetalId = this.User.GetEquippedForceMetalId(this.User.BodyId);
		EquippedWeaponId = GameData.DefaultEquippedMainGameWeaponIds[User.Instance.BodyId];
		_monsterModel = this.gameObject.AddComponent<MonsterModel>();

		// Cloned so that overriding the uncommon spawn condition for event stages leaves the
		// main-stage settings untouched.
		eventStageSpawnSettings = (MainGameSpawnSetting)spawnSettings.Clone();
		eventStageSpawnSettings.uncommonSpawnCondition = RequireEliteKillEventStage;

		var jsonClientSettings = LoadSettingsJson();
		if (jsonClientSettings)
		{
			OnSettingLoad(jsonClientSettings);
		}
	}

	public void UpdateSpawnSettings()
	{
		// The warp stage positions always come from warpStageSpawnSettings, whatever the current
		// stage. Note that back maps to spawnPositionRightBack and front maps to
		// spawnPositionLeftFront.
		CurrentSpawnSettings = (!IsEventStage ? spawnSettings : eventStageSpawnSettings);
		_leftFront = CurrentSpawnSettings.spawnPositionLeftFront;
		_rightBack = CurrentSpawnSettings.spawnPositionRightBack;

		_warpStageSpawnBack = warpStageSpawnSettings.spawnPositionRightBack;
		_warpStageSpawnFront = warpStageSpawnSettings.spawnPositionLeftFront;
	}

	/// <summary>
	/// Resets health, quest timers and rewards for a run. CurrentStage should already be set,
	/// because SetRequireMonsterKillCount and UpdateSpawnSettings branch on IsEventStage.
	/// </summary>
	public void Initialize()
	{
		UserHealth = this.User.MaxHealth;
		_questTimes = new Dictionary<ulong, float>();
		QuestTimesKeys = new List<ulong>();
		SetRequireMonsterKillCount();
		// Gold rewards are scaled from the first monster in the chapter-1 common preset; this
		// throws if that preset key is absent from the settings.
		var commonMonsterIds = MonsterPresets[new MonsterInformation(MonsterInformation.MonsterType.Common, 1, false)];
		var commonMonsterId = commonMonsterIds[0];
		var commonMonster = (Monster)GameData.Instance.Monsters[commonMonsterId].Clone();
		GoldMonsterBaseReward = commonMonster.baseGoldReward * 10;
		GoldEventBaseReward = commonMonster.baseGoldReward * MainGameGoldEventPanelView.RewardFactor;

		// Starts asynchronous loads of the fever and grenade sound clips so they are ready before
		// first use.
		CRSoundManager.GetSfxClipAsync("Sounds/Sfx/MainGameMode", "Grenade_UI_Click");
		CRSoundManager.GetSfxClipAsync("Sounds/Sfx/MainGameMode", "Fever_UI_Click");
		CRSoundManager.GetSfxClipAsync("Sounds/Sfx/MainGameMode", "Fever_Loop");

		FeverAudio = app.view.TouchFeverEffect.GetComponent<AudioSource>();
		UpdateSpawnSettings();
	}

	/// <summary>
	/// Event stages require 1000 kills. On main stages, early chapters (below the mission id count)
	/// and chapters at or past the last class name use a mission's completion count, with the index
	/// clamped to 0..5. Chapters in between use 1000 + (chapter-1)*2000; for example, chapter 8
	/// with 6 mission ids and 10 class names needs 15000.
	/// </summary>
	public void SetRequireMonsterKillCount()
	{
		if (IsEventStage)
		{
			RequireMonsterKillCount = 1000;
		}
		else
		{
			if (User.Chapter < MonsterKillMissionIds.Length
					|| User.Chapter >= GameData.Instance.ClassNames.Count)
			{
				RequireMonsterKillCount = this.GameData.GetMission(MonsterKillMissionIds[Mathf.Clamp(this.User.Chapter - 1, 0, 5)]).CompletionCount;
			}
			else
			{
				RequireMonsterKillCount = 1000 + (User.Chapter - 1) * 2000d;
			}
		}
	}

	JSONObject LoadSettingsJson()
	{
		// The asset name is built from the current scene name, so each scene reads its own
		// settings file; null is returned if the asset is not found.
		var json = OMTUtility.LoadJsonAsset("jsondata", string.Format("Settings-{0}", this.gameObject.scene.name));
		if (json != null)
		{
			return json;
		}

		return null;
	}

	/// <summary>
	/// Fills every settings-derived property. The warp, title, preset and constant tables are built
	/// with Dictionary.Add, so a repeated Chapter, Stage or preset key throws. Mission and monster
	/// ids are stored as strings and parsed with ulong.Parse.
	/// </summary>
	void OnSettingLoad(JSONObject settingsJson)
	{
		FeverTime = settingsJson.GetField("FeverTime").f;
		RequireKillCountFever = (int)settingsJson.GetField("RequireKillCountFever").i;
		ShadowYAngle = settingsJson.GetField("ShadowYAngle").f;
		DefaultGroupSpawnTime = settingsJson.GetField("DefaultGroupSpawnTime").f;
		MonsterIncreasePerStep = settingsJson.GetField("MonsterIncreasePerStep").f;
		MonsterIncreasePerGroup = settingsJson.GetField("MonsterIncreasePerGroup").f;

		DefaultUserDistanceDamage = settingsJson.GetField("DefaultUserDistanceDamage").f;
		var userDistanceDamages = settingsJson.GetField("UserDistanceDamages").list;
		UserDistanceDamages = new UserDistanceDamage[userDistanceDamages.Count];
		for (int i = 0; i < userDistanceDamages.Count; ++i)
		{
			UserDistanceDamages[i] = new UserDistanceDamage(userDistanceDamages[i]);
		}

		List<JSONObject> missionIdJsonList = settingsJson.GetField("MonsterKillMissionIds").list;
		MonsterKillMissionIds = new ulong[missionIdJsonList.Count];
		for (int i = 0; i < missionIdJsonList.Count; ++i)
		{
			string str = missionIdJsonList[i].str;
			MonsterKillMissionIds[i] = ulong.Parse(str);
		}

		#region WarpStage
		List<JSONObject> warpStageSettingJsonList = settingsJson.GetField("WarpStageSetting").list;
		WarpStageSettings = new Dictionary<int, WarpStageSetting>();
		for (int i = 0; i < warpStageSettingJsonList.Count; ++i)
		{
			// Warp settings are keyed by the entry's Chapter field, while the struct itself stores
			// Stage and Relic.
			int key = ConvertUtility.ToInt(warpStageSettingJsonList[i].GetField("Chapter").ToString());
			WarpStageSetting setting = new WarpStageSetting(warpStageSettingJsonList[i]);
			WarpStageSettings.Add(key, setting);
		}

		List<JSONObject> warpStageTitleJsonList = settingsJson.GetField("WarpStageTitleIds").list;
		WarpStageTitles = new Dictionary<int, ulong>();
		for (int i = 0; i < warpStageTitleJsonList.Count; ++i)
		{
			int key = ConvertUtility.ToInt(warpStageTitleJsonList[i].GetField("Stage").ToString());
			ulong title = ConvertUtility.ToUnsignedLong(warpStageTitleJsonList[i].GetField("TitleId").str);
			WarpStageTitles.Add(key, title);
		}
		#endregion

		var preSetJson = settingsJson.GetField("MonsterPresets");
		MonsterPresets = new Dictionary<MonsterInformation, ulong[]>();
		for (int i = 0; i < preSetJson.Count; ++i)
		{
			var monsterInfo = new MonsterInformation(preSetJson[i]);
			var monstersJson = preSetJson[i].GetField("Monsters").list;
			var monstersArray = new ulong[monstersJson.Count];
			for (int j = 0; j < monstersJson.Count; ++j)
			{
				monstersArray[j] = ulong.Parse(monstersJson[j].str);
			}
			MonsterPresets.Add(monsterInfo, monstersArray);
		}

		var monsterConstantTableJson = settingsJson.GetField("MonsterConstantTable");
		MonsterConstantTable = new Dictionary<int, MonsterConstantValue>();
		for (int i = 0; i < monsterConstantTableJson.Count; ++i)
		{
			var constantValueEntity = new MonsterConstantValue(monsterConstantTableJson[i]);
			MonsterConstantTable.Add(constantValueEntity.chapter, constantValueEntity);
		}
	}

	void OnDestroy()
	{
		_questTimes.Clear();
	}

	public void UpdateEquippedWeapon()
	{
		EquippedWeapon = GetEquippedWeapon();
	}

	/// <summary>
	/// If the id does not resolve to a CommonWeapon, the default main-game weapon for the user's
	/// body is returned instead.
	/// </summary>
	public CommonWeapon GetEquippedWeapon()
	{
		var weapon = this.GameData.GetWeapon(EquippedWeaponId) as CommonWeapon;

		if (weapon == null)
			return this.GameData.GetWeapon(GameData.DefaultEquippedMainGameWeaponIds[this.User.BodyId]) as CommonWeapon;

		return weapon;
	}

	/// <summary>
	/// Recording the same quest again only refreshes its time. The key list keeps each quest once,
	/// in the order it was first recorded.
	/// </summary>
	public void RecordQuestStartTime(ulong questId)
	{
		if (_questTimes.ContainsKey(questId))
		{
			_questTimes[questId] = Time.time;
		}
		else
		{
			QuestTimesKeys.Add(questId);
			_questTimes.Add(questId, Time.time);
		}
	}

	public float GetRecordedQuestTime(ulong questId)
	{
		if (_questTimes.ContainsKey(questId))
		{
			return _questTimes[questId];
		}

		// Returns -1 as a sentinel for a quest that has no recorded start time.
		return -1f;
	}

	public void ClearQuestTimes()
	{
		QuestTimesKeys.Clear();
		_questTimes.Clear();
	}

	/// <summary>
	/// 퀘스트가 등록이 되어있는지 확인.
	/// </summary>
	/// <param name="questId"></param>
	/// <returns></returns>
	public bool IsQuestRegistered(ulong questId)
	{
		return _questTimes.ContainsKey(questId);
	}

	public void AddRescueTimeByStat()
	{
		// The stat value is treated as hours: 3600 seconds per unit, with the fraction truncated
		// by the ulong cast. For example, a stat of 0.5 adds 1800.
		RescueTime += (ulong)(3600f * GameData.Instance.GetStatValue(User.StatType.RescueTime));
	}

	public void ResetRescueTime()
	{
		app.model.RescueTime = GameData.DefaultMainGameRescueTime + (ulong)(3600f * GameData.Instance.GetStatValue(User.StatType.RescueTime));
	}

	public void CreateMonsterObjectPool()
	{
		// Event stages use preset chapter 0, and main stages clamp the chapter to 1..6. Each
		// common monster gets a pool of two instances under MonsterGroupTransform. Ids missing
		// from GameData are skipped, and a missing preset key throws KeyNotFoundException.
		int chapter = app.model.IsEventStage ? 0 : Mathf.Clamp(this.User.Chapter, 1, 6);
		var monsterInformation = new MonsterInformation(MonsterInformation.MonsterType.Common, chapter, app.model.IsEventStage);

		foreach (ulong monsterId in MonsterPresets[monsterInformation])
		{
			Monster monster = null;
			app.model.GameData.Monsters.TryGetValue(monsterId, out monster);
			if (monster == null)
			{
				continue;
			}

			// The prefab id is zero-padded to ten digits, so prefab 123 loads
			// "Monsters/0000000123".
			CRObjectPoolManager.CreateObjectPool(objectCount: 2, path: string.Format("Monsters/{0:D10}", monster.prefabId), parent: app.view.MonsterGroupTransform);
		}
	}

	public void DisposeMonsterObjectPool()
	{
		// Uses chapter minus 1 clamped to 1..6. For example, chapter 4 disposes the chapter-3
		// preset's pools, and chapters 1 and 2 both map to 1.
		int chapter = (app.model.IsEventStage) ? 0 : Mathf.Clamp(this.User.Chapter - 1, 1, 6);
		var monsterInformation = new MonsterInformation(MonsterInformation.MonsterType.Common, chapter, app.model.IsEventStage);

		foreach (ulong monsterId in MonsterPresets[monsterInformation])
		{
			Monster monster = null;
			app.model.GameData.Monsters.TryGetValue(monsterId, out monster);
			if (monster == null)
			{
				continue;
			}

			CRObjectPoolManager.DisposePool(string.Format("Monsters/{0:D10}", monster.prefabId));
		}
	}

	/// <summary>
	/// Finds the band whose range (previous MaxDistance, own MaxDistance] contains the distance and
	/// multiplies damage by that band's multiplier. This assumes bands are ordered by ascending
	/// MaxDistance. For example, with bands 5→1.2 and 10→0.8, distance 7 uses 0.8, while distance 0
	/// or 12 keeps DefaultUserDistanceDamage.
	/// </summary>
	public void ScaleUserDamageByDistance(float targetDistance, ref double damage)
	{
		float distanceDamageScale = app.model.DefaultUserDistanceDamage;
		for (int i = 0; i < UserDistanceDamages.Length; ++i)
		{
			var minDistance = i == 0 ? 0 : UserDistanceDamages[i - 1].MaxDistance;
			if (minDistance < targetDistance && targetDistance <= UserDistanceDamages[i].MaxDistance)
			{
				distanceDamageScale = UserDistanceDamages[i].DamageMultiplier;
			}
		}

		damage = damage * distanceDamageScale;
	}

	/// <summary>
	/// Returns the starting level for a chapter, which is the previous class's max level. Chapters
	/// past the class list add 210 per extra chapter. With 10 classes whose last maxLevel is 2000,
	/// chapter 11 gives 2000 and chapter 12 gives 2000 + 2*210 = 2420.
	/// </summary>
	public int CalculateInitLevel(int _chapter)
	{
		if (IsEventStage)
		{
			return 0;
		}

		if (_chapter == 1)
		{
			return 0;
		}
		else if (_chapter <= this.GameData.ClassNames.Count + 1)
		{
			return this.GameData.ClassNames[_chapter - 2].maxLevel;
		}

		var delta = _chapter - this.GameData.ClassNames.Count;
		return this.GameData.ClassNames[this.GameData.ClassNames.Count - 1].maxLevel + (delta * 210);
	}

	/// <summary>
	/// The total is 1 plus the rounded GrenadeCount stat. Any change to the total is added to the
	/// remaining count, so an upgrade from 2 to 3 with 1 grenade left leaves 2. With onInitialize
	/// set, the count is refilled to the total.
	/// </summary>
	public void UpdateGrenadeCount(bool onInitialize = false)
	{
		var before = GrenadeTotalCount;

		GrenadeTotalCount = 1 + Mathf.RoundToInt(GameData.Instance.GetStatValue(User.StatType.GrenadeCount));
		if (before != GrenadeTotalCount)
		{
			GrenadeCount += (GrenadeTotalCount - before);
		}

		if (onInitialize)
		{
			GrenadeCount = GrenadeTotalCount;
		}
	}

	/// <summary>
	/// Values are read by converting each field's JSON text with ConvertUtility.ToInt.
	/// </summary>
	public struct WarpStageSetting
	{
		public int Stage;
		public int Relic;	// n스테이지에 도달했을 때 획득 가능하게 하는 유물

		public WarpStageSetting(JSONObject json)
		{
			Stage = ConvertUtility.ToInt(json.GetField("Stage").ToString());
			Relic = ConvertUtility.ToInt(json.GetField("Relic").ToString());
		}
	}

	public enum FeverState
	{
		NotReady,
		Ready,
		Fever
	}
}
