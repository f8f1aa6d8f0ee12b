/*
 * Drives one character slot in a lobby carousel, where a single FocusAmount value sets the slot's
 * gray shading, transparency, locked-sign transparency and scale together. Awake caches the
 * components and clones the image material so each slot has its own gray parameter, and OnDestroy
 * frees that clone. FocusAmount therefore must not be set before Awake has run. The Locked flag
 * shows or hides the locked sign, and in the editor it also decides whether the slot is
 * interactable.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMainLobbyCharacterSlot : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup _lockedSign;

    private Image _image; // 배경 색 변화 추적용
    private CanvasGroup _canvasGroup;
    private Material _material;

    #region 포커스 값
    private float _focusAmount;
    private bool _outFocused;
    #endregion

    [SerializeField]
    private bool _locked;
    [Range(0f, 1f)]
    public float focusedAlpha =1;
    [Range(0f, 1f)]
    public float unfocusedAlpha = .5f;
    public float focusedScale = 1f;
    public float unfocusedScale = .7f;
    [SerializeField][Header("만약 이 값이 0보다 작다면, SiblingIndex 값을 덮어씌웁니다.")]
    private int _bodyId = -1;

    /// <summary>
    /// Falls back to the slot's position among its siblings only when the serialized value is
    /// exactly -1, then keeps that index. Any other value, including other negatives, is returned
    /// as set.
    /// </summary>
    public int BodyId
    { get{
        if (_bodyId == -1)
        {
            _bodyId = transform.GetSiblingIndex();
        }
        return _bodyId;
        }
    }
    public RectTransform rectTransform { get; private set; }
    public Image image
    {
        get { return _image; }
    }

    public bool Locked
    {
        get { return _locked; }
        set {
            _locked = value;
            if (_lockedSign.gameObject.activeSelf != _locked)
                _lockedSign.gameObject.SetActive(_locked);
        }
    }


    private void Reset()
    {
        _lockedSign = transform.Find("Locked").GetComponent<CanvasGroup>();
    }

    private void Awake()
    {
        LoadComponents();
        // Without this clone, SetFloat in FocusAmount would change the shared material of every
        // image that uses it.
        Material instancedMaterial = Instantiate(_image.material);
        _image.material = instancedMaterial;
        _material = _image.material;
    }
    
    private void OnValidate()
    {
        // OnValidate can run in the editor before Awake, so the components are loaded here when
        // they are not yet cached.
        if (rectTransform == null)
            LoadComponents();
        _canvasGroup.interactable = (!_locked);
    }
    private void OnDestroy()
    {
        // The material cloned in Awake belongs to this slot alone.
        Destroy(_material);
        _material = null;
    }

    #region 포커스 관련 코드
    public float FocusAmount
    {
        get{ return _focusAmount; }
        set {
            _focusAmount = value;
            // This is true only when the amount is negative, and such a slot gets full gray and
            // zero alpha. Mathf.Lerp clamps its factor to 0..1, so with the default settings a
            // value of 0.5 gives alpha 0.75, locked-sign alpha 0.25, scale 0.85 and gray 0.5.
            _outFocused = (0f > _focusAmount && _focusAmount < 1f);

            _material.SetFloat("_GrayAmount", (_outFocused) ? 1f : 1f - _focusAmount);
            _canvasGroup.alpha = (_outFocused) ? 0f : Mathf.Lerp(unfocusedAlpha, focusedAlpha, _focusAmount);
            _lockedSign.alpha = (_outFocused) ? 0f : Mathf.Lerp(unfocusedAlpha - 1f, focusedAlpha, _focusAmount);
            transform.localScale = (Vector3.one * Mathf.Lerp(unfocusedScale, focusedScale, _focusAmount));
        }
    }
    #endregion


    private void LoadComponents()
    {
        _image = GetComponent<Image>();
        _canvasGroup = GetComponent<CanvasGroup>();
        rectTransform = transform as RectTransform;
    }
}
