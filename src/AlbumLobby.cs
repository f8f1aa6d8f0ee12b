using thelab.mvc;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// The costume album screen. It routes the rarity tabs and element clicks to the costume list and
/// info view, opens the level-up popup, and keeps the gem total shown.
/// </summary>
public class AlbumLobby : View<MainLobbyApplication>
{
    private UIMainLobbyCostumePanelView _costumePanel;
    private UIMainLobbyCostumeInfoView _costumeInfo;
    private UIMainLobbyCostumeLevelupPopView _costumeLevelUpPanel;
    private TextMeshProUGUI _gemValue;
    private Toggle _commonToggle;

    private void Awake()
    {
        _costumePanel = transform.GetComponent<UIMainLobbyCostumePanelView>();
        _costumeInfo = transform.Find("Info").GetComponent<UIMainLobbyCostumeInfoView>();
        _costumeLevelUpPanel = transform.Find("LevelUpPopup").GetComponent<UIMainLobbyCostumeLevelupPopView>();
        _gemValue = transform.Find("Property/Gem/TextValue").GetComponent<TextMeshProUGUI>();
        _commonToggle = transform.Find("ContentPanel/ToggleGroupTypeTab/ToggleCommon").GetComponent<Toggle>();
    }

    void OnEnable()
    {
        // Back returns to the main lobby; OnDisable pops it.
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
    /// Resets the album to the Common tab, its first costume selected.
    /// </summary>
    public void ClearCostumeLobby()
    {
        _commonToggle.isOn = true;
        _costumePanel.ChangeCostumePanel(UIMainLobbyCostumePanelView.CostumePanelType.Common);
        _costumePanel.UpdatePanel();
        _costumeInfo.UpdateInfo(_costumePanel.selectId);
        _gemValue.text = User.Instance.Gem.ToString("0");
    }

    public void SelectCostumeElement(ulong costumeId)
    {
        if (_costumePanel.selectId == costumeId)
        {
            return;
        }
        _costumePanel.selectId = costumeId;
        _costumeInfo.UpdateInfo(costumeId);
        _costumePanel.UpdatePanel();
    }

    public void OnCostumePanelToggleChanged(Object target)
    {
        Toggle toggle = ((ToggleView)target).toggle;
        // Only the toggle turned on switches the tab.
        if (toggle.isOn == false)
        {
            return;
        }
        switch (target.name)
        {
            case "ToggleCommon":
                _costumePanel.ChangeCostumePanel(UIMainLobbyCostumePanelView.CostumePanelType.Common);
                break;
            case "TogglePremium":
                _costumePanel.ChangeCostumePanel(UIMainLobbyCostumePanelView.CostumePanelType.Premium);
                break;
            case "ToggleRare":
                _costumePanel.ChangeCostumePanel(UIMainLobbyCostumePanelView.CostumePanelType.Rare);
                break;
            case "ToggleLegend":
                _costumePanel.ChangeCostumePanel(UIMainLobbyCostumePanelView.CostumePanelType.Legend);
                break;
            default:
                return;
        }
        _costumeInfo.UpdateInfo(_costumePanel.selectId);
    }

    /// <summary>
    /// Skipped while the album is hidden; ClearCostumeLobby refreshes it when it opens again.
    /// </summary>
    public void UpdatePanel()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        _costumePanel.UpdatePanel();
        _costumeInfo.UpdateInfo(_costumePanel.selectId);
        _gemValue.text = User.Instance.Gem.ToString("0");
    }

    /// <summary>
    /// Level-up button of the info panel: opens the popup for the selected owned costume below the
    /// level cap.
    /// </summary>
    public void LevelupCostume()
    {
        Costume costume = GameData.Instance.GetCostume(_costumePanel.selectId);
        if (costume == null || costume.Level == 0 || costume.Level >= GameData.MaxCostumeLevel)
        {
            return;
        }
        _costumeLevelUpPanel.gameObject.SetActive(true);
        _costumeLevelUpPanel.UpdatePopUpWindow(costume.Id);
    }
}
