/*
 * Runs the slime boss's first attack pattern as an IEnemyState: Enter scales health, damage and
 * timing for the chosen difficulty, and Execute runs each frame. Each frame it first picks one
 * action in a fixed priority: jump, shoot, walk toward a far target, or step back when the target
 * is close. It then checks for the phase change and, unless the boss is attacking or flinching,
 * advances the cooldown timers. The boss counts its shots, and after the fourth it jumps. The jump
 * force comes from custom event slot 0 calling Jump, and the EvEndJump handler resets the count
 * and starts a rest.
 */
using DG.Tweening;
using UnityEngine;

public class SlimeBossPattern1 : IEnemyState {
    /* SlimeBoss shoots at the player 4 times, then jumps towards the other side of the map
     * and rests before attacking again. Its stats scale with the chosen difficulty. */

    EnemyBase enemyBase;
    /// <summary>
    /// Becomes true in Timers once makeRainTimer reaches makeRainCooldown, and the rain branch sets
    /// it back to false.
    /// </summary>
    bool canMakeRain;
    bool enableMakeRain;
    float makeRainCooldown = 5f;
    float makeRainTimer;
    /// <summary>
    /// Starts true, so the first shot fires on the first frame the boss is not attacking, resting
    /// or jumping; no distance check applies.
    /// </summary>
    bool canShoot = true;
    bool attackRest;
    bool isJumping;
    float shootCooldown = 1f;
    float shootTimer;
    /// <summary>
    /// Counts shots since the last landing. At 4 the jump branch outranks shooting, and JumpEnded
    /// resets the count to 0.
    /// </summary>
    int shootCounter;
    float attackRestCooldown = 1f;
    float attackRestTimer;
    /// <summary>
    /// Counts down the one-second edge retreat in the avoidance branch; doWaitingOnce stops the
    /// retreat from restarting while it runs.
    /// </summary>
    float waitingTimer;
    bool doWaitingOnce;

    // Heroic overrides
    // 1. enenmyBase.MyAnim.speed = 1.3;
    // 2. shootCooldown = 0.65;
    // 3. makeRainCooldown = 4.2;
    // 4. attackRestCooldown = 0.65;
    // 5. enemyBase.currentHealth x 1.4f;
    // 6. enemyBase.minDamage, enemyBase.maxDamage x 1.3f;
    // 7. enemyBase.moveSpeed = 3.5f;
    // Nightmare overrides
    // 1. enenmyBase.MyAnim.speed = 1.5;
    // 2. shootCooldown = 0.45;
    // 3. makeRainCooldown = 4f;
    // 4. attackRestCooldown = 0.2f;
    // 5. enemyBase.currentHealth x 1.7f;
    // 6. enemyBase.minDamage, enemyBase.maxDamage x 1.8f;
    // 7. enemyBase.moveSpeed = 4f;

