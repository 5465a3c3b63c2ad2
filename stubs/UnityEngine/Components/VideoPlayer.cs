// Stand-in for UnityEngine.Video's VideoPlayer and VideoClip (engine not available here): playback state, no picture.
using System;

namespace UnityEngine.Video
{
    // Playback time advances each frame by the real (unscaled) frame time times playbackSpeed.
    // At the clip's end a looping player wraps around, another one stops; both raise
    // loopPointReached. Without a clip the player plays an endless blank video.
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private VideoClip m_Clip;
        private string m_Url = "";
        private float m_PlaybackSpeed = 1f;
        private bool m_IsLooping;
        private bool m_PlayOnAwake = true;

        // Per-instance playback state, reset when this component turns out to be a copy (Instantiate).
        private int m_StateOwner;
        private bool m_Playing;
        private bool m_Paused;
        private double m_Time;

        public event EventHandler loopPointReached;
        public event EventHandler started;
        public event EventHandler prepareCompleted;

        private void EnsureOwnState()
        {
            if (m_StateOwner == GetInstanceID())
            {
                return;
            }
            m_StateOwner = GetInstanceID();
            m_Playing = false;
            m_Paused = false;
            m_Time = 0.0;
        }

        public VideoClip clip
        {
            get { return m_Clip; }
            set
            {
                EnsureOwnState();
                m_Clip = value;
                m_Time = 0.0;
            }
        }

        public string url
        {
            get { return m_Url; }
            set { m_Url = value ?? ""; }
        }

        public float playbackSpeed
        {
            get { return m_PlaybackSpeed; }
            set { m_PlaybackSpeed = value < 0f ? 0f : value; }
        }

        public bool isLooping
        {
            get { return m_IsLooping; }
            set { m_IsLooping = value; }
        }

        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set { m_PlayOnAwake = value; }
        }

        public bool isPlaying
        {
            get { EnsureOwnState(); return m_Playing && !m_Paused; }
        }

        public bool isPaused
        {
            get { EnsureOwnState(); return m_Paused; }
        }

        public bool isPrepared
        {
            get { return true; }
        }

        // Seconds into the clip.
        public double time
        {
            get { EnsureOwnState(); return m_Time; }
            set
            {
                EnsureOwnState();
                double length = m_Clip != null ? m_Clip.length : double.MaxValue;
                m_Time = Math.Max(0.0, Math.Min(value, length));
            }
        }

        public double length
        {
            get { return m_Clip != null ? m_Clip.length : 0.0; }
        }

        public long frame
        {
            get { return (long)(time * frameRate); }
        }

        public float frameRate
        {
            get { return m_Clip != null ? (float)m_Clip.frameRate : 30f; }
        }

        public ulong frameCount
        {
            get { return m_Clip != null ? m_Clip.frameCount : 0UL; }
        }

        public void Prepare()
        {
            if (prepareCompleted != null)
            {
                prepareCompleted(this);
            }
        }

        public void Play()
        {
            EnsureOwnState();
            if (!isActiveAndEnabled)
            {
                return;
            }
            bool wasPlaying = m_Playing && !m_Paused;
            m_Playing = true;
            m_Paused = false;
            if (!wasPlaying && started != null)
            {
                started(this);
            }
        }

        public void Pause()
        {
            EnsureOwnState();
            if (m_Playing)
            {
                m_Paused = true;
            }
        }

        // Stops and goes back to the start.
        public void Stop()
        {
            EnsureOwnState();
            m_Playing = false;
            m_Paused = false;
            m_Time = 0.0;
        }

        private void OnEnable()
        {
            EnsureOwnState();
            if (m_PlayOnAwake)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            Stop();
        }

        private void Update()
        {
            EnsureOwnState();
            if (!m_Playing || m_Paused)
            {
                return;
            }
            m_Time += Time.unscaledDeltaTime * m_PlaybackSpeed;
            if (m_Clip == null || m_Clip.length <= 0.0 || m_Time < m_Clip.length)
            {
                return;
            }
            if (m_IsLooping)
            {
                m_Time %= m_Clip.length;
            }
            else
            {
                m_Time = m_Clip.length;
                m_Playing = false;
            }
            if (loopPointReached != null)
            {
                loopPointReached(this);
            }
        }
    }

    public class VideoClip : Object
    {
        public const double DefaultLength = 60.0;

        private double m_Length = DefaultLength;

        public VideoClip()
        {
        }

        // Not Unity API (the engine imports clips from files): a blank clip of that length in seconds.
        public VideoClip(string name, double length)
        {
            this.name = name;
            m_Length = length > 0.0 ? length : 0.0;
        }

        public double length
        {
            get { return m_Length; }
        }

        public double frameRate
        {
            get { return 30.0; }
        }

        public ulong frameCount
        {
            get { return (ulong)(m_Length * frameRate); }
        }

        public string originalPath
        {
            get { return name; }
        }
    }
}
