/*
 * Four mission kinds share one IMission shape: boss, daily, monthly and tutorial missions. None of
 * them keeps progress itself. Count, IsComplete and IsReward re-read the player's UserMission
 * through User.Instance on every access, and AddCount, CheckComplete and MissionReward write back
 * through SetMissionCount, SetMissionComplete and SetMissionReward. A usual path is AddCount,
 * which clamps the new count to CompletionCount and then calls CheckComplete; that marks the
 * mission complete and adds its id to GameData.Instance.CompleteMissions. Daily and monthly
 * completions also feed one count into a mission taken from GameData.Instance.BasicMissions.
 */
using System;
using UnityEngine;
using LorsaRio.Utility;

/// <summary>
/// 보스미션 유형
/// </summary>
public class BossMission : IMission
{
    /// <summary>
    /// 무한 던전 진행 보상 미션 ID
    /// </summary>
    public const ulong EndlessMissionId = 600050006;

    /// <summary>
    /// Caches that GetMissionCount refills before each read; they carry no state of their own
    /// between reads.
    /// </summary>
    private double _count;
    private bool _isComplete;
    private bool _isReward;

    /// <summary>
    /// The integer arguments are cast straight to MissionType, RewardType and LifeCycleType, so the
    /// stored numbers must match those enums.
    /// </summary>
    public BossMission(ulong id, int lifeCycleType, string name, string explain, int type, double completionCount, int rewardType, ulong rewardAmount)
    {
        this.Id = id;
        this.Name = name;
        this.Explain = explain;
        this.Type = (MissionType)type;
        this.CompletionCount = completionCount;
        this.RewardType = (RewardType)rewardType;
        this.RewardAmount = rewardAmount;
        this.LifeCycleType = (LifeCycleType)lifeCycleType;
    }

    public BossMission()
    {

    }

	/// <summary>
	/// 미션 아이디
	/// </summary>
    public ulong Id { get; set; }
	/// <summary>
	/// 미션 이름
	/// </summary>
    public string Name { get; set; }
	/// <summary>
	/// 미션 설명
	/// </summary>
    public string Explain { get; set; }
	/// <summary>
	/// 미션 타입
	/// </summary>
    public MissionType Type { get; set; }
	/// <summary>
	/// 미션 생명 타입
	/// </summary>
    public LifeCycleType LifeCycleType { get; set; }
	/// <summary>
	/// 미션 완료 조건 특정한 조건이 없는 미션이면 0으로 설정
	/// </summary>
    public double CompletionCount
	{
		get
		{
            // For the endless mission the stored value is ignored and the target grows with the
            // chapter: chapter 6 gives 1000 + 5 * 2000 = 11000, and chapter 1 gives 1000.
            if (this.Id == EndlessMissionId)
                return 1000 + (User.Instance.Chapter - 1) * 2000;
            else
				return this._dCompletionCount;
		}
		set
		{
			this._dCompletionCount = value;
		}
	}

	/// <summary>
	/// 보상 타입
	/// </summary>
    public RewardType RewardType { get; set; }
	/// <summary>
	/// 보상 수량
	/// </summary>
    public ulong RewardAmount { get; set; }
	/// <summary>
	/// 현재 완료율
	/// </summary>
    public double Count 
    {
        // Each of these getters calls GetMissionCount first, so every read is fresh from User; a
        // condition that reads Count and IsComplete makes two lookups.
        get
        {
            GetMissionCount();
            return this._count;
        }
    }
	/// <summary>
	/// 완료 했는지 여부
	/// </summary>
    public bool IsComplete 
    {
        get
        {
            GetMissionCount();
            return this._isComplete;
        }
    }
	/// <summary>
	/// 보상을 받았는지 확인
	/// </summary>
    public bool IsReward 
    {
        get
        {
            GetMissionCount();
            return this._isReward;
        }
    }

    public ExecutionStatus GetExecutionStatus()
    {
        return ExecutionStatus.Boss;
    }

    public void MissionReward()
    {
        User.Instance.SetMissionReward(this.Id, true);
    }

