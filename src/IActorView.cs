/*
 * Animation hooks an actor view exposes: move toward a direction, attack, hit reaction and death.
 */
using UnityEngine;

public interface IActorView
{
    void PlayMoveAnimation(Vector3 direction);
    void PlayAttackAnimation();
    void PlayHitReaction();
    void PlayDeadAnimation();
}
