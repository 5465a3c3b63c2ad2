using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Gets a test to a running battle as the game does: boot, the mode, boss, hero and difficulty the menus would set,
/// then the level through LevelLoader (as LevelSelectController does).
/// </summary>
public static class BattleSetup
{
    /// <summary>Boots and loads Level_n; returns after the level and the hero scene are built.</summary>
    public static void Enter(int level, GameDataManager.CHARACTERS hero = GameDataManager.CHARACTERS.Paladin,
        GameDataManager.GAMEMODES mode = GameDataManager.GAMEMODES.FREE,
        GameDataManager.DIFFICULTY difficulty = GameDataManager.DIFFICULTY.Novice, bool withAllies = false)
    {
        GameHost.Boot();
        GameDataManager data = GameDataManager.instance;
        // The main menu's start (MainMenuController.Start) reads the save files this way and ends the preloader.
        data.Initialize();
        InputControlManager.instance.isInPreloader = false;
        data.currentGameMode = mode;
        data.SetCurrentBoss(level);
        data.currentCharacter = hero;
        data.currentDifficulty = difficulty;
        data.isWithAllies = withAllies;
        LevelLoader.instance.LoadLevelFromIndex(level);
        Run(() => Object.FindObjectOfType<PlayerControl>() != null, 5f);
    }

    /// <summary>Enters Level_n and runs until the intro has released the boss and the hero.</summary>
    public static void Fight(int level, GameDataManager.CHARACTERS hero = GameDataManager.CHARACTERS.Paladin,
        GameDataManager.DIFFICULTY difficulty = GameDataManager.DIFFICULTY.Novice, bool withAllies = false)
    {
        Enter(level, hero, GameDataManager.GAMEMODES.FREE, difficulty, withAllies);
        Run(() => Boss && !Boss.isOnHold && Hero && !Hero.isOnHold, 30f);
        // The boss's first pattern starts (and sets its health by difficulty) on its next update.
        Engine.Run(0.1f);
    }

    /// <summary>
    /// The fight's last blow: the boss's last phase's HP taken at once (EnemyBase.DealDamage, as a hit does), so it
    /// dies and the battle ends as a victory.
    /// </summary>
    public static void Win()
    {
        Boss.currentPhase = 0;
        Boss.DealDamage((int)Mathf.Ceil(Boss.currentHealth), 1, false, false);
    }

    public static PlayerControl Hero { get { return Object.FindObjectOfType<PlayerControl>(); } }
    public static EnemyBase Boss { get { return Object.FindObjectOfType<BattleManager>()?.enemyBase; } }
    public static BattleManager Manager { get { return Object.FindObjectOfType<BattleManager>(); } }
    public static BattleUIHandler Hud { get { return Object.FindObjectOfType<BattleUIHandler>(); } }

    /// <summary>Runs frames until the condition holds or the game time runs out; returns whether it held.</summary>
    public static bool Run(Func<bool> condition, float seconds)
    {
        float end = Time.unscaledTime + seconds;
        while (!condition())
        {
            if (Time.unscaledTime > end)
                return false;
            Engine.Step();
        }
        return true;
    }
}

/// <summary>
/// The battle flow and HUD, hazards and projectiles, allies and the battle's presentation.
/// </summary>
public class BattleTests : World
{
    static int HitFor(EnemyBase boss)
    {
        return (int)Mathf.Ceil(boss.currentHealth);
    }

