/*
 * Tints the Image on this object with the shared scene UI color each time the object is enabled,
 * and again in the editor whenever its values are validated.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISceneColorHelper : MonoBehaviour
{
    private Image _targetGraphic;

    private void LoadComponents()
    {
        if (this._targetGraphic == null)
        {
            this._targetGraphic = base.GetComponent<Image>();
        }
    }

    private void Awake()
    {
        this.LoadComponents();
    }

    private void OnEnable()
    {
        this._targetGraphic.color = OMTUtility.UISceneColor;
    }

    private void OnValidate()
    {
        this.LoadComponents();
        this._targetGraphic.color = OMTUtility.UISceneColor;
    }
}
