/*
 * Runs the intro loading screen: it cycles scenario images with captions and shows progress gauges
 * and a skip button. Awake looks up every child UI element by its path in the hierarchy and draws
 * the first scenario element. OnEnable then starts the controller's Initialize coroutine. The
 * public methods let the current scenario step, the gauges, their text and the skip button be
 * changed while loading runs. SkipScenario hands control to the controller's ToMainLobby.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using thelab.mvc;

/// <summary>
/// 인트로 씬 > 에셋 번들 로딩 화면 (aka. 암전되는 화면).
/// </summary>
public class IntroAssetLoadingView : View<IntroApplication>
{
    /// <summary>
    /// One scenario step: the sprite to show, a position, and the id of its caption in
    /// GameData.StringsWithoutAssetBundle.
    /// </summary>
    [Serializable]
    public struct IntroScenarioElement
    {
        public Sprite image;
        public Vector2 position;
        public ulong textId;
    }

    /// <summary>
    /// Scenario steps in display order; Awake indexes this array at once, so it must not be empty.
    /// </summary>
    public IntroScenarioElement[] scenarioElements;
    int _scenarioIndex;
    Transform _skipButtonTransform;
    Image _scenarioImageUI;
    Transform _progressGroup;
    Image _mainProgressGauge;
    Image _subProgressGauge;
    TextMeshProUGUI _scenarioTextUI;
    TextMeshProUGUI _progressTitleText;
    TextMeshProUGUI _progressInfoText;
    TextMeshProUGUI _skipButtonText;

    /// <summary>
    /// The setter wraps the value with Mathf.Repeat. With 3 elements, assigning 3 gives 0 and
    /// assigning -1 gives 2, so stepping past the last image loops back to the first.
    /// </summary>
    public int ScenarioIndex { get { return _scenarioIndex; } set { _scenarioIndex = (int)Mathf.Repeat(value, scenarioElements.Length); } }

    void Awake()
    {
        // Paths are relative to this object; if a child is renamed, Find returns null and the
        // GetComponent call on it throws.
        _scenarioImageUI = transform.Find("ScenarioImage").GetComponent<Image>();
        _scenarioTextUI = _scenarioImageUI.transform.Find("ScenarioText").GetComponent<TextMeshProUGUI>();
        _skipButtonTransform = _scenarioImageUI.transform.Find("SkipButton");
        _skipButtonText = _scenarioImageUI.transform.Find("SkipButton/Text").GetComponent<TextMeshProUGUI>();
        // The skip button starts hidden until SetVisibleSkipButton shows it.
        _skipButtonTransform.gameObject.SetActive(false);
        _progressGroup = _scenarioImageUI.transform.Find("GaugeUI");
        _progressTitleText = _progressGroup.transform.Find("Text").GetComponent<TextMeshProUGUI>();
        _progressInfoText = _progressGroup.transform.Find("ProgressText").GetComponent<TextMeshProUGUI>();
        _mainProgressGauge = _progressGroup.transform.Find("Gauge/MainProgressGauge").GetComponent<Image>();
        _subProgressGauge = _progressGroup.transform.Find("Gauge/SubProgressGauge").GetComponent<Image>();
        // Draws element 0, since ScenarioIndex starts at 0, so a scenario image is on screen
        // before the first NextScenarioImage call.
        UpdateScenarioElement();
    }

    void OnEnable()
    {
        // The coroutine is hosted by the controller rather than this view. It starts again each
        // time this view is re-enabled.
        app.controller.StartCoroutine(app.controller.Initialize());
    }

    /// <summary>
    /// 시나리오 스킵.
    /// </summary>
    public void SkipScenario()
    {
        app.controller.ToMainLobby();
    }

    public void SetVisibleSkipButton(bool visible)
    {
        // The label is reloaded from the string table on every call, whether the button is being
        // shown or hidden.
        _skipButtonText.text = GameData.StringsWithoutAssetBundle[1900030001ul];
        _skipButtonTransform.gameObject.SetActive(visible);
    }

    public void NextScenarioImage()
    {
        // The increment goes through the wrapping setter, so after the last element the index
        // returns to 0.
        ScenarioIndex++;
        UpdateScenarioElement();
    }

    public void UpdateScenarioElement()
    {
        _scenarioImageUI.sprite = scenarioElements[ScenarioIndex].image;
        // The image and caption are both read from the same ScenarioIndex, so they always change
        // together.
        _scenarioTextUI.text = GameData.StringsWithoutAssetBundle[scenarioElements[ScenarioIndex].textId];
    }

    /// <summary>
    /// 진행바 안 보이게.
    /// </summary>
    public void HideProgress()
    {
        if (_progressGroup.gameObject.activeSelf)
            _progressGroup.gameObject.SetActive(false);
    }

    /// <summary>
    /// 진행 상황 설정.
    /// </summary>
    public void SetProgress(float mainProgress, float subProgress, string titleText, string infoText)
    {
        // Re-shows the gauge group if HideProgress had hidden it; the three-argument overload does
        // not do this.
        if (!_progressGroup.gameObject.activeSelf)
            _progressGroup.gameObject.SetActive(true);
        _progressTitleText.text = titleText;
        _progressInfoText.text = infoText;
        _mainProgressGauge.fillAmount = mainProgress;
        // Mathf.Lerp clamps subProgress to 0..1, so the sub gauge stays between 0 and the main
        // gauge. For example, main 0.6 and sub 0.5 fill it to 0.3.
        _subProgressGauge.fillAmount = Mathf.Lerp(0.0f, mainProgress, subProgress);
    }

    /// <summary>
    /// Leaves the sub gauge and the group's visibility as they are, so after HideProgress these
    /// updates stay invisible.
    /// </summary>
    public void SetProgress(float mainProgressGauge, string titleText, string infoText)
    {
        _progressTitleText.text = titleText;
        _progressInfoText.text = infoText;
        _mainProgressGauge.fillAmount = mainProgressGauge;
    }
}
