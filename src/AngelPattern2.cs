/*
 * Drives one boss state for an angel enemy. Each frame, Execute lets HandleBossMainLogic pick at
 * most one action from a fixed priority chain, checks for the zero-health phase change, and
 * advances the cooldown timers. In Timers, each cooldown counts up while its action's can-flag is
 * false and sets the flag when it expires; HandleBossMainLogic consumes a flag by clearing it and
 * starting the move, usually through an animator trigger. Spear volleys are spawned by the three
 * custom event handlers subscribed in Enter, and Exit must remove the same handlers. Teleports
 * span several frames: TeleportToCenter arms a 0.3 second delay, and UnrestrictedTimers later
 * calls TeleportOut once, while isTeleporting halts the decision logic in between.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Implements IEnemyState through Enter, Execute, Exit and OnTriggerEnter; all progress is kept in
/// fields so that the event callbacks and per-frame timers can share it across frames.
/// </summary>
public class AngelPattern2 : IEnemyState {

    private EnemyBase enemyBase;

    /// <summary>
    /// Length of the rest after each ordinary attack ends; Enter shortens it to 0.75 on Heroic and
    /// 0.4 on Nightmare.
    /// </summary>
    private float attackRestCooldown = 1.5f;

    private bool attackRest;
    private float attackRestTimer;

    /// <summary>
    /// Seconds counted by Timers before spear rain becomes available again; lowered to 2 or 1.2 on
    /// the harder difficulties.
    /// </summary>
    private float summonSpearCooldown = 3f;
    private bool canSummonSpears;
    private float summongSpearTimer;
    /// <summary>
    /// Selects the volley SummonSpears fires: 0 to 3 come from InitializeSummonSpears, while 4 is
    /// set only by the diagonal spear path and maps to SummonSpearsPattern1.
    /// </summary>
    private int spearIndex;
    /// <summary>
    /// Tells TeleportOut to start a spear rain on arrival instead of the post-teleport wait.
    /// </summary>
    private bool diagonalSpears;
    private bool summonSpearsEnabled;

    private float spearSpreadCooldown = 6f;
    private bool canSpearSpread;
    private float spearSpreadTimer;
    private bool spearSpreadEnabled;

    private float spearFrontCooldown = 2f;
    private bool canSpearFront;
    private float spearFrontTimer;
    private bool spearFrontEnabled;
    private int numberOfFrontSpears = 12;
    /// <summary>
    /// Positions already used by the current front volley, kept so that new spears landing too
    /// close can be rejected and redrawn.
    /// </summary>
    List<Vector3> frontSpearPositions = new List<Vector3>();

    private float chargeAttackCooldown = 8f;
    private bool canChargeAttack;
    private float chargeAttackTimer;
    private bool isChargingAttack;
    /// <summary>
    /// Number of horizontal sweeps before the downward finish; each arrival at x = 25 or x = -25
    /// counts as one.
    /// </summary>
    private int chargeAttacks = 2;
    private int chargeAttackCount;
    private bool isRightCharge;
    private bool chargingEndDoOnce;
    /// <summary>
    /// Counts attack-end events after the downward thrust starts; values 1 and 3 change the
    /// animator, and 2 is passed over.
    /// </summary>
    private int downwardChargeCounter;
    private bool doOnceInitializeCharging;
    private bool hasBeenGrounded;
    private bool chargeAttackEnabled;

    private float attackCooldown = 1.5f;
    private bool canAttack;
    private float attackTimer;
    private float attackCancelTimer;
    /// <summary>
    /// Seconds a melee opening stays open; UnrestrictedTimers clears canAttack once this runs out.
    /// </summary>
    private float attackCancelLimit = 3f;

    private float repositionCooldown = 5f;
    private bool canReposition;
    private float changeCamTimer;
    private bool changeCamFinishedOnce;
    /// <summary>
    /// Starts true so UnrestrictedTimers does not call TeleportOut before any teleport has been
    /// armed, even though teleportTimer starts at zero.
    /// </summary>
    private bool doTeleportOnce = true;
    private float teleportTimer;
    private Vector3 newTeleportPosition;
    private bool isTeleporting;
    private float repositionTimer;

    private float diagonalSpearsCooldown = 6f;
    private bool canDiagonalSpear;
    private float diagonalSpearsTimer;
    private bool diagonalSpearsEnabled;

    /// <summary>
    /// Pause after a plain teleport, during which HandleBossMainLogic returns early; while it runs,
    /// Timers also keeps cooldowns going during a rest.
    /// </summary>
    private float waitingDuration = 2f;
    private float waitingTimer;

    private Animator levelPlatformAnimator;

    /// <summary>
    /// Subscribes the handlers and applies difficulty; Exit must mirror these subscriptions, so a
    /// later Enter does not add a second copy of each handler.
    /// </summary>
    public void Enter(EnemyBase enemyBase) {
        this.enemyBase = enemyBase;

        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;

        // Custom event slots 0, 1 and 2 map to spear rain, spear spread and front spears.
        enemyBase.EvCustomEvents[0] += SummonSpears;
        enemyBase.EvCustomEvents[1] += SummonSpearsSpread;
        enemyBase.EvCustomEvents[2] += SummonSpearsFront;

        // Difficulty only shortens four cooldowns; Normal keeps the field defaults, for example 3
        // seconds for spear rain and 1.5 for melee.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic) {
            attackRestCooldown = 0.75f;
            attackCooldown = 1f;
            summonSpearCooldown = 2f;
            diagonalSpearsCooldown = 4f;
        } else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare) {
            attackRestCooldown = 0.4f;
            attackCooldown = 0.75f;
            summonSpearCooldown = 1.2f;
            diagonalSpearsCooldown = 3f;
        }

        // Only spear rain and diagonal spears are enabled here; chargeAttackEnabled,
        // spearSpreadEnabled and spearFrontEnabled keep their false default in this class.
        summonSpearsEnabled = true;
        diagonalSpearsEnabled = true;

        // Starting with canReposition true makes a teleport the first action, because canAttack
        // and canChargeAttack both start false.
        canReposition = true;

        enemyBase.levelAnimatorReferenceObject.levelReferenceAnimators[0].SetTrigger("Fade In");
        enemyBase.PlayRoundRobinAudioNoPitchChange(20);
    }

    public void Execute() {
        // A dead target freezes the whole state, including the teleport and camera timers.
        if (enemyBase.TargetController.isDead) {
            return;
        }
        HandleBossMainLogic();
        HandleRemainingHealth();

        // Cooldowns pause during any attack or flinch, but UnrestrictedTimers below still runs, so
        // teleports, camera returns and melee expiry still complete.
        if (!enemyBase.Attack && !enemyBase.Flinch) {
            Timers();
        }

        // Grounding is passed to the animator only during a charge, matching the downward fall in
        // HandleBossMainLogic.
        if (isChargingAttack) {
            enemyBase.otherAnimators[0].SetBool("IsGrounded", enemyBase.grounded);
        }

        UnrestrictedTimers();
    }

    void AttackEntered() {
    }

    /// <summary>
    /// Handles the attack-end event: an ordinary attack starts a rest, while a charge attack
    /// advances the downward thrust count.
    /// </summary>
    void AttackEnded() {
        if (!isChargingAttack) {
            Rest();
        }

        // chargingEndDoOnce becomes true only once the downward phase begins, so end events during
        // the horizontal sweeps are ignored.
        if (isChargingAttack && chargingEndDoOnce) {
            downwardChargeCounter++;

            if (downwardChargeCounter == 1) { //Did first thrust
                enemyBase.otherAnimators[0].SetBool("HasFinishedDownwardThrust", false);
            } else if (downwardChargeCounter == 3) { //Did second thrust
                enemyBase.otherAnimators[0].SetBool("HasFinishedDownwardThrust", true);
                // Restores the normal clamp (x within 16 each side, max y 16) that the charge
                // setup widened, and ends the charge so its cooldown can resume.
                enemyBase.enemyData.clampMinPosition = new Vector2(-16f, enemyBase.enemyData.clampMinPosition.y);
                enemyBase.enemyData.clampMaxPosition = new Vector2(16f, 16f);
                isChargingAttack = false;
            }
        }
    }

    /// <summary>
    /// Removes exactly the handlers Enter added.
    /// </summary>
    public void Exit() {
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;

        enemyBase.EvCustomEvents[0] -= SummonSpears;
        enemyBase.EvCustomEvents[1] -= SummonSpearsSpread;
        enemyBase.EvCustomEvents[2] -= SummonSpearsFront;
    }

    public void OnTriggerEnter(Collider2D other) {

    }

    /// <summary>
    /// Runs at most one branch per frame, in this priority: wait, teleport, ongoing charge, charge
    /// setup, melee, reposition, diagonal spears, spear rain, spread, front spears, then keeping
    /// distance. Most branches also require HasFinishedAttacking, so a rest or a running attack
    /// skips them; the reposition branch does not check it.
    /// </summary>
    void HandleBossMainLogic() {
        float distance = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        if (waitingTimer > 0) { //Waiting for spears to break
            waitingTimer -= Time.deltaTime;
            return;
        }

        // Nothing moves or attacks between TeleportToCenter and TeleportOut.
        if (isTeleporting) {
            return;
        }

        if (isChargingAttack) { //Currently Charge Attacking
            if (chargeAttackCount < chargeAttacks) {
                if (isRightCharge) {
                    // Sweeps at 35 units per second until past x = -25, then snaps to that edge at
                    // the target's height, flips and heads back; reaching 25 does the same in
                    // mirror. With chargeAttacks at 2, the boss goes right to left, then left to
                    // right.
                    if (enemyBase.transform.position.x > -25f) {
                        enemyBase.transform.Translate(enemyBase.GetDirection() * 35f * Time.deltaTime);
                    } else {
                        chargeAttackCount++;
                        isRightCharge = false;
                        enemyBase.transform.position = new Vector3(-25f, enemyBase.Target.position.y, enemyBase.transform.position.z);
                        enemyBase.DoFlip();
                    }
                } else {
                    if (enemyBase.transform.position.x < 25f) {
                        enemyBase.transform.Translate(enemyBase.GetDirection() * 35f * Time.deltaTime);
                    } else {
                        chargeAttackCount++;
                        isRightCharge = true;
                        enemyBase.transform.position = new Vector3(25f, enemyBase.Target.position.y, enemyBase.transform.position.z);
                        enemyBase.DoFlip();
                    }
                }
            } else if (chargeAttackCount == chargeAttacks) {
                //Downward Attack
                if (!chargingEndDoOnce) {
                    chargingEndDoOnce = true;
                    // Flips only if the last sweep left isRightCharge false; with two sweeps it
                    // ends true, so no flip happens.
                    if (!isRightCharge) {
                        enemyBase.DoFlip();
                    }
                    enemyBase.otherAnimators[0].gameObject.SetActive(true);
                    enemyBase.otherAnimators[1].gameObject.SetActive(false);
                    enemyBase.otherAnimators[0].SetTrigger("Downward Thrust");
                    // Appears directly above the target at y = 25; downwardChargeCounter restarts
                    // so that AttackEnded can count the thrust's end events.
                    enemyBase.transform.position = new Vector3(enemyBase.Target.position.x, 25f, enemyBase.transform.position.z);
                    downwardChargeCounter = 0;
                }

                if (enemyBase.grounded && !hasBeenGrounded) {
                    hasBeenGrounded = true;
                }

                // Falls at 45 units per second until grounded is seen once; hasBeenGrounded
                // latches, so later frames with grounded false do not resume the fall.
                if (!hasBeenGrounded) {
                    enemyBase.transform.Translate(new Vector3(0, -45f * Time.deltaTime, 0));
                }
            }
        } else if (canChargeAttack && HasFinishedAttacking() && chargeAttackEnabled) { //Preparing Charge Attack
            // Widens the clamp to x within 30 and max y 30 once per charge, so the boss can climb
            // to 25 and sweep to the edges; Timers clears doOnceInitializeCharging when the next
            // charge becomes available.
            if (!doOnceInitializeCharging) {
                doOnceInitializeCharging = true;
                enemyBase.enemyData.clampMinPosition = new Vector2(-30f, enemyBase.enemyData.clampMinPosition.y);
                enemyBase.enemyData.clampMaxPosition = new Vector2(30f, 30f);
            }
            if (enemyBase.transform.position.y < 25f) {
                enemyBase.transform.Translate(new Vector3(0, enemyBase.moveSpeed * Time.deltaTime, 0));
            } else {
                canChargeAttack = false;
                enemyBase.otherAnimators[0].gameObject.SetActive(false);
                enemyBase.otherAnimators[1].gameObject.SetActive(true);
                // Starts the first sweep from the right edge at the target's height, switching
                // from the first animator object to the second.
                enemyBase.transform.position = new Vector3(25f, enemyBase.Target.position.y, enemyBase.transform.position.z);
                enemyBase.otherAnimators[1].SetTrigger("Spear Thrust");
                chargeAttackCount = 0;
                chargingEndDoOnce = false;
                isRightCharge = true;
                isChargingAttack = true;
                hasBeenGrounded = false;
            }

        } else if (canAttack && HasFinishedAttacking()) { //Not charge attacking
            // Walks toward the target until within 5 units, then slashes; resetting
            // attackCancelTimer gives the next melee opening its full 3 seconds.
            if (distance > 5f) {
                enemyBase.MoveTowardsTarget();
            } else {
                canAttack = false;
                attackCancelTimer = 0f;
                enemyBase.otherAnimators[0].SetTrigger("Slash Right");
            }
        } else if (canReposition) {
            // Teleports to the mirrored x at height 10.5, for example from x = 6 to x = -6.
            canReposition = false;
            TeleportToCenter(new Vector3(-enemyBase.transform.position.x, 10.5f, 0f));
        } else if (canDiagonalSpear && HasFinishedAttacking() && diagonalSpearsEnabled) {
            canDiagonalSpear = false;
            // Diagonal mode makes TeleportOut trigger spear rain at the centre, and index 4 routes
            // SummonSpears to SummonSpearsPattern1.
            diagonalSpears = true;
            spearIndex = 4;
            TeleportToCenter(new Vector3(0f, 10.5f, 0f));
        } else if (canSummonSpears && HasFinishedAttacking() && summonSpearsEnabled) {
            canSummonSpears = false;
            InitializeSummonSpears();
        } else if (canSpearSpread && HasFinishedAttacking() && spearSpreadEnabled) {
            canSpearSpread = false;
            enemyBase.otherAnimators[0].SetTrigger("Spear Spread");
        } else if (canSpearFront && HasFinishedAttacking() && spearFrontEnabled) {
            canSpearFront = false;
            enemyBase.otherAnimators[0].SetTrigger("Front Spears");
        } else if (!enemyBase.Attack) {
            // With nothing else ready, backs away when the target is within 8 units and the boss
            // is below y = 15.
            if (distance < 8f && enemyBase.transform.position.y < 15f) {
                enemyBase.AvoidTarget();
                return;
            } 
        }
    }

    /// <summary>
    /// Places numberOfFrontSpears pooled front spears at random integer points, with x from -18 to
    /// 17 and y from 0 to 12, each at least 2.5 units from those already placed. A point that is
    /// too close is redrawn by stepping i back, so the loop ends only after all 12 are placed.
    /// </summary>
    void SummonSpearsFront() {
        frontSpearPositions.Clear();
        for (int i = 0; i < numberOfFrontSpears; i++) {
            Vector3 frontSpearPosition = new Vector2(Random.Range(-18, 18), Random.Range(0, 13));
            bool isTooClose = false;

            foreach (Vector3 spearPosition in frontSpearPositions) {
                float distance = Vector2.Distance(frontSpearPosition, spearPosition);
                if (distance < 2.5f) {
                    isTooClose = true;
                    break;
                }
            }

            if (isTooClose) {
                i--;
                continue;
            }

            GameObject holySpear = enemyBase.objectPooler.GetObject("Holy Spear Front");
            EnemyAttackCollider attack = holySpear.GetComponent<EnemyAttackCollider>();
            // Sets the owner only when the pooled collider has none, leaving any earlier
            // assignment in place.
            if (!attack.enemyBase) {
                attack.enemyBase = enemyBase;
            }
            holySpear.transform.position = frontSpearPosition;
            holySpear.SetActive(true);

            frontSpearPositions.Add(frontSpearPosition);
        }
    }

    /// <summary>
    /// Handler for custom event 0; dispatches on spearIndex and then plays one spawn sound whatever
    /// the pattern.
    /// </summary>
    void SummonSpears() {
        if (spearIndex == 0) {
            SummonSpearsPattern2();
        } else if (spearIndex == 1) {
            SummonSpearsPattern3();
        } else if (spearIndex == 2) {
            SummonSpearsPattern4();
        } else if (spearIndex == 3) {
            SummonSpearsPattern5();
        } else if (spearIndex == 4) {
            SummonSpearsPattern1();
        }
        enemyBase.PlayRoundRobinAudio(7);
    }

    /// <summary>
    /// Draws 0 to 6 and folds 4, 5 and 6 onto 1, 2 and 3, so index 0 has a 1 in 7 chance and 1, 2
    /// and 3 each have 2 in 7; the spawn itself happens in SummonSpears when custom event 0 fires.
    /// </summary>
    void InitializeSummonSpears() {
        spearIndex = Random.Range(0, 7);
        if (spearIndex == 4) {
            spearIndex = 1;
        } else if (spearIndex == 5) {
            spearIndex = 2;
        } else if (spearIndex == 6) {
            spearIndex = 3;
        } else if (spearIndex == 7) {
            spearIndex = 4;
        }
        enemyBase.otherAnimators[0].SetTrigger("Spear Rain");
    }

    /// <summary>
    /// Points the camera at otherTargets[1] for one second (UnrestrictedTimers then returns it to
    /// Target) and fires four mirrored pairs of diagonal spears. Pairs start at x = ±6, y = 17 and
    /// step out by 3 and down by 2, ending at ±15, 11; warning markers sit 2 above the target's
    /// height at each x.
    /// </summary>
    void SummonSpearsPattern1() {
        enemyBase.cameraController.targetTransofrm = enemyBase.cameraController.otherTargets[1];
        changeCamFinishedOnce = false;
        changeCamTimer = 1f;

        int xRange = 6;
        int yRange = 17;
        for (int i = 0; i < 4; i++) {
            enemyBase.SpawnProjectileMarker(4f, new Vector3(xRange, enemyBase.Target.position.y + 2f, 0), true);
            enemyBase.SpawnProjectileMarker(4f, new Vector3(-xRange, enemyBase.Target.position.y + 2f, 0), true);
            SummonSpear(new Vector3(xRange, yRange, 0), 135f);
            SummonSpear(new Vector3(-xRange, yRange, 0), -135f);

            xRange += 3;
            yRange -= 2;
        }
    }

    /// <summary>
    /// Spawns rows at 90 degrees from x = 18, at y = 16, 13, 10, 7, 4 and 1, skipping one of the
    /// first two rows and one of rows 3 and 4, so four spears fire. Markers are placed 3 units
    /// right of the target at each row's height.
    /// </summary>
    void SummonSpearsPattern2() {
        int xRange = 18;
        int yRange = 16;

        int randomIgnore1 = Random.Range(0, 2);
        int randomIgnore2 = Random.Range(3, 5);
        for (int i = 0; i < 6; i++) {
            if (i != randomIgnore1 && i != randomIgnore2) {
                enemyBase.SpawnProjectileMarkerSide(4f, new Vector3(enemyBase.Target.position.x + 3f, yRange, 0), true);
                SummonSpear(new Vector3(xRange, yRange, 0), 90f);
            }
            yRange -= 3;
        }
    }

    /// <summary>
    /// Mirror of SummonSpearsPattern2: spears start from x = -18 at 270 degrees, rows run from y =
    /// 15 down to 0, and markers sit 3 units left of the target.
    /// </summary>
    void SummonSpearsPattern3() {
        int xRange = -18;
        int yRange = 15;

        int randomIgnore1 = Random.Range(0, 2);
        int randomIgnore2 = Random.Range(3, 5);
        for (int i = 0; i < 6; i++) {
            if (i != randomIgnore1 && i != randomIgnore2) {
                enemyBase.SpawnProjectileMarkerSide(4f, new Vector3(enemyBase.Target.position.x - 3f, yRange, 0), false);
                SummonSpear(new Vector3(xRange, yRange, 0), 270f);
            }
            yRange -= 3;
        }
    }

    /// <summary>
    /// Lays 18 columns from x = -18 to 16 in steps of 2, with spears at y = 0 and angle 0, and
    /// markers at y = 7. The first three skip indices are rerolled until they are distinct within 3
    /// to 7, and the fourth lies in 9 to 14, so the loop leaves four gaps and fires 14 spears.
    /// </summary>
    void SummonSpearsPattern4() {
        int x = -18;

        int randomIgnore1 = Random.Range(3, 8);
        int randomIgnore2 = Random.Range(3, 8);
        int randomIgnore3 = Random.Range(3, 8);
        int randomIgnore4 = Random.Range(9, 15);
        int randomIgnore5 = Random.Range(9, 15);
        int randomIgnore6 = Random.Range(9, 15);

        while (randomIgnore2 == randomIgnore1 || randomIgnore2 == randomIgnore3) {
            randomIgnore2 = Random.Range(3, 8);
        }

        while (randomIgnore3 == randomIgnore1 || randomIgnore3 == randomIgnore2) {
            randomIgnore3 = Random.Range(3, 8);
        }

        while (randomIgnore4 == randomIgnore5 || randomIgnore4 == randomIgnore6) {
            randomIgnore4 = Random.Range(9, 15);
        }

        while (randomIgnore5 == randomIgnore4 || randomIgnore5 == randomIgnore6) {
            randomIgnore5 = Random.Range(9, 15);
        }

        while (randomIgnore6 == randomIgnore4 || randomIgnore5 == randomIgnore6) {
            randomIgnore6 = Random.Range(9, 15);
        }

        for (int i = 0; i < 18; i++) {
            if (i != randomIgnore1 && i != randomIgnore2 && i != randomIgnore3 && i != randomIgnore4) {
                enemyBase.SpawnProjectileMarker(4f, new Vector3(x, 7f, 0), false);
                SummonSpear(new Vector3(x, 0, 0), 0f);
            }
            x += 2;
        }
    }

    /// <summary>
    /// Same column layout and gaps as SummonSpearsPattern4, but spears start at y = 20 at 180
    /// degrees, and the markers pass true instead of false.
    /// </summary>
    void SummonSpearsPattern5() {
        int x = -18;

        int randomIgnore1 = Random.Range(3, 8);
        int randomIgnore2 = Random.Range(3, 8);
        int randomIgnore3 = Random.Range(3, 8);
        int randomIgnore4 = Random.Range(9, 15);
        int randomIgnore5 = Random.Range(9, 15);
        int randomIgnore6 = Random.Range(9, 15);

        while (randomIgnore2 == randomIgnore1 || randomIgnore2 == randomIgnore3) {
            randomIgnore2 = Random.Range(3, 8);
        }

        while (randomIgnore3 == randomIgnore1 || randomIgnore3 == randomIgnore2) {
            randomIgnore3 = Random.Range(3, 8);
        }

        while (randomIgnore4 == randomIgnore5 || randomIgnore4 == randomIgnore6) {
            randomIgnore4 = Random.Range(9, 15);
        }

        while (randomIgnore5 == randomIgnore4 || randomIgnore5 == randomIgnore6) {
            randomIgnore5 = Random.Range(9, 15);
        }

        while (randomIgnore6 == randomIgnore4 || randomIgnore5 == randomIgnore6) {
            randomIgnore6 = Random.Range(9, 15);
        }

        for (int i = 0; i < 18; i++) {
            if (i != randomIgnore1 && i != randomIgnore2 && i != randomIgnore3 && i != randomIgnore4) {
                enemyBase.SpawnProjectileMarker(4f, new Vector3(x, 7f, 0), true);
                SummonSpear(new Vector3(x, 20f, 0), 180f);
            }
            x += 2;
        }
    }

    /// <summary>
    /// Fires twelve spears from projectilePositions 0 to 11, in pairs that share an angle or use
    /// mirrored ones; the enemy needs at least twelve entries there.
    /// </summary>
    void SummonSpearsSpread() {
        SummonSpear(enemyBase.projectilePositions[0].position, 90f);
        SummonSpear(enemyBase.projectilePositions[1].position, 270f);

        SummonSpear(enemyBase.projectilePositions[2].position, -135f);
        SummonSpear(enemyBase.projectilePositions[3].position, 135f);

        SummonSpear(enemyBase.projectilePositions[4].position, 180f);
        SummonSpear(enemyBase.projectilePositions[5].position, 180f);

        SummonSpear(enemyBase.projectilePositions[6].position, 90f);
        SummonSpear(enemyBase.projectilePositions[7].position, 270f);

        SummonSpear(enemyBase.projectilePositions[8].position, -45f);
        SummonSpear(enemyBase.projectilePositions[9].position, 45f);

        SummonSpear(enemyBase.projectilePositions[10].position, 0f);
        SummonSpear(enemyBase.projectilePositions[11].position, 0f);
    }

    /// <summary>
    /// Takes a portal, a spear and a mask from the pool, rotates all three to angle, and offsets
    /// the spear and mask from the portal using a per-angle table, with the mask further out.
    /// Angles not in the table leave both offsets at zero.
    /// </summary>
    void SummonSpear(Vector3 pos, float angle) {
        GameObject lightningPortal = enemyBase.objectPooler.GetObject("Spear Portal");

        GameObject holySpear = enemyBase.objectPooler.GetObject("Holy Spear");
        GameObject spearMask = enemyBase.objectPooler.GetObject("Spear Mask");
        EnemyProjectile lightProjectile = holySpear.GetComponent<EnemyProjectile>();
        lightProjectile.enemyBase = enemyBase;
        lightProjectile.objectPooler = enemyBase.objectPooler;

        lightningPortal.transform.position = pos;
        lightningPortal.transform.eulerAngles = new Vector3(0f, 0f, angle);
        holySpear.transform.eulerAngles = new Vector3(0f, 0f, angle);
        spearMask.transform.eulerAngles = new Vector3(0f, 0f, angle);

        float holySpearPosX = 0f;
        float holySpearPosY = 0f;
        float spearMaskPosX = 0f;
        float spearMaskPosY = 0f;

        if (angle == 135f) {
            holySpearPosX = 1.6f;
            spearMaskPosX = 2.1f;
            holySpearPosY = 1.6f;
            spearMaskPosY = 2.1f;
        } else if (angle == -135f) {
            if (pos.x > 0) {
                holySpearPosX = -1.6f;
                holySpearPosY = 1.6f;
                spearMaskPosX = -2.1f;
                spearMaskPosY = 2.1f;
            } else {
                holySpearPosX = 1.6f;
                holySpearPosY = 1.6f;
                spearMaskPosX = 2.1f;
                spearMaskPosY = 2.1f;
            }
        } else if (angle == 90f) {
            holySpearPosX = 2f;
            holySpearPosY = 0.23f;
            spearMaskPosX = 3f;
            spearMaskPosY = 0.23f;
        }
        else if (angle == 270f) {
            if (pos.x > 0) {
                holySpearPosX = -2f;
                holySpearPosY = 0f;
                spearMaskPosX = -3f;
                spearMaskPosY = 0f;
            } else {
                holySpearPosX = -2f;
                holySpearPosY = 0f;
                spearMaskPosX = -3f;
                spearMaskPosY = 0f;
            }
        } else if (angle == 0f) {
            holySpearPosX = 0f;
            holySpearPosY = -2f;
            spearMaskPosX = 0f;
            spearMaskPosY = -2.9f;
        } else if (angle == 180f) {
            holySpearPosX = 0f;
            holySpearPosY = 2.23f;
            spearMaskPosX = 0;
            spearMaskPosY = 3.23f;
        } else if (angle == 45f) {
            holySpearPosX = 1.6f;
            holySpearPosY = -1.6f;
            spearMaskPosX = 2.1f;
            spearMaskPosY = -2.1f;
        } else if (angle == -45f) {
            if (pos.x > 0) {
                holySpearPosX = -1.6f;
                holySpearPosY = -1.6f;
                spearMaskPosX = -2.1f;
                spearMaskPosY = -2.1f;
            } else {
                holySpearPosX = 1.6f;
                holySpearPosY = -1.6f;
                spearMaskPosX = 2.1f;
                spearMaskPosY = -2.1f;
            }
        }

        // Offsets are added when pos.x > 0 or angle > 0; otherwise the x offset is subtracted.
        // Example: the left spear of SummonSpearsPattern1 at (-6, 17) with angle -135 takes the
        // 1.6 branch and lands at (-7.6, 18.6), with its mask at (-8.1, 19.1).
        if (pos.x > 0) {
            holySpear.transform.position = new Vector3(pos.x + holySpearPosX, pos.y + holySpearPosY, 0f);
            spearMask.transform.position = new Vector3(pos.x + spearMaskPosX, pos.y + spearMaskPosY, 0f);
        } else {
            if (angle > 0) {
                holySpear.transform.position = new Vector3(pos.x + holySpearPosX, pos.y + holySpearPosY, 0f);
                spearMask.transform.position = new Vector3(pos.x + spearMaskPosX, pos.y + spearMaskPosY, 0f);
            } else {
                holySpear.transform.position = new Vector3(pos.x - holySpearPosX, pos.y + holySpearPosY, 0f);
                spearMask.transform.position = new Vector3(pos.x - spearMaskPosX, pos.y + spearMaskPosY, 0f);
            }

        }

        spearMask.SetActive(true);
        holySpear.SetActive(true);
        lightningPortal.SetActive(true);
    }

    /// <summary>
    /// Arms a teleport: stores the destination, starts the 0.3 second delay and clears
    /// doTeleportOnce, so UnrestrictedTimers calls TeleportOut once the delay runs out. Hiding the
    /// main animator object and setting isTeleporting halts HandleBossMainLogic until then.
    /// </summary>
    void TeleportToCenter(Vector3 teleportPosition) {
        newTeleportPosition = teleportPosition;
        teleportTimer = 0.3f;
        doTeleportOnce = false;
        enemyBase.PlayRoundRobinAudio(12);

        // For the Archer, PlayerProjectile children of the enemy, inactive ones included, are
        // returned to their pool, so they do not move along with it.
        if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer) {
            var oldArrows = enemyBase.GetComponentsInChildren<PlayerProjectile>(true);
            foreach (var oldArrow in oldArrows) {
                oldArrow.DestroyPooledObject();
            }
        }

        enemyBase.SpawnDecalAtPosition("Angel Teleport Out", enemyBase.transform.position);
        enemyBase.otherAnimators[0].gameObject.SetActive(false);
        isTeleporting = true;
    }

    /// <summary>
    /// Completes the teleport: clears Attack, moves to the stored position and shows animator 0
    /// instead of animator 1. Diagonal mode triggers spear rain at once; otherwise waitingTimer
    /// starts the 2 second pause.
    /// </summary>
    void TeleportOut() {
        enemyBase.Attack = false;

        enemyBase.SpawnDecalAtPosition("Angel Teleport In", newTeleportPosition);
        enemyBase.transform.position = newTeleportPosition;

        enemyBase.otherAnimators[0].gameObject.SetActive(true);
        enemyBase.otherAnimators[1].gameObject.SetActive(false);
        enemyBase.PlayRoundRobinAudio(13);
        if (diagonalSpears) {
            enemyBase.otherAnimators[0].SetTrigger("Spear Rain");
            diagonalSpears = false;
        } else {
            waitingTimer = waitingDuration;
        }

        isTeleporting = false;
    }

    /// <summary>
    /// When health reaches 0 percent while isDamaged is set, cancels pending slash and spear rain
    /// triggers, flinches, stops movement, and moves the music and UI to the next phase. Example: 0
    /// of 400 gives 0 and triggers this; 1 of 400 gives 0.25 and does not.
    /// </summary>
    void HandleRemainingHealth() {
        if (enemyBase.isDamaged) {
            float percentageHealth = 0.0f;
            float currHealth = enemyBase.currentHealth;
            float maxHealth = enemyBase.maxHealth;

            //** Getting the percentage of remaining health
            percentageHealth = ((float)currHealth / (float)maxHealth) * 100f;

            if (percentageHealth <= 0f) {
                enemyBase.otherAnimators[0].ResetTrigger("Slash Right");
                enemyBase.otherAnimators[0].ResetTrigger("Spear Rain");
                enemyBase.otherAnimators[0].SetTrigger("Flinch");
                enemyBase.ZeroVelocity();
                enemyBase.PlayRoundRobinAudio(18);
                enemyBase.battleMusicManager.ChangePhase(2);
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    /// <summary>
    /// Counts down the rest, then advances each cooldown: a timer grows while its flag is false,
    /// and once it reaches its cooldown it resets to zero and sets the flag. With
    /// summonSpearCooldown at 1.2, spear rain reopens after 1.2 seconds of counted time.
    /// </summary>
    void Timers() {
        if (attackRest) {
            if (attackRestTimer > 0f) {
                attackRestTimer -= Time.deltaTime;
            } else {
                attackRest = false;
                enemyBase.enemyData.attackRest = false;
            }
        }

        // During a rest the cooldowns pause, unless the post-teleport wait is running.
        if (attackRest && waitingTimer <= 0f) {
            return;
        }

        if (!canSummonSpears) {
            if (summongSpearTimer < summonSpearCooldown) {
                summongSpearTimer += Time.deltaTime;
            } else {
                summongSpearTimer = 0f;
                canSummonSpears = true;
            }
        }

        // The charge cooldown also stops while a charge is running, so its 8 seconds count from
        // the charge's end.
        if (!canChargeAttack && !isChargingAttack) {
            if (chargeAttackTimer < chargeAttackCooldown) {
                chargeAttackTimer += Time.deltaTime;
            } else {
                chargeAttackTimer = 0f;
                doOnceInitializeCharging = false;
                canChargeAttack = true;
            }
        }

        if (!canSpearSpread) {
            if (spearSpreadTimer < spearSpreadCooldown) {
                spearSpreadTimer += Time.deltaTime;
            } else {
                spearSpreadTimer = 0f;
                canSpearSpread = true;
            }
        }

        if (!canSpearFront) {
            if (spearFrontTimer < spearFrontCooldown) {
                spearFrontTimer += Time.deltaTime;
            } else {
                spearFrontTimer = 0f;
                canSpearFront = true;
            }
        }

        if (!canAttack) {
            if (attackTimer < attackCooldown) {
                attackTimer += Time.deltaTime;
            } else {
                attackTimer = 0f;
                canAttack = true;
            }
        }

        // Reposition time accrues only while the boss is at or below y = 7, so hovering higher
        // never earns another teleport.
        if (!canReposition) {
            if (enemyBase.transform.position.y <= 7f) {
                if (repositionTimer < repositionCooldown) {
                    repositionTimer += Time.deltaTime;
                } else {
                    repositionTimer = 0f;
                    canReposition = true;
                }
            }
        }

        if (!canDiagonalSpear) {
            if (diagonalSpearsTimer < diagonalSpearsCooldown) {
                diagonalSpearsTimer += Time.deltaTime;
            } else {
                diagonalSpearsTimer = 0f;
                canDiagonalSpear = true;
            }
        }
    }

    /// <summary>
    /// Runs even during attacks and flinches: restores the camera after pattern 1, calls
    /// TeleportOut once the delay ends, and withdraws a melee opening not used within
    /// attackCancelLimit.
    /// </summary>
    void UnrestrictedTimers() {
        if (changeCamTimer > 0f) {
            changeCamTimer -= Time.deltaTime;
        } else {
            // changeCamFinishedOnce makes the camera reset happen once per SummonSpearsPattern1
            // call rather than every frame.
            if (!changeCamFinishedOnce) {
                changeCamFinishedOnce = true;
                enemyBase.cameraController.targetTransofrm = enemyBase.Target;
            }
        }

        if (teleportTimer > 0f) {
            teleportTimer -= Time.deltaTime;
        } else {
            if (!doTeleportOnce) {
                doTeleportOnce = true;
                TeleportOut();
            }
        }

        if (canAttack) {
            if (attackCancelTimer < attackCancelLimit) {
                attackCancelTimer += Time.deltaTime;
            } else {
                attackCancelTimer = 0f;
                canAttack = false;
            }
        }
    }

    /// <summary>
    /// True only when no attack is flagged on the enemy and no rest is running.
    /// </summary>
    bool HasFinishedAttacking() {
        if (!enemyBase.Attack && !attackRest) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Moves horizontally and sets the walking animator bools for forward walking.
    /// </summary>
    void MoveTowards() {
        enemyBase.MoveHorizontal();

        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        enemyBase.MyAnim.SetBool("IsWalking", true);
    }

    /// <summary>
    /// Starts a rest of attackRestCooldown seconds, for example 0.4 on Nightmare; Timers counts it
    /// down, and HasFinishedAttacking blocks new moves until it ends.
    /// </summary>
    void Rest() {
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

}
