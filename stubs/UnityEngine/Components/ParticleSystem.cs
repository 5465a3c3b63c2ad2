// Stand-in for UnityEngine's ParticleSystem (engine not available here): emission state and counts, no particles drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    // Particles are only counted: each has a death time (game time of birth plus startLifetime).
    // While emitting, emissionRate particles a second are born (up to maxParticles alive); a system
    // that does not loop stops emitting after duration, and stops playing once its last particle
    // has died. The clock is game time (Time.time), read whenever the system is asked something.
    // No collision is simulated: tests and the host report one with the non-Unity Collide.
    public class ParticleSystem : Component
    {
        private Color m_StartColor = Color.white;
        private float m_StartSize = 1f;
        private float m_StartLifetime = 5f;
        private int m_MaxParticles = 1000;
        private float m_EmissionRate = 10f;
        private bool m_Loop = true;
        private float m_Duration = 5f;
        private bool m_PlayOnAwake = true;
        private float m_PlaybackSpeed = 1f;

        // Per-instance simulation state, reset when this component turns out to be a copy (Instantiate).
        private int m_StateOwner;
        private bool m_Playing;
        private bool m_Emitting;
        private bool m_Paused;
        private float m_PlayTime;        // seconds since Play, at playback speed
        private float m_EmitCarry;       // fraction of a particle owed to the next advance
        private float m_LastClock;       // Time.time at the last advance
        private List<float> m_DeathTimes;
        private int m_EmittedCount;
        private Dictionary<GameObject, List<ParticleCollisionEvent>> m_Collisions;
        private int m_CollisionFrame = -1;

        private void EnsureOwnState()
        {
            if (m_StateOwner == GetInstanceID())
            {
                return;
            }
            m_StateOwner = GetInstanceID();
            m_Playing = false;
            m_Emitting = false;
            m_Paused = false;
            m_PlayTime = 0f;
            m_EmitCarry = 0f;
            m_LastClock = Time.time;
            m_DeathTimes = new List<float>();
            m_EmittedCount = 0;
            m_Collisions = new Dictionary<GameObject, List<ParticleCollisionEvent>>();
            m_CollisionFrame = -1;
        }

        // Brings the simulation up to the current game time.
        private void Advance()
        {
            EnsureOwnState();
            float now = Time.time;
            float dt = now - m_LastClock;
            m_LastClock = now;
            if (dt <= 0f || m_Paused)
            {
                return;
            }
            bool active = gameObject != null && gameObject.activeInHierarchy;
            if (!active)
            {
                return;
            }
            if (m_Playing && m_Emitting)
            {
                float step = dt * m_PlaybackSpeed;
                float emitFor = step;
                if (!m_Loop && m_PlayTime + step >= m_Duration)
                {
                    emitFor = Mathf.Max(0f, m_Duration - m_PlayTime);
                    m_Emitting = false;
                }
                m_PlayTime += step;
                float owed = m_EmissionRate * emitFor + m_EmitCarry;
                int count = (int)owed;
                m_EmitCarry = owed - count;
                Spawn(count, now);
            }
            RemoveDead(now);
            if (m_Playing && !m_Emitting && m_DeathTimes.Count == 0)
            {
                m_Playing = false;
            }
        }

        private void Spawn(int count, float now)
        {
            for (int i = 0; i < count && m_DeathTimes.Count < m_MaxParticles; i++)
            {
                m_DeathTimes.Add(now + m_StartLifetime / Mathf.Max(m_PlaybackSpeed, 1e-6f));
                m_EmittedCount++;
            }
        }

        private void RemoveDead(float now)
        {
            m_DeathTimes.RemoveAll(t => t <= now);
        }

        private List<ParticleSystem> Systems(bool withChildren)
        {
            List<ParticleSystem> list = new List<ParticleSystem>();
            list.Add(this);
            if (withChildren && gameObject != null)
            {
                foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
                {
                    if (!ReferenceEquals(p, this))
                    {
                        list.Add(p);
                    }
                }
            }
            return list;
        }

        // ------------------------------------------------------------ legacy settings

        public Color startColor
        {
            get { return m_StartColor; }
            set { m_StartColor = value; }
        }

        public float startSize
        {
            get { return m_StartSize; }
            set { m_StartSize = value; }
        }

        public float startLifetime
        {
            get { return m_StartLifetime; }
            set { m_StartLifetime = value; }
        }

        public int maxParticles
        {
            get { return m_MaxParticles; }
            set { m_MaxParticles = value < 0 ? 0 : value; }
        }

        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set { m_PlayOnAwake = value; }
        }

        // ------------------------------------------------------------ state

        public bool isPlaying
        {
            get { Advance(); return m_Playing && !m_Paused; }
        }

        // Not Unity API: how many particles this system has emitted in all (Play emission and Emit).
        public int emittedCount
        {
            get { Advance(); return m_EmittedCount; }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.PlaySelf();
            }
        }

        private void PlaySelf()
        {
            Advance();
            if (m_Paused)
            {
                m_Paused = false;
                return;
            }
            if (m_Playing && m_Emitting)
            {
                return;
            }
            m_Playing = true;
            m_Emitting = true;
            m_PlayTime = 0f;
            m_EmitCarry = 0f;
            m_LastClock = Time.time;
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        }

        // Emission stops; the particles alive go on until they die, unless cleared too.
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.Advance();
                p.m_Playing = false;
                p.m_Emitting = false;
                p.m_Paused = false;
                p.m_PlayTime = 0f;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                {
                    p.m_DeathTimes.Clear();
                }
            }
        }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.Advance();
                p.m_DeathTimes.Clear();
            }
        }

        // Emits count particles at once, playing or not.
        public void Emit(int count)
        {
            Advance();
            Spawn(count, Time.time);
        }

        public bool IsAlive()
        {
            return IsAlive(true);
        }

        // Alive while emitting or while any particle lives.
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.Advance();
                if ((p.m_Playing && p.m_Emitting) || p.m_DeathTimes.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        // ------------------------------------------------------------ collisions

        // Not Unity API: reports a particle of this system hitting other at intersection this frame.
        // It is kept for GetCollisionEvents, then OnParticleCollision is sent as the engine does:
        // to this system's object with other, and to other with this system's object.
        public void Collide(GameObject other, Vector3 intersection)
        {
            Collide(other, intersection, Vector3.zero, Vector3.zero);
        }

        public void Collide(GameObject other, Vector3 intersection, Vector3 normal, Vector3 velocity)
        {
            if (other == null)
            {
                return;
            }
            EnsureOwnState();
            if (m_CollisionFrame != Time.frameCount)
            {
                m_Collisions.Clear();
                m_CollisionFrame = Time.frameCount;
            }
            List<ParticleCollisionEvent> list;
            if (!m_Collisions.TryGetValue(other, out list))
            {
                list = new List<ParticleCollisionEvent>();
                m_Collisions[other] = list;
            }
            ParticleCollisionEvent e = new ParticleCollisionEvent();
            e.m_Intersection = intersection;
            e.m_Normal = normal;
            e.m_Velocity = velocity;
            e.m_ColliderComponent = other.GetComponent<Collider2D>();
            list.Add(e);
            gameObject.SendMessage("OnParticleCollision", other, SendMessageOptions.DontRequireReceiver);
            other.SendMessage("OnParticleCollision", gameObject, SendMessageOptions.DontRequireReceiver);
        }

        private List<ParticleCollisionEvent> CurrentCollisions(GameObject go)
        {
            EnsureOwnState();
            if (m_CollisionFrame != Time.frameCount || go == null)
            {
                return null;
            }
            List<ParticleCollisionEvent> list;
            m_Collisions.TryGetValue(go, out list);
            return list;
        }

        // Copies this frame's collision events with go into collisionEvents; answers how many.
        public int GetCollisionEvents(GameObject go, ParticleCollisionEvent[] collisionEvents)
        {
            List<ParticleCollisionEvent> list = CurrentCollisions(go);
            if (list == null || collisionEvents == null)
            {
                return 0;
            }
            int n = Mathf.Min(list.Count, collisionEvents.Length);
            for (int i = 0; i < n; i++)
            {
                collisionEvents[i] = list[i];
            }
            return n;
        }

        // Enough room for every collision event of this frame.
        public int GetSafeCollisionEventSize()
        {
            EnsureOwnState();
            if (m_CollisionFrame != Time.frameCount)
            {
                return 0;
            }
            int total = 0;
            foreach (List<ParticleCollisionEvent> list in m_Collisions.Values)
            {
                total += list.Count;
            }
            return total;
        }

        // ------------------------------------------------------------ lifecycle

        private void OnEnable()
        {
            EnsureOwnState();
            m_LastClock = Time.time;
            if (m_PlayOnAwake)
            {
                PlaySelf();
            }
        }

        // A deactivated system stops and loses its particles.
        private void OnDisable()
        {
            EnsureOwnState();
            m_Playing = false;
            m_Emitting = false;
            m_Paused = false;
            m_PlayTime = 0f;
            m_DeathTimes.Clear();
        }
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }
}
