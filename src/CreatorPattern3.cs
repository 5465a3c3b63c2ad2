/*
 * Drives one boss phase as a per-frame state: Enter wires handlers and tunes cooldowns by
 * difficulty, and the host is expected to call Execute each frame and Exit when the phase ends.
 * Execute picks at most one attack per frame from a fixed priority list, counts cooldowns down
 * while idle, and runs delayed spawns that continue even mid-attack. Animation events call back
 * through the custom event slots to spawn projectiles, show the magic circle or start the charge.
 * AttackEnded then starts a rest period. When health reaches zero it plays the phase transition on
 * the music and UI.
 */
using UnityEngine;

public class CreatorPattern3 : IEnemyState {
    /// <summary>
    /// Set by Enter; every other method dereferences it, so none may run before Enter.
    /// </summary>
    private EnemyBase enemyBase;
    /// <summary>
    /// While true, no new attack is chosen and the boss backs away or stands; Timers clears it when
    /// attackRestTimer reaches zero.
    /// </summary>
    private bool attackRest;
    private float attackRestTimer;
    /// <summary>
    /// Default rest after a non-magic attack; Enter may lower it by difficulty, and magic attacks
    /// use a fixed 2 seconds instead.
    /// </summary>
    private float attackRestCooldown = 0.75f;
    /// <summary>
    /// Each ability follows the same pattern: a ready flag, a timer that counts up to its cooldown
    /// while the flag is false, and for some an enabled flag that also gates the countdown.
    /// </summary>
    private bool canChop;
    private float chopTimer;
    private float chopCooldown = 1.5f;
    private bool canKick;
    private float kickTimer;
    private float kickCooldown = 0.75f;
    private bool canHeadbutt;
    private float headbuttTimer;
    private float headbuttCooldown = 1.65f;
    private bool canDive;
    private float diveTimer;
    private float diveCooldown = 1.9f;
    private bool diveEnabled;
    private bool canSmack;
    private float smackTimer;
    private float smackCooldown = 2.15f;
    private bool canChickenWalk;
    private float chickenWalkTimer;
    private float chickenWalkCooldown = 2f;
    /// <summary>
    /// True from the StartWalkingHeadbutt animation event until AttackEnded sees the end of the
    /// charge; while set, the cooldowns are frozen and the charge movement replaces normal
    /// decisions.
    /// </summary>
    private bool isChickenWalking;
    /// <summary>
    /// Number of completed passes in the current charge; the charge ends after 3.
    /// </summary>
    private int chickenWalkCounter;
    private float chargingDelayTimer;
    private bool doOnceChickenWalkDelay;
    private bool doChickenWalkEndOnce;
    private bool isEndChickenWalk;
    /// <summary>
    /// Move speed saved before the charge sets 12, restored when the charge ends or the boss is
    /// beaten.
    /// </summary>
    private float tempMoveSpeedHolder;
    private bool chickenWalkEnabled;
    private bool canHadouken;
    private float hadoukenTimer;
    private float hadoukenCooldown = 2f;
    private bool hadoukenEnabled;
    private bool canSpawnSideProjectiles;
    private float spawnSideProjectilesTimer;
    private float spawnSideProjectilesCooldown = 4f;
    private bool spawnSideProjectilesEnabled;
    private bool canSpawnSlantProjectiles;
    private float spawnSlantProjectilesTimer;
    private float spawnSlantProjectilesCooldown = 4f;
    private bool spawnSlantProjectilesEnabled;
    private bool canCreatorFunction;
    private float creatorFunctionTimer;
    private float creatorFunctionCooldown = 5f;
    private bool spawningFunctions;
    /// <summary>
    /// Functions spawned per cast; spawnFunctionDelay only paces the first one, see
    /// UnrestrictedTimers.
    /// </summary>
    private int functionCount = 3;
    private float spawnFunctionDelayTimer;
    private float spawnFunctionDelay = 0.3f;
    private int functionCounter;
    private bool creatorFunctionEnabled;
    private bool canCreatorProtocol;
    private float creatorProtocolTimer;
    private float creatorProtocolCooldown = 1f;
    /// <summary>
    /// Cycles 0, 1, 2 across protocol casts so that each cast uses the next of three spawn layouts.
    /// </summary>
    private int protocolCounter;
    private Vector3 protocolPos1;
    private Vector3 protocolPos2;
    private float protocolDelayTimer;
    private bool castingProtocol;
    private bool protocolEnabled;
    private bool canCreatorBeam;
    private float creatorBeamTimer;
    private float creatorBeamCooldown = 3f;
    private float creatorBeamDelayTimer;
    private bool castingCreatorBeam;
    private Vector3 creatorBeamPos;
    private bool creatorBeamEnabled;
    private bool doTeleportOnce = true;
    private float teleportTimer;
    private Vector3 newTeleportPosition;
    private bool isTeleporting;
    private float repositionTimer;
    private float repositionCooldown = 5f;
    private bool canReposition;
    /// <summary>
    /// Set only by TeleportOut; while positive, HandleBossMainLogic makes no decision at all.
    /// </summary>
    private float waitingTimer;
    /// <summary>
    /// Small pause after StopWalking before the boss walks again, shared by the approach and avoid
    /// paths.
    /// </summary>
    private float waitBeforeAvoidTimer;
    private float waitingDuration = 2f;

