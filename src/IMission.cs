/// <summary>
/// A mission of the mission table: its definition, the user's progress on it and its reward.
/// </summary>
public interface IMission
{
    ulong Id { get; }
    string Name { get; }
    string Explain { get; }
    MissionType Type { get; }
    LifeCycleType LifeCycleType { get; }
    double CompletionCount { get; }
    RewardType RewardType { get; }
    ulong RewardAmount { get; }
    bool IsComplete { get; }
    bool IsReward { get; }

    /// <summary>
    /// Adds progress (how it counts depends on the mission kind).
    /// </summary>
    void AddCount(double num);

    /// <summary>
    /// Where the mission's link button leads.
    /// </summary>
    ExecutionStatus GetExecutionStatus();

    /// <summary>
    /// Gives the reward and marks it taken.
    /// </summary>
    void MissionReward();
}
