using System;
using Anima2D;
using UnityEngine;

/// <summary>
/// What one boss needs beyond the common parts: its pattern count, phase health, the highest
/// round-robin audio index its code plays, the array lengths its states index, and extras. The per-boss methods in
/// BossBuilder.Levels0To6.cs and BossBuilder.Levels7To12.cs fill one of these.
/// </summary>
public class BossSpec
{
    public string name;
    public EnemyBase.BOSSENEMIES type;
    public int phases = 1;
    public float phaseHP = 400f;
    /// <summary>Highest PlayRoundRobin* index its code plays (the boss's AudioSource then needs index + 1 entries).</summary>
    public int roundRobin = 10;
    public float moveSpeed = 4f;
    public Vector2 bodySize = new Vector2(3f, 3f);
    public bool flying;
    public bool isInversedSprite;

    public int attackColliders = 2;
    /// <summary>
    /// How far each hitbox (by index; the last value for the rest) reaches in front of the boss's centre: the distance
    /// from which its code starts the attack that swings it, less the hero's half width and the ground the attack
    /// itself covers.
    /// </summary>
    public float[] reach = { 3f };
    /// <summary>
    /// How tall its hitboxes are, from a unit below its centre line at y 1: 2 meets a hero level with it, and each unit
    /// below or above it from which its code starts an attack adds 2.
    /// </summary>
    public float height = 2f;
    public int projectilePositions = 2;
    public int customForces = 1;
    public int loopingSources = 1;
    public int otherParticleSystems = 1;
    public int otherColliders;
    public int otherGameObjects;
    public int otherAnimators;
    public int otherSpriteRenderers;
    public int otherPositions;
    public int myColors;
    public int customBools = 1;
    public int customProjectileSpeeds;
    public int enemyHitSpots;
    public int spriteMeshInstances;
    public int effectsParticleSystems;
    public int decals = 1;

    /// <summary>Rain spawner this boss's EnemyData points at (spawnerID), built in the level.</summary>
    public string spawnerID = "";
    /// <summary>What its rain spawner drops (a pooled name), and whether that is FallingDebris.</summary>
    public string rainProjectile = Pool.RainProjectile;
    public bool rainIsDebris;
    /// <summary>Other spawner IDs its states look up by name (EnemyBase.GetMakeRainSpawner); these shoot from the side.</summary>
    public string[] otherSpawnerIDs = new string[0];

    /// <summary>
    /// Its animator's controller (the states its code triggers, their behaviours and animation events), and those of
    /// its body parts' animators (otherAnimators), whose events go through an EnemyBaseHelper.
    /// </summary>
    public RuntimeAnimatorController controller = new RuntimeAnimatorController();
    public RuntimeAnimatorController[] otherControllers = new RuntimeAnimatorController[0];

    /// <summary>Anything else on the built boss.</summary>
    public Action<EnemyBase> extras;
}

/// <summary>
/// Builds a boss as the level scene holds it: EnemyBase on a root object tagged "Enemy" with Animator (its controller),
/// Rigidbody2D, a solid collider, AudioSource with the round-robin clips, an EnemyData asset, ground points, a
/// Detection trigger at grandchild depth, hitbox children (EnemyAttackCollider), projectile positions, the arrays its
/// states index, phases and phase health. The per-boss settings and controllers are in BossBuilder.Levels0To6.cs and
/// BossBuilder.Levels7To12.cs.
/// </summary>
public static partial class BossBuilder
{
    public static BossSpec Spec(GameDataManager.BOSSES boss)
    {
        switch (boss)
        {
            case GameDataManager.BOSSES.Wolf: return Wolf();
            case GameDataManager.BOSSES.SlimeKing: return SlimeKing();
            case GameDataManager.BOSSES.Minotaur: return Minotaur();
            case GameDataManager.BOSSES.Reaper: return Reaper();
            case GameDataManager.BOSSES.Golem: return Golem();
            case GameDataManager.BOSSES.SandWorm: return SandWorm();
            case GameDataManager.BOSSES.Goblin: return Goblin();
            case GameDataManager.BOSSES.Mushroom: return Mushroom();
            case GameDataManager.BOSSES.Samurai: return Samurai();
            case GameDataManager.BOSSES.Angel: return Angel();
            case GameDataManager.BOSSES.Overlord: return Overlord();
            case GameDataManager.BOSSES.DarkestEcho: return DarkestEcho();
            case GameDataManager.BOSSES.Creator: return Creator();
            case GameDataManager.BOSSES.ArcherEnemy: return ArcherEnemy();
            case GameDataManager.BOSSES.PaladinEnemy: return PaladinEnemy();
            case GameDataManager.BOSSES.MageEnemy: return MageEnemy();
            case GameDataManager.BOSSES.AssassinEnemy: return AssassinEnemy();
            case GameDataManager.BOSSES.MerchantEnemy: return MerchantEnemy();
        }
        throw new ArgumentException("No boss builder for " + boss);
    }

