/*
 * Runs scripted tutorials over the game UI. TutorialStart takes a type's step list from
 * GameData.Instance.TutorialContainer and starts TutorialCoroutine. That coroutine builds a
 * separate canvas copied from the main UI canvas. For each step it draws a dim, a clickable copy
 * of the target, an arrow, a box and a portrait as the step asks, waits in EndConditionCoroutine,
 * runs EndAction, then clears the canvas. A real-time Stopwatch timer is shared: the coroutines
 * set _timerLimit and _isTimer, and Update clears _isTimer once the limit passes. Finished
 * tutorials of types up to LevelTutorialStartPoint are saved in User.Instance.IsTutorialClear and
 * reported.
 */
using LorsaRio.AssetBundles;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class TutorialView : thelab.mvc.View
{
    /// <summary>
    /// One tutorial step as read from GameData; TutorialCoroutine plays a list of these in order.
    /// </summary>
    public class TutorialEvent
    {
        public enum Type
        {
            General,
            MainGame,
            TimeSlip,
            Inventory,
            TouchAttack,
            BossKill,

            /// <summary>
            /// Level entries start at 11, above LevelTutorialStartPoint (10), so the clear-saving
            /// checks in OnDestroy and at the end of TutorialCoroutine leave them out, while
            /// General to BossKill (0 to 5) pass.
            /// </summary>
            Lv1 = 11,
            Lv2,
            Lv3,
            Lv4,
            Lv5,
            Lv6,
            Lv7,
            Lv8,
            Lv9,
            Lv10,
            Lv11,
            Lv12,
            Lv13,
            Lv25 = 35,
            Lv15 = 25,
        }

        /// <summary>
        /// Click waits a 1000 ms delay and then for any touch or mouse release. ObjectClick waits
        /// for the copied target. TimeOut waits endAmount ms. SkippableTimeOut waits the delay,
        /// then endAmount ms cut short by a mouse release.
        /// </summary>
        public enum Condition
        {
            Null,
            Click,
            ObjectClick,
            TimeOut,
            SkippableTimeOut
        }

        public enum Action
        {
            Null,
            ModeEnter,
            TimeSlip,
            KillCountAdd,
            ModeExit,
            GameOver,
            Clear
        }

        /// <summary>
        /// Button, AlertWindowButton and PauseWindowButton copies report clicks, and Toggle copies
        /// report changes. The two window kinds also look up their open popup. A CreateObject step
        /// also instantiates the prefab named by objectName onto the tutorial canvas.
        /// </summary>
        public enum ObjectType
        {
            Null,
            Button,
            AlertWindowButton,
            Toggle,
            PauseWindowButton,
            CreateObject
        }

        public enum Direction
        {
            Up,
            Down,
            Left,
            Right
        }

        public Type type;
        public int step;
        public bool isPortrait;
        public string spritePortrait;
        public ulong stringPortrait;
        public bool isBox;
        public bool isArrow;
        public Direction arrowDirection;
        /// <summary>
        /// "0" means no target; otherwise it is a name or path to search for, and for CreateObject
        /// steps also the prefab name under UI/Tutorial/.
        /// </summary>
        public string objectName;
        public ObjectType objectType;
        public float timeScale;
        public bool isDim;
        public Condition endCondition;
        public Action endAction;
        /// <summary>
        /// Its meaning depends on the field it feeds: milliseconds for TimeOut and
        /// SkippableTimeOut, a Type value for ModeEnter, and the kill count for KillCountAdd.
        /// </summary>
        public int endAmount;
    }

    #region ### CanvasScale 처리 변수 ###
    /// <summary>
    /// The layout the portrait was sized for; CreatePortrait scales it by how the copied canvas's
    /// reference compares to this.
    /// </summary>
    const float DefaultCanvasSizeX = 1280f;
    const float DefaultCanvasSizeY = 800f;
    const float DefaultCanvasMatchWidthOrHeight = 1f;
    #endregion

    /// <summary>
    /// Boundary between general tutorials and level tutorials (Lv1 = 11); both clear-saving checks
    /// compare the type against it.
    /// </summary>
    public const int LevelTutorialStartPoint = 10;
    /// <summary>
    /// 튜토리얼이 실행중인지 판별하는 변수
    /// </summary>
    public bool IsDoingTutorial { get; set; }
    /// <summary>
    /// Objects made for the current step (target copy, box, arrow) that wait to be regrouped under
    /// a TutorialUIGroup; the list is emptied once they are.
    /// </summary>
    private List<GameObject> _objectList;
    /// <summary>
    /// The object found for the step, replaced by its clickable copy on ObjectClick steps. It is
    /// reset to null at step end, so a "0" step has no target.
    /// </summary>
    private GameObject _targetObject;
    /// <summary>
    /// Touch prompt of the latest portrait; the Click and SkippableTimeOut branches show it and
    /// then drop it.
    /// </summary>
    private Transform _touchIcon;    
    private bool _isObjectClick;
    private TutorialEvent.Type _proceedingType;
    private Canvas _originalCanvas;
    /// <summary>
    /// Tutorial canvas drawn over the game UI; every step's visuals go on it and are destroyed at
    /// step end.
    /// </summary>
    private Canvas _copyCanvas;
    /// <summary>
    /// Popup window (AlertWindow or PauseWindow clone) used by the current step, destroyed when the
    /// step ends.
    /// </summary>
    private GameObject _windowObj;
    private int _proceedingNum;
    /// <summary>
    /// Real-time timer shared with _isTimer and _timerLimit (milliseconds). It ignores
    /// Time.timeScale, so steps with timeScale 0 still time out.
    /// </summary>
    private Stopwatch sw;
    private bool _isTimer;
    private float _timerLimit;

    private Toggle _toggle;

    private void Awake()
    {
        _proceedingNum = 0;
        this.IsDoingTutorial = false;
        this._isTimer = false;
        this._objectList = new List<GameObject>();
        this._targetObject = null;
        this._touchIcon = null;
        this._toggle = null;
        this._windowObj = null;
        this.sw = new Stopwatch();
    }

    private void Update()
    {
        // Ends the running timer: with a limit of 1000, the first frame after 1 s clears _isTimer,
        // which releases every loop waiting on it.
        if (this._isTimer && this.sw.ElapsedMilliseconds > this._timerLimit)
        {
            this._isTimer = false;
            this.sw.Stop();
        }
    }

    private void OnDestroy()
    {
        //튜토리얼이 비정상적으로 종료되어도 클리어 상황에서는 저장처리 
        if (this.IsDoingTutorial && GameData.Instance.TutorialContainer[this._proceedingType].Count <= this._proceedingNum + 1 && (int)this._proceedingType < LevelTutorialStartPoint)
        {
            // Saves clear when a running tutorial reached its last step, even if the view is
            // destroyed mid-run, e.g. 5 steps and index 4 counts as cleared; one that ended has
            // saved its clear already.
            User.Instance.IsTutorialClear[(int)this._proceedingType] = true;

            // Reports the clear as a JSON body holding the account id and the numeric type; the
            // callback does nothing.
            AwsManager.Instance.InvokeLambda("OnClearTutorial", string.Format("{{\"AccountId\":\"{0}\", \"Id\":\"{1}\"}}", AwsManager.Instance.UserID, (int)this._proceedingType), delegate {
                return;
            });
        }
        // Steps change Time.timeScale, so destroying the view mid-step must restore normal speed.
        Time.timeScale = 1f;
    }

    public void TutorialStart(TutorialEvent.Type type)
    {
        // Set before the lookup and cleared again if the type has no steps.
        this.IsDoingTutorial = true;
        this._proceedingType = type;

        if (!GameData.Instance.TutorialContainer.ContainsKey(type))
        {
            Debug.Log("Not Find TutorialType");
            this.IsDoingTutorial = false;
            return;
        }

        StartCoroutine(this.TutorialCoroutine(GameData.Instance.TutorialContainer[type]));
    }

    private IEnumerator TutorialCoroutine(List<TutorialEvent> list)
    {
        this.TutorialCanvasInitialize();

        for (int i = 0; i < list.Count; ++i)
        {
            this._proceedingNum = i;

            if (list[i].objectName != "0")
            {
                // GameObject.Find sees only active objects; the fallback searches this view's own
                // children, which Transform.Find also finds when they are inactive.
                _targetObject = GameObject.Find(list[i].objectName);

                if (_targetObject == null)
                {
                    Transform targetTransform = transform.Find(list[i].objectName);
                    if (targetTransform != null)
                    {
                        _targetObject = targetTransform.gameObject;
                    }
                    else
                    {
                        Debug.Log("Not Found targetObj TargetName : " + list[i].objectName);
                    }
                }
            }

            bool isObject = _targetObject != null;
            // Window buttons sit on their popup's canvas. The tutorial canvas therefore becomes an
            // overlay and, when the target was found, copies that canvas's scaler settings so the
            // copy lines up with the original.
            bool isWindowObject = list[i].objectType == TutorialEvent.ObjectType.AlertWindowButton || list[i].objectType == TutorialEvent.ObjectType.PauseWindowButton;
            var copyCanvasScaler = _copyCanvas.transform.GetComponent<CanvasScaler>();
            if (isWindowObject)
            {
                _copyCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
                if (null != _targetObject)
                {
                    var canvas = _targetObject.GetComponentInParent<Canvas>();
                    var scaler = canvas.gameObject.GetComponent<CanvasScaler>();
                    copyCanvasScaler.uiScaleMode = scaler.uiScaleMode;
                    copyCanvasScaler.screenMatchMode = scaler.screenMatchMode;
                    copyCanvasScaler.matchWidthOrHeight = scaler.matchWidthOrHeight;
                    copyCanvasScaler.referenceResolution = scaler.referenceResolution;
                }
            }
            else
            {
                // Other steps follow the main UI canvas: the same camera and the same scaler
                // settings.
                _copyCanvas.renderMode = RenderMode.ScreenSpaceCamera;
                _copyCanvas.worldCamera = _originalCanvas.worldCamera;
                var scaler = _originalCanvas.gameObject.GetComponent<CanvasScaler>();
                copyCanvasScaler.uiScaleMode = scaler.uiScaleMode;
                copyCanvasScaler.screenMatchMode = scaler.screenMatchMode;
                copyCanvasScaler.referenceResolution = scaler.referenceResolution;
                copyCanvasScaler.matchWidthOrHeight = scaler.matchWidthOrHeight;
            }

            // For example, 0 freezes gameplay while UI input, the coroutine's per-frame waits and
            // the stopwatch keep running.
            Time.timeScale = list[i].timeScale;

            CreateDim(_copyCanvas.gameObject, list[i].isDim);

            if (list[i].endCondition == TutorialEvent.Condition.ObjectClick)
            {
                // With no target the step cannot be clicked, so its action runs immediately and
                // the step is skipped with its dim.
                if(!isObject)
                {
                    EndAction(list[i].endAction, list[i].endAmount);

                    // The same cleanup as the normal step end, done here because continue skips
                    // it.
                    for (int j = 0; j < _objectList.Count; ++j)
                    {
                        Destroy(_objectList[j]);
                    }

                    for (int j = 0; j < _copyCanvas.transform.childCount; ++j)
                    {
                        Destroy(_copyCanvas.transform.GetChild(j).gameObject);
                    }

                    _objectList.Clear();

                    _targetObject = null;

                    Time.timeScale = 1.0f;
                    continue;
                }

                // _targetObject is passed by ref and becomes the clickable copy, so the arrow, box
                // and group below attach to the copy.
                CreateTargetObject(ref _targetObject, list[i].objectType);
            }

            if (list[i].objectType == TutorialEvent.ObjectType.CreateObject)
            {
                CreateObject(list[i].objectName);
            }

            // Arrow and box need a target; isObject was taken before the copy was made, so it
            // reflects whether the search found one.
            if (list[i].isArrow)
            {
                if (isObject)
                {
                    CreateArrow(ref _targetObject, list[i].arrowDirection);
                }
            }

            if (list[i].isBox)
            {
                if (isObject)
                {
                    CreateBox(ref _targetObject);
                }
            }

            //GameObject를 만든 직후에 UIRoot를 만들지 않으면 실시간으로 Tween에 반응하지 못하여 자시 선언.
            if(isObject)
            {
                // The group stretches over the target's canvas (anchors 0 to 1, zero size delta).
                // Children keep their world placement when moved in, and SetTween runs there. The
                // group then moves to the tutorial canvas and keeps its local stretched layout.
                GameObject uiRoot = new GameObject("TutorialUIGroup");
                RectTransform uiRootRect = uiRoot.AddComponent<RectTransform>();
                uiRoot.transform.SetParent(_targetObject.GetComponentInParent<Canvas>().transform);
                uiRootRect.localPosition = Vector3.zero;
                uiRootRect.localScale = Vector3.one;
                uiRootRect.anchorMin = Vector2.zero;
                uiRootRect.anchorMax = Vector2.one;
                uiRootRect.anchoredPosition = Vector2.zero;
                uiRootRect.sizeDelta = Vector2.zero;

                for (int j = 0; j < _objectList.Count; ++j)
                {
                    _objectList[j].transform.SetParent(uiRoot.transform, true);
                    UITutorialArrow arrow = _objectList[j].GetComponent<UITutorialArrow>();
                    if(arrow)
                    {
                        arrow.SetTween();
                    }
                }

                uiRootRect.SetParent(_copyCanvas.transform, false);
                _objectList.Clear();
            }

            if (list[i].isPortrait)
            {
                // Created after the group, so as a later sibling it draws above the highlight.
                CreatePortrait(list[i].spritePortrait, list[i].stringPortrait, isWindowObject);
            }

            OMTUtility.Log("endCondition :: " + list[i].endCondition + " :: stringPortrait " + list[i].stringPortrait);

            // Touch is checked only after a 1000 ms real-time delay, and the touch prompt appears
            // only once that delay is over.
            if (list[i].endCondition == TutorialEvent.Condition.Click)
            {
                _isTimer = true;
                _timerLimit = 1000f;
                sw.Reset();
                sw.Start();

                while (_isTimer) yield return null;

                if (_touchIcon != null)
                {
                    _touchIcon.gameObject.SetActive(true);
                    _touchIcon = null;
                }
            }
            else if (list[i].endCondition == TutorialEvent.Condition.SkippableTimeOut)
            {
                // Starts the same 1000 ms delay but shows the prompt at once;
                // EndConditionCoroutine waits this delay out before starting its own timer.
                _isTimer = true;
                _timerLimit = 1000f;
                sw.Reset();
                sw.Start();

                if (_touchIcon != null)
                {
                    _touchIcon.gameObject.SetActive(true);
                    _touchIcon = null;
                }
            }

            // The end action runs only after the condition is met.
            yield return StartCoroutine(this.EndConditionCoroutine(list[i].endCondition,  list[i].endAmount, list[i].objectName));
            this.EndAction(list[i].endAction, list[i].endAmount);

            // Destroy is deferred until after the current update, so childCount stays fixed during
            // the loop and every child is removed.
            for (int j = 0; j < _copyCanvas.transform.childCount; ++j)
            {
                Destroy(_copyCanvas.transform.GetChild(j).gameObject);
            }

            if(_windowObj != null)
            {
                Destroy(_windowObj);
                _windowObj = null;
            }

            this._targetObject = null;

            Time.timeScale = 1.0f;
        }

        // Types 0 through 10 save their clear and report it; level types (11 and up) do not.
        if(LevelTutorialStartPoint >= (int)_proceedingType)
        {
            User.Instance.IsTutorialClear[(int)_proceedingType] = true;

            AwsManager.Instance.InvokeLambda("OnClearTutorial", string.Format("{{\"AccountId\":\"{0}\", \"Id\":\"{1}\"}}",AwsManager.Instance.UserID, (int)_proceedingType), delegate {
                return;
            });
        }

        this.IsDoingTutorial = false;

        yield return null;
    }

    private IEnumerator EndConditionCoroutine(TutorialEvent.Condition condition, int amount, string objectName)
    {
        switch (condition)
        {
            case TutorialEvent.Condition.Null:
                break;
            // Any touch in progress or a left-mouse release ends the step.
            case TutorialEvent.Condition.Click:
                while (Input.touchCount < 1 && !Input.GetMouseButtonUp(0)) yield return null;
                break;
            case TutorialEvent.Condition.ObjectClick:
                // Reset first so a click from an earlier step does not count; OnclickEvent or
                // OnclickToggleEvent sets it.
                _isObjectClick = false;
                while (!_isObjectClick) yield return null;
                break;
            case TutorialEvent.Condition.TimeOut:
                _isTimer = true;
                // For example, an endAmount of 3000 waits 3 s of real time.
                _timerLimit = amount;
                sw.Reset();
                sw.Start();
                while (_isTimer) yield return null;
                break;
            // Waits out the 1000 ms delay started by TutorialCoroutine plus one frame, then runs
            // endAmount ms unless the mouse is released. Leaving on a release keeps the stopwatch
            // running; each later timed wait restarts it.
            case TutorialEvent.Condition.SkippableTimeOut:
                while (_isTimer) yield return null;
                yield return null;
                _isTimer = true;
                _timerLimit = amount;
                sw.Reset();
                sw.Start();
                while (_isTimer)
                {
                    if (Input.GetMouseButtonUp(0))
                    {
                        break;
                    }
                    yield return null;
                }
                break;
            default:
                // Logs unknown condition values and ends the step without waiting.
                OMTUtility.LogErrorFormat("정의되지 않은 Enum {0} 이 있습니다.", condition.ToString());
                break;
        }

        yield return null;
    }

    private void EndAction(TutorialEvent.Action action, int amount)
    {
        switch (action)
        {
            case TutorialEvent.Action.Null:
                break;
            case TutorialEvent.Action.ModeEnter:
                // endAmount is read as a Type; for example, 1 is MainGame, which loads the
                // MainGameMode scene.
                this.ModeEnter((TutorialEvent.Type)amount);
                break;
            case TutorialEvent.Action.TimeSlip:
                Notify("tutorial.timeslip");
                break;
            case TutorialEvent.Action.KillCountAdd:
                MainGameModel.MonsterKillCount = amount;
                break;
            case TutorialEvent.Action.ModeExit:
                OMTUtility.ExitMode();
                break;
            case TutorialEvent.Action.GameOver:
                break;
            case TutorialEvent.Action.Clear:
                break;
        }
    }

    private void ModeEnter(TutorialEvent.Type type)
    {
        // Only MainGame does anything; other types, including level types, fall through.
        switch (type)
        {
            case TutorialEvent.Type.General:
                break;
            case TutorialEvent.Type.MainGame:
                LoadingManager.LoadSceneWithLoading("MainGameMode");
                break;
            case TutorialEvent.Type.TimeSlip:
                break;
        }
    }

    private void TutorialCanvasInitialize()
    {
        // Prefers the scene object named "UI Canvas", otherwise the first Canvas on this view or
        // its children.
        var parentCanvas = GameObject.Find("UI Canvas");
        if (parentCanvas == null)
        {
            _originalCanvas = transform.GetComponentInChildren<Canvas>();
        }
        else
        {
            _originalCanvas = parentCanvas.GetComponent<Canvas>();
        }

        // One tutorial canvas at a time: the previous tutorial's is released.
        if (_copyCanvas != null)
        {
            Destroy(_copyCanvas.gameObject);
        }

        GameObject createCanvas = new GameObject("TutorialCanvas");
        createCanvas.gameObject.layer = 5;

        // The Canvas copy becomes _copyCanvas; the GraphicRaycaster copy lets the tutorial canvas
        // take clicks on copied buttons.
        OMTUtility.CopyComponent(_originalCanvas.transform, createCanvas);
        OMTUtility.CopyComponent(_originalCanvas.GetComponent<RectTransform>(), createCanvas);
        _copyCanvas = OMTUtility.CopyComponent(_originalCanvas.GetComponent<Canvas>(), createCanvas);

        var copyScaler = OMTUtility.CopyComponent(_originalCanvas.GetComponent<CanvasScaler>(), createCanvas);
        OMTUtility.CopyComponent(_originalCanvas.GetComponent<GraphicRaycaster>(), createCanvas);

        _copyCanvas.renderMode = RenderMode.ScreenSpaceCamera;

        var parentUICamera = GameObject.Find("UI Camera");
        Camera uiCamera;

        if (parentUICamera != null)
        {
            uiCamera = parentUICamera.GetComponent<Camera>();
        }
        else
        {
            uiCamera = Camera.main;
        }

        _copyCanvas.worldCamera = uiCamera;
        _copyCanvas.sortingOrder = 20000;
    }

    private void CreatePortrait(string sprite, ulong stringId, bool isZoom)
    {
        GameObject portraitPrefab = CRAssetBundleManager.LoadAssetPreloaded<GameObject>("UI/Tutorial/Portrait");

        GameObject createPortrait = Instantiate<GameObject>(portraitPrefab, this._copyCanvas.transform);
        createPortrait.transform.localScale = Vector3.one;
        createPortrait.transform.localPosition = Vector3.zero;
        var rectTransform = createPortrait.transform.GetComponent<RectTransform>();
        // Zero offsets stretch the portrait over the whole tutorial canvas.
        rectTransform.offsetMax = new Vector2(0f, 0f);
        rectTransform.offsetMin = new Vector2(0f, 0f);

        var image = createPortrait.transform.Find("PortraitImage").GetComponent<Image>();
        image.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>("UI/Tutorial/" + sprite);
        var text = createPortrait.transform.Find("Dialog/Text").GetComponent<TextMeshProUGUI>();
        text.text = OMTUtility.GetGameString(stringId);
        this._touchIcon = createPortrait.transform.Find("Dialog/TouchIcon");

        var canvasScaler = _copyCanvas.GetComponent<CanvasScaler>();
        // Both values lerp between reference width and height by the match value; the designed
        // value is 800 (1280 to 800 at 1). With a copied reference of 1280x720 and match 1,
        // fixScale is 720/800 = 0.9. Since that is not 1, it is multiplied by height/width, so
        // 1080/1920 gives 0.50625. With 1280x800 at match 1, it stays 1.
        var worldReferenceRatio = Mathf.Lerp(canvasScaler.referenceResolution.x, canvasScaler.referenceResolution.y, canvasScaler.matchWidthOrHeight);
        var designedReferenceRatio = Mathf.Lerp(DefaultCanvasSizeX, DefaultCanvasSizeY, DefaultCanvasMatchWidthOrHeight);
        var fixScale = worldReferenceRatio / designedReferenceRatio;

        if (fixScale != DefaultCanvasMatchWidthOrHeight)
        {
            fixScale *= (float)Screen.height / Screen.width;
        }

        image.rectTransform.sizeDelta *= fixScale;
        image.rectTransform.anchoredPosition *= fixScale;

        // Font size is truncated; for example, 30 at 0.9 gives 27.
        text.fontSize = (int)(text.fontSize * fixScale);
    }

    private void CreateBox(ref GameObject parent)
    {
        var boxPrefab = CRAssetBundleManager.LoadAssetPreloaded<GameObject>("UI/Tutorial/AccentBox");

        // The box is a child of the target, stretched to its rect by zero offsets, and given the
        // target's local rotation as its own.
        GameObject createBox = Instantiate<GameObject>(boxPrefab, parent.transform);
        createBox.transform.localScale = Vector3.one;
        createBox.transform.localEulerAngles = parent.transform.localEulerAngles;
        createBox.transform.localPosition = Vector3.zero;
        var rectTransform = createBox.transform.GetComponent<RectTransform>();
        rectTransform.offsetMax = new Vector2(0f, 0f);
        rectTransform.offsetMin = new Vector2(0f, 0f);

        _objectList.Add(createBox);
    }

    private void CreateArrow(ref GameObject parent, TutorialEvent.Direction direction)
    {
        var arrowPrefab = CRAssetBundleManager.LoadAssetPreloaded<GameObject>("UI/Tutorial/Arrow");
        var createObj = Instantiate<GameObject>(arrowPrefab, parent.transform);
        createObj.transform.localScale = Vector3.one;
        createObj.transform.localPosition = Vector3.zero;

        // The arrow is set up against the target's rect here; its tween starts later through
        // SetTween, after regrouping.
        createObj.GetComponent<UITutorialArrow>().OnInitialized(direction, parent.GetComponent<RectTransform>());
        this._objectList.Add(createObj);
    }
    
    private void CreateDim(GameObject parent, bool dimColor)
    {
        var dimObj = CRAssetBundleManager.LoadAssetPreloaded<GameObject>("UI/Tutorial/Dim");

        GameObject createDim = Instantiate<GameObject>(dimObj, parent.transform);
        createDim.transform.localScale = Vector3.one;
        createDim.transform.localPosition = Vector3.zero;
        var rectTransform = createDim.transform.GetComponent<RectTransform>();
        rectTransform.offsetMax = new Vector2(0f, 0f);
        rectTransform.offsetMin = new Vector2(0f, 0f);

        if (dimColor)
        {
            createDim.transform.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        }
    }

    private void CreateObject(string objectName)
    {
        var objectPrefab = CRAssetBundleManager.LoadAssetPreloaded<GameObject>("UI/Tutorial/" + objectName);
        // Placed straight on the tutorial canvas and not listed, so the end-of-step canvas cleanup
        // removes it.
        GameObject createObj = Instantiate<GameObject>(objectPrefab, this._copyCanvas.transform);
        createObj.transform.localScale = Vector3.one;
        createObj.transform.localPosition = Vector3.zero;
        var rectTransform = createObj.transform.GetComponent<RectTransform>();
        rectTransform.offsetMax = new Vector2(0f, 0f);
        rectTransform.offsetMin = new Vector2(0f, 0f);
    }

    private void CreateTargetObject(ref GameObject pre, TutorialEvent.ObjectType objectType)
    {
        Transform canvasTransform;

        // Window buttons find their open popup clone by name, add an untinted dim inside it, and
        // mark it as _windowObj for removal at step end.
        if (objectType == TutorialEvent.ObjectType.AlertWindowButton)
        {
            canvasTransform = GameObject.Find("AlertWindow(Clone)").transform;
            CreateDim(canvasTransform.gameObject, false);
        }
        else if(objectType == TutorialEvent.ObjectType.PauseWindowButton)
        {
            canvasTransform = GameObject.Find("PauseWindow(Clone)").transform;
            CreateDim(canvasTransform.gameObject, false);
        }
        else
        {
            canvasTransform = this.transform;
        }

        // The copy is a child of the original and, when it has a RectTransform, takes the
        // original's anchors, position and size plus its world position, so it sits over the
        // original.
        GameObject obj = Instantiate<GameObject>(pre, pre.transform);

        if (obj.transform is RectTransform)
        {
            var target = pre.transform as RectTransform;
            var copy = obj.transform as RectTransform;

            copy.anchorMin = target.anchorMin;
            copy.anchorMax = target.anchorMax;
            copy.anchoredPosition = target.anchoredPosition;
            copy.sizeDelta = target.sizeDelta;
        }

        var tween = obj.transform.GetComponent<DOTweenAnimation>();
        if (null != tween)
        {
            Destroy(tween);
        }

        obj.transform.localScale = Vector3.one;
        obj.transform.position = pre.transform.position;

        // A change on the copied toggle ends the step and turns the original toggle on.
        if (objectType == TutorialEvent.ObjectType.Toggle)
        {
            this._toggle = pre.transform.GetComponent<Toggle>();
            Toggle objToggle = obj.transform.GetComponent<Toggle>();
            objToggle.onValueChanged.AddListener((value) =>
            {
                OnclickToggleEvent();
            });
        }
        else if (objectType == TutorialEvent.ObjectType.Button || objectType == TutorialEvent.ObjectType.AlertWindowButton || objectType == TutorialEvent.ObjectType.PauseWindowButton)
        {
            Button objBtn = obj.transform.GetComponent<Button>();

            // A Button is added when missing, so any object can end the step by a click.
            if (objBtn == null)
            {
                objBtn = obj.AddComponent<Button>();
            }

            objBtn.onClick.AddListener(OnclickEvent);
        }

        // From here the copy is the step's target; pre aliases _targetObject, so both refer to it.
        _targetObject = obj;

        _objectList.Add(obj);
        
        if (objectType == TutorialEvent.ObjectType.AlertWindowButton || objectType == TutorialEvent.ObjectType.PauseWindowButton)
        {
            this._windowObj = canvasTransform.gameObject;
        }
    }

    private void OnclickEvent()
    {
        this._isObjectClick = true;
    }

    private void OnclickToggleEvent()
    {
        this._isObjectClick = true;
        this._toggle.isOn = true;
        this._toggle = null;
    }
}
