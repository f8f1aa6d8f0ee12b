/*
 * Confirmation popup for equipping or unequipping one pet. UpdatePopUpWindow loads the pet by id,
 * fills the title, type, icon and four stat lines, and stores the requested action. Yes sends the
 * stored pet in an equip or clear notification and closes the popup. Cancel closes it and asks the
 * lobby to refresh its pets. While the popup is active, its cancel handler sits on the model's
 * ExitFunctionStack.
 */
using thelab.mvc;
using LorsaRio.AssetBundles;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIMainLobbyPetEquipPopView : View<MainLobbyApplication>
{
    #region Definition (Enum)
    /// <summary>
    /// Picks both the title string and the notification that OnClickYes sends.
    /// </summary>
    public enum EventState
    {
        Equip,
        Clear
    }
    #endregion

    #region Variable
    // 창 
    private TextMeshProUGUI _titleText;
    private TextMeshProUGUI _typeText;
    
    // Stat Panel
    private TextMeshProUGUI _attackPower;
    private TextMeshProUGUI _hp;
    private TextMeshProUGUI _attackSpeed;
    private TextMeshProUGUI _attackRange;
    private Image _mainImage;

    private EventState _state;
    private Pet _pet;
    #endregion

    #region Initializer
    private void Awake()
    {
        _titleText = transform.Find("Window/TitleText").GetComponent<TextMeshProUGUI>();
        _typeText = transform.Find("Window/TypeText").GetComponent<TextMeshProUGUI>();
        _mainImage = transform.Find("Window/MainImage").GetComponent<Image>();
        _attackPower = transform.Find("Window/AttackPower/Text").GetComponent<TextMeshProUGUI>();
        _hp = transform.Find("Window/HP/Text").GetComponent<TextMeshProUGUI>();
        _attackSpeed = transform.Find("Window/AttackSpeed/Text").GetComponent<TextMeshProUGUI>();
        _attackRange = transform.Find("Window/AttackRange/Text").GetComponent<TextMeshProUGUI>();
    }

    private void OnEnable()
    {
        // Pushed on enable and popped on disable, so the entry lasts exactly as long as the popup
        // is active; these calls must stay paired.
        app.model.ExitFunctionStack.Push(OnClickCancel);
    }

    private void OnDisable()
    {
        app.model.ExitFunctionStack.Pop();
    }
    #endregion

    #region Button Event Handler
    public void OnClickYes()
    {
        if (_state == EventState.Equip)
        {
            Notify("lobby.pet.eqiup", _pet);
        }
        else
        {
            Notify("lobby.pet.clear", _pet);
        }

        // Deactivating runs OnDisable, which pops the exit handler pushed on enable.
        gameObject.SetActive(false);
    }

    public void OnClickCancel()
    {
        // Hiding first removes the exit handler before the refresh notification goes out.
        gameObject.SetActive(false);

        Notify("lobby.pet.update");
    }
    #endregion

    #region Pop Up State
    public void UpdatePopUpWindow(ulong id, EventState state)
    {
        bool isEquip = EventState.Equip == state;

        // OnClickYes reads _state and _pet, so this method must run before the popup's Yes button
        // can be used.
        _state = state;

        _pet = GameData.Instance.GetPet(id);

        _titleText.text = $"{(isEquip ? OMTUtility.GetGameString(105000130) : OMTUtility.GetGameString(105000131))}\n{_pet.name}";

        _typeText.text = OMTUtility.GetGameStringFormat(105000149, _pet.type.ToString());

        _mainImage.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>($"UI/Icon/{_pet.petId:D10}");

        // "0" rounds to a whole number (120.6 shows 121), while "0.00" keeps two decimals (1.5
        // shows 1.50).
        _hp.text = OMTUtility.GetGameStringFormat(100010001, _pet.MaxHp.ToString("0"));
        _attackPower.text = OMTUtility.GetGameStringFormat(101000020, _pet.AttackPower.ToString("0.00"));
        _attackSpeed.text = OMTUtility.GetGameStringFormat(101000021, _pet.AttackSpeed.ToString("0.00"));
        _attackRange.text = OMTUtility.GetGameStringFormat(101000022, _pet.AttackRange.ToString());
    }
    #endregion
}
