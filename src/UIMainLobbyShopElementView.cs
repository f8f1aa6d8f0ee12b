/*
 * Fills one shop row from a ShopPackageItem and forwards a purchase click to the controller with
 * the stored item id. Cash items take their price text from the store product metadata. Gem and
 * blue gem items show the item's own price next to the matching icon. Whether the user can still
 * buy the package sets the name color and the button state.
 */
using LorsaRio.AssetBundles;
using System.Collections.Generic;
using thelab.mvc;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class UIMainLobbyShopElementView : View<MainLobbyApplication>
{
    /// <summary>
    /// A localized price string that contains any of these characters is shown unchanged. Otherwise
    /// the price is formatted from its number and currency code.
    /// </summary>
    private static readonly HashSet<char> BakedCurrencySymbols = new HashSet<char>()
    { '$', '€', '¥', '£', '¤', '₫', '₩' };

    private ulong _itemId;

    [SerializeField]
    private TextMeshProUGUI _nameText;

    [SerializeField]
    private Image _iconImage;

    [SerializeField]
    private Image _gemImage;

    [SerializeField]
    private Image _blueGemImage;

    [SerializeField]
    private TextMeshProUGUI _priceText;

    [SerializeField]
    private Button _purchaseButton;

    [SerializeField]
    private TextMeshProUGUI _discriptionText;

    private static bool ContainsCurrencySymbol(string priceString)
    {
        for (int i = 0; i < priceString.Length; ++i)
        {
            if (BakedCurrencySymbols.Contains(priceString[i]))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset. It fills the
    /// serialized references from fixed child paths, and those paths must exist in the prefab.
    /// </summary>
    private void Reset()
    {
        _nameText = transform.Find("NameText").GetComponent<TextMeshProUGUI>();
        _iconImage = transform.Find("Icon").GetComponent<Image>();
        _priceText = transform.Find("PricePanel/Text").GetComponent<TextMeshProUGUI>();
        _gemImage = transform.Find("PricePanel/GemImage").GetComponent<Image>();
        _blueGemImage = transform.Find("PricePanel/BlueGemImage").GetComponent<Image>();
        _purchaseButton = transform.Find("Button").GetComponent<Button>();
        _discriptionText = transform.Find("DiscriptionText").GetComponent<TextMeshProUGUI>();
    }

    public void UpdateShopElement(ShopPackageItem item)
    {
        _nameText.text = item.Name;
        _itemId = item.Id;
        _discriptionText.text = item.Discription;
        _iconImage.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>($"UI/Icon/{item.IconId.ToString("D10")}");

        switch (item.priceType)
        {
            case ShopPackageItem.PriceType.Cash:
                // The store product is looked up by the item id padded to ten digits.
                Product product = app.view.IapView.GetProductInfo(_itemId.ToString("D10"));
                _gemImage.gameObject.SetActive(false);
                _blueGemImage.gameObject.SetActive(false);
                if (ContainsCurrencySymbol(product.metadata.localizedPriceString))
                    _priceText.text = product.metadata.localizedPriceString;
                else
                    _priceText.text = product.metadata.localizedPrice.ToString("N2") + " " + product.metadata.isoCurrencyCode;
                break;
            case ShopPackageItem.PriceType.Gem:
                _gemImage.gameObject.SetActive(true);
                _blueGemImage.gameObject.SetActive(false);
                _priceText.text = item.Price.ToString();
                break;
            case ShopPackageItem.PriceType.BlueGem:
                _gemImage.gameObject.SetActive(false);
                _blueGemImage.gameObject.SetActive(true);
                _priceText.text = item.Price.ToString();
                break;
            default:
                break;
        }

        bool isPurchasable = app.model.User.IsShopPackagePurchasable(item.Id);

        _iconImage.color = Color.white;
        _nameText.color = isPurchasable ? Color.white : Color.yellow;
        // Unpurchasable packages in category 4, except id 1500000015, get an extra line whose
        // format argument is the id minus 1500000015. For example, id 1500000018 passes 3.
        if (item.ShopCategory == 4 && !isPurchasable && item.Id != 1500000015)
        {
            _nameText.text += "\n" + OMTUtility.GetGameStringFormat(105000010, (item.Id - 1500000015));
        }

        _purchaseButton.interactable = isPurchasable;
    }

    public void OnClickPurchaseButton()
    {
        app.controller.OnPurchasedShopPackageItem(_itemId);
    }
}
