using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Plays the animator's part for a boss in a test (there are no controller assets), and the hero's blows.
///
/// API (stable; BossTestsA and BossTestsB use it):
///   var drive = new BossDriver(BattleSetup.Boss);
///   drive.OnTrigger("Pounce", 0.8f, BossDriver.Beh.Attack, BossDriver.At(0.3f, b => b.EnableAttackColliderObject(0)));
///       When the boss's code sets trigger "Pounce", the animator enters state "Pounce" (Animator.Play): the listed
///       behaviours' OnStateEnter (a fresh EnemyAttackBehaviour, EnemyFlinchBehaviour, ... per state, as each state
///       of a controller has its own), then the animation events at their clip times, and after `length` seconds
///       of clip time (scaled time × Animator.speed) the behaviours' OnStateExit; then the state given by .Then(...)
///       or "Idle". Returns the AnimState, whose setters chain:
///         .Then(name)             the state that follows (defined with Define / OnTrigger / OnBool)
///         .FromAny()              an Any State transition: it also interrupts a playing state (exit called first)
///         .Until(b => cond)       the state lasts until cond holds (checked each frame once `length` has passed)
///         .Loop()                 with Until: the clip plays again (its events too) each `length` until cond holds
///   drive.OnBool("IsJump", length, beh, events)  the same, entered when the bool turns true (while idle).
///   drive.When(name, b => cond, length, beh, events)  the same, entered when cond holds (while idle).
///   drive.Define(name, length, beh, events)      a state reached only through .Then(name).
///   drive.Use(animator)                the states defined next belong to that animator (default: the boss's own),
///                                      e.g. a body part's animator in EnemyBase.otherAnimators; each plays one state.
///   A trigger without a state stays set (as Unity keeps it until a transition uses it).
///   Triggers and bools are looked at after each frame, as the animator evaluates after Update.
///
///   drive.Step()                       one frame (Engine.Step) and the animator's part.
///   drive.Run(seconds)                 frames for that much unscaled time.
///   drive.RunUntil(cond, seconds)      frames until cond; false if the time ran out.
///   drive.HitBoss()                    one blow of a hero hit zone (the hero's AttackCollider from the hero's pool)
///                                      placed on the boss's body, landing through the physics trigger; false
///                                      when the boss can't be hit now (on hold, invincible, far, dead, phase change).
///   drive.Strike()                     the same blow, whatever the boss's state (to show it has no effect).
///   drive.DepletePhase(seconds)        blows every few frames until the current phase's HP is 0 (or the boss dies).
///   drive.RunUntilPhase(n, seconds)    frames until BattleUIHandler has moved the boss to its phase n (1-based
///                                      pattern number: 1 = first pattern) and released it.
///   drive.RunUntilVictory(seconds)     DepletePhase repeatedly, through every phase, until BattleManager.hasConcluded.
///   drive.Pattern                      the boss's current state's class name ("WolfPattern1" ...).
///   drive.PatternsSeen                 every state class the boss has been in, in order.
///   drive.Entered                      every animator state the driver entered, in order.
///   drive.AttacksStarted               how many times an EnemyAttackBehaviour state was entered.
///   drive.BlowsLanded                  how many of the driver's blows took HP off the boss.
///   drive.HeroStartHealth / HeroHurt   the hero's HP when the driver was made / whether it has dropped since.
///   drive.HeroHits                     how many frames the hero's HP dropped (hits taken, whatever heals came between).
///   drive.HeroHitLog                   each of those: "time state -damage" (for a test's output).
///   drive.Shots                        boss projectiles (EnemyProjectile of this boss) that appeared, by the
///                                      animator state playing then ("Idle" when none), e.g. drive.Shots["Laser"].
///   drive.ShotLog                      each of those as "Pattern:object name", e.g. "SandWormPattern3:Worm Tail Projectile".
///   drive.CurrentState                 the state playing ("Idle" when none); drive.CanHit: HitBoss would land now.
///   drive.Boss / Anim / Hero           the boss, its own Animator, the hero (PlayerControl).
///   drive.FramesPerBlow (default 3)    frames between DepletePhase's blows.
///   drive.PlayHeroFlinch (default true) plays the hero's "IsFlinch" state (PlayerFlinchBehaviour) for 0.4 s,
///                                      as the hero's animator would, so a hit hero gets its controls back.
/// </summary>
public class BossDriver
{
    [Flags]
    public enum Beh
    {
        None = 0,
        Attack = 1,        // EnemyAttackBehaviour
        Flinch = 2,        // EnemyFlinchBehaviour
        Charging = 4,      // EnemyChargingBehaviour
        JumpStart = 8,     // EnemyJumpStartBehavior
        JumpEnd = 16,      // EnemyJumpEndBehavior
        GroundedEnd = 32,  // EnemyGroundedEnd
        StopMovement = 64, // EnemyStopMovementBehaviour
        MakeRain = 128     // EnemyMakeRainBehaviour
    }

