using UnityEngine;
using System;
using LitJson;
using thelab.mvc;
using UnityEngine.Events;

/// <summary>
/// 아이템 정보를 관리하는 객체
/// </summary>
public class Item
{
	/// <summary>
	/// 아이템 유형
	/// </summary>
	public enum ItemCategory
	{
		/// <summary>
		/// 일반
		/// </summary>
		Normal,
		/// <summary>
		/// 이벤트
		/// </summary>
		Event,
		/// <summary>
		/// 열쇠
		/// </summary>
		Key,
	}

    /// <summary>
    /// 나무 동전 아이템 ID
    /// </summary>
    public const ulong WoodCoinId = 1400000001;
    /// <summary>
    /// 청동  동전 아이템 ID
    /// </summary>
    public const ulong BronzeCoinId = 1400000002;
    /// <summary>
    /// 은   동전 아이템 ID
    /// </summary>
    public const ulong SilverCoinId = 1400000003;
    /// <summary>
    /// 금   동전 아이템 ID
    /// </summary>
    public const ulong GoldCoinId = 1400000004;

    /// <summary>
    /// 일반 강화메탈 아이템 ID
    /// </summary>
    public const ulong NormalForceMetalId = 1400000005;
    /// <summary>
    /// 고급 강화메탈 아이템 ID
    /// </summary>
    public const ulong EnhancedForceMetalId = 1400000006;
    /// <summary>
    /// 고급 강화메탈 아이템 ID
    /// </summary>
    public const ulong GreatForceMetalId = 1400000007;

	/// <summary>
	/// 코스트코인 아이템 아이디 모듬
	/// </summary>
	public static ulong[] CostumeCoinIds = { WoodCoinId, BronzeCoinId, SilverCoinId, GoldCoinId};

    /// <summary>
    /// 펫 코인 아이템 아이디 모듬
    /// </summary>
    public const ulong PetCoinId = 1400000014;

	/// <summary>
	/// 아이템의 아이디를 구한다
	/// </summary>
	public ulong ItemId { get; set; }
	/// <summary>
	/// 아이템의 아이콘 아이디를 구한다
	/// </summary>
	public ulong IconId { get; set; }
	/// <summary>
	/// 아이템의 이름을 구한다
	/// </summary>
	public string Name { get; set; }
	/// <summary>
	/// 아이템 설명 아이디를 구한다
	/// </summary>
	public ulong DescriptionId { get; set; }
	/// <summary>
	/// 단일 아이템 구매할 때 몇개 한번에 구매할지
	/// </summary>
	public int QuantityGroupPer { get; set; }
	/// <summary>
	/// 아이템 유형
	/// </summary>
	public ItemCategory Category { get; set; }

	/// <summary>
	/// Item class 기본 생성하는 함수
	/// </summary>
	public Item()
	{
	}

	/// <summary>
	/// Item class 초기값을 넣어주면서 생성하는 함수
	/// </summary>
	/// <param name="id">아이템id</param>
	/// <param name="category">아이템의 카테고리</param>
	/// <param name="icon">아이템의 아이콘 id</param>
	/// <param name="name">아이템이름</param>
	/// <param name="descriptionId">아이템 설명 id</param>
	/// <param name="quantityGroupPer">단일아이템일때 몇개를 판매할건지</param>
	public Item(ulong id, int category, ulong icon, string name, ulong descriptionId, int quantityGroupPer)
	{
		// The category int is cast without a range check, so values outside ItemCategory are kept
		// as they are.
		this.ItemId = id;
		this.Category = (Item.ItemCategory)category;
		this.IconId = icon;
		this.Name = name;
		this.DescriptionId = descriptionId;
		this.QuantityGroupPer = quantityGroupPer;
	}
	
	/// <summary>
	/// 아이템 클릭 시 장착/해제 알림창을 띄운다
	/// </summary>
	public void ElementClick(Action action)
	{
		ulong itemID = this.ItemId;

		if (itemID >= Item.WoodCoinId && itemID <= Item.GreatForceMetalId)
		{
			// The three force metal ids follow the four coin ids, so this splits metals from
			// coins.
			if (itemID >= Item.NormalForceMetalId)
			{
				// Clicking the metal already equipped on the current body asks to unequip it; any
				// other metal asks to equip it.
				if (itemID == User.Instance.GetEquippedForceMetalId(User.Instance.BodyId))
				{
					OMTUtility.ShowAlertWindow(
						this.Name,
						OMTUtility.GetGameString(105000182ul),
						() => { User.Instance.UnEquipForceMetal(User.Instance.BodyId); action(); },
						() => { }
						);
				}
				else
				{
					OMTUtility.ShowAlertWindow(
						this.Name,
						OMTUtility.GetGameString(105000183ul),
						() => { User.Instance.EquipForceMetal(User.Instance.BodyId, this.ItemId); action(); },
						() => { }
						);
				}
			}
			else
			{
				// Coins only show an information popup with a single empty callback.
				OMTUtility.ShowAlertWindow(
						this.Name,
						OMTUtility.GetGameString(105000184ul),
						() => { }
						);
			}
		}
	}
}
