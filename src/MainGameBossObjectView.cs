/*
 * Configures one spawned boss attack object by its serialized object type and movement type.
 * InitAttackObject stores the target slot and attack info, then hands off to a per-type setup that
 * positions, moves or parents the object and schedules its destruction. Projectiles report back
 * through OnCompleteProjectile, which forwards the hit to the controller. Plain effects hand their
 * result to the controller during setup. The object removes itself whenever the boss actor is
 * gone, and keeps its own AudioSource volume in step with the global effects volume.
 */
using UnityEngine;
using System;
using DG.Tweening;
using thelab.mvc;

public class MainGameBossObjectView : View<MainGameApplication> {

	public enum AttackObjectType
	{
		PlainEffect,
		Projectile,
		DamageField,
		Obstacle,
		Monster,
        Drone,
        Laser,
    }

    public enum MovementType
    {
        Default,
        RoundAbout,
        TopDown,
        BottomUp,
        PlayerHead,
    }

	[SerializeField]
	private AttackObjectType _objectType;
    [SerializeField]
    private MovementType _movementType;
    [SerializeField]
    private float soundMuliplier = 1.0f;

    public int health;
    public bool isDestructible;
    public float attackPowerFactor = 1.0f;
    public float lifetime = 1.0f;

    public int FirePointIndex { get; set; }
    public MainGameBossView.Target TargetIndex { get; private set; }
	public BossAttackInfo AttackInfo { get; private set; }
    public bool IsDestructible { get; private set; }

    private ProjectileMovementBehaviour _projectileView;
    private AudioSource _audio;
	
	/// <summary>
	/// Subscribes to a static volume event. OnDestroy removes the handler so the sound manager does
	/// not keep calling into destroyed objects.
	/// </summary>
	void Awake()
	{
        if (GetComponent<AudioSource>() != null)
        {
            _audio = GetComponent<AudioSource>();
        }
        CRSoundManager.OnChangedSfxVolume += ChangeSfxVolume;
    }

    void Update()
    {
		// Checked every frame so attack objects never outlive the boss that spawned them.
		if (app.view.BossActor == null) {
			Destroy(gameObject);
		}
    }

    void OnDestroy()
    {
        CRSoundManager.OnChangedSfxVolume -= ChangeSfxVolume;
    }

    /// <summary>
    /// Must run once after spawning. TargetIndex and AttackInfo are stored first because the Init
    /// methods read them. For Laser, FirePointIndex has to be set before this call, as the boss
    /// view does.
    /// </summary>
    public void InitAttackObject(MainGameBossView.Target targetIndex, BossAttackInfo attackInfo)
    {
        this.TargetIndex = targetIndex;

		this.AttackInfo = attackInfo;

		switch (_objectType) 
		{
		case AttackObjectType.PlainEffect:
			InitPlainEffect();
			break;

		case AttackObjectType.Projectile:
			InitProjectile();
			break;

		case AttackObjectType.DamageField:
			InitDamageField();
			break;

		case AttackObjectType.Obstacle:
			InitObstacle();
			break;

		case AttackObjectType.Monster:
			InitMonster(attackInfo);
			break;

        case AttackObjectType.Drone:
            InitDrone();
            break;

        case AttackObjectType.Laser:
            InitLaser();
            break;
        }
    }

	//switch
	private void InitPlainEffect()
	{
		// The object is destroyed after lifetime seconds in both branches below.
		Destroy(gameObject, lifetime);

        if (AttackInfo.isMeze)
        {
            // For a meze attack the controller receives the effect's lifetime, and no completion
            // object is created.
            app.controller.OnMezeBossToPlayer(lifetime);

            // Strips every non-digit from the object's name, so 'Effect_1002010004(Clone)' reduces
            // to '1002010004'. Only that exact digit string plays the extra sound.
            string result = System.Text.RegularExpressions.Regex.Replace(transform.gameObject.name, "[^0-9]", string.Empty);
            switch (result)
            {
                case "1002010004":
                    CRSoundManager.PlaySfx("Sounds/Sfx/Effect", "Confusion", gameObject.transform.position);
                    break;
            }
        }
        else
        {
            app.controller.CreateBossCompleteObject(TargetIndex, this.AttackInfo);
        }
    }

