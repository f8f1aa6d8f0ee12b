/*
 * Builds the attendance reward window. The view creates one element per attendance reward in
 * GameData and gives each its index and a click callback. Each element draws its reward's icon,
 * quantity and required attendance count, and dims itself until the user's attendance count
 * reaches that requirement. Its button is enabled only while the reward is reachable and
 * unclaimed. A click goes to the controller's ReceiveAttendanceReward with the element's index,
 * and then every element is redrawn.
 */
using UnityEngine;

using thelab.mvc;

public class UIMainLobbyAttendanceElement : View<MainLobbyApplication>
{
    /// <summary>
    /// Position in both GameData.AttendanceRewards and User.ReceivedAttendanceRewards. The view
    /// sets it when the element is created.
    /// </summary>
    public int index;
    public System.Action<UIMainLobbyAttendanceElement> OnClickElement = null;

    UnityEngine.UI.Button               _button                 = null;
    UnityEngine.UI.Image                _image                  = null;
    Transform                           _completeTransform      = null;
    UnityEngine.UI.Text                 _countText              = null;
    UnityEngine.UI.Text                 _itemCountText          = null;

    private void LoadComponents()
    {
        // Each reference is looked up only while it is unset, so the click listener is added once
        // however often UpdateElement runs.
        if (!_button)
        {
            _button = GetComponent<UnityEngine.UI.Button>();
            _button.onClick.AddListener(OnClickAttendanceElement);
        }
        if (!_image)
        {
            _image = transform.Find("Image").GetComponent<UnityEngine.UI.Image>();
        }
        if (!_completeTransform)
        {
            _completeTransform = transform.Find("Complete");
        }
        if (!_countText)
        {
            _countText = transform.Find("CountText").GetComponent<UnityEngine.UI.Text>();
        }
        if (!_itemCountText)
        {
            _itemCountText = transform.Find("ItemCountText").GetComponent<UnityEngine.UI.Text>();
        }
    }

    public void UpdateElement()
    {
        LoadComponents();

        var each = app.model.GameData.AttendanceRewards[index];
        _countText.text = each.attendanceCount.ToString();
        _itemCountText.text = OMTUtility.GetGameStringFormat(StringFormatDataIndex.ITEM_QUANTITY,
            each.itemPackage.quantity);

        Sprite sprite = null;
        switch (each.itemPackage.ItemType)
        {
            case ItemPackage.SpecialItemType.NormalItem:
            {
                var item = app.model.GameData.GetItem(each.itemPackage.itemId);
                if (item != null)
                {
                    // Icons are named by id padded to ten digits; for example, IconId 12345 loads
                    // "UI/Icon/0000012345".
                    sprite = LorsaRio.AssetBundles.CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/Icon/" + item.IconId.ToString("D10"));
                    _image.rectTransform.sizeDelta = new Vector2(50, 50);
                }
                else
                {
                    // With no item record, the integer quotient of the id by 100000000 picks the
                    // icon size, and the path uses the item id itself. Any other quotient leaves
                    // the sprite null.
                    switch(each.itemPackage.itemId / 100000000)
                    {
                        case 8:
                        case 11:
                        case 12:
                        case 13:
                            sprite = LorsaRio.AssetBundles.CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/Icon/" + each.itemPackage.itemId.ToString("D10"));
                            _image.rectTransform.sizeDelta = new Vector2(66, 74);
                            break;
                        case 4:
                            sprite = LorsaRio.AssetBundles.CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/Icon/" + each.itemPackage.itemId.ToString("D10"));
                            _image.rectTransform.sizeDelta = new Vector2(100, 100);
                            break;
                    }
                }
            }
            break;

            case ItemPackage.SpecialItemType.Exp:
            {
                // The fixed exp, gem and relic icons leave the image size as it already was.
                sprite = LorsaRio.AssetBundles.CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/Common/icon_exp");
            }
            break;
            
            case ItemPackage.SpecialItemType.Gem:
            {
                sprite = LorsaRio.AssetBundles.CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/Common/icon_gem");
            }
            break;

            case ItemPackage.SpecialItemType.Relic:
            {
                sprite = LorsaRio.AssetBundles.CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/Common/icon_relic");
            }
            break;
        }

        bool isReceived = app.model.User.ReceivedAttendanceRewards[index];
        bool isReceivable = app.model.User.AttendanceCount >= each.attendanceCount;

        _image.sprite = sprite;
        // Multiplying Color.white scales alpha too, so an unreachable reward draws at 0.7 in every
        // channel.
        _image.color = Color.white * (isReceivable ? 1f : 0.7f);
        // A reached but already claimed reward stays bright but is not clickable, and its Complete
        // marker is shown.
        _button.interactable = isReceivable && !isReceived;
        _completeTransform.gameObject.SetActive(isReceived);
    }

    public void OnClickAttendanceElement()
    {
        if(OnClickElement != null)
        {
            OnClickElement(this);
        }        
    }
    
}
public class UIMainLobbyAttendanceView : View<MainLobbyApplication>
{
    Transform _buttonsTransform = null;
    GameObject _elementPrefab = null;
    UIMainLobbyAttendanceElement[] _elements = null;

    private void Awake()
    {
        _elementPrefab = LorsaRio.AssetBundles.CRAssetBundleManager.LoadAssetPreloaded<GameObject>("UI/MainLobby/MenuChild/UIAttendanceElement");
        
        _buttonsTransform = transform.Find("Window/Buttons");

        // Elements are built once in Awake, so their count follows AttendanceRewards at that
        // moment. Element i draws reward i.
        _elements = new UIMainLobbyAttendanceElement[app.model.GameData.AttendanceRewards.Count];

        for (int i = 0; i < _elements.Length; i++)
        {
            var newElementGameObject = Instantiate<GameObject>(_elementPrefab);
            newElementGameObject.transform.SetParent(_buttonsTransform);
            newElementGameObject.transform.localPosition = Vector3.zero;
            newElementGameObject.transform.localEulerAngles = Vector3.zero;
            newElementGameObject.transform.localScale = Vector3.one;

            var newElement = newElementGameObject.GetComponent<UIMainLobbyAttendanceElement>();
            newElement.index = i;
            newElement.OnClickElement = OnClickAttendanceButton;

            _elements[i] = newElement;
        }
    }

    private void OnEnable()
    {
        // Redraws on every opening so that claims and attendance changes since the window was last
        // shown appear.
        UpdatePanel();
    }

    public void UpdatePanel()
    {
        for (int i = 0; i < _elements.Length; i++)
        {
            _elements[i].UpdateElement();
        }
    }

    private void OnClickAttendanceButton(UIMainLobbyAttendanceElement element)
    {
        // The controller handles the claim. The redraw afterwards disables the button and shows
        // the Complete marker once the user data records the reward as received.
        app.controller.ReceiveAttendanceReward(element.index);

        UpdatePanel();
    }
}
