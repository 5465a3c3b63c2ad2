// Stand-in for UnityEngine.Video's VideoPlayer and VideoClip (engine not available here): playback state, no picture.

namespace UnityEngine.Video
{
    // Playback time advances each frame by the real (unscaled) frame time times playbackSpeed.
    // At the clip's end a looping player wraps around, another one stops; both raise
    // loopPointReached. Without a clip the player plays an endless blank video.
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private VideoClip m_Clip;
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

        public float playbackSpeed
        {
            get { return m_PlaybackSpeed; }
            set { m_PlaybackSpeed = value < 0f ? 0f : value; }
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
    }
}
