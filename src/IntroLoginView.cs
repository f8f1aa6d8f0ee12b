/*
 * Fills the title and the Google, Guest and Facebook button labels in Awake. Each label's text
 * comes from GameData.StringsWithoutAssetBundle, looked up by an ID set in the inspector.
 */
using UnityEngine;
using thelab.mvc;
using TMPro;
using DG.Tweening;

public class IntroLoginView : View<IntroApplication>
{
    /// <summary>
    /// These IDs are keys into GameData.StringsWithoutAssetBundle.
    /// </summary>
    [SerializeField] private ulong _titleTextID;
    [SerializeField] private ulong _googleTextID;
    [SerializeField] private ulong _guesTextID;
    [SerializeField] private ulong _facebookTextID;

    private TextMeshProUGUI _titleText;
    private TextMeshProUGUI _googleText;
    private TextMeshProUGUI _guestText;
    private TextMeshProUGUI _fbText;

    private void Awake()
    {
        // The child paths must match the hierarchy. Otherwise Find returns null and the
        // GetComponent call throws.
        _titleText = transform.Find("Title").GetComponent<TextMeshProUGUI>();
        _titleText.text = GameData.StringsWithoutAssetBundle[_titleTextID];

        _googleText = transform.Find("Layout/Google/Label").GetComponent<TextMeshProUGUI>();
        _googleText.text = GameData.StringsWithoutAssetBundle[_googleTextID];

        _guestText = transform.Find("Layout/Guest/Label").GetComponent<TextMeshProUGUI>();
        _guestText.text = GameData.StringsWithoutAssetBundle[_guesTextID];

        _fbText = transform.Find("Layout/Facebook/Label").GetComponent<TextMeshProUGUI>();
        _fbText.text = GameData.StringsWithoutAssetBundle[_facebookTextID];
    }
}
