/*
 * Runs the character selection carousel. Slots are children of a horizontal layout moved by a snap
 * scroll, each slot's focus is recomputed every frame from its distance to the focus point, and
 * page changes are found by polling the scroll's current page. The select button's state comes
 * from a per-slot level requirement and from whether the slot's body is the equipped one. Pressing
 * it stores the body on the user and sends it to an AWS Lambda function, and an optional stat
 * graph follows the current page while shown.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI.Extensions;

public class UIMainLobbyCharacterSelector : thelab.mvc.View<MainLobbyApplication>
{
#region variables
    private RectTransform _rectTransform;
    
    /// <summary>
    /// Fraction of the current slot's width over which focus falls from 1 to 0; see
    /// UpdateSlotGraphic.
    /// </summary>
    [SerializeField] [Range(-2f, 2f)] private float _focusRange = 0.5f;

    private RectTransform _contentPanelRectTransform = null;

    [SerializeField] HorizontalScrollSnap               _scrollSnap             = null;
    [SerializeField] UnityEngine.UI.HorizontalLayoutGroup _contentPanelLayout     = null;
    
    [SerializeField] UnityEngine.CanvasGroup            _selectButtonCanvasGroup= null;
    [SerializeField] TextMeshProUGUI                    _selectButtonText       = null;

    [SerializeField] private UIMainLobbyCharacterGraph _statGraphPanel;

    private UIMainLobbyCharacterSlot[]  _slots                  = null;
    
    private int _currentPage = 0;
    /// <summary>
    /// Minimum user level per slot index: slot 0 needs level 8 and slot 1 needs level 0. Any slot
    /// past the end of the array is always locked.
    /// </summary>
    private static int[] RequireLevels = { 8, 0 };

    private enum SelectivityState
    {
        Locked,         // 레벨이 모자라 접근 불가
        Selectable,     // 접근 가능한 상태
        Selected        // 장착중인 상태
    }
    /// <summary>
    /// Starts as Locked, so the select button does nothing until UpdateSelectButton has run in
    /// Start.
    /// </summary>
    private SelectivityState _selectivity = SelectivityState.Locked;
#endregion

#region Behaviour
    private void Awake()
    {
        _statGraphPanel.gameObject.SetActive(false);
        _contentPanelRectTransform = _contentPanelLayout.transform as RectTransform;
    }
    
    private void Start()
    {
        // Slot index follows the layout's child order and is used as the scroll snap page index
        // throughout.
        _slots = new UIMainLobbyCharacterSlot[_contentPanelLayout.transform.childCount];

        for (int i = 0; i < _slots.Length; i++)
        {
            _slots[i] = _contentPanelLayout.transform.GetChild(i).GetComponent<UIMainLobbyCharacterSlot>();

            // BodyId is padded to two digits, so 3 loads "Glow_03". The instance is named
            // "Glow_03(Clone)", which is the name UpdateCharacterImage looks for.
            var prefab = Resources.Load<GameObject>("UI/MainLobby/Costume_Glow/Glow_" + _slots[i].BodyId.ToString("00"));
            if (prefab != null)
            {
                Instantiate<GameObject>(prefab, _slots[i].rectTransform);
            }
        }

        UpdateCurrentPage();

        UpdateSelectButton();
    }

    private void Update()
    {
        UpdateSlotGraphic();

        // The page is polled every frame, and the button is refreshed only when the page differs.
        if (_currentPage != _scrollSnap.CurrentPage)
        {
            _currentPage = _scrollSnap.CurrentPage;
            UpdateSelectButton();
        }
    }
    
    public void UpdateCurrentPage()
    {
        // Falls back to page 0 when no slot holds the equipped body.
        int currentPage = 0;
        for(int i = 0;  i < _slots.Length; i++)
        {
            if(_slots[i].BodyId == User.Instance.BodyId)
            {
                currentPage = i;
                break;
            }
        }
        _scrollSnap.GoToScreen(currentPage);
        UpdateCharacterImage();
        UpdateSlotGraphic();
    }

    private void UpdateSelectButton()
    {
        for (int i = 0; i < _slots.Length; i++)
        {
            if (i >= RequireLevels.Length)
            {
                _slots[i].Locked = true;
            }
            else
            {
                // For example, at level 5 slot 0 is locked and slot 1 is open.
                _slots[i].Locked = app.model.User.Level < RequireLevels[i];
            }
        }

        if (_slots[_currentPage].Locked)
        {
            _selectivity = SelectivityState.Locked;
        }
        else
        {
            _selectivity = _slots[_currentPage].BodyId == app.model.User.BodyId
            ? SelectivityState.Selected : SelectivityState.Selectable;
        }

        switch(_selectivity)
        {
            case SelectivityState.Locked:
                _selectButtonCanvasGroup.interactable = false;
                _selectButtonText.text = OMTUtility.GetGameString(StringDataIndex.OMT_MAINLOBBY_LUNREADY_BTN_TEXT);
                _selectButtonText.outlineColor = Color.red;
                break;

            case SelectivityState.Selectable:
                _selectButtonCanvasGroup.interactable = true;
                _selectButtonText.text = OMTUtility.GetGameString(StringDataIndex.OMT_MAINLOBBY_SELECT_BTN_TEXT);
                _selectButtonText.outlineColor = new Color(0, 0, 0, 0.5f);
                break;

            case SelectivityState.Selected:
                _selectButtonCanvasGroup.interactable = false;
                _selectButtonText.text = OMTUtility.GetGameString(StringDataIndex.OMT_MAINLOBBY_SELECETED_BTN_TEXT);
                _selectButtonText.outlineColor = new Color(0, 0, 0, 0.5f);
                break;
        }
        // Marks the text's material for rebuild so the changed outline colour shows.
        _selectButtonText.SetMaterialDirty();

        if(_statGraphPanel.gameObject.activeSelf)
        {
            _statGraphPanel.UpdateGraph(_slots[_currentPage].BodyId);
        }
    }

    private void UpdateSlotGraphic()
    {
        for (int i = 0; i < _slots.Length; i++)
        {
            // The content position minus half a slot width, plus the slot's own position, gives
            // the slot's offset from the focus point.
            float contentLocalX = _contentPanelRectTransform.anchoredPosition.x - _slots[i].rectTransform.sizeDelta.x * 0.5f;
            float slotLocalX = _slots[i].rectTransform.anchoredPosition.x;

            // With a 400-wide slot and a range of 0.5 the divisor is 200. Offset 0 gives 1, offset
            // 100 gives 0.5 and offset 200 gives 0. Farther slots go negative, since nothing here
            // clamps the value.
            float amount =
                1f - Mathf.Abs(contentLocalX + slotLocalX) /
                (_slots[_scrollSnap.CurrentPage].rectTransform.sizeDelta.x * _focusRange);

            _slots[i].FocusAmount = amount;
        }
    }

    public void UpdateCharacterImage()
    {
        for (int i = 0; i < _slots.Length; i++)
        {
            // With no equipped costume, a default id per class is used. A class not listed keeps
            // id 0.
            var costume = GameData.Instance.GetEquippedCostume(_slots[i].BodyId);
            ulong costumeId = 0;
            if (costume == null)
            {
                // 비주얼이 없으면 기본 아이템
                switch ((User.ClassType)_slots[i].BodyId)
                {
                    case User.ClassType.Kevine:
                        costumeId = GameData.DefaultKevineCostumeId;
                        break;
                    case User.ClassType.Siyeon:
                        costumeId = GameData.DefaultSiyeonCostumeId;
                        break;
                    case User.ClassType.William:
                        costumeId = GameData.DefaultWilliamCostumeId;
                        break;
                    case User.ClassType.Marco:
                        costumeId = GameData.DefaultMarcoCostumeId;
                        break;
                }
            }
            else
            {
                costumeId = costume.Id;
                switch ((User.ClassType)_slots[i].BodyId)
                {
                    case User.ClassType.Kevine:
                        // This class's glow is shown only with its default costume and hidden with
                        // any other.
                        var costumeGlow = _slots[i].transform.Find(string.Format("Glow_{0}(Clone)", _slots[i].BodyId.ToString("00")));
                        if (costumeId == GameData.DefaultKevineCostumeId)
                        {
                            if (costumeGlow != null)
                                costumeGlow.gameObject.SetActive(true);
                        }
                        else { 
                            if (costumeGlow != null)
                                costumeGlow.gameObject.SetActive(false);
                        }
                        break;
                    case User.ClassType.Siyeon:
                        break;
                    case User.ClassType.William:
                        break;
                    case User.ClassType.Marco:
                        break;
                }
            }
            var sprite = LorsaRio.AssetBundles.CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/MainLobby/Costume/" + costumeId.ToString("D10"));
            // If the costume sprite is missing, the slot keeps its previous image.
            if (sprite != null)
            {
                _slots[i].image.sprite = sprite;
            }
        }
    }

    public void OnClickSelectButton()
    {
        // Only an unlocked slot whose body is not already equipped can be chosen. This also
        // ignores clicks before Start has run.
        if (_selectivity != SelectivityState.Selectable)
        {
            return;
        }

        // 선택됨 처리 
        User.Instance.BodyId = _slots[_currentPage].BodyId;
        // Refreshing right after the change turns the button to Selected and makes it
        // non-interactable. The Lambda callback is empty, so the local change stands whatever the
        // server replies.
        UpdateSelectButton();
        // 서버에 저장 
        AwsManager.Instance.InvokeLambda("UpdateBodyId",
            string.Format("{{\"AccountId\":\"{0}\", \"BodyId\":\"{1}\"}}", AwsManager.Instance.UserID, User.Instance.BodyId), () => { });
    }

    /// <summary>
    /// 스탯그래프 UI 창 보출/숨기기
    /// </summary>
    public void UpdateGraphPanel()
    {
        _statGraphPanel.gameObject.SetActive(!_statGraphPanel.gameObject.activeSelf);
        // The graph is redrawn only when this toggle has just shown the panel.
        if (_statGraphPanel.gameObject.activeSelf)
        {
            _statGraphPanel.UpdateGraph(_slots[_currentPage].BodyId);
        }
    }
#endregion // Behaviour
}
