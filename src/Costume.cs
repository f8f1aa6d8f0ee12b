/*
 * Describes a costume whose level is read from the user's saved costume on each access, with level
 * 0 meaning it is not owned, and whose stat values scale geometrically with level.
 */
using System.Collections.Generic;
using System;
public class Costume
{
	public enum RarityType
	{
		Common,
		Premium,
		Rare,
		Legend
	}
	private int _iLevel;

	public ulong Id { get; set; }
	public string Name { get; set; }
	public RarityType Rarity { get; set; }
	public Dictionary<ulong, float> Stats { get; set; }
	public int Price { get; set; }
	public float Increment { get; set; }

	public int Level
	{
		get
		{
			GetCostumeLevel();
			return _iLevel;
		}
	}

	public bool CanLevelup
	{
		get
		{
			// An unowned costume cannot be leveled, and the gem balance must cover the price.
			if(Level == 0)
			{
				return false;
			}

			if(Price > User.Instance.Gem)
			{
				return false;
			}
			return true;
		}
	}

	public Costume()
	{

	}

	public float GetStatValueToLevel(ulong id, int level)
	{
		// Throws if id is not in Stats; level 1 returns the base value, and level 3 with increment
		// 1.1 returns 1.21 times it.
		return Stats[id] * (float)Math.Pow(Increment, level - 1);
	}

	private void GetCostumeLevel()
	{
		UserCostume userCostume = User.Instance.GetUserCostume(Id);
		if(userCostume == null)
		{
			_iLevel = 0;
		}
		else
		{
			_iLevel = userCostume.level;
		}
	}

	public Costume(ulong id, string name, int rarity, int price, Dictionary<ulong, float> stats, float increment)
	{
		this.Id = id;
		this.Name = name;
		this.Rarity = (RarityType)rarity;
		this.Stats = stats;
		this.Price = price;
		this.Increment = increment;
	}
}
