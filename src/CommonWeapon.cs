/*
 * Describes a buyable weapon that turns its stored base values into effective values on each read.
 * Cost, knockback, attack power and attack speed are scaled by stat bonuses from GameData, and the
 * level is fetched from the user's saved weapon each time. Whether it is bought and what the next
 * level costs both come from that live level.
 */
using System;

public class CommonWeapon : IWeapon
{
	public enum WeaponType
	{
		Common,
		Pistol1,
		DualPistol,
		Rifle,
		Pistol2,
		MachineGun,
		Blue,
		Green,
		Yellow,
		Red,
		LargeBlue,
		LargeGreen,
		LargeYellow,
		LargeRed,
		LargestBlue,
		LargestGreen,
		LargestYellow,
		LargestRed,
		LargeScallet,
		LargeIndigo,
	}

	public const int WeaponLevelLimit = 5;

	public ulong Id { get; set; }
	public string Name { get; set; }
	public ulong IconId { get; set; }
	public WeaponType Type { get; set; }
	public User.ClassType BodyId { get; set; }
	public int AttackCount { get; set; }
		
	private double _dAttackPower;
	private double _dBaseCost;
	private float _knockbackPower;
	private int _iLevel;
	private float _fAttackSpeed = 1;

	public double BaseCost
	{ 
		// The cost reduction removes a fraction of the base, so base cost 100 with a 0.2 reduction
		// stat gives 80.
		get { return _dBaseCost - _dBaseCost * GameData.Instance.GetStatValue(User.StatType.BuyCostReduce); }
	}

	public float KnockbackPower
	{ 
		get { return _knockbackPower + _knockbackPower * GameData.Instance.GetStatValue(User.StatType.KnockbackPower); }
		set { _knockbackPower = value; }
	}

	public double AttackPower
	{ 
		get
		{
			// Attack power grows 10% per level above 1, and then the stat bonus is added: base 10
			// at level 3 gives 12.1, and a 0.2 bonus makes that 14.52.
			var tmpAttackPower = _dAttackPower * Math.Pow(1.1, Level - 1);
			return tmpAttackPower + tmpAttackPower * GameData.Instance.GetStatValue(User.StatType.AttackPower);
		}
	}

	public float AttackSpeed
	{
		get { return _fAttackSpeed + _fAttackSpeed * GameData.Instance.GetStatValue(User.StatType.AttackSpeed); }
	}

	public double LevelUpCost
	{
		get
		{
			// Cost grows by half again per level, so level 0 pays BaseCost and level 2 pays 2.25
			// times it.
			return BaseCost * Math.Pow(1.5, Level);
		}
	}

	public bool IsBought
	{
		get
		{
			return Level > 0;
		}
	}

	public int Level
	{
		get
		{
			GetWeaponLevel ();
			return _iLevel;	
		}
	}

	private void GetWeaponLevel()
	{
		_iLevel = User.Instance.GetUserWeapon(Id).level;
	}
	
	public CommonWeapon (ulong id, string name, ulong iconId, WeaponType type, double attackPower, float attackSpeed, double cost, float knockbackPower, User.ClassType bodyId, int attackCount)
	{
		this.Id = id;
		this.Name = name;
		this.IconId = iconId;
		this.Type = type;
		this.KnockbackPower = knockbackPower;
		this.BodyId = bodyId;
		this.AttackCount = attackCount;

		_dBaseCost = cost;
		_dAttackPower = attackPower;
		_fAttackSpeed = attackSpeed;
	}

	public CommonWeapon()
	{
		
	}
}
