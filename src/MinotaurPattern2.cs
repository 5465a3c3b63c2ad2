/*
 * Drives one boss phase as an IEnemyState. Enter hooks five EnemyBase events and applies
 * difficulty tuning. Each Execute then runs one branch of a priority chain, checks health and
 * advances cooldowns. Attacks start only by setting animator parameters, and animation events call
 * back AttackEnded, JumpEnded, ChargeEnded, FlinchEnd or the projectile shot. AttackEnded and
 * JumpEnded open the attackRest window that Timers counts down. Each ready flag is cleared when
 * its attack starts and set again by Timers after its cooldown, and Exit must remove the same
 * handlers Enter added.
 */
using UnityEngine;
using DG.Tweening;

public class MinotaurPattern2 : IEnemyState
{
    private EnemyBase enemyBase;

    /// <summary>
    /// canSmash1 starts true, so Smash1 is available at once; the other ready flags start false and
    /// wait a full cooldown from zero before first use.
    /// </summary>
    private bool canSmash1 = true, canSmash2, attackRest;
    /// <summary>
    /// Cooldowns are in seconds and hold the Normal values; Enter overwrites several of them for
    /// Heroic and Nightmare. attackRestTimer counts down, while the other timers count up toward
    /// their cooldown.
    /// </summary>
    private float attackRestCooldown = 0.9f, attackRestTimer;
    private float smash1Cooldown = 0.9f, smash1Timer;
    private float smash2Cooldown = 1.85f, smash2Timer;
    private float summonRockCooldown = 3.5f, summonRockTimer;
    private bool canSummonRock, enableSummonRock;
    private float jumpAttackCooldown = 2.8f, jumpAttackTimer;
    private bool canJumpAttack, hasJumpAttacked;
    private float chargeCooldown = 3.75f, chargeTimer;
    private bool canCharge, enableCharge, phase2Once, phase3Once, phase4Once, chargePhaseOnce, doOnceOnCharge;
    /// <summary>
    /// While resting, the boss backs away only when within avoidanceAfterAttackRange;
    /// smash2AdditionalRange is added to the melee range when testing Smash2.
    /// </summary>
    private float avoidanceAfterAttackRange = 5f, smash2AdditionalRange = 2;
    /// <summary>
    /// Holds the speed from before the charge boost, so ChargeEnded can put it back.
    /// </summary>
    private float tempMoveSpeedHolder;

    private ProjectileSpawner projectileSpawner;

    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase; //important step

        enemyBase.MyAnim.SetBool("IsWalking", false);
        // Exit unsubscribes exactly these handlers; without that, they would keep running after
        // the enemy switches to another state.
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEndJump += JumpEnded;
        enemyBase.EvEndCharging += ChargeEnded;
        enemyBase.EvFlinchEnd += FlinchEnd;
        enemyBase.EvCustomEvents[0] += ShootMinotaurProjectile;

        enableSummonRock = true;
        enemyBase.enableShootProjectile = true;

        enemyBase.LookAtTarget();

