/*
 * A player's progress on one mission: its accumulated count, whether it is complete, and whether
 * its reward has been collected.
 */
using System;

[Serializable]
public struct UserMission
{
    public ulong id;
    public double count;
    public bool isComplete; // 완료여부
    public bool isReward; // 보상 수령여부

    public UserMission(ulong id, double count, bool isComplete, bool isReward)
    {
        this.id = id;
        this.count = count;
        this.isComplete = isComplete;
        this.isReward = isReward;
    }
}
