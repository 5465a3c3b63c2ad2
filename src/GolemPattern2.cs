using UnityEngine;

/// <summary>
/// Script adaptation of GolemController.cs handles the second phase of the boss logic
/// </summary>
public class GolemPattern2 : IEnemyState
{
    #region Private Properties

    EnemyBase enemyBase;
    // timers & presets
    bool attackRest;
    float attackRestCooldown = 1f;
    float attackRestTimer;

    bool canSmashRight;
    float smashRightCooldown = 0.75f;
    float smashRightTimer;

    bool canSmashLeft;
    float smashLeftCooldown = 0.75f;
    float smashLeftTimer;

    bool canSmashBoth;
    float smashBothCooldown = 2f;
    float smashBothTimer;
    bool canShrugLeft;
    float shrugLeftCooldown = 1f;
    float shrugLeftTimer;
    bool canShrugRight;
    float shrugRightCooldown = 1f;
    float shrugRightTimer;
    bool walkingBack;
    bool isFar;
    float farTimer;
    float farDuration = 5f;
    float initialCameraMaxY;
    bool doOnceSorting;
    float maxDist = 30;

    // Animation tags
    bool walkForward;

    // Chest plate
    Color colorStart = Color.white;
    Color colorEnd;
    bool forwardColorOnce;
    bool canThrowRock;
    float throwRockCooldown = 1f;
    float throwRockTimer;
    bool hasThrownRock;
    int throwRockCounter;
    bool[] collidersInitialState;
    bool chestPlateRemoved;

    // LeftSoulder
    bool leftShoulderDestroyed;
    bool rightShoulderDestroyed;

    #region CAMERA SHAKE

    // Camera
    Transform camTransform;

    #endregion

    bool sweepLeft;
    bool hasShrugRight;
    int counter;
    float counter1;
    float counter2;

    bool canWalkBack;
    float walkBackCooldown = 8f;
    float walkBackTimer;

    bool canShootLaser;
    bool hasShootLaser;
    float shootLaserTimer;
    int shootLaserCounter;

    float shootingLaserDuration = 5f;
    float shootingLaserTimer;

    bool laserEnabled;
    // Shooting laser control
    bool finishedShootingLaser = true;
    float shootLasetCooldown = 4f;

    //Shoulder Lasers
    bool canShootShoulders;
    bool hasShootShoulders;
    float shootShouldersCooldown = 1.6f;
    float shootShoulderTimer;
    int shootShoulderCounter;

    float shootingShoulderDuration = 5f;
    float shootingShoulderTimer;

    bool shootShouldersEnabled;
    // Shooting laser control
    bool finishedShootingShoulder = true;

    ParticleTrigger particleTrigger;
    float initialBeamScale = 2f;
    float initialBeamSize = 7f;
    bool shockwavesEnabled;

    bool activateShouldersOnLaser;
    float shouldersOnLaserTimer;
    float shouldersOnLaserTemp;

    bool doChangeMusicOnce;

    #endregion

    #region IState Methods

    /// <summary>
    /// Start the pattern with intitial values
    /// </summary>
    /// <param name="enemyBase"> Enemy referenece script </param>
    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;
        particleTrigger = enemyBase.otherGameObjects[0].GetComponent<ParticleTrigger>();
        enemyBase.MyAnim.SetBool("IsWalking", false);

        // Subscribe to events to execute them via animations
        enemyBase.EvCustomEvents = new System.Action[8];
        enemyBase.EvCustomEvents[0] += DestroyChestPlate;
        enemyBase.EvCustomEvents[1] += DestroyLeftShoulder;
        enemyBase.EvCustomEvents[2] += DestroyRightShoulder;
        enemyBase.EvCustomEvents[3] += DisableLaserAim;
        enemyBase.EvCustomEvents[4] += FireShoulderLasers;
        enemyBase.EvCustomEvents[5] += SpawnShockwavesR;
        enemyBase.EvCustomEvents[6] += SpawnShockwavesL;
        enemyBase.EvCustomEvents[7] += PlaySlamLaserSound;
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;
        enemyBase.EvFlinchEnd += FlinchEnded;

        initialCameraMaxY = enemyBase.cameraController.maxCamTransformValue.y;
        colorEnd = enemyBase.myColors[1];
        camTransform = enemyBase.cameraController.transform;
        collidersInitialState = new bool[enemyBase.otherColliders.Length];

