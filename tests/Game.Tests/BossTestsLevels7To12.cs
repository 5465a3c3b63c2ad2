using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using DIFFICULTY = GameDataManager.DIFFICULTY;

/// <summary>
/// Boss fights of levels 7–12 and the story bosses, from the level's start to the victory, the animators
/// playing the program's controllers and the hero's blows landing through its own swing (BossDriver).
/// </summary>
public class BossTestsLevels7To12 : World
{
    readonly ITestOutputHelper output;

    public BossTestsLevels7To12(ITestOutputHelper output)
    {
        this.output = output;
    }

    [Theory]
    [InlineData(DIFFICULTY.Novice)]
    public void Mushroom(DIFFICULTY difficulty)
    {
        var drive = FreeFight(7, difficulty);
        Play(drive, new[] { "MushroomPattern1", "MushroomPattern2", "MushroomPattern3" },
            new[] { "Punch", "Dive Land" },
            new[] { "Release Poison Pollen", "Dive Land" },
            new[] { "Turn to Ball", "Ball Attack Done" });
    }

    [Theory]
    [InlineData(DIFFICULTY.Novice)]
    [InlineData(DIFFICULTY.Heroic)]
    public void Samurai(DIFFICULTY difficulty)
    {
        var drive = FreeFight(8, difficulty);
        Play(drive, new[] { "SamuraiPattern1", "SamuraiPattern2", "SamuraiPattern3", "SamuraiPattern4" },
            new[] { "Forward Slash", "Slash 2", "Jump Back" },
            new[] { "Forward Slash", "Call Thunder", "Call Thunder", "Call Thunder", "Call Thunder", "Call Thunder" },
            new[] { "Lightning Dive", "Spin Slash", "Call Thunder" },
            new[] { "Jump Invisible", "Teleport Slash Diagonal", "Teleport Slash Forward", "Teleport Slash Down", "Lightning Dive" });
    }

    [Theory]
    [InlineData(DIFFICULTY.Novice)]
    public void Angel(DIFFICULTY difficulty)
    {
        var drive = FreeFight(9, difficulty);
        Play(drive, new[] { "AngelPattern1", "AngelPattern2", "AngelPattern3", "AngelPattern4" },
            new[] { "Slash Right", "Spear Thrust", "Thrust Land" },
            new[] { "Spear Rain", "Slash Right" },
            new[] { "Spear Spread", "Front Spears" },
            new[] { "Spear Thrust 2", "Summon Giant Spear" });
    }

    [Theory]
    [InlineData(DIFFICULTY.Novice)]
    public void Overlord(DIFFICULTY difficulty)
    {
        var drive = FreeFight(10, difficulty);
        Play(drive, new[] { "OverlordPattern1", "OverlordPattern2", "OverlordPattern3", "OverlordPattern4" },
            new[] { "Laser Spinning", "Wavy", "Bounce" },
            new[] { "Laser Forward", "Teleport" },
            new[] { "Summon Eyeball Rain", "Twin Eyeballs", "Giant Eyeball" },
            new[] { "Initial Eyeball Sea", "Giant Laser", "Flame Pillar" });
    }

    [Theory]
    [InlineData(DIFFICULTY.Novice)]
    public void DarkestEcho(DIFFICULTY difficulty)
    {
        // The Assassin's story: after Level_10, dialogue 168 sends CHANGEENEMY DarkestEcho and Level_11.
        EnemyBase boss = StoryFight(GameDataManager.CHARACTERS.Assassin, difficulty, 168, "Level_11");
        Assert.Equal(EnemyBase.BOSSENEMIES.DarkestEcho, boss.BossType);
        var drive = new BossDriver(boss);
        Play(drive, new[] { "DarkestEchoPattern1", "DarkestEchoPattern2", "DarkestEchoPattern3", "DarkestEchoPattern4", "DarkestEchoPattern5" },
            new[] { "RushAttack", "UpperCut", "FlyingKick" },
            new[] { "Multipunch", "YoyoProjectile" },
            new[] { "ShootLaser", "SpawnSpears" },
            new[] { "ProjectileBarrage", "IsDiveAttack", "ShockwaveAttack" },
            new[] { "ShadowHands", "IsDiveAttack" });
        // Its lines at the first three phase changes played to their end.
        Assert.True(Dialoguer.GetGlobalBoolean(187));
        Assert.True(Dialoguer.GetGlobalBoolean(190));
        Assert.True(Dialoguer.GetGlobalBoolean(192));
    }

