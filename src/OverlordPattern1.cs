/*
 * Runs one boss's attack pattern as an IEnemyState, with Enter called once, then Execute every
 * frame and Exit at the end. Enter binds this class's handlers to enemyBase's attack events and to
 * the nine EvCustomEvents slots, then scales stats by difficulty. Each frame, HandleBossMainLogic
 * either starts the first ready attack in a fixed priority order, by clearing its flag and setting
 * a trigger on otherAnimators[0], or moves the boss. The projectiles themselves are spawned only
 * when enemyBase raises the matching custom event. Timers reopens attack flags after their
 * cooldowns, UnrestrictedTimers steps the timed follow-ups, and AttackEnded starts a rest that
 * pauses both the cooldowns and new attacks.
 */
using System.Collections.Generic;
using UnityEngine;

public class OverlordPattern1 : IEnemyState
{
    /// <summary>
    /// Set in Enter; every other member reads it, so nothing but the constructor may run before
    /// Enter.
    /// </summary>
    private EnemyBase enemyBase;

    #region Attack Rest Variables
    /// <summary>
    /// Seconds of rest after an ordinary attack; Enter lowers it on Heroic (0.75) and Nightmare
    /// (0.5).
    /// </summary>
    private float attackRestCooldown = 1.5f;
    /// <summary>
    /// While true, HasFinishedAttacking returns false and Timers does not advance any attack
    /// cooldown.
    /// </summary>
    private bool attackRest;
    private float attackRestTimer;
    #endregion

    #region Eyeball Section Variables
    /// <summary>
    /// Each can* flag is opened by its cooldown in Timers and cleared by HandleBossMainLogic when
    /// that attack starts; the matching *Enabled flag must also be true for the attack to be
    /// chosen.
    /// </summary>
    bool canSpawnEyeball;
    float spawnEyeballCooldown = 9999f;
    float spawnEyeballTimer;
    /// <summary>
    /// Never set in this class, so this branch and the shoot-eyeball branch are not chosen,
    /// although their timers still open the can* flags.
    /// </summary>
    bool spawnEyeballEnabled;

    bool canShootEyeball;
    float shootEyeballCooldown = 9999f;
    float shootEyeballTimer;
    bool shootEyeballEnabled;

    /// <summary>
    /// Length of the window after ShootEyeballs in which the eyeballs fly before EndShootEyeballs
    /// stops them.
    /// </summary>
    float eyeballShootingTimer;
    /// <summary>
    /// False means EndShootEyeballs is still owed once eyeballShootingTimer runs out; it starts
    /// false, so EndShootEyeballs runs once on the first frame over whatever eyeballList holds.
    /// </summary>
    bool doOnceEyeballShoot;

    bool doOnceLocatePlayer;

    bool canShootWavyEyeballs;
    float shootWavyEyeballsCooldown = 1.8f;
    float shootWavyEyeballsTimer;

    float wavyEyeballsDelayTimer;
    /// <summary>
    /// True while volleys are still due; UnrestrictedTimers spawns one volley each time
    /// wavyEyeballsDelayTimer runs out.
    /// </summary>
    bool isSpawningWavyEyeballs;
    int wavyEyeballCounter;
    /// <summary>
    /// With the counter incremented before it is compared, a run spawns 11 volleys, not 12 (see
    /// UnrestrictedTimers).
    /// </summary>
    int wavyEyeballsToSpawn = 12;
    /// <summary>
    /// +1 or -1, fixed from the boss's facing when the attack starts, and it selects the curve
    /// prefab for plain wavy volleys.
    /// </summary>
    int wavyEyeballInitialDirection;
    float wavyEyeballsDelay = 0.2f;
    bool wavyEyeballsEnabled;

    /// <summary>
    /// Read by no code in this class.
    /// </summary>
    bool enableMoveWavyEyeballs;
    /// <summary>
    /// Set when the wavy attack is chosen; AttackEntered turns it into moveWhileAttacking and
    /// AttackEnded clears both.
    /// </summary>
    bool hasShootWavyEyeballs;

    bool canShootWavyDropEyeballs;
    float shootWavyDropEyeballsCooldown = 2f;
    float shootWavyDropEyeballsTimer;

    /// <summary>
    /// Switches SpawnWavyEyeball to the drop layout for the current run, and is cleared when the
    /// run ends.
    /// </summary>
    bool isDropWavyEyeballs;
    /// <summary>
    /// Marks the wavy drop as the last attack started, so Rest applies its fixed rest time.
    /// </summary>
    bool lastIsDropWavy;
    bool wavyDropEyeballsEnabled;

    bool canEyeballDrop;
    float eyeballDropCooldown = 1f;
    float eyeballDropTimer;

