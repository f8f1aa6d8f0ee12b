/*
 * Relays animation events from the Animator on this object to the MainGameBossView on its parent.
 * Start caches both components, and each public event handler passes its call and arguments
 * straight through to the view.
 */
using UnityEngine;

public class BossAnimationEventListener : MonoBehaviour, IMonsterAnimationEvent
{
    MainGameBossView _bossView;
    Animator _animator;

    void Start()
    {
        // The boss view must sit on the direct parent. Events fired before Start has run would hit
        // a null _bossView.
        _bossView = transform.parent.GetComponent<MainGameBossView>();
        _animator = GetComponent<Animator>();
    }

    /// <summary>인덱스는 시작이 0</summary>
    public void SetAttackInfo(int index)
    {
        _bossView.SetAttackInfo(index);
    }

    public void OnAttackHit()
    {
        _bossView.OnAttackHit();
    }

    public void OnAttackEnd()
    {
        _bossView.OnAttackEnd();
    }

    public void OnPlayEffectFirePoints(string effectId)
    {
        _bossView.OnPlayEffectFirePoints(effectId);
    }

    public void OnPlayAttackSound()
    {
        _bossView.OnPlayAttackSound();
    }

    public void OnPlayHitReactionSound()
    {
        _bossView.OnPlayHitReactionSound();
    }

    public void OnPlayDeadSound()
    {
        _bossView.OnPlayDeadSound();
    }

    public void OnHitReactionEnd()
    {
        _bossView.OnHitReactionEnd();
    }

    public void OnPlaySound(string path)
    {
        _bossView.OnPlaySound(path);
    }
}