    [Theory]
    [InlineData(DIFFICULTY.Novice)]
    public void Creator(DIFFICULTY difficulty)
    {
        // The Assassin's story: after Level_11, dialogue 189 sends CHANGEENEMY Creator and Level_12.
        EnemyBase boss = StoryFight(GameDataManager.CHARACTERS.Assassin, difficulty, 189, "Level_12");
        Assert.Equal(EnemyBase.BOSSENEMIES.Creator, boss.BossType);
        var drive = new BossDriver(boss);
        Play(drive, new[] { "CreatorPattern1", "CreatorPattern2", "CreatorPattern3", "CreatorPattern4", "CreatorPattern5" },
            new[] { "Headbutt", "StartWalkingHeadbutt", "EndWalkingHeadButt" },
            new[] { "Hadouken", "Magic2" },
            new[] { "Magic3", "Magic4", "Magic5" },
            new[] { "Casting", "Casting" },
            new[] { "Casting", "Casting" });
        // Its lines at the first and third phase changes played to their end.
        Assert.True(Dialoguer.GetGlobalBoolean(208));
        Assert.True(Dialoguer.GetGlobalBoolean(209));
    }

    [Theory]
    [InlineData(DIFFICULTY.Novice)]
    public void ArcherEnemy(DIFFICULTY difficulty)
    {
        // The Paladin's story: after Level_9, dialogue 55 sends CHANGEENEMY Archer and Level_9 again.
        EnemyBase boss = StoryFight(GameDataManager.CHARACTERS.Paladin, difficulty, 55, "Level_9");
        Assert.Equal(EnemyBase.BOSSENEMIES.Archer, boss.BossType);
        var drive = new BossDriver(boss) { FramesPerBlow = 60 };
        Play(drive, new[] { "ArcherEnemyPattern1" },
            new[] { "IsAttack1", "IsAttack3", "IsJump", "IsAirAttack" });
        // Its two lines at 65 % and 35 % health played to their end.
        Assert.True(Dialoguer.GetGlobalBoolean(37));
        Assert.True(Dialoguer.GetGlobalBoolean(38));
    }

    [Theory]
    [InlineData(DIFFICULTY.Novice)]
    public void PaladinEnemy(DIFFICULTY difficulty)
    {
        // The Archer's story: after Level_9, dialogue 99 sends CHANGEENEMY Paladin and Level_9 again.
        EnemyBase boss = StoryFight(GameDataManager.CHARACTERS.Archer, difficulty, 99, "Level_9");
        Assert.Equal(EnemyBase.BOSSENEMIES.Paladin, boss.BossType);
        var drive = new BossDriver(boss) { FramesPerBlow = 20 };
        Play(drive, new[] { "PaladinEnemyPattern1" },
            new[] { "IsAttack1", "IsAttack2", "IsAttack3" });
        // Its two lines at 65 % and 35 % health played to their end.
        Assert.True(Dialoguer.GetGlobalBoolean(89));
        Assert.True(Dialoguer.GetGlobalBoolean(90));
    }

    [Theory]
    [InlineData(DIFFICULTY.Novice)]
    public void MageEnemy(DIFFICULTY difficulty)
    {
        // The Archer's story: after Level_7, dialogue 95 sends CHANGEENEMY Mage and Level_7 again.
        EnemyBase boss = StoryFight(GameDataManager.CHARACTERS.Archer, difficulty, 95, "Level_7");
        Assert.Equal(EnemyBase.BOSSENEMIES.Mage, boss.BossType);
        var drive = new BossDriver(boss) { FramesPerBlow = 20 };
        Play(drive, new[] { "MageEnemyPattern1" },
            new[] { "StartCharging", "CastMagic2", "IsTeleport" });
    }

