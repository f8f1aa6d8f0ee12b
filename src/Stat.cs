/*
 * Represents an upgradeable or derived stat whose value depends on its category. Main-game stats
 * scale by purchased level, costume stats come from the equipped costume, collection stats from
 * costume counts, VIP stats from the VIP table row, level stats from the user's level, and pet
 * stats from a value summed by SetPetStatValue. The level is reread from the user on every Level
 * access. Cost picks one of five growth curves by costType, and CanBuy compares that cost with the
 * matching currency balance.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Stat 
{
    public enum CategoryType
	{
		MainGame,
		Costume,
		Collection,
        Vip,
        Pet,
        Level
    };
    public enum CostType { Exp, Gem, Relic, ExpPowTwo, ExpPowFour };
    /// <summary>
    /// Pairs the user stat that a value feeds with its per-level or fixed amount.
    /// </summary>
    public struct StatProperty
	{
		public User.StatType type;
		public float value;
		public StatProperty(User.StatType type, float value)
		{
			this.type = type;
			this.value = value;	
		}
	}

	public ulong Id { get; set; }
	public string Name { get; set; }
	public string Description { get; set; }
	public int LevelLimit { get; set; }
	public CostType costType { get; set; }
	public StatProperty statProperty { get; set; }
	public float StatValue
	{
		get
		{
			switch (categoryType)
			{
				case CategoryType.MainGame:
				{
					// The main-game value is linear: level 4 with 0.05 per level gives 0.2.
					return Level * statProperty.value;
				}
				case CategoryType.Costume:
				{
					Costume activeCostume = GameData.Instance.GetEquippedCostume();
					if (activeCostume.Stats.ContainsKey(Id))
					{
						// Uses the equipped costume's own level, not this stat's level. An
						// equipped costume that lacks this Id yields 0.
						return activeCostume.GetStatValueToLevel(Id, activeCostume.Level);
					}
					else
					{
						return 0f;
					}
				}
				case CategoryType.Collection:
				{
					return GetCollectionStat( statProperty.type );
				}
                case CategoryType.Vip:
                    {
                        return GetVipStat(statProperty.type);
                    }
                case CategoryType.Pet:
                    {
					   // Returns whatever statProperty.value holds: the constructor's value until
					   // SetPetStatValue replaces it with the pet sum.
					   return statProperty.value;
                    }
                case CategoryType.Level:
                    {
                        return GetLevelStat();
                    }
			}
			// A category with no matching case falls through to 0.
			return 0f;
		}
	}
	
	/// <summary>
	/// Cast from the constructor's int and set only there.
	/// </summary>
	public CategoryType categoryType { get; private set; }
	public int Level 
	{ 
		get
		{
			GetStatLevel();
			return _iLevel;
		}
	}
	
	public bool IsBought
	{
		get
		{
			switch (categoryType)
			{
				case CategoryType.MainGame:
                    {
						return Level > 0;		
                    }
				case CategoryType.Costume:
				{
					Costume activeCostume = GameData.Instance.GetEquippedCostume();
					return activeCostume.Stats.ContainsKey(Id);
				}
				// The remaining categories count as bought whenever their derived value is
				// non-zero.
				case CategoryType.Collection:
				{
					return GetCollectionStat( statProperty.type ) != 0.0f;
				}
                case CategoryType.Vip:
                {
                    return GetVipStat(statProperty.type) != 0.0f;
                }
                case CategoryType.Pet:
                {
                        return statProperty.value != 0.0f; ;
                }
                case CategoryType.Level:
                {
                  return GetLevelStat() != 0.0f;
                }
			}
			return false;
		}
	}
	
	public bool CanBuy
	{
		get
		{
			switch (costType)
			{
				case CostType.Exp:
				return User.Instance.Exp >= Cost;
				case CostType.Gem:
				return User.Instance.Gem >= Cost;
				case CostType.Relic:
				return User.Instance.Relic >= Cost;
                // Both power curves are paid in Exp, like the plain Exp curve.
                case CostType.ExpPowTwo:
                    return User.Instance.Exp >= Cost;
                case CostType.ExpPowFour:
                    return User.Instance.Exp >= Cost;
			}
			return false;
		}
	}
	
	public double Cost
	{			
		get
		{
			switch (costType)
			{
				case CostType.Exp:
				// Compounds 20% per level: base 10 at level 2 costs about 14.4.
				return (_dBaseCost * Math.Pow( 1.20f, Level )); 
				case CostType.Gem:
				// Linear: base 5 at level 3 costs 20.
				return (_dBaseCost + _dBaseCost * (Level));
				case CostType.Relic:
                    // Base 10 at level 3 gives 10 + 3 × 2 × 10 = 70.
                    return _dBaseCost + Level * (1 + Level / 3d) * _dBaseCost;
                case CostType.ExpPowTwo:
                    // Uses the next level L+1: base 1 at level 1 gives 2² × (1 + 1) = 8, and the
                    // ^4 curve below gives 32.
                    return (_dBaseCost * Math.Pow((Level + 1), 2) * (1 + (Level + 1) * 0.5f));
                case CostType.ExpPowFour:
                    return (_dBaseCost * Math.Pow((Level + 1), 4) * (1 + (Level + 1) * 0.5f));
            }
			return 0d;
		}
	}
    	
	private double _dBaseCost;
    
	private int _iLevel = new int();

    public Stat(ulong id, string name, string description, User.StatType statType, float statValue, int levelLimit, CostType costType, double cost, int category)
	{
		this.Id = id;
		this.Name = name;
		this.Description = description;
		this.LevelLimit = levelLimit;
		this.costType = costType;
		this._dBaseCost = cost;		

		// Id is already set at this point, and Id is all GetStatLevel needs.
		GetStatLevel();		
		
		this.categoryType = (CategoryType)category;
		this.statProperty = new StatProperty( statType, statValue );
	}

    private void GetStatLevel() 
	{
	    _iLevel = User.Instance.GetStatLevel( Id );
	}

    private float GetLevelStat()
    {
        // Example: user level 7 yields 70.
        return User.Instance.Level * 10;
    }

    private float GetVipStat(User.StatType type)
    {
        float result = 0;
        switch (type)
        {            
            case User.StatType.RescueTime:
                // Each case reads one column of the VIP table row indexed by the user's VIP level.
                // The key stat types and any unlisted types stay 0.
                result = GameData.Instance.VipInfos[User.Instance.VipLevel].LimiteTimeUp;
                break;
            case User.StatType.TimeslipExpGain:
                result = GameData.Instance.VipInfos[User.Instance.VipLevel].TimeSlipAddExp;
                break;
            case User.StatType.BaseQuestReward:
                result = GameData.Instance.VipInfos[User.Instance.VipLevel].QuestAddGold;
                break;
            case User.StatType.LobbyMonsterKillReward:
                result = GameData.Instance.VipInfos[User.Instance.VipLevel].KillAddGold;
                break;
            case User.StatType.PetBuyCostReduce:
                result = GameData.Instance.VipInfos[User.Instance.VipLevel].PetDiscount;
                break;
            case User.StatType.BaseMissionReward:
                result = GameData.Instance.VipInfos[User.Instance.VipLevel].MissionAddRelic;
                break;
            case User.StatType.BaseDefenceKey:
                break;
            case User.StatType.BaseScrambleKey:
                break;
            case User.StatType.BossHealth:
                result = GameData.Instance.VipInfos[User.Instance.VipLevel].BossDebuff;
                break;
            case User.StatType.PetHealth:
                result = GameData.Instance.VipInfos[User.Instance.VipLevel].PetBuff;
                break;
            default:
                break;
        }
        return result;
    }

    private float GetCollectionStat( User.StatType type )
	{
		float result = 0;
		switch( type )
        {
		    case User.StatType.AttackPower:
                // The 1000/100000 factor is 0.01, so weighted costume counts become hundredths: 2
                // common and 1 legend give (2 + 20) × 0.01 = 0.22.
                result = (User.Instance.CommonCostumeCount * 1 + User.Instance.PremiumCostumeCount * 3 + User.Instance.RareCostumeCount * 5 + User.Instance.LegendCostumeCount * 20) * (1000.0f / 100000.0f);
			    break;
            case User.StatType.AttackSpeed:
                result = (User.Instance.RareCostumeCount + User.Instance.LegendCostumeCount) * 2 * (1000.0f / 100000.0f);
			    break;
		    case User.StatType.CriticalDamage:
                result = (User.Instance.CommonCostumeCount * 1 + User.Instance.PremiumCostumeCount * 2 + User.Instance.RareCostumeCount * 4 + User.Instance.LegendCostumeCount * 15) * (1000.0f / 100000.0f);
			    break;
		    case User.StatType.CriticalRate:
                result = (User.Instance.RareCostumeCount + User.Instance.LegendCostumeCount) * 1.5f * (1000.0f / 100000.0f);
			    break;
		    case User.StatType.KnockbackPower:
			    result = User.Instance.TotalCostumeLevel * (1000.0f / 100000.0f);
			    break;
            case User.StatType.HealthPercent:
                result = (User.Instance.CommonCostumeCount * 2 + User.Instance.PremiumCostumeCount * 4 + User.Instance.RareCostumeCount * 8 + User.Instance.LegendCostumeCount * 20) * (1000.0f / 100000.0f);
			    break;
        }		
		// Stat types without a case here return 0.
		return result;
	}

	/// <summary>
	/// Sums over every pet the user owns (level above 0) whose abilities include this stat's Id,
	/// adding BaseValue plus IncrementRate per level beyond 1. For example, base 0.05 and rate 0.01
	/// at level 4 adds 0.08. The total replaces the value but keeps the stat type, so a
	/// pet-category StatValue reflects ownership only as of the last call.
	/// </summary>
	public void SetPetStatValue()
    {
        float result = 0;
        Dictionary<ulong,Pet>.Enumerator items =GameData.Instance.Pets.GetEnumerator();
        while (items.MoveNext())
        {
            if (items.Current.Value.Level > 0)
            {
                Pet.Ability ability = items.Current.Value.Abilities.Find(x => x.Id == this.Id);
                if (ability != null)
                {
                    result += (ability.BaseValue + (items.Current.Value.Level - 1) * (ability.IncrementRate));
                }
            }
        }
        this.statProperty = new StatProperty(this.statProperty.type, result);
    }
}