    [Fact]
    public void BattleFlowIntroBarsPhasesAndEnd()
    {
        BattleSetup.Enter(1, GameDataManager.CHARACTERS.Paladin);
        BattleUIHandler hud = BattleSetup.Hud;
        BattleManager battle = BattleSetup.Manager;
        PlayerControl hero = BattleSetup.Hero;
        EnemyBase boss = BattleSetup.Boss;

        // The intro: the HUD fades in, one phase icon per phase after the first, "battle start", then both are released.
        Assert.True(RunUntil(() => battle.isInBattle && hud.isInitialized, 5f));
        Assert.True(boss.isOnHold && hero.isOnHold);
        Assert.True(RunUntil(() => hud.battleStartObject.activeSelf, 5f));
        Assert.Equal(1f, hud.dynamicCanvasGroup.alpha);
        Assert.True(hud.phaseImages[0].transform.parent.gameObject.activeSelf);
        Assert.False(hud.phaseImages[1].transform.parent.gameObject.activeSelf);
        Assert.True(Object.FindObjectOfType<BattleMusicManager>().musicSource.isPlaying);
        Assert.True(RunUntil(() => !boss.isOnHold && !hero.isOnHold, 5f));
        Assert.False(hud.battleStartObject.activeSelf);
        Engine.Run(0.1f);

        // The bars follow damage on both sides.
        boss.DealDamage(HitFor(boss) / 2, 1, false, true);
        Assert.InRange(hud.enemyHPBar.transform.localScale.x, 0.4f, 0.6f);
        hero.DamagePlayer(25, -1, Vector2.zero, true);
        Assert.Equal(0.75f, hud.playerHPBar.transform.localScale.x, 2);

        // At 0 health the next phase: slow motion that restores itself, the icon goes dark, the boss refills
        // and changes pattern; the hero is healed by the difficulty's share.
        boss.DealDamage(HitFor(boss), 1, false, true);
        Engine.Step();
        Engine.Step();
        Assert.Equal(0.3f, Time.timeScale, 2);
        Assert.True(RunUntil(() => boss.currentPhase == 0 && !boss.isOnHold, 10f));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(Color.black, hud.phaseImages[0].color);
        Assert.Equal(boss.phaseHPs[1], boss.currentHealth);
        Assert.Equal(1f, hud.enemyHPBar.transform.localScale.x);
        Assert.Equal(100f, hero.currentHealth);

        // The last phase's 0 ends the battle as a victory.
        boss.DealDamage(HitFor(boss), 1, false, true);
        Assert.True(boss.isDead && battle.hasConcluded);
        Assert.True(RunUntil(() => VictoryScreenManager.instance.victoryScreenPanelObject.activeSelf, 15f));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheHudShowsBothIconsAndTheBossNamedByDifficulty()
    {
        BattleSetup.Enter(1, GameDataManager.CHARACTERS.Archer, GameDataManager.GAMEMODES.FREE, GameDataManager.DIFFICULTY.Nightmare);
        BattleUIHandler hud = BattleSetup.Hud;
        Assert.True(RunUntil(() => BattleSetup.Manager.isInBattle, 5f));
        Assert.Equal("Nightmare Slime King", hud.enemyNameText.text);
        Assert.Same(hud.playerIconSprites[1], hud.playerIcon.sprite);
        Assert.Same(hud.enemyIconSprites[0], hud.enemyIcon.sprite);
        Assert.Empty(Engine.Errors);
    }

    static int ActiveInPool(string name)
    {
        return Object.FindObjectOfType<ObjectPooler>().transform.Cast<Transform>().Count(t => t.name == name && t.gameObject.activeSelf);
    }

    [Fact]
    public void ProjectilesAndRainHurtTheHeroThroughThePool()
    {
        BattleSetup.Fight(3, GameDataManager.CHARACTERS.Paladin);
        PlayerControl hero = BattleSetup.Hero;
        EnemyBase boss = BattleSetup.Boss;
        boss.isOnHold = false;

        // A shot (animation event SpawnProj) flies at the hero, hurts it and goes back to the pool.
        float health = hero.currentHealth;
        boss.SpawnProj(0);
        Assert.Equal(1, ActiveInPool(Pool.EnemyProjectile));
        Assert.True(RunUntil(() => hero.currentHealth < health, 3f));
        Assert.Equal(0, ActiveInPool(Pool.EnemyProjectile));
        Assert.True(ActiveInPool("Damage Text") > 0);

        // The rain: warning markers over the drop points, then the drops fall and are pooled again on the floor.
        boss.StartMakeRainRandomly();
        Assert.True(RunUntil(() => ActiveInPool("Projectile Marker") > 0 && ActiveInPool(Pool.RainProjectile) > 0, 2f));
        Assert.True(RunUntil(() => ActiveInPool(Pool.RainProjectile) == 0 && ActiveInPool("Projectile Marker") == 0, 10f));
        Assert.True(Object.FindObjectOfType<ObjectPooler>().transform.Cast<Transform>().Count(t => t.name == Pool.RainProjectile) >= 2);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ChargeIntoTheSideWallStunsTheMinotaurAndDropsBreakableRocks()
    {
        BattleSetup.Fight(2, GameDataManager.CHARACTERS.Paladin);
        EnemyBase boss = BattleSetup.Boss;

        // Charging left (the animator's charge sets isCharging and switches the horn hitbox on) into the left wall.
        boss.isCharging = true;
        boss.EnableAttackColliderObject(0);
        boss.transform.position = new Vector3(-18f, 0f, 0f);
        Engine.Run(0.1f);
        Assert.False(boss.isCharging);
        Assert.Contains("Flinch", boss.MyAnim.triggerHistory);
        Assert.False(boss.attackColliders[0].activeSelf);

        // Rocks fall from the ceiling behind their markers, land, and break when hit.
        Assert.True(RunUntil(() => ActiveInPool("Projectile Marker") > 0, 1f));
        FallingDebris rock = null;
        Assert.True(RunUntil(() => (rock = Object.FindObjectsOfType<FallingDebris>().FirstOrDefault(d => d.hasHitGround)) != null, 5f));
        rock.DealDamage(100f);
        Assert.True(RunUntil(() => !rock.gameObject.activeSelf, 1f));
        Assert.True(ActiveInPool(Pool.HitEffect) > 0);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(10, "level particles")]
    [InlineData(12, "laser")]
    [InlineData(9, "fast shot")]
    public void LevelHazards(int level, string hazard)
    {
        BattleSetup.Fight(level, GameDataManager.CHARACTERS.Archer);
        PlayerControl hero = BattleSetup.Hero;
        EnemyBase boss = BattleSetup.Boss;
        float health = hero.currentHealth;
        switch (hazard)
        {
            case "level particles":
                // The level's particles reach the hero (ParticleTrigger).
                Object.FindObjectOfType<LevelParticlesReferenceObject>().levelParticleSystems[0].Collide(hero.gameObject, hero.transform.position);
                Assert.True(hero.currentHealth < health);
                break;
            case "laser":
                // The beam starts thin and widens after a second (LaserObjectScript).
                boss.SpawnDecalAtPosition("Creator Beam", Vector3.zero);
                LineRenderer beam = Object.FindObjectsOfType<LaserObjectScript>().Single().GetComponent<LineRenderer>();
                Assert.Equal(0.25f, beam.widthMultiplier);
                Engine.Run(1.6f);
                Assert.True(beam.widthMultiplier >= 1.25f);
                break;
            case "fast shot":
                // Two units a step would skip the hero; the ray check between steps still hits it.
                boss.SpawnProjectile("Lightning Strike", hero.transform.position + new Vector3(15f, 1f, 0f));
                Assert.True(RunUntil(() => hero.currentHealth < health, 1f));
                break;
        }
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AlliesAreHeldThenReleasedWithTheBattleAndFightTheBoss()
    {
        BattleSetup.Enter(11, GameDataManager.CHARACTERS.Mage, GameDataManager.GAMEMODES.FREE, GameDataManager.DIFFICULTY.Novice, true);
        BattleManager battle = BattleSetup.Manager;
        EnemyBase boss = BattleSetup.Boss;
        EnemyBase[] allies = { battle.enemyBaseAlly1, battle.enemyBaseAlly2, battle.enemyBaseAlly3 };
        Assert.All(allies, ally => Assert.True(ally.playerAlly));
        Assert.DoesNotContain(allies, ally => ally.BossType == EnemyBase.BOSSENEMIES.Mage);

        // Held through the intro, released with the hero, aiming at the boss.
        Assert.True(RunUntil(() => BattleSetup.Hud.battleStartObject.activeSelf, 10f));
        Assert.All(allies, ally => Assert.True(ally.isOnHold));
        Assert.True(RunUntil(() => !boss.isOnHold, 5f));
        Assert.All(allies, ally => Assert.False(ally.isOnHold));
        Assert.All(allies, ally => Assert.Same(boss.transform, ally.Target));
        Vector3 start = allies[0].transform.position;
        Engine.Run(2f);
        Assert.NotEqual(start, allies[0].transform.position);

        // The allies' attacks (their controllers' hitbox and projectile events) hurt the boss.
        float health = boss.currentHealth;
        Assert.True(RunUntil(() => boss.currentHealth < health, 15f));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BattlePresentationCameraShakeTextsShadowsDecalsThunderAndClouds()
    {
        BattleSetup.Fight(8, GameDataManager.CHARACTERS.Paladin);
        PlayerControl hero = BattleSetup.Hero;
        EnemyBase boss = BattleSetup.Boss;
        var cameraController = Object.FindObjectOfType<CameraController>();
        Transform camera = cameraController.gameCamera.transform;
        Transform cloud = Object.FindObjectOfType<ScrollBgObjects>().scrollableObjects[0];
        float cloudX = cloud.position.x;
        // The Samurai waits (on hold) but for its hit, so its own moves stay out of these checks.
        boss.isOnHold = true;

        // The camera follows the hero's anchor, within the level's bounds, and zooms on request.
        Assert.Contains(cameraController.targetTransofrm, new[] { hero.cameraTransformPosition, hero.transform });
        Input.Hold(KeyCode.RightArrow);
        Engine.Run(2f);
        Input.Release(KeyCode.RightArrow);
        Assert.True(camera.position.x > 2f);
        Assert.True(camera.position.x <= cameraController.maxCamTransformValue.x + 0.01f);
        cameraController.StartChangeFOV(78f, 60f, 0.3f);
        Engine.Run(0.5f);
        Assert.Equal(60f, cameraController.gameCamera.fieldOfView, 1);
        boss.isOnHold = false;

        // A hit shakes the camera and pops a damage number, which goes back to the pool.
        boss.transform.position = hero.transform.position - (Vector3)boss.GetDirection();
        boss.EnableAttackColliderObject(0);
        Assert.True(RunUntil(() => Object.FindObjectOfType<CameraShaker>().isShaking, 1f));
        Assert.Equal(1, ActiveInPool("Damage Text"));
        Engine.Run(1.2f);
        Assert.False(Object.FindObjectOfType<CameraShaker>().isShaking);
        Assert.Equal(0, ActiveInPool("Damage Text"));

        // The boss's shadow stays on the floor under it and shrinks as it rises.
        boss.isOnHold = true;
        ShadowObject shadow = boss.shadowObjects[0];
        boss.transform.position = new Vector3(-10f, 8f, 0f);
        boss.GetComponent<Rigidbody2D>().gravityScale = 0f;
        Engine.Step();
        Assert.Equal(-10f, shadow.transform.position.x, 1);
        Assert.InRange(shadow.transform.position.y, 0f, 0.5f);
        Assert.True(shadow.transform.localScale.x < 1f);

        // A decal shows, fades, then goes back to the pool; slow motion restores itself.
        boss.SpawnDecalAtPosition(0);
        SpriteRenderer decal = Object.FindObjectsOfType<SpawnedDecal>().Single(d => d.name == Pool.BossDecal).GetComponent<SpriteRenderer>();
        boss.timeManager.SlowDownTime(0.5f, 0.3f);
        Assert.Equal(0.3f, Time.timeScale, 2);
        Engine.Run(1.5f);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(decal.color.a < 1f);
        Assert.True(RunUntil(() => ActiveInPool(Pool.BossDecal) == 0, 2f));

        // The hero's swing sparks where it lands; a thrown scythe spins; the floor glow follows the hero.
        boss.isOnHold = false;
        boss.transform.position = hero.transform.position + new Vector3(hero.GetDirection() * 2f, 0f, 0f);
        Engine.Step();
        Press(KeyCode.J);
        Engine.Run(0.2f);
        ParticleSystem sparks = Object.FindObjectsOfType<SpawnedDecal>().First(d => d.name == Pool.HitEffect || d.name == Pool.CriticalEffect).GetComponent<ParticleSystem>();
        Assert.True(sparks.emittedCount > 0);
        boss.SpawnMirroredProjectile("Spinning Scythe", 5, 6, 3f);
        Transform scythe = Object.FindObjectsOfType<EnemyProjectile>().First(p => p.name == "Spinning Scythe").transform;
        Engine.Run(0.2f);
        Assert.NotEqual(0f, scythe.eulerAngles.z);
        Assert.Equal(hero.transform.position.x, Object.FindObjectOfType<FollowPlayer>().transform.position.x, 1);

        // Thunder flashes now and then; the clouds drift.
        GameObject flash = Object.FindObjectOfType<ThunderEffectFlash>().thunderObject;
        Assert.True(RunUntil(() => flash.activeSelf, 10f));
        Assert.True(cloud.position.x < cloudX);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>The heal at a phase change follows the difficulty (CorNextPhase).</summary>
    [Theory]
    [InlineData(GameDataManager.DIFFICULTY.Novice, 90f)]
    [InlineData(GameDataManager.DIFFICULTY.Heroic, 75f)]
    [InlineData(GameDataManager.DIFFICULTY.Nightmare, 50f)]
    public void PhaseChangeHealsTheHeroByDifficulty(GameDataManager.DIFFICULTY difficulty, float healthAfter)
    {
        BattleSetup.Fight(1, GameDataManager.CHARACTERS.Assassin, difficulty);
        EnemyBase boss = BattleSetup.Boss;
        PlayerControl hero = BattleSetup.Hero;
        hero.DamagePlayer(50, -1, Vector2.zero, true);
        boss.DealDamage(HitFor(boss), 1, false, true);
        Assert.True(RunUntil(() => boss.currentPhase == 0 && !boss.isOnHold, 10f));
        Assert.Equal(healthAfter, hero.currentHealth, 1);
    }
}