        // Check difficulty
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            // These values replace the field defaults only for Heroic and Nightmare; other
            // difficulties keep the defaults.
            attackRestCooldown = 0.60f;
            smashRightCooldown = 0.50f;
            smashLeftCooldown = 0.50f;
            throwRockCooldown = 0.50f;
            smashBothCooldown = 0.8f;
            shootLasetCooldown = 1.6f;
            shootShouldersCooldown = 1.1f;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            attackRestCooldown = 0.40f;
            // Only Nightmare makes the animator faster, so every animation-driven attack also
            // plays 1.4 times as fast.
            enemyBase.MyAnim.speed = 1.4f;
            smashRightCooldown = 0.40f;
            smashLeftCooldown = 0.40f;
            throwRockCooldown = 0.40f;
            smashBothCooldown = 0.8f;
            shootLasetCooldown = 1.25f;
            shootShouldersCooldown = 1.0f;
        }

        shockwavesEnabled = true;

        #region PHASE 2 INIT
        
        // The shoulder damage is read from customBools, so it carries over from the previous
        // pattern.
        leftShoulderDestroyed = enemyBase.customBools[0];
        rightShoulderDestroyed = enemyBase.customBools[1];
        // This phase starts with the chest plate already gone, so the laser and its collider work
        // from the first frame.
        chestPlateRemoved = true;
        enemyBase.otherColliders[2].enabled = true;
        enemyBase.otherColliders[5].enabled = false;
        laserEnabled = true;
        shootShouldersEnabled = true;

        #endregion
    }

    /// <summary>
    /// Executes each frame until a transition is met, handles all logic of the boss
    /// </summary>
    public void Execute()
    {
        // Nothing happens is player is dead
        if (enemyBase.TargetController.isDead) return;

        HandleBossMainLogic();
        HandleRemainingHealth();
        // Restrict timers to not dispatch attacks while the boss is busy
        if (!enemyBase.Attack && !sweepLeft && !enemyBase.Flinch && !enemyBase.MyAnim.IsInTransition(0))
        {
            Timers();
        }

        // Allow to use sime timers even in restricted times. i.e.: While attacking
        UnrestrictedTimers();
    }

    /// <summary>
    /// Handles the boss' triggers depending on what it is doing
    /// </summary>
    private void HandleBossMainLogic()
    {
        // Walks forward
        if (walkForward && !hasThrownRock && !enemyBase.Attack && !hasShootLaser && !hasShootShoulders && !sweepLeft && !attackRest && !enemyBase.Flinch)
        {
            // Walks until has a postion greater than 0 in Z axis
            if (enemyBase.transform.position.z > 0)
            {
                // Change sorting layer to make it natural
                if (!doOnceSorting)
                {
                    doOnceSorting = true;
                    enemyBase.SetSpriteMeshInstanceSortingLayer("Behind Level");
                }

                enemyBase.MyAnim.SetBool("IsWalking", true);
                enemyBase.MoveTowardsPosition(enemyBase.otherPositions[0], enemyBase.moveSpeed);
            }
            // Restore to close distance
            else
            {
                enemyBase.isFar = false;
                walkForward = false;
                enemyBase.MyAnim.SetBool("IsWalking", false);

                // Restart far values
                isFar = false;
                enemyBase.MyAnim.SetBool("IsFar", false);
                doOnceSorting = false;
                enemyBase.SetSpriteMeshInstanceSortingLayer("Level");
                enemyBase.SetSpriteMeshInstanceColor(Color.white);
                forwardColorOnce = true;

                // Restart state of intial colliders
                for (int i = 0; i < enemyBase.otherColliders.Length; i++)
                {
                    // Every collider that was enabled when the boss walked back is re-enabled
                    // here, since collidersInitialState records the enabled state.
                    if (collidersInitialState[i])
                    {
                        enemyBase.otherColliders[i].enabled = true;
                    }
                }

                // Restart chest plte state
                if (!chestPlateRemoved)
                {
                    // This runs after the restore loop so the chest collider stays off while the
                    // plate is still on.
                    enemyBase.otherColliders[2].enabled = false;
                }

                // Puts back the camera's max Y that Enter recorded, undoing the 3 used while the
                // boss is in the background.
                enemyBase.cameraController.maxCamTransformValue = new Vector2(enemyBase.cameraController.maxCamTransformValue.x, initialCameraMaxY);
                canWalkBack = false;
            }

            // only on first approach lerps the distance with respective colors
            if (!forwardColorOnce)
            {
                // The colour moves from white toward colorEnd with distance; a distance of 15
                // against maxDist 30 gives a halfway blend, and Color.Lerp clamps anything past 30
                // to colorEnd.
                float dist = Vector3.Distance(camTransform.position, enemyBase.transform.position);

                Color instanceColor = Color.Lerp(Color.white, colorEnd, dist / maxDist);
                enemyBase.SetSpriteMeshInstanceColor(instanceColor);
            }

            // The colour lerp is skipped on the frame the walk ends, because forwardColorOnce was
            // set just above; clearing it here lets the next approach lerp again.
            if (forwardColorOnce) forwardColorOnce = false;
        }

        // Walks back into the background
        else if (walkingBack && canWalkBack && !hasShootLaser && !hasShootShoulders && !enemyBase.Attack && !sweepLeft && !attackRest)
        {
            // Walks until has a postion greater than 20 in Z axis
            if (enemyBase.transform.position.z < 20f)
            {
                if (!doOnceSorting)
                {
                    doOnceSorting = true;
                    enemyBase.isFar = true;
                    enemyBase.SetSpriteMeshInstanceSortingLayer("Behind Level");
                    // Disable all colliders temporarily
                    for (int i = 0; i < enemyBase.otherColliders.Length; i++)
                    {
                        // Record whether the collider was enabled before disabling it.
                        collidersInitialState[i] = enemyBase.otherColliders[i].enabled;
                        enemyBase.otherColliders[i].enabled = false;
                        if (collidersInitialState[i])
                        {
                            enemyBase.otherColliders[i].enabled = false;
                        }
                    }

                    // Setting max Y to 3 ends the 4.3 value that UnrestrictedTimers sets when the
                    // walk back begins.
                    enemyBase.cameraController.maxCamTransformValue = new Vector2(enemyBase.cameraController.maxCamTransformValue.x, 3f);
                }
                enemyBase.MyAnim.SetBool("IsWalking", true);
                enemyBase.MoveTowardsPosition(enemyBase.otherPositions[1], enemyBase.moveSpeed);
            }
            // Reached far distance
            else
            {
                walkingBack = false;
                enemyBase.MyAnim.SetBool("IsWalking", false);

                isFar = true;
                enemyBase.MyAnim.SetBool("IsFar", true);
                // Cleared so the next walk forward lerps the colour back from colorEnd.
                forwardColorOnce = false;
            }

            // Lerp the boss depending of the distance to make it dissapear
            float dist = Vector3.Distance(camTransform.position, enemyBase.transform.position);
            Color instanceColor = Color.Lerp(colorStart, colorEnd, dist / maxDist);
            enemyBase.SetSpriteMeshInstanceColor(instanceColor);
        }
        else
        {
            // Check if can shoot laser, avoids any other attack and transition and doesn't allow flinch. Welcomes caution with same type attack too
            if (canShootLaser && !walkForward && !walkingBack && !sweepLeft && !enemyBase.Flinch && !enemyBase.Attack && !attackRest)
            {
                // Check Idle. i.e.: Not attacking anything
                if (enemyBase.MyAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle") && laserEnabled)
                {
                    canShootLaser = false;
                    // The aim objects and rotation reset only apply in the foreground; in the
                    // background the beam follows the target, which Timers turns on.
                    if (!isFar)
                    {
                        particleTrigger.ResetRotation();
                        enemyBase.otherGameObjects[1].SetActive(true);
                        enemyBase.otherGameObjects[2].SetActive(true);
                    }
                    enemyBase.otherParticleSystems[0].Play();
                    enemyBase.MyAnim.SetBool("FireLaser", true);
                    hasShootLaser = true;
                    // Each branch returns after starting one attack, so at most one attack starts
                    // per frame, and the order of these checks sets their priority.
                    return;
                }
            }
            if (canShootShoulders && !walkForward && !walkingBack && !sweepLeft && !enemyBase.Flinch && !enemyBase.Attack && !attackRest)
            {
                // Check Idle. i.e.: Not attacking anything
                if (enemyBase.MyAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle") && shootShouldersEnabled)
                {
                    canShootShoulders = false;
                    enemyBase.MyAnim.SetBool("ShootShoulder", true);
                    hasShootShoulders = true;
                    enemyBase.otherParticleSystems[2].Play();
                    enemyBase.otherParticleSystems[5].Play();
                    return;
                }
            }
            // Rock throws are the only attack that needs isFar, and they skip the walk, sweep and
            // flinch checks the other attacks use.
            if (canThrowRock && isFar && !enemyBase.Attack && !attackRest)
            {
                // Check Idle. i.e.: Not attacking anything
                if (enemyBase.MyAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                {
                    canThrowRock = false;
                    enemyBase.MyAnim.SetBool("ThrowProjectile", true);
                    hasThrownRock = true;
                    return;
                }
            }
            if (canSmashBoth && !isFar && !walkForward && !walkingBack && !sweepLeft && !enemyBase.Flinch && !enemyBase.Attack && !attackRest && Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) <= 8f)
            {
                // Check Idle. i.e.: Not attacking anything
                if (enemyBase.MyAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                {
                    canSmashBoth = false;
                    enemyBase.MyAnim.SetTrigger("SmashBoth");
                    return;
                }
            }
            // Shrugs only check attackRest indirectly, because Timers returns early during rest so
            // flags cannot rise then; a flag that was already raised can still fire.
            if (canShrugRight && !isFar && !walkForward && !walkingBack && !sweepLeft && !enemyBase.Flinch && !enemyBase.Attack)
            {
                // Check if target is on Left. Right side is negative we can filter this way
                if (enemyBase.Target.position.x < 0f)
                {
                    if (enemyBase.Target.position.y > 2f)
                    {

                        // Check Idle. i.e.: Not attacking anything
                        if (enemyBase.MyAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                        {
                            canShrugRight = false;
                            enemyBase.MyAnim.SetTrigger("ShrugRight");
                            hasShrugRight = true;
                            return;
                        }
                    }
                }
            }
            if (canShrugLeft && !isFar && !walkForward && !walkingBack && !sweepLeft && !enemyBase.Flinch && !enemyBase.Attack)
            {
                // Check if target is on Right. Left side is positive we can filter this way
                if (enemyBase.Target.position.x > 0f)
                {
                    if (enemyBase.Target.position.y > 2f)
                    {

                        // Check Idle. i.e.: Not attacking anything
                        if (enemyBase.MyAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                        {
                            canShrugLeft = false;
                            enemyBase.MyAnim.SetTrigger("ShrugLeft");
                            return;
                        }
                    }
                }
            }
            // The smash right waits until any pending shrug has ended, because AttackEnded chains
            // a SmashRight trigger after ShrugRight.
            if (canSmashRight && !isFar && !walkForward && !walkingBack && !hasShrugRight && !enemyBase.Flinch && !sweepLeft && !enemyBase.Attack)
            {
                // Check if target is on Left. Right side is negative we can filter this way
                if (enemyBase.Target.position.x < 0f)
                {

                    // Check Idle. i.e.: Not attacking anything
                    if (enemyBase.MyAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                    {
                        canSmashRight = false;
                        enemyBase.MyAnim.SetTrigger("SmashRight");
                        return;
                    }
                }
            }
            if (canSmashLeft && !isFar && !walkForward && !walkingBack && !enemyBase.Attack && !enemyBase.Flinch && !attackRest)
            {
                // Check if target is on Right. Left side is positive we can filter this way
                if (enemyBase.Target.position.x > 0f)
                {
                    // Check Idle. i.e.: Not attacking anything
                    if (enemyBase.MyAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                    {
                        canSmashLeft = false;
                        enemyBase.MyAnim.SetTrigger("SmashLeft");
                        enemyBase.MyAnim.SetBool("SweepLeft", true);
                        // The sweep runs two attack ends before AttackEnded clears it, and Timers
                        // is paused the whole time.
                        sweepLeft = true;
                        return;
                    }
                }
            }

            // Fallback to disable walk animation
            enemyBase.MyAnim.SetBool("IsWalking", false);
        }
    }

    /// <summary>
    /// Logic for control of boss health and respective behavior on changes
    /// </summary>
    private void HandleRemainingHealth()
    {
        // Starts timers after damaged
        if (enemyBase.isDamaged)
        {
            float dmgPercent = 0f;

            // The locals are crossed: maxHealth holds currentHealth and currentHealth holds
            // maxHealth, so dmgPercent is the remaining health as a percentage of max, not damage
            // taken.
            float maxHealth = enemyBase.currentHealth;
            float currentHealth = enemyBase.maxHealth;

            // Worked example: 450 current of 1000 max gives 45, which passes the music check
            // below; full health gives 100.
            dmgPercent = (maxHealth / currentHealth) * 100;

            // Change Phase
            if (dmgPercent <= 45f && !doChangeMusicOnce)
            {
                doChangeMusicOnce = true;
                enemyBase.battleMusicManager.ChangePhase(2);
            }
            // Destroy chest plate
            else if (dmgPercent <= 0f)
            {
                // Destroy chest plate
                DestroyChestPlate();

                // Reset animations, leave reactions to a later time
                enemyBase.MyAnim.ResetTrigger("SmashRight");
                enemyBase.MyAnim.ResetTrigger("SmashLeft");
                enemyBase.MyAnim.ResetTrigger("SmashBoth");
                enemyBase.MyAnim.ResetTrigger("ShrugRight");
                enemyBase.MyAnim.ResetTrigger("ShrugLeft");

                enemyBase.MyAnim.SetTrigger("Flinch");
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    /// <summary>
    /// Executes regardless of other executions. Ignores restrictions
    /// </summary>
    private void UnrestrictedTimers()
    {

        if (shouldersOnLaserTimer > 0f && !finishedShootingLaser)
        {
            // In Nightmare, fires shoulder lasers every 1.35 s while the chest laser is on, and
            // shouldersOnLaserTimer is used as a shot count: 5 shots for shootingLaserDuration 5.
            if (shouldersOnLaserTemp >= 1.35f)
            {
                shouldersOnLaserTimer--;
                shouldersOnLaserTemp = 0f;
                FireShoulderLasers();
                enemyBase.PlayRoundRobinAudio(0);
            }
            else
            {
                shouldersOnLaserTemp += Time.deltaTime;
            }
        }

        // Check if has shoot laser to stop particules and reset values
        if (hasShootLaser && !finishedShootingLaser)
        {
            if (shootingLaserTimer > 0f)
            {
                // Unscaled time keeps the laser length in real seconds even while SlowDownTime is
                // in effect; the shoulder timer below uses scaled time.
                shootingLaserTimer -= Time.unscaledDeltaTime;
            }
            else
            {
                finishedShootingLaser = true;
                enemyBase.MyAnim.SetBool("FireLaser", false);
                enemyBase.otherParticleSystems[1].Stop();
                enemyBase.StopShake();

                // In Nightmare, with the boss in the foreground, the shoulder cooldown restarts
                // after the chest laser so the two volleys do not come right after each other.
                if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare && !isFar)
                {
                    shootShoulderTimer = 0f;
                    canShootShoulders = false;
                }
            }
        }

        // Check if has shoot laser to stop particules and reset values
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

        // Check if has walk back on boss logic to increment timer and activate boss logic if its not already active
        if (!canWalkBack && !isFar && !walkForward && !walkingBack && !enemyBase.Attack && !attackRest)
        {
            // After walkBackCooldown seconds (8) in the foreground and idle, the boss starts to
            // walk into the background.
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

        // Check if boss is on boss logic to increment timer and walk once its not already active
        if (isFar && !walkForward && !enemyBase.Attack && !attackRest)
        {
            // After farDuration seconds (5) in the background, the boss walks forward again.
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

    /// <summary>
    /// Controls start of attack events
    /// </summary>
    private void AttackEntered()
    {
        if (hasThrownRock)
        {
            enemyBase.MyAnim.SetBool("FinishedThrowing", false);
        }
    }

    /// <summary>
    /// Controls end of attack events
    /// </summary>
    private void AttackEnded()
    {
        if (sweepLeft)
        {
            // SweepLeft spans two attacks, so the sweep is released on the second AttackEnded.
            counter++;
            // Stop sweeping if has already executed
            if (counter == 2)
            {
                sweepLeft = false;
                enemyBase.MyAnim.SetBool("SweepLeft", false);
                counter = 0;
            }
        }

        // Control of other assessory attacks
        if (hasShrugRight)
        {
            hasShrugRight = false;
            // A right shrug is always followed by a right smash, and the smash cooldown restarts
            // from zero.
            enemyBase.MyAnim.SetTrigger("SmashRight");
            canSmashRight = false;
            smashRightTimer = 0;
        }

        if (hasThrownRock)
        {
            // The throw spans two attack ends; FinishedThrowing is raised on the second.
            throwRockCounter++;
            if (throwRockCounter == 2)
            {
                hasThrownRock = false;
                enemyBase.MyAnim.SetBool("ThrowProjectile", false);
                enemyBase.MyAnim.SetBool("FinishedThrowing", true);
                throwRockCounter = 0;                
            }
        }

        if (hasShootLaser)
        {
            // The laser spans three attack ends: 1 starts the beam and its timer, 3 finishes the
            // attack, and 2 passes with no change.
            shootLaserCounter++;

            // Start of attack
            if (shootLaserCounter == 1)
            {
                enemyBase.MyAnim.SetBool("FinishedFiringLaser", false);
                finishedShootingLaser = false;

                if(!isFar)
                { 
                    particleTrigger.ResetRotation();
                }
                // The beam is stopped by the timer in UnrestrictedTimers, not by an animation
                // event.
                shootingLaserTimer = shootingLaserDuration;
                enemyBase.otherParticleSystems[0].Stop();
                enemyBase.otherParticleSystems[1].Play();
                if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
                {
                    shouldersOnLaserTimer = shootingLaserDuration;
                    activateShouldersOnLaser = true;
                }
                if(!isFar)
                {
                    enemyBase.otherGameObjects[1].SetActive(false);
                    enemyBase.otherGameObjects[2].SetActive(false);
                }
                enemyBase.ContinousShake();
            }
            // End of attack
            else if (shootLaserCounter == 3)
            {
                enemyBase.MyAnim.SetBool("FinishedFiringLaser", true);
                hasShootLaser = false;
                shootLaserCounter = 0;
            }
        }

        if (hasShootShoulders)
        {
            // The same three-stage count as the chest laser: 1 starts the timer, 3 finishes and
            // stops the particles.
            shootShoulderCounter++;

            // Start of attack
            if (shootShoulderCounter == 1)
            {
                enemyBase.MyAnim.SetBool("FinishedShootShoulder", false);
                finishedShootingShoulder = false;
                shootingShoulderTimer = shootingShoulderDuration;
            }
            // End of attack
            else if (shootShoulderCounter == 3)
            {
                enemyBase.MyAnim.SetBool("FinishedShootShoulder", true);
                hasShootShoulders = false;
                shootShoulderCounter = 0;
                enemyBase.otherParticleSystems[2].Stop();
                enemyBase.otherParticleSystems[5].Stop();
            }
        }

        // Reset boss to resume logic
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

    /// <summary>
    ///  Control flinch events
    /// </summary>
    private void FlinchEnded()
    {
        // Restart flags to expecte possible attacks after flinch on PHASE 2
        if (canSmashRight) canSmashRight = false;
        if (canSmashLeft) canSmashLeft = false;
        if (canSmashBoth) canSmashBoth = false;
        if (canShrugLeft) canShrugLeft = false;
        if (canShrugRight) canShrugRight = false;
    }

    /// <summary>
    ///  PHASE 2 Only. Controls what happens when chest plate is destroyed
    /// </summary>
    private void DestroyChestPlate()
    {
        // Destroy chestplate
        enemyBase.timeManager.SlowDownTime(1f, 0.3f);
        enemyBase.ExplodeExplodable(enemyBase.otherGameObjects[3]);
        chestPlateRemoved = true;
        // Enable removed collider
        enemyBase.otherColliders[2].enabled = true;
        // Disable removed collider
        enemyBase.otherColliders[5].enabled = false;
        laserEnabled = true;
        shootShouldersEnabled = true;
    }

    /// <summary>
    /// Controls damage on right side shoulder
    /// </summary>
    void DestroyRightShoulder()
    {
        // Check if other attacks are in place to flinch in response
        if (!hasShootLaser && !hasShootShoulders && !enemyBase.MyAnim.GetBool("SweepLeft"))
        {
            // Disable attacks as we don't know if hands are currently running their own attack
            enemyBase.DisableAttackColliders();
            // There is no flinch while a laser or the sweep is running, but the damage is dealt
            // either way.
            enemyBase.MyAnim.SetBool("Flinch", true);
        }
        // Sbstract health by share
        float dmg = enemyBase.currentHealth * 0.25f;
        // Deal damage bypassing flinch
        enemyBase.DealDamage((int)dmg, 0, true, false);

        // Change particle effects to red on injured side
        // Left shoulder 3,4
        // Right shoulder 6,7
        enemyBase.otherParticleSystems[6].startColor = Color.red;
        enemyBase.otherParticleSystems[7].startColor = Color.red;

        enemyBase.spriteMeshInstanceReferences[1].color = Color.red;

        rightShoulderDestroyed = true;
        Debug.Log("LeftDestroyed: " + leftShoulderDestroyed + "  RightDestroyed: " + rightShoulderDestroyed);
    }

    /// <summary>
    /// Controls damage on left side shoulder
    /// </summary>
    void DestroyLeftShoulder()
    {
        // Check if other attacks are in place to flinch in response
        if (!hasShootLaser && !hasShootShoulders && !enemyBase.MyAnim.GetBool("SweepLeft"))
        {
            // Disable attacks as we don't know if hands are currently running their own attack
            enemyBase.DisableAttackColliders();
            enemyBase.MyAnim.SetBool("Flinch", true);
        }
        // Sbstract health by share
        float dmg = enemyBase.currentHealth * 0.25f;
        // Deal damage bypassing flinch
        enemyBase.DealDamage((int)dmg, 0, true, false);

        // Change particle effects to red on injured side
        // Left shoulder 3,4
        // Right shoulder 6,7
        enemyBase.otherParticleSystems[3].startColor = Color.red;
        enemyBase.otherParticleSystems[4].startColor = Color.red;

        enemyBase.spriteMeshInstanceReferences[0].color = Color.red;
        leftShoulderDestroyed = true;
        
        Debug.Log("LeftDestroyed: " + leftShoulderDestroyed + "  RightDestroyed: " + rightShoulderDestroyed);
    }

    /// <summary>
    /// Disables animation trigger to look towards player
    /// </summary>
    void DisableLaserAim()
    {
        particleTrigger.lookTowardsTarget = false;
    }

    /// <summary>
    /// Shoots damaging lasers from boss' shoulders
    /// </summary>
    void FireShoulderLasers()
    {
        // Foreground and background shots use different ranged attack indexes, 1 and 2 against 3
        // and 4; a destroyed shoulder never fires.
        if (!isFar)
        {
            if (!leftShoulderDestroyed)
            {
                enemyBase.ShootRangedAttack(1);
                enemyBase.otherParticleSystems[13].Play();
            }
            if (!rightShoulderDestroyed)
            {
                enemyBase.ShootRangedAttack(2);
                enemyBase.otherParticleSystems[12].Play();
            }
        }
        else
        {
            if (!leftShoulderDestroyed)
            {
                enemyBase.ShootRangedAttack(3);
                enemyBase.otherParticleSystems[13].Play();
            }
            if (!rightShoulderDestroyed)
            {
                enemyBase.ShootRangedAttack(4);
                enemyBase.otherParticleSystems[12].Play();
            }
        }
    }

    /// <summary>
    /// End the pattern by removing all subscriptions to avoid overlapping when next pattern begins
    /// </summary>
    public void Exit()
    {
        enemyBase.EvCustomEvents[0] -= DestroyChestPlate;
        enemyBase.EvCustomEvents[1] -= DestroyLeftShoulder;
        enemyBase.EvCustomEvents[2] -= DestroyRightShoulder;
        enemyBase.EvCustomEvents[3] -= DisableLaserAim;
        enemyBase.EvCustomEvents[4] -= FireShoulderLasers;
        enemyBase.EvCustomEvents[5] -= SpawnShockwavesR;
        enemyBase.EvCustomEvents[6] -= SpawnShockwavesL;
        enemyBase.EvCustomEvents[7] -= PlaySlamLaserSound;

        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;
        enemyBase.EvFlinchEnd -= FlinchEnded;
    }

    public void OnTriggerEnter(Collider2D other)
    {

    }

    #endregion IState Methods

    #region Auxiliary Methods 

    /// <summary>
    /// Timer control for restrictive events
    /// </summary> 
    private void Timers()
    {
        #region POST-ATTACK OFFSET

        if (attackRest)
        {
            if (attackRestTimer > 0)
            {
                attackRestTimer -= Time.deltaTime;
            }
            else
            {
                attackRest = false;
            }
        }

        if(attackRest)
        {
            return;
        }

        #endregion

        #region SMASH RIGHT COUNTDOWN

        // Smash cooldowns count only while the target is between 1 and 14 units away and on that
        // side of the arena; counter1 and counter2 are incremented but never read here.
        if (!canSmashRight && !isFar && !walkForward && !walkingBack && Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) >= 1 && Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) <= 14f)
        {
            // Target is on left, right side is on negative positions
            if (enemyBase.Target.position.x < 0)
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
        #endregion

        #region SHRUG RIGHT COUNTDOWN

        if (!canShrugRight && !isFar && !walkForward && !walkingBack && Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) >= 1 && Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) <= 14f)
        {
            // Target is on left, right side is on negative positions
            if (enemyBase.Target.position.x < 0f)
            {
                if (enemyBase.Target.position.y > 2f)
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
        }

        #endregion

        #region SHRUG LEFT COUNTDOWN

        if (!canShrugLeft && !isFar && !walkForward && !walkingBack && Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) >= 1 && Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) <= 14f)
        {
            // Target is on right, left side is on positive positions
            if (enemyBase.Target.position.x > 0f)
            {
                if (enemyBase.Target.position.y > 2f)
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
        }

        #endregion

        #region SMASH LEFT COUNTDOWN

        if (!canSmashLeft && !isFar && !walkForward && !walkingBack && Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) >= 1 && Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) <= 14f)
        {
            // Target is on right, left side is on positive positions
            if (enemyBase.Target.position.x > 0)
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

        #endregion

        #region SMASH BOTH CONTROL COUNTDOWN

        // Smash both counts only within 8 units, the same range its start check uses.
        if (!canSmashBoth && !isFar && !walkForward && !walkingBack && Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) <= 8f)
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

        #endregion

        #region LASER CONTROL COOLDOWN PHASE 2

        // Shoot laser on chestplate removed only
        if (!canShootLaser && chestPlateRemoved && !walkForward && !walkingBack)
        {
            if (shootLaserTimer < shootLasetCooldown)
            {
                shootLaserTimer += Time.deltaTime;
            }
            else
            {
                canShootLaser = true;
                shootLaserTimer = 0f;

                // Change laser values depending of distance
                if (isFar)
                {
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
        // Shoot shoulder lasers while at least one shoulder remains
        if (!canShootShoulders && !walkForward && !walkingBack)
        {
            // The shoulder cooldown stops only when both shoulders are destroyed.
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

        // Throw projectile on distance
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

        #endregion
    }
    #endregion

    #region Events Methods

    /// <summary>
    /// Spawns boss shockwaves from right shoulder
    /// </summary>
    void SpawnShockwavesR()
    {
        // No shockwaves in the background. Two pooled waves start at the same point and go in
        // opposite directions.
        if (isFar || !shockwavesEnabled) return;

        GameObject shockwaveLeft = enemyBase.objectPooler.GetObject("Golem_Shockwave");
        GameObject shockwaveRight = enemyBase.objectPooler.GetObject("Golem_Shockwave");

        EnemyProjectile shockwaveLeftScript = shockwaveLeft.GetComponent<EnemyProjectile>();
        EnemyProjectile shockwaveRightScript = shockwaveRight.GetComponent<EnemyProjectile>();

        shockwaveLeftScript.InitializeProjectile(enemyBase.GetDamage(), new Vector2(1, 0));
        shockwaveRightScript.InitializeProjectile(enemyBase.GetDamage(), new Vector2(-1, 0));

        shockwaveLeft.transform.position = enemyBase.projectilePositions[5].position;
        shockwaveRight.transform.position = enemyBase.projectilePositions[5].position;

        shockwaveLeft.SetActive(true);
        shockwaveRight.SetActive(true);
    }

    /// <summary>
    /// Spawns boss shockwaves from left shoulder
    /// </summary>
    void SpawnShockwavesL()
    {
        if (isFar || !shockwavesEnabled) return;

        GameObject shockwaveLeft = enemyBase.objectPooler.GetObject("Golem_Shockwave");
        GameObject shockwaveRight = enemyBase.objectPooler.GetObject("Golem_Shockwave");

        EnemyProjectile shockwaveLeftScript = shockwaveLeft.GetComponent<EnemyProjectile>();
        EnemyProjectile shockwaveRightScript = shockwaveRight.GetComponent<EnemyProjectile>();

        shockwaveLeftScript.InitializeProjectile(enemyBase.GetDamage(), new Vector2(1, 0));
        shockwaveRightScript.InitializeProjectile(enemyBase.GetDamage(), new Vector2(-1, 0));

        shockwaveLeft.transform.position = enemyBase.projectilePositions[6].position;
        shockwaveRight.transform.position = enemyBase.projectilePositions[6].position;

        shockwaveLeft.SetActive(true);
        shockwaveRight.SetActive(true);
    }

    /// <summary>
    /// Play charging SFX on ground slam
    /// </summary>
    void PlaySlamLaserSound()
    {
        enemyBase.PlayRoundRobinAudioNoPitchChange(2);
    }

    #endregion
}
