/*
 * Keeps the player's game state in one lazily created singleton: currencies, level and VIP data,
 * quests, missions, weapons, pets, stats, costumes, shop packages, inventory items, posts,
 * attendance and ad counters. Server records arrive as DynamoDB attribute maps through the
 * Update...List methods, which rebuild the matching collection, and UserInfoUpdate copies the
 * scalar fields. Most setters and mutators end in NotifyValuesChanged, which fires OnValuesChange
 * so subscribed UI can refresh. Save writes a subset of state (clear logs, auto mode, force-metal
 * attack counts, attendance, posts, ad counters, ranking) as JSON into PlayerPrefs, and Load, run
 * by the constructor on the first Instance read, restores it. Item grants funnel through
 * AddQuantityOfItem, which routes by the id's leading part (id / 100000000) to pets, costumes or
 * stacked inventory entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Amazon.DynamoDBv2.Model;
using LorsaRio.Utility;
using UnityEngine.SceneManagement;

// 게임데이터에 대한 정의 c
public class User
{
    public static string Email;

    /// <summary>
    /// The number of values here sizes the per-body arrays below, and BodyId indexes them, so a new
    /// value adds a slot to each of those arrays.
    /// </summary>
    public enum ClassType
    {
        Kevine,
        Siyeon,
        William,
        Marco
    }

    /// <summary>
    /// Passed to GameData.GetStatValue; None is -1 so that AttackPower and the values after it run
    /// 0, 1, 2 and so on.
    /// </summary>
    public enum StatType
    {
        None = -1,
        AttackPower = 0,
        AttackSpeed,
        CriticalDamage,
        CriticalRate,
        KnockbackPower,
        BuyCostReduce,
        QuestTimeReduce,
        RescueTime,
        TimeslipExpGain,
        BaseWeaponPower,
        BaseQuestReward,
        LobbyMonsterKillReward,
        LobbyMonsterSpawnTime,
        HealthPercent,
        PetBuyCostReduce,
        BaseMissionReward,
        BaseDefenceKey,
        BaseScrambleKey,
        BossHealth,
        PetHealth,
        AttackRange,
        HealthConstant,
        TouchAttackPower,
        TouchAttackPowerBoss,
        GrenadeCount,
        GrenadePower,
        ReduceMonsterMoveSpeed,
        NextGroupSpawnTime
    }

    /// <summary>
    /// ToString of these values is used as the JSON key in Save and Load, so renaming a value
    /// changes the key and data saved under the old name is no longer read back.
    /// </summary>
    public enum UserPropertyCategory
    {
        FirstLogin,
        UserName,
        BodyId,
        Chapter,
        Exp,
        Gem,
        Relic,
        UserQuests,
        UserWeapons,
        UserStats,
        UserMissions,
        MonsterKillCountTotal,
        UserCostumes,
        EquippedCostume,
        UserPets,
        EquippedPets,
        DailyClearLog,
        WeeklyClearLog,
        MonthlyClearLog,
        VipPoint,
        VipLevel,
        IsVipDailyReward,
        IsVipRateUpRewards,
        IsAutoMode,
        IsEndlessBoss,
        TutorialClear,
        UserItmes,
        UserShopPackages,
        EquippedForceMetal,
        AttackCountForceMetal,
        UserPosts,
        AttendanceCount,
        ReceivedAttendanceRewards,
        TotalExp,
        Act,
        Level,
        IsUseForceMetal,
        AdsTotalRemainCount,
        AdsRemainCounts,
        AdsCountResetTime,
        TimeOfFirstUnityAdPlayed,
        RankingDatas
    }

    /// <summary>
    /// Upper bound for every VIP level clamp; the VIP rate-up flag array is sized VipLevelMax + 1
    /// so that levels 0 through 10 can index it.
    /// </summary>
    public const int VipLevelMax = 10;

    /// <summary>
    /// Base value that MaxHealth scales by the HealthPercent stat.
    /// </summary>
    private const double GeneralMaxHealth = 1000.0;

    /// <summary>
    /// Created by the Instance getter on first read; the constructor's Load runs at that moment.
    /// </summary>
    private static User _instance;

    // 값이 변경될 때 유저의 값을 확인하고 싶은 UI 에서 연결해주면 됨
    public System.Action OnValuesChange;

    /// <summary>
    /// Starts at 1, not 0, until something sets Act.
    /// </summary>
    private int _iAct = 1; // Act
    private bool _isVipDailyReward;
    private bool _isAutoMode;

    /// <summary>
    /// One equipped costume id per ClassType value, read with BodyId as the index.
    /// </summary>
    private ulong[] _ulEquippedCostumeIdArray = new ulong[Enum.GetValues(typeof(ClassType)).Length];
    /// <summary>
    /// Four pet slots, filled in fixed order 0 to 3 by UserInfoUpdate.
    /// </summary>
    private ulong[] _ulEquippedPetArray = new ulong[4];
    private bool _isUseForceMetal;

    /// <summary>
    /// Equipped force-metal item id per body; 0 marks an empty slot, which is what
    /// UnEquipForceMetal writes.
    /// </summary>
    private ulong[] _equippedForceMetals = new ulong[Enum.GetValues(typeof(ClassType)).Length];
    /// <summary>
    /// Attacks counted since the last force-metal consumption per body;
    /// UpdateForceMetalCurrentBodyId sets it back to 0 each time it consumes.
    /// </summary>
    private int[] _attackCountForceMetals = new int[Enum.GetValues(typeof(ClassType)).Length];

    /// <summary>
    /// Stays null until UpdateUserVipRewardList or the IsVipRateUpRewards setter assigns it.
    /// </summary>
    private bool[] _isVipRateUpRewards;
    /// <summary>
    /// Stays null until UpdateUserTutorialList or the IsTutorialClear setter assigns it.
    /// </summary>
    private bool[] _isTutorialClear;

    /// <summary>
    /// The Set... methods for quests, missions, weapons and stats replace the whole entry with a
    /// new object rather than editing it.
    /// </summary>
    private Dictionary<ulong, UserQuest> _userQuests = new Dictionary<ulong, UserQuest>();
    private Dictionary<ulong, UserWeapon> _userWeapons = new Dictionary<ulong, UserWeapon>();
    private Dictionary<ulong, UserMission> _userMissions = new Dictionary<ulong, UserMission>();
    private Dictionary<ulong, UserPet> _userPets = new Dictionary<ulong, UserPet>();
    private Dictionary<ulong, UserStat> _userStats = new Dictionary<ulong, UserStat>();
    private Dictionary<ulong, UserCostume> _userCostumes = new Dictionary<ulong, UserCostume>();
    /// <summary>
    /// Keyed by shop package id; the record holds purchase and delivery counts plus the creation
    /// and last delivery times used by the reset and daily delivery rules.
    /// </summary>
    private Dictionary<ulong, UserShopPackageItem> _userShopPackageItem = new Dictionary<ulong, UserShopPackageItem>();
    private List<UserPost> _userPostList = new List<UserPost>();

    /// <summary>
    /// A list rather than a dictionary because one item id can own several stacks, each capped at
    /// its QuantityGroupPer; GetQuantityOfItem sums them.
    /// </summary>
    public List<UserItem> UserItems = new List<UserItem>();

    /// <summary>
    /// OnPostReceive drops the oldest posts once the list grows past this count.
    /// </summary>
    public const int MaxPostCount = 50;

    /// <summary>
    /// Stays null until the ReceivedAttendanceRewards getter or Load creates it.
    /// </summary>
    private bool[] _receivedAttendanceRewards;

    private string _strUserName;
    private int _iBodyId = 0; // BodyId;
    private int _iChapter;
    private int _iLevel;
    private int _iVipLevel = 0;
    private int _attendanceCount;

    /// <summary>
    /// Shared limit across every ad type; refilled to GameData.MaxTotalAdsLimit by UpdateRemainAds.
    /// </summary>
    private int _adsTotalRemainCount;

    /// <summary>
    /// Current experience; _dTotalExp below only grows through the Exp setter's increases.
    /// </summary>
    private double _dExp;
    private double _dTotalExp;
    private double _dGem;
    private double _dRelic;
    private int _iBlueGem;

    /// <summary>
    /// Set back to the body's default weapon id at the end of Timeslip and WarpTimeSlip.
    /// </summary>
    private ulong _ulMainGameEquippedWeaponId = 0;

    // Transform.GetSiblingIndex를 사용하여 인덱스로 변환해서 사용하면 리스트에 대로 바로 연동
    // EnumAdsList 값을 이용해야 함!!
    private List<int> _adsRemainCounts = new List<int>();

    /// <summary>
    /// Stamped when UpdateRemainAds refills; saved and loaded, but the refill decision reads
    /// _timeOfFirstUnityAdPlayed instead.
    /// </summary>
    private DateTime _adsCountResetTime;

    // 진입 후 최초의 Unity 광고 시청시간.
    // 쿨타임 확인에 사용됨.
    private DateTime _timeOfFirstUnityAdPlayed;

    private ulong _ulVipPoint = 0;

    /// <summary>
    /// Private so that Instance is the only way to create the object; Load restores PlayerPrefs
    /// data at that point and touches DummyServer.Instance and GameData statics.
    /// </summary>
    private User()
    {
        Load();
    }

    /// <summary>
    /// These five counters are rebuilt by ClearUserCostumeCount followed by
    /// CalculateUserCostumeCount, which only adds to them.
    /// </summary>
    public int CommonCostumeCount { get; set; }
    public int PremiumCostumeCount { get; set; }
    public int RareCostumeCount { get; set; }
    public int LegendCostumeCount { get; set; }
    public int TotalCostumeLevel { get; set; }

    /// <summary>
    /// Creates the single User on first read and hands back that same object afterwards.
    /// </summary>
    public static User Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new User();
            }
            return _instance;
        }
    }

    #region AWS User Info Update && Set

    /// <summary>
    /// Allocates one flag per record and writes each one at its Id, so the ids are expected to run
    /// 0 to Count - 1; with three records the ids must be 0, 1 and 2, and an id of 3 would fall
    /// outside the array. Does not notify listeners.
    /// </summary>
    public void UpdateUserTutorialList(List<Dictionary<string, AttributeValue>> itemList)
    {
        _isTutorialClear = new bool[itemList.Count];
        foreach (var value in itemList)
        {
            // Here Id is read from the numeric (N) attribute, while the other list loaders read Id
            // as a string (S) and parse it.
            var id = ConvertUtility.ToInt(value["Id"].N);
            var isClear = value["IsClear"].BOOL;
            _isTutorialClear[id] = isClear;
        }
    }

    #endregion

    #region Prop

    public bool[] IsTutorialClear
    {
        get { return _isTutorialClear; }
        set
        {
            _isTutorialClear = value;
            NotifyValuesChanged();
        }
    }

    /// <summary>
    /// Read only; it grows through the Exp setter and is replaced wholesale by UserInfoUpdate.
    /// </summary>
    public double TotalExp
    {
        get { return _dTotalExp; }
    }

    public float CriticalRate
    {
        get { return GameData.Instance.GetStatValue(StatType.CriticalRate); }
    }

    /// <summary>
    /// Scales the fractional stat to percent, so a CriticalRate of 0.25 gives 25.
    /// </summary>
    public float CriticalRatePercent
    {
        get { return CriticalRate * 100f; }
    }

    public float CriticalDamagePercent
    {
        // Adds a 1.5 base to the stat value, so a CriticalDamage stat of 0.3 gives 1.8.
        get { return GameData.Instance.GetStatValue(StatType.CriticalDamage) + 1.5f; }
    }

    public string UserName
    {
        get { return _strUserName; }
        set
        {
            _strUserName = value;
            NotifyValuesChanged();
        }
    }

    public int BodyId
    {
        get { return _iBodyId; }
        set
        {
            _iBodyId = value;
            NotifyValuesChanged();
        }
    }

    public int Chapter
    {
        get { return _iChapter; }
        set
        {
            _iChapter = value;
            NotifyValuesChanged();
        }
    }

    public double MaxHealth
    {
        get
        {
            // 1000 + 1000 * HealthPercent + HealthConstant; with HealthPercent 0.2 and
            // HealthConstant 50 this gives 1000 + 200 + 50 = 1250.
            return GeneralMaxHealth +
                   GeneralMaxHealth * GameData.Instance.GetStatValue(StatType.HealthPercent) +
                   GameData.Instance.GetStatValue(StatType.HealthConstant);
        }
    }

    public double Exp
    {
        get { return _dExp; }
        set
        {
            // Only an increase adds to the lifetime total: going from 100 to 150 adds 50 to
            // _dTotalExp, while going from 150 down to 80 leaves it unchanged.
            if (_dExp < value)
            {
                _dTotalExp += value - _dExp;
            }

            _dExp = value;
            NotifyValuesChanged();
        }
    }

    //사실상 코인
    public double Gem
    {
        get { return _dGem; }
        set
        {
            _dGem = value;
            NotifyValuesChanged();
        }
    }

    public double Relic
    {
        get { return _dRelic; }
        set
        {
            _dRelic = value;
            NotifyValuesChanged();
        }
    }

    public int BlueGem
    {
        get { return _iBlueGem; }
        set
        {
            _iBlueGem = value;
            NotifyValuesChanged();
        }
    }
    
    public int VipLevel
    {
        get { return _iVipLevel; }
        set
        {
            // Clamped to 0..VipLevelMax, so setting 15 stores 10.
            _iVipLevel = Mathf.Clamp(value, 0, VipLevelMax);
            // VipPoint is rewritten to the LevelUpPoint of VipInfos[level - 1], the entry below
            // the new level, or 0 at level 0; setting level 3 stores VipInfos[2].LevelUpPoint.
            // DeliverItemPackage raises VIP through this setter too.
            _ulVipPoint = _iVipLevel > 0 ? GameData.Instance.VipInfos[_iVipLevel - 1].LevelUpPoint : 0;
            NotifyValuesChanged();
        }
    }

    public ulong VipPoint
    {
        get { return _ulVipPoint; }
        set
        {
            _ulVipPoint = value;
            NotifyValuesChanged();
        }
    }

    public bool IsVipDailyReward
    {
        get { return _isVipDailyReward; }
        set
        {
            _isVipDailyReward = value;
            NotifyValuesChanged();
        }
    }

    public bool[] IsVipRateUpRewards
    {
        get { return _isVipRateUpRewards; }
        set
        {
            _isVipRateUpRewards = value;
            NotifyValuesChanged();
        }
    }

    public bool IsAutoMode
    {
        get { return _isAutoMode; }
        set
        {
            _isAutoMode = value;
            NotifyValuesChanged();
        }
    }

    public bool IsEndlessBossMode
    {
        get
        {
            // Derived from the chapter alone: chapter 6 and above counts as endless boss mode,
            // chapter 5 does not.
            return _iChapter > 5;
        }
    }

    public int Act
    {
        get { return _iAct; }
        set
        {
            _iAct = value;
            NotifyValuesChanged();
        }
    }

    public int Level
    {
        get { return _iLevel; }
        set
        {
            // The clamp bound comes from the class info for the current chapter, so when both
            // values change, set Chapter before Level.
            var classInfo = GameData.Instance.GetClassNameInfo(_iChapter);
            _iLevel = Mathf.Clamp(value, 0, classInfo.maxLevel);
            NotifyValuesChanged();
        }
    }

    #endregion

    #region User Quest

    /// <summary>
    /// Empties the quest table without notifying listeners.
    /// </summary>
    public void ResetUserQuests()
    {
        _userQuests.Clear();
    }

    /// <summary>
    /// Gives the type's default value when the id has no entry.
    /// </summary>
    public UserQuest GetUserQuest(ulong questId)
    {
        UserQuest userQuest;
        _userQuests.TryGetValue(questId, out userQuest);
        return userQuest;
    }

    /// <summary>
    /// Inserts or replaces the entry with a new UserQuest at the given level, then notifies.
    /// </summary>
    public void SetQuestLevel(ulong questId, int level)
    {
        if (_userQuests.ContainsKey(questId))
        {
            _userQuests[questId] = new UserQuest(questId, level);
        }
        else
        {
            _userQuests.Add(questId, new UserQuest(questId, level));
        }
        NotifyValuesChanged();
    }

    /// <summary>
    /// An existing entry is rebuilt with its current level; an unknown id is added at level 0;
    /// listeners are notified either way.
    /// </summary>
    public void SetQuestAwakedLevel(ulong questId)
    {
        if (_userQuests.ContainsKey(questId))
        {
            _userQuests[questId] = new UserQuest(questId, _userQuests[questId].level);
        }
        else
        {
            _userQuests.Add(questId, new UserQuest(questId, 0));
        }
        NotifyValuesChanged();
    }

    public void SetAutoQuest(ulong questId, bool isAutoQuest)
    {
        if (_userQuests.ContainsKey(questId))
        {
            _userQuests[questId] = new UserQuest(questId, _userQuests[questId].level);
        }
        else
        {
            _userQuests.Add(questId, new UserQuest(questId, 0));
        }
        NotifyValuesChanged();
    }

    #endregion

    #region User Mission

    /// <summary>
    /// Rebuilds the mission table from server records; a repeated Id would make Dictionary.Add
    /// throw. Does not notify listeners.
    /// </summary>
    public void UpdateUserMissionList(List<Dictionary<string, AttributeValue>> itemList)
    {
        _userMissions.Clear();
        foreach (var value in itemList)
        {
            var id = ConvertUtility.ToUnsignedLong(value["Id"].S);
            var count = ConvertUtility.ToDouble(value["MissionCount"].N);
            var isComplete = value["IsComplete"].BOOL;
            var isReward = value["IsReward"].BOOL;
            var missionValue = new UserMission(id, count, isComplete, isReward);
            _userMissions.Add(id, missionValue);
        }
    }

    /// <summary>
    /// Gives the type's default value when the mission has no entry.
    /// </summary>
    public UserMission GetUserMission(ulong missionId)
    {
        UserMission ret;
        _userMissions.TryGetValue(missionId, out ret);
        return ret;
    }

    /// <summary>
    /// Keeps the existing complete and reward flags; a new mission starts with both false.
    /// </summary>
    public void SetMissionCount(ulong missionId, double count)
    {
        if (_userMissions.ContainsKey(missionId))
        {
            _userMissions[missionId] = new UserMission(missionId, count, _userMissions[missionId].isComplete, _userMissions[missionId].isReward);
        }
        else
        {
            _userMissions.Add(missionId, new UserMission(missionId, count, false, false));
        }
        NotifyValuesChanged();
    }

    /// <summary>
    /// Keeps the existing count and reward flag; a new mission starts with count 0 and no reward.
    /// </summary>
    public void SetMissionComplete(ulong missionId, bool isComplete)
    {
        if (_userMissions.ContainsKey(missionId))
        {
            _userMissions[missionId] = new UserMission(missionId, _userMissions[missionId].count, isComplete, _userMissions[missionId].isReward);
        }
        else
        {
            _userMissions.Add(missionId, new UserMission(missionId, 0, isComplete, false));
        }
        NotifyValuesChanged();
    }

    /// <summary>
    /// Keeps the existing count and complete flag; a new mission starts with count 0 and not
    /// complete.
    /// </summary>
    public void SetMissionReward(ulong missionId, bool isReward)
    {
        if (_userMissions.ContainsKey(missionId))
        {
            _userMissions[missionId] = new UserMission(missionId, _userMissions[missionId].count, _userMissions[missionId].isComplete, isReward);
        }
        else
        {
            _userMissions.Add(missionId, new UserMission(missionId, 0, false, isReward));
        }
        NotifyValuesChanged();
    }

    /// <summary>
    /// Sets the mission back to count 0 with both flags false, adding it if missing; unlike the
    /// setters above it does not notify.
    /// </summary>
    public void ClearUserMission(ulong missionId)
    {
        if (_userMissions.ContainsKey(missionId))
        {
            _userMissions[missionId] = new UserMission(missionId, 0, false, false);
        }
        else
        {
            _userMissions.Add(missionId, new UserMission(missionId, 0, false, false));
        }
    }

    #endregion

    #region User Weapon

    /// <summary>
    /// Builds a fresh table seeded with every default main-game weapon at level 1; a repeated id in
    /// DefaultEquippedMainGameWeaponIds would make Add throw.
    /// </summary>
    public void ResetUserWeapons()
    {
        _userWeapons = new Dictionary<ulong, UserWeapon>();
        for (int i = 0; i < GameData.DefaultEquippedMainGameWeaponIds.Length; i++)
        {
            _userWeapons.Add(GameData.DefaultEquippedMainGameWeaponIds[i], new UserWeapon(GameData.DefaultEquippedMainGameWeaponIds[i], 1));
        }
    }

    public UserWeapon GetUserWeapon(ulong weaponId)
    {
        UserWeapon ret;
        _userWeapons.TryGetValue(weaponId, out ret);
        return ret;
    }

    /// <summary>
    /// Inserts or replaces the weapon entry at the given level, then notifies.
    /// </summary>
    public void SetWeaponLevel(ulong weaponId, int level)
    {
        if (_userWeapons.ContainsKey(weaponId))
        {
            _userWeapons[weaponId] = new UserWeapon(weaponId, level);
        }
        else
        {
            _userWeapons.Add(weaponId, new UserWeapon(weaponId, level));
        }
        NotifyValuesChanged();
    }

    /// <summary>
    /// An existing entry is rebuilt with its current level; an unknown id is added at level 0.
    /// </summary>
    public void SetWeaponAwakedLevel(ulong weaponId, int awakeLevel)
    {
        if (_userWeapons.ContainsKey(weaponId))
        {
            _userWeapons[weaponId] = new UserWeapon(weaponId, _userWeapons[weaponId].level);
        }
        else
        {
            _userWeapons.Add(weaponId, new UserWeapon(weaponId, 0));
        }
        NotifyValuesChanged();
    }

    public ulong EquippedMainGameWeaponId
    {
        get { return _ulMainGameEquippedWeaponId; }
        set
        {
            _ulMainGameEquippedWeaponId = value;
            NotifyValuesChanged();
        }
    }

    #endregion

    #region User Pet

    /// <summary>
    /// Pets loaded from the server are created with isChanged false, so they are not flagged as
    /// new.
    /// </summary>
    public void UpdateUserPetList(List<Dictionary<string, AttributeValue>> itemList)
    {
        _userPets.Clear();
        foreach (var value in itemList)
        {
            var id = ConvertUtility.ToUnsignedLong(value["Id"].S);
            var level = ConvertUtility.ToInt(value["PetLevel"].N);
            var petValue = new UserPet(id, level, false);
            _userPets.Add(id, petValue);
        }
    }

    public ulong[] EquippedPetArray
    {
        get { return _ulEquippedPetArray; }
        set
        {
            _ulEquippedPetArray = value;
            NotifyValuesChanged();
        }
    }

    public UserPet GetUserPet(ulong petId)
    {
        UserPet ret;
        _userPets.TryGetValue(petId, out ret);
        return ret;
    }

    /// <summary>
    /// Always marks the pet as changed, then refreshes the pet-driven stat tied to its matching
    /// ability. GetPet must return an entry for this id.
    /// </summary>
    public void SetPetLevel(ulong petId, int level)
    {
        if (_userPets.ContainsKey(petId))
        {
            _userPets[petId] = new UserPet(petId, level, true);
        }
        else
        {
            _userPets.Add(petId, new UserPet(petId, level, true));
        }
        _userPets[petId].isChanged = true;

        var petData = GameData.Instance.GetPet(petId);
        var abilityData = petData.Abilities.Find(x => x.Id / 100000000 == 7); // Count up 특성
        // Find returns only the first matching ability; when the pet has none, no stat is
        // recalculated.
        if (abilityData != null)
        {
            var stat = GameData.Instance.GetStat(abilityData.Id);
            stat.SetPetStatValue();
        }

        NotifyValuesChanged();
    }

    /// <summary>
    /// True as soon as any owned pet has its isChanged flag set; an empty table gives false.
    /// </summary>
    public bool IsChangedUserPets()
    {
        foreach (var item in _userPets)
        {
            if (item.Value.isChanged)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Asks GameData about each owned pet and returns true on the first one that can level up.
    /// </summary>
    public bool IsCanLevelUpPets()
    {
        foreach (var item in _userPets)
        {
            var petValue = GameData.Instance.GetPet(item.Value.id);
            if (petValue.CanLevelup)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Sets the flag on every pet; listeners are not notified.
    /// </summary>
    public void SetChangeValueUserPets(bool value)
    {
        foreach (var item in _userPets)
        {
            if (item.Value.isChanged != value)
            {
                item.Value.isChanged = value;
            }
        }
    }

    #endregion

    #region User Stat

    /// <summary>
    /// Rebuilds the stat table from server records; a repeated Id would make Dictionary.Add throw.
    /// </summary>
    public void UpdateUserStatList(List<Dictionary<string, AttributeValue>> itemList)
    {
        _userStats.Clear();
        foreach (var value in itemList)
        {
            var id = ConvertUtility.ToUnsignedLong(value["Id"].S);
            var level = ConvertUtility.ToInt(value["StatLevel"].N);
            var statValue = new UserStat(id, level);
            _userStats.Add(id, statValue);
        }
    }

    /// <summary>
    /// A stat the user never upgraded reads as level 0.
    /// </summary>
    public int GetStatLevel(ulong id)
    {
        if (_userStats.ContainsKey(id))
        {
            return _userStats[id].level;
        }
        return 0;
    }

    /// <summary>
    /// Inserts or replaces the stat entry, then notifies.
    /// </summary>
    public void SetStatLevel(ulong id, int level)
    {
        if (_userStats.ContainsKey(id))
        {
            _userStats[id] = new UserStat(id, level);
        }
        else
        {
            _userStats.Add(id, new UserStat(id, level));
        }
        NotifyValuesChanged();
    }

    #endregion

    #region User Shop Package

    /// <summary>
    /// Times are parsed with Convert.ToDateTime under the current culture, so a malformed time
    /// string throws and stops the rebuild partway.
    /// </summary>
    public void UpdateUserPackageList(List<Dictionary<string, AttributeValue>> itemList)
    {
        _userShopPackageItem.Clear();
        foreach (var value in itemList)
        {
            var id = ConvertUtility.ToUnsignedLong(value["Id"].S);
            var deliveredCount = ConvertUtility.ToInt(value["DeliveredCount"].N);
            var purchaseCount = ConvertUtility.ToInt(value["PurchasedCount"].N);
            var deliveredTime = Convert.ToDateTime(value["DeliveredTime"].S);
            var createdTime = Convert.ToDateTime(value["CreatedTime"].S);
            var shopValue = new UserShopPackageItem(id, createdTime, deliveredTime, deliveredCount, purchaseCount);
            _userShopPackageItem.Add(id, shopValue);
        }
    }

    public bool UserShopPackageDeliverUpdated { get; private set; }

    public UserShopPackageItem GetUserShopPackageItem(ulong id)
    {
        UserShopPackageItem ret;
        _userShopPackageItem.TryGetValue(id, out ret);
        return ret;
    }

    /// <summary>
    /// A package never bought counts as 0 purchases.
    /// </summary>
    public int GetUserShopPackagePurchasedCount(ulong id)
    {
        if (_userShopPackageItem.ContainsKey(id) == false)
        {
            return 0;
        }
        return _userShopPackageItem[id].purchasedCount;
    }

    /// <summary>
    /// GetShopPackage must return an entry here, since its PurchaseLimit is read whenever a record
    /// exists.
    /// </summary>
    public bool IsShopPackagePurchasable(ulong id)
    {
        var shopItem = GameData.Instance.GetShopPackage(id);

        // 구매 제한 : 구매한 아이템 횟수 < 상점 아이템 제한 횟수
        if (_userShopPackageItem.ContainsKey(id))
        {
            // With a limit of 3, a package bought 3 times is no longer purchasable; a limit of -1
            // lets it be bought any number of times.
            return _userShopPackageItem[id].purchasedCount < shopItem.PurchaseLimit || shopItem.PurchaseLimit == -1;
        }

        return true;
    }

    /// <summary>
    /// Every purchase stamps both times with now and sets deliveredCount to 0, which restarts the
    /// 30-day MonthForPurchased window and holds off daily delivery until a later calendar day.
    /// </summary>
    public void SetUserShopPackageItemPurchased(ulong id)
    {
        if (_userShopPackageItem.ContainsKey(id) == false)
        {
            _userShopPackageItem.Add(id, new UserShopPackageItem(id, DateTime.Now, DateTime.Now, 0, 1));
        }
        else
        {
            _userShopPackageItem[id] = new UserShopPackageItem(id, DateTime.Now, DateTime.Now, 0, _userShopPackageItem[id].purchasedCount + 1);
        }
    }

    public void SetUserShopPackageItemDelivered(ulong id)
    {
        if (_userShopPackageItem.ContainsKey(id) == false)
        {
            _userShopPackageItem.Add(id, new UserShopPackageItem(id, DateTime.Now, DateTime.Now, _userShopPackageItem[id].deliveredCount, _userShopPackageItem[id].purchasedCount));
        }
        else
        {
            // Only deliveredTime moves to now, so UpdateUserShopPackageDeliver will not deliver
            // this package again until the next calendar day.
            _userShopPackageItem[id] = new UserShopPackageItem(id, _userShopPackageItem[id].createdTime, DateTime.Now, _userShopPackageItem[id].deliveredCount, _userShopPackageItem[id].purchasedCount);
        }
    }

    /// <summary>
    /// Unknown ids are ignored.
    /// </summary>
    public void DeleteUserShopPackage(ulong id)
    {
        if (_userShopPackageItem.ContainsKey(id) == false)
        {
            return;
        }
        _userShopPackageItem.Remove(id);
    }

    /// <summary>
    /// 접속 시 유저의 보상 내역을 확인하는 곳
    /// </summary>
    public void UpdateUserShopPackageDeliver()
    {
        if (UserShopPackageDeliverUpdated)
        {
            UserShopPackageDeliverUpdated = true;
        }

        // Loops over a copy because the reset cases below remove entries, which would break
        // enumeration of the live dictionary.
        foreach (var p in new List<KeyValuePair<ulong, UserShopPackageItem>>(_userShopPackageItem))
        {
            var data = GameData.Instance.GetShopPackage(p.Key);
            if (data.purchaseLimitResetType == ShopPackageItem.PurchaseLimitResetType.NoReset)
            {
            }
            else
            {
                // 갱신이 필요한지 체크함.
                switch (data.purchaseLimitResetType)
                {
                    // Whenever this runs on the first day of a month, the record is dropped, which
                    // clears its purchase count.
                    case ShopPackageItem.PurchaseLimitResetType.FirstDayOfMonth:
                        if (DateTime.Now.Date.Day == 1)
                        {
                            _userShopPackageItem.Remove(p.Key);
                        }
                        break;
                    case ShopPackageItem.PurchaseLimitResetType.MonthForPurchased:
                        // Measured from today's midnight, so a record created 30 days ago at 15:00
                        // gives 29.375 days and is only removed on the next day.
                        if ((DateTime.Now.Date - p.Value.createdTime).TotalDays >= 30)
                        {
                            _userShopPackageItem.Remove(p.Key);
                        }
                        break;
                }
            }

            // 구매 후 24시간이 경과하면 그 다음날부터 매일 아이템을 공급함.
            if (p.Value.deliveredTime.Date < DateTime.Now.Date && _userShopPackageItem.ContainsKey(p.Key))
            {
                // The ContainsKey check skips records that a reset above just removed; p.Value is
                // the snapshot taken before any change in this pass.
                PeriodicDeliverShopItem(p.Value.id);
            }
        }
    }

    public void PeriodicDeliverShopItem(ulong id)
    {
        var shopItem = GameData.Instance.GetShopPackage(id);
        var userShopItem = GetUserShopPackageItem(id);
        // Stops once deliveredCount has reached the package's PurchaseLimit.
        if (shopItem.PurchaseLimit <= userShopItem.deliveredCount)
        {
            return;
        }
        for (int i = 0; i < shopItem.ContentItems.Length; i++)
        {
            if (shopItem.ContentItems[i].dateDuration == 0)
            {
                continue;
            }

            // 매일 Periodic 아이템이 들어오는 이유로 Day 가 0으로 설정되어있는 것을 제외하고는 Process 를 거치지 않음
            DeliverItemPackage(shopItem.ContentItems[i].itemPackage);
        }

        // Stamps the delivery time so the same package is not delivered twice on one calendar day.
        SetUserShopPackageItemDelivered(id);
    }

    /// <summary>
    /// Normal items go through AddQuantityOfItem; the special types are added through their
    /// property setters, so each one notifies, Exp also raises TotalExp, and VipLevel goes through
    /// its clamp and point reset. Item types not listed in the switch do nothing.
    /// </summary>
    public void DeliverItemPackage(ItemPackage itemPackage, ulong shopPackageId = 0)
    {
        if(itemPackage.ItemType == ItemPackage.SpecialItemType.NormalItem)
        {
            AddQuantityOfItem(itemPackage.itemId, itemPackage.quantity);
            // These leading parts are the same id families that AddQuantityOfItem hands to pets
            // (4) and costumes (8, 11, 12, 13), and those paths show their own toast in the lobby.
            if ( (int)(itemPackage.itemId/100000000) == 4 || (int)(itemPackage.itemId / 100000000) == 8 || (int)(itemPackage.itemId / 100000000) == 11 || (int)(itemPackage.itemId / 100000000) == 12 || (int)(itemPackage.itemId / 100000000) == 13)
            {
                // 펫/코스튬 계열은 여기서 토스트 메세지를 띄우지 않음
            }
            else
            {
                // Needs an Items entry for the id, since the item's name is read for the message.
                OMTUtility.ShowToastMessage(string.Format(GameData.Instance.Strings[100060005], GameData.Instance.Items[itemPackage.itemId].Name));
            }
        }
        else
        {
            switch (itemPackage.ItemType)
            {
                case ItemPackage.SpecialItemType.Exp: Exp += itemPackage.quantity; break;
                case ItemPackage.SpecialItemType.Gem: Gem += itemPackage.quantity; break;
                case ItemPackage.SpecialItemType.Relic: Relic += itemPackage.quantity; break;
                case ItemPackage.SpecialItemType.VipLevel: VipLevel += itemPackage.quantity; break;
                case ItemPackage.SpecialItemType.BlueGem: BlueGem += itemPackage.quantity; break;
            }
        }
    }

    /// <summary>
    /// ExtraQuantity is optional in the record and defaults to 0. The counts are cleared every time
    /// but rebuilt only when GameData already exists.
    /// </summary>
    public void UpdateUserCostumeList(List<Dictionary<string, AttributeValue>> itemList)
    {
        _userCostumes.Clear();
        foreach (var value in itemList)
        {
            var id = ConvertUtility.ToUnsignedLong(value["Id"].S);
            var level = ConvertUtility.ToInt(value["CostumeLevel"].N);
            var extraQuantity = 0;
            if (value.ContainsKey("ExtraQuantity"))
            {
                extraQuantity = ConvertUtility.ToInt(value["ExtraQuantity"].N);
            }

            var costumeValue = new UserCostume(id, level, extraQuantity, false);
            _userCostumes.Add(id, costumeValue);
        }
        ClearUserCostumeCount();
        if (!GameData.IsNullInstance)
        {
            CalculateUserCostumeCount();
        }
    }

    /// <summary>
    /// Counts GameData's costume definitions whose Level is above 0 rather than this user's table,
    /// and only adds to the counters, so callers reset them first. Two Common costumes at levels 2
    /// and 3 give CommonCostumeCount 2 and TotalCostumeLevel 5.
    /// </summary>
    public void CalculateUserCostumeCount()
    {
        foreach (var costume in GameData.Instance.Costumes)
        {
            if (costume.Value.Level > 0)
            {
                TotalCostumeLevel += costume.Value.Level;
                switch (costume.Value.Rarity)
                {
                    case Costume.RarityType.Common:
                        AddCostumeCount(Costume.RarityType.Common);
                        break;
                    case Costume.RarityType.Premium:
                        AddCostumeCount(Costume.RarityType.Premium);
                        break;
                    case Costume.RarityType.Rare:
                        AddCostumeCount(Costume.RarityType.Rare);
                        break;
                    case Costume.RarityType.Legend:
                        AddCostumeCount(Costume.RarityType.Legend);
                        break;
                }
            }
        }
    }

    public void ClearUserCostumeCount()
    {
        CommonCostumeCount =0;
        PremiumCostumeCount =0;
        RareCostumeCount =0;
        LegendCostumeCount =0;
        TotalCostumeLevel =0;
    }

    public void AddCostumeCount(Costume.RarityType type)
    {
        switch (type)
        {
            case Costume.RarityType.Common:
                CommonCostumeCount++;
                break;
            case Costume.RarityType.Premium:
                PremiumCostumeCount++;
                break;
            case Costume.RarityType.Rare:
                RareCostumeCount++;
                break;
            case Costume.RarityType.Legend:
                LegendCostumeCount++;
                break;
        }
    }

    public ulong EquippedCostumeId
    {
        // Indexed by the current BodyId.
        get { return _ulEquippedCostumeIdArray[BodyId]; }
    }

    public ulong GetEquippedCostumeId(int bodyId)
    {
        // A body id beyond the array gives 0 instead of throwing.
        if (bodyId >= _ulEquippedCostumeIdArray.Length)
            return 0;
        return _ulEquippedCostumeIdArray[bodyId];
    }

    public ulong[] EquippedCostumeIds
    {
        get { return _ulEquippedCostumeIdArray; }
    }

    public UserCostume GetUserCostume(ulong costumeId)
    {
        UserCostume ret;
        _userCostumes.TryGetValue(costumeId, out ret);
        return ret;
    }

    /// <summary>
    /// A new costume starts at level 1 and is flagged as changed; an owned one keeps its level and
    /// gains one extraQuantity. Either way the collection missions advance for Common and Premium
    /// rarities only. GetCostume must return an entry for this id.
    /// </summary>
    public void AddUserCostume(ulong costumeId)
    {
        var value = GetUserCostume(costumeId);
        if (value == null)
        {
            _userCostumes.Add(costumeId, new UserCostume(costumeId, 1, 0, true));
        }
        else
        {
            value.isChanged = true;
            value.extraQuantity++;
        }
        // 미션 영향 끼치는 코스튬인가
        var data = GameData.Instance.GetCostume(costumeId);
        if (data.Rarity == Costume.RarityType.Common)
        {
            GameData.Instance.AddMissionCount(MissionType.CommonCostumeCollection, 1);
        }
        else if (data.Rarity == Costume.RarityType.Premium)
        {
            GameData.Instance.AddMissionCount(MissionType.PremiumCostumeCollection, 1);
        }
        NotifyValuesChanged();
    }

    /// <summary>
    /// Keeps the existing extraQuantity when the costume is already owned.
    /// </summary>
    public void SetCostumeLevel(ulong costumeId, int level)
    {
        if (_userCostumes.ContainsKey(costumeId))
        {
            _userCostumes[costumeId] = new UserCostume(costumeId, level, _userCostumes[costumeId].extraQuantity, true);
        }
        else
        {
            _userCostumes.Add(costumeId, new UserCostume(costumeId, level, 0, true));
        }
        _userCostumes[costumeId].isChanged = true;
        NotifyValuesChanged();
    }

    public bool IsChangedUserCostumes()
    {
        foreach (var item in _userCostumes)
        {
            if (item.Value.isChanged)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsCanLevelUpCostumes()
    {
        foreach (var item in _userCostumes)
        {
            // The two default costumes are left out of the level-up check.
            if (item.Value.id == GameData.DefaultKevineCostumeId || item.Value.id == GameData.DefaultSiyeonCostumeId)
                continue;
            
            var costumeValue = GameData.Instance.GetCostume(item.Value.id);
            if (costumeValue.CanLevelup)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sets the flag on every costume; listeners are not notified.
    /// </summary>
    public void SetChangeValueUserCostumes(bool value)
    {
        foreach (var item in _userCostumes)
        {
            if (item.Value.isChanged != value)
            {
                item.Value.isChanged = value;
            }
        }
    }

    #endregion

    public ForceMetal EquippedForceMetalCurrentBodyId
    {
        get { return GameData.Instance.GetForceMetal(_equippedForceMetals[BodyId]); }
    }

    public int ForceMetalAttackCountCurrentBodyId
    {
        get { return GetForceMetalAttackCount(BodyId); }
    }

    public int GetForceMetalAttackCount(int bodyId)
    {
        return _attackCountForceMetals[bodyId];
    }

    /// <summary>
    /// Runs the consumption check once before counting, which can unequip the metal when stock has
    /// run short. It then adds the attacks and checks again, and the second check is what consumes.
    /// With ConsumeAttackCount 10 and a counter at 10, adding 1 gives 11, and the second check
    /// resets the counter and subtracts the stock.
    /// </summary>
    public void AddForceMetalAttackCountCurrentBodyId(int count = 1, int overrideConsumption = 0)
    {
        UpdateForceMetalCurrentBodyId();
        ForceMetal currentForceMetal = null;
        if (GameData.Instance.ForceMetals.ContainsKey(_equippedForceMetals[BodyId]))
        {
            currentForceMetal = GameData.Instance.ForceMetals[_equippedForceMetals[BodyId]];
        }

        if (currentForceMetal != null)
        {
            _attackCountForceMetals[BodyId] += count;
            UpdateForceMetalCurrentBodyId(overrideConsumption);
        }
        else
        {
            UnEquipForceMetal(BodyId);
        }
    }

    public void UpdateForceMetalCurrentBodyId(int overrideConsumption = 0)
    {
        // An id with no definition returns with no change, and that includes 0, the empty slot.
        if (GameData.Instance.ForceMetals.ContainsKey(_equippedForceMetals[BodyId]) == false)
        {
            return;
        }
        ForceMetal currentForceMetal = GameData.Instance.ForceMetals[_equippedForceMetals[BodyId]];
        if (currentForceMetal == null)
        {
            UnEquipForceMetal(BodyId);
            return;
        }
        int consumption = 0;
        // A non-zero override replaces the per-body consumption amount taken from the definition.
        if (overrideConsumption != 0)
        {
            consumption = overrideConsumption;
        }
        else
        {
            consumption = currentForceMetal.Consumptions[BodyId];
        }
        // Unequips when the stock cannot cover a single consumption.
        if (GetQuantityOfItem(GetEquippedForceMetalId(BodyId)) < consumption)
        {
            UnEquipForceMetal(BodyId);
            return;
        }
        // Consumes once the counter has reached ConsumeAttackCount: with a value of 5, a counter
        // at 5 consumes and a counter at 4 does not.
        if (_attackCountForceMetals[BodyId] + 1 > currentForceMetal.ConsumeAttackCount)
        {
            Debug.LogFormat("Consume ForceMetal || AttackCount :: {0}",_attackCountForceMetals[BodyId]);
            _attackCountForceMetals[BodyId] = 0;
            if (!SubQuantityOfItem(GetEquippedForceMetalId(BodyId), consumption))
            {
                UnEquipForceMetal(BodyId);
            }
            else
            {
                // This running total is sent as ConsumedMetal by Timeslip and WarpTimeSlip and
                // reset there.
                MainGameModel.ConsumedForceMetal += consumption;
            }

            // 소모품 없으면 해제됨 무조건
            if (GetQuantityOfItem(GetEquippedForceMetalId(BodyId)) <= 0)
            {
                UnEquipForceMetal(BodyId);
            }
        }
    }

    public ulong GetEquippedForceMetalId(int bodyId)
    {
        return _equippedForceMetals[bodyId];
    }


    /// <summary>
    /// Returns -1 for an unknown metal, -2 when the stock is below this body's consumption, and 0
    /// after equipping. The local slot changes right away, while the server call runs with an empty
    /// callback. The id is zero-padded to ten digits, so 123 is sent as 0000000123.
    /// </summary>
    public int EquipForceMetal(int bodyId, ulong itemId)
    {
        var data= GameData.Instance.GetForceMetal(itemId);
        if (data == null)
        {
            return -1;
        }
        if (data.Consumptions[bodyId] > GetQuantityOfItem(itemId))
        {
            return -2;
        }
        _equippedForceMetals[bodyId] = itemId;
        AwsManager.Instance.InvokeLambda("EquipWithForceMetal", $"{{\"AccountId\":\"{AwsManager.Instance.UserID}\", \"Type\":\"{bodyId}\", \"Id\":\"{itemId.ToString("0000000000")}\"}}", () => { });
        NotifyValuesChanged();
        return 0;
    }

    /// <summary>
    /// Clears the local slot and sends an Id of 0 to the same server function.
    /// </summary>
    public void UnEquipForceMetal(int bodyId)
    {
        _equippedForceMetals[bodyId] = 0;
        AwsManager.Instance.InvokeLambda("EquipWithForceMetal", $"{{\"AccountId\":\"{AwsManager.Instance.UserID}\", \"Type\":\"{bodyId}\", \"Id\":\"{0}\"}}", () => { });
        NotifyValuesChanged();
    }

    /// <summary>
    /// Plain flag; setting it does not notify listeners.
    /// </summary>
    public bool IsUseForceMetal
    {
        get { return _isUseForceMetal; }
        set { _isUseForceMetal = value; }
    }

    #region Post

    public List<UserPost> PostList
    {
        get { return _userPostList; }
    }

    /// <summary>
    /// Indexes the list directly, so an out-of-range index throws, unlike GetPostItem and
    /// DeletePost.
    /// </summary>
    public UserPost GetPost(int index)
    {
        return _userPostList[index];
    }

    /// <summary>
    /// 우편 보상 받기
    /// </summary>
    public bool GetPostItem(int index)
    {
        // An out-of-range index or an already received post returns false and delivers nothing.
        if (_userPostList.Count <= index || index < 0)
        {
            return false;
        }
        if (_userPostList[index].isReceived)
        {
            return false;
        }
        UserPost userPost = _userPostList[index];
        for (int i = 0; i < userPost.itemPackages.Length; i++)
        {
            DeliverItemPackage(userPost.itemPackages[i]);
        }
        // The post stays in the list marked as received; neither Save nor a notification happens
        // here.
        userPost.isReceived = true;

        return true;
    }

    public void UpdatePosts()
    {
        // Runs backwards so that RemoveAt does not shift indices that are still to be visited.
        for (int i = _userPostList.Count - 1; i >= 0; i--)
        {
            if (_userPostList[i].expireTime < DateTime.Now)
            {
                DeletePost(i);
            }
        }
    }

    public bool DeletePost(int index)
    {
        if (_userPostList.Count <= index || index < 0)
        {
            return false;
        }
        _userPostList.RemoveAt(index);
        return true;
    }

    /// <summary>
    /// True when no unreceived post of the category is left; an empty list gives true.
    /// </summary>
    public bool IsCheckedUserPosts(UserPost.Category category)
    {
        foreach (var post in _userPostList)
            if (post.isReceived == false && category == post.category)
                return false;
        return true;
    }

    #endregion

    #region Attendance

    /// <summary>
    /// Plain field access; changes do not notify listeners.
    /// </summary>
    public int AttendanceCount
    {
        get { return _attendanceCount; }
        set { _attendanceCount = value; }
    }

    public bool[] ReceivedAttendanceRewards
    {
        get
        {
            // Sized to GameData's reward count on first read; an array restored by Load keeps the
            // length it was saved with.
            if (_receivedAttendanceRewards == null)
                _receivedAttendanceRewards = new bool[GameData.Instance.AttendanceRewards.Count];
            return _receivedAttendanceRewards;
        }
    }

    /// <summary>
    /// Returns null when the required attendance count has not been reached or the reward was
    /// already claimed. Otherwise the reward goes out as a system post that expires in 60 days,
    /// rather than straight into the inventory.
    /// </summary>
    public AttendanceReward ReceiveAttendanceReward(int index)
    {
        AttendanceReward attendanceReward = GameData.Instance.AttendanceRewards[index];
        if (attendanceReward.attendanceCount > AttendanceCount)
        {
            return null;
        }
        if (ReceivedAttendanceRewards[index])
        {
            return null;
        }

        SendPostForSystem(UserPost.Category.Normal, UserPost.SystemSenderId.AttendanceReward,
            OMTUtility.GetGameStringFormat(105000006, attendanceReward.attendanceCount), new ulong[] { attendanceReward.itemPackage.itemId }, new int[] { attendanceReward.itemPackage.quantity }, DateTime.Now.AddDays(60));

        if (_receivedAttendanceRewards == null)
            _receivedAttendanceRewards = new bool[GameData.Instance.AttendanceRewards.Count];

        _receivedAttendanceRewards[index] = true;

        bool completed = true;
        for (int i = 0; i < _receivedAttendanceRewards.Length; i++)
        {
            if (_receivedAttendanceRewards[i] == false)
            {
                completed = false;
            }
        }

        // Once every reward is claimed, the flags and attendance count start over; with seven
        // rewards, claiming the last open one resets all seven.
        if (completed)
        {
            _receivedAttendanceRewards = new bool[GameData.Instance.AttendanceRewards.Count];
            _attendanceCount = 0;
        }

        return attendanceReward;
    }

    #endregion

    public DateTime TimeOfFirstUnityAdPlayed { get { return _timeOfFirstUnityAdPlayed; } }
    public int AdsTotalRemainCount { get { return _adsTotalRemainCount; } }

    /// <summary>
    /// An id outside AdsRewards gives 0.
    /// </summary>
    public int GetAdsRemainCount(int adsId)
    {
        if (adsId >= GameData.Instance.AdsRewards.Count || adsId < 0)
        {
            return 0;
        }

        // A short list is padded up to the AdsRewards count with each reward's own rewardLimit:
        // with 2 stored counts and 5 rewards, the limits of rewards 2, 3 and 4 are appended.
        if (adsId >= _adsRemainCounts.Count)
        {
            var addCount = GameData.Instance.AdsRewards.Count - _adsRemainCounts.Count;
            for (int i = 0; i < addCount; i++)
            {
                _adsRemainCounts.Add(GameData.Instance.AdsRewards[_adsRemainCounts.Count].rewardLimit);
            }
        }

        return _adsRemainCounts[adsId];
    }

    /// <summary>
    /// Refills first, then needs both the shared total and this ad's own count to be above 0.
    /// </summary>
    public bool IsAdsPlayable(int adsId)
    {
        if (adsId >= GameData.Instance.AdsRewards.Count || adsId < 0)
        {
            return false;
        }

        UpdateRemainAds();
        if (_adsTotalRemainCount <= 0)
        {
            return false;
        }
        if (GetAdsRemainCount(adsId) <= 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Writes _adsRemainCounts[adsId] directly, so the list must already reach adsId, which
    /// GetAdsRemainCount or IsAdsPlayable makes sure of. The PlayerPrefs save happens at once.
    /// </summary>
    public void RecordAdsPlay(int adsId)
    {
        if (adsId >= GameData.Instance.AdsRewards.Count || adsId < 0)
            return;

        // 최초 광고 시청 시간을 기록하여 24시간 후 광고 횟수를 초기화함
        if (_timeOfFirstUnityAdPlayed == default(DateTime))
            _timeOfFirstUnityAdPlayed = DateTime.Now;

        //Unity 광고는 소모.
        _adsTotalRemainCount = Mathf.Clamp(_adsTotalRemainCount - 1, 0, Int32.MaxValue);
        // Both counters floor at 0 rather than going negative.
        _adsRemainCounts[adsId] = Mathf.Clamp(_adsRemainCounts[adsId] - 1, 0, Int32.MaxValue);

        Save();
    }

    public void UpdateRemainAds()
    {
        // Refill
        bool isReset = false;
        DateTime today = DateTime.Now;
        // The 24 hours run from the first ad of the cycle: a first ad at 10:00 allows a refill at
        // or after 10:00 the next day. While the stamp is at its default value the gap is always
        // far above 24 hours, so every call refills until the next recorded play starts a new
        // cycle.
        if ((today - _timeOfFirstUnityAdPlayed).TotalHours >= 24)
        {
            isReset = true;
            _timeOfFirstUnityAdPlayed = default(DateTime);
        }

        if (isReset)
        {
            //광고 총 횟수 초기화
            _adsTotalRemainCount = GameData.MaxTotalAdsLimit;

            List<AdsReward> list = GameData.Instance.AdsRewards;

            //남은 광고 횟수 초기화
            _adsRemainCounts = new List<int>();
            // Each ad type gets its full rewardLimit back, and the list is rebuilt to the
            // AdsRewards length.
            for (int i = 0; i < list.Count; i++)
            {
                _adsRemainCounts.Add(list[i].rewardLimit);
            }

            _adsCountResetTime = today;
        }
    }

    /// <summary>
    /// Ends a run: reports the run counters to the server, grants the run's experience locally,
    /// then resets the weapon state and the MainGameModel counters and saves. The payload has to be
    /// built before those counters are zeroed further down.
    /// </summary>
    public void Timeslip(bool isExitMode = false, MainGameStage stage = MainGameStage.Main)
    {
        LambdaRequestData lambdaRequestData;
        double exp = 0;

        if (stage == MainGameStage.Event)
            exp = MainGameModel.EventTimeslipExp;
        else
            exp = MainGameModel.TimeslipExp;

        Action startLambdaAction = null;

        // Staying in the main game scene chains a MainGameStart call through the MainGameEnd
        // callback; exiting, or being in another scene, leaves the callback null.
        if (SceneManager.GetActiveScene().name == "MainGameMode" && isExitMode == false)
        {
            startLambdaAction = () => { AwsManager.Instance.InvokeLambda("MainGameStart", $"{{\"AccountId\":\"{AwsManager.Instance.UserID}\"}}", () => {}); };
        }
        lambdaRequestData = new LambdaRequestData("MainGameEnd");
        lambdaRequestData.SetCallbackAction(startLambdaAction);

        lambdaRequestData.AppendPayload("AccountId", AwsManager.Instance.UserID);
        lambdaRequestData.AppendPayload("Kill", MainGameModel.MonsterKillCount);
        lambdaRequestData.AppendPayload("WeaponUpgrade", MainGameModel.WeaponUpgradeCount);
        lambdaRequestData.AppendPayload("QuestComplete", MainGameModel.QuestCompleteCount);
        lambdaRequestData.AppendPayload("QuestUpgrade", MainGameModel.QuestUpgradeCount);
        lambdaRequestData.AppendPayload("Wood", MainGameModel.AcquiredCoins[0]);
        lambdaRequestData.AppendPayload("Bronze", MainGameModel.AcquiredCoins[1]);
        lambdaRequestData.AppendPayload("Silver", MainGameModel.AcquiredCoins[2]);
        lambdaRequestData.AppendPayload("Gold", MainGameModel.AcquiredCoins[3]);
        // Zero-padded to ten digits, the same format EquipForceMetal uses.
        lambdaRequestData.AppendPayload("MetalId", MainGameModel.EquippedForceMetalId.ToString("0000000000"));
        lambdaRequestData.AppendPayload("ConsumedMetal", MainGameModel.ConsumedForceMetal);
        lambdaRequestData.AppendPayload("Exp", exp);
        lambdaRequestData.AppendPayload("TotalMoney", MainGameModel.TotalEarnedMoney);
        lambdaRequestData.AppendPayload("PetCoin", MainGameModel.AcquiredPetCoin);
        AwsManager.Instance.InvokeLambda(lambdaRequestData);
        // Goes through the Exp setter, so TotalExp also grows by the same amount.
        Exp += exp;
        _ulMainGameEquippedWeaponId = GameData.DefaultEquippedMainGameWeaponIds[BodyId];
        GameData.Instance.AddMissionCount(MissionType.TimeSlip, 1);
        GameData.Instance.AddMissionCount(MissionType.TutorialClear, 1);
        GameData.Instance.AddMissionCount(MissionType.MonsterKill, MainGameModel.MonsterKillCount);
        // The first coin slot, reported above as Wood, is what advances the costume-coin mission.
        GameData.Instance.AddMissionCount(MissionType.AcquiredCostumeCoin, MainGameModel.AcquiredCoins[0]);
        // Cleared rather than rebuilt with ResetUserWeapons, so no default weapon entries remain
        // afterwards.
        _userWeapons.Clear();
        MainGameModel.MonsterKillCount = 0;
        MainGameModel.WeaponUpgradeCount = 0;
        MainGameModel.QuestCompleteCount = 0;
        MainGameModel.QuestUpgradeCount = 0;

        for (int i = 0; i < MainGameModel.AcquiredCoins.Length; i++)
        {
            MainGameModel.AcquiredCoins[i] = 0;
        }

        MainGameModel.ConsumedForceMetal = 0;
        MainGameModel.EquippedForceMetalId = 0;
        MainGameModel.TotalEarnedMoney = 0;
        MainGameModel.AcquiredPetCoin = 0;

        Save();
        NotifyValuesChanged();
    }

    /// <summary>
    /// Ends a run on a successful warp: sends warp experience, relic and run counters as one inline
    /// JSON string, with every value quoted, and grants the experience and relic locally. It zeroes
    /// fewer MainGameModel counters than Timeslip; coins, earned money and pet coin are left as
    /// they are.
    /// </summary>
    public void WarpTimeSlip()
    {
        Action startLambdaAction = null;
        if (SceneManager.GetActiveScene().name == "MainGameMode")
        {
            startLambdaAction = () => { AwsManager.Instance.InvokeLambda("MainGameStart", $"{{\"AccountId\":\"{AwsManager.Instance.UserID}\"}}", () => {}); };
        }

        AwsManager.Instance.InvokeLambda("WarpStageSuccess", $"{{\"AccountId\":\"{AwsManager.Instance.UserID}\", \"Exp\":\"{MainGameModel.SuccessWarpStageExp}\", \"Relic\":\"{UIMainGameWarpButtonView.SuccessWarpStageRelic}\", \"Kill\":\"{MainGameModel.MonsterKillCount}\", \"WeaponUpgrade\":\"{MainGameModel.WeaponUpgradeCount}\", \"QuestComplete\":\"{MainGameModel.QuestCompleteCount}\", \"QuestUpgrade\":\"{MainGameModel.QuestUpgradeCount}\", \"MetalId\":\"{MainGameModel.EquippedForceMetalId.ToString("0000000000")}\", \"ConsumedMetal\":\"{MainGameModel.ConsumedForceMetal}\"}}", startLambdaAction);

        Exp += MainGameModel.SuccessWarpStageExp;
        Relic += UIMainGameWarpButtonView.SuccessWarpStageRelic;
        _ulMainGameEquippedWeaponId = GameData.DefaultEquippedMainGameWeaponIds[BodyId];
        GameData.Instance.AddMissionCount(MissionType.MonsterKill, MainGameModel.MonsterKillCount);
        _userWeapons.Clear();
        MainGameModel.MonsterKillCount = 0;
        MainGameModel.WeaponUpgradeCount = 0;
        MainGameModel.QuestCompleteCount = 0;
        MainGameModel.QuestUpgradeCount = 0;
        MainGameModel.ConsumedForceMetal = 0;
        MainGameModel.EquippedForceMetalId = 0;

        Save();
        NotifyValuesChanged();
    }

    /// <summary>
    /// VIP 레벨별 획득 여부
    /// </summary>
    public void UpdateUserVipRewardList(List<Dictionary<string, AttributeValue>> itemList)
    {
        _isVipRateUpRewards = new bool[VipLevelMax + 1];

        foreach (var value in itemList)
        {
            var vipLevel = ConvertUtility.ToInt(value["VIPLevel"].N);
            var vipReward = value["IsReward"].BOOL;
            
            if(vipLevel == -1)
            {
                _isVipDailyReward = vipReward;
            }
            else
            {
                _isVipRateUpRewards[vipLevel] = vipReward;
            }
        }
    }

    /// <summary>
    /// VIP 포인트 획득 및 VIP 레벨 갱신
    /// </summary>
    public void VipPointUp(ulong addPoint)
    {
        // Scans VipInfos from the current level and adds one level for each entry whose
        // LevelUpPoint the new total reaches, capped at VipLevelMax. From level 0 with thresholds
        // 100, 200 and 500, a total of 250 ends at level 2. Unlike the VipLevel setter, this keeps
        // the accumulated points.
        _ulVipPoint += addPoint;
        for (int i = _iVipLevel; i < GameData.Instance.VipInfos.Count; i++)
        {
            if (_ulVipPoint >= GameData.Instance.VipInfos[i].LevelUpPoint)
            {
                _iVipLevel = Mathf.Clamp(_iVipLevel + 1, 0, VipLevelMax);
            }
        }

        NotifyValuesChanged();
    }

    #region User Item

    /// <summary>
    /// Each server record becomes its own stack entry carrying its UUID; listeners are not
    /// notified.
    /// </summary>
    public void UpdateUserItemList(List<Dictionary<string, AttributeValue>> itemList)
    {
        UserItems.Clear();
        foreach (var value in itemList)
        {
            var uuid = value["UUID"].S;
            var itemId = ConvertUtility.ToUnsignedLong(value["ItemId"].S);
            var quantity = ConvertUtility.ToInt(value["Quantity"].N);
            var itemValue = new UserItem(itemId, quantity, uuid);
            UserItems.Add(itemValue);
        }
    }

    #region 아이템 생성
    /// <summary>
    /// Pet-family ids become a level-1 pet and costume-family ids a level-1 costume, and both
    /// return null because they have no inventory entry. Other ids need a GameData item definition
    /// and get an empty stack (quantity 0) that the caller fills.
    /// </summary>
    private UserItem CreateItem(ulong itemId)
    {
        // 포인트 코인 포함 펫이나 코스튬이 아닐 때만 실행한다.
        if (itemId / 100000000 == 4)
        {
            SetPetLevel(itemId, 1);
            return null;
        }
        else if (itemId / 100000000 == 8 || itemId / 100000000 == 11 || itemId / 100000000 == 12 || itemId / 100000000 == 13)
        {
            SetCostumeLevel(itemId, 1);
            return null;
        }

        var itemData = GameData.Instance.GetItem(itemId);
        if (itemData == null)
        {
            Debug.Log("CreateItem - Get Item Data Error");
            return null;
        }

        var itemValue = new UserItem(itemId, 0, true);
        UserItems.Add(itemValue);
        return itemValue;
    }
    #endregion

    #region 아이템 생성(아이템 소지량을 전달)
    private void CreateItem(ulong itemId, int count)
    {
        CreateItem(itemId);
        AddQuantityOfItem(itemId, count);
    }
    #endregion

    /// <summary>
    /// For pets and costumes the owned level counts as the quantity, with 0 when not owned; for
    /// other items the stacks are summed, so stacks of 99 and 3 give 102.
    /// </summary>
    public int GetQuantityOfItem(ulong itemId)
    {
        int quantity = 0;
        if (itemId / 100000000 == 4)
        {
            return GetUserPet(itemId)?.level ?? 0;
        }
        if (itemId / 100000000 == 8 || itemId / 100000000 == 11 || itemId / 100000000 == 12 || itemId / 100000000 == 13)
        {
            return GetUserCostume(itemId)?.level ?? 0;
        }

        foreach (var item in UserItems)
        {
            if (item.ItemId == itemId)
            {
                quantity += item.Quantity;
            }
        }
        return quantity;
    }

    /// <summary>
    /// Returns false only when a pet would pass its level limit: a pet at level 4 with limit 5
    /// refuses +2 and nothing changes. The pet level is taken from GameData's pet entry, not from
    /// this user's table.
    /// </summary>
    public bool AddQuantityOfItem(ulong itemId, int addNum)
    {
        if (itemId/ 100000000 == 4)
        {
            var data = GameData.Instance.GetPet(itemId);
            if (data.Level + addNum > data.levelLimit)
            {
                return false;
            }
            SetPetLevel(itemId, data.Level + addNum);
            
            if (SceneManager.GetActiveScene().name == "MainLobby")
            {
                OMTUtility.ShowToastMessage(string.Format(GameData.Instance.Strings[105050004], Instance.UserName, data.name, OMTUtility.GetGameString(100010034)));
            }
            NotifyValuesChanged();
            return true;
        }
        else if (itemId/ 100000000 == 8 ||
            itemId / 100000000 == 11 ||
            itemId / 100000000 == 12 ||
            itemId / 100000000 == 13)
        {
            var data = GameData.Instance.GetCostume(itemId);

            // Adds one copy through AddUserCostume, which also advances the collection missions.
            AddUserCostume(data.Id);
            
            if (SceneManager.GetActiveScene().name == "MainLobby")
            {
                OMTUtility.ShowToastMessage(string.Format(GameData.Instance.Strings[105050004], Instance.UserName, data.Name, OMTUtility.GetGameString(100010033)));
            }
            NotifyValuesChanged();
            return true;
        }
        UserItem userItem = null;
        if (GetQuantityOfItem(itemId) == 0)
        {
            userItem = CreateItem(itemId);
        }
        else
        {
            // Picks a matching stack below its QuantityGroupPer cap; when several qualify, the
            // last one in list order wins.
            foreach (var item in UserItems)
            {
                if (item.ItemId == itemId && (item.Quantity < item.QuantityGroupPer ))
                {
                    userItem = item;
                }
            }
        }

        // The value returned by AddQuantity is carried forward as the remainder, and new stacks
        // are opened until nothing is left. With a cap of 100, a stack at 90 and 25 to add, the
        // stack fills to 100 and a new stack takes the other 15.
        while (addNum > 0)
        {
            if (userItem == null) //첫번째 들어온 아이템
            {
                CreateItem(itemId, addNum);
                break;
            }
            addNum = userItem.AddQuantity(addNum);
            if (addNum > 0)
            {
                userItem = CreateItem(itemId);
            }
        }

        NotifyValuesChanged();
        return true;
    }

    public bool SubQuantityOfItem(ulong itemId, int subNum)
    {
        // Refuses, changing nothing, when the total held is smaller than the request.
        if (subNum > GetQuantityOfItem(itemId))
        {
            return false;
        }

        UserItem userItem = null;
        //인벤토리 뒤쪽 부터 삭제하고 확인한다.
        for (int i = UserItems.Count; i > 0; i--)
        {
            userItem = UserItems[i - 1];
            if (userItem.ItemId == itemId)
            {
                // The value returned by SubQuantity is carried forward as what is still to remove.
                // Stacks of 100 and 30 minus 50: the last stack gives 30 and is removed, and the
                // first drops to 80.
                subNum = userItem.SubQuantity(subNum);
            }

            // Any emptied entry met on the way is removed, whatever its id; walking by index from
            // the end keeps the earlier indices valid.
            if (userItem.Quantity <= 0)
            {
                UserItems.Remove(userItem);
            }

            if (subNum <= 0)
            {
                break;
            }
        }

        NotifyValuesChanged();
        return true;
    }

    /// <summary>
    /// True when at least one stack of this category has its isChanged flag set.
    /// </summary>
    public bool IsChangedUserItems(Item.ItemCategory category)
    {
        foreach (var item in UserItems)
        {
            if (item.isChanged && item.Category == category)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike the pet and costume versions, this one notifies listeners.
    /// </summary>
    public void SetChangedValueUserItems(Item.ItemCategory category, bool value)
    {
        foreach (var item in UserItems)
        {
            if (item.isChanged != value && item.Category == category)
            {
                item.isChanged = value;
            }
        }

        NotifyValuesChanged();
    }

    /// <summary>
    /// Linear search by GUID; gives null when nothing matches.
    /// </summary>
    public UserItem GetUserItem(Guid id)
    {
        foreach (var item in UserItems)
        {
            if (item.GUID == id)
            {
                return item;
            }
        }
        return null;
    }
    #endregion
    
    /// <summary>
    /// Sender ids other than the three listed keep an empty name, and OnPostReceive then drops the
    /// post. The post is saved before the toasts. Item ids 1 through 5 take fixed display names,
    /// while any other id needs an entry in GameData.Items.
    /// </summary>
    public void SendPostForSystem(UserPost.Category category, UserPost.SystemSenderId systemSenderId, string title, ulong[] items, int[] quantities, DateTime expireTime)
    {
        string name = string.Empty;
        switch (systemSenderId)
        {
            case UserPost.SystemSenderId.MissionReward: name = "미션 보상"; break;
            case UserPost.SystemSenderId.AttendanceReward: name = "출석 보상"; break;
            case UserPost.SystemSenderId.GuildReward: name = "길드 보상"; break;
        }
        UserPost post = new UserPost(category, (int)systemSenderId, name, title, items, quantities, expireTime);
        OnPostReceive(post);
        Save();
        for (int i = 0; i < items.Length; i++)
        {
            switch (items[i])
            {
                case 1: OMTUtility.ShowToastMessage(string.Format(GameData.Instance.Strings[100060004], OMTUtility.GetGameString(100010003))); break;
                case 2: OMTUtility.ShowToastMessage(string.Format(GameData.Instance.Strings[100060004], OMTUtility.GetGameString(100010005))); break; //성연
                case 3: OMTUtility.ShowToastMessage(string.Format(GameData.Instance.Strings[100060004], OMTUtility.GetGameString(100010037))); break;//윌리엄
                case 5: OMTUtility.ShowToastMessage(string.Format(GameData.Instance.Strings[100060004], "Ship")); break;
                case 4: OMTUtility.ShowToastMessage(string.Format(GameData.Instance.Strings[100060004], OMTUtility.GetGameString(100010039))); break; //마르코
                default: OMTUtility.ShowToastMessage(string.Format(GameData.Instance.Strings[100060004], GameData.Instance.Items[items[i]].Name)); break;
            }
        }
    }

    public void OnPostReceive(UserPost.Category category, int senderId, string senderName, string title, ulong[] items, int[] quantities, DateTime expireTime)
    {
        UserPost post = new UserPost(category, senderId, senderName, title, items, quantities, expireTime);
        OnPostReceive(post);
    }

    public void OnPostReceive(UserPost post)
    {
        // Posts with an empty title or sender name are discarded.
        if (string.IsNullOrEmpty(post.title) || string.IsNullOrEmpty(post.senderName))
        {
            return;
        }

        if (_userPostList == null)
        {
            _userPostList = new List<UserPost>();
        }

        _userPostList.Add(post);
        
        // Trims from the front, so the oldest posts go first: with 52 posts the first 2 are
        // removed. Neither a save nor a notification happens here.
        if (_userPostList.Count > MaxPostCount)
        {
            int offset = _userPostList.Count - MaxPostCount;
            _userPostList.RemoveRange(0, offset);
        }
        Debug.Log($"{post.senderName} :: {post.title}/{_userPostList.Count}");
    }

    #region Save and Load
    /// <summary>
    /// 유저 정보를 갱신 하는 곳, AWS 송수신으로 갱신되는 정보는 여기 포함 되지 않음.
    /// </summary>
    public void UserInfoUpdate(UserInfo info)
    {
        // Writes the fields directly, bypassing the setters, so TotalExp is taken as given and
        // there is a single notification at the end.
        _iBodyId = info.BodyId;
        _iChapter = info.Chapter;
        _iLevel = info.UserLevel;
        _dTotalExp = info.TotalExp;
        _dExp = info.Exp;
        _dGem = info.Gem;
        _iBlueGem = info.BlueGem;
        _dRelic = info.Relic;

        // The level is clamped, but unlike the VipLevel setter the point value is copied from the
        // server as is.
        _iVipLevel = Mathf.Clamp(info.VipLevel, 0, VipLevelMax);
        _ulVipPoint = info.VipPoint;

        _isUseForceMetal = info.IsUseForceMetal;
        _attendanceCount = info.AttendanceCount;

        // Each ClassType value's slot is filled from its own field, and string ids are converted
        // to ulong.
        _equippedForceMetals[(int)ClassType.Kevine] = ConvertUtility.ToUnsignedLong(info.EquippedKevineForceMetal);
        _equippedForceMetals[(int)ClassType.Siyeon] = ConvertUtility.ToUnsignedLong(info.EquippedSiyeonForceMetal);
        _equippedForceMetals[(int)ClassType.William] = ConvertUtility.ToUnsignedLong(info.EquippedWilliamForceMetal);
        _equippedForceMetals[(int)ClassType.Marco] = ConvertUtility.ToUnsignedLong(info.EquippedMarcoForceMetal);

        _ulEquippedPetArray[0] = ConvertUtility.ToUnsignedLong(info.EquippedAtypePet);
        _ulEquippedPetArray[1] = ConvertUtility.ToUnsignedLong(info.EquippedBtypePet);
        _ulEquippedPetArray[2] = ConvertUtility.ToUnsignedLong(info.EquippedCtypePet);
        _ulEquippedPetArray[3] = ConvertUtility.ToUnsignedLong(info.EquippedDtypePet);

        _ulEquippedCostumeIdArray[0] = ConvertUtility.ToUnsignedLong(info.EquippedKevineCostume);
        _ulEquippedCostumeIdArray[1] = ConvertUtility.ToUnsignedLong(info.EquippedSiyeonCostume);
        _ulEquippedCostumeIdArray[2] = ConvertUtility.ToUnsignedLong(info.EquippedWilliamCostume);
        _ulEquippedCostumeIdArray[3] = ConvertUtility.ToUnsignedLong(info.EquippedMarcoCostume);
        NotifyValuesChanged();
    }
    
    /// <summary>
    /// A fresh snapshot of the scalar fields; later changes to it do not reach this object.
    /// </summary>
    public UserInfo GetUserInfo()
    {
        UserInfo userInfo = new UserInfo();
        userInfo.UserName = (_strUserName);
        userInfo.BodyId = (_iBodyId);
        userInfo.Chapter = (_iChapter);
        userInfo.UserLevel = (_iLevel);
        userInfo.TotalExp = (_dTotalExp);
        userInfo.Exp = (_dExp);
        userInfo.Gem = (_dGem);
        userInfo.Relic = (_dRelic);
        userInfo.VipLevel = (_iVipLevel);
        userInfo.VipPoint = (_ulVipPoint);
        userInfo.IsUseForceMetal = (_isUseForceMetal);
        userInfo.AttendanceCount = (_attendanceCount);
        return userInfo;
    }

    /// <summary>
    /// Writes only the locally kept fields under one PlayerPrefs key. Any exception is logged and
    /// the save is skipped.
    /// </summary>
    public void Save()
    {
        try
        {
            var userJson = new JSONObject(JSONObject.Type.OBJECT);

            userJson.AddField(UserPropertyCategory.DailyClearLog.ToString(), DummyServer.Instance.DailyLogoutTime.ToString("d"));
            userJson.AddField(UserPropertyCategory.WeeklyClearLog.ToString(), DummyServer.Instance.WeeklyLogoutTime.ToString("d"));
            userJson.AddField(UserPropertyCategory.MonthlyClearLog.ToString(), DummyServer.Instance.MonthlyLogoutTime.ToString("d"));
            userJson.AddField(UserPropertyCategory.IsAutoMode.ToString(), _isAutoMode.ToString());
            
            for (int i = 0; i < Enum.GetValues(typeof(ClassType)).Length; i++)
            {
                // One key per body, with the index appended to the category name, such as
                // AttackCountForceMetal0; Load reads the same keys back.
                userJson.AddField(UserPropertyCategory.AttackCountForceMetal.ToString() + i, _attackCountForceMetals[i].ToString());
            }

            userJson.AddField(UserPropertyCategory.AttendanceCount.ToString(), AttendanceCount.ToString());
            JSONObject attendanceRewardJson = new JSONObject(JSONObject.Type.ARRAY);
            // Reading the property can create the array, so the saved length follows GameData's
            // reward count.
            for (int i = 0; i < ReceivedAttendanceRewards.Length; i++)
            {
                attendanceRewardJson.Add(ReceivedAttendanceRewards[i]);
            }
            userJson.AddField(UserPropertyCategory.ReceivedAttendanceRewards.ToString(), attendanceRewardJson);
            userJson.AddField(UserPropertyCategory.UserPosts.ToString(), SaveUserPostArray());

            //Adss
            userJson.AddField(UserPropertyCategory.AdsTotalRemainCount.ToString(), _adsTotalRemainCount);
            JSONObject remainAdsJson = new JSONObject(JSONObject.Type.ARRAY);
            for (int i = 0; i < GameData.Instance.AdsRewards.Count; i++)
            {
                // Slots that were never filled in are written as 0, so after a reload they read as
                // nothing remaining until UpdateRemainAds refills.
                if (_adsRemainCounts.Count <= i)
                {
                    remainAdsJson.Add(0);
                }
                else
                {
                    remainAdsJson.Add(_adsRemainCounts[i]);
                }
            }
            userJson.AddField(UserPropertyCategory.AdsRemainCounts.ToString(), remainAdsJson);
            // Timestamps are saved with the default ToString and read back with DateTime.Parse, so
            // both rely on the same culture.
            userJson.AddField(UserPropertyCategory.AdsCountResetTime.ToString(), _adsCountResetTime.ToString());
            userJson.AddField(UserPropertyCategory.TimeOfFirstUnityAdPlayed.ToString(), _timeOfFirstUnityAdPlayed.ToString());

            // Ranking is written only when there is saved rank info.
            if (!OMTUtility.IsNullOrEmpty(GameData.SavedRankInfo))
                userJson.AddField(UserPropertyCategory.RankingDatas.ToString(), SaveRankArray());

            // Load reads this same key.
            PlayerPrefs.SetString("SavedJson", userJson.Print());
            PlayerPrefs.Save();
        }
        catch (Exception exception)
        {
            Debug.LogError(exception);
        }
    }

    /// <summary>
    /// 세이브 함수에서 유저의 스텟을 Json Object 로 Return 해주는 함수
    /// </summary>
    public JSONObject SaveStatArray()
    {
        // Writes each stat's id and level as strings, the form LoadUserStatJson reads back; Save
        // itself does not call this.
        List<UserStat> userStatList = new List<UserStat>(_userStats.Values);
        JSONObject statArray = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; i < userStatList.Count; i++)
        {
            var jsonObject = new JSONObject(JSONObject.Type.OBJECT);
            jsonObject.AddField("id", userStatList[i].id.ToString());
            jsonObject.AddField("level", userStatList[i].level.ToString());
            statArray.Add(jsonObject);
        }
        return statArray;
    }

    /// <summary>
    /// 세이브 함수에서 유저의 코스튬을 Json Object 로 Return 해주는 함수
    /// </summary>
    public JSONObject SaveCostumeArray()
    {
        // Field names match what LoadUserCostumeJson reads.
        List<UserCostume> userCostumeList = new List<UserCostume>(_userCostumes.Values);
        JSONObject costumeArray = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; i < userCostumeList.Count; i++)
        {
            var jsonObject = new JSONObject(JSONObject.Type.OBJECT);
            jsonObject.AddField("id", userCostumeList[i].id.ToString());
            jsonObject.AddField("level", userCostumeList[i].level.ToString());
            jsonObject.AddField("isChanged", userCostumeList[i].isChanged.ToString());
            jsonObject.AddField("extraQuantity", userCostumeList[i].extraQuantity.ToString());
            costumeArray.Add(jsonObject);
        }
        return costumeArray;
    }

    /// <summary>
    /// 세이브 함수에서 유저의 펫 정보를 Json Object 로 Return 해주는 함수
    /// </summary>
    public JSONObject SavePetArray()
    {
        // Field names match what LoadUserPetJson reads.
        List<UserPet> userPetList = new List<UserPet>(_userPets.Values);
        JSONObject petArray = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; i < userPetList.Count; i++)
        {
            var jsonObject = new JSONObject(JSONObject.Type.OBJECT);
            jsonObject.AddField("id", userPetList[i].id.ToString());
            jsonObject.AddField("level", userPetList[i].level.ToString());
            jsonObject.AddField("isChanged", userPetList[i].isChanged.ToString());
            petArray.Add(jsonObject);
        }
        return petArray;
    }

    public JSONObject SaveMissionArray()
    {
        List<UserMission> userMissionList = new List<UserMission>(_userMissions.Values);
        JSONObject missionArray = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; i < userMissionList.Count; i++)
        {
            var jsonObject = new JSONObject(JSONObject.Type.OBJECT);
            jsonObject.AddField("id", userMissionList[i].id.ToString());
            jsonObject.AddField("count", userMissionList[i].count.ToString());
            jsonObject.AddField("isComplete", userMissionList[i].isComplete.ToString());
            jsonObject.AddField("isReward", userMissionList[i].isReward.ToString());
            missionArray.Add(jsonObject);
        }
        return missionArray;
    }

    public JSONObject SaveItemArray()
    {
        // Only ItemId, Quantity and isChanged are written, so the per-stack UUID is not kept.
        List<UserItem> userList = UserItems;
        JSONObject itemArray = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; i < userList.Count; i++)
        {
            var jsonObject = new JSONObject(JSONObject.Type.OBJECT);
            jsonObject.AddField("ItemId", userList[i].ItemId.ToString());
            jsonObject.AddField("Quantity", userList[i].Quantity.ToString());
            jsonObject.AddField("isChanged", userList[i].isChanged.ToString());
            itemArray.Add(jsonObject);
        }
        return itemArray;
    }

    public JSONObject SaveShopPackageArray()
    {
        // Times are written with the default ToString, which LoadUserShopPackages parses with
        // DateTime.TryParse.
        List<UserShopPackageItem> userShopPackageList = new List<UserShopPackageItem>(_userShopPackageItem.Values);
        JSONObject shopArray = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; i < userShopPackageList.Count; i++)
        {
            var jsonObject = new JSONObject(JSONObject.Type.OBJECT);
            jsonObject.AddField("id", userShopPackageList[i].id.ToString());
            jsonObject.AddField("createdTime", userShopPackageList[i].createdTime.ToString());
            jsonObject.AddField("deliveredTime", userShopPackageList[i].deliveredTime.ToString());
            jsonObject.AddField("deliveredCount", userShopPackageList[i].deliveredCount.ToString());
            jsonObject.AddField("purchasedCount", userShopPackageList[i].purchasedCount.ToString());
            shopArray.Add(jsonObject);
        }
        return shopArray;
    }

    /// <summary>
    /// 세이브 함수에서 유저의 포스트 정보를 Json Object 로 Return 해주는 함수
    /// </summary>
    public JSONObject SaveUserPostArray()
    {
        JSONObject userPostArray = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; i < _userPostList.Count; i++)
        {
            userPostArray.Add(_userPostList[i].ToJson());
        }
        return userPostArray;
    }

    public JSONObject SaveRankArray()
    {
        // Entries with a null name are skipped, so the array can be shorter than SavedRankInfo.
        JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; i < GameData.SavedRankInfo.Length; i++)
        {
            if (GameData.SavedRankInfo[i].name == null)
                continue;
            JSONObject rankInfoJson = new JSONObject(JSONObject.Type.OBJECT);
            rankInfoJson.AddField("name", GameData.SavedRankInfo[i].name.ToString());
            rankInfoJson.AddField("ranking", GameData.SavedRankInfo[i].ranking.ToString());
            rankInfoJson.AddField("level", GameData.SavedRankInfo[i].level.ToString());
            rankInfoJson.AddField("chapter", GameData.SavedRankInfo[i].chapter.ToString());
            json.Add(rankInfoJson);
        }

        return json;
    }

    /// <summary>
    /// 로컬에 저장된 유저 정보를 불러오는 곳
    /// </summary>
    public void Load()
    {
        try
        {
            var userJson = new JSONObject(PlayerPrefs.GetString("SavedJson", string.Empty));

            string temp = string.Empty;
            // The fallback date is formatted with "d", the same format Save uses, so
            // DateTime.Parse accepts it.
            userJson.GetField(out temp, UserPropertyCategory.DailyClearLog.ToString(), new DateTime(2016, 12, 27).ToString("d"));
            DummyServer.Instance.DailyLogoutTime = DateTime.Parse(temp);
            userJson.GetField(out temp, UserPropertyCategory.WeeklyClearLog.ToString(), new DateTime(2016, 12, 27).ToString("d"));
            DummyServer.Instance.WeeklyLogoutTime = DateTime.Parse(temp);
            userJson.GetField(out temp, UserPropertyCategory.MonthlyClearLog.ToString(), new DateTime(2016, 12, 27).ToString("d"));
            DummyServer.Instance.MonthlyLogoutTime = DateTime.Parse(temp);
            userJson.GetField(out temp, UserPropertyCategory.IsAutoMode.ToString(), "false");
            bool.TryParse(temp, out _isAutoMode);

            // Rebuilt before parsing; the loop bound uses the equipped array, which has the same
            // length.
            _attackCountForceMetals = new int[Enum.GetValues(typeof(ClassType)).Length];
            for (int i = 0; i < _equippedForceMetals.Length; i++)
            {
                userJson.GetField(out temp, UserPropertyCategory.AttackCountForceMetal.ToString() + i, "0");
                int.TryParse(temp, out _attackCountForceMetals[i]);
            }

            
            // When the key is absent the field stays null, and the getter later sizes it from
            // GameData.
            JSONObject attendanceRewardJson = userJson.GetField(UserPropertyCategory.ReceivedAttendanceRewards.ToString());
            if (attendanceRewardJson != null)
            {
                _receivedAttendanceRewards = new bool[attendanceRewardJson.Count];
                for (int i = 0; i < attendanceRewardJson.Count; i++)
                {
                    _receivedAttendanceRewards[i] = attendanceRewardJson[i].b;
                }
            }
            else
            {
                _receivedAttendanceRewards = null;
            }
            LoadUserPosts(userJson.GetField(UserPropertyCategory.UserPosts.ToString()));
            // A fresh install starts at 0, but the default first-ad time makes the first
            // UpdateRemainAds call refill it.
            userJson.GetField(out _adsTotalRemainCount, UserPropertyCategory.AdsTotalRemainCount.ToString(), 0);
            _adsRemainCounts = new List<int>();
            JSONObject remainAdsJson = userJson.GetField(UserPropertyCategory.AdsRemainCounts.ToString());
            if(remainAdsJson != null)
            {
                for (int i = 0; i < remainAdsJson.Count; i++)
                {
                    // Stored counts are taken as they are; GetAdsRemainCount pads the list later
                    // if it is short.
                    _adsRemainCounts.Add( (int)(remainAdsJson[i].i));
                }
            }
            userJson.GetField(out temp, UserPropertyCategory.AdsCountResetTime.ToString(), default(DateTime).ToString());
            _adsCountResetTime = DateTime.Parse(temp);

            userJson.GetField(out temp, UserPropertyCategory.TimeOfFirstUnityAdPlayed.ToString(), default(DateTime).ToString());
            _timeOfFirstUnityAdPlayed = DateTime.Parse(temp);

            LoadRankInfo(userJson.GetField(UserPropertyCategory.RankingDatas.ToString()));

            NotifyValuesChanged();
        }catch(System.Exception ex)
        {
            Debug.LogError(ex);
        }
    }

    /// <summary>
    /// Values that fail to parse stay 0 or false, and entries whose id is 0 or repeated are
    /// skipped, so the first one wins.
    /// </summary>
    public void LoadUserStatJson(JSONObject json)
    {
        _userStats = new Dictionary<ulong, UserStat>();
        if (json != null)
        {
            for (int i = 0; i < json.Count; i++)
            {
                UserStat userStat = new UserStat();
                var tempVariableJson = json[i];
                string temp = string.Empty;
                tempVariableJson.GetField(out temp, "id", "0");
                ulong.TryParse(temp, out userStat.id);
                tempVariableJson.GetField(out temp, "level", "0");
                int.TryParse(temp, out userStat.level);

                if (userStat.id != 0 && !_userStats.ContainsKey(userStat.id))
                {
                    _userStats.Add(userStat.id, userStat);
                }
            }
        }
    }
    public void LoadUserCostumeJson(JSONObject json)
    {
        _userCostumes = new Dictionary<ulong, UserCostume>();
        if (json != null)
        {
            for (int i = 0; i < json.Count; i++)
            {
                UserCostume userCostume = new UserCostume();
                var tempVariableJson = json[i];
                string temp = string.Empty;
                tempVariableJson.GetField(out temp, "id", "0");
                ulong.TryParse(temp, out userCostume.id);
                tempVariableJson.GetField(out temp, "level", "0");
                int.TryParse(temp, out userCostume.level);
                tempVariableJson.GetField(out temp, "extraQuantity", "0");
                int.TryParse(temp, out userCostume.extraQuantity);
                tempVariableJson.GetField(out temp, "isChanged", "false");
                bool.TryParse(temp, out userCostume.isChanged);

                if (userCostume.id != 0 && !_userCostumes.ContainsKey(userCostume.id))
                {
                    _userCostumes.Add(userCostume.id, userCostume);
                }
            }
        }

        // When nothing was loaded, the two default costumes are granted and equipped on the first
        // two bodies, with the other two slots empty.
        if (_userCostumes.Count <= 0)
        {
            _userCostumes.Add(GameData.DefaultKevineCostumeId, new UserCostume(GameData.DefaultKevineCostumeId, 1, 0, true));
            _userCostumes.Add(GameData.DefaultSiyeonCostumeId, new UserCostume(GameData.DefaultSiyeonCostumeId, 1, 0, true));
            _ulEquippedCostumeIdArray = new ulong[] { GameData.DefaultKevineCostumeId, GameData.DefaultSiyeonCostumeId, 0, 0 };
        }
    }
    public void LoadUserPetJson(JSONObject json)
    {
        _userPets = new Dictionary<ulong, UserPet>();

        if (json != null)
        {
            for (int i = 0; i < json.Count; i++)
            {
                UserPet userPet = new UserPet();
                var tempVariableJson = json[i];
                string temp = string.Empty;
                tempVariableJson.GetField(out temp, "id", "0");
                ulong.TryParse(temp, out userPet.id);
                tempVariableJson.GetField(out temp, "level", "0");
                int.TryParse(temp, out userPet.level);
                tempVariableJson.GetField(out temp, "isChanged", "false");
                bool.TryParse(temp, out userPet.isChanged);

                if (userPet.id != 0 && !_userPets.ContainsKey(userPet.id))
                {
                    _userPets.Add(userPet.id, userPet);
                }
            }
        }
    }

    public void LoadUserMissionJson(JSONObject json)
    {
        _userMissions = new Dictionary<ulong, UserMission>();
        if (json != null)
        {
            for (int i = 0; i < json.Count; i++)
            {
                UserMission userMissionData = new UserMission();
                var tempVariableJson = json[i];
                string temp = string.Empty;
                tempVariableJson.GetField(out temp, "id", "0");
                ulong.TryParse(temp, out userMissionData.id);
                tempVariableJson.GetField(out temp, "count", "0");
                double.TryParse(temp, out userMissionData.count);
                // A bool that fails to parse falls back to false, which is also what the "0"
                // default gives.
                tempVariableJson.GetField(out temp, "isComplete", "0");
                bool.TryParse(temp, out userMissionData.isComplete);
                tempVariableJson.GetField(out temp, "isReward", "0");
                bool.TryParse(temp, out userMissionData.isReward);

                if (userMissionData.id != 0 && !_userMissions.ContainsKey(userMissionData.id))
                {
                    _userMissions.Add(userMissionData.id, userMissionData);
                    
                }
            }
        }
    }

    /// <summary>
    /// Repeated item ids are kept as separate stacks; only id 0 is skipped. The stacks get no UUID
    /// here.
    /// </summary>
    public void LoadUserItemJson(JSONObject json)
    {
        UserItems = new List<UserItem>();

        if (json != null)
        {
            for (int i = 0; i < json.Count; i++)
            {
                JSONObject tempVariableJson = json[i];

                ulong itemId;
                int quantity;
                string temp = string.Empty;
                tempVariableJson.GetField(out temp, "ItemId", "0");
                ulong.TryParse(temp, out itemId);
                tempVariableJson.GetField(out temp, "Quantity", "0");
                int.TryParse(temp, out quantity);

                var userItem = new UserItem(itemId, quantity, false);
                tempVariableJson.GetField(out temp, "isChanged", "false");
                bool.TryParse(temp, out userItem.isChanged);
                if (userItem.ItemId != 0)
                {
                    UserItems.Add(userItem);
                }
            }
        }
    }

    public void LoadUserShopPackages(JSONObject json)
    {
        // Times that fail to parse stay at DateTime's default, which the MonthForPurchased reset
        // treats as far in the past.
        _userShopPackageItem = new Dictionary<ulong, UserShopPackageItem>();
        if (json != null)
        {
            for (int i = 0; i < json.Count; i++)
            {
                UserShopPackageItem userShopItem = new UserShopPackageItem();
                var tempVariableJson = json[i];
                string temp = string.Empty;
                tempVariableJson.GetField(out temp, "id", "0");
                ulong.TryParse(temp, out userShopItem.id);
                tempVariableJson.GetField(out temp, "createdTime", default(DateTime).ToString());
                DateTime.TryParse(temp, out userShopItem.createdTime);
                tempVariableJson.GetField(out temp, "deliveredTime", default(DateTime).ToString());
                DateTime.TryParse(temp, out userShopItem.deliveredTime);
                tempVariableJson.GetField(out temp, "deliveredCount", "0");
                int.TryParse(temp, out userShopItem.deliveredCount);
                tempVariableJson.GetField(out temp, "purchasedCount", "0");
                int.TryParse(temp, out userShopItem.purchasedCount);

                if (userShopItem.id != 0 && !_userShopPackageItem.ContainsKey(userShopItem.id))
                {
                    _userShopPackageItem.Add(userShopItem.id, userShopItem);
                }
            }
        }
    }

    /// <summary>
    /// A missing or non-array value leaves an empty list; posts already past their expiry are
    /// dropped while loading.
    /// </summary>
    public void LoadUserPosts(JSONObject json)
    {
        _userPostList = new List<UserPost>();
        if (json != null && json.IsArray)
        {
            for (int i = 0; i < json.Count; ++i)
            {
                UserPost post = new UserPost(json[i]);
                if (post.expireTime <= DateTime.Now)
                {
                    continue;
                }
                _userPostList.Add(post);
            }
        }
    }
    /// <summary>
    /// When the value is missing or not an array, GameData.LoadedRankInfo keeps whatever it held
    /// before.
    /// </summary>
    public void LoadRankInfo(JSONObject json)
    {
        if (json != null && json.IsArray)
        {
            GameData.LoadedRankInfo = new RankInfo[json.Count];
            for (int i = 0; i < json.Count; i++)
            {
                var tempVariableJson = json[i];
                string temp = string.Empty;
                RankInfo info = new RankInfo();
                tempVariableJson.GetField(out temp, "name", string.Empty);
                info.name = temp;
                tempVariableJson.GetField(out temp, "ranking", string.Empty);
                int.TryParse(temp, out info.ranking);
                tempVariableJson.GetField(out temp, "level", string.Empty);
                int.TryParse(temp, out info.level);
                tempVariableJson.GetField(out temp, "chapter", string.Empty);
                int.TryParse(temp, out info.chapter);

                if(info.name != null)
                {
                    GameData.LoadedRankInfo[i] = info;
                }           
            }
        }
    }

    #endregion

    /// <summary>
    /// Does nothing when no handler is subscribed.
    /// </summary>
    void NotifyValuesChanged()
    {
        if (OnValuesChange != null)
        {
            OnValuesChange();
        }
    }
}
