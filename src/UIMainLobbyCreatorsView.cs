/*
 * Shows or hides the special-thanks and honorary-member scroll views, each from its own handler
 * that takes a toggle's on/off state.
 */
using UnityEngine;
using thelab.mvc;

public class UIMainLobbyCreatorsView : View<MainLobbyApplication>
{
    [SerializeField]
    private GameObject _specialThanksScrollView;
    [SerializeField]
    private GameObject _honoraryMemberScrollView;

    public void OnSpecialThanks(bool isOn)
    {
        _specialThanksScrollView.SetActive(isOn);
    }
    public void OnHonoraryMembers(bool isOn)
    {
        _honoraryMemberScrollView.SetActive(isOn);
    }
}
