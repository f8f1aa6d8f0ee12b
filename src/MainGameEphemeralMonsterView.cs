/*
 * Drives a world-space monster sprite that walks toward the user's view and attacks once it is
 * close along the z axis. Initialize must run first: it loads components once, binds the monster
 * data by instance id and resets the state flags and touch hp. After that, Update runs each frame:
 * it plays the idle sound, keeps the monster at y 0 or above, syncs the move animation and then
 * either attacks or steps closer. Animation events clear the attack and damage flags and play
 * sounds. OnAttackHit reports an attack and then the monster's own death to the controller.
 */
using UnityEngine;
using thelab.mvc;

public class MainGameEphemeralMonsterView : View<MainGameApplication>, IActorView, IMonsterAnimationEvent
{
	private bool _isMoved;
	private bool _isComponentsLoaded;
	/// <summary>
	/// Static, so every instance shares it; Initialize copies it into _touchCurrentHp.
	/// </summary>
	private static int TouchMaxHp = 10;
	private int _touchCurrentHp;
	public bool IsDead { get; private set; }
	public bool IsDamaged { get; private set; }
	public bool IsAttack { get; private set; }
	/// <summary>
	/// Gates both the idle sound and PlayAttackAnimation, so neither runs while dead, reacting to a
	/// hit or mid-attack.
	/// </summary>
	public bool IsStable { get { return !IsDead && !IsDamaged && !IsAttack; } }

	public int TouchCurrentHp {
		get { return _touchCurrentHp; }
		set {
			_touchCurrentHp = value;
			// Clamps at zero, so setting -3 stores 0.
			if (_touchCurrentHp <= 0)
				_touchCurrentHp = 0;
		}
	}

	public float FStartKnockbackTime { get; private set; }

	private float _fIdleSoundEndtime;
	private float _knockbackRadian;
	public float KnockbackPower { get; private set; }

	private ulong _instanceId;
	public ulong InstanceId {
		get { return _instanceId; }
		set {
			_instanceId = value;
			// Fetching again here keeps MonsterInfo, attackRange and moveSpeed in step with the
			// new id; Initialize sets the field directly and fetches for itself.
			_data = app.model.MonsterModel.GetMonsterInstanceData(_instanceId);
		}
	}

	public SpriteRenderer Renderer { get; private set; }
	public CRObjectPoolDispatcher PoolEventDispatcher { get; set; }

	private AudioClip _idleSoundClip;
	private Animator _animator;
	private SpriteFlash _flash;
	private Monster _data;

	private MonsterPrefabInfo _prefabInfo;
	private ShadowSprite _shadow;

	public MonsterInformation MonsterInfo { get { return _data.information; } }

	private void LoadComponents()
	{
		// Initialize sets the flag only after this call, so a second Initialize skips the
		// GetComponent calls and does not attach a second shadow.
		if(_isComponentsLoaded)
			return;
		
		_animator = GetComponent<Animator>();
		_flash = GetComponent<SpriteFlash>();
		_prefabInfo = GetComponent<MonsterPrefabInfo>();
		Renderer = GetComponent<SpriteRenderer>();

		if(_prefabInfo)
		{
			_idleSoundClip = OMTUtility.GetMonsterSfxClip("Idle", _prefabInfo);
		}

		Renderer.sortingOrder = -2;

		_shadow = OMTUtility.AttachShadow(transform, Color.black * 0.5f, new Vector3(90f, 0f, -30f), -3);
	}

	public void Initialize(ulong instanceId)
	{
		LoadComponents();
		_isComponentsLoaded = true;

		_instanceId = instanceId;
		_data = app.model.MonsterModel.GetMonsterInstanceData(_instanceId);

		IsDead = false;
		IsDamaged = false;
		IsAttack = false;

		_fIdleSoundEndtime = 0f;

		_touchCurrentHp = TouchMaxHp;
	}

	void Update()
	{
		// Starts at 0 after Initialize, so the first stable frame plays the clip; after that it
		// waits the clip's full length before playing again.
		if(_fIdleSoundEndtime < Time.time && IsStable)
		{
			if(_idleSoundClip)
				PlayIdleSound();
		}

		if (transform.position.y <= 0)
			transform.position = new Vector3 (transform.position.x, 0, transform.position.z);

		// _isMoved still holds whether Move ran since the previous Update, so this turns IsMove
		// off in the first frame after movement stops.
		if (_animator && _isMoved != _animator.GetBool("IsMove"))
			_animator.SetBool("IsMove", _isMoved);
			
		_isMoved = false;
		
		Vector3 userPosition = Vector3.zero;
		Vector3 direction = Vector3.zero;
		userPosition = app.view.UserView.transform.position;
		direction = userPosition - transform.position;
		
		// Only the z gap is checked; x and y are ignored. With attackRange 2, a user 1.5 units
		// away in z triggers an attack however far off it is in x.
		if(Mathf.Abs(direction.z) < _data.attackRange)
		{
			// Called every frame while in range, but it returns early until OnAttackEnd clears
			// IsAttack, so the trigger fires once per attack.
			PlayAttackAnimation();
		}
		else if(_data.moveSpeed > 0)
		{
			// With a moveSpeed of zero or less, a monster out of range stays where it is.
			Move (direction);
		}
	}

