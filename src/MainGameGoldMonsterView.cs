/*
 * Runs a tappable gold monster in the UI. StartBonusTime resets hp, sets the exit deadline and
 * slides the monster in from its screen side. Taps in Idle or TakeDamage swap in the damage sprite
 * and lower hp. Update puts the idle sprite back after _invincibleTime and starts a timed exit
 * once the deadline passes. ExitAsync slides the monster out and fires the dead or exit callback,
 * depending on how it ended.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using thelab.mvc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainGameGoldMonsterView : View<MainGameApplication>, IPointerDownHandler
{
    [SerializeField] Image _monsterImage;
    [SerializeField] TextMeshProUGUI _touchText;

    /// <summary>
    /// Indexed by anchor index with no length check, so both sprite arrays need an entry for every
    /// position the panel can choose.
    /// </summary>
    [SerializeField] Sprite[] _idleSprites;
    [SerializeField] Sprite[] _takeDamageSprites;

    [SerializeField] int _maxHp = 15;
    [SerializeField] float _invincibleTime = 0.15f;
    [SerializeField] float _bonusTime = 10.0f;

    private RectTransform _rectTransform;

    private bool _isLeft;
    private int _currentIndex;
    private int _hp;

    private float _nextIdleTime;
    private float _nextExitTime;

    public System.Action OnGoldMonsterAppearance;
    public System.Action OnGoldMonsterExit;
    public System.Action OnGoldMonsterDead;

    private enum GoldMonsterState
    {
        Appearance,
        Idle,
        TakeDamage,
        Exit,
        Dead,
    }
    /// <summary>
    /// Starting in Exit keeps Update's deadline check idle until StartBonusTime.
    /// </summary>
    private GoldMonsterState _state = GoldMonsterState.Exit;

    private void Awake()
    {
        _rectTransform = transform as RectTransform;
        _monsterImage.enabled = false;
    }

    private void Update()
    {
        // Once _invincibleTime has passed since the last hit, the idle sprite returns. The state
        // stays TakeDamage, which still accepts taps.
        if (_state == GoldMonsterState.TakeDamage && Time.time >= _nextIdleTime)
        {
            _nextIdleTime = 0f;
            _monsterImage.sprite = _idleSprites[_currentIndex];
        }

        // Excluding Dead and Exit starts the exit coroutine once; the deadline can also pass
        // during Appearance.
        if (_state != GoldMonsterState.Dead && _state != GoldMonsterState.Exit && Time.time >= _nextExitTime)
        {
            StartCoroutine(ExitAsync(false));
        }
    }

    public void StartBonusTime(int index, bool isLeft)
    {
        _hp = _maxHp;

        _currentIndex = index;
        _isLeft = isLeft;

        _nextExitTime = Time.time + _bonusTime;

        _monsterImage.enabled = true;
        _monsterImage.sprite = _idleSprites[_currentIndex];

        // Puts the text 300 units to the right of a left-side monster and 300 units to its left
        // otherwise.
        _touchText.rectTransform.anchoredPosition = new Vector2(isLeft ? 300 : -300, _touchText.rectTransform.anchoredPosition.y);

        StartCoroutine(AppearanceAsync());
    }

    private IEnumerator AppearanceAsync()
    {
        _state = GoldMonsterState.Appearance;

        _monsterImage.DOKill();
        transform.DOKill();

        // Starts 500 units out toward the monster's screen side and moves in to the anchor over
        // 0.3 seconds.
        var startPosition = (_isLeft ? Vector2.left : Vector2.right) * 500f;
        var endPosition = Vector2.zero;

        float duration = 0.3f;

        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            _rectTransform.anchoredPosition = Vector2.Lerp(startPosition, endPosition, t / duration);
            yield return null;
        }

        // The loop stops before t reaches the duration, so the last lerp falls short of the end;
        // this snaps the monster onto it.
        _rectTransform.anchoredPosition = endPosition;

        // Idle is set before the callback, so taps count from here.
        _state = GoldMonsterState.Idle;

        if (OnGoldMonsterAppearance != null)
        {
            OnGoldMonsterAppearance();
        }
    }

    private IEnumerator ExitAsync(bool isDead)
    {
        if (isDead)
        {
            _state = GoldMonsterState.Dead;
        }
        else
        {
            _state = GoldMonsterState.Exit;
        }

        // Kills any running hit shake so it does not fight the slide-out, and completes the hit
        // fade so the creature does not stay dimmed in later appearances.
        _monsterImage.DOKill(true);
        transform.DOKill();

        var startPosition = Vector2.zero;
        var endPosition = (_isLeft ? Vector2.left : Vector2.right) * 500f;

        float duration = 0.3f;

        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            _rectTransform.anchoredPosition = Vector2.Lerp(startPosition, endPosition, t / duration);
            yield return null;
        }

        // Snaps fully off-screen for the same reason as the appearance.
        _rectTransform.anchoredPosition = endPosition;

        _monsterImage.enabled = false;

        if (isDead && OnGoldMonsterDead != null)
        {
            OnGoldMonsterDead();
        }
        else if (!isDead && OnGoldMonsterExit != null)
        {
            OnGoldMonsterExit();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Taps during the appearance or after the exit starts do nothing.
        if (_state != GoldMonsterState.Idle && _state != GoldMonsterState.TakeDamage)
        {
            return;
        }

        _monsterImage.sprite = _takeDamageSprites[_currentIndex];

        // With _maxHp 15, fourteen taps play hit feedback and the fifteenth starts the death exit.
        _hp -= 1;

        if (_hp <= 0)
        {
            StartCoroutine(ExitAsync(true));
        }
        else
        {
            _state = GoldMonsterState.TakeDamage;

            _nextIdleTime = Time.time + _invincibleTime;

            // Multiplying white by 0.5 also halves alpha; DOColor fades back to opaque white over
            // _invincibleTime.
            _monsterImage.color = Color.white * 0.5f;
            _monsterImage.DOColor(Color.white, _invincibleTime);

            // A DOTween shake: strength 20, vibrato 10, randomness 90, no snapping, fading out.
            transform.DOShakePosition(_invincibleTime, 20f, 10, 90f, false, true);

            Notify("main.goldmonster@hit");
        }
    }
}