    [Theory]
    [InlineData(DIFFICULTY.Novice)]
    public void AssassinEnemy(DIFFICULTY difficulty)
    {
        // The Mage's story: after Level_7, dialogue 128 sends CHANGEENEMY Assassin and Level_7 again.
        EnemyBase boss = StoryFight(GameDataManager.CHARACTERS.Mage, difficulty, 128, "Level_7");
        Assert.Equal(EnemyBase.BOSSENEMIES.Assassin, boss.BossType);
        var drive = new BossDriver(boss) { FramesPerBlow = 20 };
        Play(drive, new[] { "AssassinEnemyPattern1" },
            new[] { "IsAttack1", "Chain2", "IsAttack2" });
    }

    [Theory]
    [InlineData(DIFFICULTY.Novice)]
    public void MerchantEnemy(DIFFICULTY difficulty)
    {
        // The Assassin's story: after Level_5, dialogue 157 sends CHANGEENEMY Merchant and Level_5 again.
        EnemyBase boss = StoryFight(GameDataManager.CHARACTERS.Assassin, difficulty, 157, "Level_5");
        Assert.Equal(EnemyBase.BOSSENEMIES.Merchant, boss.BossType);
        var drive = new BossDriver(boss) { FramesPerBlow = 20 };
        Play(drive, new[] { "MerchantEnemyPattern1" },
            new[] { "Stab", "ChargeAttack", "ChargingEnd", "StartStabbing" });
    }

    /// <summary>A pushed boss's slide dies out: after its Forward Slash the Samurai attacks a hero standing still again.</summary>
    [Fact]
    public void SamuraiAttacksAgainAfterItsSlash()
    {
        BattleSetup.Fight(8);
        var drive = new BossDriver(BattleSetup.Boss);
        Assert.True(drive.RunUntil(() => drive.Entered.Count(e => e == "Forward Slash") >= 2, 30f));
    }

    /// <summary>
    /// In its last phase the Angel lands on the floor from its first teleport and fights from there; sunk into the floor
    /// (its arena's clamp holds it no lower than y = -1), it is pushed back up onto it.
    /// </summary>
    [Fact]
    public void AngelStandsOnTheFloorInPhase4()
    {
        BattleSetup.Fight(9);
        var drive = new BossDriver(BattleSetup.Boss);
        for (int n = 2; n <= 4; n++)
            Assert.True(drive.DepletePhase(40f) && drive.RunUntilPhase(n, 20f), "phase " + n);
        Rigidbody2D body = drive.Boss.MyRigidbody2D;
        Assert.True(drive.RunUntil(() => body.gravityScale > 0f && drive.Boss.grounded && body.velocity.y == 0f, 10f));
        Assert.InRange(drive.Boss.transform.position.y, -0.01f, 0.01f);
        drive.Boss.transform.position = new Vector3(drive.Boss.transform.position.x, -1f, 0f);
        drive.Run(0.2f);
        Assert.InRange(drive.Boss.transform.position.y, -0.01f, 0.01f);
        int from = drive.Entered.Count;
        Assert.True(drive.RunUntil(() => drive.Entered.Skip(from).Any(e => e == "Spear Thrust 2" || e == "Summon Giant Spear"), 20f));
    }

    /// <summary>The Overlord's first-phase shots (its eye drops and downward curves) hurt a hero standing still.</summary>
    [Fact]
    public void OverlordPhase1ShotsHurtAHeroStandingStill()
    {
        BattleSetup.Fight(10);
        var drive = new BossDriver(BattleSetup.Boss);
        Assert.True(drive.RunUntil(() => drive.HeroHurt, 30f));
        Assert.Equal("OverlordPattern1", drive.Pattern);
    }