    /// <summary>
    /// Index into myColors and otherSprites for the magic circle; each magic branch sets it before
    /// its trigger, so ShowSideMagicCircle shows the right look.
    /// </summary>
    private int magicCircleIndex;
    /// <summary>
    /// Set when the magic circle is shown, so the next AttackEnded applies the longer 2 second
    /// rest.
    /// </summary>
    private bool hasCastMagic;

    public CreatorPattern3() {

    }

    /// <summary>
    /// Must be called before Execute; it binds the enemy, hooks the attack events, and readies
    /// protocol and function so one of them opens the phase.
    /// </summary>
    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;

        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;

		//Custom Events
		enemyBase.EvCustomEvents = new System.Action[8];
        enemyBase.EvCustomEvents[0] += SpawnSideProjectiles;
        enemyBase.EvCustomEvents[1] += ShowSideMagicCircle;
        enemyBase.EvCustomEvents[2] += OnStartChickenWalk;
        enemyBase.EvCustomEvents[3] += Hadouken;
        enemyBase.EvCustomEvents[4] += StartMakeRainSlantProjectile;
        enemyBase.EvCustomEvents[5] += StartCreatorFunction;
        enemyBase.EvCustomEvents[6] += StartCreatorProtocol;
        enemyBase.EvCustomEvents[7] += StartCreatorBeam;

