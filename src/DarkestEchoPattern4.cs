/*
 * Drives one boss phase as a state that runs every frame once Enter has set it up. Enter hooks
 * handlers onto the enemy's events, scales cooldowns by difficulty and starts the boss flying.
 * Each frame Execute measures the distance to the target and picks at most one action from a
 * priority chain, which differs between flying and grounded mode. It then advances per-attack
 * cooldown timers that raise the can-flags those chains consume. The custom event slots call the
 * spawning and force handlers, and the attack-end and jump-end events start a short rest. A
 * teleport is split into a start that records the destination and an arrival 0.3 s later that
 * launches any queued dive or shockwave, and Exit must unhook the same handlers Enter added.
 */
using UnityEngine;

public class DarkestEchoPattern4 : IEnemyState
{
    /// <summary>
    /// Set by Enter and read throughout; Execute and the event handlers assume Enter has run first.
    /// </summary>
    EnemyBase enemyBase;

    //Attack Rest Variables
    private float attackRestCooldown = 0.75f;
    /// <summary>
    /// Rest window opened by Rest after each attack end or jump end. While it is true,
    /// HasFinishedAttacking returns false, and once the opening wait is over Timers freezes the
    /// cooldowns. It lasts attackRestCooldown seconds, for example 0.75 s on the default
    /// difficulty.
    /// </summary>
    private bool attackRest = false;
    private float attackRestTimer = 0.0f;

    //Rush Attack Variables
    private float rushAttackCooldown = 1.0f;
    /// <summary>
    /// Each attack below follows the same pattern. Timers counts the attack's timer up by frame
    /// time to its cooldown, then zeroes the timer and sets the can-flag. The chooser in
    /// GroundedVersion or FlyingVersion clears the flag when it fires the attack. With a 1.0 s
    /// cooldown at 60 frames per second, the flag turns on after about 60 counted frames. No time
    /// is counted while the flag is already up.
    /// </summary>
    private bool canRushAttack = false;
    private float rushAttackTimer = 0.0f;

    //UpperCut Variables
    private float uppercutComboCooldown = 1.8f;
    private bool canUppercutCombo = false;
    private float uppercutComboTimer = 0.0f;
    /// <summary>
    /// True from the moment the uppercut is triggered until OnGrounded or the grounded fallback
    /// clears it. While it is true, GroundedVersion handles only the flying-kick follow-up and
    /// makes no later grounded choice.
    /// </summary>
    private bool hasUpperCut = false;
    /// <summary>
    /// Makes the flying kick start only once per uppercut, on the first frame the boss is at height
    /// 8 or more.
    /// </summary>
    private bool doFlyingKickOnce = false;
 

    //Spin Attack Variables
    private float spinAttackCooldown = 3.0f;
    private bool canSpinAttack = false;
    private float spinAttackTimer = 0.0f;

    //Multipunch Attack Variables
    private float multiPunchCooldown = 2.1f;
    private bool canMultipunch = false;
    private float multipunchTimer = 0.0f;
    /// <summary>
    /// Multipunch, shadow hands, yoyo, laser, spears and reposition each have an enabled flag.
    /// While that flag is false, the attack's cooldown does not count and the chooser skips the
    /// attack.
    /// </summary>
    private bool multipunchEnabled = false;

    //Shadow Hands Variables
    private float shadowHandsFloorCooldown = 2.0f;
    private bool canShadowHandsFloor = false;
    private float shadowHandsFloorTimer = 0.0f;
    private bool shadowHandsEnabled = false;

    //Yoyo Projectile Variables
    private float yoyoProjectileCooldown = 1.7f;
    private bool canYoyoProjectile = false;
    private float yoyoProjectileTimer = 0.0f;
    private bool yoyoProjectileEnabled = false;

    //Charge Laser Variables
    private float chargeLaserCooldown = 2.0f;
    private bool canChargeLaser = false;
    private float chargeLaserTimer = 0.0f;
    /// <summary>
    /// Laser firing has two stages: the charge must complete before the shoot timer starts
    /// counting. At the default cooldowns, a shot is ready at least 2.0 + 1.1 = 3.1 s of counted
    /// time after the cycle begins.
    /// </summary>
    private bool chargeLaserEnabled = false;

    //Shoot Laser Variables
    private float shootLaserCooldown = 1.1f;
    private bool canShootLaser = false;
    private float shootLaserTimer = 0.0f;
    private bool shootLaserEnabled = false;

    //Spawn Spears Variables
    private float spawnSpearsCooldown = 1.35f;
    private bool canSpawnSpears = false;
    private float spawnSpearsTimer = 0.0f;
    private bool spawnSpearsEnabled = false;

    //Reposition Variables
    private float repositionCooldown = 5.0f;
    private float repositionTimer = 0.0f;
    private bool canReposition = false;
    private bool repositionEnabled = false;

    //Backstep Variables
    private float backstepCooldown = 3.0f;
    private bool canBackstep = false;
    private float backstepTimer = 0.0f;

