/*
 * Level-up confirmation popup for one pet. UpdatePopUpWindow fills a before panel with the pet's
 * current level and stats and an after panel with the next level's values. It also sets the cost
 * and its currency icon. Yes sends the pet in a lobby.pet.levelup notification and closes the
 * popup. Cancel closes it and sends lobby.pet.update. While the popup is active, its cancel
 * handler is on the model's ExitFunctionStack, pushed on enable and popped on disable.
 */
using thelab.mvc;
using LorsaRio.AssetBundles;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIMainLobbyPetLevelupPopView : View<MainLobbyApplication>
{
    #region Variable
    //창 
    private TextMeshProUGUI _titleText;

    //스탯창 
    private TextMeshProUGUI _AfterPetStatText;
    private TextMeshProUGUI _BeforePetStatText;
    private TextMeshProUGUI _AfterPetLevelText;
    private TextMeshProUGUI _BeforePetLevelText;
    private TextMeshProUGUI _costText;
    private TextMeshProUGUI _buttonText;

    private Image _AfterPetImage;
    private Image _BeforePetImage;
    private Image _gemImage;

    private Pet _pet;

    /// <summary>
    /// The cost icon the prefab starts with, cached in Awake so a non-PetCoin pet can get it back
    /// after a PetCoin pet replaced it.
    /// </summary>
    private Sprite _gemSprite = null;
    #endregion

    #region Initializer
    private void Awake()
    {
        _titleText = transform.Find("Window/TitleText").GetComponent<TextMeshProUGUI>();
        // Buttons/0 holds both the price label and its currency icon.
        _costText = transform.Find("Window/Buttons/0/Frame/Text").GetComponent<TextMeshProUGUI>();
        _buttonText = transform.Find("Window/Buttons/0/Text").GetComponent<TextMeshProUGUI>();
        _AfterPetLevelText = transform.Find("Window/Panel1/Image/Text").GetComponent<TextMeshProUGUI>();
        _BeforePetLevelText = transform.Find("Window/Panel0/Image/Text").GetComponent<TextMeshProUGUI>();
        _AfterPetStatText = transform.Find("Window/Panel1/StatText").GetComponent<TextMeshProUGUI>();
        _BeforePetStatText = transform.Find("Window/Panel0/StatText").GetComponent<TextMeshProUGUI>();
        _AfterPetImage = transform.Find("Window/Panel1/Image").GetComponent<Image>();
        _BeforePetImage = transform.Find("Window/Panel0/Image").GetComponent<Image>();
        _gemImage = transform.Find("Window/Buttons/0/Frame/Image").GetComponent<Image>();
        _gemSprite = _gemImage.sprite;
    }

    private void OnEnable()
    {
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
        // Sends the pet stored by the last UpdatePopUpWindow call; closing afterwards pops the
        // exit handler in OnDisable.
        Notify("lobby.pet.levelup", _pet);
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
    public void UpdatePopUpWindow(ulong id)
    {
        _pet = GameData.Instance.GetPet(id);

        _titleText.text = OMTUtility.GetGameStringFormat(105000136, _pet.name);

        // The cost is rounded to a whole number, with no group separators.
        _costText.text = _pet.Cost.ToString("0");

        _buttonText.text = OMTUtility.GetGameString(105000137);

        // Both panels show the same icon; only the level and stat texts differ.
        _AfterPetImage.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>($"UI/Icon/{_pet.petId:D10}");
        _BeforePetImage.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>($"UI/Icon/{_pet.petId:D10}");

        _BeforePetLevelText.text = OMTUtility.GetGameStringFormat(100010042, _pet.Level);
        // For a level 5 pet, the panels read level 5 and level 6.
        _AfterPetLevelText.text = OMTUtility.GetGameStringFormat(100010042, _pet.Level + 1);

        _BeforePetStatText.text = GetDescriptionText(_pet);
        // Next-level values come from the pet's level-based getters.
        _AfterPetStatText.text = GetDescriptionText(_pet, _pet.Level + 1);

        // A PetCoin pet loads its icon from the ui@icon bundle. Any other cost type restores the
        // cached sprite, so the icon does not keep a PetCoin image from an earlier pet.
        if(_pet.costType == Pet.CostType.PetCoin)
        {
            _gemImage.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>("ui@icon", "1605000030");
        }
        else
        {
            if(_gemImage.sprite != _gemSprite)
            {
                _gemImage.sprite = _gemSprite;
            }
        }
    }


    /// <summary>
    /// Same four lines and formats as the pet info view, read from the pet's current stats.
    /// </summary>
    private string GetDescriptionText(Pet pet)
    {
        return OMTUtility.GetGameStringFormat(100010001, pet.MaxHp.ToString("0")) + "\n" +
               OMTUtility.GetGameStringFormat(101000020, pet.AttackPower.ToString("0.00")) + "\n" +
               OMTUtility.GetGameStringFormat(101000021, pet.AttackSpeed.ToString("0.00")) + "\n" +
               OMTUtility.GetGameStringFormat(101000022, pet.AttackRange.ToString()) + "\n";
    }

    /// <summary>
    /// HP, attack power and attack speed are computed for the given level; attack range is read as
    /// is, so it matches in both panels.
    /// </summary>
    private string GetDescriptionText(Pet pet, int level)
    {
        return OMTUtility.GetGameStringFormat(100010001, pet.GetMaxHpToLevel(level).ToString("0")) + "\n" +
               OMTUtility.GetGameStringFormat(101000020, pet.GetAttackPowerToLevel(level).ToString("0.00")) + "\n" +
               OMTUtility.GetGameStringFormat(101000021, pet.GetAttackSpeedToLevel(level).ToString("0.00")) + "\n" +
               OMTUtility.GetGameStringFormat(101000022, pet.AttackRange.ToString()) + "\n";
    }
    #endregion
}
