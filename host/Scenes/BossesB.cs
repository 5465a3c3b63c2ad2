using UnityEngine;

/// <summary>
/// Per-boss settings, levels 7–12 and the story opponents (scenes.md §3h): patterns (= phases), the highest
/// round-robin audio index their code plays, the array lengths their states index, and extras.
/// </summary>
public static partial class BossBuilder
{
    static BossSpec Mushroom()
    {
        return new BossSpec
        {
            name = "Mushroom", type = EnemyBase.BOSSENEMIES.Mushroom, phases = 3, roundRobin = 15,
            customProjectileSpeeds = 10, projectilePositions = 9, otherColliders = 1, otherParticleSystems = 1,
            loopingSources = 1
        };
    }

    static BossSpec Samurai()
    {
        return new BossSpec
        {
            name = "Samurai", type = EnemyBase.BOSSENEMIES.Samurai, phases = 4, roundRobin = 15
        };
    }

    static BossSpec Angel()
    {
        // The level's animator (LevelAnimatorReferenceObject) is built by LevelScene.
        return new BossSpec
        {
            name = "Angel", type = EnemyBase.BOSSENEMIES.Angel, phases = 4, roundRobin = 21,
            projectilePositions = 12, otherAnimators = 2, otherColliders = 2, attackColliders = 2, flying = true
        };
    }

    static BossSpec Overlord()
    {
        // The level's particles (LevelParticlesReferenceObject [0..2]) are built by LevelScene.
        return new BossSpec
        {
            name = "Overlord", type = EnemyBase.BOSSENEMIES.Overlord, phases = 4, roundRobin = 22,
            otherParticleSystems = 4, otherAnimators = 2, otherGameObjects = 2, loopingSources = 1, flying = true
        };
    }

    static BossSpec DarkestEcho()
    {
        return new BossSpec
        {
            name = "Darkest Echo", type = EnemyBase.BOSSENEMIES.DarkestEcho, phases = 5, roundRobin = 29,
            otherParticleSystems = 5, customBools = 1, projectilePositions = 1
        };
    }

    static BossSpec Creator()
    {
        // Its shadow (shadowObjects[0]) starts hidden; EnemyBase shows it.
        return new BossSpec
        {
            name = "Creator", type = EnemyBase.BOSSENEMIES.Creator, phases = 5, roundRobin = 27,
            attackColliders = 5, otherSpriteRenderers = 4, otherAnimators = 3, customBools = 1,
            otherParticleSystems = 1, spawnerID = "Creator Rain", otherSpawnerIDs = new[] { "Creator Slant Projectile" },
            flying = true
        };
    }

    static BossSpec ArcherEnemy()
    {
        return new BossSpec
        {
            name = "Archer Enemy", type = EnemyBase.BOSSENEMIES.Archer, phases = 1, roundRobin = 12,
            projectilePositions = 3, otherAnimators = 1, bodySize = new Vector2(1f, 2f)
        };
    }

    static BossSpec PaladinEnemy()
    {
        return new BossSpec
        {
            name = "Paladin Enemy", type = EnemyBase.BOSSENEMIES.Paladin, phases = 1, roundRobin = 14,
            otherAnimators = 1, projectilePositions = 1, bodySize = new Vector2(1f, 2f)
        };
    }

    static BossSpec MageEnemy()
    {
        return new BossSpec
        {
            name = "Mage Enemy", type = EnemyBase.BOSSENEMIES.Mage, phases = 1, roundRobin = 23,
            effectsParticleSystems = 19, otherParticleSystems = 9, otherGameObjects = 4, projectilePositions = 2,
            otherAnimators = 1, loopingSources = 1, bodySize = new Vector2(1f, 2f)
        };
    }

    static BossSpec AssassinEnemy()
    {
        return new BossSpec
        {
            name = "Assassin Enemy", type = EnemyBase.BOSSENEMIES.Assassin, phases = 1, roundRobin = 11,
            bodySize = new Vector2(1f, 2f)
        };
    }

    static BossSpec MerchantEnemy()
    {
        return new BossSpec
        {
            name = "Merchant Enemy", type = EnemyBase.BOSSENEMIES.Merchant, phases = 1, roundRobin = 15,
            loopingSources = 1, bodySize = new Vector2(1.5f, 2f)
        };
    }
}
