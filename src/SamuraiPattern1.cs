/*
 * Runs a boss enemy's behaviour as a state attached to EnemyBase. Enter hooks animation-event
 * callbacks and scales stats by difficulty, Execute runs every frame, and Exit unhooks the
 * callbacks. Each frame, HandleBossMainLogic picks at most one action by priority and fires
 * animator triggers. Cooldowns in Timers only advance while the boss is not attacking, flinching
 * or resting, while UnrestrictedTimers always run queued lightning strikes and the camera return.
 * Animation events call AttackEnded and the custom handlers, which advance combos, Unlimited Cuts
 * and lightning placement, so the flow depends on clips raising those events in order.
 */
using System.Collections.Generic;
using UnityEngine;

public class SamuraiPattern1 : IEnemyState
{
    //Reference
    private EnemyBase enemyBase;

    //Main Logic Values
    private bool attackRest;
    /// <summary>
    /// Seconds of rest after an attack. Enter lowers it to 0.7 on Heroic and 0.3 on Nightmare.
    /// </summary>
    private float attackRestCooldown = 1f;
    private float attackRestTimer;

    private bool canAttackCombo;
    private float attackComboCooldown = 1.25f;
    /// <summary>
    /// Counts up toward attackComboCooldown and is reset to 0 when a combo becomes available.
    /// </summary>
    private float attackTimer;

    private bool hasAttackCombo;
    /// <summary>
    /// Counts AttackEnded calls during a combo. A count of 2 ends a combo without spin slash, and 3
    /// ends one with it.
    /// </summary>
    private int attackComboCounter;

    private bool canSpinSlash;
    private bool canJumpBack;
    private float jumpBackCooldown = 1.5f;
    private float jumpBackTimer;

    private bool canLightningAttack;
    private float lightningAttackCooldown = 3f;
    private float lightningAttackTimer;
    /// <summary>
    /// Counts up between strikes to lightningAttackDelay. It is reset to 0 after each strike, so
    /// the next volley also starts from 0.
    /// </summary>
    private float lightningAttackDelayTimer;
    private float lightningAttackDelay = 0.3f;
    private int lightningStrikeCounter;
    private int lightningStrikeCount = 5;
    private bool startLightningAttack;
    /// <summary>
    /// Created in Enter. LightningAttack fills it with 5 points and LightningAll with 9.
    /// </summary>
    private List<Vector3> lightningLocationsList;
    private bool isLightningAll = false;

    private bool lightningAttackEnabled;

    //Lightning Dive Ability
    private bool canLightningDive;
    private float lightningDiveCooldown = 4f;
    private float lightningDiveTimer;
    private bool lightningDiveEnabled;

    //Unlimited Cuts
    private bool canUnlimitedCuts;
    private float unlimitedCutsCooldown = 6f;
    private float unlimitedCutsTimer;
    /// <summary>
    /// cutCounter counts finished cut animations, and cutIndex cycles 0 to 3 to pick the next
    /// teleport spot.
    /// </summary>
    private int cutCounter;
    private int numberOfCuts = 9;
    private bool isUnlimitedCutting = false;
    private int cutIndex = 0;
    private bool doOnceZoomOut;
    /// <summary>
    /// Starts at 0, so the first UnrestrictedTimers call points the camera at the target.
    /// AttackEnded re-arms it with 1 second when the cuts finish.
    /// </summary>
    private float zoomOutTimer;

    private bool unlimitedCutsEnabled;
    private bool isInvisible;

    /// <summary>
    /// Holds the animator speed after difficulty scaling, so the end of Unlimited Cuts can undo its
    /// speed of 2.
    /// </summary>
    private float startingAnimSpeed;


    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;
        // Exit removes these same handlers, so Enter and Exit must be called in pairs or the
        // callbacks pile up.
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;

        // Replaces the array with five fresh slots, which drops any handlers on the previous
        // array. Only slots 0 to 2 are used here.
        enemyBase.EvCustomEvents = new System.Action[5];
        enemyBase.EvCustomEvents[0] += LightningAttack;
        enemyBase.EvCustomEvents[1] += LightningAll;
        enemyBase.EvCustomEvents[2] += LightningDiveTeleport;

        lightningLocationsList = new List<Vector3>();

        //Heroic
        float healthMultiplier = 0f;
        float damageMultiplier = 0f;

        // Difficulties other than Heroic and Nightmare leave all stats and cooldowns at their
        // field defaults.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            //Multiplier
            healthMultiplier = 1.4f;
            damageMultiplier = 1.2f;

