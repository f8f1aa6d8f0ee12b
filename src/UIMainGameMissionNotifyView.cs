/*
 * Pops up a notice for completed missions queued in GameData, one mission per StartNotify call,
 * with a move tween and staggered fireworks. Awake takes the shared queue and empties it unless
 * the app's model is MainLobbyModel. Start picks the tween for the scene and shows the first
 * entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using LorsaRio.AssetBundles;
using DG.Tweening;

public class UIMainGameMissionNotifyView : thelab.mvc.View
{
    /// <summary>
    /// The same list object as GameData.Instance.CompleteMissions, so removing or clearing here
    /// drains that queue too.
    /// </summary>
    private List<ulong> missionList;

    private Transform _window;
    private Image _icon;
    private Image _glow;
    private TextMeshProUGUI _title;
    private TextMeshProUGUI _content;
    private Transform[] _fireworks;

    private Tween _moveTween;

    private void Awake()
    {
        missionList = GameData.Instance.CompleteMissions;

        // Any app whose model is not exactly MainLobbyModel discards all queued missions at
        // startup.
        if(app.model.GetType() != typeof(MainLobbyModel))
        {
            missionList.Clear();
        }

        _window = transform.Find("Window");
        _icon = _window.Find("ImageIcon").GetComponent<Image>();
        _glow = _window.Find("Glow").GetComponent<Image>();
        _glow.color = OMTUtility.UISceneColor;
        _title = _window.Find("TextElementTitle").GetComponent<TextMeshProUGUI>();
        _content = _window.Find("TextElementContent").GetComponent<TextMeshProUGUI>();
        Transform fireworksRoot = transform.Find("FireWorks");
        _fireworks = new Transform[fireworksRoot.childCount];
        for (int i = 0; i < _fireworks.Length; ++i)
        {
            _fireworks[i] = fireworksRoot.GetChild(i);
            _fireworks[i].gameObject.SetActive(false);
        }
        _moveTween = null;
    }

    private void Start()
    {
        // In the MainGameMode scene the first tween with the main-game id is used. Elsewhere
        // StartNotify falls back to the move id on its first call.
        if(gameObject.scene.name == "MainGameMode")
        {
            var tweenList = DOTween.TweensById("mission.notify.maingame");
            _moveTween = tweenList[0];
        }

        StartNotify();
    }

    public void StartNotify()
    {
        // An empty queue leaves the window and fireworks untouched.
        if (missionList.Count == 0) return;

        if (_moveTween == null)
        {
            var tweenList = DOTween.TweensById("mission.notify.move");
            _moveTween = tweenList[0];
        }

        // The oldest entry is taken and removed, so each call shows one mission in completion
        // order.
        IMission mission = GameData.Instance.GetMission(missionList[0]);
        missionList.RemoveAt(0);
        string path = string.Empty;
        // Every tutorial mission shares one icon path. Other missions use their id zero-padded to
        // ten digits.
        if (mission is TutorialMission) path = string.Format("UI/Icon/Tutorial", mission.Id);
        else path = string.Format("UI/Icon/{0:D10}", mission.Id);
        _icon.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>(path);

        if (_icon.sprite == null) Debug.LogError("cannot find icon :: " + path);
        
        _title.text = mission.Name;
        _content.text = mission.Explain;
        // The tween replays from the start, so a notice shown mid-animation starts over.
        _moveTween.Restart(true);

        foreach (Transform t in _fireworks)
        {
            StartCoroutine(StartFireWork(t));
        }
    }

    /// <summary>
    /// Each firework is hidden, then re-enabled after a random 1.2 to 1.4 seconds, which staggers
    /// their start.
    /// </summary>
    private IEnumerator StartFireWork(Transform firework)
    {
        firework.gameObject.SetActive(false);
        yield return new WaitForSeconds(Random.Range(1.2f, 1.4f));
        firework.gameObject.SetActive(true);
    }
}
