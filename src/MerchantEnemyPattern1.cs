/*
 * Drives a boss fight as a per-frame state. Enter scales stats by difficulty and subscribes
 * handlers on the EnemyBase. Each Execute then picks at most one action from a priority chain of
 * grounded attacks, movement or rest. Attacks become ready through cooldowns that Timers advances
 * only while the boss is not attacking, flinching, charging or bounce-stabbing, and choosing an
 * attack clears its ready flag. Events feed back in: attack end starts a rest, custom event 0
 * starts the charge run, and the grounded-after-jump event advances the bouncing stab. Falling
 * health raises each music phase change once.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;

public class MerchantEnemyPattern1 : IEnemyState
{
    private EnemyBase enemyBase;

    /// <summary>
    /// Length of the rest started by Rest after each attack or landing; Enter shortens it to 0.75
    /// or 0.55 seconds on the harder difficulties.
    /// </summary>
    private float attackRestCooldown = 1.2f;
    private bool attackRest = false;
    private float attackRestTimer = 0;

    /// <summary>
    /// Each attack below pairs a cooldown in seconds, a ready flag and a timer that Timers counts
    /// up toward the cooldown; the flag is cleared when the attack is chosen, which restarts the
    /// count.
    /// </summary>
    private float stabCooldown = 1.2f;
    private bool canStab = false;
    private float stabTimer = 0;

    private float slamCooldown = 1.5f;
    private bool canSlam = false;
    private float slamtimer = 0;

    private float tripleSlamCooldown = 1.8f;
    private bool canTripleSlam = false;
    private float tripleSlamTimer = 0;

    private float stompCooldown = 1f;
    private bool canStomp = false;
    private float stompTimer = 0;

    /// <summary>
    /// Charge state: chargeCounter counts passes near the target, up to 3, and isCharging is set by
    /// the OnStartCharge event rather than when the attack is chosen.
    /// </summary>
    private bool canChargeAttack = false;
    private float chargeAttackCooldown = 4f;
    private float chargeAttackTimer = 0;
    private int chargeCounter = 0;
    private bool isCharging = false;
    /// <summary>
    /// chargingDelayTimer delays the turnaround after a pass; doOnceChargeDelay marks a pass that
    /// must be counted and flipped once that delay ends.
    /// </summary>
    private float chargingDelayTimer = 0;
    private bool doOnceChargeDelay = false;
    /// <summary>
    /// doChargeEndOnce stops the ChargingEnd trigger from firing every frame after the third pass;
    /// isEndCharge tells AttackEnded to undo the charge speed and animation flag.
    /// </summary>
    private bool doChargeEndOnce = false;
    private bool isEndCharge = false;


    /// <summary>
    /// Bouncing stab state: isBouncingStab spans from the jump until the final landing, and
    /// doBounceAttackOnce is set at the jump apex and stays set through the bounces.
    /// </summary>
    private bool canBouncingStab = false;
    private float bouncingStabCooldown = 4.5f;
    private float bouncingStabTimer = 0;
    private int bounceCounter = 0;
    private bool isBouncingStab = false;
    private bool doBounceAttackOnce = false;
    /// <summary>
    /// bounceJumpActiveOnce and bounceDelayTimer let UnrestrictedTimers set hasJump again 0.15
    /// seconds after each bounce impulse; OnGrounded ignores landings during that delay.
    /// </summary>
    private bool bounceJumpActiveOnce = false;
    private float bounceDelayTimer = 0;

    private float waitingTimer = 0;
    /// <summary>
    /// Distance to the target, refreshed at the start of each HandleBossMainLogic and used for
    /// attack ranges and retreat.
    /// </summary>
    private float distInBetween = 0;
    /// <summary>
    /// Short pause set by StopWalking before the boss may walk again.
    /// </summary>
    private float waitBeforeAvoidTimer = 0;
    /// <summary>
    /// Move speed saved before a charge raises it to 9, restored in AttackEnded.
    /// </summary>
    private float tempMoveSpeedHolder = 0;
    /// <summary>
    /// Each flag limits its music phase change to one call.
    /// </summary>
    private bool doOnceChangeMusic1 = false;
    private bool doOnceChangeMusic2 = false;
    /// <summary>
    /// Must run before Execute. It stores the EnemyBase, subscribes the handlers, and replaces
    /// EvCustomEvents with a two-slot array: slot 0 starts the charge and slot 1 pushes toward the
    /// player.
    /// </summary>
    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;

        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;
        enemyBase.EvOnGroundedAfterJump += OnGrounded;
        enemyBase.EvCustomEvents = new System.Action[2];
        enemyBase.EvCustomEvents[0] += OnStartCharge;
        enemyBase.EvCustomEvents[1] += PushTowardsPlayerInitial;

        float healthMultiplier = 0;
        float attackMultiplier = 0;   

        // Heroic and Nightmare scale current health, max health to match, every phase threshold
        // and the damage range; for example 1000 health on Nightmare becomes 1700, with thresholds
        // scaled alike so they keep their relative place. Other difficulties keep base stats.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            healthMultiplier = 1.4f;
            attackMultiplier = 1.2f;
            attackRestCooldown = 0.75f;
            enemyBase.currentHealth *= healthMultiplier;
            enemyBase.maxHealth = enemyBase.currentHealth;
            for(int index = 0; index < enemyBase.phaseHPs.Length; index++)
            {
                enemyBase.phaseHPs[index] *= healthMultiplier;
            }
            enemyBase.minDamage *= attackMultiplier;
            enemyBase.maxDamage *= attackMultiplier;
            enemyBase.moveSpeed = 6;
            enemyBase.MyAnim.speed = 1.2f;
        }
        else if(GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            healthMultiplier = 1.7f;
            attackMultiplier = 1.3f;
            attackRestCooldown = 0.55f;
            enemyBase.currentHealth *= healthMultiplier;
            enemyBase.maxHealth = enemyBase.currentHealth;
            for (int index = 0; index < enemyBase.phaseHPs.Length; index++)
            {
                enemyBase.phaseHPs[index] *= healthMultiplier;
            }
            enemyBase.minDamage *= attackMultiplier;
            enemyBase.maxDamage *= attackMultiplier;
            enemyBase.moveSpeed = 6.2f;
            enemyBase.MyAnim.speed = 1.25f;
        }

        // Runs after the scaling so it sees the adjusted values.
        enemyBase.AdjustEnemyStats();
    }

  

    private void AttackEntered()
    {

    }

    /// <summary>
    /// Every attack end starts a rest period. Once the charge has ended after its third pass, the
    /// same event also clears the charge state, drops the IsCharging animation flag and restores
    /// the saved move speed.
    /// </summary>
    private void AttackEnded()
    {
        Rest();
        if(isEndCharge)
        {
            isEndCharge = false;
            isCharging = false;
            enemyBase.MyAnim.SetBool("IsCharging", false);
            enemyBase.moveSpeed = tempMoveSpeedHolder;
        }
    }

    /// <summary>
    /// Removes the same handlers Enter added, so the next state does not receive them.
    /// </summary>
    public void Exit()
    {
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;
        enemyBase.EvOnGroundedAfterJump -= OnGrounded;
        enemyBase.EvCustomEvents[0] -= OnStartCharge;
        enemyBase.EvCustomEvents[1] -= PushTowardsPlayerInitial;
    }

    public void OnTriggerEnter(Collider2D other)
    {
       
    }

    /// <summary>
    /// Main logic runs every frame. Cooldown timers advance only while no attack, flinch, charge or
    /// bounce stab is under way, while the bounce delay timer runs regardless.
    /// </summary>
    public void Execute()
    {
        if(enemyBase.TargetController.isDead)
        {
            return;
        }

        HandleBossMainLogic();
        HandleRemainingHealth();

        if (!enemyBase.Attack && !enemyBase.Flinch && !isCharging && !isBouncingStab)
        {
            Timers();
        }
        
        UnrestrictedTimers();
    }

    /// <summary>
    /// Picks one behaviour per frame in fixed priority: an ongoing bounce stab, then an ongoing
    /// charge, then ready attacks (bouncing stab, charge, stomp, triple slam, slam, stab), then
    /// retreat while resting, approach, or idle. Only the grounded branch decides; in the air it
    /// only watches for the bounce-stab apex.
    /// </summary>
    private void HandleBossMainLogic()
    {
        distInBetween = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);
        if (waitingTimer > 0)
        {
            waitingTimer -= Time.deltaTime;
        }
        else if (enemyBase.grounded)
        {
            //Do Nothing Bounce Attack is still in progress
            if(isBouncingStab)
            {
                //Waiting for OnGround event to trigger
            }
            else if (isCharging)
            {
                // During the charge run the boss keeps walking forward at charge speed. Coming
                // within 6 units of the target starts a 1-second delay, after which the pass is
                // counted and the boss turns around.
                if (chargeCounter < 3)
                {
                    if (chargingDelayTimer > 0)
                    {
                        chargingDelayTimer -= Time.deltaTime;
                    }
                    else
                    {
                        if (doOnceChargeDelay)
                        {
                            doOnceChargeDelay = false;
                            chargeCounter++;
                            enemyBase.DoFlip();
                        }

                        // Past x ±15.5 the boss turns back, with a 0.3-second delay so it can move
                        // inside again before the edge check repeats.
                        if (enemyBase.transform.position.x > 15.5f || enemyBase.transform.position.x < -15.5f)
                        {
                            enemyBase.DoFlip();
                            chargingDelayTimer = 0.3f;
                        }

                        // If the boss is still within 6 units right after a counted pass, another
                        // pass is set up at once, so one close approach can count more than once.
                        if (distInBetween < 6)
                        {
                            chargingDelayTimer = 1;
                            doOnceChargeDelay = true;
                        }
                    }

                    // Movement continues through the delays, so the boss runs past the target
                    // before turning.
                    enemyBase.MoveHorizontal(true);
                    enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                    enemyBase.MyAnim.SetBool("IsWalking", true);
                }
                else
                {
                    //Calls once to for ending charge attack
                    if (!doChargeEndOnce)
                    {
                        doChargeEndOnce = true;
                        enemyBase.MyAnim.SetTrigger("ChargingEnd");
                        isEndCharge = true;
                        enemyBase.loopingSources[0].Stop();
                    }
                }
            }
            else if (canBouncingStab && HasFinishedAttacking())
            {
                canBouncingStab = false;
                isBouncingStab = true;
                doBounceAttackOnce = false;
                bounceCounter = 0;

                enemyBase.MyAnim.SetTrigger("Jump");
                enemyBase.MyAnim.SetBool("Stabbing", true);
            }
            else if(canChargeAttack && HasFinishedAttacking())
            {
                canChargeAttack = false;
                chargeCounter = 0;
                doChargeEndOnce = false;
                chargingDelayTimer = 0;
                doOnceChargeDelay = false;
                enemyBase.MyAnim.SetBool("IsCharging", true);
                enemyBase.MyAnim.SetTrigger("ChargeAttack");
                tempMoveSpeedHolder = enemyBase.moveSpeed;
                enemyBase.moveSpeed = 9;
            }
            else if (canStomp && HasFinishedAttacking())
            {
                canStomp = false;
                enemyBase.MyAnim.SetTrigger("Stomp");
            }
            else if (canTripleSlam && HasFinishedAttacking() && distInBetween <= 6)
            {
                canTripleSlam = false;
                enemyBase.MyAnim.SetTrigger("TripleSlam");
            }
            else if (canSlam && HasFinishedAttacking() && distInBetween <= 8)
            {
                canSlam = false;
                enemyBase.MyAnim.SetTrigger("Slam");
            }
            else if (canStab && HasFinishedAttacking() && distInBetween <= 6)
            {
                canStab = false;
                enemyBase.MyAnim.SetTrigger("Stab");
            }
            else if (attackRest)
            {
                if(waitBeforeAvoidTimer > 0)
                {
                    waitBeforeAvoidTimer -= Time.deltaTime;
                }
                else if (enemyBase.transform.position.x > 15 || enemyBase.transform.position.x < -15 || distInBetween >= 8)
                {
                    StopWalking();
                }
                else
                {
                    WalkBack();
                }
            }
            else if (!enemyBase.Attack && distInBetween > 5)
            {
                if (waitBeforeAvoidTimer > 0)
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
                StopWalking();
            }
        }
        else if(isBouncingStab && doBounceAttackOnce == false)
        {
            if (enemyBase.transform.localPosition.y >= 9)
            {
                doBounceAttackOnce = true;
                enemyBase.ZeroVelocity();
                enemyBase.SetGravity(0);
                enemyBase.MyAnim.SetTrigger("StartStabbing");
                enemyBase.hasJump = true;
            }
        }
    }

    /// <summary>
    /// The percentage is current over max times 100. For example, 325 of 1000 gives 32.5, which
    /// passes both the 65 and 35 checks in one frame, changing the music to phase 1 and then 2.
    /// These changes are skipped while the boss is a player ally.
    /// </summary>
    private void HandleRemainingHealth()
    {
        if(enemyBase.isDamaged)
        {
            float remainingHealthPercentage = 0;
            float curHealth = enemyBase.currentHealth;
            float maxHealth = enemyBase.maxHealth;
            remainingHealthPercentage = curHealth / maxHealth * 100;

            if (remainingHealthPercentage <= 65 && enemyBase.playerAlly == false && doOnceChangeMusic1 == false)
            {
                doOnceChangeMusic1 = true;
                enemyBase.battleMusicManager.ChangePhase(1);
            }

            if (remainingHealthPercentage <= 35 && enemyBase.playerAlly == false && doOnceChangeMusic2 == false)
            {
                doOnceChangeMusic2 = true;
                enemyBase.battleMusicManager.ChangePhase(2);
            }

            if (remainingHealthPercentage <= 0)
            {
                enemyBase.loopingSources[0].Stop();
            }
        }
    }

    /// <summary>
    /// Ends the rest when its timer runs out and clears the matching flag in enemyData.
    /// </summary>
    private void Timers()
    {
        if(attackRest)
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

        // While resting, no cooldown advances.
        if(attackRest && waitingTimer <=0)
        {
            return;
        }

        // Each block counts up only while its attack is not ready; on reaching the cooldown it
        // resets to 0 and marks the attack ready. For example, stab is ready again after 1.2
        // seconds of counted time.
        if (!canStab)
        {
            if (stabTimer < stabCooldown)
            {
                stabTimer += Time.deltaTime;
            }
            else
            {
                stabTimer = 0;
                canStab = true;
            }
        }

        if (!canSlam)
        {
            if (slamtimer < slamCooldown)
            {
                slamtimer += Time.deltaTime;
            }
            else
            {
                slamtimer = 0;
                canSlam = true;
            }
        }

        if (!canTripleSlam)
        {
            if (tripleSlamTimer < tripleSlamCooldown)
            {
                tripleSlamTimer += Time.deltaTime;
            }
            else
            {
                tripleSlamTimer = 0;
                canTripleSlam = true;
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

        if (!canStomp)
        {
            if (stompTimer < stompCooldown)
            {
                stompTimer += Time.deltaTime;
            }
            else
            {
                stompTimer = 0;
                canStomp = true;
            }
        }

        if (!canBouncingStab)
        {
            if (bouncingStabTimer < bouncingStabCooldown)
            {
                bouncingStabTimer += Time.deltaTime;
            }
            else
            {
                bouncingStabTimer = 0;
                canBouncingStab = true;
            }
        }
    }

    /// <summary>
    /// Runs every frame, even during a bounce stab, so hasJump is set again 0.15 seconds after each
    /// bounce impulse.
    /// </summary>
    private void UnrestrictedTimers()
    {
        if (bounceDelayTimer > 0)
        {
            bounceDelayTimer -= Time.deltaTime;
        }
        else
        {
            if (bounceJumpActiveOnce)
            {
                bounceJumpActiveOnce = false;
                enemyBase.hasJump = true;
            }
        }
    }
    #region Events/Actions
    /// <summary>
    /// Raised through custom event slot 0. It marks the charge as running, which pauses the
    /// cooldown timers and lets the charge branch take over, and starts the looping source.
    /// </summary>
    private void OnStartCharge()
    {
        isCharging = true;
        enemyBase.loopingSources[0].Play();
    }

    #endregion



    /// <summary>
    /// Requires no playing attack and no active rest; every attack choice checks this.
    /// </summary>
    private bool HasFinishedAttacking()
    {
        if(!enemyBase.Attack && !attackRest)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Outside a bounce stab, a landing starts rest and disables attack colliders. During one, each
    /// landing after the apex launches another hop toward the target until four hops are made, and
    /// the fifth landing ends the attack.
    /// </summary>
    private void OnGrounded()
    {
        if(!isBouncingStab)
        {
            Rest();
            enemyBase.DisableAttackColliders();
        }
        else
        {
            if (doBounceAttackOnce)
            {
                if (bounceDelayTimer > 0)
                {
                    return;
                }
                
                if (bounceCounter < 4)
                {
                    int side = 1;
                    if (enemyBase.transform.position.x > enemyBase.Target.position.x)
                    {
                        side = -1;
                    }
                    else
                    {
                        side = 1;
                    }

                    // The second hop, at counter 1, skips the ground effect and shake.
                    if (bounceCounter != 1)
                    {
                        enemyBase.SpawnDecalAtPosition("GroundFallFX", enemyBase.transform.position);
                        enemyBase.WeakShake();
                    }

                    enemyBase.SetGravity(5);
                    // Applies an impulse of 100 sideways toward the target and 1000 upward, with
                    // gravity restored to 5 after the apex set it to 0.
                    enemyBase.MyRigidbody2D.AddForce(new Vector2(side * 100, 1000), ForceMode2D.Impulse);
                    bounceJumpActiveOnce = true;
                    bounceDelayTimer = 0.15f;
                    bounceCounter++;
                    enemyBase.PlayRoundRobinAudio(0);
                    enemyBase.PlayRoundRobinVoiceRNG(13);
                    enemyBase.SpawnDecalAtPosition("Merchant Impact FX", new Vector3(enemyBase.transform.position.x, enemyBase.transform.position.y, 0));
                }
                else
                {
                    // Final landing: clearing isBouncingStab lets the timers and the priority
                    // chain resume.
                    enemyBase.SpawnDecalAtPosition("Merchant Impact FX", new Vector3(enemyBase.transform.position.x, enemyBase.transform.position.y, 0));
                    enemyBase.SpawnDecalAtPosition("GroundFallFX", enemyBase.transform.position);
                    enemyBase.WeakShake();
                    enemyBase.ZeroVelocity();
                    enemyBase.MyAnim.SetBool("Stabbing", false);
                    isBouncingStab = false;
                }
            }
        }
    }

    #region Methods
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
        waitBeforeAvoidTimer = 0.2f;
        enemyBase.MyAnim.SetBool("IsWalking", false);
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
    }

    /// <summary>
    /// Starts the rest at the difficulty-adjusted length; Timers counts it down.
    /// </summary>
    private void Rest()
    {
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

    /// <summary>
    /// Raised through custom event slot 1. It clears velocity, restores gravity and applies an
    /// impulse of 100 toward the target and 200 downward.
    /// </summary>
    private void PushTowardsPlayerInitial()
    {
        int side = 1;
        if (enemyBase.transform.position.x > enemyBase.Target.position.x)
        {
            side = -1;
        }
        else
        {
            side = 1;
        }
        enemyBase.ZeroVelocity();
        enemyBase.SetGravity(5);
        enemyBase.MyRigidbody2D.AddForce(new Vector2(side * 100, -200), ForceMode2D.Impulse);
    }
    #endregion
}
