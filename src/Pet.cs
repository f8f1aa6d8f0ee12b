/*
 * Describes a pet type with base combat stats that scale by 10% per level, plus its purchase cost
 * and stat abilities. The level is not stored but read from the user's pet record on each Level
 * access, so MaxHp, AttackPower, AttackSpeed and the cost checks reflect current ownership. The
 * ToLevel methods compute the same figures for any given level. Cost applies the global pet
 * discount only to gem-priced pets, and CanLevelup compares it with the matching balance.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Pet 
{
	public const double DefaultAttackEffectId = 1.00004e+09;
	/// <summary>
	/// Equals the number of PetType values.
	/// </summary>
	public const int TypeLength = 4;

	public enum PetType { A, B, C, D, };
	public enum CostType { Gem, PetCoin}
	/// <summary>
	/// BaseValue applies at level 1 and grows by IncrementRate for each extra level.
	/// Stat.SetPetStatValue matches Id against a stat's Id.
	/// </summary>
	public class Ability 
	{
		public ulong Id;
		public float BaseValue;
		public float IncrementRate;
		public Ability(ulong id, float baseValue, float incrementRate)
		{
			Id = id;
			BaseValue = baseValue;
			IncrementRate = incrementRate;
		}
	}
    private double _maxHp = new double(); //hp
	private double _attackPower = new double(); //atk
	private float _attackSpeed = new float(); //AS
    private float _attackRange = new float();
    private double _baseGemCost = new double();
    private int _iLevel = new int();

	public ulong petId;
	public string name;
	public int levelLimit;
	public PetType type;
    public CostType costType { get; private set; }
    public double currentHp;
    public double AttackEffectId { get; private set; }

    public List<Ability> Abilities { get; set; }

    public int Level 
	{
		get
		{
			// Overwrites the level passed to the constructor with the user's record; a pet the
			// user does not own reads as level 0.
			GetPetLevel();
			return _iLevel;
		}
	}

    public double MaxHp
    {
        get
        {
			// Example: base 100 at level 3 with a 0.2 PetHealth bonus gives 100 × 1.21 × 1.2 =
			// 145.2. At level 0 the growth factor is 1.1^-1.
			return (_maxHp * System.Math.Pow(1.1, Level - 1)) * (1 + GameData.Instance.GetStatValue(User.StatType.PetHealth));
        }
    }

    public double GetMaxHpToLevel(int level)
    {
		return (_maxHp * System.Math.Pow(1.1, level - 1)) * (1 + GameData.Instance.GetStatValue(User.StatType.PetHealth));
    }

    public double AttackPower
    {
        get
        {
			return (_attackPower * System.Math.Pow(1.1, Level - 1));
        }
    }

    public double GetAttackPowerToLevel(int level)
    {
        return (_attackPower * System.Math.Pow(1.1, level - 1));
    }

    public float AttackSpeed
    {
        get
        {
            return _attackSpeed * (float)System.Math.Pow(1.1, Level - 1);
        }
    }

    public double GetAttackSpeedToLevel(int level)
    {
        return _attackSpeed * (float)System.Math.Pow(1.1, level - 1); ;
    }

    public float AttackRange
    {
        get
        {
            return _attackRange;
        }
        set
        {
            _attackRange = value;
        }
    }

    public double BaseGemCost
    {
        get
        {
            return _baseGemCost;
        }
        set
        {
            _baseGemCost = value;
        }
    }

	public double Cost
	{
		get
		{
			switch (costType)
			{
				case CostType.PetCoin:
					return BaseGemCost;
				default:
					// Gem-priced pets get the PetBuyCostReduce fraction taken off: base 200 with
					// 0.25 gives 150.
					return BaseGemCost - BaseGemCost * GameData.Instance.GetStatValue(User.StatType.PetBuyCostReduce);
			}			
		}
	}

    public Pet() { }

    public Pet(ulong petId, string name, int type, int level, double maxHp, double attackPower, float attackSpeed, float attackRange, double gemCost, int costType, int maxLevel, double attackEffectId, List<Ability> abilities)
    {
        this.petId = petId;
        this.name = name;
        this._iLevel = level;
        this.type = (PetType)type;
        this.costType = (CostType)costType;
        this._maxHp = maxHp;
        this.currentHp = this._maxHp;
        this._baseGemCost = gemCost;
        this._attackPower = attackPower;
        this._attackSpeed = attackSpeed;
        this._attackRange = attackRange;
        this.levelLimit = maxLevel;
        this.Abilities = abilities;
        this.AttackEffectId = attackEffectId;
    }

	private void GetPetLevel() 
	{
		UserPet userPet = User.Instance.GetUserPet(petId);
		if(null == userPet)
		{
			_iLevel = 0;
		}
		else
		{
			_iLevel = userPet.level;	
		}
	}

	public bool CanLevelup
	{
		get
		{
			switch (costType)
			{
				case CostType.PetCoin:
					// PetCoin pets are paid from the pet coin item count, and all others from
					// gems.
					return this.Cost <= User.Instance.GetQuantityOfItem(Item.PetCoinId);					
				default:
					return this.Cost <= User.Instance.Gem;
			}			
		}
	}
}
