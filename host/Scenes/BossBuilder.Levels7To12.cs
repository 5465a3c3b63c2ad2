using UnityEngine;

/// <summary>
/// Per-boss settings, levels 7–12 and the story opponents: patterns (= phases), the highest
/// round-robin audio index their code plays, the array lengths their states index, and extras.
/// </summary>
public static partial class BossBuilder
{
    static BossSpec Mushroom()
    {
        return new BossSpec
        {
            name = "Mushroom", type = EnemyBase.BOSSENEMIES.Mushroom, phases = 3, roundRobin = 15,
            controller = MushroomController(),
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
            reach = new[] { 5.5f },
            controller = SamuraiController(),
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
            reach = new[] { 6f, 6.5f }, height = 12f,
            otherControllers = AngelControllers(),
            projectilePositions = 12, otherAnimators = 2, otherColliders = 2, attackColliders = 2, flying = true,
            extras = enemy =>
            {
                Body(enemy);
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
            otherControllers = OverlordControllers(),
            otherParticleSystems = 4, otherAnimators = 2, otherGameObjects = 2, loopingSources = 1, flying = true,
            extras = Body
        };
    }

    static BossSpec DarkestEcho()
    {
        return new BossSpec
        {
            name = "Darkest Echo", type = EnemyBase.BOSSENEMIES.DarkestEcho, phases = 5, roundRobin = 29,
            reach = new[] { 6.5f },
            controller = DarkestEchoController(),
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
            reach = new[] { 4.5f, 4.5f, 4.5f, 5.5f, 3f },
            otherControllers = CreatorControllers(),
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
            controller = ArcherEnemyController(),
            projectilePositions = 3, otherAnimators = 1, bodySize = new Vector2(1f, 2f),
            extras = Body
        };
    }

    static BossSpec PaladinEnemy()
    {
        return new BossSpec
        {
            name = "Paladin Enemy", type = EnemyBase.BOSSENEMIES.Paladin, phases = 1, roundRobin = 14,
            reach = new[] { 4.5f, 11.5f },
            controller = PaladinEnemyController(),
            otherAnimators = 1, projectilePositions = 1, bodySize = new Vector2(1f, 2f),
            extras = Body
        };
    }

    static BossSpec MageEnemy()
    {
        return new BossSpec
        {
            name = "Mage Enemy", type = EnemyBase.BOSSENEMIES.Mage, phases = 1, roundRobin = 23,
            controller = MageEnemyController(),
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
            reach = new[] { 3.2f },
            controller = AssassinEnemyController(),
            bodySize = new Vector2(1f, 2f), extras = Body
        };
    }

    static BossSpec MerchantEnemy()
    {
        return new BossSpec
        {
            name = "Merchant Enemy", type = EnemyBase.BOSSENEMIES.Merchant, phases = 1, roundRobin = 15,
            reach = new[] { 7.5f, 3f },
            controller = MerchantEnemyController(),
            loopingSources = 1, bodySize = new Vector2(1.5f, 2f),
            extras = enemy =>
            {
                Body(enemy);
                // Its jump reaches y 9, where its bouncing stab starts, at the gravity an earlier stab leaves (5).
                Mass(50f, 32f, 6f)(enemy);
                // What its side wall's script (SideWallMerchant) takes to be the Merchant: an "Enemy"-tagged collider
                // around its body that carries an EnemyAttackCollider, reaching the walls' triggers (x ±19) from the
                // ±16 its code keeps it within. Its layer meets the walls' triggers only: the hero's hitboxes and
                // shots take an "Enemy" collider for a boss's body, and it hurts no one.
                GameObject sensor = Hitbox("Wall Sensor", enemy.transform);
                sensor.tag = "Enemy";
                sensor.layer = LayerMask.NameToLayer("EnemyAttack");
                Physics2D.IgnoreLayerCollision(sensor.layer, 0);
                Physics2D.IgnoreLayerCollision(sensor.layer, LevelScene.Layers.Player);
                sensor.GetComponent<EnemyAttackCollider>().disableOnStart = false;
                var box = sensor.GetComponent<BoxCollider2D>();
                box.size = enemy.GetComponent<BoxCollider2D>().size + new Vector2(6f, 0f);
                box.offset = enemy.GetComponent<BoxCollider2D>().offset;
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

    /// <summary>
    /// The project's layer collision matrix (its settings file is missing): the hero's body and the bosses' and allies'
    /// pass through each other (the bosses dash, roll, teleport and dive through the hero); hitboxes and projectiles on
    /// other layers still meet both. EnemyBase.InitializeColliders cannot do it: it runs before the hero is loaded.
    /// </summary>
    static void Body(EnemyBase enemy)
    {
        Physics2D.IgnoreLayerCollision(LevelScene.Layers.Player, LevelScene.Layers.Enemy);
        Physics2D.IgnoreLayerCollision(LevelScene.Layers.Player, LevelScene.Layers.PlayerAlly);
    }

    /// <summary>
    /// Mushroom: punches (hitbox 0, custom event 0), the spores and pollen (custom events 1–3), its jump, the dives
    /// (held while "Diving Attack", the landing's custom events 0 and 7), and the ball (hitbox 1) until it is done.
    /// </summary>
    static RuntimeAnimatorController MushroomController()
    {
        var c = new RuntimeAnimatorController();
        Attack(c, "Punch", 0.8f).Event(0.35f, "CustomEventTrigger", 0).Hitbox(0.3f, 0.6f);
        Attack(c, "Release Poison Spore", 0.8f).Event(0.4f, "CustomEventTrigger", 1).Event(0.5f, "CustomEventTrigger", 2).Event(0.6f, "CustomEventTrigger", 3);
        Attack(c, "Release Poison Pollen", 1f).Event(0.5f, "CustomEventTrigger", 2).Event(0.7f, "CustomEventTrigger", 3);
        OnTrigger(c, "Jump", 0.2f).Behaviour<EnemyJumpStartBehavior>().Event(0.05f, "Jump").Then("In Air");
        c.State("In Air", 0.1f).Until("IsGrounded", true, "Land");
        c.State("Land", 0.2f).Behaviour<EnemyJumpEndBehavior>().Then("Idle");
        FromAny(c, "Dive Downwards", 0.4f).Behaviour<EnemyAttackBehaviour>();
        FromAny(c, "Angle Dive", 0.4f).Behaviour<EnemyAttackBehaviour>();
        OnBool(c, "Diving Attack", 0.05f).Until("Diving Attack", false, "Dive Land");
        c.State("Dive Land", 0.6f).Behaviour<EnemyAttackBehaviour>().Event(0f, "CustomEventTrigger", 0).Event(0.1f, "CustomEventTrigger", 7).Then("Idle");
        Attack(c, "Turn to Ball", 0.5f).Then("Ball");
        c.State("Ball", 0.1f).Event(0f, "EnableAttackColliderObject", 1);
        FromAny(c, "Ball Attack Done", 0.5f).Behaviour<EnemyAttackBehaviour>().Event(0f, "DisableAttackColliderObject", 1);
        FromAny(c, "Flinch", 0.5f).Behaviour<EnemyFlinchBehaviour>();
        return c;
    }

    /// <summary>
    /// Samurai: the two-slash combo (hitbox 0), and its spin slash once enabled, the jump back, thunder (custom events
    /// 4 and 0), the lightning dive, and the invisible jump into the teleport slashes.
    /// </summary>
    static RuntimeAnimatorController SamuraiController()
    {
        var c = new RuntimeAnimatorController();
        Attack(c, "Forward Slash", 0.5f).Event(0.1f, "PushForward", 1000f).Hitbox(0.2f, 0.4f).Then("Slash 2");
        c.State("Slash 2", 0.5f).Behaviour<EnemyAttackBehaviour>().Hitbox(0.2f, 0.4f).Then("Idle").To("Spin Slash").AtEnd().When("Spin Slash Enabled");
        c.State("Spin Slash", 0.6f).Behaviour<EnemyAttackBehaviour>().Hitbox(0.2f, 0.5f).Then("Idle");
        Attack(c, "Jump Back", 0.5f).Event(0.05f, "PushForward", -1500f);
        Attack(c, "Call Thunder", 1.2f).Event(0.2f, "CustomEventTrigger", 4).Event(0.5f, "CustomEventTrigger", 0);
        Attack(c, "Lightning Dive", 0.8f).Event(0.2f, "CustomEventTrigger", 2).Event(0.3f, "SetGravity", 3).Event(0.3f, "PushDown", 3000f).Hitbox(0.5f, 0.7f);
        Attack(c, "Jump Invisible", 0.4f);
        Attack(c, "Teleport Slash Diagonal", 0.4f).Hitbox(0.1f, 0.3f);
        Attack(c, "Teleport Slash Forward", 0.4f).Hitbox(0.1f, 0.3f);
        Attack(c, "Teleport Slash Down", 0.5f).Event(0.1f, "SetGravity", 3).Event(0.1f, "PushDown", 3000f).Hitbox(0.2f, 0.4f);
        FromAny(c, "Flinch", 0.5f).Behaviour<EnemyFlinchBehaviour>();
        return c;
    }

    /// <summary>
    /// The Angel's two body animators (otherAnimators 0 and 1, taking turns being shown; events through
    /// EnemyBaseHelper): the body's slash, spear rain, spread and front spears (custom events 0–2) and the downward
    /// thrust until it lands; the spear's held thrust (hitbox 1), second thrust and giant spear (custom event 3).
    /// </summary>
    static RuntimeAnimatorController[] AngelControllers()
    {
        var body = new RuntimeAnimatorController();
        Attack(body, "Slash Right", 0.8f).PartHitbox(0.3f, 0.5f);
        Attack(body, "Spear Rain", 1f).Event(0.5f, "TriggerCustomEvent", 0);
        Attack(body, "Spear Spread", 1f).Event(0.5f, "TriggerCustomEvent", 1);
        Attack(body, "Front Spears", 1f).Event(0.5f, "TriggerCustomEvent", 2);
        Attack(body, "Downward Thrust", 0.4f).Then("Thrust Fall");
        body.State("Thrust Fall", 0.1f).Behaviour<EnemyAttackBehaviour>().Event(0f, "PushDown", 40f).Event(0f, "EnableAttackCollider", 0).Until("IsGrounded", true, "Thrust Land");
        body.State("Thrust Land", 0.5f).Behaviour<EnemyAttackBehaviour>().Event(0.3f, "DisableAttackCollider", 0).Then("Idle");
        FromAny(body, "Flinch", 0.5f);
        var spear = new RuntimeAnimatorController();
        Attack(spear, "Spear Thrust", 0.1f).Event(0f, "EnableAttackCollider", 1).Then(null);
        Attack(spear, "Spear Thrust 2", 0.8f).PartHitbox(0.3f, 0.5f, 1);
        Attack(spear, "Summon Giant Spear", 1f).Event(0.5f, "TriggerCustomEvent", 3);
        return new[] { body, spear };
    }

    /// <summary>
    /// The Overlord's two body animators (otherAnimators 0 for patterns 1 and 2, 1 for 3 and 4; events through
    /// EnemyBaseHelper): eyeballs, lasers, teleport, waves and bounces; then twin eyeballs, eyeball rain, the giant
    /// eyeball, flame pillars, the eyeball sea and the giant laser that lasts to the end.
    /// </summary>
    static RuntimeAnimatorController[] OverlordControllers()
    {
        var eye = new RuntimeAnimatorController();
        Attack(eye, "Eyeballs Forward", 1.5f).Event(0.2f, "TriggerCustomEvent", 0).Event(0.8f, "TriggerCustomEvent", 1).Event(1.2f, "TriggerCustomEvent", 2);
        Attack(eye, "Laser Steady", 1f);
        Attack(eye, "Laser Forward", 2f).Event(0.2f, "TriggerCustomEvent", 6).Event(1.8f, "TriggerCustomEvent", 7);
        Attack(eye, "Teleport", 1f).Event(0.4f, "TriggerCustomEvent", 8);
        Attack(eye, "Laser Spinning", 1.5f).Event(0.4f, "TriggerCustomEvent", 3);
        Attack(eye, "Wavy", 1.5f).Event(0.4f, "TriggerCustomEvent", 5);
        Attack(eye, "Bounce", 0.8f).Event(0.4f, "TriggerCustomEvent", 4);
        FromAny(eye, "Flinch", 0.5f);
        var giant = new RuntimeAnimatorController();
        Attack(giant, "Twin Eyeballs", 2f).Event(0.3f, "TriggerCustomEvent", 13).Event(1.8f, "TriggerCustomEvent", 14);
        Attack(giant, "Summon Eyeball Rain", 3f).Event(0.3f, "TriggerCustomEvent", 9).Event(2.8f, "TriggerCustomEvent", 10);
        Attack(giant, "Giant Eyeball", 1.2f).Event(0.3f, "TriggerCustomEvent", 11).Event(0.9f, "TriggerCustomEvent", 12);
        Attack(giant, "Flame Pillar", 1f).Event(0.4f, "TriggerCustomEvent", 8);
        Attack(giant, "Initial Eyeball Sea", 1f);
        Attack(giant, "Giant Laser", 0.1f).Then(null);
        FromAny(giant, "Flinch", 0.5f);
        return new[] { eye, giant };
    }

    /// <summary>
    /// Darkest Echo: rush, uppercut and flying kick (hitbox 0) with their landings, spin, backstep, multipunch,
    /// teleport, yoyo, laser and spears (custom events 2–6), shadow hands and barrages (projectile 0), the dive
    /// (custom event 7) and the shockwave.
    /// </summary>
    static RuntimeAnimatorController DarkestEchoController()
    {
        var c = new RuntimeAnimatorController();
        Attack(c, "RushAttack", 0.8f).Event(0.1f, "PushForward", 60f).Hitbox(0.2f, 0.6f);
        Attack(c, "UpperCut", 0.5f).Event(0.15f, "JumpVertical").Hitbox(0.1f, 0.4f).Then("Rising");
        c.State("Rising", 0.1f).Until("IsGrounded", true, "Landing");
        FromAny(c, "FlyingKick", 0.5f).Behaviour<EnemyAttackBehaviour>().Event(0.1f, "CustomEventTrigger", 1).Event(0.3f, "CustomEventTrigger", 0).Event(0.3f, "EnableAttackColliderObject", 0).Then("Kick Fall");
        c.State("Kick Fall", 0.1f).Until("IsGrounded", true, "Landing");
        c.State("Landing", 0.3f).Behaviour<EnemyJumpEndBehavior>().Event(0f, "SetGravity", 4).Then("Idle");
        Attack(c, "SpinAttack", 1f).Event(0.2f, "PushForward", 60f).Hitbox(0.2f, 0.8f);
        Attack(c, "Backstep", 0.5f).Event(0.1f, "PushForward", -40f);
        Attack(c, "Multipunch", 1f).Event(0.4f, "CustomEventTrigger", 2).Hitbox(0.4f, 0.9f);
        Attack(c, "Teleport", 0.6f).Event(0.4f, "CustomEventTrigger", 3);
        Attack(c, "YoyoProjectile", 0.8f).Event(0.4f, "CustomEventTrigger", 4);
        Attack(c, "ShootLaser", 1f).Event(0.4f, "CustomEventTrigger", 5);
        Attack(c, "SpawnSpears", 1f).Event(0.4f, "CustomEventTrigger", 6);
        Attack(c, "ShadowHands", 1f).Event(0.4f, "SpawnProj", 0);
        Attack(c, "ProjectileBarrage", 1.5f).Event(0.3f, "SpawnProj", 0).Event(0.7f, "SpawnProj", 0).Event(1.1f, "SpawnProj", 0);
        Attack(c, "IsDiveAttack", 0.4f).Event(0.3f, "CustomEventTrigger", 7).Event(0.3f, "EnableAttackColliderObject", 0).Then("Diving");
        c.State("Diving", 0.1f).Until("IsGrounded", true, "Landing");
        Attack(c, "ShockwaveAttack", 1f).Event(0.2f, "PushDown", 60f).Event(0.5f, "SpawnProj", 0);
        FromAny(c, "IsFlinch", 0.5f).Behaviour<EnemyFlinchBehaviour>();
        return c;
    }

    /// <summary>
    /// The Creator's body and casting animators (otherAnimators 0 and 1; events through EnemyBaseHelper): melee
    /// (hitboxes 0–3), the dive (hitbox 1), the walking headbutt (hitbox 4) until it ends, the magic and hadouken
    /// (custom event 1, then 0 and 3–7); its casts (StartCastN, held while IsCastingN, then EndCastN).
    /// </summary>
    static RuntimeAnimatorController[] CreatorControllers()
    {
        var body = new RuntimeAnimatorController();
        string[] melee = { "Chop", "Kick", "Headbutt", "Smack" };
        for (int i = 0; i < melee.Length; i++)
            Attack(body, melee[i], 0.8f).PartHitbox(0.3f, 0.6f, i);
        Attack(body, "Dive", 1f).Event(0.2f, "PushTowardEnemyPosition", 20f).PartHitbox(0.3f, 0.8f, 1).Event(0.8f, "ZeroVelocity");
        Attack(body, "StartWalkingHeadbutt", 0.5f).Event(0.4f, "TriggerCustomEvent", 2).Event(0.4f, "EnableAttackCollider", 4).Then("Headbutt Walk");
        body.State("Headbutt Walk", 0.1f).Behaviour<EnemyAttackBehaviour>();
        FromAny(body, "EndWalkingHeadButt", 0.5f).Behaviour<EnemyAttackBehaviour>();
        string[] magic = { "Magic1", "Magic2", "Magic3", "Magic4", "Magic5", "Hadouken" };
        int[] magicEvent = { 0, 4, 5, 7, 6, 3 };
        for (int i = 0; i < magic.Length; i++)
            Attack(body, magic[i], 1.2f).Event(0.2f, "TriggerCustomEvent", 1).Event(0.6f, "TriggerCustomEvent", magicEvent[i]);
        FromAny(body, "Flinch", 0.5f);
        var caster = new RuntimeAnimatorController();
        AnimatorTransition castEnd = caster.State("Casting", 0.1f).Then(null).To("Idle").AtEnd();
        for (int n = 1; n <= 5; n++)
        {
            castEnd.When("IsCasting" + n, false);
            Attack(caster, "StartCast" + n, 1f).Event(0.3f, "TriggerCustomEvent", 1).Event(0.6f, "TriggerCustomEvent", 0).Then("Casting");
            FromAny(caster, "EndCast" + n, 0.5f).Behaviour<EnemyAttackBehaviour>();
        }
        FromAny(caster, "Flinch", 0.5f);
        return new[] { body, caster };
    }

    /// <summary>The Archer (story): shots (custom events 0, 1, 4), jumps and air shots (2, 3), roll and jump back.</summary>
    static RuntimeAnimatorController ArcherEnemyController()
    {
        var c = new RuntimeAnimatorController();
        Attack(c, "IsAttack1", 0.6f).Event(0.3f, "CustomEventTrigger", 0);
        Attack(c, "IsAttack2", 0.8f).Event(0.4f, "CustomEventTrigger", 1);
        Attack(c, "IsAttack3", 1.2f).Event(0.8f, "CustomEventTrigger", 4);
        OnTrigger(c, "IsJump", 0.3f);
        FromAny(c, "IsDoubleJump", 0.3f);
        FromAny(c, "IsAirAttack", 0.5f).Behaviour<EnemyAttackBehaviour>().Event(0.2f, "CustomEventTrigger", 2);
        FromAny(c, "IsAttack2Air", 0.6f).Behaviour<EnemyAttackBehaviour>().Event(0.3f, "CustomEventTrigger", 3);
        Attack(c, "IsRoll", 0.5f);
        Attack(c, "JumpBack", 0.5f);
        return c;
    }

    /// <summary>The Paladin (story): sword swings (hitbox 0), the rising crouch attack, the air slash and the charged shot.</summary>
    static RuntimeAnimatorController PaladinEnemyController()
    {
        var c = new RuntimeAnimatorController();
        Attack(c, "IsAttack1", 0.8f).Hitbox(0.2f, 0.6f);
        Attack(c, "IsAttack2", 0.8f).Hitbox(0.3f, 0.6f, 1);
        Attack(c, "IsCrouchAttack2", 0.9f).Event(0.2f, "JumpVertical").Hitbox(0.3f, 0.7f);
        FromAny(c, "IsAttack2Air", 0.6f).Behaviour<EnemyAttackBehaviour>().Hitbox(0.1f, 0.5f);
        Attack(c, "IsAttack3", 1f).Event(0.5f, "CustomEventTrigger", 0);
        return c;
    }

    /// <summary>The Mage (story): charging, minor and major spells (custom events 0–2) and the teleport (4).</summary>
    static RuntimeAnimatorController MageEnemyController()
    {
        var c = new RuntimeAnimatorController();
        OnTrigger(c, "StartCharging", 0.3f);
        Attack(c, "MinorMagic", 0.8f).Event(0.4f, "CustomEventTrigger", 0);
        Attack(c, "CastMagic", 1f).Event(0.5f, "CustomEventTrigger", 1);
        Attack(c, "CastMagic2", 1.2f).Event(0.6f, "CustomEventTrigger", 2);
        Attack(c, "IsTeleport", 0.6f).Event(0.3f, "CustomEventTrigger", 4);
        return c;
    }

    /// <summary>The Assassin (story): the combo (hitbox 0), the lunge, the backstep and the spin.</summary>
    static RuntimeAnimatorController AssassinEnemyController()
    {
        var c = new RuntimeAnimatorController();
        Attack(c, "IsAttack1", 0.5f).Hitbox(0.1f, 0.4f);
        Attack(c, "Chain2", 0.5f).Hitbox(0.1f, 0.4f);
        Attack(c, "IsAttack2", 0.8f).Event(0.1f, "PushForward", 25f).Event(0.5f, "ZeroVelocity").Hitbox(0.2f, 0.6f);
        Attack(c, "Backstep", 0.5f).Event(0.1f, "PushForward", -20f).Event(0.4f, "ZeroVelocity");
        Attack(c, "Spin", 1f).Event(0.1f, "PushForward", 25f).Event(0.6f, "ZeroVelocity").Hitbox(0.2f, 0.9f);
        return c;
    }

    /// <summary>The Merchant (story): stabs and slams (hitbox 0), the charge (custom event 0, hitbox 1) until it ends, the jump and the stabbing.</summary>
    static RuntimeAnimatorController MerchantEnemyController()
    {
        var c = new RuntimeAnimatorController();
        Attack(c, "Stab", 0.8f).Hitbox(0.3f, 0.6f);
        Attack(c, "Slam", 1f).Hitbox(0.5f, 0.8f);
        Attack(c, "TripleSlam", 1.5f).Hitbox(0.3f, 1.3f);
        Attack(c, "Stomp", 1f).Hitbox(0.5f, 0.8f);
        Attack(c, "ChargeAttack", 0.5f).Event(0.4f, "CustomEventTrigger", 0).Event(0.4f, "EnableAttackColliderObject", 1).Then("Charging");
        c.State("Charging", 0.1f).Behaviour<EnemyAttackBehaviour>();
        FromAny(c, "ChargingEnd", 0.6f).Behaviour<EnemyAttackBehaviour>().Event(0f, "DisableAttackColliderObject", 1);
        OnTrigger(c, "Jump", 0.3f).Event(0.1f, "JumpVertical");
        FromAny(c, "StartStabbing", 0.5f).Behaviour<EnemyAttackBehaviour>().Event(0.3f, "CustomEventTrigger", 1);
        return c;
    }
}