    int eyeballDropCount;
    /// <summary>
    /// Number of bounces per eye-drop attack, compared with eyeballDropCount, which
    /// SpawnEyeDropProjectiles increments; it is not the projectile count, because
    /// SpawnEyeDropProjectiles uses its own local variable of the same name.
    /// </summary>
    int numberOfEyeDrops = 2;
    /// <summary>
    /// While true, HandleBossMainLogic does nothing else, and UnrestrictedTimers re-arms the
    /// "Bounce" trigger until enough drops have been counted.
    /// </summary>
    bool isEyeballDropping;
    /// <summary>
    /// Alternates on every drop, so consecutive drops use the two x layouts and prefabs in turn.
    /// </summary>
    bool isEyeballDropPattern1 = true;
    /// <summary>
    /// Scratch list: filled, activated and cleared within one SpawnEyeDropProjectiles call.
    /// </summary>
    List<GameObject> dropEyeballList;
    bool eyeballDropEnabled;
    #endregion

    #region Laser Variables
    bool canShootLaser;
    float shootLaserCooldown = 4.5f;
    float shootLaserTimer;

    /// <summary>
    /// Set to 2 seconds when the laser cooldown opens; the laser branch waits for it to reach 0,
    /// which gives the charge effect time to play.
    /// </summary>
    float laserChargingTimer;
    /// <summary>
    /// Lets TeleportOut restart the charge particles if a teleport happens mid-charge.
    /// </summary>
    bool isChargingActive;

    bool isLasersActive;
    bool shootLaserEnabled;
    #endregion

    #region Fire Pillar Variables
    bool canfirePillar;
    float firePillarCooldown = 1.3f;
    float firePillarTimer;
    /// <summary>
    /// Holds the warning effects spawned by SpawnFirePillarEffects until CastFirePillars places a
    /// pillar at each one and clears the list.
    /// </summary>
    List<GameObject> firePillarObjects;

    bool hasCastFirePillar;
    float firePillarDelayTimer;
    bool firePillarEnabled;
    #endregion

    #region Movement and Unique Variables
    float repositionCooldown = 2f;
    float repositionTimer;
    bool canReposition;

    float teleportTimer;
    /// <summary>
    /// Starts true so no teleport is pending; TeleportToPosition sets it false and
    /// UnrestrictedTimers calls TeleportOut once teleportTimer runs out.
    /// </summary>
    bool doTeleportOnce = true;
    Vector3 newTeleportPosition;
    /// <summary>
    /// While true, HandleBossMainLogic takes no action, which covers the 0.3 second gap between
    /// vanishing and reappearing.
    /// </summary>
    bool isTeleporting;

    /// <summary>
    /// Switches the idle movement to horizontal-only and lets it run even while an attack is
    /// playing.
    /// </summary>
    bool moveWhileAttacking;

    /// <summary>
    /// Eyeballs from SpawnSmallEyeballs, which LocatePlayer, ShootEyeballs and EndShootEyeballs all
    /// act on.
    /// </summary>
    List<EnemyProjectile> eyeballList;
    /// <summary>
    /// Snapshot of the player's position taken in LocatePlayer, so the aim lines and the later shot
    /// target the same point even after the player moves.
    /// </summary>
    Vector3 playerPosStorage;
    #endregion

    public OverlordPattern1() { /* Used to instantiate the state class only. */ }
    public void Enter(EnemyBase enemyBase)
    {
        #region Instantiate Lists
        // Lists are built here, not at declaration, so each Enter starts with empty lists.
        eyeballList = new List<EnemyProjectile>();
        dropEyeballList = new List<GameObject>();
        firePillarObjects = new List<GameObject>();
        #endregion

        this.enemyBase = enemyBase;
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;

        // Replacing the array drops any handlers previously attached to it; each index is the
        // number that has to be raised to run the handler bound there.
        enemyBase.EvCustomEvents = new System.Action[9];
        enemyBase.EvCustomEvents[0] += SpawnSmallEyeballs;
        enemyBase.EvCustomEvents[1] += LocatePlayer;
        enemyBase.EvCustomEvents[2] += ShootEyeballs;
        enemyBase.EvCustomEvents[3] += ShootWavyEyeballs;
        enemyBase.EvCustomEvents[4] += SpawnEyeDropProjectiles;
        enemyBase.EvCustomEvents[5] += ShootWavyDropEyeballs;
        enemyBase.EvCustomEvents[6] += ShootLaserSide;
        enemyBase.EvCustomEvents[7] += StopShootLaserSide;
        enemyBase.EvCustomEvents[8] += SpawnFirePillarEffects;

        #region Assign difficulty values
        // Any difficulty other than Heroic or Nightmare keeps the field defaults and unscaled
        // stats.
        float HPMult = 0f;
        float DMGMult = 0f;
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            HPMult = 1.4f;
            DMGMult = 1.2f;

            attackRestCooldown = 0.75f;

            // Example on Heroic: currentHealth 1000 becomes 1400, and maxHealth is then set to
            // 1400, so maxHealth follows the scaled current health, not the old maximum.
            enemyBase.currentHealth *= HPMult;
            enemyBase.maxHealth = enemyBase.currentHealth;
            // Phase thresholds use the same multiplier, so phase changes happen at the same health
            // fractions.
            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
            {
                enemyBase.phaseHPs[i] *= HPMult;
            }
            enemyBase.minDamage *= DMGMult;
            enemyBase.maxDamage *= DMGMult;

            enemyBase.otherAnimators[0].speed = 1.2f;
            enemyBase.otherAnimators[1].speed = 1.2f;
            enemyBase.moveSpeed = 4.5f;

            shootWavyEyeballsCooldown = 1.5f;

            eyeballDropCooldown = 0.8f;

            shootWavyDropEyeballsCooldown = 1.75f;

            repositionCooldown = 1.2f;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            HPMult = 1.7f;
            DMGMult = 1.3f;

            attackRestCooldown = 0.5f;

            enemyBase.currentHealth *= HPMult;
            enemyBase.maxHealth = enemyBase.currentHealth;
            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
            {
                enemyBase.phaseHPs[i] *= HPMult;
            }
            enemyBase.minDamage *= DMGMult;
            enemyBase.maxDamage *= DMGMult;

            enemyBase.otherAnimators[0].speed = 1.3f;
            enemyBase.otherAnimators[1].speed = 1.3f;
            enemyBase.moveSpeed = 5.5f;

            shootWavyEyeballsCooldown = 1f;

            eyeballDropCooldown = 0.6f;

            shootWavyDropEyeballsCooldown = 1.25f;

            repositionCooldown = 0.8f;
        }
        #endregion

