/*
 * Runs one boss's first phase as an IEnemyState: Enter scales stats by difficulty and binds
 * animation events, then Execute runs every frame. Each frame HandleBossMainLogic picks at most
 * one action from a fixed priority list of ready attacks, or else walks toward or away from the
 * target. Timers refills the per-attack ready flags that a chosen action clears. Animation events
 * routed through EvCustomEvents start the actual effects, UnrestrictedTimers finishes the delayed
 * spawns they begin, and AttackEnded starts the rest period and closes a chicken walk; Exit undoes
 * Enter's subscriptions.
 */
using System;
using UnityEngine;
using DG.Tweening;


public class CreatorPattern1 : IEnemyState
{
    /// <summary>
    /// Set in Enter and dereferenced by every other member, so Enter must run before Execute or any
    /// event handler.
    /// </summary>
    private EnemyBase enemyBase;

    //Rest
    private bool attackRest;
    /// <summary>
    /// Counts down from attackRestCooldown, or from 2 after a magic cast, while attackRest is true;
    /// when it reaches zero Timers clears attackRest.
    /// </summary>
    private float attackRestTimer;
    /// <summary>
    /// Default rest length between attacks; Enter lowers it to 0.65 on Heroic and 0.4 on Nightmare.
    /// </summary>
    float attackRestCooldown = 0.75f;

    //Chop
    private bool canChop;
    private float chopTimer;
    float chopCooldown = 1.5f;

    //Kick
    private bool canKick;
    private float kickTimer;
    float kickCooldown = 0.75f;

    //Headbutt
    private bool canHeadbutt;
    private float headbuttTimer;
    float headbuttCooldown = 1.65f;

    //Dive
    private bool canDive;
    private float diveTimer;
    float diveCooldown = 1.9f;

    /// <summary>
    /// Gates both the dive cooldown in Timers and the dive choice in HandleBossMainLogic.
    /// </summary>
    private bool diveEnabled;

    //Smack
    private bool canSmack;
    private float smackTimer;
    float smackCooldown = 2.15f;

    //Chicken Walk
    private bool canChickenWalk;
    private float chickenWalkTimer;
    float chickenWalkCooldown = 2f;
    private bool isChickenWalking;
    /// <summary>
    /// Counts completed close passes of one chicken walk; at 3 the end animation is triggered.
    /// </summary>
    int chickenWalkCounter;
    /// <summary>
    /// Pause after a close pass or an edge flip; the edge check and pass counting wait until it
    /// reaches zero, but movement continues.
    /// </summary>
    float chargingDelayTimer;
    bool doOnceChickenWalkDelay;
    bool doChickenWalkEndOnce;
    private bool isEndChickenWalk;
    /// <summary>
    /// Speed to restore after the chicken walk raises moveSpeed to 12, and when the phase ends in a
    /// flinch.
    /// </summary>
    private float tempMoveSpeedHolder;

    bool chickenWalkEnabled;

    //Hadouken
    private bool canHadouken;
    private float hadoukenTimer;
    float hadoukenCooldown = 2f;

    /// <summary>
    /// The magic attacks' enabled flags start false and Enter does not set them, so their cooldowns
    /// and branches stay idle while the flags are false.
    /// </summary>
    bool hadoukenEnabled;

    //Spawn Side Projectiles
    private bool canSpawnSideProjectiles;
    private float spawnSideProjectilesTimer;
    float spawnSideProjectilesCooldown = 5f;

    bool spawnSideProjectilesEnabled;

    //Side Slants
    private bool canSpawnSlantProjectiles;
    private float spawnSlantProjectilesTimer;
    float spawnSlantProjectilesCooldown = 5f;

    bool spawnSlantProjectilesEnabled;

    //Creator Function
    private bool canCreatorFunction;
    private float creatorFunctionTimer;
    float creatorFunctionCooldown = 6f;
    bool spawningFunctions;
    float spawnFunctionDelayTimer;
    int functionCount = 3;
    /// <summary>
    /// Delay before the first function spawn; later spawns wait this plus 3 seconds because the
    /// timer restarts at -3.
    /// </summary>
    float spawnFunctionDelay = 0.3f;
    int functionCounter;