            attackRestCooldown = 0.7f;

            //Set difficulty values
            enemyBase.currentHealth *= healthMultiplier;
            // maxHealth follows the scaled health, so health percentages stay relative to it. For
            // example, 1000 health on Heroic becomes 1400 current and 1400 max.
            enemyBase.maxHealth = enemyBase.currentHealth;
            // Phase thresholds get the same factor, so they keep their proportion of the scaled
            // health.
            for(int i = 0; i < enemyBase.phaseHPs.Length; i++)
            {
                enemyBase.phaseHPs[i] *= healthMultiplier;
            }

            enemyBase.minDamage *= damageMultiplier;
            enemyBase.maxDamage *= damageMultiplier;
            enemyBase.MyAnim.speed = 1.15f;

            enemyBase.moveSpeed = 4.5f;
            attackComboCooldown = 1f;
            jumpBackCooldown = 1.25f;
        }
        else if(GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            //Multiplier
            healthMultiplier = 1.7f;
            damageMultiplier = 1.3f;

            attackRestCooldown = 0.3f;

            //Set difficulty values
            enemyBase.currentHealth *= healthMultiplier;
            enemyBase.maxHealth = enemyBase.currentHealth;
            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
            {
                enemyBase.phaseHPs[i] *= healthMultiplier;
            }

            enemyBase.minDamage *= damageMultiplier;
            enemyBase.maxDamage *= damageMultiplier;
            enemyBase.MyAnim.speed = 1.2f;

            enemyBase.moveSpeed = 5.5f;
            attackComboCooldown = 1f;
            jumpBackCooldown = 1.25f;
        }

        // Read after the difficulty branches, so it captures 1.15 or 1.2 when those branches set
        // the speed.
        startingAnimSpeed = enemyBase.MyAnim.speed;
        enemyBase.AdjustEnemyStats();
    }

    public void Execute()
    {
        // When the target is dead nothing runs, not even the unrestricted timers, so all state
        // stays frozen.
        if (enemyBase.TargetController.isDead)
            return;

        HandleBossMainLogic();
        HandleRemainingHealth();
        // Ability cooldowns pause during attacks and flinches. The lightning strikes and camera
        // timer below do not pause.
        if (!enemyBase.Attack && !enemyBase.Flinch)
        {
            Timers();
        }
        UnrestrictedTimers();
    }

    //CALLED BY ANIMATION EVENT
    private void AttackEntered()
    {
        // The combo sets disableLookAt, so during a spin-slash combo the boss is turned toward the
        // target at the start of each attack instead.
        if (hasAttackCombo && canSpinSlash)
        {
            enemyBase.LookAtTarget();
        }
    }

    //CALLED BY ANIMATION EVENT
    private void AttackEnded()
    {
        // Plain attacks start a rest at once. Combos rest through AttackComboEnd, and Unlimited
        // Cuts never rest because isUnlimitedCutting is still true when its last clip ends.
        if (!hasAttackCombo && !isUnlimitedCutting)
        {
            Rest();
        }

        #region AttackComboLogic
        if (hasAttackCombo)
        {
            attackComboCounter++;

            // After Forward Slash, the first end sets the counter to 1 and the second to 2, which
            // ends a plain combo. With spin slash, a third end at 3 clears the bool and ends the
            // combo.
            if (attackComboCounter == 2)
            {
                if (!canSpinSlash)
                {
                    AttackComboEnd();
                }
            }
            else if(attackComboCounter == 3 && canSpinSlash)
            {
                enemyBase.MyAnim.SetBool("Spin Slash Enabled", false);
                AttackComboEnd();
            }
        }
        #endregion
        #region UnlimitedCutsLogic
        if (isUnlimitedCutting)
        {
            // With numberOfCuts at 9, counts 1 to 8 start teleport cuts, 9 sets up the down slash,
            // and the next end cleans up.
            cutCounter++;
            if (cutCounter < numberOfCuts)
            {
                InitiateCut();
            }
            else if(cutCounter == numberOfCuts)
            {
                // Velocity and gravity are zeroed so the boss stays at the height it was
                // teleported to, above the target.
                enemyBase.ZeroVelocity();
                enemyBase.SetGravity(0);
                enemyBase.transform.position = new Vector3(enemyBase.Target.position.x, 9f, enemyBase.transform.position.z);
                enemyBase.MyAnim.SetTrigger("Teleport Slash Down");
            }
            else
            {
                //End logic
                cutCounter = 0;
                cutIndex = 0;
                isUnlimitedCutting = false;

                // Re-arms the camera return, so about one second later UnrestrictedTimers points
                // the camera back at the target.
                doOnceZoomOut = false;
                zoomOutTimer = 1f;

                // Reverses the 78 to 86 field-of-view change made when the cuts began.
                enemyBase.cameraController.StartChangeFOV(86f, 78f, 1f);
                enemyBase.MyAnim.speed = startingAnimSpeed;
                enemyBase.MyAnim.SetBool("IsInvisible", false);
            }
        }
        #endregion
    }

    public void Exit()
    {
        // Removes the handlers from the array created in Enter, so that array must not be replaced
        // between Enter and Exit.
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;
        enemyBase.EvCustomEvents[0] -= LightningAttack;
        enemyBase.EvCustomEvents[1] -= LightningAll;
        enemyBase.EvCustomEvents[2] -= LightningDiveTeleport;
    }

    public void OnTriggerEnter(Collider2D other)
    {      
    }

    private void HandleBossMainLogic()
    {
        #region MainBossLogic
        // Distance is measured in 2D, so z is ignored.
        float distance = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);
       
        // One branch runs per frame, in priority order. An active combo or cut sequence blocks
        // everything else. Then come cuts, jump back, lightning, dive, combo, resting movement,
        // approach, retreat and standing still.
        if (hasAttackCombo){}
        else if (isUnlimitedCutting){}
        else if (canUnlimitedCuts && HasFinishedAttacking() && unlimitedCutsEnabled)
        {
            canUnlimitedCuts = false;
            isUnlimitedCutting = true;

            enemyBase.MyAnim.SetTrigger("Jump Invisible");
            enemyBase.MyAnim.SetBool("IsInvisible", true);

            // The camera follows otherTargets[0] during the cuts, and UnrestrictedTimers later
            // switches it back to the target.
            enemyBase.cameraController.targetTransofrm = enemyBase.cameraController.otherTargets[0];
            enemyBase.cameraController.StartChangeFOV(78f, 86f, 2f);

            enemyBase.MyAnim.speed = 2f;
        }
        else if (canJumpBack && distance <= 5f && !enemyBase.Attack && !hasAttackCombo)
        {
            canJumpBack = false;
            enemyBase.MyAnim.SetTrigger("Jump Back");
        }
        else if (canLightningAttack && HasFinishedAttacking() && lightningAttackEnabled)
        {
            canLightningAttack = false;
            enemyBase.MyAnim.SetTrigger("Call Thunder");
        }
        else if (canLightningDive && HasFinishedAttacking() && lightningDiveEnabled)
        {
            canLightningDive = false;
            enemyBase.MyAnim.SetTrigger("Lightning Dive");
        }
        else if (canAttackCombo && HasFinishedAttacking() && distance <= 8f)
        {          
            canAttackCombo = false;
            enemyBase.MyAnim.SetTrigger("Forward Slash");

            if (canSpinSlash)
            {
                enemyBase.MyAnim.SetBool("Spin Slash Enabled", true);
            }

            // The boss stops facing the target for the whole combo. AttackComboEnd lets it face
            // the target again.
            enemyBase.disableLookAt = true;
            hasAttackCombo = true;
        }
        else if (attackRest && !enemyBase.Attack)
        {
            // While resting, the boss backs away from a target within 6 units and otherwise stands
            // still.
            if (distance <= 6f)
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
        else if (distance > 6f && !enemyBase.Attack)
        {
            MoveTowards();
        }
        else if (distance < 3f && !enemyBase.Attack)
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
        #endregion
    }

    private void HandleRemainingHealth()
    {
        #region DamagedLogic
        if (enemyBase.isDamaged)
        {
            float healthPercent = 0;
            float currentHealth = enemyBase.currentHealth;
            float maxHealth = enemyBase.maxHealth;

            // The percentage uses the scaled maxHealth. It reaches 0 or less only when current
            // health is 0 or below, as with 0/1400.
            healthPercent = ((currentHealth / maxHealth) * 100);

            if (healthPercent <= 0)
            {
                // Pending attack and jump triggers are cleared so they cannot fire after the
                // flinch into the next phase.
                enemyBase.MyAnim.ResetTrigger("Forward Thrust");
                enemyBase.MyAnim.ResetTrigger("Forward Slash");
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                enemyBase.MyAnim.ResetTrigger("Jump Back");
                enemyBase.MyAnim.SetTrigger("Flinch");
                enemyBase.ZeroVelocity();

                enemyBase.PlayRoundRobinAudio(14);

                //Phase 2
                enemyBase.battleMusicManager.ChangePhase(1);

                //UI
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
        #endregion
    }

    //TIMER
    private void Timers()
    {
        #region AttackRestLogic
        //AttackRest
        if (attackRest)
        {
            // Counts down from the value Rest set, then clears both this state's flag and the flag
            // in enemyData.
            if(attackRestTimer > 0f)
            {
                attackRestTimer -= Time.deltaTime;
            }
            else
            {
                attackRest = false;
                enemyBase.enemyData.attackRest = false;
            }
        } 
        #endregion

        // No ability cooldown advances during rest, so rest time adds to every cooldown.
        if (attackRest)
            return;

        #region AvailableAbilityTimerLogics
        //Forward Slash
        if(!canAttackCombo && !hasAttackCombo)
        {
            // Runs only when no combo is available or running. On Normal, a finished combo is
            // followed by 1 second of rest and then 1.25 seconds of counting.
            if(attackTimer < attackComboCooldown)
            {
                attackTimer += Time.deltaTime;
            }
            else
            {
                attackTimer = 0f;
                canAttackCombo = true;
            }
        }

        //Jump Back Cooldown
        if (!canJumpBack)
        {
           if(jumpBackTimer < jumpBackCooldown)
            {
                jumpBackTimer += Time.deltaTime;
            }
            else
            {
                jumpBackTimer = 0f;
                canJumpBack = true;
            }
        }

        //Lightning Abilitiy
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

        //Unlimited Cuts Ability
        if(!canUnlimitedCuts && !isUnlimitedCutting)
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
        #endregion

        #region NewAbilities
        //Lightning Dive Ability
        if(!canLightningDive)
        {
            if(lightningDiveTimer < lightningDiveCooldown)
            {
                lightningDiveTimer += Time.deltaTime;
            }
            else
            {
                lightningDiveTimer = 0f;
                canLightningDive = true;
            }
        }
        #endregion
    }

    //VERY IMPORTANT TIMERS, ALWAYS EXECUTED
    private void UnrestrictedTimers()
    {
        #region LightningAbilityLogic
        // Runs whatever the attack, flinch or rest state, so strikes keep landing while the boss
        // plays other animations.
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
                    // In single mode, each delay spawns one strike at the next stored point.
                    // LightningAttack's 5 strikes land 0.3 seconds apart, about 1.5 seconds in
                    // all.
                    if (!isLightningAll)
                    {
                        lightningAttackDelayTimer = 0f;
                        enemyBase.SpawnProjectile("Lightning Strike", lightningLocationsList[lightningStrikeCounter]);

                        lightningStrikeCounter++;
                        enemyBase.WeakShake();
                    }
                    else
                    {
                        // In all-at-once mode, one 0.5 second delay passes and then every stored
                        // point strikes together, ending the volley without reaching the counter
                        // limit.
                        lightningAttackDelayTimer = 0f;

                        foreach (Vector3 location in lightningLocationsList)
                        {
                            enemyBase.SpawnProjectile("Lightning Strike", location);
                        }

                        enemyBase.MediumShake();
                        startLightningAttack = false;
                    }
                }

            }
            else
            {
                // Reached after the fifth single strike, when the counter equals
                // lightningStrikeCount.
                startLightningAttack = false;
            }
        }
        #endregion

        #region UnlimitedCutsImprovedLogic
        if(zoomOutTimer > 0f)
        {
            zoomOutTimer -= Time.deltaTime;
        }
        else
        {
            // The retarget happens once per arming, so the camera is free to follow other targets
            // until the timer is re-armed.
            if(!doOnceZoomOut)
            {
               doOnceZoomOut = true;
               enemyBase.cameraController.targetTransofrm = enemyBase.Target;
            }
        }

        #endregion
    }

    private bool HasFinishedAttacking()
    {
        //Checks if it's ready to perform new attacks
        if (!enemyBase.Attack && !attackRest && !hasAttackCombo)
        {
            // True only when the boss is not in an attack animation, not resting and not in a
            // combo.
            return true;
        }
        return false;
    }

    private void MoveTowards()
    {
        enemyBase.MoveHorizontal();
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        enemyBase.MyAnim.SetBool("IsWalking", true);
    }

    private void Rest()
    {
        // The countdown in Timers starts from the full rest time, and every ability cooldown is
        // paused until it runs out.
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

    private void AttackComboEnd()
    {
        // Resetting the counter lets the next combo count from 1 again.
        attackComboCounter = 0;
        hasAttackCombo = false;
        enemyBase.disableLookAt = false;
        Rest();
    }

    private void LightningAttack()
    {
        lightningLocationsList.Clear();

        lightningAttackDelay = 0.3f;
        float range = 5f;

        float lastPosX = enemyBase.transform.position.x;
        float pos = 0f;

        // Places points 5 units apart in the facing direction, starting from the boss. A boss at x
        // 2 facing right gets 7, 12, 17, 22 and 27. Strikes start at height 16, and markers are
        // shown at height 7.
        for (int i = 0; i < lightningStrikeCount; i++)
        {
            if (enemyBase.GetDirection().x > 0f)
            {
                pos = lastPosX + range;
            }
            else
            {
                pos = lastPosX - range;
            }

            lightningLocationsList.Add(new Vector3(pos, 16f, 1f));
            enemyBase.SpawnProjectileMarker(1.1f, new Vector3(pos, 7f, 1f), false);
            lastPosX = pos;
        }

        isLightningAll = false;

        // Starting at 0 makes UnrestrictedTimers play the strikes one by one, in list order.
        lightningStrikeCounter = 0;
        startLightningAttack = true;
    }

    private void LightningAll()
    {
        lightningLocationsList.Clear();

        lightningAttackDelay = 0.5f;
        float range = 7f;

        // Fixed arena points that ignore the boss position: -16, then eight 7-unit steps to 40,
        // for 9 points in all.
        float lastPosX = -16f;
        float pos = 0f;

        lightningLocationsList.Add(new Vector3(lastPosX, 16f, 1f));
        enemyBase.SpawnProjectileMarker(1f, new Vector3(lastPosX, 7f, 1f), false);

        for (int i = 0; i < 8; i++)
        {
            pos = lastPosX + range;
            lightningLocationsList.Add(new Vector3(pos, 16f, 1f));
            enemyBase.SpawnProjectileMarker(1f, new Vector3(pos, 7f, 1f), false);
            lastPosX = pos;
        }

        isLightningAll = true;

        // The counter is set one below the limit so the volley check passes once before all points
        // fire together.
        lightningStrikeCounter = lightningStrikeCount - 1;
        startLightningAttack = true;
    }
   
    private void InitiateCut()
    {
        // The boss is turned to face the target after each teleport, even though a combo may have
        // set disableLookAt.
        enemyBase.disableLookAt = false;
        enemyBase.ZeroVelocity();
        enemyBase.SetGravity(0);
        enemyBase.LookAtTarget();

        // The cycle is diagonal from high right, diagonal from high left, forward from ground
        // right, and forward from ground left. Eight cuts run the cycle twice.
        if (cutIndex == 0)
        {
            enemyBase.transform.position = new Vector3(enemyBase.Target.position.x + 10f, 8.5f, enemyBase.transform.position.z);
            enemyBase.MyAnim.SetTrigger("Teleport Slash Diagonal");                    
        }
        else if (cutIndex == 1)
        {
            enemyBase.transform.position = new Vector3(enemyBase.Target.position.x - 10f, 8.5f, enemyBase.transform.position.z);
            enemyBase.MyAnim.SetTrigger("Teleport Slash Diagonal");
        }
        else if(cutIndex == 2)
        {
            enemyBase.transform.position = new Vector3(enemyBase.Target.position.x + 10f, 0f, enemyBase.transform.position.z);
            enemyBase.MyAnim.SetTrigger("Teleport Slash Forward");
        }
        else if (cutIndex == 3)
        {
            enemyBase.transform.position = new Vector3(enemyBase.Target.position.x - 10f, 0f, enemyBase.transform.position.z);
            enemyBase.MyAnim.SetTrigger("Teleport Slash Forward");
        }

        cutIndex++;

        // Wraps after index 3, so the sequence repeats from the high right diagonal.
        if (cutIndex > 3)
        {
            cutIndex = 0;
        }     
    }
    
    private void LightningDiveTeleport()
    {
        // Called through custom event slot 2. It places the boss directly above the target at
        // height 9 and keeps its own z.
        enemyBase.transform.position = new Vector3(enemyBase.Target.position.x, 9f, enemyBase.transform.position.z);
    }
}
