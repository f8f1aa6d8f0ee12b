using System;
using LitJson;
using UnityEngine;


/// <summary>
/// 몬스터의 정보를 가지고 있는 클래스 static 몬스터와 동적몬스터를 구분해서 구현 되지 않았다
/// </summary>
public class Monster : System.ICloneable
{
	/// <summary>
	/// 이름 id
	/// </summary>
	public ulong nameId;	
	/// <summary>
	/// 프리팹 id
	/// </summary>
	public ulong prefabId;
	/// <summary>
	/// 고유 id
	/// </summary>
	public ulong instanceId;
	/// <summary>
	/// 최대 hp
	/// </summary>
	public double maxHp;	
	/// <summary>
	/// 현재 hp
	/// </summary>
	public double currentHp;
	/// <summary>
	/// 이동속도
	/// </summary>
	public float moveSpeed;	
	/// <summary>
	/// 공격력
	/// </summary>
	public double attackPower;
	/// <summary>
	/// 공격속도
	/// </summary>
	public float attackSpeed;	
	/// <summary>
	/// 공격범위
	/// </summary>
	public float attackRange;	
	/// <summary>
	/// 죽을 시 넉백 할때 저항
	/// </summary>
	public float knockbackResistance;
	/// <summary>
	/// 기본 몬스터 보상 금액
	/// </summary>
	public double baseGoldReward;
	/// <summary>
	/// 몬스터의 등급과 챕터, IsEvent등 몬스터의 정보
	/// </summary>
	public MonsterInformation information;

	/// <summary>
	/// A new monster starts with full hp and instance id 0; the model gives it a real id when
	/// spawned.
	/// </summary>
	public Monster(ulong nameId, ulong prefabId, double maxHp, float moveSpeed, double attackPower, float attackSpeed, float attackRange, float knockbackResistance, double baseGoldReward)
	{
		this.nameId = nameId;
		this.prefabId = prefabId;
		this.instanceId = 0;
		this.maxHp = maxHp;
		this.currentHp = maxHp;
		this.moveSpeed = moveSpeed;
		this.attackPower = attackPower;
		this.attackSpeed = attackSpeed;
		this.attackRange = attackRange;
		this.knockbackResistance = knockbackResistance;
		this.baseGoldReward = baseGoldReward;
	}

	/// <summary>
	/// Clone gives a fresh monster with full hp and the source's information, so damage on a
	/// template never carries over to spawns.
	/// </summary>
	public object Clone()
	{
		var newObject = new Monster(this.nameId, this.prefabId, maxHp, this.moveSpeed, this.attackPower, this.attackSpeed, 
			this.attackRange, this.knockbackResistance, this.baseGoldReward);
		newObject.information = this.information;

		return newObject;
	}
}

public struct MonsterConstantValue
{	
	/// <summary>
	/// 챕터
	/// </summary>
	public int chapter;	              // 챕터
	/// <summary>
	/// 공격력
	/// </summary>
	public float attackPower;         // 공격력 
	/// <summary>
	/// 체력
	/// </summary>
	public float health;              // 체력  

	public MonsterConstantValue(JSONObject json)
	{
		this.chapter = (int)json.GetField("Chapter").i;
		this.attackPower = json.GetField("AttackPower").f;
		this.health = json.GetField("Health").f;
	}
}

[Serializable]
public struct MonsterInformation
{
	/// <summary>
	/// 몬스터의 등급 
	/// </summary>
	public enum MonsterType
	{
		/// <summary>
		/// 일반
		/// </summary>
		Common = 1, 
		/// <summary>
		/// 엘리트
		/// </summary>
		Elite,      
		/// <summary>
		/// 네임드
		/// </summary>
		Named,      
		/// <summary>
		/// 보스
		/// </summary>
		Boss,  
		/// <summary>
		/// 오브젝트
		/// </summary>
		Object
	}
	
	/// <summary>
	/// 몬스터의 등급
	/// </summary>
	public MonsterType type;
	/// <summary>
	/// 챕터
	/// </summary>
	public int chapter; 
	/// <summary>
	/// 이벤트 몬스터인지
	/// </summary>
	public bool isEvent;

	public MonsterInformation(MonsterType type, int chapter, bool isEvent = false)
	{
		this.type = type;
		this.chapter = chapter;
		this.isEvent = isEvent;
	}

	public MonsterInformation(JSONObject json)
	{
	    // MonsterType starts at 1, so a stored 0 gives a value that is not named in the enum.
	    this.type = (MonsterType) (int) json.GetField("MonsterType").i;
	    this.chapter = (int) json.GetField("Chapter").i;
	    var isEventField = json.GetField("IsEvent");
	    // The explicit bool cast tests that the field is present first, so a missing IsEvent reads
	    // as false.
	    this.isEvent = (bool)isEventField && isEventField.b;
	}

	public override string ToString()
	{
		return string.Format("[MonsterInformation] MonsterType = {0}\nChapter = {1}\nIsEvent = {2}", 
			this.type.ToString(), this.chapter, this.isEvent);
	}
}
