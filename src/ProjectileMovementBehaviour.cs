using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Moves a boss attack object to its target, straight or along a path, after the configured delay
/// and over the configured duration, then raises OnCompleteMovement.
/// </summary>
public class ProjectileMovementBehaviour : MonoBehaviour
{
    public float delay;
    public float duration = 1f;
    public Ease ease = Ease.Linear;

    public event Action<ProjectileMovementBehaviour> OnCompleteMovement;

    /// <summary>
    /// Straight move with this component's ease, delay and duration.
    /// </summary>
    public void StartMovement(Vector3 target)
    {
        transform.DOKill();
        transform.DOMove(target, duration).SetEase(ease).SetDelay(delay).OnComplete(CompleteMovement);
    }

    /// <summary>
    /// Move through the waypoints (the last one is the target).
    /// </summary>
    public void StartMovement(PathType pathType, Ease ease, float delay, float duration, Vector3[] waypoints)
    {
        transform.DOKill();
        transform.DOPath(waypoints, duration, pathType).SetEase(ease).SetDelay(delay).OnComplete(CompleteMovement);
    }

    private void CompleteMovement()
    {
        if (OnCompleteMovement != null)
        {
            OnCompleteMovement(this);
        }
    }
}
