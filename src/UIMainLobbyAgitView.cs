using System;
using LorsaRio.AssetBundles;
using UnityEngine;

/// <summary>
/// The personal agit (hideout) of the lobby: the equipped pets play their lobby animations on the
/// stage, and the agit's buttons are hidden while another lobby screen covers it.
/// </summary>
public class UIMainLobbyAgitView : thelab.mvc.View<MainLobbyApplication>
{
    private Transform _buttons;
    private Animator[] _petAnimators;

    /// <summary>
    /// The controller also calls in while the agit is hidden and has never woken, so the children
    /// are looked up on first use instead of in Awake.
    /// </summary>
    private void LoadComponents()
    {
        if (_buttons != null)
        {
            return;
        }
        _buttons = transform.Find("Buttons");
        // One stage slot per pet type, named after the type (PetSlot/A ... PetSlot/D).
        _petAnimators = new Animator[Enum.GetValues(typeof(Pet.PetType)).Length];
        for (int i = 0; i < _petAnimators.Length; i++)
        {
            _petAnimators[i] = transform.Find("PetSlot/" + ((Pet.PetType)i).ToString()).GetComponent<Animator>();
        }
    }

    public void SetButtonActive(bool active)
    {
        LoadComponents();
        _buttons.gameObject.SetActive(active);
    }

    /// <summary>
    /// Shows each equipped pet with its lobby animator (the same one the pet screen uses) and
    /// hides the slots of types with nothing equipped.
    /// </summary>
    public void SetEquippedPetAnimators()
    {
        LoadComponents();
        for (int i = 0; i < _petAnimators.Length; i++)
        {
            Pet pet = GameData.Instance.GetEquippedPet((Pet.PetType)i);
            _petAnimators[i].gameObject.SetActive(pet != null);
            if (pet != null)
            {
                _petAnimators[i].runtimeAnimatorController = CRAssetBundleManager.LoadAssetPreloaded<AnimatorOverrideController>(string.Format("Animators/Pet/MainLobby/{0:D10}", pet.petId + 5000000));
            }
        }
    }
}
