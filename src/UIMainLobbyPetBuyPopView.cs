/*
 * Confirms a pet purchase. UpdatePopUpWindow loads the pet by id and fills the title, cost, button
 * texts, pet icon and cost icon. It keeps the Pet for OnClickYes, which sends it as the buy
 * payload. While enabled, the popup sits on the model's exit stack with OnClickCancel, so the
 * shared exit action closes it the same way as the cancel button.
 */
using TMPro;
using thelab.mvc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LorsaRio.AssetBundles;

public class UIMainLobbyPetBuyPopView : View<MainLobbyApplication>
{
	private TextMeshProUGUI _titleText;
	private TextMeshProUGUI _costText;
	private TextMeshProUGUI _buttonText0;
	private TextMeshProUGUI _buttonText1;
	private Image _mainImage;
	private Image _gemImage;
	private Pet _pet;

	Sprite _gemSprite = null;

	private void Awake()
	{
		_titleText = transform.Find("Window/TitleText").GetComponent<TextMeshProUGUI>();
		_costText = transform.Find("Window/Gem/Text").GetComponent<TextMeshProUGUI>();
		_buttonText0 = transform.Find("Window/Buttons/0/Text").GetComponent<TextMeshProUGUI>();
		_buttonText1 = transform.Find("Window/Buttons/1/Text").GetComponent<TextMeshProUGUI>();
		_mainImage = transform.Find("Window/MainImage").GetComponent<Image>();
		_gemImage = transform.Find("Window/Gem").GetComponent<Image>();

		// Caches the scene's gem sprite so it can be restored after a pet-coin pet has swapped the
		// icon.
		_gemSprite = _gemImage.sprite;
	}

	void OnEnable()
	{
		app.model.ExitFunctionStack.Push(OnClickCancel);
	}

	void OnDisable()
	{
		app.model.ExitFunctionStack.Pop();
	}

	public void OnClickYes()
	{
		Notify(MainLobbyEventKey.PetBuyNotify, _pet);
		// Deactivating triggers OnDisable, which pops this popup's exit entry. It runs after
		// Notify, so the stack still holds the entry while the buy is handled.
		gameObject.SetActive(false);
	}

	public void OnClickCancel()
	{
		// The popup closes and pops its exit entry before PetInfoUpdate is raised.
		gameObject.SetActive(false);
		Notify(MainLobbyEventKey.PetInfoUpdate);
	}

	public void UpdatePopUpWindow(ulong id)
	{
		_pet = GameData.Instance.GetPet(id);
		_titleText.text = OMTUtility.GetGameStringFormat(StringKey.STRING_ID_105000148, _pet.name);
		// The cost always shows BaseGemCost, and only the icon beside it changes with costType.
		// ToString("0") drops decimals, so 120.4 shows as 120.
		_costText.text = _pet.BaseGemCost.ToString("0");
		_buttonText0.text = OMTUtility.GetGameString(StringKey.STRING_ID_100010124);
		_buttonText1.text = OMTUtility.GetGameString(StringKey.STRING_ID_100010134);
		_mainImage.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>(string.Format("UI/Icon/{0:D10}", _pet.petId));
        if (_pet.costType == Pet.CostType.PetCoin)
        {
            _gemImage.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>("ui@icon", "1605000030");
        }
        else
        {
            if (_gemImage.sprite != _gemSprite)
            {
                _gemImage.sprite = _gemSprite;
            }
        }
	}
}
