using UnityEngine;
using thelab.mvc;

public class UIMainLobbyCreatorsView : View<MainLobbyApplication>
{
    [SerializeField]
    private GameObject _specialThanksScrollView;
    [SerializeField]
    private GameObject _honoraryMemberScrollView;

    /// <summary>
    /// The toggle state shows or hides the special thanks list.
    /// </summary>
    public void OnSpecialThanks(bool _isOn)
    {
        _specialThanksScrollView.SetActive(_isOn);
    }
    /// <summary>
    /// The toggle state shows or hides the honorary member list.
    /// </summary>
    public void OnHonoraryMembers(bool _isOn)
    {
        _honoraryMemberScrollView.SetActive(_isOn);
    }
}
