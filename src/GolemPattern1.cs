/*
 * Runs one phase of a golem boss as an IEnemyState: Enter hooks callbacks on the shared EnemyBase
 * and scales stats by difficulty, then Execute runs every frame. Each frame, HandleBossMainLogic
 * starts at most one action from an if/else-if priority chain, and only when that action's ready
 * flag is set. Timers sets those flags once per-attack cooldowns run out, but it only runs while
 * no attack, sweep, flinch or animator transition is in progress. UnrestrictedTimers runs every
 * frame and handles the laser and rocket firing durations and the cycle between the near spot (z
 * 0) and the far spot (z 20). AttackEntered, AttackEnded and FlinchEnded step multi-part attacks
 * forward by counting end-of-attack events, and every end starts a short rest; Exit removes each
 * handler Enter added.
 */
using DG.Tweening;
using UnityEngine;

public class GolemPattern1 : IEnemyState
{
    /// <summary>
    /// Set in Enter and used for all animator, collider, particle, position and camera access.
    /// </summary>
    private EnemyBase enemyBase;

    /// <summary>
    /// Set with attackRestTimer = attackRestCooldown at every AttackEnded; while true, Timers
    /// advances no cooldown and most actions are blocked. The 1 s default becomes 0.6 s on Heroic
    /// and 0.4 s on Nightmare.
    /// </summary>
    private bool attackRest;
    private float attackRestTimer;
    private float attackRestCooldown = 1f;

    /// <summary>
    /// Each canX flag is set by Timers once its timer reaches its cooldown, and the timer is zeroed
    /// at that point. The flag is cleared when HandleBossMainLogic starts the attack or when
    /// FlinchEnded runs.
    /// </summary>
    private bool canSmashRight;
    private float smashRightTimer;
    private float smashRightCooldown = 0.75f;

    private bool canSmashLeft;
    private float smashLeftTimer;
    private float smashLeftCooldown = 0.75f;

    private bool canSmashBoth;
    private float smashBothTimer;
    private float smashBothCooldown = 2f;

    private bool canShrugLeft;
    private float shrugLeftTimer;
    private float shrugLeftCooldown = 1f;

    private bool canShrugRight;
    private float shrugRightTimer;
    private float shrugRightCooldown = 1f;

    /// <summary>
    /// walkingBack and canWalkBack are both set after walkBackTimer has counted 6 s at the near
    /// spot; canWalkBack is cleared on arrival back at the near spot, which restarts that count.
    /// </summary>
    private bool walkingBack;
    private bool canWalkBack;
    private float walkBackTimer;
    private float walkBackCooldown = 6f;

    /// <summary>
    /// walkForward is set after farTimer has counted 5 s at the far spot; isFar becomes true on
    /// reaching z 20 and false on returning to z 0.
    /// </summary>
    private bool walkForward;
    private bool isFar;
    private float farTimer;
    private float farDuration = 5f;
    /// <summary>
    /// Camera max y captured in Enter; the walk back lowers it to 4.3 and then 3, and arrival at
    /// the near spot restores this value.
    /// </summary>
    private float initialCameraMaxY;

    /// <summary>
    /// Guards the one-time setup at the start of a walk. It stays true through the far stay, so the
    /// forward walk skips its own setup, and it is reset only on arrival at the near spot.
    /// </summary>
    private bool doOnceSorting;

    private bool canThrowRock;
    private float throwRockTimer;
    private float throwRockCooldown = 2f;
    /// <summary>
    /// A rock throw ends on the second AttackEnded, which throwRockCounter tracks.
    /// </summary>
    private bool hasThrownRock;

    private int throwRockCounter;

    /// <summary>
    /// Set when Smash Left starts and cleared on the second AttackEnded after that; while true,
    /// Timers is paused and most branches are blocked.
    /// </summary>
    private bool sweepLeft;

    /// <summary>
    /// A pending Shrug Right makes AttackEnded trigger SmashRight directly, so the Smash Right
    /// branch waits while this flag is set.
    /// </summary>
    private bool hasShrugRight;

    /// <summary>
    /// Counts AttackEnded events during a sweep.
    /// </summary>
    private int counter;
    private float counter1;
    private float counter2;

    /// <summary>
    /// Camera distance at which the tint reaches colorEnd. Color.Lerp clamps t to 0..1, so for
    /// example 15 units gives a half blend and anything past 30 gives full colorEnd.
    /// </summary>
    private float maxDist = 30f;

    private Color colorStart = Color.white;
    /// <summary>
    /// Taken from enemyBase.myColors[1] in Enter.
    /// </summary>
    private Color colorEnd;
    /// <summary>
    /// Set on the frame of arrival at the near spot so the distance tint doesn't overwrite the
    /// white just applied; it is cleared again later in that same frame.
    /// </summary>
    private bool forwardColorOnce;

    /// <summary>
    /// Snapshot of which otherColliders were enabled when the walk back started; on the return,
    /// only those are re-enabled. It is all false until the first walk back.
    /// </summary>
    private bool[] collidersInitialState;

