/*
 * Receives a touch attack as a Vector3 damage position.
 */
using UnityEngine;

public interface ITouchAttackHandler
{
    void DamageForTouch(Vector3 damagePosition);
}