        // Heroic and Nightmare shorten cooldowns and raise animator speed. For example, Smash1
        // drops from 0.9s to 0.7s on Heroic and to 0.4s on Nightmare. Normal sets only speed and
        // rain amount and keeps the field defaults.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            enemyBase.enemyData.makeRainSpawnAmount = 7;
            attackRestCooldown = 0.65f;
            enemyBase.moveSpeed = 4f;
            enemyBase.MyAnim.speed = 1.3f;
            smash1Cooldown = 0.7f;
            smash2Cooldown = 0.95f;
            summonRockCooldown = 1.9f;
            jumpAttackCooldown = 2.35f;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            enemyBase.enemyData.makeRainSpawnAmount = 9;
            attackRestCooldown = 0.35f;
            enemyBase.moveSpeed = 5f;
            enemyBase.MyAnim.speed = 1.4f;
            smash1Cooldown = 0.4f;
            smash2Cooldown = 0.55f;
            summonRockCooldown = 0.95f;
            jumpAttackCooldown = 1.85f;
        }
        else
        {
            enemyBase.moveSpeed = 4f;
            enemyBase.MyAnim.speed = 1.2f;
            enemyBase.enemyData.makeRainSpawnAmount = 5;
        }
    }
    public void Execute()
    {
        // With the target dead nothing runs, so cooldowns freeze as well.
        if (enemyBase.TargetController.isDead)
        {
            return;
        }

        HandleBossMainLogic();
        HandleRemainingHealth();


        // Cooldowns advance only while the boss is not flinching, attacking or charging, so time
        // spent inside an attack does not count toward the next one.
        if (!enemyBase.Flinch && !enemyBase.Attack && !enemyBase.isCharging)
        {
            Timers();
        }
    }
    private void HandleBossMainLogic()
    {
        // Computed once per frame and used for the jump threshold of 12 and for the avoidance
        // range.
        float distToTarget = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        // Priority order: ongoing charge, start charge, jump, summon rock, Smash2, Smash1, then
        // movement. Only the first matching branch runs each frame, so a ready summon pre-empts a
        // ready smash.
        if (enemyBase.isCharging)
        {
            enemyBase.MoveHorizontal();
            // doOnceOnCharge is set when the charge is requested. On the first isCharging frame
            // the speed is saved and raised by half, e.g. 4 becomes 6, and ChargeEnded restores
            // it.
            if (doOnceOnCharge)
            {
                doOnceOnCharge = false;
                tempMoveSpeedHolder = enemyBase.moveSpeed;
                enemyBase.moveSpeed *= 1.5f;
            }
        }

        else if (canCharge && enableCharge && !enemyBase.Attack && !attackRest)
        {
            // This only asks the animator to charge; the actual movement happens in the isCharging
            // branch above on later frames.
            canCharge = false;
            enemyBase.MyAnim.SetBool("IsCharging", true);
            doOnceOnCharge = true;
        }

        else if (canJumpAttack && !enemyBase.Attack && !attackRest && !enemyBase.isCharging && distToTarget >= 12)
        {
            // The jump is chosen only when the target is at least 12 units away, so it closes
            // large gaps rather than competing with the smashes.
            canJumpAttack = false;
            enemyBase.MyAnim.SetBool("IsWalking", false);
            enemyBase.MyAnim.SetBool("IsJump", true);
            hasJumpAttacked = true;
        }

        else if (canSummonRock && !enemyBase.Attack && !attackRest && enableSummonRock && !enemyBase.isCharging)
        {
            canSummonRock = false;
            enemyBase.jumpDirection = -1;
            enemyBase.MyAnim.SetBool("IsWalking", false);
            enemyBase.MyAnim.SetTrigger("Can Summon Rock");
        }

        else if (canSmash2 && Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) <= enemyBase.enemyData.meleeAttackRange + smash2AdditionalRange && !attackRest && !enemyBase.Attack && enemyBase.grounded && !enemyBase.isCharging)
        {
            // Smash2 reaches further than Smash1; with meleeAttackRange 3 it fires up to 5 units
            // away. That is why it is tested before Smash1.
            canSmash2 = false;
            enemyBase.MyAnim.SetBool("IsWalking", false);
            enemyBase.MyAnim.ResetTrigger("Smash2");
            enemyBase.MyAnim.SetTrigger("Smash2");
        }

        else if (canSmash1 && enemyBase.InMeleeRange && !attackRest && !enemyBase.Attack && enemyBase.grounded && !enemyBase.isCharging)
        {
            canSmash1 = false;
            enemyBase.MyAnim.SetBool("IsWalking", false);
            enemyBase.MyAnim.ResetTrigger("Smash1");
            enemyBase.MyAnim.SetTrigger("Smash1");
        }

        else if (!enemyBase.Attack && attackRest && distToTarget <= avoidanceAfterAttackRange && !enemyBase.Flinch && !enemyBase.isCharging)
        {
            // During rest the boss walks backward while within 5 units; beyond that, the next
            // branch makes it stand still.
            enemyBase.MyAnim.SetBool("IsWalkingBack", true);
            enemyBase.AvoidTarget();
        }

        else if (!enemyBase.Attack && attackRest && distToTarget > avoidanceAfterAttackRange && !enemyBase.Flinch && !enemyBase.isCharging)
        {
            enemyBase.MyAnim.SetBool("IsWalkingBack", false);
            enemyBase.MyAnim.SetBool("IsWalking", false);
        }

        else if (!enemyBase.InMeleeRange && !enemyBase.Attack && !attackRest && enemyBase.grounded && !enemyBase.Flinch && !enemyBase.isCharging)
        {
            // When not resting and outside melee range, the boss walks toward the target.
            enemyBase.MyAnim.SetBool("IsWalking", true);
            enemyBase.MyAnim.SetBool("IsWalkingBack", false);
            enemyBase.MoveTowardsTarget();
        }

        else
        {
            // Fallback for any other combination, such as being in melee range with no attack
            // ready, airborne or attacking: both walk flags are cleared.
            enemyBase.MyAnim.SetBool("IsWalking", false);
            enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        }
    }

     private void HandleRemainingHealth()
    {
        // Health is only checked on frames where EnemyBase reports damage.
        if (enemyBase.isDamaged)
        {
            float healthPercentage = 0f;
            float x = enemyBase.currentHealth;
            float y = enemyBase.maxHealth;
            // Both operands are floats, so no integer truncation occurs; e.g. 0 of 500 gives 0.
            // Only the zero-or-below case is acted on.
            healthPercentage = (x / y) * 100;

            if (healthPercentage <= 0)
            {
                
                // Clears the jump and walk flags and any queued attack triggers so they do not
                // compete with ChangePhase. It then plays the phase-change audio, moves battle
                // music to phase 2 and advances the battle UI.
                enemyBase.MyAnim.SetBool("FinishedJumping", true);
                enemyBase.MyAnim.SetBool("IsJump", false);
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                enemyBase.MyAnim.ResetTrigger("Smash1");
                enemyBase.MyAnim.ResetTrigger("Smash2");
                enemyBase.MyAnim.ResetTrigger("Can Summon Rock");
                enemyBase.MyAnim.SetTrigger("ChangePhase");
                enemyBase.isAttackRest = false;
                enemyBase.PlayRoundRobinVoice(17); 
                enemyBase.PlayRoundRobinAudio(12);
                enemyBase.battleMusicManager.ChangePhase(2);
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    public void Exit()
    {
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEndJump -= JumpEnded;
        enemyBase.EvEndCharging -= ChargeEnded;
        enemyBase.EvFlinchEnd -= FlinchEnd;
        enemyBase.EvCustomEvents[0] -= ShootMinotaurProjectile;
    }

    /// <summary>
    /// This state reacts to no trigger contacts.
    /// </summary>
    public void OnTriggerEnter(Collider2D other){ }

    private void AttackEnded()
    {
        // Called when an attack animation ends. It starts a rest of attackRestCooldown seconds,
        // re-enables flipping and mirrors the rest flag onto EnemyBase.
        attackRestTimer = attackRestCooldown;
        attackRest = true;
        enemyBase.disableFlip = false;
        enemyBase.isAttackRest = true;
    }
    private void FlinchEnd()
    {
        // Clears the jump state after a flinch, so the animator does not stay in the jump.
        enemyBase.MyAnim.SetBool("FinishedJumping", true);
        enemyBase.MyAnim.SetBool("IsJump", false);
    }
    private void JumpEnded()
    {
        // Jump rest uses enemyData.attackRestDuration rather than attackRestCooldown and also
        // marks enemyData.attackRest.
        attackRestTimer = enemyBase.enemyData.attackRestDuration;
        attackRest = true;
        enemyBase.enemyData.attackRest = true;
    }
    private void ChargeEnded()
    {
        // Turns off attack collider 3 and restores the speed saved when the charge began.
        enemyBase.DisableAttackColliderObject(3);
        enemyBase.moveSpeed = tempMoveSpeedHolder;
    }

    private void Timers()
    {
        //Timers
        if (attackRest)
        {
            // The rest ends on the frame after the timer reaches zero or below. For example, 0.9s
            // at 60 fps is about 54 decrementing frames, plus one frame to clear.
            if (attackRestTimer > 0)
            {
                attackRestTimer -= Time.deltaTime;
            }
            else
            {
                attackRest = false;
                enemyBase.isAttackRest = false;
            }
        }

        // All other cooldowns pause during rest, so the gap between attacks is the rest plus
        // whatever cooldown remains.
        if (attackRest)
        {
            return;
        }

        // Each disabled attack counts up from zero. The frame that reaches the cooldown only
        // increments, and the flag is set and the timer zeroed on the next frame.
        if (!canSmash1)
        {
            if (smash1Timer < smash1Cooldown)
            {
                smash1Timer += Time.deltaTime;
            }
            else
            {
                canSmash1 = true;
                smash1Timer = 0;
            }
        }

        if (!canSmash2)
        {
            if (smash2Timer < smash2Cooldown)
            {
                smash2Timer += Time.deltaTime;
            }
            else
            {
                canSmash2 = true;
                smash2Timer = 0;
            }
        }
        
        if (!canJumpAttack)
        {
            if (jumpAttackTimer < jumpAttackCooldown)
            {
                jumpAttackTimer += Time.deltaTime;
            }
            else
            {
                canJumpAttack = true; 
                jumpAttackTimer = 0;
            }
        }
        

        // The test is written in the opposite order to the others but gives the same result:
        // increment until the cooldown is reached, then re-arm and reset.
        if (!canSummonRock)
        {
            if (summonRockTimer >= summonRockCooldown)
            {
                canSummonRock = true;
                summonRockTimer = 0;
            }
            else
            {
                summonRockTimer += Time.deltaTime;
            }
        }

        // The charge cooldown also needs enableCharge and no charge in progress.
        if (!canCharge && enableCharge && !enemyBase.isCharging)
        {
            if (chargeTimer < chargeCooldown)
            {
                chargeTimer += Time.deltaTime; 
            }
            else
            {
                canCharge = true; 
                chargeTimer = 0;
            }
        }
    }

    private void ShootMinotaurProjectile()
    {
        // Fired by custom animation event 0; it shoots ranged attack 2 and plays audio clip 6.
        enemyBase.ShootRangedAttack(2);
        enemyBase.PlayRoundRobinAudio(6); 
    }

}
