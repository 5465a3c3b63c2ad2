/*
 * Runs the slime boss's second attack pattern: rain casting is added to the first pattern's
 * shoot-and-jump cycle. Enter sets the rain amount, rain delay, cooldowns and speeds for each
 * difficulty, and it arms rain so that casting comes first. Each frame, HandleBossLogic picks
 * rain, jump, shoot, approach or avoidance in that order. Cooldowns advance only outside attacks
 * and flinches. A separate timer runs every frame and ends a jump that the EvEndJump event never
 * finished. EvEndAttack clears the rain-casting flag, which unblocks shooting.
 */
using DG.Tweening;
using UnityEngine;

public class SlimeBossPattern2 : IEnemyState {
    /* SlimeBoss casts a spell that drops rain objects from the sky whenever its cooldown allows.
     * In between it shoots at the player 3 times, then jumps towards the other side of the map
     * and rests before attacking again. */

    EnemyBase enemyBase;
    /// <summary>
    /// Becomes true in Timers once makeRainTimer reaches makeRainCooldown; the rain branch clears
    /// it when casting starts.
    /// </summary>
    bool canMakeRain;
    bool enableMakeRain;
    float makeRainCooldown = 5f;
    float makeRainTimer;
    bool canShoot = true;
    bool attackRest;
    bool isJumping;
    float shootCooldown = 1f;
    float shootTimer;
    int shootCounter;
    /// <summary>
    /// True from the start of a rain cast until the next EvEndAttack. While set, shooting is
    /// blocked but the jump branch is not.
    /// </summary>
    bool isMakeRain;
    float attackRestCooldown = 1f;
    float attackRestTimer;
    /// <summary>
    /// A fallback countdown started at each jump. If it reaches zero while isJumping is still true,
    /// UnrestrictedTimers calls JumpEnded itself.
    /// </summary>
    float isJumpingFixTimer;
    float waitingTimer;
    bool doWaitingOnce;

    // Heroic overrides
    // 1. enenmyBase.MyAnim.speed = 1.3;
    // 2. shootCooldown = 0.65;
    // 3. makeRainCooldown = 4.2;
    // 4. attackRestCooldown = 0.65;
    // 5. enemyBase.enemyData.makeRainSpawnAmount = 12;
    // 6. enemyBase.enemyData.makeRainDelay = 0.45;
    // 7. enemyBase.moveSpeed = 2.5f;
    // Nightmare overrides
    // 1. enenmyBase.MyAnim.speed = 1.5;
    // 2. shootCooldown = 0.45;
    // 3. makeRainCooldown = 3f;
    // 4. attackRestCooldown = 0.35f;
    // 5. enemyBase.enemyData.makeRainSpawnAmount = 15;
    // 6. enemyBase.enemyData.makeRainDelay = 0.3;
    // 7. enemyBase.moveSpeed = 3f;

    public void Enter(EnemyBase enemyBase) {
        this.enemyBase = enemyBase;

        enemyBase.MyAnim.SetBool("IsWalking", false);
        // EvEndJump and EvEndAttack drive the jump-end and cast-end handling; slot 0 of the new
        // one-slot custom event array triggers the jump push.
        enemyBase.EvEndJump += JumpEnded;
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvCustomEvents = new System.Action[1];
        enemyBase.EvCustomEvents[0] += Jump;

        // Heroic & Nightmare overrides
        // SlimeBoss gets stronger for these modi.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic) {
            // These rain settings are written into the shared enemyData. Unlike the first pattern,
            // no difficulty branch here changes health or damage.
            enemyBase.enemyData.makeRainSpawnAmount = 12;
            enemyBase.enemyData.makeRainDelay = 0.45f;
            attackRestCooldown = 0.65f;
            enemyBase.moveSpeed = 2.5f;
            enemyBase.MyAnim.speed = 1.3f;
            shootCooldown = 0.65f;
            makeRainCooldown = 4.2f;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare) {
            enemyBase.enemyData.makeRainSpawnAmount = 15;
            enemyBase.enemyData.makeRainDelay = 0.3f;
            attackRestCooldown = 0.35f;
            enemyBase.moveSpeed = 3f;
            enemyBase.MyAnim.speed = 1.5f;
            shootCooldown = 0.45f;
            makeRainCooldown = 3f;
        }
        else {
            // Any other difficulty keeps the field defaults for cooldowns and moveSpeed and only
            // sets animation speed and rain settings.
            enemyBase.MyAnim.speed = 1.2f;
            enemyBase.enemyData.makeRainSpawnAmount = 10;
            enemyBase.enemyData.makeRainDelay = 0.5f;
        }      

