using UnityEngine;

/// <summary>
/// Per-boss settings, levels 0–6: patterns (= phases), the highest round-robin audio index their code
/// plays (state files and EnemyBase's damage and death sounds), the array lengths their states index, and extras.
/// </summary>
public static partial class BossBuilder
{
    static BossSpec Wolf()
    {
        return new BossSpec
        {
            name = "Wolf", type = EnemyBase.BOSSENEMIES.Wolf, phases = 2, roundRobin = 6,
            reach = new[] { 4.5f, 3f },
            attackColliders = 2, customForces = 1, loopingSources = 1, otherParticleSystems = 3,
            controller = WolfController(),
            // Its pounce's impulse (customForces[0], 400 with the pattern's addition) lunges it a few units.
            extras = enemy => enemy.GetComponent<Rigidbody2D>().mass = 50f
        };
    }

    /// <summary>
    /// Wolf: pounce (its hitbox 0 with the lunge, custom force 0), frost breath (custom events 0 and 1 toggle the
    /// breath), the howl, and the charge run that lasts while IsCharging (its hitbox 1 is set by the pattern).
    /// </summary>
    static RuntimeAnimatorController WolfController()
    {
        var c = new RuntimeAnimatorController();
        Attack(c, "Pounce", 0.8f).Event(0.1f, "PushUsingCustomForce", 0).Hitbox(0.1f, 0.6f);
        Attack(c, "Breath", 1.5f).Event(0.3f, "CustomEventTrigger", 0).Event(0.3f, "CustomEventTrigger", 1).Event(1.3f, "CustomEventTrigger", 1);
        Attack(c, "Howl", 1f);
        OnTrigger(c, "StartRun", 0.1f).Until("IsCharging", false, "Idle");
        FromAny(c, "Flinch", 0.5f).Behaviour<EnemyFlinchBehaviour>();
        return c;
    }

    static BossSpec SlimeKing()
    {
        return new BossSpec
        {
            name = "Slime King", type = EnemyBase.BOSSENEMIES.SlimeKing, phases = 2, roundRobin = 10,
            customForces = 2,
            controller = SlimeKingController(),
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
            reach = new[] { 3.5f, 5.5f, 3f },
            attackColliders = 4, projectilePositions = 3, loopingSources = 1, spawnerID = "Minotaur Rain",
            rainProjectile = Pool.FallingRock, rainIsDebris = true,
            controller = MinotaurController(),
            // The charge's hitbox (3) stays on through the hero until it reaches a side wall.
            extras = enemy => enemy.attackColliders[3].GetComponent<EnemyAttackCollider>().disableOnHit = false
        };
    }

    static BossSpec Reaper()
    {
        return new BossSpec
        {
            name = "Reaper", type = EnemyBase.BOSSENEMIES.Reaper, phases = 3, roundRobin = 15,
            reach = new[] { 3.5f },
            loopingSources = 1, flying = true, spawnerID = "Reaper Rain", spriteMeshInstances = 2,
            controller = ReaperController(),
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
            controller = GolemController(),
            extras = GolemScene
        };
    }

    static BossSpec SandWorm()
    {
        // The level's wind (BattleManager.miscObjects[0]) is built by LevelScene.
        return new BossSpec
        {
            name = "Sand Worm", type = EnemyBase.BOSSENEMIES.SandWorm, phases = 3, roundRobin = 23,
            reach = new[] { 3.5f },
            customProjectileSpeeds = 21, projectilePositions = 11, otherAnimators = 2, otherGameObjects = 2,
            otherControllers = SandWormControllers(),
            extras = SandWormScene
        };
    }

