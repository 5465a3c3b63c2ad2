/*
 * Runs a two-attack melee boss as a per-frame state. Enter scales stats for every difficulty,
 * including the default, and subscribes to the attack-end event. Each Execute then picks, in
 * priority order, Smash2 at wider range, Smash1 in melee range, retreat or idle while resting, or
 * approach. Ending an attack starts a rest that freezes the cooldowns until it expires, and the
 * rest flag is mirrored on the EnemyBase. Reaching zero health while damaged triggers the phase
 * change.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;

public class MinotaurPattern1 : IEnemyState
{
    #region Members
    private EnemyBase enemyBase;
    private ProjectileSpawner projectileSpawner;
    private float attackRestCooldown = 0.9f;
    private bool attackRest = false;
    private float attackRestTimer = 0;

    /// <summary>
    /// Smash1 starts ready, so the first contact in melee range attacks at once; Smash2 must first
    /// count up its cooldown.
    /// </summary>
    private float smash1Cooldown = 0.9f;
    private float smash1Timer = 0;
    private bool canSmash1 = true;

    private bool canSmash2 = false;
    private float smash2Cooldown = 1.85f;
    private float smash2Timer = 0;

    /// <summary>
    /// Retreat range while resting, and the extra distance Smash2 reaches beyond the base melee
    /// range.
    /// </summary>
    private float avoidanceAfterAttackRange = 5f;
    private float smash2AdditionalRange = 2f;

    private float tempMoveSpeedHolder = 0;
    #endregion
    /// <summary>
    /// Replaces EvCustomEvents with a one-slot array and enables projectile firing. Every
    /// difficulty multiplies current and max health, every phase threshold and damage; for example,
    /// 1000 health becomes 1200 by default and 1700 on Nightmare.
    /// </summary>
    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;
        enemyBase.EvCustomEvents = new System.Action[1];
        enemyBase.MyAnim.SetBool("IsWalking", false);
        enemyBase.EvEndAttack += AttackEnded;


        float healthMultiplier = 0;
        float attackMultiplier = 0;

        enemyBase.enableShootProjectile = true;
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            healthMultiplier = 1.45f;
            attackMultiplier = 1.30f;
            attackRestCooldown = 0.65f;
            enemyBase.currentHealth *= healthMultiplier;
            enemyBase.maxHealth = enemyBase.currentHealth;
            for (int index = 0; index < enemyBase.phaseHPs.Length; index++)
            {
                enemyBase.phaseHPs[index] *= healthMultiplier;
            }
            enemyBase.minDamage *= attackMultiplier;
            enemyBase.maxDamage *= attackMultiplier;
            enemyBase.moveSpeed = 4f;
            enemyBase.MyAnim.speed = 1.3f;

            // The harder levels also shorten both smash cooldowns and the rest.
            smash1Cooldown = 0.7f;
            smash2Cooldown = 0.95f;

        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            healthMultiplier = 1.7f;
            attackMultiplier = 1.5f;
            attackRestCooldown = 0.4f;
            enemyBase.currentHealth *= healthMultiplier;
            enemyBase.maxHealth = enemyBase.currentHealth;
            for (int index = 0; index < enemyBase.phaseHPs.Length; index++)
            {
                enemyBase.phaseHPs[index] *= healthMultiplier;
            }
            enemyBase.minDamage *= attackMultiplier;
            enemyBase.maxDamage *= attackMultiplier;
            enemyBase.moveSpeed = 5f;
            enemyBase.MyAnim.speed = 1.4f;

            smash1Cooldown = 0.4f;
            smash2Cooldown = 0.55f;

        }
        else
        {
            healthMultiplier = 1.2f;
            attackMultiplier = 1.1f;
            enemyBase.currentHealth *= healthMultiplier;
            enemyBase.maxHealth = enemyBase.currentHealth;
            for (int index = 0; index < enemyBase.phaseHPs.Length; index++)
            {
                enemyBase.phaseHPs[index] *= healthMultiplier;
            }
            enemyBase.minDamage *= attackMultiplier;
            enemyBase.maxDamage *= attackMultiplier;
            enemyBase.moveSpeed = 4f;
            enemyBase.MyAnim.speed = 1.2f;
        }

        enemyBase.AdjustEnemyStats();
        enemyBase.UseRandomRoundRobinVoice(16);
    }
    /// <summary>
    /// Rest and cooldowns count down only while no attack is playing.
    /// </summary>
    public void Execute()
    {
        if(enemyBase.TargetController.isDead)
        {
            return;
        }
        HandleBossMainLogic();
        HandleRemainingHealth();

        if (!enemyBase.Attack)
        {
            Timers();
        }
        
    }

    /// <summary>
    /// Smash2 is checked first, within meleeAttackRange plus 2. Both smashes need no rest, no
    /// attack, grounded and not charging; with a melee range of 3, a target 4.5 units away passes
    /// the Smash2 check.
    /// </summary>
    private void HandleBossMainLogic()
    {
        float distanceToTarget = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        if (canSmash2 && Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) <= enemyBase.enemyData.meleeAttackRange + smash2AdditionalRange
            && !attackRest && !enemyBase.Attack && enemyBase.grounded && !enemyBase.isCharging)
        {
            canSmash2 = false;
            enemyBase.MyAnim.SetBool("IsWalking", false);
            // Resetting first clears any trigger left pending before it is set again.
            enemyBase.MyAnim.ResetTrigger("Smash2");
            enemyBase.MyAnim.SetTrigger("Smash2");
        }
        else if(canSmash1 && enemyBase.InMeleeRange && !attackRest && !enemyBase.Attack && enemyBase.grounded && !enemyBase.isCharging)
        {
            canSmash1 = false;
            enemyBase.MyAnim.SetBool("IsWalking", false);
            enemyBase.MyAnim.ResetTrigger("Smash1");
            enemyBase.MyAnim.SetTrigger("Smash1");
        }
        else if(!enemyBase.Attack && attackRest && Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) <= avoidanceAfterAttackRange 
            && !enemyBase.Flinch && !enemyBase.isCharging)
        {
            enemyBase.MyAnim.SetBool("IsWalkingBack", true);
            enemyBase.AvoidTarget();
        }
        else if(!enemyBase.Attack && attackRest && Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) > avoidanceAfterAttackRange
            && !enemyBase.Flinch && !enemyBase.isCharging)
        {
            enemyBase.MyAnim.SetBool("IsWalkingBack", false);
            enemyBase.MyAnim.SetBool("IsWalking", false);
        }
        else if(!enemyBase.InMeleeRange && !enemyBase.Attack && !attackRest && enemyBase.grounded && !enemyBase.Flinch && !enemyBase.isCharging)
        {
            enemyBase.MyAnim.SetBool("IsWalking", true);
            enemyBase.MyAnim.SetBool("IsWalkingBack", false);
            enemyBase.MoveTowardsTarget();
        }
        else
        {
            enemyBase.MyAnim.SetBool("IsWalking", false);
            enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        }
    }

    /// <summary>
    /// At zero health while damaged, this clears walking, jump and attack animation state, then
    /// starts the phase change with voice, sound, music phase 1 and the next UI phase.
    /// </summary>
    private void HandleRemainingHealth()
    {
        if (enemyBase.isDamaged)
        {
            float remainingHealthPercentage = 0;
            float curHealth = enemyBase.currentHealth;
            float maxHealth = enemyBase.maxHealth;
            remainingHealthPercentage = curHealth / maxHealth * 100;

            if (remainingHealthPercentage <= 0)
            {
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                enemyBase.MyAnim.SetBool("FinishedJumping", true);
                enemyBase.MyAnim.SetBool("IsJump", false);
                enemyBase.MyAnim.ResetTrigger("Smash1");
                enemyBase.MyAnim.ResetTrigger("Smash2");
                enemyBase.MyAnim.ResetTrigger("Can Summon Rock");

                enemyBase.MyAnim.SetTrigger("ChangePhase");
                enemyBase.isAttackRest = false;
                enemyBase.PlayRoundRobinVoice(17);
                enemyBase.PlayRoundRobinAudio(12);
                enemyBase.battleMusicManager.ChangePhase(1);
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    public void Exit()
    {
        enemyBase.EvEndAttack -= AttackEnded;
    }

    public void OnTriggerEnter(Collider2D other)
    {
        
    }

    #region Events/Actions
    /// <summary>
    /// Each attack end starts a rest of the difficulty-adjusted length and mirrors it on the
    /// EnemyBase.
    /// </summary>
    private void AttackEnded()
    {
        attackRestTimer = attackRestCooldown;
        attackRest = true; 
        enemyBase.isAttackRest = true;
    }
    #endregion

    /// <summary>
    /// Rest counts down first, and while it lasts the smash cooldowns do not advance. Each smash
    /// then counts up only while not ready; on Nightmare, Smash1 is ready again after 0.4 seconds
    /// of counted time.
    /// </summary>
    private void Timers()
    {
        if (attackRest)
        {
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

        if (attackRest)
        {
            return;
        }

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

        if(!canSmash2)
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
    }
}
