/*
 * Drives one boss phase through the IEnemyState calls. Enter scales EnemyBase health, damage and
 * speed and sets cooldowns by difficulty, then fills four EvCustomEvents slots with the gold
 * power-up and projectile handlers. Each frame Execute runs HandleBossMainLogic, which picks at
 * most one move from a fixed priority chain using distance and the can* flags, and
 * HandleRemainingHealth, which ends the phase at zero health. Timers refills the can* flags only
 * while the boss is neither attacking nor flinching. AttackEnded, hooked to EvEndAttack, starts a
 * rest period that freezes all cooldowns until it runs out.
 */
using UnityEngine;

public class GoblinPattern1 : IEnemyState
{
    private EnemyBase enemyBase;
    /// <summary>
    /// attackRest runs from the end of an attack until attackRestTimer counts down. While it is
    /// set, Timers refills no cooldowns and most attack branches are skipped.
    /// </summary>
    private bool attackRest;
    private bool canAttack;
    private bool canJumpBack;

    /// <summary>
    /// These are the Normal-difficulty cooldowns in seconds. Enter lowers several of them on Heroic
    /// and Nightmare before any of them are read.
    /// </summary>
    private float attackRestCooldown = 1.0f;
    private float attackCooldown = 0.9f;
    private float jumpBackCooldown = 1.5f;
    private float backflipCooldown = 3.0f;
    private float rangedAttackCooldown = 1.7f;
    private float tridentFuryCooldown = 3.0f;
    private float jumpStabTimer = 3.0f;
    private float powerUpCooldown = 1.0f;
    private float tridentRainCooldown = 1.0f;

    /// <summary>
    /// attackRestTimer counts down from attackRestCooldown. The other timers count up from 0 to
    /// their cooldown and go back to 0 when their flag is granted.
    /// </summary>
    private float attackRestTimer;
    private float attackTimer;
    private float jumpBackTimer;
    private float backflipTimer;
    private float rangedAttackTimer;
    private float tridentFuryTimer;

    private bool canBackFlip;
    /// <summary>
    /// hasBackflip stays true from the Back Flip trigger until the follow-up stab starts. While it
    /// is set, AttackEnded starts no rest period and the backflip cooldown does not run.
    /// </summary>
    private bool hasBackflip;
    private bool backflipEnabled;

    private bool hasAchillesStab;

    private bool canRangedAttack;
    private bool canTridentFury;
    private bool tridentFuryEnabled;
    private bool canJumpStab;
    private float jumpStabCooldown;
    private bool jumpStabEnabled;

    private bool isJumpAttack;

    private bool canPowerUp;
    private bool powerUpEnabled;
    private float powerUpTimer;
    /// <summary>
    /// isPoweredUp is set by PowerUp and cleared by OnGoldify. It decides whether thrown tridents
    /// and trident rain carry the goldify effect, and it pauses the power-up cooldown.
    /// </summary>
    private bool isPoweredUp;
    /// <summary>
    /// isPoweringUp lasts from the Powering Up trigger until the next AttackEnded. Every attack
    /// branch waits on it.
    /// </summary>
    private bool isPoweringUp;

    private bool canTridentRain;
    private float tridentRainTimer;
    private bool tridentRainEnabled;

    public void Enter(EnemyBase enemyBase)
    {
        // enemyBase is stored first because every other method reads it, so Enter must run before
        // Execute, Exit or any slot handler.
        this.enemyBase = enemyBase;

        // Both multipliers stay 0 on Normal, where health and damage are left unscaled.
        float healthMultiplier = 0, damageMultiplier = 0;
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;

        // A fresh array replaces any handlers already in EvCustomEvents. Whatever raises a slot
        // must use the index each handler is placed at.
        enemyBase.EvCustomEvents = new System.Action[4];
        enemyBase.EvCustomEvents[0] += OnGoldify;
        enemyBase.EvCustomEvents[1] += PowerUp;
        enemyBase.EvCustomEvents[2] += ThrowTrident;
        enemyBase.EvCustomEvents[3] += TridentRain;

        #region Heroic Difficulty Changes
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            healthMultiplier = 1.4f;
            damageMultiplier = 1.2f;

            attackRestCooldown = 0.75f;

            // maxHealth is reset to the scaled health so the ratio in HandleRemainingHealth is
            // measured against it. For example, 100 health becomes 140 current and max. Each
            // phaseHPs entry gets the same factor, so its ratio to health is unchanged.
            enemyBase.currentHealth *= healthMultiplier;
            enemyBase.maxHealth = enemyBase.currentHealth;
            for (int ctr = 0; ctr < enemyBase.phaseHPs.Length; ctr++)
            {
                enemyBase.phaseHPs[ctr] *= healthMultiplier;
            }

            // Scales the damage range; for example, Heroic turns 10–20 into 12–24.
            enemyBase.minDamage *= damageMultiplier;
            enemyBase.maxDamage *= damageMultiplier;

            // An animator speed of 1.3 plays every clip 30% faster.
            enemyBase.MyAnim.speed = 1.3f;
            enemyBase.moveSpeed = 6.5f;

            // adjust attacks
            attackCooldown = 0.75f;
            jumpBackCooldown = 1.25f;
            rangedAttackCooldown = 1.5f;
        }
        #endregion
        #region Nightmare Difficulty Changes
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            // Nightmare repeats the Heroic steps with larger factors: 100 health becomes 170, and
            // a damage minimum of 10 becomes 13.
            healthMultiplier = 1.7f;
            damageMultiplier = 1.3f;

