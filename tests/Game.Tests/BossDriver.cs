using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// What the player does in a boss test (its assists, its blows), and what the test observes. The boss's and the hero's animators play the
/// program's own controllers (host/); the driver only lands the hero's blows and watches the fight.
///
///   var drive = new BossDriver(BattleSetup.Boss);
///   drive.Step() / Run(seconds) / RunUntil(cond, seconds)   frames (Engine.Step), watching the fight.
///   drive.UseAssists()                 the player's assists (HitBoss chooses them before its first blow).
///   drive.HitBoss()                    one blow: the hero beside the boss, facing it, presses its attack key; its
///                                      swing's hitbox lands the blow, then it is back where it stood; false when the boss can't be hit now (on
///                                      hold, invincible, far, dead, phase change) or the hero is busy.
///   drive.Strike()                     the same blow, whatever the boss's state (to show it has no effect).
///   drive.DepletePhase(seconds, each)  blows until the current phase's HP is 0 (or the boss dies), calling each
///                                      (if given) every frame before its blow.
///   drive.RunUntilPhase(n, seconds)    frames until the boss is in its phase n (1 = first pattern) and released.
///   drive.RunUntilVictory(seconds)     DepletePhase through every phase, until BattleManager.hasConcluded.
///   drive.Pattern / PatternsSeen       the boss's state class ("WolfPattern1" ...), and every one it has been in.
///   drive.State                        the boss's state object itself.
///   drive.Entered                      every state its animators entered (its own and its body parts'), in order.
///   drive.CurrentState                 the state playing ("Idle" when none); drive.CanHit: HitBoss would land now.
///   drive.AttacksStarted               attack states entered (the boss's Attack set by EnemyAttackBehaviour).
///   drive.BlowsLanded                  blows that took HP off the boss.
///   drive.HeroStartHealth / HeroHurt / HeroHits / HeroHitLog   the hero's HP then, whether and how often it dropped.
///   drive.Shots / ShotLog              boss projectiles that appeared, by the state playing then / "Pattern:name".
///   drive.FramesPerBlow (default 3)    frames at least between two attack presses.
/// </summary>
public class BossDriver
{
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
    /// <summary>Frames at least between two attack presses.</summary>
    public int FramesPerBlow = 3;

    readonly List<Animator> animators = new List<Animator>();
    readonly Dictionary<Animator, string> playing = new Dictionary<Animator, string>();
    float heroHealth;
    int lastBlowFrame = -1000;
    Vector3? standing;
    bool assisted;
    readonly HashSet<EnemyProjectile> shotsFlying = new HashSet<EnemyProjectile>();
    static readonly FieldInfo stateField = typeof(EnemyBase).GetField("currentState", BindingFlags.Instance | BindingFlags.NonPublic);

    public BossDriver(EnemyBase boss)
    {
        Boss = boss;
        Anim = boss.GetComponent<Animator>();
        Hero = Object.FindObjectOfType<PlayerControl>();
        HeroStartHealth = Hero ? Hero.currentHealth : 0f;
        heroHealth = HeroStartHealth;
        animators.Add(Anim);
        animators.AddRange(boss.otherAnimators);
        foreach (Animator animator in animators)
        {
            Animator a = animator;
            playing[a] = "Idle";
            a.stateEntered += state => Watch(a, state);
        }
        NotePattern();
    }

    /// <summary>
    /// The player's assists (pause menu, Assist), chosen before the first blow, as a player who only hits and runs
    /// needs them: player damage 300 %, enemy damage 25 %. Arcade and boss rush refuse them, as the menu does.
    /// </summary>
    static void Assist(int item, int steps)
    {
        AssistManager.instance.AssistSettingSelected(item);
        for (int i = 0; i < Math.Abs(steps); i++)
            AssistManager.instance.AssistMenuItem(steps > 0 ? "+" : "-");
    }

    public void UseAssists()
    {
        if (assisted)
            return;
        assisted = true;
        Assist(2, 8);
        Assist(4, -3);
    }

    public bool HeroHurt { get { return Hero && Hero.currentHealth < HeroStartHealth; } }

    public object State { get { return stateField.GetValue(Boss); } }

    public string Pattern
    {
        get
        {
            object state = State;
            return state == null ? "" : state.GetType().Name;
        }
    }

    /// <summary>The state playing (the first of the boss's animators that plays one), or "Idle".</summary>
    public string CurrentState
    {
        get
        {
            foreach (Animator a in animators)
            {
                if (a && a.isActiveAndEnabled && playing[a] != "Idle")
                    return playing[a];
            }
            return "Idle";
        }
    }

    void Watch(Animator animator, string state)
    {
        playing[animator] = state;
        if (state == "Idle")
            return;
        Entered.Add(state);
        if (Boss && Boss.Attack)
            AttacksStarted++;
    }

    // ------------------------------------------------------------ frames

    public void Step()
    {
        Engine.Step();
        Observe();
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

    void Observe()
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
        if (Boss)
            CountShots();
        if (standing.HasValue && Hero && !Hero.attacking)
        {
            Hero.transform.position = standing.Value;
            standing = null;
        }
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

    // ------------------------------------------------------------ the hero's blows

    public bool CanHit
    {
        get
        {
            return Boss && !Boss.isOnHold && !Boss.invincible && !Boss.isFar && !Boss.isDead && Hero
                && !Hero.isChangingPhase && Boss.currentHealth > 0f;
        }
    }

    /// <summary>One blow of the hero, when the boss can be hit and the hero is free to swing; false otherwise.</summary>
    public bool HitBoss()
    {
        UseAssists();
        if (!CanHit || Hero.attacking || Hero.isTakingDamage || Time.frameCount - lastBlowFrame < FramesPerBlow)
            return false;
        Strike();
        return true;
    }

    /// <summary>
    /// The player brings the hero beside the boss (an archer a few steps off; on the ground below it, or level with a
    /// boss in the air), turns it
    /// to face the boss and presses the attack key; the hero's swing switches on its hitbox, which hits the boss. Once
    /// the swing is over the hero is back where it stood.
    /// </summary>
    public void Strike()
    {
        lastBlowFrame = Time.frameCount;
        standing = standing ?? Hero.transform.position;
        Bounds body = Boss.MyCollider2D.bounds;
        bool fromLeft = Hero.transform.position.x <= body.center.x;
        float y = body.center.y - body.extents.y;
        float gap = Hero.currentClass == PlayerControl.CHARACTERCLASS.Archer ? 3f : 0.5f;
        float x = body.center.x + (fromLeft ? -1f : 1f) * (body.extents.x + gap);
        Hero.transform.position = new Vector3(x, y, 0f);
        if (Hero.GetFacingRight() != fromLeft)
        {
            KeyCode toward = fromLeft ? KeyCode.RightArrow : KeyCode.LeftArrow;
            Input.Press(toward);
            Step();
        }
        Input.Press(KeyCode.J);
    }

    /// <summary>
    /// Blows until the current phase's HP is 0 (or the boss is dead), calling eachFrame before each frame's blow; false
    /// if the time ran out.
    /// </summary>
    public bool DepletePhase(float seconds = 30f, Action eachFrame = null)
    {
        float end = Time.unscaledTime + seconds;
        while (!(Boss.isDead || Boss.currentHealth <= 0f))
        {
            if (Time.unscaledTime > end)
                return false;
            if (eachFrame != null)
                eachFrame();
            float before = Boss.currentHealth;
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
