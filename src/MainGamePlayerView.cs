/*
 * Presents the player character. Awake places and scales the body by class, collects that class's
 * muzzle effect children by name and measures a chest point from the sprite; Start then applies
 * the animator controllers for the equipped weapon and costume. Unless a timeslip tween is
 * running, Update asks the controller to pick a target every frame. Attack and the Play methods
 * drive the body animator and, while one is kept, the weapon animator. For Kevine,
 * UpdateWeaponView drops the weapon animator, so every later weapon call is skipped.
 */
using UnityEngine;
using System.Collections.Generic;
using thelab.mvc;
using LorsaRio.AssetBundles;
using LorsaRio.Utility;

public class MainGamePlayerView : View<MainGameApplication>, IActorView
{
    private float _fLastAttackedTime;
    private SpriteFlash _flash;
    private int _iWeaponType;
    /// <summary>
    /// Muzzle transforms keyed by child name, filled in Awake from the child named after the body
    /// class.
    /// </summary>
    private Dictionary<string, Transform> muzzleEffectContainer;
    /// <summary>
    /// Local offset for the hit effect, set once in Awake.
    /// </summary>
    private Vector3 _chestPoint;
    
    public float FLastAttackedTime { get { return _fLastAttackedTime; } set { _fLastAttackedTime = value; } }
    public bool IsDead { get; private set; }
    public bool IsAction { get; set; }

    public Animator PlayerAnimator { get; set; }
    public Animator WeaponAnimator { get; set; }

    private void Awake()
    {
        // Only Kevine and the three listed classes are repositioned; any other class keeps its
        // transform as placed. Kevine is lifted to y 0.9 and scaled to 0.7.
        switch ((User.ClassType)app.model.User.BodyId)
        {
            case User.ClassType.Kevine:
                transform.localPosition = new Vector3(transform.localPosition.x, 0.9f, transform.localPosition.z);
                transform.localScale = Vector3.one * 0.7f;
                break;
            case User.ClassType.Siyeon:
            case User.ClassType.William:
            case User.ClassType.Marco:
                transform.localPosition = new Vector3(transform.localPosition.x, 0f, transform.localPosition.z);
                transform.localScale = Vector3.one;
                break;
            default:
                break;
        }
         
        muzzleEffectContainer = new Dictionary<string, Transform>();

        PlayerAnimator = GetComponent<Animator>();
        // A child named "Weapon" with an Animator is required; it starts hidden and is shown again
        // by UpdateWeaponView for Siyeon or by ResetAnimation.
        WeaponAnimator = transform.Find("Weapon").GetComponent<Animator>();
        WeaponAnimator.gameObject.SetActive(false);

        _flash = GetComponent<SpriteFlash>();
        _fLastAttackedTime = 0f;

        User.ClassType type = (User.ClassType)User.Instance.BodyId;

        // The child whose name equals the class enum name holds the muzzle effects; two children
        // with the same name would make Add throw.
        Transform effectContainer = transform.Find(type.ToString());
        if (effectContainer)
        {
            effectContainer.gameObject.SetActive(true);
            for (int i = 0; i < effectContainer.childCount; i++)
            {
                Transform muzzle = effectContainer.GetChild(i);
                muzzleEffectContainer.Add(muzzle.name, muzzle);
            }
        }
        IsAction = true;

        Bounds spriteBounds = GetComponent<SpriteRenderer>().sprite.bounds;
        // The chest point sits at 70% of the sprite height: a sprite 2 units tall gives y 1.4.
        _chestPoint = new Vector3(0, (spriteBounds.max.y - spriteBounds.min.y) * 0.7f, 0);
    }

    private void Start()
    {
        // Runs after Awake has found the weapon animator and filled the muzzle dictionary, both of
        // which it uses.
        UpdateWeaponView();
    }

    private void Update()
    {
        if (!app.model.IsTimeslipTweening)
        {
            app.controller.OnPlayerTargeting();
        }
    }