    /// <summary>
    /// The Overlord's second side wave flies in from the side as its first does: the pool hands its eyeballs out again
    /// where their prefab stands, not where they last hit the floor.
    /// </summary>
    [Fact]
    public void OverlordSideWavesComeInFromTheSideAgain()
    {
        BattleSetup.Fight(10);
        var drive = new BossDriver(BattleSetup.Boss);
        int waves = 0;
        float secondWave = 0f;
        drive.Boss.EvCustomEvents[3] += () => { if (++waves == 2) secondWave = Time.time; };
        var flying = new HashSet<EnemyProjectile>();
        var starts = new List<Vector3>();
        Assert.True(drive.RunUntil(() =>
        {
            var now = UnityEngine.Object.FindObjectsOfType<EnemyProjectile>().Where(s => s.name == "Eye Projectile Curve" || s.name == "Eye Projectile Curve Left").ToList();
            if (waves == 2)
                starts.AddRange(now.Where(s => !flying.Contains(s)).Select(s => s.transform.position));
            flying = new HashSet<EnemyProjectile>(now);
            return waves == 2 && Time.time > secondWave + 3f;
        }, 60f));
        Assert.Equal("OverlordPattern1", drive.Pattern);
        Assert.NotEmpty(starts);
        Assert.All(starts, start => Assert.True(Mathf.Abs(start.x) > 18f && start.y > 9f, start.ToString()));
    }

    /// <summary>
    /// On Heroic the Overlord rests 1.5 s only right after its wavy drop: later in its first phase, with the hero
    /// standing still, it attacks again within 1.3 s of an attack's end.
    /// </summary>
    [Fact]
    public void OverlordRestsShortAgainAfterItsWavyDropOnHeroic()
    {
        BattleSetup.Fight(10, difficulty: DIFFICULTY.Heroic);
        var drive = new BossDriver(BattleSetup.Boss);
        Assert.True(drive.RunUntil(() => drive.CurrentState == "Wavy", 30f));
        bool attacking = drive.Boss.Attack;
        float ended = float.MaxValue;
        Assert.True(drive.RunUntil(() =>
        {
            // A drop's second bounce follows its first at once, without a rest.
            bool quick = drive.Boss.Attack && !attacking && Time.time - ended > 0.1f && Time.time - ended < 1.3f;
            if (!drive.Boss.Attack && attacking)
                ended = Time.time;
            attacking = drive.Boss.Attack;
            return quick;
        }, 15f), "an attack starts within 1.3 s of the last one's end");
        Assert.Equal("OverlordPattern1", drive.Pattern);
    }

    /// <summary>
    /// The Merchant's charge against a hero standing near the left wall: it meets the side wall (SideWallMerchant)
    /// without an error, the wall's custom event 0 (beside the one its charge clip sends) starts its next charge, and
    /// it goes on attacking.
    /// </summary>
    [Fact]
    public void MerchantChargeTurnsAtTheWall()
    {
        EnemyBase boss = StoryFight(GameDataManager.CHARACTERS.Assassin, DIFFICULTY.Novice, 157, "Level_5");
        var drive = new BossDriver(boss);
        Assert.True(drive.RunUntil(() => NextLine() || drive.Pattern == "MerchantEnemyPattern1", 60f));
        Assert.True(drive.RunUntil(() => { Input.Hold(KeyCode.LeftArrow); return drive.Hero.transform.position.x < -16f; }, 10f));
        Input.ReleaseAll();
        int chargeEvents = 0;
        boss.EvCustomEvents[0] += () => chargeEvents++;
        Assert.True(drive.RunUntil(() => NextLine() || chargeEvents > drive.Entered.Count(e => e == "ChargeAttack"), 60f), "the wall starts a charge");
        int attacks = drive.AttacksStarted;
        drive.RunUntil(() => NextLine(), 15f);
        Assert.True(drive.AttacksStarted > attacks + 2, "it goes on attacking");
        Assert.Empty(Engine.Errors);
    }