    /// <summary>
    /// The boss of that kind, at the level's enemy start (shifted by offset, as in the hub).
    /// </summary>
    public static EnemyBase Build(GameDataManager.BOSSES boss, Vector3 offset)
    {
        return Build(Spec(boss), LevelScene.EnemyStart + offset);
    }

    /// <summary>
    /// An ally fighting beside the hero (a hero's EnemyBase with playerAlly): on the "PlayerAlly" layer, where the
    /// boss's hits reach it, with hitboxes that hurt the boss (AttackCollider from a player ally).
    /// </summary>
    public static EnemyBase Ally(GameDataManager.BOSSES kind, Vector3 position)
    {
        return Build(Spec(kind), position, true);
    }

    public static EnemyBase Build(BossSpec spec, Vector3 position, bool ally = false)
    {
        LevelScene.Layers.Register();
        GameObject root = Ui.Obj(spec.name + (ally ? " (Ally)" : ""));
        root.tag = "Enemy";
        root.layer = ally ? LevelScene.Layers.PlayerAlly : LevelScene.Layers.Enemy;
        Transform t = root.transform;
        t.position = position;

        root.AddComponent<Animator>().runtimeAnimatorController = spec.controller;
        var body = root.AddComponent<Rigidbody2D>();
        body.gravityScale = spec.flying ? 0f : 3f;
        body.freezeRotation = true;
        var box = root.AddComponent<BoxCollider2D>();
        box.size = spec.bodySize;
        box.offset = new Vector2(0f, spec.bodySize.y / 2f);
        var audio = root.AddComponent<AudioSource>();
        audio.playOnAwake = false;
        var renderer = Ui.Add<SpriteRenderer>("Body", t);
        renderer.sprite = Ui.Sprite();

        var enemy = root.AddComponent<EnemyBase>();
        enemy.playerAlly = ally;
        enemy.playerAllyName = ally ? spec.name : "";
        enemy.BossType = spec.type;
        enemy.enemyData = Data(spec);
        enemy.isOnHold = true;
        enemy.isInversedSprite = spec.isInversedSprite;
        // Drawn facing right (scale +1): hitboxes and projectile positions lie to its right.
        LevelScene.SetField(enemy, "facingRight", true);
        enemy.phases = spec.phases;
        enemy.phaseHPs = Ui.Many(spec.phases, i => spec.phaseHP);
        enemy.maxHealth = spec.phaseHP;
        enemy.currentHealth = spec.phaseHP;
        enemy.minDamage = 8f;
        enemy.maxDamage = 12f;
        enemy.moveSpeed = spec.moveSpeed;
        enemy.useFalling = !spec.flying;
        enemy.affectedByStatusEffects = true;
        enemy.statusEffectParticles = Ui.Many(2, i => LevelScene.Particle("Status Effect " + i, t));
        enemy.walkGroundEffect = LevelScene.Particle("Walk Smoke", t);
        enemy.jumpGroundEffect = LevelScene.Particle("Jump Smoke", t);
        enemy.effectsParticleSystems = Ui.Many(spec.effectsParticleSystems, i => LevelScene.Particle("Effect " + i, t));

        // Ground points at the feet; the Detection trigger two levels down (Detection reads transform.parent.parent).
        LevelScene.SetField(enemy, "groundPoints", new[] { Point("Ground Point", t, new Vector3(0f, 0f, 0f)) });
        // It stands on the floor only: the bodies of bosses and allies pass the platforms (LevelScene.Arena).
        LevelScene.SetField(enemy, "groundMask", (LayerMask)(1 << LevelScene.Layers.Level));
        LevelScene.SetField(enemy, "groundRadius", 0.25f);
        Transform sensors = Ui.Obj("Sensors", t).transform;
        var detection = Ui.Add<CircleCollider2D>("Detection", sensors);
        detection.isTrigger = true;
        detection.radius = 60f;
        detection.gameObject.AddComponent<Detection>();

        // Hitboxes that animation events switch on (EnableAttackColliderObject); each switches itself off in Start.
        Transform hitboxes = Ui.Obj("Hitboxes", t).transform;
        enemy.attackColliders = Ui.Many(spec.attackColliders, i =>
        {
            float reach = spec.reach[Math.Min(i, spec.reach.Length - 1)];
            return ally ? AllyHitbox("Hitbox " + i, hitboxes, enemy, reach) : Hitbox("Hitbox " + i, hitboxes, reach, spec.height);
        });

        enemy.projectileNames = Ui.Many(Math.Max(spec.projectilePositions, 1), i => Pool.EnemyProjectile);
        enemy.projectilePositions = Ui.Many(spec.projectilePositions, i => Point("Projectile Position " + i, t, new Vector3(1.5f, 1f + 0.2f * i, 0f)));
        enemy.projectileRotations = new float[enemy.projectilePositions.Length];
        enemy.customProjectileSpeeds = Ui.Many(spec.customProjectileSpeeds, i => new Vector2(10f, 0f));
        LevelScene.SetField(enemy, "animatedParticleObject", Ui.Many(2, i => Ui.Obj("Animated Particle " + i, t, false)));
        LevelScene.SetField(enemy, "decalSpawnNames", Ui.Many(spec.decals, i => Pool.BossDecal));
        LevelScene.SetField(enemy, "decalSpawnPositions", Ui.Many(spec.decals, i => Point("Decal Position " + i, t, Vector3.zero)));
        LevelScene.SetField(enemy, "flashEffectMaterial", Ui.Material("Flash"));
        LevelScene.SetField(enemy, "defaultSpriteMaterial", Ui.Material("Sprite"));

        enemy.otherPositions = Ui.Many(spec.otherPositions, i => new Vector3(-10f + 20f * i, 4f, 0f));
        enemy.myColors = Ui.Many(spec.myColors, i => Color.white);
        // Body parts that its code switches on and off by their collider's enabled: their objects stay active.
        enemy.otherColliders = Ui.Many(spec.otherColliders, i =>
        {
            GameObject part = Hitbox("Other Collider " + i, hitboxes);
            part.GetComponent<EnemyAttackCollider>().disableOnStart = false;
            var collider = part.GetComponent<Collider2D>();
            collider.enabled = false;
            return collider;
        });
        enemy.otherParticleSystems = Ui.Many(spec.otherParticleSystems, i => LevelScene.Particle("Particle " + i, t));
        enemy.otherSpriteRenderers = Ui.Many(spec.otherSpriteRenderers, i => Sprite("Other Sprite " + i, t));
        enemy.otherSprites = Ui.Sprites(2);
        enemy.spriteMeshInstanceReferences = Ui.Many(spec.spriteMeshInstances, i => Ui.Add<SpriteMeshInstance>("Sprite Mesh " + i, t));
        enemy.otherGameObjects = Ui.Many(spec.otherGameObjects, i => Ui.Obj("Other Object " + i, t, false));
        enemy.otherAnimators = Ui.Many(spec.otherAnimators, i =>
        {
            var other = Ui.Add<Animator>("Other Animator " + i, t);
            other.runtimeAnimatorController = i < spec.otherControllers.Length ? spec.otherControllers[i] : new RuntimeAnimatorController();
            other.gameObject.AddComponent<EnemyBaseHelper>();
            return other;
        });
        enemy.customForces = Ui.Many(spec.customForces, i => new Vector2(300f, 300f));
        enemy.customBools = new bool[spec.customBools];
        enemy.enemyHitSpots = Ui.Many(spec.enemyHitSpots, i => HitSpot("Hit Spot " + i, t, enemy));
        // The body as arrows see it: they hurt bosses only through hit spots; melee and other shots hit the body.
        var hurtbox = HitSpot("Hurtbox", t, enemy).GetComponent<BoxCollider2D>();
        hurtbox.size = spec.bodySize;
        hurtbox.offset = box.offset;
        enemy.shadowObjects = new[] { Shadow(spec, root) };

        enemy.audioClips = Ui.Clips(spec.name, 4);
        LevelScene.SetField(enemy, "roundRobinAudioClips", Ui.Many(spec.roundRobin + 1, i => new RoundRobinAudio { name = spec.name + " " + i, audioClips = Ui.Clips(spec.name + " " + i, 2) }));
        enemy.loopingSources = Ui.Many(spec.loopingSources, i => Ui.Source("Loop " + i, t));

        if (spec.extras != null)
            spec.extras(enemy);
        return enemy;
    }

