/// <summary>
/// One attack preset of a boss, a row of the BossAttackInfo table. Optional object lists are null
/// when the table cell is empty. The row's boss id, target type, destructible flag and shelter
/// damage are passed in with it, but no code reads them.
/// </summary>
public class BossAttackInfo
{
    /// <summary>
    /// The table's TargetType number; no code names its values.
    /// </summary>
    public enum AttackTargetType
    {
    }

    public readonly bool isInstantAttack;
    public readonly bool isMeze;
    public readonly int[] firePoints;
    public readonly ulong[] startObjectIds;
    public readonly int[] startObjectCounts;
    public readonly ulong[] completeObjectIds;
    public readonly int[] completeObjectCounts;

    public BossAttackInfo(ulong bossId, bool isInstantAttack, AttackTargetType targetType, bool isDestructible, bool isMeze, int[] firePoints, ulong[] startObjectIds, int[] startObjectCounts, ulong[] completeObjectIds, int[] completeObjectCounts, int shelterDamage)
    {
        this.isInstantAttack = isInstantAttack;
        this.isMeze = isMeze;
        this.firePoints = firePoints;
        this.startObjectIds = startObjectIds;
        this.startObjectCounts = startObjectCounts;
        this.completeObjectIds = completeObjectIds;
        this.completeObjectCounts = completeObjectCounts;
    }
}
