using UnityEngine;

/// <summary>
/// Hit flash of a sprite: the renderer's material blends toward flashColor by FlashAmount
/// (shader properties _FlashColor and _FlashAmount), and the amount fades back to 0 over time.
/// </summary>
public class SpriteFlash : MonoBehaviour
{
    public Color flashColor = Color.white;

    /// <summary>
    /// Flash amount lost per second.
    /// </summary>
    private const float FadeSpeed = 5f;

    private float _flashAmount;
    private Material _material;

    /// <summary>
    /// 0 to 1; set to 1 on a hit.
    /// </summary>
    public float FlashAmount
    {
        set
        {
            _flashAmount = Mathf.Clamp01(value);
            ApplyFlash();
        }
    }

    public void SetFlashColor(Color color)
    {
        flashColor = color;
        ApplyFlash();
    }

    private void Awake()
    {
        _material = GetComponentInChildren<Renderer>().material;
        ApplyFlash();
    }

    private void Update()
    {
        if (_flashAmount > 0f)
        {
            _flashAmount = Mathf.Max(0f, _flashAmount - FadeSpeed * Time.deltaTime);
            ApplyFlash();
        }
    }

    private void ApplyFlash()
    {
        // Values set before Awake are applied there.
        if (_material == null)
        {
            return;
        }
        _material.SetColor("_FlashColor", flashColor);
        _material.SetFloat("_FlashAmount", _flashAmount);
    }
}
