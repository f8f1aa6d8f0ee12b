/*
 * Derives a quest's duration, upgrade cost and reward from its base values, the user's current
 * quest level and global stat bonuses. The level is reread from the user's quest record on each
 * access.
 */
using UnityEngine;
using System;

public class Quest 
{
	public ulong Id { get; set; }
	public string Name { get; set; }
	public float CompleteTime { get { return _fCompleteTime - _fCompleteTime * GameData.Instance.GetStatValue( User.StatType.QuestTimeReduce ); } }

	private float _fCompleteTime;
	private int	_iLevel;
	private double _dBaseReward;
	private double _dBaseCost;
	public int Level 
	{ 
		get
		{
			GetQuestLevel();
			return _iLevel;
		}
	}

	public bool IsBought
	{
		get
		{
			return Level > 0;
		}
	}

	public double BaseCost 
	{ 
		get
		{
			return _dBaseCost - _dBaseCost * GameData.Instance.GetStatValue( User.StatType.BuyCostReduce );
		}
	}
	public double LevelupCost 
	{ 
		get
		{
			// Grows 50% per level: a base cost of 100 at level 2 costs 225.
			return BaseCost * Math.Pow( 1.5, Level );
		}
	}
	public double BaseReward 
	{ 
		get
		{			
			// Each quest-awake level adds 10%: base 50 with awake level 3 and a 0.2 stat gives 50
			// × 1.5 = 75.
			return _dBaseReward + _dBaseReward * (0.1 * GameData.Instance.GetStat( GameData.QuestAwakeStatId ).Level + GameData.Instance.GetStatValue( User.StatType.BaseQuestReward ));
		}
	}
	public double Reward 
	{ 
		get
		{
			return BaseReward * Math.Pow( 1.1, Level );
		}
	}

	public Quest(ulong id, string name, double baseReward, float completeTime, double cost)
	{
		Id = id;
		Name = name;
		_fCompleteTime = completeTime;
		_dBaseReward = baseReward;
		_dBaseCost = cost;
	}

	private void GetQuestLevel()
	{		
		_iLevel = User.Instance.GetUserQuest(Id).level;
	}
}
