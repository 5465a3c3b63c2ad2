/*
 * Runs one boss phase as an enemy state. Enter subscribes handlers and sets cooldowns by
 * difficulty, and each Execute runs while the target is alive and advances or picks an attack.
 * HandleBossMainLogic first advances an active ball roll or dive, then lets a running jump turn
 * into a dive, and otherwise tries ball roll, pollen, jump, spore, punch, walking and backing off,
 * in that order. Attacks are gated by can-flags that Timers refills as cooldowns elapse, while
 * AttackEnded and the custom-event handlers move multi-step attacks forward and start rests.
 * Cooldowns only count while the boss is neither attacking nor flinching, but the ball's own
 * delays always count.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class MushroomPattern3 : IEnemyState
{
    EnemyBase enemyBase;
    /// <summary>
    /// Seconds of rest after most attacks. Enter lowers it to 0.65 on Heroic and 0.4 on Nightmare.
    /// While resting, Timers returns early, so every other cooldown is frozen.
    /// </summary>
    private float attackRestCooldown = 1f;
    bool attackRest;
    float attackRestTimer;

    /// <summary>
    /// Each attack pairs a can-flag with a timer that counts up to its cooldown. Timers sets the
    /// flag once the timer reaches the cooldown and zeroes the timer, and the chooser clears the
    /// flag when it starts the attack.
    /// </summary>
    bool canPunch;
    float punchCoolodwn = 1f;
    float punchTimer;

    bool canPoisonSpore;
    float poisonSporeCooldown = 2f;
    float poisonSporeTimer;

    bool canPoisonPollen;
    float poisonPollenCooldown = 5f;
    float poisonPollenTimer;
    /// <summary>
    /// Set when pollen starts, so that its AttackEnded gives the longer rest instead of the normal
    /// one.
    /// </summary>
    bool hasPoisonPollen;

    bool canBallAttack;
    float ballAttackCooldown = 3f;
    float ballAttackTimer;

    bool isBallAttacking;
    /// <summary>
    /// Counts AttackEnded calls during a ball attack. The second call ends the attack.
    /// </summary>
    int ballAttackingCounter;

    /// <summary>
    /// Set by the second wall hit in BallHitWall. It switches the roll from hopping forward to the
    /// knockback-and-bounce phase.
    /// </summary>
    bool hasHitWall;
    bool doHitWallOnce;
    /// <summary>
    /// Counts landings after the wall knockback. Landings 1 to 3 bounce the boss back with less
    /// force each time, and landing 4 fires Ball Attack Done.
    /// </summary>
    int ballGroundedCounter;
    /// <summary>
    /// Minimum time after a hop before a grounded frame can start the next hop. A landing only
    /// counts once this has run down to 0 in UnrestrictedTimers.
    /// </summary>
    float ballWaitForGroundedTimer;
    /// <summary>
    /// Saved in Enter. The ball sets moveSpeed to 17, and the wall knockback puts this value back.
    /// </summary>
    float enemyOriginalMoveSpeed;

    /// <summary>
    /// The ball's 1 s start-up after Turn to Ball, before the first hop. UnrestrictedTimers counts
    /// it down even while Attack is set.
    /// </summary>
    float initialBallDelay;
    bool doInitialJumpOnce;

    bool ballAttackEnabled;
    float jumpCooldown = 1.5f;

    int ballHitWallCounter;
    
    bool canDiveAttack;
    /// <summary>
    /// Not assigned in the shown code, so it stays 0. canDiveAttack therefore comes back on the
    /// first Timers pass after a dive clears it.
    /// </summary>
    float diveAttackCooldown;
    float diveAttackTimer;

    bool isDiveAttacking;
    bool isAngleDive;
    bool doOnceIsDiveAttack;
    /// <summary>
    /// Set by AttackEnded once the dive wind-up has ended. The downward impulse waits for it.
    /// </summary>
    bool isDiving;

    /// <summary>
    /// The vector from boss to target, captured once when the dive is armed. An angle dive aims at
    /// where the target stood then, not where it is at launch.
    /// </summary>
    Vector2 moveToPlayerPos;

    bool canJump;
    float jumpTimer;
    bool hasJump;
    bool jumpEnabled;

    /// <summary>
    /// Gravity saved in Enter. A dive sets gravity to 0 while hovering and restores this value when
    /// it launches.
    /// </summary>
    float originalGravity;
    /// <summary>
    /// Binds the state to its EnemyBase and wires the event handlers. It also saves the speed and
    /// gravity that later attacks change and restore, and sets up flags so a ball roll is available
    /// at once.
    /// </summary>
    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;

        //Register all events needed
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;
        enemyBase.EvEndJump += JumpEnded;

        // Replaces the whole array, so any handlers held by an earlier array are dropped. Handlers
        // are bound by index, and index 4 is the wall hit, 7 is the dive end and 8 is the second
        // shockwave pair.
        enemyBase.EvCustomEvents = new Action[9];

        enemyBase.EvCustomEvents[0] += SpawnShockwaves;

        enemyBase.EvCustomEvents[1] += SpawnPoisonSporeOnSelf;

        enemyBase.EvCustomEvents[2] += SpawnMultipleSpores1;
        enemyBase.EvCustomEvents[3] += SpawnMultipleSpores2;

        enemyBase.EvCustomEvents[4] += BallHitWall;

        enemyBase.EvCustomEvents[5] += PlayDeathParticle;
        enemyBase.EvCustomEvents[6] += StopDeathParticle;

        enemyBase.EvCustomEvents[7] += FinishedDiveAttacking;

        enemyBase.EvCustomEvents[8] += SpawnShockwaves2;

        enemyOriginalMoveSpeed = enemyBase.moveSpeed;

        originalGravity = enemyBase.MyRigidbody2D.gravityScale;

        // Normal keeps the field defaults (for example punch 1 s, pollen 5 s). Heroic and
        // Nightmare shorten every cooldown; Nightmare's ball cooldown is 0.75 s against 3 s on
        // Normal.
        if(GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            attackRestCooldown = 0.65f;
            punchCoolodwn = 0.65f;
            poisonSporeCooldown = 1.6f;
            poisonPollenCooldown = 2.5f;
            ballAttackCooldown = 2f;
            jumpCooldown = 1f;
        }
        else if(GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            attackRestCooldown = 0.4f;
            punchCoolodwn = 0.4f;
            poisonSporeCooldown = 0.8f;
            poisonPollenCooldown = 1.8f;
            ballAttackCooldown = 0.75f;
            jumpCooldown = 0.75f;
        }

        ballAttackEnabled = true;
        jumpEnabled = true;
        canBallAttack = true;

        // Clears the dive animation flag so the phase does not start in the diving pose.
        enemyBase.MyAnim.SetBool("Diving Attack", false);
    }

    /// <summary>
    /// Does nothing once the target is dead. Otherwise it runs the attack logic and health check
    /// every call, cooldowns only outside attacks and flinches, and the ball delays always.
    /// </summary>
    public void Execute()
    {
        if(enemyBase.TargetController.isDead) return;

        HandleBossMainLogic();
        HandleRemainingHealth();

        if(enemyBase.Attack == false && enemyBase.Flinch == false)
        {
            Timers();
        }
        UnrestrictedTimers();
    }

    void AttackEntered()
    {

    }

    /// <summary>
    /// Runs at the end of each attack. It starts the rest for simple attacks, counts the two phases
    /// of the ball, releases the dive and gives pollen a longer rest.
    /// </summary>
    void AttackEnded()
    {
        if(isBallAttacking == false && isDiveAttacking == false && hasPoisonPollen == false)
        {
            attackRestTimer = attackRestCooldown;
            attackRest = true;
        }

        if(isBallAttacking)
        {
            ballAttackingCounter++;

            // The first end keeps the ball animation going. The second end finishes it, clears
            // charging and starts the normal rest.
            if(ballAttackingCounter == 1)
            {
                enemyBase.MyAnim.SetBool("Finished Ball Attacking", false);
            }
            else if(ballAttackingCounter == 2)
            {
                enemyBase.MyAnim.SetBool("Finished Ball Attacking", true);
                isBallAttacking = false;
                enemyBase.isCharging = false;
                attackRestTimer = attackRestCooldown;
                attackRest = true;
            }
        }

        // The dive's wind-up ending is what lets HandleBossMainLogic apply the dive impulse.
        if(isDiveAttacking)
        {
            enemyBase.MyAnim.SetBool("Diving Attack", true);
            isDiving = true;
        }

        // The pollen adds 1.3 s to the rest. For example, Normal gives 1 + 1.3 = 2.3 s. The flag
        // is cleared here, so only the pollen's own end takes this longer rest.
        if(hasPoisonPollen)
        {
            // Pollen rest example: on Normal the rest is 1 + 1.3 = 2.3 s.
            attackRestTimer = attackRestCooldown + 1.3f;
            attackRest = true;
            hasPoisonPollen = false;
        }
    }

    /// <summary>
    /// hasJump is cleared when the jump ends, so a dive can only be armed while the jump is still
    /// running.
    /// </summary>
    void JumpEnded()
    {
        if(hasJump)
        {
            hasJump = false;
        }
    }

    /// <summary>
    /// Unsubscribes the base events and custom indices 0 to 7.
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
    /// A priority chain that runs every Execute. An active ball roll or dive takes over completely,
    /// then a running jump may arm a dive, and only otherwise is a new action picked.
    /// </summary>
    void HandleBossMainLogic()
    {
        // The distance to the target gates the ball roll (at least 6), the jump and punch (at most
        // 12), the spore (at most 5) and walking (more than 5).
        float distance = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        if(isBallAttacking)
        {
            if(hasHitWall == false)
            {
                // Nothing moves until the 1 s start-up delay has run out.
                if(initialBallDelay <= 0f)
                {
                    // The first hop is applied once, with an upward impulse of 450 and a 0.4 s
                    // wait before any landing counts.
                    if(doInitialJumpOnce == false)
                    {
                        doInitialJumpOnce = true;
                        ballWaitForGroundedTimer = 0.4f;
                        enemyBase.ZeroVelocity();
                        enemyBase.MyRigidbody2D.AddForce(new Vector2(0f, 450f), ForceMode2D.Impulse);
                        enemyBase.LightShake();
                        enemyBase.PlayRoundRobinAudio(14);
                    }

                    // Each later landing, once the wait is over, gives a stronger hop of 550 with
                    // a 0.3 s wait, so the boss bounces along while MoveHorizontal drives it at
                    // speed 17.
                    if(enemyBase.grounded && ballWaitForGroundedTimer <= 0f)
                    {  
                        enemyBase.ZeroVelocity();   
                        enemyBase.MyRigidbody2D.AddForce(new Vector2(0f, 550f), ForceMode2D.Impulse);
                        enemyBase.WeakShake();
                        ballWaitForGroundedTimer = 0.3f;
                        enemyBase.PlayRoundRobinAudio(14);
                    }

                    enemyBase.MoveHorizontal();
                }
            }
            else if(doHitWallOnce)
            {         
                // Bounce-back phase after the knockback. Each landing that comes after the wait
                // raises ballGroundedCounter, and the steps shrink the impulse from (200,450) to
                // (100,400) to (100,300). x is always against the facing sign.
                if(enemyBase.grounded && ballWaitForGroundedTimer <= 0f)
                {
                    ballGroundedCounter++;

                    if(ballGroundedCounter == 1)
                    {
                        enemyBase.ZeroVelocity();   
                        if(enemyBase.GetDirection().x < 0)
                        {
                            enemyBase.MyRigidbody2D.AddForce(new Vector2(200f, 450f), ForceMode2D.Impulse);
                        }
                        else
                        {
                            enemyBase.MyRigidbody2D.AddForce(new Vector2(-200f, 450f), ForceMode2D.Impulse);
                        }
                        enemyBase.LightShake();
                        ballWaitForGroundedTimer = 0.3f;
                        enemyBase.PlayRoundRobinAudio(14);
                    }
                    else if(ballGroundedCounter == 2)
                    {
                        enemyBase.ZeroVelocity();   
                        if(enemyBase.GetDirection().x < 0)
                        {
                            enemyBase.MyRigidbody2D.AddForce(new Vector2(100f, 400f), ForceMode2D.Impulse);
                        }
                        else
                        {
                            enemyBase.MyRigidbody2D.AddForce(new Vector2(-100f, 400f), ForceMode2D.Impulse);
                        }
                        enemyBase.LightShake();
                        ballWaitForGroundedTimer = 0.3f;
                        enemyBase.PlayRoundRobinAudio(14);
                    }
                    else if(ballGroundedCounter == 3)
                    {
                        enemyBase.ZeroVelocity();   
                        if(enemyBase.GetDirection().x < 0)
                        {
                            enemyBase.MyRigidbody2D.AddForce(new Vector2(100f, 300f), ForceMode2D.Impulse);
                        }
                        else
                        {
                            enemyBase.MyRigidbody2D.AddForce(new Vector2(-100f, 300f), ForceMode2D.Impulse);
                        }
                        enemyBase.WeakShake();
                        ballWaitForGroundedTimer = 0.3f;
                        enemyBase.PlayRoundRobinAudio(14);
                    }
                    else if(ballGroundedCounter == 4)
                    {
                        enemyBase.ZeroVelocity();   
                        // The fourth landing hands over to the animator. isBallAttacking stays set
                        // until AttackEnded counts its second end.
                        enemyBase.MyAnim.SetTrigger("Ball Attack Done");
                    }
                }
            }
            else if(doHitWallOnce == false)
            {      
                // Runs once, on the first frame after the second wall hit. Facing right (x = 1),
                // the impulse is (-200, 1000), a high knock away from the wall. It then waits 1 s
                // before landings count, and walking speed is restored.
                doHitWallOnce = true;
                ballGroundedCounter = 0;
                enemyBase.ZeroVelocity();   
                enemyBase.MyRigidbody2D.AddForce(new Vector2(-enemyBase.GetDirection().x * 200f, 1000f), ForceMode2D.Impulse);
                ballWaitForGroundedTimer = 1f;
                enemyBase.moveSpeed = enemyOriginalMoveSpeed;
                enemyBase.PlayRoundRobinAudio(14);
            }
        }
        else if(isDiveAttacking)
        {
            // The impulse is applied once, and only after the wind-up has ended.
            if(doOnceIsDiveAttack == false && isDiving)
            {
                doOnceIsDiveAttack = true;

                enemyBase.MyRigidbody2D.gravityScale = originalGravity;
                enemyBase.ZeroVelocity();
                if (isAngleDive)
                {
                    // Example: the target offset is (-6,-8), which normalizes to (-0.6,-0.8),
                    // giving an impulse of (-660,-880). A straight dive instead pushes (0,-500).
                    enemyBase.MyRigidbody2D.AddForce(moveToPlayerPos.normalized * 1100f, ForceMode2D.Impulse);
                }
                else
                {
                    enemyBase.MyRigidbody2D.AddForce(new Vector2(0f, -500f), ForceMode2D.Impulse);
                }

            }

            // This check is not gated on isDiving, so being grounded at any point of the dive
            // state ends it and clears the animation flag.
            if(enemyBase.grounded)
            {
                isDiveAttacking = false;
                isDiving = false;
                enemyBase.MyAnim.SetBool("Diving Attack", false);
            }
        }
        else if(hasJump && enemyBase.Attack == false && attackRest == false)
        {
            // A dive is only armed mid-jump and outside attack and rest. It happens once the boss
            // has risen to y ≥ 7.7, where it hovers with gravity 0 and zero velocity.
            if (canDiveAttack == true)
            {
                if (enemyBase.transform.position.y >= 7.7f)
                {
                    hasJump = false;
                    canDiveAttack = false;

                    enemyBase.MyRigidbody2D.gravityScale = 0f;
                    enemyBase.ZeroVelocity();
                    doOnceIsDiveAttack = false;
                    // This collider is turned on for the dive. FinishedDiveAttacking (event 7) and
                    // the death branch turn it off.
                    enemyBase.otherColliders[0].enabled = true;
                    SetMoveToPos();
                    Vector2 distanceToPlayer = enemyBase.transform.position - enemyBase.Target.position;
                    float xDistance = Mathf.Abs(distanceToPlayer.x);
                    // The horizontal gap decides the dive type. With the target 3 units to the
                    // side it dives straight down, and with it 6 units away it angles toward the
                    // saved position.
                    if (xDistance <= 4.25)
                    {
                        enemyBase.MyAnim.SetTrigger("Dive Downwards");
                        isAngleDive = false;
                    }
                    else
                    {
                        enemyBase.MyAnim.SetTrigger("Angle Dive");
                        isAngleDive = true;
                    }
                    isDiveAttacking = true;
                }
            }
        }
        else
        {
            // The ball roll has top priority. It needs the cooldown ready, no attack or rest, the
            // boss within x -15..15 and the target at least 6 away.
            if(canBallAttack && enemyBase.Attack == false && attackRest == false)
            {
                if(enemyBase.transform.position.x >= -15)
                {
                    if(enemyBase.transform.position.x <= 15)
                    {
                        if(ballAttackEnabled)
                        {
                            if(distance >= 6f)
                            {
                                enemyBase.LookAtTarget();
                                canBallAttack = false;
                                isBallAttacking = true;
                                ballAttackingCounter = 0;
                                initialBallDelay = 1f;
                                doInitialJumpOnce = false;
                                ballHitWallCounter = 0;
                                enemyBase.MyAnim.SetTrigger("Turn to Ball");
                                enemyBase.isCharging = true;
                                doHitWallOnce = false;
                                hasHitWall = false;
                                // The roll speed is 17. The wall knockback puts the original speed
                                // back.
                                enemyBase.moveSpeed = 17f;
                                // Returning skips the rest of the chooser for this frame, so no
                                // second action is picked alongside the roll.
                                return;
                            }
                        }
                    }
                }
            }

            // Pollen only needs its cooldown and FinishedAttacking, with no distance check, and it
            // also returns early.
            if(canPoisonPollen)
            {
                if(FinishedAttacking())
                {
                    canPoisonPollen = false;
                    enemyBase.MyAnim.SetTrigger("Release Poison Pollen");
                    hasPoisonPollen = true;
                    return;
                }
            }

            // The jump is tried before spore and punch, so when it is ready and the target is
            // within 12 it wins. Clearing isAngleDive here resets the previous dive type.
            if(canJump && enemyBase.Attack == false && attackRest == false && jumpEnabled && distance <= 12f)
            {
                canJump = false;
                hasJump = true;
                enemyBase.MyAnim.SetTrigger("Jump");
                isAngleDive = false;
            }
            else if(canPoisonSpore && FinishedAttacking() && distance <= 5f)
            {
                // The spore is only used close in (distance 5 or less).
                canPoisonSpore = false;
                enemyBase.MyAnim.SetTrigger("Release Poison Spore");
            }
            else if(canPunch && FinishedAttacking() && distance <= 12f)
            {
                canPunch = false;
                enemyBase.MyAnim.SetTrigger("Punch");
            }
            else if(distance > 5f && canPunch && enemyBase.Attack == false)
            {
                // Walks toward the target while the punch is ready but out of spore range.
                enemyBase.MoveHorizontal();
                enemyBase.MyAnim.SetBool("IsWalking", true);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
            }
            else if(enemyBase.Attack == false && attackRest)
            {
                // Backs away from the target while resting.
                enemyBase.AvoidTargetHorizontaly();
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", true);
            }
            else
            {
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
            }
        }
           
    }

    /// <summary>
    /// Percent of health left. At 0 % or less it clears walking and attack triggers, flinches,
    /// silences the looping audio, drops the dive collider, sets gravity 5 and moves the battle UI
    /// to its next phase.
    /// </summary>
    void HandleRemainingHealth()
    {
        if(enemyBase.isDamaged)
        {
            float remainingHealth = 0;
            // Floats avoid integer division: for example 0 of 500 gives 0 %, and 250 gives 50 %.
            remainingHealth = ((float)enemyBase.currentHealth / (float)enemyBase.maxHealth) * 100f; 

            if(remainingHealth <= 0f)
            {
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                enemyBase.MyAnim.SetBool("IsFalling", false);
                enemyBase.MyAnim.ResetTrigger("Punch");
                enemyBase.MyAnim.ResetTrigger("Release Poison Spore");
                enemyBase.MyAnim.ResetTrigger("Release Poison Pollen");
                enemyBase.MyAnim.SetTrigger("Flinch");
                enemyBase.ZeroVelocity();
                enemyBase.PlayRoundRobinAudio(13);
                enemyBase.loopingSources[0].Stop();
                enemyBase.loopingSources[0].volume = 0f;
                enemyBase.otherColliders[0].enabled = false;
                enemyBase.SetGravity(5);
                enemyBase.MyAnim.ResetTrigger("Angle Dive");
                enemyBase.MyAnim.ResetTrigger("Dive Downwards");
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }

    }

    /// <summary>
    /// Attack cooldowns, run only outside attacks and flinches. The rest counts down first and
    /// clears both this state's flag and enemyData's.
    /// </summary>
    void Timers()
    {
        if(attackRest)
        {
            if(attackRestTimer > 0f)
            {
                attackRestTimer -= Time.deltaTime;
            }
            else
            {
                attackRest = false;
                enemyBase.enemyData.attackRest = false;
            }
        }

        // While resting, no other cooldown advances.
        if(attackRest) return;

        if(canPunch == false)
        {
            if(punchTimer < punchCoolodwn)
            {
                punchTimer += Time.deltaTime;
            }
            else
            {
                punchTimer = 0f;
                canPunch = true;
            }
        }

        // The jump and ball cooldowns also pause while a ball roll or dive is active, so they
        // restart from where they stood once it ends.
        if(canJump == false && isBallAttacking == false && isDiveAttacking == false)
        {
            if(jumpTimer < jumpCooldown)
            {
                jumpTimer += Time.deltaTime;
            }
            else
            {
                jumpTimer = 0f;
                canJump = true;
            }
        }

        if(canPoisonSpore == false)
        {
            if(poisonSporeTimer < poisonSporeCooldown)
            {
                poisonSporeTimer += Time.deltaTime;
            }
            else
            {
                poisonSporeTimer = 0f;
                canPoisonSpore = true;
            }
        }

        if(canPoisonPollen == false)
        {
            if(poisonPollenTimer < poisonPollenCooldown)
            {
                poisonPollenTimer += Time.deltaTime;
            }
            else
            {
                poisonPollenTimer = 0f;
                canPoisonPollen = true;
            }
        }

        if(canBallAttack == false && isBallAttacking == false && isDiveAttacking == false)
        {
            if(ballAttackTimer < ballAttackCooldown)
            {
                ballAttackTimer += Time.deltaTime;
            }
            else
            {
                ballAttackTimer = 0f;
                canBallAttack = true;
            }
        }

        if(canDiveAttack == false) 
        {
            if(diveAttackTimer < diveAttackCooldown)
            {
                diveAttackTimer += Time.deltaTime;
            }
            else
            {
                diveAttackTimer = 0f;
                canDiveAttack = true;
            }
        }

    }

    /// <summary>
    /// These count every frame, even during the ball animation, because they pace the roll's hops.
    /// </summary>
    void UnrestrictedTimers()
    {
        if(ballWaitForGroundedTimer > 0f)
        {
            ballWaitForGroundedTimer -= Time.deltaTime;
        }

        if(initialBallDelay > 0f)
        {
            initialBallDelay -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Takes two pooled shockwaves from spawn points 0 and 1 and sends them outward in opposite
    /// directions. The direction test is an exact comparison with -1, so any other x takes the else
    /// branch.
    /// </summary>
    void SpawnShockwaves()
    {
        GameObject rightShockwave = enemyBase.objectPooler.GetObject("Mushroom_Shockwave");
        GameObject leftShockwave = enemyBase.objectPooler.GetObject("Mushroom_Shockwave");

        EnemyProjectile rightShockWaveScript = rightShockwave.GetComponent<EnemyProjectile>();
        EnemyProjectile leftShockWaveScript = leftShockwave.GetComponent<EnemyProjectile>();

        // Facing left, the first wave (point 0) moves -x and the second (point 1) moves +x.
        // Otherwise the first wave moves +x and the second -x.
        if(enemyBase.GetDirection().x == -1f)
        {
            rightShockWaveScript.InitializeProjectile(enemyBase.GetDamage(), new Vector2((-1 * 1), 0));
            leftShockWaveScript.InitializeProjectile(enemyBase.GetDamage(), new Vector2(1, 0));
        }
        else
        {
            rightShockWaveScript.InitializeProjectile(enemyBase.GetDamage(), new Vector2(1, 0));
            leftShockWaveScript.InitializeProjectile(enemyBase.GetDamage(), new Vector2(-1, 0));
        }

        rightShockwave.transform.position = enemyBase.projectilePositions[0].position;
        leftShockwave.transform.position = enemyBase.projectilePositions[1].position;

        rightShockwave.SetActive(true);
        leftShockwave.SetActive(true);
    }

    /// <summary>
    /// Same as SpawnShockwaves, but from spawn points 7 and 8.
    /// </summary>
    void SpawnShockwaves2()
    {
        GameObject rightShockwave = enemyBase.objectPooler.GetObject("Mushroom_Shockwave");
        GameObject leftShockwave = enemyBase.objectPooler.GetObject("Mushroom_Shockwave");

        EnemyProjectile rightShockWaveScript = rightShockwave.GetComponent<EnemyProjectile>();
        EnemyProjectile leftShockWaveScript = leftShockwave.GetComponent<EnemyProjectile>();

        if(enemyBase.GetDirection().x == -1f)
        {
            rightShockWaveScript.InitializeProjectile(enemyBase.GetDamage(), new Vector2((-1 * 1), 0));
            leftShockWaveScript.InitializeProjectile(enemyBase.GetDamage(), new Vector2(1, 0));
        }
        else
        {
            rightShockWaveScript.InitializeProjectile(enemyBase.GetDamage(), new Vector2(1, 0));
            leftShockWaveScript.InitializeProjectile(enemyBase.GetDamage(), new Vector2(-1, 0));
        }

        rightShockwave.transform.position = enemyBase.projectilePositions[7].position;
        leftShockwave.transform.position = enemyBase.projectilePositions[8].position;

        rightShockwave.SetActive(true);
        leftShockwave.SetActive(true);
    }

    /// <summary>
    /// Spawns a pooled, stationary poison explosion at the boss's own position, carrying the boss's
    /// current damage.
    /// </summary>
    void SpawnPoisonSporeOnSelf()
    {
        GameObject poison = enemyBase.objectPooler.GetObject("Poison Explosion");
        EnemyProjectile poisonScript = poison.GetComponent<EnemyProjectile>();
        poisonScript.InitializeProjectile(enemyBase.GetDamage(), Vector2.zero);
        poison.transform.position = enemyBase.transform.position;
        poison.SetActive(true);
    }

    /// <summary>
    /// Five spores from points 2 to 6, using speeds 0 to 4. SpawnMultipleSpores2 reuses the same
    /// points with speeds 5 to 9.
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
    /// The first wall hit turns the ball around with a 450 hop and a 0.3 s wait. Any later hit sets
    /// hasHitWall, which starts the knockback in HandleBossMainLogic. The counter is reset when a
    /// roll starts.
    /// </summary>
    void BallHitWall()
    {
        ballHitWallCounter++;

        if(ballHitWallCounter == 1)
        {
            enemyBase.DoFlip();
            enemyBase.ZeroVelocity();

            enemyBase.MyRigidbody2D.AddForce(new Vector2(0f, 450f), ForceMode2D.Impulse);
            enemyBase.LightShake();
            ballWaitForGroundedTimer = 0.3f;
        }
        else
        {
            hasHitWall = true;
        }
    }

    void PlayDeathParticle()
    {
        enemyBase.otherParticleSystems[0].Play();
    }

    void StopDeathParticle()
    {
        enemyBase.otherParticleSystems[0].Stop();
    }

    /// <summary>
    /// Event 7 ends the dive's hit window by turning off the collider enabled when the dive was
    /// armed.
    /// </summary>
    void FinishedDiveAttacking()
    {
        enemyBase.otherColliders[0].enabled = false;
    }

    /// <summary>
    /// True only when no animator attack, rest, ball roll or dive is active. Pollen, spore and
    /// punch require it.
    /// </summary>
    bool FinishedAttacking()
    {
        if (enemyBase.Attack == false && attackRest == false && isBallAttacking == false && isDiveAttacking == false)
            return true;
        else
            return false;
    }
    /// <summary>
    /// Stores the target offset as a 2D vector, ignoring z, for the angle-dive impulse.
    /// </summary>
    void SetMoveToPos()
    {
        moveToPlayerPos = (Vector2)enemyBase.Target.position - (Vector2)enemyBase.transform.position;
    }
}
