/*
 * Runs a later boss phase with the same per-frame flow: HandleBossMainLogic picks one move by
 * priority and distance, HandleRemainingHealth closes the phase at zero health, and Timers refills
 * the can* flags outside attacks and flinches. Enter leaves health and damage unscaled, only
 * shortens cooldowns by difficulty, and turns on the backflip, trident fury and jump stab
 * branches. The backflip chains into the Achilles stab through hasBackflip and AttackEnded with no
 * rest between them. Gold power-up state still flows through the four EvCustomEvents slot
 * handlers.
 */
using UnityEngine;

public class GoblinPattern2 : IEnemyState
{
    private EnemyBase enemyBase;
    private bool attackRest;
    private bool canAttack;
    private bool canJumpBack;

    /// <summary>
    /// These are the Normal-difficulty cooldowns in seconds; the Heroic and Nightmare branches of
    /// Enter overwrite them.
    /// </summary>
    private float attackRestCooldown = 1.0f;
    private float attackCooldown = 0.9f;
    private float jumpBackCooldown = 1.5f;
    private float backflipCooldown = 3.0f;
    private float rangedAttackCooldown = 1.75f;
    private float tridentFuryCooldown = 2.5f;
    private float jumpStabTimer = 2.75f;
    private float powerUpCooldown = 1.0f;
    private float tridentRainCooldown = 1.0f;

    private float attackRestTimer;
    private float attackTimer;
    private float jumpBackTimer;
    private float backflipTimer;
    private float rangedAttackTimer;
    private float tridentFuryTimer;

    private bool canBackFlip;
    /// <summary>
    /// hasBackflip links the two halves of the flip. It is set with the Back Flip trigger,
    /// suppresses the rest period in AttackEnded and pauses the backflip cooldown until the
    /// Achilles stab branch clears it.
    /// </summary>
    private bool hasBackflip;
    private bool backflipEnabled;

    /// <summary>
    /// Set when the stab starts, and cleared in AttackEnded together with its animator flag.
    /// </summary>
    private bool hasAchillesStab;

    private bool canRangedAttack;
    private bool canTridentFury;
    private bool tridentFuryEnabled;
    private bool canJumpStab;
    private float jumpStabCooldown = 2.75f;
    private bool jumpStabEnabled;

    /// <summary>
    /// Marks a Jump Back so that AttackEnded clears the jump animator flag.
    /// </summary>
    private bool isJumpAttack;

    private bool canPowerUp;
    private bool powerUpEnabled;
    private float powerUpTimer;
    private bool isPoweredUp;
    /// <summary>
    /// Set with the Powering Up trigger and cleared by the next AttackEnded; every attack branch
    /// waits on it.
    /// </summary>
    private bool isPoweringUp;

    private bool canTridentRain;
    private float tridentRainTimer;
    private bool tridentRainEnabled;

    public void Enter(EnemyBase enemyBase)
    {
        // Assigned before the subscriptions below, because every handler reads enemyBase.
        this.enemyBase = enemyBase;

        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;

        // A new array drops handlers left in the slots; the index each handler sits at is how a
        // caller reaches it.
        enemyBase.EvCustomEvents = new System.Action[4];
        enemyBase.EvCustomEvents[0] += OnGoldify;
        enemyBase.EvCustomEvents[1] += PowerUp;
        enemyBase.EvCustomEvents[2] += ThrowTrident;
        enemyBase.EvCustomEvents[3] += TridentRain;

        #region Heroic Difficulty Changes
        // Heroic trims every cooldown; for example, a new flip comes after 2 s of free time
        // instead of 3.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            // Timers
            attackRestCooldown = 0.75f;
            attackCooldown = 0.75f;
            jumpBackCooldown = 1.25f;
            rangedAttackCooldown = 1.5f;
            backflipCooldown = 2.0f;
            // Without a difficulty override, jumpStabCooldown stays 2.75. jumpStabTimer starts at
            // 2.75, so the first jump stab is available immediately.
            jumpStabCooldown = 1.75f;
            tridentFuryCooldown = 1.5f;
        }
        #endregion

