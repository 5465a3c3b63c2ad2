/*
 * Runs one boss phase as an enemy state that switches between a grounded mode and a flying mode on
 * a timer. In each mode it picks attacks by fixed priority from cooldown flags and starts each one
 * with an animator trigger. Animation events raised through the eight EvCustomEvents slots call
 * back into the handlers here, which push the body, play particles or spawn projectiles. Teleports
 * take two steps: TeleportToPosition records the target and starts a 0.3 s delay, and
 * UnrestrictedTimers then calls TeleportOut, which may go on to start a dive or shockwave. Enter
 * must run before Execute, and every attack end or landing calls Rest, which holds off new choices
 * until the rest expires.
 */
using UnityEngine;

/// <summary>
/// Execute decrements timers by Time.deltaTime, so it is meant to run once per frame after Enter
/// has stored enemyBase and wired the events.
/// </summary>
public class DarkestEchoPattern5 : IEnemyState
{ 
    private EnemyBase enemyBase;

    //for attacks

    private float attackRestCooldown = 0.75f;

    /// <summary>
    /// While true, HasFinishedAttacking reports false, so no attack that checks it can start.
    /// Timers also returns before any cooldown advances (while waitingTimer is not positive).
    /// </summary>
    private bool attackRest = false;
    private float attackRestTimer = 0f;

    /// <summary>
    /// Each attack uses the same pattern of cooldown, "can" flag and timer. Timers counts the timer
    /// up to the cooldown, then resets it to 0 and sets the flag. The choosing code clears the flag
    /// when the attack starts.
    /// </summary>
    private float rushAttackCooldown = 1f;

    private bool canRushAttack;
    private float rushAttackTimer = 0f;

    private float uppercutComboCooldown = 1.8f;

    private bool canUppercutCombo;
    private float uppercutComboTimer = 0f;

    /// <summary>
    /// Set when the uppercut starts. While it is set, GroundedVersion waits for the rise to y 8 to
    /// launch the flying kick. OnGrounded or the 2-second grounded fallback clears it.
    /// </summary>
    private bool hasUpperCut;

    /// <summary>
    /// Limits the flying kick trigger to one firing per uppercut; a new uppercut resets it to
    /// false.
    /// </summary>
    private bool doFlyingKickOnce;

    private float spinAttackCooldown = 3f;

    private bool canSpinAttack;
    private float spinAttackTimer = 0f;

    private float multiPunchCooldown = 2.1f;

    private bool canMultipunch;
    private float multipunchTimer = 0f;
    /// <summary>
    /// Where an attack has an Enabled flag, it gates both its cooldown in Timers and its selection;
    /// these start false and Enter turns them on.
    /// </summary>
    private bool multipunchEnabled = false;

    private float shadowHandsFloorCooldown = 2f;

    private bool canShadowHandsFloor;
    private float shadowHandsFloorTimer = 0f;

    private bool shadowHandsEnabled = false;

    private float yoyoProjectileCooldown = 1.7f;

    private bool canYoyoProjectile;
    private float yoyoProjectileTimer = 0f;

    private bool yoyoProjectileEnabled = false;

    private float chargeLaserCooldown = 2f;

    private bool canChargeLaser;
    private float chargeLaserTimer = 0f;

    /// <summary>
    /// The laser has two stages: the charge cooldown runs first, and the shoot cooldown only counts
    /// while canChargeLaser is true.
    /// </summary>
    private bool chargeLaserEnabled = false;

    private float shootLaserCooldown = 1.1f;

    private bool canShootLaser;
    private float shootLaserTimer = 0f;

    private bool shootLaserEnabled = false;

    private float spawnSpearsCooldown = 1.35f;

    private bool canSpawnSpears;
    private float spawnSpearsTimer = 0f;

    private bool spawnSpearsEnabled = false;

    /// <summary>
    /// This cooldown only advances while the boss is at or below y 7.
    /// </summary>
    private float repositionCooldown = 5f;