    static EnemyData Data(BossSpec spec)
    {
        var data = ScriptableObject.CreateInstance<EnemyData>();
        data.name = spec.name + " Data";
        data.startWaitTimer = 1f;
        data.bossScore = 1000f;
        data.bossGold = 100f;
        // The bosses' code keeps them within 16 units of the arena's centre (their charges turn past 15.5).
        data.clampMinPosition = new Vector2(-16f, -1f);
        data.clampMaxPosition = new Vector2(16f, 20f);
        data.jumpForce = 1200f;
        data.forwardJumpForce = 400f;
        data.jumpTimer = 3f;
        data.idleDuration = 1f;
        data.patrolDuration = 3f;
        data.meleeAttackCooldowns = new[] { 1.5f, 2f, 2.5f };
        data.meleeAttackRange = 4f;
        data.rangedAttackCooldowns = new[] { 2f, 3f, 4f };
        data.rangedAttackRange = 14f;
        data.attackRest = true;
        data.attackRestDuration = 1f;
        data.avoidanceRange = 2f;
        data.isFlying = spec.flying;
        data.makeRainCooldown = 6f;
        data.makeRainDelay = 0.3f;
        data.makeRainSpawnAmount = 5;
        data.isHorizontalMakeRain = true;
        data.spawnerID = spec.spawnerID;
        return data;
    }