    public bool CheckComplete()
    {
        // An already complete mission returns at once, so its id is not added to CompleteMissions
        // a second time.
        if (this.IsComplete)
        {
            return true;
        }

        // Completion comes when the stored count meets the target; a CompletionCount of 0
        // completes the mission on its first check.
        if (this.CompletionCount <= this.Count)
        {
            User.Instance.SetMissionComplete(this.Id, true);
            GameData.Instance.CompleteMissions.Add(this.Id);
            return true;
        }

        return false;
    }
    
	/// <summary>
	/// 미션 완료율 추가
	/// </summary>
	/// <param name="num">추가할 미션 완료율</param>
    public void AddCount(double num)
    {
        // Progress stops once the mission is complete or its reward has been taken.
        if (this.IsComplete || this.IsReward)
        {
            return;
        }

		int chapter;
		// The id is padded to ten digits and digits 9 and 10 are read as the chapter, for example
		// 600050006 gives "0600050006" and chapter 6; the endless mission counts from chapter 6 on.
		int.TryParse(this.Id.ToString("0000000000").Substring(8, 2), out chapter);

		// A boss mission other than the endless one only progresses while the player is in the
		// chapter read from its id.
		if (chapter != User.Instance.Chapter && this.Id != EndlessMissionId)
		{
			return;
		} 
		else if (this.Id == EndlessMissionId && User.Instance.Chapter < 6)
		{
			return;
		}

		// Unlike the other kinds, num is an absolute value rather than an increment, and a value
		// below the current count is ignored so progress never drops: with Count 500, num 300 does
		// nothing and num 800 stores 800.
		if (this.Count > num)
		{
			return;
		}

		double inputValue = num;
        // The stored count is capped at the target: num 12000 against 11000 stores 11000, which
        // then lets CheckComplete succeed.
        if (inputValue > this.CompletionCount)
        {
            inputValue = this.CompletionCount;
        }

        User.Instance.SetMissionCount(this.Id, inputValue);
        this.CheckComplete();
    }
    
	/// <summary>
	/// 미션의 정보를 갱신한다
	/// </summary>
    private void GetMissionCount()
    {
        UserMission userMission = User.Instance.GetUserMission(this.Id);
        this._count = userMission.count;
        this._isComplete = userMission.isComplete;
        this._isReward = userMission.isReward;
    }
    
