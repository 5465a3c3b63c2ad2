/*
 * Drives a mage boss that charges spells, casts one of three tiers for its current element,
 * teleports to the opposite side of the arena and switches between Fire, Water and Earth. Enter
 * scales its stats by difficulty and hooks its handlers onto the EnemyBase events, and Exit
 * removes them again. Each Execute call runs the grounded decision logic and the music phase
 * check, and it runs the cooldown timers when the mage is neither attacking nor flinching. A cast
 * only sets flags and animator triggers. The effects come from the handlers in the EvCustomEvents
 * slots, and AttackEnded clears the cast afterwards, so charge, cast and end of attack happen in
 * that order.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// All state for a fight lives in the private fields at the bottom of the class, so each new
/// instance starts from their initializers. The waiting state creates a new instance when the
/// battle starts.
/// </summary>
public class MageEnemyPattern1 : IEnemyState
{
    /// <summary>
    /// Enter must run before Execute because it stores enemyBase, which every other method uses.
    /// Each call multiplies health, phase thresholds and damage again, so entering twice on the
    /// same EnemyBase would compound the multipliers.
    /// </summary>
    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;
        enemyBase.EvEndJump += OnGrounded;

        // A new seven-slot array replaces any handlers already stored on the EnemyBase. A slot's
        // index is the number passed to DelayedCustomEvent or CustomEventTrigger, for example 3
        // for the fire explosion and 6 for the rock drop in Tier3Spell. Using += on a null slot
        // works because combining a delegate with null gives the handler itself.
        enemyBase.EvCustomEvents = new System.Action[7];
        enemyBase.EvCustomEvents[0] += Tier1Spell;
        enemyBase.EvCustomEvents[1] += Tier2Spell;
        enemyBase.EvCustomEvents[2] += Tier3Spell;
        enemyBase.EvCustomEvents[3] += SpawnExplosion; //Ally only
        enemyBase.EvCustomEvents[4] += TeleportToPosition;
        enemyBase.EvCustomEvents[5] += SpawnIceGeyser;
        enemyBase.EvCustomEvents[6] += SpawnRockDrop;

        //Scale based on game mode
        float currHPMultiplier = 0f;
        float strengthMultiplier = 0f;
        // Heroic and Nightmare overwrite the field defaults, and any other difficulty keeps the
        // initializers. Example on Heroic: currentHealth 1000 becomes 1400 and maxHealth becomes
        // 1400. Each phaseHPs entry is scaled by the same 1.4, so the thresholds keep their
        // proportion to the health pool.
        if (GameDataManager.instance.currentDifficulty == (GameDataManager.DIFFICULTY.Heroic))
        {
            currHPMultiplier = 1.4f;
            strengthMultiplier = 1.2f;
            attackRestCooldown = 0.6f;
            enemyBase.currentHealth = enemyBase.currentHealth * currHPMultiplier;
            // maxHealth is copied from the scaled currentHealth, so the mage starts the fight at
            // 100 percent under the ratio that HandleRemainingHealth computes.
            enemyBase.maxHealth = enemyBase.currentHealth;
            for(int i = 0; i < enemyBase.phaseHPs.Length; i++)
            {
                enemyBase.phaseHPs[i] *= currHPMultiplier;
            }
            enemyBase.minDamage *= strengthMultiplier;
            enemyBase.maxDamage *= strengthMultiplier;
            enemyBase.moveSpeed = 6.0f;
            // An animator speed of 1.2 plays every mage animation clip 1.2 times faster.
            enemyBase.MyAnim.speed = 1.2f;
            attackCooldown = 0.8f;

            chargeMultiplier = 1.3f;
            tier1Cooldown = 0.8f;
            tier2Cooldown = 1.5f;
            tier3Cooldown = 4.9f;
            teleportCooldown = 3.0f;
            changeElementCooldown = 6.0f;

        }
        else if (GameDataManager.instance.currentDifficulty == (GameDataManager.DIFFICULTY.Nightmare))
        {
            // Nightmare uses the same steps as Heroic with larger multipliers and shorter
            // cooldowns, for example a 0.4 s attack cooldown instead of 0.8 s.
            currHPMultiplier = 1.7f;
            strengthMultiplier = 1.3f;
            attackRestCooldown = 0.55f;
            enemyBase.currentHealth = enemyBase.currentHealth * currHPMultiplier;
            enemyBase.maxHealth = enemyBase.currentHealth;
            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
            {
                enemyBase.phaseHPs[i] *= currHPMultiplier;
            }
            enemyBase.minDamage *= strengthMultiplier;
            enemyBase.maxDamage *= strengthMultiplier;
            enemyBase.moveSpeed = 6.2f;
            enemyBase.MyAnim.speed = 1.25f;
            attackCooldown = 0.4f;
            

            chargeMultiplier = 1.5f;
            tier1Cooldown = 0.5f;
            tier2Cooldown = 0.8f;
            tier3Cooldown = 3.5f;
            teleportCooldown = 2.3f;
            changeElementCooldown = 4.0f;
        }

        // Of the action flags, only canAttack and canTier1 start true. canTier2, canTier3,
        // canTeleport and canChangeElement start false, so those actions first become available
        // once their cooldowns elapse in Timers.
        canTier1 = true;
        // The mage always opens in Fire. ChangeElement later excludes whichever element is current
        // when it picks the next one.
        enemyBase.currentElement = EnemyBase.MAGE_ELEMENTS.Fire;
        enemyBase.AdjustEnemyStats();
    }

    public void Execute()
    {
        // Once the target is dead, nothing runs: movement, casting and all timers freeze, and the
        // animator keeps the flags it had.
        if (enemyBase.TargetController.isDead)
        {
            return;
        }

        HandleBossMainLogic();
        HandleRemainingHealth();

        // Cooldowns only advance while the mage is neither attacking nor flinching, so a hit that
        // causes a flinch delays every ready flag.
        if (!enemyBase.Attack && !enemyBase.Flinch)
        {
            Timers();
        }

        UnrestrictedTimers();
    }

    private void AttackEntered()
    {
    }

    /// <summary>
    /// Runs on EvEndAttack. A finished cast or other attack starts the rest period, but a teleport
    /// does not. hasTeleport is read before the last block clears it, so the order of these three
    /// blocks matters.
    /// </summary>
    private void AttackEnded()
    {
        if (!hasTeleport)
        {
            Rest();
        }
        

        // Clearing hasCastSpell reopens the decision block in HandleBossMainLogic and lets the
        // tier cooldowns in Timers resume. Resetting flipDisabled undoes the facing lock set by
        // CastSpell.
        if (hasCastSpell)
        {
            hasCastSpell = false;
            enemyBase.MyAnim.SetBool("ChargingSpell", false);
            enemyBase.flipDisabled = false;
        }

        if (hasTeleport)
        {
            hasTeleport = false;
        }
    }

    /// <summary>
    /// Exit removes exactly the handlers Enter added. The seven-slot array itself stays on the
    /// EnemyBase.
    /// </summary>
    public void Exit()
    {
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;
        enemyBase.EvEndJump -= OnGrounded;
        enemyBase.EvCustomEvents[0] -= Tier1Spell;
        enemyBase.EvCustomEvents[1] -= Tier2Spell;
        enemyBase.EvCustomEvents[2] -= Tier3Spell;
        enemyBase.EvCustomEvents[3] -= SpawnExplosion; //Ally only
        enemyBase.EvCustomEvents[4] -= TeleportToPosition;
        enemyBase.EvCustomEvents[5] -= SpawnIceGeyser;
        enemyBase.EvCustomEvents[6] -= SpawnRockDrop;
    }

    public void OnTriggerEnter(Collider2D other)
    {
    }

    /// <summary>
    /// Picks one action per frame in priority order: start a charge, teleport, change element,
    /// continue a charge, keep distance while resting, approach, or stand still. Nothing happens
    /// while the mage is airborne. While hasCastSpell is true the whole block is skipped until
    /// AttackEnded clears it.
    /// </summary>
    private void HandleBossMainLogic()
    {
        // The distance is refreshed every frame before any early return, so the checks below
        // always see the current value.
        distInBetween = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        // waitingTimer is set to 1 second after an element change and blocks every other action.
        // Calling StopWalking here also keeps resetting the 0.2 second walk delay, so movement
        // resumes 0.2 s after the pause ends.
        if (waitingTimer > 0)
        {
            waitingTimer -= Time.deltaTime;
            StopWalking();
            return;
        }

        if (enemyBase.grounded)
        {
            // While a teleport is pending, the walk flags are cleared and nothing else runs until
            // AttackEnded resets hasTeleport. TeleportToPosition moves the mage when custom event
            // slot 4 fires.
            if (hasTeleport)
            {
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                return;
            }

            if (!hasCastSpell)
            {
                //Cast Spell
                if (canAttack && HasFinishedAttacking() && !isCharging)
                {
                    canAttack = false;
                    enemyBase.MyAnim.SetBool("ChargingSpell", true);
                    enemyBase.MyAnim.SetTrigger("StartCharging");
                    enemyBase.loopingSources[0].Play();
                    enemyBase.ToggleMagicCircle(true);
                    isCharging = true;

                    doTierPing1 = true;
                    doTierPing2 = true;
                    doTierPing3 = true;

                    DisableChargeStaff();
                }
                //Teleport
                else if (canTeleport && !hasCastSpell && (distInBetween < 8.0f))
                {
                    canTeleport = false;
                    enemyBase.MyAnim.SetTrigger("IsTeleport");
                    hasTeleport = true;
                }
                //Change Elements
                else if (canChangeElement && !enemyBase.Attack && !isCharging && !hasTeleport)
                {
                    canChangeElement = false;
                    ChangeElement();

                    //slight pause before converting elements
                    waitingTimer = 1f;
                }

                //handles charging
                else if (isCharging)
                {
                    // The charge grows by elapsed seconds. The staff scale on x and z is 1 +
                    // charge, clamped to the range 1 to 3. Example: 0.5 s gives 1.5, and from 2 s
                    // on the scale stays at 3.
                    chargeAmount += Time.deltaTime;
                    float newScale = 1f + chargeAmount;
                    newScale = Mathf.Clamp(newScale, 1f, 3f);
                    enemyBase.otherAnimators[0].transform.parent.localScale = new Vector3(newScale, 1f, newScale);

                    //Fire, Move back immediately since we dont need too close for our spells
                    if (enemyBase.currentElement == EnemyBase.MAGE_ELEMENTS.Fire ||
                        enemyBase.currentElement == EnemyBase.MAGE_ELEMENTS.Wind)
                    {
                        // Fire and Wind back away until they are 12 units from the target and then
                        // stand. Water and Earth handle their own spacing in the switch below.
                        if (distInBetween < 12.0f)
                        {
                            WalkBack();
                        }
                        else
                        {
                            StopWalking();
                        }
                    }

                    // The pings at 0.1, 0.5 and 2.4 seconds light the staff tier effects in order,
                    // each once per charge. The third ping lands just before the 2.5 second
                    // overcharge used for tier 3.
                    if (chargeAmount > 0.1f && doTierPing1)
                    {
                        doTierPing1 = false;
                        enemyBase.PlayRoundRobinAudioNoPitchChange(0); //charge charge1
                        ChargeStaff(1);
                    }

                    if (chargeAmount > 0.5f && doTierPing2)
                    {
                        doTierPing2 = false;
                        enemyBase.PlayRoundRobinAudioNoPitchChange(1); //charge charge2
                        ChargeStaff(2);
                    }

                    if (chargeAmount > 2.4f && doTierPing3)
                    {
                        doTierPing3 = false;
                        enemyBase.PlayRoundRobinAudioNoPitchChange(2); //charge charge3
                        ChargeStaff(3);
                    }


                    //walk backs while charging
                    switch (enemyBase.currentElement)
                    {
                        // For each element: a charge of 2.5 s or more casts tier 3 if it is ready.
                        // Once tier 3 is on cooldown, tier 2 needs 1 to 3 s of charge and tier 1
                        // depends on distance. While tier 3 is ready but the charge is under 2.5
                        // s, nothing is cast and charging continues.
                        case EnemyBase.MAGE_ELEMENTS.Fire:
                            if (canTier3 && chargeAmount >= 2.5f) //overcharged
                            {
                                enemyBase.MyAnim.SetTrigger("CastMagic2");
                                CastSpell();
                                canTier3 = false;
                                enemyBase.loopingSources[0].Play();
                                // The break skips the lower-tier checks, so at most one spell
                                // starts per frame.
                                break;
                            }

                            if (!canTier3)
                            {
                                //check if far enough to cast fireball
                                if(distInBetween > 10f && chargeAmount > 1.0f && chargeAmount < 3.0f && canTier2)
                                {
                                    // The fireball needs more than 10 units of distance, which the
                                    // backing away above usually creates. Example: at distance 11
                                    // with 1.2 s of charge and tier 2 ready, CastMagic fires.
                                    enemyBase.MyAnim.SetTrigger("CastMagic");
                                    CastSpell();
                                    canTier2 = false;
                                    enemyBase.loopingSources[0].Play();
                                }
                                //close for fire spurt
                                else if(distInBetween > 5f && distInBetween < 7f && canTier1)
                                {
                                    // The fire spurt needs the target between 5 and 7 units away.
                                    // Outside both windows the charge keeps growing, with the
                                    // staff scale capped at 3.
                                    enemyBase.MyAnim.SetTrigger("MinorMagic");
                                    CastSpell();
                                    canTier2 = false;
                                    enemyBase.loopingSources[0].Play();
                                }
                            }
                            break;
                        // Water backs away while a tier 2 or tier 3 spell is still available. Once
                        // both are on cooldown it closes to within 4 units, which sets up its tier
                        // 1 window of 3 to 5 units.
                        case EnemyBase.MAGE_ELEMENTS.Water:
                            //should be close to cast
                            if (canTier3 || canTier2)
                            {
                                WalkBackOnCharging();
                            }
                            else if(distInBetween > 4.0f)
                            {
                                MoveTowards();
                            }

                            if (canTier3 && chargeAmount >= 2.5f) //overcharged
                            {
                                enemyBase.MyAnim.SetTrigger("CastMagic2");
                                CastSpell();
                                canTier3 = false;
                                enemyBase.loopingSources[0].Play();
                                break;
                            }

                            if (!canTier3)
                            {
                                //Walk away for tier 2 attack
                                if (chargeAmount > 1.0f && chargeAmount < 3.0f && canTier2)
                                {
                                    // Unlike fire, water tier 2 has no distance condition. It only
                                    // needs a charge between 1 and 3 seconds.
                                    enemyBase.MyAnim.SetTrigger("CastMagic");
                                    CastSpell();
                                    canTier2 = false;
                                    enemyBase.loopingSources[0].Play();
                                }
                                //stand/walk away less for tier 1
                                else if (distInBetween > 3f && distInBetween < 5f && canTier1)
                                {
                                    enemyBase.MyAnim.SetTrigger("MinorMagic");
                                    CastSpell();
                                    canTier2 = false;
                                    enemyBase.loopingSources[0].Play();
                                }
                            }
                            break;
                        // Earth backs away only while tier 3 is ready. Otherwise it approaches to
                        // within 3 units and passes through its 3 to 5 unit tier 1 window on the
                        // way.
                        case EnemyBase.MAGE_ELEMENTS.Earth:
                            //Stay close
                            if (canTier3)
                            {
                                WalkBackOnCharging();
                            }
                            else if(distInBetween > 3.0f)
                            {
                                MoveTowards();
                            }

                            if(canTier3 && chargeAmount >= 2.5f) //overcharged
                            {
                                enemyBase.MyAnim.SetTrigger("CastMagic2");
                                CastSpell();
                                canTier3 = false;
                                enemyBase.loopingSources[0].Play();
                                break;
                            }

                            if (!canTier3)
                            {
                                //Tier2 Spell
                                if (chargeAmount > 1.0f && chargeAmount < 3.0f && canTier2)
                                {
                                    enemyBase.MyAnim.SetTrigger("CastMagic");
                                    CastSpell();
                                    canTier2 = false;
                                    enemyBase.loopingSources[0].Play();
                                }
                                //Tier1
                                else if (distInBetween > 3f && distInBetween < 5f && canTier1)
                                {
                                    enemyBase.MyAnim.SetTrigger("MinorMagic");
                                    CastSpell();
                                    canTier2 = false;
                                    enemyBase.loopingSources[0].Play();
                                }
                            }
                            break;
                        case EnemyBase.MAGE_ELEMENTS.Wind:
                            break;
                    }
                }

                //walking logics below here
                else if (attackRest)
                {
                    // During the rest period the mage first waits out the 0.2 s delay from
                    // StopWalking. It then backs away, but it stands still once it is beyond x =
                    // 15 or x = -15 or already 12 or more units from the target.
                    if (waitBeforeAvoidTimer > 0)
                    {
                        waitBeforeAvoidTimer -= Time.deltaTime;
                    }
                    else //temp fix for locking camera bounds compared to old system that damaged the player if they were at the corners
                    {
                        if (enemyBase.transform.position.x > 15.0f || enemyBase.transform.position.x < -15.0f || distInBetween >= 12.0f)                        
                        {
                            StopWalking();
                        }
                        else
                        {
                            WalkBack();
                        }
                    }
                }
                else if (!enemyBase.Attack && distInBetween > 3.7f)
                {
                    //walk slight delay
                    if (waitBeforeAvoidTimer > 0)
                    {
                        // Outside the rest period and any attack, the mage approaches while
                        // farther than 3.7 units, after the same 0.2 s delay.
                        waitBeforeAvoidTimer -= Time.deltaTime;
                    }
                    else
                    {
                        MoveTowards();
                    }
                }
                else
                {
                    StopWalking();
                }
            }
        }
    }

    /// <summary>
    /// Stops every particle system in otherParticleSystems, including indices 0 to 8 that
    /// ChargeStaff starts. It runs at charge start and after each tier spell.
    /// </summary>
    private void DisableChargeStaff()
    {
        for(int i = 0; i < enemyBase.otherParticleSystems.Length; i++)
        {
            enemyBase.otherParticleSystems[i].Stop();
        }
    }

    /// <summary>
    /// Maps element and tier to a particle index: Fire uses 0 to 2, Water 3 to 5 and Earth 6 to 8.
    /// Example: Water tier 2 plays index 4. Wind, or a tier outside 1 to 3, plays nothing.
    /// </summary>
    private void ChargeStaff(int tier)
    {
        switch (enemyBase.currentElement)
        {
            case EnemyBase.MAGE_ELEMENTS.Fire:
                if(tier == 1) 
                    enemyBase.otherParticleSystems[0].Play();
                else if(tier == 2)
                    enemyBase.otherParticleSystems[1].Play();
                else if(tier == 3)
                    enemyBase.otherParticleSystems[2].Play();

                break;
            case EnemyBase.MAGE_ELEMENTS.Water:
                if (tier == 1)
                    enemyBase.otherParticleSystems[3].Play();
                else if (tier == 2)
                    enemyBase.otherParticleSystems[4].Play();
                else if (tier == 3)
                    enemyBase.otherParticleSystems[5].Play();
                break;
            case EnemyBase.MAGE_ELEMENTS.Earth:
                if (tier == 1)
                    enemyBase.otherParticleSystems[6].Play();
                else if (tier == 2)
                    enemyBase.otherParticleSystems[7].Play();
                else if (tier == 3)
                    enemyBase.otherParticleSystems[8].Play();
                break;
        }
    }

    private void HandleRemainingHealth()
    {
        // The percentage is currentHealth divided by maxHealth times 100. Example: 900 of 1400
        // gives about 64.3, which crosses 65 and starts music phase 1. 490 of 1400 gives 35 and
        // starts phase 2. A single big hit can pass both thresholds in one frame, and then phase 1
        // is applied before phase 2.
        if (enemyBase.isDamaged)
        {            
            float currHpPercent = 0f;
            float maxHP = enemyBase.currentHealth;
            float curHP = enemyBase.maxHealth;
            currHpPercent = ((maxHP / curHP) * 100f);

            //Check if its player mode or not, so this is only for player enemys
            if (currHpPercent <= 65f && !enemyBase.playerAlly && !doOnceChangeMusic1)
            {
                doOnceChangeMusic1 = true;
                enemyBase.battleMusicManager.ChangePhase(1);
            }
            if (currHpPercent <= 35f && !enemyBase.playerAlly && !doOnceChangeMusic2)
            {
                doOnceChangeMusic2 = true;
                enemyBase.battleMusicManager.ChangePhase(2);
            }
        }
    }

    /// <summary>
    /// The rest countdown runs first. While resting, with no element-change pause pending, the
    /// method returns early and every cooldown below freezes. Example: a 1.2 s rest adds 1.2 s to
    /// any cooldown that was running.
    /// </summary>
    private void Timers()
    {
        //Avoid target stuff if attack rest
        if (attackRest)
        {
            if (attackRestTimer > 0)
            {
                attackRestTimer -= Time.deltaTime;
            }
            else
            {
                attackRest = false;
                enemyBase.enemyData.attackRest = false;
            }
        }

        if (attackRest && waitingTimer <= 0)
        {
            return;
        }

        //attack timers
        if (!canAttack && !isCharging && !hasCastSpell)
        {
            // The attack timer counts up only while no charge or cast is in progress. The frame
            // after it reaches attackCooldown (1.3 s by default), canAttack is set again and the
            // timer goes back to 0.
            if (attackTimer < attackCooldown)
            {
                attackTimer += Time.deltaTime;
            }
            else
            {
                attackTimer = 0f;
                canAttack = true;
            }
        }

        //Teleport
        if (!canTeleport)
        {
            // The teleport cooldown keeps running during charges and casts, unlike the attack and
            // tier timers.
            if (teleportTimer < teleportCooldown)
            {
                teleportTimer += Time.deltaTime;
            }
            else
            {
                teleportTimer = 0f;
                canTeleport = true;
            }
        }

        //Tier3 Cooldown
        if (!canTier3 && !hasCastSpell)
        {
            // Tier timers pause while hasCastSpell is set, so a tier's cooldown only starts
            // counting after that cast's attack has ended.
            if (tier3Timer < tier3Cooldown)
            {
                tier3Timer += Time.deltaTime;
            }
            else
            {
                tier3Timer = 0f;
                canTier3 = true;
            }
        }
        //Tier2 Cooldown
        if (!canTier2 && !hasCastSpell)
        {
            if (tier2Timer < tier2Cooldown)
            {
                tier2Timer += Time.deltaTime;
            }
            else
            {
                tier2Timer = 0f;
                canTier2 = true;
            }
        }

        //Tier1 Cooldown
        if (!canTier1 && !hasCastSpell)
        {
            if (tier1Timer < tier1Cooldown)
            {
                tier1Timer += Time.deltaTime;
            }
            else
            {
                tier1Timer = 0f;
                canTier1 = true;
            }
        }    

        //Change elements
        if (!canChangeElement)
        {
            // The element cooldown is not tied to charging or casting. The change itself still
            // waits for the conditions in HandleBossMainLogic.
            if(changeElementTimer < changeElementCooldown)
            {
                changeElementTimer += Time.deltaTime;
            }
            else
            {
                changeElementTimer = 0f;
                canChangeElement = true;
            }
        }
    }

    private void UnrestrictedTimers()
    {
    }

    private bool HasFinishedAttacking()
    {
        // Returns true only when neither an attack animation nor the rest period is active. A new
        // charge requires this.
        if (!enemyBase.Attack && !attackRest)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Runs on EvEndJump, so landing starts the same rest period as a finished attack.
    /// </summary>
    private void OnGrounded()
    {
        Rest();
        enemyBase.DisableAttackColliders();
    }

    //Walking
    private void MoveTowards() 
    {
        enemyBase.MoveHorizontal();
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        enemyBase.MyAnim.SetBool("IsWalking", true);
    }

    private void WalkBack()
    {
        enemyBase.AvoidTargetHorizontaly();
        enemyBase.MyAnim.SetBool("IsWalking", false);
        enemyBase.MyAnim.SetBool("IsWalkingBack", true);
    }

    /// <summary>
    /// Besides clearing both walk flags, StopWalking resets the 0.2 s delay, so any frame spent
    /// standing postpones the next approach or retreat by that much.
    /// </summary>
    private void StopWalking()
    {
        waitBeforeAvoidTimer = 0.2f;
        enemyBase.MyAnim.SetBool("IsWalking", false);
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
    }

    /// <summary>
    /// Uses the same 12 unit retreat limit as the Fire and Wind charging branch.
    /// </summary>
    private void WalkBackOnCharging()
    {
        if(distInBetween < 12.0f)
        {
            WalkBack();
        }
        else
        {
            StopWalking();
        }
    }

    private void Rest()
    {
        // Resets the countdown to attackRestCooldown: 1.2 s by default, 0.6 s on Heroic and 0.55 s
        // on Nightmare. Timers clears the flag when the countdown runs out.
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

    private void ChangeElement()
    {
        // The draw is an integer from 0 to 4, and the switch below maps 0 and 4 to Fire, 1 and 3
        // to Water, and 2 to Earth. Each current value has two denied values that cover the draws
        // mapping back to it under the 0 = Fire, 1 = Water, 2 = Earth numbering. Example: from
        // Water (1), draws of 1 and 3 are rerolled, 0 or 4 gives Fire and 2 gives Earth.
        int curElem = (int)enemyBase.currentElement;
        int nextElem = 0;

        //pick random element, not the current element
        nextElem = Random.Range(0, 5);

        //random element
        int denied1 = 0;
        int denied2 = 0; 
        if (curElem == 0)
        {
            denied1 = 0; denied2 = 4;
        }
        else if (curElem == 1)
        {
            denied1 = 1; denied2 = 3;
        }
        else if (curElem == 2)
        {
            denied1 = 2; denied2 = 5;
        }
        // At least three of the five draws are allowed for any current value, so the loop ends.
        while(nextElem == denied1 || nextElem == denied2)
        {
            nextElem = Random.Range(0, 5);
        }

        //0 = Fire, 1 = Water, 2 = Earth
        switch (nextElem)
        {
            // Each element enables its own entry among otherGameObjects 0 to 2 and disables the
            // others, including index 3.
            case 0:
            case 4:
                enemyBase.currentElement = EnemyBase.MAGE_ELEMENTS.Fire;
                enemyBase.otherGameObjects[0].SetActive(true); //Fire
                enemyBase.otherGameObjects[1].SetActive(false);
                enemyBase.otherGameObjects[2].SetActive(false);
                enemyBase.otherGameObjects[3].SetActive(false);
                break;
            case 1:
            case 3:
                enemyBase.currentElement = EnemyBase.MAGE_ELEMENTS.Water;
                enemyBase.otherGameObjects[0].SetActive(false);
                enemyBase.otherGameObjects[1].SetActive(true);  //Water
                enemyBase.otherGameObjects[2].SetActive(false);
                enemyBase.otherGameObjects[3].SetActive(false);
                break;
            case 2:
            case 5:
                enemyBase.currentElement = EnemyBase.MAGE_ELEMENTS.Earth;
                enemyBase.otherGameObjects[0].SetActive(false);
                enemyBase.otherGameObjects[1].SetActive(false);
                enemyBase.otherGameObjects[2].SetActive(true);  //Earth
                enemyBase.otherGameObjects[3].SetActive(false);
                break;
        }
        //Play Sound
        enemyBase.PlayRoundRobinAudioNoPitchChange(17);
    }

    private void CastSpell()
    {
        // Ends the charge and marks the cast. Clearing isCharging and setting hasCastSpell moves
        // HandleBossMainLogic out of the charging branch and freezes the tier timers until
        // AttackEnded. flipDisabled keeps the facing fixed until then.
        enemyBase.flipDisabled = true;
        chargeAmount = 0f;
        hasCastSpell = true;
        isCharging = false;
        enemyBase.ToggleMagicCircle(false);
        enemyBase.otherAnimators[0].transform.parent.localScale = new Vector3(1f, 1f, 1f); //reduce scale of staff when we cast a spell
        // lastElement records the element at cast time, and Tier3Spell reads it instead of
        // currentElement.
        lastElement = enemyBase.currentElement;
    }

    /// <summary>
    /// Tier1
    /// </summary>
    private void Tier1Spell()
    {
        // Runs through slot 0 and reads currentElement when the event fires. playerAlly chooses
        // between the hostile and ally version. Fire picks a left or right sweep by facing, water
        // spawns a bubble shot 2 units to the facing side at y 0, and earth places a spike at
        // projectilePositions[1].
        switch (enemyBase.currentElement)
        {
            case EnemyBase.MAGE_ELEMENTS.Fire:
                if (!enemyBase.playerAlly)
                {
                    //Fire sweep
                    if (!enemyBase.IsFacingRight())
                    {
                        enemyBase.effectsParticleSystems[15].Play();    //enemy fire swirl - FireSweepLeft
                    }
                    else
                    {
                        enemyBase.effectsParticleSystems[3].Play();     //enemy fire swirl - FireSweepRight
                    }
                }
                else  //player ally
                {
                    //Fire sweep ally
                    if (!enemyBase.IsFacingRight())  //left direction
                    {
                        enemyBase.effectsParticleSystems[17].Play();    //ally fire swirl - FireSweepAllyLeft
                    }
                    else
                    {
                        enemyBase.effectsParticleSystems[18].Play();    //ally fire swirl - FireSweepAllyRight
                    }
                }
                enemyBase.PlayRoundRobinAudioNoPitchChange(4); //charge fire start1
                break;
            case EnemyBase.MAGE_ELEMENTS.Water:
                if (!enemyBase.playerAlly)
                {
                    //Water Shooting facing right
                    if (enemyBase.IsFacingRight())
                    {
                        enemyBase.SpawnProjectile("Bubble Shot (enemy)", new Vector3(enemyBase.transform.position.x + 2f, 0, enemyBase.transform.position.z));
                    }
                    else
                    {
                        enemyBase.SpawnProjectile("Bubble Shot (enemy)", new Vector3(enemyBase.transform.position.x - 2f, 0, enemyBase.transform.position.z));
                    }
                }
                else //player ally
                {
                    //Water Shooting facing right
                    if (enemyBase.IsFacingRight())
                    {
                        enemyBase.SpawnPlayerProjectileAtPosition("Bubble Shot (Ally)", new Vector3(enemyBase.transform.position.x + 2f, 0, enemyBase.transform.position.z));
                    }
                    else
                    {
                        enemyBase.SpawnPlayerProjectileAtPosition("Bubble Shot (Ally)", new Vector3(enemyBase.transform.position.x - 2f, 0, enemyBase.transform.position.z));
                    }
                }
                enemyBase.PlayRoundRobinAudioNoPitchChange(8); //charge water start1
                break;
            case EnemyBase.MAGE_ELEMENTS.Earth:
                if (!enemyBase.playerAlly)
                {
                    //Earth Spike decal in front of mage
                    enemyBase.SpawnDecalAtPosition("Earth Spike(enemy)", enemyBase.projectilePositions[1].position, enemyBase.IsFacingRight());
                }
                else //player ally
                {
                    //Earth Spike decal in front of mage
                    SpawnAllyDecalWithColliders("Earth Spike(Ally)", enemyBase.projectilePositions[1].position);
                }
                enemyBase.PlayRoundRobinAudioNoPitchChange(13); //charge earth start1               
                break;
            case EnemyBase.MAGE_ELEMENTS.Wind:
                break;
        }

        // Every tier spell stops the staff effects once its own effect is spawned.
        DisableChargeStaff();
    }

    /// <summary>
    /// Tier2
    /// </summary>
    private void Tier2Spell()
    {
        // Runs through slot 1. Water tier 2 plays the same effect whether the mage is hostile or
        // an ally.
        switch (enemyBase.currentElement)
        {
            case EnemyBase.MAGE_ELEMENTS.Fire:
                if (!enemyBase.playerAlly)
                {
                    //Fireball Projectile
                    enemyBase.SpawnProjectile(0);                    
                }
                else
                {
                    //Fireball Ally Projectile
                    enemyBase.SpawnPlayerProjectileAtPosition("Fireball - Mage", enemyBase.projectilePositions[0].position);
                }
                enemyBase.PlayRoundRobinAudioNoPitchChange(5); //charge fire start2
                break;
            case EnemyBase.MAGE_ELEMENTS.Water:
                //Play enemy water vortex
                enemyBase.effectsParticleSystems[14].Play();
                enemyBase.PlayRoundRobinAudioNoPitchChange(9); //charge water start2
                break;
            case EnemyBase.MAGE_ELEMENTS.Earth:
                if (!enemyBase.playerAlly)
                {
                    //Earth decal at mage
                    enemyBase.SpawnDecalAtPosition("Rock Shield(enemy)", enemyBase.transform.position);
                }
                else
                {
                    SpawnAllyDecalWithColliders("Rock Shield(Ally)", enemyBase.transform.position);
                }
                enemyBase.PlayRoundRobinAudioNoPitchChange(14); //charge earth start2
                break;
            case EnemyBase.MAGE_ELEMENTS.Wind:
                break;
        }

        DisableChargeStaff();
    }

    /// <summary>
    /// Tier3
    /// </summary>
    private void Tier3Spell()
    {
        // Runs through slot 2 and uses lastElement from CastSpell. Fire and water store the
        // target's position, show a 3 second marker there and fire slot 3 or slot 5 one second
        // later, so the target can leave the marked spot. Earth fires slot 6 at once.
        switch (lastElement)
        {
            case EnemyBase.MAGE_ELEMENTS.Fire:
                targetLastPosition = enemyBase.Target.transform.position;
                enemyBase.SpawnProjectileMarker(3.0f, targetLastPosition, true);
                enemyBase.DelayedCustomEvent(1.0f, 3);
                enemyBase.PlayDelayedRoundRobinAudio(6, 1f); //charge fire explosion before EvCustomEvents (3)
                break;
            case EnemyBase.MAGE_ELEMENTS.Water:
                targetLastPosition = enemyBase.Target.transform.position;
                enemyBase.SpawnProjectileMarker(3.0f, targetLastPosition, true);
                enemyBase.DelayedCustomEvent(1.0f, 5);
                enemyBase.PlayRoundRobinAudioNoPitchChange(10); //charge water geyser start
                break;
            case EnemyBase.MAGE_ELEMENTS.Earth:
                //target position
                targetLastPosition = new Vector3(enemyBase.Target.transform.position.x, 40, enemyBase.Target.transform.position.z);
                enemyBase.SpawnProjectileMarker(3.0f, new Vector3(targetLastPosition.x, enemyBase.Target.position.y, enemyBase.Target.position.z), true);
                enemyBase.CustomEventTrigger(6); //earth rock drop
                enemyBase.PlayRoundRobinAudioNoPitchChange(15); //charge earth rock drop
                break;
            case EnemyBase.MAGE_ELEMENTS.Wind:
                break;
        }

        DisableChargeStaff();
    }

    /// <summary>
    /// Stuff for CustomDelayed events
    /// </summary>
    private void SpawnExplosion()
    {
        // Runs through slot 3. The hostile explosion uses the local SpawnProjectile at the stored
        // target position. The ally explosion is placed at the target's current x.
        if (!enemyBase.playerAlly)
        {
            SpawnProjectile("Explosion(enemy)");
        }
        else
        {
            ExplosionAlly();
        }
    }
    private void SpawnIceGeyser()
    {
        // SpawnProjectile must run before SetTrigger, because it stores geyserAnimator from the
        // pooled geyser object.
        if (!enemyBase.playerAlly)
        {
            SpawnProjectile("Ice Geyser(enemy)");
            geyserAnimator.SetTrigger("Geyser");
        }
        else
        {
            IceGeyserAlly();
        }
    }
    private void SpawnRockDrop()
    {
        // Runs through slot 6. Both versions spawn at targetLastPosition, the height-40 point
        // stored by Tier3Spell.
        if (!enemyBase.playerAlly)
        {
            enemyBase.SpawnProjectile("Rock Drop (enemy)", targetLastPosition);
        }
        else
        {
            //rock drop ally
            enemyBase.SpawnPlayerProjectileAtPosition("Rock Drop(Ally)", targetLastPosition);
        }
    }
    
    private void SpawnProjectile(string objectName)
    {
        GameObject target;
        // Takes the named object from the pool and gives its EnemyAttackCollider the owning
        // enemyBase. It is moved to targetLastPosition before SetActive, so its first active frame
        // is already at the marked spot.
        target = enemyBase.objectPooler.GetObject(objectName);
        EnemyAttackCollider proj = target.GetComponentInChildren<EnemyAttackCollider>(true);
        
        if (proj == null)
        {
            proj = target.GetComponent<EnemyAttackCollider>();
        }

        if(objectName == "Ice Geyser(enemy)")
        {
            geyserAnimator = target.GetComponent<Animator>();
        }

        proj.enemyBase = enemyBase;
        target.transform.position = targetLastPosition;

        target.SetActive(true);

    }

    /// <summary>
    /// Runs through slot 4 and moves the mage to the opposite half of the arena at the same y and
    /// z. Random.Range with integers excludes the upper bound. Example: from x = 5 the new x is a
    /// whole number from -14 to -4, and from x = -2 it is one from 3 to 13.
    /// </summary>
    private void TeleportToPosition()
    {
        Vector3 newPos = Vector3.zero;

        //Teleport to another side
        if(enemyBase.transform.position.x >= 0)
        {
            newPos = new Vector3(Random.Range(-14, -3), enemyBase.transform.position.y, enemyBase.transform.position.z);
        }
        else
        {
            newPos = new Vector3(Random.Range(3, 14), enemyBase.transform.position.y, enemyBase.transform.position.z);
        }
        
        Teleport(newPos);
    }

    //Teleport function, specific code can be added here.
    private void Teleport(Vector3 teleportPosition)
    {
        // When the player character is the Archer, every PlayerProjectile under the mage,
        // including inactive ones, is returned through DestroyPooledObject after the move.
        enemyBase.transform.position = teleportPosition;

        if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
        {
            PlayerProjectile[] projectiles = enemyBase.GetComponentsInChildren<PlayerProjectile>(true);
            foreach (PlayerProjectile projectile in projectiles)
                projectile.DestroyPooledObject();
        }
    }

    private void ExplosionAlly()
    {
        GameObject target;

        // The pool name is "Explosion". Only x is taken from the target, and the pooled object's
        // own y and z are kept. The child collider is activated explicitly before the root.
        target = enemyBase.objectPooler.GetObject("Explosion");
        target.transform.position = new Vector3(enemyBase.Target.position.x, target.transform.position.y, target.transform.position.z);
        AttackCollider proj = target.GetComponentInChildren<AttackCollider>(true);
        proj.gameObject.SetActive(true);
        target.SetActive(true);
    }

    private void IceGeyserAlly()
    {
        GameObject geyserEffects;
        GameObject geyser;

        // Uses two pooled objects, effects and geyser, both moved to the target's x. The geyser's
        // collider receives the mage as playerAllyEnemyBase, and its "Geyser" animation is
        // triggered 0.3 s after activation.
        geyserEffects = enemyBase.objectPooler.GetObject("Geyser Effects");
        geyser = enemyBase.objectPooler.GetObject("Ice Geyser(Ally)");
        AttackCollider geyserCol = geyser.GetComponent<AttackCollider>();
        geyserCol.playerAllyEnemyBase = enemyBase;

        geyserEffects.transform.position = new Vector3(enemyBase.Target.position.x, geyserEffects.transform.position.y, geyserEffects.transform.position.z);
        geyser.transform.position = new Vector3(enemyBase.Target.position.x, geyser.transform.position.y, geyser.transform.position.z);
        geyserEffects.SetActive(true);
        geyser.SetActive(true);
        enemyBase.DelayedAnimationTrigger(geyser.GetComponent<Animator>(), "Geyser", 0.3f);
    }

    private void SpawnAllyDecalWithColliders(string decalName, Vector3 newPos)
    {
        GameObject decal;

        // Every attack collider on the ally decal, including inactive ones, receives the mage as
        // playerAllyEnemyBase. The earth spike is mirrored on x by the sign of GetDirection: a
        // positive x gives scale 1, and zero or negative gives -1.
        decal = enemyBase.objectPooler.GetObject(decalName);
        AttackCollider[] atks = decal.GetComponentsInChildren<AttackCollider>(true);
        foreach (AttackCollider atk in atks)
            atk.playerAllyEnemyBase = enemyBase;
        
        if(decalName == "Earth Spike(Ally)")
        {
            if(enemyBase.GetDirection().x > 0)
            {
                decal.transform.localScale = new Vector3(1, 1, 1);
            }
            else
            {
                decal.transform.localScale = new Vector3(-1, 1, 1);
            }
        }
        decal.transform.position = newPos;
        decal.SetActive(true);
    }

    /// <summary>
    /// Set in Enter. Every method uses it, so none may run before Enter.
    /// </summary>
    private EnemyBase enemyBase;

    /// <summary>
    /// True from Rest until attackRestTimer runs out in Timers. It blocks new charges through
    /// HasFinishedAttacking and freezes the cooldowns.
    /// </summary>
    private bool attackRest;
    private float attackRestTimer;
    private float attackRestCooldown = 1.2f;

    private float attackTimer;
    private int attackCount;
    private bool canAttack = true;
    private float attackCooldown = 1.3f;

    /// <summary>
    /// Seconds spent charging, reset to 0 by CastSpell. It drives the staff scale, the ping
    /// thresholds and the choice of tier.
    /// </summary>
    private float chargeAmount = 0f;
    private float chargeAmountMultiplier = 1f;
    private float chargeMultiplier = 1f;

    /// <summary>
    /// isCharging covers charge start to CastSpell, and hasCastSpell covers CastSpell to
    /// AttackEnded. The code never sets both to true at once.
    /// </summary>
    private bool isCharging;
    private bool hasCastSpell;

    //cast spell cooldowns
    private bool canTier1;
    /// <summary>
    /// Each tier pairs a ready flag, a timer counting up from 0 and a cooldown. Timers sets the
    /// flag again once the timer reaches the cooldown.
    /// </summary>
    private float tier1Timer;
    private float tier1Cooldown = 1.3f;
    private bool canTier2;
    private float tier2Timer;
    private float tier2Cooldown = 1.8f;
    private bool canTier3;
    private float tier3Timer;
    private float tier3Cooldown = 6f;

    private bool canTeleport;
    private float teleportTimer;
    private float teleportCooldown = 4f;
    /// <summary>
    /// Set when the teleport animation is triggered and cleared by AttackEnded, which also uses it
    /// to skip the rest period.
    /// </summary>
    private bool hasTeleport;

    private bool canChangeElement;
    private float changeElementTimer;
    private float changeElementCooldown = 8f;

    /// <summary>
    /// Seconds of forced standing after an element change, counted down in HandleBossMainLogic.
    /// </summary>
    private float waitingTimer;   
    private float distInBetween;
    /// <summary>
    /// Delay before walking resumes. StopWalking sets it to 0.2.
    /// </summary>
    private float waitBeforeAvoidTimer;
    
    /// <summary>
    /// Filled by SpawnProjectile for the hostile ice geyser and read right after that call in
    /// SpawnIceGeyser.
    /// </summary>
    private Animator geyserAnimator;
    /// <summary>
    /// Target spot stored by Tier3Spell and read later by the delayed explosion, geyser and rock
    /// drop spawns.
    /// </summary>
    private Vector3 targetLastPosition;
    private EnemyBase.MAGE_ELEMENTS lastElement;

    /// <summary>
    /// Re-armed at each charge start. Each flag lets one staff tier ping play.
    /// </summary>
    private bool doTierPing1;
    private bool doTierPing2;
    private bool doTierPing3;

    /// <summary>
    /// These flags make each music phase change happen only once.
    /// </summary>
    private bool doOnceChangeMusic1;
    private bool doOnceChangeMusic2;
}