    /// <summary>
    /// The rain spawners of the level's boss (found by spawnerID or GetMakeRainSpawner), with warning markers: the
    /// boss's own rain falls from above, the others shoot in from the left side.
    /// </summary>
    public static void Spawners(Transform levelRoot, GameDataManager.BOSSES boss)
    {
        BossSpec spec = Spec(boss);
        if (spec.spawnerID != "")
            Spawner(levelRoot, spec.spawnerID, false, spec.rainProjectile, spec.rainIsDebris);
        foreach (string id in spec.otherSpawnerIDs)
            Spawner(levelRoot, id, true, Pool.RainProjectile, false);
    }

    static ProjectileSpawner Spawner(Transform levelRoot, string id, bool fromSide, string projectile, bool debris)
    {
        var spawner = Ui.Add<ProjectileSpawner>("Projectile Spawner " + id, levelRoot);
        spawner.transform.position = fromSide ? new Vector3(-LevelScene.ArenaHalfWidth, 0f, 0f) : new Vector3(0f, 14f, 0f);
        spawner.projectileSpawnerID = id;
        spawner.projectileNames = new[] { projectile };
        // x range of a fall from above, y range of a shot from the side.
        spawner.minValue = new Vector2(-LevelScene.ArenaHalfWidth + 2f, 1f);
        spawner.maxValue = new Vector2(LevelScene.ArenaHalfWidth - 2f, 6f);
        spawner.hasProjectileMarker = true;
        spawner.isFallingDebris = debris;
        spawner.projectileMarkerName = fromSide ? "Projectile Marker Side" : "Projectile Marker";
        spawner.markerOffset = new Vector2(0f, 0.5f);
        spawner.spawnedExtraObjectName = Pool.HitEffect;
        return spawner;
    }

    /// <summary>A hitbox reaching that far in front of the boss (its slash or thrust).</summary>
    static GameObject Hitbox(string name, Transform parent, float reach = 3f, float height = 2f)
    {
        GameObject hitbox = Ui.Obj(name, parent);
        hitbox.tag = "EnemyAttackCollider";
        Ui.TriggerBox(hitbox, new Vector2(reach, height)).offset = new Vector2(reach / 2f, 1f);
        var hit = hitbox.AddComponent<EnemyAttackCollider>();
        hit.hitEffectObject = Pool.HitEffect;
        hit.audioClips = new AudioClip[0];
        hit.roundRobinAudioClips = new RoundRobinAudio[0];
        return hitbox;
    }

    static GameObject AllyHitbox(string name, Transform parent, EnemyBase ally, float reach)
    {
        GameObject hitbox = Ui.Obj(name, parent);
        Ui.TriggerBox(hitbox, new Vector2(reach, 2f)).offset = new Vector2(reach / 2f, 1f);
        var hit = hitbox.AddComponent<AttackCollider>();
        hit.isParentPlayer = false;
        hit.isFromPlayerAlly = true;
        hit.playerAllyEnemyBase = ally;
        hit.hitEffectObject = Pool.HitEffect;
        hit.criticalEffectObject = Pool.CriticalEffect;
        hit.audioClips = new AudioClip[0];
        hit.roundRobinAudioClips = new RoundRobinAudio[0];
        return hitbox;
    }