    /// <summary>
    /// Laser sequence: canShootLaser arms every 4 s once the chest plate is gone. hasShootLaser
    /// spans the whole sequence up to the third AttackEnded. The beam lasts shootingLaserDuration
    /// in unscaled time.
    /// </summary>
    private bool canShootLaser;
    private bool hasShootLaser;
    private float shootLaserTimer;
    private float shootLaserCooldown = 4f;
    private int shootLaserCounter;

    private float shootingLaserTimer;
    private float shootingLaserDuration = 5f;
    /// <summary>
    /// Starts true so that UnrestrictedTimers ignores the beam timer until the first AttackEnded of
    /// a laser sets it false.
    /// </summary>
    private bool finishedShootingLaser = true;
    private bool laserEnabled;

    private float initialBeamScale = 2f;
    /// <summary>
    /// Beam particle start size used for the near laser; the far laser uses 10.
    /// </summary>
    private float initialBeamSize = 7f;

    /// <summary>
    /// Shoulder rockets follow the same pattern as the laser, with a 3 s cooldown and a 5 s firing
    /// time in scaled time.
    /// </summary>
    private bool canShootShoulders;
    private bool hasShootShoulders;
    private float shootShoulderTimer;
    private float shootShouldersCooldown = 3f;
    private int shootShoulderCounter;

    private float shootingShoulderTimer;
    private float shootingShoulderDuration = 5f;
    private bool finishedShootingShoulder = true;
    private bool shootShouldersEnabled;

    /// <summary>
    /// Set by DestroyChestPlate; the laser cannot arm before this is set.
    /// </summary>
    private bool chestPlateRemoved;

    /// <summary>
    /// Each destroyed shoulder stops its own ranged shot in FireShoulderLasers; when both are
    /// destroyed, rocket cooldowns stop arming.
    /// </summary>
    private bool leftShoulderDestroyed;
    private bool rightShoulderDestroyed;

    /// <summary>
    /// Camera transform; the distance from it to the golem drives the walk tint.
    /// </summary>
    private Transform camTransform;

    /// <summary>
    /// Aiming component on otherGameObjects[0], used to reset or track the laser direction.
    /// </summary>
    private ParticleTrigger particleTrigger;

    /// <summary>
    /// Set true in Enter; both shockwave spawners return early when this is false or the golem is
    /// far.
    /// </summary>
    private bool shockwavesEnabled;

    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;

        // Requires a ParticleTrigger on otherGameObjects[0]; a missing one throws only when the
        // laser code uses it.
        particleTrigger = enemyBase.otherGameObjects[0].GetComponent<ParticleTrigger>();

        enemyBase.MyAnim.SetBool("IsWalking", false);

        // Replaces the custom event array with seven new slots. Callers reach each handler below
        // through its slot index, so the order of these assignments is the mapping.
        enemyBase.EvCustomEvents = new System.Action[7];

        enemyBase.EvCustomEvents[0] += DestroyChestPlate;
        enemyBase.EvCustomEvents[1] += DestroyLeftShoulder;
        enemyBase.EvCustomEvents[2] += DestroyRightShoulder;
        enemyBase.EvCustomEvents[3] += DisableLaserAim;
        enemyBase.EvCustomEvents[4] += FireShoulderLasers;
        enemyBase.EvCustomEvents[5] += SpawnShockwavesR;
        enemyBase.EvCustomEvents[6] += SpawnShockwavesL;

        // Attack and flinch lifecycle hooks that drive the counters and the rest period.
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;
        enemyBase.EvFlinchEnd += FlinchEnded;

        // Saved before any walk changes it, so the return trip can restore it.
        initialCameraMaxY = enemyBase.cameraController.maxCamTransformValue.y;

        colorEnd = enemyBase.myColors[1];

        camTransform = enemyBase.cameraController.transform;

        // Sized to match otherColliders so that index i tracks collider i.
        collidersInitialState = new bool[enemyBase.otherColliders.Length];

        // Two slots that get the left and right shoulder states when health reaches zero.
        enemyBase.customBools = new bool[2];

        float hpAdjustment = 0f;
        float damageAdjustment = 0f;

        // Difficulty scaling. Heroic example: currentHealth 1000 becomes 1300, maxHealth is set to
        // 1300, each phase threshold rises by the same 1.3 factor, damage is x1.2, and the melee,
        // rock and rest cooldowns get shorter.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            hpAdjustment = 1.3f;
            damageAdjustment = 1.2f;
            attackRestCooldown = 0.6f;

            // maxHealth is set from the scaled current health, so after Enter they are equal.
            enemyBase.currentHealth *= hpAdjustment;
            enemyBase.maxHealth = enemyBase.currentHealth;

            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
            {
                enemyBase.phaseHPs[i] *= hpAdjustment;
            }

            enemyBase.minDamage *= damageAdjustment;
            enemyBase.maxDamage *= damageAdjustment;
            enemyBase.MyAnim.speed = 1.23f;
            smashRightCooldown = 0.5f;
            smashLeftCooldown = 0.5f;
            throwRockCooldown = 0.6f;
            smashBothCooldown = 1.25f;