    /// <summary>An animation event: a call the clip makes at a time (seconds of clip time).</summary>
    public struct Ev
    {
        public float time;
        public Action<EnemyBase> call;
    }

    public static Ev At(float time, Action<EnemyBase> call)
    {
        return new Ev { time = time, call = call };
    }

    /// <summary>An attack clip's hitbox: switched on at one time and off at another.</summary>
    public static Ev[] Hitbox(float on, float off, int index = 0)
    {
        return new[] { At(on, b => b.EnableAttackColliderObject(index)), At(off, b => b.DisableAttackColliderObject(index)) };
    }

    /// <summary>One state of the boss's controller, as the driver plays it.</summary>
    public class AnimState
    {
        public string name;
        public float length;
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public List<Ev> events = new List<Ev>();
        public string trigger;
        public string boolName;
        public Func<EnemyBase, bool> enterWhen;
        public Func<EnemyBase, bool> until;
        public string next;
        public bool fromAny;
        public bool loop;

        public AnimState Then(string stateName) { next = stateName; return this; }
        public AnimState FromAny() { fromAny = true; return this; }
        public AnimState Until(Func<EnemyBase, bool> condition) { until = condition; return this; }
        public AnimState Loop() { loop = true; return this; }
    }

    public readonly EnemyBase Boss;
    public readonly Animator Anim;
    public readonly PlayerControl Hero;
    public readonly List<string> Entered = new List<string>();
    public readonly List<string> PatternsSeen = new List<string>();
    public int AttacksStarted;
    public int BlowsLanded;
    public int HeroHits;
    public readonly Dictionary<string, int> Shots = new Dictionary<string, int>();
    public readonly List<string> HeroHitLog = new List<string>();
    public readonly List<string> ShotLog = new List<string>();
    public readonly float HeroStartHealth;
    public bool PlayHeroFlinch = true;
    /// <summary>Frames between two blows of DepletePhase.</summary>
    public int FramesPerBlow = 3;

    /// <summary>One animator the driver plays (its own current state, as a controller's layer).</summary>
    class Layer
    {
        public Animator anim;
        public readonly Dictionary<string, AnimState> states = new Dictionary<string, AnimState>();
        public readonly List<AnimState> order = new List<AnimState>();
        public AnimState current;
        public float clock;
        public int nextEvent;
    }

    readonly List<Layer> layers = new List<Layer>();
    Layer defining;
    float heroFlinchClock = -1f;
    float heroHealth;
    readonly HashSet<EnemyProjectile> shotsFlying = new HashSet<EnemyProjectile>();
    readonly PlayerFlinchBehaviour heroFlinch = ScriptableObject.CreateInstance<PlayerFlinchBehaviour>();
    static readonly FieldInfo stateField = typeof(EnemyBase).GetField("currentState", BindingFlags.Instance | BindingFlags.NonPublic);

