using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// A level's ObjectPooler and its prefabs: one inactive template per name the code asks for (GetObject literals,
/// the names passed to the spawn helpers, and the names the builders put in projectileNames, decalSpawnNames,
/// hitEffectObject ...), each carrying the component its callers read.
/// </summary>
public static class Pool
{
    /// <summary>Generic names the builders put in name fields (boss projectileNames, hit effects, rain).</summary>
    public const string EnemyProjectile = "Enemy Projectile";
    public const string RainProjectile = "Rain Projectile";
    public const string FallingRock = "Falling Rock";
    public const string HitEffect = "Hit Effect";
    public const string CriticalEffect = "Critical Effect";
    public const string BossDecal = "Boss Decal";
    public const string ProjectileParticle = "Projectile Particle";

    enum Kind
    {
        EnemyShot,      // EnemyProjectile (moving, hurts the hero)
        EnemyHit,       // EnemyAttackCollider (a hit zone placed by a boss)
        Laser,          // EnemyAttackCollider drawn as a widening line (LaserObjectScript)
        PlayerShot,     // PlayerProjectile
        Arrow,          // PlayerProjectile with isArrow
        PlayerHit,      // AttackCollider (a hit zone placed by the hero or an ally)
        PlayerHitChild, // an effect whose AttackCollider sits on a child
        HeroShield,     // RockShield around the hero
        EnemyShield,    // RockShield around the boss
        AllyShield,     // RockShield around an ally, with its AttackCollider
        Text,           // DamageText
        Marker,         // ProjectileMarker, vertical
        SideMarker,     // ProjectileMarker at the screen side
        Line,           // LineRenderer
        Effect,         // SpawnedDecal with an Animator: shown, then back to the pool
        GroundEffect,   // SpawnedDecal with isGroundFX
        Particle,       // ProjectileParticle
        Debris          // FallingDebris
    }

