/*
 * Runs the wolf boss's first pattern. Enter sets movement clamp bounds around a level centre, then
 * scales health, damage, pounce force and timings for the chosen difficulty. Each frame,
 * HandleBossMainLogic picks frost breath, pounce, backing away while resting, approach or idle, in
 * that priority. Timers and UnrestrictedTimers manage when attacks are ready and how long
 * readiness lasts. Every EvEndAttack starts a rest through Rest. The two custom event slots start
 * the breath particles and toggle the breathing flag, and while that flag is set the wolf only
 * moves away from the target.
 */
using UnityEngine;
using System.Collections.Generic;

public class WolfPattern1 : IEnemyState {
    /* Wolf doesn't jump at all. When it comes fighting distance to the player, it pounces
     * and strikes, and breathes frost when the player is close. While resting after an attack
     * and the player is close, it walks backwards. */

    private EnemyBase enemyBase;
    private bool attackRest;
    private float attackRestTimer;
    /// <summary>
    /// Set by Rest at each attack end. While it counts down, Timers holds the attack and breath
    /// cooldowns.
    /// </summary>
    private float attackRestCooldown = 1f;

    private int numberOfFrontSpears = 12;
    private List<Vector3> frontSpearPositions = new List<Vector3>();

    // For Boss
    private bool canAttack;
    /// <summary>
    /// Counts up to attackCooldown while canAttack is false; when it gets there, canAttack becomes
    /// true and this resets to 0.
    /// </summary>
    private float attackTimer;
    /// <summary>
    /// Counts how long a pounce has stayed ready. It is reset to 0 when a pounce fires or when
    /// readiness lapses.
    /// </summary>
    private float attackCancelTimer;
    private bool canFrostBreath;
    /// <summary>
    /// Counts up to frostBreathCooldown, which is 2. Heroic starts it at 1.5 and Nightmare at 1.3,
    /// so the first breath is ready sooner.
    /// </summary>
    private float frostBreathTimer;
    private float attackCooldown = 1f;
    private float attackCancelLimit = 3f; // after this amount of seconds, drop the readiness to attack
    private float frostBreathCooldown = 2f;
    private float waitingDuration = 2f;
    private float waitingTimer;
    /// <summary>
    /// Delay before the wolf walks away or approaches. The idle branch sets it to 0.2 seconds.
    /// </summary>
    private float waitBeforeAvoidTimer;

    /// <summary>
    /// Toggled by custom event slot 1. While true, the wolf only moves away from the target.
    /// </summary>
    private bool isFrostBreathing;

    private bool isHubBattle;
    private float zeroLevel;
    private float minXLevel;
    private float maxXLevel;

    private float tempMoveSpeedHolder;
    private Animator levelPlatformAnimator;

    // Heroic overrides
    // 1. wolf.MyAnim.speed = 1.3;
    // 2. wolf.attackCooldown = 0.75f;
    // 3. wolf.attackRestCooldown = 0.65f;
    // 4. wolf.frostBreathTimer = 1.5f;
    // 5. wolf.currentHealth x 1.5f;
    // 6. wolf.minDamage, wolf.maxDamage x 1.3f;
    // 7. wolf.moveSpeed = 4.5f;
    // 8. wolf.customForces[0].x += 100;
    // Nightmare overrides
    // 1. wolf.MyAnim.speed = 1.35;
    // 2. wolf.attackCooldown = 0.65f;
    // 3. wolf.attackRestCooldown = 0.4f;
    // 4. wolf.frostBreathTimer = 1.3f;
    // 5. wolf.currentHealth x 1.75f;
    // 6. wolf.minDamage, wolf.maxDamage x 1.4f;
    // 7. wolf.moveSpeed = 5f;
    // 8. wolf.customForces[0].x += 200;

