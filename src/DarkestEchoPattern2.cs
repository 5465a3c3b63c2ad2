/*
 * Runs one attack pattern for a boss as a state object: Enter wires the animation-event handlers
 * and scales cooldowns by difficulty, Execute runs once per frame, and Exit unhooks the handlers.
 * Each frame Execute measures the distance to the target, lets either the grounded or the flying
 * branch start at most one ready attack or a movement, checks the zero-health threshold, and then
 * advances the cooldown timers. Attacks are started by setting animator triggers. The animations
 * call back through EvEndAttack, EvStartEndJump and the EvCustomEvents slots to spawn projectiles,
 * apply forces or start teleports. A rest window after each attack end or landing blocks most new
 * attacks, and teleports finish on a short delay that keeps ticking even mid-attack.
 */
using UnityEngine;

public class DarkestEchoPattern2 : IEnemyState
{
    /// <summary>
    /// Assigned in Enter and used by every other method, so Execute and the event handlers must not
    /// run before Enter.
    /// </summary>
    EnemyBase enemyBase;

    /// <summary>
    /// Set by Rest. While it is true, HasFinishedAttacking returns false, and Timers skips every
    /// cooldown unless the opening waitingTimer is still running.
    /// </summary>
    bool attackRest;
    float attackRestTimer;

    /// <summary>
    /// Default rest length in seconds. Enter lowers it to 0.55 on Heroic and 0.35 on Nightmare.
    /// </summary>
    float attackRestCooldown = 0.75f;

    //Rush Attack
    bool canRushAttack;       
    /// <summary>
    /// Each attack below uses the same trio: a can flag, a timer that Timers counts up from zero
    /// while the flag is false, and a cooldown. When the timer reaches the cooldown, it resets to
    /// zero and the flag is set; the decision code clears the flag when it fires.
    /// </summary>
    float rushAttackTimer;

    float rushAttackCooldown = 1f;

    //Uppercut Combo
    bool canUppercutCombo;
    float uppercutComboTimer;

    float uppercutComboCooldown = 1.8f;

    /// <summary>
    /// While true, GroundedVersion follows the uppercut into the flying kick instead of choosing
    /// attacks. It is cleared by OnGrounded or by the two-second fallback in GroundedVersion.
    /// </summary>
    bool hasUpperCut;
    /// <summary>
    /// Makes sure the kick is triggered only once per uppercut, even though y stays at or above 8
    /// for several frames.
    /// </summary>
    bool doFlyingKickOnce;

    //Spin Attack
    bool canSpinAttack;
    float spinAttackTimer;

    float spinAttackCooldown = 3f;

    //Multipunch
    bool canMultipunch;
    float multipunchTimer;

    float multiPunchCooldown = 2.1f;

    /// <summary>
    /// Each Enabled flag gates both the cooldown in Timers and the attack choice. Enter sets only
    /// the multipunch, reposition and yoyo flags to true.
    /// </summary>
    bool multipunchEnabled;

    //Shadow Hands Floor
    bool canShadowHandsFloor;
    float shadowHandsFloorTimer;

    float shadowHandsFloorCooldown = 2f;

    bool shadowHandsEnabled;

    //Yoyo Projectile
    bool canYoyoProjectile;
    float yoyoProjectileTimer;

    float yoyoProjectileCooldown = 1.7f;

    bool yoyoProjectileEnabled;

    //Charge Laser
    bool canChargeLaser;
    float chargeLaserTimer;

    float chargeLaserCooldown = 2f;

    bool chargeLaserEnabled;

    //Shoot Laser
    bool canShootLaser;
    /// <summary>
    /// The shoot timer counts only while canChargeLaser is set. Firing clears both flags, so with
    /// default values the next shot needs 2 + 1.1 = 3.1 seconds of unpaused Timers time.
    /// </summary>
    float shootLaserTimer;

    float shootLaserCooldown = 1.1f;

    bool shootLaserEnabled;

    //Spawn Spears
    bool canSpawnSpears;
    float spawnSpearsTimer;

    float spawnSpearsCooldown = 1.35f;

    bool spawnSpearsEnabled;

    //Reposition
    float repositionTimer;

    float repositionCooldown = 4.5f;

