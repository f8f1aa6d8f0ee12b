using thelab.mvc;
using LorsaRio.AssetBundles;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Confirmation popup for equipping one costume from the inventory; Yes sends the costume id and
/// the popup closes itself.
/// </summary>
public class UIMainLobbyCostumeEquipPopView : View<MainLobbyApplication>
{
    public enum EventState
    {
        Equip
    }

    private TextMeshProUGUI _titleText;
    private TextMeshProUGUI _statText;
    private Image _mainImage;

    private Costume _costume;

    private void Awake()
    {
        _titleText = transform.Find("Window/TitleText").GetComponent<TextMeshProUGUI>();
        _statText = transform.Find("Window/StatText").GetComponent<TextMeshProUGUI>();
        _mainImage = transform.Find("Window/MainImage").GetComponent<Image>();
    }

    private void OnEnable()
    {
        // Cancel is the back/exit handler while open; OnDisable pops it.
        app.model.ExitFunctionStack.Push(OnClickCancel);
    }

    private void OnDisable()
    {
        app.model.ExitFunctionStack.Pop();
    }

    public void OnClickYes()
    {
        Notify(MainLobbyEventKey.CostumeEventClick, _costume.Id);
        gameObject.SetActive(false);
    }

    public void OnClickCancel()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Must be called before the popup is shown; OnClickYes sends the costume last set here.
    /// </summary>
    public void UpdatePopUpWindow(ulong costumeId, EventState state)
    {
        _costume = GameData.Instance.GetCostume(costumeId);

        _titleText.text = string.Format("{0}\n{1}", OMTUtility.GetGameString(105000130), _costume.Name);
        _mainImage.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>(string.Format("UI/Icon/{0:D10}", _costume.Id));

        _statText.text = UIMainLobbyCostumeInfoView.GetStatText(_costume, Mathf.Max(1, _costume.Level));
    }
}
