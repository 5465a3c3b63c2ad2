using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The additive hero scenes "Paladin", "Archer", "Mage" and "Assassin" (scenes.md §3g): the hero tagged "Player" with
/// PlayerControl (currentClass = the scene name), Rigidbody2D, Animator, colliders, hitboxes under a
/// PlayerHitboxManager, a child sprite, camera anchor, ground points, particles, the Mage's arrays, and the on-screen
/// touch buttons (MobileControllerHandler).
/// </summary>
public static class HeroScene
{
    [SceneBuilder("Paladin", "Archer", "Mage", "Assassin")]
    static void Build(Scene scene)
    {
        var heroClass = (PlayerControl.CHARACTERCLASS)System.Enum.Parse(typeof(PlayerControl.CHARACTERCLASS), scene.name);
        PlayerControl hero = Hero(heroClass);
        TouchControls().playerControl = hero;
        Platforms();
    }

    public static PlayerControl Hero(PlayerControl.CHARACTERCLASS heroClass)
    {
        LevelScene.Layers.Register();
        GameObject root = Ui.Obj(heroClass.ToString());
        root.tag = "Player";
        root.layer = LevelScene.Layers.Player;
        Transform t = root.transform;
        t.position = LevelScene.PlayerStart;

        var body = root.AddComponent<Rigidbody2D>();
        body.gravityScale = 4f;
        body.freezeRotation = true;
        var box = root.AddComponent<BoxCollider2D>();
        box.size = new Vector2(1f, 2f);
        box.offset = new Vector2(0f, 1f);
        var animator = root.AddComponent<Animator>();
        DefineStates(animator);
        animator.Play("Idle");
        root.AddComponent<AudioSource>().playOnAwake = false;
        Ui.Add<SpriteRenderer>("Body", Ui.Obj("Sprites", t).transform).sprite = Ui.Sprite();

        var hero = root.AddComponent<PlayerControl>();
        hero.currentClass = heroClass;
        hero.maxHealth = 100f;
        hero.currentHealth = 100f;
        hero.maxEnergy = 100f;
        hero.currentEnergy = 100f;
        Set(hero, "minDamage", 8);
        Set(hero, "maxDamage", 12);
        Set(hero, "critChance", 10);
        Set(hero, "critDamageMultiplier", 1.5f);
        Set(hero, "moveSpeed", 8f);
        Set(hero, "maxVelocity", 40f);
        Set(hero, "jumpForce", 22f);
        Set(hero, "fallMultiplier", 2f);
        Set(hero, "lowJumpMultiplier", 1.5f);
        Set(hero, "flightVelocityY", 6f);
        Set(hero, "attackForce1", 100f);
        Set(hero, "attackForce2", 200f);
        hero.customForces = Ui.Many(4, i => new Vector2(10f, 10f));
        hero.clampMinPosition = new Vector2(-LevelScene.ArenaHalfWidth, -5f);
        hero.clampMaxPosition = new Vector2(LevelScene.ArenaHalfWidth, 30f);

        // Camera anchor, ground points (feet) and the landing effect's spot.
        hero.cameraTransformPosition = Point("Camera Target", t, new Vector3(0f, 3f, 0f));
        Set(hero, "groundPoints", new[] { Point("Ground Point", t, new Vector3(0f, 0f, 0f)), Point("Ground Point 2", t, new Vector3(0.4f, 0f, 0f)) });
        Set(hero, "groundRadius", 0.2f);
        Set(hero, "groundMask", LevelScene.Layers.Ground);
        Set(hero, "waterMask", (LayerMask)(1 << LayerMask.NameToLayer("Water")));
        Set(hero, "groundFXTransform", Point("Ground FX", t, Vector3.zero));
        hero.trailParentObject = Point("Trail", t, new Vector3(0f, 1f, 0f));

        // Hitboxes that the attack animations switch on (PlayerHitboxManager and EnableAttackColliderObject);
        // each AttackCollider sits two levels below PlayerControl and switches itself off in Start.
        var hitboxManager = Ui.Add<PlayerHitboxManager>("Hitboxes", t);
        hitboxManager.hitboxes = Ui.Many(6, i => Hitbox("Hitbox " + i, hitboxManager.transform));
        Set(hero, "attackColliders", hitboxManager.hitboxes);
        Set(hero, "attackParticleEmmiters", Ui.Many(4, i => LevelScene.Particle("Attack Particle " + i, t)));
        Set(hero, "projectilePositions", Ui.Many(6, i => Point("Projectile Position " + i, t, new Vector3(1f, 1f + 0.3f * i, 0f))));
        Set(hero, "projectileNames", ProjectileNames(heroClass));

        Set(hero, "audioClips", Ui.Clips(heroClass + " Clip", 8));
        hero.roundRobinAudioClips = Ui.Many(29, i => new RoundRobinAudio { name = heroClass + " " + i, audioClips = Ui.Clips(heroClass + " " + i, 2) });
        hero.crouchChargeSound = Ui.Clip("Crouch Charge");
        Set(hero, "flashEffectMaterial", Ui.Material("Flash"));
        Set(hero, "goldificationEffectMaterial", Ui.Material("Gold"));

        Set(hero, "groundJumpSmokeParticle", LevelScene.Particle("Jump Smoke", t));
        Set(hero, "groundWalkSmokeParticle", LevelScene.Particle("Walk Smoke", t));
        Set(hero, "staminaRegenParticle", LevelScene.Particle("Stamina Regen", t));
        hero.affectedByStatusEffects = true;
        // The status effect particles keep their own scale whatever flips the hero (LocalScaleFix).
        hero.statusEffectParticles = Ui.Many(2, i => LevelScene.Particle("Status Effect " + i, t));
        foreach (ParticleSystem status in hero.statusEffectParticles)
            status.gameObject.AddComponent<LocalScaleFix>();
        hero.effectsParticleSystems = Ui.Many(27, i => LevelScene.Particle("Effect " + i, t));
        hero.colors = new[] { Color.white, Color.red, Color.cyan, Color.yellow };

        // The Mage's element insignias, its magic circle (otherAnimators[0], scaled through its parent) and staff,
        // and its charge and flight sounds. The other heroes carry them too; only the Mage's code reads them.
        hero.mageInsignias = Ui.Many(4, i => Ui.Obj("Insignia " + i, t, i == 0));
        Transform circleHolder = Ui.Obj("Magic Circle Holder", t).transform;
        hero.otherAnimators = new[] { Ui.Add<Animator>("Magic Circle", circleHolder), Ui.Add<Animator>("Staff", t) };
        foreach (Animator other in hero.otherAnimators)
            other.Play("Idle");
        Set(hero, "mageChargeAudioSource", Ui.Source("Charge Audio", t));
        Set(hero, "mageFlightAudioSource", Ui.Source("Flight Audio", t));
        return hero;
    }

