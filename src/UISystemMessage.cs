/*
 * Scrolls system messages leftward across the UI canvas like a ticker. The first Show creates one
 * instance under the object named "UI Canvas". Later messages sent while it exists are appended
 * after a run of tabs, and the text is widened each time. Update moves the text every frame and
 * destroys the ticker once the text has passed off the left edge, so the next Show creates a fresh
 * one.
 */
using LorsaRio.AssetBundles;
using System;
using thelab.mvc;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UISystemMessage : View
{
    static UISystemMessage _instance;

    RectTransform _rectTransform;
    RectTransform _textTransform;

    TextMeshProUGUI _text;

    float _textSize;

    public static void CreateSystemMessage()
    {
        if (_instance == null)
        {
            var obj = CRAssetBundleManager.LoadAssetPreloaded<GameObject>("UI/Common/UISystemMessage");
            obj = UnityEngine.Object.Instantiate<GameObject>(obj);

            var canvasTransform = GameObject.Find("UI Canvas").GetComponent<Transform>();

            obj.transform.SetParent(canvasTransform);

            (obj.transform as RectTransform).anchoredPosition3D = Vector3.zero;
            (obj.transform as RectTransform).offsetMax =(obj.transform as RectTransform).offsetMin = Vector2.zero;
            obj.transform.localScale = Vector3.one;

                

            _instance = obj.GetComponent<UISystemMessage>();
        }
    }


    public static void Show(string message)
    {
        if (_instance == null)
        {
            CreateSystemMessage();
            _instance._text.text = message;
            (_instance._text.transform as RectTransform).sizeDelta = Vector2.right * _instance._text.text.Length * _instance._textSize;
            return;
        }

        _instance._text.text += "\t\t\t\t\t\t\t\t\t\t" + message;
        (_instance._text.transform as RectTransform).sizeDelta = Vector2.right * _instance._text.text.Length * _instance._textSize;
    }

	void Awake ()
	{
        _rectTransform = transform as RectTransform;
        _textTransform = transform.Find("MessageText").GetComponent<RectTransform>();
        _text = _textTransform.GetComponent<TextMeshProUGUI>();

        var scene = gameObject.scene;
        if (scene.name == "MainLobby")
        {
            _textSize = 15;
        }
        if(gameObject.scene.name == "MainGameMode")
        {
            _textSize = 65;
        }
	}
	
	void Update ()
	{
        // Moves half a world unit per frame, so the scroll speed depends on the frame rate.
        _textTransform.position += Vector3.left * 0.5f;

        // Destroys the ticker once the text's right edge (anchored x plus width) is one full
        // canvas width left of its anchor.
        if (_textTransform.sizeDelta.x + _textTransform.anchoredPosition3D.x <= _rectTransform.rect.width * -1)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
	}
}
