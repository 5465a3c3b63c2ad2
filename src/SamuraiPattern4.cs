/*
 * Runs one boss phase of the samurai as a per-frame state. Enter hooks animation events and scales
 * cooldowns by difficulty. Execute then picks at most one action per frame from a fixed priority
 * chain, and cooldown timers re-arm each ability flag. Attacks start only through animator
 * triggers; the animations call back through EvEnterAttack, EvEndAttack and the indexed custom
 * events, which advance combos, the teleport-cut sequence and lightning strikes. The rest, combo
 * and cut flags are shared by the chooser, the timers and these callbacks, and Exit must remove
 * the same handlers Enter added.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SamuraiPattern4 : IEnemyState {

    EnemyBase enemyBase;
    bool attackRest;
    float attackRestTimer;
    /// <summary>
    /// Seconds of rest after each attack; Enter lowers it to 0.7 on Heroic and 0.3 on Nightmare.
    /// </summary>
    float attackRestCooldown = 1f;

    //Triple attack
    bool canAttackCombo;
    float attackComboCooldown = 1.25f;
    float attackTimer;

    //Jump back
    bool hasAttackCombo;
    float jumpBackCooldown = 1.5f;
    /// <summary>
    /// Counts attack ends inside one combo; AttackEnded closes the combo at 2 when the spin slash
    /// is off, or at 3 when it is on.
    /// </summary>
    int attackComboCounter;
    bool canSpinSlash;
    bool canJumpBack;
    float jumpBackTimer;

    //LightningAttack
    bool canLightningAttack;
    float lightningAttackCooldown = 3f;
    float lightningAttackTimer;

    /// <summary>
    /// Seconds between strikes once a lightning call has started; LightningAttack sets it to 0.3
    /// and LightningAll to 0.5 each time they run.
    /// </summary>
    float lightningAttackDelay = 0.3f;
    float lightningAttackDelayTimer;
    int lightningStrikeCount = 5;
    int lightningStrikeCounter;
    bool startLightningAttack;
    /// <summary>
    /// Strike positions filled by LightningAttack or LightningAll and read by UnrestrictedTimers,
    /// either one per delay or all at once depending on isLightningAll.
    /// </summary>
    List<Vector3> lightningLocationsList;
    bool isLightningAll;
    bool lightningAttackEnabled;

    //Lightning Dive
    bool canLightningDive;
    float lightningDiveCooldown = 4f;
    float lightningDiveTimer;

    bool lightningDiveEnabled;

    //Unlimited cuts
    bool canUnlimitedCuts;
    float unlimitedCutsCooldown = 6f;
    float unlimitedCutsTimer;
    /// <summary>
    /// Attack ends seen during the unlimited-cuts sequence, compared with numberOfCuts to choose
    /// the next side cut, the final downward slash or the end.
    /// </summary>
    int cutCounter;
    bool isUnlimitedCutting;
    /// <summary>
    /// Which of the four teleport positions InitiateCut uses next, cycling 0 to 3.
    /// </summary>
    int cutIndex;
    int numberOfCuts = 5;
    //ZoomOut
    float zoomOutTimer;
    /// <summary>
    /// False only between the end of a cut sequence and the camera target being restored, so the
    /// restore runs once per sequence.
    /// </summary>
    bool doOnceZoomOut = true;
    bool unlimitedCutsEnabled;

    //stealth
    bool isInvisible;
    /// <summary>
    /// Animator speed captured in Enter so the cut sequence, which sets speed to 2, can put it
    /// back.
    /// </summary>
    float startingAnimSpeed;
    
    public void Enter(EnemyBase enemyBase) {
        this.enemyBase = enemyBase;

        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;
        // Animation events fire custom slots 0 to 4; Exit removes exactly these five handlers, so
        // the indices must match in both methods.
        enemyBase.EvCustomEvents[0] += LightningAttack;
        enemyBase.EvCustomEvents[1] += LightningAll;
        enemyBase.EvCustomEvents[2] += LightningDiveTeleport;
        enemyBase.EvCustomEvents[3] += TryRemoveArrows;
        enemyBase.EvCustomEvents[4] += DashOnLightningAttack;



        lightningLocationsList = new List<Vector3>();

        // Difficulty overrides the field defaults, which apply to every other difficulty; for
        // example the combo re-arms after 0.75 s on Nightmare instead of 1.25 s.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic) {
            attackRestCooldown = 0.7f;

            attackComboCooldown = 1f;

            jumpBackCooldown = 1.25f;

            lightningAttackCooldown = 2f;


            lightningDiveCooldown = 3f;

            unlimitedCutsCooldown = 3.5f;
            numberOfCuts = 9;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare) {
            attackRestCooldown = 0.3f;

            attackComboCooldown = 0.75f;

            jumpBackCooldown = 1.25f;

            lightningAttackCooldown = 2f;
            lightningAttackDelay = 0.2f;

            lightningDiveCooldown = 1.5f;

            unlimitedCutsCooldown = 1.8f;
            numberOfCuts = 13;
        }
        // Unlimited cuts starts armed, so it is the first candidate once no attack or rest blocks
        // it.
        lightningAttackEnabled = true;
        enemyBase.MyAnim.SetBool("Spin Slash Enabled", true);
        canSpinSlash = true;
        lightningDiveEnabled = true;
        unlimitedCutsEnabled = true;
        canUnlimitedCuts = true;

        startingAnimSpeed = enemyBase.MyAnim.speed;
    }

    public void Execute() {
        // Nothing runs once the target is dead, including timers and pending lightning strikes.
        if (enemyBase.TargetController.isDead) {
            return;
        }

        HandleBossMainLogic();
        HandleRemainingHealth();

        // Cooldowns freeze while an attack or flinch plays, but lightning strikes and the camera
        // restore still advance.
        if (!enemyBase.Attack && !enemyBase.Flinch) {
            Timers();
        }
        UnrestrictedTimers();
    }

    private void AttackEntered() {
        // Turns toward the target at the start of each combo swing, because disableLookAt is held
        // for the whole combo.
        if (hasAttackCombo) {
            enemyBase.LookAtTarget();
        }
    }


    private void AttackEnded() {
        // A single attack starts a rest here; a combo rests only through AttackComboEnd, and a cut
        // sequence does not rest.
        if (!hasAttackCombo && !isUnlimitedCutting) {
            Rest();
        }

        // With the spin slash on, the forward slash end makes the count 1, the next swing 2, and
        // the spin slash 3, which disables the spin slash and ends the combo. Zeroing
        // attackComboFixTimer on each end keeps the 3 s fallback from firing mid-combo.
        if (hasAttackCombo) {
            attackComboCounter++;
            attackComboFixTimer = 0f;
            switch (attackComboCounter) {
                case 1: break;
                case 2:
                    if (!canSpinSlash) {
                        AttackComboEnd();
                    }
                    break;
                case 3:
                    if (canSpinSlash) {
                        enemyBase.MyAnim.SetBool("Spin Slash Enabled", false);
                        AttackComboEnd();
                    }
                    break;
            }
        }

        // With numberOfCuts 5, ends that bring the count to 1 through 4 start side cuts. The end
        // that makes 5 sets the boss above the target at height 9, with gravity off, for a
        // downward slash, and the next end (6) closes the sequence.
        if (isUnlimitedCutting) {
            cutCounter++;
            if (cutCounter < numberOfCuts) {
                InitiateCut();
            }
            else if (cutCounter == numberOfCuts) {
                enemyBase.ZeroVelocity();
                enemyBase.SetGravity(0);
                enemyBase.transform.position = new Vector3(enemyBase.Target.position.x, 9, enemyBase.transform.position.z);
                enemyBase.MyAnim.SetTrigger("Teleport Slash Down");
            }
            else {
                cutCounter = 0;
                cutIndex = 0;
                isUnlimitedCutting = false;

                // Arms the camera restore: after one second UnrestrictedTimers points the camera
                // back at the target, while the field of view eases from 86 back to 78.
                doOnceZoomOut = false;
                zoomOutTimer = 1f;
                enemyBase.cameraController.StartChangeFOV(86, 78, 1f);
                enemyBase.MyAnim.speed = startingAnimSpeed;

                enemyBase.MyAnim.SetBool("IsInvisible", false);
            }
        }
        
    }

    public void Exit() {
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;
        enemyBase.EvCustomEvents[0] -= LightningAttack;
        enemyBase.EvCustomEvents[1] -= LightningAll;
        enemyBase.EvCustomEvents[2] -= LightningDiveTeleport;
        enemyBase.EvCustomEvents[3] -= TryRemoveArrows;
        enemyBase.EvCustomEvents[4] -= DashOnLightningAttack;

    }

    public void OnTriggerEnter(Collider2D other) {
        
    }

    void HandleBossMainLogic() {
        
        // Measured in 2D, so any z offset between boss and target is ignored.
        float distanceToTarget = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        // The priority order is: open combo, running cut sequence, unlimited cuts, jump back,
        // lightning call, lightning dive, new combo, resting movement, approach, back off, stand.
        // Only the first match runs each frame.
        if (hasAttackCombo) {
            // If the combo flag stays set for 3 s with no attack playing, the combo is closed so
            // the boss does not stay locked in it.
            if (!enemyBase.Attack) {
                if (attackComboFixTimer < 3f) {
                    attackComboFixTimer += Time.deltaTime;
                }
                else {
                    AttackComboEnd();
                    attackComboFixTimer = 0f;
                }
            }
        }
        else if (isUnlimitedCutting) {

        }
        else if (canUnlimitedCuts && HasFinishedAttacking() && unlimitedCutsEnabled) {

            // Starts the cut sequence: the boss jumps out invisible at double animator speed, and
            // the camera switches to its first alternate target while widening from 78 to 86 over
            // 2 s.
            canUnlimitedCuts = false;
            isUnlimitedCutting = true;
            enemyBase.MyAnim.SetTrigger("Jump Invisible");
            enemyBase.MyAnim.SetBool("IsInvisible", true);
            enemyBase.cameraController.targetTransofrm = enemyBase.cameraController.otherTargets[0];
            enemyBase.cameraController.StartChangeFOV(78, 86, 2f);
            enemyBase.MyAnim.speed = 2f;
        }
        else if (canJumpBack && distanceToTarget <= 5f && !enemyBase.Attack && !hasAttackCombo) {
            canJumpBack = false;
            enemyBase.MyAnim.SetTrigger("Jump Back");
        }
        else if (canLightningAttack && HasFinishedAttacking() && lightningAttackEnabled) {
            enemyBase.LookAtTarget();
            canLightningAttack = false;
            enemyBase.MyAnim.SetTrigger("Call Thunder");
        }
        else if (canLightningDive && HasFinishedAttacking() && lightningDiveEnabled) {
            canLightningDive = false;
            enemyBase.MyAnim.SetTrigger("Lightning Dive");
        }
        else if (canAttackCombo && HasFinishedAttacking() && distanceToTarget <= 8f) {
            canAttackCombo = false;
            enemyBase.MyAnim.SetTrigger("Forward Slash");
            if (canSpinSlash) {
                enemyBase.MyAnim.SetBool("Spin Slash Enabled", true);
            }
            enemyBase.disableLookAt = true;
            hasAttackCombo = true;
        }
        else if (attackRest && !enemyBase.Attack) {
            if (distanceToTarget <= 6f) {
                enemyBase.MyAnim.SetBool("IsWalkingBack", true);
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.AvoidTarget();
            }
            else {
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                enemyBase.MyAnim.SetBool("IsWalking", false);
            }

        }
        else if (distanceToTarget > 6f && !enemyBase.Attack) {
            MoveTowards();
        }
        else if (distanceToTarget < 3f && !enemyBase.Attack) {
            enemyBase.AvoidTarget();
            enemyBase.MyAnim.SetBool("IsWalkingBack", true);
            enemyBase.MyAnim.SetBool("IsWalking", false);
        }
        else {
            enemyBase.MyAnim.SetBool("IsWalkingBack", false);
            enemyBase.MyAnim.SetBool("IsWalking", false);
        }
    }

    void HandleRemainingHealth() {
        // Health as a percentage, so 0 of 800 gives 0. Only zero or less clears the queued attack
        // triggers, flinches the boss and tells the battle UI to move to the next phase.
        if (enemyBase.isDamaged) {
            float currentPercentage = 0f;
            float toPercent1 = enemyBase.currentHealth;
            float toPercent2 = enemyBase.maxHealth;

            currentPercentage = (toPercent1 / toPercent2) * 100;

            if (currentPercentage <= 0) {
                enemyBase.MyAnim.ResetTrigger("Forward Thrust");
                enemyBase.MyAnim.ResetTrigger("Forward Slash");
                enemyBase.MyAnim.ResetTrigger("Lightning Dive");
                enemyBase.MyAnim.ResetTrigger("Call Thunder");
                enemyBase.MyAnim.ResetTrigger("Jump Back");
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                enemyBase.MyAnim.SetTrigger("Flinch");
                enemyBase.ZeroVelocity();
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    void Timers() {
        // Rest counts down from attackRestCooldown; the ability cooldowns below advance only after
        // it ends, and the enemyData rest flag clears with it.
        if (attackRest) {
            if (attackRestTimer > 0) {
                attackRestTimer -= Time.deltaTime;
            }
            else {
                attackRest = false;
                enemyBase.enemyData.attackRest = false;
            }
        }

        if (attackRest) {
            return;
        }

        // Each ability counts up to its cooldown, then re-arms its flag and resets its timer. The
        // combo and cut timers also wait while their own sequence is active.
        if (!canAttackCombo && !hasAttackCombo) {
            if (attackTimer < attackComboCooldown) {
                attackTimer += Time.deltaTime;
            }
            else {
                attackTimer = 0f;
                canAttackCombo = true;
            }
        }

        if (!canJumpBack) {
            if (jumpBackTimer < jumpBackCooldown) {
                jumpBackTimer += Time.deltaTime;
            }
            else {
                jumpBackTimer = 0f;
                canJumpBack = true;
            }
        }

        if (!canLightningAttack) {
            if (lightningAttackTimer < lightningAttackCooldown) {
                lightningAttackTimer += Time.deltaTime;
            }
            else {
                lightningAttackTimer = 0f;
                canLightningAttack = true;
            }
        }

        if (!canUnlimitedCuts && !isUnlimitedCutting) {
            if (unlimitedCutsTimer < unlimitedCutsCooldown) {
                unlimitedCutsTimer += Time.deltaTime;
            }
            else {
                unlimitedCutsTimer = 0f;
                canUnlimitedCuts = true;
            }
        }

        if (!canLightningDive) {
            if (lightningDiveTimer < lightningDiveCooldown) {
                lightningDiveTimer += Time.deltaTime;
            }
            else {
                lightningDiveTimer = 0f;
                canLightningDive = true;
            }
        }
    }

    void UnrestrictedTimers() {
        // In single mode one strike spawns per delay at the next stored position, so five strikes
        // 0.3 s apart finish 1.5 s after the call. In all mode, after one delay, every stored
        // position strikes together.
        if (startLightningAttack) {
            if (lightningStrikeCounter < lightningStrikeCount) {
                if (lightningAttackDelayTimer < lightningAttackDelay) {
                    lightningAttackDelayTimer += Time.deltaTime;
                }
                else {
                    if (!isLightningAll) {
                        lightningAttackDelayTimer = 0f;
                        enemyBase.SpawnProjectile("Lightning Strike", lightningLocationsList[lightningStrikeCounter]);
                        lightningStrikeCounter++;
                        enemyBase.WeakShake();
                    }
                    else {
                        lightningAttackDelayTimer = 0f;
                        foreach(Vector3 lighnting in lightningLocationsList) {
                            enemyBase.SpawnProjectile("Lightning Strike", lighnting);
                        }
                        enemyBase.MediumShake();
                        startLightningAttack = false;
                    }
                }
            }
            else {
                startLightningAttack = false;
            }
        }

        if (zoomOutTimer > 0f) {
            zoomOutTimer -= Time.deltaTime;
        }
        else {
            if (!doOnceZoomOut) {
                doOnceZoomOut = true;
                enemyBase.cameraController.targetTransofrm = enemyBase.Target;
            }
        }
        
    }

    /// <summary>
    /// True only when no attack plays, rest is over and no combo is open; unlimited cuts,
    /// lightning, dive and new combos wait for this.
    /// </summary>
    bool HasFinishedAttacking() {
        if (!enemyBase.Attack && !attackRest && !hasAttackCombo) {
            return true;
        }
        return false;
    }

    void MoveTowards() {
        enemyBase.MoveHorizontal();
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        enemyBase.MyAnim.SetBool("IsWalking", true);
    }

    void Rest() {
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

    float attackComboFixTimer;

    /// <summary>
    /// Shared exit for the combo, used by AttackEnded and the 3 s fallback: clears the counters and
    /// the look-at lock, then starts rest.
    /// </summary>
    void AttackComboEnd() {
        attackComboFixTimer = 0f;
        attackComboCounter = 0;
        hasAttackCombo = false;
        enemyBase.disableLookAt = false;
        Rest();
    }

    void LightningAttack() {
        // Builds five positions stepping 5 units from the boss in its facing direction; from x = 0
        // facing right they are 5, 10, 15, 20 and 25. Markers sit at height 7 while strikes spawn
        // at 16, and setting startLightningAttack hands off to UnrestrictedTimers.
        lightningLocationsList.Clear();
        lightningAttackDelay = 0.3f;

        float moveLength = 5f;
        float storeX = enemyBase.transform.position.x;
        float setX = 0f;
        for (int i = 0; i < lightningStrikeCount; i++) {
            if (enemyBase.GetDirection().x > 0f) {
                //Right
                setX = storeX + moveLength;
            }
            else {
                //Left
                setX = storeX - moveLength;
            }
            lightningLocationsList.Add(new Vector3(setX, 16f, 1f));
            enemyBase.SpawnProjectileMarker(1.1f, new Vector3(setX, 7f, 1f), false);
            storeX = setX;
        }
        isLightningAll = false;
        lightningStrikeCounter = 0;
        startLightningAttack = true;
    }

    void LightningAll() {
        // Builds nine positions from x = -16 to 40 in steps of 7. Setting the counter to
        // lightningStrikeCount - 1 leaves one pass of the strike loop, which spawns all nine
        // together after 0.5 s.
        lightningLocationsList.Clear();
        lightningAttackDelay = 0.5f;
        float moveLength = 7f;
        float storeX = -16;
        float setX = 0f;

        lightningLocationsList.Add(new Vector3(storeX, 16f, 1f));
        enemyBase.SpawnProjectileMarker(1f, new Vector3(storeX, 7f, 1f), false);

        for (int i = 0; i < 8; i++) {
            setX = storeX + moveLength;
            lightningLocationsList.Add(new Vector3(setX, 16f, 1f));
            enemyBase.SpawnProjectileMarker(1f, new Vector3(setX, 7f, 1f), false);
            storeX = setX;
        }
        isLightningAll = true;
        lightningStrikeCounter = (lightningStrikeCount - 1);
        startLightningAttack = true;
    }

    void InitiateCut() {
        // Turns gravity off and teleports beside the target. Cuts 0 and 1 go to +10 and -10 at
        // height 8.5 for diagonal slashes; cuts 2 and 3 go to +10 and -10 at height 0 for forward
        // slashes.
        enemyBase.disableLookAt = false;
        enemyBase.ZeroVelocity();
        enemyBase.SetGravity(0);
        enemyBase.LookAtTarget();

        if (cutIndex == 0) {
            enemyBase.transform.position = new Vector3(enemyBase.Target.position.x + 10, 8.5f, enemyBase.transform.position.z);
            enemyBase.MyAnim.SetTrigger("Teleport Slash Diagonal");
        }
        else if (cutIndex == 1) {
            enemyBase.transform.position = new Vector3(enemyBase.Target.position.x - 10, 8.5f, enemyBase.transform.position.z);
            enemyBase.MyAnim.SetTrigger("Teleport Slash Diagonal");
        }
        else if (cutIndex == 2) {
            enemyBase.transform.position = new Vector3(enemyBase.Target.position.x + 10, 0, enemyBase.transform.position.z);
            enemyBase.MyAnim.SetTrigger("Teleport Slash Forward");
        }
        else if (cutIndex == 3) {
            enemyBase.transform.position = new Vector3(enemyBase.Target.position.x - 10, 0, enemyBase.transform.position.z);
            enemyBase.MyAnim.SetTrigger("Teleport Slash Forward");
        }
        cutIndex++;
        if (cutIndex > 3) {
            cutIndex = 0;
        }
    }

    void LightningDiveTeleport() {
        // Places the boss directly above the target at height 9, the same spot as the final
        // downward cut.
        enemyBase.transform.position = new Vector3(enemyBase.Target.position.x, 9, enemyBase.transform.position.z);
    }

    void TryRemoveArrows() {
        // Only for the Archer: removes player projectiles parented under the boss, inactive ones
        // included, through DestroyPooledObject.
        if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer) {
            PlayerProjectile[] arrows = enemyBase.GetComponentsInChildren<PlayerProjectile>(true);
            foreach (PlayerProjectile arrow in arrows) {
                arrow.DestroyPooledObject();
            }
        }
    }

    void DashOnLightningAttack() {
        // On Novice the lightning call gives no forward push.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Novice) {
            return;
        }
        enemyBase.PushForward(2500);
    }
}