    /// <summary>The Mushroom's dive collider, which its code switches on for the dive, hurts a hero in its way.</summary>
    [Fact]
    public void MushroomDiveColliderMeetsTheHero()
    {
        BattleSetup.Fight(7);
        var drive = new BossDriver(BattleSetup.Boss);
        Collider2D dive = drive.Boss.otherColliders[0];
        Assert.True(drive.RunUntil(() => dive.enabled, 30f));
        Assert.DoesNotContain(drive.Boss.attackColliders, hitbox => hitbox.activeInHierarchy);
        drive.Hero.transform.position = dive.bounds.center - new Vector3(0f, 1f, 0f);
        Assert.True(drive.RunUntil(() => drive.HeroHurt, 0.1f));
    }

    /// <summary>In its second phase the Mushroom dives through the middle platform onto a hero standing still under it.</summary>
    [Fact]
    public void MushroomPhase2HurtsAHeroStandingStill()
    {
        BattleSetup.Fight(7);
        var drive = new BossDriver(BattleSetup.Boss);
        Assert.True(drive.DepletePhase(40f) && drive.RunUntilPhase(2, 20f));
        drive.Hero.transform.position = Vector3.zero;
        int from = drive.Entered.Count;
        Assert.True(drive.RunUntil(() => drive.Entered.Skip(from).Contains("Jump"), 60f));
        // It jumps from beside the platform.
        drive.Boss.transform.position = new Vector3(5f, 0f, 0f);
        int hits = drive.HeroHits;
        Assert.True(drive.RunUntil(() => drive.HeroHits > hits, 15f));
    }

    /// <summary>The Angel's spears from the portals on the floor and in the sky fly out along their length, to the hero's height.</summary>
    [Fact]
    public void AngelSpearsFromThePortalsReachTheHerosHeight()
    {
        var drive = AngelPhase2();
        float floor = drive.Hero.transform.position.y;
        Assert.True(drive.RunUntil(() => UnityEngine.Object.FindObjectsOfType<EnemyProjectile>().Any(spear => spear.name == "Holy Spear"
            && Mathf.Abs(spear.transform.up.x) < 0.01f
            && spear.transform.position.y >= floor && spear.transform.position.y <= floor + 2f), 60f));
    }

    /// <summary>The Angel slashes from up to 5 units away in any direction: from above, its slash lands on the hero below.</summary>
    [Fact]
    public void AngelSlashFromAboveLands()
    {
        var drive = AngelPhase2();
        int hits = drive.HeroHits;
        Assert.True(drive.RunUntil(() => drive.HeroHitLog.Skip(hits).Any(hit => hit.Contains("Slash Right")), 60f));
        Assert.True(drive.Boss.transform.position.y > drive.Hero.transform.position.y + 2f);
    }

    static BossDriver AngelPhase2()
    {
        BattleSetup.Fight(9);
        var drive = new BossDriver(BattleSetup.Boss);
        Assert.True(drive.DepletePhase(40f) && drive.RunUntilPhase(2, 20f));
        return drive;
    }

    /// <summary>Fought from far off, with the hero standing still, the Merchant goes on landing blows after its first minute.</summary>
    [Fact]
    public void MerchantHurtsAnIdleHeroAfterAMinute()
    {
        var drive = MerchantFight();
        drive.Run(60f);
        int hits = drive.HeroHits;
        Assert.True(drive.RunUntil(() => drive.HeroHits > hits, 20f));
    }

    /// <summary>
    /// The Merchant's bouncing stab starts at y 9: its jump reaches that after an earlier stab left its gravity at 5, and
    /// under the middle platform, which its body passes.
    /// </summary>
    [Fact]
    public void MerchantBouncingStabStabsAgainFromUnderThePlatform()
    {
        var drive = MerchantFight();
        Assert.True(drive.RunUntil(() => drive.Entered.Contains("StartStabbing") && drive.CurrentState == "Idle", 120f));
        int from = drive.Entered.Count;
        Assert.True(drive.RunUntil(() => drive.Entered.Skip(from).Contains("Jump"), 120f));
        Assert.Equal(5f, drive.Boss.MyRigidbody2D.gravityScale);
        // It takes off from under the platform.
        drive.Boss.transform.position = Vector3.zero;
        Assert.True(drive.RunUntil(() => drive.Entered.Skip(from).Contains("StartStabbing"), 5f));
    }

