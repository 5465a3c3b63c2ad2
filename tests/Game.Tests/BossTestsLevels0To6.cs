using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;
using Object = UnityEngine.Object;

/// <summary>
/// Boss fights of levels 0–6: each from its level's start through every pattern to the victory screen, the
/// animators playing the program's controllers and the hero's blows landing through its own swing (BossDriver).
/// </summary>
public class BossTestsLevels0To6 : World
{
    readonly ITestOutputHelper output;

    public BossTestsLevels0To6(ITestOutputHelper output)
    {
        this.output = output;
    }

    // ---- helpers ----

    /// <summary>Enters Level_n in free mode and runs until the intro has released boss and hero.</summary>
    static BossDriver Enter(int level, GameDataManager.DIFFICULTY difficulty)
    {
        BattleSetup.Fight(level, GameDataManager.CHARACTERS.Paladin, difficulty);
        Assert.False(BattleSetup.Boss.isOnHold);
        return new BossDriver(BattleSetup.Boss);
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

    // ---- the bosses ----


    [Fact]
    public void Wolf()
    {
        BossDriver drive = Enter(0, GameDataManager.DIFFICULTY.Novice);
        FightThrough(drive, "WolfPattern1: Pounce, Breath", "WolfPattern2: Howl, StartRun, Howl");
    }

    /// <summary>
    /// Each time the Wolf gets ready to pounce it stays ready its full 3 s unless it pounces: against a hero standing
    /// still, a readiness (its pattern's canAttack) that ends without a pounce has lasted at least 2.9 s.
    /// </summary>
    [Fact]
    public void WolfStaysReadyToPounceItsFullThreeSeconds()
    {
        BossDriver drive = Enter(0, GameDataManager.DIFFICULTY.Novice);
        object pattern = drive.State;
        FieldInfo canAttack = pattern.GetType().GetField("canAttack", BindingFlags.Instance | BindingFlags.NonPublic);
        bool ready = false;
        float since = 0f;
        int pounces = 0;
        var lapsed = new List<float>();
        drive.RunUntil(() =>
        {
            bool now = (bool)canAttack.GetValue(pattern);
            int n = drive.Entered.Count(e => e == "Pounce");
            if (now && !ready)
                since = Time.time;
            if (ready && !now && n == pounces)
                lapsed.Add(Time.time - since);
            ready = now;
            pounces = n;
            return false;
        }, 20f);
        Assert.True(pounces >= 3, pounces + " pounces");
        Assert.All(lapsed, span => Assert.True(span >= 2.9f, "ready for only " + span.ToString("F2") + " s"));
        Assert.False(drive.Hero.isDead);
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
        FightThrough(drive, "WolfPattern1: Pounce", "WolfPattern2: Howl, StartRun, Howl");
        // The run turned at the hub arena's limits, not the level's.
        Assert.InRange(drive.Boss.enemyData.clampMinPosition.x, -43f, -41f);
    }


    [Fact]
    public void SlimeKing()
    {
        BossDriver drive = Enter(1, GameDataManager.DIFFICULTY.Novice);
        FightThrough(drive, "SlimeBossPattern1: Shoot, Land", "SlimeBossPattern2: ShootUp, Shoot, Land");
    }


    [Fact]
    public void Minotaur()
    {
        BossDriver drive = Enter(2, GameDataManager.DIFFICULTY.Novice);
        FightThrough(drive, "MinotaurPattern1: Smash1, Smash2", "MinotaurPattern2: Land@far, Can Summon Rock",
            "MinotaurPattern3: Charge, Flinch");
    }


    /// <summary>Its smashes start from 4 units (Smash2 from 6) and land on a hero standing still there.</summary>
    [Fact]
    public void MinotaurSmashStartedFromItsRangeLands()
    {
        BossDriver drive = Enter(2, GameDataManager.DIFFICULTY.Novice);
        Assert.True(drive.RunUntil(() => drive.HeroHurt, 20f));
        Assert.StartsWith("Smash", drive.HeroHitLog[0].Split(' ')[1]);
    }


    [Fact]
    public void Reaper()
    {
        BossDriver drive = Enter(3, GameDataManager.DIFFICULTY.Novice);
        FightThrough(drive, "ReaperPattern1: Slash1", "ReaperPattern2: Casting1, Slash1",
            "ReaperPattern3: SpawnScythes, CastingGround");
        // The hero's blows during the ground cast brought it down.
        Assert.Contains("Grounded", drive.Entered);
    }


    [Theory]
    [InlineData(GameDataManager.DIFFICULTY.Novice)]
    [InlineData(GameDataManager.DIFFICULTY.Nightmare)]
    public void Golem(GameDataManager.DIFFICULTY difficulty)
    {
        BossDriver drive = Enter(4, difficulty);
        bool nightmare = difficulty == GameDataManager.DIFFICULTY.Nightmare;
        FightThrough(drive, "GolemPattern1: SmashRight" + (nightmare ? "" : ", Throw End@far"),
            "GolemPattern2: Shoulders End@far, Laser End@far");
        // Shoulder shots while the chest laser beams: on Nightmare only.
        Assert.Equal(nightmare, drive.Shots.ContainsKey("Laser"));
    }

    /// <summary>
    /// When the Golem walks into the background and back, in either phase, its body parts' colliders (otherColliders)
    /// come back as they were before it walked off (in phase 2 the chest's on, the plate's off), not all switched on;
    /// meanwhile the player keeps the hero away from it.
    /// </summary>
    [Fact]
    public void GolemBodyPartsComeBackFromTheBackgroundAsTheyWere()
    {
        BossDriver drive = Enter(4, GameDataManager.DIFFICULTY.Novice);
        Collider2D[] parts = drive.Boss.otherColliders;
        for (int phase = 1; phase <= 2; phase++)
        {
            if (phase == 2)
                Assert.True(drive.DepletePhase(30f) && drive.RunUntilPhase(2, 15f), "phase 2");
            bool[] before = null;
            Assert.True(drive.RunUntil(() =>
            {
                KeepAway(drive);
                if (!drive.Boss.isFar)
                    before = parts.Select(part => part.enabled).ToArray();
                return drive.Boss.isFar;
            }, 60f), "walks off in phase " + phase);
            Assert.True(drive.RunUntil(() => KeepAway(drive) && !drive.Boss.isFar, 60f), "comes back in phase " + phase);
            Input.ReleaseAll();
            Assert.Equal(before, parts.Select(part => part.enabled).ToArray());
        }
    }



    [Theory]
    [InlineData(GameDataManager.DIFFICULTY.Novice)]
    [InlineData(GameDataManager.DIFFICULTY.Heroic)]
    public void SandWorm(GameDataManager.DIFFICULTY difficulty)
    {
        BossDriver drive = Enter(5, difficulty);
        bool tail = difficulty != GameDataManager.DIFFICULTY.Novice;
        // Invincible from the pattern's start: a blow does nothing, until its intro clip's SetInvincible(0).
        float hp = drive.Boss.currentHealth;
        drive.Strike();
        drive.Run(0.2f);
        Assert.True(drive.Boss.invincible);
        Assert.Equal(hp, drive.Boss.currentHealth);
        Assert.True(drive.RunUntil(() => !drive.Boss.invincible, 3f));
        Assert.True(drive.Boss.otherAnimators[0].GetCurrentAnimatorStateInfo(0).IsName("Intro"));
        FightThrough(drive, "SandWormPattern1: Body Slam@near",
            "SandWormPattern2: P2 Intro, $Worm Tail Projectile",
            "SandWormPattern3: P3 Intro, P3 Dive Attack, IsDivingAttack, P3 BurrowOut, P3 Dive Attack, IsDivingAttack, P3 BurrowOut" + (tail ? ", $Worm Tail Projectile" : ""));
        Assert.Equal(tail, drive.ShotLog.Contains("SandWormPattern3:Worm Tail Projectile"));
    }


    [Fact]
    public void Goblin()
    {
        BossDriver drive = Enter(6, GameDataManager.DIFFICULTY.Novice);
        FightThrough(drive, "GoblinPattern1: Trident Thrust, Trident Throw", "GoblinPattern2: Back Flip@near, Achilles Stab, Trident Fury",
            "GoblinPattern3: Powering Up, Coin Rain Gesture");
    }

    /// <summary>
    /// On Novice too the Goblin's jump stab waits its cooldown: in its second phase, with the player keeping the hero
    /// about 12.5 units off (the stab's reach), no two jump stabs come less than 2.75 s apart.
    /// </summary>
    [Fact]
    public void GoblinJumpStabWaitsItsCooldownOnNovice()
    {
        BossDriver drive = Enter(6, GameDataManager.DIFFICULTY.Novice);
        Assert.True(drive.DepletePhase(30f) && drive.RunUntilPhase(2, 15f));
        int from = drive.Entered.Count;
        var stabs = new List<float>();
        drive.RunUntil(() =>
        {
            float dx = drive.Hero.transform.position.x - drive.Boss.transform.position.x;
            bool back = Mathf.Abs(dx) < 12.3f;
            Input.ReleaseAll();
            if (back || Mathf.Abs(dx) > 12.7f)
                Input.Hold((dx > 0f) == back ? KeyCode.RightArrow : KeyCode.LeftArrow);
            if (drive.Entered.Skip(from).Count(e => e == "Jump Stab") > stabs.Count)
                stabs.Add(Time.time);
            return false;
        }, 6f);
        Input.ReleaseAll();
        Assert.NotEmpty(stabs);
        for (int i = 1; i < stabs.Count; i++)
            Assert.True(stabs[i] - stabs[i - 1] >= 2.75f, "jump stabs " + (stabs[i] - stabs[i - 1]) + " s apart");
    }
}
