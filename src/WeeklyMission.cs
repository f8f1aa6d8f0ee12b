/// <summary>
/// 주간미션 유형
/// </summary>
public class WeeklyMission : IMission
{
    private double _count;
    private bool _isComplete;
    private bool _isReward;

    public WeeklyMission(ulong id, int lifeCycleType, string name, string explain, int type, double completionCount, int rewardType, ulong rewardAmount)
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

    public WeeklyMission()
    {

    }

    public ulong Id { get; set; }
    public string Name { get; set; }
    public string Explain { get; set; }
    public MissionType Type { get; set; }
    public LifeCycleType LifeCycleType { get; set; }
    public double CompletionCount { get; set; }
    public RewardType RewardType { get; set; }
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

    public bool IsComplete
    {
        get
        {
            this.GetMissionCount();
            return this._isComplete;
        }
    }

    public bool IsReward
    {
        get
        {
            this.GetMissionCount();
            return this._isReward;
        }
    }

    /// <summary>
    /// The table's RewardAmount is the base, grown with the chapter like the daily and monthly
    /// rewards: times (chapter + 1) squared for AllClear, times (chapter + 1) otherwise, then the
    /// mission reward stat. Great force metal is a fixed item count.
    /// </summary>
    public double GetReward()
    {
        if (this.RewardType == RewardType.GraetFoceMetal)
        {
            return this.RewardAmount;
        }

        double chapterFactor = User.Instance.Chapter + 1;
        if (this.Type == MissionType.AllClear)
        {
            chapterFactor *= chapterFactor;
        }
        return this.RewardAmount * chapterFactor * (1 + GameData.Instance.GetStatValue(User.StatType.BaseMissionReward));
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
            User.Instance.AddQuantityOfItem(1400000007, (int)GetReward());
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
            // Finished non-AllClear weekly missions feed the weekly AllClear at BasicMissions
            // index 1.
            if (this.Type != MissionType.AllClear)
            {
                var temp = GameData.Instance.GetMission(GameData.Instance.BasicMissions[1]);
                temp.AddCount(1);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// 미션 완료율 추가
    /// </summary>
    public void AddCount(double num)
    {
        if (this.IsComplete || this.IsReward)
        {
            return;
        }

        double inputVelue = this.Count + num;
        if (inputVelue > this.CompletionCount)
        {
            inputVelue = this.CompletionCount;
        }

        User.Instance.SetMissionCount(this.Id, inputVelue);

        // A finished weekly AllClear counts toward WeeklyMission missions, as the daily one does
        // toward DailyMission.
        if (this.CheckComplete() && this.Type == MissionType.AllClear)
        {
            GameData.Instance.AddMissionCount(MissionType.WeeklyMission, 1);
        }
    }

    private void GetMissionCount()
    {
        UserMission temp = User.Instance.GetUserMission(this.Id);
        this._count = temp.count;
        this._isComplete = temp.isComplete;
        this._isReward = temp.isReward;
    }
}
