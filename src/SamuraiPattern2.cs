/*
 * Drives a boss's second attack pattern as an enemy state. Enter subscribes handlers to the
 * enemy's animation events and tunes cooldowns by difficulty, Execute runs every frame, and Exit
 * removes the same handlers. Each frame HandleBossMainLogic picks at most one action by priority,
 * using flags that the cooldowns in Timers turn back on. The attack-end event counts combo hits
 * and steps the teleporting cut sequence, so those sequences advance only when the animator raises
 * it. Animation events also lay out lightning strike positions, which UnrestrictedTimers then
 * spawns one at a time or all together.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SamuraiPattern2 : IEnemyState
{
    /// <summary>
    /// Set in Enter and used by every other method, so Enter must run before Execute or any event
    /// handler.
    /// </summary>
    EnemyBase enemyBase;

    //ATTACK Rest
    bool attackRest;
    /// <summary>
    /// Counts down from attackRestCooldown after Rest; while attackRest is true, Timers pauses
    /// every other cooldown.
    /// </summary>
    float attackRestTimer;
    float attackRestCooldown = 1f;

    //ATTACKCOMBO
    bool canAttackCombo;
    /// <summary>
    /// Counts up rather than down, and is reset to 0 when the combo becomes available again.
    /// </summary>
    float attackTimer;
    float attackComboCooldown = 1.25f;
    bool hasAttackCombo;
    /// <summary>
    /// Attack-end events seen in the current combo: the combo ends at 2, or at 3 when the spin
    /// slash is included.
    /// </summary>
    int attackComboCounter;

    //SPIN SLASH
    bool canSpinSlash;

    //JUMPBACK
    bool canJumpBack;
    float jumpBackTimer;
    float jumpBackCooldown = 1.5f;

    //LIGHTNING ATTACK
    bool canLightningAttack;
    float lightningAttackTimer;
    float lightningAttackCooldown = 3f;
    float lightningAttackDelayTimer;
    float lightningAttackDelay = 0.3f;
    /// <summary>
    /// Index of the next location to strike; UnrestrictedTimers stops once it reaches
    /// lightningStrikeCount.
    /// </summary>
    int lightningStrikeCounter;
    int lightningStrikeCount = 5;
    bool startLightningAttack;
    /// <summary>
    /// Filled by LightningAttack or LightningAll, read by UnrestrictedTimers; created in Enter.
    /// </summary>
    List<Vector3> lightningLocationsList;
    /// <summary>
    /// When true, the next release spawns every stored location at once instead of one per delay.
    /// </summary>
    bool isLightningAll;
    bool lightningAttackEnabled;

    //LIGHTNINGDIVE
    bool canLightningDive;
    float lightningDiveTimer;
    float lightningDiveCooldown = 4f;
    bool lightningDiveEnabled;

    //UNLIMITED CUTS
    bool canUnlimitedCuts;
    float unlimitedCutsTimer;
    float unlimitedCutsCooldown = 6f;
    /// <summary>
    /// Attack ends counted while cutting: 1 to 8 start another teleport cut, 9 starts the slash
    /// down, 10 finishes the sequence.
    /// </summary>
    int cutCounter;
    int numberOfCuts = 9;
    bool isUnlimitedCutting;
    /// <summary>
    /// Cycles 0 to 3 to pick the side and height of the next teleport.
    /// </summary>
    int cutIndex;
    bool doOnceZoomOut;
    /// <summary>
    /// When this reaches 0 and doOnceZoomOut is still false, the camera is pointed back at the
    /// target once.
    /// </summary>
    float zoomOutTimer;
    bool unlimitedCutsEnabled;
    bool isInvisible;
    /// <summary>
    /// Saved so the sequence's 2x animator speed can be undone when it finishes.
    /// </summary>
    float startingAnimSpeed;

    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;
        // Each custom event slot is tied to one handler; Exit removes the same four, so the two
        // lists must stay matched.
        enemyBase.EvCustomEvents[0] += LightningAttack;
        enemyBase.EvCustomEvents[1] += LightningAll;
        enemyBase.EvCustomEvents[2] += LightningDiveTeleport;
        enemyBase.EvCustomEvents[4] += DashOnLightningAttack;
        lightningLocationsList = new List<Vector3>();

        // Harder difficulties shorten cooldowns; other difficulties keep the field defaults.
        if(GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            attackRestCooldown = .7f;
            attackComboCooldown = 1f;
            jumpBackCooldown = 1.25f;
            lightningAttackCooldown = 2f;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            attackRestCooldown = .3f;
            attackComboCooldown = 1f;
            jumpBackCooldown = 1.25f;
            lightningAttackCooldown = 2f;
            lightningAttackDelay = 0.2f;
        }

        lightningAttackEnabled = true;
        // The lightning attack is ready on the first frame, while other moves wait for their
        // cooldowns.
        canLightningAttack = true;
        startingAnimSpeed = enemyBase.MyAnim.speed;


    }

    /// <summary>
    /// Runs nothing once the target is dead. Cooldowns advance only while the boss is neither
    /// attacking nor flinching, but strike spawning and the camera return keep running during
    /// attacks.
    /// </summary>
    public void Execute()
    {
        if (enemyBase.TargetController.isDead)
            return;

        HandleBossMainLogic();
        HandleRemainingHealth();

        if (!enemyBase.Attack && !enemyBase.Flinch)
            Timers();

        UnrestrictedTimers();
    }

    void AttackEntered()
    {
        // Re-aims at each step of the combo, since disableLookAt is set for its duration.
        if(hasAttackCombo)
            enemyBase.LookAtTarget();
    }

    /// <summary>
    /// Called at the end of each attack animation. Outside a combo or the cut sequence it starts a
    /// rest; otherwise it counts steps toward the end of that sequence.
    /// </summary>
    void AttackEnded()
    {
        if(!hasAttackCombo && !isUnlimitedCutting)
            Rest();

        if(hasAttackCombo)
        {
            // Without spin slash, the second attack end closes the combo; with it, the third does,
            // after the spin slash flag is cleared.
            attackComboCounter++;
            if(attackComboCounter ==2)
            {
                if(!canSpinSlash)
                {
                    AttackComboEnd();
                }
            }
            else if(attackComboCounter == 3)
            {
                if(canSpinSlash)
                {
                    enemyBase.MyAnim.SetBool("Spin Slash Enabled", false);
                    AttackComboEnd();
                }
            }
        }

        if(isUnlimitedCutting)
        {
            // Each finished cut advances the counter; with 9 cuts, counter values 1 to 8 call
            // InitiateCut, giving two full rounds of its four positions.
            cutCounter++;
            if(cutCounter < numberOfCuts)
            {
                InitiateCut();
            }
            else if(cutCounter == numberOfCuts)
            {
                // Stops motion and gravity so the boss stays 9 units up, above the target, for the
                // slash down.
                enemyBase.ZeroVelocity();
                enemyBase.SetGravity(0);
                enemyBase.transform.position = new Vector3(enemyBase.Target.position.x, 9f, enemyBase.transform.position.z);
                enemyBase.MyAnim.SetTrigger("Teleport Slash Down");
            }
            else
            {
                // Counter 10 means the slash down finished: state resets, the FOV eases back from
                // 86 to 78, and the camera returns to the target after one second.
                cutCounter = 0;
                cutIndex = 0;
                isUnlimitedCutting = false;
                doOnceZoomOut = false;
                zoomOutTimer = 1f;
                enemyBase.cameraController.StartChangeFOV(86, 78, 1f);
                enemyBase.MyAnim.speed = startingAnimSpeed;
                enemyBase.MyAnim.SetBool("IsInvisible", false);

            }
        }
    }

    /// <summary>
    /// Removes exactly the handlers added in Enter so a later state does not receive these events.
    /// </summary>
    public void Exit()
    {
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;
        enemyBase.EvCustomEvents[0] -= LightningAttack;
        enemyBase.EvCustomEvents[1] -= LightningAll;
        enemyBase.EvCustomEvents[2] -= LightningDiveTeleport;
        enemyBase.EvCustomEvents[4] -= DashOnLightningAttack;
    }

    public void OnTriggerEnter(Collider2D other)
    {

    }

    /// <summary>
    /// Chooses one action per frame in priority order: cut sequence, jump back, lightning,
    /// lightning dive, combo, rest spacing, then walking. Nothing new starts while a combo runs.
    /// </summary>
    void HandleBossMainLogic()
    {
        float dist = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        if (hasAttackCombo)
        {
        }
        else
        {
            if (isUnlimitedCutting)
            {
                // While cutting, movement is left entirely to the attack-end handler.
                return;
            }
            else if (canUnlimitedCuts && unlimitedCutsEnabled)
            {
                if (HasFinishedAttacking())
                {
                    if (unlimitedCutsEnabled)
                    {
                        canUnlimitedCuts = false;
                        isUnlimitedCutting = true;
                        enemyBase.MyAnim.SetTrigger("Jump Invisible");
                        enemyBase.MyAnim.SetBool("IsInvisible", true);
                        // The camera follows another transform and widens its FOV during the cuts;
                        // UnrestrictedTimers later points it back at the target.
                        enemyBase.cameraController.targetTransofrm = enemyBase.cameraController.otherTargets[0];
                        enemyBase.cameraController.StartChangeFOV(78, 86, 2f);
                        enemyBase.MyAnim.speed = 2f;
                    }
                }
            }
            else if (canJumpBack && (dist <= 5f && !enemyBase.Attack && !hasAttackCombo))
            {
                // Jump back fires only inside 5 units and ignores HasFinishedAttacking, so it can
                // follow a rest directly.
                canJumpBack = false;
                enemyBase.MyAnim.SetTrigger("Jump Back");
            }
            else if (canLightningAttack)
            {
                if (HasFinishedAttacking())
                {
                    if (lightningAttackEnabled)
                    {
                        enemyBase.LookAtTarget();
                        canLightningAttack = false;
                        enemyBase.MyAnim.SetTrigger("Call Thunder");
                    }
                }
            }
            else if (canLightningDive && lightningDiveEnabled)
            {
                if (HasFinishedAttacking())
                {
                    if (lightningDiveEnabled)
                    {
                        canLightningDive = false;
                        enemyBase.MyAnim.SetTrigger("Lightning Dive");
                    }
                }
            }
            else if (canAttackCombo && HasFinishedAttacking() && dist <= 8f)
            {
                // The combo starts only within 8 units; AttackEnded clears hasAttackCombo once it
                // ends.
                canAttackCombo = false;
                enemyBase.MyAnim.SetTrigger("Forward Slash");
                if(canSpinSlash)
                    enemyBase.MyAnim.SetBool("Spin Slash Enabled", true);
                enemyBase.disableLookAt = true;
                hasAttackCombo = true;
            }
            else if (attackRest && !enemyBase.Attack)
            {
                // While resting, the boss backs away inside 6 units and otherwise stands still.
                if (dist <= 6f)
                {
                    enemyBase.MyAnim.SetBool("IsWalkingBack", true);
                    enemyBase.MyAnim.SetBool("IsWalking", false);
                    enemyBase.AvoidTarget();
                }
                else
                {
                    enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                    enemyBase.MyAnim.SetBool("IsWalking", false);
                }
            }
            else if (dist > 6f && !enemyBase.Attack)
            {
                // Outside a rest, distance bands set movement: over 6 walks in, under 3 backs
                // away, and 3 to 6 stands, e.g. at 4.5 units both walk flags are false.
                MoveTowards();
            }
            else if (dist < 3f && !enemyBase.Attack)
            {
                enemyBase.AvoidTarget();
                enemyBase.MyAnim.SetBool("IsWalkingBack", true);
                enemyBase.MyAnim.SetBool("IsWalking", false);
            }
            else
            {
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                enemyBase.MyAnim.SetBool("IsWalking", false);
            }
        }
    }

    /// <summary>
    /// Only acts on a frame flagged as damaged; once health is at or below 0%, it clears pending
    /// attack triggers, plays the flinch, and advances music and UI to the next phase.
    /// </summary>
    void HandleRemainingHealth()
    {
        float remainingHealth = 0;

        //CHECK IF IT IS DAMAGED
        if (enemyBase.isDamaged)
        {
            //CHECK HEALTH
            remainingHealth = ((float)enemyBase.currentHealth / (float)enemyBase.maxHealth) * 100;

            // For example 0 of 500 health gives 0%, which enters this branch; any health left
            // skips it.
            if (remainingHealth <= 0)
            {
                //ANIMATION
                enemyBase.MyAnim.ResetTrigger("Forward Thrust");
                enemyBase.MyAnim.ResetTrigger("Forward Slash");
                enemyBase.MyAnim.ResetTrigger("Call Thunder");
                enemyBase.MyAnim.ResetTrigger("Jump Back");
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                enemyBase.MyAnim.SetTrigger("Flinch");

                enemyBase.ZeroVelocity();
                enemyBase.PlayRoundRobinAudio(14);
                enemyBase.battleMusicManager.ChangePhase(2);
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    /// <summary>
    /// Rest counts down first and blocks the rest of the method, so no cooldown progresses during a
    /// rest. Each other cooldown counts up while its move is unavailable and re-enables it on
    /// reaching its limit.
    /// </summary>
    void Timers()
    {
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

        if (attackRest)
            return;

        if (!canAttackCombo && !hasAttackCombo)
        {
            if (attackTimer < attackComboCooldown)
                attackTimer += Time.deltaTime;
            else
            {
                attackTimer = 0f;
                canAttackCombo = true;
            }
        }

        if (!canJumpBack)
        {
            if (jumpBackTimer < jumpBackCooldown)
                jumpBackTimer += Time.deltaTime;
            else
            {
                jumpBackTimer = 0f;
                canJumpBack = true;
            }
        }

        if(!canLightningAttack)
        {
            if(lightningAttackTimer < lightningAttackCooldown)
            {
                lightningAttackTimer += Time.deltaTime;
            }
            else
            {
                lightningAttackTimer = 0f;
                canLightningAttack = true;
            }
        }

        // Paused for the whole cut sequence, so the next one is measured from when the last one
        // ends.
        if (!canUnlimitedCuts && !isUnlimitedCutting)
        {
            if (unlimitedCutsTimer < unlimitedCutsCooldown)
            {
                unlimitedCutsTimer += Time.deltaTime;
            }
            else
            {
                unlimitedCutsTimer = 0f;
                canUnlimitedCuts = true;
            }
        }

        if(!canLightningDive)
        {
            if (lightningDiveTimer < lightningDiveCooldown)
            {
                lightningDiveTimer += Time.deltaTime;
            }
            else
            {
                lightningDiveTimer = 0f;
                canLightningDive = true;
            }
        }
    }

    void UnrestrictedTimers()
    {
        // Releases strikes once per delay until lightningStrikeCounter reaches the count. E.g.
        // with a 0.3 s delay and 5 strikes, the last lands about 1.5 s after the start.
        if(startLightningAttack)
        {
            if (lightningStrikeCounter < lightningStrikeCount)
            {
                if (lightningAttackDelayTimer < lightningAttackDelay)
                {
                    lightningAttackDelayTimer += Time.deltaTime;
                }
                else
                {
                    // Single mode spawns one strike per tick at the current index and advances it.
                    if (!isLightningAll)
                    {
                        lightningAttackDelayTimer = 0f;
                        enemyBase.SpawnProjectile("Lightning Strike", lightningLocationsList[lightningStrikeCounter]);
                        lightningStrikeCounter++;
                        enemyBase.WeakShake();
                    }
                    else
                    {
                        // All-at-once mode spawns every location on the first tick and stops
                        // straight away.
                        lightningAttackDelayTimer = 0f;
                        foreach (Vector3 lightningLocation in lightningLocationsList)
                        {
                            enemyBase.SpawnProjectile("Lightning Strike", lightningLocation);
                        }
                        enemyBase.MediumShake();
                        startLightningAttack = false;
                    }
                }
            }
            else
            {
                startLightningAttack = false;
            }
        }

        // zoomOutTimer starts at 0, so on the first frame the camera is pointed at the target.
        if(zoomOutTimer > 0)
        {
            zoomOutTimer -= Time.deltaTime;
        }
        else if(!doOnceZoomOut)
        {
            doOnceZoomOut = true;
            enemyBase.cameraController.targetTransofrm = enemyBase.Target;
        }
    }

    /// <summary>
    /// True only when no attack animation, rest or combo is in progress.
    /// </summary>
    bool HasFinishedAttacking()
    {
        if (!enemyBase.Attack && !attackRest && !hasAttackCombo)
            return true;
        return false;
    }

    void MoveTowards()
    {
        enemyBase.MoveHorizontal();
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        enemyBase.MyAnim.SetBool("IsWalking", true);
    }

    /// <summary>
    /// Restarts the countdown from the current difficulty's rest length.
    /// </summary>
    void Rest()
    {
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

    /// <summary>
    /// Clears combo state and restores look-at before resting, so the next attack does not begin
    /// right away.
    /// </summary>
    void AttackComboEnd()
    {
        attackComboCounter = 0;
        hasAttackCombo = false;
        enemyBase.disableLookAt = false;
        Rest();
    }

    /// <summary>
    /// Places strikes 5 units apart starting from the boss, in the facing direction. E.g. at x = 2
    /// facing right: strikes at 7, 12, 17, 22 and 27, height 16, with markers at height 7.
    /// </summary>
    void LightningAttack()
    {
        lightningLocationsList.Clear();
        lightningAttackDelay = 0.3f;
        float projectileGap = 5f;
        float prevLoc = enemyBase.transform.position.x;
        float newLoc = 0f;

        for (int i = 0; i < lightningStrikeCount; i++)
        {
            if(enemyBase.GetDirection().x > 0)
            {
                newLoc = prevLoc + projectileGap;
            }
            else
            {
                newLoc = prevLoc - projectileGap;
            }

            //ADD LOCATION TO LIST
            lightningLocationsList.Add(new Vector3(newLoc, 16, 1));
            enemyBase.SpawnProjectileMarker(1.1f, new Vector3(newLoc, 7, 1), false);

            prevLoc = newLoc;
        }

        isLightningAll = false;
        lightningStrikeCounter = 0;
        startLightningAttack = true;
    }

    /// <summary>
    /// Lays out 9 fixed positions 7 units apart from -16: -16, -9, -2, 5, 12, 19, 26, 33, 40.
    /// </summary>
    void LightningAll()
    {
        lightningLocationsList.Clear();
        lightningAttackDelay = 0.5f;
        float projectileGap = 7f;
        float prevLoc = -16f;
        float newLoc = 0f;

        //FIRST
        lightningLocationsList.Add(new Vector3(prevLoc, 16, 1));
        enemyBase.SpawnProjectileMarker(1f, new Vector3(prevLoc, 7, 1), false);

        //ADD PROJECTILES
        for (int i = 0; i < 8; i++)
        {
            newLoc = prevLoc + projectileGap;

            //ADD LOCATION TO LIST
            lightningLocationsList.Add(new Vector3(newLoc, 16, 1));
            enemyBase.SpawnProjectileMarker(1f, new Vector3(newLoc, 7, 1), false);

            prevLoc = newLoc;
        }

        isLightningAll = true;
        // Set to one below the count so the check in UnrestrictedTimers passes once and every
        // strike goes out together.
        lightningStrikeCounter = lightningStrikeCount-1;
        startLightningAttack = true;
    }

    /// <summary>
    /// Teleports beside the target and triggers a slash: diagonal from 8.5 units up on the right
    /// then left, then forward at ground level on the right then left.
    /// </summary>
    void InitiateCut()
    {
        enemyBase.disableLookAt = false;
        enemyBase.ZeroVelocity();
        enemyBase.SetGravity(0);
        enemyBase.LookAtTarget();

        if (cutIndex == 0)
        {
            enemyBase.transform.position = new Vector3(enemyBase.Target.position.x + 10f, 8.5f, enemyBase.transform.position.z);
            enemyBase.MyAnim.SetTrigger("Teleport Slash Diagonal");
        }
        else if(cutIndex == 1)
        {
            enemyBase.transform.position = new Vector3(enemyBase.Target.position.x - 10f, 8.5f, enemyBase.transform.position.z);
            enemyBase.MyAnim.SetTrigger("Teleport Slash Diagonal");
        }
        else if(cutIndex == 2)
        {
            enemyBase.transform.position = new Vector3(enemyBase.Target.position.x + 10f, 0f, enemyBase.transform.position.z);
            enemyBase.MyAnim.SetTrigger("Teleport Slash Forward");
        }
        else if(cutIndex == 3)
        {
            enemyBase.transform.position = new Vector3(enemyBase.Target.position.x - 10f, 0f, enemyBase.transform.position.z);
            enemyBase.MyAnim.SetTrigger("Teleport Slash Forward");
        }

        cutIndex++;

        if (cutIndex > 3)
            cutIndex = 0;
    }

    /// <summary>
    /// Places the boss 9 units above the target's x position.
    /// </summary>
    void LightningDiveTeleport()
    {
        enemyBase.transform.position = new Vector3(enemyBase.Target.position.x, 9f, enemyBase.transform.position.z);
    }

    /// <summary>
    /// Novice skips the lunge; other difficulties push the boss forward with force 2500.
    /// </summary>
    void DashOnLightningAttack()
    {
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Novice)
            return;

        enemyBase.PushForward(2500);
    }
}