    private float repositionTimer;
    private bool canReposition;

    private bool repositionEnabled = false;

    private float backstepCooldown = 3f;

    private bool canBackstep;
    private float backstepTimer = 0f;

    private float diveAttackCooldown = 2.8f;

    private bool canDiveAttack;
    private float diveAttackTimer = 0f;

    /// <summary>
    /// True from the dive start until OnGrounded. While it is set, Execute skips Timers and
    /// FlyingVersion chooses nothing.
    /// </summary>
    private bool isDivingAttack;

    /// <summary>
    /// Chosen at dive start from the horizontal gap: more than 4 units makes StartDive push
    /// diagonally along moveToPlayerPos; otherwise it pushes straight down.
    /// </summary>
    private bool isDiagonal;

    private bool diveAttackEnabled = false;

    private float projectileBarrageCooldown = 1.9f;

    private bool canProjectileBarrage;
    private float projectileBarrageTimer = 0f;

    /// <summary>
    /// Marks a barrage in progress so that AttackEnded can restore the air-flip lock once the
    /// barrage finishes.
    /// </summary>
    private bool hasProjectileBarrage;

    private bool projectileBarrageEnabled = false;

    private float shockwaveAttackCooldown = 2.9f;

    private bool canShockwaveAttack;
    private float shockwaveAttackTimer = 0f;

    /// <summary>
    /// Set when the shockwave teleport is requested, so TeleportOut plays the shockwave animation
    /// on arrival; AttackEnded clears it.
    /// </summary>
    private bool isShockwaveAttacking;

    private bool shockwaveAttackEnabled = false;

    /// <summary>
    /// While positive, HandleBossMainLogic only counts this down and makes no choice.
    /// </summary>
    private float waitingTimer = 0f;

    /// <summary>
    /// Seconds of counted Timers time between switches of grounded and flying mode. Enter fills the
    /// timer, so the first switch comes one full cooldown after entry.
    /// </summary>
    private float changeModeCooldown = 4f;

    private float changeModeTimer;
    private bool changeModeEnabled = false;

    /// <summary>
    /// Straight-line distance from boss to target, refreshed at the start of every
    /// HandleBossMainLogic call before any choice reads it.
    /// </summary>
    private float distInBetween;

    /// <summary>
    /// Set to 0.2 s by StopWalking; walking toward or away from the target, and flying away, wait
    /// until it runs out.
    /// </summary>
    private float waitBeforeAvoidTimer;

    /// <summary>
    /// Sums grounded time during an uppercut; at 2 s it ends the uppercut if OnGrounded has not
    /// already done so.
    /// </summary>
    private float flyingKickFixTimer;

    /// <summary>
    /// Delay between leaving the old spot and arriving. TeleportToPosition sets it to 0.3 s, and
    /// UnrestrictedTimers counts it down even during attacks.
    /// </summary>
    private float teleportTimer = 0f;
    private Vector3 newTeleportPosition;

    private bool isTeleporting;

    /// <summary>
    /// False while a teleport is pending. UnrestrictedTimers sets it back to true as it calls
    /// TeleportOut, so each request arrives once.
    /// </summary>
    private bool doTeleportOnce = true;

    /// <summary>
    /// Vector from boss to target, captured in EndFlyingKickAim or on dive arrival. Its direction,
    /// scaled by 80, is the impulse for the kick and the diagonal dive.
    /// </summary>
    private Vector2 moveToPlayerPos;

    private bool isFlying;

    /// <summary>
    /// Subscribes the handlers and gives each animation event number its own slot in a new
    /// eight-entry array; Exit removes the same handlers. Difficulty then lowers the cooldowns, and
    /// any difficulty other than Heroic or Nightmare keeps the field defaults.
    /// </summary>
    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;

        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;

        enemyBase.EvStartEndJump += OnGrounded;

