/*
 * Runs a goblin boss fight phase that picks one move per Execute call from a priority chain, using
 * cooldown flags, the distance to the target, and whether an attack, rest or power-up is under
 * way. Enter hooks the attack-end event and four custom event slots, which toggle goldification,
 * throw a pooled trident and start a projectile rain. Timers refills the can-flags only while no
 * attack or flinch is playing and the post-attack rest is over. HandleBossMainLogic uses up those
 * flags by firing animator triggers. While powered up, attack colliders, thrown tridents and rain
 * all apply goldify until the goldify event clears it.
 */
using UnityEngine;
using DG.Tweening;

public class GoblinPattern3 : IEnemyState
{
    EnemyBase enemyBase;

    /// <summary>
    /// Rest after an attack: attackRestTimer counts down from attackRestCooldown to zero, while
    /// every other timer below counts up.
    /// </summary>
    float attackRestCooldown = 1.0f;
    bool attackRest;
    float attackRestTimer;

    /// <summary>
    /// Each move follows the same cycle: while its can-flag is false, Timers adds deltaTime until
    /// the timer reaches the cooldown, then resets the timer and sets the flag; HandleBossMainLogic
    /// clears the flag when it fires the move. With 0.9 s at 60 fps that is about 54 unpaused
    /// frames.
    /// </summary>
    float attackCooldown = 0.9f;
    bool canAttack = false;
    float attackTimer;

    float jumpBackCooldown = 1.5f;
    bool canJumpBack = false;
    float jumpBackTimer;

    float backflipCooldown = 3.0f;
    bool canBackFlip = false;
    float backflipTimer;
    /// <summary>
    /// Set once the Back Flip fires and cleared when the Achilles Stab fires; while set, it pauses
    /// the backflip timer and keeps AttackEnded from starting a rest.
    /// </summary>
    bool hasBackflip = false;
    bool backflipEnabled;

    bool hasAchillesStab;

    float rangedAttackCooldown = 1.75f;
    bool canRangedAttack = false;
    float rangedAttackTimer;

    float tridentFuryCooldown = 2.5f;
    bool canTridentFury = false;
    float tridentFuryTimer;
    bool tridentFuryEnabled;

    float jumpStabCooldown = 2.75f;
    bool canJumpStab = false;
    float jumpStabTimer;
    bool jumpStabEnabled;
    /// <summary>
    /// Only Jump Back sets this.
    /// </summary>
    bool isJumpAttack;

    float powerUpCooldown = 1.0f;
    bool canPowerUp;
    bool powerUpEnabled;
    float powerUpTimer;
    /// <summary>
    /// True from the PowerUp event until the OnGoldify event; while true, no new power-up starts
    /// and its cooldown does not run.
    /// </summary>
    bool isPoweredUp = false;
    bool isPoweringUp;

    float tridentRainCooldown = 2.0f;
    bool canTridentRain;
    float tridentRainTimer;
    bool tridentRainEnabled;

    public GoblinPattern3()
    {

    }

    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;

        // A new four-slot array replaces any existing one, so earlier handlers in these slots are
        // dropped. Slot 0 is goldify, 1 is power-up, 2 is trident throw and 3 is rain.
        enemyBase.EvCustomEvents = new System.Action[4];
        enemyBase.EvCustomEvents[0] += OnGoldify;
        enemyBase.EvCustomEvents[1] += PowerUp;
        enemyBase.EvCustomEvents[2] += ThrowTrident;
        enemyBase.EvCustomEvents[3] += TridentRain;

