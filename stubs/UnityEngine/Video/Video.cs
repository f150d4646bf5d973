// Stand-in for the Unity engine's video (UnityEngine.Video): plain working form, no frames are decoded; not Unity's code.
using System;

namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip = 0,
        Url = 1
    }

    public enum VideoRenderMode
    {
        CameraFarPlane = 0,
        CameraNearPlane = 1
    }

    public enum VideoAudioOutputMode
    {
        None = 0,
        AudioSource = 1
    }

    /// <summary>A clip with no frames; tests make them with new VideoClip { length = ... }.</summary>
    public class VideoClip : Object
    {
        /// <summary>Length in seconds.</summary>
        public double length { get; set; }
    }

    /// <summary>
    /// Prepares on a later frame (EngineHost.Later); while playing, time runs with unscaled frame time times
    /// playbackSpeed, and when the clip's length (clip.length, or 1 s for a url) has played it raises
    /// loopPointReached, then starts over if looping or stops.
    /// </summary>
    public class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler loopPointReached;

        bool preparing;
        bool playWhenPrepared;

        public string url { get; set; }
        public VideoClip clip { get; set; }
        public VideoSource source { get; set; }
        public VideoRenderMode renderMode { get; set; }
        public float targetCameraAlpha { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public long frame { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; }

        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        /// <summary>A blank texture once prepared.</summary>
        public Texture texture { get; private set; }
        /// <summary>Seconds played since the start or the last loop.</summary>
        public double time { get; private set; }

        // Host side (not Unity API): the audio source set for the audio track.
        public AudioSource TargetAudioSource { get; private set; }

        double Length
        {
            get { return source == VideoSource.VideoClip && clip != null ? clip.length : 1.0; }
        }

        public void Prepare()
        {
            if (isPrepared || preparing)
            {
                return;
            }
            preparing = true;
            EngineHost.Later(() =>
            {
                if (!this || !preparing)
                {
                    return;
                }
                preparing = false;
                isPrepared = true;
                texture = new Texture2D(1280, 720);
                if (playWhenPrepared)
                {
                    playWhenPrepared = false;
                    isPlaying = true;
                }
            });
        }

        /// <summary>Plays now when prepared, else prepares first and plays then.</summary>
        public void Play()
        {
            if (isPrepared)
            {
                isPlaying = true;
                return;
            }
            playWhenPrepared = true;
            Prepare();
        }

        public void Pause()
        {
            isPlaying = false;
            playWhenPrepared = false;
        }

        public void Stop()
        {
            isPlaying = false;
            playWhenPrepared = false;
            preparing = false;
            isPrepared = false;
            time = 0;
        }

        // No audio is decoded, so there is nothing to switch.
        public void EnableAudioTrack(ushort trackIndex, bool enabled)
        {
        }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
            TargetAudioSource = source;
        }

        void Update()
        {
            if (!isPlaying)
            {
                return;
            }
            time += Time.unscaledDeltaTime * playbackSpeed;
            if (time < Length)
            {
                return;
            }
            if (isLooping)
            {
                time = 0;
            }
            else
            {
                time = 0;
                isPlaying = false;
            }
            EventHandler handler = loopPointReached;
            if (handler != null)
            {
                try
                {
                    handler(this);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