        // Assigning a fresh array discards whatever handlers the previous array held, so only this
        // state's handlers answer these events.
        enemyBase.EvCustomEvents = new System.Action[8];
        enemyBase.EvCustomEvents[0] += PushFlyingKick;
        enemyBase.EvCustomEvents[1] += EndFlyingKickAim;
        enemyBase.EvCustomEvents[2] += StartMultipunch;
        enemyBase.EvCustomEvents[3] += Reposition;
        enemyBase.EvCustomEvents[4] += YoyoProjectile;
        enemyBase.EvCustomEvents[5] += ShootLaser;
        enemyBase.EvCustomEvents[6] += SummonDarkestSpears;
        enemyBase.EvCustomEvents[7] += StartDive;

        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            attackRestCooldown = 0.55f;
            rushAttackCooldown = 0.65f;
            uppercutComboCooldown = 1.25f;
            spinAttackCooldown = 2f;
            multiPunchCooldown = 1.7f;
            yoyoProjectileCooldown = 1.45f;
            repositionCooldown = 3.5f;
            shootLaserCooldown = 0.9f;
            shadowHandsFloorCooldown = 1.6f;
            spawnSpearsCooldown = 0.85f;

            diveAttackCooldown = 1.95f;
            projectileBarrageCooldown = 1.7f;
            shockwaveAttackCooldown = 1.8f;
            changeModeCooldown = 2.5f;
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
            changeModeCooldown = 1.55f;
        } //Base

        enemyBase.AdjustEnemyStats();

        changeModeEnabled = true;
        chargeLaserEnabled = true;
        diveAttackEnabled = true;
        multipunchEnabled = true;
        projectileBarrageEnabled = true;
        repositionEnabled = true;
        shadowHandsEnabled = true;
        shockwaveAttackEnabled = true;
        shootLaserEnabled = true;
        spawnSpearsEnabled = true;
        yoyoProjectileEnabled = true;

        // The three flying attacks start ready. Grounded attacks start with their flags false and
        // must wait out a first cooldown.
        canShockwaveAttack = true;
        canDiveAttack = true;
        canProjectileBarrage = true;

        if (changeModeEnabled)
        {
            changeModeTimer = changeModeCooldown;
        }
    }

    /// <summary>
    /// HandleBossMainLogic reads the flags before Timers refills them this frame. Timers is held
    /// while attacking, flinching, teleporting or diving, but UnrestrictedTimers always runs so a
    /// pending teleport still completes.
    /// </summary>
    public void Execute()
    {
        // Once the target is dead nothing advances: no choices, no cooldowns and no teleport
        // arrival.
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
    private void AttackEntered()
    {      
    }

    /// <summary>
    /// Every attack end starts the rest. After a barrage, this sets disableFlipInAir back to true
    /// and calls DisableFlipOnAttack, undoing what FlyingVersion enabled when the barrage began.
    /// </summary>
    private void AttackEnded()
    {
        Rest();

        if (hasProjectileBarrage)
        {
            hasProjectileBarrage = false;            

            enemyBase.enemyData.disableFlipInAir = true;
            enemyBase.DisableFlipOnAttack();
        }

        if (isShockwaveAttacking)
        {
            isShockwaveAttacking = false;
        }
    }

    public void Exit()
    {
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
        distInBetween = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        if (waitingTimer > 0)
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
    /// A dive or shockwave in progress blocks everything. Otherwise shockwave, barrage and dive are
    /// tried in that order, and with nothing ready the boss flies away when nearer than 7 units and
    /// not attacking.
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
            // x is a random point within 1 unit either side of the player and y is fixed at 5. The
            // shockwave itself starts in TeleportOut.
            TeleportToPosition(new Vector3(UnityEngine.Random.Range(enemyBase.Target.position.x - 1, enemyBase.Target.position.x + 1), 5, 0));
        }
        else if (canProjectileBarrage && HasFinishedAttacking() && projectileBarrageEnabled)
        {
            // Climbs with MoveVerticaly each frame until y reaches 7. The flag is only consumed
            // once the climb ends, so the barrage stays chosen over the dive meanwhile.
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

            // Moves straight up to y 10 at the current x. Setting isDivingAttack below makes
            // TeleportOut spawn spears and trigger the dive on arrival.
            TeleportToPosition(new Vector3(enemyBase.transform.position.x, 10, 0));
            enemyBase.MyAnim.SetBool("IsDivingAttack", true);

            // Horizontal gap only, as an absolute difference. For example, the boss at x 2 and the
            // player at x 7 give 5, which is more than 4, so the dive is diagonal.
            float distInBetween = 0;
            if (enemyBase.Target.position.x > enemyBase.transform.position.x)
            {
                distInBetween = enemyBase.Target.position.x - enemyBase.transform.position.x;
            }
            else
            {
                distInBetween = enemyBase.transform.position.x - enemyBase.Target.position.x;
            }

            if (distInBetween <= 4f)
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
        else if (!enemyBase.Attack && distInBetween < 7f)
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

    /// <summary>
    /// Ground priority chain. A pending teleport, an uppercut follow-up or a shockwave in progress
    /// blocks choices. Ready attacks are checked in the listed order, so an earlier ready one wins,
    /// and walking is the last fallback. Shockwave and dive flags only refill in flying mode, but a
    /// flag still set when the mode switched is used here.
    /// </summary>
    private void GroundedVersion()
    {
        if (isTeleporting)
        {
        }
        else if (hasUpperCut)
        {
            // Once the uppercut lifts the boss to y 8, gravity and velocity are zeroed so it
            // hangs, and the kick animation starts. PushFlyingKick uses the vector
            // EndFlyingKickAim stores, so the aim event must come first.
            if (enemyBase.transform.position.y >= 8f && !doFlyingKickOnce)
            {
                doFlyingKickOnce = true;
                enemyBase.SetGravity(0);
                enemyBase.ZeroVelocity();

                enemyBase.enemyData.disableFlipInAir = false;
                enemyBase.EnableFlipOnAttack();

                enemyBase.MyAnim.SetTrigger("FlyingKick");
            }

            // While the uppercut flag remains and the boss is on the ground, grounded time
            // accumulates; at 2 s the uppercut ends here.
            if (enemyBase.IsGrounded())
            {
                StopWalking();
                flyingKickFixTimer += Time.deltaTime;
                if (flyingKickFixTimer >= 2f)
                {
                    flyingKickFixTimer = 0;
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
            TeleportToPosition(new Vector3(UnityEngine.Random.Range(enemyBase.Target.position.x - 1, enemyBase.Target.position.x + 1), 5, 0));
        }      
        else if (canDiveAttack && HasFinishedAttacking() && diveAttackEnabled)
        {
            canDiveAttack = false;

            TeleportToPosition(new Vector3(enemyBase.transform.position.x, 10, 0));
            enemyBase.MyAnim.SetBool("IsDivingAttack", true);

            float distInBetween = 0;
            if (enemyBase.Target.position.x > enemyBase.transform.position.x)
            {
                distInBetween = enemyBase.Target.position.x - enemyBase.transform.position.x;
            }
            else
            {
                distInBetween = enemyBase.transform.position.x - enemyBase.Target.position.x;
            }

            if (distInBetween <= 4f)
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
            // Shooting also consumes the charge. It clears canChargeLaser and stops particle
            // system 2, which Timers started when the charge became ready, so both stages restart.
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
        else if (canReposition && !enemyBase.Attack && distInBetween >= 7f && repositionEnabled)
        {
            canReposition = false;
            
            enemyBase.MyAnim.SetTrigger("Teleport");
        }
        else if (canBackstep && !enemyBase.Attack && distInBetween <= 5f)
        {
            canBackstep = false;
            enemyBase.MyAnim.SetTrigger("Backstep");
        }
        else if (canMultipunch && HasFinishedAttacking() && distInBetween <=6f && multipunchEnabled)
        {
            canMultipunch = false;
            enemyBase.MyAnim.SetTrigger("Multipunch");
        }
        else if (canSpinAttack && HasFinishedAttacking() && distInBetween >=8f)
        {
            canSpinAttack = false;
            enemyBase.MyAnim.SetTrigger("SpinAttack");
        }
        else if (canRushAttack && HasFinishedAttacking() && distInBetween <= 12)
        {
            canRushAttack = false;
            enemyBase.MyAnim.SetTrigger("RushAttack");
        }
        else if (canUppercutCombo && HasFinishedAttacking() && distInBetween <= 6f)
        {
            canUppercutCombo = false;
            enemyBase.MyAnim.SetTrigger("UpperCut");

            // Starts uppercut tracking: the kick may fire once and the grounded fallback timer
            // starts from 0.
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
                else if (distInBetween < 7f)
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
    }

    private void HandleRemainingHealth()
    {
        if (enemyBase.isDamaged)
        {
            float percentage = 0;

            float currHealth = enemyBase.currentHealth;
            float maxHealth = enemyBase.maxHealth;

            percentage = (currHealth / maxHealth) * 100;

            if (percentage <= 0)
            {
                return;
            }
        }
    }

    /// <summary>
    /// The rest counts down first, and while it lasts the method returns before any cooldown
    /// advances, so rest time adds to every cooldown. Then comes the mode timer, then only the
    /// current mode's cooldowns, so grounded cooldowns freeze in the air and flying ones freeze on
    /// the ground.
    /// </summary>
    private void Timers()
    {
        if (attackRest)
        {
            if (attackRestTimer > 0f)
            {
                attackRestTimer -= Time.deltaTime;
            }
            else
            {
                attackRest = false;
                enemyBase.enemyData.attackRest = false;
            }
        }

        if (attackRest && waitingTimer <= 0f)
        {
            return;
        }

        if (changeModeEnabled)
        {
            if (changeModeTimer > 0)
            {
                changeModeTimer -= Time.deltaTime;
            }
            else
            {
                // The timer is refilled before toggling, so each mode lasts one full cooldown of
                // counted time.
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
            if (!canRushAttack)
            {
                if (rushAttackTimer < rushAttackCooldown)
                {
                    rushAttackTimer += Time.deltaTime;
                }
                else
                {
                    rushAttackTimer = 0;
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
                    uppercutComboTimer = 0;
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
                    spinAttackTimer = 0;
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
                    multipunchTimer = 0;
                    canMultipunch = true;
                }
            }

            if (!canReposition)
            {
                // Reposition cooldown pauses while the boss is above y 7.
                if (enemyBase.transform.position.y <= 7f && repositionEnabled)
                {
                    if (repositionTimer < repositionCooldown)
                    {
                        repositionTimer += Time.deltaTime;
                    }
                    else
                    {
                        repositionTimer = 0;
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
                    backstepTimer = 0;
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
                    shadowHandsFloorTimer = 0;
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
                    yoyoProjectileTimer = 0;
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
                    chargeLaserTimer = 0;
                    // Particle system 2 shows the charge; the laser choice in GroundedVersion
                    // stops it.
                    enemyBase.otherParticleSystems[2].Play();
                    canChargeLaser = true;
                }
            }

            // The shoot cooldown waits for the charge. On the base difficulty that is 2 s plus 1.1
            // s, so 3.1 s of counted time pass before the laser is ready.
            if (canChargeLaser && !canShootLaser && shootLaserEnabled)
            {
                if (shootLaserTimer < shootLaserCooldown)
                {
                    shootLaserTimer += Time.deltaTime;
                }
                else
                {
                    shootLaserTimer = 0;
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
                    spawnSpearsTimer = 0;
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
                    diveAttackTimer = 0;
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
                    projectileBarrageTimer = 0;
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
                    shockwaveAttackTimer = 0;
                    canShockwaveAttack = true;
                }
            }
        }
    }

    /// <summary>
    /// Completes a pending teleport once its 0.3 s delay has passed; it runs whatever the attack or
    /// flinch state.
    /// </summary>
    private void UnrestrictedTimers()
    {
        if (teleportTimer > 0)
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
    } // for teleports that can happen in other attack states

    /// <summary>
    /// True only when no attack is playing and the post-attack rest is over.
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
    /// Raised through EvStartEndJump. Landing counts as an attack end and starts the rest. It also
    /// clears uppercut and dive state, stops sliding and disables attack colliders.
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
    } //what happens when jump effect grounds 

    /// <summary>
    /// Walks toward the target, with the animator bools set so only the forward walk plays.
    /// </summary>
    private void MoveTowards()
    {
        enemyBase.MoveHorizontal();
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        enemyBase.MyAnim.SetBool("IsWalking", true);
    }

    /// <summary>
    /// Walks away horizontally, with only the walk-back animation on.
    /// </summary>
    private void WalkBack()
    {
        enemyBase.AvoidTargetHorizontaly();
        enemyBase.MyAnim.SetBool("IsWalking", false);
        enemyBase.MyAnim.SetBool("IsWalkingBack", true);
    }

    /// <summary>
    /// Flying retreat; it sets no animator bools.
    /// </summary>
    private void FlyBack()
    {
        enemyBase.AvoidTarget();
    }

    private void StopWalking()
    {
        waitBeforeAvoidTimer = 0.2f; // a 0.2 second wait before flipping or walking back or walking closer to player

        enemyBase.MyAnim.SetBool("IsWalking", false);
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
    }

    /// <summary>
    /// Called from AttackEnded and OnGrounded; a new call restarts the countdown rather than adding
    /// to it.
    /// </summary>
    private void Rest()
    {
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    } //can change timer values here to change for all attacks

    /// <summary>
    /// Flying sets gravity to 0 and teleports to y 8 at the current x. Grounded mode restores
    /// gravity scale 4 without teleporting, so the boss falls.
    /// </summary>
    private void ToggleFlying(bool value)
    {
        isFlying = value;

        if (isFlying)
        {
            enemyBase.MyRigidbody2D.gravityScale = 0;
            TeleportToPosition(new Vector3(enemyBase.transform.position.x, 8, 0));
        }
        else
        {
            enemyBase.MyRigidbody2D.gravityScale = 4;
        }

        enemyBase.MyAnim.SetBool("IsFlying", isFlying);
    }

    /// <summary>
    /// Animation event 0: an impulse of 80 along the unit aim. For example, aim (3, -4) normalizes
    /// to (0.6, -0.8), which gives (48, -64).
    /// </summary>
    private void PushFlyingKick()
    {
        enemyBase.MyRigidbody2D.AddForce(moveToPlayerPos.normalized * 80, ForceMode2D.Impulse);
    }

    /// <summary>
    /// Animation event 1: locks flipping and records the aim toward the player's current position
    /// for the push that follows.
    /// </summary>
    private void EndFlyingKickAim()
    {
        enemyBase.DisableFlipOnAttack();
        moveToPlayerPos = enemyBase.Target.position - enemyBase.transform.position;
        enemyBase.enemyData.disableFlipInAir = true;
        enemyBase.disableFlip = true;
    }

    /// <summary>
    /// Animation event 2: particle system 0 plays when facing right, 1 when facing left.
    /// </summary>
    private void StartMultipunch()
    {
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
    /// Animation event 3: boss x greater than 0 puts it 2 units left of the player, otherwise 2
    /// units right; height is unchanged.
    /// </summary>
    private void Reposition()
    {
        if (enemyBase.transform.position.x > 0)
        {
            TeleportToPosition(new Vector3(enemyBase.Target.position.x - 2, enemyBase.transform.position.y, 0));
        }
        else
        {
            TeleportToPosition(new Vector3(enemyBase.Target.position.x + 2, enemyBase.transform.position.y, 0));
        }
    }

    /// <summary>
    /// First half of a teleport. It stores the destination, starts the 0.3 s delay, marks it
    /// pending and leaves the out-decal at the current spot. A call made before arrival overwrites
    /// the destination and restarts the delay.
    /// </summary>
    private void TeleportToPosition(Vector3 teleportPosition)
    {
        newTeleportPosition = teleportPosition;

        teleportTimer = 0.3f;
        doTeleportOnce = false;

        // When the player character is Archer, every PlayerProjectile component under the boss,
        // inactive ones included, gets DestroyPooledObject before the boss moves.
        if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
        {
            PlayerProjectile[] listOfProjectiles = enemyBase.GetComponentsInChildren<PlayerProjectile>(true);
            foreach (PlayerProjectile projectile in listOfProjectiles)
            {
                projectile.DestroyPooledObject();
            }
        }

        enemyBase.SpawnDecalAtPosition("Darkest Echo Teleport Out", enemyBase.transform.position);
        isTeleporting = true;
    }

    /// <summary>
    /// Second half of a teleport. It places the in-decal and moves the boss, then continues
    /// whichever attack asked for the teleport. Plain teleports from a mode switch or reposition
    /// set enemyBase.Attack to false.
    /// </summary>
    private void TeleportOut()
    {
        enemyBase.SpawnDecalAtPosition("Darkest Echo Teleport In", newTeleportPosition);
        enemyBase.transform.position = newTeleportPosition;
        isTeleporting = false;

        if (isDivingAttack)
        {
            SummonSpearsOnDive();
            enemyBase.enemyData.disableFlipInAir = true;
            // The aim is taken after arrival, so a diagonal dive heads from the high point toward
            // the player.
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
    
    /// <summary>
    /// Animation event 4: the projectile name follows facing, and both spawn from
    /// projectilePositions[0].
    /// </summary>
    private void YoyoProjectile()
    {
        if (enemyBase.IsFacingRight())
        {
            enemyBase.SpawnProjectile("DE_Projectile_R", enemyBase.projectilePositions[0].position);
        }
        else
        {
            enemyBase.SpawnProjectile("DE_Projectile_L", enemyBase.projectilePositions[0].position);
        }
    }

    /// <summary>
    /// Animation event 5: particle system 3 fires when facing right, 4 when facing left.
    /// </summary>
    private void ShootLaser()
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

    /// <summary>
    /// Animation event 6: one spear above the player at y 11 and one 5 units to each side at y 9,
    /// placed from the target's x when the event fires.
    /// </summary>
    private void SummonDarkestSpears()
    {
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.Target.position.x, 11, 0));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.Target.position.x - 5, 9, 0));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.Target.position.x + 5, 9, 0));
    }

    /// <summary>
    /// Five spears around the arrival point: one 5 above, one 5 to each side, and two 3 across and
    /// 3 up.
    /// </summary>
    private void SummonSpearsOnDive()
    {
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x, enemyBase.transform.position.y + 5, 0));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x - 5, enemyBase.transform.position.y, 0));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x + 5, enemyBase.transform.position.y, 0));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x + 3, enemyBase.transform.position.y + 3, 0));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x - 3, enemyBase.transform.position.y + 3, 0));
    }

    /// <summary>
    /// Animation event 7: a diagonal dive uses the impulse of 80 along the aim stored on arrival; a
    /// straight dive calls PushDown(60).
    /// </summary>
    private void StartDive()
    {
        if (isDiagonal)
        {
            enemyBase.MyRigidbody2D.AddForce(moveToPlayerPos.normalized * 80, ForceMode2D.Impulse);
        }
        else
        {
            enemyBase.PushDown(60);
        }
    }
}
