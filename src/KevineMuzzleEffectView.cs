using UnityEngine;

/// <summary>
/// Muzzle flash of Kevine's two guns: a CommonMuzzleView whose flash and animation follow the
/// attack speed.
/// </summary>
public class KevineMuzzleEffectView : CommonMuzzleView
{
    private float _baseLifetime = -1f;

    /// <summary>
    /// Plays the muzzle animation at the attack speed and shortens the flash by it (never
    /// lengthens it), so a flash ends before the next shot.
    /// </summary>
    public void SetAttackSpeed(float attackSpeed)
    {
        if (_baseLifetime < 0f)
        {
            _baseLifetime = _lifetime;
        }
        _lifetime = _baseLifetime / Mathf.Max(1f, attackSpeed);

        Animator animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.speed = attackSpeed;
        }
    }
}
