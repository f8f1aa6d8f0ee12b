/*
 * Plays music and sound effects through one lazily created manager that survives scene loads. It
 * uses a looping 2D source for music and a second 2D source whose PlayOneShot calls carry the
 * effects. Volumes are read from PlayerPrefs and pushed to listeners through the static change
 * events. An effect's loudness is the SFX volume times an overlap factor from this frame's play
 * count, a distance factor from the main camera, and the caller's multiplier. Bundle clips are
 * cached under bundle/asset keys, and LateUpdate clears the play count.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using LorsaRio.AssetBundles;

public class CRSoundManager : MonoBehaviour {

    public static int MaxOverlapCount = 10;             //중복 최대 연주 갯수
    /// <summary>
    /// Effects are at full volume within a tenth of this distance from the camera and fall
    /// logarithmically to a floor of 0.001 at this distance and beyond; see GetDistanceVolume.
    /// </summary>
    public static float MaxDampingDistance = 250f;//사운드 감쇠 거리

    private static CRSoundManager _instance;
    private static CRSoundManager Instance
    {
        get
        {
            // Prefers a manager already in the loaded scenes; only when none is found does it
            // build one with its music and effect children.
            if (_instance == null)
            {
                _instance = FindObjectOfType<CRSoundManager>();

                if (_instance == null)
                {

                    GameObject obj = new GameObject("SoundManager");

                    _instance = obj.AddComponent<CRSoundManager>();
                    DontDestroyOnLoad(_instance.gameObject);

                    GameObject bgm = new GameObject("Bgm");
                    bgm.transform.SetParent(_instance.transform);
                    _instance._bgmComponent = bgm.AddComponent<AudioSource>();
                    _instance._bgmComponent.loop = true;
                    _instance._bgmComponent.playOnAwake = false;
                    // A spatial blend of 0 makes the source fully 2D, so distance fading comes
                    // only from GetDistanceVolume.
                    _instance._bgmComponent.spatialBlend = 0f;

                    GameObject sfx = new GameObject("Sfx");
                    sfx.transform.SetParent(_instance.transform);
                    _instance._sfxComponent = sfx.AddComponent<AudioSource>();
                    _instance._sfxComponent.spatialBlend = 0f;

                    // These run after _instance is assigned, so their own Instance lookups return
                    // it instead of building another manager.
                    UpdateBgmVolume();
                    UpdateSfxVolume();
                }
            }

            return _instance;
        }
    }

    #region BGM

    public static Action<float> OnChangedBgmVolume;
    public static Action<string> OnStartBgm;
    public static Action OnStopBgm;
    public static string PlayingBgmName { get; private set; }

    private AudioSource _bgmComponent; 
    

    public static void PlayBgm(string path)
    {
        AudioClip clip = Resources.Load<AudioClip>(path);
        if (clip != null)
        {
            PlayBgm(clip);
        }
    }


    /// <summary>
    /// Playback starts in the load callback, so if the load finishes after a later PlayBgm call,
    /// this clip replaces that one.
    /// </summary>
    public static void PlayBgm(string bundleName, string assetName)
    {
        AudioClip clip = null;
        CRAssetBundleManager.LoadAssetAsync<AudioClip>(bundleName, assetName
            , (asset) =>
            {
                clip = asset;
                if (clip != null)
                {
                    PlayBgm(clip);
                }
            }
        );
    }

    public static void PlayBgm(AudioClip clip)
    {
        Instance._bgmComponent.clip = clip;
        Instance._bgmComponent.Play();
        PlayingBgmName = clip.name;

        if(OnStartBgm != null)
        {
            OnStartBgm(PlayingBgmName);
        }
    }

    public static void StopBgm()
    {
        Instance._bgmComponent.Stop();

        if(OnStopBgm != null)
        {
            OnStopBgm();
        }
    }

    public static void PauseBgm()
    {
        Instance._bgmComponent.Stop();
    }

    public static void UpdateBgmVolume()
    {
        Instance._bgmComponent.volume = PlayerPrefs.GetFloat("BgmVolume", 1f);

        if(OnChangedBgmVolume != null)
        {
            OnChangedBgmVolume(Instance._bgmComponent.volume);
        }
    }

    #endregion

    #region SFX

    public static Action<float> OnChangedSfxVolume;

    private AudioSource _sfxComponent;
    private int _iSfxPlayingCount = 0;
    private float _sfxVolume = 0;

    private Dictionary<string, AudioClip> _sfxClips = new Dictionary<string, AudioClip>();

    public static AudioClip GetSfxClip(string path)
    {
        AudioClip clip = null;

        if (Instance._sfxClips.ContainsKey(path))
        {
            clip = Instance._sfxClips[path];
        }
        else
        {
            clip = Resources.Load<AudioClip>(path);

            if (clip != null)
            {
                Instance._sfxClips[clip.name] = clip;
            }
        }

        return clip;
    } 

    public static AudioClip GetSfxClipAsync(string bundleName, string assetName)
    {
        AudioClip clip = null;

        if (Instance._sfxClips.ContainsKey(bundleName + "/" + assetName))
        {
            clip = Instance._sfxClips[bundleName + "/" + assetName];
        }
        else
        {
            // The clip arrives in a later callback, so on a cache miss this returns null and the
            // sound is skipped; it plays on later calls once cached. Calls before the first load
            // ends each start a load, so the callback stores rather than adds.
            CRAssetBundleManager.LoadAssetAsync<AudioClip>(bundleName, assetName
             , (asset) =>
             {
                 clip = asset;
                 if (clip != null)
                 {
                     Instance._sfxClips[bundleName + "/" + assetName] = clip;
                 }
             });
        }

        return clip;
    }

    /// <summary>
    /// Loads synchronously from an already preloaded bundle and shares its bundle/asset keys with
    /// GetSfxClipAsync, so a clip cached by either method serves both.
    /// </summary>
    public static AudioClip GetSfxClip(string bundleName, string assetName)
    {
        AudioClip clip = null;

        if (Instance._sfxClips.ContainsKey(bundleName + "/" + assetName))
        {
            clip = Instance._sfxClips[bundleName + "/" + assetName];
        }
        else
        {
            clip = CRAssetBundleManager.LoadAssetPreloaded<AudioClip>(bundleName, assetName);

            if (clip != null)
            {
                Instance._sfxClips.Add(bundleName + "/" + assetName, clip);
            }
        }

        return clip;
    }

    public static void PlaySfx(string bundleName, string assetName, Vector3 position, float multiplier = 1f)
    {
        // The bundle name is lower-cased before both the cache lookup and the load; the asset name
        // is passed as given.
        AudioClip clip = GetSfxClipAsync(bundleName.ToLower(), assetName);

        if (clip != null)
        {
            PlaySfx(clip, position, multiplier);
        }
    }

    public static void PlaySfx(AudioClip clip, Vector3 position, float multiplier = 1f)
    {
        // The check uses the count from before this play and ignores the multiplier; a
        // non-positive result, such as a muted SFX volume, skips the play without counting it.
        float vol = GetSfxVolume(clip, position);
        if(vol <= 0)
        {
            return;
        }

        // The count goes up before the real volume is computed, so the played volume already
        // includes this play.
        Instance._iSfxPlayingCount++;
        Instance._sfxComponent.PlayOneShot(clip, GetSfxVolume(clip, position, multiplier));
    }

    public static void PlaySfx(string path, float multiplier = 1f)
    {
        AudioClip clip = GetSfxClip(path);

        if (clip != null)
        {
            // The sound is played at the camera position, so the distance factor is 1.
            PlaySfx(clip, Camera.main.transform.position, multiplier);
        }
    }

    public static void PlaySfx(AudioClip clip, float multiplier = 1f)
    {
        PlaySfx(clip, Camera.main.transform.position, multiplier);
    }



    private static float GetSfxVolume(AudioClip clip, Vector3 position, float multiplier = 1f)
    {
        return SfxVolume * GetOverlapVolume(clip) * GetDistanceVolume(position) * multiplier;
    }

    private static float GetOverlapVolume(AudioClip clip)
    {
        if(clip == null)
        {
            return 0f;
        }

        // Clips from bundles are cached under bundle/asset keys, so the cache is searched by clip.
        if (Instance._sfxClips.ContainsValue(clip) == false)
        {
            return 1f;
        }

        // With MaxOverlapCount 10, the first effect in a frame is checked at count 0 (1.1, clamped
        // to 1) and played at count 1 (1.0), and the second plays at 0.9. The eleventh passes the
        // check at 0.1 but plays at 0. From the twelfth on, the check gives 0 and the play is
        // skipped. The count covers every effect played this frame.
        return Mathf.Clamp(1f - ((Instance._iSfxPlayingCount - 1f) / MaxOverlapCount), 0f ,1f);
    }

    private static float GetDistanceVolume(Vector3 position)
    {
        float distance = Vector3.Distance(position, Camera.main.transform.position);
        // A distance d gives log10(250 / d): d of 25 or less gives 1, d of 100 gives about 0.4,
        // and d of 250 or more hits the 0.001 floor. A zero distance gives an infinite ratio,
        // which is clamped to 1.
        return Mathf.Clamp(Mathf.Log10(MaxDampingDistance / distance), 0.001f, 1f);
    }

    public static void UpdateSfxVolume()
    {
        Instance._sfxVolume = PlayerPrefs.GetFloat("SfxVolume", 1f);

        if(OnChangedSfxVolume != null)
        {
            OnChangedSfxVolume(Instance._sfxVolume);
        }
    }

    public static float SfxVolume
    {
        get
        {
            return Instance._sfxVolume;
        }
    }

    #endregion



    /// <summary>
    /// When the Instance getter calls AddComponent, this runs before _instance is assigned, so the
    /// new manager survives; any later manager removes only its component, not its GameObject.
    /// </summary>
    private void Awake()
    {
        if(_instance != null)
        {
            Destroy(this);
        }
    }

    private void LateUpdate()
    {
        // Clearing the count here limits overlap damping to plays within one frame.
        _iSfxPlayingCount = 0;
    }




}
