/*
 * Controls the pet lobby screen: a grid panel of pets, an info panel for the selected pet, gem and
 * pet-coin counters, and buy, equip and level-up popups. The selected id lives on the grid panel
 * as selectId, and each refresh passes it to the info panel. Enabling the lobby pushes an exit
 * action onto the model's shared stack, and disabling pops it. Popups do the same while open, so
 * their entries sit above the lobby's.
 */
using thelab.mvc;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using LorsaRio.AssetBundles;

public class PetLobby : View<MainLobbyApplication>
{
	private UIMainLobbyPetPanelView _petPanel;
	private UIMainLobbyPetInfoView _petInfo;
	private TextMeshProUGUI _gemValue;
	private TextMeshProUGUI _petCoinValue;
	private UIMainLobbyPetBuyPopView _petBuyPanel;
	private UIMainLobbyPetEquipPopView _petEquipPanel;
	private UIMainLobbyPetLevelupPopView _petLevelUpPanel;
	private Toggle _aTypeToggle;

	private void Awake()
	{
		_petPanel = transform.GetComponent<UIMainLobbyPetPanelView>();
		_petInfo = transform.Find("Info").GetComponent<UIMainLobbyPetInfoView>();
		_gemValue = transform.Find("Property/Gem/TextValue").GetComponent<TextMeshProUGUI>();
		_petCoinValue = transform.Find("Property/PetCoin/TextValue").GetComponent<TextMeshProUGUI>();
		_petBuyPanel = transform.Find("BuyPopup").GetComponent<UIMainLobbyPetBuyPopView>();
		_petEquipPanel = transform.Find("EquipPopup").GetComponent<UIMainLobbyPetEquipPopView>();
		_petLevelUpPanel = transform.Find("LevelUpPopup").GetComponent<UIMainLobbyPetLevelupPopView>();
		_aTypeToggle = transform.Find("ContentPanel/ToggleGroupTypeTab/ToggleTypeA").GetComponent<Toggle>();
	}

	void OnEnable()
	{
		// The pushed delegate raises the back-button key. OnDisable pops one entry, which is only
		// this one if every entry pushed later has already been popped, as the popups' own
		// OnDisable handlers do.
		app.model.ExitFunctionStack.Push(delegate ()
		{
			Notify(MainLobbyEventKey.ReturnToMainLobbyButtonClick);
		});
	}

	void OnDisable()
	{
		app.model.ExitFunctionStack.Pop();
	}

	/// <summary>
	/// Resets the screen to tab A. Setting the toggle first keeps the toggle group in step with the
	/// panel shown below it.
	/// </summary>
	public void ClearPetLobby()
	{
		_aTypeToggle.isOn = true;
		_petPanel.ChangePetPanel(UIMainLobbyPetPanelView.PetPanelType.A);
		_petPanel.UpdatePanel();
		_gemValue.text = User.Instance.Gem.ToString("0");
		_petCoinValue.text = User.Instance.GetQuantityOfItem(Item.PetCoinId).ToString("0");
	}

	public void SelectPetElement(ulong id)
	{
		// Re-clicking the selected pet returns early, so the panels are not redrawn.
		if (_petPanel.selectId == id)
		{
			return;
		}
		_petPanel.selectId = id;
		_petInfo.UpdateInfo(_petPanel.selectId);
		_petPanel.UpdatePanel();
	}

	/// <summary>
	/// A toggle group fires for the toggle turning off as well as the one turning on. Only the one
	/// turning on is handled. Names that match no case are ignored.
	/// </summary>
	public void OnPetPanelToggleChanged(Object target)
	{
		Toggle toggle = ((ToggleView)target).toggle;
		if (toggle.isOn == true)
		{
			switch (target.name)
			{
				case "ToggleTypeA":
					_petPanel.ChangePetPanel(UIMainLobbyPetPanelView.PetPanelType.A);
					_petInfo.UpdateInfo(_petPanel.selectId);
					break;
				case "ToggleTypeB":
					_petPanel.ChangePetPanel(UIMainLobbyPetPanelView.PetPanelType.B);
					_petInfo.UpdateInfo(_petPanel.selectId);
					break;
				case "ToggleTypeC":
					_petPanel.ChangePetPanel(UIMainLobbyPetPanelView.PetPanelType.C);
					_petInfo.UpdateInfo(_petPanel.selectId);
					break;
				case "ToggleTypeD":
					_petPanel.ChangePetPanel(UIMainLobbyPetPanelView.PetPanelType.D);
					_petInfo.UpdateInfo(_petPanel.selectId);
					break;
			}
		}
	}

	public void OnPetInfoToggleChanged(Object target)
	{
		Toggle toggle = ((ToggleView)target).toggle;
		if (toggle.isOn == true)
		{
			switch (target.name)
			{
				case "Toggle0":
					_petInfo.ChangePetInfoPanel(UIMainLobbyPetInfoView.PanelType.Stat);
					break;
				case "Toggle1":
					_petInfo.ChangePetInfoPanel(UIMainLobbyPetInfoView.PanelType.Ability);
					break;
			}
		}
	}

	public void OnPetEventClick(UIMainLobbyPetInfoView.EventType evt)
	{
		switch (evt)
		{
			case UIMainLobbyPetInfoView.EventType.Equip:
				EquipPet();
				break;
			case UIMainLobbyPetInfoView.EventType.Clear:
				ClearPet();
				break;
			case UIMainLobbyPetInfoView.EventType.Purchase:
				BuyPet();
				break;
		}
	}

	public void UpdatePanel()
	{
		// activeSelf checks only this object's own flag, so a refresh still runs if the lobby is
		// marked active under an inactive parent.
		if (!gameObject.activeSelf)
		{
			return;
		}
		_petPanel.UpdatePanel();
		_petInfo.UpdateInfo(_petPanel.selectId);
		_gemValue.text = User.Instance.Gem.ToString("0");
		_petCoinValue.text = User.Instance.GetQuantityOfItem(Item.PetCoinId).ToString("0");
	}

	public void BuyPet()
	{
		// The pet image animator is hidden while a popup covers it. Each popup entry point here
		// does the same before showing its popup.
		_petInfo.PetImageAnimator.gameObject.SetActive(false);
		_petBuyPanel.gameObject.SetActive(true);
		_petBuyPanel.UpdatePopUpWindow(_petPanel.selectId);
	}

	public void LevelupPet()
	{
		Pet targetPet = GameData.Instance.GetPet(_petPanel.selectId);
		// A pet at or above its levelLimit gets no level-up popup. The call returns without
		// feedback.
		if (targetPet.levelLimit <= targetPet.Level)
		{
			return;
		}
		_petInfo.PetImageAnimator.gameObject.SetActive(false);
		_petLevelUpPanel.gameObject.SetActive(true);
		_petLevelUpPanel.UpdatePopUpWindow(_petPanel.selectId);
	}

	public void EquipPet()
	{
		_petInfo.PetImageAnimator.gameObject.SetActive(false);
		_petEquipPanel.gameObject.SetActive(true);
		_petEquipPanel.UpdatePopUpWindow(_petPanel.selectId, UIMainLobbyPetEquipPopView.EventState.Equip);
	}

	/// <summary>
	/// Clearing reuses the equip popup and passes a Clear state instead of a separate popup.
	/// </summary>
	public void ClearPet()
	{
		_petInfo.PetImageAnimator.gameObject.SetActive(false);
		_petEquipPanel.gameObject.SetActive(true);
		_petEquipPanel.UpdatePopUpWindow(_petPanel.selectId, UIMainLobbyPetEquipPopView.EventState.Clear);
	}
}
