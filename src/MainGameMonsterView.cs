/*
 * Drives one pooled monster sprite each frame. It plays an idle sound, applies knockback motion,
 * picks a target in attack range (pets first, then the player), and either starts an attack or
 * walks toward the player. Per-instance stats come from MonsterModel by instance id, and
 * Initialize has to be called on every reuse to reset the state flags. Animation events clear the
 * attack and damage flags that PlayAttackAnimation and PlayHitReaction set, and IsStable depends
 * on those flags to allow new attacks and idle sounds. Hits and deaths are reported to the
 * controller.
 */
#pragma warning disable 0219
#pragma warning disable 0168
#pragma warning disable 0414

using System;
using UnityEngine;
using thelab.mvc;

public class MainGameMonsterView : View<MainGameApplication>, IActorView, IMonsterAnimationEvent, IPoolableMonster
{
	float _knockbackRadian = 0f;

	ulong _instanceId;

	SpriteFlash _flash;
	Animator _animator;

	bool _isMoved = false;

	Monster _data;

	Target _target;
	MonsterPrefabInfo _prefabInfo;

	AudioClip _idleSoundClip;
	float _fIdleSoundEndtime;
	bool _isComponentsLoaded;
	ShadowSprite _shadow;

	public ulong InstanceId
	{
		get
		{
			return _instanceId;
		}
		set
		{
			_instanceId = value;

			// Assigning the id also refreshes the cached instance data, so MonsterInfo and
			// MoveSpeed reflect the new monster.
			_data = app.model.MonsterModel.GetMonsterInstanceData(_instanceId);
		}
	}

	public MonsterInformation MonsterInfo { get { return _data.information; } }

	public bool IsKnockedAirborne { get; private set; }

	public bool IsKnockback { get; private set; }

	public float MoveSpeed
	{
		get
		{
			if (_data == null)
			{
				return 0f;
			}

			// Base speed is reduced by the ReduceMonsterMoveSpeed stat as a fraction; for example,
			// speed 4 with a stat of 0.25 gives 3. With no data the speed is 0, which disables
			// movement in Update.
			return _data.moveSpeed - (_data.moveSpeed * GameData.Instance.GetStatValue(User.StatType.ReduceMonsterMoveSpeed));
		}
	}

	public float FStartKnockbackTime { get; private set; }

	public float KnockbackPower { get; private set; }

	public bool IsDead { get; private set; }

	public bool IsDamaged { get; private set; }

	public bool IsAttack { get; private set; }

	public bool IsStable { get { return !IsDead && !IsDamaged && !IsAttack; } }

	public SpriteRenderer Renderer { get; private set; }

	public enum Target
	{
		AttackA,
		AttackB,
		SuppotA,
		SuppotB,
		Player,
	}

	public CRObjectPoolDispatcher PoolEventDispatcher { get; set; }

	public Vector3 CenterPosition { get { return Renderer.bounds.center; } }

	/// <summary>
	/// Initialize sets the guard flag, so component lookups and shadow creation happen once per
	/// pooled object. Sorting orders -2 and -3 keep the shadow drawn behind the sprite.
	/// </summary>
	void LoadComponents()
	{
		if (_isComponentsLoaded)
		{
			return;
		}

		_animator = GetComponent<Animator>();
		_flash = GetComponent<SpriteFlash>();
		_prefabInfo = GetComponent<MonsterPrefabInfo>();
		Renderer = GetComponent<SpriteRenderer>();

		if (_prefabInfo)
		{
			_idleSoundClip = OMTUtility.GetMonsterSfxClip("Idle", _prefabInfo);
		}

		Renderer.sortingOrder = -2;
		_shadow = OMTUtility.AttachShadow(transform, Color.black * 0.5f, new Vector3(90f, 0f, -30f), -3);
	}

	/// <summary>
	/// Resets every state flag and the idle sound timer, so a reused pooled monster starts standing
	/// and alive.
	/// </summary>
	public void Initialize(ulong instanceId)
	{
		LoadComponents();
		_isComponentsLoaded = true;
		_instanceId = instanceId;
		_data = app.model.MonsterModel.GetMonsterInstanceData(_instanceId);
		IsKnockedAirborne = false;
		IsKnockback = false;
		IsDead = false;
		IsDamaged = false;
		IsAttack = false;
		_fIdleSoundEndtime = 0;
	}

