/*
 * Picks a random rotation every time the object is enabled, such as on reuse from a pool, drawing
 * each axis between its min and max, in world or local space by global.
 */
using UnityEngine;

public class RandomRotateOnEnable : MonoBehaviour
{
    public float xMin;
    public float xMax;
    public float yMin;
    public float yMax;
    public float zMin;
    public float zMax;

    public bool global;

    private void OnEnable()
    {
        if (global)
        {
            transform.eulerAngles = new Vector3(
                Random.Range(xMin, xMax),
                Random.Range(yMin, yMax),
                Random.Range(zMin, zMax));
        }
        else
        {
            transform.localEulerAngles = new Vector3(
                Random.Range(xMin, xMax),
                Random.Range(yMin, yMax),
                Random.Range(zMin, zMax));
        }
    }
}