    public void Attack()
    {
        PlayAttackAnimation();

        // Despite its name, this is the next allowed attack time: at AttackSpeed 4 it lies 0.25 s
        // ahead.
        FLastAttackedTime = Time.time + 1f / app.model.AttackSpeed;

        switch ((User.ClassType)User.Instance.BodyId)
        {
            case User.ClassType.Kevine:
                CRSoundManager.PlaySfx("Sounds/Sfx/Player", string.Format("Kevine_Attack"), this.transform.position);
                break;
            case User.ClassType.William:
                CRSoundManager.PlaySfx("Sounds/Sfx/Player", string.Format("William_Attack"), this.transform.position);
                break;
            default:
                // Classes without their own sound pick one by weapon type padded to two digits, so
                // type 3 plays "Player_Weapon03_Fire".
                CRSoundManager.PlaySfx("Sounds/Sfx/Player", string.Format("Player_Weapon{0:D2}_Fire", _iWeaponType), this.transform.position);
                break;
        }
        
    }

    /// <summary>
    /// StopMoveAnimation is scheduled by its name string, so renaming that method breaks the
    /// delayed stop.
    /// </summary>
    public  void PlayMoveAnimation(float animationTime)
    {
        PlayMoveAnimation(Vector3.zero);

        // animationTime이 지나면 Move Animation을 false하시오.
        Invoke("StopMoveAnimation", animationTime);        
    }

    public void StopMoveAnimation()
    {
        PlayerAnimator.SetBool("IsMove", false);

        // The weapon animator is null after UpdateWeaponView has run for Kevine, hence the check.
        if (WeaponAnimator != null)
        {
            WeaponAnimator.SetBool("IsMove", false);
        }
    }

    public void ResetAnimation()
    {
        PlayerAnimator.SetBool("IsMove", false);
        PlayerAnimator.SetBool("IsDeath", false);
        PlayerAnimator.ResetTrigger("Reset");
        PlayerAnimator.ResetTrigger("Attack");

        // Refreshes the controllers, then shows the weapon that PlayDeadAnimation hid; this is
        // skipped once Kevine has cleared the animator.
        if (WeaponAnimator != null)
        {
            UpdateWeaponView();
            WeaponAnimator.SetBool("IsMove", false);
            WeaponAnimator.gameObject.SetActive(true);
        }

        IsDead = false;
    }

