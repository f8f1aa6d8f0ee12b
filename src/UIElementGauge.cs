/*
 * Draws a value as a row of spawned element images, such as a segmented bar. Awake loads the
 * element prefab and spawns ElementCount copies as children. UpdateGauge then shows the first
 * floor(current / max × count) of them. Setting CurrentValue or MaxValue redraws with a
 * shrink-and-fade tween on elements that turn off, while SetGauge redraws at once. Changing
 * ElementCount rebuilds the children before redrawing.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using LorsaRio.AssetBundles;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class UIElementGauge : MonoBehaviour
{

    private Vector3 _elementImageOriginalScale;
    private Color _elementImageOriginalColor;
    private GameObject _elementPrefab;

    [SerializeField]
    private string _elementPath = string.Empty;
    private double _dCurrentValue = 1;
    private double _dMaxValue = 1;

    [SerializeField]
    private int _elementCount = 20;
    
    private List<Transform> _elementsList = new List<Transform>();
    private List<Image> _elementImageList = new List<Image>();
    /// <summary>
    /// Images listed here skip the hide tween in UpdateGauge.
    /// </summary>
    private HashSet<Image> _animatingImages = new HashSet<Image>();

    public double CurrentValue
    {

        get { return _dCurrentValue; }
        set
        {
            _dCurrentValue = value;
            UpdateGauge();
        }
    }

    public double MaxValue
    {
        get { return _dMaxValue; }
        set
        {
            _dMaxValue = value;
            UpdateGauge();
        }
    }
    
    public int ElementCount
    {
        get { return _elementCount; }
        set
        {
            _elementCount = value;
            SetElementCountsToMaxCount();
            UpdateGauge();
        }
    }

    public RectTransform rectTransform { get; private set; }

    private void Awake()
    {
        rectTransform = transform as RectTransform;
        LoadElementPrefab();
        SetElementCountsToMaxCount();
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    public void SetGauge(double current, double max)
    {
        _dCurrentValue = current;
        _dMaxValue = max;
        // Sets both values before a single redraw without tweens, so no in-between ratio is ever
        // drawn.
        UpdateGauge(false);
    }

    public void UpdateGauge(bool animate = true)
    {
        double ratio = _dCurrentValue / _dMaxValue;
        // For example, current 30, max 100 and 20 elements give a ratio of 0.3 and 6 shown
        // elements, indices 0 to 5.
        int numViewedImage = (int)Math.Floor(ratio * _elementCount);

        if (!animate)
        {
            StopAllCoroutines();
        }


        for (int i = 0; i < _elementImageList.Count; i++)
        {
            bool toView = numViewedImage > i;

            // Only an element still visible in the hierarchy gets the hide tween; it stays enabled
            // while it scales to 3 and fades to clear over 0.5 seconds.
            if (_elementImageList[i].gameObject.activeInHierarchy && !toView && animate)
            {
                if (!_animatingImages.Contains(_elementImageList[i])) {

                    _elementImageList[i].transform.DOScale(3f, 0.5f).SetEase(Ease.InBack);
                    _elementImageList[i].DOColor(Color.clear, 0.5f).SetEase(Ease.InBack);
                }

            }
            else
            {
                _elementImageList[i].enabled = toView;
                if (toView)
                {
                    // Killing with complete set to true finishes any hide tween at once; the
                    // prefab's color and scale are then restored, so a re-shown element looks
                    // untouched.
                    _elementImageList[i].DOKill(true);
                    _elementImageList[i].transform.DOKill(true);
                    _elementImageList[i].color = _elementImageOriginalColor;
                    _elementImageList[i].transform.localScale = _elementImageOriginalScale;
                }
            }
        }

    }

    private void LoadElementPrefab()
    {

        _elementPrefab = CRAssetBundleManager.LoadAssetPreloaded<GameObject>(_elementPath);

        if (_elementPrefab == null)
        {
            Debug.LogWarning("Can not found Hp Element Prefab. Check your Element path.");
            return;
        }
            
        var image = _elementPrefab.GetComponentInChildren<Image>();
        // The prefab's first child Image supplies the color and scale that UpdateGauge restores on
        // shown elements.
        _elementImageOriginalScale = image.transform.localScale;
        _elementImageOriginalColor = image.color;
        print(_elementImageOriginalColor + " :: " + _elementImageOriginalScale);
    }

    private void SetElementCountsToMaxCount()
    {

        // 현재 원소의 개수가 설정된 원소의 개수와 같다면 리턴하고,
        // 현재 원소의 개수가 설정된 원소의 개수보다 많다면 설정된 원소의 개수까지 하나씩 삭제.
        if (_elementsList.Count > _elementCount)
        {
            // Surplus elements are taken from the start of the list; for example, 25 elements and
            // a count of 20 remove and destroy indices 4 down to 0.
            int iCount = _elementsList.Count - _elementCount;
            for (int i = iCount - 1; i >= 0; i--)
            {
                Transform backElement = _elementsList[i];
                _elementsList.RemoveAt(i);
                Destroy(backElement.gameObject);
            }
        }

        // 현재 원소의 개수가 설정된 원소의 개수보다 적다면,
        // 설정된 원소의 개수만큼 원소 생성
        if (_elementsList.Count < _elementCount && _elementPrefab != null)
        {
            int numNewElementNeed = _elementCount - _elementsList.Count;
            for (int i = 0; i < numNewElementNeed; i++)
            {
                Transform newElement = SpawnHpElement();
                _elementsList.Add(newElement);
            }
        }

        if (_elementsList.Count > 0)
        {
            for (int i = 0; i < _elementsList.Count; i++)
            {
                // Sibling order is matched to list order, so element i is the i-th child of the
                // gauge.
                _elementsList[i].transform.SetSiblingIndex(i);
            }
        }
        // The image list is rebuilt from each element's first child Image, so UpdateGauge indexes
        // the same order.
        _elementImageList.Clear();

        for (int i = 0; i < _elementsList.Count; i++)
        {
            _elementImageList.Add(_elementsList[i].GetComponentInChildren<Image>());
        }


    }

    private Transform SpawnHpElement()
    {
        // Returns null without a prefab; the caller only spawns when a prefab is loaded.
        if (_elementPrefab == null) return null;

        GameObject go = Instantiate(_elementPrefab);

        Vector3 scale = go.transform.localScale;

        go.transform.SetParent(transform);
        go.transform.localPosition = Vector3.zero;
        go.transform.localEulerAngles = Vector3.zero;
        // The scale is reapplied because SetParent keeps world scale by default, which can change
        // the local scale under a scaled parent.
        go.transform.localScale = scale;

        RectTransform tr = go.GetComponent<RectTransform>();
        tr.anchoredPosition3D = Vector3.zero;

        return go.transform;

    }
}