    //Dive Attack Variables
    private float diveAttackCooldown = 2.8f;
    private bool canDiveAttack = false;
    private float diveAttackTimer = 0.0f;
    /// <summary>
    /// True from dive start until OnGrounded. It halts Timers and keeps FlyingVersion idle, and
    /// TeleportOut reads it to launch the dive on arrival.
    /// </summary>
    private bool isDivingAttack = false;
    /// <summary>
    /// Chosen when the dive starts. It is true when the horizontal gap to the target is over 4
    /// units, which selects an aimed impulse in StartDive instead of a straight push down.
    /// </summary>
    private bool isDiagonal = false;
    private bool diveAttackEnabled = false;

    //Projectile Barrage Variables
    private float projectileBarrageCooldown = 2.0f;
    private bool canProjectileBarrage = false;
    private float projectileBarrageTimer = 0.0f;
    /// <summary>
    /// Marks a barrage in progress, so that AttackEnded can restore the in-air flip lock the
    /// barrage start lifted.
    /// </summary>
    private bool hasProjectileBarrage = false;
    private bool projectileBarrageEnabled = false;

    //Shockwave Attack
    private float shockwaveAttackCooldown = 2.9f;
    private bool canShockwaveAttack = false;
    private float shockwaveAttackTimer = 0.0f;
    /// <summary>
    /// Set as the shockwave teleport starts and cleared by AttackEnded. It keeps both choosers idle
    /// and tells TeleportOut to trigger the shockwave animation on arrival.
    /// </summary>
    private bool isShockwaveAttacking = false;
    private bool shockwaveAttackEnabled = false;

    //Fly Variables
    private float waitingTimer = 0.5f;
    /// <summary>
    /// When changeModeEnabled is true, Timers flips between flying and grounded each time this
    /// cooldown elapses.
    /// </summary>
    private float changeModeCooldown = 5.0f;
    private float changeModeTimer = 0.0f;
    private bool changeModeEnabled = false;

    /// <summary>
    /// Distance from boss to target. It is refreshed at the start of each HandleBossMainLogic call
    /// and used by every distance gate.
    /// </summary>
    private float distInBetween = 0.0f;
    /// <summary>
    /// Short pause before walking back, flying back or approaching. StopWalking sets it to 0.2 s
    /// and the movement branches count it down.
    /// </summary>
    private float waitBeforeAvoidTimer = 0.0f;
    /// <summary>
    /// Grounded time accumulated while hasUpperCut is still set. At 2 s, GroundedVersion clears the
    /// uppercut state so it cannot hold the chooser longer than that.
    /// </summary>
    private float flyingKickFixTimer = 0.0f;

    //Teleport 
    private float teleportTimer = 0.0f;
    /// <summary>
    /// Destination stored by TeleportToPosition and applied by TeleportOut after teleportTimer runs
    /// out.
    /// </summary>
    private Vector3 newTeleportPosition;

    /// <summary>
    /// False between TeleportToPosition and the matching TeleportOut, so UnrestrictedTimers
    /// performs the arrival once per teleport.
    /// </summary>
    private bool doTeleportOnce = true;
    /// <summary>
    /// True from teleport start to arrival. It pauses Timers and keeps the grounded chooser idle
    /// during that time.
    /// </summary>
    private bool isTeleporting = false;

    //Vector
    Vector2 moveToPlayerPos;

    //Values
    private bool isFlying;

    /// <summary>
    /// Wires the handlers and tunes this state for the current difficulty before the first Execute.
    /// </summary>
    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;

        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;
        enemyBase.EvStartEndJump += OnGrounded;
        // A fresh eight-slot array replaces whatever array was there before. Exit removes the
        // handlers from the same slot numbers, so both lists must change together when slots are
        // added or moved.
        enemyBase.EvCustomEvents = new System.Action[8];
        enemyBase.EvCustomEvents[0] += PushFlyingKick;
        enemyBase.EvCustomEvents[1] += EndFlyingKickAim;
        enemyBase.EvCustomEvents[2] += StartMultipunch;
        enemyBase.EvCustomEvents[3] += Reposition;
        enemyBase.EvCustomEvents[4] += YoyoProjectile;
        enemyBase.EvCustomEvents[5] += ShootLaser;
        enemyBase.EvCustomEvents[6] += SummonDarkestSpears;
        enemyBase.EvCustomEvents[7] += StartDive;

