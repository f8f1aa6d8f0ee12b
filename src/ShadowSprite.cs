using UnityEngine;

/// <summary>
/// Fake shadow made by OMTUtility.AttachShadow: keeps its SpriteRenderer showing the parent's
/// current sprite, so the shadow follows the parent's animation.
/// </summary>
public class ShadowSprite : MonoBehaviour
{
    private SpriteRenderer _shadowRenderer;
    private SpriteRenderer _sourceRenderer;

    public bool IsVisible
    {
        set { _shadowRenderer.enabled = value; }
    }

    private void Awake()
    {
        _shadowRenderer = GetComponent<SpriteRenderer>();
        _sourceRenderer = transform.parent.GetComponent<SpriteRenderer>();
    }

    private void LateUpdate()
    {
        if (_sourceRenderer != null)
        {
            _shadowRenderer.sprite = _sourceRenderer.sprite;
        }
    }
}
