/*
 * Drives a pet companion in the main game. SetPet loads the pet's animator override and attack
 * effect from the asset bundle manager and refills its HP. While data is set, Update picks a
 * target every frame and calls Attack, which reports the hit to the controller and fires the
 * attack trigger. Attack is rate-limited through _fLastAttackedTime, which holds the earliest time
 * the next attack may happen. PlayDeadAnimation and ClearPet both null the data, which stops
 * targeting until SetPet is called again.
 */
using UnityEngine;
using thelab.mvc;
using LorsaRio.Utility;
using LorsaRio.AssetBundles;

public class MainGamePetView : View<MainGameApplication>, IActorView
{
    public struct animatorParameters
    {
        public bool petMove;
        public bool petDeath;
    }

    [SerializeField]
    private SpriteRenderer _sRenderer;

    // UIPoint (Data Controller)
    [SerializeField]
    private Transform _uiPointTransform;

    private Pet _data;
    private float _fLastAttackedTime;
    private SpriteFlash _flash;
    private MainGameMonsterView _targetMonster;
    private MainGameBossView _targetBoss;
    private Animator _petAnimator;

    private Transform _attackEffect;
    

    public float FLastAttackedTime { get { return _fLastAttackedTime; } }

    public Animator PetAnimator { get { return _petAnimator; } set { _petAnimator = value; } }

    public Pet Data
    {
        get
        {
            return _data;
        }

        set
        {
            _data = value;
        }
    }

    public SpriteRenderer SpriteRenderer { get { return _sRenderer; } }

    private void Awake()
    {
        _flash = GetComponent<SpriteFlash>();
    }

    // reset (Editor)
    private void Reset()
    {
        // data target
        _sRenderer = GetComponent<SpriteRenderer>();
        // Finds the child named exactly "UIPoint"; without such a child the field stays null.
        _uiPointTransform = transform.Find("UIPoint");
    }
    
    private void Update()
    {
        if (app.view.BossActor != null)
        {
            _targetBoss = app.view.BossActor;
        }

        if (_data != null)
        {
            _targetMonster = app.view.FindClosestMonster(_data.AttackRange);

            // With both a boss and a found monster, the one with the smaller z is attacked and a
            // tie goes to the boss: for boss z 5 and monster z 8, z is -3 and the boss is
            // attacked.
            if (_targetBoss != null && _targetMonster != null)
            {
                float z = _targetBoss.transform.position.z - _targetMonster.transform.position.z;

                if (z <= 0)
                {
                    Attack(_targetBoss.InstanceId);
                }
                else
                {
                    Attack(_targetMonster.InstanceId);
                }
            }
            else
            {
                // Here at most one of the two targets is set, so at most one Attack call runs per
                // frame.
                if (_targetMonster != null)
                {
                    Attack(_targetMonster.InstanceId);
                }

                if (_targetBoss != null)
                {
                    Attack(_targetBoss.InstanceId);
                }
            }
        }
    }

    public void SetPet(Pet data)
    {
        if (_petAnimator == null)
        {
            _petAnimator = GetComponent<Animator>();
        }

        _data = data;
        // HP is refilled to MaxHp every time a pet is assigned, including when the same pet is set
        // again.
        _data.currentHp = _data.MaxHp;

        // petAnimator 적용
        AnimatorOverrideController aniController = CRAssetBundleManager.LoadAssetPreloaded<AnimatorOverrideController>("Animators/Pet/MainGame/" + _data.petId.ToString("0000000000"));
        // The controller path uses the pet id padded to ten digits, so id 42 loads
        // ".../0000000042".
        _petAnimator.runtimeAnimatorController = aniController;
        // Clears bools and triggers left over from the previous pet, so the new controller starts
        // with no movement, no death and no pending trigger.
        ResetAnimation();
        _petAnimator.SetFloat("AttackSpeed", _data.AttackSpeed);

        // attackEffect 적용
        if (_attackEffect != null)
        {
            // The previous effect instance is destroyed, so repeated SetPet calls leave a single
            // effect child.
            Destroy(_attackEffect.gameObject);
        }

        GameObject effect = CRAssetBundleManager.LoadAssetPreloaded<GameObject>(string.Format("Effects/Common/{0:0000000000}", _data.AttackEffectId));
        // An effect id with no asset falls back to the default attack effect.
        if (effect == null)
        {
            effect = CRAssetBundleManager.LoadAssetPreloaded<GameObject>(string.Format("Effects/Common/{0:0000000000}", Pet.DefaultAttackEffectId));
        }

        // The prefab's local offset is read before instantiating and reapplied to the child, so
        // the effect sits at that offset from the pet; it stays hidden until PlayAttackEffect.
        Vector3 effectPos= effect.transform.localPosition;
        effect = Instantiate(effect, transform);
        effect.transform.localPosition = effectPos;
        effect.SetActive(false);
        _attackEffect = effect.transform;
    }

    public void ClearPet()
    {
        // Needs the animator to be set, normally by SetPet; nulling the data also stops Update's
        // targeting.
        _petAnimator.runtimeAnimatorController = null;
        SpriteRenderer.sprite = null;
        _data = null;
    }

    public void Attack(ulong targetMonsterId)
    {
        // The stored value is the next allowed attack time, so calls before it return without
        // doing anything.
        if (_fLastAttackedTime > Time.time)
            return;

        app.controller.OnPetAttackToMonster(this, targetMonsterId);
        PlayAttackAnimation();

        // The cooldown is the reciprocal of the model's AttackSpeed: at 2, the next attack is
        // allowed 0.5 s later.
        _fLastAttackedTime = Time.time + 1f / app.model.AttackSpeed;
    }

    public void PlayAttackEffect()
    {
        // Disabling first makes the enable run again even while the effect is still active from
        // the previous attack.
        _attackEffect.gameObject.SetActive(false);
        _attackEffect.gameObject.SetActive(true);
    }

    /// <summary>
    /// StopMoveAnimation is scheduled by its name string, so renaming that method breaks the
    /// delayed stop.
    /// </summary>
    public void PlayMoveAnimation(float animationTime)
    {
        PlayMoveAnimation(Vector3.zero);

        // animationTime이 지나면 Move Animation을 false하시오.
        Invoke("StopMoveAnimation", animationTime);
    }

    public void StopMoveAnimation()
    {
        _petAnimator.SetBool("IsMove", false);
    }

    public void ResetAnimation()
    {
        _petAnimator.SetBool("IsMove", false);
        _petAnimator.SetBool("IsDead", false);
        _petAnimator.ResetTrigger("Damaged");
        _petAnimator.ResetTrigger("Attack");
    }

    public void PlayMoveAnimation(Vector3 direction)
    {
        _petAnimator.SetBool("IsMove", true);
    }
    
    public void PlayAttackAnimation()
    {
        _petAnimator.SetTrigger("Attack");
    }

    public void PlayHitReaction()
    {
        _flash.FlashAmount = 1f;
        _petAnimator.SetTrigger("Damaged");
    }

    public void PlayDeadAnimation()
    {
        _flash.FlashAmount = 1f;
        _petAnimator.SetBool("IsDead", true);

        Debug.Log("펫 사망!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");

        // Only the data is cleared, which stops Update's targeting; the animator keeps its
        // controller so the death animation plays, until SetPet brings the pet back.
        _data = null;
    }
}