    public BossDriver(EnemyBase boss)
    {
        Boss = boss;
        Anim = boss.GetComponent<Animator>();
        Hero = Object.FindObjectOfType<PlayerControl>();
        HeroStartHealth = Hero ? Hero.currentHealth : 0f;
        heroHealth = HeroStartHealth;
        Use(Anim);
        NotePattern();
    }

    public bool HeroHurt { get { return Hero && Hero.currentHealth < HeroStartHealth; } }

    public string Pattern
    {
        get
        {
            object state = stateField.GetValue(Boss);
            return state == null ? "" : state.GetType().Name;
        }
    }

    /// <summary>The state playing (the first animator's that plays one), or "Idle".</summary>
    public string CurrentState
    {
        get
        {
            foreach (Layer layer in layers)
            {
                if (layer.current != null)
                    return layer.current.name;
            }
            return "Idle";
        }
    }

    // ------------------------------------------------------------ the controller's states

    /// <summary>
    /// The states defined from now on belong to this animator (the boss's own by default), e.g. a body part's
    /// animator that the boss's code sets triggers on (EnemyBase.otherAnimators). Each animator plays one state at
    /// a time; the behaviours get that animator, as Unity gives them theirs.
    /// </summary>
    public BossDriver Use(Animator animator)
    {
        defining = layers.Find(l => l.anim == animator);
        if (defining == null)
        {
            defining = new Layer { anim = animator };
            layers.Add(defining);
        }
        return this;
    }

    public AnimState OnTrigger(string trigger, float length, Beh beh, params Ev[] events)
    {
        AnimState s = Define(trigger, length, beh, events);
        s.trigger = trigger;
        return s;
    }

    public AnimState OnBool(string boolName, float length, Beh beh, params Ev[] events)
    {
        AnimState s = Define(boolName, length, beh, events);
        s.boolName = boolName;
        return s;
    }

    public AnimState When(string name, Func<EnemyBase, bool> condition, float length, Beh beh, params Ev[] events)
    {
        AnimState s = Define(name, length, beh, events);
        s.enterWhen = condition;
        return s;
    }

    public AnimState Define(string name, float length, Beh beh, params Ev[] events)
    {
        var s = new AnimState { name = name, length = length };
        if ((beh & Beh.Attack) != 0) s.behaviours.Add(ScriptableObject.CreateInstance<EnemyAttackBehaviour>());
        if ((beh & Beh.Flinch) != 0) s.behaviours.Add(ScriptableObject.CreateInstance<EnemyFlinchBehaviour>());
        if ((beh & Beh.Charging) != 0) s.behaviours.Add(ScriptableObject.CreateInstance<EnemyChargingBehaviour>());
        if ((beh & Beh.JumpStart) != 0) s.behaviours.Add(ScriptableObject.CreateInstance<EnemyJumpStartBehavior>());
        if ((beh & Beh.JumpEnd) != 0) s.behaviours.Add(ScriptableObject.CreateInstance<EnemyJumpEndBehavior>());
        if ((beh & Beh.GroundedEnd) != 0) s.behaviours.Add(ScriptableObject.CreateInstance<EnemyGroundedEnd>());
        if ((beh & Beh.StopMovement) != 0) s.behaviours.Add(ScriptableObject.CreateInstance<EnemyStopMovementBehaviour>());
        if ((beh & Beh.MakeRain) != 0) s.behaviours.Add(ScriptableObject.CreateInstance<EnemyMakeRainBehaviour>());
        s.events.AddRange(events);
        s.events.Sort((a, b) => a.time.CompareTo(b.time));
        defining.states[name] = s;
        defining.order.Add(s);
        return s;
    }

    // ------------------------------------------------------------ frames

    public void Step()
    {
        Engine.Step();
        Animate();
    }

    public void Run(float seconds)
    {
        float end = Time.unscaledTime + seconds;
        while (Time.unscaledTime < end)
            Step();
    }

