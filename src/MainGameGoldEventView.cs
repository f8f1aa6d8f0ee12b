/*
 * Runs a UI creature that the user taps within a time limit. StartBonusTime resets hp, sets the
 * exit deadline, picks the sprite and animator and starts the appearance coroutine. Taps in Idle
 * or TakeDamage lower hp; at zero, ExitAsync(true) runs. If the deadline passes first, Update runs
 * ExitAsync(false). The GoldMonster type slides in and out horizontally. The rescue type does not
 * slide; on death it sets IsRescue and waits for IsCongratulate on its animator. The callbacks
 * fire when the appearance and the exit finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using thelab.mvc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainGameGoldEventView : View<MainGameApplication>, IPointerDownHandler
{
    public enum EventType
    {
        GoldMonster,
        RescueEvenet,
    }

    [SerializeField] EventType _eventType;

    [SerializeField] Image _monsterImage;
    [SerializeField] Animator _monsterAnimator;
    [SerializeField] TextMeshProUGUI _touchText;

    [SerializeField] Sprite[] _idleSprites;
    [SerializeField] Sprite[] _takeDamageSprites;
    [SerializeField] RuntimeAnimatorController[] _rescueAnimators;

    /// <summary>
    /// Taps needed to finish the event: with 15, fourteen taps each play a hit and the fifteenth
    /// starts the death exit.
    /// </summary>
    [SerializeField] int _maxHp = 15;
    [SerializeField] float _invincibleTime = 0.15f;
    [SerializeField] float _bonusTime = 10.0f;

    private RectTransform _rectTransform;

    private bool _isLeft;
    private int _currentIndex;
    private int _hp;

    private float _nextIdleTime;
    private float _nextClickableTime;
    private float _nextExitTime;

    public System.Action OnEventMonsterAppearance;
    public System.Action OnEventMonsterExit;
    public System.Action OnEventMonsterDead;

    private enum GoldEventState
    {
        Appearance,
        Idle,
        TakeDamage,
        Exit,
        Dead,
    }
    /// <summary>
    /// Starting in Exit keeps Update idle until StartBonusTime is called.
    /// </summary>
    private GoldEventState _state = GoldEventState.Exit;

    private void Awake()
    {
        _rectTransform = transform as RectTransform;
        _monsterImage.enabled = false;
    }

    private void Update()
    {
        // Dead and Exit are excluded so the exit coroutine starts only once. The deadline can
        // still pass during Appearance.
        if (_state != GoldEventState.Dead && _state != GoldEventState.Exit && Time.time >= _nextExitTime)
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

        // The anchor index picks the sprite, so a non-empty array needs an entry for every
        // position.
        if (_idleSprites.Length > 0)
        {
            _monsterImage.sprite = _idleSprites[_currentIndex];
        }

		if (_rescueAnimators.Length > 0)
		{
			_monsterAnimator.runtimeAnimatorController = _rescueAnimators[OMTUtility.RandomRange(0, _rescueAnimators.Length)];
		}

		if (_eventType == EventType.GoldMonster)
		{
			// Puts the text 300 units to the right of a left-side creature and 300 units to its
			// left otherwise.
			_touchText.rectTransform.anchoredPosition = new Vector2(isLeft ? 300 : -300, _touchText.rectTransform.anchoredPosition.y);
		}
        else
        {
            _touchText.text = OMTUtility.GetGameString(100010152ul);
			// Mirrors the text horizontally for right-side creatures.
			_touchText.rectTransform.localScale = new Vector3(isLeft ? 1 : -1, 1, 1);
        }

        StartCoroutine(AppearanceAsync());
    }

    private IEnumerator AppearanceAsync()
    {
        _state = GoldEventState.Appearance;

        if (_eventType == EventType.GoldMonster)
		{
			_monsterImage.DOKill();
			transform.DOKill();

			// Starts 500 units out toward the chosen screen side and moves in to the anchor over
			// 0.3 seconds.
			var startPosition = (_isLeft ? Vector2.left : Vector2.right) * 500f;
			var endPosition = Vector2.zero;

			float duration = 0.3f;

			for (float t = 0f; t < duration; t += Time.deltaTime)
			{
				_rectTransform.anchoredPosition = Vector2.Lerp(startPosition, endPosition, t / duration);
				yield return null;
			}
		}

        // Idle is set before the callback, so taps count from this point.
        _state = GoldEventState.Idle;

        if (OnEventMonsterAppearance != null)
        {
            OnEventMonsterAppearance();
        }
    }

    private IEnumerator ExitAsync(bool isDead)
    {
        if (isDead)
        {
            _state = GoldEventState.Dead;
        }
        else
        {
            _state = GoldEventState.Exit;
        }

		if (_eventType == EventType.GoldMonster)
		{
			// Completes a running hit fade, so the creature does not stay dimmed in later appearances.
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
		}
        else
        {
            switch (_state)
            {
                case GoldEventState.Exit:
                    break;
                    
                case GoldEventState.Dead:
                    _monsterAnimator.SetBool("IsRescue", true);

                    // Holds the exit until something sets IsCongratulate on the animator; clearing
                    // it afterwards means the next death waits again.
                    yield return new WaitUntil(() => _monsterAnimator.GetBool("IsCongratulate"));

					_monsterAnimator.SetBool("IsCongratulate", false);
					break;
            }

			// The controller is dropped; the next StartBonusTime assigns a random one again.
			_monsterAnimator.runtimeAnimatorController = null;
        }

		_monsterImage.enabled = false;

        if (isDead && OnEventMonsterDead != null)
        {
            OnEventMonsterDead();
        }
        else if (!isDead && OnEventMonsterExit != null)
        {
            OnEventMonsterExit();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Taps are ignored during the appearance and after the exit begins. Taps during TakeDamage
        // still count.
        if (_state != GoldEventState.Idle && _state != GoldEventState.TakeDamage)
        {
            return;
        }

        if (_takeDamageSprites.Length > 0)
        {
            _monsterImage.sprite = _takeDamageSprites[_currentIndex];
        }

        _hp -= 1;

        if (_hp <= 0)
        {
            if (_eventType == EventType.RescueEvenet)
            {
                _touchText.text = OMTUtility.GetGameString(100010153ul);
            }

            StartCoroutine(ExitAsync(true));
        }
        else
        {
            _state = GoldEventState.TakeDamage;

            _nextIdleTime = Time.time + _invincibleTime;

            // Multiplying white by 0.5 also halves alpha, so the creature dims and then fades back
            // to full white over _invincibleTime.
            _monsterImage.color = Color.white * 0.5f;
            _monsterImage.DOColor(Color.white, _invincibleTime);

            // A DOTween shake: strength 20, vibrato 10, randomness 90, no snapping, fading out.
            transform.DOShakePosition(_invincibleTime, 20f, 10, 90f, false, true);

			if (_eventType == EventType.GoldMonster)
			{
                Notify("main.goldmonster@hit");
			}
			else
			{
                Notify("main.rescuemonster@hit");
			}
        }
    }
}