        // Both flags are set, so the first frame without an attack or rest starts a rain cast
        // before any shot.
        enableMakeRain = true;
        canMakeRain = true;
    }

    public void Execute() {
        HandleBossLogic();
        HandleRemainingHealth();

        if (!enemyBase.Attack && !enemyBase.Flinch) {
            Timers();
        }

        // Runs even during attacks and flinches, so a stuck jump still times out.
        UnrestrictedTimers();
    }

    private void HandleBossLogic() {
        if (enemyBase.TargetController.isDead) {
            return;
        }

        float distance = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        if (enableMakeRain
            && canMakeRain
            && !enemyBase.Attack
            && !attackRest
            && !isJumping) {

            // Set here and cleared only by AttackEnded, so shooting waits for that attack's end
            // event.
            isMakeRain = true;
            enemyBase.MyAnim.SetBool("MakeRain", true);
            enemyBase.MyAnim.ResetTrigger("ShootUp");
            enemyBase.MyAnim.SetTrigger("ShootUp");
            canMakeRain = false;
        }
        else if (shootCounter == 3
            && !enemyBase.Attack
            && !isJumping) {

            isJumping = true;
            // Example: if the jump never raises EvEndJump, after 6 seconds of frames
            // UnrestrictedTimers ends it.
            isJumpingFixTimer = 6f;
            enemyBase.MyAnim.SetBool("IsWalking", false);
            // The IsJump flag is set only when the boss is grounded. Otherwise isJumping still
            // holds, and the 6-second fallback ends the jump.
            if (enemyBase.grounded) {
                enemyBase.MyAnim.SetBool("IsJump", true);
            }
           
        }
        else if (canShoot
            && !enemyBase.Attack
            && !attackRest
            && !isJumping
            && !isMakeRain) {

            // The third shot sets shootCounter to 3, which makes the jump branch fire on a later
            // frame.
            enemyBase.MyAnim.SetBool("IsWalking", false);
            enemyBase.MyAnim.SetTrigger("Shoot");
            shootCounter++;
            canShoot = false;
        }
        else if (distance > 15f) // When far away team, move forward
        {
            enemyBase.MoveHorizontal();
            enemyBase.MyAnim.SetBool("IsWalking", true);
        }
        else if (enemyBase.InAvoidanceRange) {
            float posX = enemyBase.transform.position.x;
            // As in the first pattern, beyond 14 units from x = 0 a one-second retreat starts,
            // calling MoveLeft for positive x and MoveRight otherwise.
            if (posX > 14f || posX < -14 && !doWaitingOnce) {
                if (!doWaitingOnce) {
                    doWaitingOnce = true;
                    waitingTimer = 1f;
                }
            }

            if (waitingTimer > 0) {
                if (enemyBase.transform.position.x > 0) {
                    enemyBase.MoveLeft();
                }
                else {
                    enemyBase.MoveRight();
                }
                waitingTimer -= Time.deltaTime;
            }
            else {
                doWaitingOnce = false;

                // After the retreat, MoveLeft is called when the target has greater x and
                // MoveRight when it has smaller x.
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
        
    }
    
    private void AttackEnded() {
        // Any attack end clears the flag, including the end of a shot, not only the rain cast.
        if (isMakeRain) {
            isMakeRain = false;
        }
    }

    private void JumpEnded()
    {
        // Both EvEndJump and the fallback timer call this, so the animator flags are reset here
        // instead of in the jump branch.
        enemyBase.MyAnim.SetBool("IsJump", false);
        enemyBase.MyAnim.SetBool("FinishedJumping", true);
        shootCounter = 0;
        isJumping = false;
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

    /// <summary>
    /// Removes the jump handlers that Enter added.
    /// </summary>
    public void Exit() {
        enemyBase.EvEndJump -= JumpEnded;
        enemyBase.EvCustomEvents[0] -= Jump;
    }

    public void OnTriggerEnter(Collider2D other) {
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

        // While resting, the rain and shot cooldowns do not advance.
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

    private void UnrestrictedTimers() {
        // Example: isJumpingFixTimer is 6 and frames take 0.02 s. After about 300 frames it
        // reaches 0 or below, and the next frame calls JumpEnded, which clears isJumping and stops
        // this check.
        if (isJumping) {
            if (isJumpingFixTimer > 0) {
                isJumpingFixTimer -= Time.deltaTime;
            }
            else {
                JumpEnded();
            }
        }
    }

    /// <summary>
    /// Custom event slot 0 calls this. The push direction depends on which side of x = 0 the boss
    /// stands.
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