    public void Enter(EnemyBase enemyBase) {
        this.enemyBase = enemyBase;

        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;
        // Two slots: index 0 starts the breath particles and index 1 flips isFrostBreathing.
        enemyBase.EvCustomEvents = new System.Action[2];
        enemyBase.EvCustomEvents[0] += EnableFrostBreath;
        enemyBase.EvCustomEvents[1] += ToggleFrostBreathing;

        // Only when a level manager exists. Example: in the hub, zeroLevel is -26, so the X clamp
        // runs from -42 to -10; elsewhere it runs from -16 to 16.
        if (enemyBase.levelManager != null) {
            if (enemyBase.levelManager.isHub) {
                zeroLevel = -26f;
                enemyBase.enemyData.clampMinPosition = new Vector2(zeroLevel - 16f, enemyBase.enemyData.clampMinPosition.y);
                enemyBase.enemyData.clampMaxPosition = new Vector2(zeroLevel + 16f, enemyBase.enemyData.clampMaxPosition.y);
            }
            else {
                zeroLevel = 0f;
                enemyBase.enemyData.clampMinPosition = new Vector2(zeroLevel - 16f, enemyBase.enemyData.clampMinPosition.y);
                enemyBase.enemyData.clampMaxPosition = new Vector2(zeroLevel + 16f, enemyBase.enemyData.clampMaxPosition.y);
            }

            // Example: min and max are zeroLevel ± 24, which gives -50 and -2 in the hub.
            minXLevel = zeroLevel - 24f;
            maxXLevel = zeroLevel + 24f;
        }

        float hpIncrease = 0F;
        float dmgIncrease = 0F;

        // Heroic & Nightmare overrides
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic) {
            hpIncrease = 1.5f;
            dmgIncrease = 1.3f;
            attackRestCooldown = 0.65f;
            enemyBase.currentHealth *= hpIncrease;
            // maxHealth copies the scaled health, so the health ratio starts at 100%.
            enemyBase.maxHealth = enemyBase.currentHealth;
            for (int i = 0; i < enemyBase.phaseHPs.Length; i++) {
                // Phase thresholds are multiplied by the same factor, so their fractions of full
                // health stay the same.
                enemyBase.phaseHPs[i] *= hpIncrease;
            }
            // Adds to the X force of the first custom force, and Nightmare adds 200. The addition
            // builds on the existing value, so entering again adds once more.
            enemyBase.customForces[0].x += 100;
            enemyBase.minDamage *= dmgIncrease;
            enemyBase.maxDamage *= dmgIncrease;
            enemyBase.MyAnim.speed = 1.3f;
            enemyBase.moveSpeed = 4.5f;
            attackCooldown = 0.75f;
            frostBreathTimer = 1.5f;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare) {
            hpIncrease = 1.75f;
            dmgIncrease = 1.4f;
            attackRestCooldown = 0.4f;
            enemyBase.currentHealth *= hpIncrease;
            enemyBase.maxHealth = enemyBase.currentHealth;
            for (int i = 0; i < enemyBase.phaseHPs.Length; i++) {
                enemyBase.phaseHPs[i] *= hpIncrease;
            }
            enemyBase.customForces[0].x += 200;
            enemyBase.minDamage *= dmgIncrease;
            enemyBase.maxDamage *= dmgIncrease;
            enemyBase.MyAnim.speed = 1.35f;
            enemyBase.moveSpeed = 5f;
            attackCooldown = 0.65f;
            frostBreathTimer = 1.3f;
        }
        else {
            // Any difficulty other than Heroic or Nightmare still scales health and damage by 1.2
            // and adds 100 to the pounce force.
            hpIncrease = 1.2f;
            dmgIncrease = 1.2f;
            enemyBase.currentHealth *= hpIncrease;
            enemyBase.maxHealth = enemyBase.currentHealth;
            for (int i = 0; i < enemyBase.phaseHPs.Length; i++) {
                enemyBase.phaseHPs[i] *= hpIncrease;
            }
            enemyBase.customForces[0].x += 100;
            enemyBase.minDamage *= dmgIncrease;
            enemyBase.maxDamage *= dmgIncrease;
            enemyBase.MyAnim.speed = 1.2f;
            enemyBase.moveSpeed = 4f;
        }


