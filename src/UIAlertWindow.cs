using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Modal alert with a title, a message and one or two buttons, built from the Resources prefab
/// UI/Common/AlertWindow so it also works in the intro before any bundle is downloaded. Each Show
/// opens its own window; any button closes it, then runs that button's action.
/// </summary>
public class UIAlertWindow : MonoBehaviour
{
    const string PrefabPath = "UI/Common/AlertWindow";
    const int MaxButtonCount = 2;

    private TextMeshProUGUI _titleText;
    private TextMeshProUGUI _messageText;
    private Button[] _buttons;
    private TextMeshProUGUI[] _buttonLabels;

    /// <summary>
    /// Title and message with one OK button that only closes the window.
    /// </summary>
    public static void Show(string title, string message)
    {
        Show(title, message, new[] { GameData.GetStringWithoutAssetBundle(1900030014) }, null);
    }

    /// <summary>
    /// One button per label (at most two); a null action only closes.
    /// </summary>
    public static void Show(string title, string message, string[] buttonTexts, UnityAction[] buttonActions)
    {
        GameObject prefab = Resources.Load<GameObject>(PrefabPath);
        GameObject windowObject = Instantiate(prefab);
        windowObject.transform.localPosition = Vector3.zero;
        windowObject.transform.localScale = Vector3.one;

        windowObject.GetComponent<UIAlertWindow>().Open(title, message, buttonTexts, buttonActions);
    }

    private void Awake()
    {
        LoadComponents();
    }

    private void LoadComponents()
    {
        if (_buttons != null)
        {
            return;
        }

        _titleText = transform.Find("Window/TitleText").GetComponent<TextMeshProUGUI>();
        _messageText = transform.Find("Window/MessageText").GetComponent<TextMeshProUGUI>();
        _buttons = new Button[MaxButtonCount];
        _buttonLabels = new TextMeshProUGUI[MaxButtonCount];
        for (int i = 0; i < MaxButtonCount; i++)
        {
            Transform buttonTransform = transform.Find("Window/Buttons/Button" + i);
            _buttons[i] = buttonTransform.GetComponent<Button>();
            _buttonLabels[i] = buttonTransform.Find("Text").GetComponent<TextMeshProUGUI>();
        }
    }

    private void Open(string title, string message, string[] buttonTexts, UnityAction[] buttonActions)
    {
        LoadComponents();

        _titleText.gameObject.SetActive(!string.IsNullOrEmpty(title));
        _titleText.text = title ?? string.Empty;
        _messageText.text = message ?? string.Empty;

        int count = Mathf.Min(buttonTexts.Length, MaxButtonCount);
        for (int i = 0; i < MaxButtonCount; i++)
        {
            bool used = i < count;
            _buttons[i].gameObject.SetActive(used);
            _buttons[i].onClick.RemoveAllListeners();
            if (!used)
            {
                continue;
            }

            _buttonLabels[i].text = buttonTexts[i];
            UnityAction action = (buttonActions != null && i < buttonActions.Length) ? buttonActions[i] : null;
            _buttons[i].onClick.AddListener(() => OnClickButton(action));
        }

        gameObject.SetActive(true);
    }

    private void OnClickButton(UnityAction action)
    {
        // Closed before the action runs, so an action that opens another alert is not covered and
        // a second click cannot run it twice.
        foreach (Button button in _buttons)
        {
            button.onClick.RemoveAllListeners();
        }
        Destroy(gameObject);

        if (action != null)
        {
            action();
        }
    }
}
