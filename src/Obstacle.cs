/*
 * Holds one obstacle's identity, combat numbers and prefab id groups. The model clones a preset of
 * it for each spawn and then stamps the instance id, so every fresh copy starts at full health.
 */
using UnityEngine;

public class Obstacle : System.ICloneable
{
    public enum Type
    {
        Null = 0,
        Common,
        Elite,
        Named,
    }

    public ulong obstacleId;
    public ulong obstaclePrefabId;
    public ulong instanceId;
    public Type type;
    public double maxHp;
    public double currentHp;
    public float moveSpeed;
    public double attackPower;
    public ulong[][] prefabIds;

    /// <summary>
    /// Starts currentHp at maxHp and leaves instanceId at 0 for the caller to set.
    /// </summary>
    public Obstacle(ulong id, Type type, ulong prefabId, double maxHp, double attackPower, float moveSpeed, ulong[][] prefabIds)
    {
        this.obstacleId = id;
        this.obstaclePrefabId = prefabId;
        this.type = type;
        this.attackPower = attackPower;
        this.maxHp = maxHp;
        this.currentHp = maxHp;
        this.moveSpeed = moveSpeed;
        this.prefabIds = prefabIds;
    }

    /// <summary>
    /// The copy gets currentHp reset to maxHp and instanceId 0, and it shares the same prefabIds
    /// arrays as the source.
    /// </summary>
    public object Clone()
    {
        return new Obstacle(this.obstacleId, this.type, this.obstaclePrefabId, this.maxHp, this.attackPower, this.moveSpeed, this.prefabIds);
    }
}