	/// <summary>
	/// 보스 미션을 체크한다
	/// </summary>
    private bool CheckBossMissions()
    {
		// Returns true only when every BossMission in the container whose type is not AllClear is
		// complete; a container with no boss missions also returns true.
		var container = GameData.Instance.MissionContainer;
        foreach (var item in container)
        {
            if (item.Value is BossMission)
            {
                if (container[item.Key].Type != MissionType.AllClear)
                {
                    if (!container[item.Key].IsComplete)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

	/// <summary>
	/// Backing value for CompletionCount, which the getter returns for every mission except the
	/// endless one.
	/// </summary>
	private double _dCompletionCount;
}


/// <summary>
/// 오늘미션 유형
/// </summary>
public class DailyMission : IMission
{
    /// <summary>
    /// Per-read caches, refilled from User.Instance.GetUserMission by each getter.
    /// </summary>
    private double _count; 
	private bool _isComplete; 
	private bool _isReward; 

    public DailyMission(ulong id, int lifeCycleType, string name, string explain, int type, double completionCount, int rewardType, ulong rewardAmount)
    {
        this.Id = id;
        this.Name = name;
        this.Explain = explain;
        this.Type = (MissionType)type;
        this.CompletionCount = completionCount;
        this.RewardType = (RewardType)rewardType;
        this.RewardAmount = rewardAmount;
        this.LifeCycleType = (LifeCycleType)lifeCycleType;
    }

    public DailyMission()
    {

    }

	/// <summary>
	/// 미션 아이디
	/// </summary>
    public ulong Id { get; set; }
	/// <summary>
	/// 미션 이름
	/// </summary>
    public string Name { get; set; }
	/// <summary>
	/// 미션 설명
	/// </summary>
    public string Explain { get; set; }
	/// <summary>
	/// 미션 타입
	/// </summary>
    public MissionType Type { get; set; }
	/// <summary>
	/// 미션 생명 타입
	/// </summary>
    public LifeCycleType LifeCycleType { get; set; }
	/// <summary>
	/// 미션 완료 조건 특정한 조건이 없는 미션이면 0으로 설정
	/// </summary>
    public double CompletionCount { get; set; }
	/// <summary>
	/// 보상 타입
	/// </summary>
    public RewardType RewardType { get; set; }
	/// <summary>
	/// 보상 수량
	/// </summary>
    public ulong RewardAmount { get; set; }
	/// <summary>
	/// 현재 완료율
	/// </summary>
    public double Count 
    {
        get
        {
            this.GetMissionCount();
            return this._count;
        }
    }
	/// <summary>
	/// 완료 했는지 여부
	/// </summary>
    public bool IsComplete 
    {
        get
        {
            this.GetMissionCount();
            return this._isComplete;
        }
    }
	/// <summary>
	/// 보상을 받았는지 확인
	/// </summary>
    public bool IsReward 
    {
        get
        {
            this.GetMissionCount();
            return this._isReward;
        }
    }

    public double GetReward()
    {
        if (this.Type == MissionType.AllClear)
        {
            // AllClear pays 3 * (chapter + 1) squared, scaled by the BaseMissionReward stat:
            // chapter 2 and a stat of 0.5 give 3 * 9 * 1.5 = 40.5.
            return 3 * (User.Instance.Chapter + 1) * (User.Instance.Chapter + 1) * (1 + GameData.Instance.GetStatValue(User.StatType.BaseMissionReward));
        }
            
        // Other types pay linearly in the chapter: chapter 2 and a stat of 0.5 give 2 * 3 * 1.5 =
        // 9.
        return 2 * (User.Instance.Chapter + 1) * (1 + GameData.Instance.GetStatValue(User.StatType.BaseMissionReward));
    }

    public ExecutionStatus GetExecutionStatus()
    {
        // Costume collection types map to GiftBox, the listed progress types to Endless, and
        // AllClear and any other type to Null.
        switch (this.Type)
        {
            case MissionType.CommonCostumeCollection:
            case MissionType.PremiumCostumeCollection:
				return ExecutionStatus.GiftBox;

            case MissionType.MonsterKill:
            case MissionType.TimeSlip:
            case MissionType.WeaponUpgrade:
            case MissionType.QuestComplete:
            case MissionType.QuestUpgrade:
			case MissionType.AcquiredCostumeCoin:
				return ExecutionStatus.Endless;

            case MissionType.AllClear:
            default:
                return ExecutionStatus.Null;
        }
    }

    public void MissionReward()
    {
        // The reward uses the chapter at claim time, not the chapter when the mission completed.
        User.Instance.Relic += GetReward();
        User.Instance.SetMissionReward(this.Id, true);
    }

    public bool CheckComplete()
    {
        if (this.IsComplete)
        {
            return true;
        }

        if (this.CompletionCount <= this.Count)
        {
            User.Instance.SetMissionComplete(this.Id, true);
            GameData.Instance.CompleteMissions.Add(this.Id);
            // Completing any daily mission that is not AllClear adds one to the mission whose id
            // is the first entry of BasicMissions.
            if (this.Type != MissionType.AllClear)
            {
                GameData.Instance.GetMission(GameData.Instance.BasicMissions[0]).AddCount(1);
            }
            return true;
        }

        return false;
    }
    
	/// <summary>
	/// 미션 완료율 추가
	/// </summary>
	/// <param name="num">추가할 미션 완료율</param>
    public void AddCount(double num)
    {
        if ( this.IsComplete || this.IsReward)
        {
            return;
        }

		// Daily progress is additive: with Count 3 and num 2 against a target of 4, the sum 5 is
		// capped to 4.
		double inputValue = this.Count + num;

		if (inputValue > this.CompletionCount)
		{
			inputValue = this.CompletionCount;
		}

        User.Instance.SetMissionCount(this.Id, inputValue);

        // AddCount has already returned for a complete mission, so a true result here means this
        // call just completed it; only then, and only for AllClear, is one count passed for
        // MissionType.DailyMission to GameData.Instance.AddMissionCount.
        if (this.CheckComplete() && this.Type == MissionType.AllClear)
        {
            GameData.Instance.AddMissionCount(MissionType.DailyMission, 1);
        }

    }

	/// <summary>
	/// 미션의 정보를 갱신한다
	/// </summary>
    private void GetMissionCount()
    {
        UserMission userMission = User.Instance.GetUserMission(this.Id);
        this._count = userMission.count;
        this._isComplete = userMission.isComplete;
        this._isReward = userMission.isReward;
    }

	/// <summary>
	/// 일일 미션을 체크한다
	/// </summary>
    private bool CheckDailyMissions()
    {
        // Same rule as CheckBossMissions, applied to DailyMission entries.
        var container = GameData.Instance.MissionContainer;
        foreach (var item in container)
        {
            if (item.Value is DailyMission)
            {
                if (container[item.Key].Type != MissionType.AllClear)
                {
                    if (!container[item.Key].IsComplete)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }
}

/// <summary>
/// 월간미션 유형
/// </summary>
public class MonthlyMission : IMission
{
    private double _count;
    private bool _isComplete;
    private bool _isReward;

    public MonthlyMission(ulong id, int lifeCycleType, string name, string explain, int type, double completionCount, int rewardType, ulong rewardAmount)
    {
        this.Id = id;
        this.Name = name;
        this.Explain = explain;
        this.Type = (MissionType)type;
        this.CompletionCount = completionCount;
        this.RewardType = (RewardType)rewardType;
        this.RewardAmount = rewardAmount;
        this.LifeCycleType = (LifeCycleType)lifeCycleType;
    }

    public MonthlyMission()
    {

    }

	/// <summary>
	/// 미션 아이디
	/// </summary>
    public ulong Id { get; set; }
	/// <summary>
	/// 미션 이름
	/// </summary>
    public string Name { get; set; }
	/// <summary>
	/// 미션 설명
	/// </summary>
    public string Explain { get; set; }
	/// <summary>
	/// 미션 타입
	/// </summary>
    public MissionType Type { get; set; }
	/// <summary>
	/// 미션 생명 타입
	/// </summary>
    public LifeCycleType LifeCycleType { get; set; }
	/// <summary>
	/// 미션 완료 조건 특정한 조건이 없는 미션이면 0으로 설정
	/// </summary>
    public double CompletionCount { get; set; }
	/// <summary>
	/// 보상 타입
	/// </summary>
    public RewardType RewardType { get; set; }
	/// <summary>
	/// 보상 수량
	/// </summary>
    public ulong RewardAmount { get; set; }
	/// <summary>
	/// 현재 완료율
	/// </summary>
    public double Count 
    {
        get
        {
            this.GetMissionCount();
            return this._count;
        }
    }
	/// <summary>
	/// 완료 했는지 여부
	/// </summary>
    public bool IsComplete 
    {
        get
        {
            this.GetMissionCount();
            return this._isComplete;
        }
    }
	/// <summary>
	/// 보상을 받았는지 확인
	/// </summary>
    public bool IsReward 
    {
        get
        {
            this.GetMissionCount();
            return this._isReward;
        }
    }

    public double GetReward()
    {

        if (this.Type == MissionType.AllClear)
        {
            // AllClear pays (chapter + 1) squared times 100, scaled by the stat: chapter 2 with a
            // stat of 0 gives 900.
            return (User.Instance.Chapter + 1) * (User.Instance.Chapter + 1) * 100 * (1 + GameData.Instance.GetStatValue(User.StatType.BaseMissionReward));
        }
        else
        {
            // A GraetFoceMetal reward returns RewardAmount unscaled, which MissionReward uses as
            // an item quantity.
            if (this.RewardType == RewardType.GraetFoceMetal)
            {
                return this.RewardAmount;
            }

            // Other types: chapter 2 with a stat of 0 gives 3 * 60 = 180.
            return (User.Instance.Chapter + 1) * 60 * (1 + GameData.Instance.GetStatValue(User.StatType.BaseMissionReward));
        }
    }

    public ExecutionStatus GetExecutionStatus()
    {
        switch (this.Type)
        {
            case MissionType.CommonCostumeCollection:
            case MissionType.PremiumCostumeCollection:
				return ExecutionStatus.GiftBox;

			case MissionType.MonsterKill:
			case MissionType.TimeSlip:
			case MissionType.WeaponUpgrade:
			case MissionType.QuestComplete:
			case MissionType.QuestUpgrade:
			case MissionType.AcquiredCostumeCoin:
				return ExecutionStatus.Endless;

            case MissionType.AllClear:
            default:
                return ExecutionStatus.Null;
        }
    }

    public void MissionReward()
    {
        if (this.RewardType == RewardType.GraetFoceMetal)
        {
            // GetReward returns RewardAmount here, cast to int for the item count.
            User.Instance.AddQuantityOfItem(Item.GreatForceMetalId, (int)GetReward());
        }
        else
        {
            User.Instance.Relic += GetReward();
        }

        User.Instance.SetMissionReward(this.Id, true);
    }

    public bool CheckComplete()
    {
        if (this.IsComplete)
        {
            return true;
        }

        if (this.CompletionCount <= this.Count)
        {
            User.Instance.SetMissionComplete(this.Id, true);
            GameData.Instance.CompleteMissions.Add(this.Id);
            // Completing any monthly mission that is not AllClear adds one to the mission whose id
            // is the third entry of BasicMissions.
            if (this.Type != MissionType.AllClear)
            {
                GameData.Instance.GetMission(GameData.Instance.BasicMissions[2]).AddCount(1);
            }
            return true;
        }

        return false;
    }
    
	/// <summary>
	/// 미션 완료율 추가
	/// </summary>
	/// <param name="num">추가할 미션 완료율</param>
    public void AddCount(double num)
    {
        if (this.IsComplete || this.IsReward)
        {
            return;
        }

		// Additive like the daily mission, but completing a monthly AllClear mission triggers
		// nothing further.
		double inputValue = this.Count + num;
		if (inputValue > this.CompletionCount)
		{
			inputValue = this.CompletionCount;
		}

		User.Instance.SetMissionCount(this.Id, inputValue);

        this.CheckComplete();
    }

	/// <summary>
	/// 미션의 정보를 갱신한다
	/// </summary>
    private void GetMissionCount()
    {
        UserMission userMission = User.Instance.GetUserMission(this.Id);
        this._count = userMission.count;
        this._isComplete = userMission.isComplete;
        this._isReward = userMission.isReward;
    }

	/// <summary>
	/// 월간미션을 체크한다
	/// </summary>
    private bool CheckMonthlyMissions()
    {
        // Same rule applied to MonthlyMission entries.
        var container = GameData.Instance.MissionContainer;
        foreach (var item in container)
        {
            if (item.Value is MonthlyMission)
            {
                if (container[item.Key].Type != MissionType.AllClear)
                {
                    if (!container[item.Key].IsComplete)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }
}

/// <summary>
/// 튜토리얼미션 유형
/// </summary>
public class TutorialMission : IMission
{
    /// <summary>
    /// 보스 처치 미션 ID
    /// </summary>
    public const ulong BossKillTutorial = 600040004;

    private double _count;
    private bool _isComplete;
    private bool _isReward;

    public TutorialMission(ulong id, int lifeCycleType, string name, string explain, int type, double completionCount, int rewardType, ulong rewardAmount)
    {
        this.Id = id;
        this.Name = name;
        this.Explain = explain;
        this.Type = (MissionType)type;
        this.CompletionCount = completionCount;
        this.RewardType = (RewardType)rewardType;
        this.RewardAmount = rewardAmount;
        this.LifeCycleType = (LifeCycleType)lifeCycleType;
    }

    public TutorialMission()
    {

    }

	/// <summary>
	/// 미션 아이디
	/// </summary>
    public ulong Id { get; set; }
	/// <summary>
	/// 미션 이름
	/// </summary>
    public string Name { get; set; }
	/// <summary>
	/// 미션 설명
	/// </summary>
    public string Explain { get; set; }
	/// <summary>
	/// 미션 타입
	/// </summary>
    public MissionType Type { get; set; }
	/// <summary>
	/// 미션 생명 타입
	/// </summary>
    public LifeCycleType LifeCycleType { get; set; }
	/// <summary>
	/// 미션 완료 조건 특정한 조건이 없는 미션이면 0으로 설정
	/// </summary>
    public double CompletionCount { get; set; }
	/// <summary>
	/// 보상 타입
	/// </summary>
    public RewardType RewardType { get; set; }
	/// <summary>
	/// 보상 수량
	/// </summary>
    public ulong RewardAmount { get; set; }
	/// <summary>
	/// 현재 완료율
	/// </summary>
    public double Count 
    {
        get
        {
            this.GetMissionCount();
            return this._count;
        }
    }
	/// <summary>
	/// 완료 했는지 여부
	/// </summary>
    public bool IsComplete 
    {
        get
        {
            this.GetMissionCount();
            return this._isComplete;
        }
    }
	/// <summary>
	/// 보상을 받았는지 확인
	/// </summary>
    public bool IsReward 
    {
        get
        {
            this.GetMissionCount();
            return this._isReward;
        }
    }

    public ExecutionStatus GetExecutionStatus()
    {
        // CompletionCount holds a tutorial index rather than a target count; every case, listed or
        // not, returns Null.
        switch ((TutorialView.TutorialEvent.Type)((int)this.CompletionCount))
        {
            case TutorialView.TutorialEvent.Type.TimeSlip:
            case TutorialView.TutorialEvent.Type.MainGame:
            case TutorialView.TutorialEvent.Type.General:
            default:
                return ExecutionStatus.Null;
        }
    }

    public void MissionReward()
    {
        switch (this.RewardType)
        {
            case RewardType.Relic:
                // A Relic reward adds RewardAmount directly, without the chapter scaling used by
                // daily and monthly missions.
                User.Instance.Relic += this.RewardAmount;
                break;
            case RewardType.Pet:
                // For a Pet reward, RewardAmount is the pet id: that pet is set to level 1 and its
                // name fills the toast. Any other reward type only marks the reward as taken.
                User.Instance.SetPetLevel(this.RewardAmount, 1);
                OMTUtility.ShowToastMessage(string.Format(GameData.Instance.Strings[100060005], GameData.Instance.Pets[this.RewardAmount].name));
                break;
        }

        User.Instance.SetMissionReward(this.Id, true);
    }

    public bool CheckComplete()
    {
        if (this.IsComplete)
        {
            return true;
        }

        // Completion depends only on the IsTutorialClear flag at the index stored in
        // CompletionCount, never on Count.
        if (User.Instance.IsTutorialClear[(int)this.CompletionCount])
        {
            User.Instance.SetMissionComplete(this.Id, true);
            GameData.Instance.CompleteMissions.Add(this.Id);
            return true;
        }

        return false;
    }
    
	/// <summary>
	/// 미션 완료율 추가
	/// </summary>
	/// <param name="num">추가할 미션 완료율</param>
    public void AddCount(double num)
    {
        if (this.IsComplete || this.IsReward)
        {
            return;
        }
        
        // num is ignored; this only re-checks the tutorial flag.
        this.CheckComplete();
    }

	/// <summary>
	/// 미션의 정보를 갱신한다
	/// </summary>
    private void GetMissionCount()
    {
        UserMission userMission = User.Instance.GetUserMission(this.Id);
        this._count = userMission.count;
        this._isComplete = userMission.isComplete;
        this._isReward = userMission.isReward;
    }

	/// <summary>
	/// 튜토리얼 미션을 체크한다
	/// </summary>
    private bool CheckTutorialMissions()
    {
        // Same rule applied to TutorialMission entries.
        var container = GameData.Instance.MissionContainer;
        foreach (var item in container)
        {
            if (item.Value is TutorialMission)
            {
                if (container[item.Key].Type != MissionType.AllClear)
                {
                    if (!container[item.Key].IsComplete)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }
}