            attackRestCooldown = 0.4f;

            enemyBase.currentHealth *= healthMultiplier;
            enemyBase.maxHealth = enemyBase.currentHealth;
            for (int ctr = 0; ctr < enemyBase.phaseHPs.Length; ctr++)
            {
                enemyBase.phaseHPs[ctr] *= healthMultiplier;
            }

            enemyBase.minDamage *= damageMultiplier;
            enemyBase.maxDamage *= damageMultiplier;

            enemyBase.MyAnim.speed = 1.4f;
            enemyBase.moveSpeed = 7.0f;

            // adjust attacks
            attackCooldown = 0.5f;
            jumpBackCooldown = 0.9f;
            rangedAttackCooldown = 1.0f;
        }
        #endregion
        #region Normal Difficulty Changes
        else
        {
            // Normal keeps the default stats and cooldowns and only raises the animator speed to
            // 1.2.
            enemyBase.MyAnim.speed = 1.2f;
        }
        #endregion
        // Called after all scaling, on every difficulty.
        enemyBase.AdjustEnemyStats();
    }

    public void Execute()
    {
        // Once the target is dead, the boss stops choosing moves, checking health and counting
        // cooldowns.
        if (enemyBase.TargetController.isDead) return;

        // Move choice runs before the health check. A move may be triggered in the frame health
        // reaches zero, and HandleRemainingHealth then resets several of those triggers.
        HandleBossMainLogic();
        HandleRemainingHealth();

        // Cooldowns advance only outside attacks and flinches, so each one measures free time
        // rather than time since its move began.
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

        // The Achilles stab follows the backflip directly, so no rest starts while hasBackflip is
        // still set. A rest here would hold back the stab branch, which needs !attackRest.
        if (!hasBackflip)
        {
            attackRestTimer = attackRestCooldown;
            attackRest = true;
            enemyBase.MyAnim.SetBool("IsJumpAttack", false);
            isJumpAttack = false;
        }

        // Ending the stab that follows a backflip clears its animator flag so the next attack
        // starts without it.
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

    /// <summary>
    /// Only the first matching branch runs each frame, so branch order is the priority. The
    /// distance bands are: within 5 for flip, fury and jump back; within 8 for thrust and retreat;
    /// 12 to 13 for the jump stab. For example, at distance 6 with canRangedAttack and canAttack
    /// both set, the throw wins because it is checked first, and canAttack waits for a later frame.
    /// </summary>
    private void HandleBossMainLogic()
    {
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
            // The else branch takes every case where this test fails: within 5 units, or while an
            // attack or rest is in progress.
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
            // Runs once the flip's attack has ended. Clearing hasBackflip here lets AttackEnded
            // start the usual rest after the stab.
            hasBackflip = false;
            enemyBase.MyAnim.SetTrigger("Achilles Stab");
            enemyBase.MyAnim.SetBool("IsAchillesStab", true);
            hasAchillesStab = true;
        }
        // Series of consecutive attacks
        else if (canTridentFury && !enemyBase.Attack && !attackRest && !canBackFlip && !hasBackflip && !hasAchillesStab && !isPoweringUp && tridentFuryEnabled)
        {
            // Fury waits while a flip is pending or underway, and beyond 5 units the boss closes
            // in first.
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
            // Unlike the branches around it, jump back does not check attackRest, so it can fire
            // during the rest period. isJumpAttack records it for AttackEnded.
            canJumpBack = false;
            isJumpAttack = true;
            enemyBase.MyAnim.SetBool("IsJumpAttack", true);
            enemyBase.MyAnim.SetTrigger("Jump Back");
        }
        // Jump and attack
        else if (canJumpStab && distance <= 13 && distance >= 12 && !enemyBase.Attack && !hasBackflip && !hasAchillesStab && !isPoweringUp && jumpStabEnabled)
        {
            // Fires only in the 12 to 13 unit band; for example, 12.5 qualifies, but 11.9 and 13.1
            // do not.
            canJumpStab = false;
            enemyBase.MyAnim.SetBool("IsJumpAttack", true);
            enemyBase.MyAnim.SetTrigger("Jump Stab");
        }
        // Trident Rain
        else if (canTridentRain && !enemyBase.Attack && !attackRest && !isPoweringUp)
        {
            // No projectiles are spawned here; TridentRain in slot 3 spawns them.
            canTridentRain = false;
            enemyBase.MyAnim.SetTrigger("Coin Rain Gesture");
        }
        // Distant attack
        else if (canRangedAttack && !enemyBase.Attack && !attackRest && !isPoweringUp)
        {
            // There is no distance test, so the throw fires at any range once its cooldown is
            // ready.
            canRangedAttack = false;
            enemyBase.MyAnim.SetTrigger("Trident Throw");
        }
        // Basic attack
        else if (canAttack && !enemyBase.Attack && !attackRest && distance <= 8 && !isPoweringUp)
        {
            // The thrust fires only within 8 units; farther out, the move-towards branch below
            // closes the gap.
            canAttack = false;
            enemyBase.MyAnim.SetTrigger("Trident Thrust");
        }
        // Move back after attack
        else if (attackRest && !enemyBase.Attack)
        {
            // During rest, the boss backs away while within 8 units and stands still beyond that.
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
            // Reached only beyond 8 units when nothing earlier applies.
            MoveTowards();
        }
        // Reset animations to Idle
        else
        {
            // Idle fallback, for example within 8 units with no attack ready, or during an attack.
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
            // This is the percentage of max health left, and only its sign matters below. For
            // example, 0 of 140 gives 0 and runs the block; -7 of 140 gives -5.
            remainingHealth = (currentHealth / maxHealth) * 100;

            // At zero health, pending move triggers are cleared, the boss flinches and stops, and
            // the music and battle UI move to the next phase.
            if (remainingHealth <= 0)
            {
                enemyBase.MyAnim.SetBool("IsRunning", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                enemyBase.MyAnim.ResetTrigger("Trident Thrust");
                enemyBase.MyAnim.ResetTrigger("Trident Throw");
                enemyBase.MyAnim.ResetTrigger("Jump Back");
                enemyBase.MyAnim.SetBool("IsJumpAttack", false);
                enemyBase.MyAnim.SetTrigger("Flinch");
                enemyBase.ZeroVelocity();
                enemyBase.PlayRoundRobinAudio(18);
                enemyBase.battleMusicManager.ChangePhase(1);
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    private void Timers()
    {
        // Rest ends on the first frame the countdown is no longer above 0, clearing both the local
        // flag and enemyData's.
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
        
        // Returning here freezes every cooldown below, so a 0.9 s attackCooldown resumes where it
        // stopped once rest ends.
        if (attackRest)
            return;

        // Every cooldown below follows one pattern. It adds Time.deltaTime until it reaches the
        // cooldown, then resets to 0 and grants the flag, which stays set until a branch spends
        // it. At 60 fps, a 0.9 s cooldown takes about 54 frames to reach 0.9 and one more frame to
        // grant.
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

        // Paused while a flip is still waiting for its stab.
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

        // The power-up cooldown runs only while power-up is enabled and the boss is not already
        // powered up.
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
    /// Shared by the flip, fury and far-distance branches to close in while showing the run
    /// animation.
    /// </summary>
    private void MoveTowards()
    {
        enemyBase.MoveHorizontal();
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        enemyBase.MyAnim.SetBool("IsRunning", true);
    }

    /// <summary>
    /// This only switches the particle object on; OnGoldify switches it off. Each attack collider
    /// object must carry an EnemyAttackCollider, because the GetComponent result is used directly.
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

    void OnGoldify()
    {
        // Slot 0 ends the power-up, which lets the power-up cooldown in Timers start again.
        enemyBase.otherParticleSystems[0].gameObject.SetActive(false);
        ToggleGoldificationOnAttack(false);
        isPoweredUp = false;
    }

    void PowerUp()
    {
        // Slot 1 sets the flag read by ThrowTrident and TridentRain and gold-enables every melee
        // collider.
        isPoweredUp = true;
        ToggleGoldificationOnAttack(true);
    }

    void ThrowTrident()
    {
        // Slot 2. The pooled object is reused, so its goldify state is written both ways on every
        // throw instead of being left from an earlier one.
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

        // The trident is placed at the first projectile point before activation, so it appears
        // there rather than where it was last left.
        trident.transform.position = enemyBase.projectilePositions[0].position;
        trident.SetActive(true);
    }

    void TridentRain()
    {
        // Slot 3 sets the spawner's goldify setting to the current power-up state on every call,
        // before spawning.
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
