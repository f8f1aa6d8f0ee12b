/*
 * Scales the sibling AudioSource to the global SFX volume times its own default volume, following
 * the sound manager's change event from Awake until OnDestroy.
 */
using UnityEngine;

public class AudioVolumeControl : MonoBehaviour {

    private AudioSource _audio;

    [SerializeField]
    private float _defaultVolume = 1f;

    private void Awake()
    {
        _audio = GetComponent<AudioSource>();

        CRSoundManager.OnChangedSfxVolume += ChangeSfxVolume;
    }

    private void OnDestroy()
    {
        CRSoundManager.OnChangedSfxVolume -= ChangeSfxVolume;
    }

    void ChangeSfxVolume(float volume)
    {
        _audio.volume = volume * _defaultVolume;
    }
}
