/*
 * Runs one boss behaviour state through Enter, a per-frame Execute and Exit. Enter scales health,
 * damage and speed for the current difficulty and subscribes handlers to the boss's animation
 * events. Each frame the boss picks at most one action from a priority chain in either a grounded
 * or a flying branch, gated by "can" flags that Timers refills after each cooldown. The animation
 * event handlers then apply the actual impulses, projectiles and particles. A teleport takes two
 * steps: TeleportToPosition stores the destination and starts a 0.3 s countdown, and
 * UnrestrictedTimers later calls TeleportOut, which moves the boss and, for a dive or shockwave,
 * starts the follow-up attack.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Holds all per-fight state in fields, so one instance should drive one boss between Enter and
/// Exit.
/// </summary>
public class DarkestEchoPattern1 : IEnemyState
{
    /// <summary>
    /// Shared boss object that every method reads and writes. It is only assigned in Enter, so
    /// Execute and the event handlers need Enter to have run first.
    /// </summary>
    EnemyBase enemyBase;

    /// <summary>
    /// Length of the pause that Rest starts after each attack end or landing. Harder difficulties
    /// shorten it in Enter.
    /// </summary>
    float attackRestCooldown = 0.75f;
    /// <summary>
    /// True while attackRestTimer counts down. HasFinishedAttacking returns false during this time,
    /// so most attacks cannot be chosen.
    /// </summary>
    bool attackRest;
    float attackRestTimer;

    /// <summary>
    /// Each ability uses the same pattern. Its can-flag is set true once its timer counts up to the
    /// cooldown, the branch that uses it sets the flag false, and counting restarts from zero.
    /// </summary>
    bool canRushAttack;
    float rushAttackCooldown = 1f;
    float rushAttackTimer;

    bool canUppercutCombo;
    float uppercutComboCooldown = 1.8f;
    float uppercutComboTimer;

    /// <summary>
    /// hasUpperCut marks a running uppercut combo. doFlyingKickOnce keeps the flying kick to one
    /// trigger per combo.
    /// </summary>
    bool hasUpperCut;
    bool doFlyingKickOnce;

    bool canSpinAttack;
    float spinAttackCooldown = 3f;
    float spinAttackTimer;

    bool canMultipunch;
    float multiPunchCooldown = 2.1f;
    float multipunchTimer;
    /// <summary>
    /// Each Enabled flag gates both the selection branch and the cooldown refill, and bool fields
    /// start false.
    /// </summary>
    bool multipunchEnabled;

    bool canShadowHandsFloor;
    float shadowHandsFloorCooldown = 2f;
    float shadowHandsFloorTimer;
    bool shadowHandsEnabled;

    bool canYoyoProjectile;
    float yoyoProjectileCooldown = 1.7f;
    float yoyoProjectileTimer;
    bool yoyoProjectileEnabled;

    bool canChargeLaser;
    float chargeLaserCooldown = 2f;
    float chargeLaserTimer;
    bool chargeLaserEnabled;

    /// <summary>
    /// The shot cooldown only advances while canChargeLaser is true, so a shot always follows a
    /// full charge.
    /// </summary>
    bool canShootLaser;
    float shootLaserCooldown = 1.1f;
    float shootLaserTimer;
    bool shootLaserEnabled;

    bool canSpawnSpears;
    float spawnSpearsCooldown = 1.35f;
    float spawnSpearsTimer;
    bool spawnSpearsEnabled;

    /// <summary>
    /// The reposition timer only advances while the boss is at y 7 or below.
    /// </summary>
    float repositionCooldown = 5f;
    float repositionTimer;
    bool canReposition;
    bool repositionEnabled;

    bool canBackstep;
    float backstepCooldown = 3f;
    float backstepTimer;

    bool canDiveAttack;
    float diveAttackCooldown = 2.8f;
    float diveAttackTimer;
    /// <summary>
    /// While isDivingAttack is true, Execute freezes Timers and FlyingVersion does nothing until
    /// OnGrounded clears it. isDiagonal picks an impulse or a straight push in StartDive.
    /// </summary>
    bool isDivingAttack;
    bool isDiagonal;
    bool diveAttackEnabled;

    bool canProjectileBarrage;
    float projectileBarrageCooldown = 1.9f;
    float projectileBarrageTimer;
    /// <summary>
    /// Set when the barrage starts, which also re-enables flipping. AttackEnded consumes it to
    /// disable flipping again.
    /// </summary>
    bool hasProjectileBarrage;
    bool projectileBarrageEnabled;

    bool canShockwaveAttack;
    float shockwaveAttackCooldown = 2.9f;
    float shockwaveAttackTimer;
    /// <summary>
    /// Blocks every other choice in both branches until AttackEnded clears it.
    /// </summary>
    bool isShockwaveAttacking;
    bool shockwaveAttackEnabled;

    /// <summary>
    /// While positive, HandleBossMainLogic only counts it down and chooses no action.
    /// </summary>
    float waitingTimer;

    /// <summary>
    /// When changeModeEnabled, the boss swaps between grounded and flying every changeModeCooldown
    /// seconds.
    /// </summary>
    float changeModeCooldown = 5f;
    float changeModeTimer;
    bool changeModeEnabled;

    float distInBetween;
    /// <summary>
    /// StopWalking sets this to 0.2 s, so walking or avoiding resumes only after that short pause.
    /// </summary>
    float waitBeforeAvoidTimer;

    /// <summary>
    /// Adds up grounded time during an uppercut combo. At 2 s it clears the combo so selection can
    /// resume.
    /// </summary>
    float flyingKickFixTimer;

    /// <summary>
    /// teleportTimer delays the move, newTeleportPosition holds the destination, and isTeleporting
    /// freezes Timers and the grounded chain until TeleportOut runs.
    /// </summary>
    float teleportTimer;
    Vector3 newTeleportPosition;
    bool isTeleporting;

    /// <summary>
    /// Direction from boss to target, captured before flying kicks and dives. It is normalized
    /// before use, so its length does not change the push.
    /// </summary>
    Vector2 moveToPlayerPos;

    /// <summary>
    /// True means no teleport is pending. TeleportToPosition sets it false so that
    /// UnrestrictedTimers calls TeleportOut exactly once when the timer runs out.
    /// </summary>
    bool doTeleportOnce = true;

    bool isFlying;

    public void Enter(EnemyBase enemyBase)
    {
        // Stored first, because every later step and handler goes through this reference.
        this.enemyBase = enemyBase;

        //Subscribe All Animation Methods Here
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;

        enemyBase.EvStartEndJump += OnGrounded;

        // Creates a fresh eight-slot array, replacing whatever handlers the slots held. Exit
        // removes from the same indexes, so the two lists must stay in step.
        enemyBase.EvCustomEvents = new System.Action[8];
        enemyBase.EvCustomEvents[0] += PushFlyingKick;
        enemyBase.EvCustomEvents[1] += EndFlyingKickAim;
        enemyBase.EvCustomEvents[2] += StartMultipunch;
        enemyBase.EvCustomEvents[3] += Reposition;
        enemyBase.EvCustomEvents[4] += YoyoProjectile;
        enemyBase.EvCustomEvents[5] += ShootLaser;
        enemyBase.EvCustomEvents[6] += SummonDarkestSpears;
        enemyBase.EvCustomEvents[7] += StartDive;

        // One custom flag slot, starting false.
        enemyBase.customBools = new bool[1];
        enemyBase.customBools[0] = false;

        // Health is scaled first and maxHealth is copied from it, so the boss starts at full
        // health. For example, 1000 base health on Heroic becomes 1300 current and 1300 max.
        float multiplier = 0f;
        float multiplier2 = 0f;
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            multiplier = 1.3f;//130% to base HP
            multiplier2 = 1.25f;//125% to base DMG

            attackRestCooldown = 0.55f;

            enemyBase.currentHealth *= multiplier;
            enemyBase.maxHealth = enemyBase.currentHealth;

            // Phase thresholds are scaled by the same factor, so they keep their share of the
            // raised health.
            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
            {
                enemyBase.phaseHPs[i] *= multiplier;
            }

            enemyBase.minDamage *= multiplier2;
            enemyBase.maxDamage *= multiplier2;

            // These branches set absolute move speed and animator speed. The faster animator speed
            // also makes the animation events fire sooner.
            enemyBase.moveSpeed = 6.2f;
            enemyBase.MyAnim.speed = 1.25f;

            rushAttackCooldown = 0.65f;

            uppercutComboCooldown = 1.25f;

            spinAttackCooldown = 2f;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            multiplier = 1.6f;//160% to base HP
            multiplier2 = 1.4f;//140% to base DMG

            attackRestCooldown = 0.35f;

            enemyBase.currentHealth *= multiplier;
            enemyBase.maxHealth = enemyBase.currentHealth;

            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
            {
                enemyBase.phaseHPs[i] *= multiplier;
            }

            enemyBase.minDamage *= multiplier2;
            enemyBase.maxDamage *= multiplier2;

            enemyBase.moveSpeed = 6.5f;
            enemyBase.MyAnim.speed = 1.3f;

            rushAttackCooldown = 0.45f;

            uppercutComboCooldown = 0.8f;

            spinAttackCooldown = 1.6f;
        }
        else
        {
            multiplier = 1.1f;//110% to base HP
            multiplier2 = 1.15f;//115% to base DMG

            enemyBase.currentHealth *= multiplier;
            enemyBase.maxHealth = enemyBase.currentHealth;

            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
            {
                enemyBase.phaseHPs[i] *= multiplier;
            }

            enemyBase.minDamage *= multiplier2;
            enemyBase.maxDamage *= multiplier2;

            enemyBase.MyAnim.speed = 1.2f;
        }

        // Runs after all scaling, so it sees the final health and damage values.
        enemyBase.AdjustEnemyStats();

        // Makes the first mode change wait a full cooldown.
        if (changeModeEnabled) changeModeTimer = changeModeCooldown;
    }

    public void Execute()
    {
        // Once the target is dead, no selection, health check or timer runs.
        if (enemyBase.TargetController.isDead)
        {
            return;
        }

        HandleBossMainLogic();
        HandleRemainingHealth();

        // Cooldowns freeze during an attack, a flinch, a teleport or a dive. UnrestrictedTimers
        // still runs so a pending teleport can finish and end the freeze.
        if (!enemyBase.Attack && !enemyBase.Flinch && !isTeleporting && !isDivingAttack) Timers();
        UnrestrictedTimers();
    }

    private void AttackEntered()
    {

    }

    private void AttackEnded()
    {
        // Every finished attack starts the rest period.
        Rest();

        // The barrage turned flipping on while it ran, so flipping is turned back off here.
        if (hasProjectileBarrage)
        {
            hasProjectileBarrage = false;
            
            enemyBase.enemyData.disableFlipInAir = true;

            enemyBase.DisableFlipOnAttack();
        }

        if (isShockwaveAttacking) isShockwaveAttacking = false;
    }

    public void Exit()
    {
        //Unsuscribe All Animation Methods Here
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

    public void OnTriggerEnter(Collider2D other)
    {

    }

    private void HandleBossMainLogic()
    {
        // Computed once per frame and shared by both branches' distance checks.
        distInBetween = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        if (waitingTimer > 0)
        {
            waitingTimer -= Time.deltaTime;
        }
        else
        {
            if (isFlying) FlyingVersion();
            else GroundedVersion();
        }
    }

    private void FlyingVersion()
    {
        // The empty branches keep the boss from choosing anything while a dive or shockwave runs.
        // The order below is the priority: shockwave, then barrage, then dive, then avoidance.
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
            // Teleports to a random x within 1 unit of the target at height 5. TeleportOut
            // triggers ShockwaveAttack once the boss arrives.
            TeleportToPosition(new Vector3(UnityEngine.Random.Range(enemyBase.Target.position.x - 1, enemyBase.Target.position.x + 1), 5, 0));
        }
        else if (canProjectileBarrage && HasFinishedAttacking() && projectileBarrageEnabled)
        {
            // The boss climbs until y reaches 7 before the barrage starts. canProjectileBarrage
            // stays true during the climb, so this branch keeps winning.
            if (enemyBase.transform.position.y < 7)
            {
                enemyBase.MoveVerticaly();
            }
            else
            {
                canProjectileBarrage = false;

                enemyBase.enemyData.disableFlipInAir = false;

                enemyBase.EnableFlipOnAttack();

                enemyBase.MyAnim.SetTrigger("ProjectileBarrage");
                hasProjectileBarrage = true;
            }
        }
        else if (canDiveAttack && HasFinishedAttacking() && diveAttackEnabled)
        {
            canDiveAttack = false;

            // Moves straight up to height 10. isDivingAttack is set further down in the same
            // frame, before the 0.3 s timer ends, so TeleportOut sees the dive.
            TeleportToPosition(new Vector3(enemyBase.transform.position.x, 10, 0));

            enemyBase.MyAnim.SetBool("IsDivingAttack", true);

            float horizontalDistInBetween=0;
            if (enemyBase.Target.position.x > enemyBase.transform.position.x)
            {
                horizontalDistInBetween = enemyBase.Target.position.x - enemyBase.transform.position.x;
            }
            else
            {
                horizontalDistInBetween = enemyBase.transform.position.x - enemyBase.Target.position.x;
            }

            // The dive is vertical within 4 units horizontally and diagonal beyond that. For
            // example, boss at x 0 and target at x 3 gives a vertical dive; target at x -6 gives
            // 6, so the dive is diagonal.
            if (horizontalDistInBetween <= 4)
            {
                isDiagonal = false;
                enemyBase.MyAnim.SetBool("IsDiagonal", false);
            }
            else
            {
                isDiagonal = true;
                enemyBase.MyAnim.SetBool("IsDiagonal", true);
            }

            isDivingAttack = true;

            enemyBase.enemyData.disableFlipInAir = false;
        }
        else if (!enemyBase.Attack && distInBetween < 7)
        {
            if (waitBeforeAvoidTimer > 0)
            {
                waitBeforeAvoidTimer -= Time.deltaTime;
            }
            else
            {
                FlyBack();
            }
        }
    }

    private void GroundedVersion()
    {
        // The first matching branch wins each frame, so the order here is the grounded priority.
        if (isTeleporting)
        {

        }
        else if(hasUpperCut)
        {
            // The uppercut launches the boss upward. At height 8 the flying kick starts once:
            // gravity and velocity are zeroed so the boss hangs while aiming.
            if (enemyBase.transform.position.y >= 8 && !doFlyingKickOnce)
            {
                doFlyingKickOnce = true;
                enemyBase.SetGravity(0);
                enemyBase.ZeroVelocity();

                enemyBase.enemyData.disableFlipInAir = false;

                enemyBase.EnableFlipOnAttack();

                enemyBase.MyAnim.SetTrigger("FlyingKick");
            }

            // Grounded frames during a combo add up. After 2 s the combo is cleared even if
            // OnGrounded did not clear it.
            if (enemyBase.IsGrounded())
            {
                StopWalking();

                flyingKickFixTimer += Time.deltaTime;
                
                if (flyingKickFixTimer >= 2)
                {
                    flyingKickFixTimer = 0f;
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
            // Same shockwave setup as the flying branch.
            TeleportToPosition(new Vector3(UnityEngine.Random.Range(enemyBase.Target.position.x - 1, enemyBase.Target.position.x + 1), 5, 0));
        }
        else if (canDiveAttack && HasFinishedAttacking() && diveAttackEnabled)
        {
            canDiveAttack = false;

            TeleportToPosition(new Vector3(enemyBase.transform.position.x, 10, 0));

            enemyBase.MyAnim.SetBool("IsDivingAttack", true);

            float horizontalDistInBetween = 0;
            if (enemyBase.Target.position.x > enemyBase.transform.position.x)
            {
                horizontalDistInBetween = enemyBase.Target.position.x - enemyBase.transform.position.x;
            }
            else
            {
                horizontalDistInBetween = enemyBase.transform.position.x - enemyBase.Target.position.x;
            }

            // Same 4-unit vertical or diagonal rule as the flying dive.
            if (horizontalDistInBetween <= 4)
            {
                isDiagonal = false;
                enemyBase.MyAnim.SetBool("IsDiagonal", false);
            }
            else
            {
                isDiagonal = true;
                enemyBase.MyAnim.SetBool("IsDiagonal", true);
            }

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
            // Firing also consumes the charge and stops the charge particles that Timers started.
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
        else if (canReposition && !enemyBase.Attack && distInBetween >= 7 && repositionEnabled)
        {
            canReposition = false;
            enemyBase.MyAnim.SetTrigger("Teleport");
        }
        else if (canBackstep && !enemyBase.Attack && distInBetween <= 5)
        {
            // Backstep has no Enabled flag, so on the ground it depends only on its cooldown and
            // on the target being within 5 units.
            canBackstep = false;
            enemyBase.MyAnim.SetTrigger("Backstep");
        }
        else if (canMultipunch && HasFinishedAttacking() && distInBetween <= 6 && multipunchEnabled)
        {
            canMultipunch = false;
            enemyBase.MyAnim.SetTrigger("Multipunch");
        }
        else if (canSpinAttack && HasFinishedAttacking() && distInBetween >= 8)
        {
            canSpinAttack = false;
            enemyBase.MyAnim.SetTrigger("SpinAttack");
        }
        else if (canRushAttack && HasFinishedAttacking() && distInBetween <= 12)
        {
            canRushAttack = false;
            enemyBase.MyAnim.SetTrigger("RushAttack");
        }
        else if (canUppercutCombo && HasFinishedAttacking() && distInBetween <= 6)
        {
            canUppercutCombo = false;
            enemyBase.MyAnim.SetTrigger("UpperCut");

            // Starts the combo state that the hasUpperCut branch then follows each frame.
            hasUpperCut = true;
            doFlyingKickOnce = false;
            flyingKickFixTimer = 0;
        }
        else if (enemyBase.grounded)
        {
            if (!enemyBase.Attack && attackRest)
            {
                if (waitBeforeAvoidTimer > 0)
                {
                    waitBeforeAvoidTimer -= Time.deltaTime;
                }
                else if (distInBetween < 7)
                {
                    WalkBack();
                }
            }
            else if (!enemyBase.Attack && distInBetween > 3.7f)
            {
                if (waitBeforeAvoidTimer > 0)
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

    private void HandleRemainingHealth()
    {
        if (enemyBase.isDamaged)
        {
            float remainingHealthPercent = 0f;

            // Health as a percentage of max. For example, 0 of 1300 gives 0, which starts the
            // phase change.
            remainingHealthPercent = (enemyBase.currentHealth / enemyBase.maxHealth) * 100f;

            if (remainingHealthPercent <= 0)
            {
                // Clears walking and any queued attack triggers so the flinch plays cleanly. The
                // music phase and the battle UI then advance.
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);

                enemyBase.MyAnim.ResetTrigger("RushAttack");
                enemyBase.MyAnim.ResetTrigger("UpperCut");
                enemyBase.MyAnim.ResetTrigger("SpinAttack");
                enemyBase.MyAnim.ResetTrigger("Backstep");
                enemyBase.MyAnim.ResetTrigger("FlyingKick");

                enemyBase.MyAnim.SetTrigger("IsFlinch");

                //audio round robin
                enemyBase.PlayRoundRobinAudio(29);

                enemyBase.battleMusicManager.ChangePhase(1);
                
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    private void Timers()
    {
        // Counts down the rest and lowers both rest flags together when it ends.
        if (attackRest)
        {
            if (attackRestTimer > 0)
            {
                attackRestTimer -= Time.deltaTime;
            }
            else
            {
                attackRest = false;
                enemyBase.enemyData.attackRest = false;
            }
        }

        // While resting with no waiting time left, every cooldown below stays frozen for that
        // frame.
        if (attackRest && waitingTimer <= 0) return;

        if (changeModeEnabled)
        {
            if (changeModeTimer > 0)
            {
                changeModeTimer -= Time.deltaTime;
            }
            else
            {
                changeModeTimer = changeModeCooldown;

                // Flips the mode each time the timer expires.
                if(isFlying) ToggleFlying(false);
                else ToggleFlying(true);
            }
        }

        // Only the current mode's abilities refill, so the other mode's cooldowns pause until the
        // boss switches back.
        if (!isFlying)
        {
            if (!canRushAttack)
            {
                // For example, with a 1 s cooldown at 60 frames per second the flag turns true
                // after about 60 unpaused frames and the timer resets to 0. It starts counting
                // again only after the attack uses the flag.
                if (rushAttackTimer < rushAttackCooldown)
                {
                    rushAttackTimer += Time.deltaTime;
                }
                else
                {
                    rushAttackTimer = 0f;
                    canRushAttack = true;
                }
            }

            if (!canUppercutCombo)
            {
                if (uppercutComboTimer < uppercutComboCooldown)
                {
                    uppercutComboTimer += Time.deltaTime;
                }
                else
                {
                    uppercutComboTimer = 0f;
                    canUppercutCombo = true;
                }
            }

            if (!canSpinAttack)
            {
                if (spinAttackTimer < spinAttackCooldown)
                {
                    spinAttackTimer += Time.deltaTime;
                }
                else
                {
                    spinAttackTimer = 0f;
                    canSpinAttack = true;
                }
            }

            if (!canMultipunch && multipunchEnabled)
            {
                if (multipunchTimer < multiPunchCooldown)
                {
                    multipunchTimer += Time.deltaTime;
                }
                else
                {
                    multipunchTimer = 0f;
                    canMultipunch = true;
                }
            }

            if (!canReposition)
            {
                // Reposition cooldown only advances while the boss is at or below height 7.
                if (enemyBase.transform.position.y <= 7 && repositionEnabled)
                {
                    if (repositionTimer < repositionCooldown)
                    {
                        repositionTimer += Time.deltaTime;
                    }
                    else
                    {
                        repositionTimer = 0f;
                        canReposition = true;
                    }
                }
            }

            if (!canBackstep)
            {
                if (backstepTimer < backstepCooldown)
                {
                    backstepTimer += Time.deltaTime;
                }
                else
                {
                    backstepTimer = 0f;
                    canBackstep = true;
                }
            }

            if (!canShadowHandsFloor && shadowHandsEnabled)
            {
                if (shadowHandsFloorTimer < shadowHandsFloorCooldown)
                {
                    shadowHandsFloorTimer += Time.deltaTime;
                }
                else
                {
                    shadowHandsFloorTimer = 0f;
                    canShadowHandsFloor = true;
                }
            }

            if (!canYoyoProjectile && yoyoProjectileEnabled)
            {
                if (yoyoProjectileTimer < yoyoProjectileCooldown)
                {
                    yoyoProjectileTimer += Time.deltaTime;
                }
                else
                {
                    yoyoProjectileTimer = 0f;
                    canYoyoProjectile = true;
                }
            }

            if (!canChargeLaser && chargeLaserEnabled)
            {
                if (chargeLaserTimer < chargeLaserCooldown)
                {
                    chargeLaserTimer += Time.deltaTime;
                }
                else
                {
                    chargeLaserTimer = 0f;

                    // The charge particles start when the charge is ready and keep playing until
                    // the shot stops them.
                    enemyBase.otherParticleSystems[2].Play();

                    canChargeLaser = true;
                }
            }

            // With the default 2 s charge and 1.1 s shot cooldown, a shot is ready no sooner than
            // 3.1 unpaused seconds after the previous one.
            if (canChargeLaser && !canShootLaser && shootLaserEnabled)
            {
                if (shootLaserTimer < shootLaserCooldown)
                {
                    shootLaserTimer += Time.deltaTime;
                }
                else
                {
                    shootLaserTimer = 0f;
                    canShootLaser = true;         
                }
            }

            if (!canSpawnSpears && spawnSpearsEnabled)
            {
                if (spawnSpearsTimer < spawnSpearsCooldown)
                {
                    spawnSpearsTimer += Time.deltaTime;
                }
                else
                {
                    spawnSpearsTimer = 0f;
                    canSpawnSpears = true;
                }
            }
        }
        else
        {
            if (!canDiveAttack && diveAttackEnabled)
            {
                if (diveAttackTimer < diveAttackCooldown)
                {
                    diveAttackTimer += Time.deltaTime;
                }
                else
                {
                    diveAttackTimer = 0f;
                    canDiveAttack = true;
                }
            }

            if (!canProjectileBarrage && projectileBarrageEnabled)
            {
                if (projectileBarrageTimer < projectileBarrageCooldown)
                {
                    projectileBarrageTimer += Time.deltaTime;
                }
                else
                {
                    projectileBarrageTimer = 0f;
                    canProjectileBarrage = true;
                }
            }

            if (!canShockwaveAttack && shockwaveAttackEnabled)
            {
                if (shockwaveAttackTimer < shockwaveAttackCooldown)
                {
                    shockwaveAttackTimer += Time.deltaTime;
                }
                else
                {
                    shockwaveAttackTimer = 0f;
                    canShockwaveAttack = true;
                }
            }
        }
    }

    private void UnrestrictedTimers()
    {
        // Runs every frame, even during attacks and teleports.
        if (teleportTimer > 0)
        {
            teleportTimer -= Time.deltaTime;
        }
        else
        {
            // Fires only once per TeleportToPosition call.
            if(!doTeleportOnce)
            {
                doTeleportOnce = true;
                TeleportOut();
            }
        }
    }

    private bool HasFinishedAttacking()
    {
        // Ready only when no attack is playing and the rest period is over.
        if (!enemyBase.Attack && !attackRest) return true;

        return false;
    }

    private void OnGrounded()
    {
        // Landing counts as ending an attack, so it also starts the rest.
        Rest();

        if(hasUpperCut)
        {
            hasUpperCut = false;

            enemyBase.ZeroVelocity();

            enemyBase.disableFlip = false;
        }

        // Ends the dive, which lets Timers run again, and stops the slide from the dive impulse.
        if (isDivingAttack)
        {
            isDivingAttack = false;
            enemyBase.MyAnim.SetBool("IsDivingAttack", false);

            enemyBase.ZeroVelocity();
        }

        // Turns off the attack hitboxes on every landing.
        enemyBase.DisableAttackColliders();
    }

    private void MoveTowards()
    {
        // The two walk animation flags are always set as a pair so only one plays.
        enemyBase.MoveHorizontal();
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
        // Flying avoidance only moves the boss and sets no walk animation.
        enemyBase.AvoidTarget();
    }

    private void StopWalking()
    {
        // Adds the 0.2 s pause before walking or avoiding resumes.
        waitBeforeAvoidTimer = 0.2f;
        enemyBase.MyAnim.SetBool("IsWalking", false);
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
    }

    private void Rest()
    {
        // Restarts the full rest even if one is already running.
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

    private void ToggleFlying(bool value)
    {
        isFlying = value;

        if (isFlying)
        {
            // Zero gravity lets the boss hover. A scale of 4 drops it back when grounded.
            enemyBase.MyRigidbody2D.gravityScale = 0;
        }
        else
        {
            enemyBase.MyRigidbody2D.gravityScale = 4;
        }

        enemyBase.MyAnim.SetBool("IsFlying", isFlying);
    }

    //Flying Kick Events
    private void PushFlyingKick()
    {
        // Uses the aim captured by EndFlyingKickAim, so that event must fire first. A zero vector
        // normalizes to zero and gives no push.
        enemyBase.MyRigidbody2D.AddForce(moveToPlayerPos.normalized * 80f, ForceMode2D.Impulse);
    }

    private void EndFlyingKickAim()
    {
        enemyBase.DisableFlipOnAttack();

        // The direction is taken when aiming ends, so the kick goes to where the target was at
        // that moment.
        moveToPlayerPos = enemyBase.Target.position - enemyBase.transform.position;

        enemyBase.enemyData.disableFlipInAir = true;

        enemyBase.disableFlip = true;
    }

    //Multi Punch Event
    private void StartMultipunch()
    {
        // Plays particle 0 when facing right and 1 when facing left.
        if (enemyBase.IsFacingRight())
        {
            enemyBase.otherParticleSystems[0].Play();
        }
        else
        {
            enemyBase.otherParticleSystems[1].Play();
        }
    }

    //Reposition Event
    private void Reposition()
    {
        // If the boss is at positive x it lands 2 units left of the target, otherwise 2 units
        // right, keeping its current height.
        if (enemyBase.transform.position.x > 0)
        {
            TeleportToPosition(new Vector3(enemyBase.Target.position.x - 2, enemyBase.transform.position.y, 0));
        }
        else
        {
            TeleportToPosition(new Vector3(enemyBase.Target.position.x + 2, enemyBase.transform.position.y, 0));
        }
    }

    private void TeleportToPosition(Vector3 teleportPosition)
    {
        newTeleportPosition = teleportPosition;

        // The 0.3 s countdown runs in UnrestrictedTimers before the boss actually moves.
        teleportTimer = 0.3f;
        doTeleportOnce = false;

        // For the Archer, it returns all PlayerProjectile objects under the boss, including
        // inactive ones, to their pool before the move.
        if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
        {
            PlayerProjectile[] projectiles2;

            projectiles2 = enemyBase.GetComponentsInChildren<PlayerProjectile>(true);

            foreach (var item in projectiles2)
            {
                item.DestroyPooledObject();
            }
        }

        // Marks the departure point. TeleportOut marks the arrival point.
        enemyBase.SpawnDecalAtPosition("Darkest Echo Teleport Out", enemyBase.transform.position);

        isTeleporting = true;
    }

    private void TeleportOut()
    {
        enemyBase.SpawnDecalAtPosition("Darkest Echo Teleport In", newTeleportPosition);

        // The boss moves in one step, with no travel in between.
        enemyBase.transform.position = newTeleportPosition;
        isTeleporting = false;

        // A dive spawns spears around the new position, locks flipping and aims at the target
        // before the dive animation starts. The aim feeds StartDive's diagonal impulse.
        if (isDivingAttack)
        {
            SummonSpearsOnDive();

            enemyBase.enemyData.disableFlipInAir = true;

            moveToPlayerPos = enemyBase.Target.position - enemyBase.transform.position;

            enemyBase.MyAnim.SetTrigger("IsDiveAttack");
        }
        else if (isShockwaveAttacking)
        {
            enemyBase.MyAnim.SetTrigger("ShockwaveAttack");
        }
        else
        {
            // A plain teleport, with no dive or shockwave, clears the attack flag so selection can
            // resume.
            enemyBase.Attack = false;
        }
    }

    //Yoyo Projectile Event
    private void YoyoProjectile()
    {
        // The prefab is chosen by facing, and both spawn at the first projectile point.
        if (enemyBase.IsFacingRight())
        {
            enemyBase.SpawnProjectile("DE_Projectile_R", enemyBase.projectilePositions[0].position);
        }
        else
        {
            enemyBase.SpawnProjectile("DE_Projectile_L", enemyBase.projectilePositions[0].position);
        }
    }

    //Shoot Laser Event
    private void ShootLaser()
    {
        // Plays particle 3 when facing right and 4 when facing left.
        if (enemyBase.IsFacingRight())
        {
            enemyBase.otherParticleSystems[3].Play();
        }
        else
        {
            enemyBase.otherParticleSystems[4].Play();
        }
    }

    //Summon Darkest Spears Event
    private void SummonDarkestSpears()
    {
        // Three spears: one above the target at height 11 and one 5 units to each side at height
        // 9. For example, a target at x 2 gives (2,11), (-3,9) and (7,9).
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.Target.position.x, 11, 0));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.Target.position.x - 5, 9, 0));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.Target.position.x + 5, 9, 0));
    }

    private void SummonSpearsOnDive()
    {
        // Five spears around the boss's arrival point: 5 above, 5 to each side, and 3 across by 3
        // up on each diagonal.
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x, enemyBase.transform.position.y + 5, 0));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x - 5, enemyBase.transform.position.y, 0));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x + 5, enemyBase.transform.position.y, 0));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x + 3, enemyBase.transform.position.y + 3, 0));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x - 3, enemyBase.transform.position.y + 3, 0));
    }

    private void StartDive()
    {
        // A diagonal dive is an 80-strength impulse toward where the target was when the teleport
        // landed. A vertical dive is a straight downward push of 60.
        if (isDiagonal)
        {
            enemyBase.MyRigidbody2D.AddForce(moveToPlayerPos.normalized * 80f, ForceMode2D.Impulse);
        }
        else
        {
            enemyBase.PushDown(60f);
        }
    }
}