    public void Enter(EnemyBase enemyBase) {
        // Stored first because the handlers subscribed below and every later method read this
        // field.
        this.enemyBase = enemyBase;
        enemyBase.MyAnim.SetBool("IsWalking", false);
        enemyBase.EvEndJump += JumpEnded;
        // Assigns a fresh one-slot array, so slot 0 holds only Jump; the animation's custom event
        // at that index is what actually pushes the boss.
        enemyBase.EvCustomEvents = new System.Action[1];
        enemyBase.EvCustomEvents[0] += Jump;

        // These are placeholders; each difficulty branch below assigns its own factors before
        // using them.
        float hpIncrease = 0F;
        float dmgIncrease = 0F;

        // Heroic & Nightmare overrides
        // Slimeboss gets stronger the higher the difficulty level. 
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic) {
            // Example: a boss that enters with currentHealth 1000 ends with 1400, and maxHealth is
            // also set to 1400, so the health ratio starts at 100%.
            hpIncrease = 1.4f;
            dmgIncrease = 1.3f;
            attackRestCooldown = 0.65f;
            enemyBase.currentHealth *= hpIncrease;
            enemyBase.maxHealth = enemyBase.currentHealth;
            // Phase thresholds are scaled by the same factor, so each keeps the same fraction of
            // the scaled health.
            for (int i = 0; i < enemyBase.phaseHPs.Length; i++) {
                enemyBase.phaseHPs[i] *= hpIncrease;
            }
            // The multiplications act on the current values, so entering this state again on the
            // same enemy scales the stats a second time.
            enemyBase.minDamage *= dmgIncrease;
            enemyBase.maxDamage *= dmgIncrease;
            enemyBase.moveSpeed = 3.5f;
            enemyBase.MyAnim.speed = 1.3f;
            shootCooldown = 0.65f;
            makeRainCooldown = 4.2f;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare) {
            hpIncrease = 1.7f;
            dmgIncrease = 1.8f;
            attackRestCooldown = 0.2f;
            enemyBase.currentHealth *= hpIncrease;
            enemyBase.maxHealth = enemyBase.currentHealth;
            for (int i = 0; i < enemyBase.phaseHPs.Length; i++) {
                enemyBase.phaseHPs[i] *= hpIncrease;
            }
            enemyBase.minDamage *= dmgIncrease;
            enemyBase.maxDamage *= dmgIncrease;
            enemyBase.moveSpeed = 4f;
            enemyBase.MyAnim.speed = 1.5f;
            shootCooldown = 0.45f;
            makeRainCooldown = 4f;
        }
        else {
            // Covers every difficulty other than Heroic and Nightmare, with milder scaling and no
            // change to cooldowns or moveSpeed.
            hpIncrease = 1.2f;
            dmgIncrease = 1.1f;
            enemyBase.currentHealth *= hpIncrease;
            enemyBase.maxHealth = enemyBase.currentHealth;
            for (int i = 0; i < enemyBase.phaseHPs.Length; i++) {
                enemyBase.phaseHPs[i] *= hpIncrease;
            }
            enemyBase.minDamage *= dmgIncrease;
            enemyBase.maxDamage *= dmgIncrease;
            enemyBase.MyAnim.speed = 1.2f;
        }


