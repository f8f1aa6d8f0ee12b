using System;
using UnityEngine;
using thelab.mvc;

/// <summary>
/// The game's application base: the shop purchase flow shared by every scene that sells packages.
/// </summary>
public class GameApplication : BaseApplication
{
	/// <summary>
	/// Buys a shop package. Cash packages go to the store through the IAP view and are delivered
	/// later by RequestPurchase, once the receipt has been validated; gem and blue-gem packages are
	/// paid and delivered at once.
	/// Returns 0 when a store purchase was started, 1 when the package was delivered, -1 when the
	/// package cannot be bought, -2 when gems are short and -3 when blue gems are short.
	/// </summary>
	public int PurchaseShopItem(ulong shopPackageId, InAppPurchaserView iapView)
	{
		ShopPackageItem package = GameData.Instance.GetShopPackage(shopPackageId);

		if (package == null || !User.Instance.IsShopPackagePurchasable(shopPackageId))
		{
			return -1;
		}

		switch (package.priceType)
		{
			case ShopPackageItem.PriceType.Cash:
				if (iapView == null)
				{
					return -1;
				}
				// Products are registered under the package id (InAppPurchaserView.Start).
				iapView.Purchase(shopPackageId.ToString());
				return 0;
			case ShopPackageItem.PriceType.Gem:
				if (User.Instance.Gem < package.Price)
				{
					return -2;
				}
				User.Instance.Gem -= package.Price;
				break;
			case ShopPackageItem.PriceType.BlueGem:
				if (User.Instance.BlueGem < package.Price)
				{
					return -3;
				}
				User.Instance.BlueGem -= (int)Math.Ceiling(package.Price);
				break;
			default:
				return -1;
		}

		DeliverShopPackage(package);
		return 1;
	}

	/// <summary>
	/// Called by the IAP view after the store receipt passed validation: delivers the package,
	/// refreshes the UI, and restores the busy overlay and the time scale that OnCompletePurchase
	/// froze.
	/// </summary>
	public void RequestPurchase(string productId, string transactionId)
	{
		ulong packageId = 0;
		ulong.TryParse(productId, out packageId);
		ShopPackageItem package = GameData.Instance.GetShopPackage(packageId);

		Debug.Log("Purchase " + productId + " : " + transactionId);
		Time.timeScale = 1;
		Notify("lobby.loadingPanel@hide", this);

		if (package == null)
		{
			OMTUtility.ShowAlertWindow(OMTUtility.GetGameString(105000172), OMTUtility.GetGameString(105000174), null);
			return;
		}
		DeliverShopPackage(package);

		GameController gameController = controller as GameController;
		if (gameController != null)
		{
			gameController.UpdateUI();
		}
	}

	/// <summary>
	/// Gives every content of the package (daily contents get their first day now; User delivers
	/// the rest from the next day on) and counts the purchase.
	/// </summary>
	private void DeliverShopPackage(ShopPackageItem package)
	{
		if (package.ContentItems != null)
		{
			for (int i = 0; i < package.ContentItems.Length; i++)
			{
				User.Instance.DeliverItemPackage(package.ContentItems[i].itemPackage, package.Id);
			}
		}
		User.Instance.SetUserShopPackageItemPurchased(package.Id);

		OMTUtility.ShowAlertWindow(OMTUtility.GetGameString(105000178), OMTUtility.GetGameStringFormat(105000194, package.Name, 1));
	}
}

/// <summary>
/// Typed accessors over the base application; the casts fail if the base holds a different type.
/// </summary>
public class GameApplication<M, V, C> : GameApplication where M : GameModel where V : GameView where C : GameController
{
	public new M model { get { return (M)base.model; } }
	public new V view  { get { return (V)base.view;  } }
	public new C controller { get { return (C)base.controller; } }
}
