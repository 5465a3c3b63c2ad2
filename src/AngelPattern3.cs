/*
 * Runs one phase of an angel boss fight as an IEnemyState: Enter hooks the state to enemyBase's
 * events and applies difficulty overrides, Execute runs each frame, and Exit unhooks everything.
 * Each frame, HandleBossMainLogic picks at most one action from a fixed priority chain, gated by
 * cooldown flags. Timers refills those flags only while the boss is not attacking or flinching,
 * and UnrestrictedTimers handles camera return, teleport completion and expiry of the chase
 * window. Spears are spawned only when enemyBase raises custom events 0–2, after an animator
 * trigger has started the matching attack. Teleports are split across frames: TeleportToCenter
 * starts a 0.3-second delay and TeleportOut finishes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AngelPattern3 : IEnemyState
{
    /// <summary>
    /// Seconds of rest after a normal attack ends, during which HasFinishedAttacking is false and
    /// cooldowns in Timers are frozen.
    /// </summary>
    float attackRestCooldown = 1.5f;
    EnemyBase enemyBase;
    bool attackRest = false;
    float attackRestTimer;

    float summonSpearCooldown = 3f;
    bool canSummonSpears = false;
    float summongSpearTimer;
    /// <summary>
    /// Chooses which spear pattern SummonSpears fires: 0–3 come from InitializeSummonSpears, and 4
    /// is set only by the diagonal-spear branch, which maps to SummonSpearsPattern1.
    /// </summary>
    int spearIndex;
    bool diagonalSpears = false;

    bool summonSpearsEnabled;

    bool canSpearSpread;
    float spearSpreadTimer;
    float spearSpreadCooldown = 5f;
    bool spearSpreadEnabled;

    bool canSpearFront;
    float spearFrontTimer;
    float spearFrontCooldown = 2f;
    bool spearFrontEnabled;

    bool canChargeAttack;
    float chargeAttackTimer;
    float chargeAttackCooldown = 8f;
    bool isChargingAttack;
    int chargeAttackCount;
    /// <summary>
    /// Number of horizontal passes before the downward thrust. With 2 passes the boss goes
    /// right-to-left, then left-to-right, and ends at x = 25.
    /// </summary>
    int chargeAttacks = 2;
    bool isRightCharge;
    bool chargingEndDoOnce;
    /// <summary>
    /// Counts attack-end events after the downward thrust starts. The third end finishes the whole
    /// charge sequence in AttackEnded.
    /// </summary>
    int downwardChargeCounter = 0;
    bool doOnceInitializeCharging;
    bool hasBeenGrounded;
    bool chargeAttackEnabled;

    bool canAttack;
    float attackTimer;
    float attackCooldown = 1.5f;
    /// <summary>
    /// Time since canAttack became true. UnrestrictedTimers clears canAttack once this reaches
    /// attackCancelLimit, so the boss stops chasing a player it cannot reach.
    /// </summary>
    float attackCancelTimer;
    float attackCancelLimit = 3f;

    float changeCamTimer;
    bool changeCamFinishedOnce;
    float teleportTimer;
    bool doTeleportOnce = true;
    /// <summary>
    /// Destination saved by TeleportToCenter and applied by TeleportOut once teleportTimer runs
    /// out.
    /// </summary>
    Vector3 newTeleportPosition;
    bool isTeleporting;

    float repositionTimer;
    float repositionCooldown = 5;
    bool canReposition;

    float diagonalSpearsTimer;
    bool canDiagonalSpear;
    float diagonalSpearsCooldown = 6;
    bool diagonalSpearsEnabled;

    /// <summary>
    /// While positive, HandleBossMainLogic does nothing but count it down. TeleportOut sets it to
    /// waitingDuration after a plain reposition.
    /// </summary>
    float waitingTimer;
    float waitingDuration = 2;

    /// <summary>
    /// Positions already used in the current front-spear volley, used to keep new spears at least
    /// 2.5 units apart.
    /// </summary>
    List<Vector3> frontSpearPositions = new List<Vector3>();
    int numberOfFrontSpears = 12;

    Animator levelPlatformAnimator;

    /// <summary>
    /// Subscriptions made here must mirror those removed in Exit. Otherwise a later state would
    /// still receive this state's attack and spawn callbacks.
    /// </summary>
    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;

        enemyBase.EvCustomEvents[0] += SummonSpears;
        enemyBase.EvCustomEvents[1] += SummonSpearsSpread;
        enemyBase.EvCustomEvents[2] += SummonSpearsFront;

        // Harder difficulties shorten most cooldowns and add front spears. Normal difficulty keeps
        // the field defaults.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            attackRestCooldown = .75f;
            attackCooldown = 1f;
            summonSpearCooldown = 4f;
            diagonalSpearsCooldown = 6f;
            spearSpreadCooldown = 3.5f;
            spearFrontCooldown = 1.5f;
            numberOfFrontSpears = 18;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            attackRestCooldown = .4f;
            attackCooldown = .75f;
            summonSpearCooldown = 3f;
            diagonalSpearsCooldown = 4.5f;
            spearSpreadCooldown = 2.5f;
            spearFrontCooldown = 1f;
            numberOfFrontSpears = 30;
        }

        summonSpearsEnabled = true;
        diagonalSpearsEnabled = true;
        spearSpreadEnabled = true;
        spearFrontEnabled = true;
        // Only the spread attack starts ready. Every other action waits for its cooldown to fill
        // in Timers first.
        canSpearSpread = true;
    }

    /// <summary>
    /// Order matters here. The main logic runs before the health check. Cooldowns advance only
    /// outside attacks and flinches, while UnrestrictedTimers always runs so teleports and camera
    /// returns finish even mid-attack.
    /// </summary>
    public void Execute()
    {
        if (enemyBase.TargetController.isDead)
            return;

        HandleBossMainLogic();
        HandleRemainingHealth();

        if (!enemyBase.Attack && !enemyBase.Flinch)
            Timers();

        // The charge animator needs the grounded state to leave the downward thrust once the boss
        // lands.
        if (isChargingAttack)
            enemyBase.otherAnimators[0].SetBool("IsGrounded", enemyBase.grounded);

        UnrestrictedTimers();
    }

    private void AttackEntered()
    {

    }

    /// <summary>
    /// Called when enemyBase reports an attack has ended. Outside a charge this starts the rest
    /// period. During the downward thrust, each end advances downwardChargeCounter.
    /// </summary>
    private void AttackEnded()
    {
        if (!isChargingAttack)
            Rest();

        if (isChargingAttack && chargingEndDoOnce)
        {
            downwardChargeCounter++;

            if (downwardChargeCounter == 1)
                enemyBase.otherAnimators[0].SetBool("HasFinishedDownwardThrust", false);

            // After the third end, the position clamp returns from the ±30 charge range to ±16 and
            // charging stops, so Timers can restart the charge cooldown.
            if (downwardChargeCounter == 3)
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
    /// Priority chain: waiting, teleporting, an active charge, starting a charge, chasing to slash,
    /// reposition, diagonal spears, spear rain, spread, front spears, then backing away. At most
    /// one branch runs per frame, so a ready lower action waits until everything above it is idle.
    /// </summary>
    private void HandleBossMainLogic()
    {
        float playerDistance = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        if (waitingTimer > 0)
        {
            waitingTimer -= Time.deltaTime;

            return;
        }

        if (isTeleporting)
            return;

        if (isChargingAttack)
        {
            // Horizontal passes move at 35 units per second along GetDirection. Reaching x = -25
            // or 25 snaps the boss to that edge at the player's current height, flips it, and
            // counts one pass.
            if (chargeAttackCount < chargeAttacks)
            {
                if (isRightCharge)
                {
                    if (enemyBase.transform.position.x > -25)
                        enemyBase.transform.Translate(enemyBase.GetDirection() * (35f * Time.deltaTime));
                    else
                    {
                        chargeAttackCount++;
                        isRightCharge = false;
                        enemyBase.transform.position = new Vector3(-25, enemyBase.Target.position.y, enemyBase.transform.position.z);
                        enemyBase.DoFlip();
                    }
                }
                else
                {
                    if (enemyBase.transform.position.x < 25)
                        enemyBase.transform.Translate(enemyBase.GetDirection() * (35f * Time.deltaTime));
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
                // Runs once after the last pass. It switches back to the main animator, places the
                // boss at y = 25 directly above the player, and triggers the downward thrust.
                if (!chargingEndDoOnce)
                {
                    chargingEndDoOnce = true;

                    // Flips the boss only when the last pass ended on the left edge, which does
                    // not happen with two passes (isRightCharge is true afterwards).
                    if (!isRightCharge)
                        enemyBase.DoFlip();

                    enemyBase.otherAnimators[0].gameObject.SetActive(true);
                    enemyBase.otherAnimators[1].gameObject.SetActive(false);

                    enemyBase.otherAnimators[0].SetTrigger("Downward Thrust");

                    enemyBase.transform.position = new Vector3(enemyBase.Target.position.x, 25, enemyBase.transform.position.z);

                    downwardChargeCounter = 0;
                }

                if (enemyBase.grounded && !hasBeenGrounded)
                    hasBeenGrounded = true;

                // The boss falls at 45 units per second until enemyBase first reports it grounded.
                // After that hasBeenGrounded stops further downward movement for this charge.
                if (!hasBeenGrounded)
                    enemyBase.transform.Translate(new Vector3(0, -45f * Time.deltaTime, 0));
            }
        }
        else if (canChargeAttack && HasFinishedAttacking() && chargeAttackEnabled)
        {
            // Widens the movement clamp to ±30 so the boss can climb to y = 25 and reach the x =
            // ±25 charge edges. The flag is cleared again when the charge cooldown refills.
            if (!doOnceInitializeCharging)
            {
                doOnceInitializeCharging = true;

                enemyBase.enemyData.clampMinPosition = new Vector2(-30, enemyBase.enemyData.clampMinPosition.y);
                enemyBase.enemyData.clampMaxPosition = new Vector2(30, 30);
            }

            // The boss rises at moveSpeed until y reaches 25. Then it hides the main animator,
            // shows the spear-thrust animator, jumps to the right edge at the player's height, and
            // resets all charge state.
            if (enemyBase.transform.position.y < 25)
                enemyBase.transform.Translate(new Vector3(0, enemyBase.moveSpeed * Time.deltaTime, 0));
            else
            {
                canChargeAttack = false;
                enemyBase.otherAnimators[0].gameObject.SetActive(false);
                enemyBase.otherAnimators[1].gameObject.SetActive(true);
                enemyBase.transform.position = new Vector3(25, enemyBase.Target.position.y, enemyBase.transform.position.z);
                enemyBase.otherAnimators[1].SetTrigger("Spear Thrust");
                chargeAttackCount = 0;
                chargingEndDoOnce = false;
                isRightCharge = true;
                isChargingAttack = true;
                hasBeenGrounded = false;
            }
        }
        else if (canAttack && HasFinishedAttacking())
        {
            // Chases until within 5 units, then starts the slash. The chase must finish before
            // attackCancelTimer reaches its limit, or canAttack is dropped.
            if (playerDistance > 5)
                enemyBase.MoveTowardsTarget();
            else
            {
                canAttack = false;
                attackCancelTimer = 0;
                enemyBase.otherAnimators[0].SetTrigger("Slash Right");
            }
        }
        else if (canReposition)
        {
            canReposition = false;
            // Mirrors the boss's x across zero and raises it to y = 10.5, e.g. x = 12 becomes x =
            // -12.
            TeleportToCenter(new Vector3(enemyBase.transform.position.x * -1, 10.5f, 0));
        }
        else if (canDiagonalSpear && HasFinishedAttacking() && diagonalSpearsEnabled)
        {
            canDiagonalSpear = false;
            diagonalSpears = true;
            // Index 4 makes the next SummonSpears call use SummonSpearsPattern1. TeleportOut sees
            // diagonalSpears and triggers Spear Rain right after arriving at the centre.
            spearIndex = 4;

            TeleportToCenter(new Vector3(0, 10.5f, 0));
        }
        else if (canSummonSpears && HasFinishedAttacking() && summonSpearsEnabled)
        {
            canSummonSpears = false;

            InitializeSummonSpears();
        }
        else if (canSpearSpread && HasFinishedAttacking() && spearSpreadEnabled)
        {
            canSpearSpread = false;

            enemyBase.otherAnimators[0].SetTrigger("Spear Spread");
        }
        else if (canSpearFront && HasFinishedAttacking() && spearFrontEnabled)
        {
            canSpearFront = false;

            enemyBase.otherAnimators[0].SetTrigger("Front Spears");
        }
        else if (!enemyBase.Attack && playerDistance < 8)
        {
            if (enemyBase.transform.position.y < 15)
                enemyBase.AvoidTarget();
        }
    }

    /// <summary>
    /// Percentage of health left, e.g. 0 of 500 gives 0. The phase transition runs only on a frame
    /// where enemyBase flags damage and the result is zero or below.
    /// </summary>
    private void HandleRemainingHealth()
    {
        if (enemyBase.isDamaged)
        {
            float remainingHealth = 0;

            float health = enemyBase.currentHealth;
            float maxHealth = enemyBase.maxHealth;

            remainingHealth = (health / maxHealth) * 100;

            if (remainingHealth <= 0)
            {
                // Clears every pending attack trigger before Flinch so none fires during the phase
                // change. It also disables attack collider 1 and advances the music and battle UI.
                enemyBase.attackColliders[1].SetActive(false);
                enemyBase.otherAnimators[0].ResetTrigger("Slash Right");
                enemyBase.otherAnimators[0].ResetTrigger("Spear Rain");
                enemyBase.otherAnimators[0].ResetTrigger("Front Spears");
                enemyBase.otherAnimators[0].ResetTrigger("Spear Spread");
                enemyBase.otherAnimators[0].SetTrigger("Flinch");

                enemyBase.ZeroVelocity();

                enemyBase.PlayRoundRobinAudio(18);
                enemyBase.battleMusicManager.ChangePhase(3);

                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    private void Timers()
    {
        // The rest period counts down first. While it is still running, the return below freezes
        // every cooldown, unless waitingTimer is positive.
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

        if (attackRest && waitingTimer <= 0)
            return;

        // Each cooldown follows the same rule: the timer grows only while its flag is false, and
        // when the timer reaches the cooldown it resets to 0 and sets the flag. For example, a
        // 3-second cooldown at 60 frames per second needs about 180 frames.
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

        // The charge cooldown does not run during a charge. Refilling it also allows the clamp
        // widening in HandleBossMainLogic to happen again.
        if (!canChargeAttack && !isChargingAttack)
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

        if (!canReposition)
        {
            // Reposition time accumulates only while the boss is at or below y = 7, so it stays
            // still while the boss hovers higher.
            if (enemyBase.transform.position.y <= 7)
            {
                if (repositionTimer < repositionCooldown)
                    repositionTimer += Time.deltaTime;
                else
                {
                    repositionTimer = 0;
                    canReposition = true;
                }
            }
        }

        if (!canDiagonalSpear)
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
        // Returns the camera to the player once changeCamTimer, set by SummonSpearsPattern1, runs
        // out. The flag makes this happen once per countdown.
        if (changeCamTimer > 0)
            changeCamTimer -= Time.deltaTime;
        else if (!changeCamFinishedOnce)
        {
            changeCamFinishedOnce = true;
            enemyBase.cameraController.targetTransofrm = enemyBase.Target;
        }

        // Completes a teleport started by TeleportToCenter after its 0.3-second delay.
        // doTeleportOnce stops TeleportOut from repeating on later frames.
        if (teleportTimer > 0)
            teleportTimer -= Time.deltaTime;
        else if(!doTeleportOnce)
        {
            doTeleportOnce = true;
            TeleportOut();
        }

        if (canAttack)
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
    /// True only when enemyBase is not attacking and the post-attack rest is over. Most actions in
    /// the main chain need this.
    /// </summary>
    private bool HasFinishedAttacking()
    {
        if (!enemyBase.Attack && !attackRest)
            return true;

        return false;
    }

    /// <summary>
    /// Walks horizontally and sets the forward-walking animator bools.
    /// </summary>
    private void MoveTowards()
    {
        enemyBase.MoveHorizontal();
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        enemyBase.MyAnim.SetBool("IsWalking", true);
    }

    /// <summary>
    /// Starts the post-attack rest. Timers counts attackRestTimer down and clears attackRest at
    /// zero.
    /// </summary>
    private void Rest()
    {
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

    /// <summary>
    /// Places numberOfFrontSpears spears at random whole-number spots: x from -18 to 17 and y from
    /// 0 to 12, since the int form of Random.Range excludes its maximum.
    /// </summary>
    private void SummonSpearsFront()
    {
        frontSpearPositions.Clear();

        for (int i = 0; i < numberOfFrontSpears; i++)
        {
            // The Vector2 converts to a Vector3 with z = 0, so distances below are measured in the
            // plane only.
            Vector3 spawnPosition = new Vector2(UnityEngine.Random.Range(-18, 18), UnityEngine.Random.Range(0, 13));

            bool canBreak = false;

            foreach (Vector3 position in frontSpearPositions)
            {
                float distanceBetweenSpears = Vector3.Distance(spawnPosition, position);

                if (distanceBetweenSpears < 2.5f)
                {
                    canBreak = true;
                    break;
                }
            }

            // A spot closer than 2.5 units to an earlier spear is rejected, and i-- repeats this
            // iteration with a new random spot. The loop therefore ends only after
            // numberOfFrontSpears spots have been accepted.
            if (canBreak)
                i--;
            else
            {
                GameObject pooledObject = enemyBase.objectPooler.GetObject("Holy Spear Front");

                EnemyAttackCollider collider = pooledObject.GetComponent<EnemyAttackCollider>();

                // Sets the owner only when the pooled collider has none yet.
                if (!collider.enemyBase)
                    collider.enemyBase = enemyBase;

                pooledObject.transform.position = spawnPosition;
                pooledObject.SetActive(true);

                frontSpearPositions.Add(spawnPosition);
            }
        }

        enemyBase.PlayDelayedRoundRobinAudio(0, 1);
    }

    /// <summary>
    /// Runs when enemyBase raises custom event 0. It maps spearIndex to a pattern: 0 to Pattern2, 1
    /// to Pattern3, 2 to Pattern4, 3 to Pattern5, and 4 to Pattern1. Any other value spawns nothing
    /// but still plays the sound.
    /// </summary>
    private void SummonSpears()
    {
        if (spearIndex == 0)
            SummonSpearsPattern2();
        else if (spearIndex == 1)
            SummonSpearsPattern3();
        else if (spearIndex == 2)
            SummonSpearsPattern4();
        else if (spearIndex == 3)
            SummonSpearsPattern5();
        else if (spearIndex == 4)
            SummonSpearsPattern1();

        enemyBase.PlayRoundRobinAudio(7);
    }

    private void InitializeSummonSpears()
    {
        // Draws 0 to 6, because the maximum is exclusive. The remap folds 4, 5 and 6 onto 1, 2 and
        // 3, so index 0 has a 1/7 chance and each of 1, 2 and 3 has 2/7.
        spearIndex = UnityEngine.Random.Range(0, 7);

        if (spearIndex == 4)
            spearIndex = 1;
        else if (spearIndex == 5)
            spearIndex = 2;
        else if (spearIndex == 6)
            spearIndex = 3;
        else if (spearIndex == 7)
            spearIndex = 4;

        enemyBase.otherAnimators[0].SetTrigger("Spear Rain");
    }

    /// <summary>
    /// Moves the camera to otherTargets[1] for one second. It fires four mirrored pairs of diagonal
    /// spears from x = ±6, ±9, ±12, ±15 at heights 17, 15, 13, 11, with warning markers 2 units
    /// above the player.
    /// </summary>
    private void SummonSpearsPattern1()
    {
        enemyBase.cameraController.targetTransofrm = enemyBase.cameraController.otherTargets[1];
        changeCamFinishedOnce = false;
        changeCamTimer = 1;

        int x = 6;
        int y = 17;

        for (int i = 0; i < 4; i++)
        {
            enemyBase.SpawnProjectileMarker(4f, new Vector3(x, enemyBase.Target.position.y + 2, 0), true);
            enemyBase.SpawnProjectileMarker(4f, new Vector3(-x, enemyBase.Target.position.y + 2, 0), true);

            SummonSpear(new Vector3(x, y, 0), 135);
            SummonSpear(new Vector3(-x, y, 0), -135);

            x += 3;
            y -= 2;
        }
    }

    /// <summary>
    /// Six rows from the right edge at x = 18, with y = 16, 13, 10, 7, 4, 1. Row randomA (0 or 1)
    /// and row randomB (3 or 4) are left open, so four spears fly at angle 90. Markers appear 3
    /// units right of the player.
    /// </summary>
    private void SummonSpearsPattern2()
    {
        int x = 18;
        int y = 16;
        int randomA = UnityEngine.Random.Range(0, 2);
        int randomB = UnityEngine.Random.Range(3, 5);

        for (int i = 0; i < 6; i++)
        {
            if (i != randomA && i != randomB)
            {
                enemyBase.SpawnProjectileMarkerSide(4f, new Vector3(enemyBase.Target.position.x + 3, y, 0), true);

                SummonSpear(new Vector3(x, y, 0), 90);
            }

            y -= 3;
        }
    }

    /// <summary>
    /// Left-side counterpart of Pattern2: rows at x = -18, with y = 15, 12, 9, 6, 3, 0 and angle
    /// 270. Two open rows are chosen the same way, and markers appear 3 units left of the player.
    /// </summary>
    private void SummonSpearsPattern3()
    {
        int x = -18;
        int y = 15;
        int randomA = UnityEngine.Random.Range(0, 2);
        int randomB = UnityEngine.Random.Range(3, 5);

        for (int i = 0; i < 6; i++)
        {
            if (i != randomA && i != randomB)
            {
                enemyBase.SpawnProjectileMarkerSide(4f, new Vector3(enemyBase.Target.position.x - 3, y, 0), false);

                SummonSpear(new Vector3(x, y, 0), 270);
            }

            y -= 3;
        }
    }

    private void SummonSpearsPattern4()
    {
        int x = -18;
        int randomA = UnityEngine.Random.Range(3, 8);
        int randomB = UnityEngine.Random.Range(3, 8);
        int randomC = UnityEngine.Random.Range(3, 8);
        int randomD = UnityEngine.Random.Range(9, 15);
        int randomE = UnityEngine.Random.Range(9, 15);
        int randomF = UnityEngine.Random.Range(9, 15);

        // The loops redraw until the three values in each group differ. Indices 3–7 and 9–14 are
        // used.
        while (randomB == randomA || randomB == randomC)
            randomB = UnityEngine.Random.Range(3, 8);

        while (randomC == randomA || randomC == randomB)
            randomC = UnityEngine.Random.Range(3, 8);

        while (randomD == randomE || randomD == randomF)
            randomD = UnityEngine.Random.Range(9, 15);

        while (randomE == randomD || randomE == randomF)
            randomE = UnityEngine.Random.Range(9, 15);

        while (randomF == randomD || randomE == randomF)
            randomF = UnityEngine.Random.Range(9, 15);

        // Eighteen columns from x = -18 to 16 in steps of 2, spears rising from y = 0. Columns
        // whose index equals randomA, randomB, randomC or randomD stay empty, leaving 14 spears.
        for (int i = 0; i < 18; i++)
        {
            if (i != randomA && i != randomB && i != randomC && i != randomD)
            {
                enemyBase.SpawnProjectileMarker(4f, new Vector3(x, 7, 0), false);

                SummonSpear(new Vector3(x, 0, 0), 0);
            }

            x += 2;
        }
    }

    private void SummonSpearsPattern5()
    {
        int x = -18;
        int randomA = UnityEngine.Random.Range(3, 8);
        int randomB = UnityEngine.Random.Range(3, 8);
        int randomC = UnityEngine.Random.Range(3, 8);
        int randomD = UnityEngine.Random.Range(9, 15);
        int randomE = UnityEngine.Random.Range(9, 15);
        int randomF = UnityEngine.Random.Range(9, 15);

        while (randomB == randomA || randomB == randomC)
            randomB = UnityEngine.Random.Range(3, 8);

        while (randomC == randomA || randomC == randomB)
            randomC = UnityEngine.Random.Range(3, 8);

        while (randomD == randomE || randomD == randomF)
            randomD = UnityEngine.Random.Range(9, 15);

        while (randomE == randomD || randomE == randomF)
            randomE = UnityEngine.Random.Range(9, 15);

        while (randomF == randomD || randomE == randomF)
            randomF = UnityEngine.Random.Range(9, 15);

        // Same column layout as Pattern4, but spears drop from y = 20 at angle 180, with the same
        // four columns left open.
        for (int i = 0; i < 18; i++)
        {
            if (i != randomA && i != randomB && i != randomC && i != randomD)
            {
                enemyBase.SpawnProjectileMarker(4f, new Vector3(x, 7, 0), true);

                SummonSpear(new Vector3(x, 20, 0), 180);
            }

            x += 2;
        }
    }

    /// <summary>
    /// Runs when enemyBase raises custom event 1. It fires one spear from each of
    /// projectilePositions 0–11, each with a fixed angle.
    /// </summary>
    private void SummonSpearsSpread()
    {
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

    /// <summary>
    /// Takes a portal, a spear and a mask from the pool. It rotates them all to the given angle,
    /// puts the portal at pos, and offsets the spear and mask from pos by amounts chosen by angle.
    /// Angles not listed below leave all offsets at zero.
    /// </summary>
    private void SummonSpear(Vector3 pos, float angle)
    {
        GameObject pooledObjectPortal = enemyBase.objectPooler.GetObject("Spear Portal");
        GameObject pooledObject = enemyBase.objectPooler.GetObject("Holy Spear");
        GameObject spearMask = enemyBase.objectPooler.GetObject("Spear Mask");
        EnemyProjectile spear = pooledObject.GetComponent<EnemyProjectile>();

        spear.enemyBase = enemyBase;
        spear.objectPooler = enemyBase.objectPooler;

        pooledObjectPortal.transform.position = pos;
        pooledObjectPortal.transform.eulerAngles = new Vector3(0f, 0f, angle);

        pooledObject.transform.eulerAngles = new Vector3(0f, 0f, angle);
        spearMask.transform.eulerAngles = new Vector3(0f, 0f, angle);

        float spearHeight = 0;
        float spearYOffset = 0;
        float spearMaskHeight = 0;
        float spearMaskYOffset = 0;

        if (angle == 135)
        {
            spearHeight = 1.6f;
            spearMaskHeight = 2.1f;

            spearYOffset = 1.6f;
            spearMaskYOffset = 2.1f;
        }
        else if (angle == -135)
        {
            if (pos.x > 0)
            {
                spearHeight = -1.6f;
                spearYOffset = 1.6f;

                spearMaskHeight = -2.1f;
                spearMaskYOffset = 2.1f;
            }
            else
            {
                spearHeight = 1.6f;
                spearYOffset = 1.6f;

                spearMaskHeight = 2.1f;
                spearMaskYOffset = 2.1f;
            }
        }
        else if (angle == 90)
        {
            spearHeight = 2;
            spearYOffset = 0.23f;

            spearMaskHeight = 3;
            spearMaskYOffset = 0.23f;
        }
        else if (angle == 270)
        {
            if (pos.x > 0)
            {
                spearHeight = -2;
                spearYOffset = 0;

                spearMaskHeight = -3;
                spearMaskYOffset = 0;
            }
            else
            {
                spearHeight = -2f;
                spearYOffset = 0;

                spearMaskHeight = -3;
                spearMaskYOffset = 0;
            }
        }
        else if (angle == 0)
        {
            spearHeight = 0;
            spearYOffset = -2;

            spearMaskHeight = 0;
            spearMaskYOffset = -2.9f;
        }
        else if (angle == 180)
        {
            spearHeight = 0;
            spearYOffset = 2.23f;

            spearMaskHeight = 0;
            spearMaskYOffset = 3.23f;
        }
        else if (angle == 45)
        {
            spearHeight = 1.6f;
            spearYOffset = -1.6f;

            spearMaskHeight = 2.1f;
            spearMaskYOffset = -2.1f;
        }
        else if (angle == -45)
        {
            if (pos.x > 0)
            {
                spearHeight = -1.6f;
                spearYOffset = -1.6f;

                spearMaskHeight = -2.1f;
                spearMaskYOffset = -2.1f;
            }
            else
            {
                spearHeight = 1.6f;
                spearYOffset = -1.6f;

                spearMaskHeight = 2.1f;
                spearMaskYOffset = -2.1f;
            }
        }

        // The x offset is added when pos.x is positive or the angle is positive, otherwise
        // subtracted. For example, -135 at x = -6 puts the spear at -6 - 1.6 = -7.6, mirroring 135
        // at x = 6, which gives 7.6. The y offset is always added.
        if (pos.x > 0)
        {
            pooledObject.transform.position = new Vector3(pos.x + spearHeight, pos.y + spearYOffset, 0);
            spearMask.transform.position = new Vector3(pos.x + spearMaskHeight, pos.y + spearMaskYOffset, 0);
        }
        else if (angle > 0)
        {
            pooledObject.transform.position = new Vector3(pos.x + spearHeight, pos.y + spearYOffset, 0);
            spearMask.transform.position = new Vector3(pos.x + spearMaskHeight, pos.y + spearMaskYOffset, 0);
        }
        else
        {
            pooledObject.transform.position = new Vector3(pos.x - spearHeight, pos.y + spearYOffset, 0);
            spearMask.transform.position = new Vector3(pos.x - spearMaskHeight, pos.y + spearMaskYOffset, 0);
        }

        // All three objects are placed before any is activated, so none appears at a stale pooled
        // position.
        spearMask.SetActive(true);
        pooledObject.SetActive(true);
        pooledObjectPortal.SetActive(true);
    }

    /// <summary>
    /// Starts a teleport: the destination and a 0.3-second timer are stored, and the boss vanishes
    /// from the main animator. isTeleporting halts the main logic until UnrestrictedTimers calls
    /// TeleportOut.
    /// </summary>
    private void TeleportToCenter(Vector3 teleportPosition)
    {
        newTeleportPosition = teleportPosition;
        teleportTimer = .3f;
        doTeleportOnce = false;

        enemyBase.PlayRoundRobinAudio(12);

        if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
        {
            // The true argument also includes inactive children. It removes every PlayerProjectile
            // parented under the boss so none is carried along to the new position.
            PlayerProjectile[] projectiles = enemyBase.GetComponentsInChildren<PlayerProjectile>(true);

            foreach (PlayerProjectile projectile in projectiles)
            {
                projectile.DestroyPooledObject();
            }
        }

        enemyBase.SpawnDecalAtPosition("Angel Teleport Out", enemyBase.transform.position);
        enemyBase.otherAnimators[0].gameObject.SetActive(false);

        isTeleporting = true;
    }

    /// <summary>
    /// Completes the teleport. It clears enemyBase.Attack, moves the boss, and restores the main
    /// animator while hiding the charge one.
    /// </summary>
    private void TeleportOut()
    {
        enemyBase.Attack = false;
        enemyBase.SpawnDecalAtPosition("Angel Teleport In", newTeleportPosition);
        enemyBase.transform.position = newTeleportPosition;
        enemyBase.otherAnimators[0].gameObject.SetActive(true);
        enemyBase.otherAnimators[1].gameObject.SetActive(false);
        enemyBase.PlayRoundRobinAudio(13);

        // After a diagonal-spear teleport, the Spear Rain attack starts at once. After a plain
        // reposition, the boss idles for waitingDuration seconds first.
        if (diagonalSpears)
        {
            enemyBase.otherAnimators[0].SetTrigger("Spear Rain");
            diagonalSpears = false;
        }
        else
            waitingTimer = waitingDuration;

        isTeleporting = false;
    }
}