    bool creatorFunctionEnabled;

    //Creator Protocol
    private bool canCreatorProtocol;
    private float creatorProtocolTimer;
    float creatorProtocolCooldown = 1f;
    /// <summary>
    /// Chooses which of three protocol patterns StartCreatorProtocol casts next; it cycles 0, 1, 2.
    /// </summary>
    int protocolCounter;

    Vector3 protocolPos1;
    /// <summary>
    /// Held until protocolDelayTimer runs out, then UnrestrictedTimers spawns the second protocol
    /// projectile here.
    /// </summary>
    Vector3 protocolPos2;
    float protocolDelayTimer;
    bool castingProtocol;

    bool protocolEnabled;

    //Creator Beam
    private bool canCreatorBeam;
    private float creatorBeamTimer;
    float creatorBeamCooldown = 3f;

    /// <summary>
    /// Counts up to 2 seconds between the beam marker and the beam itself.
    /// </summary>
    float creatorBeamDelayTimer;
    bool castingCreatorBeam;
    Vector3 creatorBeamPos;

    bool creatorBeamEnabled;

    //Telleport Attack
    float teleportTimer;
    /// <summary>
    /// Stored by TeleportToCenter and applied by TeleportOut.
    /// </summary>
    Vector3 newTeleportPosition;
    bool isTeleporting;
    bool doTeleportOnce = true;

    //Reposition
    float repositionTimer;
    float repositionCooldown = 5f;
    bool canReposition;

    //Waiting Timer
    float waitingTimer;
    /// <summary>
    /// Pause after TeleportOut; while waitingTimer is positive HandleBossMainLogic returns before
    /// doing anything else.
    /// </summary>
    float waitingDuration = 2f;

    //walk back timer
    float waitBeforeAvoidTimer;

    /// <summary>
    /// Chosen when a magic attack starts and read later by ShowSideMagicCircle to index myColors
    /// and otherSprites; slant and side projectiles share index 0.
    /// </summary>
    int magicCircleIndex;
    /// <summary>
    /// Set by ShowSideMagicCircle so the next AttackEnded gives a fixed 2-second rest instead of
    /// attackRestCooldown.
    /// </summary>
    bool hasCastMagic;

    /// <summary>
    /// Multiplies the current health, phase thresholds and damage rather than setting them, so
    /// calling this twice on the same EnemyBase compounds the scaling.
    /// </summary>
    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;

        // A new array replaces any earlier delegates; slot n is the id an animation event must
        // raise to reach the handler added here.
        enemyBase.EvCustomEvents = new System.Action[8];
        enemyBase.EvCustomEvents[0] += SpawnSideProjectiles;
        enemyBase.EvCustomEvents[1] += ShowSideMagicCircle;
        enemyBase.EvCustomEvents[2] += OnStartChickenWalk;
        enemyBase.EvCustomEvents[3] += Hadouken;
        enemyBase.EvCustomEvents[4] += StartMakeRainSlantProjectile;
        enemyBase.EvCustomEvents[5] += StartCreatorFunction;
        enemyBase.EvCustomEvents[6] += StartCreatorProtocol;
        enemyBase.EvCustomEvents[7] += StartCreatorBeam;

        enemyBase.customBools = new bool[1];
        enemyBase.customBools[0] = false;

        float hpMultiplier = 0f;
        float damageMultiplier = 0f;

        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            hpMultiplier = 1.37f;
            damageMultiplier = 1.3f;

            attackRestCooldown = 0.65f;

            // Heroic example: currentHealth 1000 becomes 1370 and maxHealth is set to match, so
            // the boss starts full; a phase threshold of 500 becomes 685, keeping the same
            // fraction.
            enemyBase.currentHealth *= hpMultiplier;
            enemyBase.maxHealth = enemyBase.currentHealth;

            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
            {
                enemyBase.phaseHPs[i] *= hpMultiplier;
            }


