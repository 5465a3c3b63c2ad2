/*
 * Runs an assassin boss's fight. Enter scales stats, animation speed and cooldowns by difficulty
 * and subscribes to the attack-end and jump-end events. HandleBossMainLogic picks one grounded
 * action by priority: a three-hit combo in close range, a backstep, a dash slash, a long-range
 * spin, then walking. Timers refills the can-flags those actions clear, and HandleRemainingHealth
 * changes the music phase at 65% and 35% health. AttackEnded advances the combo and clears the
 * per-action flags, and Exit removes the three subscriptions.
 */
using UnityEngine;

public class AssassinEnemyPattern1 : IEnemyState
{
    private EnemyBase enemyBase;

    //Attack Rest
    private bool attackRest;
    private float attackRestTimer;
    private float attackRestCooldown = 1.2f;

    //Normal Attack
    private bool canAttack = true;
    private float attackTimer;
    private float attackCooldown = 1.2f;

    //Attack Combo
    private bool isAttackCombo;
    /// <summary>
    /// Combo step: 1 after IsAttack1, advanced by AttackEnded to 2 and 3, then reset to 0.
    /// </summary>
    private int attackCounter;

    //Dash Slash
    private bool canDashSlash;
    private float dashSlashTimer;
    private float dashSlashCooldown = 3f;
    private bool hasDashSlash;

    //Jump Back
    private bool canJumpBack;
    private float jumpbackCooldown = 2f;
    private float jumpBackTimer;
    private bool hasJumpBack;

    //Spin Attack
    private bool canSpinAttack;
    private float spinAttackCooldown = 2.25f;
    private float spinAttackTimer;
    private bool hasSpinAttack;

    //Timers
    private float waitingTimer;
    private float distInBetween;
    private float waitBeforeAvoidTimer;

    //MUSIC
    bool doOnceChangeMusic1;
    bool doOnceChangeMusic2;

    #region INTERFACE METHODS

    /// <summary>
    /// This is the initial method that is called upon activation of the enemy.
    /// </summary>
    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;
        enemyBase.EvEndJump += OnGrounded;

        float healthMultiplier = 0f;
        float damageMultiplier = 0f;

        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            healthMultiplier = 1.4f;
            damageMultiplier = 1.2f;

            attackRestCooldown = 0.65f;

            enemyBase.currentHealth *= healthMultiplier;
            enemyBase.maxHealth = enemyBase.currentHealth;
            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
                enemyBase.phaseHPs[i] *= healthMultiplier;

            enemyBase.minDamage *= damageMultiplier;
            enemyBase.maxDamage *= damageMultiplier;

