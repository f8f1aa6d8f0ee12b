/*
 * Shows a notice window unless the player chose to hide notices for the day and the notice text
 * has not changed since then. The window is a single instance loaded from Resources; Show creates
 * it and confirming destroys it. The hide choice, its date and a hash of the last content are kept
 * in PlayerPrefs.
 */
using System;
using System.Linq;
using thelab.mvc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UINoticeWindow : View
{
	private static UINoticeWindow _instance;

	[SerializeField]
	private TextMeshProUGUI _contentText;

	[SerializeField]
	private Toggle _dontShowToggle;

	private bool _dontShowForDay;

	public static void CreateInstance()
	{
		if (_instance == null)
		{
			GameObject windowObject = Resources.Load<GameObject>("UI/Common/NoticeWindow");
			windowObject = UnityEngine.Object.Instantiate(windowObject);
			_instance = windowObject.GetComponent<UINoticeWindow>();
		}
		_instance.transform.localPosition = Vector3.zero;
		_instance.transform.localScale = Vector3.one;
	}

	private static void KillInstance()
	{
		if (_instance == null)
		{
			return;
		}
		UnityEngine.Object.Destroy(_instance.gameObject);
		_instance = null;
	}

	public static bool CanShowNotice(string content, bool ignoreDontShowForDay)
	{
		bool dontShowNotice = PlayerPrefs.GetInt("DontShowNotice", 0) == 1;
		if (!dontShowNotice || ignoreDontShowForDay)
		{
			return true;
		}
		// The hash folds each character in as hash * 31 + c, with int overflow wrapping; e.g. "ab"
		// gives 97 * 31 + 98 = 3105.
		bool contentChanged = (content ?? string.Empty).Aggregate(0, (hash, c) => hash * 31 + c) != PlayerPrefs.GetInt("NoticeHashCode", 0);
		DateTime now = DateTime.Now;
		// A missing timestamp defaults to DateTime's minimum value. The whole date is compared,
		// so the notice stays hidden for the rest of that day only.
		DateTime hideTimeStamp = DateTime.Parse(PlayerPrefs.GetString("NoticeHideTimeStamp", new DateTime().ToString()));
		return hideTimeStamp.Date != now.Date || contentChanged;
	}

	public static void Show(string content, bool ignoreDontShowForDay = false)
	{
		if (CanShowNotice(content, ignoreDontShowForDay))
		{
			// The hash is stored even for empty content. Empty content opens no window and shows
			// an alert only when the daily setting is ignored.
			PlayerPrefs.SetInt("NoticeHashCode", (content ?? string.Empty).Aggregate(0, (hash, c) => hash * 31 + c));
			if (string.IsNullOrEmpty(content))
			{
				if (ignoreDontShowForDay)
				{
					UIAlertWindow.Show(string.Empty, OMTUtility.GetGameStringLocal(1900030056u));
				}
			}
			else
			{
				CreateInstance();
				_instance._contentText.text = content;
			}
		}
	}

	private void OnEnable()
	{
		_dontShowToggle.isOn = (PlayerPrefs.GetInt("DontShowNotice", 0) == 1);
	}

	public void OnClickConfirm()
	{
		// The toggle handler only updates _dontShowForDay, so the choice is saved here, together
		// with the current time when hiding.
		PlayerPrefs.SetInt("DontShowNotice", (!_dontShowForDay) ? 0 : 1);
		if (_dontShowForDay)
		{
			PlayerPrefs.SetString("NoticeHideTimeStamp", DateTime.Now.ToString());
		}
		KillInstance();
	}

	public void OnDontShowToggleChange()
	{
		_dontShowForDay = _dontShowToggle.isOn;
	}
}