    /// <summary>
    /// The animator's states whose names and tags the code checks (the controller asset is missing).
    /// </summary>
    static void DefineStates(Animator animator)
    {
        animator.DefineState("Idle", "", 1f, true);
        animator.DefineState("Walking", "", 1f, true);
        animator.DefineState("Falling", "", 1f, true);
        animator.DefineState("Crouching", "Crouching", 1f, true);
        animator.DefineState("Roll", "", 0.5f, false);
        animator.DefineState("Recovery", "", 0.5f, false);
        animator.DefineState("Flinch", "Flinch", 0.4f, false);
        animator.DefineState("ShootInAir", "ShootInAir", 0.5f, false);
        animator.DefineState("Cast", "magic", 0.6f, false);
    }

    static string[] ProjectileNames(PlayerControl.CHARACTERCLASS heroClass)
    {
        switch (heroClass)
        {
            case PlayerControl.CHARACTERCLASS.Mage:
                // [0] the fire spell's shot, [1] and [2] the ice geyser's effect and its hit zone.
                return new[] { "Fireball", "Geyser Effects", "Ice Geyser", "Fireball", "Fireball", "Fireball" };
            case PlayerControl.CHARACTERCLASS.Archer:
                return Ui.Many(6, i => "Archer_ChargedAttack_Projectile");
            case PlayerControl.CHARACTERCLASS.Assassin:
                return Ui.Many(6, i => "Assassin_Projectile");
        }
        return Ui.Many(6, i => "Paladin_ChargedAttack_Projectile");
    }

    static GameObject Hitbox(string name, Transform parent)
    {
        GameObject hitbox = Ui.Obj(name, parent);
        Ui.TriggerBox(hitbox, new Vector2(2.5f, 2f)).offset = new Vector2(1.25f, 1f);
        var hit = hitbox.AddComponent<AttackCollider>();
        hit.isParentPlayer = true;
        hit.hitInterval = 0.2f;
        hit.spawnHitEffectOnHit = true;
        hit.spawnCriticalEffectOnHit = true;
        hit.hitEffectObject = Pool.HitEffect;
        hit.criticalEffectObject = Pool.CriticalEffect;
        hit.audioClips = new AudioClip[0];
        hit.roundRobinAudioClips = new RoundRobinAudio[0];
        return hitbox;
    }

    /// <summary>
    /// The on-screen buttons (held = pressed) and the handler that turns them into the hero's input. Only a mobile
    /// build shows them: the handler sends "no direction" every frame nothing is touched, which would cancel the
    /// keyboard's moves, so elsewhere the object stays inactive.
    /// </summary>
    static MobileControllerHandler TouchControls()
    {
        var canvas = Ui.Add<Canvas>("Mobile Controls", null, Application.isMobilePlatform);
        var handler = canvas.gameObject.AddComponent<MobileControllerHandler>();
        canvas.gameObject.AddComponent<CanvasGroup>();
        handler.pl_moveRight = Pointer("Move Right", canvas.transform);
        handler.pl_moveLeft = Pointer("Move Left", canvas.transform);
        handler.pl_crouch = Pointer("Crouch", canvas.transform);
        handler.pl_jump = Pointer("Jump", canvas.transform);
        handler.pl_attack1 = Pointer("Attack 1", canvas.transform);
        handler.pl_attack2 = Pointer("Attack 2", canvas.transform);
        return handler;
    }

    static PointerListener Pointer(string name, Transform parent)
    {
        var image = Ui.Image(name, parent);
        return image.gameObject.AddComponent<PointerListener>();
    }

    /// <summary>
    /// The level's drop-through platforms get their PassthroughCollider now that the hero exists (it reads the
    /// hero in Awake).
    /// </summary>
    static void Platforms()
    {
        foreach (BoxCollider2D box in Object.FindObjectsOfType<BoxCollider2D>())
        {
            GameObject platform = box.gameObject;
            if (platform.layer != LevelScene.Layers.Platform || box.isTrigger || platform.GetComponent<PassthroughCollider>())
                continue;
            BoxCollider2D trigger = null;
            foreach (BoxCollider2D other in platform.GetComponents<BoxCollider2D>())
                if (other.isTrigger)
                    trigger = other;
            var passthrough = platform.AddComponent<PassthroughCollider>();
            Set(passthrough, "platformCollider", box);
            Set(passthrough, "triggerCollider", trigger);
        }
    }

    static Transform Point(string name, Transform parent, Vector3 localPosition)
    {
        Transform point = Ui.Obj(name, parent).transform;
        point.localPosition = localPosition;
        return point;
    }

    static void Set(object target, string field, object value)
    {
        LevelScene.SetField(target, field, value);
    }
}
