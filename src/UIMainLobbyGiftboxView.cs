/*
 * Shows one gift box's cost and whether it can be opened, switching between enabled and disabled
 * box art, button state and label colour. Child lookups are cached lazily in LoadComponents. Only
 * UpdateGiftboxPanel calls it, so UpdateGiftboxPanel must run before SetPurchasable.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using thelab.mvc;

public class UIMainLobbyGiftboxView : View<MainLobbyApplication>
{
    private Transform _enabledGiftboxTransform;
    private Transform _disabledGiftboxTransform;
    private TextMeshProUGUI _coinText;
    private Button _openGiftboxButton;
    private TextMeshProUGUI _openGiftBoxButtonText;
    private TextMeshProUGUI _disabledText;

    private void LoadComponents()
    {
        // Each reference is looked up only while it is unset, so repeated updates do not search
        // the hierarchy again.
        if(_enabledGiftboxTransform == null)
        {
            _enabledGiftboxTransform = transform.Find("Box");
        }
        if (_disabledGiftboxTransform == null)
        {
            _disabledGiftboxTransform = transform.Find("Box_Disabled");
        }
        if(_coinText == null)
        {
            _coinText = transform.Find("CoinPanel/Text").GetComponent<TextMeshProUGUI>();
        }
        if(_openGiftboxButton == null)
        {
            _openGiftboxButton = transform.Find("OpenGiftboxButton").GetComponent<Button>();
        }
        if(_openGiftBoxButtonText == null)
        {
            _openGiftBoxButtonText = _openGiftboxButton.transform.Find("Text").GetComponent<TextMeshProUGUI>();
        }
        if(_disabledText == null)
        {
            _disabledText = transform.Find("Box_Disabled/Text").GetComponent<TextMeshProUGUI>();
        }
    }

    public void UpdateGiftboxPanel(int requireCoin)
    {
        LoadComponents();
        _coinText.text = requireCoin.ToString();
    }

    public void SetPurchasable(bool isPurchasable)
    {
        _enabledGiftboxTransform.gameObject.SetActive(isPurchasable);
        _disabledGiftboxTransform.gameObject.SetActive(!isPurchasable);
        _openGiftboxButton.interactable = isPurchasable;
        // Labels on purchasable boxes use a light blue; all others are white.
        _openGiftBoxButtonText.color = (isPurchasable) ? new Color(0f, 0.78f, 1f) : Color.white;
        // The disabled caption is written only when the box is closed; the enabled state leaves it
        // untouched.
        if(!isPurchasable)
        {
            _disabledText.text = OMTUtility.GetGameString(105000152);
        }
    }
}