        //Edit values here if differnet difficulty is selected
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic) {
            attackRestCooldown = 0.65f;
            chopCooldown = 1.2f;
            kickCooldown = 0.65f;
            headbuttCooldown = 1.4f;
            smackCooldown = 1.6f;
            diveCooldown = 1.7f;
            chickenWalkCooldown = 2f;
            hadoukenCooldown = 1.3f;
            spawnSideProjectilesCooldown = 2.3f;
            spawnSlantProjectilesCooldown = 2.3f;
            creatorFunctionCooldown = 2.4f;
            creatorProtocolCooldown = 1.4f;
            creatorBeamCooldown = 2f;
        } else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare) {
            attackRestCooldown = 0.4f;
            chopCooldown = 0.6f;
            kickCooldown = 0.4f;
            headbuttCooldown = 0.8f;
            smackCooldown = 1f;
            diveCooldown = 1.25f;
            chickenWalkCooldown = 1.7f;
            spawnSideProjectilesCooldown = 1.8f;
            spawnSlantProjectilesCooldown = 1.8f;
            creatorFunctionCooldown = 1.9f;
            creatorProtocolCooldown = 1f;
            creatorBeamCooldown = 1.75f;
        }

        // Captured before AdjustEnemyStats, so this is the speed prior to the stat adjustment.
        tempMoveSpeedHolder = enemyBase.moveSpeed;
        enemyBase.AdjustEnemyStats();

        // Only these enabled flags are set here; abilities whose enabled flag stays false are
        // never chosen and their cooldowns never run.
        diveEnabled = true;
        hadoukenEnabled = true;
        protocolEnabled = true;
        creatorFunctionEnabled = true;
        creatorBeamEnabled = true;
        canCreatorFunction = true;
        canCreatorProtocol = true;
    }

    /// <summary>
    /// Order matters: decisions run before the health check, and cooldowns advance only while the
    /// boss is idle, not flinching and not charging, whereas the delayed spawns advance every
    /// frame.
    /// </summary>
    public void Execute()
    {
        //Stop if the target is dead
        if (enemyBase.TargetController.isDead) return;

        //Handle Boss Main Logic
        HandleBossMainLogic();
        HandleRemainingHealth();

        if (!enemyBase.Attack && !enemyBase.Flinch && !isChickenWalking)
            Timers();

        UnrestrictedTimers();
    }

    private void AttackEntered()
    {
        
    }

    /// <summary>
    /// Called when an attack animation ends: a magic attack rests a fixed 2 seconds, any other uses
    /// attackRestCooldown, and a finished charge is torn down here.
    /// </summary>
    private void AttackEnded()
    {
        if (hasCastMagic) {
            hasCastMagic = false;
            attackRestTimer = 2f;
            attackRest = true;
        } else
            Rest();

        //Check if chack walk finished
        if (isEndChickenWalk) {
            isEndChickenWalk = false;
            isChickenWalking = false;
            enemyBase.otherAnimators[0].SetBool("IsWalkingHeadbutt", false);
            enemyBase.moveSpeed = tempMoveSpeedHolder;
            enemyBase.DisableAttackColliderObject(4);
        }
    }

    /// <summary>
    /// Unhooks every handler Enter added; the custom event array itself stays on enemyBase.
    /// </summary>
    public void Exit()
    {
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;

		//Custom Events
		enemyBase.EvCustomEvents[0] -= SpawnSideProjectiles;
        enemyBase.EvCustomEvents[1] -= ShowSideMagicCircle;
        enemyBase.EvCustomEvents[2] -= OnStartChickenWalk;
        enemyBase.EvCustomEvents[3] -= Hadouken;
        enemyBase.EvCustomEvents[4] -= StartMakeRainSlantProjectile;
        enemyBase.EvCustomEvents[5] -= StartCreatorFunction;
        enemyBase.EvCustomEvents[6] -= StartCreatorProtocol;
        enemyBase.EvCustomEvents[7] -= StartCreatorBeam;
    }

    public void OnTriggerEnter(Collider2D other)
    {
      
    }

    /// <summary>
    /// Per frame, either continues the charge or takes the first matching branch: beam, protocol,
    /// function, slant rain, hadouken, side rain, charge, then range-gated melee (smack within 6,
    /// dive between 7 and 12, headbutt, kick and chop within 5), then rest movement or approach.
    /// </summary>
    private void HandleBossMainLogic() {
        float distanceFromTarget = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        //Waiting before casting on new position
        if (waitingTimer > 0) {
            waitingTimer -= Time.deltaTime;
        } else {
            //Check if currently chargin
            if (isChickenWalking) {
                if (chickenWalkCounter < 3) {
                    if (chargingDelayTimer > 0) {
                        chargingDelayTimer -= Time.deltaTime;
                    } else {
                        // The flag is set only by the near-target check below, so reaching the
                        // player ends a pass: after the 1.2 s delay the counter rises and the boss
                        // turns around.
                        if (doOnceChickenWalkDelay) {
                            doOnceChickenWalkDelay = false;
                            chickenWalkCounter++;
                            enemyBase.DoFlip();
                        }

                        //Do Flip if exceeds corners
                        if (enemyBase.transform.position.x > 15.5f || enemyBase.transform.position.x < -15.5f) {
                            enemyBase.DoFlip();
                            chargingDelayTimer = 0.3f;
                        }

                        //Check if close on player while chasing, then do delay
                        if (distanceFromTarget < 6) {
                            chargingDelayTimer = 1.2f;
                            doOnceChickenWalkDelay = true;
                        }
                    }
                    //Move Horizontaly
                    enemyBase.MoveHorizontal(true);
                } else {
                    // Fires the end trigger only once per charge; AttackEnded then clears
                    // isChickenWalking.
                    if (!doChickenWalkEndOnce) {
                        doChickenWalkEndOnce = true;
                        enemyBase.otherAnimators[0].SetTrigger("EndWalkingHeadButt");
                        isEndChickenWalk = true;
                    }
                }
            } else if (canCreatorBeam && enemyBase.Attack == false && attackRest == false && creatorBeamEnabled) { //Only use attack if canCreatorBeam
                canCreatorBeam = false;
                magicCircleIndex = 4;
                enemyBase.otherAnimators[0].SetTrigger("Magic4");
            } else if (canCreatorProtocol && enemyBase.Attack == false && attackRest == false && protocolEnabled) { //Only used attack if canCreatorProtocol
                canCreatorProtocol = false;
                magicCircleIndex = 3;
                enemyBase.otherAnimators[0].SetTrigger("Magic5");
            } else if (canCreatorFunction && enemyBase.Attack == false && attackRest == false && creatorFunctionEnabled) { //Only used attack if canCreatorFunction
                canCreatorFunction = false;
                magicCircleIndex = 2;
                enemyBase.otherAnimators[0].SetTrigger("Magic3");
            } else if (canSpawnSlantProjectiles && enemyBase.Attack == false && attackRest == false && spawnSlantProjectilesEnabled) { //Only used attack if canSpawnSlantProjectiles
                canSpawnSlantProjectiles = false;
                magicCircleIndex = 0;
                enemyBase.otherAnimators[0].SetTrigger("Magic2");
            } else if (canHadouken && enemyBase.Attack == false && attackRest == false && hadoukenEnabled) { //Only used attack if canhadouken
                canHadouken = false;
                magicCircleIndex = 1;
                enemyBase.otherAnimators[0].SetTrigger("Hadouken");
            } else if (canSpawnSideProjectiles && enemyBase.Attack == false && attackRest == false && spawnSideProjectilesEnabled) { //Only used attack if canSpawnSideProjectile
                canSpawnSideProjectiles = false;
                magicCircleIndex = 0;
                enemyBase.otherAnimators[0].SetTrigger("Magic1");
            } else if (canChickenWalk && enemyBase.Attack == false && attackRest == false && chickenWalkEnabled) { //Only used attack if chickenWalk
                // Resets the per-charge counters; isChickenWalking is set later by the
                // StartWalkingHeadbutt animation event, not here.
                canChickenWalk = false;
                chickenWalkCounter = 0;
                doChickenWalkEndOnce = false;
                chargingDelayTimer = 0;
                doOnceChickenWalkDelay = false;

                enemyBase.otherAnimators[0].SetBool("IsWalkingHeadbutt", true);
                enemyBase.otherAnimators[0].SetTrigger("StartWalkingHeadbutt");
                tempMoveSpeedHolder = enemyBase.moveSpeed;
                enemyBase.moveSpeed = 12f;
            }else if (canSmack && distanceFromTarget <= 6 && enemyBase.Attack == false && attackRest == false) { //Only used attack if distance is close to target
                canSmack = false;
                enemyBase.otherAnimators[0].SetTrigger("Smack");
            } else if (canDive && distanceFromTarget > 7 && distanceFromTarget < 12 && enemyBase.Attack == false && attackRest == false && diveEnabled) {
                canDive = false;
                enemyBase.otherAnimators[0].SetTrigger("Dive");
            } else if (canHeadbutt && distanceFromTarget <= 5 && enemyBase.Attack == false && attackRest == false) { //Only used attack if distance is close to target
                canHeadbutt = false;
                enemyBase.otherAnimators[0].SetTrigger("Headbutt");
            } else if (canKick && distanceFromTarget <= 5 && enemyBase.Attack == false && attackRest == false) { //Only used attack if distance is close to target
                canKick = false;
                enemyBase.otherAnimators[0].SetTrigger("Kick");
            } else if (canChop && distanceFromTarget <= 5 && enemyBase.Attack == false && attackRest == false) { //Only used attack if distance is close to target
                canChop = false;
                enemyBase.otherAnimators[0].SetTrigger("Chop");
            }  //Avoid/ Attack Logic
            else if (enemyBase.Attack == false && attackRest == true) {
                //Handle Avoid Logic
                if (waitBeforeAvoidTimer > 0) {
                    waitBeforeAvoidTimer -= Time.deltaTime;
                } else {
                    if (distanceFromTarget < 7) {
                        WalkBack();
                    } else {
                        StopWalking();
                    }
                }
            } else if (enemyBase.Attack == false && distanceFromTarget > 3) {
                if (waitBeforeAvoidTimer > 0) {
                    waitBeforeAvoidTimer -= Time.deltaTime;
                } else {
                    //Move towards Enemy
                    MoveTowards();
                }
            } else {
                StopWalking();
            }
        }
    }

	/// <summary>
	/// Health percent is current over max times 100, e.g. 0 of 500 gives 0, which triggers the
	/// transition; 25 of 500 gives 5 and does nothing.
	/// </summary>
	private void HandleRemainingHealth()
	{
		if (enemyBase.isDamaged)
		{
			float percentValue = 0.0f;

			float current = enemyBase.currentHealth;
			float total = enemyBase.maxHealth;
			percentValue = (current / total) * 100f;

			// The phase end clears walking flags and every pending attack trigger, so no queued
			// attack plays over the flinch.
			if (percentValue <= 0) //Flinch here becauses a lot of attacks happen at the same time
			{
				enemyBase.ZeroVelocity();
				enemyBase.otherAnimators[0].SetBool("IsWalking", false);
				enemyBase.otherAnimators[0].SetBool("IsWalkingBack", false);

				enemyBase.otherAnimators[0].SetBool("IsWalkingHeadbutt", false);

				enemyBase.otherAnimators[0].ResetTrigger("Chop");
				enemyBase.otherAnimators[0].ResetTrigger("Kick");
				enemyBase.otherAnimators[0].ResetTrigger("Headbutt");
				enemyBase.otherAnimators[0].ResetTrigger("Dive");
				enemyBase.otherAnimators[0].ResetTrigger("StartWalkingHeadbutt");
				enemyBase.otherAnimators[0].ResetTrigger("EndWalkingHeadButt");
				enemyBase.otherAnimators[0].ResetTrigger("Hadouken");
				enemyBase.otherAnimators[0].ResetTrigger("Magic1");
				enemyBase.otherAnimators[0].ResetTrigger("Magic2");
				enemyBase.otherAnimators[0].ResetTrigger("Magic3");
				enemyBase.otherAnimators[0].ResetTrigger("Magic4");
				enemyBase.otherAnimators[0].ResetTrigger("Magic5");
				enemyBase.otherAnimators[0].ResetTrigger("Magic6");

				enemyBase.otherAnimators[0].SetTrigger("Flinch");

				// Restores the saved speed in case the boss was beaten mid-charge at speed 12.
				enemyBase.moveSpeed = tempMoveSpeedHolder;
                enemyBase.otherParticleSystems[0].Stop();

                enemyBase.DisableAttackColliders();
                enemyBase.PlayRoundRobinAudio(26);
                // Advances the music and the player's battle UI to the next phase.
                enemyBase.battleMusicManager.ChangePhase(3);
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
		}
	}

	/// <summary>
	/// Runs only while idle; first counts down any rest, then advances each ability cooldown that
	/// is not yet ready.
	/// </summary>
	private void Timers()
    {
        if (attackRest)
        {
            if (attackRestTimer > 0)
            {
                attackRestTimer -= Time.deltaTime;
            }
            else
            {
                attackRest = false;
                // Clears the shared enemy data flag along with the local one.
                enemyBase.enemyData.attackRest = false;
            }
        }

        // While resting, cooldowns are frozen unless a post-teleport wait is active.
        if (attackRest && waitingTimer <= 0) return; ;

        if (!canChop)
        {
            // Counts up to the cooldown, then on the following frame resets and marks ready; e.g.
            // chop at 1.5 s becomes ready on the first frame after the timer reaches 1.5.
            if (chopTimer < chopCooldown)
                chopTimer += Time.deltaTime;
            else
            {
                chopTimer = 0;
                canChop = true;
            }
        }

        if (!canKick)
        {
            if (kickTimer < kickCooldown)
                kickTimer += Time.deltaTime;
            else
            {
                kickTimer = 0;
                canKick = true;
            }
        }

        if (!canHeadbutt)
        {
            if (headbuttTimer < headbuttCooldown)
                headbuttTimer += Time.deltaTime;
            else
            {
                headbuttTimer = 0;
                canHeadbutt = true;
            }
        }

        if (!canDive && diveEnabled)
        {
            if (diveTimer < diveCooldown)
                diveTimer += Time.deltaTime;
            else
            {
                diveTimer = 0;
                canDive = true;
            }
        }

        if (!canSmack)
        {
            if (smackTimer < smackCooldown)
                smackTimer += Time.deltaTime;
            else
            {
                smackTimer = 0;
                canSmack = true;
            }
        }

        if (!canChickenWalk && chickenWalkEnabled) {
            if (chickenWalkTimer < chickenWalkCooldown)
                chickenWalkTimer += Time.deltaTime;
            else {
                chickenWalkTimer = 0;
                canChickenWalk = true;
            }
        }

        if (!canSpawnSideProjectiles && spawnSideProjectilesEnabled) {
            if (spawnSideProjectilesTimer < spawnSideProjectilesCooldown) 
                spawnSideProjectilesTimer += Time.deltaTime;
            else {
                spawnSideProjectilesTimer = 0;
                canSpawnSideProjectiles = true;
            }
        }

        if (!canHadouken && hadoukenEnabled) {
            if (hadoukenTimer < hadoukenCooldown)
                hadoukenTimer += Time.deltaTime;
            else {
                hadoukenTimer = 0;
                canHadouken = true;
            }
        }

        if (!canSpawnSlantProjectiles && spawnSlantProjectilesEnabled) {
            if (spawnSlantProjectilesTimer < spawnSlantProjectilesCooldown)
                spawnSlantProjectilesTimer += Time.deltaTime;
            else {
                spawnSlantProjectilesTimer = 0;
                canSpawnSlantProjectiles = true;
            }
        }

        if (!canCreatorFunction && creatorFunctionEnabled) {
            if (creatorFunctionTimer < creatorFunctionCooldown)
                creatorFunctionTimer += Time.deltaTime;
            else {
                creatorFunctionTimer = 0;
                canCreatorFunction = true;
            }
        }

        if (!canCreatorProtocol && protocolEnabled) {
            if (creatorProtocolTimer < creatorProtocolCooldown)
                creatorProtocolTimer += Time.deltaTime;
            else {
                creatorProtocolTimer = 0;
                canCreatorProtocol = true;
            }
        }

        if (!canCreatorBeam && creatorBeamEnabled) {
            if (creatorBeamTimer < creatorBeamCooldown)
                creatorBeamTimer += Time.deltaTime;
            else {
                creatorBeamTimer = 0;
                canCreatorBeam = true;
            }
        }
    }

    /// <summary>
    /// Delayed effects that must finish even while the boss is attacking or flinching, since
    /// Execute calls this unconditionally.
    /// </summary>
    private void UnrestrictedTimers() {
        if (spawningFunctions) {
            if (functionCounter < functionCount) {
                if (spawnFunctionDelayTimer < spawnFunctionDelay) {
                    spawnFunctionDelayTimer += Time.deltaTime;
                } else {
                    // Setting -3 instead of 0 makes each later spawn wait 3.3 s: with a 0.3 s
                    // delay, functions appear at about 0.3, 3.6 and 6.9 s after the cast.
                    spawnFunctionDelayTimer = -3;
                    enemyBase.SpawnProjectile("Creator Function", new Vector3(0, 13, 0));
                    functionCounter += 1;
                }
            } else {
                // One frame after the third spawn the counter resets and the sequence stops until
                // StartCreatorFunction runs again.
                functionCounter = 0;
                spawningFunctions = false;
            }
        }

        if (castingProtocol) {
            // After the 1 s delay the second protocol projectile appears at the mirrored position
            // chosen in StartCreatorProtocol.
            if (protocolDelayTimer > 0) {
                protocolDelayTimer -= Time.deltaTime;
            } else {
                castingProtocol = false;
                enemyBase.SpawnProjectile("Creator Protocol 1", protocolPos2);
            }
        }

        if (castingCreatorBeam) {
            // The beam lands 2 seconds after its warning effect, at the stored x but at height 20.
            if (creatorBeamDelayTimer < 2) {
                creatorBeamDelayTimer += Time.deltaTime;
            } else {
                enemyBase.SpawnDecalAtPosition("Creator Beam", new Vector3(creatorBeamPos.x, 20, 0));
                castingCreatorBeam = false;
            }
        }
    }

    private bool HasFinishedAttacking()
    {
        if (enemyBase.Attack == false && attackRest == false)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Walks toward the target via MoveHorizontal and switches the animator from walking back to
    /// walking.
    /// </summary>
    private void MoveTowards()
    {
        enemyBase.MoveHorizontal();
        enemyBase.otherAnimators[0].SetBool("IsWalkingBack", false);
        enemyBase.otherAnimators[0].SetBool("IsWalking", true);
    }

    /// <summary>
    /// Moves away from the target horizontally and swaps the animator to the walking back
    /// animation.
    /// </summary>
    private void WalkBack()
    {
        enemyBase.AvoidTargetHorizontaly();
        enemyBase.otherAnimators[0].SetBool("IsWalking", false);
        enemyBase.otherAnimators[0].SetBool("IsWalkingBack", true);
    }

    /// <summary>
    /// Besides stopping the walk animation, this sets the 0.2 s pause that the next approach or
    /// avoid move waits out.
    /// </summary>
    private void StopWalking()
    {
        waitBeforeAvoidTimer = 0.2f;
        enemyBase.otherAnimators[0].SetBool("IsWalking", false);
        enemyBase.otherAnimators[0].SetBool("IsWalkingBack", false);
    }

    /// <summary>
    /// Starts a normal rest of attackRestCooldown seconds; Timers counts it down.
    /// </summary>
    private void Rest()
    {
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

	#region Boss Specific Logic
	/// <summary>
	/// Hides the boss's animator object and stores the destination; TeleportOut completes the move.
	/// </summary>
	private void TeleportToCenter(Vector3 teleportPosition)
    {
        newTeleportPosition = teleportPosition;
        teleportTimer = 0.3f;
        doTeleportOnce = false;

        //Ranged Specific Casting destroy projectiles
        if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
        {
            //Destroy player projectiles on cast
            PlayerProjectile[] allPlayerProjectiles = enemyBase.GetComponentsInChildren<PlayerProjectile>(true);
            foreach (PlayerProjectile ppro in allPlayerProjectiles)
            {
                ppro.DestroyPooledObject();
            }
        }

        enemyBase.SpawnDecalAtPosition("Angel Teleport Out", enemyBase.transform.position);
        enemyBase.otherAnimators[0].gameObject.SetActive(false);
        isTeleporting = true;
    }

    /// <summary>
    /// Completes the teleport: clears the attack state, moves the boss to the stored position and
    /// shows it, then holds all decisions for waitingDuration seconds.
    /// </summary>
    private void TeleportOut()
    {
        enemyBase.Attack = false;
        enemyBase.SpawnDecalAtPosition("Angel Teleport In", newTeleportPosition);
        enemyBase.transform.position = newTeleportPosition;
        enemyBase.otherAnimators[0].gameObject.SetActive(true);
        waitingTimer = waitingDuration;
        isTeleporting = false;
    }

    /// <summary>
    /// Event slot 0: puts the rain spawner on the side opposite to where the boss faces, keeping
    /// its y; e.g. a spawner at x 14 moves to -14 when the boss faces right.
    /// </summary>
    private void SpawnSideProjectiles()
    {
        if (enemyBase.IsFacingRight()) {
            enemyBase.enemyData.makeRainSpawner.transform.position = new Vector3(-Mathf.Abs(enemyBase.enemyData.makeRainSpawner.transform.position.x), enemyBase.enemyData.makeRainSpawner.transform.position.y, 0);
        } else {
            enemyBase.enemyData.makeRainSpawner.transform.position = new Vector3(Mathf.Abs(enemyBase.enemyData.makeRainSpawner.transform.position.x), enemyBase.enemyData.makeRainSpawner.transform.position.y, 0);
        }

        enemyBase.enemyData.makeRainSpawner.SpawnProjectilesRandomly(enemyBase.enemyData.makeRainDelay, enemyBase.enemyData.makeRainSpawnAmount, enemyBase.enemyData.isHorizontalMakeRain);
    }

    /// <summary>
    /// Event slot 1: resets the trigger before setting it so that a trigger still pending from an
    /// earlier cast is cleared first; marking hasCastMagic here is what gives magic attacks their 2
    /// s rest.
    /// </summary>
    private void ShowSideMagicCircle() {
        enemyBase.otherSpriteRenderers[0].color = enemyBase.myColors[magicCircleIndex];
        enemyBase.otherSpriteRenderers[0].sprite = enemyBase.otherSprites[magicCircleIndex];
        enemyBase.otherAnimators[2].ResetTrigger("Show");
        enemyBase.otherAnimators[2].SetTrigger("Show");
        hasCastMagic = true;
    }

    /// <summary>
    /// Event slot 2: from here HandleBossMainLogic drives the charge and Timers stops.
    /// </summary>
    private void OnStartChickenWalk() {
        isChickenWalking = true;
    }

    /// <summary>
    /// Event slot 3: fires from the first projectile position.
    /// </summary>
    private void Hadouken() {
        enemyBase.SpawnProjectile("Creator Hadouken Projectile", enemyBase.projectilePositions[0].transform.position);
    }

    /// <summary>
    /// Event slot 4: requests 10 slant projectiles from the spawner with a delay argument of 1.
    /// </summary>
    private void StartMakeRainSlantProjectile() {
        ProjectileSpawner spawner = enemyBase.GetMakeRainSpawner("Creator Slant Projectile");
        spawner.SpawnProjectilesRandomly(1f, 10, true);
    }

    /// <summary>
    /// Event slot 5: starts the paced function sequence run in UnrestrictedTimers.
    /// </summary>
    private void StartCreatorFunction() {
        spawningFunctions = true;
        functionCounter = 0;
        spawnFunctionDelayTimer = 0;
    }

    /// <summary>
    /// Event slot 6: cast 0 spawns a pair, the second after 1 s from UnrestrictedTimers; casts 1
    /// and 2 spawn one fixed projectile each.
    /// </summary>
    private void StartCreatorProtocol() {
        if (protocolCounter == 0) {
            // Integer arguments select the int overload, so newX1 is a whole number from 8 to 12.
            float newX1 = UnityEngine.Random.Range(8, 13);
            float newX2 = UnityEngine.Random.Range(-8, -13);
            protocolPos1 = new Vector3(newX1, 8, 0);
            protocolPos2 = new Vector3(newX2, 8, 0);
            protocolDelayTimer = 1f;
            enemyBase.SpawnProjectile("Creator Protocol 1", protocolPos1);
            castingProtocol = true;
        } else if (protocolCounter == 1) {
            enemyBase.SpawnProjectile("Creator Protocol 2", new Vector3(10, -1.3f, 0));
        } else if (protocolCounter == 2) {
            enemyBase.SpawnProjectile("Creator Protocol 3", new Vector3(8, 8, 0));
        }

        // Wraps after the third layout, so casts go 0, 1, 2, 0 and so on.
        protocolCounter++;
        if (protocolCounter > 2) {
            protocolCounter = 0;
        }
    }

    /// <summary>
    /// Event slot 7: shows the warning effect now and lets UnrestrictedTimers drop the beam 2 s
    /// later; x is a whole number from -13 to 12.
    /// </summary>
    private void StartCreatorBeam() {
        int newPos = UnityEngine.Random.Range(-13, 13);
        creatorBeamPos = new Vector3(newPos, -1.86f, 0);
        enemyBase.SpawnDecalAtPosition("Creator Beam Effect", creatorBeamPos);
        creatorBeamDelayTimer = 0f;
        castingCreatorBeam = true;
    }
    #endregion
}
