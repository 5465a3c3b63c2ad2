/*
 * Boss behaviour state for an EnemyBase. Enter hooks the base's events and sets arena bounds and
 * difficulty cooldowns. Execute then picks one action per frame through a priority chain and
 * advances the cooldowns. Attacks start through animator triggers, and EvEndAttack either begins a
 * rest or, after the pre-charge howl, launches a fast charge that turns at the arena edges and
 * ends near the centre. Frost breath uses two custom events: one plays the directional particles
 * and one toggles the backing-away phase.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WolfPattern2 : IEnemyState
{
    private EnemyBase enemyBase;
    private bool attackRest;
    private float attackRestCooldown = 1f;
    private float attackRestTimer;
    private bool canAttack;
    private float attackCooldown = 1f;
    private float attackTimer;
    private float attackCancelTimer;
    private float attackCancelLimit = 3f;
    private bool canChargeAttack;
    private float chargeAttackCooldown = 4.2f;
    private float chargeAttackTimer;
    private bool hasChargeAttacked;
    private bool isCharingAttack;
    private int chargingAttackCounter;
    private bool canFrostBreath;
    private float frostBreathCooldown = 2f;
    private float frostBreathTimer;
    private bool isFrostBreathing;
    private float waitingTimer;
    private float waitingDuration = 2f;
    private float waitBeforeAvoidTimer;

    private List<Vector3> frontSpearPositions = new List<Vector3>();

    private bool isHubBattle;

    /// <summary>
    /// zeroLevel is the arena centre x. minXLevel and maxXLevel, 24 units either side, are where
    /// the charge turns around.
    /// </summary>
    private float zeroLevel;
    private float minXLevel;
    private float maxXLevel;
    private float tempMoveSpeedHolder;

    private Animator levelPlatformAnimator;

    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;
        enemyBase.EvOnPlayerDeath += this.OnPlayerDeath;
        enemyBase.EvEndAttack += this.AttackEnded;
        enemyBase.EvEnterAttack += this.AttackEntered;
        // EvCustomEvents must have at least two slots; slot 0 starts the breath particles and slot
        // 1 toggles the breathing phase.
        enemyBase.EvCustomEvents[0] += this.EnableFrostBreath;
        enemyBase.EvCustomEvents[1] += this.ToggleFrostBreathing;

        // With no levelManager, zeroLevel, minXLevel and maxXLevel all stay 0, so the charge turns
        // at x 0.
        if (enemyBase.levelManager != null)
        {
            if (enemyBase.levelManager.isHub)
            {
                zeroLevel = -26;
                // In the hub the centre is -26, so the normal clamp becomes -42 to -10.
                enemyBase.enemyData.clampMinPosition = new Vector2(zeroLevel - 16, enemyBase.enemyData.clampMinPosition.y);
                enemyBase.enemyData.clampMaxPosition = new Vector2(zeroLevel + 16, enemyBase.enemyData.clampMaxPosition.y);
            }
            else
            {
                zeroLevel = 0;
            }

            minXLevel = zeroLevel - 24;
            maxXLevel = zeroLevel + 24;
        }

        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            attackRestCooldown = 0.65f;
            attackCooldown = 0.75f;
            chargeAttackCooldown = 3.5f;
            // Starting frostBreathTimer above zero shortens the first breath wait: on Heroic only
            // 2 - 1.4 = 0.6 s must pass.
            frostBreathTimer = 1.4f;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            attackRestCooldown = 0.4f;
            chargeAttackCooldown = 2.8f;
            attackCooldown = 0.65f;
            frostBreathTimer = 1.3f;
        }

        // The charge is ready at once, so it is the first special move once the wolf is free to
        // act.
        canChargeAttack = true;
    }

    public void Execute()
    {
        // Execute needs Target and TargetController set; while the player is dead, all logic and
        // timers stop.
        if (enemyBase.TargetController.isDead)
        {
            return;
        }

        HandleBossMainLogic();
        HandleRemainingHealth();

        // Cooldowns pause during an attack or flinch; UnrestrictedTimers runs regardless.
        if (!enemyBase.Attack && !enemyBase.Flinch)
        {
            Timers();
        }

        UnrestrictedTimers();
    }

    private void AttackEntered()
    {
    }

    private void AttackEnded()
    {
        // A normal attack's end starts a rest. The pre-charge howl sets hasChargeAttacked, so its
        // end starts the charge instead.
        if (!hasChargeAttacked)
        {
            Rest();
        }

        if (hasChargeAttacked)
        {
            hasChargeAttacked = false;

            if (enemyBase.isDead)
            {
                return;
            }

            isCharingAttack = true;
            // Attack stays true for the whole charge, which keeps Timers paused and
            // HasFinishedAttacking false.
            enemyBase.Attack = true;


            enemyBase.MyAnim.SetTrigger("StartRun");
            enemyBase.MyAnim.SetBool("IsCharging", true);
            // attackColliders[1] and loopingSources[0] stay on for the charge and are switched off
            // when it ends.
            enemyBase.attackColliders[1].SetActive(true);

            enemyBase.loopingSources[0].volume = AudioManager.instance.voiceVolume;
            enemyBase.loopingSources[0].Play();

            enemyBase.otherParticleSystems[0].Stop();
            enemyBase.otherParticleSystems[1].Stop();
            enemyBase.otherParticleSystems[2].Stop();
        }
    }

    public void Exit()
    {
        enemyBase.EvEndAttack -= this.AttackEnded;
        enemyBase.EvEnterAttack -= this.AttackEntered;
        enemyBase.EvCustomEvents[0] -= this.EnableFrostBreath;
        enemyBase.EvCustomEvents[1] -= this.ToggleFrostBreathing;
    }

    public void OnTriggerEnter(Collider2D other)
    {
    }

    private void HandleBossMainLogic()
    {
        var distance = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        // The branches are checked in order, and the first match is the frame's only action, so
        // breathing and charging override all attack choices.
        if (waitingTimer > 0f)
        {
            waitingTimer -= Time.deltaTime;
        }
        else if (isFrostBreathing)
        {
            enemyBase.AvoidTargetHorizontaly();
        }
        else if (isCharingAttack)
        {
            enemyBase.MoveHorizontal(true);

            // The first two edge crossings only flip and count. From the third leg on, the charge
            // ends once the wolf moves outward more than 3 units past the centre; with zeroLevel
            // 0, heading left at x -3.5 ends it.
            if(chargingAttackCounter < 2)
            {
                //workaround to break out of limit
                if(((enemyBase.GetDirection().x > 0f && enemyBase.transform.position.x > maxXLevel) || (enemyBase.GetDirection().x < 0f && enemyBase.transform.position.x < minXLevel)))
                {
                    enemyBase.DoFlip();
                    chargingAttackCounter++;
                }
            }
            else
            {
                if (((enemyBase.GetDirection().x > 0f && enemyBase.transform.position.x > maxXLevel) || (enemyBase.GetDirection().x < 0f && enemyBase.transform.position.x < minXLevel)))
                {
                    enemyBase.DoFlip();
                }

                if (((enemyBase.transform.position.x < zeroLevel - 3f && enemyBase.GetDirection().x < 0f) || (enemyBase.transform.position.x > zeroLevel + 3f && enemyBase.GetDirection().x > 0f)))
                {
                    // Ending the charge restores the ±16 clamp, flipping and the saved speed, and
                    // stops the charge hitbox and loop.
                    isCharingAttack = false;
                    enemyBase.MyAnim.SetTrigger("Howl");
                    enemyBase.MyAnim.SetBool("IsCharging", false);
                    enemyBase.flipDisabled = false;

                    enemyBase.enemyData.clampMinPosition = new Vector2(zeroLevel - 16, enemyBase.enemyData.clampMinPosition.y);
                    enemyBase.enemyData.clampMaxPosition = new Vector2(zeroLevel + 16, enemyBase.enemyData.clampMaxPosition.y);

                    enemyBase.moveSpeed = tempMoveSpeedHolder;
                    enemyBase.attackColliders[1].SetActive(false);
                    enemyBase.loopingSources[0].Stop();
                }
            }
        }
        else if (canChargeAttack && HasFinishedAttacking())
        {
            canChargeAttack = false;
            // Starting the howl sets hasChargeAttacked; the charge itself begins in AttackEnded.
            hasChargeAttacked = true;

            //Stop particles

            enemyBase.otherParticleSystems[1].Stop();
            enemyBase.otherParticleSystems[2].Stop();

            enemyBase.MyAnim.ResetTrigger("Breath");
            enemyBase.MyAnim.ResetTrigger("StartRun");
            enemyBase.MyAnim.ResetTrigger("Howl");
            enemyBase.MyAnim.SetTrigger("Howl");
            chargingAttackCounter = 0;

            enemyBase.flipDisabled = true;

            // The clamp widens 4 units past the turnaround points so the wolf can reach them: with
            // zeroLevel 0, x may range from -28 to 28.
            enemyBase.enemyData.clampMinPosition = new Vector2(minXLevel - 4, enemyBase.enemyData.clampMinPosition.y);
            enemyBase.enemyData.clampMaxPosition = new Vector2(maxXLevel + 4, enemyBase.enemyData.clampMaxPosition.y);

            tempMoveSpeedHolder = enemyBase.moveSpeed;
            // The speed is saved before being multiplied by 4, so the charge end can restore it
            // exactly.
            enemyBase.moveSpeed *= 4;
        }
        else if (canFrostBreath && HasFinishedAttacking() && distance <= 8f)
        {
            // Breath needs the target within 8 units; otherwise this branch falls through to the
            // attack checks.
            canFrostBreath = false;
            enemyBase.MyAnim.SetTrigger("Breath");
        }
        else if (canAttack && HasFinishedAttacking())
        {
            // Beyond 8 units the wolf closes in; within range it pounces and resets the expiry
            // timer.
            if (distance > 8f)
            {
                MoveTowards();
            }
            else
            {
                canAttack = false;
                attackCancelTimer = 0;
                enemyBase.MyAnim.SetTrigger("Pounce");
            }
        }
        else if (attackRest && distance < 8f && !isCharingAttack)
        {
            // While resting with the target near, the wolf waits 0.2 s and then backs away.
            if (waitBeforeAvoidTimer > 0f)
            {
                waitBeforeAvoidTimer -= Time.deltaTime;
            }
            else
            {
                enemyBase.AvoidTargetHorizontaly();
                enemyBase.MyAnim.SetBool("IsWalkingBack", true);
                enemyBase.MyAnim.SetBool("IsWalking", false);
            }
        }
        else if (distance > 6f && !enemyBase.Attack && !isCharingAttack)
        {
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
            enemyBase.MyAnim.SetBool("IsWalkingBack", false);
            enemyBase.MyAnim.SetBool("IsWalking", false);
            // Idle frames re-arm the 0.2 s delay, so each approach or retreat starts after a short
            // pause.
            waitBeforeAvoidTimer = 0.2f;
        }
    }

    private void HandleRemainingHealth()
    {
        if (enemyBase.isDamaged)
        {
            float healthPercentage = 0;
            float currentHealth = enemyBase.currentHealth;
            float maxHealth = enemyBase.maxHealth;

            // Current health is taken as a percentage of maximum, so only zero or negative health
            // reaches the stop-everything branch below.
            healthPercentage = (currentHealth / maxHealth) * 100f;

            if (healthPercentage <= 0)
            {
                //One last animation before dying

                enemyBase.otherParticleSystems[0].Stop();
                enemyBase.otherParticleSystems[1].Stop();
                enemyBase.otherParticleSystems[2].Stop();
                enemyBase.loopingSources[0].Stop();
                enemyBase.MyAnim.SetTrigger("Idle");
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                enemyBase.MyAnim.SetBool("IsWalking", false);
            }
        }
    }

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
                // The rest flag is mirrored into enemyData, so clearing it must also clear the
                // copy.
                enemyBase.enemyData.attackRest = false;
            }
        }

        // While resting or charging, no cooldown advances.
        if (attackRest && waitingTimer <= 0f)
        {
            return;
        }

        if (isCharingAttack)
        {
            return;
        }

        if (!canAttack)
        {
            // Each cooldown counts up to its limit, then resets to 0 and raises its ready flag.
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

        if (!canChargeAttack)
        {
            if (chargeAttackTimer < chargeAttackCooldown)
            {
                chargeAttackTimer += Time.deltaTime;
            }
            else
            {
                chargeAttackTimer = 0;
                canChargeAttack = true;
            }
        }

        if (!canFrostBreath)
        {
            if (frostBreathTimer < frostBreathCooldown)
            {
                frostBreathTimer += Time.deltaTime;
            }
            else
            {
                frostBreathTimer = 0;
                canFrostBreath = true;
            }
        }
    }

    private void UnrestrictedTimers()
    {
        if (canAttack)
        {
            // An unused attack chance expires after 3 s: if the target stays beyond 8 units that
            // long, canAttack drops and attackCooldown starts over.
            if (attackCancelTimer < attackCancelLimit)
            {
                attackCancelTimer += Time.deltaTime;
            }
            else
            {
                attackCancelTimer = 0;
                canAttack = false;
            }
        }
    }

    private bool HasFinishedAttacking()
    {
        if (!enemyBase.Attack && !attackRest)
        {
            return true;
        }

        return false;
    }

    private void MoveTowards()
    {
        enemyBase.MoveHorizontal();       
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        enemyBase.MyAnim.SetBool("IsWalking", true);
    }

    private void Rest()
    {
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

    private void EnableFrostBreath()
    {
        // The particle system matches facing: index 2 for right, index 1 for left.
        if(enemyBase.GetDirection().x > 0f)
        {
            enemyBase.otherParticleSystems[2].Play();
        }
        else
        {
            enemyBase.otherParticleSystems[1].Play();
        }
    }

    private void ToggleFrostBreathing()
    {
        // The flag flips on each call, so the event must fire in pairs to start and stop backing
        // away.
        isFrostBreathing = !isFrostBreathing;
    }

    private void OnPlayerDeath()
    {
        enemyBase.MyAnim.SetTrigger("Howl");
    }
}