    static BossSpec Goblin()
    {
        return new BossSpec
        {
            name = "Goblin", type = EnemyBase.BOSSENEMIES.Goblin, phases = 3, roundRobin = 19,
            reach = new[] { 7.5f, 8f },
            attackColliders = 2, otherParticleSystems = 2, loopingSources = 1, projectilePositions = 1,
            spawnerID = "Goblin Rain", rainProjectile = "Trident Projectile",
            controller = GoblinController(),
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
    /// Slime King: shots (projectile 0), the jump across the arena after its shots (custom event 0 pushes it; the
    /// jump-start and jump-end behaviours around the flight), and in pattern 2 the shot upward that rains.
    /// </summary>
    static RuntimeAnimatorController SlimeKingController()
    {
        var c = new RuntimeAnimatorController();
        Attack(c, "Shoot", 0.6f).Event(0.3f, "ShootRangedAttack", 0);
        Attack(c, "ShootUp", 0.8f).Behaviour<EnemyMakeRainBehaviour>().Event(0.4f, "ShootRangedAttack", 1);
        Jump(c, 0.3f).Event(0.25f, "CustomEventTrigger", 0);
        c.State("Land", 0.3f).Behaviour<EnemyJumpEndBehavior>().Then("Idle");
        return c;
    }

    /// <summary>A jump on IsJump (the jump-start behaviour), in the air until grounded, then "Land".</summary>
    static AnimatorState Jump(RuntimeAnimatorController c, float length)
    {
        c.State("Airborne", 0.2f).Until("IsGrounded", true, "Land");
        return OnBool(c, "IsJump", length).Behaviour<EnemyJumpStartBehavior>().Then("Airborne");
    }

    /// <summary>
    /// Minotaur: two smashes (hitboxes 0 and 1), from pattern 2 the leap (Jump as the clip's event, the jump-start
    /// and jump-end behaviours, hitbox 2 on landing) and the summoned rock (custom event 0 shoots projectile 2), and
    /// in pattern 3 the charge (charging behaviour, hitbox 3) that ends against a side wall in a flinch and rain.
    /// </summary>
    static RuntimeAnimatorController MinotaurController()
    {
        var c = new RuntimeAnimatorController();
        Attack(c, "Smash1", 0.9f).Hitbox(0.35f, 0.6f);
        Attack(c, "Smash2", 1.1f).Hitbox(0.45f, 0.75f, 1);
        Attack(c, "Can Summon Rock", 1f).Event(0.5f, "CustomEventTrigger", 0);
        Jump(c, 0.3f).Event(0.2f, "Jump");
        c.State("Land", 0.5f).Behaviour<EnemyJumpEndBehavior>().Hitbox(0f, 0.3f, 2).Then("Idle");
        OnTrigger(c, "Charge", 0.3f).Behaviour<EnemyChargingBehaviour>().Event(0.1f, "EnableAttackColliderObject", 3).Until("IsCharging", false, "Idle");
        FromAny(c, "Flinch", 1f).Behaviour<EnemyFlinchBehaviour>();
        return c;
    }

    /// <summary>
    /// Reaper: scythe slashes (hitboxes 0 and 1, custom event 2 pushes it forward), the skull cast (custom event 1
    /// sends every projectile), the scythes (custom event 0), the ground cast that lasts while CastingGround, and the
    /// fall that blows bring it to (the grounded-end behaviour once it lands).
    /// </summary>
    static RuntimeAnimatorController ReaperController()
    {
        var c = new RuntimeAnimatorController();
        Attack(c, "Slash1", 0.9f).Event(0.3f, "CustomEventTrigger", 2).Hitbox(0.35f, 0.6f);
        Attack(c, "SlashDown", 0.9f).Hitbox(0.35f, 0.6f, 1);
        Attack(c, "SpinSlash", 1.2f).Hitbox(0.3f, 0.9f);
        Attack(c, "Casting1", 1f).Event(0.5f, "CustomEventTrigger", 1);
        Attack(c, "SpawnScythes", 1f).Event(0.5f, "CustomEventTrigger", 0);
        OnBool(c, "Fall", 0.2f).Until("IsGrounded", true, "Grounded");
        OnBool(c, "CastingGround", 0.1f).Until("CastingGround", false, "Idle").To("Fall").AtEnd().When("Fall");
        c.State("Grounded", 1f).Behaviour<EnemyGroundedEnd>().Then("Idle");
        return c;
    }

    /// <summary>
    /// Golem: smashes on the hero's side (right hand, or left hand and its sweep; custom events 5 and 6 send
    /// shockwaves along the ground), both hands, shrugs, the rock throw, and from pattern 2 the chest laser (aim, beam
    /// while FireLaser, end) and the shoulder lasers (custom event 4 in the looping clip, while ShootShoulder).
    /// </summary>
    static RuntimeAnimatorController GolemController()
    {
        var c = new RuntimeAnimatorController();
        Attack(c, "SmashRight", 1.2f).Event(0.55f, "CustomEventTrigger", 5).Hitbox(0.5f, 0.8f);
        Attack(c, "SmashLeft", 1.2f).Event(0.55f, "CustomEventTrigger", 6).Hitbox(0.5f, 0.8f, 1).Then("Sweep");
        c.State("Sweep", 1f).Behaviour<EnemyAttackBehaviour>().Hitbox(0.2f, 0.7f, 1).Then("Idle");
        Attack(c, "SmashBoth", 1.4f).Hitbox(0.6f, 0.9f).Hitbox(0.6f, 0.9f, 1).Event(0.65f, "CustomEventTrigger", 5).Event(0.65f, "CustomEventTrigger", 6);
        Attack(c, "ShrugRight", 1f);
        Attack(c, "ShrugLeft", 1f);
        OnBool(c, "ThrowProjectile", 1f).Behaviour<EnemyAttackBehaviour>().Event(0.6f, "ShootRangedAttack", 0).Then("Throw End");
        c.State("Throw End", 0.5f).Behaviour<EnemyAttackBehaviour>().Then("Idle");
        OnBool(c, "FireLaser", 0.8f).Behaviour<EnemyAttackBehaviour>().Then("Laser");
        c.State("Laser", 0.5f).Behaviour<EnemyAttackBehaviour>().Event(0.4f, "CustomEventTrigger", 3).Until("FireLaser", false, "Laser End");
        c.State("Laser End", 0.5f).Behaviour<EnemyAttackBehaviour>().Then("Idle");
        OnBool(c, "ShootShoulder", 0.5f).Behaviour<EnemyAttackBehaviour>().Then("Shoulders");
        c.State("Shoulders", 1.2f, true).Behaviour<EnemyAttackBehaviour>().Event(0.5f, "CustomEventTrigger", 4).Until("ShootShoulder", false, "Shoulders End");
        c.State("Shoulders End", 0.5f).Behaviour<EnemyAttackBehaviour>().Then("Idle");
        FromAny(c, "Flinch", 1f).Behaviour<EnemyFlinchBehaviour>();
        return c;
    }

    /// <summary>
    /// The Sand Worm's two bodies' animators (its events go through EnemyBaseHelper). It is invincible from each
    /// pattern's start (and while burrowed or diving) until the clip that brings it up lifts it with SetInvincible(0).
    /// The first body: its intro, body slams (hitboxes, sand crack), spits (forward: projectile 0; up: custom event
    /// 0), burrowing. The second starts with its rise (phase 2): tail from below, spits (custom events 1 and 2); then
    /// its phase 3 intro, head and body slams (custom event 10: shockwaves), the downward spits (custom events 3–7)
    /// and the dive (marker, moving to the hero, spit: custom events 13, 8, 14).
    /// </summary>
    static RuntimeAnimatorController[] SandWormControllers()
    {
        var first = new RuntimeAnimatorController();
        OnTrigger(first, "Intro", 2f).Event(1.9f, "SetInvincible", 0);
        Attack(first, "Body Slam", 1f).Event(0.4f, "EnableAttackCollider", 0).Event(0.45f, "TriggerCustomEvent", 9).Event(0.7f, "DisableAttackCollider", 0);
        Attack(first, "Body Slam Sideways", 1.2f).Event(0.4f, "EnableAttackCollider", 1).Event(0.9f, "DisableAttackCollider", 1);
        Attack(first, "Poison Spit Horizontal", 0.8f).Event(0.3f, "TriggerCustomEvent", 12).Event(0.3f, "SpawnProjectile", 0);
        Attack(first, "Poison Spit Vertical", 0.9f).Event(0.4f, "TriggerCustomEvent", 0);
        Burrowing(first);

        var second = new RuntimeAnimatorController { defaultState = "P2 Intro" };
        second.State("P2 Intro", 1.5f).Event(1.4f, "SetInvincible", 0).Then("Idle");
        Attack(second, "P2 Spawn Tail", 1f);
        Attack(second, "P2 Spit Vertical", 0.9f).Event(0.4f, "TriggerCustomEvent", 1);
        Attack(second, "P2 Spit Forward", 0.8f).Event(0.3f, "TriggerCustomEvent", 12).Event(0.3f, "TriggerCustomEvent", 2);
        Burrowing(second);
        OnTrigger(second, "P3 Intro", 1.5f).Event(1.4f, "SetInvincible", 0);
        Attack(second, "P3 Head Slam", 1f).Event(0.4f, "EnableAttackCollider", 0).Event(0.45f, "TriggerCustomEvent", 10).Event(0.7f, "DisableAttackCollider", 0);
        Attack(second, "P3 Body Slam", 1.2f).Event(0.4f, "EnableAttackCollider", 1).Event(0.45f, "TriggerCustomEvent", 9).Event(0.9f, "DisableAttackCollider", 1);
        AnimatorState spits = Attack(second, "P3 Poison Spit Down", 1.2f);
        for (int i = 0; i < 5; i++)
            spits.Event(0.3f + 0.1f * i, "TriggerCustomEvent", 3 + i);
        Dive(Attack(second, "P3 Dive Attack", 1.2f));
        Dive(OnBool(second, "IsDivingAttack", 1.2f).Behaviour<EnemyAttackBehaviour>());
        OnTrigger(second, "P3 BurrowOut", 1f).Event(0.2f, "TriggerCustomEvent", 9).Event(0.9f, "SetInvincible", 0);
        return new[] { first, second };
    }

    /// <summary>Going under (invincible, arrows shaken off) and coming up again (hit again).</summary>
    static void Burrowing(RuntimeAnimatorController c)
    {
        OnTrigger(c, "BurrowIn", 1f).Event(0.2f, "SetInvincible", 1).Event(0.3f, "TriggerCustomEvent", 11);
        OnTrigger(c, "BurrowOut", 1f).Event(0.9f, "SetInvincible", 0);
    }

    static void Dive(AnimatorState dive)
    {
        dive.Event(0.1f, "SetInvincible", 1).Event(0.3f, "TriggerCustomEvent", 13).Event(0.6f, "TriggerCustomEvent", 8)
            .Event(0.8f, "TriggerCustomEvent", 14).Event(0.8f, "EnableAttackCollider", 0).Event(1.1f, "DisableAttackCollider", 0);
    }

    /// <summary>
    /// Goblin: trident thrusts (hitbox 0) and throws (custom event 2), the jump back; the back flip into the Achilles
    /// stab (hitbox 0), the trident fury and the jump stab; the power-up (custom event 1: its hitboxes and tridents
    /// goldify) and the trident rain (custom event 3).
    /// </summary>
    static RuntimeAnimatorController GoblinController()
    {
        var c = new RuntimeAnimatorController();
        Attack(c, "Trident Thrust", 0.8f).Hitbox(0.3f, 0.55f);
        Attack(c, "Trident Throw", 0.9f).Event(0.45f, "CustomEventTrigger", 2);
        Attack(c, "Jump Back", 0.8f).Event(0.1f, "PushForward", -8f);
        Attack(c, "Back Flip", 0.8f).Event(0.1f, "PushForward", -8f);
        Attack(c, "Achilles Stab", 0.9f).Event(0.2f, "PushForward", 12f).Hitbox(0.3f, 0.6f);
        Attack(c, "Trident Fury", 1.5f).Hitbox(0.3f, 1.2f);
        Attack(c, "Jump Stab", 1.2f).Event(0.2f, "PushForward", 12f).Hitbox(0.6f, 0.9f, 1);
        Attack(c, "Powering Up", 1f).Event(0.7f, "CustomEventTrigger", 1);
        Attack(c, "Coin Rain Gesture", 1f).Event(0.5f, "CustomEventTrigger", 3);
        FromAny(c, "Flinch", 1f).Behaviour<EnemyFlinchBehaviour>();
        return c;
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
