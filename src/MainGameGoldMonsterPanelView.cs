/*
 * Schedules the timed gold-monster event and places the monster view at a randomly chosen screen
 * anchor. Start sets the first time and subscribes to the view's callbacks. Update starts an event
 * once the time passes, and the callbacks move the back effect and send notifications.
 * SetNextBonusTime runs only in Start and when an event fires. A user below the gate at Start gets
 * an infinite time that Update never reaches, so no event fires for that user.
 */
using thelab.mvc;
using UnityEngine;

public class MainGameGoldMonsterPanelView : View<MainGameApplication>
{
    [SerializeField] float _bonusInterval = 15.0f;

    [SerializeField] RectTransform _backEffect;

    [SerializeField] MainGameGoldMonsterView _goldMonster;
    [SerializeField] RectTransform _goldMonsterParent;

    [SerializeField] RectTransform[] _positions;

    private float _nextBonusTime;

    private int _currentIndex;

    private void Awake()
    {
        _goldMonster.gameObject.SetActive(false);
    }

    private void Start()
    {
        SetNextBonusTime();

        _goldMonster.OnGoldMonsterAppearance += OnGoldMonsterAppearance;
        _goldMonster.OnGoldMonsterDead += OnGoldMonsterDead;
        _goldMonster.OnGoldMonsterExit += OnGoldMonsterExit;
    }

    private void Update()
    {
        if (Time.time >= _nextBonusTime)
        {
            // The next time is set before the start attempt, so a start skipped outside the main
            // stage or during the timeslip tween waits for the next time.
            SetNextBonusTime();
            StartBonusTime();
        }
    }

    private void SetNextBonusTime()
    {
		if (User.Instance.Chapter < 2 && User.Instance.Level < 11)
		{
			// no bonus time
			_nextBonusTime = float.PositiveInfinity;
		}
		else
		{
			// Places the next event between 15 and 30 seconds away with the default interval.
			_nextBonusTime = Time.time + _bonusInterval + UnityEngine.Random.Range(0f, 15f);
		}
    }

    private void StartBonusTime()
    {
		if (!app.model.IsMainStage || app.model.IsTimeslipTweening)
		{
			return;
		}

        // Nothing here checks for an event still running, so a new start re-initializes the view
        // in place.
        _currentIndex = UnityEngine.Random.Range(0, _positions.Length);
        bool isLeft = _positions[_currentIndex].anchorMin.x < 0.5f;

        _goldMonster.gameObject.SetActive(true);
        _goldMonster.transform.SetParent(_positions[_currentIndex], false);

        _goldMonster.StartBonusTime(_currentIndex, isLeft);
    }

    private void OnGoldMonsterAppearance()
    {
        // Copies the chosen anchor's layout so the back effect sits behind the monster.
        _backEffect.anchorMin = _positions[_currentIndex].anchorMin;
        _backEffect.anchorMax = _positions[_currentIndex].anchorMax;
        _backEffect.anchoredPosition = _positions[_currentIndex].anchoredPosition;

        _backEffect.gameObject.SetActive(true);

        Notify("main.goldmonster@appear");
    }

    private void OnGoldMonsterDead()
    {
        _backEffect.gameObject.SetActive(false);

        // Returns the view to its home parent so the next start can reparent it.
        _goldMonster.transform.SetParent(_goldMonsterParent, false);

        Notify("main.goldmonster@dead");
    }

    private void OnGoldMonsterExit()
    {
        _backEffect.gameObject.SetActive(false);

        _goldMonster.transform.SetParent(_goldMonsterParent, false);

        Notify("main.goldmonster@exit");
    }
}