    public bool RunUntil(Func<bool> condition, float seconds)
    {
        float end = Time.unscaledTime + seconds;
        while (!condition())
        {
            if (Time.unscaledTime > end)
                return false;
            Step();
        }
        return true;
    }

    /// <summary>The animator's part after a frame: transitions, behaviours, animation events.</summary>
    void Animate()
    {
        NotePattern();
        if (Hero)
        {
            if (Hero.currentHealth < heroHealth)
            {
                HeroHits++;
                HeroHitLog.Add(string.Format("{0:F1}s {1} -{2}", Time.time, CurrentState, heroHealth - Hero.currentHealth));
            }
            heroHealth = Hero.currentHealth;
        }
        HeroAnimator();
        if (!Boss)
            return;
        CountShots();
        foreach (Layer layer in layers)
        {
            if (layer.anim)
                Animate(layer);
        }
    }

    void Animate(Layer l)
    {
        // Any State transitions first: they interrupt what plays.
        foreach (AnimState s in l.order)
        {
            if (s.fromAny && s != l.current && Wants(l, s))
            {
                Enter(l, s);
                break;
            }
        }

        if (l.current != null)
        {
            l.clock += Time.deltaTime * l.anim.speed;
            FireEvents(l);
            if (l.current != null && l.clock >= l.current.length && (l.current.until == null || l.current.until(Boss)))
            {
                AnimState next = l.current.next != null ? l.states[l.current.next] : null;
                Exit(l);
                if (next != null)
                    Enter(l, next);
            }
            else if (l.current != null && l.current.loop && l.clock >= l.current.length)
            {
                l.clock -= l.current.length;
                l.nextEvent = 0;
                FireEvents(l);
            }
        }

        if (l.current == null)
        {
            foreach (AnimState s in l.order)
            {
                if (!s.fromAny && Wants(l, s))
                {
                    Enter(l, s);
                    break;
                }
            }
        }
    }

    bool Wants(Layer l, AnimState s)
    {
        if (s.trigger != null)
            return l.anim.IsTriggerSet(s.trigger);
        if (s.boolName != null)
            return l.anim.GetBool(s.boolName) && l.current != s;
        if (s.enterWhen != null)
            return s.enterWhen(Boss);
        return false;
    }

    void Enter(Layer l, AnimState s)
    {
        if (l.current != null)
            Exit(l);
        if (s.trigger != null)
            l.anim.ConsumeTrigger(s.trigger);
        l.current = s;
        l.clock = 0f;
        l.nextEvent = 0;
        Entered.Add(s.name);
        l.anim.Play(s.name);
        AnimatorStateInfo info = l.anim.GetCurrentAnimatorStateInfo(0);
        foreach (StateMachineBehaviour b in s.behaviours)
        {
            if (b is EnemyAttackBehaviour)
                AttacksStarted++;
            b.OnStateEnter(l.anim, info, 0);
        }
        FireEvents(l);
    }

    void FireEvents(Layer l)
    {
        while (l.current != null && l.nextEvent < l.current.events.Count && l.current.events[l.nextEvent].time <= l.clock)
            l.current.events[l.nextEvent++].call(Boss);
    }

    void Exit(Layer l)
    {
        AnimState s = l.current;
        l.current = null;
        AnimatorStateInfo info = l.anim.GetCurrentAnimatorStateInfo(0);
        foreach (StateMachineBehaviour b in s.behaviours)
            b.OnStateExit(l.anim, info, 0);
        if (l.current == null)
            l.anim.Play("Idle");
    }

    void CountShots()
    {
        var flying = new HashSet<EnemyProjectile>();
        foreach (EnemyProjectile shot in Object.FindObjectsOfType<EnemyProjectile>())
        {
            if (shot.enemyBase != Boss)
                continue;
            flying.Add(shot);
            if (!shotsFlying.Contains(shot))
            {
                int n;
                Shots.TryGetValue(CurrentState, out n);
                Shots[CurrentState] = n + 1;
                ShotLog.Add(Pattern + ":" + shot.name);
            }
        }
        shotsFlying.Clear();
        shotsFlying.UnionWith(flying);
    }

