/*
 * Shows toast messages, each with an optional icon, one at a time under the object named "UI
 * Canvas". The first Show creates the instance and displays its message at once; later calls queue
 * behind it. The instance is never destroyed here: each toast is hidden by disabling its
 * components, and Update shows the next queued message after a short gap.
 */
using LorsaRio.AssetBundles;
using System.Collections.Generic;
using thelab.mvc;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIToastMessage : View
{
    static UIToastMessage _instance;

    TextMeshProUGUI _text;
    Image _dimImage;
    Image _image;

    float _createTime = 0;
    /// <summary>
    /// Seconds a toast stays visible, counted with scaled delta time, so toasts freeze while
    /// Time.timeScale is 0.
    /// </summary>
    float _destroyTime = 2;

    Queue<Message> _nextMessage = new Queue<Message>();

    public static void CreateToastMessage()
    {
        if (_instance == null)
        {
            var obj = CRAssetBundleManager.LoadAssetPreloaded<GameObject>("UI/Common/UIToastMessage");
            obj = UnityEngine.Object.Instantiate<GameObject>(obj);

            var canvasTransform = GameObject.Find("UI Canvas").GetComponent<Transform>();

            obj.transform.SetParent(canvasTransform, false);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;

            ((obj.transform as RectTransform).anchoredPosition) = Vector2.zero;
            _instance = obj.GetComponent<UIToastMessage>();
        }
    }

    public static void Show(string message, Sprite sprite = null)
    {
        if (_instance == null)
        {
            CreateToastMessage();

            // The first message is shown right away, with no gap, because Awake has just reset the
            // timer to 0.
            _instance.SetMessage(new Message(message, sprite));
            return;
        }

        _instance._nextMessage.Enqueue(new Message(message, sprite));
    }

    void Awake()
    {
        _image = transform.Find("Image").GetComponent<Image>();
        _text = transform.Find("MessageText").GetComponent<TextMeshProUGUI>();
        _dimImage = (transform as RectTransform).GetComponent<Image>();
        _createTime = 0;
    }

    void Update()
    {
        _createTime += Time.deltaTime;


        // 제거
        if (_createTime >= _destroyTime)
        {
            SetActiveToToastMessage(false);
        }

        // 보낼 메시지가 있다면 보낸다.
        if (_text.IsActive() == false && _nextMessage.Count > 0 && _createTime >= _destroyTime + 0.5f)
        {
            _createTime = 0;

            SetMessage(_nextMessage.Dequeue());
            SetActiveToToastMessage(true);
        }
    }

    void SetActiveToToastMessage(bool activate)
    {
        _text.enabled = activate;
        _dimImage.enabled = activate;

        // This only ever switches the icon off. SetMessage, which runs just before activation,
        // enables it only for a message that has a sprite.
        if (_image.enabled)
        {
            _image.enabled = activate;
        }
    }

    void SetMessage(Message message)
    {
        _text.text = message.message;
        _image.enabled = message.sprite != null;
        _image.sprite = message.sprite;
    }


    private struct Message
    {
        public string message;
        public Sprite sprite;

        public Message(string content, Sprite image)
        {
            message = content;
            sprite = image;
        }
    }
}