	void Update()
	{
		// The idle sound replays only after the previous clip's length has elapsed, and only while
		// the monster is not dead, damaged or attacking.
		if (_fIdleSoundEndtime < Time.time && IsStable && _idleSoundClip)
		{
			PlayIdleSound();
		}

		if (IsKnockedAirborne)
		{
			// Z advances at power*cos(angle)*30 per second. Y moves at (power*sin(angle) - seconds
			// elapsed)*30, so upward speed drops by one unit per second until the monster falls
			// back down.
			var p = transform.position;
			p.z += KnockbackPower * Time.deltaTime * Mathf.Cos(_knockbackRadian) * 30f;
			p.y += (KnockbackPower * Mathf.Sin(_knockbackRadian) - 1f * (Time.time - FStartKnockbackTime)) * Time.deltaTime * 30f;
			transform.position = p;
			_shadow.IsVisible = false;
			p = transform.position;
			// On landing, y is snapped to 0 and the shadow reappears. While airborne the early
			// return skips targeting and movement.
			if (p.y <= 0f)
			{
				IsKnockedAirborne = false;
				p.y = 0f;
				transform.position = p;
				_shadow.IsVisible = true;
			}
			return;
		}
		else if (IsKnockback)
		{
			// Ground knockback pushes along +z at KnockbackPower per second for about one second.
			// Unlike the airborne case, targeting still runs in the same frame.
			if (Time.time > FStartKnockbackTime + 1f)
			{
				IsKnockback = false;
			}
			Vector3 p = transform.position;
			p.z += KnockbackPower * Time.deltaTime;
			transform.position = p;
		}

		// _isMoved still holds whether Move ran during the previous frame. After syncing the
		// animator it is cleared, so the move animation stops one frame after movement stops.
		if (_animator && _isMoved != _animator.GetBool("IsMove"))
		{
			_animator.SetBool("IsMove", _isMoved);
		}

		_isMoved = false;

		Vector3 targetPosition = new Vector3();
		Vector3 direction = new Vector3();

		//몬스터는 펫v 먼저 체크
		for (int i = 0; i < app.view.PetActor.Length; ++i)
		{
			if (app.view.PetActor[i].Data == null)
			{
				continue;
			}

			targetPosition = app.view.PetActor[i].transform.position;
			direction = targetPosition - transform.position;

			// Only the z gap is compared with attackRange; x and y distance are ignored.
			if (Mathf.Abs(direction.z) < _data.attackRange)
			{
				// The loop index is cast to Target, so pet slots must line up with the first enum
				// values.
				_target = (Target)i;
				PlayAttackAnimation();

				return;
			}
		}

		targetPosition = app.view.UserView.transform.position;
		direction = targetPosition - transform.position;

		// If no pet is in range, the player is checked with the same z-only test. Otherwise the
		// monster walks toward the player, but only if its speed is positive.
		if (Mathf.Abs(direction.z) < _data.attackRange)
		{
			_target = Target.Player;
			PlayAttackAnimation();
		}
		else if (MoveSpeed > 0)
		{
			Move(direction);
		}
	}

	public void PlayAttackAnimation()
	{
		// The attack is refused while the monster is not stable, the player is dead or a timeslip
		// tween is running; this keeps it from attacking repeatedly until OnAttackEnd clears
		// IsAttack.
		if (!IsStable || app.view.UserView.IsDead || app.model.IsTimeslipTweening)
			return;

		_animator.SetTrigger("Attack");
		IsAttack = true;
	}

	public void PlayDeadAnimation()
	{
		// 몬스터의 종류에 따라 이펙트를 다르게 연출한다.
		if (MonsterInfo.type != MonsterInformation.MonsterType.Object)
		{
			app.view.CreateLastBloodEffect(transform.position, 2f);
		}
		else
		{
			app.view.ObjectDestroyEffect(transform.position, 1f);
		}

		// Full flash and the IsDead flag are set before the controller is notified, so IsStable is
		// already false for the rest of that frame's work.
		_flash.FlashAmount = 1f;
		IsDead = true;
		if (_animator)
		{
			_animator.SetBool("IsDead", IsDead);
		}

		app.controller.OnMonsterDead(InstanceId);
	}

