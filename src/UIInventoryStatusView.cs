/*
 * Shows the character's equipped costume, force metal and pets, plus class name and progress text,
 * and rebuilds all of it on each enable. UpdateView first resolves any widget not set in the
 * inspector. It then fills each equipment slot through the slot's fill calls and disables a slot
 * when nothing is equipped in it.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class UIInventoryStatusView : thelab.mvc.View<MainLobbyApplication>
{
    public Image frontImage;

    public UIInventoryItemElement equippedCostumeUI;
    public UIInventoryItemElement equippedMetalUI;
    public TextMeshProUGUI ConsumeMetalUI;
    public UIInventoryItemElement[] equippedPetUI;
    public TextMeshProUGUI classNameText;
    public TextMeshProUGUI classInfoText;

    void OnEnable()
    {
        UpdateView();
    }

    /// <summary>
    /// Only fields that are still unassigned are looked up, so references set in the inspector take
    /// precedence and repeated calls skip the search.
    /// </summary>
    private void LoadComponents()
    {
        if (!frontImage)
        {
            frontImage = transform.Find("Character").GetComponent<Image>();
        }

        if (!equippedCostumeUI)
        {
            equippedCostumeUI = transform.Find("EquippedCostume").GetComponent<UIInventoryItemElement>();
        }

        if (!equippedMetalUI)
        {
            equippedMetalUI = transform.Find("EquippedMetal").GetComponent<UIInventoryItemElement>();
        }

        if (!ConsumeMetalUI)
        {
            ConsumeMetalUI = transform.Find("EquippedMetal/SubText").GetComponent<TextMeshProUGUI>();
        }

        if (equippedPetUI == null || equippedPetUI.Length < 1)
        {
            // Creates one pet slot per Pet.PetType value. Slot i is found by "EquippedPet"
            // followed by the name of enum value i.
            equippedPetUI = new UIInventoryItemElement[System.Enum.GetValues(typeof(Pet.PetType)).Length];

            for (int i = 0; i < equippedPetUI.Length; ++i)
            {
                equippedPetUI[i] = transform.Find("EquippedPet" + ((Pet.PetType)i).ToString()).GetComponent<UIInventoryItemElement>();
            }
        }

        if (!classNameText)
        {
            classNameText = transform.Find("ClassNameText").GetComponent<TextMeshProUGUI>();
        }

        if (!classInfoText)
        {
            classInfoText = transform.Find("ClassInfoText").GetComponent<TextMeshProUGUI>();
        }
    }

    public void UpdateView()
    {
        LoadComponents();

        // 코스튬 갱신
        Costume equippedCostume = GameData.Instance.GetEquippedCostume();
        // The large character image and the costume slot both use the costume id padded to ten
        // digits.
        frontImage.sprite = LorsaRio.AssetBundles.CRAssetBundleManager.LoadAssetPreloaded<Sprite>(string.Format("UI/MainLobby/Costume/{0:D10}", equippedCostume.Id));
        equippedCostumeUI.UpdateElement(UIInventoryItemElement.ElementType.Costume, equippedCostume.Id, false, true, "lv " + equippedCostume.Level,
            LorsaRio.AssetBundles.CRAssetBundleManager.LoadAssetPreloaded<Sprite>(string.Format("UI/Icon/{0:D10}", equippedCostume.Id)), false);

        // 메탈 갱신
        ulong equippedForceMetalId = User.Instance.GetEquippedForceMetalId(User.Instance.BodyId);

        // An id of 0 means no metal is equipped. The slot is blanked, and the consumption shown is
        // that of the default force metal for the current body.
        if (equippedForceMetalId == 0)
        {
            equippedMetalUI.UpdateElement(false);
            ConsumeMetalUI.text = "X " + GameData.Instance.ForceMetals[GameData.DefaultForceMetalId].Consumptions[User.Instance.BodyId].ToString();
        }
        else
        {
            // The equipped metal uses the numeric-id fill, so a click on this slot notifies with
            // that id directly.
            equippedMetalUI.UpdateElement(UIInventoryItemElement.ElementType.Normal, equippedForceMetalId, false, true,
                            User.Instance.GetQuantityOfItem(equippedForceMetalId).ToString() + " 개",
                            LorsaRio.AssetBundles.CRAssetBundleManager.LoadAssetPreloaded<Sprite>(string.Format("UI/Icon/{0:D10}", GameData.Instance.GetItem(equippedForceMetalId).IconId)), false);
            ConsumeMetalUI.text = "X " + GameData.Instance.GetForceMetal(equippedForceMetalId).Consumptions[User.Instance.BodyId];
        }

        // 펫 갱신
        for (int i = 0; i < equippedPetUI.Length; ++i)
        {
            // A pet type with no equipped pet gets a blanked slot, which also blocks its clicks.
            Pet pet = app.model.GameData.GetEquippedPet((Pet.PetType)i);

            if (pet == null)
            {
                equippedPetUI[i].UpdateElement(false);
                continue;
            }

            equippedPetUI[i].UpdateElement(UIInventoryItemElement.ElementType.Pet, pet.petId, false, true, "lv " + pet.Level,
                        LorsaRio.AssetBundles.CRAssetBundleManager.LoadAssetPreloaded<Sprite>(string.Format("UI/Icon/{0:D10}", pet.petId)), false);
        }

        // The class name depends on the chapter, and the info line is formatted from the act,
        // chapter and level.
        ClassNameInfo classNameInfo = app.model.GameData.GetClassNameInfo(app.model.User.Chapter);
        classNameText.text = classNameInfo.name;

        classInfoText.text = OMTUtility.GetGameStringFormat(105000009, app.model.User.Act, app.model.User.Chapter, app.model.User.Level);
    }
}
