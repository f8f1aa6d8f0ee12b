using LitJson;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// 아이템을 담는 구조체
/// </summary>
public struct ItemPackage
{
	/// <summary>
	/// 특수 아이템 유형
	/// </summary>
	public enum SpecialItemType
	{
		/// <summary>
		/// 일반 아이템
		/// </summary>
		NormalItem,
		/// <summary>
		/// 경험치
		/// </summary>
		Exp,
		/// <summary>
		/// 젬
		/// </summary>
		Gem,
		/// <summary>
		/// 유물
		/// </summary>
		Relic,
		/// <summary>
		/// VIP 레벨
		/// </summary>
		VipLevel,
		/// <summary>
		/// 배
		/// </summary>
		Ship,
		/// <summary>
		/// 파란젬
		/// </summary>
		BlueGem
	}

	/// <summary>
	/// 아이템 아이디
	/// </summary>
	public ulong itemId;			
	/// <summary>
	/// 아이템 수량
	/// </summary>
	public int quantity;			
	
	/// <summary>
	/// 아이템의 아이디와 수량을 초기화 한다 기본 초기화 함수
	/// </summary>
	/// <param name="itemId">아이템 id</param>
	/// <param name="quantity">수량</param>
	public ItemPackage(ulong itemId, int quantity)
	{
		this.itemId = itemId;
		this.quantity = quantity;
	}

	/// <summary>
	/// 아이템 특수타입인지 구분하는 함수
	/// </summary>
	public SpecialItemType ItemType
	{
		get
		{
			// Ids 1 to 6 map straight onto the enum values Exp through BlueGem, for example id 2
			// gives Gem.
			if (itemId >= 1 && itemId <= 6)
			{
				switch (itemId - 1)
				{
					case 0:
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
						// Every case returns the id cast to the enum, so the switch acts only as a
						// range guard.
						return (SpecialItemType)itemId;
				}
			}
			
			// Id 0 and any id above 6 count as a normal item.
			return SpecialItemType.NormalItem;
		}
	}
}
