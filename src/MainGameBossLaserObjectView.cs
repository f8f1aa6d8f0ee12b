/*
 * Drives a boss laser that aims each frame at the position of the boss's current target. It
 * switches on and off at random intervals, and while on it sends attacks through the controller.
 * fireCount limits the number of on/off cycles, and the laser's audio follows the sound manager's
 * SFX volume.
 */
using UnityEngine;
using thelab.mvc;

public class MainGameBossLaserObjectView : View<MainGameApplication>
{
    public Transform muzzleTransform;
    public Transform flareTransform;
    public LineRenderer laserLine;
    public AudioSource laserAudio;
    public float hitInterval = 0.5f;
    public float minOnOffDuration = 0.5f;
    public float maxOnOffDuration = 1.5f;
    /// <summary>
    /// Negative means unlimited, since only positive counts are decremented. With 2, the first two
    /// switch-offs count down to 0 and the third destroys the object.
    /// </summary>
    public int fireCount = -1;

    [SerializeField]
    bool _isOn = true;

    AudioSource mainAudio;

    float _fNextAttackTime = 0f;
    float _fNextOnOffTime = 0f;

    bool _attacked = false;

    public MainGameBossObjectView BossObjectView
    {
        get; set;
    }

    void Start()
    {
        if (muzzleTransform != null)
            muzzleTransform.gameObject.SetActive(_isOn);
        if (flareTransform != null)
            flareTransform.gameObject.SetActive(_isOn);

        if(laserLine != null)
        {
            laserLine.enabled = _isOn;
            if (laserAudio != null)
                laserAudio.enabled = _isOn;
        }

        if (GetComponent<AudioSource>() != null)
        {
            mainAudio = GetComponent<AudioSource>();
        }

        // Subscribed here and removed in OnDestroy.
        CRSoundManager.OnChangedSfxVolume += ChangeSfxVolume;
    }

    void Update()
    {
        // Idle until BossObjectView is assigned.
        if (BossObjectView == null)
            return;

        var targetPosition = app.model.GetBossTargetPosition(BossObjectView.TargetIndex);

        transform.LookAt(targetPosition);

        // Status Update
        if(_fNextOnOffTime <= Time.time && maxOnOffDuration > 0)
        {
            _isOn = !_isOn;
            
            if(_isOn)
            {
                // Switching on makes the first hit land on this same frame.
                _fNextAttackTime = Time.time;
                _attacked = false;
            }
            else
            {
                if (fireCount == 0)
                {
                    Destroy(this.gameObject);
                }
                if (fireCount > 0)
                    fireCount--;
            }

            if (muzzleTransform != null)
                muzzleTransform.gameObject.SetActive(_isOn);
            if (flareTransform != null)
                flareTransform.gameObject.SetActive(_isOn);

            if (laserLine != null)
            {
                laserLine.enabled = _isOn;
                if (laserAudio != null)
                    laserAudio.enabled = _isOn;
            }

            _fNextOnOffTime = Time.time + UnityEngine.Random.Range(minOnOffDuration, maxOnOffDuration);
        }

        // Attack
        if (_fNextAttackTime <= Time.time && _isOn && hitInterval > 0)
        {
            _fNextAttackTime = Time.time + hitInterval;

            app.controller.OnAttackBossToPlayerInstantly(BossObjectView.TargetIndex, BossObjectView.AttackInfo, app.view.BossActor.InstanceId);
        }

        // With hitInterval 0 or less, one hit is sent per on-period, and only while
        // app.view.UserView is null.
        if(hitInterval <= 0 && _isOn && _attacked == false && app.view.UserView == null)
        {
            _attacked = true;
            app.controller.OnAttackBossToPlayerInstantly(BossObjectView.TargetIndex, BossObjectView.AttackInfo, app.view.BossActor.InstanceId);
        }
    }

    private void OnDestroy()
    {
        CRSoundManager.OnChangedSfxVolume -= ChangeSfxVolume;
    }

    public void OnHit()
    {

    }

    public void OnDead()
    {

    }

    /// <summary>
    /// Without an AudioSource on this object no volume changes. Otherwise the main audio and any
    /// laser audio both take the new volume.
    /// </summary>
    void ChangeSfxVolume(float volume)
    {
        if (mainAudio == null)
            return;

        if (laserAudio != null)
            laserAudio.volume = mainAudio.volume = volume;
        else
            mainAudio.volume = volume;
    }
}
