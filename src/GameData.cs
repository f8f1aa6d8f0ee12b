/*
 * Builds a single, lazily created store of static game tables and answers id lookups against it.
 * On first access to Instance, the constructor loads every JSON table into dictionaries keyed by
 * id, with strings first so later loaders can turn name ids into text through GetString. It then
 * indexes stat ids by StatType and runs InitializeTime, which it also hooks onto
 * UpdateValueAction. Lookups return null or a default for unknown ids. The weapon and costume
 * getters fall back to per-body defaults and write those defaults back into User.Instance. Static
 * members hold PlayerPrefs key names, login mode and guest account state, and these work without
 * creating the instance.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using LorsaRio.Utility;
using LorsaRio.Utility.Extensions;
using static User;


public class GameData
{
	#region static variables & methods

	/// <summary>
	/// Backing field for Instance; it stays null until the first Instance read, which is what
	/// IsNullInstance reports.
	/// </summary>
	static GameData _instance;

	/// <summary>
	/// Maps "chapter_level" keys to id strings for chapters 1 to 4, 140 entries in all. Level
	/// numbers run on across chapters (1_1..1_10, 2_11..2_30, 3_31..3_70, 4_71..4_140) rather than
	/// restarting, so a key needs both the chapter and the global level number.
	/// </summary>
	public static Dictionary<string, string> GPGSChapterLevelIds = new Dictionary<string, string>() {
		{"1_1","GPGS_ID_1_1"},
		{"1_2","GPGS_ID_1_2"},
		{"1_3","GPGS_ID_1_3"},
		{"1_4","GPGS_ID_1_4"},
		{"1_5","GPGS_ID_1_5"},
		{"1_6","GPGS_ID_1_6"},
		{"1_7","GPGS_ID_1_7"},
		{"1_8","GPGS_ID_1_8"},
		{"1_9","GPGS_ID_1_9"},
		{"1_10","GPGS_ID_1_10"},
		{"2_11","GPGS_ID_2_11"},
		{"2_12","GPGS_ID_2_12"},
		{"2_13","GPGS_ID_2_13"},
		{"2_14","GPGS_ID_2_14"},
		{"2_15","GPGS_ID_2_15"},
		{"2_16","GPGS_ID_2_16"},
		{"2_17","GPGS_ID_2_17"},
		{"2_18","GPGS_ID_2_18"},
		{"2_19","GPGS_ID_2_19"},
		{"2_20","GPGS_ID_2_20"},
		{"2_21","GPGS_ID_2_21"},
		{"2_22","GPGS_ID_2_22"},
		{"2_23","GPGS_ID_2_23"},
		{"2_24","GPGS_ID_2_24"},
		{"2_25","GPGS_ID_2_25"},
		{"2_26","GPGS_ID_2_26"},
		{"2_27","GPGS_ID_2_27"},
		{"2_28","GPGS_ID_2_28"},
		{"2_29","GPGS_ID_2_29"},
		{"2_30","GPGS_ID_2_30"},
		{"3_31","GPGS_ID_3_31"},
		{"3_32","GPGS_ID_3_32"},
		{"3_33","GPGS_ID_3_33"},
		{"3_34","GPGS_ID_3_34"},
		{"3_35","GPGS_ID_3_35"},
		{"3_36","GPGS_ID_3_36"},
		{"3_37","GPGS_ID_3_37"},
		{"3_38","GPGS_ID_3_38"},
		{"3_39","GPGS_ID_3_39"},
		{"3_40","GPGS_ID_3_40"},
		{"3_41","GPGS_ID_3_41"},
		{"3_42","GPGS_ID_3_42"},
		{"3_43","GPGS_ID_3_43"},
		{"3_44","GPGS_ID_3_44"},
		{"3_45","GPGS_ID_3_45"},
		{"3_46","GPGS_ID_3_46"},
		{"3_47","GPGS_ID_3_47"},
		{"3_48","GPGS_ID_3_48"},
		{"3_49","GPGS_ID_3_49"},
		{"3_50","GPGS_ID_3_50"},
		{"3_51","GPGS_ID_3_51"},
		{"3_52","GPGS_ID_3_52"},
		{"3_53","GPGS_ID_3_53"},
		{"3_54","GPGS_ID_3_54"},
		{"3_55","GPGS_ID_3_55"},
		{"3_56","GPGS_ID_3_56"},
		{"3_57","GPGS_ID_3_57"},
		{"3_58","GPGS_ID_3_58"},
		{"3_59","GPGS_ID_3_59"},
		{"3_60","GPGS_ID_3_60"},
		{"3_61","GPGS_ID_3_61"},
		{"3_62","GPGS_ID_3_62"},
		{"3_63","GPGS_ID_3_63"},
		{"3_64","GPGS_ID_3_64"},
		{"3_65","GPGS_ID_3_65"},
		{"3_66","GPGS_ID_3_66"},
		{"3_67","GPGS_ID_3_67"},
		{"3_68","GPGS_ID_3_68"},
		{"3_69","GPGS_ID_3_69"},
		{"3_70","GPGS_ID_3_70"},
		{"4_71","GPGS_ID_4_71"},
		{"4_72","GPGS_ID_4_72"},
		{"4_73","GPGS_ID_4_73"},
		{"4_74","GPGS_ID_4_74"},
		{"4_75","GPGS_ID_4_75"},
		{"4_76","GPGS_ID_4_76"},
		{"4_77","GPGS_ID_4_77"},
		{"4_78","GPGS_ID_4_78"},
		{"4_79","GPGS_ID_4_79"},
		{"4_80","GPGS_ID_4_80"},
		{"4_81","GPGS_ID_4_81"},
		{"4_82","GPGS_ID_4_82"},
		{"4_83","GPGS_ID_4_83"},
		{"4_84","GPGS_ID_4_84"},
		{"4_85","GPGS_ID_4_85"},
		{"4_86","GPGS_ID_4_86"},
		{"4_87","GPGS_ID_4_87"},
		{"4_88","GPGS_ID_4_88"},
		{"4_89","GPGS_ID_4_89"},
		{"4_90","GPGS_ID_4_90"},
		{"4_91","GPGS_ID_4_91"},
		{"4_92","GPGS_ID_4_92"},
		{"4_93","GPGS_ID_4_93"},
		{"4_94","GPGS_ID_4_94"},
		{"4_95","GPGS_ID_4_95"},
		{"4_96","GPGS_ID_4_96"},
		{"4_97","GPGS_ID_4_97"},
		{"4_98","GPGS_ID_4_98"},
		{"4_99","GPGS_ID_4_99"},
		{"4_100","GPGS_ID_4_100"},
		{"4_101","GPGS_ID_4_101"},
		{"4_102","GPGS_ID_4_102"},
		{"4_103","GPGS_ID_4_103"},
		{"4_104","GPGS_ID_4_104"},
		{"4_105","GPGS_ID_4_105"},
		{"4_106","GPGS_ID_4_106"},
		{"4_107","GPGS_ID_4_107"},
		{"4_108","GPGS_ID_4_108"},
		{"4_109","GPGS_ID_4_109"},
		{"4_110","GPGS_ID_4_110"},
		{"4_111","GPGS_ID_4_111"},
		{"4_112","GPGS_ID_4_112"},
		{"4_113","GPGS_ID_4_113"},
		{"4_114","GPGS_ID_4_114"},
		{"4_115","GPGS_ID_4_115"},
		{"4_116","GPGS_ID_4_116"},
		{"4_117","GPGS_ID_4_117"},
		{"4_118","GPGS_ID_4_118"},
		{"4_119","GPGS_ID_4_119"},
		{"4_120","GPGS_ID_4_120"},
		{"4_121","GPGS_ID_4_121"},
		{"4_122","GPGS_ID_4_122"},
		{"4_123","GPGS_ID_4_123"},
		{"4_124","GPGS_ID_4_124"},
		{"4_125","GPGS_ID_4_125"},
		{"4_126","GPGS_ID_4_126"},
		{"4_127","GPGS_ID_4_127"},
		{"4_128","GPGS_ID_4_128"},
		{"4_129","GPGS_ID_4_129"},
		{"4_130","GPGS_ID_4_130"},
		{"4_131","GPGS_ID_4_131"},
		{"4_132","GPGS_ID_4_132"},
		{"4_133","GPGS_ID_4_133"},
		{"4_134","GPGS_ID_4_134"},
		{"4_135","GPGS_ID_4_135"},
		{"4_136","GPGS_ID_4_136"},
		{"4_137","GPGS_ID_4_137"},
		{"4_138","GPGS_ID_4_138"},
		{"4_139","GPGS_ID_4_139"},
		{"4_140","GPGS_ID_4_140"}
		};

	/// <summary>
	/// Key names for settings and login values; within GameData only LoginModePrefsKey and
	/// GuestAccountIdPrefsKey are passed to PlayerPrefs.
	/// </summary>
	public const string SettingKeyBgmVolume = "BgmVolume";
	public const string SettingKeySfxVolume = "SfxVolume";
	public const string SettingKeyEnvironment = "Environment";
	public const string SettingKeyVibration = "Vibration";
	public const string SettingKeyPushNotification = "PushNotification";
	public const string SettingKeyPreventSleep = "PreventSleep";
	public const string LoginModePrefsKey = "LoginMode";
	public const string PolicyAgreementPassedPrefsKey = "PolicyAgreementPassed";
	public const string DontShowNoticePrefsKey = "DontShowNotice";
	public const string NoticeHideTimeStampPrefsKey = "NoticeHideTimeStamp";
	public const string NoticeHashCodePrefsKey = "NoticeHashCode";
	public const string CutsceneShowRecordPrefsKey = "CutsceneShowRecord";
	public const string LoginIdPrefsKey = "LoginIdPrefsKey";
	public const string GuestAccountIdPrefsKey = "GuestAccountId";

	/// <summary>
	/// Process-wide values that exist apart from the instance; GuestAccountId is filled by
	/// LoadGuestAccountId and persisted by SaveGuestAccountId.
	/// </summary>
	public static string EventCode;
	public static string GuestAccountId;

	/// <summary>
	/// Stored by SaveLoginMode as the member name, so renaming a member changes what is written to
	/// PlayerPrefs.
	/// </summary>
	public enum LoginMode
	{
		Null,
		Guest,
		Google,
		Facebook
	}



	/// <summary>
	/// The first read runs the private constructor, so every JSON table loads synchronously at that
	/// moment; later reads return the same object.
	/// </summary>
	public static GameData Instance {
		get
		{
			if( _instance == null){
				_instance = new GameData();
			}
			return _instance;
		}
	}
	/// <summary>
	/// Lets callers test for the instance without triggering the full data load that Instance would
	/// start.
	/// </summary>
	public static bool IsNullInstance {
		get {  return _instance == null; }
	}

	public List<int> TierRequirementRatings = new List<int>();
	public static readonly int[] GiftboxRequireCoins = {100, 50, 30, 10};

	public static readonly ulong[] TierNameIds = {100010054, 100010055, 100010056, 100010057, 100010058, 100010059};

	public static readonly ulong[] SpecialWeaponIconIds = {
															1600000009,
															1600000010,
															1600000011,
															1600000012
															};

	public Stack<UnityAction> ExitFunctionStack = new Stack<UnityAction>();	


	public const int RequireLevelCavin = 8;

	/// <summary>
	/// MaxChapter is also the upper clamp in GetClassNameInfo. A duel win moves the rating by +6
	/// and a loss by -5.
	/// </summary>
	public const int MaxChapter = 7;
	public const int MaxTier = 5;
	public const int MaxGuildPvpDualCount = 3;
	public const int MaxGuildRaidBattleCount = 3;
	public const int MaxRaidBattleCount = 3;
	public const int DualRatingWinAdd = 6;
	public const int DualRatingLoseAdd = -5;
	public const int MaxTotalAdsLimit = 25;


	/// <summary>
	/// Replaced in LoadQuestJson by the Quests keys in enumeration order. That order defines
	/// "previous quest" for GetLastQuest and AutoTargetQuestId.
	/// </summary>
	public List<ulong> QuestIdList = new List<ulong>();
	public Dictionary<ulong, Quest> Quests = new Dictionary<ulong, Quest>();

	/// <summary>
	/// Replaced in LoadWeaponJson by the Weapons keys. Positions in this list drive GetLastWeapon,
	/// GetLastWeapon&lt;T&gt; and AutoTargetCommonWeaponId.
	/// </summary>
	public List<ulong> WeaponIdList = new List<ulong>();
	public Dictionary<ulong, IWeapon> Weapons = new Dictionary<ulong, IWeapon>();

	/// <summary>
	/// Filled once in the constructor: for each StatType, the ascending ids of the stats with that
	/// type. GetStatValue sums over these arrays.
	/// </summary>
	private Dictionary<StatType, ulong[]> _statCategoryIds = new Dictionary<StatType, ulong[]>();
	public readonly Dictionary<ulong, Stat> Stats = new Dictionary<ulong, Stat>();

	/// <summary>
	/// Localized text by id, filled first by LoadStringJson so later loaders can resolve names.
	/// </summary>
	public Dictionary<ulong, string> Strings = new Dictionary<ulong, string>();

	public List<ulong> CostumeIdList = new List<ulong>();
	public readonly Dictionary<ulong, Costume> Costumes = new Dictionary<ulong, Costume>();
	
	public Dictionary<ulong, Pet> Pets = new Dictionary<ulong, Pet>();
	public Dictionary<ulong, Monster> Monsters = new Dictionary<ulong, Monster>();

	public const int MaxCostumeLevel = 50;
	public const float AutoModeExecuteDelay = 0.2f;
	public const double AutoModeDisadvantageRate = 0.2;
	public const double ChargeKeyTime = 900;
	public const double ChargeBossKeyTime = 1800;

	/// <summary>
	/// One record per VIP level, stored in VipInfos under its Level. LevelUpReward maps each
	/// position in the comma list to an id.
	/// </summary>
	public struct VipInfo
	{
		public ulong LevelUpPoint;
		public Dictionary<int, ulong> LevelUpReward;
		public float LimiteTimeUp;
		public float QuestAddGold;
		public float PetDiscount;
		public float TimeSlipAddExp;
		public float KillAddGold;
		public float MissionAddRelic;
		public float BossDebuff;
		public float PetBuff;
		public int DailyReward;
	}

	public const ulong DefaultMainGameRescueTime = 3600;
	public Dictionary<int, VipInfo> VipInfos = new Dictionary<int, VipInfo>();
	public Dictionary<ulong, List<BossAttackInfo>> BossAttackInfoPresets = new Dictionary<ulong, List<BossAttackInfo>>();

	/// <summary>
	/// Created fresh by LoadMissionJson. CompleteMissions is rebuilt by UpdateCompleteMission, and
	/// BasicMissions holds the AllClear missions.
	/// </summary>
	public Dictionary<ulong, IMission> MissionContainer;
	public List<ulong> CompleteMissions;
	public List<ulong> BasicMissions;

	/// <summary>
	/// Events grouped by type in file order by LoadTutorialJson.
	/// </summary>
	public Dictionary<TutorialView.TutorialEvent.Type, List<TutorialView.TutorialEvent>> TutorialContainer;

	public Dictionary<ulong, ShopPackageItem> ShopPackages = new Dictionary<ulong, ShopPackageItem>();
	/// <summary>
	/// Snapshot of ShopPackages keys taken after loading; GetShopPackageIds walks it in this order.
	/// </summary>
	public ulong[] ShopPackageKeys;

	public Dictionary<ulong, Item> Items = new Dictionary<ulong, Item>();
	
	public Dictionary<ulong, ForceMetal> ForceMetals = new Dictionary<ulong, ForceMetal>();
	public const ulong DefaultForceMetalId = 1400000005;
	
	public List<AttendanceReward> AttendanceRewards = new List<AttendanceReward>();

	public List<ClassNameInfo> ClassNames = new List<ClassNameInfo>();

	public const ulong QuestAwakeStatId = 701000013;
	public const ulong WeaponAwakeStatId = 701000014;

	public List<AdsReward> AdsRewards = new List<AdsReward>();

	/// <summary>
	/// Order matters: LoadJson must finish before the stat index is built from Stats.
	/// InitializeTime runs once here and again on every later UpdateValueAction invocation.
	/// </summary>
	private GameData(){
		LoadJson();
		DummyServer.Instance.LoadBotJson();

		StatType[] statTypes = (StatType[])System.Enum.GetValues(typeof(StatType));

		for(int i = 0; i < statTypes.Length; ++i) {
			// Example: if stats 9 and 4 both have type X, the entry for X becomes [4, 9]. A type
			// with no stats gets an empty array, which GetStatValue treats as 0.
			var ids = Stats.Where(stat => stat.Value.statProperty.type == statTypes[i]).OrderBy(stat => stat.Key).Select(stat => stat.Key).ToArray();
			_statCategoryIds.Add(statTypes[i], ids);
		}

		InitializeTime();		
		UpdateValueAction += InitializeTime;


	}
	

	/// <summary>
	/// Multicast delegate that starts out holding InitializeTime; other subscribers are added with
	/// +=.
	/// </summary>
	public System.Action UpdateValueAction;

	/// <summary>
	/// Returns the type's default value when the body id has no entry.
	/// </summary>
	public BodyInformation GetBodyInfo(int bodyId)
	{
		BodyInformation result;
		BodyInfoContainer.TryGetValue(bodyId, out result);
		return result;
	}

	public Dictionary<int, BodyInformation> BodyInfoContainer = new Dictionary<int, BodyInformation>();

	public Dictionary<string, GrowthModeCutsceneInfo> GrowthCutsceneInfoContainer = new Dictionary<string, GrowthModeCutsceneInfo>();

	#endregion

	#region Functions

	/// <summary>
	/// Indexes _attackRanges by the current BodyId. For example, body 1 gives 90. The array has
	/// four entries, so BodyId must be 0 to 3.
	/// </summary>
	public static float AttackRange
	{
		get
		{
			return _attackRanges[User.Instance.BodyId];
		}
	}
    /// <summary>
    /// Player Prefs에 user id 저장(로그인 정보 저장)
    /// </summary>
	public static void SaveGuestAccountId()
	{
		// Save forces the write at once, so the id is kept even if the app ends abruptly.
		PlayerPrefs.SetString(GuestAccountIdPrefsKey, GuestAccountId);
		PlayerPrefs.Save();
    }
	/// <summary>
    /// 유저 id clear
    /// </summary>
    public static void ClearGuestAccountId()
	{
		// No Save call here, so the removal is persisted whenever PlayerPrefs next saves.
		PlayerPrefs.DeleteKey(GuestAccountIdPrefsKey);
	}
	/// <summary>
    /// 유저 id를 읽어온다(로그인 정보를 받아옴)
    /// </summary>
	public static void LoadGuestAccountId()
	{
		// Leaves GuestAccountId null when the key has never been stored.
		GuestAccountId = PlayerPrefs.GetString(GuestAccountIdPrefsKey, null);
	}

	public static void SaveLoginMode()
	{
		// Writes the enum name (for example "Guest") and flushes immediately.
		PlayerPrefs.SetString(LoginModePrefsKey, CurrentLoginMode.ToString());
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Defaults to LoginMode.Null, the first member, until assigned.
	/// </summary>
	public static LoginMode CurrentLoginMode;

	/// <summary>
	/// Stamps CheckTime with the current time, then copies that stamp into the monthly, weekly and
	/// daily logout times for each period DummyServer reports as different. Only a day change
	/// increments User.Instance.AttendanceCount by one.
	/// </summary>
	public void InitializeTime()
	{
		DummyServer.Instance.CheckTime = DateTime.Now;
		if(DummyServer.Instance.IsSameMonthWithCurrent() == false){
			DummyServer.Instance.MonthlyLogoutTime = DummyServer.Instance.CheckTime;
		}

		if(DummyServer.Instance.IsSameWeekWithCurrent() == false){
			DummyServer.Instance.WeeklyLogoutTime = DummyServer.Instance.CheckTime;
		}

		if(DummyServer.Instance.IsSameDayWithCurrent() == false){
			DummyServer.Instance.DailyLogoutTime = DummyServer.Instance.CheckTime;
			User.Instance.AttendanceCount++;
			
		}
	}

	/// <summary>
	/// Maps a weapon type to an effect index and a scale. Blue, Green, Yellow and Red give indices
	/// 0 to 3, and Scallet and Indigo give 4 and 5. Plain, Large and Largest sizes give scales 2, 3
	/// and 4. For example, LargeYellow gives (2, 3). Any other type gets (0, 2).
	/// </summary>
	public void GetWilliamEffectAttribute(int weaponType, out int outType, out float outScale)
	{
		switch ((CommonWeapon.WeaponType)weaponType)
		{
			case CommonWeapon.WeaponType.Blue: 
				outType = 0; outScale = 2; break;
			case CommonWeapon.WeaponType.Green: 
				outType = 1; outScale = 2; break;
			case CommonWeapon.WeaponType.Yellow: 
				outType = 2; outScale = 2; break;
			case CommonWeapon.WeaponType.Red: 
				outType = 3; outScale = 2; break;


			case CommonWeapon.WeaponType.LargeBlue: 
				outType = 0; outScale = 3; break;
			case CommonWeapon.WeaponType.LargeGreen: 
				outType = 1; outScale = 3; break;
			case CommonWeapon.WeaponType.LargeYellow: 
				outType = 2; outScale = 3; break;
			case CommonWeapon.WeaponType.LargeRed: 
				outType = 3; outScale = 3; break;


			case CommonWeapon.WeaponType.LargestBlue: 
				outType = 0; outScale = 4; break;
			case CommonWeapon.WeaponType.LargestGreen: 
				outType = 1; outScale = 4; break;
			case CommonWeapon.WeaponType.LargestYellow: 
				outType = 2; outScale = 4; break;
			case CommonWeapon.WeaponType.LargestRed: 
				outType = 3; outScale = 4; break; 

			case CommonWeapon.WeaponType.LargeScallet: 
				outType = 4; outScale = 3; break;
			case CommonWeapon.WeaponType.LargeIndigo: 
				outType = 5; outScale = 3; break;

			default: 
				outType = 0; outScale = 2; break;
		}
	}
	#region Quest
	
	/// <summary>
	/// Returns null for an unknown quest id.
	/// </summary>
	public Quest GetQuest(ulong questId)
	{
		Quest result = null;
		Quests.TryGetValue(questId, out result);
		return result; 
	}

	/// <summary>
	/// Returns the quest just before the target in QuestIdList. It returns null for the first quest
	/// and for an id not in the list, where IndexOf gives -1.
	/// </summary>
	public Quest GetLastQuest(Quest targetQuest)
	{	
		int index = QuestIdList.IndexOf(targetQuest.Id);
		
        if( index <= 0 ) {
            return null;
        }
		
		return GetQuest(QuestIdList[index-1]);
	}

	/// <summary>
	/// Finds the first quest below level 3 whose predecessor has reached level 3. The first quest
	/// is checked alone because it has no predecessor. For example, levels [3, 5, 1, 0] pick index
	/// 2. The result is 0 only when every quest is at level 3 or above.
	/// </summary>
	public ulong AutoTargetQuestId {
		get{
			if(GetQuest(QuestIdList[0]).Level < 3) {
				return QuestIdList[0];
			}

			for(int i=1; i < QuestIdList.Count; i++) {
				if(GetQuest(QuestIdList[i]).Level < 3 && GetQuest(QuestIdList[i-1]).Level >= 3) {
					return QuestIdList[i];
				}
			}

			return 0;
		}
	}
	#endregion

	public int WeaponIndex{get;set;}

	/// <summary>
	/// Falls back to the current body's default weapon when the equipped id is unknown, and stores
	/// that default back into User.Instance. The cast throws if the found weapon is not a
	/// CommonWeapon; a null result stays null.
	/// </summary>
	public CommonWeapon GetMainGameEquippedWeapon() {
		IWeapon result;
		Weapons.TryGetValue(User.Instance.EquippedMainGameWeaponId, out result);
		if ( result == null) {			
			Weapons.TryGetValue(DefaultEquippedMainGameWeaponIds[User.Instance.BodyId], out result);
			if( result != null ) {
				User.Instance.EquippedMainGameWeaponId = DefaultEquippedMainGameWeaponIds[User.Instance.BodyId];
			}
		}
		return (CommonWeapon)result;
	}

	public IWeapon GetWeapon(ulong weaponId) { 
		IWeapon result = null;
		Weapons.TryGetValue(weaponId, out result);
		return result; 
	}

	/// <summary>
	/// Immediate predecessor in WeaponIdList regardless of weapon type; null for the first entry or
	/// an unknown weapon.
	/// </summary>
	public IWeapon GetLastWeapon(IWeapon targetWeapon)
	{	
		int index = WeaponIdList.IndexOf(targetWeapon.Id);
		
        if( index <= 0 ) {
            return null;
        }
		
		return GetWeapon(WeaponIdList[index-1]);
	}

	/// <summary>
	/// Walks backward from the target and returns the nearest earlier weapon whose exact runtime
	/// type is T; subclasses of T don't match because GetType is compared. It returns null at once
	/// for the body's default weapon. For example, with list [A:CommonWeapon, B:other,
	/// C:CommonWeapon] and target C, it checks B, then A, and returns A.
	/// </summary>
	public T GetLastWeapon<T>(IWeapon targetWeapon) where T : class, IWeapon
	{

		if(DefaultEquippedMainGameWeaponIds[User.Instance.BodyId] == targetWeapon.Id) return null;

		int index = WeaponIdList.IndexOf(targetWeapon.Id);
		
		for( int i = 1; i <= index; ++i) {
			IWeapon weapon = GetWeapon(WeaponIdList[index-i]);
			if( weapon.GetType().Equals(typeof(T)) ) {
				return weapon as T;
			}
		}

		return null;
	}

	

	/// <summary>
	/// Scans from the current body's default weapon onward and skips weapons already at level 5 or
	/// above. It returns the first weapon below level 5 whose nearest earlier CommonWeapon is
	/// absent or at level 5 or more. For example, default at level 5 followed by a weapon at level
	/// 2 yields the second weapon. It returns 0 when nothing qualifies.
	/// </summary>
	public ulong AutoTargetCommonWeaponId {
		get {

			var startIndex = WeaponIdList.FindIndex(id => { return id == DefaultEquippedMainGameWeaponIds[User.Instance.BodyId]; } );
			for(int i = startIndex; i < WeaponIdList.Count; ++i) {
				CommonWeapon weapon = GetWeapon(WeaponIdList[i]) as CommonWeapon;
				if(weapon.Level >= 5) { 
					continue;
				}
				CommonWeapon lastWeapon = GetLastWeapon<CommonWeapon>(weapon);
				if(lastWeapon == null) {
					if(weapon.Level < 5)
						return weapon.Id;
				}
				else if(lastWeapon.Level >= 5) {
					return weapon.Id;
				}
			}
			return 0;
		}
	}

	/// <summary>
	/// Recomputes values only for stats whose category is Pet, through each Stat's own
	/// SetPetStatValue.
	/// </summary>
	public void UpdatePetStat()
	{
		var enumerator = Stats.GetEnumerator();
		while(enumerator.MoveNext()) {
			var stat = enumerator.Current;

			if(stat.Value.categoryType == Stat.CategoryType.Pet) {
				enumerator.Current.Value.SetPetStatValue();
			}
		}
	}

	/// <summary>
	/// Sums StatValue over every stat of the given type, using the index built in the constructor.
	/// For example, two stats worth 1.5 and 2 give 3.5. A type with no entry or no ids gives 0.
	/// </summary>
	public float GetStatValue(User.StatType type)
	{
		if(_statCategoryIds.ContainsKey(type) == false) {
			return 0;
		}
		ulong[] ids = _statCategoryIds[type];

		if(ids == null) {
			return 0;
		}
		
		if(ids.Length == 0) {
			return 0;
		}
		
		float result = GetStat(ids[0]).StatValue;

		for(int i = 1; i < ids.Length; ++i) {
			result += GetStat(ids[i]).StatValue;
		}

		return result;
	}
	
	public Stat GetStat(ulong statId) {
		Stat result = null;
		Stats.TryGetValue(statId, out result);
		return result; 
	}

	public Monster GetMonster(ulong monsterId) { 
		Monster result = null;
		Monsters.TryGetValue(monsterId, out result);
		return result; 
	}

	/// <summary>
	/// Static text table that can be read before the instance exists; filled by
	/// LoadStringsWithoutAssetBundleJson.
	/// </summary>
	public static Dictionary<ulong, string> StringsWithoutAssetBundle = new Dictionary<ulong, string>();
	/// <summary>
	/// Placeholder format for missing strings; the key is inserted zero-padded to ten digits.
	/// </summary>
	const string _cannotFindStringMessage = "[ERROR#{0}]";

	/// <summary>
	/// Treats both a missing entry and an empty string as missing. It then returns the fallback if
	/// one was given, otherwise the placeholder; for example, key 42 becomes "[ERROR#0000000042]".
	/// Passing string.Empty as the fallback yields an empty string instead of the placeholder.
	/// </summary>
	public static string GetStringWithoutAssetBundle(ulong key, string fallback = null) {
		string result = null;
		StringsWithoutAssetBundle.TryGetValue(key, out result);

		if(string.IsNullOrEmpty(result)) {
			if(fallback == null) {
				result = string.Format(_cannotFindStringMessage, key.ToString("0000000000")); 
			}
			else {
				result = fallback;
			}
		}

		return result;
	}


	/// <summary>
	/// Same missing and empty handling as GetStringWithoutAssetBundle, applied to the instance
	/// Strings table loaded from JSON.
	/// </summary>
	public string GetString(ulong key, string fallback = null) {
		string result = null;
		Strings.TryGetValue(key, out result);

		if(string.IsNullOrEmpty(result)) {
			if(fallback == null) {
				result = string.Format(_cannotFindStringMessage, key.ToString("0000000000")); 
			}
			else {
				result = fallback;
			}
		}

		return result;
	}

	/// <summary>
	/// True for any stored key even if its text is empty, whereas GetString treats empty text as
	/// missing.
	/// </summary>
	public bool IsValidGameString(ulong key) {
		return Strings.ContainsKey(key);
	}

	/// <summary>
	/// Loads from Resources under a folder named by OMTUtility.LocaleCode. A duplicate id keeps the
	/// first text, so repeated calls never throw but also never replace entries already present.
	/// </summary>
	public static void LoadStringsWithoutAssetBundleJson()
	{
		TextAsset jsons = Resources.Load<TextAsset>(string.Format("Strings/{0}/StringsWithoutAssetBundle", OMTUtility.LocaleCode));
		JSONObject jsonObject = new JSONObject(jsons.text, -2, false, false);

		for(int i=0; i<jsonObject.Count; i++)
		{
			// The raw text carries doubled backslash escapes: the C# literal "\\\\n" is the three
			// characters backslash, backslash, n, and the tab case follows the same pattern.
			string str = jsonObject[i].GetField("String").str;
			// 개행, 탭 문자 치환
			str = str.Replace("\\\\n", "\n");
			str = str.Replace("\\\\t", "\t");

			ulong key = jsonObject[i].GetField("Id").str.ToUnsignedLong();

			if( !StringsWithoutAssetBundle.ContainsKey(key) ) { StringsWithoutAssetBundle.Add(key, str); }
		}
	}
	
	/// <summary>
	/// Uses the current User.Instance.BodyId.
	/// </summary>
	public Costume GetEquippedCostume()
	{
		return GetEquippedCostume(User.Instance.BodyId);
	}
	/// <summary>
	/// If the equipped id is unknown, picks the class default (for example Marco gives 1100000000)
	/// and writes it into User.Instance.EquippedCostumeIds. A body id outside the four classes
	/// leaves the id at 0, which is looked up as is, and the write-back only happens when that
	/// lookup finds a costume.
	/// </summary>
	public Costume GetEquippedCostume(int bodyId)
	{
		Costume result;
		Costumes.TryGetValue(User.Instance.GetEquippedCostumeId(bodyId), out result);

		if(result == null) {

			ulong defaultCostumeId = 0;

			switch((ClassType)bodyId) {
				case ClassType.Kevine:
					defaultCostumeId = DefaultKevineCostumeId;
					break;
				case ClassType.Siyeon:
					defaultCostumeId = DefaultSiyeonCostumeId;
					break;
				case ClassType.William:
					defaultCostumeId = DefaultWilliamCostumeId;
					break;
				case ClassType.Marco:
					defaultCostumeId = DefaultMarcoCostumeId;
					break;
			}

			Costumes.TryGetValue(defaultCostumeId, out result);

			if( result != null ) {
				User.Instance.EquippedCostumeIds[bodyId] = defaultCostumeId;
			}
		}

		
		return result;
	}

	public Costume GetCostume(ulong costumeId) { 
		Costume result = null;
		Costumes.TryGetValue(costumeId, out result);
		return result; 
	}

	/// <summary>
	/// The pet slot is the PetType cast to int, used as an index into
	/// User.Instance.EquippedPetArray.
	/// </summary>
	public Pet GetEquippedPet(Pet.PetType type) { 
		Pet result;
		Pets.TryGetValue(User.Instance.EquippedPetArray[(int)type], out result);
		return result;
	}

	public Pet GetPet(ulong petId) { 
		Pet result = null;
		Pets.TryGetValue(petId, out result);
		return result; 
	}

	public IMission GetMission(ulong missionId) { 
		IMission result = null;
		MissionContainer.TryGetValue(missionId, out result);
		return result; 
	}

	/// <summary>
	/// For WeaponUpgrade, QuestComplete and QuestUpgrade it also adds num to MainGameModel's
	/// running totals. Every mission of the given type then receives num through AddCount, for any
	/// type.
	/// </summary>
	public void AddMissionCount( MissionType type, double num ) {
		switch (type)
		{
			case MissionType.WeaponUpgrade: 
				MainGameModel.WeaponUpgradeCount += num;
				break;
			case MissionType.QuestComplete:
				MainGameModel.QuestCompleteCount += num;
				break;
            case MissionType.QuestUpgrade:
                MainGameModel.QuestUpgradeCount += num;
                break;
        }
		foreach( var mission in MissionContainer ) {
			if(mission.Value.Type == type ) {
				mission.Value.AddCount( num );
			}
		}
	}

	/// <summary>
	/// Resets user progress for each daily mission; the weekly and monthly variants below differ
	/// only in the LifeCycleType they match.
	/// </summary>
	public void ClearDailyMission()
	{
		foreach( var mission in MissionContainer ) {
			if(mission.Value.LifeCycleType == LifeCycleType.Daily ) {
				User.Instance.ClearUserMission(mission.Value.Id);
			}
		}
	}

	public void ClearWeeklyMission()
	{
		foreach( var mission in MissionContainer ) {
			if(mission.Value.LifeCycleType == LifeCycleType.Weekly ) {
				User.Instance.ClearUserMission(mission.Value.Id);
			}
		}
	}

	public void ClearMonthlyMission()
	{
		foreach( var mission in MissionContainer ) {
			if(mission.Value.LifeCycleType == LifeCycleType.Monthly ) {
				User.Instance.ClearUserMission(mission.Value.Id);
			}
		}
	}

	/// <summary>
	/// Builds a new list each call, so missions that are no longer complete drop out instead of
	/// lingering.
	/// </summary>
	public void UpdateCompleteMission() {
		CompleteMissions = new List<ulong>();

		foreach( var mission in MissionContainer ) {
			if(mission.Value.IsComplete == true ) {
				CompleteMissions.Add(mission.Key);
			}
		}
	}

	public ShopPackageItem GetShopPackage(ulong itemId) { 
		ShopPackageItem result;
		ShopPackages.TryGetValue(itemId, out result);
		return result; 
	}


    /// <summary>
    /// Keeps packages of the given category in ShopPackageKeys order. Hidden packages are skipped
    /// unless includeNotVisible is true.
    /// </summary>
    public List<ulong> GetShopPackageIds(int category, bool includeNotVisible = false)
	{	
		List<ulong> result = new List<ulong>();	
	
		for(int i=0; i<ShopPackageKeys.Length; i++)
		{
			if(ShopPackages[ShopPackageKeys[i]].IsVisible == false && includeNotVisible == false) { continue; }

			if(ShopPackages[ShopPackageKeys[i]].ShopCategory == category)
			{
				result.Add(ShopPackages[ShopPackageKeys[i]].Id);
			}
		}
		
		return result;
	}

	public Item GetItem(ulong itemId) { 
		Item result = null;
		Items.TryGetValue(itemId, out result);
		return result; 
	}

	public ForceMetal GetForceMetal(ulong itemId) { 
		ForceMetal result = null;
		ForceMetals.TryGetValue(itemId, out result);
		return result; 
	}
	
	public ClassNameInfo GetClassNameInfo(int chapter)
	{
		// Chapters are 1-based. The index is clamped into 0..MaxChapter, so chapter 0 or below
		// maps to index 0, chapter 1 to 0, and chapter 9 to 7.
		int idx = Mathf.Clamp(chapter-1, 0, GameData.MaxChapter);
		
		return ClassNames[idx];
	}

	#endregion

	#region Json

	/// <summary>
	/// Looks up by the string key GrowthModeCutsceneInfo.GetKey builds from the condition and
	/// value; returns null when absent.
	/// </summary>
	public GrowthModeCutsceneInfo GetGrowthModeCutsceneInfo(GrowthModeCutsceneInfo.EntryCondition condition, ulong conditionValue)
    {
		string key = GrowthModeCutsceneInfo.GetKey(condition, conditionValue);
		GrowthModeCutsceneInfo result = null;
		GrowthCutsceneInfoContainer.TryGetValue(key, out result);
		return result;
    }

	public bool IsValidCutsceneInfo(GrowthModeCutsceneInfo.EntryCondition condition, ulong conditionValue)
    {
		string key = GrowthModeCutsceneInfo.GetKey(condition, conditionValue);
        return GrowthCutsceneInfoContainer.ContainsKey(key);
    }

	/// <summary>
	/// Strings load first because most later loaders resolve name ids through GetString and would
	/// otherwise store placeholders. Items load before ForceMetals, which reads Items by id. Stats
	/// only need to exist before the constructor builds its index.
	/// </summary>
	private void LoadJson()
	{
		LoadStringJson();
		LoadQuestJson();
		LoadWeaponJson();
		LoadPetJson();
		LoadCostumeJson();
		LoadMonsterJson();
		LoadMissionJson();
		LoadVipJson();
		LoadTutorialJson();
		LoadBossAttackInfoJson();
		LoadShopPackageJson();
		LoadItemJson();
		LoadForceMetalJson();
		LoadAttendanceRewardJson();
		LoadClassInfoJson();
		LoadStatJson();
		LoadAdsRewardsJson();
		LoadBodyInfoJson();
		LoadGrowthModeCutsceneImageJson();
	}

	private void LoadStringJson()
	{
		// Each text also has backslash-quote turned into a plain quote. Dictionary.Add throws on a
		// duplicate id, unlike the skip-duplicates rule of the static table, so the whole load
		// stops.
		var strings = OMTUtility.LoadJsonAsset("strings", "Strings");
		for (int i = 0; i < strings.Count; i++)
		{
			string str = strings[i].GetField("String").str;
			// 개행, 탭 문자 치환
			str = str.Replace("\\\\n", "\n");
			str = str.Replace("\\\\t", "\t");
			str = str.Replace("\\\"", "\"");

			Strings.Add(strings[i].GetField("Id").str.ToUnsignedLong(), str);
		}
	}

	private void LoadQuestJson()
	{
		var quests = OMTUtility.LoadJsonAsset("jsondata", "Quest");
		for (int i = 0; i < quests.Count; i++)
		{
			ulong id = quests[i].GetField("Id").str.ToUnsignedLong() ;
			string name = GetString(quests[i].GetField("NameId").str.ToUnsignedLong());
			Quests.Add(id, 
				new Quest(id, 
					name, 
					quests[i].GetField("BaseReward").str.ToDouble(),
					quests[i].GetField("CompleteTime").str.ToFloat(),
					quests[i].GetField("Cost").str.ToDouble()
					)
				);

			if(Quests[id] == null) {
				OMTUtility.LogError("Cannot Find Quest ::" + id);
			}
		}

		// Overwrites the initial empty list with the loaded ids in the dictionary's enumeration
		// order.
		QuestIdList = Quests.Keys.ToList();
	}

	private void LoadWeaponJson()
	{
		var weapons = OMTUtility.LoadJsonAsset("jsondata", "Weapon");
		for (int i = 0; i < weapons.Count; i++)
		{
			ulong id = weapons[i].GetField("Id").str.ToUnsignedLong() ;
			string name = GetString(weapons[i].GetField("NameId").str.ToUnsignedLong());
			// OMTUtility.WeaponInitialize decides the concrete weapon type from the row, which is
			// why later code tests GetType and casts.
			Weapons.Add(id, OMTUtility.WeaponInitialize(weapons[i], id, name));

			if(Weapons[id] == null) {
				Debug.LogError("Cannot Find Weapon ::" + id);
			}
		}

		
		WeaponIdList = Weapons.Keys.ToList();
	}

	private void LoadStatJson()
	{
		var stats = OMTUtility.LoadJsonAsset("jsondata", "Stat");
		for (int i = 0; i < stats.Count; i++)
		{
			ulong id = stats[i].GetField("Id").str.ToUnsignedLong();
			string name = GetString(stats[i].GetField("NameId").str.ToUnsignedLong());
			string desc = GetString(stats[i].GetField("DescriptionId").str.ToUnsignedLong());
			
			// StatType and CostType come from integer columns cast to the enums, so the numbers
			// must match the enum values.
			Stats.Add(id, new Stat(id,
									name,
									desc,
									(StatType)stats[i].GetField("StatType").str.ToInt(),
									stats[i].GetField("StatValue").str.ToFloat(),
									stats[i].GetField("LevelLimit").str.ToInt(),
									(Stat.CostType)stats[i].GetField("CostType").str.ToInt(),
									stats[i].GetField("Cost").str.ToDouble(),
									stats[i].GetField("Category").str.ToInt()
									)
			);

			if(Stats[id] == null) {
				Debug.LogError("Cannot Find Stat ::" + id);
			}
		}
	}

	/// <summary>
	/// Pairs the comma lists StatId and StatIncrement after removing spaces, up to the shorter
	/// list, and skips ids that parse to 0. For example, "11, 0" with "1.5, 2" gives {11: 1.5}. A
	/// repeated stat id in one row throws from Add.
	/// </summary>
	private void LoadCostumeJson()
	{
		var costumes = OMTUtility.LoadJsonAsset("jsondata", "Costume");
		for (int i = 0; i < costumes.Count; i++)
		{
			ulong id = costumes[i].GetField("Id").str.ToUnsignedLong() ;
			string name = GetString(costumes[i].GetField("NameId").str.ToUnsignedLong());
			int rarity = costumes[i].GetField("Rarity").str.ToInt();
			int price = costumes[i].GetField("Price").str.ToInt();
			
			Dictionary<ulong, float> stats = new Dictionary<ulong, float>();
			string[] statIDs = costumes[i].GetField("StatId").str.Replace(" " , string.Empty).Split(',');
			string[] statIncrements = costumes[i].GetField("StatIncrement").str.Replace(" " , string.Empty).Split(',');

			for(int j = 0; j < Mathf.Min(statIDs.Length, statIncrements.Length); j++ )
			{
				ulong statID = statIDs[j].ToUnsignedLong();

				if(statID == 0) { continue; }

				stats.Add(statID, statIncrements[j].ToFloat());
			}

			float increment = costumes[i].GetField("Increment").str.ToFloat();
			Costumes.Add(id, new Costume(id, name, rarity, price, stats, increment)); 

			if(Costumes[id] == null) {
				Debug.LogError("Cannot Find Costumes ::" + id);
			}

		}

		CostumeIdList = Costumes.Keys.ToList();
	}


	private void LoadPetJson()
	{
		var pets = OMTUtility.LoadJsonAsset("jsondata", "Pet");
		for (int i = 0; i < pets.Count; i++)
		{
			ulong id = pets[i].GetField("Id").str.ToUnsignedLong() ;
			string name = GetString(pets[i].GetField("NameId").str.ToUnsignedLong());

			List<Pet.Ability> abilities = new List<Pet.Ability>();

			string[] abilityIds = pets[i].GetField("Ability").str.Replace(" " , string.Empty).Split(',');
			string[] abilityValues = pets[i].GetField("AbilityValue").str.Replace(" " , string.Empty).Split(',');
			string[] abilityIncrements = pets[i].GetField("IncrementRate").str.Replace(" " , string.Empty).Split(',');

			double attackEffectId = pets[i].GetField("AttackEffectId").str.ToUnsignedLong();
			
			// Indexed by the Ability list, so AbilityValue and IncrementRate need at least as many
			// entries, or the indexing throws.
			for(int j =0; j < abilityIds.Length; j++)
			{
				Pet.Ability ability = new Pet.Ability(abilityIds[j].ToUnsignedLong(), abilityValues[j].ToFloat(), abilityIncrements[j].ToFloat());
				abilities.Add(ability);
			}

			Pets.Add(id, new Pet(id, name, 
				pets[i].GetField("Type").str.ToInt(),
				1,
				pets[i].GetField("HP").str.ToDouble(),
				pets[i].GetField("AttackPower").str.ToDouble(),
				pets[i].GetField("AttackSpeed").str.ToFloat(),
				pets[i].GetField("AttackRange").str.ToFloat(),
				pets[i].GetField("Cost").str.ToDouble(), 
				pets[i].GetField("CostType").str.ToInt(),
				pets[i].GetField("MaxLevel").str.ToInt(),
				attackEffectId,
				abilities
				)
			);

			if(Pets[id] == null) {
				Debug.LogError("Cannot Find pet ::" + id);
			}
		}
	}

	private void LoadMonsterJson()
	{
		var monsters = OMTUtility.LoadJsonAsset("jsondata", "Monster");
		for (int i = 0; i < monsters.Count; i++)
		{
			ulong id = monsters[i].GetField("Id").str.ToUnsignedLong() ;
			// Kept as a numeric string id rather than resolved through GetString as other loaders
			// do. The monster id is only the dictionary key and is not passed to Monster.
			ulong name = monsters[i].GetField("NameId").str.ToUnsignedLong();
			ulong prefabId = monsters[i].GetField("PrefabId").str.ToUnsignedLong();

			Monsters.Add(id, 
				new Monster(
					name, 
					prefabId, 
					monsters[i].GetField("MaxHP").str.ToDouble(),
					monsters[i].GetField("MoveSpeed").str.ToFloat(),
					monsters[i].GetField("AttackPower").str.ToDouble(),
					monsters[i].GetField("AttackSpeed").str.ToFloat(),
					monsters[i].GetField("AttackRange").str.ToFloat(),
					monsters[i].GetField("KnockbackRegistance").str.ToFloat(),
					monsters[i].GetField("BaseGold").str.ToDouble()
				)		 
			);	 
		}
	}

	private void LoadMissionJson()
	{
		// Creates fresh containers on each load so the mission lookups and lists start empty.
		MissionContainer = new Dictionary<ulong, IMission>();
		BasicMissions = new List<ulong>();
		CompleteMissions = new List<ulong>();

		var missions = OMTUtility.LoadJsonAsset("jsondata", "Mission");
		
		for (int i = 0; i < missions.Count; i++)
		{
			ulong id = missions[i].GetField("Id").str.ToUnsignedLong() ;
			int lifeCycle = missions[i].GetField("LifeCycle").str.ToInt() ;
			string name = GetString(missions[i].GetField("Name").str.ToUnsignedLong());
			string explain = GetString(missions[i].GetField("Explain").str.ToUnsignedLong());

			MissionContainer.Add(id, OMTUtility.MissionInitialize(missions[i], id, lifeCycle, name, explain));

			if(MissionContainer[id] == null) {
				Debug.LogError("Cannot Find Mission ::" + id);
			}

			// Missions of type AllClear are also recorded in BasicMissions.
			if(MissionContainer[id].Type == MissionType.AllClear )
			{
				BasicMissions.Add(id);
			}			
		}
	}

	private void LoadVipJson()
	{
		var vips = OMTUtility.LoadJsonAsset("jsondata", "Vip");
		for (int i = 0; i < vips.Count; i++)
		{
			// Every field of the struct is assigned below, which makes data definitely assigned so
			// it can be passed to Add. A new field must also be set here or the code won't
			// compile.
			VipInfo data;

			int level = vips[i].GetField("Level").str.ToInt();
			data.BossDebuff = vips[i].GetField("BossDebuff").str.ToFloat();
			data.KillAddGold = vips[i].GetField("KillAddGold").str.ToFloat();
			data.LevelUpPoint = vips[i].GetField("LevelUpPoint").str.ToUnsignedLong();
			data.LimiteTimeUp = vips[i].GetField("LimiteTimeUp").str.ToFloat();
			data.MissionAddRelic = vips[i].GetField("MissionAddRelic").str.ToFloat();
			data.PetBuff = vips[i].GetField("PetBuff").str.ToFloat();
			data.PetDiscount = vips[i].GetField("PetDiscount").str.ToFloat();
			data.QuestAddGold = vips[i].GetField("QuestAddGold").str.ToFloat();
			data.TimeSlipAddExp = vips[i].GetField("TimeSlipAddExp").str.ToFloat();
			data.DailyReward = vips[i].GetField("DailyReward").str.ToInt();
			data.LevelUpReward = new Dictionary<int, ulong>();
			// Positions become keys: "5, 7" gives {0: 5, 1: 7}.
			string[] items = vips[i].GetField("LevelUpReward").str.Replace(" " , string.Empty).Split(',');
			for(int j = 0; j < items.Length; j++)
			{
				data.LevelUpReward.Add(j, items[j].ToUnsignedLong());
			}

			VipInfos.Add(level, data);
		}


	}

	/// <summary>
	/// Groups consecutive rows with the same Type into one list. When the type changes, the
	/// finished list is stored and a new one starts, and the last list is stored after the loop.
	/// For example, types [0, 0, 1, 1, 1] give {0: two events, 1: three events}. Rows must be
	/// sorted by type, because a type that reappears later makes Add throw.
	/// </summary>
	private void LoadTutorialJson()
	{
		TutorialContainer = new Dictionary<TutorialView.TutorialEvent.Type, List<TutorialView.TutorialEvent>>();

		var tutorial = OMTUtility.LoadJsonAsset("jsondata", "Tutorial");

		TutorialView.TutorialEvent.Type? type = null;
		List<TutorialView.TutorialEvent> datas = null;
        for (int i = 0; i < tutorial.Count; i++)
        {
            var td = new TutorialView.TutorialEvent();

            td.type = (TutorialView.TutorialEvent.Type)tutorial[i].GetField("Type").str.ToInt();
            // On the first row type is still null, so a list is always started there.
            if (td.type != type || type == null)
            {
                if (datas != null)
                {
                    TutorialContainer.Add(datas[0].type, datas);
                }

                datas = new List<TutorialView.TutorialEvent>();
                type = td.type;
            }

            td.step = tutorial[i].GetField("Step").str.ToInt();
            td.isPortrait = tutorial[i].GetField("IsPortrait").str.ToBoolean();
            td.spritePortrait = tutorial[i].GetField("PortraitSprite").str;
            td.stringPortrait = tutorial[i].GetField("PortraitStringID").str.ToUnsignedLong();
            td.isBox = tutorial[i].GetField("IsBox").str.ToBoolean();
            td.isArrow = tutorial[i].GetField("IsArrow").str.ToBoolean();
            td.arrowDirection = (TutorialView.TutorialEvent.Direction)tutorial[i].GetField("ArrowDirection").str.ToInt();
            td.objectName = tutorial[i].GetField("ObjectName").str;
            td.objectType = (TutorialView.TutorialEvent.ObjectType)tutorial[i].GetField("ObjectType").str.ToInt();
            td.timeScale = tutorial[i].GetField("TimeScale").str.ToFloat();
            td.isDim = tutorial[i].GetField("IsDim").str.ToBoolean();
            td.endCondition = (TutorialView.TutorialEvent.Condition)tutorial[i].GetField("EndCondition").str.ToInt();
            td.endAction = (TutorialView.TutorialEvent.Action)tutorial[i].GetField("EndAction").str.ToInt();
            td.endAmount = tutorial[i].GetField("ActionAmount").str.ToInt();
            datas.Add(td);
        }
        TutorialContainer.Add(datas[0].type, datas);
    }

	/// <summary>
	/// Each row is one attack. Rows sharing a BossId are appended to that boss's list in file
	/// order.
	/// </summary>
	private void LoadBossAttackInfoJson()
	{
		var attackInfo = OMTUtility.LoadJsonAsset("jsondata", "BossAttackInfo");
		
		for (int i = 0; i < attackInfo.Count; i++)
		{
			ulong bossId = attackInfo[i].GetField("BossId").str.ToUnsignedLong();

			string[] firePointList = attackInfo[i].GetField("FirePoints").str.Replace(" " , string.Empty).Split(',');
			string[] startObjectIdList = attackInfo[i].GetField("StartObjectIds").str.Replace(" " , string.Empty).Split(',');
			string[] startObjectCountList = attackInfo[i].GetField("StartObjectCounts").str.Replace(" " , string.Empty).Split(',');
			string[] completeObjectIdList = attackInfo[i].GetField("CompleteObjectIds").str.Replace(" " , string.Empty).Split(',');
			string[] completeObjectCountList = attackInfo[i].GetField("CompleteObjectCounts").str.Replace(" " , string.Empty).Split(',');

			int[] firePoints = new int[firePointList.Length];
			ulong[] startObjectIds = new ulong[startObjectIdList.Length];
			int[] startObjectCounts = new int[startObjectCountList.Length];
			ulong[] completeObjectIds = new ulong[completeObjectIdList.Length];
			int[] completeObjectCounts = new int[completeObjectCountList.Length];

			for(int j = 0; j < firePoints.Length; j++)
			{
				firePoints[j] = firePointList[j].ToInt();
			}
			for(int j = 0; j < startObjectIds.Length; j++)
			{
				startObjectIds[j] = startObjectIdList[j].ToUnsignedLong();
				// An empty cell splits into a single empty string. That makes the whole array null
				// on the first iteration, so null means "none" while "3, 4" gives [3, 4].
				// FirePoints has no such check and always stays an array.
				if(startObjectIdList[0] == string.Empty)
				{
					startObjectIds = null;
					break;
				}
			}
			for(int j = 0; j < startObjectCounts.Length; j++)
			{
				startObjectCounts[j] = startObjectCountList[j].ToInt();
				if(startObjectCountList[0] == string.Empty)
				{
					startObjectCounts = null;
					break;
				}
			}
			for(int j = 0; j < completeObjectIds.Length; j++)
			{
				completeObjectIds[j] = completeObjectIdList[j].ToUnsignedLong();
				if(completeObjectIdList[0] == string.Empty)
				{
					completeObjectIds = null;
					break;
				}
			}
			for(int j = 0; j < completeObjectCounts.Length; j++)
			{
				completeObjectCounts[j] = completeObjectCountList[j].ToInt();
				if(completeObjectCountList[0] == string.Empty)
				{
					completeObjectCounts = null;
					break;
				}
			}

			BossAttackInfo info = new BossAttackInfo
			(
					bossId,
					attackInfo[i].GetField("IsInstant").str.ToBoolean(),
					(BossAttackInfo.AttackTargetType)attackInfo[i].GetField("TargetType").str.ToInt(),
					attackInfo[i].GetField("IsDestructiable").str.ToBoolean(),
					attackInfo[i].GetField("IsMeze").str.ToBoolean(),
					firePoints,
					startObjectIds,
					startObjectCounts,
					completeObjectIds,
					completeObjectCounts,
					attackInfo[i].GetField("ShelterDamage").str.ToInt()
			);

			// Creates the per-boss list on the first row for that boss.
			if(!BossAttackInfoPresets.ContainsKey(bossId))
			{
				BossAttackInfoPresets.Add(bossId, new List<BossAttackInfo>());
			}

			BossAttackInfoPresets[bossId].Add(info);
		}
	}

	private void LoadShopPackageJson()
	{
		var shops = OMTUtility.LoadJsonAsset("jsondata", "ShopPackages");
		for (int i = 0; i < shops.Count; i++)
		{
			ShopPackageItem data = new ShopPackageItem();
			data.Id = shops[i].GetField("Id").str.ToUnsignedLong();
			data.IconId = shops[i].GetField("IconId").str.ToUnsignedLong();
			data.Name = GetString(shops[i].GetField("NameId").str.ToUnsignedLong());
			// Uses string.Empty as the fallback, so a missing description becomes an empty string
			// rather than the error placeholder.
			data.Discription = GetString(shops[i].GetField("DiscriptionId").str.ToUnsignedLong(), string.Empty);
			data.ShopCategory = shops[i].GetField("ShopCategory").str.ToInt();		
			data.Visible = (ShopPackageItem.VisibleCode)shops[i].GetField("IsVisible").str.ToInt();
			data.priceType = (ShopPackageItem.PriceType)shops[i].GetField("PriceType").str.ToInt();	
			data.Price = shops[i].GetField("Price").str.ToFloat();
			data.PurchaseLimit = shops[i].GetField("PurchaseLimit").str.ToInt();	
			data.purchaseLimitResetType = (ShopPackageItem.PurchaseLimitResetType)shops[i].GetField("PurchaseLimitResetType").str.ToInt();
			string[] contentIds = shops[i].GetField("ContentIds").str.Replace(" " , string.Empty).Split(',');
			string[] dateDurations = shops[i].GetField("DateDurationByIds").str.Replace(" " , string.Empty).Split(',');
			string[] quantities = shops[i].GetField("QuantityByIds").str.Replace(" " , string.Empty).Split(',');

			ShopPackageContentItem[] contentItems = new ShopPackageContentItem[contentIds.Length];
			for(int j = 0; j < contentItems.Length; j++)
			{
				ulong packageId = data.Id;
				ulong contentId = contentIds[j].ToUnsignedLong();
				int dateDuration = 0;
				// Missing durations or quantities default to 0. For example, ContentIds "1,2" with
				// QuantityByIds "5" give quantities 5 and 0.
				if(dateDurations.Length > j) 
				{
					dateDuration = dateDurations[j].ToInt();
				}
				else
				{
					dateDuration = 0;
				}
				int quantity = 0;
				if(quantities.Length > j) 
				{
					quantity = quantities[j].ToInt();
				}
				else
				{
					quantity = 0;
				}
				contentItems[j] = new ShopPackageContentItem(packageId, contentId, dateDuration, quantity);
				// An empty ContentIds cell leaves ContentItems null instead of one item with id
				// parsed from "".
				if(contentIds[0] == string.Empty)
				{
					contentItems = null;
					break;
				}
			}
			data.ContentItems = contentItems;
			ShopPackages.Add(data.Id, data); 
		}

		// Snapshot used by GetShopPackageIds; it is taken only here, so packages added later
		// aren't listed.
		ShopPackageKeys = ShopPackages.Keys.ToArray();
	}

	private void LoadItemJson()
	{
		var items = OMTUtility.LoadJsonAsset("jsondata", "Item");
		for (int i = 0; i < items.Count; i++)
		{
			ulong id = items[i].GetField("Id").str.ToUnsignedLong() ;
			// The name is resolved to text, while Description is kept as a string id.
			string name = GetString(items[i].GetField("Name").str.ToUnsignedLong());
			Items.Add(id, 
				new Item(id,
					items[i].GetField("Category").str.ToInt(),
					items[i].GetField("IconId").str.ToUnsignedLong(),
					name,
					items[i].GetField("Description").str.ToUnsignedLong(),
					items[i].GetField("QuantityGroupPer").str.ToInt()
				)
			);

			if(Items[id] == null) {
				Debug.LogError("Cannot Find Item ::" + id);
			}
		}
	}

	private void LoadForceMetalJson()
	{
		var items = OMTUtility.LoadJsonAsset("jsondata", "ForceMetal");

		for (int i = 0; i < items.Count; i++)
		{
			// Keyed by ItemId, so each force metal shares its id with an item.
			ulong id = items[i].GetField("ItemId").str.ToUnsignedLong() ;
			float value = items[i].GetField("Value").str.ToFloat() ;
			int consumeAttackCount = items[i].GetField("ConsumeAttackCount").str.ToInt();
			string[] consumptions = items[i].GetField("Consumptions").str.Replace(" " , string.Empty).Split(',');
			int[] arrayOfConsumptions = new int[consumptions.Length];

			for(int j = 0; j < consumptions.Length; j++)
			{
				arrayOfConsumptions[j] = consumptions[j].ToInt();
			}

			ulong effectId = items[i].GetField("EffectId").str.ToUnsignedLong();

			ForceMetals.Add(id, 
				new ForceMetal(id,
					value,
					consumeAttackCount,
					arrayOfConsumptions,
					effectId
				)
			);

			// Reads Items directly, which relies on LoadItemJson having run first, as LoadJson's
			// order ensures.
			if(Items[id] == null) {
				Debug.LogError("Cannot Find ForceMetal's owner Item ::" + id);
			}
		}
	}

	private void LoadAttendanceRewardJson()
	{
		var rewards = OMTUtility.LoadJsonAsset("jsondata", "AttendanceRewards");
		for (int i = 0; i < rewards.Count; i++)
		{
			int attendanceCount = rewards[i].GetField("AttendanceCount").str.ToInt();
			ulong itemId = rewards[i].GetField("ItemId").str.ToUnsignedLong();
			int quantity = rewards[i].GetField("Quantity").str.ToInt();

			AttendanceRewards.Add(new AttendanceReward(attendanceCount, itemId, quantity));
		}
	}

	private void LoadClassInfoJson()
	{
		// List order is file order; GetClassNameInfo indexes it by chapter minus one.
		var infos = OMTUtility.LoadJsonAsset("jsondata", "ClassNames");
		for (int i = 0; i < infos.Count; i++)
		{
			string className = GetString(infos[i].GetField("ClassNameId").str.ToUnsignedLong());
			int maxLevel = infos[i].GetField("MaxLevel").str.ToInt();

			ClassNames.Add(new ClassNameInfo( className, maxLevel));
		}
	}

	private void LoadAdsRewardsJson()
	{
		var rewards = OMTUtility.LoadJsonAsset("jsondata", "AdsRewards");
		for (int i = 0; i < rewards.Count; i++)
		{
			// AdsReward parses its own JSON row.
			AdsRewards.Add(new AdsReward(rewards[i]));
		}
	}

	private void LoadBodyInfoJson()
    {
		var infos = OMTUtility.LoadJsonAsset("jsondata", "BodyInfo");
		for (int i = 0; i < infos.Count; i++)
		{
			BodyInformation info = new BodyInformation(infos[i]);
			// Indexes Strings directly instead of using GetString, so an unknown name or
			// description id throws rather than giving a placeholder, and ulong.Parse throws on
			// non-numeric text.
			info.Name = Strings[ulong.Parse(infos[i].GetField("NameId").str)];
			info.Description = Strings[ulong.Parse(infos[i].GetField("DescriptionId").str)];
			BodyInfoContainer.Add(info.BodyId, info);
		}
	}

	private void LoadGrowthModeCutsceneImageJson()
    {
		GrowthCutsceneInfoContainer = new Dictionary<string, GrowthModeCutsceneInfo>();
		var infos = OMTUtility.LoadJsonAsset("jsondata", "GrowthModeCutsceneInfo");
		for (int i = 0; i < infos.Count; i++)
		{
			// Each row is wrapped separately so a row that fails to parse, or repeats a key, is
			// logged and skipped while the rest still load.
			try
			{
				GrowthModeCutsceneInfo info = new GrowthModeCutsceneInfo(infos[i]);
				GrowthCutsceneInfoContainer.Add(info.Key, info);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			
		}
	}

	#endregion

	public static RankInfo[] SavedRankInfo;
	public static RankInfo[] LoadedRankInfo;

	#region DefaultEquippedWeapon

	/// <summary>
	/// Indexed by User.Instance.BodyId in GetMainGameEquippedWeapon, GetLastWeapon&lt;T&gt; and
	/// AutoTargetCommonWeaponId, so BodyId must be 0 to 3.
	/// </summary>
	public static readonly ulong[] DefaultEquippedMainGameWeaponIds = new ulong[]{ 
		300000077, // Kevinne
		300000001, // Siyeon
		300000153, // William
		300000229 };   // Marco

	/// <summary>
	/// Fallback costume ids chosen by class in GetEquippedCostume when the equipped id is unknown.
	/// </summary>
	public const ulong DefaultSiyeonCostumeId = 801000023;
	public const ulong DefaultMarcoCostumeId = 1100000000;
	public const ulong DefaultWilliamCostumeId = 1200000000;
	public const ulong DefaultKevineCostumeId = 1300000000;

	#endregion
	public static float TouchFeverDamageRate = 2.5f;
	public static float GrenadeDefaultDamageRate = 2.5f;

	/// <summary>
	/// Per-body attack ranges read by AttackRange, in the same BodyId order as
	/// DefaultEquippedMainGameWeaponIds.
	/// </summary>
	private static float[] _attackRanges = new float[] { 65f, 90f, 55f, 60f };

}
