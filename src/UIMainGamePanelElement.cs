/*
 * Drives one row of the main game list (quest, weapon, stat or time-slip element): its title text,
 * quest progress bar and timer, a cover tint, and a require slot with cost icon, cost text and a
 * max state. Callers push all row data through UpdateElement, which caches it in _stagedInfo
 * before anything else. While the cover image is culled or the object is inactive, nothing is
 * drawn, and OnCullStateChanged replays the cached data once culling ends. SetSlotMax compares
 * against the stored _elementState, so UpdateElement calls it before storing the new state.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


////////////////////////////////////////////////////////////////////////////////////////////////////
/// @file   Assets/_Scripts_/UI/Main/UIMainGamePanelElement.cs.
///
/// @brief  기획적 이유로 Require일 때의 아이콘, 텍스트가 따로 관리 된다.
////////////////////////////////////////////////////////////////////////////////////////////////////
public class UIMainGamePanelElement : thelab.mvc.View<MainGameApplication>
{
	public enum ElementType
	{
		Quest,
		Weapon,
		Stat,
		TimeSlip
	}

	public enum EventType
	{
		LevelUp,
		Buy
	}

	public enum RequireType
	{
		Money,
		Gem,
		Exp,
		Relic
	}

	public enum ElementState
	{
		NotBought,
		Bought,
		CanBuy,
		SlotMax
	}

	[SerializeField] private ElementType _elementType;

	[Tooltip("타입에 따른. 비활성화 되면 가운데 텍스트가 중앙으로 이동한다.")] [SerializeField]
	private Transform _progressBackground;

	[Tooltip("일반 아이콘")] [SerializeField] private Image _iconUI;

	[Tooltip("Require 슬롯일 경우, 이 컴포넌트의 스프라이트와 SetActive(false/true)")] [SerializeField]
	private Image _slotIcon;

	[Tooltip("벗어나지 않도록 MainLine에서 Sorting Order를 변경해주는 역할을 한다.")] [SerializeField]
	private CanvasGroup _canvasGroup;

	[SerializeField] private TextMeshProUGUI _slotDescriptionText;

	[SerializeField] private TextMeshProUGUI _mainText;
	[SerializeField] private Image _progressImage;
	[SerializeField] private TextMeshProUGUI _progressText;
	[SerializeField] private Image _slotFlash;
	[SerializeField] private Image _elementCoverUI;

	//@NOTE: Cull state가 True -> False 일 경우, cull이 true일 때는 enable이 시점이 다른 오브젝트들보다 늦으므로,
	//		n프레임 마다 가져오게 되어 퍼포먼스가 떨어지는 것을 방지할 해주는 요소.
	private UpdateElementInfo _stagedInfo;
	private bool _isEnabled;
	private bool _isCull;

	//현재 진행중인 퀘스트의 남은 시간, 진행도 및 체크에 대한. 현재로서 활성화 된 퀘스트는 하나임
	private float _fQuestProgressFillRate;
	private float _fQuestProgressRemainTime;

	private ElementState _elementState;
	private EventType _slotEventType;

	private RequireType _slotRequireType;

	public ElementType Type
	{
		get { return _elementType; }
	}

	public ulong ElementId { get; set; }

	public Image IconUI
	{
		get { return _iconUI; }
	}

	public bool IsSlotmax
	{
		get { return _elementState == ElementState.SlotMax; }
	}

	public bool IsVisible { get; private set; }

	private void Awake()
	{
		if (_iconUI)
		{
			_iconUI.preserveAspect = true;
		}

		// The child named ProgressBackground replaces the inspector reference; if no such child
		// exists the field becomes null and UpdateElement skips the progress-bar switch and text
		// alignment.
		_progressBackground = transform.Find("ProgressBackground");
		// Cull notifications come from the cover image, so _isCull follows that image's culling,
		// not IsVisible.
		_elementCoverUI.onCullStateChanged.AddListener(OnCullStateChanged);

		if (_progressImage)
		{
			_progressImage.fillAmount = 0f;
		}

		if (_progressText)
		{
			_progressText.text = String.Empty;
		}

		// IsVisible starts true without touching the CanvasGroup, so a first SetVisible(true)
		// changes nothing even if the group's alpha is 0 in the scene.
		IsVisible = true;
		// _elementState is still its default NotBought here, so this only shows the slot icon;
		// neither flash branch runs.
		SetSlotMax(false);
	}

	private void OnCullStateChanged(bool cull)
	{
		// Only the culled-to-visible edge on an active object replays the cached data; every other
		// change just records the flag below.
		if (_isCull && !cull && gameObject.activeSelf)
		{
			//컬이 False로 변경된 상태일 경우
			// Cleared first, or the replayed calls below would still see the element culled.
			_isCull = false;
			UpdateElement(_stagedInfo);
			// Once the replay has stored the new state, SetSlotMax sees no change, so this call
			// only re-applies the slot icon's active state.
			SetSlotMax(IsSlotmax);
		}

		_isCull = cull;
	}

	public void SetVisible(bool visible)
	{
		if (IsVisible != visible)
		{
			// Hiding goes through the CanvasGroup instead of SetActive, so the object stays active
			// and keeps getting cull callbacks.
			_canvasGroup.alpha = visible ? 1f : 0f;
			_canvasGroup.blocksRaycasts = visible;
			_canvasGroup.interactable = visible;

			IsVisible = visible;
		}
	}

	public void SetIcon(Sprite iconSprite)
	{
		if (_iconUI != null && iconSprite != null)
		{
			_iconUI.sprite = iconSprite;
		}
	}

	public void SetQuestProgress(float progress)
	{
		if (_progressImage == null)
		{
			return;
		}

		// The rate is stored even while culled, so the next UpdateQuestProgress draws the latest
		// value; only drawing is skipped.
		_fQuestProgressFillRate = progress;

		if (_isCull)
		{
			return;
		}

		UpdateQuestProgress();
	}

	public void SetQuestRemainTime(float second)
	{
		// Unlike the progress rate, a time passed while culled is dropped, and a stored time is
		// drawn only when UpdateQuestProgress next runs.
		if (_isCull)
		{
			return;
		}

		_fQuestProgressRemainTime = second;
	}

	private void UpdateQuestProgress()
	{
		if (_progressImage == null)
		{
			return;
		}

		if (_isCull)
		{
			return;
		}

		if (_progressImage.gameObject.activeInHierarchy)
		{
			_progressImage.fillAmount = _fQuestProgressFillRate;
		}

		if (_progressText.gameObject.activeInHierarchy)
		{
			TimeSpan currentTime = TimeSpan.FromSeconds(_fQuestProgressRemainTime);
			// Each set bit adds a part of the text; seconds and milliseconds share bit 0x1.
			// Example: 3725.5 s gives Hours 1, Minutes 2, Seconds 5, Milliseconds 500, flags 0x7
			// and the text "1h 2m 5.500s"; exactly 0 s sets no bit and gives an empty string.
			byte dataflag = 0;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			dataflag |= (byte)(currentTime.Hours.Equals(0) ? 0 : 0x4); //0000.0100 = 4
			dataflag |= (byte)(currentTime.Minutes.Equals(0) ? 0 : 0x2); //0000.0010 = 2
			dataflag |= (byte)(currentTime.Seconds.Equals(0) ? 0 : 0x1); //0000.0001 = 1
			dataflag |= (byte)(currentTime.Milliseconds.Equals(0) ? 0 : 0x1); //0000.0001 = 1
			// TimeSpan.Hours is only the hours component, so whole days are not shown: 90000 s (1
			// day 1 hour) prints as "1h ".
			if ((dataflag & 0x4) == 0x4)
			{
				sb.AppendFormat("{0}h ", currentTime.Hours);
			}

			if ((dataflag & 0x2) == 0x2)
			{
				sb.AppendFormat("{0}m ", currentTime.Minutes);
			}

			if ((dataflag & 0x1) == 0x1)
			{
				// Milliseconds print with three digits, so 5.05s shows as "5.050s".
				if (!currentTime.Milliseconds.Equals(0))
				{
					//반내림
					sb.AppendFormat("{0}.{1:D3}s", currentTime.Seconds, currentTime.Milliseconds);
				}
				else
					sb.AppendFormat("{0}s", currentTime.Seconds);
			}

			_progressText.text = sb.ToString();
		}
	}

	public void SetSlotMax(bool isMax)
	{
		// While culled nothing is applied and nothing is cached; OnCullStateChanged re-applies the
		// max state from _elementState after culling ends.
		if (_isCull)
		{
			return;
		}

		//Icon 숨기기
		if(_slotIcon) 
			_slotIcon.gameObject.SetActive(!isMax);

		// When called from UpdateElement, _elementState still holds the previous state, so the
		// branches below fire only on a change into or out of SlotMax.
		bool prevIsMax = _elementState == ElementState.SlotMax;

		if (!prevIsMax && isMax != false)
		{
			if (_slotFlash != null)
			{
				// DORewind rewinds tweens targeting the flash image, such as the click flash, so
				// they do not keep changing its color over the max color set next.
				_slotFlash.DORewind();

				_slotFlash.color = new Color(1f,0.5f,0f,0.5f);
			}

			if (_slotDescriptionText != null)
			{
				_slotDescriptionText.alignment = TextAlignmentOptions.Center;
				// The max text is centered; the normal cost path in UpdateElement sets right
				// alignment again.
				_slotDescriptionText.text = OMTUtility.GetGameString(101000034);
			}
		}
		else if (prevIsMax && !isMax)
		{

			if (_slotFlash != null)
			{
				_slotFlash.color = Color.clear;
			}

			if (_slotDescriptionText != null)
			{
				_slotDescriptionText.text = string.Empty;
			}
		}


	}

	/// <summary>
	/// Snapshot of one public UpdateElement call, replayed after culling ends.
	/// </summary>
	private class UpdateElementInfo
	{
		public ElementType elementType;
		public ulong id;
		public string title;
		public string content;
		public EventType eventType;
		public double requireValue;
		public RequireType requireType;
		public ElementState elementState;

		public UpdateElementInfo(ElementType elementType, ulong id, string title, string content, EventType eventType,
			double requireValue, RequireType requireType, ElementState elementState)
		{
			this.elementType = elementType;
			this.id = id;
			this.title = title;
			this.content = content;
			this.eventType = eventType;
			this.requireValue = requireValue;
			this.requireType = requireType;
			this.elementState = elementState;
		}
	}

	/// <summary>
	/// SlotDisabledColor tints the slot icon and cost text in NotBought and SlotMax, and the main
	/// icon in NotBought; DisabledColor is laid over NotBought rows through the cover image.
	/// </summary>
	private static readonly Color SlotDisabledColor = new Color(0.8f, 0.8f, 0.8f, 0.8f);
	private static readonly Color DisabledColor = new Color(0f, 0f, 0f, 0.5f);

	private void UpdateElement(UpdateElementInfo info)
	{
		// A null snapshot means the public overload was never called, so there is nothing to
		// replay.
		if (info == null)
		{
			return;
		}

		UpdateElement(info.elementType, info.id, info.title, info.content, info.eventType, info.requireValue,
			info.requireType, info.elementState);
	}

	public void UpdateElement(ElementType elementType, ulong id, string title, string content, EventType eventType, 
		double requireValue, RequireType requireType, ElementState elementState)
	{
		//Culled 상태가 바뀌었을 때, 검사하기 위해 Cache
		_stagedInfo = new UpdateElementInfo(elementType, id, title, content, eventType, requireValue, requireType, elementState);

		// The snapshot stored above is what OnCullStateChanged replays, and only if the object is
		// active then.
		if (_isCull || !gameObject.activeInHierarchy)
		{
			return;
		}

		// Type and id come from each call, so a row can be reused for another element.
		_elementType = elementType;
		ElementId = id;

		_mainText.text = OMTUtility.GetGameStringFormat(101000032, title, content);

		if (_progressBackground != null)
		{
			switch (_elementType)
			{
				//퀘스트 타입일 때만 백그라운드를 켜준다.
				case ElementType.Quest:
					_mainText.alignment = TextAlignmentOptions.TopLeft;
					_progressBackground.gameObject.SetActive(true);
					UpdateQuestProgress();
					break;
				default:
					_mainText.alignment = TextAlignmentOptions.MidlineLeft;
					_progressBackground.gameObject.SetActive(false);
					break;
			}
		}

		switch (elementState)
		{
			case ElementState.Bought:
			case ElementState.CanBuy:
			case ElementState.SlotMax:
				_elementCoverUI.color = Color.clear;
				break;
			default:
				_elementCoverUI.color = DisabledColor;
				break;
		}

		_elementCoverUI.color = (elementState == ElementState.NotBought ? DisabledColor : Color.clear);

		// Rows lacking a slot icon or description text stop here, so their _elementState is never
		// updated and IsSlotmax stays false.
		if (_slotIcon == null || _slotDescriptionText == null)
		{
			return;
		}

		//Require 선택할 수 없는 색
		Color mainIconColor = elementState == ElementState.NotBought ? SlotDisabledColor : Color.white;
		// Quest rows past NotBought get the same blue as a CanBuy slot on their main icon instead
		// of white.
		if(elementType == ElementType.Quest && elementState != ElementState.NotBought)
			mainIconColor = new Color(0f,0.78f,1f);
		_iconUI.color = mainIconColor;

		Color slotColor;
		switch (elementState)
		{
			case ElementState.Bought:
				slotColor = Color.white;
				break;
			case ElementState.CanBuy:
				slotColor = new Color(0f,0.78f,1f);
				break;
			default:
				slotColor = SlotDisabledColor;
				break;
		}

		_slotDescriptionText.color = slotColor;
		_slotIcon.color = slotColor;

		//Require 슬롯들
		SetSlotMax(elementState == ElementState.SlotMax);


		// Stored only after the SetSlotMax call above, which needs the previous state to detect
		// the change.
		_elementState = elementState;

		// A maxed slot keeps the centered text from SetSlotMax; event text, icon and cost are not
		// written.
		if (elementState == ElementState.SlotMax)
		{
			return;
		}

		_slotEventType = eventType;

		string eventTypeText = string.Empty;
		string slotValueText = string.Empty;

		//단순 타입 교체만. 실질적인 이벤트 처리는 뷰 컨트롤러에서 수행.
		switch (_slotEventType)
		{
			case EventType.LevelUp:
				eventTypeText = GameData.Instance.GetString(101000009);
				break;
			case EventType.Buy:
				eventTypeText = GameData.Instance.GetString(101000010);
				break;
			default:
				break;
		}

		_slotRequireType = requireType;
		_slotIcon.sprite = app.view.RequireIconContainer[requireType];

		switch (requireType)
		{
			//블랙 젬은 정수 타입
			case RequireType.Gem:
				// The "0" format rounds to a whole number, so a gem cost of 12.6 shows as "13";
				// other types go through DoubleToString.ToSuffixString with 2 as its second
				// argument.
				slotValueText = requireValue.ToString("0");
				break;
			default:
				slotValueText = DoubleToString.ToSuffixString(requireValue, 2);
				break;
		}

		_slotDescriptionText.alignment = TextAlignmentOptions.Right;
		_slotDescriptionText.text = OMTUtility.GetGameStringFormat(101000033, eventTypeText, slotValueText);
	}

	public void PlayPopTweenOnRequireSlot(int slotIdx)
	{
		if (_isCull)
		{
			return;
		}

		OMTUtility.StartPopScaleTween(_slotIcon.transform, Vector3.one * 1.5f, 0.3f);
	}

	public void OnRequireSlotClick(int idx)
	{
		// The click is always reported to the application; only the flash is limited to CanBuy
		// rows that are active and not culled.
		Notify("main.element.require@click");

		if (_elementState != ElementState.CanBuy)
		{
			return;
		}

		if (gameObject.activeInHierarchy && !_isCull)
		{
			OMTUtility.StartFlashUITween(_slotFlash, 0.3f);
		}
	}
}
