// Stand-in for UnityEngine (Unity engine audio): AudioClip, AudioSource and AudioListener keep their settings; nothing is heard.
namespace UnityEngine
{
    /// <summary>Sound asset; a blank placeholder clip is one second of silence.</summary>
    public sealed class AudioClip : Object
    {
        /// <summary>Length in seconds.</summary>
        public float length { get; private set; } = 1f;
    }

    /// <summary>Global listener settings.</summary>
    public sealed class AudioListener : Behaviour
    {
        /// <summary>Pauses all sources (kept only).</summary>
        public static bool pause { get; set; }
    }

    /// <summary>
    /// Keeps clip and settings. Playing is tracked on the real-time clock: isPlaying is true from
    /// Play until Stop or until the clip's length has passed (a looping clip plays until Stop).
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        private float _volume = 1f;
        private bool _playing;
        private float _playStart;
        private float _oneShotEnd;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }

        /// <summary>0..1.</summary>
        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        public bool isPlaying
        {
            get
            {
                float now = Time.realtimeSinceStartup;
                if (now < _oneShotEnd)
                {
                    return true;
                }
                return _playing && clip != null && (loop || now - _playStart < clip.length);
            }
        }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            _playing = true;
            _playStart = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            _playing = false;
            _oneShotEnd = 0f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            _oneShotEnd = Mathf.Max(_oneShotEnd, Time.realtimeSinceStartup + clip.length);
        }
    }
}