    /// <summary>
    /// This flag is only readied while the boss is at or below y 7, as checked in Timers.
    /// </summary>
    bool canReposition;
    bool repositionEnabled;

    //Backstep
    bool canBackstep;
    float backstepTimer;

    float backstepCooldown = 3f;

    //Dive Attack
    bool canDiveAttack;
    float diveAttackTimer;

    float diveAttackCooldown = 2.8f;

    /// <summary>
    /// True from the moment a dive is chosen until OnGrounded. It pauses Timers, makes
    /// FlyingVersion return early, and tells TeleportOut to launch the dive.
    /// </summary>
    bool isDivingAttack;

    /// <summary>
    /// Decided when the dive is chosen and read later by StartDive to pick a diagonal impulse or a
    /// straight push down.
    /// </summary>
    bool isDiagonal;

    bool diveAttackEnabled;

    //Projectile Barrage
    bool canProjectileBarrage;
    float projectileBarrageTimer;

    float projectileBarrageCooldown = 1.9f;

    /// <summary>
    /// Marks a barrage in progress, so AttackEnded knows to restore the in-air flip settings that
    /// the barrage changed.
    /// </summary>
    bool hasProjectileBarrage;

    bool projectileBarrageEnabled;

    //Shockwave Attack
    bool canShockwaveAttack;
    float shockwaveAttackTimer;

    float shockwaveAttackCooldown = 2.9f;

    /// <summary>
    /// While true, both the grounded and flying branches return at once; TeleportOut reads it to
    /// trigger the shockwave, and AttackEnded clears it.
    /// </summary>
    bool isShockwaveAttacking;

    bool shockwaveAttackEnabled;

    //Waiting
    float waitingTimer;

    //Change Mode
    float changeModeTimer;

    /// <summary>
    /// Seconds between switches of isFlying, used only when changeModeEnabled is true.
    /// </summary>
    float changeModeCooldown = 5f;

    bool changeModeEnabled;


    /// <summary>
    /// Refreshed at the start of each HandleBossMainLogic, so every range check in the same frame
    /// sees the same distance.
    /// </summary>
    float distInBetween;
    /// <summary>
    /// Short delay before approaching or retreating. StopWalking sets it to 0.2, and only the
    /// movement branches count it down, so the boss pauses briefly after stopping before it moves
    /// again.
    /// </summary>
    float waitBeforeAvoidTimer;
    /// <summary>
    /// Grounded time after an uppercut. After 2 seconds it clears hasUpperCut, in case OnGrounded
    /// has not already done so.
    /// </summary>
    float flyingKickFixTimer;

    /// <summary>
    /// Delay between TeleportToPosition and TeleportOut, counted down in UnrestrictedTimers.
    /// </summary>
    float teleportTimer;

    Vector3 newTeleportPosition;

    bool isTeleporting;
    /// <summary>
    /// Starts true, so UnrestrictedTimers does not call TeleportOut before any teleport has been
    /// requested.
    /// </summary>
    bool doTeleportOnce = true;

    /// <summary>
    /// Aim vector from the boss to the target. EndFlyingKickAim sets it for the kick and
    /// TeleportOut sets it for the dive; PushFlyingKick and StartDive then push along its
    /// normalized direction.
    /// </summary>
    Vector2 moveToPlayerPos;

    /// <summary>
    /// Chooses between FlyingVersion and GroundedVersion and between the two sets of cooldowns in
    /// Timers. It is changed only by ToggleFlying.
    /// </summary>
    bool isFlying;

    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;

        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;
        enemyBase.EvStartEndJump += OnGrounded;

        // A fresh eight-slot array drops any handlers an earlier state added. Each index must
        // match the custom event number that the animations raise.
        enemyBase.EvCustomEvents = new System.Action[8];
        enemyBase.EvCustomEvents[0] += PushFlyingKick;
        enemyBase.EvCustomEvents[1] += EndFlyingKickAim;

        enemyBase.EvCustomEvents[2] += StartMultipunch;
        enemyBase.EvCustomEvents[3] += Reposition;
        enemyBase.EvCustomEvents[4] += YoyoProjectile;
        enemyBase.EvCustomEvents[5] += ShootLaser;
        enemyBase.EvCustomEvents[6] += SummonDarkestSpears;
        enemyBase.EvCustomEvents[7] += StartDive;