    /// <summary>
    /// A charge ends with the Merchant near the hero standing still in the middle; its next charge, the hero 12 units
    /// ahead, runs on without turning until it has come near the hero.
    /// </summary>
    [Fact]
    public void MerchantNextChargeTurnsOnlyPastTheHero()
    {
        var drive = MerchantFight();
        Transform boss = drive.Boss.transform, hero = drive.Hero.transform;
        hero.position = new Vector3(0f, hero.position.y, 0f);
        Assert.True(drive.RunUntil(() => drive.Entered.Count(e => e == "Charging") == 2, 120f));
        bool right = drive.Boss.IsFacingRight();
        hero.position = new Vector3(boss.position.x + (right ? 12f : -12f), hero.position.y, 0f);
        Assert.False(drive.RunUntil(() => drive.Boss.IsFacingRight() != right, 1.2f), "it turns before reaching the hero");
    }

    /// <summary>The Merchant's fight (the Assassin's story, Level_5) once it has begun, the player's assists chosen.</summary>
    static BossDriver MerchantFight()
    {
        var drive = new BossDriver(StoryFight(GameDataManager.CHARACTERS.Assassin, DIFFICULTY.Novice, 157, "Level_5"));
        Assert.True(drive.RunUntil(() => NextLine() || drive.Pattern == "MerchantEnemyPattern1", 60f));
        drive.UseAssists();
        return drive;
    }

    /// <summary>
    /// Resting after a spell, the Mage backs away from a hero standing still 10 units off, and stops once 12 away.
    /// </summary>
    [Fact]
    public void MageBacksAwayFromANearHeroWhileResting()
    {
        var drive = new BossDriver(StoryFight(GameDataManager.CHARACTERS.Archer, DIFFICULTY.Novice, 95, "Level_7"));
        Assert.True(drive.RunUntil(() => NextLine() || drive.Boss.Attack, 60f));
        Assert.True(drive.RunUntil(() => !drive.Boss.Attack, 10f));
        Transform boss = drive.Boss.transform, hero = drive.Hero.transform;
        hero.position = new Vector3(boss.position.x - 10f, hero.position.y, 0f);
        Animator anim = drive.Boss.MyAnim;
        Assert.True(drive.RunUntil(() => anim.GetBool("IsWalkingBack"), 0.5f), "it backs away");
        Assert.True(drive.RunUntil(() => !anim.GetBool("IsWalkingBack"), 1f), "it stops");
        Assert.InRange(Vector2.Distance(boss.position, hero.position), 12f, 12.5f);
    }

    /// <summary>
    /// Level_n in free mode with the Paladin, as the level select loads it; returns the boss's driver while the
    /// boss waits for the battle.
    /// </summary>
    static BossDriver FreeFight(int level, DIFFICULTY difficulty)
    {
        BattleSetup.Enter(level, GameDataManager.CHARACTERS.Paladin, GameDataManager.GAMEMODES.FREE, difficulty);
        return new BossDriver(BattleSetup.Boss);
    }