        // Only Heroic and Nightmare shorten the cooldowns; other difficulties keep the field
        // initializers. The Heroic power-up and rain values match those defaults.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            attackRestCooldown = 0.75f;
            attackCooldown = 0.75f;
            jumpBackCooldown = 1.25f;
            rangedAttackCooldown = 1.5f;
            backflipCooldown = 2f;
            jumpStabCooldown = 1.75f;
            tridentFuryCooldown = 1.5f;
            powerUpCooldown = 1.0f;
            tridentRainCooldown = 2.0f;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            attackRestCooldown = 0.4f;
            attackCooldown = 0.5f;
            jumpBackCooldown = 0.9f;
            rangedAttackCooldown = 1.0f;
            backflipCooldown = 1.5f;
            jumpStabCooldown = 1.3f;
            tridentFuryCooldown = 1.0f;
            powerUpCooldown = 0.6f;
            tridentRainCooldown = 2.0f;
        }

        backflipEnabled = true;
        tridentFuryEnabled = true;
        jumpStabEnabled = true;
        powerUpEnabled = true;
        // Every other can-flag starts false, so the first free frame always begins with a
        // power-up.
        canPowerUp = true;
        tridentRainEnabled = true;
    }

    public void Execute()
    {
        // Once the target is dead nothing runs, not even the cooldowns.
        if (enemyBase.TargetController.isDead)
            return;
        HandleBossMainLogic();
        HandleRemainingHealth();
        // Cooldowns stop during attack animations and flinches.
        if (!enemyBase.Attack && !enemyBase.Flinch)
            Timers();
        UnrestrictedTimers();
    }

    void AttackEntered()
    {

    }
    
    /// <summary>
    /// The rest starts only when no flip is pending. This lets a Back Flip lead straight into the
    /// Achilles Stab; when the stab ends, hasBackflip is already false, so the rest begins then.
    /// </summary>
    void AttackEnded()
    {
        if(isPoweringUp)
            isPoweringUp = false;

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
            enemyBase.MyAnim.SetBool("IsAchillesStab",false);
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
    /// The first branch whose condition holds is the only one that acts. For example, at distance
    /// 12.5 with canJumpStab set, no attack playing and no earlier branch matching, the boss does a
    /// Jump Stab, since Jump Back needs 5 or less.
    /// </summary>
    void HandleBossMainLogic()
    {
        float distance = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        if (canPowerUp && powerUpEnabled && !enemyBase.Attack && !attackRest && !isPoweredUp)
        {
            canPowerUp = false;
            enemyBase.MyAnim.SetTrigger("Powering Up");
            isPoweringUp = true;
        }
        else if (canBackFlip && !isPoweringUp && backflipEnabled)
        {
            // If the target is farther than 5 and the boss is free, it approaches first. Otherwise
            // the flip fires at once, and that includes a target farther than 5 while an attack or
            // rest is under way.
            if (distance > 5 && !enemyBase.Attack && !attackRest && !isPoweringUp)
                MoveTowards();
            else
            {
                canBackFlip = false;
                enemyBase.MyAnim.SetBool("IsJumpAttack", true);
                enemyBase.MyAnim.SetTrigger("Back Flip");
                hasBackflip = true;
            }
        }
        else if (hasBackflip && !enemyBase.Attack && !attackRest && !isPoweringUp && backflipEnabled)
        {
            hasBackflip = false;
            enemyBase.MyAnim.SetTrigger("Achilles Stab");
            enemyBase.MyAnim.SetBool("IsAchillesStab", true);
            hasAchillesStab = true;
        }
        else if (canTridentFury && !enemyBase.Attack && !attackRest && !canBackFlip && !hasBackflip && !hasAchillesStab && !isPoweringUp && tridentFuryEnabled)
        {
            if (distance > 5)
                MoveTowards();
            else
            {
                canTridentFury = false;
                enemyBase.MyAnim.SetTrigger("Trident Fury");
            }
        }
        else if (canJumpBack && distance <= 5 && !enemyBase.Attack && !hasBackflip && !hasAchillesStab && !isPoweringUp)
        {
            canJumpBack = false;
            isJumpAttack = true;
            enemyBase.MyAnim.SetBool("IsJumpAttack", true);
            enemyBase.MyAnim.SetTrigger("Jump Back");
        }
        else if (canJumpStab && distance <= 13 && distance >= 12 && !enemyBase.Attack && !hasBackflip && !hasAchillesStab && !isPoweringUp && jumpStabEnabled)
        {
            canJumpStab = false;
            enemyBase.MyAnim.SetBool("IsJumpAttack", true);
            enemyBase.MyAnim.SetTrigger("Jump Stab");
        }
        else if (canTridentRain && !enemyBase.Attack && !attackRest && !isPoweringUp)
        {
            canTridentRain = false;
            enemyBase.MyAnim.SetTrigger("Coin Rain Gesture");
        }
        else if (canRangedAttack && !enemyBase.Attack && !attackRest && !isPoweringUp)
        {
            canRangedAttack = false;
            enemyBase.MyAnim.SetTrigger("Trident Throw");
        }
        else if (canAttack && !enemyBase.Attack && !attackRest && distance <= 8 && !isPoweringUp)
        {
            canAttack = false;
            enemyBase.MyAnim.SetTrigger("Trident Thrust");
        }
        else if (attackRest && !enemyBase.Attack)
        {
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
        else if (distance > 8 && !enemyBase.Attack)
        {
            MoveTowards();
        }
        else
        {
            enemyBase.MyAnim.SetBool("IsWalkingBack", false);
            enemyBase.MyAnim.SetBool("IsRunning", false);
        }
    }
    /// <summary>
    /// This only works when isDamaged is set. At zero health or below (for example 0 of 500 gives
    /// 0%), it clears the movement bools and every pending move trigger so no queued move plays,
    /// advances the UI phase, stops particle system 1 and disables attack collider 1.
    /// </summary>
    void HandleRemainingHealth()
    {
        if (enemyBase.isDamaged)
        {
            float percentageRemaining = 0;

            float target = enemyBase.currentHealth;
            float max = enemyBase.maxHealth;

            percentageRemaining = target / max * 100;

            if (percentageRemaining <= 0)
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
                enemyBase.MyAnim.ResetTrigger("Powering Up");
                enemyBase.MyAnim.ResetTrigger("Coin Rain Gesture");
                enemyBase.TargetController.battleUIHandler.NextPhase();
                enemyBase.otherParticleSystems[1].Stop();
                enemyBase.attackColliders[1].SetActive(false);
            }
        }
    }
    /// <summary>
    /// Both the rest countdown and all move cooldowns advance here.
    /// </summary>
    void Timers()
    {
        if (attackRest)
        {
            if (attackRestTimer > 0)
                attackRestTimer -= Time.deltaTime;
            else
            {
                attackRest = false;
                enemyBase.enemyData.attackRest = false;
            }
                
        }
            
        // While resting, no move cooldown advances.
        if (attackRest)
            return;

        if (!canAttack)
        {
            if (attackTimer < attackCooldown)
                attackTimer += Time.deltaTime;
            else
            {
                attackTimer = 0;
                canAttack = true;
            }
        }

        if (!canJumpBack)
        {
            if (jumpBackTimer < jumpBackCooldown)
                jumpBackTimer += Time.deltaTime;
            else
            {
                jumpBackTimer = 0;
                canJumpBack = true;
            }
        }

        // The backflip cooldown also waits while a flip's stab is still pending.
        if (!canBackFlip && !hasBackflip)
        {
            if (backflipTimer < backflipCooldown)
                backflipTimer += Time.deltaTime;
            else
            {
                backflipTimer = 0;
                canBackFlip = true;
            }
        }

        if (!canRangedAttack)
        {
            if (rangedAttackTimer < rangedAttackCooldown)
                rangedAttackTimer += Time.deltaTime;
            else
            {
                rangedAttackTimer = 0;
                canRangedAttack = true;
            }
        }

        if (!canTridentFury)
        {
            if (tridentFuryTimer < tridentFuryCooldown)
                tridentFuryTimer += Time.deltaTime;
            else
            {
                tridentFuryTimer = 0;
                canTridentFury = true;
            }
        }

        if (!canJumpStab)
        {
            if (jumpStabTimer < jumpStabCooldown)
                jumpStabTimer += Time.deltaTime;
            else
            {
                jumpStabTimer = 0;
                canJumpStab = true;
            }
        }

        // This cooldown only restarts after OnGoldify clears isPoweredUp.
        if (!canPowerUp && powerUpEnabled && !isPoweredUp)
        {
            if (powerUpTimer < powerUpCooldown)
                powerUpTimer += Time.deltaTime;
            else
            {
                powerUpTimer = 0;
                canPowerUp = true;
            }
        }

        if (!canTridentRain && tridentRainEnabled)
        {
            if (tridentRainTimer < tridentRainCooldown)
                tridentRainTimer += Time.deltaTime;
            else
            {
                tridentRainTimer = 0;
                canTridentRain = true;
            }
        }
    }

    void UnrestrictedTimers()
    {
        
    }

    void MoveTowards()
    {
        enemyBase.MoveHorizontal();
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        enemyBase.MyAnim.SetBool("IsRunning", true);
    }
    
    /// <summary>
    /// Turning goldify on shows particle system 0, but turning it off here leaves that effect
    /// visible; OnGoldify hides it separately. Each attack collider object needs an
    /// EnemyAttackCollider component.
    /// </summary>
    void ToggleGoldificationOnAttack(bool value)
    {
        if(value)
        {
            enemyBase.otherParticleSystems[0].gameObject.SetActive(true);
        }
        foreach (GameObject go in enemyBase.attackColliders)
        {
            EnemyAttackCollider eac = go.GetComponent<EnemyAttackCollider>();
            eac.goldifyEnabled = value;
        }
    }

    /// <summary>
    /// Ends the power-up: it hides the effect, removes goldify from the colliders, stops looping
    /// audio 0 and lets the power-up cooldown run again.
    /// </summary>
    void OnGoldify()
    {
        enemyBase.otherParticleSystems[0].gameObject.SetActive(false);
        ToggleGoldificationOnAttack(false);
        isPoweredUp = false;
        enemyBase.loopingSources[0].Stop();
    }

    void PowerUp()
    {
        enemyBase.loopingSources[0].Play();
        isPoweredUp = true;
        ToggleGoldificationOnAttack(true);
    }

    /// <summary>
    /// Takes a trident from the pool, sets its goldify state to match the power-up, places it at
    /// projectile position 0 and only then activates it.
    /// </summary>
    void ThrowTrident()
    {
        GameObject go = enemyBase.objectPooler.GetObject("Trident Projectile");
        EnemyProjectile p = go.GetComponent<EnemyProjectile>();
        if (isPoweredUp)
        {
            p.goldifyEnabled = true;
            p.goldEffects.SetActive(true);
        }
        else
        {
            p.goldifyEnabled = false;
            p.goldEffects.SetActive(false);
        }
        go.transform.position = enemyBase.projectilePositions[0].position;
        go.SetActive(true);
    }

    /// <summary>
    /// Sets the spawner's goldify state first, so projectiles spawned by this call match the
    /// power-up state.
    /// </summary>
    void TridentRain()
    {
        if (isPoweredUp)
            enemyBase.enemyData.makeRainSpawner.SetGoldifyEffect(true);
        else
            enemyBase.enemyData.makeRainSpawner.SetGoldifyEffect(false);

        enemyBase.enemyData.makeRainSpawner.SpawnProjectilesUsingPlayerPosition(enemyBase.enemyData.makeRainDelay, enemyBase.enemyData.makeRainSpawnAmount, enemyBase.enemyData.isHorizontalMakeRain);
    }
}
