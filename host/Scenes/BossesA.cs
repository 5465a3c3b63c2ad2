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
            attackColliders = 2, customForces = 1, loopingSources = 1, otherParticleSystems = 3,
            // Its pounce's impulse (customForces[0], 400 with the pattern's addition) lunges it a few units.
            extras = enemy => enemy.GetComponent<Rigidbody2D>().mass = 50f
        };
    }

    static BossSpec SlimeKing()
    {
        return new BossSpec
        {
            name = "Slime King", type = EnemyBase.BOSSENEMIES.SlimeKing, phases = 2, roundRobin = 10,
            customForces = 2,
            extras = enemy =>
            {
                // Its jump (custom event 0) pushes by customForces[0] to the right or [1] to the left, across the arena.
                enemy.GetComponent<Rigidbody2D>().mass = 20f;
                enemy.customForces[1] = new Vector2(-300f, 300f);
            }
        };
    }

    static BossSpec Minotaur()
    {
        // SideWallMinotaur plays round robin 18 and starts the rain when the charge hits a wall: rocks fall.
        return new BossSpec
        {
            name = "Minotaur", type = EnemyBase.BOSSENEMIES.Minotaur, phases = 3, roundRobin = 18,
            attackColliders = 4, projectilePositions = 3, loopingSources = 1, spawnerID = "Minotaur Rain",
            rainProjectile = Pool.FallingRock, rainIsDebris = true,
            // The charge's hitbox (3) stays on through the hero until it reaches a side wall.
            extras = enemy => enemy.attackColliders[3].GetComponent<EnemyAttackCollider>().disableOnHit = false
        };
    }

    static BossSpec Reaper()
    {
        return new BossSpec
        {
            name = "Reaper", type = EnemyBase.BOSSENEMIES.Reaper, phases = 3, roundRobin = 15,
            loopingSources = 1, flying = true, spawnerID = "Reaper Rain", spriteMeshInstances = 2,
            extras = enemy =>
            {
                // Its scythe slash pushes it forward (PushForward(1000) and more); it hovers, slowing down in the air.
                var body = enemy.GetComponent<Rigidbody2D>();
                body.mass = 60f;
                body.drag = 2f;
                // Its body parts are Anima2D meshes, which its phase-out fades (EnemyBase.DoFadeSprites).
                LevelScene.SetField(enemy, "isUsingSpriteMeshInstanceRenderers", true);
            }
        };
    }

    static BossSpec Golem()
    {
        return new BossSpec
        {
            name = "Golem", type = EnemyBase.BOSSENEMIES.Golem, phases = 2, roundRobin = 15,
            otherParticleSystems = 14, otherColliders = 6, projectilePositions = 7, otherGameObjects = 4,
            customBools = 2, enemyHitSpots = 2, myColors = 2, otherPositions = 2, spriteMeshInstances = 2,
            bodySize = new Vector2(5f, 6f),
            extras = GolemScene
        };
    }

    static BossSpec SandWorm()
    {
        // The level's wind (BattleManager.miscObjects[0]) is built by LevelScene.
        return new BossSpec
        {
            name = "Sand Worm", type = EnemyBase.BOSSENEMIES.SandWorm, phases = 3, roundRobin = 23,
            customProjectileSpeeds = 21, projectilePositions = 11, otherAnimators = 2, otherGameObjects = 2,
            extras = SandWormScene
        };
    }

    static BossSpec Goblin()
    {
        return new BossSpec
        {
            name = "Goblin", type = EnemyBase.BOSSENEMIES.Goblin, phases = 3, roundRobin = 19,
            attackColliders = 2, otherParticleSystems = 2, loopingSources = 1, projectilePositions = 1,
            spawnerID = "Goblin Rain", rainProjectile = "Trident Projectile",
            extras = enemy =>
            {
                // Powered up, its hitboxes goldify the hero, which ends the power-up (custom event 0).
                foreach (GameObject hitbox in enemy.attackColliders)
                {
                    var hit = hitbox.GetComponent<EnemyAttackCollider>();
                    hit.triggerEventonGoldify = true;
                    hit.eventIndex = 0;
                }
            }
        };
    }

    /// <summary>
    /// The Golem's scene: it stands in the arena's middle (its smashes and shrugs go by the hero's side of x = 0);
    /// otherPositions are where it walks to, in front (z = 0) and far behind the level (z = 25); its Anima2D
    /// meshes change colour with the distance; otherGameObjects[0] aims the chest laser (ParticleTrigger), [3] is
    /// the chest plate that explodes (Explodable, with the level's ExplosionForce); its shoulders are hit spots with
    /// HP whose destruction calls custom events 1 and 2.
    /// </summary>
    static void GolemScene(EnemyBase enemy)
    {
        Vector3 middle = new Vector3(0f, LevelScene.EnemyStart.y, 0f);
        enemy.transform.position = middle;
        Object.FindObjectOfType<BattleManager>().enemyStart.position = middle;
        enemy.otherPositions = new[] { middle, middle + new Vector3(0f, 0f, 25f) };
        enemy.myColors = new[] { Color.white, new Color(0.5f, 0.5f, 0.6f) };
        // It stands behind the arena's middle platform, which it does not touch.
        foreach (Collider2D platform in GameObject.Find("Platform").GetComponents<Collider2D>())
            Physics2D.IgnoreCollision(enemy.GetComponent<Collider2D>(), platform);
        LevelScene.SetField(enemy, "isUsingSpriteMeshInstanceRenderers", true);

        var aim = enemy.otherGameObjects[0].AddComponent<ParticleTrigger>();
        aim.enemyBase = enemy;
        aim.audioClips = new AudioClip[0];
        aim.roundRobinAudioClips = new RoundRobinAudio[0];
        enemy.otherGameObjects[3].AddComponent<Explodable>();
        Ui.Add<ExplosionForce>("Explosion Force", null);

        // Where its shots start: [0] the throwing hand, [1] and [2] the shoulders' lasers (near), [3] and [4] the
        // same from far behind, [5] and [6] the right and left hands on the ground (the shockwaves).
        Vector3[] shotPositions =
        {
            new Vector3(1.5f, 3f, 0f), new Vector3(-2f, 5f, 0f), new Vector3(2f, 5f, 0f), new Vector3(-2f, 5f, 0f),
            new Vector3(2f, 5f, 0f), new Vector3(3f, 0.5f, 0f), new Vector3(-3f, 0.5f, 0f)
        };
        for (int i = 0; i < shotPositions.Length; i++)
            enemy.projectilePositions[i].localPosition = shotPositions[i];

        for (int i = 0; i < 2; i++)
        {
            EnemyHitSpot shoulder = enemy.enemyHitSpots[i];
            shoulder.name = i == 0 ? "Left Shoulder" : "Right Shoulder";
            shoulder.transform.localPosition = new Vector3(i == 0 ? -2f : 2f, 5f, 0f);
            shoulder.hasHP = true;
            shoulder.maxHP = 60f;
            shoulder.currentHP = 60f;
            shoulder.customEventCallbackOnDeath = true;
            shoulder.customEventIndex = i + 1;
        }
    }

    /// <summary>
    /// The Sand Worm's scene: two bodies, each an object with its own animator (otherAnimators), the first
    /// (otherGameObjects[0], phase 1) shown, the second ([1], phases 2 and 3) hidden until phase 2 brings it up; its
    /// spits fan out both ways.
    /// </summary>
    static void SandWormScene(EnemyBase enemy)
    {
        for (int i = 0; i < 2; i++)
        {
            enemy.otherGameObjects[i].name = i == 0 ? "Worm Body" : "Worm Body Phase 2";
            enemy.otherAnimators[i].transform.SetParent(enemy.otherGameObjects[i].transform, false);
        }
        enemy.otherGameObjects[0].SetActive(true);
        for (int i = 0; i < enemy.customProjectileSpeeds.Length; i++)
            enemy.customProjectileSpeeds[i] = new Vector2((i % 2 == 0 ? -1f : 1f) * (6f + 2f * (i % 4)), 3f);
    }
}