    /// <summary>
    /// A story step as the victory screen plays it: the post-battle dialogue (its lines go on with Return), whose
    /// CHANGEENEMY and CHANGESCENE load the level with that boss and the hero. Returns the level's boss, waiting
    /// for the battle (the level's opening dialogue starts it).
    /// </summary>
    static EnemyBase StoryFight(GameDataManager.CHARACTERS hero, DIFFICULTY difficulty, int dialogue, string level)
    {
        // From the main menu (which reads the save files), as a story game starts.
        GameHost.Boot();
        Assert.True(RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainMenu", 15f));
        Engine.Step();
        GameDataManager data = GameDataManager.instance;
        data.currentGameMode = GameDataManager.GAMEMODES.STORY;
        data.SetCurrentCharacter((int)hero);
        data.currentDifficulty = difficulty;
        Dialoguer.SetGlobalFloat(0, (int)hero);
        DialogueManager.instance.StartDialogue(dialogue);
        Assert.True(RunUntil(() => NextLine() || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == level, 20f), "the dialogue loads " + level);
        Assert.True(RunUntil(() => NextLine() || (BattleSetup.Boss && BattleSetup.Hero), 10f), "the level and the hero are built");
        return BattleSetup.Boss;
    }

    static int lastPress;

    /// <summary>Presses Return once the line on screen has been shown (as the player goes on); never true.</summary>
    static bool NextLine()
    {
        DialogueManager dialogue = DialogueManager.instance;
        if (dialogue && dialogue.isDialogueActive && dialogue.textHasBeenDisplayed && (Time.frameCount - lastPress > 10 || Time.frameCount < lastPress))
        {
            lastPress = Time.frameCount;
            Input.Press(KeyCode.Return);
        }
        return false;
    }

    /// <summary>
    /// The fight from the intro's release to the victory. In each phase n the pattern must start the attacks listed in
    /// moves[n - 1] (a name listed twice must start twice), then the hero's blows take the phase's HP to 0 and the
    /// next pattern takes over; after the last phase the boss dies and the battle ends as a victory. Along the way
    /// the boss must have hurt the hero, and no game callback may have thrown.
    /// </summary>
    void Play(BossDriver drive, string[] patterns, params string[][] moves)
    {
        int heroHits = 0;
        float heroHP = drive.Hero.currentHealth;
        int logged = 0;
        Func<bool> watch = () =>
        {
            NextLine();
            if (drive.Hero.currentHealth < heroHP)
                heroHits++;
            heroHP = drive.Hero.currentHealth;
            if (drive.Entered.Count != logged)
            {
                logged = drive.Entered.Count;
                output.WriteLine($"{Time.time:F2} {drive.Pattern} {drive.Entered[logged - 1]} boss={drive.Boss.transform.position} hero={drive.Hero.transform.position} heroHP={drive.Hero.currentHealth} attack={drive.Boss.Attack}");
            }
            return false;
        };

        // It waits until the battle starts (in story, when the level's opening dialogue says so) and the intro
        // releases it.
        string waiting = drive.Pattern;
        Assert.EndsWith("WaitingState", waiting);
        Assert.True(drive.RunUntil(() => watch() || (!drive.Boss.isOnHold && !drive.Hero.isOnHold), 60f), "the intro releases the boss");
        for (int n = 1; n <= moves.Length; n++)
        {
            Assert.True(drive.RunUntil(() => watch() || (drive.PhaseNumber == n && !drive.Boss.isOnHold && !drive.Hero.isChangingPhase), 30f), $"phase {n} starts");
            int from = drive.Entered.Count;
            string[] wanted = moves[n - 1];
            Func<bool> done = () => wanted.GroupBy(m => m).All(g => drive.Entered.Skip(from).Count(e => e == g.Key) >= g.Count());
            bool acted = drive.RunUntil(() => watch() || done(), 40f);
            Assert.True(acted, $"phase {n} ({drive.Pattern}) starts {string.Join(", ", wanted)}; it started {string.Join(", ", drive.Entered.Skip(from))}");
            // The hero's blows, with the lines of a mid-battle dialogue going on meanwhile.
            Assert.True(drive.DepletePhase(40f, () => watch()), $"phase {n} HP to 0");
        }

        Assert.True(drive.RunUntil(() => watch() || VictoryScreenManager.instance.victoryScreenOpen, 10f), "victory screen");
        Assert.True(drive.Boss.isDead);
        Assert.True(BattleSetup.Manager.hasConcluded);
        Assert.False(drive.Hero.isDead);
        Assert.Equal(new[] { waiting }.Concat(patterns), drive.PatternsSeen);
        Assert.True(heroHits > 0, "the boss hurt the hero");
        Assert.True(drive.BlowsLanded > 0);
        Assert.Empty(Engine.Errors);
    }
}
