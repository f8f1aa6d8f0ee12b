/// <summary>
/// Callbacks for monster animation moments: hit reaction end, attack hit and end, and sound cues.
/// </summary>
public interface IMonsterAnimationEvent
{
    void OnHitReactionEnd();
    void OnAttackHit();
    void OnAttackEnd();
    void OnPlayAttackSound();
    void OnPlayHitReactionSound();
    void OnPlayDeadSound();
}
