/*
 * Drives the inventory alert badge and the per-tab alert icons on the inventory screen. Awake
 * builds the tab-to-icon map by searching the scene, then subscribes UpdateAlert to the shared
 * alert event. Each update first clears every icon, then relights the icons whose category reports
 * changes, and shows the badge if at least one did.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 메인 로비 인벤토리 알림 View
/// </summary>
public class UIMainLobbyInventoryAlertView : thelab.mvc.View<MainLobbyApplication>, IAlertUpdateHandler
{
    /// <summary>
    /// 각 인벤토리별 Transform 컨테이너 프로퍼티
    /// </summary>
    public Dictionary<UIInventoryPanelView.PanelType, Transform> ItemTypeContainer { get; set; }

    /// <summary>
    /// The setter calls SetActive only when the state actually changes.
    /// </summary>
    public bool IsAlertOn
    {
       get { return gameObject.activeSelf; }
       set
       { 
           if (gameObject.activeSelf != value)
               gameObject.SetActive(value);
       }
    }

    void Awake()
    {
       // The map has to exist before LoadComponents fills it.
       ItemTypeContainer = new Dictionary<UIInventoryPanelView.PanelType, Transform>();
        
       LoadComponents();
       
       app.view.OnAlertUpdate += UpdateAlert;
    }

    void OnDestroy()
    {
        app.view.OnAlertUpdate -= UpdateAlert;
    }

    /// <summary>
    /// 각 인벤토리별 Transform 컨테이너 초기화
    /// </summary>
    public void LoadComponents()
    {
        // Returns once the map is filled, so repeated calls never Add a key twice, which
        // Dictionary.Add would reject with an exception.
        if (ItemTypeContainer.Count > 0)
            return;

        // The canvas is found by scene name, so the canvas and its Inventory hierarchy must
        // already exist when this Awake runs.
        Transform rootCanvas = GameObject.Find("UI Canvas").transform;
        
        Transform toggleContainer = rootCanvas.Find("Inventory/ContentPanel/ToggleGroupTypeTab");
        
        ItemTypeContainer.Add(UIInventoryPanelView.PanelType.Normal, toggleContainer.Find("ToggleNormal/AlertIcon"));
        ItemTypeContainer.Add(UIInventoryPanelView.PanelType.Costume, toggleContainer.Find("ToggleCostume/AlertIcon"));
        ItemTypeContainer.Add(UIInventoryPanelView.PanelType.Pet, toggleContainer.Find("TogglePet/AlertIcon"));
        ItemTypeContainer.Add(UIInventoryPanelView.PanelType.Event, toggleContainer.Find("ToggleEvent/AlertIcon"));
    }
    
    /// <summary>
    /// 알림 업데이트
    /// </summary>
    public void UpdateAlert()
    {
        // Everything is switched off first so that an icon whose category no longer reports
        // changes goes dark.
        foreach (var itemType in ItemTypeContainer)
        {
            itemType.Value.gameObject.SetActive(false);
        }
        
        IsAlertOn = false;
        
        var isVisible = false;
        
        // Each of the four checks lights its own tab independently; changed costumes and pets
        // light just those two icons and turn the badge on.
        if (User.Instance.IsChangedUserItems(Item.ItemCategory.Normal))
        {
            ItemTypeContainer[UIInventoryPanelView.PanelType.Normal].gameObject.SetActive(true);
            isVisible = true;
        }

        if (User.Instance.IsChangedUserItems(Item.ItemCategory.Event))
        {
            ItemTypeContainer[UIInventoryPanelView.PanelType.Event].gameObject.SetActive(true);
            isVisible = true;
        }

        if (User.Instance.IsChangedUserCostumes())
        {
            ItemTypeContainer[UIInventoryPanelView.PanelType.Costume].gameObject.SetActive(true);
            isVisible = true;
        }
        
        if (User.Instance.IsChangedUserPets())
        {
            ItemTypeContainer[UIInventoryPanelView.PanelType.Pet].gameObject.SetActive(true);
            isVisible = true;
        }

        IsAlertOn = isVisible;
    }
}
