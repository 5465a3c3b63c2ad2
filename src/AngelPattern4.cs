/*
 * Runs one phase of the angel boss fight as an IEnemyState, with Execute called every frame
 * between Enter and Exit. Each frame, HandleBossMainLogic picks one action by fixed priority: walk
 * in and thrust, teleport to the mirrored x position, spear rain, giant spears, or back away.
 * Timers refill the cooldown flags, but only while the boss is neither attacking nor flinching.
 * UnrestrictedTimers always runs and finishes delayed teleports and camera handover. Enter
 * subscribes handlers to the EnemyBase end-attack and custom events. Those handlers spawn the
 * pooled spears and start the post-attack rest.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class AngelPattern4 : IEnemyState
{
    /// <summary>
    /// Assigned in Enter and dereferenced by every other method, so Enter must run before Execute
    /// or any event handler.
    /// </summary>
    private EnemyBase enemyBase;

    #region event regions

    //spawn
    private float attackRestCooldown = 1.5f;
    /// <summary>
    /// True from the end of an attack until attackRestTimer runs out. While set,
    /// HasFinishedAttacking returns false and Timers stops refilling cooldowns.
    /// </summary>
    private bool attackRest;
    private float attackRestTimer;

    //summonspears
    private float summonSpearCooldown = 3f;
    private bool canSummonSpears;
    private float summongSpearTimer;
    /// <summary>
    /// Picks which spear-rain layout SummonSpears spawns. Only 0 to 3 are handled;
    /// InitializeSummonSpears sets it.
    /// </summary>
    private int spearIndex;
    private bool diagonalSpears;
    private bool summonSpearsEnabled;

    //summongiantspear
    private float giantSpearCooldown = 2f;
    private bool canGiantSpear;
    private float giantSpearTimer;
    private bool giantSpearEnabled;

    //attacking
    private float attackCooldown = 1.5f;
    /// <summary>
    /// Longest time, in seconds, that canAttack may stay true while the boss walks toward the
    /// target. After that, UnrestrictedTimers clears canAttack.
    /// </summary>
    private float attackCancelLimit = 3f;
    private bool canAttack;
    private float attackTimer;
    private float attackCancelTimer;

    //camera
    private float changeCamTimer;
    private bool changeCamFinishedOnce;

    //teleport
    private float teleportTimer;
    private Vector3 newTeleportPosition;
    /// <summary>
    /// Starts true so UnrestrictedTimers does nothing until TeleportToCenter clears it and sets
    /// teleportTimer.
    /// </summary>
    private bool doTeleportOnce = true;
    /// <summary>
    /// Set from TeleportToCenter until TeleportOut, and blocks every action in HandleBossMainLogic
    /// for that span.
    /// </summary>
    private bool isTeleporting;

    //repositions
    private float repositionCooldown = 5f;
    private float repositionTimer;
    /// <summary>
    /// Starts true in Enter, and canAttack starts false, so the first action after entering is a
    /// teleport.
    /// </summary>
    private bool canReposition;

    //waiting
    private float waitingTimer;
    private float waitingDuration = 2f;

    //once
    private bool doOncePattern4Init;
    private Animator levelPlatformAnimator;

    #endregion

    private List<Vector3> frontSpearPositions = new List<Vector3>();

    public AngelPattern4() {
    }

    /// <summary>
    /// Initialize references and events to current enemy base.
    /// </summary>
    /// <param name="enemyBase"></param>
    public void Enter(EnemyBase enemyBase) {
        // Cached before the subscriptions below so the handlers can use it as soon as an event
        // fires.
        this.enemyBase = enemyBase;

        //Add events
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;
        // Custom event slots 0 and 3 drive the two spear summons. Exit removes these same four
        // handlers, so the two lists must stay paired.
        enemyBase.EvCustomEvents[0] += SummonSpears;
        enemyBase.EvCustomEvents[3] += SummonGiantSpears;

        // Harder difficulties shorten the rest and cooldowns and raise move speed. Heroic keeps
        // the default 3 second spear-rain cooldown.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic) {
            attackRestCooldown = 0.75f;
            attackCooldown = 1f;
            summonSpearCooldown = 3f;
            giantSpearCooldown = 1.5f;
            enemyBase.moveSpeed = 3.5f;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare) {
            attackRestCooldown = 0.4f;
            attackCooldown = 0.85f;
            summonSpearCooldown = 2f;
            giantSpearCooldown = 1f;
            enemyBase.moveSpeed = 4f;
        }
        else {
            enemyBase.moveSpeed = 3f;
        }

        enemyBase.flipDisabled = false;
        summonSpearsEnabled = true;
        giantSpearEnabled = true;
        canReposition = true;

        // Fades out the first level reference animator as the phase begins.
        enemyBase.levelAnimatorReferenceObject.levelReferenceAnimators[0].SetTrigger("Fade Out");
        enemyBase.PlayRoundRobinAudioNoPitchChange(21);

        enemyBase.otherColliders[0].enabled = true;
        enemyBase.otherColliders[1].enabled = true;
    }

    /// <summary>
    /// Called every frame to execute any needed states.
    /// </summary>
    public void Execute() {
        // Once the target is dead, all logic and all timers freeze, including the pending teleport
        // and the camera handover.
        if (enemyBase.TargetController.isDead)
            return;

        HandleBossMainLogic();
        HandleRemainingHealth();

        // Cooldowns only advance outside attacks and flinches, so an attack animation delays the
        // next action by its own length.
        if (!enemyBase.Attack && !enemyBase.Flinch)
            Timers();

        UnrestrictedTimers();
    }

    private void AttackEntered() {
    }

    /// <summary>
    /// Called when attack animation has ended.
    /// </summary>
    private void AttackEnded() {
        Rest();
    }

    /// <summary>
    /// Clear events before existing source.
    /// </summary>
    public void Exit() {
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;
        enemyBase.EvCustomEvents[0] -= SummonSpears;
        enemyBase.EvCustomEvents[3] -= SummonGiantSpears;
    }

    /// <summary>
    /// Called when a source colliding with this source.
    /// </summary>
    /// <param name="other"></param>
    public void OnTriggerEnter(Collider2D other) {

    }

    private void HandleBossMainLogic() {
        // Measured once per frame and used both for the approach-or-thrust choice and the
        // back-away check.
        float distanceFromTarget = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        //waiting timer makes the boss unable to act
        if (waitingTimer > 0f) {
            // A positive waitingTimer skips every action branch this frame. Nothing in this phase
            // sets it, so it stays at zero.
            waitingTimer -= Time.deltaTime;
            return;
        }
        else {
            //teleport makes the boss unable to do any actions here
            if (isTeleporting)
                return;

            // The thrust has top priority once its cooldown is ready and no attack or rest is
            // active. The boss walks until it is within 7 units, then thrusts.
            if (canAttack && HasFinishedAttacking()) {
                if (distanceFromTarget > 7f) {
                    enemyBase.MoveTowardsTarget();

                    //walk animation
                    enemyBase.otherAnimators[1].SetBool("IsWalking", true);
                    enemyBase.otherAnimators[1].SetBool("IsWalkingBack", false);
                }
                else {
                    // Clearing canAttack here ends the approach. Resetting the cancel timer gives
                    // the next approach a full 3 seconds.
                    canAttack = false;
                    attackCancelTimer = 0f;

                    enemyBase.otherAnimators[1].SetTrigger("Spear Thrust 2");
                }
            }
            else if (canReposition) {
                canReposition = false;
                // Teleports to the x mirrored across zero at a fixed height. For example, a boss
                // at x = 6 lands at (-6, 1.13).
                TeleportToCenter(new Vector3(-enemyBase.transform.position.x, 1.13f));
            }
            else if (canSummonSpears && HasFinishedAttacking() && summonSpearsEnabled) {
                canSummonSpears = false;

                // Clearing the flag first restarts the spear-rain cooldown in Timers.
                InitializeSummonSpears();
            }
            else if (canGiantSpear && HasFinishedAttacking() && giantSpearEnabled) {
                canGiantSpear = false;

                enemyBase.otherAnimators[1].SetTrigger("Summon Giant Spear");
            }
            else {
                // Fallback when nothing is ready. The boss backs away if the target is within 8
                // units and the boss is below y 15; otherwise both walk bools are cleared so it
                // idles.
                if (!enemyBase.Attack && distanceFromTarget < 8f && enemyBase.transform.position.y < 15f) {
                    enemyBase.AvoidTarget();

                    //walk animation
                    enemyBase.otherAnimators[1].SetBool("IsWalking", false);
                    enemyBase.otherAnimators[1].SetBool("IsWalkingBack", true);
                }
                else {
                    //walk animation
                    enemyBase.otherAnimators[1].SetBool("IsWalking", false);
                    enemyBase.otherAnimators[1].SetBool("IsWalkingBack", false);
                }
            }
        }
    }

    private void HandleRemainingHealth() {
        if (enemyBase.isDamaged) {
            float p = 0;
            float health = enemyBase.currentHealth;
            float max = enemyBase.maxHealth;
            // Health as a percentage, for example 120 of 600 gives 20. Only zero or less takes
            // action below.
            p = (health / max) * 100;

            // At zero health, any queued thrust trigger is reset and walking stops, so no thrust
            // starts and the walk animation ends at death.
            if (p <= 0f) {
                enemyBase.otherAnimators[1].ResetTrigger("Spear Thrust");
                enemyBase.otherAnimators[1].SetBool("IsWalking", false);
                enemyBase.otherAnimators[1].SetBool("IsWalkingBack", false);
            }
        }
    }

    private void Timers() {
        //attack rest timers that forces the boss to rest before doing other actions
        if (attackRest) {
            // Counts the rest down. When it expires, it also clears the attackRest flag on
            // enemyData.
            if (attackRestTimer > 0f) {
                attackRestTimer -= Time.deltaTime;
            }
            else {
                attackRest = false;
                enemyBase.enemyData.attackRest = false;
            }
        }

        //lets boss act only after a pause
        if (attackRest && waitingTimer <= 0f)
            return;

        //summonspears timer
        if (!canSummonSpears) {
            // Counts up to the cooldown and then raises the flag. For example, with a 3 second
            // cooldown at 60 fps, that takes about 180 frames.
            if (summongSpearTimer < summonSpearCooldown) {
                summongSpearTimer += Time.deltaTime;
            }
            else {
                summongSpearTimer = 0f;
                canSummonSpears = true;
            }
        }

        //giantspear timer
        if (!canGiantSpear) {
            if (giantSpearTimer < giantSpearCooldown) {
                giantSpearTimer += Time.deltaTime;
            }
            else {
                giantSpearTimer = 0f;
                canGiantSpear = true;
            }
        }

        if (!canAttack) {
            if (attackTimer < attackCooldown) {
                attackTimer += Time.deltaTime;
            }
            else {
                attackTimer = 0f;
                canAttack = true;
            }
        }

        // The reposition cooldown only advances while the boss is at or below y 7. Above that
        // height, no new teleport can become ready.
        if (!canReposition) {
            if (enemyBase.transform.position.y <= 7f) {
                if (repositionTimer < repositionCooldown) {
                    repositionTimer += Time.deltaTime;
                }
                else {
                    repositionTimer = 0f;
                    canReposition = true;
                }
            }
        }
    }

    /// <summary>
    /// Runs every frame regardless of attack or flinch, so teleports and the approach limit keep
    /// their timing during animations.
    /// </summary>
    private void UnrestrictedTimers() {
        //timer before the camera target is transferred to the player
        if (changeCamTimer > 0f) {
            changeCamTimer -= Time.deltaTime;
        }
        else {
            // changeCamTimer is never set here, so this runs on the first frame and hands the
            // camera to the target once.
            if (!changeCamFinishedOnce) {
                changeCamFinishedOnce = true;
                enemyBase.cameraController.targetTransofrm = enemyBase.Target;
            }
        }

        //timer before the boss teleports out
        if (teleportTimer > 0f) {
            teleportTimer -= Time.deltaTime;
        }
        else {
            // Fires TeleportOut once, 0.3 seconds after TeleportToCenter. The flag stops repeat
            // calls while teleportTimer stays at or below zero.
            if (!doTeleportOnce) {
                doTeleportOnce = true;
                TeleportOut();
            }
        }

        //cancel movetowards if exceeded time limit
        if (canAttack) {
            // Limits how long canAttack stays true. If the boss cannot close within 3 seconds, the
            // approach is dropped and the attack cooldown restarts.
            if (attackCancelTimer < attackCancelLimit) {
                attackCancelTimer += Time.deltaTime;
            }
            else {
                attackCancelTimer = 0f;
                canAttack = false;
            }
        }
    }

    /// <summary>
    /// True only when no attack animation is running and the post-attack rest is over.
    /// </summary>
    private bool HasFinishedAttacking() {
        if (!enemyBase.Attack && !attackRest)
            return true;

        return false;
    }

    private void MoveTowards() {
        enemyBase.MoveHorizontal();

        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        enemyBase.MyAnim.SetBool("IsWalking", true);
    }

    /// <summary>
    /// Starts attack rest timer when stateEnd was called.
    /// </summary>
    private void Rest() {
        // Called through AttackEnded when EvEndAttack fires. Timers then counts this rest down
        // before cooldowns resume.
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

    private void SummonSpears() {
        // Spawns the layout picked by the most recent InitializeSummonSpears call, then plays the
        // summon sound.
        if (spearIndex == 0) {
            SummonSpearsPattern2();
        }
        else if (spearIndex == 1) {
            SummonSpearsPattern3();
        }
        else if (spearIndex == 2) {
            SummonSpearsPattern4();
        }
        else if (spearIndex == 3) {
            SummonSpearsPattern5();
        }

        enemyBase.PlayRoundRobinAudio(7);
    }

    /// <summary>
    /// Picks a layout and triggers the spear-rain animation on the first extra animator.
    /// </summary>
    private void InitializeSummonSpears() {

        //This is for easy pattern switching
        spearIndex = Random.Range(0, 7);
        // Random.Range with ints excludes its upper bound, so values 0 to 6 come out. Remapping 4,
        // 5 and 6 to 1, 2 and 3 gives layout 0 a 1 in 7 chance and layouts 1 to 3 a 2 in 7 chance
        // each.
        if (spearIndex == 4) {
            spearIndex = 1;
        }
        else if (spearIndex == 5) {
            spearIndex = 2;
        }
        else if (spearIndex == 6) {
            spearIndex = 3;
        }
        else if (spearIndex == 7) {
            spearIndex = 4;
        }

        // The spears themselves spawn later, when custom event 0 calls SummonSpears.
        enemyBase.otherAnimators[0].SetTrigger("Spear Rain");
    }

    /// <summary>
    /// Fires spears from portals at x 18 on six rows at y 16, 13, 10, 7, 4 and 1. One row from the
    /// top two and one from the fourth and fifth are left open, so four spears spawn.
    /// </summary>
    private void SummonSpearsPattern2() {
        int startX = 18;
        int startY = 16;
        int cue = Random.Range(0, 2);
        int cue2 = Random.Range(3, 5);
        for (int i = 0; i < 6; i++) {
            if (i != cue && i != cue2) {
                // Each spear gets a warning marker placed 3 units to the right of the target's
                // current x at the same row height.
                enemyBase.SpawnProjectileMarkerSide(4f, new Vector3(enemyBase.Target.position.x + 3f, startY), true);
                SummonSpear(new Vector3(startX, startY), 90f);
            }
            startY -= 3;
        }
    }

    /// <summary>
    /// Mirror of pattern 2 from x -18, with rows at y 15, 12, 9, 6, 3 and 0 and a 270 degree angle.
    /// </summary>
    private void SummonSpearsPattern3() {
        int startX = -18;
        int startY = 15;
        int cue = Random.Range(0, 2);
        int cue2 = Random.Range(3, 5);
        for (int i = 0; i < 6; i++) {
            if (i != cue && i != cue2) {
                enemyBase.SpawnProjectileMarkerSide(4f, new Vector3(enemyBase.Target.position.x - 3f, startY), false);

                SummonSpear(new Vector3(startX, startY), 270f);
            }
            startY -= 3;
        }
    }

    /// <summary>
    /// Fires spears upward from eighteen columns at y 0, with x running from -18 to 16 in steps of
    /// 2.
    /// </summary>
    private void SummonSpearsPattern4() {
        int startX = -18;
        int cue1 = Random.Range(3, 8);
        int cue2 = Random.Range(3, 8);
        int cue3 = Random.Range(3, 8);
        int cue4 = Random.Range(9, 15);
        int cue5 = Random.Range(9, 15);
        int cue6 = Random.Range(9, 15);

        // These loops make cue1 to cue3 three different columns from 3 to 7.
        while (cue2 == cue1 || cue2 == cue3)
            cue2 = Random.Range(3, 8);

        while (cue3 == cue1 || cue3 == cue2)
            cue3 = Random.Range(3, 8);

        while (cue4 == cue5 || cue4 == cue6)
            cue4 = Random.Range(9, 15);

        while (cue5 == cue4 || cue5 == cue6)
            cue5 = Random.Range(9, 15);

        while (cue6 == cue4 || cue5 == cue6)
            cue6 = Random.Range(9, 15);

        for (int i = 0; i < 18; i++) {
            // Only cue1 to cue4 open gaps: three columns from 3 to 7 and one from 9 to 14. That
            // leaves 14 spears.
            if (i != cue1 && i != cue2 && i != cue3 && i != cue4) {
                enemyBase.SpawnProjectileMarker(4f, new Vector3(startX, 7f), false);

                SummonSpear(new Vector3(startX, 0f), 0f);
            }
            startX += 2;
        }
    }

    /// <summary>
    /// Same column layout as pattern 4, but the portals sit at y 20 and fire downward at 180
    /// degrees.
    /// </summary>
    private void SummonSpearsPattern5() {
        int startX = -18;
        int cue1 = Random.Range(3, 8);
        int cue2 = Random.Range(3, 8);
        int cue3 = Random.Range(3, 8);
        int cue4 = Random.Range(9, 15);
        int cue5 = Random.Range(9, 15);
        int cue6 = Random.Range(9, 15);

        while (cue2 == cue1 || cue2 == cue3)
            cue2 = Random.Range(3, 8);

        while (cue3 == cue1 || cue3 == cue2)
            cue3 = Random.Range(3, 8);

        while (cue4 == cue5 || cue4 == cue6)
            cue4 = Random.Range(9, 15);

        while (cue5 == cue4 || cue5 == cue6)
            cue5 = Random.Range(9, 15);

        while (cue6 == cue4 || cue5 == cue6)
            cue6 = Random.Range(9, 15);

        for (int i = 0; i < 18; i++) {
            if (i != cue1 && i != cue2 && i != cue3 && i != cue4) {
                enemyBase.SpawnProjectileMarker(4f, new Vector3(startX, 7f), true);

                SummonSpear(new Vector3(startX, 20f), 180f);
            }
            startX += 2;
        }
    }

    /// <summary>
    /// Places a pooled portal at pos, with the spear and mask offset along the firing angle. All
    /// three are configured before SetActive, so they appear already placed.
    /// </summary>
    private void SummonSpear(Vector3 pos, float angle) {
        GameObject portal = enemyBase.objectPooler.GetObject("Spear Portal");
        GameObject spear = enemyBase.objectPooler.GetObject("Holy Spear");
        GameObject mask = enemyBase.objectPooler.GetObject("Spear Mask");

        // The projectile gets its owner and pool before activation.
        EnemyProjectile enemyP = spear.GetComponent<EnemyProjectile>();
        enemyP.enemyBase = enemyBase;
        enemyP.objectPooler = enemyBase.objectPooler;

        portal.transform.position = pos;
        portal.transform.eulerAngles = new Vector3(0f, 0f, angle);

        spear.transform.eulerAngles = new Vector3(0f, 0f, angle);
        mask.transform.eulerAngles = new Vector3(0f, 0f, angle);

        float sX = 0f;
        float sY = 0f;

        float mX = 0f;
        float mY = 0f;

        //angles
        if (angle == 135f) {
            // The spear offset (sX, sY) and mask offset (mX, mY) point away from the portal along
            // its angle. The mask sits further out than the spear.
            sX = 1.6f;
            mX = 2.1f;

            sY = 1.6f;
            mY = 2.1f;
        }
        else if (angle == -135f) {
            if (pos.x > 0f) {
                sX = -1.6f;
                sY = 1.6f;

                mX = -2.1f;
                mY = 2.1f;
            }
            else {
                sX = 1.6f;
                sY = 1.6f;

                mX = 2.1f;
                mY = 2.1f;
            }
        }
        else if (angle == 90f) {
            sX = 2f;
            sY = 0.23f;

            mX = 3f;
            mY = 0.23f;
        }
        else if (angle == 270) {
            if (pos.x > 0) {
                sX = -2f;
                sY = 0f;

                mX = -3f;
                mY = 0f;
            }
            else {
                sX = -2f;
                sY = 0f;

                mX = -3f;
                mY = 0f;
            }
        }
        else if (angle == 0f) {
            sX = 0f;
            sY = -2f;

            mX = 0f;
            mY = -2.9f;
        }
        else if (angle == 180f) {
            sX = 0f;
            sY = 2.23f;

            mX = 0f;
            mY = 3.23f;
        }
        else if (angle == 45f) {
            sX = 1.6f;
            sY = -1.6f;

            mX = 2.1f;
            mY = -2.1f;
        }
        else if (angle == -45f) {
            if (pos.x > 0) {
                sX = -1.6f;
                sY = -1.6f;

                mX = -2.1f;
                mY = -2.1f;
            }
            else {
                sX = 1.6f;
                sY = -1.6f;

                mX = 2.1f;
                mY = -2.1f;
            }
        }

        // For x 18 at angle 90, the spear lands at (20, y + 0.23) and the mask at (21, y + 0.23).
        if (pos.x > 0) {
            spear.transform.position = new Vector3(pos.x + sX, pos.y + sY, 0f);
            mask.transform.position = new Vector3(pos.x + mX, pos.y + mY, 0f);
        }
        else {
            // For x at or below zero, positive angles add the offsets. Zero or negative angles
            // subtract the x offsets, so for angle 0 only the y offsets apply.
            if (angle > 0f) {
                spear.transform.position = new Vector3(pos.x + sX, pos.y + sY, 0f);
                mask.transform.position = new Vector3(pos.x + mX, pos.y + mY, 0f);
            }
            else {
                spear.transform.position = new Vector3(pos.x - sX, pos.y + sY, 0f);
                mask.transform.position = new Vector3(pos.x - mX, pos.y + mY, 0f);
            }
        }

        // Activation order is mask, then spear, then portal.
        mask.SetActive(true);
        spear.SetActive(true);
        portal.SetActive(true);
    }

    /// <summary>
    /// Starts a two-step teleport. The destination is stored, and UnrestrictedTimers calls
    /// TeleportOut 0.3 seconds later. isTeleporting stops other actions in between.
    /// </summary>
    private void TeleportToCenter(Vector3 teleportPosition) {
        newTeleportPosition = teleportPosition;

        teleportTimer = 0.3f;
        doTeleportOnce = false;
        enemyBase.PlayRoundRobinAudio(12);

        // For the archer, projectile components under the boss, including inactive ones, are
        // returned to their pool before it vanishes.
        if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer) {
            PlayerProjectile[] arrows = enemyBase.GetComponentsInChildren<PlayerProjectile>(true);

            foreach (PlayerProjectile arrow in arrows) {
                arrow.DestroyPooledObject();
            }
        }

        enemyBase.SpawnDecalAtPosition("Angel Teleport Out", enemyBase.transform.position);
        // Before the first teleport completes, the first extra animator's object is hidden; after
        // that, the second one is hidden.
        if (!doOncePattern4Init) {
            enemyBase.otherAnimators[0].gameObject.SetActive(false);
        }
        else {
            enemyBase.otherAnimators[1].gameObject.SetActive(false);
        }

        isTeleporting = true;
    }

    /// <summary>
    /// Finishes the teleport by clearing Attack, placing a teleport-in decal and moving the boss to
    /// the stored position. It also shows the second extra animator and hides the first.
    /// </summary>
    private void TeleportOut() {
        enemyBase.Attack = false;

        enemyBase.SpawnDecalAtPosition("Angel Teleport In", newTeleportPosition);

        enemyBase.transform.position = newTeleportPosition;
        enemyBase.otherAnimators[0].gameObject.SetActive(false);
        enemyBase.otherAnimators[1].gameObject.SetActive(true);

        enemyBase.PlayRoundRobinAudio(13);
        // The first completed teleport turns on gravity at scale 5 and marks the phase start as
        // done, which changes what TeleportToCenter hides afterward.
        if (!doOncePattern4Init) {
            doOncePattern4Init = true;
            enemyBase.MyRigidbody2D.gravityScale = 5;
        }

        isTeleporting = false;
    }

    /// <summary>
    /// Spawns eleven pooled giant spears, each with a custom marker that lives 3 seconds.
    /// </summary>
    private void SummonGiantSpears() {
        GameObject[] giantSpears = new GameObject[11];
        GameObject[] markers = new GameObject[11];
        ProjectileMarker[] pm = new ProjectileMarker[11];
        int posX = -18;
        bool g = false;

        // Tracing posX gives -18, -9, 0, 9 and 18 for i 0 to 4, then 27 for i 5, then -15, -6, 3,
        // 12 and 21 for i 6 to 10.
        for (int i = 0; i < 11; i++) {
            giantSpears[i] = enemyBase.objectPooler.GetObject("Giant Spear");

            markers[i] = enemyBase.objectPooler.GetObject("Projectile Marker");
            pm[i] = markers[i].GetComponent<ProjectileMarker>();
            pm[i].isCustomSpawnedMarker = true;
            pm[i].InitializeLifetime(3f);

            // The first five spears rise from the floor at y 0.6, each tilted by a random angle
            // from -45 to 44 degrees, matched by its marker at y 1.
            if (i < 5) {
                float angle = Random.Range(-45, 45);
                pm[i].InitializePosition(new Vector3(posX, 1f));
                pm[i].transform.eulerAngles = new Vector3(0f, 0f, angle);

                giantSpears[i].transform.position = new Vector3(posX, 0.6f);
                giantSpears[i].transform.eulerAngles = new Vector3(0f, 0f, angle);
            }
            else {
                // The remaining six hang from y 8 and point down at 135 to 224 degrees, with
                // markers at y 7.
                float angle = Random.Range(135, 225);
                pm[i].InitializePosition(new Vector3(posX, 7f));
                if (angle >= 135f && angle <= 225f) {
                    pm[i].transform.eulerAngles = new Vector3(0f, 0f, angle);
                }
                else {
                    pm[i].transform.eulerAngles = new Vector3(0f, 0f, -angle);
                }

                giantSpears[i].transform.position = new Vector3(posX, 8f);
                giantSpears[i].transform.eulerAngles = new Vector3(0f, 0f, angle);
            }

            EnemyAttackCollider enemyAtt = giantSpears[i].GetComponentInChildren<EnemyAttackCollider>(true);
            enemyAtt.enemyBase = enemyBase;

            giantSpears[i].SetActive(true);
            markers[i].SetActive(true);

            enemyBase.PlayRoundRobinAudio(2);

            // After the sixth spear, posX is reset to -24, so the ceiling row continues from -15
            // after the 9 added below.
            if (i == 5 && !g) {
                g = true;
                posX = -24;
            }

            // Spears in each row are spaced 9 units apart.
            posX += 9;
        }
    }
}