        // Heroic and Nightmare shorten the cooldowns, and other difficulties keep the field
        // defaults. The laser shot, shadow hands and spear values are equal in both, for example
        // 0.9 s for the laser shot.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            attackRestCooldown = 0.55f;
            rushAttackCooldown = 0.65f;
            uppercutComboCooldown = 1.25f;
            spinAttackCooldown = 2.0f;
            multiPunchCooldown = 1.7f;
            yoyoProjectileCooldown = 1.45f;
            repositionCooldown = 3.5f;
            shootLaserCooldown = 0.9f;
            shadowHandsFloorCooldown = 1.6f;
            spawnSpearsCooldown = 0.85f;
            diveAttackCooldown = 1.95f;
            projectileBarrageCooldown = 1.7f;
            shockwaveAttackCooldown = 1.8f;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            attackRestCooldown = 0.35f;
            rushAttackCooldown = 0.45f;
            uppercutComboCooldown = 0.8f;
            spinAttackCooldown = 1.6f;
            multiPunchCooldown = 1.35f;
            yoyoProjectileCooldown = 1.05f;
            repositionCooldown = 2.7f;
            shootLaserCooldown = 0.9f;
            shadowHandsFloorCooldown = 1.6f;
            spawnSpearsCooldown = 0.85f;
            diveAttackCooldown = 1.45f;
            projectileBarrageCooldown = 1.5f;
            shockwaveAttackCooldown = 1.3f;
        }

        enemyBase.AdjustEnemyStats();

        // The three flying attacks are switched on here, matching the flying start below.
        diveAttackEnabled = true;
        projectileBarrageEnabled = true;
        shockwaveAttackEnabled = true;

        // Starts airborne with gravity off and teleports to height 8 above the current x;
        // TeleportOut completes the move 0.3 s later.
        ToggleFlying(true);
        TeleportToPosition(new Vector3(enemyBase.transform.position.x, 8.0f, 0.0f));

        // With mode switching on, the first switch comes a full cooldown after entry. Without
        // this, the zeroed timer would flip the mode on the first counted frame.
        if (changeModeEnabled)
        {
            changeModeTimer = changeModeCooldown;
        }

        // The flag is consumed, so the longer 2 s opening wait applies once each time it is set.
        if (enemyBase.customBools[0])
        {
            enemyBase.customBools[0] = false;
            waitingTimer = 2.0f;
        }
    }

    /// <summary>
    /// Behaviour runs before the timers, so a can-flag raised this frame is acted on next frame.
    /// Cooldowns pause while the boss is attacking, flinching, teleporting or diving. The teleport
    /// countdown runs regardless, so an arrival is not held back by those states.
    /// </summary>
    public void Execute()
    {
        // A dead target freezes the whole state, including any pending teleport arrival.
        if (enemyBase.TargetController.isDead)
        {
            return;
        }

        HandleBossMainLogic();
        HandleRemainingHealth();

        if (!enemyBase.Attack && !enemyBase.Flinch && !isTeleporting && !isDivingAttack)
        {
            Timers();
        }

        UnrestrictedTimers();
    }

    void AttackEntered()
    {

    }

    /// <summary>
    /// Runs when the enemy reports an attack end: starts the rest window and unwinds per-attack
    /// state.
    /// </summary>
    void AttackEnded()
    {
        Rest();

        if (hasProjectileBarrage)
        {
            hasProjectileBarrage = false;
            // The barrage start lifted the in-air flip lock; it is put back here so the boss stops
            // turning once the barrage is over.
            enemyBase.enemyData.disableFlipInAir = true;
            enemyBase.DisableFlipOnAttack();
        }

        // Clearing this lets the choosers act again; until then both stay idle on their shockwave
        // branch.
        if (isShockwaveAttacking)
        {
            isShockwaveAttacking = false;
        }
    }

    public void Exit()
    {
        // Relies on EvCustomEvents still being the array Enter created, since the removals go slot
        // by slot.
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;
        enemyBase.EvStartEndJump -= OnGrounded;
        enemyBase.EvCustomEvents[0] -= PushFlyingKick;
        enemyBase.EvCustomEvents[1] -= EndFlyingKickAim;
        enemyBase.EvCustomEvents[2] -= StartMultipunch;
        enemyBase.EvCustomEvents[3] -= Reposition;
        enemyBase.EvCustomEvents[4] -= YoyoProjectile;
        enemyBase.EvCustomEvents[5] -= ShootLaser;
        enemyBase.EvCustomEvents[6] -= SummonDarkestSpears;
        enemyBase.EvCustomEvents[7] -= StartDive;
    }

    public void OnTriggerEnter(UnityEngine.Collider2D other)
    {

    }

    /// <summary>
    /// Updates the distance, then either spends the opening wait or hands control to the chooser
    /// for the current mode.
    /// </summary>
    private void HandleBossMainLogic()
    {
        distInBetween = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        if (waitingTimer > 0.0f)
        {
            waitingTimer -= Time.deltaTime;
        }
        else
        {
            if (isFlying)
            {
                FlyingVersion();
            }
            else
            {
                GroundedVersion();
            }
        }
    }

    /// <summary>
    /// Flying chooser, where the first matching branch wins each frame. A dive or shockwave in
    /// progress holds the empty branches, so nothing else starts. Otherwise shockwave, barrage and
    /// dive are tried in that order. If none fires, the boss backs away when the target is within 7
    /// units.
    /// </summary>
    private void FlyingVersion()
    {
        if (isDivingAttack)
        {

        }
        else if (isShockwaveAttacking)
        {

        }
        else if (canShockwaveAttack && HasFinishedAttacking() && shockwaveAttackEnabled)
        {
            canShockwaveAttack = false;
            isShockwaveAttacking = true;
            // Moves the boss to height 5, within one unit either side of the target. TeleportOut
            // triggers the shockwave on arrival because isShockwaveAttacking is set.
            TeleportToPosition(new Vector3(Random.Range(enemyBase.Target.position.x - 1.0f, enemyBase.Target.position.x + 1.0f), 5.0f, 0.0f));
        }
        else if (canProjectileBarrage && HasFinishedAttacking() && projectileBarrageEnabled)
        {
            // The boss first climbs until it reaches height 7. The can-flag stays set meanwhile,
            // so the climb continues on later frames unless the shockwave branch above takes
            // priority.
            if (enemyBase.transform.position.y < 7.0f)
            {
                enemyBase.MoveVerticaly();
            }
            else
            {
                canProjectileBarrage = false;

                // Flipping is unlocked for the barrage; AttackEnded restores the lock through
                // hasProjectileBarrage.
                enemyBase.enemyData.disableFlipInAir = false;
                enemyBase.EnableFlipOnAttack();
                enemyBase.MyAnim.SetTrigger("ProjectileBarrage");
                hasProjectileBarrage = true;
            }
        }
        else if (canDiveAttack && HasFinishedAttacking() && diveAttackEnabled)
        {
            canDiveAttack = false;

            // Rises to height 10 by teleport; the dive itself is triggered in TeleportOut once the
            // boss arrives.
            TeleportToPosition(new Vector3(enemyBase.transform.position.x, 10.0f, 0.0f));
            enemyBase.MyAnim.SetBool("IsDivingAttack", true);

            // negDistance is the absolute horizontal gap. The teleport keeps x, so the gap matches
            // the one after arrival unless the target moves. Example: boss at x = 2 and target at
            // x = 7 gives 5, which is over 4, so the dive is diagonal; a gap of 3 gives a straight
            // drop.
            float negDistance = 0.0f;

            if (enemyBase.Target.position.x > enemyBase.transform.position.x)
            {
                negDistance = enemyBase.Target.position.x - enemyBase.transform.position.x;
            }
            else
            {
                negDistance = enemyBase.transform.position.x - enemyBase.Target.position.x;
            }

            if (negDistance <= 4f)
            {
                isDiagonal = false;
            }
            else
            {
                isDiagonal = true;
            }

            enemyBase.MyAnim.SetBool("IsDiagonal", isDiagonal);
            isDivingAttack = true;
            enemyBase.enemyData.disableFlipInAir = false;
        }
        else
        {
            // Backing away runs only when no attack is active and the target is closer than 7
            // units. The countdown uses the delay last set by StopWalking.
            if (!enemyBase.Attack && distInBetween < 7.0f)
            {
                if (waitBeforeAvoidTimer > 0.0f)
                {
                    waitBeforeAvoidTimer -= Time.deltaTime;
                }
                else
                {
                    FlyBack();
                }
            }
        }
    }

    /// <summary>
    /// Grounded chooser, with one branch per frame in priority order. A teleport in progress and
    /// the uppercut follow-up come first. Next come the shockwave and dive, whose can-flags may
    /// still be set from flying mode. Then come the ranged and melee attacks, each gated by its
    /// can-flag, its enabled flag where it has one, and a distance limit. If nothing fires, the
    /// grounded boss walks.
    /// </summary>
    private void GroundedVersion()
    {
        if (isTeleporting)
        {

        }
        else if (hasUpperCut)
        {
            // At height 8 the uppercut turns into a flying kick. Gravity and velocity are zeroed
            // to hang the boss in place, and flipping is unlocked so it can face the target.
            // doFlyingKickOnce stops the trigger from repeating on later frames.
            if (enemyBase.transform.position.y >= 8.0f && !doFlyingKickOnce)
            {
                doFlyingKickOnce = true;
                enemyBase.SetGravity(0);
                enemyBase.ZeroVelocity();

                enemyBase.enemyData.disableFlipInAir = false;
                enemyBase.EnableFlipOnAttack();
                enemyBase.MyAnim.SetTrigger("FlyingKick");
            }

            // Applies when hasUpperCut is still set on the ground. After 2 s of accumulated
            // grounded frames, the uppercut state and the flip lock are released.
            if (enemyBase.IsGrounded())
            {
                StopWalking();
                flyingKickFixTimer += Time.deltaTime;

                if (flyingKickFixTimer >= 2.0f)
                {
                    flyingKickFixTimer = 0.0f;
                    hasUpperCut = false;
                    enemyBase.disableFlip = false;
                }
            }
        }
        else if (isShockwaveAttacking)
        {

        }
        else if (canShockwaveAttack && HasFinishedAttacking() && shockwaveAttackEnabled)
        {
            canShockwaveAttack = false;
            isShockwaveAttacking = true;
            TeleportToPosition(new Vector3(Random.Range(enemyBase.Target.position.x - 1.0f, enemyBase.Target.position.x + 1.0f), 5.0f, 0.0f));
        }
        else if (canDiveAttack && HasFinishedAttacking() && diveAttackEnabled)
        {
            canDiveAttack = false;

            // Same dive start as in FlyingVersion, so a dive flag still set after switching to the
            // ground is acted on here.
            TeleportToPosition(new Vector3(enemyBase.transform.position.x, 10.0f, 0.0f));
            enemyBase.MyAnim.SetBool("IsDivingAttack", true);

            float negDistance = 0.0f;

            if (enemyBase.Target.position.x > enemyBase.transform.position.x)
            {
                negDistance = enemyBase.Target.position.x - enemyBase.transform.position.x;
            }
            else
            {
                negDistance = enemyBase.transform.position.x - enemyBase.Target.position.x;
            }

            if (negDistance <= 4f)
            {
                isDiagonal = false;
            }
            else
            {
                isDiagonal = true;
            }

            enemyBase.MyAnim.SetBool("IsDiagonal", isDiagonal);
            isDivingAttack = true;
            enemyBase.enemyData.disableFlipInAir = false;
        }
        else if (canSpawnSpears && HasFinishedAttacking() && spawnSpearsEnabled)
        {
            canSpawnSpears = false;
            enemyBase.MyAnim.SetTrigger("SpawnSpears");
        }
        else if (canShootLaser && HasFinishedAttacking() && shootLaserEnabled)
        {
            // Firing consumes both laser stages and stops the charge effect started in Timers, so
            // the next shot needs a full charge again.
            canShootLaser = false;
            canChargeLaser = false;
            enemyBase.otherParticleSystems[2].Stop();
            enemyBase.MyAnim.SetTrigger("ShootLaser");
        }
        else if (canShadowHandsFloor && HasFinishedAttacking() && shadowHandsEnabled)
        {
            canShadowHandsFloor = false;
            enemyBase.MyAnim.SetTrigger("ShadowHands");
        }
        else if (canYoyoProjectile && HasFinishedAttacking() && yoyoProjectileEnabled)
        {
            canYoyoProjectile = false;
            enemyBase.MyAnim.SetTrigger("YoyoProjectile");
        }
        else if (canReposition && !enemyBase.Attack && distInBetween >= 7.0f && repositionEnabled)
        {
            // Reposition and backstep check only enemyBase.Attack, not attackRest, so unlike the
            // other attacks they can fire during the rest window.
            canReposition = false;
            enemyBase.MyAnim.SetTrigger("Teleport");
        }
        else if (canBackstep && !enemyBase.Attack && distInBetween <= 5.0f)
        {
            canBackstep = false;
            enemyBase.MyAnim.SetTrigger("Backstep");
        }
        else if (canMultipunch && HasFinishedAttacking() && distInBetween <= 6.0f && multipunchEnabled)
        {
            canMultipunch = false;
            enemyBase.MyAnim.SetTrigger("Multipunch");
        }
        else if (canSpinAttack && HasFinishedAttacking() && distInBetween >= 8.0f)
        {
            // The distance limits overlap, so order decides. At distance 9 with no ranged attack
            // ready, reposition (7 or more) wins if it is ready. Backstep and multipunch fail
            // their limits, and spin (8 or more) beats rush (12 or less).
            canSpinAttack = false;
            enemyBase.MyAnim.SetTrigger("SpinAttack");
        }
        else if (canRushAttack && HasFinishedAttacking() && distInBetween <= 12.0f)
        {
            canRushAttack = false;
            enemyBase.MyAnim.SetTrigger("RushAttack");
        }
        else if (canUppercutCombo && HasFinishedAttacking() && distInBetween <= 6.0f)
        {
            canUppercutCombo = false;
            // hasUpperCut routes later frames to the flying-kick branch, which fires once the boss
            // reaches height 8.
            enemyBase.MyAnim.SetTrigger("UpperCut");
            hasUpperCut = true;
            doFlyingKickOnce = false;
            flyingKickFixTimer = 0.0f;
        }
        else if (enemyBase.grounded)
        {
            // During rest the boss retreats while the target is within 7 units. Otherwise it
            // approaches when farther than 3.7 units and stops when closer. Each movement starts
            // only after waitBeforeAvoidTimer runs out.
            if (!enemyBase.Attack && attackRest)
            {
                if (waitBeforeAvoidTimer > 0.0f)
                {
                    waitBeforeAvoidTimer -= Time.deltaTime;
                }
                else
                {
                    if (distInBetween < 7.0f)
                    {
                        WalkBack();
                    }
                }
            }
            else if (!enemyBase.Attack && distInBetween > 3.7f)
            {
                if (waitBeforeAvoidTimer > 0.0f)
                {
                    waitBeforeAvoidTimer -= Time.deltaTime;
                }
                else
                {
                    MoveTowards();
                }
            }
            else
            {
                StopWalking();
            }
        }
        else
        {

        }
    }

    /// <summary>
    /// On damage, converts health to a percentage. At zero or below, it cancels every queued attack
    /// trigger and walk flag, forces a flinch, and moves the music and UI to the next phase.
    /// Example: 0 of 500 gives 0 % and triggers the change; 1 of 500 gives 0.2 % and does not.
    /// </summary>
    void HandleRemainingHealth()
    {
        if (enemyBase.isDamaged)
        {
            float healthPercentage = 0.0f;
            float curHealth = enemyBase.currentHealth;
            float maxHealth = enemyBase.maxHealth;
            healthPercentage = (curHealth / maxHealth) * 100.0f;

            if (healthPercentage <= 0.0f)
            {

                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                // Resetting the triggers keeps an attack queued before the hit from playing after
                // the flinch.
                enemyBase.MyAnim.ResetTrigger("RushAttack");
                enemyBase.MyAnim.ResetTrigger("UpperCut");
                enemyBase.MyAnim.ResetTrigger("SpinAttack");
                enemyBase.MyAnim.ResetTrigger("Backstep");
                enemyBase.MyAnim.ResetTrigger("FlyingKick");
                enemyBase.MyAnim.ResetTrigger("Multipunch");
                enemyBase.MyAnim.ResetTrigger("Teleport");
                enemyBase.MyAnim.ResetTrigger("YoyoProjectile");
                enemyBase.MyAnim.ResetTrigger("ShadowHands");
                enemyBase.MyAnim.ResetTrigger("ShootLaser");
                enemyBase.MyAnim.ResetTrigger("SpawnSpears");
                enemyBase.MyAnim.ResetTrigger("ShockwaveAttack");
                enemyBase.MyAnim.ResetTrigger("ProjectileBarrage");
                enemyBase.MyAnim.ResetTrigger("IsDiveAttack");
                enemyBase.MyAnim.SetBool("IsDivingAttack", false);
                enemyBase.MyAnim.SetBool("IsDiagonal", false);
                enemyBase.MyAnim.SetTrigger("IsFlinch");

                enemyBase.PlayRoundRobinAudio(29);
                enemyBase.battleMusicManager.ChangePhase(4);
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    /// <summary>
    /// Counts down the rest window, then advances the cooldowns for the current mode only. Grounded
    /// attacks count on the ground, and dive, barrage and shockwave count while flying. Cooldowns
    /// for the other mode keep their progress until the mode changes back.
    /// </summary>
    private void Timers()
    {
        if (attackRest)
        {
            if (attackRestTimer > 0.0f)
            {
                attackRestTimer -= Time.deltaTime;
            }
            else
            {
                attackRest = false;
                enemyBase.enemyData.attackRest = attackRest;
            }
        }

        // Once the opening wait is over, rest freezes every cooldown and the mode-switch timer.
        // During the opening wait they keep counting even while resting.
        if (attackRest && waitingTimer <= 0.0f)
        {
            return;
        }
        else
        {
            if (changeModeEnabled)
            {
                if (changeModeTimer > 0f)
                {
                    changeModeTimer -= Time.deltaTime;
                }
                else
                {
                    // The timer is refilled before the flip, so the next flip comes a full
                    // cooldown later.
                    changeModeTimer = changeModeCooldown;

                    if (isFlying)
                    {
                        ToggleFlying(false);
                    }
                    else
                    {
                        ToggleFlying(true);
                    }
                }
            }

            if (!isFlying)
            {
                //Rush Attack
                if (!canRushAttack)
                {
                    if (rushAttackTimer < rushAttackCooldown)
                    {
                        rushAttackTimer += Time.deltaTime;
                    }
                    else
                    {
                        rushAttackTimer = 0.0f;
                        canRushAttack = true;
                    }
                }

                //UpperCut
                if (!canUppercutCombo)
                {
                    if (uppercutComboTimer < uppercutComboCooldown)
                    {
                        uppercutComboTimer += Time.deltaTime;
                    }
                    else
                    {
                        uppercutComboTimer = 0.0f;
                        canUppercutCombo = true;
                    }
                }

                //Spin Attack
                if (!canSpinAttack)
                {
                    if (spinAttackTimer < spinAttackCooldown)
                    {
                        spinAttackTimer += Time.deltaTime;
                    }
                    else
                    {
                        spinAttackTimer = 0.0f;
                        canSpinAttack = true;
                    }
                }

                //Multipunch
                if (!canMultipunch && multipunchEnabled)
                {
                    if (multipunchTimer < multiPunchCooldown)
                    {
                        multipunchTimer += Time.deltaTime;
                    }
                    else
                    {
                        multipunchTimer = 0.0f;
                        canMultipunch = true;
                    }
                }

                //Reposition
                if (!canReposition)
                {
                    // Reposition time counts only while the boss is at height 7 or lower, so time
                    // spent high in the air does not bring a reposition closer.
                    if (enemyBase.transform.position.y <= 7.0f && repositionEnabled)
                    {
                        if (repositionTimer < repositionCooldown)
                        {
                            repositionTimer += Time.deltaTime;
                        }
                        else
                        {
                            repositionTimer = 0.0f;
                            canReposition = true;
                        }
                    }
                }

                //Backstep
                if (!canBackstep)
                {
                    if (backstepTimer < backstepCooldown)
                    {
                        backstepTimer += Time.deltaTime;
                    }
                    else
                    {
                        backstepTimer = 0.0f;
                        canBackstep = true;
                    }
                }

                //Shadow Hands
                if (!canShadowHandsFloor && shadowHandsEnabled)
                {
                    if (shadowHandsFloorTimer < shadowHandsFloorCooldown)
                    {
                        shadowHandsFloorTimer += Time.deltaTime;
                    }
                    else
                    {
                        shadowHandsFloorTimer = 0.0f;
                        canShadowHandsFloor = true;
                    }
                }

                //Shadow Yoyo / Projectile
                if (!canYoyoProjectile && yoyoProjectileEnabled)
                {
                    if (yoyoProjectileTimer < yoyoProjectileCooldown)
                    {
                        yoyoProjectileTimer += Time.deltaTime;
                    }
                    else
                    {
                        yoyoProjectileTimer = 0.0f;
                        canYoyoProjectile = true;
                    }
                }

                //Charge Laser
                if (!canChargeLaser && chargeLaserEnabled)
                {
                    if (chargeLaserTimer < chargeLaserCooldown)
                    {
                        chargeLaserTimer += Time.deltaTime;
                    }
                    else
                    {
                        chargeLaserTimer = 0.0f;
                        // The charge effect starts when the charge completes and stays on until
                        // GroundedVersion fires the shot.
                        enemyBase.otherParticleSystems[2].Play();
                        canChargeLaser = true;
                    }
                }

                //Shoot Laser
                if (canChargeLaser && !canShootLaser && shootLaserEnabled)
                {
                    // The shot timer counts only after the charge is ready, so both waits add up.
                    if (shootLaserTimer < shootLaserCooldown)
                    {
                        shootLaserTimer += Time.deltaTime;
                    }
                    else
                    {
                        shootLaserTimer = 0.0f;
                        canShootLaser = true;
                    }
                }

                //Spawn Spears
                if (!canSpawnSpears && spawnSpearsEnabled)
                {
                    if (spawnSpearsTimer < spawnSpearsCooldown)
                    {
                        spawnSpearsTimer += Time.deltaTime;
                    }
                    else
                    {
                        spawnSpearsTimer = 0.0f;
                        canSpawnSpears = true;
                    }
                }
            }
            else
            {
                //Dive Attack
                if (!canDiveAttack && diveAttackEnabled)
                {
                    if (diveAttackTimer < diveAttackCooldown)
                    {
                        diveAttackTimer += Time.deltaTime;
                    }
                    else
                    {
                        diveAttackTimer = 0.0f;
                        canDiveAttack = true;
                    }
                }

                //Projectile Barrage
                if (!canProjectileBarrage && projectileBarrageEnabled)
                {
                    if (projectileBarrageTimer < projectileBarrageCooldown)
                    {
                        projectileBarrageTimer += Time.deltaTime;
                    }
                    else
                    {
                        projectileBarrageTimer = 0.0f;
                        canProjectileBarrage = true;
                    }
                }

                //Shockwave Attack
                if (!canShockwaveAttack && shockwaveAttackEnabled)
                {
                    if (shockwaveAttackTimer < shockwaveAttackCooldown)
                    {
                        shockwaveAttackTimer += Time.deltaTime;
                    }
                    else
                    {
                        shockwaveAttackTimer = 0.0f;
                        canShockwaveAttack = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Completes a pending teleport. After the 0.3 s set by TeleportToPosition runs out,
    /// TeleportOut runs once, and doTeleportOnce blocks repeats until the next teleport.
    /// </summary>
    private void UnrestrictedTimers()
    {
        if (teleportTimer > 0.0f)
        {
            teleportTimer -= Time.deltaTime;
        }
        else
        {
            if (!doTeleportOnce)
            {
                doTeleportOnce = true;
                TeleportOut();
            }
        }
    }

    /// <summary>
    /// True only when no attack is playing and the rest window is over; most chooser branches
    /// require it.
    /// </summary>
    private bool HasFinishedAttacking()
    {
        if (!enemyBase.Attack && !attackRest)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Handler for EvStartEndJump. It starts the rest window, ends an uppercut or dive in progress
    /// with zeroed velocity, and switches off the attack colliders.
    /// </summary>
    private void OnGrounded()
    {
        Rest();

        if (hasUpperCut)
        {
            hasUpperCut = false;
            enemyBase.ZeroVelocity();
            enemyBase.disableFlip = false;
        }

        if (isDivingAttack)
        {
            isDivingAttack = false;
            enemyBase.MyAnim.SetBool("IsDivingAttack", false);
            enemyBase.ZeroVelocity();
        }

        enemyBase.DisableAttackColliders();
    }

    private void MoveTowards()
    {
        enemyBase.MoveHorizontal();
        // The two walk flags are kept mutually exclusive, so the opposite one is cleared here and
        // in WalkBack.
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        enemyBase.MyAnim.SetBool("IsWalking", true);
    }

    private void WalkBack()
    {
        enemyBase.AvoidTargetHorizontaly();
        enemyBase.MyAnim.SetBool("IsWalking", false);
        enemyBase.MyAnim.SetBool("IsWalkingBack", true);
    }

    private void FlyBack()
    {
        enemyBase.AvoidTarget();
    }

    /// <summary>
    /// Besides ending both walk animations, sets a 0.2 s delay. Both movement branches count this
    /// delay down before moving again.
    /// </summary>
    private void StopWalking()
    {
        waitBeforeAvoidTimer = 0.2f;

        enemyBase.MyAnim.SetBool("IsWalking", false);
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
    }

    /// <summary>
    /// Opens the rest window; Timers counts attackRestTimer down and clears attackRest when it runs
    /// out.
    /// </summary>
    private void Rest()
    {
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

    /// <summary>
    /// Switches gravity to 0 for flight or 4 on the ground and mirrors the mode to the animator.
    /// The choosers and Timers read isFlying to pick their branch set.
    /// </summary>
    private void ToggleFlying(bool value)
    {
        isFlying = value;

        if (isFlying)
        {
            enemyBase.MyRigidbody2D.gravityScale = 0.0f;
        }
        else
        {
            enemyBase.MyRigidbody2D.gravityScale = 4.0f;
        }

        enemyBase.MyAnim.SetBool("IsFlying", isFlying);
    }

    /// <summary>
    /// Pushes with an impulse of 80 along the direction captured by EndFlyingKickAim, so that event
    /// must run first. A zero vector normalises to zero and gives no push.
    /// </summary>
    void PushFlyingKick()
    {
        enemyBase.MyRigidbody2D.AddForce(moveToPlayerPos.normalized * 80.0f, ForceMode2D.Impulse);
    }

    /// <summary>
    /// Locks facing and captures the boss-to-target vector at this moment; the kick then follows it
    /// even if the target moves.
    /// </summary>
    void EndFlyingKickAim()
    {
        enemyBase.DisableFlipOnAttack();
        moveToPlayerPos = enemyBase.Target.position - enemyBase.transform.position;
        enemyBase.enemyData.disableFlipInAir = true;
        enemyBase.disableFlip = true;
    }

    void StartMultipunch()
    {
        // Plays particle system 0 when facing right and 1 when facing left.
        if (enemyBase.IsFacingRight())
        {
            enemyBase.otherParticleSystems[0].Play();
        }
        else
        {
            enemyBase.otherParticleSystems[1].Play();
        }
    }

    /// <summary>
    /// Teleports to 2 units from the target, keeping the current height. The boss lands on the
    /// target's left when it is at positive x, and on its right otherwise. Example: boss at x = 3
    /// and target at x = 1 lands at x = -1.
    /// </summary>
    void Reposition()
    {
        if (enemyBase.transform.position.x > 0.0f)
        {
            TeleportToPosition(new Vector3(enemyBase.Target.position.x - 2.0f, enemyBase.transform.position.y, 0.0f));
        }
        else
        {
            TeleportToPosition(new Vector3(enemyBase.Target.position.x + 2.0f, enemyBase.transform.position.y, 0.0f));
        }
    }

    /// <summary>
    /// Starts a teleport: stores the destination, leaves a departure effect at the current spot and
    /// sets isTeleporting. The boss does not move until UnrestrictedTimers calls TeleportOut 0.3 s
    /// later.
    /// </summary>
    void TeleportToPosition(Vector3 teleportPosition)
    {
        newTeleportPosition = teleportPosition;
        teleportTimer = 0.3f;
        doTeleportOnce = false;

        //Despawn archer projectiles
        if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
        {
            // Player projectiles parented under the boss, inactive ones included, go back to their
            // pool so they do not move with it.
            PlayerProjectile[] decals = enemyBase.GetComponentsInChildren<PlayerProjectile>(true);

            foreach (PlayerProjectile decal in decals)
            {
                decal.DestroyPooledObject();
            }
        }

        enemyBase.SpawnDecalAtPosition("Darkest Echo Teleport Out", enemyBase.transform.position);
        isTeleporting = true;
    }

    /// <summary>
    /// Arrives at the stored destination and starts what the teleport was for: a dive or a
    /// shockwave. For a plain reposition it clears enemyBase.Attack so the chooser can act again.
    /// </summary>
    void TeleportOut()
    {
        enemyBase.SpawnDecalAtPosition("Darkest Echo Teleport In", newTeleportPosition);
        enemyBase.transform.position = newTeleportPosition;
        isTeleporting = false;

        if (isDivingAttack)
        {
            SummonSpearsOnDive();
            enemyBase.enemyData.disableFlipInAir = true;
            // The aim vector is taken after the move, from the new position, for the diagonal push
            // in StartDive.
            moveToPlayerPos = enemyBase.Target.position - enemyBase.transform.position;
            enemyBase.MyAnim.SetTrigger("IsDiveAttack");
        }
        else if (isShockwaveAttacking)
        {
            enemyBase.MyAnim.SetTrigger("ShockwaveAttack");
        }
        else
        {
            enemyBase.Attack = false;
        }
    }

    void YoyoProjectile()
    {
        // Spawns the projectile that matches the facing, at projectilePositions[0].
        if (enemyBase.IsFacingRight())
        {
            enemyBase.SpawnProjectile("DE_Projectile_R", enemyBase.projectilePositions[0].position);
        }
        else
        {
            enemyBase.SpawnProjectile("DE_Projectile_L", enemyBase.projectilePositions[0].position);
        }
    }

    void ShootLaser()
    {
        if (enemyBase.IsFacingRight())
        {
            enemyBase.otherParticleSystems[3].Play();
        }
        else
        {
            enemyBase.otherParticleSystems[4].Play();
        }
    }

    void SummonDarkestSpears()
    {
        // Three spears around the target: one above it at height 11 and one 5 units to each side
        // at height 9.
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.Target.position.x, 11.0f, 0.0f));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.Target.position.x - 5.0f, 9.0f, 0.0f));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.Target.position.x + 5.0f, 9.0f, 0.0f));
    }

    void SummonSpearsOnDive()
    {
        // Five spears around the boss's arrival point. Example: a boss at (2, 10) spawns them at
        // (2, 15), (-3, 10), (7, 10), (5, 13) and (-1, 13).
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x, enemyBase.transform.position.y + 5.0f, 0.0f));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x - 5.0f, enemyBase.transform.position.y, 0.0f));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x + 5.0f, enemyBase.transform.position.y, 0.0f));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x + 3.0f, enemyBase.transform.position.y + 3.0f, 0.0f));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x - 3.0f, enemyBase.transform.position.y + 3.0f, 0.0f));
    }

    void StartDive()
    {
        // Diagonal dives push with an impulse of 80 along the aim vector set in TeleportOut;
        // straight dives call PushDown with 60.
        if (isDiagonal)
        {
            enemyBase.MyRigidbody2D.AddForce(moveToPlayerPos.normalized * 80.0f, ForceMode2D.Impulse);
        }
        else
        {
            enemyBase.PushDown(60.0f);
        }
    }
}
