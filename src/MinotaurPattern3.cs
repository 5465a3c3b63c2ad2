/*
 * Runs a later boss phase as an IEnemyState. Enter subscribes animation-event handlers, arms the
 * charge and tunes cooldowns by difficulty. Execute runs one branch of a priority chain, checks
 * health and advances cooldowns only while the boss is free. The charge ranks above every attack
 * and is not blocked by the post-attack rest, so it can be the first move taken. A charge saves
 * the current speed, doubles it and starts a looping sound, while ChargeEnded restores the speed
 * and clears queued attack triggers.
 */
using UnityEngine;
using DG.Tweening;

public class MinotaurPattern3 : IEnemyState
{
    private EnemyBase enemyBase;

    /// <summary>
    /// canSmash1 starts true; the other attack flags start false and must wait a full cooldown
    /// before first use.
    /// </summary>
    private bool canSmash1 = true, canSmash2, attackRest;
    /// <summary>
    /// Cooldowns are in seconds and hold the Normal values; Enter overwrites several of them for
    /// Heroic and Nightmare.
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
    private float avoidanceAfterAttackRange = 5f, smash2AdditionalRange = 2;
    private float tempMoveSpeedHolder;

    private ProjectileSpawner projectileSpawner;

    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase; 

        enemyBase.MyAnim.SetBool("IsWalking", false);
        // Exit removes these same handlers; leaving one attached would keep it running after a
        // state change.
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEndJump += JumpEnded;
        enemyBase.EvEndCharging += ChargeEnded;
        enemyBase.EvFlinchEnd += FlinchEnd;
        enemyBase.EvCustomEvents[0] += ShootMinotaurProjectile;

        enableSummonRock = true;
        enemyBase.enableShootProjectile = true;

        enemyBase.LookAtTarget();

        // Arming both flags here makes the charge eligible on the first Execute.
        enableCharge = true;
        canCharge = true;

        // Difficulty raises animator speed and shortens cooldowns. For example, summon rock drops
        // from 3.5s to 1.9s on Heroic and to 0.95s on Nightmare. Normal keeps the field defaults.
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
        if (enemyBase.TargetController.isDead)
        {
            return;
        }

        HandleBossMainLogic();
        HandleRemainingHealth();


        // Cooldowns advance only while the boss is not flinching, attacking or charging.
        if (!enemyBase.Flinch && !enemyBase.Attack && !enemyBase.isCharging)
        {
            Timers();
        }
    }
    private void HandleBossMainLogic()
    {
        // Computed once per frame for the jump threshold and the avoidance range.
        float distToTarget = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        // On the first isCharging frame the speed is saved and doubled (4 becomes 8). The looping
        // source is then set to the SFX volume and started, and flipping is locked so the charge
        // keeps its direction.
        if (enemyBase.isCharging)
        {
            enemyBase.MoveHorizontal();
            if (doOnceOnCharge)
            {
                doOnceOnCharge = false;
                tempMoveSpeedHolder = enemyBase.moveSpeed;
                enemyBase.moveSpeed *= 2;
                enemyBase.loopingSources[0].volume = AudioManager.instance.sfxVolume;
                enemyBase.loopingSources[0].Play();
                enemyBase.disableFlip = true; 
            }
        }
        else if (canCharge && enableCharge && !enemyBase.Attack )
        {
            // Unlike the other attacks, this branch has no attackRest check, so a ready charge can
            // start during the rest window.
            canCharge = false;
            enemyBase.MyAnim.SetBool("IsCharging", true);
            enemyBase.MyAnim.SetTrigger("Charge"); 
            doOnceOnCharge = true;
            enemyBase.PlayRoundRobinAudio(11);
        }

        else if (canJumpAttack && !enemyBase.Attack && !attackRest && !enemyBase.isCharging && distToTarget >= 12)
        {
            // The jump is chosen only when the target is at least 12 units away.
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
            // Smash2 reaches meleeAttackRange plus 2; with a range of 3 it fires up to 5 units
            // away, which is why it is tested before Smash1.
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
            // During rest the boss backs away while within 5 units and stands still beyond that.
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
            enemyBase.MyAnim.SetBool("IsWalking", true);
            enemyBase.MyAnim.SetBool("IsWalkingBack", false);
            enemyBase.MoveTowardsTarget();
        }

        else
        {
            // Fallback when nothing else applies, such as no attack ready in melee range, airborne
            // or attacking.
            enemyBase.MyAnim.SetBool("IsWalking", false);
            enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        }
    }

    private void HandleRemainingHealth()
    {
        if (enemyBase.isDamaged)
        {
            float healthPercentage = 0f;
            float x = enemyBase.currentHealth;
            float y = enemyBase.maxHealth;
            // The float division gives a percentage, but only the zero-or-below case is acted on.
            healthPercentage = (x / y) * 100;

           
            if (healthPercentage <= 0)
            {
                
                // Clears queued attack triggers so they do not fire alongside ChangePhase, then
                // plays round-robin audio 17.
                enemyBase.MyAnim.ResetTrigger("Smash1");
                enemyBase.MyAnim.ResetTrigger("Smash2");
                enemyBase.MyAnim.ResetTrigger("Can Summon Rock");
                enemyBase.MyAnim.SetTrigger("ChangePhase");
                enemyBase.PlayRoundRobinAudio(17); 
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

    public void OnTriggerEnter(Collider2D other){ }

    private void AttackEnded()
    {
        // Starts a rest of attackRestCooldown seconds and mirrors it onto EnemyBase; flipping is
        // not re-enabled here.
        attackRestTimer = attackRestCooldown;
        attackRest = true;
        enemyBase.isAttackRest = true; 
    }
    private void JumpEnded()
    {
        // Jump rest length comes from enemyData.attackRestDuration and also marks
        // enemyData.attackRest.
        attackRestTimer = enemyBase.enemyData.attackRestDuration;
        attackRest = true;
        enemyBase.enemyData.attackRest = true;
    }

    private void FlinchEnd()
    {
        enemyBase.MyAnim.SetBool("FinishedJumping", true);
        enemyBase.MyAnim.SetBool("IsJump", false);
        // This is the only handler here that re-enables flipping after the charge locked it.
        enemyBase.disableFlip = false;
    }

    private void ChargeEnded()
    {
        
        // Clears any attack triggers queued during the charge, turns off collider 3 and restores
        // the speed saved at charge start.
        enemyBase.MyAnim.ResetTrigger("Smash1");
        enemyBase.MyAnim.ResetTrigger("Smash2");
        enemyBase.MyAnim.ResetTrigger("Can Summon Rock");
        enemyBase.DisableAttackColliderObject(3);
        enemyBase.moveSpeed = tempMoveSpeedHolder;
    }

    private void Timers()
    {
        //Timers
        if (attackRest)
        {
            // The rest ends on the frame after the timer reaches zero or below.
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

        // While resting, every other cooldown is paused.
        if (attackRest)
        {
            return;
        }

        // Each disabled attack counts up from zero and is re-armed on the frame after its timer
        // reaches the cooldown.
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

        // After a charge, canCharge re-arms once chargeCooldown, 3.75s, has passed outside rest,
        // attacks, flinches and charging.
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
        // Fired by custom animation event 0; it shoots ranged attack 2.
        enemyBase.ShootRangedAttack(2);
    }

}
