using DG.Tweening;
using LorsaRio.AssetBundles;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scenario cutscene of the main game, shown once per chapter or user level that has an entry in
/// GrowthModeCutsceneInfo. Its pages (image and text) enter with their tween; a tap finishes the
/// tween or goes to the next page, and after the last page the cutscene is recorded as seen.
/// </summary>
public class GrowthCutsceneView : thelab.mvc.View<MainGameApplication>
{
    private Image _image;
    private TextMeshProUGUI _text;
    private Vector3 _imagePosition;
    private GrowthModeCutsceneInfo _info;
    private int _page;

    private void Awake()
    {
        _image = transform.Find("Image").GetComponent<Image>();
        _text = transform.Find("Text").GetComponent<TextMeshProUGUI>();
        _imagePosition = _image.transform.localPosition;
    }

    private void Start()
    {
        // Hidden unless a cutscene opened it.
        if (_info == null)
        {
            gameObject.SetActive(false);
        }
    }

    public void ShowScenarioCutsceneChapter()
    {
        Show(GameData.Instance.GetGrowthModeCutsceneInfo(GrowthModeCutsceneInfo.EntryCondition.Chapter, (ulong)User.Instance.Chapter));
    }

    public void ShowScenarioCutsceneUserLevel()
    {
        Show(GameData.Instance.GetGrowthModeCutsceneInfo(GrowthModeCutsceneInfo.EntryCondition.Level, (ulong)User.Instance.Level));
    }

    /// <summary>
    /// Full-screen button: completes the entering page, or moves on.
    /// </summary>
    public void OnClickNext()
    {
        if (_info == null)
        {
            return;
        }
        if (_image.transform.DOKill(true) + _image.DOKill(true) > 0)
        {
            return;
        }
        _page++;
        if (_page < _info.ImageNames.Length)
        {
            ShowPage();
        }
        else
        {
            _info.RecordCutsceneKey();
            _info = null;
            gameObject.SetActive(false);
        }
    }

    private void Show(GrowthModeCutsceneInfo info)
    {
        if (info == null || info.ContainsRecord())
        {
            return;
        }
        _info = info;
        _page = 0;
        gameObject.SetActive(true);
        ShowPage();
    }

    private void ShowPage()
    {
        _image.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>("scenarioimage", _info.ImageNames[_page]);
        _text.text = _page < _info.DescriptionIds.Length ? OMTUtility.GetGameString(_info.DescriptionIds[_page]) : string.Empty;

        // The lists are separate table columns; a page without a tween entry simply appears.
        Transform imageTransform = _image.transform;
        imageTransform.localPosition = _imagePosition;
        imageTransform.localScale = Vector3.one;
        _image.color = Color.white;
        if (_page >= _info.TweenTypes.Length || _page >= _info.TweenDurations.Length)
        {
            return;
        }

        float duration = _info.TweenDurations[_page];
        Rect rect = ((RectTransform)imageTransform).rect;
        switch (_info.TweenTypes[_page])
        {
            case GrowthModeCutsceneInfo.EntryTweenType.FromLeft:
                SlideIn(Vector3.left * rect.width, duration);
                break;
            case GrowthModeCutsceneInfo.EntryTweenType.FromRight:
                SlideIn(Vector3.right * rect.width, duration);
                break;
            case GrowthModeCutsceneInfo.EntryTweenType.FromUp:
                SlideIn(Vector3.up * rect.height, duration);
                break;
            case GrowthModeCutsceneInfo.EntryTweenType.FromDown:
                SlideIn(Vector3.down * rect.height, duration);
                break;
            case GrowthModeCutsceneInfo.EntryTweenType.FromCenterBig:
                imageTransform.localScale = Vector3.one * 2f;
                imageTransform.DOScale(1f, duration);
                break;
            case GrowthModeCutsceneInfo.EntryTweenType.FromCenterSmall:
                imageTransform.localScale = Vector3.zero;
                imageTransform.DOScale(1f, duration);
                break;
            case GrowthModeCutsceneInfo.EntryTweenType.FadeIn:
                _image.color = Color.clear;
                _image.DOColor(Color.white, duration);
                break;
        }
    }

    /// <summary>
    /// Moves the image in from its place shifted by offset, along the offset's axis.
    /// </summary>
    private void SlideIn(Vector3 offset, float duration)
    {
        Transform imageTransform = _image.transform;
        imageTransform.localPosition = _imagePosition + offset;
        if (offset.x != 0f)
        {
            imageTransform.DOLocalMoveX(_imagePosition.x, duration);
        }
        else
        {
            imageTransform.DOLocalMoveY(_imagePosition.y, duration);
        }
    }
}