            enemyBase.minDamage *= damageMultiplier;
            enemyBase.maxDamage *= damageMultiplier;

            // Animators 0 and 1 are sped up together; animator 0 is the one every attack trigger
            // below is sent to.
            enemyBase.otherAnimators[0].speed = 1.25f;
            enemyBase.otherAnimators[1].speed = 1.25f;

            enemyBase.moveSpeed = 4.5f;

            chopCooldown = 1.2f;
            kickCooldown = 0.65f;
            headbuttCooldown = 1.4f;
            smackCooldown = 1.6f;
            diveCooldown = 1.7f;
            chickenWalkCooldown = 2f;


        }
        else if(GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            hpMultiplier = 1.45f;
            damageMultiplier = 1.35f;

            attackRestCooldown = 0.4f;

            enemyBase.currentHealth *= hpMultiplier;
            enemyBase.maxHealth = enemyBase.currentHealth;

            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
            {
                enemyBase.phaseHPs[i] *= hpMultiplier;
            }

            enemyBase.minDamage *= damageMultiplier;
            enemyBase.maxDamage *= damageMultiplier;

            enemyBase.otherAnimators[0].speed = 1.35f;
            enemyBase.otherAnimators[1].speed = 1.35f;

            enemyBase.moveSpeed = 5.5f;

            chopCooldown = 0.6f;
            kickCooldown = 0.4f;
            headbuttCooldown = 0.8f;
            smackCooldown = 1f;
            diveCooldown = 1.25f;
            chickenWalkCooldown = 2f;
        }
        else
        {
            // On the default difficulty only health, damage and animation speed change; cooldowns
            // and move speed keep their field values.
            hpMultiplier = 1.25f;
            damageMultiplier = 1.2f;

            enemyBase.currentHealth *= hpMultiplier;
            enemyBase.maxHealth = enemyBase.currentHealth;

            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
            {
                enemyBase.phaseHPs[i] *= hpMultiplier;
            }

            enemyBase.minDamage *= damageMultiplier;
            enemyBase.maxDamage *= damageMultiplier;

            enemyBase.otherAnimators[0].speed = 1.15f;
            enemyBase.otherAnimators[1].speed = 1.15f;
        }

        // Captured after the difficulty change so that restoring it later returns the scaled
        // speed.
        tempMoveSpeedHolder = enemyBase.moveSpeed;

        // Runs after all the scaling above, so it works on the final values.
        enemyBase.AdjustEnemyStats();

        // Only dive and chicken walk are switched on here.
        diveEnabled = true;
        chickenWalkEnabled = true;

    }

    
    

    public void Execute()
    {
        if (enemyBase.TargetController.isDead)
        {
            return; // Stop move after player dead
        }

        // Cooldowns tick only while the boss is idle (not attacking, flinching or chicken
        // walking), so a ready flag is not refilled mid-attack. UnrestrictedTimers runs
        // regardless, so a delayed spawn still lands during the next attack.
        HandleBossMainLogic();
        HandleRemainingHealth();

        if (!enemyBase.Attack && !enemyBase.Flinch && !isChickenWalking)
        {
            Timers();
        }

        UnrestrictedTimers();
    }

    void AttackEntered()
    {

    }

    void AttackEnded()
    {
        // A magic cast earns a fixed 2-second rest on every difficulty; any other attack rests for
        // attackRestCooldown.
        if (hasCastMagic)
        {
            hasCastMagic = false;
            attackRestTimer = 2f;
            attackRest = true;
        }
        else
        {
            Rest();
        }

        // isEndChickenWalk is set only when the end animation is triggered, so this end closes the
        // walk: it restores the saved speed and turns off attack collider 4.
        if (isEndChickenWalk)
        {
            isEndChickenWalk = false;
            isChickenWalking = false;
            enemyBase.otherAnimators[0].SetBool("IsWalkingHeadbutt", false);

            enemyBase.moveSpeed = tempMoveSpeedHolder;
            enemyBase.DisableAttackColliderObject(4);


        }
    }

    public void Exit()
    {
        // Removes exactly the handlers Enter added; the arrays themselves stay on EnemyBase.
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;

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
    /// Picks at most one action per frame in this order: the post-teleport wait, an ongoing chicken
    /// walk, then ready attacks (magic first, then melee by distance), then movement.
    /// HasFinishedAttacking keeps a new attack from starting while Attack or attackRest is set.
    /// </summary>
    void HandleBossMainLogic()
    {
        // The distance ignores z.
        float playerDistance = Vector2.Distance((Vector2)this.enemyBase.transform.position, (Vector2)this.enemyBase.Target.position);

        if (waitingTimer > 0)
        {
            waitingTimer -= Time.deltaTime;
            return;
        }

        if (isChickenWalking)
        {
            // Trace: each time the boss comes within 6 units, a 1.2-second pause starts and
            // doOnceChickenWalkDelay is armed. When the pause ends, the counter rises and the boss
            // flips to charge back, so three passes take the counter from 0 to 3.
            if (chickenWalkCounter < 3)
            {
                if (chargingDelayTimer > 0)
                {
                    chargingDelayTimer -= Time.deltaTime;
                }
                else
                {
                    if (doOnceChickenWalkDelay)
                    {
                        doOnceChickenWalkDelay = false;
                        chickenWalkCounter++;

                        enemyBase.DoFlip();
                    }

                    // Past x = ±15.5 the boss turns around; the 0.3-second pause skips this check
                    // briefly so the boss can get back inside before it could flip again.
                    if (this.enemyBase.transform.position.x > 15.5f || this.enemyBase.transform.position.x < -15.5f)
                    {
                        enemyBase.DoFlip();
                        chargingDelayTimer = 0.3f;
                    }


                    if (playerDistance < 6)
                    {
                        chargingDelayTimer = 1.2f;
                        doOnceChickenWalkDelay = true;
                    }
                }
                // Movement continues during the pauses; only the flipping and counting wait.
                enemyBase.MoveHorizontal(true);

            }
            else
            {
                // Fires the end animation once; AttackEnded finishes the walk when it sees
                // isEndChickenWalk.
                if (!doChickenWalkEndOnce)
                {
                    doChickenWalkEndOnce = true;
                    enemyBase.otherAnimators[0].SetTrigger("EndWalkingHeadButt");
                    isEndChickenWalk = true;
                }
            }

        }
        else if (canCreatorBeam && HasFinishedAttacking() && creatorBeamEnabled)
        {
            // Magic priority is beam, protocol, function, slant, hadouken, then side projectiles,
            // and each also needs its enabled flag.
            canCreatorBeam = false;
            magicCircleIndex = 4;
            enemyBase.otherAnimators[0].SetTrigger("Magic4");
        }
        else if (canCreatorProtocol && HasFinishedAttacking() && protocolEnabled)
        {
            canCreatorProtocol = false;
            magicCircleIndex = 3;
            enemyBase.otherAnimators[0].SetTrigger("Magic5");
        }
        else if (canCreatorFunction && HasFinishedAttacking() && creatorFunctionEnabled)
        {
            canCreatorFunction = false;
            magicCircleIndex = 2;
            enemyBase.otherAnimators[0].SetTrigger("Magic3");
        }
        else if (canSpawnSlantProjectiles && HasFinishedAttacking() && spawnSlantProjectilesEnabled)
        {
            canSpawnSlantProjectiles = false;
            magicCircleIndex = 0;
            enemyBase.otherAnimators[0].SetTrigger("Magic2");
        }
        else if (canHadouken && HasFinishedAttacking() && hadoukenEnabled)
        {
            canHadouken = false;
            magicCircleIndex = 1;
            enemyBase.otherAnimators[0].SetTrigger("Hadouken");
        }
        else if (canSpawnSideProjectiles && HasFinishedAttacking() && spawnSideProjectilesEnabled)
        {
            canSpawnSideProjectiles = false;
            magicCircleIndex = 0;
            enemyBase.otherAnimators[0].SetTrigger("Magic1");
        }
        else if (canChickenWalk && HasFinishedAttacking() && chickenWalkEnabled)
        {
            canChickenWalk = false;
            chickenWalkCounter = 0;

            doChickenWalkEndOnce = false;
            chargingDelayTimer = 0;
            doOnceChickenWalkDelay = false;

            enemyBase.otherAnimators[0].SetBool("IsWalkingHeadbutt", true);
            enemyBase.otherAnimators[0].SetTrigger("StartWalkingHeadbutt");

            // Saves the current speed for AttackEnded to restore, then charges at 12.
            tempMoveSpeedHolder = enemyBase.moveSpeed;
            enemyBase.moveSpeed = 12f;
        }
        else if (canSmack && playerDistance <= 6 && HasFinishedAttacking())
        {
            // Distance bands: smack within 6, dive only between 7 and 12, and headbutt, kick and
            // chop within 5; when several are ready the earlier branch wins.
            canSmack = false;
            enemyBase.otherAnimators[0].SetTrigger("Smack");
        }

        else if (canDive && playerDistance > 7 && playerDistance < 12 && HasFinishedAttacking() && diveEnabled)
        {
            canDive = false;
            enemyBase.otherAnimators[0].SetTrigger("Dive");
        }
        else if (canHeadbutt && playerDistance <= 5 && HasFinishedAttacking())
        {
            canHeadbutt = false;
            enemyBase.otherAnimators[0].SetTrigger("Headbutt");

        }
        else if (canKick && playerDistance <= 5 && HasFinishedAttacking())
        {
            canKick = false;
            enemyBase.otherAnimators[0].SetTrigger("Kick");

        }
        else if (canChop && playerDistance <= 5 && HasFinishedAttacking())
        {
            canChop = false;
            enemyBase.otherAnimators[0].SetTrigger("Chop");
        }
        else if (!enemyBase.Attack && attackRest)
        {
            // During rest the boss waits out waitBeforeAvoidTimer, then backs away if the target
            // is closer than 7, or stands still otherwise.
            if (waitBeforeAvoidTimer > 0)
            {
                waitBeforeAvoidTimer -= Time.deltaTime;
            }
            else
            {
                if (playerDistance < 7)
                    WalkBack();
                else
                    StopWalking();
            }
        }
        else if (!enemyBase.Attack && playerDistance > 3)
        {
            // Outside rest the boss closes in while farther than 3, and stops within 3.
            if (waitBeforeAvoidTimer > 0)
            {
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

    /// <summary>
    /// Ends the phase on a frame where isDamaged is set and health is at or below zero, for example
    /// 0 of 1370, which is 0%. It halts movement, clears every walk flag and pending attack trigger
    /// so none fires after the flinch, restores the saved speed, and moves the music and UI to the
    /// next phase.
    /// </summary>
    void HandleRemainingHealth()
    {
        if (enemyBase.isDamaged)
        {
            float healthPercentage = 0;
            float currentHealth = enemyBase.currentHealth;
            float maxHealth = enemyBase.maxHealth;

            healthPercentage = (currentHealth / maxHealth) * 100;

            if (healthPercentage <= 0)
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

                enemyBase.moveSpeed = tempMoveSpeedHolder;

                enemyBase.PlayRoundRobinAudio(26);
                enemyBase.battleMusicManager.ChangePhase(1);
                enemyBase.DisableAttackColliders();
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    /// <summary>
    /// Each cooldown counts up while its flag is false; on the first frame at or past its cooldown
    /// it resets to 0 and sets the flag. On Nightmare, for example, chop is ready again after 0.6
    /// seconds of idle time.
    /// </summary>
    void Timers()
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
                // Copies the cleared flag to enemyData so the shared data matches this state.
                enemyBase.enemyData.attackRest = attackRest;
            }
        }

        // While resting, every cooldown below is frozen unless a post-teleport wait is running.
        if (attackRest && waitingTimer <= 0) return;

        if (!canChop)
        {
            if (chopTimer < chopCooldown)
            {
                chopTimer += Time.deltaTime;
            }
            else
            {
                chopTimer = 0f;
                canChop = true;
            }
        }

        if (!canKick)
        {
            if (kickTimer < kickCooldown)
            {
                kickTimer += Time.deltaTime;
            }
            else
            {
                kickTimer = 0f;
                canKick = true;
            }
        }

        if (!canHeadbutt)
        {
            if (headbuttTimer < headbuttCooldown)
            {
                headbuttTimer += Time.deltaTime;
            }
            else
            {
                headbuttTimer = 0f;
                canHeadbutt = true;
            }
        }

        // A gated cooldown does not advance while its enabled flag is false.
        if (!canDive && diveEnabled)
        {
            if (diveTimer < diveCooldown)
            {
                diveTimer += Time.deltaTime;
            }
            else
            {
                diveTimer = 0f;
                canDive = true;
            }
        }

        if (!canSmack)
        {
            if (smackTimer < smackCooldown)
            {
                smackTimer += Time.deltaTime;
            }
            else
            {
                smackTimer = 0f;
                canSmack = true;
            }

        }

        if (!canChickenWalk && chickenWalkEnabled)
        {
            if (chickenWalkTimer < chickenWalkCooldown)
            {
                chickenWalkTimer += Time.deltaTime;
            }
            else
            {
                chickenWalkTimer = 0f;
                canChickenWalk = true;
            }

        }

        if (!canSpawnSideProjectiles && spawnSideProjectilesEnabled)
        {
            if (spawnSideProjectilesTimer < spawnSideProjectilesCooldown)
            {
                spawnSideProjectilesTimer += Time.deltaTime;
            }
            else
            {
                spawnSideProjectilesTimer = 0f;
                canSpawnSideProjectiles = true;
            }

        }

        if (!canHadouken && hadoukenEnabled)
        {
            if (hadoukenTimer < hadoukenCooldown)
            {
                hadoukenTimer += Time.deltaTime;
            }
            else
            {
                hadoukenTimer = 0f;
                canHadouken = true;
            }

        }

        if (!canSpawnSlantProjectiles && spawnSlantProjectilesEnabled)
        {
            if (spawnSlantProjectilesTimer < spawnSlantProjectilesCooldown)
            {
                spawnSlantProjectilesTimer += Time.deltaTime;
            }
            else
            {
                spawnSlantProjectilesTimer = 0f;
                canSpawnSlantProjectiles = true;
            }

        }

        if (!canCreatorFunction && creatorFunctionEnabled)
        {
            if (creatorFunctionTimer < creatorFunctionCooldown)
            {
                creatorFunctionTimer += Time.deltaTime;
            }
            else
            {
                creatorFunctionTimer = 0f;
                canCreatorFunction = true;
            }
        }

        if (!canCreatorProtocol && protocolEnabled)
        {
            if (creatorProtocolTimer < creatorProtocolCooldown)
            {
                creatorProtocolTimer += Time.deltaTime;
            }
            else
            {
                creatorProtocolTimer = 0f;
                canCreatorProtocol = true;
            }
        }

        if (!canCreatorBeam && creatorBeamEnabled)
        {
            if (creatorBeamTimer < creatorBeamCooldown)
            {
                creatorBeamTimer += Time.deltaTime;
            }
            else
            {
                creatorBeamTimer = 0f;
                canCreatorBeam = true;
            }
        }


    }

    /// <summary>
    /// Finishes timed spawns that animation events started; it runs every frame, even mid-attack or
    /// during a flinch.
    /// </summary>
    void UnrestrictedTimers()
    {
        if (spawningFunctions)
        {
            if (functionCounter < functionCount)
            {
                if (spawnFunctionDelayTimer < spawnFunctionDelay)
                {
                    spawnFunctionDelayTimer += Time.deltaTime;
                }
                else
                {
                    // Restarting at -3 spaces later spawns 3.3 seconds apart: they appear at 0.3,
                    // 3.6 and 6.9 seconds, all at (0, 13).
                    spawnFunctionDelayTimer = -3f;
                    enemyBase.SpawnProjectile("Creator Function", new Vector3(0, 13f, 0));
                    functionCounter++;
                }
            }
            else
            {
                // The frame after the third spawn resets the counter and ends the sequence.
                functionCounter = 0;
                spawningFunctions = false;
            }
        }

        if (castingProtocol)
        {
            if(protocolDelayTimer > 0)
            {
                protocolDelayTimer -= Time.deltaTime;
            }
            else
            {
                // Spawns the second half of protocol pattern 0 on the opposite side, 1 second
                // after the first.
                castingProtocol = false;
                enemyBase.SpawnProjectile("Creator Protocol 1", protocolPos2);
            }
        }

        if (castingCreatorBeam)
        {
            if (creatorBeamDelayTimer < 2f)
            {
                creatorBeamDelayTimer += Time.deltaTime;
            }
            else
            {
                // After 2 seconds the beam appears 20 units up at the marker's x.
                enemyBase.SpawnDecalAtPosition("Creator Beam", new Vector3(creatorBeamPos.x, 20f, 0));
                castingCreatorBeam = false;
            }
        }
    }

    /// <summary>
    /// True only when no attack is playing and no rest is running.
    /// </summary>
    bool HasFinishedAttacking()
    {
        if (!enemyBase.Attack && !attackRest) return true;
        return false;
    }

    void MoveTowards()
    {
        enemyBase.MoveHorizontal();
        enemyBase.otherAnimators[0].SetBool("IsWalkingBack", false);
        enemyBase.otherAnimators[0].SetBool("IsWalking", true);
    }

    void WalkBack()
    {
        enemyBase.AvoidTargetHorizontaly();
        enemyBase.otherAnimators[0].SetBool("IsWalking", false);
        enemyBase.otherAnimators[0].SetBool("IsWalkingBack", true);
    }

    void StopWalking()
    {
        // Puts a 0.2-second delay before the next walk or back-off, so stopping and moving again
        // are not instant.
        waitBeforeAvoidTimer = 0.2f;
        enemyBase.otherAnimators[0].SetBool("IsWalking", false);
        enemyBase.otherAnimators[0].SetBool("IsWalkingBack", false);

    }

    void Rest()
    {
        // The rest length depends on difficulty; Timers counts it down.
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

    /// <summary>
    /// Hides the boss and stores where it will reappear; TeleportOut completes the move. For the
    /// Archer, PlayerProjectile children of the boss, inactive ones included, are first passed to
    /// DestroyPooledObject so they do not move with it.
    /// </summary>
    void TeleportToCenter(Vector3 teleportPosition)
    {
        newTeleportPosition = teleportPosition;
        teleportTimer = 0.3f;
        doTeleportOnce = false;

        if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
        {
            PlayerProjectile[] projectiles = enemyBase.GetComponentsInChildren<PlayerProjectile>(true);

            foreach (PlayerProjectile projectile in projectiles)
            {
                projectile.DestroyPooledObject();
            }
        }

        enemyBase.SpawnDecalAtPosition("Angel Teleport Out", this.enemyBase.transform.position);
        enemyBase.otherAnimators[0].gameObject.SetActive(false);

        isTeleporting = true;
    }

    /// <summary>
    /// Clears Attack, shows the boss at the stored position, and starts waitingTimer, which holds
    /// HandleBossMainLogic for 2 seconds.
    /// </summary>
    void TeleportOut()
    {
        enemyBase.Attack = false;
        enemyBase.SpawnDecalAtPosition("Angel Teleport In", newTeleportPosition);
        this.enemyBase.transform.position = newTeleportPosition;
        enemyBase.otherAnimators[0].gameObject.SetActive(true);

        waitingTimer = waitingDuration;
        isTeleporting = false;
    }

    void SpawnSideProjectiles()
    {
        // Puts the spawner on the side the boss faces away from: when facing right, an x of 12 or
        // -12 becomes -12, and when facing left it becomes 12. Abs makes the result independent of
        // the spawner's previous side.
        if (enemyBase.IsFacingRight())
        {
            enemyBase.enemyData.makeRainSpawner.transform.position = new Vector3(-Mathf.Abs(enemyBase.enemyData.makeRainSpawner.transform.position.x), enemyBase.enemyData.makeRainSpawner.transform.position.y, 0f);
        }
        else
        {
            enemyBase.enemyData.makeRainSpawner.transform.position = new Vector3(Mathf.Abs(enemyBase.enemyData.makeRainSpawner.transform.position.x), enemyBase.enemyData.makeRainSpawner.transform.position.y, 0f);
        }

        enemyBase.enemyData.makeRainSpawner.SpawnProjectilesRandomly(enemyBase.enemyData.makeRainDelay, enemyBase.enemyData.makeRainSpawnAmount, enemyBase.enemyData.isHorizontalMakeRain);
    }

    void ShowSideMagicCircle()
    {
        // magicCircleIndex selects a matching color and sprite; resetting first leaves exactly one
        // pending Show trigger.
        enemyBase.otherSpriteRenderers[0].color = enemyBase.myColors[magicCircleIndex];
        enemyBase.otherSpriteRenderers[0].sprite = enemyBase.otherSprites[magicCircleIndex];
        enemyBase.otherAnimators[2].ResetTrigger("Show");
        enemyBase.otherAnimators[2].SetTrigger("Show");

        // Marks the cast so the next AttackEnded applies the 2-second rest.
        hasCastMagic = true;
    }

    void OnStartChickenWalk()
    {
        // The walk loop in HandleBossMainLogic starts on this event rather than when the trigger
        // is set, keeping it in step with the animation.
        isChickenWalking = true;
    }

    void Hadouken()
    {
        // Spawns at the first entry of projectilePositions.
        enemyBase.SpawnProjectile("Creator Hadouken Projectile", enemyBase.projectilePositions[0].transform.position);
    }

    void StartMakeRainSlantProjectile()
    {
        ProjectileSpawner projSpawner = enemyBase.GetMakeRainSpawner("Creator Slant Projectile");

        projSpawner.SpawnProjectilesRandomly(1f, 10, true);
    }

    void StartCreatorFunction()
    {
        // Restarts the sequence; the first spawn comes spawnFunctionDelay seconds later.
        spawningFunctions = true;
        functionCounter = 0;
        spawnFunctionDelayTimer = 0;

    }

    void StartCreatorProtocol()
    {
       

        // Patterns take turns across casts. Pattern 0 spawns at a random point on the right and
        // queues a second spawn on the left after 1 second; patterns 1 and 2 use fixed positions.
        // The integer Range gives whole-number x, and the first x lies from 8 to 12.
        if (protocolCounter == 0)
        {
            float randomX1 = UnityEngine.Random.Range(8, 13);
            float randomX2 = UnityEngine.Random.Range(-8, -13);

            protocolPos1 = new Vector3(randomX1, 8f, 0);
            protocolPos2 = new Vector3(randomX2, 8f, 0);

            protocolDelayTimer = 1f;
            enemyBase.SpawnProjectile("Creator Protocol 1", protocolPos1);
            castingProtocol = true;

        }
        else if (protocolCounter == 1)
        {
            enemyBase.SpawnProjectile("Creator Protocol 2", new Vector3(10, -1.3f, 0));
        }
        else if (protocolCounter == 2)
        {
            enemyBase.SpawnProjectile("Creator Protocol 3", new Vector3(8f, 8f, 0));
        }

        // Example: with the counter at 2, pattern 3 spawns, the counter becomes 3 and wraps to 0.
        protocolCounter++;

        if (protocolCounter > 2)
        {
            protocolCounter = 0;
        }

    }

    void StartCreatorBeam()
    {
        // The integer Range excludes its upper bound, so x is a whole number from -13 to 12.
        int randomPos = UnityEngine.Random.Range(-13, 13);
        creatorBeamPos = new Vector3(randomPos, -1.86f, 0);

        // The marker sits at ground height; UnrestrictedTimers drops the beam 2 seconds later.
        enemyBase.SpawnDecalAtPosition("Creator Beam Effect", creatorBeamPos);

        creatorBeamDelayTimer = 0f;

        castingCreatorBeam = true;
    }
}