        // Only these three attacks, together with repositioning, which has no enable flag, can be
        // chosen; the other attacks' enable flags keep their false defaults.
        wavyEyeballsEnabled = true;
        wavyDropEyeballsEnabled = true;
        eyeballDropEnabled = true;

        // Called after all scaling so that it sees the adjusted values.
        enemyBase.AdjustEnemyStats();
    }

    public void Execute()
    {
        // Once the player is dead, nothing runs, including the unrestricted timers, so pending
        // follow-ups freeze.
        if (enemyBase.TargetController.isDead == true)
            return;

        HandleBossMainLogic();
        HandleRemainingHealth();
        
        // Cooldowns and rest only count down while the boss is neither attacking nor flinching.
        if (!enemyBase.Attack && !enemyBase.Flinch)
        {
            Timers();
        }

        UnrestrictedTimers();
    }

    void AttackEntered()
    {
        // Only the wavy-eyeball attack lets the boss keep moving while the attack plays.
        if (hasShootWavyEyeballs)
        {
            moveWhileAttacking = true;
        }
    }

    void AttackEnded()
    {
        // Every attack end starts a rest, whichever attack it was.
        Rest();

        if (hasShootWavyEyeballs)
        {
            hasShootWavyEyeballs = false;
            moveWhileAttacking = false;
        }
    }

    /// <summary>
    /// Unsubscribes each handler that Enter bound; the EvCustomEvents array itself stays in place.
    /// </summary>
    public void Exit()
    {
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;
        enemyBase.EvCustomEvents[0] -= SpawnSmallEyeballs;
        enemyBase.EvCustomEvents[1] -= LocatePlayer;
        enemyBase.EvCustomEvents[2] -= ShootEyeballs;
        enemyBase.EvCustomEvents[3] -= ShootWavyEyeballs;
        enemyBase.EvCustomEvents[4] -= SpawnEyeDropProjectiles;
        enemyBase.EvCustomEvents[5] -= ShootWavyDropEyeballs;
        enemyBase.EvCustomEvents[6] -= ShootLaserSide;
        enemyBase.EvCustomEvents[7] -= StopShootLaserSide;
        enemyBase.EvCustomEvents[8] -= SpawnFirePillarEffects;
    }

    public void OnTriggerEnter(Collider2D other)
    {
        
    }

    void HandleBossMainLogic()
    {
        // Computed once and used only by the fallback movement at the end of the chain.
        float distanceToTarget = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

            // Only the first matching branch runs each frame, so the order of this chain is the
            // attack priority; a drop sequence or a teleport in progress blocks everything else.
            if (isEyeballDropping)
            {
                //do nothing
            }
            else if (isTeleporting)
            {

            }
            else if (canSpawnEyeball && HasFinishedAttacking() && spawnEyeballEnabled)
            {
                canSpawnEyeball = false;
                enemyBase.otherAnimators[0].SetTrigger("Eyeballs Forward");
            }
            else if (canShootEyeball && HasFinishedAttacking() && shootEyeballEnabled)
            {
                canShootEyeball = false;
                enemyBase.otherAnimators[0].SetTrigger("Laser Steady");
            }
            else if (canShootLaser && HasFinishedAttacking() && laserChargingTimer <= 0f && shootLaserEnabled)
            {
                // The laser flag stays open while the boss moves down; the trigger fires on the
                // first frame its y is 5 or less.
                if (enemyBase.transform.position.y > 5f)
                {
                    enemyBase.MoveDown();
                }
                else
                {
                    canShootLaser = false;
                    enemyBase.otherAnimators[0].SetTrigger("Laser Forward");
                }
            }
            else if (canReposition)
            {
                canReposition = false;
                float repositionNewPosition = 0f;
                // Picks a random x between 0 and the mirror of the current x. For example, at x =
                // 6 it is Range(-6, 0), at x = -4 it is Range(0, 4), and at x = 0 the new x stays
                // 0.
                if (-enemyBase.transform.position.x > 0)
                {
                    repositionNewPosition = Random.Range(0f, -enemyBase.transform.position.x);
                }
                else if (-enemyBase.transform.position.x < 0)
                {
                    repositionNewPosition = Random.Range(-enemyBase.transform.position.x, 0f);
                }
                TeleportToPosition(new Vector3(repositionNewPosition, 4.5f, 0f));
            }
            else if (canfirePillar && HasFinishedAttacking() && firePillarEnabled)
            {
                // Walks toward the target while it is high up, and fires the "Teleport" trigger
                // once y drops below 4.75.
                if (enemyBase.transform.position.y >= 4.75)
                {
                    enemyBase.MoveTowardsTarget();
                }
                else
                {
                    canfirePillar = false;
                    enemyBase.otherAnimators[0].SetTrigger("Teleport");
                }
            }
            else if (canShootWavyEyeballs && HasFinishedAttacking() && wavyEyeballsEnabled)
            {
                canShootWavyEyeballs = false;
                // Recorded here so that AttackEntered can tell that this attack started.
                hasShootWavyEyeballs = true;
                enemyBase.otherAnimators[0].SetTrigger("Laser Spinning");
            }
            else if (canShootWavyDropEyeballs && HasFinishedAttacking() && wavyDropEyeballsEnabled)
            {
                canShootWavyDropEyeballs = false;
                enemyBase.otherAnimators[0].SetTrigger("Wavy");
                // Makes the next Rest use the fixed wavy-drop rest time.
                lastIsDropWavy = true;
            }
            else if (canEyeballDrop && HasFinishedAttacking() && eyeballDropEnabled)
            {
                canEyeballDrop = false;
                isEyeballDropping = true;
                // Resets the bounce count that UnrestrictedTimers compares against
                // numberOfEyeDrops.
                eyeballDropCount = 0;
                enemyBase.otherAnimators[0].SetTrigger("Bounce");
            }
            else
            {
                // No attack is ready. The boss backs off within 8 units, closes in beyond 12, and
                // stands still between 8 and 12.
                if (moveWhileAttacking)
                {
                    if (distanceToTarget < 8)
                    {
                        enemyBase.AvoidTargetHorizontaly();
                    }
                    else if (distanceToTarget > 12)
                    {
                        enemyBase.MoveHorizontal();
                    }
                }
                else if (!enemyBase.Attack)
                {
                    if (distanceToTarget < 8)
                    {
                        enemyBase.AvoidTarget();
                    }
                    else if (distanceToTarget > 12)
                    {
                        enemyBase.MoveTowardsTarget();
                    }
                }
            }
    }

    /// <summary>
    /// When the health fraction reaches zero while damaged, it cancels pending attack triggers,
    /// plays the flinch, stops all charge and laser particles, and moves the music and battle UI to
    /// the next phase.
    /// </summary>
    void HandleRemainingHealth()
    {
        if (enemyBase.isDamaged == true)
        {
            float currentHealthPercentage = 0;
            float check = enemyBase.currentHealth;
            float check2 = enemyBase.maxHealth;
            // Example: 0 of 1400 gives 0, so the block runs; anything above 0 health gives a
            // positive value and skips it.
            currentHealthPercentage = (check / check2) * 100;

            if (currentHealthPercentage <= 0f)
            {
                enemyBase.otherAnimators[0].ResetTrigger("Laser Spinning");
                enemyBase.otherAnimators[0].ResetTrigger("Bounce");
                enemyBase.otherAnimators[0].ResetTrigger("Wavy");
                enemyBase.otherAnimators[0].SetTrigger("Flinch");
                
                enemyBase.otherParticleSystems[2].Stop(); //Laser Charging
                enemyBase.otherParticleSystems[3].Stop(); //Laser Charging Dust
                enemyBase.otherParticleSystems[0].Stop(); //Laser L
                enemyBase.otherParticleSystems[1].Stop(); //Laser R

                enemyBase.ZeroVelocity();

                enemyBase.PlayRoundRobinAudio(20);
                enemyBase.battleMusicManager.ChangePhase(1);
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    #region Timers
    /// <summary>
    /// Runs only when no attack or flinch is playing (see Execute). It counts down the rest first;
    /// then each closed attack flag's timer counts up and reopens the flag at its cooldown.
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
                // Once the rest ends, the block below runs in the same frame.
                attackRest = false;
                enemyBase.enemyData.attackRest = false;
            }
        }

        // No cooldown advances during a rest, so each cooldown is measured after the rest. For
        // example, on Nightmare the wavy attack can reopen 0.5 s of rest plus 1 s of cooldown
        // after the previous attack ends.
        if (attackRest == false)
        {
            #region Timers to open main attacks
            // These flags reopen even for disabled attacks; the enable checks in
            // HandleBossMainLogic keep those attacks from starting.
            if (canSpawnEyeball == false)
            {
                if (spawnEyeballTimer < spawnEyeballCooldown)
                {
                    spawnEyeballTimer += Time.deltaTime;
                }
                else
                {
                    spawnEyeballTimer = 0f;
                    canSpawnEyeball = true;
                }
            }
            if (canShootEyeball == false)
            {
                if (shootEyeballTimer < shootEyeballCooldown)
                {
                    shootEyeballTimer += Time.deltaTime;
                }
                else
                {
                    shootEyeballTimer = 0f;
                    canShootEyeball = true;
                }
            }
            if (canShootWavyEyeballs == false)
            {
                if (shootWavyEyeballsTimer < shootWavyEyeballsCooldown)
                {
                    shootWavyEyeballsTimer += Time.deltaTime;
                }
                else
                {
                    shootWavyEyeballsTimer = 0f;
                    canShootWavyEyeballs = true;
                }
            }
            if (canEyeballDrop == false)
            {
                if (eyeballDropTimer < eyeballDropCooldown)
                {
                    eyeballDropTimer += Time.deltaTime;
                }
                else
                {
                    eyeballDropTimer = 0f;
                    canEyeballDrop = true;
                }
            }
            if (canShootWavyDropEyeballs == false)
            {
                if (shootWavyDropEyeballsTimer < shootWavyDropEyeballsCooldown)
                {
                    shootWavyDropEyeballsTimer += Time.deltaTime;
                }
                else
                {
                    shootWavyDropEyeballsTimer = 0f;
                    canShootWavyDropEyeballs = true;
                }
            }
            // The laser is the only timer gated by its enable flag, because opening it also starts
            // the charge particles.
            if (canShootLaser == false && shootLaserEnabled == true)
            {
                if (shootLaserTimer < shootLaserCooldown)
                {
                    shootLaserTimer += Time.deltaTime;
                }
                else
                {
                    shootLaserTimer = 0f;
                    enemyBase.otherParticleSystems[2].Play(); //Laser Charging
                    enemyBase.otherParticleSystems[3].Play(); //Laser Charging Dust
                    isChargingActive = true;
                    laserChargingTimer = 2f;
                    canShootLaser = true;
                }
            }
            if (canfirePillar == false)
            {
                if (firePillarTimer < firePillarCooldown)
                {
                    firePillarTimer += Time.deltaTime;
                }
                else
                {
                    firePillarTimer = 0f;
                    canfirePillar = true;
                }
            }
            if (canReposition == false)
            {
                if (repositionTimer < repositionCooldown)
                {
                    repositionTimer += Time.deltaTime;
                }
                else
                {
                    repositionTimer = 0f;
                    canReposition = true;
                }
            }
            #endregion
        }
    }

    /// <summary>
    /// Runs every frame regardless of attack, flinch or rest, and advances the timed second stages
    /// of attacks that were already started.
    /// </summary>
    void UnrestrictedTimers()
    {
        if (eyeballShootingTimer > 0f)
        {
            eyeballShootingTimer -= Time.deltaTime;
        }
        else if (!doOnceEyeballShoot)
        {
            doOnceEyeballShoot = true;

            EndShootEyeballs();
        }

        if (isSpawningWavyEyeballs == true)
        {
            if (wavyEyeballsDelayTimer > 0f)
            {
                wavyEyeballsDelayTimer -= Time.deltaTime;
            }
            else
            {
                // The counter is incremented before it is compared. Starting from 0, the spawns
                // happen at counts 1 through 11, and count 12 ends the run, giving 11 volleys 0.2
                // s apart after an initial 0.2 s delay.
                wavyEyeballCounter++;
                if (wavyEyeballCounter < wavyEyeballsToSpawn)
                {
                    SpawnWavyEyeball();
                    wavyEyeballsDelayTimer = wavyEyeballsDelay;
                }
                else
                {
                    // Clearing the drop flag here makes the next run plain unless
                    // ShootWavyDropEyeballs sets it again.
                    isDropWavyEyeballs = false;
                    isSpawningWavyEyeballs = false;
                }
            }
        }

        // The trigger is set again on any frame without an attack until SpawnEyeDropProjectiles
        // has counted two drops; this then releases the block in HandleBossMainLogic.
        if (isEyeballDropping == true && enemyBase.Attack == false)
        {
            if (eyeballDropCount < numberOfEyeDrops)
            {
                enemyBase.otherAnimators[0].SetTrigger("Bounce");
            }
            else
            {
                isEyeballDropping = false;
            }
        }

        if (laserChargingTimer > 0f)
        {
            laserChargingTimer -= Time.deltaTime;
        }

        if (hasCastFirePillar == true)
        {
            if (firePillarDelayTimer > 0f)
            {
                firePillarDelayTimer -= Time.deltaTime;
            }
            else
            {
                hasCastFirePillar = false;

                // Pillars come 1.5 s after the warning effects, which gives the player time to
                // react to the marked spots.
                CastFirePillars();
            }
        }

        if (teleportTimer > 0f)
        {
            teleportTimer -= Time.deltaTime;
        }
        else if (!doTeleportOnce)
        {
            doTeleportOnce = true;

            // Runs 0.3 s after TeleportToPosition, once doTeleportOnce has been set false.
            TeleportOut();
        }
    }
    #endregion

    /// <summary>
    /// True only when no attack is playing and no rest is active; every attack except repositioning
    /// requires it.
    /// </summary>
    bool HasFinishedAttacking()
    {
        if (enemyBase.Attack == false && attackRest == false)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Moves the boss horizontally and sets the animator to the forward walk rather than the back
    /// walk.
    /// </summary>
    void MoveTowards()
    {
        enemyBase.MoveHorizontal();
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        enemyBase.MyAnim.SetBool("IsWalking", true);
    }

    void Rest()
    {
        // After a wavy drop attack the rest is always 1.5 seconds, whatever the difficulty.
        // lastIsDropWavy is reset here, so only the rest right after a wavy drop is 1.5 seconds.
        if (lastIsDropWavy)
        {
            attackRestTimer = 1.5f;
            lastIsDropWavy = false;
        }
        else
        {
            attackRestTimer = attackRestCooldown;
        }
        attackRest = true;
    }

    #region Teleport Special Function
    /// <summary>
    /// Starts a two-step teleport: it records the destination, hides the body and blocks the main
    /// logic now, and UnrestrictedTimers finishes the move 0.3 s later.
    /// </summary>
    void TeleportToPosition(Vector3 teleportPosition)
    {
        newTeleportPosition = teleportPosition;
        teleportTimer = 0.3f;
        doTeleportOnce = false;

        //Destroy player's charged arrows
        if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
        {
            // The true argument also finds inactive PlayerProjectile children, so projectiles
            // parented to the boss are removed too.
            PlayerProjectile[] playerProjectileList = enemyBase.GetComponentsInChildren<PlayerProjectile>(true);
            foreach (PlayerProjectile projectile in playerProjectileList)
            {
                projectile.DestroyPooledObject();
            }
        }

        enemyBase.SpawnDecalAtPosition("Overlord Teleport Out", enemyBase.transform.position);
        enemyBase.otherAnimators[0].gameObject.SetActive(false);
        isTeleporting = true;

        enemyBase.PlayRoundRobinAudio(16);
    }

    void TeleportOut()
    {
        // Clears the attack state, since the body was hidden and any attack it was playing is cut
        // off.
        enemyBase.Attack = false;
        enemyBase.SpawnDecalAtPosition("Overlord Teleport In", newTeleportPosition);
        enemyBase.transform.position = newTeleportPosition;
        enemyBase.otherAnimators[0].gameObject.SetActive(true);
        // Restarts the charge particles if the laser was still charging when the boss teleported.
        if (isChargingActive == true)
        {
            enemyBase.otherParticleSystems[2].Play(); //Laser Charging
            enemyBase.otherParticleSystems[3].Play(); //Laser Charging Dust
        }
        isTeleporting = false;

        enemyBase.PlayRoundRobinAudio(17);
    }
    #endregion

    #region Eyeball Projectile Specials
    /// <summary>
    /// Places a pooled eyeball at y 7 and an integer x from -3 to 2 (the integer Range excludes its
    /// max), and keeps it in eyeballList for the aim-and-shoot steps.
    /// </summary>
    void SpawnSmallEyeballs()
    {
        GameObject newObject = enemyBase.objectPooler.GetObject("Eye Projectile Small");
        newObject.transform.position = new Vector3(Random.Range(-3, 3), 7, 0);

        EnemyProjectile eyeballProjectile = newObject.GetComponent<EnemyProjectile>();
        eyeballList.Add(eyeballProjectile);
        eyeballProjectile.enemyBase = enemyBase;
        newObject.SetActive(true);
    }

    /// <summary>
    /// Freezes every active eyeball, stops it turning toward the player, and draws a red line from
    /// it to the stored player position to show where it will fly.
    /// </summary>
    void LocatePlayer()
    {
        playerPosStorage = enemyBase.Target.position;
        foreach (EnemyProjectile eyeball in eyeballList)
        {
            if (eyeball.gameObject.activeInHierarchy == true)
            {
                eyeball.ZeroVelocity();
                eyeball.isProjectileRotateTowardsPlayer = false;
                GameObject newObject = enemyBase.objectPooler.GetObject("Broken Line Renderer Red");
                LineRenderer newLineRenderer = newObject.GetComponent<LineRenderer>();

                newLineRenderer.SetPosition(0, eyeball.transform.position);
                newLineRenderer.SetPosition(1, playerPosStorage);
                newLineRenderer.gameObject.SetActive(true);
            }
        }
    }

    void ShootEyeballs()
    {
        // Every listed eyeball is pushed, including ones LocatePlayer skipped as inactive.
        foreach (EnemyProjectile eyeball in eyeballList)
        {
            eyeball.PushTowardPosition(40f, playerPosStorage);
        }
        doOnceEyeballShoot = false;
        // Opens the 0.5 s flight window; when it closes, UnrestrictedTimers calls EndShootEyeballs
        // once.
        eyeballShootingTimer = 0.5f;
    }

    /// <summary>
    /// Stops each eyeball and turns player tracking back on, which ends the shot.
    /// </summary>
    void EndShootEyeballs()
    {
        foreach (EnemyProjectile eyeball in eyeballList)
        {
            eyeball.ZeroVelocity();
            eyeball.isProjectileRotateTowardsPlayer = true;
        }
    }

    void ShootWavyEyeballs()
    {
        wavyEyeballCounter = 0;
        // A direction x of exactly 0 counts as -1.
        if (enemyBase.GetDirection().x > 0)
        {
            wavyEyeballInitialDirection = 1;
        }
        else
        {
            wavyEyeballInitialDirection = -1;
        }
        wavyEyeballsDelayTimer = wavyEyeballsDelay;
        isSpawningWavyEyeballs = true;
    }

    /// <summary>
    /// The drop flag must be set before ShootWavyEyeballs starts the run, because SpawnWavyEyeball
    /// reads it on each volley.
    /// </summary>
    void ShootWavyDropEyeballs()
    {
        isDropWavyEyeballs = true;
        ShootWavyEyeballs();
    }

    /// <summary>
    /// Called once per volley by UnrestrictedTimers. A plain volley spawns one curving eyeball left
    /// at its pooled position; a drop volley spawns two opposite-curving eyeballs at each of three
    /// points above the arena.
    /// </summary>
    void SpawnWavyEyeball()
    {
        if (isDropWavyEyeballs == false)
        {
            GameObject newObject;
            // Facing +1 selects the "Curve Left" prefab, and -1 the plain curve.
            if (wavyEyeballInitialDirection == 1)
            {
                newObject = enemyBase.objectPooler.GetObject("Eye Projectile Curve Left");
            }
            else
            {
                newObject = enemyBase.objectPooler.GetObject("Eye Projectile Curve");
            }

            EnemyProjectile eyeballProjectile = newObject.GetComponent<EnemyProjectile>();
            eyeballProjectile.enemyBase = enemyBase;
            newObject.SetActive(true);
        }
        else
        {
            Vector3[] wavyDropSpawnPositionList = new Vector3[] { new Vector3(-12f, 24f, 0f), new Vector3(0f, 24f, 0f), new Vector3(12f, 24f, 0f) };
            foreach (Vector3 spawnPosition in wavyDropSpawnPositionList)
            {
                //Spawn Left Curve Right
                GameObject newObjectLeftCurveRight = enemyBase.objectPooler.GetObject("Eye Projectile Curve Down");
                GameObject newObjectLeftCurveLeft = enemyBase.objectPooler.GetObject("Eye Projectile Curve Down 2");
                EnemyProjectile eyeballLeftCurveRight = newObjectLeftCurveRight.GetComponent<EnemyProjectile>();
                EnemyProjectile eyeballLeftCurveLeft = newObjectLeftCurveLeft.GetComponent<EnemyProjectile>();
                eyeballLeftCurveRight.enemyBase = enemyBase;
                eyeballLeftCurveLeft.enemyBase = enemyBase;
                eyeballLeftCurveRight.transform.position = spawnPosition;
                eyeballLeftCurveLeft.transform.position = spawnPosition;
                newObjectLeftCurveRight.SetActive(true);
                newObjectLeftCurveLeft.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Each call spawns one row of five large drop eyeballs 8 apart at y 9. For example, pattern 1
    /// gives x -18, -10, -2, 6, 14 and pattern 2 gives -14, -6, 2, 10, 18.
    /// </summary>
    void SpawnEyeDropProjectiles()
    {
        int numberOfEyeDrops = 0;
        int yawPosition = 0;
        if (isEyeballDropPattern1 == true)
        {
            numberOfEyeDrops = 5;
            yawPosition = -18;
        }
        else
        {
            numberOfEyeDrops = 5;
            yawPosition = -14;
        }

        for (int i = 0; i < numberOfEyeDrops; i++)
        {
            GameObject newObject;
            if (isEyeballDropPattern1 == true)
            {
                newObject = enemyBase.objectPooler.GetObject("Eye Drop Projectile Large");
            }
            else
            {
                newObject = enemyBase.objectPooler.GetObject("Eye Drop Projectile Large 2");
            }

            // localPosition is relative to the pooled object's parent, if it has one.
            newObject.transform.localPosition = new Vector3(yawPosition, 9f, 0f);

            dropEyeballList.Add(newObject);

            yawPosition += 8;
        }
        // All five are activated only after every position is set, so the row appears at once.
        foreach (GameObject projectile in dropEyeballList)
        {
            projectile.SetActive(true);
        }

        dropEyeballList.Clear();
        // This count is what UnrestrictedTimers compares with the field numberOfEyeDrops to end
        // the bounce sequence.
        eyeballDropCount++;
        isEyeballDropPattern1 = !isEyeballDropPattern1;
    }
    #endregion

    #region Laser Attack Specials

    /// <summary>
    /// Switches from charging to firing, so it must run after the charge particles started in
    /// Timers.
    /// </summary>
    void ShootLaserSide()
    {
        enemyBase.otherParticleSystems[2].Stop(); //Laser Charging
        enemyBase.otherParticleSystems[3].Stop(); //Laser Charging Dust
        isChargingActive = false;

        enemyBase.otherParticleSystems[0].Play(); //Laser L
        enemyBase.otherParticleSystems[1].Play(); //Laser R
        isLasersActive = true;
    }

    void StopShootLaserSide()
    {
        enemyBase.otherParticleSystems[0].Stop(); //Laser L
        enemyBase.otherParticleSystems[1].Stop(); //Laser R
        isLasersActive = false;
    }

    #endregion

    #region Fire Pillar Specials

    /// <summary>
    /// Marks 10 slots at x = -18 + 4i (from -18 to 18) with pillar effects, leaving three gaps, or
    /// four on Novice, where the player can stand. The gaps are distinct slot indices, so at least
    /// six effects spawn.
    /// </summary>
    void SpawnFirePillarEffects()
    {
        int startingPosition = -18;
        // The integer Range excludes its max, so this is 0 to 3.
        int spacingRandomizerSlot1 = UnityEngine.Random.Range(0, 4);
        //5 to 8
        int spacingRandomizerSlot2 = UnityEngine.Random.Range(5, 9);
        int spacingRandomizerSlot3 = UnityEngine.Random.Range(0, 9);
        int spacingRandomizerSlot4 = UnityEngine.Random.Range(0, 9);
        // Rerolls slot 3 until it differs from slots 1 and 2, so it never removes a gap twice;
        // slots only reach 8, so x = 18 always gets an effect.
        for (; spacingRandomizerSlot3 == spacingRandomizerSlot1 || spacingRandomizerSlot3 == spacingRandomizerSlot2; spacingRandomizerSlot3 = UnityEngine.Random.Range(0, 9))
        {

        }
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Novice)
        {
            // On Novice a fourth distinct gap is chosen the same way.
            for (; spacingRandomizerSlot4 == spacingRandomizerSlot1 || spacingRandomizerSlot4 == spacingRandomizerSlot2 || spacingRandomizerSlot4 == spacingRandomizerSlot3; spacingRandomizerSlot4 = UnityEngine.Random.Range(0, 9))
            {

            }
        }

        // Example: slots 2, 6 and 4 leave gaps at x -10, 6 and -2, and seven effects spawn.
        for (int i = 0; i < 10; i++)
        {
            if (i == spacingRandomizerSlot1 || i == spacingRandomizerSlot2 || i == spacingRandomizerSlot3 || (i == spacingRandomizerSlot4 && GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Novice))
            {
                //do nothing, leave an empty space
                startingPosition += 4;
            }
            else
            {
                GameObject newObject = enemyBase.objectPooler.GetObject("Overlord Pillar Effect");
                newObject.transform.position = new Vector3(startingPosition, 0f, 0f);
                firePillarObjects.Add(newObject);
                newObject.gameObject.SetActive(true);
                startingPosition += 4;
            }
        }

        // Starts the delay after which UnrestrictedTimers calls CastFirePillars.
        firePillarDelayTimer = 1.5f;
        hasCastFirePillar = true;
    }

    /// <summary>
    /// Turns each warning effect into a damaging pillar at the same x and at y -1.48, then clears
    /// the list so the next cast starts empty.
    /// </summary>
    void CastFirePillars()
    {
        foreach (GameObject effectPosition in firePillarObjects)
        {
            GameObject newObject = enemyBase.objectPooler.GetObject("Overlord Pillar");
            EnemyProjectile firePillar = newObject.GetComponent<EnemyProjectile>();
            firePillar.enemyBase = enemyBase;
            newObject.transform.position = new Vector3(effectPosition.transform.position.x, -1.48f, 0f);

            newObject.SetActive(true);
        }
        firePillarObjects.Clear();
    }
    #endregion

    void StartEyeballRain()
    {
        
    }

    /// <summary>
    /// Spawns one rain eyeball and pushes it with a random force of 6 to 12 on x and 8 to 15 on y.
    /// </summary>
    void SpawnEyeballRainObject()
    {
        float xMinXSpawn = 6;
        float xMaxSpawn = 12;
        float yMinSpawnRange = 8;
        float yMaxSpawnRange = 15;
        float xRange = Random.Range(xMinXSpawn, xMaxSpawn);
        float yRange = Random.Range(yMinSpawnRange, yMaxSpawnRange);

        GameObject newObject = enemyBase.objectPooler.GetObject("Eyeball Rain Small");
        EnemyProjectile eyeballProjectile = newObject.GetComponent<EnemyProjectile>();
        eyeballProjectile.enemyBase = enemyBase;
        newObject.SetActive(true);

        eyeballProjectile.PushUsingForce(xRange, yRange);
    }
}
