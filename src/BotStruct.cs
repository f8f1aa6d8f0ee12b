/*
 * Holds a bot's identity, combat and dodge stats as value types. BotInfo round-trips through a
 * JSONObject. The constructor reads each key, converting string fields to ints, ulongs or doubles
 * through ConvertUtility and taking float stats from the numeric value. ToJsonObject writes the
 * same keys back in the same string or numeric form, so the two must change together. BotNameInfo
 * is a lighter record of a bot's name, ids and ranking figures, and its dual-point count never
 * drops below zero.
 */
using UnityEngine;
using LorsaRio.Utility;

/// <summary>
/// Bot의 능력치가 저장돼있는 데이터.
/// 직렬화를 통해 Unity 에디터에서 할당해줄 수 있다.
/// </summary>
[System.Serializable]
public struct BotInfo
{
    // Bot Info
    public int botNameId;
    public string name;
    public ulong guildId;
    public int bodyId;
    public ulong costumeId;

    // Status
    public double health;
    public double maxHealth;
    public double attackPower;
    public float attackSpeed;
    public float criticalRate;
    public float criticalDamage;
    public int tier;

    // Dodge
    public float attackMissRate;
    public float minMissedWaitTime;
    public float maxMissedWaitTime;
    public float minDodgeDuration;
    public float maxDodgeDuration;
    public float maxDodgeCooldown;
    public float minDodgeCooldown;
    public float continuousRollingRate;
    public float damageDetectionRate;
    public float rollingMoveRate;

    public WinLoseResult winLoseResult;

    /// <summary>
    /// JSON으로부터 BotInfo를 Init하는 생성자
    /// </summary>
    /// <param name="jsonObj">봇 정보 JSON</param>
    public BotInfo(JSONObject jsonObj)
    {
        // Id, GuildId, BodyId, CostumeId, Health, MaxHealth, AttackPower and Tier are read from
        // the string value and converted; ToJsonObject writes them with ToString, which keeps both
        // sides in string form.
        botNameId = LorsaRio.Utility.ConvertUtility.ToInt(jsonObj.GetField("Id").str);
        name = jsonObj.GetField("Name").str;
        guildId = LorsaRio.Utility.ConvertUtility.ToUnsignedLong(jsonObj.GetField("GuildId").str);
        bodyId = LorsaRio.Utility.ConvertUtility.ToInt(jsonObj.GetField("BodyId").str);
        costumeId = LorsaRio.Utility.ConvertUtility.ToUnsignedLong(jsonObj.GetField("CostumeId").str);

        health = LorsaRio.Utility.ConvertUtility.ToDouble(jsonObj.GetField("Health").str);
        maxHealth = LorsaRio.Utility.ConvertUtility.ToDouble(jsonObj.GetField("MaxHealth").str);
        attackPower = LorsaRio.Utility.ConvertUtility.ToDouble(jsonObj.GetField("AttackPower").str);
        // Float stats come from the field's numeric value, matching the float overloads of
        // AddField used in ToJsonObject.
        attackSpeed = jsonObj.GetField("AttackSpeed").f;
        criticalRate = jsonObj.GetField("CriticalRate").f;
        criticalDamage = jsonObj.GetField("CriticalDamage").f;
        tier = LorsaRio.Utility.ConvertUtility.ToInt(jsonObj.GetField("Tier").str);

        attackMissRate = jsonObj.GetField("AttackMissRate").f;
        minMissedWaitTime = jsonObj.GetField("MinMissedWaitTime").f;
        maxMissedWaitTime = jsonObj.GetField("MaxMissedWaitTime").f;
        minDodgeDuration = jsonObj.GetField("MinDodgeDuration").f;
        maxDodgeDuration = jsonObj.GetField("MaxDodgeDuration").f;
        minDodgeCooldown = jsonObj.GetField("MinDodgeCooldown").f;
        maxDodgeCooldown = jsonObj.GetField("MaxDodgeCooldown").f;
        continuousRollingRate = jsonObj.GetField("ContinuousRollingRate").f;
        // The key is DamageDetectionSpeed even though the field is a rate; ToJsonObject writes the
        // same key, so renaming either side alone breaks the round trip.
        damageDetectionRate = jsonObj.GetField("DamageDetectionSpeed").f;
        rollingMoveRate = jsonObj.GetField("RollingMoveRate").f;

        // The nested WinLoseResult object is passed whole to its own constructor.
        winLoseResult = new WinLoseResult(jsonObj.GetField("WinLoseResult"));
    }

