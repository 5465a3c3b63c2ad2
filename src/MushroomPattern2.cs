/*
 * Drives a mushroom boss as an IEnemyState. Enter hooks attack-end, jump-end and nine custom
 * callbacks on the EnemyBase and tunes cooldowns by difficulty, and Execute runs once per frame.
 * Each frame HandleBossMainLogic either continues a ball or dive attack already in progress, or
 * starts one new move by fixed priority (ball, pollen, jump, spore, punch), or else walks, backs
 * off or idles. Moves are gated by can* flags that Timers refills after each cooldown, while
 * attackRest, set from AttackEnded, blocks new moves and freezes those cooldowns.
 * HandleRemainingHealth watches for health reaching zero and moves music, UI and gravity on to the
 * next phase.
 */
using UnityEngine;

public class MushroomPattern2 : IEnemyState
{
    EnemyBase enemyBase;

    /// <summary>
    /// Rest after an attack: while attackRest is true, Timers counts attackRestTimer down and no
    /// new move can start.
    /// </summary>
    float attackRestCooldown = 1f;
    bool attackRest;
    float attackRestTimer;

    /// <summary>
    /// Each attack below pairs a cooldown in seconds, a can* flag meaning the move is ready, and a
    /// timer that Timers counts up from 0 to the cooldown before setting the flag again.
    /// </summary>
    float punchCoolodwn = 1f;
    bool canPunch;
    float punchTimer;

    float poisonSporeCooldown = 2f;
    bool canPoisonSpore;
    float poisonSporeTimer;

    float poisonPollenCooldown = 3.5f;
    bool canPoisonPollen;
    float poisonPollenTimer;
    /// <summary>
    /// Set when the pollen starts, so that AttackEnded gives the longer rest instead of the normal
    /// one.
    /// </summary>
    bool hasPoisonPollen;

    /// <summary>
    /// Ball attack state: ballAttackingCounter counts attack-end events, ballHitWallCounter counts
    /// wall events, and ballGroundedCounter counts landings after the second wall hit.
    /// ballWaitForGroundedTimer keeps a bounce from firing again on the frames right after an
    /// impulse, while grounded may still read true.
    /// </summary>
    float ballAttackCooldown = 4f;
    bool canBallAttack;
    float ballAttackTimer;
    bool isBallAttacking;
    int ballAttackingCounter;
    bool hasHitWall;
    bool doHitWallOnce;
    int ballGroundedCounter;
    float ballWaitForGroundedTimer;
    float enemyOriginalMoveSpeed;
    float initialBallDelay;
    bool doInitialJumpOnce;
    bool ballAttackEnabled;
    int ballHitWallCounter;

    /// <summary>
    /// Dive state: isDiveAttacking covers the hover and the fall, isDiving is set by AttackEnded
    /// when the fall may begin, and doOnceIsDiveAttack makes the launch impulse fire once.
    /// diveAttackCooldown is left at 0 here, so canDiveAttack is refilled on the next Timers call.
    /// </summary>
    bool canDiveAttack;
    float diveAttackCooldown;
    float diveAttackTimer;
    bool isDiveAttacking;
    bool isAngleDive;
    bool doOnceIsDiveAttack;
    bool isDiving;

    float jumpCooldown = 1.5f;
    bool canJump;
    float jumpTimer;
    /// <summary>
    /// True from the jump trigger until EvEndJump; while true the boss can start a dive once it is
    /// high enough.
    /// </summary>
    bool hasJump;
    bool jumpEnabled;

    float originalGravity;

    /// <summary>
    /// Offset from boss to target, captured when the dive begins hovering; the angle dive follows
    /// it, not the target's later position.
    /// </summary>
    Vector2 moveToPlayerPos;

    /// <summary>
    /// Empty; setup happens in Enter, because it needs the EnemyBase passed there.
    /// </summary>
    public MushroomPattern2()
    {

    }

