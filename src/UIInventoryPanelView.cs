/*
 * Builds and refreshes the inventory grid, keeping four lists of spawned slots, one per tab, each
 * parented under its own content panel inside a single scroll view. Every enable destroys all
 * slots, respawns them from the user's items, costumes and pets, and then switches to the Normal
 * tab. ChangePanel points the scroll view at the chosen tab's content, refreshes that tab's slots
 * from current data, clears the matching changed flag and asks the lobby to update its alerts.
 * UpdatePanel refreshes all four tabs without touching flags or the active tab. The private
 * UpdateItemElement overloads turn a data object into the arguments of a slot fill call.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using LorsaRio.AssetBundles;

public class UIInventoryPanelView : thelab.mvc.View<MainLobbyApplication>
{
    public enum PanelType
    {
        Normal = 0,
        Costume,
        Pet,
        Event,
    }

    /// <summary>
    /// The tab currently shown; UpdatePanelVisible activates only the content panel that matches
    /// it.
    /// </summary>
    private PanelType _activatedPanel;

    private ScrollRect _scrollRect;
    private RectTransform _normalContentPanel;
    /// <summary>
    /// Each list owns the slot objects it holds: ElementListClear destroys them, and refreshes walk
    /// each list in spawn order.
    /// </summary>
    private List<UIInventoryItemElement> _normalElementList;
    private RectTransform _costumeContentPanel;
    private List<UIInventoryItemElement> _costumeElementList;
    private RectTransform _petContentPanel;
    private List<UIInventoryItemElement> _petElementList;
    private RectTransform _eventContentPanel;
    private List<UIInventoryItemElement> _eventElementList;

    /// <summary>
    /// All five paths must exist under this view; Find has no fallback here, so a missing child
    /// throws.
    /// </summary>
    private void Awake()
    {
        _normalContentPanel = transform.Find("UIContent/Scroll View/Viewport/NormalContentPanel").GetComponent<RectTransform>();
        _normalElementList = new List<UIInventoryItemElement>();

        _costumeContentPanel = transform.Find("UIContent/Scroll View/Viewport/CostumeContentPanel").GetComponent<RectTransform>();
        _costumeElementList = new List<UIInventoryItemElement>();

        _petContentPanel = transform.Find("UIContent/Scroll View/Viewport/PetContentPanel").GetComponent<RectTransform>();
        _petElementList = new List<UIInventoryItemElement>();

        _eventContentPanel = transform.Find("UIContent/Scroll View/Viewport/EventContentPanel").GetComponent<RectTransform>();
        _eventElementList = new List<UIInventoryItemElement>();

        _scrollRect = transform.Find("UIContent/Scroll View").GetComponent<ScrollRect>();
    }

    /// <summary>
    /// Rebuilding on every enable makes the grid reflect items, costumes and pets gained while the
    /// panel was hidden.
    /// </summary>
    private void OnEnable()
    {
        Initialize();
    }

    public void Initialize()
    {
        // Old slots are removed first so that respawning does not duplicate them. Destroy takes
        // effect at the end of the frame, but the lists are emptied at once.
        ElementListClear(_normalElementList);
        ElementListClear(_costumeElementList);
        ElementListClear(_petElementList);
        ElementListClear(_eventElementList);

        List<UserItem> userItems = User.Instance.UserItems;
        foreach (var userItem in userItems)
        {
            // Normal items go to the Normal tab and Event or Key items to the Event tab; items of
            // any other category get no slot.
            if (userItem.Category == Item.ItemCategory.Normal)
            {
                var spawnedElement = SpawnItemElement(_normalContentPanel);
                UpdateItemElement(spawnedElement, userItem);
                _normalElementList.Add(spawnedElement);
            }
            else if (userItem.Category == Item.ItemCategory.Event || userItem.Category== Item.ItemCategory.Key)
            {
                var spawnedElement = SpawnItemElement(_eventContentPanel);
                UpdateItemElement(spawnedElement, userItem);
                _eventElementList.Add(spawnedElement);
            }
        }

        Dictionary<ulong, Costume> costumesDictionary = GameData.Instance.Costumes;
        foreach (KeyValuePair<ulong, Costume> pair in costumesDictionary)
        {
            // Costumes with a level of 0 or lower get no slot, and the same rule applies to pets
            // below.
            if (pair.Value.Level <= 0)
            {
                continue;
            }
            
            var spawnedElement = SpawnItemElement(_costumeContentPanel);
            UpdateItemElement(spawnedElement, pair.Value);
            _costumeElementList.Add(spawnedElement);
        }

        Dictionary<ulong, Pet> petsDictionary = GameData.Instance.Pets;
        foreach (KeyValuePair<ulong, Pet> pair in petsDictionary)
        {
            if (pair.Value.Level <= 0)
            {
                continue;
            }
            
            var spawnedElement = SpawnItemElement(_petContentPanel);
            UpdateItemElement(spawnedElement, pair.Value);
            _petElementList.Add(spawnedElement);
        }

        // Clears the Normal items' changed flag before the alert update below is sent.
        User.Instance.SetChangedValueUserItems(Item.ItemCategory.Normal, false);
        // Switching to Normal sets the scroll content, refreshes the Normal slots again and shows
        // only that panel.
        ChangePanel(PanelType.Normal);

        Notify("lobby.alert.update");
    }

    /// <summary>
    /// Loads the preloaded slot prefab on each call and instantiates a new copy.
    /// </summary>
    private UIInventoryItemElement SpawnItemElement(Transform parent)
    {
        GameObject prefabItem = CRAssetBundleManager.LoadAssetPreloaded<GameObject>("UI/MainLobby/ElementPrefabs/UIInventoryItemElement");
        var instantiatedElement = Instantiate(prefabItem);
        UIInventoryItemElement uiItemElement = instantiatedElement.GetComponent<UIInventoryItemElement>();
        uiItemElement.transform.SetParent(parent);

        // SetParent keeps the world transform by default, so local position, rotation and scale
        // are reset to the parent's origin at unit scale.
        uiItemElement.transform.localPosition = Vector3.zero;
        uiItemElement.transform.localEulerAngles = Vector3.zero;
        uiItemElement.transform.localScale = Vector3.one;
        return uiItemElement;
    }

    /// <summary>
    /// Each case refreshes only the chosen tab's slots and clears only that tab's changed flag, so
    /// other tabs keep their flags until they are shown.
    /// </summary>
    public void ChangePanel(PanelType panelType)
    {
        switch (panelType)
        {
            case PanelType.Normal:
            {
                _activatedPanel = PanelType.Normal;
                _scrollRect.content = _normalContentPanel;

                if (_normalElementList.Count > 0)
                {
                    UserItem userItem = null;

                    for (int i=0; i < _normalElementList.Count; ++i)
                    {
                        // Normal slots are filled through the Guid overload, so they are found
                        // again by ElementGuid rather than ElementId.
                        userItem = User.Instance.GetUserItem(_normalElementList[i].ElementGuid);
                        UpdateItemElement(_normalElementList[i], userItem);
                    }
                }

                User.Instance.SetChangedValueUserItems(Item.ItemCategory.Normal, false);
                break;
            }
            case PanelType.Costume:
            {
                _activatedPanel = PanelType.Costume;
                _scrollRect.content = _costumeContentPanel;

                if (_costumeElementList.Count > 0)
                {
                    Costume costume = null;

                    for (int i = 0; i < _costumeElementList.Count; ++i)
                    {
                        // Costume and pet slots keep their id in ElementId, which is the key into
                        // the game-data dictionaries.
                        GameData.Instance.Costumes.TryGetValue(_costumeElementList[i].ElementId, out costume);
                        UpdateItemElement(_costumeElementList[i], costume);
                    }
                }

                User.Instance.SetChangeValueUserCostumes(false);
                break;
            }
            case PanelType.Pet:
            {
                _activatedPanel = PanelType.Pet;
                _scrollRect.content = _petContentPanel;

                if (_petElementList.Count > 0)
                {
                    Pet pet = null;

                    for (int i = 0; i < _petElementList.Count; ++i)
                    {
                        GameData.Instance.Pets.TryGetValue(_petElementList[i].ElementId, out pet);
                        UpdateItemElement(_petElementList[i], pet);
                    }
                }
                User.Instance.SetChangeValueUserPets(false);
                break;
            }
            case PanelType.Event:
            {
                _activatedPanel = PanelType.Event;
                _scrollRect.content = _eventContentPanel;

                if (_eventElementList.Count > 0)
                {
                    UserItem userItem = null;

                    for (int i = 0; i < _eventElementList.Count; ++i)
                    {
                        userItem = User.Instance.GetUserItem(_eventElementList[i].ElementGuid);
                        UpdateItemElement(_eventElementList[i], userItem);
                    }
                }

                User.Instance.SetChangedValueUserItems(Item.ItemCategory.Event, false);
                break;
            }
        }

        // Visibility is updated last, after the content and slots are set.
        Notify("lobby.alert.update");
        UpdatePanelVisible();
    }

    /// <summary>
    /// Refreshes in place and keeps the active tab, the changed flags and the slot count unchanged.
    /// Newly gained or lost entries appear only after the next Initialize.
    /// </summary>
    public void UpdatePanel()
    {
        Pet pet;
        Costume costume;
        UserItem userItem;

        for (int i = 0; i < _normalElementList.Count; ++i)
        {
            userItem = User.Instance.GetUserItem(_normalElementList[i].ElementGuid);
            UpdateItemElement(_normalElementList[i], userItem);
        }

        for (int i = 0; i < _costumeElementList.Count; ++i)
        {
            GameData.Instance.Costumes.TryGetValue(_costumeElementList[i].ElementId, out costume);
            UpdateItemElement(_costumeElementList[i], costume);
        }

        for (int i = 0; i < _petElementList.Count; ++i)
        {
            GameData.Instance.Pets.TryGetValue(_petElementList[i].ElementId, out pet);
            UpdateItemElement(_petElementList[i], pet);
        }

        for (int i = 0; i < _eventElementList.Count; ++i)
        {
            userItem = User.Instance.GetUserItem(_eventElementList[i].ElementGuid);
            UpdateItemElement(_eventElementList[i], userItem);
        }
    }

    private void UpdateItemElement(UIInventoryItemElement element, Pet pet)
    {
        bool isSelect = false;
        // A pet counts as equipped when its id is the one stored for its type; for example, a pet
        // whose type has enum value 1 is compared with EquippedPetArray[1].
        bool isEquip = pet.petId == User.Instance.EquippedPetArray[(int)pet.type];

        var userPet = User.Instance.GetUserPet(pet.petId);
        // The alert icon follows the user pet's changed flag and is off when the user has no
        // record of this pet.
        bool isChanged = (userPet != null)? userPet.isChanged : false;

        element.UpdateElement(UIInventoryItemElement.ElementType.Pet, pet.petId, isSelect, isEquip, "lv " + pet.Level.ToString(),
            CRAssetBundleManager.LoadAssetPreloaded<Sprite>(string.Format("UI/Icon/{0:D10}", pet.petId)), isChanged);
    }

    private void UpdateItemElement(UIInventoryItemElement element, Costume costume)
    {
        bool isSelect = false;
        bool isEquip = false;

        // Scans every equipped costume id and ORs the matches, so the slot is marked equipped if
        // any of them equals this costume.
        foreach (var item in app.model.User.EquippedCostumeIds)
        {
            isEquip = isEquip || (costume.Id == item);
        }

        var userCostume = app.model.User.GetUserCostume(costume.Id);
        string extraQuantityText = string.Empty;

        // Only a positive extra quantity adds text. For example, level 5 with 3 extra gives "Lv
        // 5<color=#00FFFF>(3)</color>", where the rich-text tag tints the count cyan.
        if (userCostume != null && userCostume.extraQuantity > 0)
        {
            extraQuantityText = "<color=#00FFFF>(" + userCostume.extraQuantity.ToString() +")</color>";
        }

        // The alert shows only for costumes other than the two default costume ids, and only when
        // the user's costume record exists and is flagged changed.
        bool isChanged = true;
        isChanged = isChanged && costume.Id != GameData.DefaultKevineCostumeId;
        isChanged = isChanged && costume.Id != GameData.DefaultSiyeonCostumeId;
        isChanged = isChanged && userCostume != null && userCostume.isChanged;

        // The level label comes from the user's costume record, while the icon path pads the
        // costume id to ten digits.
        element.UpdateElement(UIInventoryItemElement.ElementType.Costume, costume.Id, isSelect, isEquip, 
            string.Format("Lv {0}", userCostume.level) + extraQuantityText,
            CRAssetBundleManager.LoadAssetPreloaded<Sprite>(string.Format("UI/Icon/{0:D10}", costume.Id)), isChanged);
    }

    private void UpdateItemElement(UIInventoryItemElement element, UserItem item)
    {
        string spritePath = string.Format("UI/Icon/{0:D10}", GameData.Instance.GetItem(item.ItemId).IconId);

        // Starts as Normal, so items of any category other than Event or Key are shown as Normal
        // slots.
        UIInventoryItemElement.ElementType elementType = UIInventoryItemElement.ElementType.Normal;
        if (item.Category == Item.ItemCategory.Normal)
        {
            elementType = UIInventoryItemElement.ElementType.Normal;
        }
        else if (item.Category == Item.ItemCategory.Event || item.Category == Item.ItemCategory.Key)
        {
            elementType = UIInventoryItemElement.ElementType.Event;
        }

        // The quantity fills the value text; select and equip are always false for user items.
        element.UpdateElement(elementType, item.ItemId, item.GUID, false, false,
            item.Quantity.ToString(),
            CRAssetBundleManager.LoadAssetPreloaded<Sprite>(spritePath));
    }

    /// <summary>
    /// Exactly one content panel is active at a time: the one matching _activatedPanel.
    /// </summary>
    private void UpdatePanelVisible()
    {
        _normalContentPanel.gameObject.SetActive(_activatedPanel == PanelType.Normal);
        _costumeContentPanel.gameObject.SetActive(_activatedPanel == PanelType.Costume);
        _petContentPanel.gameObject.SetActive(_activatedPanel == PanelType.Pet);
        _eventContentPanel.gameObject.SetActive(_activatedPanel == PanelType.Event);
    }

    /// <summary>
    /// Destroys every slot in the list and empties it; the list object itself is reused.
    /// </summary>
    public void ElementListClear(List<UIInventoryItemElement> list)
    {
        for (int i=0; i < list.Count; ++i)
        {
            Destroy(list[i].gameObject);
        }
        list.Clear();
    }
}
