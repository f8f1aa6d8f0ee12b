using UnityEngine;
using thelab.mvc;
using TMPro;
using LorsaRio.AssetBundles;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

/// <summary>
/// Confirmation dialog that only enables its button once the player types the expected phrase, then
/// asks the server to reset the account.
/// </summary>
public class UIResetDataWindow : View 
{
    static UIResetDataWindow _instance;

    #region DESIGNER
    TextMeshProUGUI _userName;
    TextMeshProUGUI _inputText;
    TextMeshProUGUI _confirmText;
    Button _confirmButton;
    #endregion

    string _compareStr;
    
    public static void CreateResetDataWindow()
    {
        if (_instance == null)
        {
            var obj = CRAssetBundleManager.LoadAssetPreloaded<GameObject>("UI/MainLobby/MenuChild/ResetDataWindow");
            obj = Instantiate(obj);
            _instance = obj.GetComponent<UIResetDataWindow>();
            _instance.Initialize();
        }
        _instance.transform.localPosition = Vector3.zero;
        _instance.transform.localScale = Vector3.one;
        _instance.gameObject.SetActive(true);
    }

    public static void Close()
    {
        _instance.CloseWindow();
    }

    #region Unity Event
    

    /// <summary>
    /// Checked every frame so the button follows each keystroke; leading and trailing spaces in the
    /// input, and the zero-width space the input field ends its shown text with, are ignored.
    /// </summary>
    void Update()
    {
        string userInput = _inputText.text.Replace("\u200B", string.Empty).Trim();
        if (userInput == _compareStr)
        {
            _confirmButton.interactable = true;
            _confirmText.color = Color.green;
        }
        else
        {
            _confirmButton.interactable = false;
            _confirmText.color = Color.gray;
        }
    }
    #endregion

    void Initialize()
    {
        _userName = transform.Find("Window/UserName").GetComponent<TextMeshProUGUI>();
        _inputText = transform.Find("Window/InputButton/TextMeshPro - InputField/Text Area/Text").GetComponent<TextMeshProUGUI>();
        _confirmText = transform.Find("Window/Buttons/Confirm/Text").GetComponent<TextMeshProUGUI>();
        _confirmButton = transform.Find("Window/Buttons/Confirm").GetComponent<Button>();
        _compareStr = OMTUtility.GetGameString(StringKey.STRING_ID_100010124, null);

        _userName.text = OMTUtility.GetGameStringFormat(105000190, User.Instance.UserName);
    }

    public void OnConfirmButton()
    {
        // 초기화를 시작!

        // Lambda에게 초기화해달라고 요청.
        // The intro reloads only once the server has reset the account; a failed reset says so
        // and leaves the window open.
        AwsManager.Instance.InvokeLambda("ResetUserInfo", string.Format("{{\"AccountId\":\"{0}\"}}", AwsManager.Instance.UserID), (response) => {
            if (response != "1")
            {
                OMTUtility.ShowAlertWindow(string.Empty, OMTUtility.GetGameString(105000201ul));
                return;
            }

            User.Instance.IsAutoMode = false;
            // Auto mode is switched off before reloading the intro scene so it does not carry into the
            // fresh start.
            SceneManager.LoadScene("Intro");
        });
    }

    public void CloseWindow()
    {
        // Destroys the shared instance, so the next CreateResetDataWindow builds and initialises a
        // new one.
        Destroy(_instance.gameObject);
    }
}
