using thelab.mvc;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The lobby's own buttons (enter the endless mode, the notice in the menu, the pet screen), the
    /// inventory tutorial badge, and the pet screen's inspector-wired buttons: its info
    /// panel's event and level-up buttons and the Confirm (0) and Cancel (1) buttons of its popups
    /// (the pet equip popup of the inventory too).
    /// </summary>
    static void MainLobbyBase(GameObject view, GameObject lobby)
    {
        NotifyButton(Object("EnterEndlessButton", lobby), "lobby.enterbutton.endless");
        NotifyButton(lobby.transform.Find("UIMenuPanel/Window/Buttons/Notice").gameObject, "menu.notice.button");
        NotifyButton(lobby.transform.Find("PetButton").gameObject, "lobby.petlobby.button");
        Object("TutorialAlertIcon", lobby.transform.Find("InventoryButton").gameObject).AddComponent<UIMainLobbyTutorialAlertView>().Type = TutorialView.TutorialEvent.Type.Inventory;

        var pet = view.transform.Find("UI Canvas/PetLobby");
        var petLobby = pet.gameObject.AddComponent<PetLobby>();
        pet.gameObject.AddComponent<UIMainLobbyPetPanelView>();
        NotifyButton(Object("BackButton", pet.gameObject), "lobby.backbutton");
        // The info panel's view is added when the pet list first reads it, and wakes then.
        var info = pet.Find("Info");
        Button(info.Find("EventButton").gameObject, () => info.GetComponent<UIMainLobbyPetInfoView>().OnClickEventButton());
        Button(info.Find("LevelUpButton").gameObject, petLobby.LevelupPet);
        Button(info.Find("MainImage/Image").gameObject, () => info.GetComponent<UIMainLobbyPetInfoView>().OnClickPetImage());
        var buy = pet.Find("BuyPopup").gameObject.AddComponent<UIMainLobbyPetBuyPopView>();
        Button(buy.transform.Find("Window/Buttons/0").gameObject, buy.OnClickYes);
        Button(buy.transform.Find("Window/Buttons/1").gameObject, buy.OnClickCancel);
        var levelUp = pet.Find("LevelUpPopup").gameObject.AddComponent<UIMainLobbyPetLevelupPopView>();
        Button(levelUp.transform.Find("Window/Buttons/0").gameObject, levelUp.OnClickYes);
        Button(levelUp.transform.Find("Window/Buttons/1").gameObject, levelUp.OnClickCancel);
        foreach (var equipPopup in new[] { pet.Find("EquipPopup"), view.transform.Find("UI Canvas/Inventory/EquipPetPopup") })
        {
            // The pet screen's and the inventory's equip popups; their views wake when first shown.
            var popup = equipPopup;
            Button(popup.Find("Window/Buttons/0").gameObject, () => popup.GetComponent<UIMainLobbyPetEquipPopView>().OnClickYes());
            Button(popup.Find("Window/Buttons/1").gameObject, () => popup.GetComponent<UIMainLobbyPetEquipPopView>().OnClickCancel());
        }
    }
}