    public void UpdateWeaponView()
    {
        CommonWeapon commonWeapon = app.model.EquippedWeapon;
        Costume costume = GameData.Instance.GetEquippedCostume();

        _iWeaponType = (int)commonWeapon.Type;
        // The costume id is padded to ten digits and its fifth and sixth characters are removed; a
        // class case below inserts two digits in their place. For id 1234567890 this gives
        // "12347890", and with weapon type 03 it becomes "1234037890".
        string controllerName = costume.Id.ToString("0000000000").Remove(4, 2);

        User.ClassType CurrentCharacterType = (User.ClassType)User.Instance.BodyId;

        AnimatorOverrideController playerController = null;
        AnimatorOverrideController weaponController = null;
        
        // Animation speed is the model's AttackSpeed divided by the weapon's AttackCount: 3 with 3
        // gives 1.
        float speed = app.model.AttackSpeed / commonWeapon.AttackCount;
        
        // William and Marco match no case, so their controllers stay as they are and only the
        // weapon speed below applies.
        switch (CurrentCharacterType)
        {
            case User.ClassType.Siyeon:
                WeaponAnimator.gameObject.SetActive(true);

                // Weapon type 5 reuses the type 3 animations and type 4 reuses type 1; other types
                // use their own number.
                int weaponType = _iWeaponType;
                // 샷건, 슈리켄
                if (_iWeaponType == 5)
                {
                    weaponType = 3;
                }

                // 미니건, 건틀릿
                if (_iWeaponType == 4)
                {
                    weaponType = 1;
                }

                controllerName = controllerName.Insert(4, weaponType.ToString("00"));
                
                playerController = CRAssetBundleManager.LoadAssetPreloaded<AnimatorOverrideController>("Animators/Player/" + controllerName);
                // The weapon controller is chosen by the weapon's icon id, padded to ten digits.
                weaponController = CRAssetBundleManager.LoadAssetPreloaded<AnimatorOverrideController>("Animators/Weapon/" + commonWeapon.IconId.ToString("0000000000"));
                PlayerAnimator.runtimeAnimatorController = playerController;
                WeaponAnimator.runtimeAnimatorController = weaponController;
                PlayerAnimator.SetFloat("AttackSpeed", speed);
                break;

            case User.ClassType.Kevine:
                controllerName = controllerName.Insert(4, "00");
                playerController = CRAssetBundleManager.LoadAssetPreloaded<AnimatorOverrideController>("Animators/Player/" + controllerName);

                PlayerAnimator.runtimeAnimatorController = playerController;
                // Kevine has no separate weapon animator; nulling it makes every later weapon call
                // skip, and nothing in this class sets it again.
                WeaponAnimator = null;
                PlayerAnimator.SetFloat("AttackSpeed", app.model.AttackSpeed / commonWeapon.AttackCount);

                // Both Kevine muzzles get the raw attack speed rather than the per-shot speed; the
                // two entries come from Awake's dictionary fill.
                muzzleEffectContainer["LeftMuzzle"].transform.GetComponent<KevineMuzzleEffectView>().SetAttackSpeed(app.model.AttackSpeed);
                muzzleEffectContainer["RightMuzzle"].transform.GetComponent<KevineMuzzleEffectView>().SetAttackSpeed(app.model.AttackSpeed);

                break;
        }

        if (WeaponAnimator != null)
        {
            WeaponAnimator.SetFloat("AttackSpeed", speed);
        }
    }

    public void PlayMoveAnimation(Vector3 direction)
    {
        PlayerAnimator.SetBool("IsMove", true);

        if (WeaponAnimator != null)
        {
            WeaponAnimator.SetBool("IsMove", true);
        }
    }

    public void PlayAttackAnimation()
    {
        PlayerAnimator.SetTrigger("Attack");

        if (WeaponAnimator != null)
        {
            WeaponAnimator.SetTrigger("Attack");
        }
    }

    public void PlayHitReaction()
    {
        _flash.FlashAmount = 1f;

        // Spawns the damage effect at the chest offset measured in Awake.
        app.view.CreateTakeDamageEffect(transform, _chestPoint, 5);
    }

    public void PlayDeadAnimation()
    {
        _flash.FlashAmount = 1f;

        IsDead = true;
        // The body animator's death bool is "IsDeath", while the pet's is "IsDead", so each name
        // must match its own controller.
        PlayerAnimator.SetBool("IsDeath", IsDead);
        if (WeaponAnimator != null)
        {
            WeaponAnimator.gameObject.SetActive(false);
        }
    }

    public void OnMuzzleEffect(int shotNum)
    {        
        switch ((User.ClassType)User.Instance.BodyId)
        {
            case User.ClassType.Kevine:
                // Kevine alternates muzzles by shot parity: shot 3 shows the left one, shot 4 the
                // right.
                if ((shotNum & 1) == 1)
                {
                    muzzleEffectContainer["LeftMuzzle"].gameObject.SetActive(true);
                }
                else
                {
                    muzzleEffectContainer["RightMuzzle"].gameObject.SetActive(true);
                }
                break;
            case User.ClassType.Siyeon:
                break;
            case User.ClassType.William:
                // William uses a single "Muzzle" child; Siyeon and Marco show no muzzle effect
                // here.
                muzzleEffectContainer["Muzzle"].gameObject.SetActive(true);
                break;
            case User.ClassType.Marco:
                break;
        }
    }
}
