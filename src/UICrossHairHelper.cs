/*
 * Tweens a crosshair toward the screen spot of a world point while keeping it at the depth it
 * started at.
 */
using UnityEngine;
using DG.Tweening;

public static class UICrossHairHelper
{

    public static void MoveCrossHair(this UICrossHair crossHair, Vector3 targetPosition, float duration, Ease ease)
    {
        Camera camera = Camera.main;
        targetPosition = camera.WorldToViewportPoint(targetPosition);
        // Viewport z is a distance from the camera; a start z of 0 and a camera z of -10 give 10,
        // so the target lands on the ray through its screen point at that distance.
        targetPosition.z = crossHair.StartingPosition.z - camera.gameObject.transform.position.z;
        targetPosition = camera.ViewportToWorldPoint(targetPosition);

        crossHair.gameObject.transform.DOMove(targetPosition, duration).SetEase(ease);
    }

}