    static readonly (string name, Kind kind)[] Entries =
    {
        // Texts, markers, lines
        ("Damage Text", Kind.Text), ("Heal Text", Kind.Text),
        ("Projectile Marker", Kind.Marker), ("Projectile Marker Side", Kind.SideMarker),
        ("Broken Line Renderer Red", Kind.Line),

        // Boss projectiles (EnemyProjectile)
        (EnemyProjectile, Kind.EnemyShot), (RainProjectile, Kind.EnemyShot),
        ("Mushroom_Shockwave", Kind.EnemyShot), ("Golem_Shockwave", Kind.EnemyShot), ("Overlord_Shockwave", Kind.EnemyShot),
        ("Worm_Shockwave", Kind.EnemyShot), ("Spear Portal", Kind.EnemyShot), ("Spear Mask", Kind.EnemyShot),
        ("Overlord Pillar", Kind.EnemyShot), ("Holy Spear", Kind.EnemyShot), ("Eyeball Rain Small", Kind.EnemyShot),
        ("Eye Projectile Small", Kind.EnemyShot), ("Trident Projectile", Kind.EnemyShot), ("Poison Explosion", Kind.EnemyShot),
        ("Eye Projectile Curve", Kind.EnemyShot), ("Eye Projectile Curve Left", Kind.EnemyShot),
        ("Eye Projectile Curve Down", Kind.EnemyShot), ("Eye Projectile Curve Down 2", Kind.EnemyShot),
        ("Eye Drop Projectile Large", Kind.EnemyShot), ("Eye Drop Projectile Large 2", Kind.EnemyShot),
        ("Eye Drop Projectile Giant", Kind.EnemyShot), ("Overlord Far Projectile", Kind.EnemyShot),
        ("Eye Sides L", Kind.EnemyShot), ("Eye Sides R", Kind.EnemyShot),
        ("Archer Enemy Charged Attack", Kind.EnemyShot), ("Bubble Shot (enemy)", Kind.EnemyShot),
        ("Creator Function", Kind.EnemyShot), ("Creator Hadouken Projectile", Kind.EnemyShot),
        ("Creator Protocol 1", Kind.EnemyShot), ("Creator Protocol 2", Kind.EnemyShot), ("Creator Protocol 3", Kind.EnemyShot),
        ("DE_Projectile_L", Kind.EnemyShot), ("DE_Projectile_R", Kind.EnemyShot), ("Darkest Echo Spear", Kind.EnemyShot),
        ("Lightning Strike", Kind.EnemyShot), ("Mushroom Spore", Kind.EnemyShot), ("PoisonSpit 2", Kind.EnemyShot),
        ("PoisonSpit- Physics", Kind.EnemyShot), ("PoisonSpit- Physics 2", Kind.EnemyShot), ("PoisonSpit- Physics 3", Kind.EnemyShot),
        ("Worm Tail Projectile", Kind.EnemyShot), ("Spinning Scythe", Kind.EnemyShot),
        ("Archer_Arrow(Enemy)", Kind.EnemyShot), ("Rock Drop (enemy)", Kind.EnemyShot),

        // Boss hit zones (EnemyAttackCollider)
        ("Holy Spear Front", Kind.EnemyHit), ("Explosion(enemy)", Kind.EnemyHit), ("Ice Geyser(enemy)", Kind.EnemyHit),
        ("Giant Spear", Kind.EnemyHit), ("Earth Spike(enemy)", Kind.EnemyHit), ("Creator Beam", Kind.Laser),
        ("Rock Shield(enemy)", Kind.EnemyShield),

        // Hero and ally projectiles (PlayerProjectile)
        ("Archer_Arrow", Kind.Arrow), ("Archer_Arrow_Downward", Kind.Arrow), ("Archer_Arrow_Upward", Kind.Arrow),
        ("Archer_ChargedAttack_Projectile", Kind.PlayerShot), ("Paladin_ChargedAttack_Projectile", Kind.PlayerShot),
        ("Assassin_Projectile", Kind.PlayerShot), ("Fireball", Kind.PlayerShot), ("Fireball - Mage", Kind.PlayerShot),
        ("Bubble Shot", Kind.PlayerShot), ("Wind Projectile", Kind.PlayerShot), ("Rock Drop", Kind.PlayerShot),
        ("Bubble Shot (Ally)", Kind.PlayerShot), ("Rock Drop(Ally)", Kind.PlayerShot),
        ("Archer_ChargedAttack_Projectile(Ally)", Kind.PlayerShot), ("Paladin_ChargedAttack_Projectile(Ally)", Kind.PlayerShot),

        // Hero and ally hit zones (AttackCollider)
        ("Explosion", Kind.PlayerHitChild), ("Ice Geyser", Kind.PlayerHit), ("Ice Geyser(Ally)", Kind.PlayerHit),
        ("Earth Spike", Kind.PlayerHit), ("Earth Spike(Ally)", Kind.PlayerHit), ("Wind Beam", Kind.PlayerHit),
        ("Rock Shield", Kind.HeroShield), ("Rock Shield(Ally)", Kind.AllyShield),

        // Effects and decals (SpawnedDecal)
        (HitEffect, Kind.Effect), (CriticalEffect, Kind.Effect), (BossDecal, Kind.Effect),
        ("GroundFallFX", Kind.GroundEffect), ("Sand Crack", Kind.Effect), ("Goldification Effect", Kind.Effect),
        ("Goldification Shatter", Kind.Effect), ("Geyser Effects", Kind.Effect), ("Overlord Pillar Effect", Kind.Effect),
        ("Poison Spit Effect R", Kind.Effect), ("Poison Spit Effect L", Kind.Effect),
        ("Angel Teleport In", Kind.Effect), ("Angel Teleport Out", Kind.Effect), ("Creator Beam Effect", Kind.Effect),
        ("Creator Teleport In", Kind.Effect), ("Creator Teleport Out", Kind.Effect),
        ("Darkest Echo Teleport In", Kind.Effect), ("Darkest Echo Teleport Out", Kind.Effect),
        ("Overlord Teleport In", Kind.Effect), ("Overlord Teleport Out", Kind.Effect), ("Merchant Impact FX", Kind.Effect),
        ("Blocked", Kind.Effect), ("Impaired", Kind.Effect), ("Stamina+", Kind.Effect), ("Flight", Kind.Effect),

        (ProjectileParticle, Kind.Particle),
        (FallingRock, Kind.Debris)
    };