        // Runs after all scaling and force changes above.
        enemyBase.AdjustEnemyStats();
    }

    public void Execute() {
        // While the target is dead, the logic, phase check and timers all stop.
        if (enemyBase.TargetController.isDead) {
            return;
        }
        HandleBossMainLogic();
        HandleRemainingHealth();

        // Cooldowns pause during attacks and flinches; UnrestrictedTimers below does not.
        if (!enemyBase.Attack && !enemyBase.Flinch) {
            Timers();
        }

        UnrestrictedTimers();
    }

    void AttackEntered() {
    }

    /// <summary>
    /// Every attack end, whether pounce or breath, starts a rest.
    /// </summary>
    void AttackEnded() {
        Rest();
    }

    public void Exit() {
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;
        enemyBase.EvCustomEvents[0] -= EnableFrostBreath;
        enemyBase.EvCustomEvents[1] -= ToggleFrostBreathing;
    }

    public void OnTriggerEnter(Collider2D other) {
    }

    private void HandleBossMainLogic() {
        float distance = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        // While waitingTimer is positive, this method only counts it down and no branch runs.
        if (waitingTimer > 0f) {
            waitingTimer -= Time.deltaTime;
        }
        else {
            // Highest priority: during a breath the wolf moves away from the target horizontally.
            if (isFrostBreathing) {
                enemyBase.AvoidTargetHorizontaly();
            }
            else if (canFrostBreath && HasFinishedAttacking() && distance <= 8f) {
                // The flag is cleared before the trigger fires, so the breath starts only once
                // until Timers re-arms it.
                canFrostBreath = false;
                enemyBase.MyAnim.SetTrigger("Breath");
            }
            else if (canAttack && HasFinishedAttacking()) {
                // A ready pounce first closes the distance. Within 8 units it fires, and readiness
                // plus the lapse timer reset.
                if (distance > 8f) {
                    MoveTowards();
                }
                else {
                    canAttack = false;
                    attackCancelTimer = 0;
                    enemyBase.MyAnim.SetTrigger("Pounce");
                }
            }
            else if (attackRest && distance < 8f) {
                // When a rest starts within 8 units, the wolf waits for waitBeforeAvoidTimer to
                // run out and then walks backwards away from the target.
                if (waitBeforeAvoidTimer > 0f) {
                    waitBeforeAvoidTimer -= Time.deltaTime;
                }
                else {
                    enemyBase.AvoidTargetHorizontaly();
                    enemyBase.MyAnim.SetBool("IsWalkingBack", true);
                    enemyBase.MyAnim.SetBool("IsWalking", false);
                }
            }
            else if (distance > 6f && !enemyBase.Attack) // When far away team, move forward
            {
                // Example: with a target 7 units away and no attack ready, this branch approaches
                // after the 0.2-second delay the idle branch set.
                if (waitBeforeAvoidTimer > 0f) {
                    waitBeforeAvoidTimer -= Time.deltaTime;
                }
                else {
                    MoveTowards();
                }
            }
            else {
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                enemyBase.MyAnim.SetBool("IsWalking", false);
                // Reached within 6 units with nothing ready. The wolf stands still and re-arms the
                // 0.2-second delay used by the branches above.
                waitBeforeAvoidTimer = 0.2f;
            }
        }
    }

    private void HandleRemainingHealth() {
        if (enemyBase.isDamaged) {
            float changePhaseAt = 0;
            float hpValue = enemyBase.currentHealth;
            float hpMaxValue = enemyBase.maxHealth;

            // Example: at 0 of 1500 health the ratio is 0 and the phase change fires. It repeats
            // on every frame while isDamaged holds at zero or below.
            changePhaseAt = ((hpValue / hpMaxValue) * 100);
            if (changePhaseAt <= 0) {
                // Horizontal velocity is stopped and vertical velocity is kept, so a falling wolf
                // still lands.
                enemyBase.MyRigidbody2D.velocity = new Vector2(0, enemyBase.MyRigidbody2D.velocity.y);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.ResetTrigger("StartRun");
                enemyBase.MyAnim.ResetTrigger("Howl");
                enemyBase.MyAnim.ResetTrigger("Pounce");
                enemyBase.MyAnim.ResetTrigger("Breath");
                enemyBase.MyAnim.SetTrigger("Flinch");
                // Indexes 0 to 2 are stopped, so otherParticleSystems needs at least three
                // entries.
                enemyBase.otherParticleSystems[0].Stop();
                enemyBase.otherParticleSystems[1].Stop();
                enemyBase.otherParticleSystems[2].Stop();
                enemyBase.PlayRoundRobinAudio(5);
                enemyBase.battleMusicManager.ChangePhase(1); // Phase 1 Music
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    private void Timers() {
        if (attackRest) {
            if (attackRestTimer > 0) {
                attackRestTimer -= Time.deltaTime;
            }
            else {
                attackRest = false;
                enemyBase.enemyData.attackRest = false;
            }
        }

        // While resting with no waiting timer running, the cooldowns below stay frozen.
        if (attackRest && waitingTimer <= 0f) {
            return;
        }

        if (!canAttack) {
            // Example: with attackCooldown 1, a pounce is ready about one second of non-attacking,
            // non-resting time after it was used or lapsed.
            if (attackTimer < attackCooldown) {
                attackTimer += Time.deltaTime;
            }
            else {
                attackTimer = 0;
                canAttack = true;
            }
        }

        if (!canFrostBreath) {
            // When the breath comes ready, the timer goes back to 0, so each later breath waits
            // the full frostBreathCooldown.
            if (frostBreathTimer < frostBreathCooldown) {
                frostBreathTimer += Time.deltaTime;
            }
            else {
                frostBreathTimer = 0;
                canFrostBreath = true;
            }
        }

    }

    private void UnrestrictedTimers() {
        if (canAttack) {
            // Readiness lapses after 3 seconds without a pounce; the attack cooldown then starts
            // over in Timers.
            if (attackCancelTimer < attackCancelLimit) {
                attackCancelTimer += Time.deltaTime;
            }
            else {
                attackCancelTimer = 0;
                canAttack = false;
            }
        }
    }

    private bool HasFinishedAttacking() {
        // True only when no attack animation is running and no rest is active.
        if (!enemyBase.Attack && !attackRest) {
            return true;
        }
        return false;
    }

    private void MoveTowards() {
        // The walk-back flag is cleared so the forward walk animation can play.
        enemyBase.MoveHorizontal();
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        enemyBase.MyAnim.SetBool("IsWalking", true);
    }

    private void Rest() {
        // Each call restarts the rest from the full cooldown.
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

    private void EnableFrostBreath() {
        // A positive facing direction plays particle system 2; otherwise system 1 plays.
        if (enemyBase.GetDirection().x > 0) {
            enemyBase.otherParticleSystems[2].Play();
        }
        else {
            enemyBase.otherParticleSystems[1].Play();
        }
    }

    private void ToggleFrostBreathing() {
        // Each call flips the flag, so custom event slot 1 must fire once at the start of a breath
        // and once at its end.
        isFrostBreathing = !isFrostBreathing;
    }
}