    /// <summary>
    /// Must run before Execute, since every other method reads enemyBase and relies on the handlers
    /// hooked here.
    /// </summary>
    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;
        enemyBase.EvEndJump += JumpEnded;
        // A new array replaces any handlers stored before; the index each handler sits at is the
        // number that code raising EvCustomEvents must use.
        enemyBase.EvCustomEvents = new System.Action[9];
        enemyBase.EvCustomEvents[0] += SpawnShockwaves;
        enemyBase.EvCustomEvents[1] += SpawnPoisonSporeOnSelf;
        enemyBase.EvCustomEvents[2] += SpawnMultipleSpores1;
        enemyBase.EvCustomEvents[3] += SpawnMultipleSpores2;
        enemyBase.EvCustomEvents[4] += BallHitWall;
        enemyBase.EvCustomEvents[5] += PlayDeathParticle;
        enemyBase.EvCustomEvents[6] += StopDeathParticle;
        enemyBase.EvCustomEvents[7] += FinishedDiveAttacking;
        enemyBase.EvCustomEvents[8] += SpawnShockwaves2;

        // Saved so the ball attack can restore moveSpeed after its rebound and the dive can
        // restore gravity after hovering at zero.
        enemyOriginalMoveSpeed = enemyBase.moveSpeed;
        originalGravity = enemyBase.MyRigidbody2D.gravityScale;

