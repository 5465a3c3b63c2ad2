using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;
using Object = UnityEngine.Object;
using static BossDriver;

/// <summary>
/// Boss fights of levels 0–6 (job 13): each from its level's start through every pattern to the victory screen, the
/// test playing the animator's part (BossDriver: the boss's state behaviours and its clips' animation events).
/// </summary>
public class BossTestsA : World
{
    readonly ITestOutputHelper output;

    public BossTestsA(ITestOutputHelper output)
    {
        this.output = output;
    }

    // ---- helpers ----

    /// <summary>Enters Level_n in free mode and runs until the intro has released boss and hero.</summary>
    static BossDriver Enter(int level, GameDataManager.DIFFICULTY difficulty, Action<BossDriver> clips)
    {
        BattleSetup.Fight(level, GameDataManager.CHARACTERS.Paladin, difficulty);
        Assert.False(BattleSetup.Boss.isOnHold);
        var drive = new BossDriver(BattleSetup.Boss);
        clips(drive);
        return drive;
    }

    /// <summary>
    /// The fight, one "Pattern: move, move" per phase: the boss leaves its waiting state for the first pattern; in
    /// each pattern it starts those moves (animator states entered), then the hero's blows take that phase's HP to 0
    /// and the next pattern comes; the last ends in its death, the battle's end as a victory and the victory screen.
    /// The boss has hurt the hero through its hitboxes or projectiles, and the hero is alive.
    /// </summary>
    void FightThrough(BossDriver drive, params string[] phases)
    {
        try
        {
            string first = phases[0].Split(':')[0];
            Assert.True(drive.RunUntil(() => drive.Pattern == first, 2f), "left its waiting state: " + drive.Pattern);
            for (int i = 0; i < phases.Length; i++)
            {
                string[] parts = phases[i].Split(':');
                Assert.Equal(parts[0], drive.Pattern);
                int from = drive.Entered.Count;
                int attacks = drive.AttacksStarted;
                foreach (string entry in parts.Length > 1 ? parts[1].Split(',').Select(m => m.Trim()) : new string[0])
                {
                    if (entry.StartsWith("$"))
                    {
                        // "$name": a projectile of that name comes from the boss in this pattern.
                        string shot = parts[0] + ":" + entry.Substring(1);
                        Assert.True(drive.RunUntil(() => drive.ShotLog.Contains(shot), 30f), parts[0] + " shoots " + entry.Substring(1));
                        continue;
                    }
                    // The moves in this order; "move@far" / "move@near": meanwhile the player keeps the hero away from
                    // the boss / walks it up to the boss.
                    string move = entry.Split('@')[0];
                    bool far = entry.EndsWith("@far");
                    bool near = entry.EndsWith("@near");
                    Assert.True(drive.RunUntil(() => (!far || KeepAway(drive)) && (!near || GoNear(drive)) && drive.Entered.IndexOf(move, from) >= 0, 30f),
                        parts[0] + " does " + move);
                    Input.ReleaseAll();
                    from = drive.Entered.IndexOf(move, from) + 1;
                }
                Assert.True(drive.RunUntil(() => drive.AttacksStarted > attacks, 20f), parts[0] + " starts an attack");
                Assert.True(drive.DepletePhase(30f), parts[0] + " loses its HP");
                if (i < phases.Length - 1)
                    Assert.True(drive.RunUntilPhase(i + 2, 15f), "phase " + (i + 2));
            }
            Assert.True(drive.Boss.isDead);
            Assert.True(drive.RunUntil(() => VictoryScreenManager.instance.victoryScreenOpen, 10f), "victory screen");
            Assert.True(BattleSetup.Manager.hasConcluded);
            Assert.True(drive.HeroHits > 0, "the boss hurt the hero");
            Assert.False(drive.Hero.isDead);
            Assert.Empty(Engine.Errors);
        }
        finally
        {
            output.WriteLine("patterns " + string.Join(", ", drive.PatternsSeen));
            output.WriteLine("states " + string.Join(", ", drive.Entered));
            output.WriteLine("hero hit " + string.Join(", ", drive.HeroHitLog));
            output.WriteLine($"hero hits {drive.HeroHits}, blows {drive.BlowsLanded}, hero HP {drive.Hero.currentHealth} at {drive.Hero.transform.position}, boss HP {drive.Boss.currentHealth} at {drive.Boss.transform.position}, t {Time.time:F1}");
            foreach (var e in Engine.Errors.Take(3))
                output.WriteLine(e.ToString());
        }
    }

