using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The additive hero scenes "Paladin", "Archer", "Mage" and "Assassin": the hero tagged "Player" with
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
        root.AddComponent<Animator>().runtimeAnimatorController = Controller(heroClass);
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
    /// The hero's animator controller: the states PlayerControl's triggers and bools lead to, with the player
    /// behaviours that clear its flags, and each class's attack clips with their hitbox, arrow, spell and teleport
    /// events. Shared: Walking, Falling and Crouching (tag "Crouching", StartCrouch) while their bools hold; Panting
    /// (EndAction ends it); from any state Dead, Flinch (tag "Flinch"), Jump and DoubleJump (EndJump), the attacks
    /// (EndAction) and the class's dodge (EndRoll). The heavy air attack lands in Recovery, which holds the hero still.
    /// </summary>
    static RuntimeAnimatorController Controller(PlayerControl.CHARACTERCLASS heroClass)
    {
        var c = new RuntimeAnimatorController();
        c.AnyState("Dead").When("IsDead");
        c.State("Dead", 1f);
        c.AnyState("Flinch").When("IsFlinch");
        c.State("Flinch", 0.4f, false, "Flinch").Behaviour<PlayerFlinchBehaviour>().Then("Idle");
        c.State("Idle").To("Panting").When("IsPanting");
        c.State("Panting", 1f).Behaviour<PlayerActionBehaviour>().Then("Idle");
        c.State("Walking", 1f, true);
        While(c, "Crouching", "IsCrouching", "Crouching").Behaviour<PlayerCrouchBehaviour>();
        While(c, "Falling", "IsFalling");
        While(c, "Walking", "IsWalking");
        Airborne(c, "IsJump", "Jump");
        Airborne(c, "IsDoubleJump", "DoubleJump").Behaviour<PlayerDoubleJumpBehaviour>();
        c.State("Recovery", 0.3f).Then("Idle");

        switch (heroClass)
        {
            case PlayerControl.CHARACTERCLASS.Paladin:
                Action(c, "IsAttack1", "Attack1").Hitbox(0);
                Action(c, "IsAttack2", "Attack2").Hitbox(1);
                Action(c, "IsAttack3", "Attack3").Event(0.15f, "ShootProjectile", 0);
                Action(c, "IsCrouchAttack", "CrouchAttack").Hitbox(2);
                Action(c, "IsCrouchAttack2", "CrouchAttack2").Hitbox(3);
                Action(c, "IsAirAttack", "AirAttack").Hitbox(0);
                Action(c, "IsAttack2Air", "Attack2Air").Hitbox(4).Then("Recovery");
                Dodge(c, "ShieldDash", "ShieldDash");
                break;
            case PlayerControl.CHARACTERCLASS.Archer:
                Action(c, "IsAttack1", "Attack1").Event(0.1f, "ShootArrow", 0);
                Action(c, "IsAttack2", "Attack2").Event(0.1f, "ShootArrow", 1);
                Action(c, "IsAttack3", "Attack3").Event(0.15f, "ShootProjectile", 0);
                Action(c, "IsCrouchAttack", "CrouchAttack").Event(0.1f, "ShootArrow", 3);
                Action(c, "IsCrouchAttack2", "CrouchAttack2").Event(0.1f, "ShootArrow", 2);
                Action(c, "IsAirAttack", "AirAttack", "ShootInAir").Event(0.1f, "ShootArrow", 4);
                Action(c, "IsAttack2Air", "Attack2Air", "ShootInAir").Event(0.1f, "ShootArrow", 5).Then("Recovery");
                Dodge(c, "IsRoll", "Roll");
                break;
            case PlayerControl.CHARACTERCLASS.Mage:
                // Charging while the button is held (HasFinishedCharging cleared); the release casts one of three
                // tiers (tag "magic", so a new charge does not cut it), the minor one with its burst's hitbox.
                c.AnyState("Charging").When("StartCharging");
                c.State("Charging", 0.5f, true).Behaviour<PlayerCustomBehaviour>().To("Idle").When("ChargingSpell", false);
                Action(c, "MinorMagic", "MinorMagic", "magic").Hitbox(0).Event(0f, "PlayCastingCircle", 0).Event(0.15f, "CastMageSpell");
                Action(c, "CastMagic", "CastMagic", "magic").Event(0f, "PlayCastingCircle", 1).Event(0.15f, "CastMageSpell");
                Action(c, "CastMagic2", "CastMagic2", "magic").Event(0f, "PlayCastingCircle", 2).Event(0.15f, "CastMageSpell");
                Action(c, "IsCrouchAttack", "CrouchAttack").Hitbox(2);
                Action(c, "IsCrouchAttack2", "CrouchAttack2").Hitbox(3);
                Dodge(c, "IsTeleport", "Teleport").Event(0.1f, "TeleportForward", 5f);
                break;
            case PlayerControl.CHARACTERCLASS.Assassin:
                // The combo: each press after the last swing has ended chains the next one.
                Action(c, "IsAttack1", "Attack1").Hitbox(0);
                Action(c, "Chain2", "Chain2").Hitbox(1);
                Action(c, "Chain3", "Chain3").Hitbox(2);
                Action(c, "IsAttack2", "Attack2").Event(0.1f, "ShootProjectile", 0);
                Action(c, "IsAttack3", "Attack3").Hitbox(3);
                Action(c, "IsCrouchAttack", "CrouchAttack").Hitbox(4);
                Action(c, "IsCrouchAttack2", "CrouchAttack2").Hitbox(5);
                Action(c, "IsAirAttack", "AirAttack").Hitbox(0);
                Action(c, "IsAttack2Air", "Attack2Air").Hitbox(4).Then("Recovery");
                Dodge(c, "Backstep", "Backstep");
                break;
        }
        return c;
    }

    /// <summary>A looping state played from Idle and Walking while the bool holds, back to Idle when it does not.</summary>
    static AnimatorState While(RuntimeAnimatorController c, string state, string boolName, string tag = "")
    {
        c.State("Idle").To(state).When(boolName);
        if (state != "Walking")
            c.State("Walking").To(state).When(boolName);
        AnimatorState playing = c.State(state, 1f, true, tag);
        playing.To("Idle").When(boolName, false);
        return playing;
    }

    /// <summary>A jump from any state on its trigger (EndJump as it ends): falling once IsFalling, or landed at the clip's end.</summary>
    static AnimatorState Airborne(RuntimeAnimatorController c, string trigger, string state)
    {
        c.AnyState(state).When(trigger);
        AnimatorState jump = c.State(state, 0.4f).Behaviour<PlayerJumpBehaviour>();
        jump.To("Falling").When("IsFalling");
        jump.To("Idle").AtEnd().When("IsGrounded");
        return jump;
    }

    /// <summary>An attack or cast from any state on its trigger (PlayerActionBehaviour: EndAction as it ends), back to Idle.</summary>
    static AnimatorState Action(RuntimeAnimatorController c, string trigger, string state, string tag = "")
    {
        c.AnyState(state).When(trigger);
        return c.State(state, 0.35f, false, tag).Behaviour<PlayerActionBehaviour>().Then("Idle");
    }

    /// <summary>The class's dodge from any state on its trigger (PlayerRollBehaviour: EndRoll as it ends), back to Idle.</summary>
    static AnimatorState Dodge(RuntimeAnimatorController c, string trigger, string state)
    {
        c.AnyState(state).When(trigger);
        return c.State(state, 0.2f).Behaviour<PlayerRollBehaviour>().Then("Idle");
    }

    /// <summary>A melee swing's hitbox (EnableAttackColliderObject), on at 0.08 s and off at 0.25 s.</summary>
    static AnimatorState Hitbox(this AnimatorState state, int index)
    {
        return state.Event(0.08f, "EnableAttackColliderObject", index).Event(0.25f, "DisableAttackColliderObject", index);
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
