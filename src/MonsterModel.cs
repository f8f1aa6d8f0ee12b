using System;
using System.Collections.Generic;
using thelab.mvc;
using UnityEngine.SocialPlatforms;
using UnityEngine;

/// <summary>
/// 몬스터 정보를 담고 있는 모델 class 액션 , 규칙,  상태 모델과 1 : 1 관계
/// </summary>
public class MonsterModel : Model
{
	/// <summary>
	/// Live monsters keyed by instance id; ids come from LastInstanceId and are only ever
	/// incremented.
	/// </summary>
	private Dictionary<ulong, Monster> _monsterContainer = new Dictionary<ulong, Monster>();

	/// <summary>
	/// LastInstanceId 고유아이디 값을 구한다
	/// </summary>
	public ulong LastInstanceId { get; set; }

	/// <summary>
	/// 인스턴스 아이디에 해당하는 몬스터 정보를 구한다
	/// </summary>
	public Monster GetMonsterInstanceData(ulong monsterInstanceId)
	{
		Monster monsterInstanceData;
		this._monsterContainer.TryGetValue(monsterInstanceId, out monsterInstanceData);

		return monsterInstanceData ;
	}


	/// <summary>
	/// 해당 등급의 모든 몬스터 인스턴스를 구한다
	/// </summary>
	/// <param name="type">찾기 원하는 몬스터 등급</param>
	public Monster[] GetAllInstanceMonsterByType(MonsterInformation.MonsterType type)
	{
		List<Monster> monsters = new List<Monster>();

		foreach (var item in this._monsterContainer)
		{
			if (item.Value.information.type == type)
			{
				monsters.Add(item.Value);
			}
		}

		return monsters.ToArray();
	}

	/// <summary>
	/// 몬스터 동적 생성
	/// </summary>
	public Monster SpawnMonsterData(MonsterInformation type, Dictionary<MonsterInformation, ulong[]> _MonsterPresets)
	{
		// Returns null when the preset table has no entry for this information, and no id is used
		// up.
		if (_MonsterPresets.ContainsKey(type))
		{
			// The id is advanced before use, so the first spawn gets 1 and 0 stays free for
			// unspawned monsters.
			this.LastInstanceId++;
			var idArr = _MonsterPresets[type];
			// Range with int bounds excludes the upper end, so any preset id can be picked; an
			// empty array throws.
			var randomMonsterId = idArr[	UnityEngine.Random.Range(0, idArr.Length)];

			var monster = (Monster) GameData.Instance.Monsters[randomMonsterId].Clone();
			monster.information = type;
			monster.instanceId = LastInstanceId;

			// Add throws on a duplicate key, so LastInstanceId must not be set back while old
			// instances remain.
			_monsterContainer.Add(LastInstanceId, monster);

			return monster;
		}

		return null; 
	}

	/// <summary>
	/// 몬스터 동적으로 생성 몬스터의 id를 구한다
	/// </summary>
	public Monster SpawnMonsterData(MonsterInformation type, ulong monsterId)
	{
		// Unlike the preset overload, this throws if monsterId is missing from GameData.Monsters.
		this.LastInstanceId ++;

		var monster = (Monster)GameData.Instance.Monsters[monsterId].Clone();
		monster.information = type;
		monster.instanceId = LastInstanceId;

		_monsterContainer.Add(LastInstanceId, monster);

		return monster;
	}

	/// <summary>
	/// 몬스터의 생명 주기가 끝나면 삭제한다
	/// </summary>
	public void ClearMonsters()
	{
		// Clearing does not reset LastInstanceId, so ids stay unique across waves.
		this._monsterContainer.Clear();
	}

	/// <summary>
	/// 인스턴스 아이디에 해당하는 몬스터를 삭제한다
	/// </summary>
	public void RemoveMonster(ulong _monsterInstanceId)
	{
		_monsterContainer.Remove(_monsterInstanceId);
	}
}