        #region Nightmare Difficulty Changes
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            // Timers
            attackRestCooldown = 0.4f;
            // Nightmare trims further; for example, a thrust every 0.5 s of free time instead of
            // 0.9 s.
            attackCooldown = 0.5f;
            jumpBackCooldown = 0.9f;
            rangedAttackCooldown = 1.0f;
            backflipCooldown = 1.5f;
            jumpStabCooldown = 1.3f;
            tridentFuryCooldown = 1.0f;
        }
        #endregion

        // Set after the difficulty block, so these three branches are on for every difficulty.
        backflipEnabled = true;
        tridentFuryEnabled = true;
        jumpStabEnabled = true;
    }

    public void Execute()
    {
        // Nothing runs once the target is dead.
        if (enemyBase.TargetController.isDead) return;

        // Move choice comes before the health check, so HandleRemainingHealth can reset a trigger
        // set earlier in the same frame.
        HandleBossMainLogic();
        HandleRemainingHealth();

        // Cooldowns advance only while the boss is free, never during an attack or a flinch.
        if (!enemyBase.Attack && !enemyBase.Flinch)
            Timers();

        // Timers that still run even if AI is attacking
        UnrestrictedTimers();
    }

    private void AttackEntered()
    {

    }

    private void AttackEnded()
    {
        if (isPoweringUp)
            isPoweringUp = false;

        // When the Back Flip's attack ends, hasBackflip is still set, so no rest starts and the
        // stab branch, which needs !attackRest, fires on the next free frame. Trace: the flip ends
        // with no rest; the stab starts and clears hasBackflip; the stab ends, rest starts and the
        // stab flags below are cleared.
        if (!hasBackflip)
        {
            attackRestTimer = attackRestCooldown;
            attackRest = true;
            enemyBase.MyAnim.SetBool("IsJumpAttack", false);
            isJumpAttack = false;
        }

        if (hasAchillesStab)
        {
            if (isJumpAttack)
                enemyBase.MyAnim.SetBool("IsJumpAttack", false);

            hasAchillesStab = false;
            enemyBase.MyAnim.SetBool("IsAchillesStab", false);
        }
    }

    public void Exit()
    {
        enemyBase.EvCustomEvents[0] -= OnGoldify;
        enemyBase.EvCustomEvents[1] -= PowerUp;
        enemyBase.EvCustomEvents[2] -= ThrowTrident;
        enemyBase.EvCustomEvents[3] -= TridentRain;
    }

    public void OnTriggerEnter(Collider2D other)
    {

    }

    private void HandleBossMainLogic()
    {
        // One branch runs per frame. Once canBackFlip is set, its branch takes every frame not
        // held by a power-up, so lower moves wait until the flip is triggered. For example, with
        // canBackFlip and canAttack both set at distance 7 and the boss free, it runs in rather
        // than thrusting.
        float distance = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        if (canPowerUp && powerUpEnabled && !enemyBase.Attack && !attackRest && !isPoweredUp)
        {
            canPowerUp = false;
            enemyBase.MyAnim.SetTrigger("Powering Up");
            isPoweringUp = true;
        }

        // Jump Backwards to flip and stab
        else if (canBackFlip && !isPoweringUp && backflipEnabled)
        {
            // The else branch takes any failure here, including an attack or rest in progress, not
            // only being within 5 units.
            if (distance > 5 && !enemyBase.Attack && !attackRest && !isPoweringUp)
            {
                MoveTowards();
            }
            else
            {
                canBackFlip = false;
                enemyBase.MyAnim.SetBool("IsJumpAttack", true);
                enemyBase.MyAnim.SetTrigger("Back Flip");
                hasBackflip = true;
            }
        }
        // Another stab after jumping back
        else if (hasBackflip && !enemyBase.Attack && !attackRest && !isPoweringUp && backflipEnabled)
        {
            // Waits until the flip's attack is over. Clearing hasBackflip lets the stab's own end
            // start the rest period.
            hasBackflip = false;
            enemyBase.MyAnim.SetTrigger("Achilles Stab");
            enemyBase.MyAnim.SetBool("IsAchillesStab", true);
            hasAchillesStab = true;
        }
        // Series of consecutive attacks
        else if (canTridentFury && !enemyBase.Attack && !attackRest && !canBackFlip && !hasBackflip && !hasAchillesStab && !isPoweringUp && tridentFuryEnabled)
        {
            // Fury also needs !canBackFlip and !hasBackflip, so it never overlaps a flip chain,
            // and it closes to 5 units first.
            if (distance > 5)
            {
                MoveTowards();
            }
            else
            {
                canTridentFury = false;
                enemyBase.MyAnim.SetTrigger("Trident Fury");
            }
        }

        // Jump Back
        else if (canJumpBack && distance <= 5 && !enemyBase.Attack && !hasBackflip && !hasAchillesStab && !isPoweringUp)
        {
            // There is no attackRest check, so the jump back can fire during rest whenever the
            // target is within 5 units.
            canJumpBack = false;
            isJumpAttack = true;
            enemyBase.MyAnim.SetBool("IsJumpAttack", true);
            enemyBase.MyAnim.SetTrigger("Jump Back");
        }
        // Jump and attack
        else if (canJumpStab && distance <= 13 && distance >= 12 && !enemyBase.Attack && !hasBackflip && !hasAchillesStab && !isPoweringUp && jumpStabEnabled)
        {
            // Reachable because Enter sets jumpStabEnabled, and it fires only between 12 and 13
            // units from the target.
            canJumpStab = false;
            enemyBase.MyAnim.SetBool("IsJumpAttack", true);
            enemyBase.MyAnim.SetTrigger("Jump Stab");
        }
        // Trident Rain
        else if (canTridentRain && !enemyBase.Attack && !attackRest && !isPoweringUp)
        {
            canTridentRain = false;
            enemyBase.MyAnim.SetTrigger("Coin Rain Gesture");
        }
        // Distant attack
        else if (canRangedAttack && !enemyBase.Attack && !attackRest && !isPoweringUp)
        {
            // There is no range limit, so a ready throw outranks the thrust at any distance.
            canRangedAttack = false;
            enemyBase.MyAnim.SetTrigger("Trident Throw");
        }
        // Basic attack
        else if (canAttack && !enemyBase.Attack && !attackRest && distance <= 8 && !isPoweringUp)
        {
            // The thrust fires only within 8 units.
            canAttack = false;
            enemyBase.MyAnim.SetTrigger("Trident Thrust");
        }
        // Move back after attack
        else if (attackRest && !enemyBase.Attack)
        {
            // During rest, the boss backs off within 8 units and stands still beyond that.
            if (distance <= 8)
            {
                enemyBase.MyAnim.SetBool("IsWalkingBack", true);
                enemyBase.MyAnim.SetBool("IsRunning", false);
                enemyBase.AvoidTarget();
            }
            else
            {
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                enemyBase.MyAnim.SetBool("IsRunning", false);
            }
        }
        // Move Towards Player
        else if (distance > 8 && !enemyBase.Attack)
        {
            // Closes the distance when beyond 8 units and nothing earlier applies.
            MoveTowards();
        }
        // Reset animations to Idle
        else
        {
            // Idle fallback, which also covers frames spent mid-attack.
            enemyBase.MyAnim.SetBool("IsWalkingBack", false);
            enemyBase.MyAnim.SetBool("IsRunning", false);
        }
    }

    private void HandleRemainingHealth()
    {
        if (enemyBase.isDamaged)
        {
            float remainingHealth = 0;
            float currentHealth = enemyBase.currentHealth;
            float maxHealth = enemyBase.maxHealth;
            // Only the sign is tested; for example, 0 of 170 gives 0 and ends the phase.
            remainingHealth = (currentHealth / maxHealth) * 100;

            // Unlike GoblinPattern1, this close also resets the flip, stab, fury and jump stab
            // triggers. It keeps the vertical velocity, stops particle system 1, moves the music
            // to phase 2 and disables attack collider 1.
            if (remainingHealth <= 0)
            {
                enemyBase.MyAnim.SetBool("IsRunning", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                enemyBase.MyAnim.ResetTrigger("Trident Thrust");
                enemyBase.MyAnim.ResetTrigger("Trident Throw");
                enemyBase.MyAnim.ResetTrigger("Jump Back");
                enemyBase.MyAnim.SetBool("IsJumpAttack", false);
                enemyBase.MyAnim.ResetTrigger("Back Flip");
                enemyBase.MyAnim.ResetTrigger("Achilles Stab");
                enemyBase.MyAnim.ResetTrigger("Trident Fury");
                enemyBase.MyAnim.ResetTrigger("Jump Stab");
                enemyBase.MyAnim.SetTrigger("Flinch");
                enemyBase.MyRigidbody2D.velocity = new Vector2(0, enemyBase.MyRigidbody2D.velocity.y);
                enemyBase.otherParticleSystems[1].Stop();
                enemyBase.PlayRoundRobinAudio(18);
                enemyBase.battleMusicManager.ChangePhase(2);
                enemyBase.attackColliders[1].SetActive(false);
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    private void Timers()
    {
        // Rest ends on the first frame its timer is no longer positive, also clearing
        // enemyData.attackRest.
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

        // While resting, every cooldown below holds its value.
        if (attackRest)
            return;

        // Each count-up cooldown grants its flag one frame after reaching the limit, then restarts
        // from 0. For example, the Nightmare attackCooldown of 0.5 s takes about 25 frames at 50
        // fps.
        if (!canAttack)
        {
            if (attackTimer < attackCooldown)
            {
                attackTimer += Time.deltaTime;
            }
            else
            {
                attackTimer = 0;
                canAttack = true;
            }
        }

        if (!canJumpBack)
        {
            if (jumpBackTimer < jumpBackCooldown)
            {
                jumpBackTimer += Time.deltaTime;
            }
            else
            {
                jumpBackTimer = 0;
                canJumpBack = true;
            }
        }

        // Paused from the flip until its stab starts, then held again by the stab's attack and
        // rest, so the next flip is timed from after the chain.
        if (!canBackFlip && !hasBackflip)
        {
            if (backflipTimer < backflipCooldown)
            {
                backflipTimer += Time.deltaTime;
            }
            else
            {
                backflipTimer = 0;
                canBackFlip = true;
            }
        }

        if (!canRangedAttack)
        {
            if (rangedAttackTimer < rangedAttackCooldown)
            {
                rangedAttackTimer += Time.deltaTime;
            }
            else
            {
                rangedAttackTimer = 0;
                canRangedAttack = true;
            }
        }

        if (!canTridentFury)
        {
            if (tridentFuryTimer < tridentFuryCooldown)
            {
                tridentFuryTimer += Time.deltaTime;
            }
            else
            {
                tridentFuryTimer = 0;
                canTridentFury = true;
            }
        }

        if (!canJumpStab)
        {
            if (jumpStabTimer < jumpStabCooldown)
            {
                jumpStabTimer += Time.deltaTime;
            }
            else
            {
                jumpStabTimer = 0;
                canJumpStab = true;
            }
        }

        // Runs only while power-up is enabled and the boss is not powered up.
        if (!canPowerUp && powerUpEnabled && !isPoweredUp)
        {
            if (powerUpTimer < powerUpCooldown)
            {
                powerUpTimer += Time.deltaTime;
            }
            else
            {
                powerUpTimer = 0;
                canPowerUp = true;
            }
        }

        if (!canTridentRain && tridentRainEnabled)
        {
            if (tridentRainTimer < tridentRainCooldown)
            {
                tridentRainTimer += Time.deltaTime;
            }
            else
            {
                tridentRainTimer = 0;
                canTridentRain = true;
            }
        }
    }

    // these will run constantly
    private void UnrestrictedTimers()
    {

    }

    /// <summary>
    /// Used by the flip, fury and far-distance branches to close in with the run animation.
    /// </summary>
    private void MoveTowards()
    {
        enemyBase.MoveHorizontal();
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        enemyBase.MyAnim.SetBool("IsRunning", true);
    }

    /// <summary>
    /// Enabling shows particle system 0, and disabling leaves that to OnGoldify. Every attack
    /// collider receives the same goldify setting.
    /// </summary>
    void ToggleGoldificationOnAttack(bool value)
    {
        if (value)
            enemyBase.otherParticleSystems[0].gameObject.SetActive(true);

        foreach (GameObject trigger in enemyBase.attackColliders)
        {
            EnemyAttackCollider attacker = trigger.GetComponent<EnemyAttackCollider>();
            attacker.goldifyEnabled = value;
        }
    }

    /// <summary>
    /// Slot 0 clears the power-up, which lets the power-up cooldown run again.
    /// </summary>
    void OnGoldify()
    {
        enemyBase.otherParticleSystems[0].gameObject.SetActive(false);
        ToggleGoldificationOnAttack(false);
        isPoweredUp = false;
    }

    /// <summary>
    /// Slot 1 turns the power-up on and gold-enables the melee colliders.
    /// </summary>
    void PowerUp()
    {
        isPoweredUp = true;
        ToggleGoldificationOnAttack(true);
    }

    void ThrowTrident()
    {
        // Slot 2. The pooled trident's goldify state and effects are rewritten on each throw, so a
        // reused object never keeps the previous setting.
        GameObject trident = enemyBase.objectPooler.GetObject("Trident Projectile");
        EnemyProjectile tridentProj = trident.GetComponent<EnemyProjectile>();

        if (isPoweredUp)
        {
            tridentProj.goldifyEnabled = true;
            tridentProj.goldEffects.SetActive(true);
        }
        else
        {
            tridentProj.goldifyEnabled = false;
            tridentProj.goldEffects.SetActive(false);
        }

        // Moved to the first projectile point before SetActive, so it appears there.
        trident.transform.position = enemyBase.projectilePositions[0].position;
        trident.SetActive(true);
    }

    void TridentRain()
    {
        // Slot 3 matches the spawner's goldify setting to the current power-up, then spawns the
        // rain with enemyData's delay, amount and horizontal flag.
        if (isPoweredUp)
        {
            enemyBase.enemyData.makeRainSpawner.SetGoldifyEffect(true);
        }
        else
        {
            enemyBase.enemyData.makeRainSpawner.SetGoldifyEffect(false);
        }

        enemyBase.enemyData.makeRainSpawner.SpawnProjectilesUsingPlayerPosition(enemyBase.enemyData.makeRainDelay, enemyBase.enemyData.makeRainSpawnAmount, enemyBase.enemyData.isHorizontalMakeRain);
    }
}