        // Heroic and Nightmare shorten the cooldowns; any other difficulty keeps the field
        // initializers.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            attackRestCooldown = 0.65f;
            punchCoolodwn = 0.65f;
            poisonSporeCooldown = 1.6F;
            poisonPollenCooldown = 2.5f;
            ballAttackCooldown = 2f;
            jumpCooldown = 1f;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            attackRestCooldown = 0.4f;
            punchCoolodwn = 0.4f;
            poisonSporeCooldown = 0.8f;
            poisonPollenCooldown = 1.8f;
            jumpCooldown = 0.75f;
            ballAttackCooldown = 1.5f;
        }

        // Pollen is ready from the start, so the first decision picks it unless the base is
        // already attacking.
        jumpEnabled = true;
        canPoisonPollen = true;
        enemyBase.MyAnim.SetBool("Diving Attack", false);
    }

    public void Execute()
    {
        // A dead target freezes the whole pattern, timers included.
        if (enemyBase.TargetController.isDead)
            return;

        HandleBossMainLogic();
        HandleRemainingHealth();
        // Cooldowns and rest only advance while the boss is neither attacking nor flinching.
        if (!enemyBase.Attack && !enemyBase.Flinch)
            Timers();
        UnrestrictedTimers();
    }

    private void AttackEntered()
    {

    }

    /// <summary>
    /// Handles EvEndAttack for every attack and decides which rest follows, based on the move that
    /// is running.
    /// </summary>
    private void AttackEnded()
    {
        // Plain attacks such as punch and spore start the normal rest; ball, dive and pollen are
        // handled below.
        if (!isBallAttacking && !isDiveAttacking && !hasPoisonPollen)
        {
            attackRestTimer = attackRestCooldown;
            attackRest = true;
        }

        if (isBallAttacking)
        {
            // A ball attack ends only on its second attack-end event: the first keeps the finish
            // flag off, and the second stops charging and starts the rest.
            ballAttackingCounter++;
            if (ballAttackingCounter == 1)
                enemyBase.MyAnim.SetBool("Finished Ball Attacking", false);
            else if (ballAttackingCounter == 2)
            {
                enemyBase.MyAnim.SetBool("Finished Ball Attacking", true);
                isBallAttacking = false;
                enemyBase.isCharging = false;
                attackRestTimer = attackRestCooldown;
                attackRest = true;
            }
        }

        if (isDiveAttacking)
        {
            // During a dive, this attack end releases the fall: isDiving lets HandleBossMainLogic
            // apply the launch impulse.
            enemyBase.MyAnim.SetBool("Diving Attack", true);
            isDiving = true;
        }

        if(hasPoisonPollen)
        {
            // Pollen rests 1.3 seconds longer, e.g. 1 + 1.3 = 2.3 seconds on the default cooldown,
            // or 0.4 + 1.3 = 1.7 on Nightmare.
            attackRestTimer = attackRestCooldown + 1.3f;
            attackRest = true;
            hasPoisonPollen = false;
        }
    }

    /// <summary>
    /// Clearing hasJump closes the window in which a dive can begin, so a jump that never reaches
    /// 7.7 passes without a dive.
    /// </summary>
    private void JumpEnded()
    {if (hasJump)
            hasJump = false;
    }

    /// <summary>
    /// Removes the attack and jump handlers and the custom-event handlers at indexes 0 to 7.
    /// </summary>
    public void Exit()
    {
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;
        enemyBase.EvEndJump -= JumpEnded;
        enemyBase.EvCustomEvents[0] -= SpawnShockwaves;
        enemyBase.EvCustomEvents[1] -= SpawnPoisonSporeOnSelf;
        enemyBase.EvCustomEvents[2] -= SpawnMultipleSpores1;
        enemyBase.EvCustomEvents[3] -= SpawnMultipleSpores2;
        enemyBase.EvCustomEvents[4] -= BallHitWall;
        enemyBase.EvCustomEvents[5] -= PlayDeathParticle;
        enemyBase.EvCustomEvents[6] -= StopDeathParticle;
        enemyBase.EvCustomEvents[7] -= FinishedDiveAttacking;
    }

    public void OnTriggerEnter(Collider2D other)
    {
        
    }


    /// <summary>
    /// One frame of behaviour. A ball attack or dive in progress takes the whole frame; during a
    /// jump it only checks for a dive; otherwise it picks at most one move by priority.
    /// </summary>
    void HandleBossMainLogic()
    {
        // Distance gates the ball attack (at least 6), jump and punch (at most 12), spore (at most
        // 5) and walking (over 5).
        float dist = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        if (isBallAttacking)
        {
            if (!hasHitWall)
            {
                // initialBallDelay is set to 1 second when the ball attack starts and counted down
                // in UnrestrictedTimers; it holds off all ball movement until it runs out.
                if (initialBallDelay <= 0)
                {
                    // A single opening hop of 450 upward, followed by a 0.4 second wait before a
                    // landing can count.
                    if (!doInitialJumpOnce)
                    {
                        doInitialJumpOnce = true;
                        ballWaitForGroundedTimer = 0.4f;

                        enemyBase.ZeroVelocity();
                        enemyBase.MyRigidbody2D.AddForce(new Vector2(0f, 450f), ForceMode2D.Impulse);

                        enemyBase.LightShake();
                    }

                    // After that, each landing once the wait has run out gives a higher 550
                    // bounce, while MoveHorizontal drives the ball at the raised moveSpeed of 17.
                    if (enemyBase.grounded && ballWaitForGroundedTimer <= 0)
                    {
                        enemyBase.ZeroVelocity();
                        enemyBase.MyRigidbody2D.AddForce(new Vector2(0f, 550f), ForceMode2D.Impulse);

                        enemyBase.WeakShake();

                        ballWaitForGroundedTimer = 0.3f;
                    }

                    enemyBase.MoveHorizontal();
                }
            }
            else if (doHitWallOnce)
            {
                // After the second wall hit, landings are counted. The first three bounce the boss
                // against its facing with shrinking impulses (200/450, 100/400, 100/300), the
                // fourth stops it and fires Ball Attack Done, and later landings do nothing.
                if (enemyBase.grounded && ballWaitForGroundedTimer <= 0)
                {
                    ballGroundedCounter++;
                    if (ballGroundedCounter == 1)
                    {
                        enemyBase.ZeroVelocity();
                        if (enemyBase.GetDirection().x < 0F)
                        {
                            enemyBase.MyRigidbody2D.AddForce(new Vector2(200f, 450f), ForceMode2D.Impulse);
                        }
                        else
                        {
                            enemyBase.MyRigidbody2D.AddForce(new Vector2(-200f, 450f), ForceMode2D.Impulse);
                        }

                        enemyBase.LightShake();
                        ballWaitForGroundedTimer = 0.3f;
                    }
                    else if (ballGroundedCounter == 2)
                    {
                        enemyBase.ZeroVelocity();
                        if (enemyBase.GetDirection().x < 0F)
                        {
                            enemyBase.MyRigidbody2D.AddForce(new Vector2(100f, 400f), ForceMode2D.Impulse);
                        }
                        else
                        {
                            enemyBase.MyRigidbody2D.AddForce(new Vector2(-100f, 400f), ForceMode2D.Impulse);
                        }

                        enemyBase.LightShake();
                        ballWaitForGroundedTimer = 0.3f;
                    }
                    else if (ballGroundedCounter == 3)
                    {
                        enemyBase.ZeroVelocity();
                        if (enemyBase.GetDirection().x < 0F)
                        {
                            enemyBase.MyRigidbody2D.AddForce(new Vector2(100f, 300f), ForceMode2D.Impulse);
                        }
                        else
                        {
                            enemyBase.MyRigidbody2D.AddForce(new Vector2(-100f, 300f), ForceMode2D.Impulse);
                        }
                        enemyBase.WeakShake();
                        ballWaitForGroundedTimer = 0.3f;
                    }
                    else if (ballGroundedCounter == 4)
                    {
                        enemyBase.ZeroVelocity();
                        enemyBase.MyAnim.SetTrigger("Ball Attack Done");
                    }
                }
            }
            else if (!doHitWallOnce)
            {
                // First frame after hasHitWall: one big rebound of 1000 up and 200 against the
                // facing, e.g. facing x 1 gives (-200, 1000). The 1 second wait keeps the first
                // landing from counting until it comes down, and moveSpeed returns to the saved
                // value.
                doHitWallOnce = true;
                ballGroundedCounter = 0;
                enemyBase.ZeroVelocity();
                enemyBase.MyRigidbody2D.AddForce(new Vector2(-enemyBase.GetDirection().x * 200f, 1000f), ForceMode2D.Impulse);
                ballWaitForGroundedTimer = 1f;
                enemyBase.moveSpeed = enemyOriginalMoveSpeed;
            }
        }
        else if (isDiveAttacking)
        {
            // Waits for AttackEnded to set isDiving, then once restores the gravity zeroed at the
            // hover and launches.
            if ( !doOnceIsDiveAttack && isDiving)
            {
                doOnceIsDiveAttack = true;
                enemyBase.MyRigidbody2D.gravityScale = originalGravity;

                enemyBase.ZeroVelocity();
                if (isAngleDive)
                {
                    // E.g. boss at (0, 8) and target at (6, 0) give (6, -8), normalized to (0.6,
                    // -0.8), so the impulse is (660, -880).
                    enemyBase.MyRigidbody2D.AddForce(moveToPlayerPos.normalized * 1100f, ForceMode2D.Impulse);
                }
                else
                {
                    enemyBase.MyRigidbody2D.AddForce(new Vector2(0f, -500f), ForceMode2D.Impulse);
                }
            }

            // Any landing ends the dive and clears the animator flag, which also lets Timers
            // resume the jump and ball cooldowns.
            if (enemyBase.grounded)
            {
                isDiveAttacking = false;
                isDiving = false;
                enemyBase.MyAnim.SetBool("Diving Attack", false);
                
            }
        }
        else if (hasJump && !enemyBase.Attack && !attackRest)
        {
            if (canDiveAttack)
            {
                // 7.7 is the world height the jump must reach; the check repeats every frame of
                // the jump until it is met or JumpEnded clears hasJump.
                if (enemyBase.transform.position.y >= 7.7f)
                {
                    hasJump = false;
                    canDiveAttack = false;
                    // Zero gravity and velocity hold the boss in the air until the launch.
                    enemyBase.MyRigidbody2D.gravityScale = 0f;
                    enemyBase.ZeroVelocity();
                    doOnceIsDiveAttack = false;
                    // Collider 0 stays on for the dive until custom event 7 or zero health
                    // disables it.
                    enemyBase.otherColliders[0].enabled = true;

                    SetMoveToPos();
                    Vector2 moveDir = enemyBase.transform.position - enemyBase.Target.position;
                    float moveX = Mathf.Abs(moveDir.x);
                    // A horizontal gap of at most 4.25 means a straight drop, e.g. boss x 2 and
                    // target x 5 give 3, so Dive Downwards; target x 9 gives 7, so Angle Dive.
                    if(moveX <= 4.25f)
                    {
                        // DIVE DOWNWARDS
                        enemyBase.MyAnim.SetTrigger("Dive Downwards");
                        isAngleDive = false;
                    }
                    else
                    {
                        // ANGLE DIVE
                        enemyBase.MyAnim.SetTrigger("Angle Dive");
                        isAngleDive = true;
                    }

                    isDiveAttacking = true;
                }
            }
        }
        else
        {
            // The ball attack is checked before every other move. It needs its cooldown, no attack
            // or rest, the boss within x -15..15 and at least 6 units away, and ballAttackEnabled
            // set.
            if (canBallAttack && !enemyBase.Attack && !attackRest && enemyBase.transform.position.x >= -15f && enemyBase.transform.position.x <= 15f &&
                    ballAttackEnabled == true && dist >= 6f)
            {
                // TRIGGER BALL ATTACK
                enemyBase.LookAtTarget();
                canBallAttack = false;
                isBallAttacking = true;
                ballAttackingCounter = 0;
                // Resets all per-attack counters and flags so each ball attack runs the same
                // sequence; moveSpeed 17 lasts until the rebound restores it.
                initialBallDelay = 1f;
                doInitialJumpOnce = false;

                ballHitWallCounter = 0;
                enemyBase.MyAnim.SetTrigger("Turn to Ball");
                enemyBase.isCharging = true;
                doHitWallOnce = false;
                hasHitWall = false;
                enemyBase.moveSpeed = 17f;
            }
            else if (canPoisonPollen && FinishedAttacking())
            {
                // TRIGGER POISON POLLEN
                canPoisonPollen = false;
                // Pollen has no distance check, so it fires whenever its cooldown is ready and the
                // boss is free; hasPoisonPollen makes AttackEnded give the longer rest.
                enemyBase.MyAnim.SetTrigger("Release Poison Pollen");
                hasPoisonPollen = true;
            }
            else if (canJump && !enemyBase.Attack && !attackRest && jumpEnabled && dist <= 12)
            {
                // TRIGGER JUMP
                canJump = false;
                // hasJump opens the dive window checked above; isAngleDive is cleared so an
                // earlier dive's value does not carry over.
                hasJump = true;
                enemyBase.MyAnim.SetTrigger("Jump");
                isAngleDive = false;
            }
            else if (canPoisonSpore && FinishedAttacking() && dist <= 5f)
            {
                // TRIGGER POISON BOMB
                canPoisonSpore = false;
                // The spore only fires close in, within 5 units.
                enemyBase.MyAnim.SetTrigger("Release Poison Spore");
            }
            else if (canPunch && FinishedAttacking() && dist <= 12f)
            {
                // TRIGGER PUNCH ATTACK
                canPunch = false;
                // The punch covers up to 12 units, so walking is reached mostly when the target is
                // farther off or the punch is blocked.
                enemyBase.MyAnim.SetTrigger("Punch");
            }
            else if (dist > 5f && canPunch && !enemyBase.Attack)
            {
                // WALK
                enemyBase.MoveHorizontal();
                // Walks toward the target when no move was picked, for example when it is beyond
                // 12 units and the punch is ready.
                enemyBase.MyAnim.SetBool("IsWalking", true);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
            }
            else if (!enemyBase.Attack && attackRest)
            {
                // DASH BACK WHEN RESTING AFTER AN ATTACK
                enemyBase.AvoidTargetHorizontaly();
                // During a rest with no attack playing, the boss backs away from the target.
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", true);
            }
            else
            {
                // Idle: both walking flags are cleared so the animator leaves the walk states.
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
            }
        }
    }

    /// <summary>
    /// Acts only on frames where isDamaged is set. The cast keeps the ratio's fraction, so 30 of
    /// 200 gives 15.
    /// </summary>
    private void HandleRemainingHealth()
    {
        if (enemyBase.isDamaged)
        {
            float remainingHealthPercentage = 0;
            remainingHealthPercentage = enemyBase.currentHealth / (float)enemyBase.maxHealth * 100F;

            // At zero or below, every movement and attack parameter is cleared and a flinch plays;
            // music, gravity and UI move to the next phase, and the dive collider is switched off
            // in case a dive was running.
            if (remainingHealthPercentage <= 0F)
            {
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                enemyBase.MyAnim.SetBool("IsFalling", false);
                enemyBase.MyAnim.ResetTrigger("Punch");
                enemyBase.MyAnim.ResetTrigger("Jump");
                enemyBase.MyAnim.ResetTrigger("Dive Downwards");
                enemyBase.MyAnim.ResetTrigger("Angle Dive");
                enemyBase.MyAnim.SetBool("Diving Attack", false);
                enemyBase.MyAnim.ResetTrigger("Release Poison Spore");
                enemyBase.MyAnim.ResetTrigger("Release Poison Pollen");
                enemyBase.MyAnim.SetTrigger("Flinch");
                enemyBase.ZeroVelocity();

                enemyBase.PlayRoundRobinAudio(12);
                enemyBase.battleMusicManager.ChangePhase(2);
                enemyBase.SetGravity(5);

                enemyBase.MyAnim.ResetTrigger("Angle Dive");
                enemyBase.MyAnim.ResetTrigger("Dive Downwards");

                enemyBase.otherColliders[0].enabled = false;

                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    /// <summary>
    /// While resting, only the rest countdown advances; every cooldown stays frozen until the rest
    /// ends.
    /// </summary>
    void Timers()
    {
        if (attackRest)
        {
            if(attackRestTimer > 0)
            {
                attackRestTimer -= Time.deltaTime;
            }
            else
            {
                attackRest = false;
                // Also clears the rest flag kept in the shared enemyData.
                enemyBase.enemyData.attackRest = false;
            }
        }


        if (attackRest)
            return;

        if (!canPunch)
        {
            // Cooldowns count up: with punchCoolodwn 1 the timer passes 1 after about a second of
            // frames, and the next call resets it and sets canPunch, so readiness comes one call
            // after the cooldown is reached.
            if (punchTimer < punchCoolodwn)
            {
                punchTimer += Time.deltaTime;
            }
            else
            {
                punchTimer = 0;
                canPunch = true;
            }
        }

        // Jump and ball cooldowns pause during ball or dive attacks, so neither comes back ready
        // partway through one.
        if (!canJump && !isBallAttacking && !isDiveAttacking)
        {
            if (jumpTimer < jumpCooldown)
            {
                jumpTimer += Time.deltaTime;
            }
            else
            {
                jumpTimer = 0f;
                canJump = true;
            }
        }

        if (!canPoisonSpore)
        {
            if (poisonSporeTimer < poisonSporeCooldown)
            {
                poisonSporeTimer += Time.deltaTime;
            }
            else
            {
                poisonSporeTimer = 0;
                canPoisonSpore = true;
            }
        }

        if (!canPoisonPollen)
        {
            if (poisonPollenTimer < poisonPollenCooldown)
            {
                poisonPollenTimer += Time.deltaTime;
            }
            else
            {
                poisonPollenTimer = 0;
                canPoisonPollen = true;
            }
        }

        if (!canBallAttack && !isBallAttacking && !isDiveAttacking)
        {
            if (ballAttackTimer < ballAttackCooldown)
            {
                ballAttackTimer += Time.deltaTime;
            }
            else
            {
                ballAttackTimer = 0;
                canBallAttack = true;
            }
        }

        if (!canDiveAttack)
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
    }

    /// <summary>
    /// Runs every frame, even while Timers is paused, so the ball's start delay and bounce waits
    /// keep counting; the values may dip slightly below 0, which the &lt;= 0 checks accept.
    /// </summary>
    void UnrestrictedTimers()
    {
        if (ballWaitForGroundedTimer > 0)
        {
            ballWaitForGroundedTimer -= Time.deltaTime;
        }

        if(initialBallDelay > 0)
        {
            initialBallDelay -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Handler for custom event 0: sends one pooled shockwave the way the boss faces and the other
    /// the opposite way, from projectile positions 0 and 1.
    /// </summary>
    void SpawnShockwaves()
    {
        GameObject projPrefab = enemyBase.objectPooler.GetObject("Mushroom_Shockwave");
        GameObject projPrefab2 = enemyBase.objectPooler.GetObject("Mushroom_Shockwave");
        EnemyProjectile projBehavior = projPrefab.GetComponent<EnemyProjectile>();
        EnemyProjectile projBehavior2 = projPrefab2.GetComponent<EnemyProjectile>();

        // An exact match against -1; any other x counts as facing right.
        if (enemyBase.GetDirection().x == -1F)
        {
            projBehavior.InitializeProjectile(enemyBase.GetDamage(), new Vector2(-1F, 0F));
            projBehavior2.InitializeProjectile(enemyBase.GetDamage(), new Vector2(1F, 0F));
        }
        else
        {
            projBehavior.InitializeProjectile(enemyBase.GetDamage(), new Vector2(1F, 0F));
            projBehavior2.InitializeProjectile(enemyBase.GetDamage(), new Vector2(-1F, 0F));
        }

        // The position is set before SetActive so the shockwave is enabled at its spawn point.
        projPrefab.transform.position = enemyBase.projectilePositions[0].position;
        projPrefab2.transform.position = enemyBase.projectilePositions[1].position;
        projPrefab.SetActive(true);
        projPrefab2.SetActive(true);
    }
    /// <summary>
    /// The same pair as SpawnShockwaves, for custom event 8, spawned at projectile positions 7 and
    /// 8.
    /// </summary>
    void SpawnShockwaves2()
    {
        GameObject projPrefab = enemyBase.objectPooler.GetObject("Mushroom_Shockwave");
        GameObject projPrefab2 = enemyBase.objectPooler.GetObject("Mushroom_Shockwave");
        EnemyProjectile projBehavior = projPrefab.GetComponent<EnemyProjectile>();
        EnemyProjectile projBehavior2 = projPrefab2.GetComponent<EnemyProjectile>();

        if (enemyBase.GetDirection().x == -1F)
        {
            projBehavior.InitializeProjectile(enemyBase.GetDamage(), new Vector2(-1F, 0F));
            projBehavior2.InitializeProjectile(enemyBase.GetDamage(), new Vector2(1F, 0F));
        }
        else
        {
            projBehavior.InitializeProjectile(enemyBase.GetDamage(), new Vector2(1F, 0F));
            projBehavior2.InitializeProjectile(enemyBase.GetDamage(), new Vector2(-1F, 0F));
        }

        projPrefab.transform.position = enemyBase.projectilePositions[7].position;
        projPrefab2.transform.position = enemyBase.projectilePositions[8].position;
        projPrefab.SetActive(true);
        projPrefab2.SetActive(true);
    }

    /// <summary>
    /// Custom event 1: a poison explosion at the boss's own position with no direction.
    /// </summary>
    void SpawnPoisonSporeOnSelf()
    {
        GameObject projPrefab = enemyBase.objectPooler.GetObject("Poison Explosion");
        EnemyProjectile projBehavior = projPrefab.GetComponent<EnemyProjectile>();
        projBehavior.InitializeProjectile(enemyBase.GetDamage(), Vector2.zero);
        projPrefab.transform.position = enemyBase.transform.position;
        projPrefab.SetActive(true);
    }

    /// <summary>
    /// Custom event 2: five spores from positions 2 to 6 using speeds 0 to 4. SpawnMultipleSpores2
    /// (event 3) uses the same points with speeds 5 to 9, so customProjectileSpeeds needs at least
    /// 10 entries.
    /// </summary>
    void SpawnMultipleSpores1()
    {
        enemyBase.PlayRoundRobinAudio(15);
        enemyBase.SpawnProjectile("Mushroom Spore", enemyBase.projectilePositions[2].position, enemyBase.customProjectileSpeeds[0]);
        enemyBase.SpawnProjectile("Mushroom Spore", enemyBase.projectilePositions[3].position, enemyBase.customProjectileSpeeds[1]);
        enemyBase.SpawnProjectile("Mushroom Spore", enemyBase.projectilePositions[4].position, enemyBase.customProjectileSpeeds[2]);
        enemyBase.SpawnProjectile("Mushroom Spore", enemyBase.projectilePositions[5].position, enemyBase.customProjectileSpeeds[3]);
        enemyBase.SpawnProjectile("Mushroom Spore", enemyBase.projectilePositions[6].position, enemyBase.customProjectileSpeeds[4]);
    }
    void SpawnMultipleSpores2()
    {
        enemyBase.PlayRoundRobinAudio(15);
        enemyBase.SpawnProjectile("Mushroom Spore", enemyBase.projectilePositions[2].position, enemyBase.customProjectileSpeeds[5]);
        enemyBase.SpawnProjectile("Mushroom Spore", enemyBase.projectilePositions[3].position, enemyBase.customProjectileSpeeds[6]);
        enemyBase.SpawnProjectile("Mushroom Spore", enemyBase.projectilePositions[4].position, enemyBase.customProjectileSpeeds[7]);
        enemyBase.SpawnProjectile("Mushroom Spore", enemyBase.projectilePositions[5].position, enemyBase.customProjectileSpeeds[8]);
        enemyBase.SpawnProjectile("Mushroom Spore", enemyBase.projectilePositions[6].position, enemyBase.customProjectileSpeeds[9]);
    }

    /// <summary>
    /// Custom event 4; the counter is reset when each ball attack starts. The first wall hit turns
    /// the ball around with a small hop and keeps it rolling; the second sets hasHitWall, which
    /// switches HandleBossMainLogic to the rebound sequence.
    /// </summary>
    void BallHitWall()
    {
        ballHitWallCounter++;
        if (ballHitWallCounter == 1)
        {
            enemyBase.DoFlip();
            enemyBase.ZeroVelocity();
            enemyBase.MyRigidbody2D.AddForce(new Vector2(0f, 300f), ForceMode2D.Impulse);
            enemyBase.LightShake();
            ballWaitForGroundedTimer = 0.3f;
        }
        else
        {
            hasHitWall = true;
        }
    }

    /// <summary>
    /// Custom events 5 and 6 start and stop particle system 0.
    /// </summary>
    void PlayDeathParticle()
    {
        enemyBase.otherParticleSystems[0].Play();
    }

    void StopDeathParticle()
    {
        enemyBase.otherParticleSystems[0].Stop();
    }

    /// <summary>
    /// Custom event 7 turns off the collider that the dive start enabled.
    /// </summary>
    void FinishedDiveAttacking()
    {
        enemyBase.otherColliders[0].enabled = false;
    }

    /// <summary>
    /// Pollen, spore and punch require that the base is not attacking, no rest is running, and no
    /// ball attack or dive is in progress.
    /// </summary>
    bool FinishedAttacking()
    {
        if(!enemyBase.Attack && !attackRest && !isBallAttacking && !isDiveAttacking)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Points from the boss to the target, the reverse of moveDir used for the 4.25 check; only its
    /// direction matters, since the dive normalizes it.
    /// </summary>
    void SetMoveToPos()
    {
        moveToPlayerPos = enemyBase.Target.position - enemyBase.transform.position;
    }
}