    /// <summary>Every name the pool holds.</summary>
    public static IEnumerable<string> Names
    {
        get
        {
            foreach (var entry in Entries)
                yield return entry.name;
        }
    }

    public static ObjectPooler Build(Transform levelRoot)
    {
        var pooler = Ui.Add<ObjectPooler>("ObjectPooler", levelRoot);
        Transform prefabs = Ui.Obj("Pooled Prefabs", levelRoot, false).transform;
        var templates = new List<GameObject>();
        foreach (var entry in Entries)
        {
            GameObject template = Ui.Obj(entry.name, prefabs, false);
            Make(template, entry.kind);
            templates.Add(template);
        }
        pooler.pooledPrefabs = templates.ToArray();
        return pooler;
    }

    static void Make(GameObject go, Kind kind)
    {
        switch (kind)
        {
            case Kind.EnemyShot:
            {
                // Each moves as its name and its spawning code show. Rain, the Mage's rock drop and the Overlord's eye
                // drops fall from where they are spawned; its curves fly sideways (the second of a pair and the
                // "Left" one to the left) and bend down; the shots its code pushes (PushTowardPosition,
                // PushUsingForce) or leaves in place (its pillars) move only as pushed, its far eyes fly at the hero
                // once released, its side eyes fly in from their side; the others fly straight on, moved each
                // physics step.
                string name = go.name;
                bool falls = name == RainProjectile || name == "Rock Drop (enemy)" || name.StartsWith("Eye Drop Projectile");
                bool curves = name.StartsWith("Eye Projectile Curve");
                bool pushed = name == "Eye Projectile Small" || name == "Eyeball Rain Small" || name == "Overlord Pillar";
                Body(go, falls || name == "Eyeball Rain Small" ? 2f : curves ? 0.5f : 0f, true);
                go.AddComponent<SpriteRenderer>().sprite = Ui.Sprite();
                var shot = go.AddComponent<global::EnemyProjectile>();
                shot.isPhysicsBased = falls || curves || pushed;
                shot.useAddForce = pushed;
                shot.projectileSpeed = falls || pushed ? Vector2.zero : new Vector2(curves ? 6f : 0.25f, 0f);
                if (curves || name.StartsWith("Eye Sides"))
                {
                    bool left = name.EndsWith("Left") || name.EndsWith(" 2") || name.EndsWith(" R");
                    shot.dontInitializeDirection = true;
                    shot.direction = new Vector2(left ? -1f : 1f, 0f);
                    // The side waves' curves start where the prefab stands (their code places them nowhere).
                    go.transform.localPosition = new Vector3(left ? 20f : -20f, 10f, 0f);
                }
                if (name == "Overlord Far Projectile")
                {
                    shot.moveTowardsPlayerPosition = true;
                    shot.projectileSpeed = new Vector2(20f, 0f);
                }
                if (go.name == "Spinning Scythe")
                {
                    shot.hasRotateObjectScript = true;
                    var spin = go.AddComponent<RotateObject>();
                    spin.rotateSpeed = 720f;
                    spin.loopingSource = Ui.Source("Spin Loop", go.transform);
                }
                if (Fast(go.name))
                {
                    // Fast enough to pass through the hero between two steps: the ray check catches it. A Holy Spear
                    // flies out of its portal along its length (its up), through the floor it may rise from.
                    shot.projectileSpeed = go.name == "Holy Spear" ? new Vector2(0f, 2f) : new Vector2(2f, 0f);
                    go.AddComponent<DontGoThroughThings>().layerMask = (1 << LevelScene.Layers.Player) | (1 << LevelScene.Layers.Level);
                }
                shot.lifetime = 4f;
                shot.destroyOffscreen = false;
                shot.collidesWithLevel = go.name != "Holy Spear";
                shot.audioClips = new AudioClip[0];
                shot.roundRobinAudioClips = new RoundRobinAudio[0];
                shot.loopingSources = new AudioSource[0];
                shot.particleName = ProjectileParticle;
                shot.decalHitName = HitEffect;
                shot.decalName = BossDecal;
                shot.objectToSpawnOnHitName = HitEffect;
                shot.objectToSpawnOnHitGroundName = HitEffect;
                shot.healEffect = HitEffect;
                // The gold glow a goldifying shot shows (the Goblin's tridents, thrown and rained).
                shot.goldEffects = Ui.Obj("Gold Effects", go.transform, false);
                break;
            }
            case Kind.Laser:
            case Kind.EnemyHit:
            {
                if (kind == Kind.Laser)
                {
                    go.AddComponent<LineRenderer>().positionCount = 2;
                    go.AddComponent<LaserObjectScript>().laserEnd = Ui.Obj("Laser End", go.transform).transform;
                }
                Ui.TriggerBox(go, new Vector2(2f, 2f));
                go.tag = "EnemyAttackCollider";
                go.AddComponent<Animator>().Play("Idle");
                go.AddComponent<SpriteRenderer>().sprite = Ui.Sprite();
                var hit = go.AddComponent<EnemyAttackCollider>();
                hit.disableOnStart = false;
                hit.disableObjectAfterDelay = true;
                hit.disableObjectDelaySecs = kind == Kind.Laser ? 3f : 1f;
                hit.hitEffectObject = HitEffect;
                hit.audioClips = new AudioClip[0];
                hit.roundRobinAudioClips = new RoundRobinAudio[0];
                break;
            }
            case Kind.PlayerShot:
            case Kind.Arrow:
            {
                Body(go, 0f, true);
                go.AddComponent<SpriteRenderer>().sprite = Ui.Sprite();
                var shot = go.AddComponent<PlayerProjectile>();
                // Moved by projectileSpeed each physics step (30 units a second).
                shot.projectileSpeed = new Vector2(0.5f, 0f);
                shot.lifetime = 3f;
                shot.hitEffectName = HitEffect;
                shot.criticalEffectObject = CriticalEffect;
                shot.hitEffectOnHitGroundName = HitEffect;
                shot.healEffect = HitEffect;
                shot.arrowSprites = Ui.Sprites(3);
                shot.audioClips = new AudioClip[0];
                shot.roundRobinAudioClips = new RoundRobinAudio[0];
                if (kind == Kind.Arrow)
                {
                    // Arrows fade in and out (hasFade also gives the projectile its sprite renderer, which
                    // the arrow's sprite swaps use).
                    shot.hasFade = true;
                    go.AddComponent<TweenSpriteRendererAlpha>().transitionDurationMultiplier = 4f;
                    shot.isArrow = true;
                    shot.isPhysicsBased = true;
                    shot.useAddForce = true;
                    shot.arrowTrail = go.AddComponent<TrailRenderer>();
                }
                break;
            }
            case Kind.PlayerHit:
                go.AddComponent<Animator>().Play("Idle");
                go.AddComponent<SpriteRenderer>().sprite = Ui.Sprite();
                PlayerHitbox(go);
                break;
            case Kind.PlayerHitChild:
            {
                go.AddComponent<Animator>().Play("Idle");
                Effect(go, 1f);
                PlayerHitbox(Ui.Obj("Hitbox", go.transform, false));
                break;
            }
            case Kind.HeroShield:
            case Kind.EnemyShield:
            case Kind.AllyShield:
            {
                var shield = go.AddComponent<RockShield>();
                shield.isEnemyRockShield = kind != Kind.HeroShield;
                shield.secondsTillFade = 3f;
                shield.spriteRenderers = Ui.Many(2, i =>
                {
                    var sprite = Ui.Add<SpriteRenderer>("Rock " + i, go.transform);
                    sprite.sprite = Ui.Sprite();
                    return sprite;
                });
                if (kind == Kind.AllyShield)
                {
                    AttackCollider hit = PlayerHitbox(Ui.Obj("Hitbox", go.transform));
                    hit.isFromPlayerAlly = true;
                }
                break;
            }
            case Kind.Text:
            {
                var text = go.AddComponent<DamageText>();
                text.damageText = Ui.Tmp("Text", go.transform);
                if (go.name == "Heal Text")
                    text.normalColor = Color.green;
                break;
            }
            case Kind.Marker:
            case Kind.SideMarker:
            {
                var marker = go.AddComponent<ProjectileMarker>();
                if (kind == Kind.SideMarker)
                {
                    marker.isSide = true;
                    marker.isVertical = false;
                    Ui.Add<SpriteRenderer>("Sprite", go.transform).sprite = Ui.Sprite();
                }
                else
                {
                    go.AddComponent<SpriteRenderer>().sprite = Ui.Sprite();
                }
                marker.sprites = Ui.Sprites(2);
                break;
            }
            case Kind.Line:
            {
                var line = go.AddComponent<LineRenderer>();
                line.positionCount = 2;
                Effect(go, 1f);
                break;
            }
            case Kind.Effect:
                go.AddComponent<Animator>().Play("Idle");
                SpawnedDecal effect = Effect(go, 1f);
                if (go.name == HitEffect || go.name == CriticalEffect)
                {
                    // A burst of sparks each time it shows.
                    go.AddComponent<ParticleSystem>().playOnAwake = false;
                    go.AddComponent<ParticleEmitOnEnable>();
                }
                if (go.name == BossDecal)
                {
                    // A decal fades out before it goes back to the pool.
                    effect.hasTweenScript = true;
                    go.AddComponent<TweenSpriteRendererAlpha>().transitionDurationMultiplier = 2f;
                }
                break;
            case Kind.GroundEffect:
                go.AddComponent<Animator>().Play("Idle");
                Effect(go, 0.5f).isGroundFX = true;
                break;
            case Kind.Particle:
            {
                var particle = LevelScene.Particle("Particle", go.transform);
                particle.startLifetime = 0.5f;
                var projectileParticle = go.AddComponent<global::ProjectileParticle>();
                projectileParticle.particle = particle;
                projectileParticle.maxLifeTime = 2f;
                break;
            }
            case Kind.Debris:
            {
                Body(go, 0f, false);
                go.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
                go.tag = "Debris";
                go.AddComponent<SpriteRenderer>().sprite = Ui.Sprite();
                var debris = go.AddComponent<FallingDebris>();
                debris.isFallingDebris = true;
                debris.fallSpeed = 10f;
                debris.groundY = 0.5f;
                debris.health = 10f;
                debris.damageMultiplier = 1f;
                debris.objectToSpawnOnDeathName = HitEffect;
                debris.objectToSpawnonHitGroundName = HitEffect;
                debris.flashMaterial = Ui.Material("Flash");
                debris.spawnObjectOnDeath = true;
                debris.audioClips = new AudioClip[0];
                debris.roundRobinAudioClips = new RoundRobinAudio[0];
                break;
            }
        }
    }

