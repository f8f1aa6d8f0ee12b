/*
 * Shows the user's auto-mode state on a button. The background and the second description are
 * visible only while auto mode is on, and a disadvantage note appears only when the user's
 * VipLevel is below 1.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using thelab.mvc;

public class UIAutoButtonView : View
{
    private Transform _stateBackground;
    private TextMeshProUGUI _disadvantageText;
    private TextMeshProUGUI _description2Text;

    private bool _isOn;
    
    private void Awake()
    {
        _stateBackground = transform.Find("Background");
        _disadvantageText = transform.Find("DescriptionBackground/Disadvantage").GetComponent<TextMeshProUGUI>();
        _description2Text = transform.Find("Description2").GetComponent<TextMeshProUGUI>();
        
        _description2Text.text = OMTUtility.GetGameString(101000003) + "\n" + OMTUtility.GetGameString(101000004);
        UpdateAutoMode();
    }

    public void UpdateAutoMode()
    {
        _isOn = User.Instance.IsAutoMode;
        _description2Text.gameObject.SetActive(_isOn);
        _stateBackground.gameObject.SetActive(_isOn);
        // The note's parent panel is toggled so the panel and text appear together; for example,
        // auto on with VipLevel 0 shows it, while VipLevel 1 hides it.
        _disadvantageText.transform.parent.gameObject.SetActive(_isOn && User.Instance.VipLevel < 1);

        if (User.Instance.VipLevel < 1 && _isOn)
        {
            _disadvantageText.text = OMTUtility.GetGameStringFormat(101000038, GameData.AutoModeDisadvantageRate);
        }
    }

    public void ToggleAutoMode()
    {
        // Only sends the notification; the view changes only when UpdateAutoMode is called again.
        Notify("automode.button@click");
    }
}