            enemyBase.moveSpeed = 6.2f;
            // Speeds up this animator's animations by 20%, which also shortens the attack timing
            // driven by their end events.
            enemyBase.MyAnim.speed = 1.2f;
            attackCooldown = 0.7f;
            dashSlashCooldown = 2.1f;
            jumpbackCooldown = 1.6f;
            spinAttackCooldown = 1.8f;
        }
        else if(GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            healthMultiplier = 1.7f;
            damageMultiplier = 1.3f;

            attackRestCooldown = 0.40f;

            // Example: 1000 health becomes 1700 and maxHealth is set to match, so the boss starts
            // at full health.
            enemyBase.currentHealth *= healthMultiplier;
            enemyBase.maxHealth = enemyBase.currentHealth;
            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
                enemyBase.phaseHPs[i] *= healthMultiplier;

            enemyBase.minDamage *= damageMultiplier;
            enemyBase.maxDamage *= damageMultiplier;

            enemyBase.moveSpeed = 6.5f;
            enemyBase.MyAnim.speed = 1.25f;
            attackCooldown = 0.5f;
            dashSlashCooldown = 1.1f;
            jumpbackCooldown = 1.4f;
            spinAttackCooldown = 1.6f;
        }
        enemyBase.AdjustEnemyStats();
    }

    /// <summary>
    /// Called every 'Update' only if enemyBase is enabled
    /// </summary>
    public void Execute()
    {
        if (enemyBase.TargetController.isDead)
            return;

        HandleBossMainLogic();
        HandleRemainingHealth();
        // Timers also pauses while the assassin is attacking or flinching.
        if (!enemyBase.Attack && !enemyBase.Flinch)
            Timers();
        UnrestrictedTimers();
    }


    //Events
    private void AttackEntered()
    {

    }

    void AttackEnded()
    {
        if(!isAttackCombo || !hasDashSlash)
            Rest();

        //Dual Attack
        if (isAttackCombo)
        {
            // Example: IsAttack1 ends at step 1, so Chain2 plays and the step becomes 2. That
            // ends, Chain2 plays again and the step becomes 3. When that ends, a rest starts and
            // the combo clears, giving three swings in all.
            if (attackCounter == 1)
            {
                enemyBase.MyAnim.SetTrigger("Chain2");
                attackCounter += 1;
            }
            else if(attackCounter == 2)
            {
                enemyBase.MyAnim.SetTrigger("Chain2");
                attackCounter += 1;
            }
            else if(attackCounter == 3)
            {
                Rest();
                isAttackCombo = false;
                enemyBase.flipDisabled = false;
                attackCounter = 0;
            }
        }

        //Dash Slash
        if (hasDashSlash)
        {
            // Flipping was locked when the dash slash started and is unlocked once it ends.
            hasDashSlash = false;
            enemyBase.flipDisabled = false;
        }
        
        if (hasJumpBack)
        {
            hasJumpBack = false;
            // After a backstep, the main logic pauses for 1 s.
            waitingTimer = 1f;
        }

        if (hasSpinAttack)
        {
            // The spin also locked flipping; it is released here.
            hasSpinAttack = false;
            enemyBase.flipDisabled = false;
        }
    }

    /// <summary>
    /// This is called when ExitSwitch is called. This is used to unsubscribe events from the enemy.
    /// </summary>
    public void Exit()
    {
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEndJump -= OnGrounded;
        enemyBase.EvEnterAttack -= AttackEntered;
    }
    public void OnTriggerEnter(Collider2D other)
    {

    }


    //Other Methods
    private void HandleBossMainLogic()
    {
        distInBetween = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        if (waitingTimer > 0)
            waitingTimer -= Time.deltaTime;
        else if (enemyBase.grounded)
        {
            // While a combo or dash slash is in progress, no new action or movement starts.
            if (isAttackCombo || hasDashSlash)
            {
                //Do Nothing
            }
            else if (canAttack && HasFinishedAttacking() && distInBetween <= 3.7f)
            {
                // The combo starts only within 3.7 units, and flipping stays locked until it
                // finishes.
                canAttack = false;
                enemyBase.flipDisabled = true;
                enemyBase.MyAnim.SetTrigger("IsAttack1");
                attackCounter += 1;
                isAttackCombo = true;
            }
            else if (canJumpBack && !enemyBase.Attack && !isAttackCombo && !hasDashSlash && distInBetween <= 4f)
            {
                // Taken within 4 units; unlike the combo, it does not wait for the rest period.
                canJumpBack = false;
                hasJumpBack = true;
                enemyBase.MyAnim.SetTrigger("Backstep");
            }
            else if (canDashSlash && !enemyBase.Attack)
            {
                // Fires at any distance once ready, also ignoring the rest period.
                canDashSlash = false;
                hasDashSlash = true;
                enemyBase.flipDisabled = true;
                enemyBase.MyAnim.SetTrigger("IsAttack2");
            }
            else if (canSpinAttack && !enemyBase.Attack && distInBetween >= 12f)
            {
                // Taken only at 12 units or farther.
                canSpinAttack = false;
                hasSpinAttack = true;
                enemyBase.MyAnim.SetTrigger("Spin");
                enemyBase.flipDisabled = true;
            }
            else if (!enemyBase.Attack && !canAttack)
            {
                // With the combo on cooldown, the assassin backs away only while at least 8 units
                // away and inside x -15 to 15; closer or outside that band, it stands still.
                if (waitBeforeAvoidTimer > 0)
                    waitBeforeAvoidTimer -= Time.deltaTime;
                else if (enemyBase.transform.position.x > 15f || enemyBase.transform.position.x < -15f || distInBetween < 8f)
                {
                    StopWalking();
                }
                else
                    WalkBack();
            }
            else if (!enemyBase.Attack && distInBetween > 3.7f)
            {
                // With the combo ready but the target beyond 3.7 units, it walks toward the target
                // after the 0.2 s delay.
                if (waitBeforeAvoidTimer > 0)
                    waitBeforeAvoidTimer -= Time.deltaTime;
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

    void HandleRemainingHealth()
    {
        if (enemyBase.isDamaged)
        {
            float enemyCurHp = 0f;
            enemyCurHp = enemyBase.currentHealth;
            float enemyMaxHp = enemyBase.maxHealth;
            // Example: 400 of 700 gives about 57.1, which passes 65 but not 35, so only phase 1 is
            // requested, and only once.
            enemyCurHp = (enemyCurHp / enemyMaxHp) * 100f;

            //MUSIC
            if (enemyCurHp <= 65f && !enemyBase.playerAlly && !doOnceChangeMusic1)
            {
                doOnceChangeMusic1 = true;
                enemyBase.battleMusicManager.ChangePhase(1);
            }

            if (enemyCurHp <= 35f && !enemyBase.playerAlly && !doOnceChangeMusic2)
            {
                doOnceChangeMusic2 = true;
                enemyBase.battleMusicManager.ChangePhase(2);
            }

            if (enemyCurHp <= 0f)
            {

            }
        }
    }

    private void Timers()
    {
        //Rest Timer
        if (attackRest)
        {
            // When the timer reaches 0 the rest ends, and enemyData.attackRest is cleared along
            // with it.
            if (attackRestTimer > 0)
                attackRestTimer -= Time.deltaTime;
            else
            {
                attackRest = false;
                enemyBase.enemyData.attackRest = false;
            }
        }

        //Check if Resting
        if (attackRest && waitingTimer <= 0 || isAttackCombo)
            return;

        // The check above reads as (resting with no wait) or mid-combo. Each cooldown below fills
        // with real time, then resets to 0 and sets its flag until HandleBossMainLogic spends it.
        if (!canAttack)
        {
            if (attackTimer < attackCooldown)
                attackTimer += Time.deltaTime;
            else
            {
                attackTimer = 0f;
                canAttack = true;
            }
        }

        if (!canDashSlash)
        {
            if (dashSlashTimer < dashSlashCooldown)
                dashSlashTimer += Time.deltaTime;
            else
            {
                dashSlashTimer = 0f;
                canDashSlash = true;
            }
        }

        if (!canJumpBack)
        {
            if (jumpBackTimer < jumpbackCooldown)
                jumpBackTimer += Time.deltaTime;
            else
            {
                jumpBackTimer = 0f;
                canJumpBack = true;
            }
        }

        if (!canSpinAttack)
        {
            if (spinAttackTimer < spinAttackCooldown)
                spinAttackTimer += Time.deltaTime;
            else
            {
                spinAttackTimer = 0f;
                canSpinAttack = true;
            }
        }
    }

    private void UnrestrictedTimers()
    {

    }

    private bool HasFinishedAttacking()
    {
        // True only with no attack animation and no rest period; only the combo branch checks it.
        return (!enemyBase.Attack && !attackRest) ? true : false;
    }
    /// <summary>
    /// Event-Invoked.
    /// Calls methods when enemyBase is grounded.
    /// </summary>
    private void OnGrounded()
    {
        // Subscribed to EvEndJump: starts a rest and disables the attack colliders.
        Rest();
        enemyBase.DisableAttackColliders();
    }

    private void MoveTowards()
    {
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

    private void StopWalking()
    {
        // Re-armed on every idle call, so walking in either direction starts only 0.2 s after the
        // assassin last stood still.
        waitBeforeAvoidTimer = 0.2f;
        enemyBase.MyAnim.SetBool("IsWalking", false);
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
    }

    private void Rest()
    {
        // Restarts the rest countdown from the difficulty-adjusted attackRestCooldown.
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }
    #endregion
}
