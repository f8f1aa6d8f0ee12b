/*
 * Colors targetGraphic with onColor or offColor to match the Toggle on the same object. Awake
 * subscribes to the toggle's value changes, and UpdateToggleColor applies the current state on
 * demand.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleColorHelper : MonoBehaviour
{
    private Toggle _toggle;
    public Graphic targetGraphic;
    public Color onColor = new Color(1f, 0.5f, 0f, 0.66f);
    public Color offColor = new Color(0f, 0f, 0f, 0.5f);

    private void Reset()
    {
        targetGraphic = GetComponent<Image>();
    }

    private void Awake()
    {
        _toggle = this.GetComponent<Toggle>();
        this._toggle.onValueChanged.AddListener(this.OnToggleChanged);
    }
    
    public void UpdateToggleColor()
    {
        // Fetches the Toggle here too, so a call made before Awake still works.
        if (_toggle == null)
        {
            _toggle = this.GetComponent<Toggle>();
        }

        targetGraphic.color = (_toggle.isOn) ? this.onColor : this.offColor;
    }

    private void OnToggleChanged(bool isOn)
    {
        this.targetGraphic.color = (isOn) ? this.onColor : this.offColor;
    }
}
