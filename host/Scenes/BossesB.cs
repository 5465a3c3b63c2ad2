using System.Linq;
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
            loopingSources = 1,
            extras = enemy =>
            {
                Body(enemy);
                Mass(50f, 30f, 6f)(enemy);
                // The rolling ball's hitbox stays on through hits, so it reaches the side walls (SideWallMushroom).
                enemy.attackColliders[1].GetComponent<EnemyAttackCollider>().disableOnHit = false;
            }
        };
    }

    static BossSpec Samurai()
    {
        return new BossSpec
        {
            name = "Samurai", type = EnemyBase.BOSSENEMIES.Samurai, phases = 4, roundRobin = 15,
            extras = enemy =>
            {
                Body(enemy);
                Mass(100f, 20f, 6f)(enemy);
            }
        };
    }

    static BossSpec Angel()
    {
        // The level's animator (LevelAnimatorReferenceObject) is built by LevelScene.
        return new BossSpec
        {
            name = "Angel", type = EnemyBase.BOSSENEMIES.Angel, phases = 4, roundRobin = 21,
            projectilePositions = 12, otherAnimators = 2, otherColliders = 2, attackColliders = 2, flying = true,
            extras = enemy =>
            {
                Body(enemy);
                Reach(enemy.attackColliders[0], 6f);
                // The spear patterns turn the camera to a second extra target (CameraController.otherTargets[1]).
                var cameraController = Object.FindObjectOfType<CameraController>();
                Transform high = Ui.Obj("Camera Focus High", cameraController.transform).transform;
                high.position = new Vector3(0f, 8f, 0f);
                cameraController.otherTargets = new[] { cameraController.otherTargets[0], high };
            }
        };
    }

    static BossSpec Overlord()
    {
        // The level's particles (LevelParticlesReferenceObject [0..2]) are built by LevelScene.
        return new BossSpec
        {
            name = "Overlord", type = EnemyBase.BOSSENEMIES.Overlord, phases = 4, roundRobin = 22,
            otherParticleSystems = 4, otherAnimators = 2, otherGameObjects = 2, loopingSources = 1, flying = true,
            extras = Body
        };
    }

    static BossSpec DarkestEcho()
    {
        return new BossSpec
        {
            name = "Darkest Echo", type = EnemyBase.BOSSENEMIES.DarkestEcho, phases = 5, roundRobin = 29,
            otherParticleSystems = 5, customBools = 1, projectilePositions = 1,
            extras = enemy =>
            {
                Body(enemy);
                Mass(4f, 25f, 6f)(enemy);
            }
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
            flying = true, myColors = 5,
            extras = enemy =>
            {
                Body(enemy);
                // The spells' magic circles take their colour and sprite by circle index (0..4).
                enemy.otherSprites = Ui.Sprites(5);
            }
        };
    }

    static BossSpec ArcherEnemy()
    {
        return new BossSpec
        {
            name = "Archer Enemy", type = EnemyBase.BOSSENEMIES.Archer, phases = 1, roundRobin = 12,
            projectilePositions = 3, otherAnimators = 1, bodySize = new Vector2(1f, 2f),
            extras = Body
        };
    }

    static BossSpec PaladinEnemy()
    {
        return new BossSpec
        {
            name = "Paladin Enemy", type = EnemyBase.BOSSENEMIES.Paladin, phases = 1, roundRobin = 14,
            otherAnimators = 1, projectilePositions = 1, bodySize = new Vector2(1f, 2f),
            extras = Body
        };
    }

    static BossSpec MageEnemy()
    {
        return new BossSpec
        {
            name = "Mage Enemy", type = EnemyBase.BOSSENEMIES.Mage, phases = 1, roundRobin = 23,
            effectsParticleSystems = 19, otherParticleSystems = 9, otherGameObjects = 4, projectilePositions = 2,
            otherAnimators = 1, loopingSources = 1, bodySize = new Vector2(1f, 2f),
            extras = Body
        };
    }

    static BossSpec AssassinEnemy()
    {
        return new BossSpec
        {
            name = "Assassin Enemy", type = EnemyBase.BOSSENEMIES.Assassin, phases = 1, roundRobin = 11,
            bodySize = new Vector2(1f, 2f), extras = Body
        };
    }

    static BossSpec MerchantEnemy()
    {
        return new BossSpec
        {
            name = "Merchant Enemy", type = EnemyBase.BOSSENEMIES.Merchant, phases = 1, roundRobin = 15,
            loopingSources = 1, bodySize = new Vector2(1.5f, 2f),
            extras = enemy =>
            {
                Body(enemy);
                Mass(50f, 30f, 6f)(enemy);
            }
        };
    }

    /// <summary>
    /// A heavy body: its states push it with impulses sized for that mass, so its jumps use the mass too
    /// (EnemyData.usesMass), reaching the given take-off speeds (units per second).
    /// </summary>
    static System.Action<EnemyBase> Mass(float mass, float jumpSpeed, float forwardJumpSpeed)
    {
        return enemy =>
        {
            enemy.GetComponent<Rigidbody2D>().mass = mass;
            enemy.enemyData.usesMass = true;
            enemy.enemyData.jumpForce = mass * jumpSpeed;
            enemy.enemyData.forwardJumpForce = mass * forwardJumpSpeed;
        };
    }

    /// <summary>A hitbox reaching that far in front of the boss (its slash or thrust).</summary>
    static void Reach(GameObject hitbox, float length)
    {
        var box = hitbox.GetComponent<BoxCollider2D>();
        box.size = new Vector2(length, box.size.y);
        box.offset = new Vector2(length / 2f, box.offset.y);
    }

    /// <summary>
    /// What every boss here needs of its body: the hero passes through it, and it stands on its whole sole.
    /// </summary>
    static void Body(EnemyBase enemy)
    {
        PassThroughHero();
        Feet(enemy);
    }

    /// <summary>
    /// The project's layer collision matrix (its settings file is missing): the hero's and the bosses' bodies pass
    /// through each other (the bosses dash, roll, teleport and dive through the hero); hitboxes and projectiles on
    /// other layers still meet both. EnemyBase.InitializeColliders cannot do it: it runs before the hero is loaded.
    /// </summary>
    static void PassThroughHero()
    {
        Physics2D.IgnoreLayerCollision(LevelScene.Layers.Player, LevelScene.Layers.Enemy);
    }

    /// <summary>
    /// Ground points across the whole sole, not only its middle: a boss standing on a platform's edge is grounded.
    /// </summary>
    static void Feet(EnemyBase enemy)
    {
        var body = enemy.GetComponent<BoxCollider2D>();
        float half = body.size.x / 2f - 0.1f;
        LevelScene.SetField(enemy, "groundPoints", new[] { -half, 0f, half }.Select(x =>
        {
            Transform point = Ui.Obj("Ground Point", enemy.transform).transform;
            point.localPosition = new Vector3(x, 0f, 0f);
            return point;
        }).ToArray());
    }
}
