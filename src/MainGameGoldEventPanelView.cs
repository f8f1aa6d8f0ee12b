/*
 * Schedules bonus events and places one shared event view on screen. There are two modes.
 * GoldMonster fires on a timer with a randomized gap. The rescue mode fires each time the kill
 * count reaches a multiple of _bonusInterval, for users at level 25 or above. StartBonusTime
 * reparents the event view under a randomly chosen anchor and starts it. The callbacks subscribed
 * in Start move the back effect, return the view to its parent, send notifications and clear
 * IsPlayingEvent, which allows the next event.
 */
using System;
using thelab.mvc;
using UnityEngine;

public class MainGameGoldEventPanelView : View<MainGameApplication>
{
    public enum EventType
    {
        GoldMonster,
        RescueEvenet,
    }

    [SerializeField] EventType _eventType;

    /// <summary>
    /// Seconds between events in GoldMonster mode, and the kill-count divisor in rescue mode.
    /// </summary>
    [SerializeField] float _bonusInterval = 15.0f;

    [SerializeField] RectTransform _backEffect;

    [SerializeField] MainGameGoldEventView _eventMonster;
    [SerializeField] RectTransform _eventMonsterParent;

    [SerializeField] RectTransform[] _positions;

    [SerializeField] float _rewardFactor;
    /// <summary>
    /// Static, so every instance shares one value, set by whichever Awake runs last.
    /// </summary>
    public static float RewardFactor { get; private set; }

    public bool IsPlayingEvent { get; private set; }

    private float _nextBonusTime;

    private int _currentIndex;

    private double _lastExecutedMonsterKillCount;
    public double LastExecutedMonsterKillCount { set { _lastExecutedMonsterKillCount = value; } }

    private void Awake()
    {
        _eventMonster.gameObject.SetActive(false);

        RewardFactor = _rewardFactor;
    }

    private void Start()
    {
        SetNextBonusTime();

        _eventMonster.OnEventMonsterAppearance += OnEventMonsterAppearance;
        _eventMonster.OnEventMonsterDead += OnEventMonsterDead;
        _eventMonster.OnEventMonsterExit += OnEventMonsterExit;
    }

    private void Update()
    {
		if (_eventType == EventType.GoldMonster)
		{
			// An early player who passes the gate during play is scheduled from then on.
			if (float.IsPositiveInfinity(_nextBonusTime))
			{
				SetNextBonusTime();
			}
			else if (Time.time >= _nextBonusTime)
			{
				SetNextBonusTime();
				StartBonusTime();
			}
		}
        else
        {
			// With _bonusInterval 15 and a kill count of 30, the event fires once. The
			// _lastExecutedMonsterKillCount check stops it refiring every frame while the count
			// stays at 30.
			if (MainGameModel.MonsterKillCount % _bonusInterval == 0
                && MainGameModel.MonsterKillCount != 0
                && _lastExecutedMonsterKillCount < MainGameModel.MonsterKillCount
                && User.Instance.Level >= 25)
			{
                _lastExecutedMonsterKillCount = MainGameModel.MonsterKillCount;

                StartBonusTime();
			}
        }
		
    }

    private void SetNextBonusTime()
    {
		// Early players get no timed bonus: the infinite time never passes, until Update finds
		// them past the gate.
		if (User.Instance.Chapter < 2 && User.Instance.Level < 11)
		{
			// no bonus time
			_nextBonusTime = float.PositiveInfinity;
		}
		else
		{
			// A base of 15 plus a random 0 to 15 places the next event between 15 and 30 seconds
			// later.
			_nextBonusTime = Time.time + _bonusInterval + UnityEngine.Random.Range(0f, 15f);
		}
    }

    private void StartBonusTime()
    {
		// A skipped start is not retried; the next time was already scheduled before this call.
		// An event still running is not started over.
		if (!app.model.IsMainStage || app.model.IsTimeslipTweening || IsPlayingEvent)
		{
			return;
		}

        // The integer Random.Range excludes its upper bound, so every index of _positions can be
        // chosen.
        _currentIndex = UnityEngine.Random.Range(0, _positions.Length);
        // An anchor on the left half of the screen marks the event as left-side; the event view
        // uses this for its slide direction and text placement.
        bool isLeft = _positions[_currentIndex].anchorMin.x < 0.5f;

        _eventMonster.gameObject.SetActive(true);
        // Passing false keeps the view's local layout, so it takes its place relative to the
        // chosen anchor.
        _eventMonster.transform.SetParent(_positions[_currentIndex], false);

        _eventMonster.StartBonusTime(_currentIndex, isLeft);

        IsPlayingEvent = true;
    }

    private void OnEventMonsterAppearance()
    {
        print("OnGoldMonsterAppearance");

        if (_backEffect)
        {
            // Copies the chosen anchor's layout so the back effect sits behind the event view.
            _backEffect.anchorMin = _positions[_currentIndex].anchorMin;
            _backEffect.anchorMax = _positions[_currentIndex].anchorMax;
            _backEffect.anchoredPosition = _positions[_currentIndex].anchoredPosition;

            _backEffect.gameObject.SetActive(true);
        }

        if (_eventType == EventType.GoldMonster)
        {
            Notify("main.goldmonster@appear");
        }
        else
        {
			Notify("main.rescuemonster@appear");
        }
    }

    private void OnEventMonsterDead()
    {
        print("OnGoldMonsterDead");

        if (_backEffect)
        {
            _backEffect.gameObject.SetActive(false);
        }

        // Moves the view back under its home parent so the next StartBonusTime can place it again.
        _eventMonster.transform.SetParent(_eventMonsterParent, false);
		
        if (_eventType == EventType.GoldMonster)
		{
			Notify("main.goldmonster@dead");
		}
		else
		{
            Notify("main.rescuemonster@dead");
		}

        IsPlayingEvent = false;
    }

    private void OnEventMonsterExit()
    {
        print("OnGoldMonsterExit");

        if (_backEffect)
        {
            _backEffect.gameObject.SetActive(false);
        }

        _eventMonster.transform.SetParent(_eventMonsterParent, false);

		// Maps the anchor from the UI camera's viewport into the main camera's world space, then 3
		// units down, for the escape effect. This runs only on exit, not on death.
		Vector3 viewPos = app.view.UICamera.WorldToViewportPoint(_positions[_currentIndex].position);
		viewPos = Camera.main.ViewportToWorldPoint(viewPos);
		viewPos += Vector3.down * 3.0f;
		app.view.RescueBloodEffect(viewPos, 2.0f);
		
		if (_eventType == EventType.GoldMonster)
		{
			Notify("main.goldmonster@exit");
		}
		else
		{
            Notify("main.rescuemonster@exit");
		}

        IsPlayingEvent = false;
    }
}