	public void Move(Vector3 direction)
	{
		if (IsDamaged || IsDead)
		{
			return;
		}

		direction = direction.normalized * MoveSpeed * Time.deltaTime;

		// The x component is zeroed so monsters keep their lane and only close in along y and z.
		direction.x = 0.0f;
		transform.Translate(direction);

		// 움직인다.
		PlayMoveAnimation(direction);
	}

	#region IActorView

	public void PlayMoveAnimation(Vector3 direction)
	{
		_isMoved = true;
		_animator.SetBool("IsMove", _isMoved);
	}

	public void PlayHitFlash(bool isCritical)
	{
		// A critical hit always flashes red. Non-common monsters are tinted by remaining HP ratio:
		// above 0.7 white, above 0.4 yellow, above 0.1 light red, otherwise dark red; for example,
		// 50% HP flashes yellow. Common monsters always flash white.
		if (isCritical)
		{
			_flash.SetFlashColor(new Color(1f, 0f, 0f, _flash.flashColor.a));
		}
		else
		{
			if (_data.information.type != MonsterInformation.MonsterType.Common)
			{
				var curHpRatio = _data.currentHp / _data.maxHp;

				if (curHpRatio > 0.7f)
				{
					_flash.SetFlashColor(new Color(1f, 1f, 1f, _flash.flashColor.a));
				}
				else if (curHpRatio > 0.4f)
				{
					_flash.SetFlashColor(new Color(1f, 1f, 0f, _flash.flashColor.a));
				}
				else if (curHpRatio > 0.1f)
				{
					_flash.SetFlashColor(new Color(1f, 0.2f, 0.2f, _flash.flashColor.a));
				}
				else
				{
					_flash.SetFlashColor(new Color(0.5f, 0f, 0f, _flash.flashColor.a));
				}
			}
			else
			{
				_flash.SetFlashColor(new Color(1f, 1f, 1f, _flash.flashColor.a));
			}
		}

		_flash.FlashAmount = 1f;
	}

	public void PlayHitReaction()
	{
		if (_animator)
		{
			_animator.SetTrigger("Damaged");
		}
		IsDamaged = true;
	}

	public void OnAttackEnd()
	{
		IsAttack = false;
	}

	/// <summary>
	/// Called from the attack animation. Damage goes to the player, or to the pet slot whose index
	/// matches the stored Target value.
	/// </summary>
	public void OnAttackHit()
	{
		if (_target == Target.Player)
		{
			app.controller.OnMonsterAttackToPlayer(InstanceId);
		}
		else
		{
			app.controller.OnAttackMonsterToPet(InstanceId, (int)_target);
		}


	}

	public void OnHitReactionEnd()
	{
		IsDamaged = false;
	}

	public void OnKnockBackStart(float radian, float knockbackPower)
	{
		// A zero angle means a ground push along z; any other angle launches the monster airborne
		// along that angle.
		if (radian == 0f)
		{
			KnockbackPower = knockbackPower;
			IsKnockback = true;
			FStartKnockbackTime = Time.time;
		}
		else
		{
			KnockbackPower = knockbackPower;
			IsKnockedAirborne = true;
			_knockbackRadian = radian;
			FStartKnockbackTime = Time.time;
		}
	}


	#endregion

	void PlayIdleSound()
	{
		CRSoundManager.PlaySfx(_idleSoundClip, transform.position, 1f);
		// Schedules the next idle sound for when this clip finishes.
		_fIdleSoundEndtime = Time.time + _idleSoundClip.length;
	}

	#region IMonsterAnimationEvent

	public void OnPlayAttackSound()
	{
		CRSoundManager.PlaySfx(OMTUtility.GetMonsterSfxClip("Attack", _prefabInfo), transform.position, 1f);
	}

	public void OnPlayHitReactionSound()
	{
		CRSoundManager.PlaySfx("Sounds/Sfx/Monster", OMTUtility.GetSfxPath("HitReaction", 1, _prefabInfo), transform.position, 1f);
	}

	public void OnPlayDeadSound()
	{
		CRSoundManager.PlaySfx("Sounds/Sfx/Monster", OMTUtility.GetSfxPath("Death", 1, _prefabInfo), transform.position, 1f);
	}

	#endregion
}
