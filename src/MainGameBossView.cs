/*
 * Drives a boss actor. Each frame it applies knockback, then picks the first pet within attack
 * range along z, falling back to the player. It either triggers an attack or walks toward the
 * player. Animator events call OnAttackHit, OnAttackEnd, OnHitReactionEnd and
 * OnPlayEffectFirePoints, which use the attack info staged by SetAttackInfo to notify the
 * controller and spawn MainGameBossObjectView instances at the boss's fire points. Initialize must
 * run before the first Update, because Update reads the animator and monster data it loads.
 * IsDead, IsDamaged and IsAttack gate attacking and idle sound through IsStable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using thelab.mvc;

public class MainGameBossView : View<MainGameApplication>, IActorView, IMonsterAnimationEvent
{
	private ulong _instanceId;

	public ulong InstanceId
	{ 
		get
		{
			return _instanceId;
		} 
		set
		{
			_instanceId = value;
			
			// Setting the id also reloads the monster data, so attack range and move speed follow
			// the new instance.
			_data = app.model.MonsterModel.GetMonsterInstanceData(_instanceId);
		} 
	}

	/// <summary>
	/// Update casts a pet's array index to this enum, so pet 0 maps to AttackA and pet 3 to
	/// SuppotB. Player is used when no pet is in range.
	/// </summary>
	public enum Target
	{
		AttackA = 0,
		AttackB,
		SuppotA,
		SuppotB,
		Player,
	}

	public List<BossAttackInfo> BossAttackInfo;

	/// <summary>
	/// Starts at 0, so the first entry is current until SetAttackInfo is called. -1 means no staged
	/// attack.
	/// </summary>
	private int _stagedBossAttackInfoIndex;
	public BossAttackInfo CurrentBossAttackInfo
	{
		get
		{
			if (_stagedBossAttackInfoIndex < 0 
			    || _stagedBossAttackInfoIndex >= BossAttackInfo.Count)
			{
				return null;
			}
			
			return BossAttackInfo[_stagedBossAttackInfoIndex];
		}
	}

	bool IsComponentsLoaded = false;
	SpriteRenderer _spriteRenderer;
	MeshRenderer _meshRenderer;
    SpriteFlash _flash;

	Animator _animator;
    public bool IsKnockedAirborne { get; private set; }
    public bool IsKnockback { get; private set; }
    public float FStartKnockbackTime { get; private set; }
    public float KnockbackPower { get; private set; }
    float _knockbackRadian;
    bool _isMoved = false;

	public bool IsDead { get; private set; }
	public bool IsDamaged { get; private set; }
	public bool IsAttack { get; private set; }
	public bool IsStable
	{
		get
		{
			return !IsDead && !IsDamaged && !IsAttack;
		}
	}

	Monster _data;
	Target _target;
	
	MonsterPrefabInfo _prefabInfo;
	List<Transform> _firePoints;
	private AudioClip _idleSoundClip;
	private float _fIdleSoundEndtime = 0.0f;

	public Vector3 CenterPosition
	{
		get
		{
			// Uses the sprite bounds when the skin has a SpriteRenderer, otherwise the mesh bounds
			// found by LoadComponents.
			if (_spriteRenderer)
			{
                Bounds bounds = _spriteRenderer.bounds;
                return bounds.center;
			}
			
			return _meshRenderer.bounds.center;
		}
	}

	private void LoadComponents()
    {
        // Lookups run once per view. Initialize sets the flag after the first load, so
        // reinitializing the same object skips them.
        if (IsComponentsLoaded) { return; }

        _animator = transform.Find("Skin").GetComponent<Animator>();
        _flash = transform.Find("Skin").GetComponent<SpriteFlash>();

        _spriteRenderer = transform.Find("Skin").GetComponent<SpriteRenderer>();
        if (_spriteRenderer == null)
        {
            // The mesh renderer is looked up only when there is no sprite renderer.
            _meshRenderer = transform.Find("Skin").GetComponent<MeshRenderer>();
        }

        _prefabInfo = GetComponent<MonsterPrefabInfo>();

        // Fire points are the children of Skin/FirePoints in hierarchy order. Indexes in attack
        // info and in GetFirePoint refer to this order.
        Transform firePoints = transform.Find("Skin/FirePoints");
        _firePoints = new List<Transform>();
        for (int i = 0; i < firePoints.childCount; i++)
        {
            _firePoints.Add(firePoints.GetChild(i));
        }

        _idleSoundClip = OMTUtility.GetMonsterSfxClip("Idle", _prefabInfo);

        if (_spriteRenderer != null)
        {
            // Sprite bosses draw at sorting order -2, with a half-transparent black shadow at -3
            // behind them. Mesh bosses get no shadow.
            _spriteRenderer.sortingOrder = -2;
            _shadow = OMTUtility.AttachShadow(_spriteRenderer.transform, Color.black * 0.5f, new Vector3(90, 0, -30), -3);
        }
    }

    ShadowSprite _shadow;

	public void Initialize(ulong instanceId)
	{
        LoadComponents();
        IsComponentsLoaded = true;

        _instanceId = instanceId;

		_data = app.model.MonsterModel.GetMonsterInstanceData(_instanceId);

        // All state flags are cleared so a reinitialized view starts alive, idle and not knocked
        // back.
        IsKnockedAirborne = false;
        IsKnockback = false;
        IsDead = false;
		IsDamaged = false;
		IsAttack = false;
		_fIdleSoundEndtime = 0.0f;
	}

	void Update()
	{
		// Idle sound plays only while stable and after the stored idle-sound end time has passed.
		if(_fIdleSoundEndtime < Time.time && IsStable)
		{
			PlayIdleSound();
		}
        if (IsKnockedAirborne)
        {
            var position = transform.position;
            // Airborne arc: z speed is KnockbackPower*cos*30 per second, and y speed is
            // (KnockbackPower*sin - elapsed seconds)*30, which falls off like gravity. With power
            // 2 and radian pi/2, the boss rises at 60 units/s and starts falling after 2 seconds.
            position.z += KnockbackPower * Time.deltaTime * Mathf.Cos(_knockbackRadian) * 30;
            position.y += (KnockbackPower * Mathf.Sin(_knockbackRadian) - 1.0f * (Time.time - FStartKnockbackTime)) * Time.deltaTime * 30;
            transform.position = position;

            if (_shadow)
            {
                _shadow.IsVisible = false;
            }

            var movedPosition = transform.position;
            // Landing clamps y to 0, ends the airborne state and shows the shadow again.
            if (movedPosition.y <= 0)
            {
                IsKnockedAirborne = false;

                position.y = 0;
                transform.position = position;

                if (_shadow)
                {
                    _shadow.IsVisible = true;
                }
            }
            // No targeting or moving while airborne.
            return;
        }
        if (IsKnockback)
        {
            // Ground knockback lasts one second and pushes along +z at KnockbackPower units per
            // second. Unlike airborne knockback, targeting and moving still run this frame.
            if (Time.time > FStartKnockbackTime + 1.0f)
            {
                IsKnockback = false;
            }

            var position = transform.position;
            position.z += KnockbackPower * Time.deltaTime;
            transform.position = position;
        }
        // Syncs the animator with whether Move ran last frame, then clears the flag. When the boss
        // stops moving, the next frame sets IsMove to false.
        if (_isMoved != _animator.GetBool("IsMove"))
        {
            _animator.SetBool("IsMove", _isMoved);
        }
        _isMoved = false;

        // Pets are checked in array order, skipping those without data. The first whose z distance
        // is below attackRange becomes the target; only z is compared, so x and y offsets do not
        // matter.
        for (int i = 0; i < app.view.PetActor.Length; i++)
        {
            if (app.view.PetActor[i].Data == null) { continue; }

            Vector3 petPosition = app.view.PetActor[i].transform.position;
            Vector3 petDirection = petPosition - transform.position;
            if (Mathf.Abs(petDirection.z) < _data.attackRange)
            {
                _target = (Target)i;
                PlayAttackAnimation();
                // Returns even if PlayAttackAnimation refused, so the boss does not walk while a
                // pet is in range.
                return;
            }
        }

        Vector3 playerPosition = app.view.UserView.transform.position;
        Vector3 direction = playerPosition - transform.position;
        if (Mathf.Abs(direction.z) < _data.attackRange)
        {
            _target = Target.Player;
            PlayAttackAnimation();
        }
        else
        {
            Move(direction);
        }
	}

	public void PlayMoveAnimation(Vector3 direction)
	{
		_isMoved = true;
		_animator.SetBool("IsMove", _isMoved);
	}

	public void PlayAttackAnimation()
	{
		// No new attack while unstable, when the player is dead, or during a timeslip tween.
		// IsAttack is cleared later by OnAttackEnd or OnHitReactionEnd.
		if (!IsStable || app.view.UserView.IsDead || app.model.IsTimeslipTweening)
		{
			return;
		}

		_animator.SetTrigger("Attack");
		IsAttack = true;
	}

	public void PlayHitReaction()
	{
		_animator.SetTrigger("Damaged");
        // IsDamaged stays set until the OnHitReactionEnd event, which blocks moves and attacks.
        IsDamaged = true;		
	}

	public void PlayDeadAnimation()
	{
        if (_flash)
        {
            _flash.FlashAmount = 1;
        }
		IsDead = true;
        _animator.SetBool("IsDead", IsDead);
        // The flash is set to full and the death flag is kept on the animator, then the controller
        // is told which instance died.
        app.controller.OnBossDead(InstanceId);
    }

	public void OnHitReactionEnd()
	{
        // Clears IsAttack as well, so a finished hit reaction leaves the boss stable even if it
        // was mid-attack.
        IsDamaged = false;
        IsAttack = false;
	}
	
	public void OnAttackHit()
	{
		// Null with no staged attack (index -1 or an empty list).
		BossAttackInfo attackInfo 
			= CurrentBossAttackInfo;
		
		if (attackInfo == null)
		{
			return;
		}
		
        // Instant attacks are reported at once, and the start object is created either way.
        if (attackInfo.isInstantAttack)
        {
            app.controller.OnAttackBossToPlayerInstantly(_target, attackInfo, InstanceId);
        }

        app.controller.CreateBossStartObject(_target, attackInfo);
    }

	public void OnAttackEnd()
	{
		IsAttack = false;
	}

	public void OnPlayAttackSound()
	{
	}

	public void OnPlayHitReactionSound()
	{
	}

	public void OnPlayDeadSound()
	{	
	}

	
	private void PlayIdleSound()
	{

	}

    private void Move(Vector3 direction)
    {
        if (IsDamaged || IsDead)
        {
            return;
        }

        // x is zeroed after scaling, so the boss moves only in y and z, at up to moveSpeed units
        // per second, in its local space (Translate defaults to Space.Self).
        direction = direction.normalized * _data.moveSpeed * Time.deltaTime;
        direction.x = 0;
        transform.Translate(direction);
        PlayMoveAnimation(direction);
    }

	public void OnKnockBackStart(float radian, float knockbackPower)
	{
        // A radian of exactly 0 means a flat one-second push. Any other angle launches the boss on
        // the airborne arc handled in Update.
        if (radian == 0)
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

    public void PlayHitFlash(bool isCritical)
    {
        if (_flash == null) { return; }

        // Red for critical hits, white otherwise, keeping the existing alpha.
        if (isCritical)
        {
            _flash.SetFlashColor(new Color(1, 0, 0, _flash.flashColor.a));
        }
        else
        {
            _flash.SetFlashColor(new Color(1, 1, 1, _flash.flashColor.a));
        }
        _flash.FlashAmount = 1;
    }

    public void OnPlayEffectFirePoints(string effectId)
	{
		BossAttackInfo attackInfo 
			= CurrentBossAttackInfo;
		
		if (attackInfo == null)
		{
			return;
		}
		
		// One effect per fire point listed in the attack info. A missing prefab logs and skips
		// only that entry.
		for (int i = 0; i < attackInfo.firePoints.Length; i++)
		{
			GameObject obj
				= app.view.LoadResourceObject("Effects/Common/" + effectId);
			
			if (obj == null)
			{
				print("Effect/" + effectId + " is null");
				continue;
			}
			
			obj = Instantiate(obj);

			if (i < attackInfo.firePoints.Length)
			{
				Transform firePoint = GetFirePoint(attackInfo.firePoints[i]);

				var localScale = firePoint.localScale;
				// Fire point scale minus 1, floored at 0, is the scatter half-extent: scale
				// (3,1,2) gives (2,0,1), so y never varies. Each component is then multiplied by
				// the matching insideUnitSphere component, which pulls offsets toward the center.
				localScale.x = Mathf.Clamp(localScale.x - 1f, 0, float.MaxValue);
				localScale.y = Mathf.Clamp(localScale.y - 1f, 0, float.MaxValue);
				localScale.z = Mathf.Clamp(localScale.z - 1f, 0, float.MaxValue);
				var randomPosition = new Vector3(
					UnityEngine.Random.Range(-localScale.x, localScale.x),
					UnityEngine.Random.Range(-localScale.y, localScale.y), 
					UnityEngine.Random.Range(-localScale.z, localScale.z));
				
				var randomInsideSphere = UnityEngine.Random.insideUnitSphere;
				randomPosition.x = randomPosition.x * randomInsideSphere.x;
				randomPosition.y = randomPosition.y * randomInsideSphere.y;
				randomPosition.z = randomPosition.z * randomInsideSphere.z;
				obj.transform.position = firePoint.position + randomPosition;
				
				// A random unit vector is added on top, so at a fire point scale of 1 or less the
				// effect lands exactly 1 unit from the fire point.
				obj.transform.position += UnityEngine.Random.onUnitSphere;
			}
			else
			{
				obj.transform.position = transform.position;
				obj.transform.position += UnityEngine.Random.onUnitSphere;
			}
			
			MainGameBossObjectView effectView = obj.GetComponent<MainGameBossObjectView>();
			if (effectView != null)
			{
				// FirePointIndex is set before InitAttackObject because laser setup reads it.
				effectView.FirePointIndex = attackInfo.firePoints[i];
				effectView.InitAttackObject(_target, attackInfo);
			}
		}
	}
    public Transform GetFirePoint(int index)
    {
        // An index past the last fire point falls back to the boss transform.
        if (index < _firePoints.Count)
        {
            return _firePoints[index];
        }

        return this.transform;
    }
    public void SetAttackInfo(int index)
    {
		// Clamped to -1..Count-1. With 3 entries, 7 becomes 2 and -5 becomes -1, which makes
		// CurrentBossAttackInfo null. An empty list always stores -1.
		index = Mathf.Clamp(index, -1, BossAttackInfo.Count - 1);
		
		_stagedBossAttackInfoIndex = index;
	}

	public void OnPlaySound(string path)
	{
		// The path must contain '/'. The first part picks the folder under sounds/sfx/boss and is
		// lowercased with that prefix; the second part is the clip name. 'Roar/Attack01' loads
		// clip 'Attack01' from 'sounds/sfx/boss/roar'.
		string[] parts = path.Split('/');
		var sfxClip = CRSoundManager.GetSfxClipAsync(string.Format("sounds/sfx/boss/{0}", parts[0]).ToLower(), parts[1]);
        CRSoundManager.PlaySfx(sfxClip);
	}
}
