using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Beh = BossDriver.Beh;
using DIFFICULTY = GameDataManager.DIFFICULTY;
using static BossDriver;

/// <summary>
/// Boss fights of levels 7–12 and the story bosses (jobs.md 13). Each test plays the boss's animator (BossDriver)
/// from its level's start to the victory.
/// </summary>
public class BossTestsB : World
{
    readonly ITestOutputHelper output;

    public BossTestsB(ITestOutputHelper output)
    {
        this.output = output;
    }

    static BossDriver.Ev[] Join(params BossDriver.Ev[][] parts)
    {
        return parts.SelectMany(part => part).ToArray();
    }

    [Theory]
    [InlineData(DIFFICULTY.Novice)]
    public void Mushroom(DIFFICULTY difficulty)
    {
        var drive = FreeFight(7, difficulty);
        drive.OnTrigger("Punch", 0.8f, Beh.Attack,
            At(0.3f, b => b.EnableAttackColliderObject(0)), At(0.35f, b => b.CustomEventTrigger(0)),
            At(0.6f, b => b.DisableAttackColliderObject(0)));
        drive.OnTrigger("Release Poison Spore", 0.8f, Beh.Attack,
            At(0.4f, b => b.CustomEventTrigger(1)), At(0.5f, b => b.CustomEventTrigger(2)), At(0.6f, b => b.CustomEventTrigger(3)));
        drive.OnTrigger("Release Poison Pollen", 1f, Beh.Attack,
            At(0.5f, b => b.CustomEventTrigger(2)), At(0.7f, b => b.CustomEventTrigger(3)));
        drive.OnTrigger("Jump", 0.2f, Beh.JumpStart, At(0.05f, b => b.Jump())).Then("In Air");
        drive.Define("In Air", 0.1f, Beh.None).Until(b => b.grounded).Then("Land");
        drive.Define("Land", 0.2f, Beh.JumpEnd);
        drive.OnTrigger("Dive Downwards", 0.4f, Beh.Attack).FromAny();
        drive.OnTrigger("Angle Dive", 0.4f, Beh.Attack).FromAny();
        drive.OnBool("Diving Attack", 0.05f, Beh.None).Until(b => !b.MyAnim.GetBool("Diving Attack")).Then("Dive Land");
        drive.Define("Dive Land", 0.6f, Beh.Attack, At(0f, b => b.CustomEventTrigger(0)), At(0.1f, b => b.CustomEventTrigger(7)));
        drive.OnTrigger("Turn to Ball", 0.5f, Beh.Attack).Then("Ball");
        drive.Define("Ball", 0.1f, Beh.None, At(0f, b => b.EnableAttackColliderObject(1))).Until(b => false);
        drive.OnTrigger("Ball Attack Done", 0.5f, Beh.Attack, At(0f, b => b.DisableAttackColliderObject(1))).FromAny();
        drive.OnTrigger("Flinch", 0.5f, Beh.Flinch).FromAny();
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
        Action<EnemyBase> slashOn = b => b.EnableAttackColliderObject(0);
        Action<EnemyBase> slashOff = b => b.DisableAttackColliderObject(0);
        drive.OnTrigger("Forward Slash", 0.5f, Beh.Attack, At(0.1f, b => b.PushForward(1000f)), At(0.2f, slashOn), At(0.4f, slashOff)).Then("Slash 2");
        drive.Define("Slash 2", 0.5f, Beh.Attack, At(0.2f, slashOn), At(0.4f, slashOff));
        drive.When("Spin Slash", b => b.MyAnim.GetBool("Spin Slash Enabled") && drive.Entered.Last() == "Slash 2", 0.6f, Beh.Attack, At(0.2f, slashOn), At(0.5f, slashOff));
        drive.OnTrigger("Jump Back", 0.5f, Beh.Attack, At(0.05f, b => b.PushForward(-1500f)));
        drive.OnTrigger("Call Thunder", 1.2f, Beh.Attack, At(0.2f, b => b.CustomEventTrigger(4)), At(0.5f, b => b.CustomEventTrigger(0)));
        drive.OnTrigger("Lightning Dive", 0.8f, Beh.Attack,
            At(0.2f, b => b.CustomEventTrigger(2)), At(0.3f, b => b.SetGravity(3)), At(0.3f, b => b.PushDown(3000f)),
            At(0.5f, slashOn), At(0.7f, slashOff));
        drive.OnTrigger("Jump Invisible", 0.4f, Beh.Attack);
        drive.OnTrigger("Teleport Slash Diagonal", 0.4f, Beh.Attack, At(0.1f, slashOn), At(0.3f, slashOff));
        drive.OnTrigger("Teleport Slash Forward", 0.4f, Beh.Attack, At(0.1f, slashOn), At(0.3f, slashOff));
        drive.OnTrigger("Teleport Slash Down", 0.5f, Beh.Attack, At(0.1f, b => b.SetGravity(3)), At(0.1f, b => b.PushDown(3000f)),
            At(0.2f, slashOn), At(0.4f, slashOff));
        drive.OnTrigger("Flinch", 0.5f, Beh.Flinch).FromAny();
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
        // The Angel's attacks play on its two body animators (otherAnimators 0 and 1), which take turns being shown.
        AnimatorPart body = AnimatorPart.On(drive.Boss.otherAnimators[0], drive);
        body.OnTrigger("Slash Right", 0.8f, Beh.Attack, Hitbox(0.3f, 0.5f));
        body.OnTrigger("Spear Rain", 1f, Beh.Attack, At(0.5f, b => b.CustomEventTrigger(0)));
        body.OnTrigger("Spear Spread", 1f, Beh.Attack, At(0.5f, b => b.CustomEventTrigger(1)));
        body.OnTrigger("Front Spears", 1f, Beh.Attack, At(0.5f, b => b.CustomEventTrigger(2)));
        body.OnTrigger("Downward Thrust", 0.4f, Beh.Attack).Then("Thrust Fall");
        body.Define("Thrust Fall", 0.1f, Beh.Attack, At(0f, b => b.PushDown(40f)), At(0f, b => b.EnableAttackColliderObject(0))).Until(b => b.grounded).Then("Thrust Land");
        body.Define("Thrust Land", 0.5f, Beh.Attack, At(0.3f, b => b.DisableAttackColliderObject(0)));
        body.OnTrigger("Flinch", 0.5f, Beh.None).FromAny();
        AnimatorPart spear = AnimatorPart.On(drive.Boss.otherAnimators[1], drive);
        spear.OnTrigger("Spear Thrust", 0.1f, Beh.Attack, At(0f, b => b.EnableAttackColliderObject(1))).Until(b => false);
        spear.OnTrigger("Spear Thrust 2", 0.8f, Beh.Attack, Hitbox(0.3f, 0.5f, 1));
        spear.OnTrigger("Summon Giant Spear", 1f, Beh.Attack, At(0.5f, b => b.CustomEventTrigger(3)));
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
        Func<int, BossDriver.Ev[]> custom = i => new[] { At(0.4f, b => b.CustomEventTrigger(i)) };
        // Patterns 1 and 2 play on its first body animator, 3 and 4 on its second (otherAnimators 0 and 1).
        AnimatorPart eye = AnimatorPart.On(drive.Boss.otherAnimators[0], drive);
        eye.OnTrigger("Eyeballs Forward", 1.5f, Beh.Attack, At(0.2f, b => b.CustomEventTrigger(0)), At(0.8f, b => b.CustomEventTrigger(1)), At(1.2f, b => b.CustomEventTrigger(2)));
        eye.OnTrigger("Laser Steady", 1f, Beh.Attack);
        eye.OnTrigger("Laser Forward", 2f, Beh.Attack, At(0.2f, b => b.CustomEventTrigger(6)), At(1.8f, b => b.CustomEventTrigger(7)));
        eye.OnTrigger("Teleport", 1f, Beh.Attack, custom(8));
        eye.OnTrigger("Laser Spinning", 1.5f, Beh.Attack, custom(3));
        eye.OnTrigger("Wavy", 1.5f, Beh.Attack, custom(5));
        eye.OnTrigger("Bounce", 0.8f, Beh.Attack, custom(4));
        eye.OnTrigger("Flinch", 0.5f, Beh.None).FromAny();
        AnimatorPart giant = AnimatorPart.On(drive.Boss.otherAnimators[1], drive);
        giant.OnTrigger("Twin Eyeballs", 2f, Beh.Attack, At(0.3f, b => b.CustomEventTrigger(13)), At(1.8f, b => b.CustomEventTrigger(14)));
        giant.OnTrigger("Summon Eyeball Rain", 3f, Beh.Attack, At(0.3f, b => b.CustomEventTrigger(9)), At(2.8f, b => b.CustomEventTrigger(10)));
        giant.OnTrigger("Giant Eyeball", 1.2f, Beh.Attack, At(0.3f, b => b.CustomEventTrigger(11)), At(0.9f, b => b.CustomEventTrigger(12)));
        giant.OnTrigger("Flame Pillar", 1f, Beh.Attack, custom(8));
        giant.OnTrigger("Initial Eyeball Sea", 1f, Beh.Attack);
        giant.OnTrigger("Giant Laser", 0.1f, Beh.Attack).Until(b => false);
        giant.OnTrigger("Flinch", 0.5f, Beh.None).FromAny();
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
        Action<EnemyBase> hitOn = b => b.EnableAttackColliderObject(0);
        Action<EnemyBase> hitOff = b => b.DisableAttackColliderObject(0);
        Func<int, BossDriver.Ev> custom = i => At(0.4f, b => b.CustomEventTrigger(i));
        drive.OnTrigger("RushAttack", 0.8f, Beh.Attack, At(0.1f, b => b.PushForward(60f)), At(0.2f, hitOn), At(0.6f, hitOff));
        drive.OnTrigger("UpperCut", 0.5f, Beh.Attack, At(0.1f, hitOn), At(0.15f, b => b.JumpVertical()), At(0.4f, hitOff)).Then("Rising");
        drive.Define("Rising", 0.1f, Beh.None).Until(b => b.grounded).Then("Landing");
        drive.OnTrigger("FlyingKick", 0.5f, Beh.Attack, At(0.1f, b => b.CustomEventTrigger(1)), At(0.3f, b => b.CustomEventTrigger(0)), At(0.3f, hitOn)).FromAny().Then("Kick Fall");
        drive.Define("Kick Fall", 0.1f, Beh.None).Until(b => b.grounded).Then("Landing");
        drive.Define("Landing", 0.3f, Beh.JumpEnd, At(0f, b => b.SetGravity(4)));
        drive.OnTrigger("SpinAttack", 1f, Beh.Attack, At(0.2f, hitOn), At(0.2f, b => b.PushForward(60f)), At(0.8f, hitOff));
        drive.OnTrigger("Backstep", 0.5f, Beh.Attack, At(0.1f, b => b.PushForward(-40f)));
        drive.OnTrigger("Multipunch", 1f, Beh.Attack, custom(2), At(0.4f, hitOn), At(0.9f, hitOff));
        drive.OnTrigger("Teleport", 0.6f, Beh.Attack, custom(3));
        drive.OnTrigger("YoyoProjectile", 0.8f, Beh.Attack, custom(4));
        drive.OnTrigger("ShootLaser", 1f, Beh.Attack, custom(5));
        drive.OnTrigger("SpawnSpears", 1f, Beh.Attack, custom(6));
        drive.OnTrigger("ShadowHands", 1f, Beh.Attack, At(0.4f, b => b.SpawnProj(0)));
        drive.OnTrigger("ProjectileBarrage", 1.5f, Beh.Attack, At(0.3f, b => b.SpawnProj(0)), At(0.7f, b => b.SpawnProj(0)), At(1.1f, b => b.SpawnProj(0)));
        drive.OnTrigger("IsDiveAttack", 0.4f, Beh.Attack, At(0.3f, b => b.CustomEventTrigger(7)), At(0.3f, hitOn)).Then("Diving");
        drive.Define("Diving", 0.1f, Beh.None).Until(b => b.grounded).Then("Landing");
        drive.OnTrigger("ShockwaveAttack", 1f, Beh.Attack, At(0.2f, b => b.PushDown(60f)), At(0.5f, b => b.SpawnProj(0)));
        drive.OnTrigger("IsFlinch", 0.5f, Beh.Flinch).FromAny();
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
        Func<int, float, BossDriver.Ev> custom = (i, t) => At(t, b => b.CustomEventTrigger(i));
        // Patterns 1 to 3 play on its body animator (otherAnimators 0), 4 and 5 on its casting one (1).
        AnimatorPart body = AnimatorPart.On(drive.Boss.otherAnimators[0], drive);
        Func<int, BossDriver.Ev[]> melee = i => new[] { At(0.3f, b => b.EnableAttackColliderObject(i)), At(0.6f, b => b.DisableAttackColliderObject(i)) };
        body.OnTrigger("Chop", 0.8f, Beh.Attack, melee(0));
        body.OnTrigger("Kick", 0.8f, Beh.Attack, melee(1));
        body.OnTrigger("Headbutt", 0.8f, Beh.Attack, melee(2));
        body.OnTrigger("Smack", 0.8f, Beh.Attack, melee(3));
        body.OnTrigger("Dive", 1f, Beh.Attack, Join(new[] { At(0.2f, b => b.PushTowardEnemyPosition(20f)) }, Hitbox(0.3f, 0.8f, 1), new[] { At(0.8f, b => b.ZeroVelocity()) }));
        body.OnTrigger("StartWalkingHeadbutt", 0.5f, Beh.Attack, custom(2, 0.4f), At(0.4f, b => b.EnableAttackColliderObject(4))).Then("Headbutt Walk");
        body.Define("Headbutt Walk", 0.1f, Beh.Attack).Until(b => false);
        body.OnTrigger("EndWalkingHeadButt", 0.5f, Beh.Attack).FromAny();
        body.OnTrigger("Magic1", 1.2f, Beh.Attack, custom(1, 0.2f), custom(0, 0.6f));
        body.OnTrigger("Magic2", 1.2f, Beh.Attack, custom(1, 0.2f), custom(4, 0.6f));
        body.OnTrigger("Magic3", 1.2f, Beh.Attack, custom(1, 0.2f), custom(5, 0.6f));
        body.OnTrigger("Magic4", 1.2f, Beh.Attack, custom(1, 0.2f), custom(7, 0.6f));
        body.OnTrigger("Magic5", 1.2f, Beh.Attack, custom(1, 0.2f), custom(6, 0.6f));
        body.OnTrigger("Hadouken", 1.2f, Beh.Attack, custom(1, 0.2f), custom(3, 0.6f));
        body.OnTrigger("Flinch", 0.5f, Beh.None).FromAny();
        AnimatorPart caster = AnimatorPart.On(drive.Boss.otherAnimators[1], drive);
        // Its casts (StartCastN, held while IsCastingN, then EndCastN): the pattern picks one of them at random.
        caster.Define("Casting", 0.1f, Beh.None).Until(b => !Enumerable.Range(1, 5).Any(n => b.otherAnimators[1].GetBool("IsCasting" + n)));
        foreach (int n in new[] { 1, 2, 3, 4, 5 })
        {
            caster.OnTrigger("StartCast" + n, 1f, Beh.Attack, custom(1, 0.3f), custom(0, 0.6f)).Then("Casting");
            caster.OnTrigger("EndCast" + n, 0.5f, Beh.Attack).FromAny();
        }
        caster.OnTrigger("Flinch", 0.5f, Beh.None).FromAny();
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
        var drive = new BossDriver(boss) { FramesPerBlow = 20 };
        drive.OnTrigger("IsAttack1", 0.6f, Beh.Attack, At(0.3f, b => b.CustomEventTrigger(0)));
        drive.OnTrigger("IsAttack2", 0.8f, Beh.Attack, At(0.4f, b => b.CustomEventTrigger(1)));
        drive.OnTrigger("IsAttack3", 1.2f, Beh.Attack, At(0.8f, b => b.CustomEventTrigger(4)));
        drive.OnTrigger("IsJump", 0.3f, Beh.None);
        drive.OnTrigger("IsDoubleJump", 0.3f, Beh.None).FromAny();
        drive.OnTrigger("IsAirAttack", 0.5f, Beh.Attack, At(0.2f, b => b.CustomEventTrigger(2))).FromAny();
        drive.OnTrigger("IsAttack2Air", 0.6f, Beh.Attack, At(0.3f, b => b.CustomEventTrigger(3))).FromAny();
        drive.OnTrigger("IsRoll", 0.5f, Beh.Attack);
        drive.OnTrigger("JumpBack", 0.5f, Beh.Attack);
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
        drive.OnTrigger("IsAttack1", 0.8f, Beh.Attack, Hitbox(0.2f, 0.6f));
        drive.OnTrigger("IsAttack2", 0.8f, Beh.Attack, Hitbox(0.3f, 0.6f));
        drive.OnTrigger("IsCrouchAttack2", 0.9f, Beh.Attack, Join(new[] { At(0.2f, b => b.JumpVertical()) }, Hitbox(0.3f, 0.7f)));
        drive.OnTrigger("IsAttack2Air", 0.6f, Beh.Attack, Hitbox(0.1f, 0.5f)).FromAny();
        drive.OnTrigger("IsAttack3", 1f, Beh.Attack, At(0.5f, b => b.CustomEventTrigger(0)));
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
        drive.OnTrigger("StartCharging", 0.3f, Beh.None);
        drive.OnTrigger("MinorMagic", 0.8f, Beh.Attack, At(0.4f, b => b.CustomEventTrigger(0)));
        drive.OnTrigger("CastMagic", 1f, Beh.Attack, At(0.5f, b => b.CustomEventTrigger(1)));
        drive.OnTrigger("CastMagic2", 1.2f, Beh.Attack, At(0.6f, b => b.CustomEventTrigger(2)));
        drive.OnTrigger("IsTeleport", 0.6f, Beh.Attack, At(0.3f, b => b.CustomEventTrigger(4)));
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
        drive.OnTrigger("IsAttack1", 0.5f, Beh.Attack, Hitbox(0.1f, 0.4f));
        drive.OnTrigger("Chain2", 0.5f, Beh.Attack, Hitbox(0.1f, 0.4f));
        drive.OnTrigger("IsAttack2", 0.8f, Beh.Attack, Join(new[] { At(0.1f, b => b.PushForward(25f)), At(0.5f, b => b.ZeroVelocity()) }, Hitbox(0.2f, 0.6f)));
        drive.OnTrigger("Backstep", 0.5f, Beh.Attack, At(0.1f, b => b.PushForward(-20f)), At(0.4f, b => b.ZeroVelocity()));
        drive.OnTrigger("Spin", 1f, Beh.Attack, Join(new[] { At(0.1f, b => b.PushForward(25f)), At(0.6f, b => b.ZeroVelocity()) }, Hitbox(0.2f, 0.9f)));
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
        drive.OnTrigger("Stab", 0.8f, Beh.Attack, Hitbox(0.3f, 0.6f));
        drive.OnTrigger("Slam", 1f, Beh.Attack, Hitbox(0.5f, 0.8f));
        drive.OnTrigger("TripleSlam", 1.5f, Beh.Attack, Hitbox(0.3f, 1.3f));
        drive.OnTrigger("Stomp", 1f, Beh.Attack, Hitbox(0.5f, 0.8f));
        drive.OnTrigger("ChargeAttack", 0.5f, Beh.Attack, At(0.4f, b => b.CustomEventTrigger(0)), At(0.4f, b => b.EnableAttackColliderObject(1))).Then("Charging");
        drive.Define("Charging", 0.1f, Beh.Attack).Until(b => false);
        drive.OnTrigger("ChargingEnd", 0.6f, Beh.Attack, At(0f, b => b.DisableAttackColliderObject(1))).FromAny();
        drive.OnTrigger("Jump", 0.3f, Beh.None, At(0.1f, b => b.JumpVertical()));
        drive.OnTrigger("StartStabbing", 0.5f, Beh.Attack, At(0.3f, b => b.CustomEventTrigger(1))).FromAny();
        Play(drive, new[] { "MerchantEnemyPattern1" },
            new[] { "Stab", "ChargeAttack", "ChargingEnd", "StartStabbing" });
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
    /// The hero's blows every few frames until the phase's HP is 0 (BossDriver.DepletePhase, with the lines of a
    /// mid-battle dialogue going on meanwhile).
    /// </summary>
    static bool Deplete(BossDriver drive, Func<bool> watch)
    {
        int frame = 0;
        float health = drive.Boss.currentHealth;
        return drive.RunUntil(() =>
        {
            watch();
            if (drive.Boss.currentHealth < health)
                drive.BlowsLanded++;
            health = drive.Boss.currentHealth;
            if (drive.Boss.isDead || drive.Boss.currentHealth <= 0f)
                return true;
            if (frame++ % drive.FramesPerBlow == 0)
                drive.HitBoss();
            return false;
        }, 40f);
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
            Assert.True(Deplete(drive, watch), $"phase {n} HP to 0");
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

/// <summary>
/// The animator's part for one of a boss's child animators (EnemyBase.otherAnimators), which BossDriver (the boss's
/// own Animator) does not play: the same kind of states (BossDriver.AnimState), entered on a trigger, a bool or a
/// condition, with their behaviours and animation events, played each frame after the scene's updates while the
/// animator's object is active. Entered states and started attacks are added to the boss's driver.
/// </summary>
public class AnimatorPart : MonoBehaviour
{
    Animator anim;
    BossDriver drive;
    readonly Dictionary<string, BossDriver.AnimState> states = new Dictionary<string, BossDriver.AnimState>();
    readonly List<BossDriver.AnimState> order = new List<BossDriver.AnimState>();
    BossDriver.AnimState current;
    float clock;
    int nextEvent;

    public static AnimatorPart On(Animator animator, BossDriver drive)
    {
        var part = animator.gameObject.AddComponent<AnimatorPart>();
        part.anim = animator;
        part.drive = drive;
        return part;
    }

    public string CurrentState { get { return current == null ? "Idle" : current.name; } }

    public BossDriver.AnimState OnTrigger(string trigger, float length, BossDriver.Beh beh, params BossDriver.Ev[] events)
    {
        BossDriver.AnimState s = Define(trigger, length, beh, events);
        s.trigger = trigger;
        return s;
    }

    public BossDriver.AnimState OnBool(string boolName, float length, BossDriver.Beh beh, params BossDriver.Ev[] events)
    {
        BossDriver.AnimState s = Define(boolName, length, beh, events);
        s.boolName = boolName;
        return s;
    }

    public BossDriver.AnimState When(string name, Func<EnemyBase, bool> condition, float length, BossDriver.Beh beh, params BossDriver.Ev[] events)
    {
        BossDriver.AnimState s = Define(name, length, beh, events);
        s.enterWhen = condition;
        return s;
    }

    public BossDriver.AnimState Define(string name, float length, BossDriver.Beh beh, params BossDriver.Ev[] events)
    {
        var s = new BossDriver.AnimState { name = name, length = length };
        if ((beh & BossDriver.Beh.Attack) != 0) s.behaviours.Add(ScriptableObject.CreateInstance<EnemyAttackBehaviour>());
        if ((beh & BossDriver.Beh.Flinch) != 0) s.behaviours.Add(ScriptableObject.CreateInstance<EnemyFlinchBehaviour>());
        if ((beh & BossDriver.Beh.StopMovement) != 0) s.behaviours.Add(ScriptableObject.CreateInstance<EnemyStopMovementBehaviour>());
        s.events.AddRange(events);
        s.events.Sort((a, b) => a.time.CompareTo(b.time));
        states[name] = s;
        order.Add(s);
        return s;
    }

    void LateUpdate()
    {
        foreach (BossDriver.AnimState s in order)
        {
            if (s.fromAny && s != current && Wants(s))
            {
                Enter(s);
                break;
            }
        }
        if (current != null)
        {
            clock += Time.deltaTime * anim.speed;
            FireEvents();
            if (current != null && clock >= current.length && (current.until == null || current.until(drive.Boss)))
            {
                BossDriver.AnimState next = current.next != null ? states[current.next] : null;
                Exit();
                if (next != null)
                    Enter(next);
            }
        }
        if (current == null)
        {
            foreach (BossDriver.AnimState s in order)
            {
                if (!s.fromAny && Wants(s))
                {
                    Enter(s);
                    break;
                }
            }
        }
    }

    /// <summary>An animator whose object is switched off drops its state (no exit callbacks), as Unity's does.</summary>
    void OnDisable()
    {
        current = null;
        anim.Play("Idle");
    }

    bool Wants(BossDriver.AnimState s)
    {
        if (s.trigger != null)
            return anim.IsTriggerSet(s.trigger);
        if (s.boolName != null)
            return anim.GetBool(s.boolName);
        return s.enterWhen != null && s.enterWhen(drive.Boss);
    }

    void Enter(BossDriver.AnimState s)
    {
        if (current != null)
            Exit();
        if (s.trigger != null)
            anim.ConsumeTrigger(s.trigger);
        current = s;
        clock = 0f;
        nextEvent = 0;
        drive.Entered.Add(s.name);
        anim.Play(s.name);
        AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
        foreach (StateMachineBehaviour b in s.behaviours)
        {
            if (b is EnemyAttackBehaviour)
                drive.AttacksStarted++;
            b.OnStateEnter(anim, info, 0);
        }
        FireEvents();
    }

    void FireEvents()
    {
        while (current != null && nextEvent < current.events.Count && current.events[nextEvent].time <= clock)
            current.events[nextEvent++].call(drive.Boss);
    }

    void Exit()
    {
        BossDriver.AnimState s = current;
        current = null;
        AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
        foreach (StateMachineBehaviour b in s.behaviours)
            b.OnStateExit(anim, info, 0);
        if (current == null)
            anim.Play("Idle");
    }
}
