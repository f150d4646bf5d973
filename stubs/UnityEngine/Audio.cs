// Stand-in for the Unity engine's audio (AudioSource, AudioClip): plain working form that keeps play state in unscaled time; not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A clip with no samples; tests make blank ones with new AudioClip() and may set its length.</summary>
    public class AudioClip : Object
    {
        public AudioClip()
        {
        }

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        /// <summary>Length in seconds (settable by the host).</summary>
        public float length { get; set; }
    }

    /// <summary>Plays nothing audible: a played clip counts as playing until its length has passed (unscaled time), or forever when looping.</summary>
    public class AudioSource : Behaviour
    {
        bool playing;
        float startTime;

        // Host side (not Unity API).
        /// <summary>Clips started with Play/PlayDelayed, in order.</summary>
        public List<AudioClip> PlayedClips = new List<AudioClip>();
        /// <summary>Clips given to PlayOneShot, in order.</summary>
        public List<AudioClip> OneShots = new List<AudioClip>();
        /// <summary>The clip last started with Play/PlayDelayed.</summary>
        public AudioClip LastPlayed;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying
        {
            get
            {
                if (!playing || clip == null)
                {
                    return false;
                }
                return loop || Time.unscaledTime < startTime + clip.length;
            }
        }

        public void Play()
        {
            Begin(0f);
        }

        public void PlayDelayed(float delay)
        {
            Begin(delay);
        }

        public void PlayOneShot(AudioClip clip)
        {
            OneShots.Add(clip);
        }

        public void Stop()
        {
            playing = false;
        }

        public void Pause()
        {
            playing = false;
        }

        void Begin(float delay)
        {
            PlayedClips.Add(clip);
            LastPlayed = clip;
            playing = clip != null;
            startTime = Time.unscaledTime + delay;
        }
    }
}
