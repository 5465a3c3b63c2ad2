/*
 * Runs one boss behaviour state for an angel enemy. Enter subscribes to the EnemyBase attack and
 * custom animation events and scales stats for Heroic or Nightmare difficulty. After that, each
 * Execute call runs a priority chain that starts at most one action per frame: a charge attack, a
 * melee slash, a reposition teleport, diagonal spear rain, spear rain patterns, a spear spread,
 * front spears, or backing away. Cooldowns in Timers advance only while the boss is neither
 * attacking nor flinching, and each one raises a can flag that the chain consumes and clears.
 * Spear attacks begin as animator triggers, and the animation then raises custom event slots 0 to
 * 2, which call the summon methods that pull objects from the object pooler. Teleports happen in
 * two steps: TeleportToCenter hides the boss, and about 0.3 seconds later UnrestrictedTimers calls
 * TeleportOut to place it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AngelPattern1 : IEnemyState
{

    /// <summary>
    /// Seconds of rest started by Rest after each non-charge attack ends. Enter lowers it to 0.75
    /// on Heroic and 0.4 on Nightmare.
    /// </summary>
    private float attackRestCooldown = 1.5f;
    /// <summary>
    /// Each cooldown below is the number of seconds Timers must accumulate before it sets the
    /// matching can flag.
    /// </summary>
    private float summonSpearCooldown = 3f;
    private float spearSpreadCooldown = 6f;
    private float spearFrontCooldown = 2f;
    private float chargeAttackCooldown = 8f;
    /// <summary>
    /// Number of horizontal passes before the downward thrust. With 2, the boss crosses from x 25
    /// to -25 and then back from -25 to 25.
    /// </summary>
    private int chargeAttacks = 2;
    /// <summary>
    /// How many spears SummonSpearsFront places per volley, each at least 2.5 units from the
    /// others.
    /// </summary>
    private int numberOfFrontSpears = 12;
    /// <summary>
    /// Seconds before canAttack becomes true. Enter sets it to 1 on Heroic and 0.75 on Nightmare.
    /// </summary>
    private float attackCooldown = 1.5f;
    /// <summary>
    /// Seconds that canAttack may stay true before UnrestrictedTimers clears it, so a chase that
    /// never closes to 5 units is dropped.
    /// </summary>
    private float attackCancelLimit = 3f;
    /// <summary>
    /// Starts true, so no TeleportOut fires until TeleportToCenter sets it false.
    /// </summary>
    private bool doTeleportOnce = true;
    /// <summary>
    /// Counted only while the boss is at or below y 7.
    /// </summary>
    private float repositionCooldown = 5f;
    private float diagonalSpearsCooldown = 6f;

    /// <summary>
    /// Pause after a teleport that is not followed by spear rain. While waitingTimer is positive,
    /// HandleBossMainLogic returns early.
    /// </summary>
    private float waitingDuration = 2f;

    private EnemyBase enemyBase;
    private bool attackRest;
    private float attackRestTimer;
    private bool canSummonSpears;
    private float summongSpearTimer;

    /// <summary>
    /// Chosen by InitializeSummonSpears and read by SummonSpears when the spear rain animation
    /// raises event slot 0.
    /// </summary>
    private int spearIndex;
    /// <summary>
    /// Tells TeleportOut to trigger Spear Rain on arrival instead of starting the waiting pause.
    /// </summary>
    private bool diagonalSpears;


    /// <summary>
    /// Gates the spear rain branch in HandleBossMainLogic. It starts false.
    /// </summary>
    private bool summonSpearsEnabled;

    private bool canSpearSpread;
    private float spearSpreadTimer;

    private bool spearSpreadEnabled;

    private bool canSpearFront;
    private float spearFrontTimer;

    private bool spearFrontEnabled;

    private bool canChargeAttack;
    private float chargeAttackTimer;

    /// <summary>
    /// While true, HandleBossMainLogic runs only the charge sequence. AttackEnded clears it after
    /// the downward thrust.
    /// </summary>
    private bool isChargingAttack;
    private int chargeAttackCount;
    private bool isRightCharge;
    /// <summary>
    /// Set once the horizontal passes are done. It guards the one-time downward setup and lets
    /// AttackEnded count thrust events.
    /// </summary>
    private bool chargingEndDoOnce;
    /// <summary>
    /// Counts attack-end events during the downward thrust: 1 clears HasFinishedDownwardThrust and
    /// 3 sets it and ends the charge.
    /// </summary>
    private int downwardChargeCounter;
    /// <summary>
    /// Makes the clamp widening run once per charge. Timers clears it each time the charge cooldown
    /// completes.
    /// </summary>
    private bool doOnceInitializeCharging;
    private bool hasBeenGrounded;

    private bool chargeAttackEnabled;

    private bool canAttack;
    private float attackTimer;

    /// <summary>
    /// Time canAttack has been true. It is reset when a slash starts or the limit expires.
    /// </summary>
    private float attackCancelTimer;

    /// <summary>
    /// While positive, the camera stays on the target set by SummonSpearsPattern1. When it runs
    /// out, changeCamFinishedOnce allows a single switch back to the player.
    /// </summary>
    private float changeCamTimer;

    private bool changeCamFinishedOnce;

    /// <summary>
    /// Countdown armed by TeleportToCenter. When it reaches zero, TeleportOut moves the boss to
    /// newTeleportPosition.
    /// </summary>
    private float teleportTimer;
    private Vector3 newTeleportPosition;
    private bool isTeleporting;

    private float repositionTimer;
    private bool canReposition;

    private float diagonalSpearsTimer;
    private bool canDiagonalSpear;

    private bool diagonalSpearsEnabled;

    private float waitingTimer;

    private Animator levelPlatformAnimator;

    /// <summary>
    /// Centres placed during the current front-spear volley, used only for the spacing check.
    /// </summary>
    private List<Vector3> frontSpearPositions = new List<Vector3>();

    public void Enter(EnemyBase enemyBase)
    {
        // Stored first because every other method reads enemyBase.
        this.enemyBase = enemyBase;

        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;

        // Assigning a new four-slot array drops any delegates the previous array held. Only slots
        // 0 to 2 receive handlers here.
        enemyBase.EvCustomEvents = new Action[4];
        enemyBase.EvCustomEvents[0] += SummonSpears;
        enemyBase.EvCustomEvents[1] += SummonSpearsSpread;
        enemyBase.EvCustomEvents[2] += SummonSpearsFront;

        float healthIncrease = 0f;
        float damageIncrease = 0f;

        // Heroic example: a currentHealth of 1000 becomes 1400 and maxHealth is set to the same
        // 1400. Each phase threshold is multiplied by 1.4 too, so the thresholds keep their share
        // of max health.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            healthIncrease = 1.4f;
            damageIncrease = 1.18f;

            attackRestCooldown = 0.75f;
            enemyBase.currentHealth *= healthIncrease;
            enemyBase.maxHealth = enemyBase.currentHealth;

            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
            {
                enemyBase.phaseHPs[i] *= healthIncrease;
            }

            enemyBase.minDamage *= damageIncrease;
            enemyBase.maxDamage *= damageIncrease;

            // Both animators play 20% faster, so attack animations and the events they raise
            // arrive sooner.
            enemyBase.otherAnimators[0].speed = 1.2f;
            enemyBase.otherAnimators[1].speed = 1.2f;
            enemyBase.moveSpeed = 4.5f;

            attackCooldown = 1f;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            healthIncrease = 1.7f;
            damageIncrease = 1.25f;

            attackRestCooldown = 0.4f;
            enemyBase.currentHealth *= healthIncrease;
            enemyBase.maxHealth = enemyBase.currentHealth;

            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
            {
                enemyBase.phaseHPs[i] *= healthIncrease;
            }

            enemyBase.minDamage *= damageIncrease;
            enemyBase.maxDamage *= damageIncrease;
            enemyBase.otherAnimators[0].speed = 1.3f;
            enemyBase.otherAnimators[1].speed = 1.3f;
            enemyBase.moveSpeed = 5.5f;
            attackCooldown = 0.75f;
        }
        // The only enabled flag set here, so the charge branch is the only gated spear or charge
        // action that can run from this state.
        chargeAttackEnabled = true;
        enemyBase.AdjustEnemyStats();
    }
    public void Execute()
    {
        // All boss logic stops once the target is dead, including timers.
        if (enemyBase.TargetController.isDead)
            return;

        HandleBossMainLogic();
        HandleRemainingHealth();

        // Cooldowns pause during attacks and flinches. UnrestrictedTimers below still runs, so
        // teleports, the camera reset and attack expiry keep progressing.
        if ((!enemyBase.Attack && !enemyBase.Flinch))
            Timers();

        if (isChargingAttack)
        {
            // Feeds the grounded state to the animator every frame of a charge so the downward
            // thrust can react to landing.
            enemyBase.otherAnimators[0].SetBool("IsGrounded", enemyBase.grounded);
        }




        UnrestrictedTimers();
    }

    private void AttackEntered()
    {
    }
    private void AttackEnded()
    {
        // Every non-charge attack end starts a rest, which keeps HasFinishedAttacking false for
        // attackRestCooldown seconds.
        if (!isChargingAttack)
        {
            Rest();
        }

        // Attack ends during the horizontal passes are ignored because chargingEndDoOnce is still
        // false. On the third end event the x clamp returns to plus or minus 16 and the max to
        // (16, 16), and normal logic resumes next frame.
        if (isChargingAttack && chargingEndDoOnce)
        {
            downwardChargeCounter++;
            if (downwardChargeCounter == 1)
            {
                enemyBase.otherAnimators[0].SetBool("HasFinishedDownwardThrust", false);
            }
            else if (downwardChargeCounter == 3)
            {
                enemyBase.otherAnimators[0].SetBool("HasFinishedDownwardThrust", true);
                enemyBase.enemyData.clampMinPosition = new Vector2(-16, enemyBase.enemyData.clampMinPosition.y);
                enemyBase.enemyData.clampMaxPosition = new Vector2(16, 16);
                isChargingAttack = false;
            }
        }
    }

    public void Exit()
    {
        // Mirrors the subscriptions in Enter so the EnemyBase events no longer call into this
        // instance.
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;
        enemyBase.EvCustomEvents[0] -= SummonSpears;
        enemyBase.EvCustomEvents[1] -= SummonSpearsSpread;
        enemyBase.EvCustomEvents[2] -= SummonSpearsFront;
    }

    public void OnTriggerEnter(Collider2D other)
    {

    }

    /// <summary>
    /// Each branch returns, so one action runs per frame. Priority order is: waiting, teleporting,
    /// charge in progress, charge start, melee, reposition, diagonal spears, spear rain, spread,
    /// front spears, then backing away.
    /// </summary>
    private void HandleBossMainLogic()
    {
        // Computed before the early returns. Only the melee and avoid branches use it.
        float distanceToPlayer = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        if(waitingTimer > 0)
        {
            waitingTimer -= Time.deltaTime;
            return;
        }

        if (isTeleporting)
            return;

        if (isChargingAttack)
        {
            // Horizontal passes: the boss moves along its facing direction at 30 units per second
            // until it crosses x 25 or -25. It then snaps to that edge at the player's height,
            // flips, and counts the pass.
            if(chargeAttackCount < chargeAttacks)
            {
                if (isRightCharge)
                {
                    if(enemyBase.transform.position.x > -25)
                    {
                        enemyBase.transform.Translate(enemyBase.GetDirection() * 30f * Time.deltaTime);
                    }
                    else
                    {
                        chargeAttackCount++;
                        isRightCharge = false;
                        enemyBase.transform.position = new Vector3(-25, enemyBase.Target.position.y, enemyBase.transform.position.z);
                        // Spawns a side marker 8 units left of the player before the return pass
                        // from the left edge.
                        enemyBase.SpawnProjectileMarkerSide(2f, enemyBase.Target.transform.position - new Vector3(8,0,0), false);
                        enemyBase.DoFlip();
                        enemyBase.PlayRoundRobinAudio(6);
                    }
                }
                else
                {
                    if (enemyBase.transform.position.x < 25)
                    {
                        enemyBase.transform.Translate(enemyBase.GetDirection() * 30f * Time.deltaTime);
                    }
                    else
                    {
                        chargeAttackCount++;
                        isRightCharge = true;
                        enemyBase.transform.position = new Vector3(25, enemyBase.Target.position.y, enemyBase.transform.position.z);
                        enemyBase.DoFlip();
                    }
                }
            }
            else
            {
                // Runs once after the last pass. It shows the main animator again, triggers
                // Downward Thrust, and drops the boss in at the player's x from height 25.
                if (!chargingEndDoOnce)
                {
                    chargingEndDoOnce = true;
                    // With chargeAttacks of 2, the second pass leaves isRightCharge true, so no
                    // flip happens here.
                    if (!isRightCharge)
                    {
                        enemyBase.DoFlip();
                    }
                    enemyBase.PlayRoundRobinAudio(13);
                    enemyBase.SpawnProjectileMarker(2, enemyBase.Target.transform.position + new Vector3(0, 6, 0), true);
                    enemyBase.otherAnimators[0].gameObject.SetActive(true);
                    enemyBase.otherAnimators[1].gameObject.SetActive(false);
                    enemyBase.otherAnimators[0].SetTrigger("Downward Thrust");
                    enemyBase.transform.position = new Vector3(enemyBase.Target.position.x, 25, enemyBase.transform.position.z);
                    // Reset so AttackEnded counts this thrust's events from zero.
                    downwardChargeCounter = 0;
                }

                if(enemyBase.grounded && !hasBeenGrounded)
                {
                    hasBeenGrounded = true;
                }


            }
            return;
        }

        // Charge start: the clamp is widened to plus or minus 30 so the boss can leave the usual
        // bounds. It rises at moveSpeed until y 25, then jumps to x 25 at the player's height and
        // begins the first pass.
        if (canChargeAttack && HasFinishedAttacking() && chargeAttackEnabled)
        {
            if(!doOnceInitializeCharging)
            {
                doOnceInitializeCharging = true;
                enemyBase.enemyData.clampMinPosition = new Vector2(-30, enemyBase.enemyData.clampMinPosition.y);
                enemyBase.enemyData.clampMaxPosition = new Vector2(30, 30);
            }

            if (enemyBase.transform.position.y < 25)
            {
                enemyBase.transform.Translate(new Vector3(0, enemyBase.moveSpeed * Time.deltaTime, 0));
            }
            else
            {
                canChargeAttack = false;
                // Marker placed 8 units right of the player, on the side the first pass comes
                // from.
                enemyBase.SpawnProjectileMarkerSide(2f, enemyBase.Target.transform.position + new Vector3(8, 0, 0), true);
                enemyBase.otherAnimators[0].gameObject.SetActive(false);
                enemyBase.otherAnimators[1].gameObject.SetActive(true);
                enemyBase.transform.position = new Vector3(25, enemyBase.Target.position.y, enemyBase.transform.position.z);
                enemyBase.otherAnimators[1].SetTrigger("Spear Thrust");
                chargeAttackCount = 0;
                chargingEndDoOnce = false;
                isRightCharge = true;
                isChargingAttack = true;
                hasBeenGrounded = false;
                enemyBase.PlayRoundRobinAudio(12);
                enemyBase.PlayRoundRobinAudio(5);
            }
            return;
        }

        // Melee: chase until within 5 units, then trigger Slash Right. Clearing canAttack restarts
        // its cooldown, and zeroing attackCancelTimer starts the next expiry window from zero.
        if (canAttack && HasFinishedAttacking())
        {
            if(distanceToPlayer > 5)
            {
                enemyBase.MoveTowardsTarget();
            }
            else
            {
                canAttack = false;
                attackCancelTimer = 0;
                enemyBase.otherAnimators[0].SetTrigger("Slash Right");
            }

            return;
        }

        if(canReposition)
        {
            canReposition = false;
            // Mirrors the boss across x 0 at height 7. For example, x 10 becomes x -10.
            TeleportToCenter(new Vector3(-enemyBase.transform.position.x, 7f, 0));
            return;
        }
        
        if(canDiagonalSpear && HasFinishedAttacking() && diagonalSpearsEnabled)
        {
            canDiagonalSpear = false;
            
            // Below y 10, the boss first teleports to (0, 10.5) and TeleportOut triggers the rain.
            // Otherwise the rain triggers now. Neither path calls InitializeSummonSpears, so
            // spearIndex keeps its last value.
            if(enemyBase.transform.position.y < 10)
            {
                diagonalSpears = true;
                TeleportToCenter(new Vector3(0, 10.5f, 0));
                
            }
            else
            {
                enemyBase.otherAnimators[0].SetTrigger("Spear Rain");
            }

            return;
        }
        
        if (canSummonSpears && HasFinishedAttacking() && summonSpearsEnabled)
        {
            canSummonSpears = false;
            InitializeSummonSpears();
            return;
        }

        if (canSpearSpread && HasFinishedAttacking() && spearSpreadEnabled)
        {
            canSpearSpread = false;
            enemyBase.otherAnimators[0].SetTrigger("Spear Spread");
            return;
        }

        if (canSpearFront && HasFinishedAttacking() && spearFrontEnabled)
        {
            canSpearFront = false;
            enemyBase.otherAnimators[0].SetTrigger("Front Spears");
            return;
        }

        // When the player is within 8 units and the boss is below y 15, the boss steps away.
        if (!enemyBase.Attack && distanceToPlayer < 8)
        {
            if(enemyBase.transform.position.y < 15)
            {
                enemyBase.AvoidTarget();
                return;
            }
            
        }
    }
    private void HandleRemainingHealth()
    {
        // Checked only on frames flagged as damaged. For example, 350 of 1400 health gives 25, and
        // only a result at or below zero acts.
        if (enemyBase.isDamaged)
        {
            float remaining = 0f;
            float currentHealth = enemyBase.currentHealth;
            float maxHealth = enemyBase.maxHealth;

            remaining = (currentHealth / maxHealth) * 100;

            if (remaining <= 0)
            {
                // Pending attack triggers are cleared so none fires after the flinch. Then the
                // music and battle UI move to the next phase.
                enemyBase.otherAnimators[0].ResetTrigger("Slash Right");
                enemyBase.otherAnimators[0].ResetTrigger("Downward Thrust");
                enemyBase.otherAnimators[1].ResetTrigger("Spear Thrust");
                enemyBase.otherAnimators[0].SetTrigger("Flinch");
                enemyBase.ZeroVelocity();
                enemyBase.PlayRoundRobinAudio(18);
                enemyBase.battleMusicManager.ChangePhase(1);
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    private void Timers()
    {
        // Counts down the rest and, when it ends, clears the copy of the flag in enemyData as
        // well.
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

        // While resting, no cooldown advances, unless a post-teleport wait is running.
        if (attackRest && waitingTimer <= 0)
        {
            return;
        }

        // Every cooldown works the same way: it counts up while its flag is false, then resets to
        // 0 and raises the flag for HandleBossMainLogic to consume. For example, the 2 second
        // front-spear cooldown raises canSpearFront after about 2 seconds of unpaused frames.
        if (!canSummonSpears)
        {
            if (summongSpearTimer < summonSpearCooldown)
                summongSpearTimer += Time.deltaTime;
            else
            {
                summongSpearTimer = 0;
                canSummonSpears = true;
            }
        }

        // Paused for the whole charge. Completing it also re-arms the one-time clamp widening.
        if(!canChargeAttack && !isChargingAttack)
        {
            if (chargeAttackTimer < chargeAttackCooldown)
                chargeAttackTimer += Time.deltaTime;
            else
            {
                chargeAttackTimer = 0;
                doOnceInitializeCharging = false;
                canChargeAttack = true;
            }
        }

        if (!canSpearSpread)
        {
            if (spearSpreadTimer < spearSpreadCooldown)
                spearSpreadTimer += Time.deltaTime;
            else
            {
                spearSpreadTimer = 0;
                canSpearSpread = true;
            }
        }

        if (!canSpearFront)
        {
            if (spearFrontTimer < spearFrontCooldown)
                spearFrontTimer += Time.deltaTime;
            else
            {
                spearFrontTimer = 0;
                canSpearFront = true;
            }
        }

        if(!canAttack)
        {
            if (attackTimer < attackCooldown)
                attackTimer += Time.deltaTime;
            else
            {
                attackTimer = 0;
                canAttack = true;
            }
        }

        if(!canReposition)
        {
            // Paused, not reset, while the boss is above y 7.
            if(enemyBase.transform.position.y <= 7)
            {
                if(repositionTimer < repositionCooldown)
                    repositionTimer += Time.deltaTime;
                else
                {
                    repositionTimer = 0;
                    canReposition = true;
                }
            }
        }

        if(!canDiagonalSpear)
        {
            if (diagonalSpearsTimer < diagonalSpearsCooldown)
                diagonalSpearsTimer += Time.deltaTime;
            else
            {
                diagonalSpearsTimer = 0;
                canDiagonalSpear = true;
            }
        }

     }

    private void UnrestrictedTimers()
    {
        // After the camera timer runs out, the camera is pointed back at the player once.
        if(changeCamTimer > 0)
        {
            changeCamTimer -= Time.deltaTime;
        }
        else if(!changeCamFinishedOnce)
        {
            changeCamFinishedOnce = true;
            enemyBase.cameraController.targetTransofrm = enemyBase.Target;
        }
        
        // About 0.3 seconds after TeleportToCenter, TeleportOut runs exactly once, because
        // doTeleportOnce is set back to true first.
        if (teleportTimer > 0)
        {
            teleportTimer -= Time.deltaTime;
        }
        else if(!doTeleportOnce)
        {
            doTeleportOnce = true;
            TeleportOut();
        }

        // Runs even during attacks, so an unused melee chance expires after attackCancelLimit
        // seconds and canAttack's cooldown restarts.
        if(canAttack)
        {
            if (attackCancelTimer < attackCancelLimit)
                attackCancelTimer += Time.deltaTime;
            else
            {
                attackCancelTimer = 0;
                canAttack = false;
            }
        }
    }

    /// <summary>
    /// True only when no attack animation is playing and no post-attack rest is active.
    /// </summary>
    private bool HasFinishedAttacking()
    {
        if (!enemyBase.Attack && !attackRest)
            return true;

        return false;
    }

    /// <summary>
    /// Walks horizontally and sets the walking animator flags for forward motion.
    /// </summary>
    void MoveTowards()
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

    private void SummonSpearsFront()
    {
        

        // Cleared so spacing is checked only against spears placed in this volley.
        frontSpearPositions.Clear();
        for (int i = 0; i < numberOfFrontSpears; i++)
        {
            // Integer Random.Range excludes its max, so x is -18 to 17 and y is 0 to 12. The z of
            // the Vector2 conversion is 0.
            Vector3 center = new Vector2(UnityEngine.Random.Range(-18, 18), UnityEngine.Random.Range(0, 13));
            bool isOverlapping = false;

            foreach (Vector3 position in frontSpearPositions)
            {
                float distance = Vector2.Distance(center, position);

                if (distance < 2.5f)
                {
                    isOverlapping = true;
                    break;
                }
            }
            // A rejected centre decrements i, so the loop keeps sampling until numberOfFrontSpears
            // centres are accepted.
            if (isOverlapping)
            {
                i--;
            }
            else
            {
                GameObject spear = enemyBase.objectPooler.GetObject("Holy Spear Front");
                EnemyAttackCollider enemyAttackCollider = spear.GetComponent<EnemyAttackCollider>();
                // Pooled spears are reused, so the owner is assigned only when it is still unset.
                if (!enemyAttackCollider.enemyBase)
                {
                    enemyAttackCollider.enemyBase = enemyBase;
                }
                spear.transform.position = center;
                spear.SetActive(true);

                frontSpearPositions.Add(center);
            }
        }
    }

    /// <summary>
    /// Called from custom event slot 0. Indices 0 to 3 map to patterns 2 to 5.
    /// </summary>
    void SummonSpears()
    {
        if (spearIndex == 0)
        {
            SummonSpearsPattern2();
        }
        else if(spearIndex == 1)
        {
            SummonSpearsPattern3();
        }
        else if(spearIndex == 2)
        {
            SummonSpearsPattern4();
        }
        else if(spearIndex == 3)
        {
            SummonSpearsPattern5();
        }
    }
    void InitializeSummonSpears()
    {
        // Random.Range(0, 7) returns 0 to 6. Values 4 to 6 fold onto 1 to 3, so index 0 has a 1 in
        // 7 chance and each of 1 to 3 has 2 in 7.
        spearIndex = UnityEngine.Random.Range(0, 7);

        if (spearIndex == 4)
        {
            spearIndex = 1;
        }
        else if (spearIndex == 5)
        {
            spearIndex = 2;
        }
        else if (spearIndex == 6)
        {
            spearIndex = 3;
        }
        else if (spearIndex == 7)
        {
            spearIndex = 4;
        }


        // The Spear Rain animation later raises event slot 0, which calls SummonSpears with this
        // index.
        enemyBase.otherAnimators[0].SetTrigger("Spear Rain");
    }

    private void SummonSpearsPattern1()
    {
        // Points the camera at otherTargets[1] for 1 second. UnrestrictedTimers then returns it to
        // the player.
        enemyBase.cameraController.targetTransofrm = enemyBase.cameraController.otherTargets[1];
        changeCamFinishedOnce = false;
        changeCamTimer = 1f;

        // Four mirrored pairs at x 6, 9, 12 and 15 with y 17, 15, 13 and 11, angled 135 and -135.
        int x = 6;
        int y = 17;
        for (int i = 0; i < 4; i++)
        {
            enemyBase.SpawnProjectileMarker(4, new Vector3(x, enemyBase.Target.position.y + 2, 0), true);
            enemyBase.SpawnProjectileMarker(4, new Vector3(-x, enemyBase.Target.position.y + 2, 0), true);
            SummonSpear(new Vector3(x, y, 0), 135);
            SummonSpear(new Vector3(-x, y, 0), -135);

            x = x + 3;
            y = y-2;
        }
    }
    private void SummonSpearsPattern2()
    {
        int x = 18;
        int y = 16;
        // Six rows at x 18, angle 90, with y 16, 13, 10, 7, 4 and 1. One of rows 0 to 1 and one of
        // rows 3 to 4 are skipped as gaps. For example, rng 1 and rng2 4 leave spears at y 16, 10,
        // 7 and 1.
        int rng = UnityEngine.Random.Range(0, 2);
        int rng2 = UnityEngine.Random.Range(3, 5);

        for (int i = 0; i < 6; i++)
        {
            if (i != rng && i != rng2)
            {
                // Markers sit 3 units right of the player at each row's height.
                enemyBase.SpawnProjectileMarkerSide(4, new Vector3(enemyBase.Target.position.x + 3, y, 0), true);
                SummonSpear(new Vector3(x, y, 0), 90);
            }

            y = y - 3;
        }
    }
    private void SummonSpearsPattern3()
    {
        // Mirror of pattern 2 from x -18 at angle 270, with rows at y 15, 12, 9, 6, 3 and 0.
        // Markers sit 3 units left of the player.
        int x = -18;
        int y = 15;
        int rng = UnityEngine.Random.Range(0, 2);
        int rng2 = UnityEngine.Random.Range(3, 5);

        for (int i = 0; i < 6; i++)
        {
            if (i != rng && i != rng2)
            {
                enemyBase.SpawnProjectileMarkerSide(4, new Vector3(enemyBase.Target.position.x - 3, y, 0), false);
                SummonSpear(new Vector3(x, y, 0), 270);
            }

            y = y - 3;
        }
    }
    private void SummonSpearsPattern4()
    {
        // Eighteen columns from x -18 in steps of 2, with spears at y 0 and angle 0 and markers at
        // y 7.
        int x = -18;

        int rng1V = UnityEngine.Random.Range(3, 8);
        int rng2V = UnityEngine.Random.Range(3, 8);
        int rng3V = UnityEngine.Random.Range(3, 8);

        int rng1H = UnityEngine.Random.Range(9, 15);
        int rng2H = UnityEngine.Random.Range(9, 15);
        int rng3H = UnityEngine.Random.Range(9, 15);




        // The rerolls make the three column indices drawn from 3 to 7 distinct, so three separate
        // columns stay empty there.
        while(rng2V == rng1V || rng2V == rng3V)
        {
            rng2V = UnityEngine.Random.Range(3, 8);
        }

        while(rng3V == rng1V || rng3V == rng2V)
        {
            rng3V = UnityEngine.Random.Range(3, 8);
        }




        while (rng1H == rng2H || rng1H == rng3H)
        {
            rng1H = UnityEngine.Random.Range(9, 15);
        }

        while(rng2H == rng1H || rng2H == rng3H)
        {
            rng2H = UnityEngine.Random.Range(9, 15);
        }

        while (rng3H == rng1H || rng2H == rng3H)
        {
            rng3H = UnityEngine.Random.Range(9, 15);
        }





        // For example, V values 3, 5 and 6 with rng1H 11 leave x -12, -8, -6 and 4 empty.
        for (int i = 0; i < 18; i++)
        {
            if (i != rng1V && i != rng2V && i != rng3V && i != rng1H)
            {
                enemyBase.SpawnProjectileMarker(4, new Vector3(x, 7, 0),false);
                SummonSpear(new Vector3(x, 0, 0), 0f);
            }

            x = x + 2;
        }
    }
    private void SummonSpearsPattern5()
    {
        // Same column layout as pattern 4, but spears start at y 20 with angle 180.
        int x = -18;

        int rng1V = UnityEngine.Random.Range(3, 8);
        int rng2V = UnityEngine.Random.Range(3, 8);
        int rng3V = UnityEngine.Random.Range(3, 8);

        int rng1H = UnityEngine.Random.Range(9, 15);
        int rng2H = UnityEngine.Random.Range(9, 15);
        int rng3H = UnityEngine.Random.Range(9, 15);




        while (rng2V == rng1V || rng2V == rng3V)
        {
            rng2V = UnityEngine.Random.Range(3, 8);
        }

        while (rng3V == rng1V || rng3V == rng2V)
        {
            rng3V = UnityEngine.Random.Range(3, 8);
        }




        while (rng1H == rng2H || rng1H == rng3H)
        {
            rng1H = UnityEngine.Random.Range(9, 15);
        }

        while (rng2H == rng1H || rng2H == rng3H)
        {
            rng2H = UnityEngine.Random.Range(9, 15);
        }

        while (rng3H == rng1H || rng2H == rng3H)
        {
            rng3H = UnityEngine.Random.Range(9, 15);
        }





        for (int i = 0; i < 18; i++)
        {
            if (i != rng1V && i != rng2V && i != rng3V && i != rng1H)
            {
                enemyBase.SpawnProjectileMarker(4, new Vector3(x, 7, 0),true);
                SummonSpear(new Vector3(x, 20, 0), 180f);
            }

            x = x + 2;
        }
    }

    private void SummonSpearsSpread()
    {
        // Needs at least twelve projectilePositions. Each spear takes a fixed angle tied to its
        // slot.
        SummonSpear(enemyBase.projectilePositions[0].position, 90);
        SummonSpear(enemyBase.projectilePositions[1].position, 270);
        SummonSpear(enemyBase.projectilePositions[2].position, -135);
        SummonSpear(enemyBase.projectilePositions[3].position, 135);
        SummonSpear(enemyBase.projectilePositions[4].position, 180);
        SummonSpear(enemyBase.projectilePositions[5].position, 180);
        SummonSpear(enemyBase.projectilePositions[6].position, 90);
        SummonSpear(enemyBase.projectilePositions[7].position, 270);
        SummonSpear(enemyBase.projectilePositions[8].position, -45);
        SummonSpear(enemyBase.projectilePositions[9].position, 45);
        SummonSpear(enemyBase.projectilePositions[10].position, 0);
        SummonSpear(enemyBase.projectilePositions[11].position, 0);
    }

    private void SummonSpear(Vector3 pos, float angle)
    {
        // Each spear uses three pooled objects: a portal at pos, and a spear and mask placed with
        // offsets from it.
        GameObject _spearPortal = enemyBase.objectPooler.GetObject("Spear Portal");
        GameObject _holySpear = enemyBase.objectPooler.GetObject("Holy Spear");
        GameObject _spearMask = enemyBase.objectPooler.GetObject("Spear Mask");

        EnemyProjectile projectile = _holySpear.GetComponent<EnemyProjectile>();
        // The pooled spear is given its owner and pooler on every call.
        projectile.enemyBase = enemyBase;
        projectile.objectPooler = enemyBase.objectPooler;

        _spearPortal.transform.position = pos;
        _spearPortal.transform.eulerAngles = new Vector3(0, 0, angle);

        _holySpear.transform.eulerAngles = new Vector3(0, 0, angle);
        _spearMask.transform.eulerAngles = new Vector3(0, 0, angle);

        float holySpearAdjustX = 0f;
        float holySpearAdjustY = 0f;

        float holyMaskAdjustX = 0f;
        float holyMaskAdjustY = 0f;

        // Angles are compared exactly, which works because callers pass literal values. Any other
        // angle keeps zero offsets. The mask always sits further along the offset than the spear.
        if (angle == 135f)
        {
            holySpearAdjustX = 1.6f;
            holyMaskAdjustX = 2.1f;

            holySpearAdjustY = 1.6f;
            holyMaskAdjustY = 2.1f;
        }
        else if (angle == -135f)
        {
            if (pos.x > 0)
            {
                holySpearAdjustX = -1.6f;
                holySpearAdjustY = 1.6f;

                holyMaskAdjustX = -2.1f;
                holyMaskAdjustY = 2.1f;
            }
            else
            {
                holySpearAdjustX = 1.6f;
                holySpearAdjustY = 1.6f;

                holyMaskAdjustX = 2.1f;
                holyMaskAdjustY = 2.1f;
            }


        }

        else if (angle == 90f)
        {
            holySpearAdjustX = 2f;
            holySpearAdjustY = 0.23f;
            holyMaskAdjustX = 3f;
            holyMaskAdjustY = 0.23f;
        }
        else if (angle == 270f)
        {
            if(pos.x > 0)
            {
                holySpearAdjustX = -2f;
                holySpearAdjustY = 0f;
                holyMaskAdjustX = -3f;
                holyMaskAdjustY = 0f;
            }
            else
            {
                holySpearAdjustX = -2f;
                holySpearAdjustY = 0f;
                holyMaskAdjustX = -3f;
                holyMaskAdjustY = 0f;
            }
        }
        else if (angle == 0f)
        {
            holySpearAdjustX = 0f;
            holySpearAdjustY = -2f;
            holyMaskAdjustX = 0f;
            holyMaskAdjustY = -2.9f;
        }
        else if (angle == 180f)
        {
            holySpearAdjustX = 0f;
            holySpearAdjustY = 2.23f;
            holyMaskAdjustX = 0f;
            holyMaskAdjustY = 3.23f;
        }
        else if (angle == 45)
        {
            holySpearAdjustX = 1.6f;
            holySpearAdjustY = -1.6f;
            holyMaskAdjustX = 2.1f;
            holyMaskAdjustY = -2.1f;
        }
        else if (angle == -45)
        {
            if (pos.x > 0)
            {
                holySpearAdjustX = -1.6f;
                holySpearAdjustY = -1.6f;

                holyMaskAdjustX = -2.1f;
                holyMaskAdjustY = -2.1f;
            }
            else
            {
                holySpearAdjustX = 1.6f;
                holySpearAdjustY = -1.6f;

                holyMaskAdjustX = 2.1f;
                holyMaskAdjustY = -2.1f;
            }
        }

        // For pos.x at or below 0 and an angle at or below 0, the x offset is subtracted. For
        // example, -135 at x -6 puts the spear at x -7.6 and y plus 1.6.
        if (pos.x > 0)
        {
            _holySpear.transform.position = new Vector3(pos.x + holySpearAdjustX, pos.y + holySpearAdjustY, 0);
            _spearMask.transform.position = new Vector3(pos.x + holyMaskAdjustX, pos.y + holyMaskAdjustY, 0);
        }
        else
        {
            if(angle > 0)
            {
                _holySpear.transform.position = new Vector3(pos.x + holySpearAdjustX, pos.y + holySpearAdjustY, 0);
                _spearMask.transform.position = new Vector3(pos.x + holyMaskAdjustX, pos.y + holyMaskAdjustY,0);
            }
            else
            {
                _holySpear.transform.position = new Vector3(pos.x - holySpearAdjustX, pos.y + holySpearAdjustY, 0);
                _spearMask.transform.position = new Vector3(pos.x - holyMaskAdjustX, pos.y + holyMaskAdjustY, 0);
            }
        }
        // Activated in the order mask, spear, portal, after all positions are set.
        _spearMask.SetActive(true);
        _holySpear.SetActive(true);
        _spearPortal.SetActive(true);
    }
    private void TeleportToCenter(Vector3 teleportPosition)
    {
        // Accepts any destination and arms a 0.3 second timer. Clearing doTeleportOnce lets
        // UnrestrictedTimers call TeleportOut once.
        newTeleportPosition = teleportPosition;

        teleportTimer = 0.3f;

        doTeleportOnce = false;

        if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
        {
            // For the Archer, every PlayerProjectile parented under the boss is returned to its
            // pool, inactive ones included, so none travels with the boss.
            PlayerProjectile[] projectiles = enemyBase.GetComponentsInChildren<PlayerProjectile>(true);
            foreach (PlayerProjectile projectile in projectiles)
            {
                projectile.DestroyPooledObject();
            }
        }
        enemyBase.PlayRoundRobinAudio(12);
        enemyBase.SpawnDecalAtPosition("Angel Teleport Out", enemyBase.transform.position);
        enemyBase.otherAnimators[0].gameObject.SetActive(false);
        // Halts HandleBossMainLogic until TeleportOut clears it.
        isTeleporting = true;
    }

    private void TeleportOut()
    {
        // Clears Attack so HasFinishedAttacking is not held false after arrival.
        enemyBase.Attack = false;
        enemyBase.SpawnDecalAtPosition("Angel Teleport In", newTeleportPosition);
        enemyBase.transform.position = newTeleportPosition;
        enemyBase.otherAnimators[0].gameObject.SetActive(true);
        enemyBase.PlayRoundRobinAudio(13);

        // A teleport made for diagonal spears triggers Spear Rain at once. Any other teleport
        // starts the 2 second waiting pause instead.
        if (diagonalSpears)
        {
            enemyBase.otherAnimators[0].SetTrigger("Spear Rain");
            diagonalSpears = false;
        }
        else
        {
            waitingTimer = waitingDuration;
        }


        isTeleporting = false;
    }
}
