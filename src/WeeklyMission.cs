/// <summary>
/// 주간미션 유형. A weekly mission keeps its definition and progress as a daily mission does, so it
/// holds one and answers from it; what differs is the reward (a week's worth of the daily reward),
/// the weekly AllClear it feeds and the WeeklyMission count that AllClear adds to.
/// </summary>
public class WeeklyMission : IMission
{
    private const int DaysPerWeek = 7;

    private readonly DailyMission _mission;

    public WeeklyMission(ulong id, int lifeCycleType, string name, string explain, int type, double completionCount, int rewardType, ulong rewardAmount)
    {
        _mission = new DailyMission(id, lifeCycleType, name, explain, type, completionCount, rewardType, rewardAmount);
    }

    public WeeklyMission()
    {
        _mission = new DailyMission();
    }

    public ulong Id { get { return _mission.Id; } }
    public string Name { get { return _mission.Name; } }
    public string Explain { get { return _mission.Explain; } }
    public MissionType Type { get { return _mission.Type; } }
    public LifeCycleType LifeCycleType { get { return _mission.LifeCycleType; } }
    public double CompletionCount { get { return _mission.CompletionCount; } }
    public RewardType RewardType { get { return _mission.RewardType; } }
    public ulong RewardAmount { get { return _mission.RewardAmount; } }
    public bool IsComplete { get { return _mission.IsComplete; } }
    public bool IsReward { get { return _mission.IsReward; } }

    /// <summary>
    /// Seven times the daily reward of the same mission type; great force metal is the table's
    /// fixed item count, as for monthly missions.
    /// </summary>
    public double GetReward()
    {
        if (this.RewardType == RewardType.GraetFoceMetal)
        {
            return this.RewardAmount;
        }
        return DaysPerWeek * _mission.GetReward();
    }

    public ExecutionStatus GetExecutionStatus()
    {
        return _mission.GetExecutionStatus();
    }

    public void MissionReward()
    {
        if (this.RewardType == RewardType.GraetFoceMetal)
        {
            User.Instance.AddQuantityOfItem(Item.GreatForceMetalId, (int)GetReward());
        }
        else
        {
            User.Instance.Relic += GetReward();
        }

        User.Instance.SetMissionReward(this.Id, true);
    }

    /// <summary>
    /// Finished non-AllClear weekly missions feed the weekly AllClear at BasicMissions index 1.
    /// </summary>
    private bool CheckComplete()
    {
        if (this.IsComplete)
        {
            return true;
        }

        if (this.CompletionCount <= _mission.Count)
        {
            User.Instance.SetMissionComplete(this.Id, true);
            GameData.Instance.CompleteMissions.Add(this.Id);
            if (this.Type != MissionType.AllClear)
            {
                GameData.Instance.GetMission(GameData.Instance.BasicMissions[1]).AddCount(1);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// 미션 완료율 추가. A finished weekly AllClear counts toward WeeklyMission missions, as the daily
    /// one does toward DailyMission.
    /// </summary>
    public void AddCount(double num)
    {
        if (this.IsComplete || this.IsReward)
        {
            return;
        }

        User.Instance.SetMissionCount(this.Id, System.Math.Min(_mission.Count + num, this.CompletionCount));

        if (this.CheckComplete() && this.Type == MissionType.AllClear)
        {
            GameData.Instance.AddMissionCount(MissionType.WeeklyMission, 1);
        }
    }
}
