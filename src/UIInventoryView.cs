/*
 * Inventory screen that finds its child views and popups by hierarchy path in Awake and refreshes
 * the status, property, panel and stat sub-views together. Each enable selects the Normal tab and
 * pushes a back-button handler onto the model's exit stack, which the matching disable pops. Tab
 * toggles switch the content panel by the toggle object's name. The equip and clear methods open
 * the pet or costume popup in the matching mode for a given item id.
 */
using UnityEngine;
using thelab.mvc;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class UIInventoryView : View<MainLobbyApplication>
{
    Toggle _normalToggleType;
    Toggle _costumeToggleType;
    Toggle _petToggleType;
    Toggle _eventToggleType;
    public UIInventoryPropertyView PropertyView { get; set; }
    public UIInventoryStatusView StatusView { get; set; }
    public UIInventoryPanelView PanelView { get; set; }
    public UIMainLobbyPetEquipPopView PetEquipView { get; set; }      // 펫 장착 팝업
    public UIMainLobbyCostumeEquipPopView CostumeEquipView { get; set; }      // 코스튬 장착 팝업
    public UIInventoryStatView StatView { get; set; }
    void Awake()
    {
        // If a path does not match a child's name, Find returns null and the GetComponent call
        // throws.
        StatusView = transform.Find("CharacterStatus").GetComponent<UIInventoryStatusView>();
        PropertyView = transform.Find("Property").GetComponent<UIInventoryPropertyView>();
        PanelView = transform.Find("ContentPanel").GetComponent<UIInventoryPanelView>();

        PetEquipView = transform.Find("EquipPetPopup").GetComponent<UIMainLobbyPetEquipPopView>();
        CostumeEquipView = transform.Find("EquipCostumePopup").GetComponent<UIMainLobbyCostumeEquipPopView>();
        StatView = transform.Find("UserStat").GetComponent<UIInventoryStatView>();

        _normalToggleType = transform.Find("ContentPanel/ToggleGroupTypeTab/ToggleNormal").GetComponent<Toggle>();
        _costumeToggleType = transform.Find("ContentPanel/ToggleGroupTypeTab/ToggleCostume").GetComponent<Toggle>();
        _petToggleType = transform.Find("ContentPanel/ToggleGroupTypeTab/TogglePet").GetComponent<Toggle>();
        _eventToggleType = transform.Find("ContentPanel/ToggleGroupTypeTab/ToggleEvent").GetComponent<Toggle>();

        // Popups start hidden and are shown only by EquipPet, ClearPet or EquipCostume.
        PetEquipView.gameObject.SetActive(false);
        CostumeEquipView.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        _normalToggleType.isOn = true;
        _costumeToggleType.isOn = false;
        _petToggleType.isOn = false;
        _eventToggleType.isOn = false;

        // One push per enable and one pop per disable keep the stack balanced, so the top entry
        // belongs to this screen while it is open.
        app.model.ExitFunctionStack.Push(() =>
        {
            Notify("lobby.backbutton@click");
        });
    }
    void OnDisable()
    {
        app.model.ExitFunctionStack.Pop();
    }
    void Start()
    {
        // Runs once; later refreshes must call UpdateView directly.
        UpdateView();

        // The tutorial flag array is indexed by the enum's integer value.
        if(User.Instance.IsTutorialClear[(int)TutorialView.TutorialEvent.Type.Inventory] == false)
        {
            app.view.tutorialView.TutorialStart(TutorialView.TutorialEvent.Type.Inventory);
        }
    }

    public void UpdateView()
    {
        // activeSelf reads only this object's own flag, so an inactive parent does not stop the
        // refresh.
        if (!gameObject.activeSelf)
            return;

        StatusView.UpdateView();
        PropertyView.UpdateView();
        PanelView.UpdatePanel();
        StatView.UpdateView();
    }

    public void OnPanelToggleChanged(UnityEngine.Object target)
    {
        // The target must be a ToggleView, or the `as` cast yields null and reading `toggle`
        // throws.
        Toggle toggle = (target as ToggleView).toggle;
        // Only the toggle being switched on acts, so a tab change runs ChangePanel once.
        if (toggle.isOn == true)
        {
            // Names must match the toggle children found in Awake, and an unknown name changes
            // nothing.
            switch (target.name)
            {
                case "ToggleNormal":
                    PanelView.ChangePanel(UIInventoryPanelView.PanelType.Normal);
                    break;
                case "ToggleCostume":
                    PanelView.ChangePanel(UIInventoryPanelView.PanelType.Costume);
                    break;
                case "TogglePet":
                    PanelView.ChangePanel(UIInventoryPanelView.PanelType.Pet);
                    break;
                case "ToggleEvent":
                    PanelView.ChangePanel(UIInventoryPanelView.PanelType.Event);
                    break;

            }
        }
    }

    public void EquipPet(ulong id)      // 펫 장착 팝업 활성.
    {
        PetEquipView.gameObject.SetActive(true);
        PetEquipView.UpdatePopUpWindow(id, UIMainLobbyPetEquipPopView.EventState.Equip);
    }

    /// <summary>
    /// Reuses the pet popup and opens it in Clear mode instead of Equip.
    /// </summary>
    public void ClearPet(ulong id)      // 펫 해제 팝업 활성.
    {
        PetEquipView.gameObject.SetActive(true);
        PetEquipView.UpdatePopUpWindow(id, UIMainLobbyPetEquipPopView.EventState.Clear);
    }

    public void EquipCostume(ulong id)      // 코스튬 장착 팝업 활성.
    {
        CostumeEquipView.gameObject.SetActive(true);
        CostumeEquipView.UpdatePopUpWindow(id, UIMainLobbyCostumeEquipPopView.EventState.Equip);
    }
}