    /// <summary>
    /// The player walks the hero to the arena's side the boss is not on (through the boss if need be, which the hero
    /// does not collide with); always true.
    /// </summary>
    static bool KeepAway(BossDriver drive)
    {
        bool goRight = drive.Boss.transform.position.x < 0f;
        Input.Release(goRight ? KeyCode.LeftArrow : KeyCode.RightArrow);
        Input.Hold(goRight ? KeyCode.RightArrow : KeyCode.LeftArrow);
        return true;
    }

    /// <summary>The player walks the hero up to the boss (within 2.5 units); always true.</summary>
    static bool GoNear(BossDriver drive)
    {
        float dx = drive.Boss.transform.position.x - drive.Hero.transform.position.x;
        Input.Release(KeyCode.LeftArrow);
        Input.Release(KeyCode.RightArrow);
        if (Mathf.Abs(dx) > 2.5f)
            Input.Hold(dx > 0f ? KeyCode.RightArrow : KeyCode.LeftArrow);
        return true;
    }

    const BossDriver.Beh Attack = BossDriver.Beh.Attack;

    // ---- the bosses ----

    /// <summary>
    /// Wolf: pounce (its hitbox 0 with the lunge, custom force 0), frost breath (custom events 0 and 1 toggle the
    /// breath), then in pattern 2 the howl that starts the charge run (hitbox 1, set by the pattern) and ends it.
    /// </summary>
    static void WolfClips(BossDriver d)
    {
        d.OnTrigger("Pounce", 0.8f, Attack,
            At(0.1f, b => b.PushUsingCustomForce(0)),
            At(0.1f, b => b.EnableAttackColliderObject(0)),
            At(0.6f, b => b.DisableAttackColliderObject(0)));
        d.OnTrigger("Breath", 1.5f, Attack,
            At(0.3f, b => b.CustomEventTrigger(0)),
            At(0.3f, b => b.CustomEventTrigger(1)),
            At(1.3f, b => b.CustomEventTrigger(1)));
        d.OnTrigger("Howl", 1f, Attack);
        d.OnTrigger("StartRun", 0f, BossDriver.Beh.None).Until(b => !b.MyAnim.GetBool("IsCharging"));
        d.OnTrigger("Flinch", 0.5f, BossDriver.Beh.Flinch).FromAny();
    }

    [Fact]
    public void Wolf()
    {
        BossDriver drive = Enter(0, GameDataManager.DIFFICULTY.Novice, WolfClips);
        FightThrough(drive, "WolfPattern1: Pounce, Breath", "WolfPattern2: Howl, StartRun, Howl");
    }

