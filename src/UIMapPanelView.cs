/*
 * Shows the player's progress on a chapter map: a percentage of the final chapter's level cap, a
 * pulse on the line at the current chapter, and a marker placed between boss elements by the level
 * reached. Reset fills the serialized references by walking fixed child paths, and Start numbers
 * the boss labels. Each time the panel is enabled, UpdatePanel redraws everything from the chapter
 * and level in User and the level caps in GameData.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIMapPanelView : MonoBehaviour
{
	[SerializeField]
	private CanvasGroup[] _linesGraphics;

	[SerializeField]
	private List<TextMeshProUGUI> _bossChapterTexts;

	[SerializeField]
	private RectTransform[] _elementPositions;

	[SerializeField]
	private RectTransform _currentPositionMarker;

	[SerializeField]
	private TextMeshProUGUI _currentChapterText;

	[SerializeField]
	private Image _progressGauge;

	[SerializeField]
	private TextMeshProUGUI _progressText;

	/// <summary>
	/// A boss element without a Description child adds no label, so the label list can be shorter
	/// than the position array and its indices need not match the element indices.
	/// </summary>
	private void Reset()
	{
		Transform lineImages = transform.Find("Background/LineImages");
		_linesGraphics = new CanvasGroup[lineImages.childCount];
		for (int i = 0; i < _linesGraphics.Length; i++)
		{
			_linesGraphics[i] = lineImages.GetChild(i).GetComponent<CanvasGroup>();
		}
		Transform bossElements = transform.Find("Background/BossElements");
		_bossChapterTexts = new List<TextMeshProUGUI>();
		_elementPositions = new RectTransform[bossElements.childCount];
		for (int j = 0; j < bossElements.childCount; j++)
		{
			Transform bossElement = bossElements.GetChild(j);
			Transform description = bossElement.Find("Description");
			if (description != null)
			{
				_bossChapterTexts.Add(description.GetComponent<TextMeshProUGUI>());
			}
			_elementPositions[j] = bossElement.Find("StartPoint") as RectTransform;
		}
		_currentPositionMarker = transform.Find("Background/CurrentPosition") as RectTransform;
		_currentChapterText = transform.Find("ProgressInfoPanel/CurrentChapterText").GetComponent<TextMeshProUGUI>();
		_progressGauge = transform.Find("ProgressInfoPanel/ProgressCircle/ProgressGauge").GetComponent<Image>();
		_progressText = transform.Find("ProgressInfoPanel/ProgressCircle/ProgressText").GetComponent<TextMeshProUGUI>();
	}

	private void Start()
	{
		// Numbering starts at index 1, so the first label keeps its authored text; e.g. index 3
		// gets the number written as 03.
		for (int i = 1; i < _bossChapterTexts.Count; i++)
		{
			_bossChapterTexts[i].text = "Chapter\n<size=1.5em>" + i.ToString("00");
		}
	}

	private void OnEnable()
	{
		UpdatePanel();
	}

	private void UpdatePanel()
	{
		int chapter = User.Instance.Chapter;
		float level = User.Instance.Level;
		ClassNameInfo classNameInfo = GameData.Instance.GetClassNameInfo(GameData.MaxChapter);
		int maxLevel = classNameInfo.maxLevel;
		// Both indices are clamped to their arrays, so a chapter past the end keeps the last line
		// and the last position.
		int currentIndex = Mathf.Clamp(chapter - 1, 0, _linesGraphics.Length - 1);
		int nextIndex = Mathf.Clamp(chapter, 0, _elementPositions.Length - 1);
		// Progress is measured against the final chapter's cap; e.g. level 45 of 300 fills 0.15 of
		// the gauge and reads 15.00.
		float progress = level / maxLevel;
		_progressGauge.fillAmount = progress;
		_progressText.text = (progress * 100f).ToString("F2") + "<size=0.5em>%";
		_currentChapterText.text = OMTUtility.GetGameStringFormat(101000041u, chapter);
		for (int i = 0; i < _linesGraphics.Length; i++)
		{
			if (i == currentIndex)
			{
				_linesGraphics[i].alpha = 1f;
				_linesGraphics[i].DOKill();
				// Only the current line pulses. Its earlier pulse is killed first so re-enabling
				// does not stack tweens.
				_linesGraphics[i].DOFade(0.5f, 0.5f).SetLoops(-1).SetAutoKill();
			}
			else if (i < currentIndex)
			{
				_linesGraphics[i].DOKill();
				_linesGraphics[i].alpha = 1f;
			}
			else
			{
				_linesGraphics[i].DOKill();
				_linesGraphics[i].alpha = 0.5f;
			}
		}
		ClassNameInfo previousClassNameInfo = GameData.Instance.GetClassNameInfo(chapter - 1);
		ClassNameInfo currentClassNameInfo = GameData.Instance.GetClassNameInfo(chapter);
		int startLevel = 0;
		if (chapter > 1)
		{
			startLevel = previousClassNameInfo.maxLevel;
		}
		int endLevel = currentClassNameInfo.maxLevel;
		Vector2 startPosition = (_elementPositions[currentIndex].parent as RectTransform).anchoredPosition + _elementPositions[currentIndex].anchoredPosition;
		Vector2 endPosition = (_elementPositions[nextIndex].parent as RectTransform).anchoredPosition + _elementPositions[nextIndex].anchoredPosition;
		// t is the share of the current chapter's level band already passed; e.g. chapter 2 with
		// caps 100 and 200 at level 150 gives 0.5, halfway between the two elements. Vector2.Lerp
		// clamps t to 0..1. Each position adds the element's offset to its parent's, so StartPoint
		// is placed relative to its boss element.
		float t = (level - startLevel) / (endLevel - startLevel);
		_currentPositionMarker.anchoredPosition = Vector2.Lerp(startPosition, endPosition, t);
	}
}
