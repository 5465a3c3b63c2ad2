using UnityEngine;

/// <summary>
/// Per-boss settings, levels 0–6 (scenes.md §3h): patterns (= phases), the highest round-robin audio index their code
/// plays (state files and EnemyBase's damage and death sounds), the array lengths their states index, and extras.
/// </summary>
public static partial class BossBuilder
{
    static BossSpec Wolf()
    {
        return new BossSpec
        {
            name = "Wolf", type = EnemyBase.BOSSENEMIES.Wolf, phases = 2, roundRobin = 6,
            attackColliders = 2, customForces = 1, loopingSources = 1, otherParticleSystems = 3
        };
    }

    static BossSpec SlimeKing()
    {
        return new BossSpec
        {
            name = "Slime King", type = EnemyBase.BOSSENEMIES.SlimeKing, phases = 2, roundRobin = 10
        };
    }

    static BossSpec Minotaur()
    {
        // SideWallMinotaur plays round robin 18 and starts the rain when the charge hits a wall.
        return new BossSpec
        {
            name = "Minotaur", type = EnemyBase.BOSSENEMIES.Minotaur, phases = 3, roundRobin = 18,
            attackColliders = 4, projectilePositions = 3, loopingSources = 1, spawnerID = "Minotaur Rain"
        };
    }

    static BossSpec Reaper()
    {
        return new BossSpec
        {
            name = "Reaper", type = EnemyBase.BOSSENEMIES.Reaper, phases = 3, roundRobin = 15,
            loopingSources = 1, flying = true, spawnerID = "Reaper Rain"
        };
    }

    static BossSpec Golem()
    {
        return new BossSpec
        {
            name = "Golem", type = EnemyBase.BOSSENEMIES.Golem, phases = 2, roundRobin = 15,
            otherParticleSystems = 14, otherColliders = 6, projectilePositions = 7, otherGameObjects = 4,
            customBools = 2, enemyHitSpots = 2, myColors = 2, otherPositions = 2, spriteMeshInstances = 2,
            bodySize = new Vector2(5f, 6f)
        };
    }

    static BossSpec SandWorm()
    {
        // The level's wind (BattleManager.miscObjects[0]) is built by LevelScene.
        return new BossSpec
        {
            name = "Sand Worm", type = EnemyBase.BOSSENEMIES.SandWorm, phases = 3, roundRobin = 23,
            customProjectileSpeeds = 21, projectilePositions = 11, otherAnimators = 2, otherGameObjects = 2
        };
    }

    static BossSpec Goblin()
    {
        return new BossSpec
        {
            name = "Goblin", type = EnemyBase.BOSSENEMIES.Goblin, phases = 3, roundRobin = 19,
            attackColliders = 2, otherParticleSystems = 2, loopingSources = 1, projectilePositions = 1,
            spawnerID = "Goblin Rain"
        };
    }
}
