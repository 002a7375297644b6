// Stand-in for UnityEngine's audio (AudioClip, AudioSource) (Unity engine): state is kept, no sound is made.
using System;

namespace UnityEngine
{
    // A blank clip has no samples, so it lasts 0 seconds.
    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        private float _volume = 1f;
        private bool _playing;
        private bool _paused;
        private float _startedAt;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }

        public float volume
        {
            get { return _volume; }
            set { _volume = Math.Clamp(value, 0f, 1f); }
        }

        // Playing lasts the clip's length, or until Stop when looping.
        public bool isPlaying
        {
            get
            {
                if (!_playing || _paused)
                {
                    return false;
                }
                if (loop)
                {
                    return true;
                }
                float length = clip != null ? clip.length : 0f;
                return Time.realtimeSinceStartup - _startedAt < length;
            }
        }

        public void Play()
        {
            _playing = clip != null;
            _paused = false;
            _startedAt = Time.realtimeSinceStartup;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
        }

        public void Pause()
        {
            _paused = true;
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
        }
    }
}
