/*
 * Data holders for a shop package: its price, visibility and purchase-limit settings, and an array
 * of content entries. Each entry wraps an item and quantity together with a duration and the
 * owning package id.
 */
using UnityEngine;
using System;

public struct ShopPackageContentItem
{
	public ulong packageId;
	public int dateDuration;
	public ItemPackage itemPackage;
	/// <summary>
	/// contentId and quantity are not kept as fields but go into the embedded ItemPackage.
	/// </summary>
	public ShopPackageContentItem(ulong packageId, ulong contentId, int dateDuration, int quantity)
	{
		this.packageId = packageId;
		this.dateDuration = dateDuration;
		this.itemPackage = new ItemPackage(contentId, quantity);
	}
}

public class ShopPackageItem
{
	public enum Category
	{
		Normal,
		Event,
	}

	public enum PriceType
	{
		Cash = 0x00,
		Gem = 0x01,
		BlueGem = 0x02,
	}

	public enum PurchaseLimitResetType
	{
		NoReset,
		FirstDayOfMonth,
		MonthForPurchased,
	}

	[Flags]
	public enum VisibleCode : int
	{
		NotVisible = 0x00,
		AndroidOnly = 0x01,
		IOSOnly = 0x02,
		All = 0x03,
	}

	public ulong Id { get; set; }
	public ulong IconId { get; set; }
	public string Name { get; set; }
	public string Discription { get; set; }
	public int ShopCategory { get; set; }
	public VisibleCode Visible { get; set; }
	public bool IsVisible
	{
		get
		{
			// Tests only the AndroidOnly bit, so both AndroidOnly and All count as visible while
			// IOSOnly does not.
			return (Visible & VisibleCode.AndroidOnly) == VisibleCode.AndroidOnly;
		}
	}

	public PriceType priceType { get; set; }
	public double Price { get; set; }
	public int PurchaseLimit { get; set; }
	public PurchaseLimitResetType purchaseLimitResetType { get; set; }
	public ShopPackageContentItem[] ContentItems { get; set; }

	public ShopPackageItem()
	{

	}
}