    public bool IsDead
    {
        // Zero health counts as dead as well as negative health, so a bot at exactly 0 of 100
        // health reports true.
        get { return health <= 0; }
    }

    /// <summary>
    /// JSON화
    /// </summary>
    public JSONObject ToJsonObject()
    {
        JSONObject jsonObj = new JSONObject();
        jsonObj.AddField("Id", botNameId.ToString());
        jsonObj.AddField("Name", name);
        jsonObj.AddField("GuildId", guildId.ToString());
        jsonObj.AddField("BodyId", bodyId.ToString());
        jsonObj.AddField("CostumeId", costumeId.ToString());
        jsonObj.AddField("Health", health.ToString());
        jsonObj.AddField("MaxHealth", maxHealth.ToString());
        jsonObj.AddField("AttackPower", attackPower.ToString());
        jsonObj.AddField("AttackSpeed", attackSpeed);
        jsonObj.AddField("CriticalRate", criticalRate);
        jsonObj.AddField("CriticalDamage", criticalDamage);
        jsonObj.AddField("Tier", tier.ToString());
        jsonObj.AddField("AttackMissRate", attackMissRate);
        jsonObj.AddField("MinMissedWaitTime", minMissedWaitTime);
        jsonObj.AddField("MaxMissedWaitTime", maxMissedWaitTime);
        jsonObj.AddField("MinDodgeDuration", minDodgeDuration);
        jsonObj.AddField("MaxDodgeDuration", maxDodgeDuration);
        jsonObj.AddField("MinDodgeCooldown", minDodgeCooldown);
        jsonObj.AddField("MaxDodgeCooldown", maxDodgeCooldown);
        jsonObj.AddField("ContinuousRollingRate", continuousRollingRate);
        jsonObj.AddField("DamageDetectionSpeed", damageDetectionRate);
        jsonObj.AddField("RollingMoveRate", rollingMoveRate);

        // winLoseResult is null in a default-constructed BotInfo; an empty result is created and
        // stored so the output always carries a WinLoseResult field. Because this is a struct, the
        // stored value lands only in the variable the method was called on.
        if (winLoseResult == null)
        {
            winLoseResult = new WinLoseResult();
        }

        jsonObj.AddField("WinLoseResult", winLoseResult.ToJson());

        return jsonObj;
    }
}

/// <summary>
/// Bot의 능력치를 받아놓을 이름만 있는 리스트 구조.
/// </summary>
public struct BotNameInfo
{
    public int botNameId;
    public string name;
    public int tier;
    public ulong guildId;
    public int bodyId;
    public ulong costumeId;
    public double totalExp;
    public int dualPoint;
    public double raidScore;
    public int userLevel;

    /// <summary>
    /// BotNameInfo를 생성해주는 생성자
    /// </summary>
    /// <param name="botNameId">봇 이름 ID</param>
    /// <param name="name">봇 이름</param>
    public BotNameInfo(int botNameId, string name, int tier, 
        ulong guildId, int bodyId, ulong costumeId,
        double totalExp, int dualPoint, double raidScore, int userLevel)
    {
        this.botNameId = botNameId;
        this.name = name;
        this.tier = tier;
        this.guildId = guildId;
        this.bodyId = bodyId;
        this.costumeId = costumeId;
        this.totalExp = totalExp;
        this.dualPoint = dualPoint;
        this.raidScore = raidScore;
        this.userLevel = userLevel;
    }

    /// <summary>
    /// Adds num, which may be negative, then clamps at zero: with 5 points, AddDualPoint(-8) gives
    /// -3 and then 0. Because BotNameInfo is a struct, calling this on a copy, such as one read
    /// from a list, leaves the stored value unchanged.
    /// </summary>
    public void AddDualPoint(int num)
    {
        dualPoint += num;

        if(dualPoint < 0)
        {
            dualPoint = 0;
        }
    }
}
