/*
 * Makes a UI Graphic flicker like a neon sign by briefly dropping its alpha in random bursts.
 * Update starts a burst coroutine once the scheduled time passes and no burst is running. The
 * coroutine toggles alpha between offAlpha and onAlpha, then schedules the next burst minDelay to
 * maxDelay seconds ahead. OnEnable schedules the first burst, and OnDisable restores onAlpha if a
 * burst was cut off.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (Graphic))]
public class MainLobbyNeonHelper : MonoBehaviour {
    public float onAlpha = 1f;
    public float offAlpha = 0f;
    public float minDelay = 2f;
    public float maxDelay = 4f;
    public int minCount = 1;
    public int maxCount = 3;

    private Graphic _targetGraphic = null;
    private float _fLastExecutedTime = 0f;
    private bool _isFlickering = false;

    /// <summary>
    /// Reset runs in the editor when the component is added or reset, so the reference is filled
    /// before play. Awake still covers a missing reference.
    /// </summary>
    void Reset()
    {
        _targetGraphic = GetComponent<Graphic>();
    }

    void Awake()
    {
        if (_targetGraphic == null)
            _targetGraphic = GetComponent<Graphic>();
    }

    void OnEnable()
    {
        _fLastExecutedTime = Time.time + Random.Range(minDelay, maxDelay);
    }

    void OnDisable()
    {
        // A disable stops a burst's coroutine: the sign is lit again and the next enable may flicker.
        if (_isFlickering)
        {
            Color color = _targetGraphic.color;
            color.a = onAlpha;
            _targetGraphic.color = color;
            _isFlickering = false;
        }
    }

    void Update()
    {
        if (Time.time > _fLastExecutedTime && !_isFlickering)
        {
            StartCoroutine(Flickering());
        }
    }

    IEnumerator Flickering()
    {
        _isFlickering = true;

        // The int overload of Random.Range excludes its maximum, so the +1 makes maxCount
        // inclusive. With 1 and 3, a burst has 1, 2 or 3 blinks.
        int count = Random.Range(minCount, maxCount + 1);
        // Both delays are drawn once per burst, so every blink within a burst has the same timing.
        float offDelay = Random.Range(0f, 0.1f);
        float onDelay = Random.Range(0.02f, 0.15f);
        for (int i = 0; i < count; ++i)
        {
            Color color = _targetGraphic.color;
            color.a = offAlpha;
            _targetGraphic.color = color;
            yield return new WaitForSeconds(offDelay);

            color.a = onAlpha;
            _targetGraphic.color = color;
            yield return new WaitForSeconds(onDelay);
        }

        _fLastExecutedTime = Time.time + Random.Range(minDelay, maxDelay);
        _isFlickering = false;

        yield break;
    }
}