    /// <summary>
    /// The hub's wolf fight (story): from the hub's start, the player walks on through its dialogues (the opening,
    /// the path event, the wolf event, whose STARTWOLFBATTLE starts the fight); the Wolf fights in the hub's arena
    /// (centred at x = -26, its charge turning 24 units either side of it).
    /// </summary>
    [Fact]
    public void WolfInTheHub()
    {
        GameHost.Boot();
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 15f));
        Engine.Step();
        GameDataManager.instance.currentGameMode = GameDataManager.GAMEMODES.STORY;
        GameDataManager.instance.SetCurrentCharacter((int)GameDataManager.CHARACTERS.Paladin);
        Dialoguer.SetGlobalFloat(0, (int)GameDataManager.CHARACTERS.Paladin);
        LevelLoader.instance.LoadLevel("Level_0_HUB");
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Level_0_HUB" && BattleSetup.Hero != null, 8f));

        LevelManager level = Object.FindObjectOfType<LevelManager>();
        DialogueManager dialogue = DialogueManager.instance;
        bool started = RunUntil(() =>
        {
            Input.ReleaseAll();
            if (dialogue.isDialogueActive)
            {
                if (dialogue.textHasBeenDisplayed)
                    Input.Press(KeyCode.Return);
            }
            else if (!BattleSetup.Hero.isOnHold)
            {
                Input.Hold(KeyCode.RightArrow);
            }
            return level.startedWolfBattle;
        }, 60f);
        Input.ReleaseAll();
        Assert.True(started, "the wolf event starts the fight");
        Assert.True(BattleSetup.Run(() => !BattleSetup.Boss.isOnHold && !BattleSetup.Hero.isOnHold, 20f), "the fight's intro releases both");
        Assert.Equal(EnemyBase.BOSSENEMIES.Wolf, BattleSetup.Boss.BossType);

        var drive = new BossDriver(BattleSetup.Boss);
        WolfClips(drive);
        FightThrough(drive, "WolfPattern1: Pounce", "WolfPattern2: Howl, StartRun, Howl");
        // The run turned at the hub arena's limits, not the level's.
        Assert.InRange(drive.Boss.enemyData.clampMinPosition.x, -43f, -41f);
    }

    /// <summary>
    /// Slime King: shots (projectile 0), the jump across the arena after its shots (custom event 0 pushes it; the
    /// jump-start and jump-end behaviours around the flight), and in pattern 2 the shot upward that rains.
    /// </summary>
    static void SlimeKingClips(BossDriver d)
    {
        d.OnTrigger("Shoot", 0.6f, Attack, At(0.3f, b => b.ShootRangedAttack(0)));
        d.OnTrigger("ShootUp", 0.8f, Attack | BossDriver.Beh.MakeRain, At(0.4f, b => b.ShootRangedAttack(1)));
        d.OnBool("IsJump", 0.3f, BossDriver.Beh.JumpStart, At(0.25f, b => b.CustomEventTrigger(0))).Then("Airborne");
        d.Define("Airborne", 0.2f, BossDriver.Beh.None).Until(b => b.grounded).Then("Land");
        d.Define("Land", 0.3f, BossDriver.Beh.JumpEnd);
    }

    [Fact]
    public void SlimeKing()
    {
        BossDriver drive = Enter(1, GameDataManager.DIFFICULTY.Novice, SlimeKingClips);
        FightThrough(drive, "SlimeBossPattern1: Shoot, Land", "SlimeBossPattern2: ShootUp, Shoot, Land");
    }

    /// <summary>
    /// Minotaur: two smashes (hitboxes 0 and 1), from pattern 2 the leap (Jump as the clip's event, the jump-start
    /// and jump-end behaviours, hitbox 2 on landing) and the summoned rock (custom event 0 shoots projectile 2), and
    /// in pattern 3 the charge (charging behaviour, hitbox 3) that ends against a side wall in a flinch and rain.
    /// </summary>
    static void MinotaurClips(BossDriver d)
    {
        d.OnTrigger("Smash1", 0.9f, Attack, Hitbox(0.35f, 0.6f));
        d.OnTrigger("Smash2", 1.1f, Attack, Hitbox(0.45f, 0.75f, 1));
        d.OnTrigger("Can Summon Rock", 1f, Attack, At(0.5f, b => b.CustomEventTrigger(0)));
        d.OnBool("IsJump", 0.3f, BossDriver.Beh.JumpStart, At(0.2f, b => b.Jump())).Then("Airborne");
        d.Define("Airborne", 0.2f, BossDriver.Beh.None).Until(b => b.grounded).Then("Land");
        d.Define("Land", 0.5f, BossDriver.Beh.JumpEnd, Hitbox(0f, 0.3f, 2));
        d.OnTrigger("Charge", 0.3f, BossDriver.Beh.Charging, At(0.1f, b => b.EnableAttackColliderObject(3)))
            .Until(b => !b.MyAnim.GetBool("IsCharging"));
        d.OnTrigger("Flinch", 1f, BossDriver.Beh.Flinch).FromAny();
    }

    [Fact]
    public void Minotaur()
    {
        BossDriver drive = Enter(2, GameDataManager.DIFFICULTY.Novice, MinotaurClips);
        FightThrough(drive, "MinotaurPattern1: Smash1, Smash2", "MinotaurPattern2: Land@far, Can Summon Rock",
            "MinotaurPattern3: Charge, Flinch");
    }

    /// <summary>
    /// Reaper: scythe slashes (hitboxes 0 and 1, custom event 2 pushes it forward), from pattern 2 the phase-out
    /// (a fade, then a slash beside the hero) and the skull cast (custom event 1 sends every projectile), in
    /// pattern 3 also the scythes (custom event 0) and the ground cast (rain at the hero), which three blows end in a
    /// fall (the grounded-end behaviour when it lands).
    /// </summary>
    static void ReaperClips(BossDriver d)
    {
        d.OnTrigger("Slash1", 0.9f, Attack,
            At(0.3f, b => b.CustomEventTrigger(2)), At(0.35f, b => b.EnableAttackColliderObject(0)),
            At(0.6f, b => b.DisableAttackColliderObject(0)));
        d.OnTrigger("SlashDown", 0.9f, Attack, Hitbox(0.35f, 0.6f, 1));
        d.OnTrigger("SpinSlash", 1.2f, Attack, Hitbox(0.3f, 0.9f));
        d.OnTrigger("Casting1", 1f, Attack, At(0.5f, b => b.CustomEventTrigger(1)));
        d.OnTrigger("SpawnScythes", 1f, Attack, At(0.5f, b => b.CustomEventTrigger(0)));
        d.OnBool("Fall", 0.2f, BossDriver.Beh.None).Until(b => b.grounded).Then("Grounded");
        d.OnBool("CastingGround", 0.1f, BossDriver.Beh.None)
            .Until(b => !b.MyAnim.GetBool("CastingGround") || b.MyAnim.GetBool("Fall"));
        d.Define("Grounded", 1f, BossDriver.Beh.GroundedEnd);
    }

    [Fact]
    public void Reaper()
    {
        BossDriver drive = Enter(3, GameDataManager.DIFFICULTY.Novice, ReaperClips);
        FightThrough(drive, "ReaperPattern1: Slash1", "ReaperPattern2: Casting1, Slash1",
            "ReaperPattern3: SpawnScythes, CastingGround");
        // The hero's blows during the ground cast brought it down.
        Assert.Contains("Grounded", drive.Entered);
    }

    /// <summary>
    /// Golem: smashes on the hero's side (right hand for a hero left of the middle, left hand and its sweep for one
    /// on the right; custom events 5 and 6 send shockwaves along the ground), both hands near it, shrugs against a
    /// hero on the platform, the rock throws from far behind the level, and from the chest plate's fall (end of
    /// pattern 1) the chest laser (three attack states: aim, beam until its timer ends, end) and the shoulder
    /// lasers (custom event 4 in the looping clip). On Nightmare the shoulders also fire during the chest laser.
    /// </summary>
    static void GolemClips(BossDriver d)
    {
        d.OnTrigger("SmashRight", 1.2f, Attack,
            At(0.5f, b => b.EnableAttackColliderObject(0)), At(0.55f, b => b.CustomEventTrigger(5)),
            At(0.8f, b => b.DisableAttackColliderObject(0)));
        d.OnTrigger("SmashLeft", 1.2f, Attack,
            At(0.5f, b => b.EnableAttackColliderObject(1)), At(0.55f, b => b.CustomEventTrigger(6)),
            At(0.8f, b => b.DisableAttackColliderObject(1))).Then("Sweep");
        d.Define("Sweep", 1f, Attack, Hitbox(0.2f, 0.7f, 1));
        d.OnTrigger("SmashBoth", 1.4f, Attack,
            At(0.6f, b => b.EnableAttackColliderObject(0)), At(0.6f, b => b.EnableAttackColliderObject(1)),
            At(0.65f, b => b.CustomEventTrigger(5)), At(0.65f, b => b.CustomEventTrigger(6)),
            At(0.9f, b => b.DisableAttackColliderObject(0)), At(0.9f, b => b.DisableAttackColliderObject(1)));
        d.OnTrigger("ShrugRight", 1f, Attack);
        d.OnTrigger("ShrugLeft", 1f, Attack);
        d.OnBool("ThrowProjectile", 1f, Attack, At(0.6f, b => b.ShootRangedAttack(0))).Then("Throw End");
        d.Define("Throw End", 0.5f, Attack);
        d.OnBool("FireLaser", 0.8f, Attack).Then("Laser");
        d.Define("Laser", 0.5f, Attack, At(0.4f, b => b.CustomEventTrigger(3))).Until(b => !b.MyAnim.GetBool("FireLaser")).Then("Laser End");
        d.Define("Laser End", 0.5f, Attack);
        d.OnBool("ShootShoulder", 0.5f, Attack).Then("Shoulders");
        d.Define("Shoulders", 1.2f, Attack, At(0.5f, b => b.CustomEventTrigger(4)))
            .Until(b => !b.MyAnim.GetBool("ShootShoulder")).Loop().Then("Shoulders End");
        d.Define("Shoulders End", 0.5f, Attack);
        d.OnTrigger("Flinch", 1f, BossDriver.Beh.Flinch).FromAny();
    }

    [Theory]
    [InlineData(GameDataManager.DIFFICULTY.Novice)]
    [InlineData(GameDataManager.DIFFICULTY.Nightmare)]
    public void Golem(GameDataManager.DIFFICULTY difficulty)
    {
        BossDriver drive = Enter(4, difficulty, GolemClips);
        bool nightmare = difficulty == GameDataManager.DIFFICULTY.Nightmare;
        FightThrough(drive, "GolemPattern1: SmashRight" + (nightmare ? "" : ", Throw End@far"),
            "GolemPattern2: Shoulders End@far, Laser End@far");
        // Shoulder shots while the chest laser beams: on Nightmare only.
        Assert.Equal(nightmare, drive.Shots.ContainsKey("Laser"));
    }

    /// <summary>
    /// Sand Worm: its bodies' animators (otherAnimators[0] in phase 1, [1] in phases 2 and 3) play its moves. It
    /// is invincible from each pattern's start (and while burrowed or diving) until the clip that brings it up
    /// lifts it with the animation event SetInvincible(0). Phase 1: body slams (hitboxes, sand crack), spits
    /// (forward: projectile 0; up: custom event 0), burrowing; phase 2: tail from below, spits (custom events 1
    /// and 2); phase 3: head and body slams (custom event 10: shockwaves), the downward spits (custom events 3–7)
    /// and the dive (marker, moving to the hero, spit: custom events 13, 8, 14) twice before it comes up. The
    /// tail comes in phase 3 too on Heroic and Nightmare.
    /// </summary>
    static void SandWormClips(BossDriver d)
    {
        bool risen = false;
        d.Use(d.Boss.otherAnimators[0]);
        d.OnTrigger("Intro", 2f, BossDriver.Beh.None, At(1.9f, b => b.SetInvincible(0)));
        d.OnTrigger("Body Slam", 1f, Attack,
            At(0.4f, b => b.EnableAttackColliderObject(0)), At(0.45f, b => b.CustomEventTrigger(9)),
            At(0.7f, b => b.DisableAttackColliderObject(0)));
        d.OnTrigger("Body Slam Sideways", 1.2f, Attack, Hitbox(0.4f, 0.9f, 1));
        d.OnTrigger("Poison Spit Horizontal", 0.8f, Attack, At(0.3f, b => b.CustomEventTrigger(12)), At(0.3f, b => b.SpawnProj(0)));
        d.OnTrigger("Poison Spit Vertical", 0.9f, Attack, At(0.4f, b => b.CustomEventTrigger(0)));
        Burrowing(d, "BurrowIn", "BurrowOut");

        d.Use(d.Boss.otherAnimators[1]);
        d.When("P2 Intro", b => !risen && b.otherGameObjects[1].activeSelf, 1.5f, BossDriver.Beh.None,
            At(0f, b => risen = true), At(1.4f, b => b.SetInvincible(0)));
        d.OnTrigger("P2 Spawn Tail", 1f, Attack);
        d.OnTrigger("P2 Spit Vertical", 0.9f, Attack, At(0.4f, b => b.CustomEventTrigger(1)));
        d.OnTrigger("P2 Spit Forward", 0.8f, Attack, At(0.3f, b => b.CustomEventTrigger(12)), At(0.3f, b => b.CustomEventTrigger(2)));
        Burrowing(d, "BurrowIn", "BurrowOut");
        d.OnTrigger("P3 Intro", 1.5f, BossDriver.Beh.None, At(1.4f, b => b.SetInvincible(0)));
        d.OnTrigger("P3 Head Slam", 1f, Attack,
            At(0.4f, b => b.EnableAttackColliderObject(0)), At(0.45f, b => b.CustomEventTrigger(10)),
            At(0.7f, b => b.DisableAttackColliderObject(0)));
        d.OnTrigger("P3 Body Slam", 1.2f, Attack,
            At(0.4f, b => b.EnableAttackColliderObject(1)), At(0.45f, b => b.CustomEventTrigger(9)),
            At(0.9f, b => b.DisableAttackColliderObject(1)));
        d.OnTrigger("P3 Poison Spit Down", 1.2f, Attack,
            At(0.3f, b => b.CustomEventTrigger(3)), At(0.4f, b => b.CustomEventTrigger(4)), At(0.5f, b => b.CustomEventTrigger(5)),
            At(0.6f, b => b.CustomEventTrigger(6)), At(0.7f, b => b.CustomEventTrigger(7)));
        BossDriver.Ev[] dive =
        {
            At(0.1f, b => b.SetInvincible(1)), At(0.3f, b => b.CustomEventTrigger(13)), At(0.6f, b => b.CustomEventTrigger(8)),
            At(0.8f, b => b.CustomEventTrigger(14)), At(0.8f, b => b.EnableAttackColliderObject(0)),
            At(1.1f, b => b.DisableAttackColliderObject(0))
        };
        d.OnTrigger("P3 Dive Attack", 1.2f, Attack, dive);
        d.OnBool("IsDivingAttack", 1.2f, Attack, dive);
        d.OnTrigger("P3 BurrowOut", 1f, BossDriver.Beh.None, At(0.2f, b => b.CustomEventTrigger(9)), At(0.9f, b => b.SetInvincible(0)));
    }

    /// <summary>Going under (invincible, arrows shaken off) and coming up again (hit again).</summary>
    static void Burrowing(BossDriver d, string burrowIn, string burrowOut)
    {
        d.OnTrigger(burrowIn, 1f, BossDriver.Beh.None, At(0.2f, b => b.SetInvincible(1)), At(0.3f, b => b.CustomEventTrigger(11)));
        d.OnTrigger(burrowOut, 1f, BossDriver.Beh.None, At(0.9f, b => b.SetInvincible(0)));
    }

    [Theory]
    [InlineData(GameDataManager.DIFFICULTY.Novice)]
    [InlineData(GameDataManager.DIFFICULTY.Heroic)]
    public void SandWorm(GameDataManager.DIFFICULTY difficulty)
    {
        BossDriver drive = Enter(5, difficulty, SandWormClips);
        bool tail = difficulty != GameDataManager.DIFFICULTY.Novice;
        // Invincible from the pattern's start: a blow does nothing, until its intro clip's SetInvincible(0).
        float hp = drive.Boss.currentHealth;
        drive.Strike();
        drive.Run(0.2f);
        Assert.True(drive.Boss.invincible);
        Assert.Equal(hp, drive.Boss.currentHealth);
        Assert.True(drive.RunUntil(() => !drive.Boss.invincible, 3f));
        Assert.Equal("Intro", drive.CurrentState);
        FightThrough(drive, "SandWormPattern1: Body Slam@near",
            "SandWormPattern2: P2 Intro, $Worm Tail Projectile",
            "SandWormPattern3: P3 Intro, P3 Dive Attack, IsDivingAttack, P3 BurrowOut" + (tail ? ", $Worm Tail Projectile" : ""));
        Assert.Equal(tail, drive.ShotLog.Contains("SandWormPattern3:Worm Tail Projectile"));
    }

    /// <summary>
    /// Goblin: trident thrusts (hitbox 0) and throws (custom event 2), the jump back; from pattern 2 the back flip
    /// into the Achilles stab (hitbox 0), the trident fury and the jump stab; in pattern 3 also the power-up
    /// (custom event 1: its hitboxes and tridents goldify) and the trident rain (custom event 3).
    /// </summary>
    static void GoblinClips(BossDriver d)
    {
        d.OnTrigger("Trident Thrust", 0.8f, Attack, Hitbox(0.3f, 0.55f));
        d.OnTrigger("Trident Throw", 0.9f, Attack, At(0.45f, b => b.CustomEventTrigger(2)));
        d.OnTrigger("Jump Back", 0.8f, Attack, At(0.1f, b => b.PushForward(-8f)));
        d.OnTrigger("Back Flip", 0.8f, Attack, At(0.1f, b => b.PushForward(-8f)));
        d.OnTrigger("Achilles Stab", 0.9f, Attack,
            At(0.2f, b => b.PushForward(12f)), At(0.3f, b => b.EnableAttackColliderObject(0)),
            At(0.6f, b => b.DisableAttackColliderObject(0)));
        d.OnTrigger("Trident Fury", 1.5f, Attack, Hitbox(0.3f, 1.2f));
        d.OnTrigger("Jump Stab", 1.2f, Attack,
            At(0.2f, b => b.PushForward(12f)), At(0.6f, b => b.EnableAttackColliderObject(1)),
            At(0.9f, b => b.DisableAttackColliderObject(1)));
        d.OnTrigger("Powering Up", 1f, Attack, At(0.7f, b => b.CustomEventTrigger(1)));
        d.OnTrigger("Coin Rain Gesture", 1f, Attack, At(0.5f, b => b.CustomEventTrigger(3)));
        d.OnTrigger("Flinch", 1f, BossDriver.Beh.Flinch).FromAny();
    }

    [Fact]
    public void Goblin()
    {
        BossDriver drive = Enter(6, GameDataManager.DIFFICULTY.Novice, GoblinClips);
        FightThrough(drive, "GoblinPattern1: Trident Thrust, Trident Throw", "GoblinPattern2: Back Flip, Achilles Stab, Trident Fury",
            "GoblinPattern3: Powering Up, Coin Rain Gesture");
    }
}
