/*
 * Drives a horizontally snapping carousel of character slots, each showing the sprite of that
 * character's equipped costume. On every frame, Update measures how far each slot sits from the
 * visible center. It uses that distance to set the slot's scale, transparency, gray amount and
 * animation components. It also copies the current snap page into User.BodyId. On the first frame,
 * the carousel jumps to the user's saved BodyId.
 */
using thelab.mvc;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using System.Collections.Generic;
using LorsaRio.AssetBundles;

public class UIMainLobbyScrollView : View<MainLobbyApplication>
{
    int _currentPage;
    RectTransform _content;
    HorizontalScrollSnap _scrollSnap;

    /// <summary>
    /// Both values move the measured slot positions into the same space as the content offset. They
    /// must match the layout's left padding and the slot spacing beyond one page step.
    /// </summary>
    public float layoutLeftPadding = 50;
    public float costumePositionOffset = 105;
    List<CostumeSlotUIGroup> _costumeSlotList = new List<CostumeSlotUIGroup>();
    private bool _isStartPage = true;

    public ulong SelectedCostumeId { get; set; }

    private void Awake()
    {
        _scrollSnap = GetComponent<HorizontalScrollSnap>();
        _content = GetComponent<ScrollRect>().content;

        _costumeSlotList = new List<CostumeSlotUIGroup>();

        for (int i = 0; i < _content.childCount; ++i)
        {
            // Slots must be named Character0, Character1 and so on without gaps. The list index i
            // is used right after Add, so a missing name would make that index point past the last
            // slot.
            Transform t = _content.Find("Character" + i);
            
            if (t != null)
            {
                _costumeSlotList.Add(new CostumeSlotUIGroup(t));
                Costume c = app.model.GameData.GetEquippedCostume(i);
                // D10 pads the costume id to ten digits, so id 123 loads
                // "UI/MainLobby/Costume/0000000123".
                _costumeSlotList[i].image.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>(string.Format("UI/MainLobby/Costume/{0:D10}", c.Id));
            }

        }
        _currentPage = User.Instance.BodyId;
    }

    public void UpdateCurrentScreen()
    {
        _scrollSnap.GoToScreen(User.Instance.BodyId);
        UpdateCharacterImage();
    }

    public void UpdateCharacterImage()
    {
        for (int i = 0; i < _costumeSlotList.Count; i++)
        {
            Costume c = GameData.Instance.GetEquippedCostume(i);
            _costumeSlotList[i].image.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>(string.Format("UI/MainLobby/Costume/{0:D10}", c.Id));
        }
    }

    private void Update()
    {
        // Runs once. It jumps to the saved body page and records the page reported afterward as
        // the baseline, so the check at the end of Update compares against it.
        if(_isStartPage)
        {
            UpdateCurrentScreen();
            _currentPage = _scrollSnap.CurrentPage;
            _isStartPage = false;
            
        }

        float visibleWorldX = Mathf.Abs(_content.localPosition.x - (_scrollSnap.PageStep + costumePositionOffset)) + (_scrollSnap.PageStep + costumePositionOffset);

        for (int i = 0; i < _costumeSlotList.Count; ++i)
        {
            float worldX = _costumeSlotList[i].image.rectTransform.anchoredPosition.x - _costumeSlotList[i].image.rectTransform.sizeDelta.x * 0.5f - layoutLeftPadding + (_scrollSnap.PageStep + costumePositionOffset);
            float distance = Mathf.Abs(worldX - visibleWorldX);
            // deltaResult is the slot's distance from center in units of one slot step (PageStep +
            // costumePositionOffset), rounded to two decimals. At 0 the slot is full size, opaque
            // and in full color. At 0.75 it has scale 0.775, alpha 0.5 and gray 0.75. From 1 up it
            // has scale 0.7, alpha 0 and gray 1, because Mathf.Lerp clamps its factor.
            float deltaResult = distance / (_scrollSnap.PageStep + costumePositionOffset);
            deltaResult = Mathf.Round(deltaResult * 100.0f) / 100.0f;
            
            _costumeSlotList[i].transform.localScale = Vector3.one * Mathf.Lerp(1.0f, 0.7f, deltaResult);
            _costumeSlotList[i].image.color = new Color(1.0f, 1.0f, 1.0f, Mathf.Lerp(1.0f, 0.0f, Mathf.Clamp((deltaResult - 0.5f) * 2.0f, 0.0f, 1.0f)));
            _costumeSlotList[i].material.SetFloat("_GrayAmount", Mathf.Clamp(deltaResult, 0.0f, 1.0f));

            if(_costumeSlotList[i].tweenManager != null)
            {
                // The two thresholds are complementary, so at any distance exactly one of the
                // tween manager and the color tracer is enabled.
                _costumeSlotList[i].tweenManager.enabled = deltaResult < 0.7f;
            }

            if(_costumeSlotList[i].colorTracer != null)
            {
                _costumeSlotList[i].colorTracer.enabled = deltaResult >= 0.7f;
            }
           
           
        }

        if (_scrollSnap.CurrentPage != _currentPage)
        {
            UpdateUserBodyID();
            UpdateCharacterImage();
            _currentPage = _scrollSnap.CurrentPage;
        }
    }

    public void UpdateUserBodyID()
    {
        int bodyId = _scrollSnap.CurrentPage;
        // Skips the write when the page already matches, so BodyId is assigned only on a real
        // change.
        if (User.Instance.BodyId == bodyId)
            return;
        User.Instance.BodyId = bodyId;
    }

}

/// <summary>
/// Groups the components of one carousel slot. The tween manager and color tracer come from the
/// first child and stay null when the slot has no children.
/// </summary>
internal class CostumeSlotUIGroup
{
    public Transform transform;
    public Image image;
    public DG.Tweening.DOTweenVisualManager tweenManager;
    public UIImageColorTracer colorTracer;
    public Material material;

    public CostumeSlotUIGroup(Transform transform)
    {
        this.transform = transform;
        if (transform != null)
        {
            this.image = transform.GetComponent<Image>();
            // Each slot gets its own copy of the material, so setting _GrayAmount on one slot does
            // not gray every image that shares the original material.
            this.image.material = UnityEngine.Object.Instantiate(image.material);
            material = this.image.material;
            if (transform.childCount > 0)
            {
                this.tweenManager = transform.GetChild(0).GetComponent<DG.Tweening.DOTweenVisualManager>();
                this.colorTracer = transform.GetChild(0).GetComponent<UIImageColorTracer>();
            }
        }
          
    }

}