        // Runs after every stat change above, whichever branch was taken.
        enemyBase.AdjustEnemyStats();
    }

    public void Execute() {
        HandleBossLogic();
        HandleRemainingHealth();

        // Cooldowns freeze during attack and flinch animations, so the next shot cannot come ready
        // in the middle of an attack.
        if (!enemyBase.Attack && !enemyBase.Flinch) {
            Timers();
        }
    }

    private void HandleBossLogic() {
        // While the target is dead, no new action starts, but the phase check and the timers in
        // Execute still run.
        if (enemyBase.TargetController.isDead) {
            return;
        }

        float distance = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        if (enableMakeRain
             && canMakeRain
             && !enemyBase.Attack
             && !attackRest
             && !isJumping) {

            enemyBase.MyAnim.SetBool("MakeRain", true);
            enemyBase.MyAnim.ResetTrigger("ShootUp");
            enemyBase.MyAnim.SetTrigger("ShootUp");
            canMakeRain = false;
        }
        else if (shootCounter == 4
            && !enemyBase.Attack
            && !isJumping) {

            // Unlike shooting, this branch does not wait for attackRest. isJumping then blocks
            // every attack branch until JumpEnded clears it.
            isJumping = true;
            enemyBase.MyAnim.SetBool("IsWalking", false);
            enemyBase.MyAnim.SetBool("IsJump", true);

        }
        else if (canShoot
            && !enemyBase.Attack
            && !attackRest
            && !isJumping) {

            // Example: with shootCooldown 1, shots fire about one second apart, so the fourth
            // lands roughly three seconds after the first and arms the jump.
            enemyBase.MyAnim.SetBool("IsWalking", false);
            enemyBase.MyAnim.SetTrigger("Shoot");
            shootCounter++;
            canShoot = false;
        }
        else if (distance > 15f) // When far away team, move forward
        {
            // Only reached when no attack branch fires and the target is more than 15 units away.
            enemyBase.MoveHorizontal();
            enemyBase.MyAnim.SetBool("IsWalking", true);
        }
        else if (enemyBase.InAvoidanceRange) {
            float posX = enemyBase.transform.position.x;
            // Past 14 units from x = 0, a one-second retreat starts, but only if one is not
            // already running.
            if (posX > 14f || posX < -14 && !doWaitingOnce) {
                if (!doWaitingOnce) {
                    doWaitingOnce = true;
                    waitingTimer = 1f;
                }
            }

            // During the retreat, MoveLeft is called while x is positive and MoveRight otherwise,
            // whatever the target's position.
            if (waitingTimer > 0f) {
                if (enemyBase.transform.position.x > 0) {
                    enemyBase.MoveLeft();
                }
                else {
                    enemyBase.MoveRight();
                }
                waitingTimer -= Time.deltaTime;
            }
            else {
                // Cleared here so the next time the boss nears an edge, a new retreat can start.
                doWaitingOnce = false;

                // MoveLeft is called when the target's x is greater and MoveRight when it is
                // smaller. At equal x neither is called, though IsWalking is still set.
                if (enemyBase.Target.transform.position.x > enemyBase.transform.position.x) {
                    enemyBase.MoveLeft();
                }
                else if (enemyBase.Target.transform.position.x < enemyBase.transform.position.x) {
                    enemyBase.MoveRight();
                }
                else {

                }
            }
            enemyBase.MyAnim.SetBool("IsWalking", true);

        }
    }

    private void HandleRemainingHealth() {
        if (enemyBase.isDamaged) {
            float changePhaseAt = 0;
            float hpValue = enemyBase.currentHealth;
            float hpMaxValue = enemyBase.maxHealth;

            // Example: 0 of 1400 health gives 0, and 350 of 1400 gives 25. Only health at or below
            // zero triggers the phase change, and it fires on every frame where isDamaged holds at
            // that level.
            changePhaseAt = ((hpValue / hpMaxValue) * 100);
            if (changePhaseAt <= 0) {
                // Pending attack triggers and jump flags are cleared so no queued shot or jump
                // runs in place of the ChangePhase transition.
                enemyBase.MyAnim.ResetTrigger("Shoot");
                enemyBase.MyAnim.ResetTrigger("Shoot3");
                enemyBase.MyAnim.ResetTrigger("ShootUp");
                enemyBase.MyAnim.SetBool("IsJump", false);
                enemyBase.MyAnim.SetBool("FinishedJumping", true);
                enemyBase.MyAnim.SetBool("MakeRain", false);
                enemyBase.MyAnim.SetTrigger("ChangePhase");
                enemyBase.PlayRoundRobinAudio(10);
                enemyBase.battleMusicManager.ChangePhase(1); // Phase 1 Music
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    /// <summary>
    /// Raised through EvEndJump. It restarts the shot count and starts the rest with the full
    /// attackRestCooldown.
    /// </summary>
    private void JumpEnded()
    {
        shootCounter = 0;
        isJumping = false;
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

    /// <summary>
    /// Removes the handlers Enter added, so a later state does not call into this instance.
    /// </summary>
    public void Exit() {
        enemyBase.EvEndJump -= JumpEnded;
        enemyBase.EvCustomEvents[0] -= Jump;
    }

    public void OnTriggerEnter(Collider2D other) {
    }

    private void Timers() {
        if (attackRest) {
            // The rest counts down by frame time. When it expires, both the local flag and
            // enemyData.attackRest are cleared.
            if (attackRestTimer > 0) {
                attackRestTimer -= Time.deltaTime;
            }
            else {
                attackRest = false;
                enemyBase.enemyData.attackRest = false;
            }
        }

        // While resting, the rain and shoot cooldowns do not advance, so a rest adds to those
        // cooldowns rather than overlapping them.
        if (attackRest) {
            return;
        }

        if (!canMakeRain) {
            if (makeRainTimer < makeRainCooldown) {
                makeRainTimer += Time.deltaTime;
            }
            else {
                canMakeRain = true;
                makeRainTimer = 0;
            }
        }

        // Counts up to shootCooldown, then re-arms the shot and resets the timer to 0 for the next
        // cycle.
        if (!canShoot) {
            if (shootTimer < shootCooldown) {
                shootTimer += Time.deltaTime;
            }
            else {
                canShoot = true;
                shootTimer = 0;
            }
        }
    }

    /// <summary>
    /// Custom event slot 0 calls this during the jump animation. The push direction depends on
    /// which side of x = 0 the boss stands, so it lands on the other half of the map.
    /// </summary>
    void Jump() {
        if (enemyBase.transform.position.x < 0) {
            // 0 is moving RIGHT
            enemyBase.PushUsingCustomForceNoDir(0);
        }
        else {
            // 1 is moving LEFT
            enemyBase.PushUsingCustomForceNoDir(1);
        }
    }
}
