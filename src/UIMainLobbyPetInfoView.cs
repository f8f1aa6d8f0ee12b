/*
 * Shows details for the pet picked in the lobby list. UpdateInfo loads the pet, sets the title and
 * stat text, swaps in the pet's lobby animator and plays a touch animation. It also decides
 * whether the action button buys, equips or unequips the pet. The tab state in _activatedPanel
 * controls the description text, and ChangePetInfoPanel redraws it for the last selected id. The
 * action button sends the chosen EventType in a lobby.pet.slot@click notification.
 */
using thelab.mvc;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using TMPro;
using LorsaRio.AssetBundles;

public class UIMainLobbyPetInfoView : View<MainLobbyApplication>
{
    #region Constants
    /// <summary>
    /// Null is the value set in Awake, and it stays until UpdateInfo reaches a pet.
    /// </summary>
    public enum EventType
    {
        Null,
        Purchase,
        Equip,
        Clear
    }

    public enum PanelType
    {
        Stat,
        Ability
    }
    #endregion

    #region Variables
    /// <summary>
    /// 0 means no pet is selected; UpdateInfo ignores id 0, and ChangePetInfoPanel reloads the pet
    /// from this id.
    /// </summary>
    private ulong _selectId;

    public Animator PetImageAnimator { get; set; }

    private PanelType _activatedPanel;
    private EventType _activatedEvent;

    // 공통 
    private TextMeshProUGUI _titleText;
    private TextMeshProUGUI _eventButtonText;
    private TextMeshProUGUI _descriptionPanelText;
    private Transform _levelUpButton;
    private Transform _levelUpButtonAlert;
    private Toggle _statToggle;
    #endregion

    #region Initializer
    private void Awake()
    {
        _selectId = 0;
        _activatedEvent = EventType.Null;

        _titleText = transform.Find("TitleText").GetComponent<TextMeshProUGUI>();
        _levelUpButton = transform.Find("LevelUpButton").GetComponent<Transform>();
        _levelUpButtonAlert = transform.Find("LevelUpButton/AlertIcon");
        _eventButtonText = transform.Find("EventButton/TextValue").GetComponent<TextMeshProUGUI>();
        PetImageAnimator = transform.Find("MainImage/Image").GetComponent<Animator>();
        _descriptionPanelText = transform.Find("Description/Panel").GetComponent<TextMeshProUGUI>();
        _statToggle = transform.Find("SubTitleText/ToggleGroupTab/Toggle0").GetComponent<Toggle>();

        InitString();
    }

    private void InitString()
    {
        // Only the first tab's label is set here.
        transform.Find("SubTitleText/ToggleGroupTab/Toggle0/Text").GetComponent<TextMeshProUGUI>().text = GameData.Instance.GetString(101000027);
    }
    #endregion

    #region Pet Info
    public void UpdateInfo(ulong id) // UI에서 클릭해서 셋팅하는 펫
    {
        if (id == 0)
            return;

        PetImageAnimator.gameObject.SetActive(true);

        _selectId = id;
        // Each new pet opens on the stat tab; _activatedPanel must be reset before
        // SetDescriptionText reads it.
        _statToggle.isOn = true;
        _activatedPanel = PanelType.Stat;

        Pet pet = GameData.Instance.GetPet(_selectId);

        _titleText.text = pet.name;

        SetDescriptionText(pet);

        // 펫 애니메이션 변경
        PetImageAnimator.runtimeAnimatorController = CRAssetBundleManager.LoadAssetPreloaded<AnimatorOverrideController>(string.Format("Animators/Pet/MainLobby/{0:D10}", pet.petId + 5000000));
        // Runs after the controller swap so the touch animation plays on the new pet.
        OnClickPetImage();

        // Level 0 counts as not owned, so the level-up button hides and the action becomes
        // Purchase. Otherwise the button shows only below levelLimit: level 4 of 5 shows it, level
        // 5 of 5 hides it.
        if (pet.Level != 0)
        {
            _levelUpButton.gameObject.SetActive(pet.Level < pet.levelLimit);
            _levelUpButtonAlert.gameObject.SetActive(pet.CanLevelup);

            // EquippedPetArray holds one equipped petId per pet type, indexed by the type's enum
            // value; a match turns the action into unequip.
            if (pet.petId == User.Instance.EquippedPetArray[(int)pet.type])
            {
                _activatedEvent = EventType.Clear;
            }
            else
            {
                _activatedEvent = EventType.Equip;
            }
        }
        else
        {
            _levelUpButton.gameObject.SetActive(false);

            _activatedEvent = EventType.Purchase;
        }

        switch (_activatedEvent)
        {
            case EventType.Purchase:
                _eventButtonText.text = OMTUtility.GetGameString(105000001);
                break;
            case EventType.Equip:
                _eventButtonText.text = OMTUtility.GetGameString(105000104);
                break;
            case EventType.Clear:
                _eventButtonText.text = OMTUtility.GetGameString(105000107);
                break;
            default:
                break;
        }
    }

    public void OnClickEventButton()
    {
        // Sends Null if no pet has been shown yet.
        Notify("lobby.pet.slot@click", _activatedEvent);
    }
    #endregion

    #region Description Panel
    private void SetDescriptionText(Pet pet)
    {
        switch (_activatedPanel)
        {
            case PanelType.Stat:
                _descriptionPanelText.text = OMTUtility.GetGameStringFormat(100010001, pet.MaxHp.ToString("0")) + "\n" +
                                             OMTUtility.GetGameStringFormat(101000020, pet.AttackPower.ToString("0.00")) + "\n" +
                                             OMTUtility.GetGameStringFormat(101000021, pet.AttackSpeed.ToString("0.00")) + "\n" +
                                             OMTUtility.GetGameStringFormat(101000022, pet.AttackRange.ToString()) + "\n";
                break;
            case PanelType.Ability:
                // The ability tab shows an empty panel.
                _descriptionPanelText.text = string.Empty;
                break;
            default:
                break;
        }
    }

    public void ChangePetInfoPanel(PanelType panelType)
    {
        switch (panelType)
        {
            case PanelType.Stat:
                // Any other value leaves the tab unchanged, but the text is still redrawn.
                _activatedPanel = PanelType.Stat;
                break;
            case PanelType.Ability:
                _activatedPanel = PanelType.Ability;
                break;
        }

        Pet pet = app.model.GameData.GetPet(_selectId);
        SetDescriptionText(pet);
    }
    #endregion

    #region Animation Change Panel
    public void OnClickPetImage()
    {
        // ActionNum selects which touch animation the animator plays when isTouch fires; it is
        // drawn from OMTUtility.RandomRange(0, 3).
        PetImageAnimator.SetInteger("ActionNum", (int)OMTUtility.RandomRange(0, 3));
        PetImageAnimator.SetTrigger("isTouch");
    }
    #endregion
}