    // ---- controllers: the states a boss's code triggers, as its animator controller asset holds them ----

    /// <summary>A state entered from Idle when its trigger is set, back to Idle at its clip's end.</summary>
    static AnimatorState OnTrigger(RuntimeAnimatorController c, string trigger, float length)
    {
        c.State("Idle").To(trigger).When(trigger);
        return c.State(trigger, length).Then("Idle");
    }

    /// <summary>An attack (EnemyAttackBehaviour: Attack while it plays, the pattern told when it ends) on a trigger.</summary>
    static AnimatorState Attack(RuntimeAnimatorController c, string trigger, float length)
    {
        return OnTrigger(c, trigger, length).Behaviour<EnemyAttackBehaviour>();
    }

    /// <summary>A state entered from Idle while the bool is true, back to Idle at its clip's end.</summary>
    static AnimatorState OnBool(RuntimeAnimatorController c, string boolName, float length)
    {
        c.State("Idle").To(boolName).When(boolName);
        return c.State(boolName, length).Then("Idle");
    }

    /// <summary>A state entered from any other state when its trigger is set, back to Idle at its clip's end.</summary>
    static AnimatorState FromAny(RuntimeAnimatorController c, string trigger, float length)
    {
        c.AnyState(trigger).When(trigger);
        return c.State(trigger, length).Then("Idle");
    }

    /// <summary>A state that plays until the bool has that value, then goes on to the next state.</summary>
    static AnimatorState Until(this AnimatorState state, string boolName, bool value, string next)
    {
        state.To(next).AtEnd().When(boolName, value);
        return state.Then(null);
    }

    /// <summary>An attack clip's hitbox: switched on at one time and off at another (as the boss's events name them).</summary>
    static AnimatorState Hitbox(this AnimatorState state, float on, float off, int index = 0)
    {
        return state.Event(on, "EnableAttackColliderObject", index).Event(off, "DisableAttackColliderObject", index);
    }

    /// <summary>The same on a body part's animator, whose events go through its EnemyBaseHelper.</summary>
    static AnimatorState PartHitbox(this AnimatorState state, float on, float off, int index = 0)
    {
        return state.Event(on, "EnableAttackCollider", index).Event(off, "DisableAttackCollider", index);
    }

    static Transform Point(string name, Transform parent, Vector3 localPosition)
    {
        Transform point = Ui.Obj(name, parent).transform;
        point.localPosition = localPosition;
        return point;
    }

    static SpriteRenderer Sprite(string name, Transform parent)
    {
        var sprite = Ui.Add<SpriteRenderer>(name, parent);
        sprite.sprite = Ui.Sprite();
        return sprite;
    }

    static EnemyHitSpot HitSpot(string name, Transform parent, EnemyBase enemy)
    {
        GameObject spot = Ui.Obj(name, parent);
        spot.tag = "EnemyHitSpot";
        Ui.TriggerBox(spot, new Vector2(1f, 1f));
        var hitSpot = spot.AddComponent<EnemyHitSpot>();
        hitSpot.enemyBase = enemy;
        hitSpot.spriteRenderers = new[] { Sprite("Sprite", spot.transform) };
        hitSpot.spriteMeshInstanceRenderers = new SpriteMeshInstance[0];
        hitSpot.defaultSpriteMaterial = Ui.Material("Sprite");
        hitSpot.flashEffectMaterial = Ui.Material("Flash");
        hitSpot.audioClips = new AudioClip[0];
        hitSpot.roundRobinAudioClips = new RoundRobinAudio[0];
        return hitSpot;
    }

    /// <summary>The boss's ground shadow (a scene root, following the boss); the Creator's starts hidden.</summary>
    static ShadowObject Shadow(BossSpec spec, GameObject boss)
    {
        var shadow = Ui.Add<ShadowObject>(spec.name + " Shadow", null, spec.type != EnemyBase.BOSSENEMIES.Creator);
        shadow.gameObject.AddComponent<SpriteRenderer>().sprite = Ui.Sprite();
        shadow.parentObject = boss.transform;
        shadow.groundMask = LevelScene.Layers.Ground;
        shadow.maxDistance = 30f;
        shadow.maxShadowDistance = 3f;
        shadow.parentToShadowOffset = 1f;
        shadow.shadowOffset = new Vector2(0f, 0.05f);
        return shadow;
    }
}