        //Adjust cooldowns based on current Mode
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            // Only seven cooldowns are scaled. The laser, spears, shadow hands, backstep, dive,
            // barrage, shockwave and mode-change timings keep their defaults.
            attackRestCooldown = 0.55f;
            rushAttackCooldown = 0.65f;
            uppercutComboCooldown = 1.25f;
            spinAttackCooldown = 2f;
            multiPunchCooldown = 1.7f;
            yoyoProjectileCooldown = 1.45f;
            repositionCooldown = 3.5f;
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
        }

        enemyBase.AdjustEnemyStats();

        multipunchEnabled = true;
        repositionEnabled = true;
        yoyoProjectileEnabled = true;

        if (changeModeEnabled)
        {
            // Starts the first mode switch a full cooldown after entering, rather than at once.
            changeModeTimer = changeModeCooldown;
        }

        // The flag is consumed here, so it delays only this entry: the boss idles for 2 seconds
        // while Timers keeps readying attacks.
        if (enemyBase.customBools[0])
        {
            enemyBase.customBools[0] = false;
            waitingTimer = 2f;
        }
    }

    public void Execute()
    {
        // Once the target is dead, all decisions, timers and pending teleports stop advancing.
        if (enemyBase.TargetController.isDead)
        {
            return;
        }

        // Decisions run before the timers, so a flag readied this frame is acted on the next
        // frame.
        HandleBossMainLogic();
        HandleRemainingHealth();

        //Timers must be unrestricted based on the circumstance
        if (!enemyBase.Attack && !enemyBase.Flinch && !isTeleporting && !isDivingAttack)
        {
            // Cooldowns pause during attacks, flinches, teleports and dives, so each cooldown
            // measures idle time rather than elapsed time.
            Timers();
        }

        // Runs unconditionally, so a teleport started by an animation event still completes while
        // Attack is set.
        UnrestrictedTimers();
    }

    void AttackEntered()
    {

    }

    void AttackEnded()
    {
        // Every finished attack starts a rest window, which blocks the next HasFinishedAttacking
        // check for attackRestCooldown seconds.
        Rest();

        if (hasProjectileBarrage)
        {
            hasProjectileBarrage = false;
            // Reverses the flip changes made when the barrage was triggered in FlyingVersion.
            enemyBase.enemyData.disableFlipInAir = true;
            enemyBase.DisableFlipOnAttack();
        }

        if (isShockwaveAttacking)
        {
            isShockwaveAttacking = false;
        }
    }

    /// <summary>
    /// Mirrors Enter. A subscription left in place would make a later Enter add a second handler to
    /// the base events, so each would then run twice.
    /// </summary>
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

    void HandleBossMainLogic()
    {
        distInBetween = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        // While the opening wait runs, neither branch acts, so the boss makes no moves and no
        // attacks.
        if (waitingTimer > 0f)
        {
            waitingTimer -= Time.deltaTime;
        }
        else if (isFlying)
        { //Flying Version
            FlyingVersion();
        }
        else
        { //Grounded Version
            GroundedVersion();
        }
    }

    void FlyingVersion()
    {
        // Dive movement comes from StartDive and TeleportOut, and OnGrounded ends the dive, so no
        // other choice is made meanwhile.
        if (isDivingAttack) //Let the animation handle this
        {
            return;
        }

        if (isShockwaveAttacking) //Do nothing until shockwave animation is complete
        {
            return;
        }

        //Higher priority for flying attacks
        if (canShockwaveAttack && HasFinishedAttacking() && shockwaveAttackEnabled)
        {
            // Clearing the flag before teleporting stops the attack from being chosen again during
            // the 0.3-second teleport. TeleportOut sets the ShockwaveAttack trigger, with the
            // target at height 5 and a random x within one unit of it.
            canShockwaveAttack = false; 
            isShockwaveAttacking = true;

            TeleportToPosition(new Vector3(Random.Range(enemyBase.Target.position.x - 1, enemyBase.Target.position.x + 1), 5f, 0f));
        }
        else if (canProjectileBarrage && HasFinishedAttacking() && projectileBarrageEnabled)
        {
            //Rise to a point where the character can flip vertically upside down
            if (enemyBase.transform.position.y < 7f)
            {
                // The flag stays set, so this branch is entered again every frame and the boss
                // keeps rising until y reaches 7.
                enemyBase.MoveVerticaly();
            }
            else
            {
                canProjectileBarrage = false;

                // Flipping is allowed during the barrage and restored by AttackEnded through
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

            // isDivingAttack is set a few lines later, but TeleportOut runs only after the
            // 0.3-second delay, so it still sees the dive flag.
            TeleportToPosition(new Vector3(enemyBase.transform.position.x, 10f, 0f));

            enemyBase.MyAnim.SetBool("IsDivingAttack", true);

            // Absolute x gap to the target. For example, with the boss at x 2 and the target at x
            // -3, the gap is 5, which is over 4, so the dive is diagonal.
            float horizontalDist = 0;

            if (enemyBase.Target.position.x > enemyBase.transform.position.x)
            {
                horizontalDist = enemyBase.Target.position.x - enemyBase.transform.position.x;
            }
            else
            {
                horizontalDist = enemyBase.transform.position.x - enemyBase.Target.position.x;
            }

            if (horizontalDist <= 4f)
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
        else if (!enemyBase.Attack)
        {
            //Keep distance from player
            if (distInBetween < 7f)
            {
                // Retreats only after the avoid delay has run out and only while the target is
                // within 7 units.
                if (waitBeforeAvoidTimer > 0f)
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

    void GroundedVersion()
    {
        if (isTeleporting)
        {
            return;
        }

        // Until the uppercut ends, none of the normal attacks or movement below are considered.
        if (hasUpperCut)
        { //After Uppercut, kick the player from above to the ground

            if (enemyBase.transform.position.y >= 8f && !doFlyingKickOnce)
            {
                doFlyingKickOnce = true;

                // Gravity and velocity are zeroed so the boss hangs at the top while the
                // FlyingKick animation aims and pushes.
                enemyBase.SetGravity(0);
                enemyBase.ZeroVelocity();

                enemyBase.enemyData.disableFlipInAir = false;

                enemyBase.EnableFlipOnAttack();

                enemyBase.MyAnim.SetTrigger("FlyingKick");
            }

            //Once Kick is done, the boss will be grounded and go back to normal
            if (enemyBase.IsGrounded())
            {
                // StopWalking also resets waitBeforeAvoidTimer on every grounded frame, so
                // movement resumes 0.2 seconds after the uppercut state clears.
                StopWalking();

                flyingKickFixTimer += Time.deltaTime;

                if (flyingKickFixTimer >= 2f)
                {
                    flyingKickFixTimer = 0f;

                    hasUpperCut = false;

                    enemyBase.disableFlip = false;
                }
            }
        }
        else
        {
            // Each branch is tried in order, and the first ready one wins. Checks placed higher
            // take precedence when several attacks are ready at once.
            if (isShockwaveAttacking) //Do nothing until shockwave animation is complete
            {
                return;
            }

            //Higher priority for the newer attacks
            if (canShockwaveAttack && HasFinishedAttacking() && shockwaveAttackEnabled)
            {
                // The ShockwaveAttack trigger is set later by TeleportOut, once the teleport
                // lands.
                canShockwaveAttack = false;
                isShockwaveAttacking = true;

                TeleportToPosition(new Vector3(Random.Range(enemyBase.Target.position.x - 1, enemyBase.Target.position.x + 1), 5f, 0f));
            }
            else if (canDiveAttack && HasFinishedAttacking() && diveAttackEnabled)
            {
                canDiveAttack = false;

                // Straight up to height 10 at the current x, as in the flying branch.
                TeleportToPosition(new Vector3(enemyBase.transform.position.x, 10f, 0f));

                enemyBase.MyAnim.SetBool("IsDivingAttack", true);

                float horizontalDist = 0;

                if (enemyBase.Target.position.x > enemyBase.transform.position.x)
                {
                    horizontalDist = enemyBase.Target.position.x - enemyBase.transform.position.x;
                }
                else
                {
                    horizontalDist = enemyBase.transform.position.x - enemyBase.Target.position.x;
                }

                if (horizontalDist <= 4f)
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
                // The charge glow started in Timers is stopped when the shot begins. Clearing
                // canChargeLaser restarts the charge-then-shoot chain.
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
                // Reposition and backstep check only Attack, not attackRest, so they can fire
                // during the rest window. The Teleport animation later raises custom event 3,
                // which calls Reposition.
                canReposition = false;
                enemyBase.MyAnim.SetTrigger("Teleport");
            }
            else if (canBackstep && !enemyBase.Attack && distInBetween <= 5f)
            {
                // Backstep is checked before the melee attacks. At distance 5 with everything
                // ready, it wins over multipunch, even though multipunch also allows 5.
                canBackstep = false;
                enemyBase.MyAnim.SetTrigger("Backstep");
            }
            else if (canMultipunch && HasFinishedAttacking() && distInBetween <= 6f && multipunchEnabled)
            {
                canMultipunch = false;
                enemyBase.MyAnim.SetTrigger("Multipunch");
            }
            else if (canSpinAttack && HasFinishedAttacking() && distInBetween >= 8f)
            {
                // Spin needs 8 or more units, so it covers the range beyond what multipunch and
                // uppercut can reach.
                canSpinAttack = false;
                enemyBase.MyAnim.SetTrigger("SpinAttack");
            }
            else if (canRushAttack && HasFinishedAttacking() && distInBetween <= 12f)
            {
                // Rush covers distances up to 12; beyond that, only spin, reposition and the
                // ranged attacks can fire.
                canRushAttack = false;
                enemyBase.MyAnim.SetTrigger("RushAttack");
            }
            else if (canUppercutCombo && HasFinishedAttacking() && distInBetween <= 6f)
            {
                canUppercutCombo = false;
                enemyBase.MyAnim.SetTrigger("UpperCut");

                // Arms the uppercut follow-up: the kick flag and fallback timer are reset so this
                // combo gets its own kick.
                hasUpperCut = true;
                doFlyingKickOnce = false;
                flyingKickFixTimer = 0f;
            }
            else if(enemyBase.grounded)
            {
                // During rest, the boss backs away while the target is within 7 units. Otherwise
                // it closes in until it is within 3.7 units, then stops.
                if (!enemyBase.Attack && attackRest)
                {
                    //Keep distance from player
                    if (waitBeforeAvoidTimer > 0f)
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
                    // Approach waits out the same avoid delay, so after StopWalking the boss
                    // stands still for 0.2 seconds.
                    if (waitBeforeAvoidTimer > 0f)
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
                //In air
            }
        }
    }

    /// <summary>
    /// Only re-evaluated on frames where isDamaged is set.
    /// </summary>
    void HandleRemainingHealth()
    {
        if (enemyBase.isDamaged)
        {
            float remainingHealthPercentage = 0;
            float curHealthPercent = enemyBase.currentHealth;
            float maxHealthPercent = enemyBase.maxHealth;

            // For example, 0 current of 500 max gives 0 percent, which reaches the threshold
            // below, while 1 of 500 gives 0.2 and does not.
            remainingHealthPercentage = (curHealthPercent / maxHealthPercent) * 100;

            // At zero health, walking is stopped and pending attack triggers are cleared so the
            // flinch and the phase change are not overridden by a queued attack.
            if (remainingHealthPercentage <= 0)
            {
                //Stop Running
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);

                //Reset Triggers
                enemyBase.MyAnim.ResetTrigger("RushAttack");
                enemyBase.MyAnim.ResetTrigger("UpperCut");
                enemyBase.MyAnim.ResetTrigger("SpinAttack");
                enemyBase.MyAnim.ResetTrigger("Backstep");
                enemyBase.MyAnim.ResetTrigger("FlyingKick");
                enemyBase.MyAnim.ResetTrigger("Multipunch");
                enemyBase.MyAnim.ResetTrigger("Teleport");
                enemyBase.MyAnim.ResetTrigger("YoyoProjectile");

                //Try to flinch
                enemyBase.MyAnim.SetTrigger("IsFlinch");

                //Release Growl
                enemyBase.PlayRoundRobinAudio(29);

                enemyBase.battleMusicManager.ChangePhase(2);

                // These two are the multipunch particle systems started by StartMultipunch.
                enemyBase.otherParticleSystems[0].Stop();
                enemyBase.otherParticleSystems[1].Stop();

                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    /// <summary>
    /// Runs only on frames where Execute finds no attack, flinch, teleport or dive in progress.
    /// </summary>
    void Timers()
    {
        if (attackRest)
        {
            if (attackRestTimer > 0f)
            {
                attackRestTimer -= Time.deltaTime;
            }
            else
            {
                // Clears both this state's flag and the flag kept in enemyData.
                attackRest = false; 
                enemyBase.enemyData.attackRest = false;
            }
        }

        //Don't activate other attacks until current one has finished
        if(attackRest && waitingTimer <= 0f)
        {
            // While resting, no cooldown advances, and neither does the mode switch. During the
            // opening waitingTimer this return is skipped, so cooldowns can fill while the boss
            // idles.
            return;
        }

        if (changeModeEnabled)
        {
            if (changeModeTimer > 0f)
            {
                changeModeTimer -= Time.deltaTime;
            }
            else
            {
                // The mode flips only from this idle-time timer, so the boss never changes between
                // flying and grounded mid-attack.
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

        // Only the active mode's cooldowns advance; the other mode's timers hold their values
        // until the boss switches back.
        if (!isFlying)
        { //GROUNDED VERSION

            if (!canRushAttack)
            {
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
                // Reposition time accumulates only at or below y 7, so time spent high in the air
                // does not count.
                if (enemyBase.transform.position.y <= 7f && repositionEnabled)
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
                    // The charge glow marks that a shot can follow. It is stopped when ShootLaser
                    // is triggered in GroundedVersion.
                    enemyBase.otherParticleSystems[2].Play();
                    canChargeLaser = true; 
                }
            }

            //Shoot Laser only after Charge Laser
            if (canChargeLaser && !canShootLaser && shootLaserEnabled)
            {
                // Starts counting only once the charge is ready, and stops once a shot is ready.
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
        { //FLYING VERSION

            // Only dive, barrage and shockwave have cooldowns while flying.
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

    /// <summary>
    /// Finishes a pending teleport once teleportTimer reaches zero. doTeleportOnce makes
    /// TeleportOut run once per TeleportToPosition call.
    /// </summary>
    void UnrestrictedTimers()
    {
        //Timer for teleport out
        if (teleportTimer > 0f)
        {
            teleportTimer -= Time.deltaTime;
        }
        else if (!doTeleportOnce)
        {
            doTeleportOnce = true;

            TeleportOut();
        }
    }

    /// <summary>
    /// Used by most attack choices. Reposition, backstep and the movement code check Attack and
    /// attackRest themselves.
    /// </summary>
    bool HasFinishedAttacking()
    {
        if (!enemyBase.Attack && !attackRest)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Every landing starts a rest window and ends any uppercut or dive state, so a new attack
    /// cannot begin on the landing frame.
    /// </summary>
    void OnGrounded()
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

        // Turns off hitboxes left active by an attack that ended on landing.
        enemyBase.DisableAttackColliders();
    }

    void MoveTowards()
    {
        // Horizontal movement toward the target is done by MoveHorizontal; this method keeps the
        // walk animation bools exclusive.
        enemyBase.MoveHorizontal();

        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        enemyBase.MyAnim.SetBool("IsWalking", true);
    }

    void WalkBack()
    {
        // Moves horizontally away from the target and switches the animation to the walking-back
        // pose.
        enemyBase.AvoidTargetHorizontaly();

        enemyBase.MyAnim.SetBool("IsWalking", false);
        enemyBase.MyAnim.SetBool("IsWalkingBack", true);
    }

    void FlyBack()
    {
        // Retreats from the target for the flying branch; no walk animation bools are changed.
        enemyBase.AvoidTarget();
    }

    void StopWalking()
    {
        // Resets the avoid delay, so the next approach or retreat waits 0.2 seconds.
        waitBeforeAvoidTimer = 0.2f;

        enemyBase.MyAnim.SetBool("IsWalking", false);
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
    }

    void Rest()
    {
        // Called on attack end and on landing. A new call restarts the full rest window.
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

    void ToggleFlying(bool value)
    {
        isFlying = value;

        if(isFlying)
        {
            // Flying turns gravity off; landing mode restores a gravity scale of 4.
            enemyBase.MyRigidbody2D.gravityScale = 0f;
        }
        else
        {
            enemyBase.MyRigidbody2D.gravityScale = 4f;
        }

        enemyBase.MyAnim.SetBool("IsFlying", isFlying);
    }

    void PushFlyingKick()
    {
        // Custom event 0 uses the aim captured by EndFlyingKickAim, so event 1 must come first. A
        // zero aim vector normalizes to zero and adds no force.
        enemyBase.MyRigidbody2D.AddForce(moveToPlayerPos.normalized * 80f, ForceMode2D.Impulse);
    }

    void EndFlyingKickAim()
    {
        // Flipping is locked while the aim is captured, so the boss keeps facing the direction it
        // will kick.
        enemyBase.DisableFlipOnAttack();

        moveToPlayerPos = enemyBase.Target.position - enemyBase.transform.position;

        enemyBase.enemyData.disableFlipInAir = true;

        enemyBase.disableFlip = true;
    }

    void StartMultipunch()
    {
        // Uses particle system 0 when facing right and 1 when facing left.
        if (enemyBase.IsFacingRight())
        {
            enemyBase.otherParticleSystems[0].Play();
        }
        else
        {
            enemyBase.otherParticleSystems[1].Play();
        }
    }

    void Reposition()
    {
        // With the boss at x > 0, it lands 2 units left of the target; otherwise 2 units right.
        // For example, with the boss at 3 and the target at 1, it lands at -1. The height is kept.
        if (enemyBase.transform.position.x > 0)
        {
            TeleportToPosition(new Vector3(enemyBase.Target.position.x - 2, enemyBase.transform.position.y, 0f));
        }
        else
        {
            TeleportToPosition(new Vector3(enemyBase.Target.position.x + 2, enemyBase.transform.position.y, 0));
        }
    }

    void TeleportToPosition(Vector3 teleportPosition)
    {
        // The move happens later, when UnrestrictedTimers calls TeleportOut after 0.3 seconds.
        newTeleportPosition = teleportPosition;

        teleportTimer = 0.3f;
        doTeleportOnce = false;

        //Destroy all projectiles if archer
        if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
        {
            // Projectiles parented under the boss, including inactive ones, are returned to their
            // pool so they do not travel with it through the teleport.
            PlayerProjectile[] playerProjectile = enemyBase.GetComponentsInChildren<PlayerProjectile>(true);

            foreach (PlayerProjectile ppp in playerProjectile)
            {
                ppp.DestroyPooledObject();
            }
        }

        // The out decal is spawned at the old position; TeleportOut places the in decal at the
        // destination.
        enemyBase.SpawnDecalAtPosition("Darkest Echo Teleport Out", enemyBase.transform.position);

        isTeleporting = true;
    }

    void TeleportOut()
    {
        enemyBase.SpawnDecalAtPosition("Darkest Echo Teleport In", newTeleportPosition);

        enemyBase.transform.position = newTeleportPosition;

        isTeleporting = false;

        // A dive surrounds the landing point with spears and aims at the target from the new
        // position. StartDive, raised later by the dive animation, uses that aim.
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
            // Plain repositions end here, so clearing Attack lets Timers and HasFinishedAttacking
            // resume.
            enemyBase.Attack = false;
        }
    }

    void YoyoProjectile()
    {
        // The projectile is spawned at the same point either way; only the projectile name changes
        // with facing.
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
        // Uses particle system 3 when facing right and 4 when facing left.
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
        // One spear goes above the target at height 11, and two more 5 units to either side at
        // height 9.
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.Target.position.x, 11f, 0f));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.Target.position.x - 5f, 9f, 0f));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.Target.position.x + 5f, 9f, 0f));
    }

    void SummonSpearsOnDive()
    {
        // Five spears around the boss's landing point: one 5 above, two 5 to either side, and two
        // 3 up and 3 to either side.
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x, enemyBase.transform.position.y + 5f, 0f));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x - 5f, enemyBase.transform.position.y, 0f));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x + 5f, enemyBase.transform.position.y, 0f));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x + 3f, enemyBase.transform.position.y + 3f, 0f));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x - 3f, enemyBase.transform.position.y + 3f, 0f));
    }

    void StartDive()
    {
        // Diagonal dives push toward the aim set in TeleportOut; otherwise the boss is pushed
        // straight down with strength 60.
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
