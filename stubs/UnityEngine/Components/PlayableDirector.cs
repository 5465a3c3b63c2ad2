// Stand-in for UnityEngine.Playables' PlayableDirector and PlayableAsset (engine not available here): timeline clock and state.
using System;

namespace UnityEngine.Playables
{
    // Nothing is animated: the director keeps its asset, a clock and a state. While playing, time
    // advances each frame by the game frame time (GameTime, the default), the unscaled frame time
    // (DSPClock) or not at all (Manual). At the asset's end: Hold stays at the end, still playing; Loop
    // wraps around; otherwise it stops and goes back to the initial time.
    public class PlayableDirector : Behaviour
    {
        private PlayableAsset m_Asset;
        private bool m_PlayOnAwake = true;
        private DirectorWrapMode m_WrapMode = DirectorWrapMode.Hold;
        private DirectorUpdateMode m_UpdateMode = DirectorUpdateMode.GameTime;
        private double m_InitialTime;

        // Per-instance playback state, reset when this component turns out to be a copy (Instantiate).
        private int m_StateOwner;
        private PlayState m_State = PlayState.Paused;
        private bool m_Started;
        private double m_Time;

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> paused;
        public event Action<PlayableDirector> stopped;

        private void EnsureOwnState()
        {
            if (m_StateOwner == GetInstanceID())
            {
                return;
            }
            m_StateOwner = GetInstanceID();
            m_State = PlayState.Paused;
            m_Started = false;
            m_Time = m_InitialTime;
        }

        public PlayableAsset playableAsset
        {
            get { return m_Asset; }
            set { m_Asset = value; }
        }

        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set { m_PlayOnAwake = value; }
        }

        public PlayState state
        {
            get { EnsureOwnState(); return m_State; }
        }

        // Seconds into the timeline.
        public double time
        {
            get { EnsureOwnState(); return m_Time; }
            set { EnsureOwnState(); m_Time = Math.Max(0.0, value); }
        }

        public double duration
        {
            get { return m_Asset != null ? m_Asset.duration : 0.0; }
        }

        // Plays from the current time.
        public void Play()
        {
            EnsureOwnState();
            if (!isActiveAndEnabled)
            {
                return;
            }
            m_Started = true;
            m_State = PlayState.Playing;
            if (played != null)
            {
                played(this);
            }
        }

        public void Pause()
        {
            EnsureOwnState();
            if (!m_Started)
            {
                return;
            }
            m_State = PlayState.Paused;
            if (paused != null)
            {
                paused(this);
            }
        }

        public void Resume()
        {
            EnsureOwnState();
            if (!m_Started || !isActiveAndEnabled)
            {
                return;
            }
            m_State = PlayState.Playing;
            if (played != null)
            {
                played(this);
            }
        }

        // Stops and goes back to the initial time.
        public void Stop()
        {
            EnsureOwnState();
            bool wasStarted = m_Started;
            m_Started = false;
            m_State = PlayState.Paused;
            m_Time = m_InitialTime;
            if (wasStarted && stopped != null)
            {
                stopped(this);
            }
        }

        private void OnEnable()
        {
            EnsureOwnState();
            if (m_PlayOnAwake && m_Asset != null)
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
            if (m_State != PlayState.Playing)
            {
                return;
            }
            float dt;
            switch (m_UpdateMode)
            {
                case DirectorUpdateMode.GameTime:
                    dt = Time.deltaTime;
                    break;
                case DirectorUpdateMode.Manual:
                    dt = 0f;
                    break;
                default:
                    dt = Time.unscaledDeltaTime;
                    break;
            }
            m_Time += dt;
            double end = duration;
            if (m_Asset == null || m_Time < end)
            {
                return;
            }
            switch (m_WrapMode)
            {
                case DirectorWrapMode.Loop:
                    m_Time = end > 0.0 ? m_Time % end : 0.0;
                    break;
                case DirectorWrapMode.Hold:
                    m_Time = end;
                    break;
                default:
                    Stop();
                    break;
            }
        }
    }

    // A blank timeline asset with a length.
    public class PlayableAsset : Object
    {
        public const double DefaultDuration = 10.0;

        private double m_Duration = DefaultDuration;

        public PlayableAsset()
        {
        }

        // Not Unity API (timelines are made in the editor): a blank timeline of that length in seconds.
        public PlayableAsset(string name, double duration)
        {
            this.name = name;
            m_Duration = duration > 0.0 ? duration : 0.0;
        }

        public virtual double duration
        {
            get { return m_Duration; }
        }
    }

    public enum PlayState
    {
        Paused = 0,
        Playing = 1
    }

    public enum DirectorWrapMode
    {
        Hold = 0,
        Loop = 1
    }

    public enum DirectorUpdateMode
    {
        DSPClock = 0,
        GameTime = 1,
        Manual = 3
    }
}