    void NotePattern()
    {
        string p = Pattern;
        if (p != "" && (PatternsSeen.Count == 0 || PatternsSeen[PatternsSeen.Count - 1] != p))
            PatternsSeen.Add(p);
    }

    /// <summary>The hero's flinch state (PlayerFlinchBehaviour), entered on its "IsFlinch" trigger.</summary>
    void HeroAnimator()
    {
        if (!PlayHeroFlinch || !Hero)
            return;
        Animator heroAnim = Hero.GetComponent<Animator>();
        if (heroFlinchClock < 0f)
        {
            if (heroAnim.ConsumeTrigger("IsFlinch"))
            {
                heroAnim.Play("Flinch");
                heroFlinch.OnStateEnter(heroAnim, heroAnim.GetCurrentAnimatorStateInfo(0), 0);
                heroFlinchClock = 0f;
            }
        }
        else
        {
            heroFlinchClock += Time.deltaTime;
            if (heroFlinchClock >= 0.4f)
            {
                heroFlinchClock = -1f;
                heroFlinch.OnStateExit(heroAnim, heroAnim.GetCurrentAnimatorStateInfo(0), 0);
                heroAnim.Play("Idle");
            }
        }
    }

    // ------------------------------------------------------------ the hero's blows

    public bool CanHit
    {
        get
        {
            return Boss && !Boss.isOnHold && !Boss.invincible && !Boss.isFar && !Boss.isDead && Hero
                && !Hero.isChangingPhase && Boss.currentHealth > 0f;
        }
    }

    /// <summary>
    /// One blow: a hero hit zone (AttackCollider, from the hero's pool) on the boss's body; the physics trigger lands it.
    /// </summary>
    public bool HitBoss()
    {
        if (!CanHit)
            return false;
        Strike();
        return true;
    }

    /// <summary>The same blow whether or not the boss can be hit now (the game decides what it does).</summary>
    public void Strike()
    {
        GameObject blow = Hero.objectPooler.GetObject("Earth Spike");
        blow.transform.position = Boss.MyCollider2D.bounds.center;
        blow.SetActive(true);
    }

    /// <summary>Blows until the current phase's HP is 0 (or the boss is dead); false if the time ran out.</summary>
    public bool DepletePhase(float seconds = 30f)
    {
        float end = Time.unscaledTime + seconds;
        int frame = 0;
        while (!(Boss.isDead || Boss.currentHealth <= 0f))
        {
            if (Time.unscaledTime > end)
                return false;
            float before = Boss.currentHealth;
            if (frame++ % FramesPerBlow == 0)
                HitBoss();
            Step();
            if (Boss.currentHealth < before)
                BlowsLanded++;
        }
        return true;
    }

    /// <summary>Frames until the boss is in its phase n (1 = first pattern) and released; false if the time ran out.</summary>
    public bool RunUntilPhase(int n, float seconds = 30f)
    {
        return RunUntil(() => PhaseNumber == n && !Boss.isOnHold && !Hero.isChangingPhase, seconds);
    }

    /// <summary>The boss's phase, 1-based: 1 while the first pattern runs.</summary>
    public int PhaseNumber { get { return Boss.phases - Boss.currentPhase; } }

    /// <summary>Every phase's HP to 0, until the battle has concluded; false if the time ran out.</summary>
    public bool RunUntilVictory(float seconds = 120f)
    {
        float end = Time.unscaledTime + seconds;
        BattleManager manager = Object.FindObjectOfType<BattleManager>();
        while (!manager.hasConcluded)
        {
            if (Time.unscaledTime > end)
                return false;
            if (!DepletePhase(end - Time.unscaledTime))
                return false;
            RunUntil(() => manager.hasConcluded || (Boss.currentHealth > 0f && CanHit), end - Time.unscaledTime);
        }
        return true;
    }
}