	//switch
	private void InitProjectile()
	{
		_projectileView = GetComponent<ProjectileMovementBehaviour>();
		// Subscribed before movement starts so that completion reaches OnCompleteProjectile.
		_projectileView.OnCompleteMovement += OnCompleteProjectile;

		//발사 목표 위치
        Vector3 targetFirePosition = app.model.GetBossTargetPosition(TargetIndex);
        // Scatters the aim point: x shifts by a random amount between -2.5 and 2.5, and z by
        // between 2.5 and 5.
        targetFirePosition += new Vector3(UnityEngine.Random.Range(-2.50f, 2.50f), targetFirePosition.y, UnityEngine.Random.Range(2.5f, 5));

        //미사일 발사주체
        Vector3 bossPosition = app.view.BossActor.transform.position;

        switch (_movementType)
        {
            case MovementType.Default:
                _projectileView.StartMovement(targetFirePosition);
                break;

            case MovementType.RoundAbout:
                Vector3[] waypoints = new Vector3[2];
                waypoints[1] = targetFirePosition;
                // The handle is the midpoint of the current position and the aim point, since
                // target - (target - position) * 0.5 = (target + position) / 2.
                Vector3 handle = targetFirePosition - (targetFirePosition - this.transform.position) * 0.5f;
                waypoints[0] = handle;
                // Lifts the curve's middle by 20% of the handle vector's length, which is measured
                // from the world origin.
                waypoints[0] += Vector3.up * handle.magnitude * 0.2f;
                // Bends the curve sideways. The x offset from the boss is clamped to -1..1, so an
                // object 3 units right of the boss pushes the handle right by the full 20%, while
                // one at the boss's x gets no bend.
                waypoints[0] += Mathf.Clamp((this.transform.position.x - bossPosition.x), -1.0f, 1.0f) * Vector3.right * handle.magnitude * 0.2f;

                // A Catmull-Rom path through the raised midpoint and the aim point, reusing the
                // ease, delay and duration set on the movement component.
                _projectileView.StartMovement(PathType.CatmullRom, _projectileView.ease, _projectileView.delay, _projectileView.duration, waypoints);
                break;

            case MovementType.TopDown:
                Vector3 adjustedTargetFirePosition = app.model.GetBossTargetPosition(TargetIndex);
                // Starts 250 units straight above the unscattered target position, then travels
                // down to the scattered aim point.
                adjustedTargetFirePosition += Vector3.up * 250;

                this.transform.position = adjustedTargetFirePosition;
                _projectileView.StartMovement(targetFirePosition);
                break;
        }
    }

    private void InitLaser()
    {
        MainGameBossLaserObjectView laser = GetComponent<MainGameBossLaserObjectView>();
        laser.BossObjectView = this;

        // GetFirePoint falls back to the boss's own transform when the index is past the last fire
        // point. The local transform is reset so the laser sits exactly on that point and follows
        // it.
        this.transform.SetParent(app.view.BossActor.GetFirePoint(FirePointIndex));
        this.transform.localPosition = Vector3.zero;
        this.transform.localEulerAngles = Vector3.zero;
        this.transform.localScale = Vector3.one;
    }

    //switch
    private void InitDrone()
    {
        
    }

    //switch
    public void OnCompleteProjectile(ProjectileMovementBehaviour projectile)
    {
        // Same digit-only name matching as in InitPlainEffect. Names that match no case go
        // straight to the controller call below.
        string result = System.Text.RegularExpressions.Regex.Replace(transform.gameObject.name, "[^0-9]", string.Empty);
        switch (result)
        {
            case "1002010070":
                var effectObject = app.view.LoadResourceObject("Effects/Common/Explosion_007");
                if (effectObject == null)
                {
                    print("Effects/Common/Explosion_007 is null");
                }

                // Instantiate 해서 사용하는 건 에디터에서 체크가 안되기 때문에 Instantiate하기 전에 해당 오브젝트를 체크해서 로그를 출력하도록 합니다.
                effectObject = Instantiate(effectObject);

                var effectPosition = app.model.GetBossTargetPosition(TargetIndex);
                // The explosion is placed 20 units above the target position and removed after 3
                // seconds.
                effectObject.transform.position = effectPosition + (Vector3.up * 20);

                Destroy(effectObject, 3f);
                break;

            case "1002010068":
                if (!AttackInfo.isMeze)
                {
                    // The completion object is created only for non-meze attacks.
                    app.controller.CreateBossCompleteObject(TargetIndex, this.AttackInfo);
                }
                break;
        }

        // Every completed projectile reports its hit here, after any name-specific extras, tagged
        // with the boss's current InstanceId.
        app.controller.OnAttackBossToPlayerInstantly(TargetIndex, this.AttackInfo, app.view.BossActor.InstanceId);
    }

	//switch
	private void InitDamageField()
	{
		//공격 위치
        transform.position = app.model.GetBossTargetPosition(TargetIndex);

        // A damage field stays on the target position for lifetime seconds.
        Destroy(gameObject, lifetime);
    }

	//switch
	private void InitObstacle()
	{
        // Only Default moves the obstacle to the target. The other movement types keep the
        // position it was spawned at.
        switch (_movementType)
        {
            case MovementType.Default:
                transform.position = app.model.GetBossTargetPosition(TargetIndex);
                break;

            case MovementType.TopDown:
                break;

            case MovementType.BottomUp:
                break;

            case MovementType.PlayerHead:
                break;
        }
        string result = System.Text.RegularExpressions.Regex.Replace(gameObject.name, "[^0-9]", string.Empty);
        switch (result)
        {
            case "1002010003":
                // The sound plays at the placed position before the object is moved to the world
                // origin.
                CRSoundManager.PlaySfx("Sounds/Sfx/Effect", "Field1", transform.position);
                transform.position = new Vector3(0f, 0f, 0f);
                break;
        }
        Destroy(gameObject, lifetime);
    }

	//switch
	private void InitMonster(BossAttackInfo attackInfo)
	{
	
	}

    private void ChangeSfxVolume(float volume)
    {
        if (_audio == null)
        {
            return;
        }
        // Applies a tenth of the global value, so a volume of 0.8 becomes 0.08.
        _audio.volume = volume * 0.1f;
    }
}