	public void PlayAttackAnimation()
	{
		if(!IsStable || app.view.UserView.IsDead || app.model.IsTimeslipTweening)
			return;

		_animator.SetTrigger("Attack");
		IsAttack = true;
	}

	public void PlayDeadAnimation()
	{
		app.view.CreateLastBloodEffect(transform.position, 2.0f);

		_flash.FlashAmount = 1f;

		IsDead = true;
		
		if(_animator)
			_animator.SetBool("IsDead", IsDead);

		// IsDead is already set, so IsStable is false by the time the controller reacts.
		app.controller.OnEphemeralMonsterDead(InstanceId);
	}

	public void Move(Vector3 direction)
	{
		if (IsDamaged || IsDead)
			return;

		// The length becomes speed per second, scaled by the frame time: speed 3 at 60 fps gives
		// 0.05 units per frame. Translate uses local axes by default.
		direction = direction.normalized * _data.moveSpeed * Time.deltaTime;
		
		transform.Translate(direction);
		PlayMoveAnimation(direction);
	}

	public void PlayMoveAnimation(Vector3 direction)
	{
		_isMoved = true;
		// The direction argument is not used; the call only raises IsMove, which Update lowers
		// again in a frame without movement.
		_animator.SetBool("IsMove", _isMoved);
	}

	public	void	PlayHitFlash(bool isCritical)
	{
		if(isCritical)
		{
			_flash.SetFlashColor(new Color(1f, 0f, 0f, _flash.flashColor.a));
		}
		else
		{
			if(_data.information.type != MonsterInformation.MonsterType.Common)
			{
				double hpRatio = _data.currentHp / _data.maxHp;

				// Bands for non-common monsters: above 0.7 is white, above 0.4 is yellow, above
				// 0.1 is light red, and anything else is dark red. A ratio of 0.5 gives yellow.
				// Each colour keeps the current flash alpha.
				if(hpRatio > 0.7f)
					_flash.SetFlashColor(new Color(1f, 1f, 1f, _flash.flashColor.a));
				else if(hpRatio > 0.4f)
					_flash.SetFlashColor(new Color(1f, 1f, 0f, _flash.flashColor.a));
				else if(hpRatio > 0.1f)
					_flash.SetFlashColor(new Color(1f, 0.2f, 0.2f, _flash.flashColor.a));
				else
					_flash.SetFlashColor(new Color(0.5f, 0f, 0f, _flash.flashColor.a));
			}
			else
			{
				_flash.SetFlashColor(new Color(1f, 1f, 1f, _flash.flashColor.a));
			}
		}
		// A critical hit is always red, whatever the monster type.
		_flash.FlashAmount = 1.0f;
	}

	public void PlayHitReaction()
	{
		if(_animator)
			_animator.SetTrigger("Damaged");

		IsDamaged = true;
	}

	public void OnAttackEnd()
	{
		IsAttack = false;
	}

	public void OnAttackHit()
	{
		app.controller.OnEphemeralMonsterAttack(InstanceId);
		app.view.CreateLastBloodEffect(transform.position, 1.0f);
		// The monster that lands the hit is reported dead right after its attack, without
		// PlayDeadAnimation running.
		app.controller.OnEphemeralMonsterDead(InstanceId);
	}

	public void OnHitReactionEnd()
	{
		IsDamaged = false;
	}

	#region sound
	private	void	PlayIdleSound()
	{
		CRSoundManager.PlaySfx(_idleSoundClip, transform.position, 1.0f);
		// Blocks the next idle sound until this clip has finished.
		_fIdleSoundEndtime = Time.time + _idleSoundClip.length;

	}
	public void OnPlayAttackSound()
	{
		CRSoundManager.PlaySfx(OMTUtility.GetMonsterSfxClip("Attack", _prefabInfo), transform.position, 1.0f);
	}
	public void OnPlayHitReactionSound()
	{
		CRSoundManager.PlaySfx("Sounds/Sfx/Monster", OMTUtility.GetSfxPath("HitReaction", 1, _prefabInfo), transform.position, 1.0f);
	}
	public void OnPlayDeadSound()
	{
		CRSoundManager.PlaySfx("Sounds/Sfx/Monster", OMTUtility.GetSfxPath("Death", 1, _prefabInfo), transform.position, 1.0f);
	}
	#endregion sound
}