    static bool Fast(string name)
    {
        return name == "Lightning Strike" || name == "Holy Spear" || name == "Darkest Echo Spear";
    }

    /// <summary>A rigidbody without gravity and a circle collider (a trigger unless solid).</summary>
    static void Body(GameObject go, float gravity, bool trigger)
    {
        var body = go.AddComponent<Rigidbody2D>();
        body.gravityScale = gravity;
        body.freezeRotation = true;
        var circle = go.AddComponent<CircleCollider2D>();
        circle.radius = 0.4f;
        circle.isTrigger = trigger;
    }

    static AttackCollider PlayerHitbox(GameObject go)
    {
        Ui.TriggerBox(go, new Vector2(2f, 2f));
        var hit = go.AddComponent<AttackCollider>();
        hit.isParentPlayer = false;
        hit.disableGameObjectOnStart = false;
        hit.disableObjectAfterDelay = true;
        hit.disableDelaySecs = 1f;
        hit.hitEffectObject = HitEffect;
        hit.criticalEffectObject = CriticalEffect;
        hit.audioClips = new AudioClip[0];
        hit.roundRobinAudioClips = new RoundRobinAudio[0];
        return hit;
    }

    static SpawnedDecal Effect(GameObject go, float lifeTime)
    {
        if (!go.GetComponent<SpriteRenderer>())
            go.AddComponent<SpriteRenderer>().sprite = Ui.Sprite();
        var decal = go.AddComponent<SpawnedDecal>();
        decal.hasTweenScript = false;
        decal.initialLifeTime = lifeTime;
        decal.sprites = Ui.Sprites(1);
        return decal;
    }
}
