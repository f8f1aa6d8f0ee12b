/*
 * Each frame maps the main camera's x position, clamped to ±_cameraXLimit, onto 0 to 1 and shows
 * the sprite at the matching index of _backgroundSprites.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 카메라의 위치와 게임화면의 길이에 따라 바뀌는 배경
/// </summary>
public class FlowBackgroundView : thelab.mvc.View
{
    [SerializeField]
    private float _cameraXLimit;

    [SerializeField]
    private Sprite[] _backgroundSprites;

    /// <summary>
    /// This index is overwritten every frame, so its serialized starting value is never shown.
    /// </summary>
    [SerializeField]
    private int _currentIndex = 50;

    [SerializeField]
    [Range(0f,1f)]
    private float _spritePosition = 0.5f;

    private Image _imageComponent;
    private Camera _targetCamera;

    void Awake()
    {
        _imageComponent = GetComponent<Image>();

        _targetCamera = Camera.main;
    }


    void Update()
    {
        UpdateBackground();
    }

    void UpdateBackground()
    {
        UpdateSpritePosition();

        // With 5 sprites and a position of 0.5, Lerp gives 2, so sprite 2 is shown.
        _currentIndex = Mathf.RoundToInt(Mathf.Lerp(0, _backgroundSprites.Length - 1, _spritePosition));

        _imageComponent.sprite = _backgroundSprites[_currentIndex];
    }

    void UpdateSpritePosition()
    {
        if (_targetCamera == null)
        {
            return;
        }

        float xPos = _targetCamera.transform.position.x;

        xPos = Mathf.Clamp(xPos, -_cameraXLimit, _cameraXLimit);

        // With a limit of 10, x of -10 gives 0, x of 0 gives 0.5 and x of 5 gives 0.75.
        xPos = (xPos - (-_cameraXLimit)) / (_cameraXLimit * 2f);

        _spritePosition = Mathf.Clamp(xPos, 0f, 1f);
    }


}
