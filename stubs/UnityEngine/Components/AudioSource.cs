// Stand-in for UnityEngine's AudioSource (engine not available here): playback state only, no sound.
using System.Collections.Generic;

namespace UnityEngine
{
    // The playing clip's position advances each frame by the real (unscaled) frame time times the
    // pitch, as sound is not slowed by Time.timeScale; AudioListener.pause holds it. A clip that
    // does not loop stops at its end; a looping one wraps around.
    public class AudioSource : Behaviour
    {
        private AudioClip m_Clip;
        private float m_Volume = 1f;
        private float m_Pitch = 1f;
        private bool m_Loop;
        private bool m_PlayOnAwake = true;

        // Per-instance playback state, reset when this component turns out to be a copy (Instantiate).
        private int m_StateOwner;
        private bool m_Playing;
        private bool m_Paused;
        private float m_Time;
        private List<AudioClip> m_OneShots;

        // Not Unity API: how many clips oneShotsPlayed keeps.
        public const int OneShotHistorySize = 64;

        public AudioClip clip
        {
            get { return m_Clip; }
            set
            {
                EnsureOwnState();
                if (ReferenceEquals(m_Clip, value))
                {
                    return;
                }
                // A new clip stops what was playing and starts at its beginning.
                m_Clip = value;
                m_Playing = false;
                m_Paused = false;
                m_Time = 0f;
            }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return m_Pitch; }
            set { m_Pitch = Mathf.Clamp(value, -3f, 3f); }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set { m_PlayOnAwake = value; }
        }

        // Playback position in seconds within the clip.
        public float time
        {
            get { EnsureOwnState(); return m_Time; }
            set
            {
                EnsureOwnState();
                float length = m_Clip != null ? m_Clip.length : 0f;
                m_Time = Mathf.Clamp(value, 0f, length);
            }
        }

        public bool isPlaying
        {
            get { EnsureOwnState(); return m_Playing && !m_Paused; }
        }

        // Not Unity API: the clips given to PlayOneShot, oldest first (the last OneShotHistorySize).
        public IList<AudioClip> oneShotsPlayed
        {
            get { EnsureOwnState(); return m_OneShots; }
        }

        // Not Unity API: the volume scale of the last PlayOneShot.
        public float lastOneShotVolumeScale { get; private set; }

        private void EnsureOwnState()
        {
            if (m_StateOwner == GetInstanceID())
            {
                return;
            }
            m_StateOwner = GetInstanceID();
            m_Playing = false;
            m_Paused = false;
            m_Time = 0f;
            m_OneShots = new List<AudioClip>();
        }

        // Starts the clip; a playing clip starts again from its beginning.
        public void Play()
        {
            EnsureOwnState();
            if (m_Clip == null || !isActiveAndEnabled)
            {
                return;
            }
            if (m_Playing && !m_Paused)
            {
                m_Time = 0f;
            }
            if (m_Clip.length <= 0f || m_Time >= m_Clip.length)
            {
                m_Time = 0f;
            }
            m_Playing = true;
            m_Paused = false;
        }

        public void Stop()
        {
            EnsureOwnState();
            m_Playing = false;
            m_Paused = false;
            m_Time = 0f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        // Overlaps whatever plays; only recorded here.
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            EnsureOwnState();
            if (clip == null || !isActiveAndEnabled)
            {
                return;
            }
            m_OneShots.Add(clip);
            if (m_OneShots.Count > OneShotHistorySize)
            {
                m_OneShots.RemoveAt(0);
            }
            lastOneShotVolumeScale = volumeScale;
        }

        private void OnEnable()
        {
            EnsureOwnState();
            if (m_PlayOnAwake && m_Clip != null)
            {
                Play();
            }
        }

        // A disabled or deactivated source stops.
        private void OnDisable()
        {
            Stop();
        }

        private void Update()
        {
            EnsureOwnState();
            if (!m_Playing || m_Paused || AudioListener.pause || m_Clip == null)
            {
                return;
            }
            float length = m_Clip.length;
            m_Time += Time.unscaledDeltaTime * m_Pitch;
            if (length <= 0f)
            {
                m_Playing = false;
                m_Time = 0f;
                return;
            }
            if (m_Loop)
            {
                m_Time = Mathf.Repeat(m_Time, length);
            }
            else if (m_Time >= length || m_Time < 0f)
            {
                m_Playing = false;
                m_Time = 0f;
            }
        }
    }
}