            // Only hit spots 0 and 1 are scaled and then refilled to their new max; at least two
            // entries are required.
            enemyBase.enemyHitSpots[0].maxHP *= 1.2f;
            enemyBase.enemyHitSpots[0].currentHP = enemyBase.enemyHitSpots[0].maxHP;
            enemyBase.enemyHitSpots[1].maxHP *= 1.2f;
            enemyBase.enemyHitSpots[1].currentHP = enemyBase.enemyHitSpots[1].maxHP;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            hpAdjustment = 1.5f;
            damageAdjustment = 1.4f;
            attackRestCooldown = 0.4f;

            enemyBase.currentHealth *= hpAdjustment;
            enemyBase.maxHealth = enemyBase.currentHealth;

            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
            {
                enemyBase.phaseHPs[i] *= hpAdjustment;
            }

            enemyBase.minDamage *= damageAdjustment;
            enemyBase.maxDamage *= damageAdjustment;
            enemyBase.MyAnim.speed = 1.3f;
            smashRightCooldown = 0.4f;
            smashLeftCooldown = 0.4f;
            throwRockCooldown = 0.4f;
            smashBothCooldown = 0.8f;

            enemyBase.enemyHitSpots[0].maxHP *= 1.4f;
            enemyBase.enemyHitSpots[0].currentHP = enemyBase.enemyHitSpots[0].maxHP;
            enemyBase.enemyHitSpots[1].maxHP *= 1.4f;
            enemyBase.enemyHitSpots[1].currentHP = enemyBase.enemyHitSpots[1].maxHP;
        }
        else
        {
            // Any other difficulty changes only the animator speed and leaves health, damage and
            // cooldowns as they are.
            enemyBase.MyAnim.speed = 1.1f;
        }

        shockwavesEnabled = true;

        // Called after all scaling, so it sees the adjusted health and damage.
        enemyBase.AdjustEnemyStats();
    }

    public void Execute()
    {
        // Nothing advances while the target is dead, including the laser, rocket and walk timers.
        if (enemyBase.TargetController.isDead) { return; }

        HandleBossMainLogic();
        HandleRemainingHealth();

        // Cooldowns pause during attacks, sweeps, flinches and layer-0 transitions. The firing
        // durations and walk timers in UnrestrictedTimers keep running.
        if (!enemyBase.Attack && !sweepLeft && !enemyBase.Flinch &&
            !enemyBase.MyAnim.IsInTransition(0))
        {
            Timers();
        }

        UnrestrictedTimers();
    }

    /// <summary>
    /// A priority chain: only the first branch whose conditions hold runs each frame. Walking
    /// always outranks attacks, and the final else stops the walk animation when nothing else
    /// applies.
    /// </summary>
    private void HandleBossMainLogic()
    {
        //Walk Forward until transform.z = 0
        if (walkForward && !hasThrownRock && !enemyBase.Attack && !hasShootLaser && !hasShootShoulders && !sweepLeft &&
            !attackRest && !enemyBase.Flinch)
        {
            // Arrival is detected by z alone. Walking continues toward otherPositions[0] while z
            // is above 0.
            if (enemyBase.transform.position.z > 0f)
            {
                if (!doOnceSorting)
                {
                    doOnceSorting = true;
                    enemyBase.SetSpriteMeshInstanceSortingLayer("Behind Level");
                }
                enemyBase.MyAnim.SetBool("IsWalking", true);
                enemyBase.MoveTowardsPosition(enemyBase.otherPositions[0], enemyBase.moveSpeed);
            }
            else
            {
                // Arrival at the near spot: clears the far state, returns to the Level sorting
                // layer in full white, and re-enables only the colliders that were on before the
                // walk back.
                enemyBase.isFar = false;
                walkForward = false;
                enemyBase.MyAnim.SetBool("IsWalking", false);
                isFar = false;
                enemyBase.MyAnim.SetBool("IsFar", false);

                doOnceSorting = false;
                enemyBase.SetSpriteMeshInstanceSortingLayer("Level");
                enemyBase.SetSpriteMeshInstanceColor(Color.white);
                forwardColorOnce = true;

                for (int i = 0; i < enemyBase.otherColliders.Length; i++)
                {
                    if (collidersInitialState[i])
                    {
                        enemyBase.otherColliders[i].enabled = true;
                    }
                }

                // Collider 2 stays off until the chest plate is gone, even if the snapshot had it
                // on; DestroyChestPlate turns it on.
                if (!chestPlateRemoved)
                {
                    enemyBase.otherColliders[2].enabled = false;
                }

                enemyBase.cameraController.maxCamTransformValue = new Vector2(enemyBase.cameraController.maxCamTransformValue.x,
                    initialCameraMaxY);

                // Clearing canWalkBack restarts the 6 s near-spot count in UnrestrictedTimers.
                canWalkBack = false;
            }

            // Tints by camera distance during the forward walk. For example, 24 units gives t 0.8,
            // mostly colorEnd, fading toward white as the golem approaches.
            if (!forwardColorOnce)
            {
                float currentDistance = Vector3.Distance(camTransform.position, enemyBase.transform.position);
                Color blend = Color.Lerp(Color.white, colorEnd, currentDistance / maxDist);
                enemyBase.SetSpriteMeshInstanceColor(blend);
            }

            if (forwardColorOnce)
            {
                forwardColorOnce = false;
            }
        }
        //Walk backwards until transform.z = 20
        else if (walkingBack && canWalkBack && !hasShootLaser && !hasShootShoulders && !enemyBase.Attack && !sweepLeft &&
            !attackRest)
        {
            // Walks toward otherPositions[1] while z is below 20. The first frame snapshots and
            // disables every other collider and lowers the camera max y to 3.
            if (enemyBase.transform.position.z < 20f)
            {
                if (!doOnceSorting)
                {
                    doOnceSorting = true;
                    enemyBase.isFar = true;
                    enemyBase.SetSpriteMeshInstanceSortingLayer("Behind Level");

                    for (int i = 0; i < enemyBase.otherColliders.Length; i++)
                    {
                        collidersInitialState[i] = enemyBase.otherColliders[i].enabled;
                        enemyBase.otherColliders[i].enabled = false;

                        if (collidersInitialState[i])
                        {
                            enemyBase.otherColliders[i].enabled = false;
                        }
                    }

                    enemyBase.cameraController.maxCamTransformValue = new Vector2(enemyBase.cameraController.maxCamTransformValue.x,
                        3f);
                }
                enemyBase.MyAnim.SetBool("IsWalking", true);
                enemyBase.MoveTowardsPosition(enemyBase.otherPositions[1], enemyBase.moveSpeed);
            }
            else
            {
                // Arrival at the far spot. The sorting layer stays Behind Level and doOnceSorting
                // stays true until the golem is back at the near spot.
                walkingBack = false;
                enemyBase.MyAnim.SetBool("IsWalking", false);
                isFar = true;
                enemyBase.MyAnim.SetBool("IsFar", true);

                forwardColorOnce = false;
            }

            // Applied on every frame of the walk back, including the arrival frame, so the golem
            // keeps its far tint.
            float currentDistance = Vector3.Distance(camTransform.position, enemyBase.transform.position);
            Color blend = Color.Lerp(colorStart, colorEnd, currentDistance / maxDist);
            enemyBase.SetSpriteMeshInstanceColor(blend);
        }
        //Shoot Laser Beam
        else if (canShootLaser && !walkForward && !walkingBack && !sweepLeft &&
            !enemyBase.Flinch && !enemyBase.Attack && !attackRest && enemyBase.MyAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle") &&
            laserEnabled)
        {
            canShootLaser = false;
            if (!isFar)
            {
                particleTrigger.ResetRotation();

                enemyBase.otherGameObjects[1].SetActive(true);
                enemyBase.otherGameObjects[2].SetActive(true);
            }

            enemyBase.otherParticleSystems[0].Play();
            enemyBase.MyAnim.SetBool("FireLaser", true);
            hasShootLaser = true;
        }
        //Shoot Shoulder Rockets
        else if (canShootShoulders && !walkForward && !walkingBack && !sweepLeft &&
            !enemyBase.Flinch && !enemyBase.Attack && !attackRest && enemyBase.MyAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle") &&
            shootShouldersEnabled)
        {
            canShootShoulders = false;
            enemyBase.MyAnim.SetBool("ShootShoulder", true);
            hasShootShoulders = true;

            enemyBase.otherParticleSystems[2].Play();
            enemyBase.otherParticleSystems[5].Play();
        }
        //Throw Rock if transform.z = 20
        else if (canThrowRock && isFar && !enemyBase.Attack && !attackRest &&
            enemyBase.MyAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            canThrowRock = false;
            enemyBase.MyAnim.SetBool("ThrowProjectile", true);
            hasThrownRock = true;
        }
        //Smack both sides of land if transform.z = 0
        else if (canSmashBoth && !isFar &&
            !walkForward && !walkingBack && !sweepLeft && !enemyBase.Flinch && !enemyBase.Attack &&
            !attackRest && Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) <= 8f &&
            enemyBase.MyAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            canSmashBoth = false;
            enemyBase.MyAnim.SetTrigger("SmashBoth");
        }
        //Shrug Right if transform.z = 0
        else if (canShrugRight && !isFar && !walkForward && !walkingBack && !sweepLeft && !enemyBase.Flinch &&
            !enemyBase.Attack && Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) >= 1f &&
            Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) <= 14f && 
            enemyBase.Target.position.x < 0f && enemyBase.Target.position.y > 2f &&
            enemyBase.MyAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            canShrugRight = false;
            enemyBase.MyAnim.SetTrigger("ShrugRight");
            hasShrugRight = true;
        }
        //Shrug Left if transform.z = 0
        else if (canShrugLeft && !isFar && !walkForward && !walkingBack && !sweepLeft &&
            !enemyBase.Flinch && !enemyBase.Attack && enemyBase.Target.position.x > 0f && 
            enemyBase.Target.position.y > 2f && enemyBase.MyAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            canShrugLeft = false;
            enemyBase.MyAnim.SetTrigger("ShrugLeft");
        }
        //Smash Right if transform.z = 0
        else if (canSmashRight && !isFar && !walkForward && !walkingBack && !hasShrugRight &&
            !enemyBase.Flinch && !sweepLeft && !enemyBase.Attack && !attackRest &&
            Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) >= 1f &&
            Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) <= 14f && 
            enemyBase.Target.position.x < 0f &&
            enemyBase.MyAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            canSmashRight = false;
            enemyBase.MyAnim.SetTrigger("SmashRight");
        }
        //Smash Left if transform.z = 0
        else if (canSmashLeft && !isFar && !walkForward && !walkingBack &&
            !enemyBase.Attack && !enemyBase.Flinch && !attackRest && enemyBase.Target.position.x > 0f &&
            enemyBase.MyAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            canSmashLeft = false;
            enemyBase.MyAnim.SetTrigger("SmashLeft");
            enemyBase.MyAnim.SetBool("SweepLeft", true);
            sweepLeft = true;
        }
        else
        {
            enemyBase.MyAnim.SetBool("IsWalking", false);
        }
    }

    private void HandleRemainingHealth()
    {
        // Runs on any frame when the damaged flag is set and health is at or below zero.
        if (enemyBase.isDamaged)
        {
            if (enemyBase.currentHealth <= 0f)
            {
                // Forces the chest plate off, which enables the laser and rockets even if the
                // plate was not broken earlier.
                DestroyChestPlate();

                // Clears queued attack triggers so none fires after the flinch.
                enemyBase.MyAnim.ResetTrigger("SmashRight");
                enemyBase.MyAnim.ResetTrigger("SmashLeft");
                enemyBase.MyAnim.ResetTrigger("SmashBoth");
                enemyBase.MyAnim.ResetTrigger("ShrugRight");
                enemyBase.MyAnim.ResetTrigger("ShrugLeft");
                enemyBase.MyAnim.SetTrigger("Flinch");

                // Copies the shoulder states into customBools, then moves the music and battle UI
                // to the next phase.
                enemyBase.customBools[0] = leftShoulderDestroyed;
                enemyBase.customBools[1] = rightShoulderDestroyed;
                enemyBase.PlayRoundRobinAudio(14);
                enemyBase.battleMusicManager.ChangePhase(1);
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    private void UnrestrictedTimers()
    {
        // Uses unscaled time, so a time-scale change such as the slowdown in DestroyChestPlate
        // does not lengthen the beam; the rocket timer below uses scaled time.
        if (hasShootLaser && !finishedShootingLaser)
        {
            if (shootingLaserTimer > 0f)
            {
                shootingLaserTimer -= Time.unscaledDeltaTime;
            }
            else
            {
                // The beam ends here, but hasShootLaser stays true until the third AttackEnded.
                finishedShootingLaser = true;

                enemyBase.MyAnim.SetBool("FireLaser", false);

                enemyBase.otherParticleSystems[1].Stop();

                enemyBase.StopShake();
            }
        }

        if (hasShootShoulders && !finishedShootingShoulder)
        {
            if (shootingShoulderTimer > 0f)
            {
                shootingShoulderTimer -= Time.deltaTime;
            }
            else
            {
                finishedShootingShoulder = true;

                enemyBase.MyAnim.SetBool("ShootShoulder", false);
            }
        }

        // Counts time at the near spot and pauses during attacks and rest without resetting. After
        // 6 s, the walk back starts and the camera max y drops to 4.3 right away.
        if (!canWalkBack && !isFar && !walkForward && !walkingBack && !enemyBase.Attack && !attackRest)
        {
            if (walkBackTimer < walkBackCooldown)
            {
                walkBackTimer += Time.deltaTime;
            }
            else
            {
                canWalkBack = true;
                walkBackTimer = 0f;
                walkingBack = true;

                enemyBase.cameraController.maxCamTransformValue.y = 4.3f;
            }
        }

        // After 5 s at the far spot (paused during attacks and rest), the forward walk starts;
        // isFar stays true until the golem reaches z 0.
        if (isFar && !walkForward && !enemyBase.Attack && !attackRest)
        {
            if (farTimer < farDuration)
            {
                farTimer += Time.deltaTime;
            }
            else
            {
                walkForward = true;
                farTimer = 0f;
            }
        }
    }
    
    private void AttackEntered()
    {
        // During a throw, each new attack entry clears FinishedThrowing; the second AttackEnded
        // sets it again.
        if (hasThrownRock)
        {
            enemyBase.MyAnim.SetBool("FinishedThrowing", false);
        }
    }

    private void AttackEnded()
    {
        // For example, the first AttackEnded after Smash Left starts brings counter to 1, and the
        // second brings it to 2, which ends the sweep.
        if (sweepLeft)
        {
            counter++;
            if (counter == 2)
            {
                sweepLeft = false;
                enemyBase.MyAnim.SetBool("SweepLeft", false);
                counter = 0;
            }
        }

        // The shrug's end triggers SmashRight at once and zeroes its cooldown, so the normal Smash
        // Right cannot arm right on top of it.
        if (hasShrugRight)
        {
            hasShrugRight = false;
            enemyBase.MyAnim.SetTrigger("SmashRight");
            canSmashRight = false;
            smashRightTimer = 0f;
        }

        if (hasThrownRock)
        {
            throwRockCounter++;
            if (throwRockCounter == 2)
            {
                hasThrownRock = false;
                enemyBase.MyAnim.SetBool("ThrowProjectile", false);
                enemyBase.MyAnim.SetBool("FinishedThrowing", true);
                throwRockCounter = 0;
            }
        }

        // The first end starts firing: charge particle 0 stops, beam particle 1 plays, the 5 s
        // timer starts, objects 1 and 2 hide when near, and the screen shakes. The second end
        // changes nothing, and the third finishes the sequence.
        if (hasShootLaser)
        {
            shootLaserCounter++;
            if (shootLaserCounter == 1)
            {
                enemyBase.MyAnim.SetBool("FinishedFiringLaser", false);

                finishedShootingLaser = false;

                if (!isFar)
                {
                    particleTrigger.ResetRotation();
                }
                shootingLaserTimer = shootingLaserDuration;

                enemyBase.otherParticleSystems[0].Stop();
                enemyBase.otherParticleSystems[1].Play();

                if (!isFar)
                {
                    enemyBase.otherGameObjects[1].SetActive(false);
                    enemyBase.otherGameObjects[2].SetActive(false);
                }

                enemyBase.ContinousShake();
            }
            else if (shootLaserCounter == 3)
            {
                enemyBase.MyAnim.SetBool("FinishedFiringLaser", true);

                hasShootLaser = false;
                shootLaserCounter = 0;
            }
        }

        // The first end starts the 5 s rocket timer; the third end finishes the sequence and stops
        // particles 2 and 5.
        if (hasShootShoulders)
        {
            shootShoulderCounter++;
            if (shootShoulderCounter == 1)
            {
                enemyBase.MyAnim.SetBool("FinishedShootShoulder", false);

                finishedShootingShoulder = false;

                shootingShoulderTimer = shootingShoulderDuration;
            }
            else if (shootShoulderCounter == 3)
            {
                enemyBase.MyAnim.SetBool("FinishedShootShoulder", true);

                hasShootShoulders = false;
                shootShoulderCounter = 0;

                enemyBase.otherParticleSystems[2].Stop();
                enemyBase.otherParticleSystems[5].Stop();
            }
        }

        // Every attack end restarts the rest, including the middle ends of multi-part attacks.
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }
    
    /// <summary>
    /// Drops every melee ready flag. Their timers were zeroed when the flags were set, so after a
    /// flinch each melee attack needs its full cooldown again. Laser, rocket and rock flags are
    /// kept.
    /// </summary>
    private void FlinchEnded()
    {
        if (canSmashRight)
        {
            canSmashRight = false;
        }

        if (canSmashLeft)
        {
            canSmashLeft = false;
        }

        if (canSmashBoth)
        {
            canSmashBoth = false;
        }

        if (canShrugLeft)
        {
            canShrugLeft = false;
        }

        if (canShrugRight)
        {
            canShrugRight = false;
        }
    }

    /// <summary>
    /// Reached through event slot 0 or by health reaching zero. It slows time, explodes object 3,
    /// enables collider 2 and disables collider 5, and unlocks the laser and rockets.
    /// </summary>
    private void DestroyChestPlate()
    {
        enemyBase.timeManager.SlowDownTime(1f, 0.3f);
        enemyBase.ExplodeExplodable(enemyBase.otherGameObjects[3]);
        chestPlateRemoved = true;
        enemyBase.otherColliders[2].enabled = true;
        enemyBase.otherColliders[5].enabled = false;
        laserEnabled = true;
        // Until this runs, Timers can arm canShootShoulders, but the rocket branch stays blocked.
        shootShouldersEnabled = true;
    }

    private void DestroyRightShoulder()
    {
        // Flinches only when no laser, rocket volley or sweep is running, so those sequences are
        // not cut off.
        if (!hasShootLaser && !hasShootShoulders && !enemyBase.MyAnim.GetBool("SweepLeft"))
        {
            enemyBase.DisableAttackColliders();
            enemyBase.MyAnim.SetBool("Flinch", true);
        }

        // Deals a quarter of current health, truncated to int. For example, 1300 health deals 325.
        float damageValue = enemyBase.currentHealth * 0.25f;
        enemyBase.DealDamage((int)damageValue, 0, true, false);

        // Marks the right side with particles 6 and 7 and sprite 1; the flag then suppresses
        // ranged slot 2 or 4.
        enemyBase.otherParticleSystems[6].startColor = Color.red;
        enemyBase.otherParticleSystems[7].startColor = Color.red;
        enemyBase.spriteMeshInstanceReferences[1].color = Color.red;
        rightShoulderDestroyed = true;
    }

    private void DestroyLeftShoulder()
    {
        if (!hasShootLaser && !hasShootShoulders && !enemyBase.MyAnim.GetBool("SweepLeft"))
        {
            enemyBase.DisableAttackColliders();
            enemyBase.MyAnim.SetBool("Flinch", true);
        }

        // Deals a quarter of current health, truncated to int, as for the right shoulder.
        float damageValue = enemyBase.currentHealth * 0.25f;
        enemyBase.DealDamage((int)damageValue, 0, true, false);

        // Marks the left side with particles 3 and 4 and sprite 0; the flag then suppresses ranged
        // slot 1 or 3.
        enemyBase.otherParticleSystems[3].startColor = Color.red;
        enemyBase.otherParticleSystems[4].startColor = Color.red;
        enemyBase.spriteMeshInstanceReferences[0].color = Color.red;
        leftShoulderDestroyed = true;
    }

    private void DisableLaserAim()
    {
        // Freezes the laser's aim in the direction it faces at that moment.
        particleTrigger.lookTowardsTarget = false;
    }

    private void FireShoulderLasers()
    {
        // Near shots use ranged slots 1 and 2, far shots use 3 and 4; a destroyed shoulder skips
        // its slot.
        if (!isFar)
        {
            if (!leftShoulderDestroyed)
            {
                enemyBase.ShootRangedAttack(1);
            }
            if (!rightShoulderDestroyed)
            {
                enemyBase.ShootRangedAttack(2);
            }
        }
        else
        {
            if (!leftShoulderDestroyed)
            {
                enemyBase.ShootRangedAttack(3);
            }
            if (!rightShoulderDestroyed)
            {
                enemyBase.ShootRangedAttack(4);
            }
        }
        
    }

    public void Exit()
    {
        // Removes exactly the handlers Enter added. The event array itself is left on enemyBase.
        enemyBase.EvCustomEvents[0] -= DestroyChestPlate;
        enemyBase.EvCustomEvents[1] -= DestroyLeftShoulder;
        enemyBase.EvCustomEvents[2] -= DestroyRightShoulder;
        enemyBase.EvCustomEvents[3] -= DisableLaserAim;
        enemyBase.EvCustomEvents[4] -= FireShoulderLasers;
        enemyBase.EvCustomEvents[5] -= SpawnShockwavesR;
        enemyBase.EvCustomEvents[6] -= SpawnShockwavesL;
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;
        enemyBase.EvFlinchEnd -= FlinchEnded;
    }

    public void OnTriggerEnter(Collider2D other)
    {
    }
    
    private void Timers()
    {
        // The rest counts down first. On the frame it reaches zero it clears, and cooldowns
        // continue in that same frame.
        if (attackRest)
        {
            if (attackRestTimer > 0f)
            {
                attackRestTimer -= Time.deltaTime;
            }
            else
            {
                attackRest = false;
            }
        }

        if (attackRest) { return; }

        //Smash Right if transform.z = 0
        if (!canSmashRight && !isFar && !walkForward && !walkingBack && Vector2.Distance(enemyBase.transform.position, 
            enemyBase.Target.position) >= 1f && Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) <= 14f)
        {
            if (enemyBase.Target.position.x < 0f)
            {
                counter1 += Time.deltaTime;
                if (smashRightTimer < smashRightCooldown)
                {
                    smashRightTimer += Time.deltaTime;
                }
                else
                {
                    canSmashRight = true;
                    smashRightTimer = 0f;
                }
            }
        }

        //Shrug Right if transform.z = 0
        if (!canShrugRight && !isFar && !walkForward && !walkingBack && Vector2.Distance(enemyBase.transform.position,
            enemyBase.Target.position) >= 1f && Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) <= 14f)
        {
            // Same as Smash Right, but the target must also be above y 2.
            if (enemyBase.Target.position.x < 0f && enemyBase.Target.position.y > 2f)
            {
                if (shrugRightTimer < shrugRightCooldown)
                {
                    shrugRightTimer += Time.deltaTime;
                }
                else
                {
                    canShrugRight = true;
                    shrugRightTimer = 0f;
                }
            }
        }

        //Shrug Left if transform.z = 0
        if (!canShrugLeft && !isFar && !walkForward && !walkingBack && Vector2.Distance(enemyBase.transform.position,
            enemyBase.Target.position) >= 1f && Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) <= 14f)
        {
            // Mirror of Shrug Right: the target must be right of x 0 and above y 2.
            if (enemyBase.Target.position.x > 0f && enemyBase.Target.position.y > 2f)
            {
                if (shrugLeftTimer < shrugLeftCooldown)
                {
                    shrugLeftTimer += Time.deltaTime;
                }
                else
                {
                    canShrugLeft = true;
                    shrugLeftTimer = 0f;
                }
            }
        }

        //Smash Left if transform.z = 0
        if (!canSmashLeft && !isFar && !walkForward && !walkingBack && Vector2.Distance(enemyBase.transform.position,
            enemyBase.Target.position) >= 1f && Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) <= 14f)
        {
            if (enemyBase.Target.position.x > 0f)
            {
                counter2 += Time.deltaTime;
                if (smashLeftTimer < smashLeftCooldown)
                {
                    smashLeftTimer += Time.deltaTime;
                }                   
                else
                {
                    canSmashLeft = true;
                    smashLeftTimer = 0f;
                }
            }
        }

        //Smack both sides of land if transform.z = 0
        if (!canSmashBoth && !isFar && !walkForward && !walkingBack && Vector2.Distance(enemyBase.transform.position,
            enemyBase.Target.position) <= 8f)
        {
            if (smashBothTimer < smashBothCooldown)
            {
                smashBothTimer += Time.deltaTime;
            }
            else
            {
                canSmashBoth = true;
                smashBothTimer = 0f;
            }
        }

        //Shoot Laser
        if (!canShootLaser && chestPlateRemoved && !walkForward && !walkingBack)
        {
            if (shootLaserTimer < shootLaserCooldown)
            {
                shootLaserTimer += Time.deltaTime;
            }                
            else
            {
                canShootLaser = true;
                shootLaserTimer = 0f;

                if (isFar)
                {
                    // At the far spot: size 10, scale 1.3, and the beam tracks the target until
                    // DisableLaserAim runs.
                    enemyBase.otherParticleSystems[1].startSize = 10f;
                    enemyBase.otherParticleSystems[1].gameObject.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
                    particleTrigger.lookTowardsTarget = true;
                }
                else
                {
                    enemyBase.otherParticleSystems[1].startSize = initialBeamSize;
                    enemyBase.otherParticleSystems[1].gameObject.transform.localScale = new Vector3(2f, 2f, 2f);
                    particleTrigger.ResetRotation();
                }
            }
        }

        //Shoot Shoulder Rockets
        if (!canShootShoulders && !walkForward && !walkingBack)
        {
            if (!leftShoulderDestroyed || !rightShoulderDestroyed)
            {
                if (shootShoulderTimer < shootShouldersCooldown)
                {
                    shootShoulderTimer += Time.deltaTime;
                }
                else
                {
                    canShootShoulders = true;
                    shootShoulderTimer = 0f;
                }
            }
        }

        //Throw Rock if transform.z = 20
        if (!canThrowRock && isFar)
        {
            if (throwRockTimer < throwRockCooldown)
            {
                throwRockTimer += Time.deltaTime;
            }
            else
            {
                canThrowRock = true;
                throwRockTimer = 0f;
            }
        }
    }

    private void SpawnShockwavesR()
    {
        // Two pooled shockwaves start at spawn point 5 and travel +x and -x. Each gets its own
        // GetDamage roll, and position and initialization happen before activation.
        if (isFar || !shockwavesEnabled) { return; }

        GameObject shockwavePos = enemyBase.objectPooler.GetObject("Golem_Shockwave");
        GameObject shockwaveNeg = enemyBase.objectPooler.GetObject("Golem_Shockwave");

        EnemyProjectile projectilePos = shockwavePos.GetComponent<EnemyProjectile>();
        EnemyProjectile projectileNeg = shockwaveNeg.GetComponent<EnemyProjectile>();

        projectilePos.InitializeProjectile(enemyBase.GetDamage(), new Vector2(1f, 0f));
        projectileNeg.InitializeProjectile(enemyBase.GetDamage(), new Vector2(-1f, 0f));

        shockwavePos.transform.position = enemyBase.projectilePositions[5].position;
        shockwaveNeg.transform.position = enemyBase.projectilePositions[5].position;

        shockwavePos.SetActive(true);
        shockwaveNeg.SetActive(true);
    }

    private void SpawnShockwavesL()
    {
        // Same as SpawnShockwavesR but from spawn point 6.
        if (isFar || !shockwavesEnabled) { return; }

        GameObject shockwavePos = enemyBase.objectPooler.GetObject("Golem_Shockwave");
        GameObject shockwaveNeg = enemyBase.objectPooler.GetObject("Golem_Shockwave");

        EnemyProjectile projectilePos = shockwavePos.GetComponent<EnemyProjectile>();
        EnemyProjectile projectileNeg = shockwaveNeg.GetComponent<EnemyProjectile>();

        projectilePos.InitializeProjectile(enemyBase.GetDamage(), new Vector2(1f, 0f));
        projectileNeg.InitializeProjectile(enemyBase.GetDamage(), new Vector2(-1f, 0f));

        shockwavePos.transform.position = enemyBase.projectilePositions[6].position;
        shockwaveNeg.transform.position = enemyBase.projectilePositions[6].position;

        shockwavePos.SetActive(true);
        shockwaveNeg.SetActive(true);
    }
}
