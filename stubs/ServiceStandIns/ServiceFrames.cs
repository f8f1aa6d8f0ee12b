// Stand-in support for the outside services (Unity Ads, Unity IAP, Play Games, Facebook): runs their replies on the engine's frame loop.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// A hidden DontDestroyOnLoad object whose coroutines deliver the services' callbacks a few frames
/// after the call, as the real SDKs answer asynchronously. Frames count, not time, so a paused game
/// (timeScale 0) still gets its answers.
/// </summary>
internal sealed class ServiceFrames : MonoBehaviour
{
    private static ServiceFrames _runner;

    /// <summary>
    /// Runs the action after the given number of frames.
    /// </summary>
    public static void After(int frames, Action action)
    {
        if (_runner == null)
        {
            var host = new GameObject("ServiceStandIns");
            DontDestroyOnLoad(host);
            _runner = host.AddComponent<ServiceFrames>();
        }
        _runner.StartCoroutine(Run(frames, action));
    }

    private static IEnumerator Run(int frames, Action action)
    {
        for (int i = 0; i < frames; i++)
        {
            yield return null;
        }
        action();
    }

    /// <summary>
    /// Reads a value kept in a file under Application.persistentDataPath, making and saving it on
    /// first use (the device's own account ids, which stay the same across runs).
    /// </summary>
    public static string DeviceValue(string fileName, Func<string> create)
    {
        string path = Path.Combine(Application.persistentDataPath, fileName);
        if (File.Exists(path))
        {
            return File.ReadAllText(path).Trim();
        }
        string value = create();
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(path, value);
        return value;
    }
}
