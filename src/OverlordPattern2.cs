/*
 * Runs one attack phase of a boss as a state object. Enter sets cooldowns by difficulty and binds
 * nine custom event slots to the methods that spawn projectiles and lasers. Each frame, Execute
 * calls HandleBossMainLogic, which picks at most one action in a fixed priority order and starts
 * it with an animator trigger; the animation then raises the custom events that do the real work.
 * Timers advances attack cooldowns only while the boss is not attacking, not flinching and not
 * resting, and AttackEnded starts the rest. UnrestrictedTimers runs every frame so that multi-step
 * attacks (wavy volleys, the bounce chain, laser charge, pillar delay, teleport) keep going during
 * animations.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every method except the constructor dereferences enemyBase or the lists, so Enter must run
/// before Execute or before any bound event fires.
/// </summary>
public class OverlordPattern2 : IEnemyState
{
    public OverlordPattern2()
    {

    }

    private EnemyBase enemyBase;

    //Rest
    private bool attackRest;
    /// <summary>
    /// attackRestTimer counts down from the rest length set in Rest. While attackRest is true,
    /// HasFinishedAttacking returns false and Timers returns before any cooldown advances.
    /// </summary>
    private float attackRestTimer;
    private float attackRestCooldown = 1.5f;

    //Spawn Eyeball 
    private bool canSpawnEyeball;
    private float spawnEyeballTimer;
    private float spawnEyeballCooldown = 9999;
    private bool spawnEyeballEnabled;
    /// <summary>
    /// Filled by SpawnSmallEyeballs. LocatePlayer skips inactive entries, while ShootEyeballs and
    /// EndShootEyeballs act on every entry in the list.
    /// </summary>
    private List<EnemyProjectile> eyeballList;

    //Shoot Eyeball
    private bool canShootEyeball;
    private float shootEyeballTimer;
    private float shootEyeballCooldown = 9999;
    private bool shootEyeballEnabled;

    /// <summary>
    /// LocatePlayer takes this snapshot so that ShootEyeballs aims at where the player stood when
    /// the red lines were drawn, not at where the player is when the eyeballs fire.
    /// </summary>
    private Vector3 playerPosStorage;
    private float eyeballShootingTimer;
    /// <summary>
    /// ShootEyeballs clears this flag and sets a 0.5 s timer, and UnrestrictedTimers calls
    /// EndShootEyeballs once when the timer runs out. Because the flag starts false, that call also
    /// runs once on the first frame, while the list is still empty.
    /// </summary>
    private bool doOnceEyeballShoot;
    private bool doOnceLocatePlayer;

    //Shoot Wavy Eyeballs
    private bool canShootWavyEyeballs;
    private float shootWavyEyeballsTimer;
    private float shootWavyEyeballsCooldown = 1.8f;

    /// <summary>
    /// The counter is incremented before it is compared, so a volley spawns 11 times (counter
    /// values 1 to 11), not 12. The steps are 0.2 s apart, the first 0.2 s after the volley starts,
    /// so a volley lasts about 2.2 s.
    /// </summary>
    private int wavyEyeballsToSpawn = 12;
    private float wavyEyeballsDelay = 0.2f;
    private float wavyEyeballsDelayTimer;
    private bool isSpawningWavyEyeballs;
    private int wavyEyeballCounter;
    /// <summary>
    /// Holds 1 or -1 from the sign of GetDirection().x when the volley starts. SpawnWavyEyeball
    /// uses it to choose which curve prefab to spawn.
    /// </summary>
    private int wavyEyeballInitialDirection;
    private bool wavyEyeballsEnabled;
    /// <summary>
    /// Set when "Laser Spinning" is triggered. AttackEntered then sets moveWhileAttacking, and
    /// AttackEnded clears both flags.
    /// </summary>
    private bool hasShootWavyEyeballs;

    //Shoot Wavy Droping Eyeballs
    private bool canShootWavyDropEyeballs;
    private float shootWavyDropEyeballsTimer;
    private float shootWavyDropEyeballsCooldown = 2f;
    /// <summary>
    /// Makes SpawnWavyEyeball use the drop branch. UnrestrictedTimers clears it when the volley
    /// finishes.
    /// </summary>
    private bool isDropWavyEyeballs;
    /// <summary>
    /// Makes the next Rest use a fixed 1.5 s instead of attackRestCooldown.
    /// </summary>
    private bool lastIsDropWavy;
    private bool wavyDropEyeballsEnabled;

    //Eyeball Drop
    private bool canEyeballDrop;
    private float eyeballDropTimer;
    private float eyeballDropCooldown = 1.2f;
    /// <summary>
    /// Raised by each SpawnEyeDropProjectiles call. UnrestrictedTimers keeps re-triggering "Bounce"
    /// until the count reaches numberOfEyeDrops.
    /// </summary>
    private int eyeballDropCount;
    private int numberOfEyeDrops = 2;
    private bool isEyeballDropping;
    private List<GameObject> dropEyeballList;
    private bool eyeballDropEnabled;
    /// <summary>
    /// Flips after every drop, so successive drops alternate between the two layouts and prefabs.
    /// </summary>
    private bool isEyeballDropPattern1 = true;

    //Shoot laser attack
    private bool canShootLaser;
    private float shootLaserTimer;
    private float shootLaserCooldown = 1.75f;

    /// <summary>
    /// Set to 2 s when the laser cooldown elapses. The laser branch waits until it reaches 0, so
    /// the boss charges for about two seconds before "Laser Forward" can fire.
    /// </summary>
    private float laserChargingTimer;
    private bool isChargingActive;
    private bool isLasersActive;
    private bool shootLaserEnabled;

    //Fire Pillar
    private bool canfirePillar;
    private float firePillarTimer;
    private float firePillarCooldown = 1f;
    /// <summary>
    /// Holds the warning effects placed by SpawnFirePillarEffects. CastFirePillars spawns a real
    /// pillar at each one's x and then empties the list.
    /// </summary>
    private List<GameObject> firePillarObjects;
    private bool hasCastFirePillar;
    private float firePillarDelayTimer;
    private bool firePillarEnabled;

    //Reposition
    private float repositionTimer;
    private float repositionCooldown = 2;
    private bool canReposition;
    private float teleportTimer;
    /// <summary>
    /// Chosen in HandleBossMainLogic and applied 0.3 s later by TeleportOut. doTeleportOnce starts
    /// true so that no teleport happens before one is requested.
    /// </summary>
    private Vector3 newTeleportPosition;
    private bool isTeleporting;
    private bool doTeleportOnce = true;
    /// <summary>
    /// While true, idle movement uses the horizontal-only moves, so the boss keeps its height while
    /// spinning.
    /// </summary>
    private bool moveWhileAttacking;

    public void Enter(EnemyBase enemyBase)
    {
        // The lists are created here and not at declaration, so Enter must come before any event
        // that uses them.
        eyeballList = new List<EnemyProjectile>();
        dropEyeballList = new List<GameObject>();
        firePillarObjects = new List<GameObject>();
        this.enemyBase = enemyBase;
        // Enter and Exit must be paired: a second Enter without Exit adds AttackEnded and
        // AttackEntered again, and they would then run twice for each event.
        enemyBase.EvEndAttack += new System.Action(AttackEnded);
        enemyBase.EvEnterAttack += new System.Action(AttackEntered);
        // A fresh nine-slot array drops any handlers already on EvCustomEvents. Index n here must
        // match the index raised for that action, and Exit relies on this same array still being
        // in place.
        enemyBase.EvCustomEvents = new System.Action[9];
        enemyBase.EvCustomEvents[0] += new System.Action(SpawnSmallEyeballs);
        enemyBase.EvCustomEvents[1] += new System.Action(LocatePlayer);
        enemyBase.EvCustomEvents[2] += new System.Action(ShootEyeballs);
        enemyBase.EvCustomEvents[3] += new System.Action(ShootWavyEyeballs);
        enemyBase.EvCustomEvents[4] += new System.Action(SpawnEyeDropProjectiles);
        enemyBase.EvCustomEvents[5] += new System.Action(ShootWavyDropEyeballs);
        enemyBase.EvCustomEvents[6] += new System.Action(ShootLaserSide);
        enemyBase.EvCustomEvents[7] += new System.Action(StopShootLaserSide);
        enemyBase.EvCustomEvents[8] += new System.Action(SpawnFirePillarEffects);

        // Only these seven values change with difficulty. Any other difficulty keeps the field
        // initializers, and wavy volley timing, laser charge and pillar delay are the same
        // everywhere.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            attackRestCooldown = 0.75f;
            shootWavyEyeballsCooldown = 1.5f;
            eyeballDropCooldown = 0.8f;
            shootWavyDropEyeballsCooldown = 1.75f;
            shootLaserCooldown = 1.4f;
            firePillarCooldown = 0.75f;
            repositionCooldown = 1.2f;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            attackRestCooldown = 0.5f;
            shootWavyEyeballsCooldown = 1f;
            eyeballDropCooldown = 0.6f;
            shootWavyDropEyeballsCooldown = 1.25f;
            shootLaserCooldown = 0.95f;
            firePillarCooldown = 0.5f;
            repositionCooldown = 0.8f;
        }
        // spawnEyeballEnabled and shootEyeballEnabled are not set here and stay false, so their
        // branches in HandleBossMainLogic do not run after Enter.
        wavyEyeballsEnabled = true;
        wavyDropEyeballsEnabled = true;
        eyeballDropEnabled = true;
        firePillarEnabled = true;
        shootLaserEnabled = true;
    }

    public void Execute()
    {
        // Once the target is dead, the boss stops deciding, checking health and counting all
        // timers, so every in-progress sequence freezes.
        if (enemyBase.TargetController.isDead)
        {
            return;
        }
        HandleBossMainLogic();
        HandleRemainingHealth();
        // Cooldowns freeze during an attack animation or a flinch, so the time between attacks
        // counts only idle time.
        if (!enemyBase.Attack && !enemyBase.Flinch)
        {
            Timers();
        }
        UnrestrictedTimers();
    }

    private void AttackEntered()
    {
        // Set before "Laser Spinning" plays, so the boss starts moving horizontally as soon as
        // that attack animation begins.
        if (hasShootWavyEyeballs)
        {
            moveWhileAttacking = true;
        }
    }

    private void AttackEnded()
    {
        // Each attack end starts a rest, during which HasFinishedAttacking is false and no
        // cooldown advances.
        Rest();
        if (hasShootWavyEyeballs)
        {
            hasShootWavyEyeballs = false;
            moveWhileAttacking = false;
        }
    }

    public void Exit()
    {
        // Removal matches by target and method, so a new delegate removes the one Enter added.
        // This needs the EvCustomEvents array that Enter created.
        enemyBase.EvEndAttack -= new System.Action(AttackEnded);
        enemyBase.EvEnterAttack -= new System.Action(AttackEntered);
        enemyBase.EvCustomEvents[0] -= new System.Action(SpawnSmallEyeballs);
        enemyBase.EvCustomEvents[1] -= new System.Action(LocatePlayer);
        enemyBase.EvCustomEvents[2] -= new System.Action(ShootEyeballs);
        enemyBase.EvCustomEvents[3] -= new System.Action(ShootWavyEyeballs);
        enemyBase.EvCustomEvents[4] -= new System.Action(SpawnEyeDropProjectiles);
        enemyBase.EvCustomEvents[5] -= new System.Action(ShootWavyDropEyeballs);
        enemyBase.EvCustomEvents[6] -= new System.Action(ShootLaserSide);
        enemyBase.EvCustomEvents[7] -= new System.Action(StopShootLaserSide);
        enemyBase.EvCustomEvents[8] -= new System.Action(SpawnFirePillarEffects);
    }

    public void OnTriggerEnter(Collider2D other)
    {

    }

    /* Handle logic for how the boss behaves
     * depending on the current attack state
     */
    private void HandleBossMainLogic()
    {
        // Compares the boss and target positions in 2D. Only the final idle branch reads it.
        float distance = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);
        // The chain runs at most one branch per frame, in priority order. An eyeball drop chain or
        // a teleport blocks every other action until it finishes.
        if (isEyeballDropping)
        {
            //do nothing
        }
        else if (isTeleporting)
        {
            //do nothing
        }
        else if (canShootLaser && HasFinishedAttacking() && laserChargingTimer <= 0 && shootLaserEnabled)
        {
            // canShootLaser stays true while the boss descends, so the laser keeps priority on
            // later frames until it reaches y <= 5 and the trigger fires.
            if (enemyBase.transform.position.y > 5.0f)
            {
                enemyBase.MoveDown();
            }
            else
            {
                enemyBase.otherAnimators[0].SetTrigger("Laser Forward");
                canShootLaser = false;
            }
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
        else if (canReposition && (!canShootLaser || !HasFinishedAttacking()))
        {
            // Unlike the other branches, this one can run during an attack or a rest. It only
            // waits when a laser is armed and the boss is free, so the boss holds still while
            // charging.
            canReposition = false;
            // The new x is random between 0 and the mirror of the current x, so the boss always
            // jumps to the opposite side or to the centre. For example, x = 6 gives
            // Random.Range(-6, 0), and x = 0 keeps 0.
            float newPositionX = 0.0f;
            if (-(enemyBase.transform.position.x) > 0.0f)
            {
                newPositionX = Random.Range(0.0f, -(enemyBase.transform.position.x));
            }
            else if (-(enemyBase.transform.position.x) < 0.0f)
            {
                newPositionX = Random.Range(-(enemyBase.transform.position.x), 0);
            }
            // A y of 4.5 is below the 4.75 threshold of the fire pillar branch, so after a
            // reposition a pending pillar attack triggers at once without moving.
            TeleportToPosition(new Vector3(newPositionX, 4.5f, 0.0f));
        }
        else if (canfirePillar && HasFinishedAttacking() && firePillarEnabled)
        {
            // The boss moves toward the target until its y drops below 4.75, and only then clears
            // the flag and triggers "Teleport".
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
            // Marks the spinning attack so that AttackEntered and AttackEnded can switch
            // horizontal-only movement on and off.
            hasShootWavyEyeballs = true;
            enemyBase.otherAnimators[0].SetTrigger("Laser Spinning");
        }
        else if (canShootWavyDropEyeballs && HasFinishedAttacking() && wavyDropEyeballsEnabled)
        {
            canShootWavyDropEyeballs = false;
            enemyBase.otherAnimators[0].SetTrigger("Wavy");
            // Makes the rest after this attack a fixed 1.5 s.
            lastIsDropWavy = true;
        }
        else if (canEyeballDrop && HasFinishedAttacking() && eyeballDropEnabled)
        {
            canEyeballDrop = false;
            // Resetting the count starts a new chain. UnrestrictedTimers re-triggers "Bounce"
            // until numberOfEyeDrops drops have spawned.
            isEyeballDropping = true;
            eyeballDropCount = 0;
            enemyBase.otherAnimators[0].SetTrigger("Bounce");
        }
        else
        {
            // When no attack is chosen, the boss keeps a distance between 8 and 12. Inside that
            // band no move call is made.
            if (moveWhileAttacking)
            {
                if (distance < 8f)
                {
                    enemyBase.AvoidTargetHorizontaly();
                }
                else if (distance > 12)
                {
                    enemyBase.MoveHorizontal();
                }
            }
            else if (!enemyBase.Attack)
            {
                if (distance < 8f)
                {
                    enemyBase.AvoidTarget();
                }
                else if (distance > 12)
                {
                    enemyBase.MoveTowardsTarget();
                }
            }
            else
            {
                //do nothing
            }
        }
    }

    private void HandleRemainingHealth()
    {
        // Health is checked only on frames when isDamaged is true. With currentHealth 0 and any
        // positive maxHealth, the percentage is 0 and the phase change runs.
        if (enemyBase.isDamaged)
        {
            float healthPercentageRemaining = 0.0f;
            float currentHealthRaw = enemyBase.currentHealth;
            float maxHealthRaw = enemyBase.maxHealth;
            healthPercentageRemaining = (currentHealthRaw / maxHealthRaw) * 100;

            if (healthPercentageRemaining <= 0.0f)
            {
                //change phase
                enemyBase.otherAnimators[0].ResetTrigger("Laser Spinning");
                enemyBase.otherAnimators[0].ResetTrigger("Bounce");
                enemyBase.otherAnimators[0].ResetTrigger("Wavy");
                enemyBase.otherAnimators[0].ResetTrigger("Laser Forward");
                enemyBase.otherAnimators[0].ResetTrigger("Teleport");
                enemyBase.otherAnimators[0].SetTrigger("Flinch");
                enemyBase.otherParticleSystems[2].Stop();
                enemyBase.otherParticleSystems[3].Stop();
                enemyBase.otherParticleSystems[0].Stop();
                enemyBase.otherParticleSystems[1].Stop();
                enemyBase.ZeroVelocity();
                enemyBase.PlayRoundRobinAudio(20);
                enemyBase.battleMusicManager.ChangePhase(2);
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    private bool HasFinishedAttacking()
    {
        // True only when the boss is neither in an attack animation nor resting. Every attack
        // branch except reposition requires it.
        if (!enemyBase.Attack && !attackRest)
        {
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

    /* After attack state ended
     * Set enemyBase rest period again
     */
    private void Rest()
    {
        // After the wavy drop attack the rest is a fixed 1.5 s on every difficulty, and
        // attackRestCooldown is ignored. lastIsDropWavy is cleared once that rest is set.
        if (lastIsDropWavy)
        {
            attackRestTimer = 1.5f;
            lastIsDropWavy = false;
        }
        else
        {
            // The normal rest is 1.5 s, 0.75 s on Heroic and 0.5 s on Nightmare.
            attackRestTimer = attackRestCooldown;
        }
        attackRest = true;
    }

    /* Timers to track certain enemyBase behaviour
     * eg attack rest and attack cooldowns
     */
    private void Timers()
    {
        // On the first frame the timer is at or below 0, both the local rest flag and
        // enemyData.attackRest are cleared.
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
        // While resting, no cooldown below advances, so the rest adds to every attack's wait.
        if (attackRest) return;

        // Each block follows the same pattern: it accumulates idle time while its flag is false,
        // then resets the timer and sets the flag. The flag stays true until HandleBossMainLogic
        // uses it. For example, firePillarCooldown 1 arms the pillars after about 1 s of idle
        // time.
        if (!canSpawnEyeball)
        {
            if (spawnEyeballTimer < spawnEyeballCooldown)
            {
                spawnEyeballTimer += Time.deltaTime;
            }
            else
            {
                spawnEyeballTimer = 0.0f;
                canSpawnEyeball = true;
            }
        }

        if (!canShootEyeball)
        {
            if (shootEyeballTimer < shootEyeballCooldown)
            {
                shootEyeballTimer += Time.deltaTime;
            }
            else
            {
                shootEyeballTimer = 0.0f;
                canShootEyeball = true;
            }
        }

        if (!canShootWavyEyeballs)
        {
            if (shootWavyEyeballsTimer < shootWavyEyeballsCooldown)
            {
                shootWavyEyeballsTimer += Time.deltaTime;
            }
            else
            {
                shootWavyEyeballsTimer = 0.0f;
                canShootWavyEyeballs = true;
            }
        }

        if (!canEyeballDrop)
        {
            if (eyeballDropTimer < eyeballDropCooldown)
            {
                eyeballDropTimer += Time.deltaTime;
            }
            else
            {
                eyeballDropTimer = 0.0f;
                canEyeballDrop = true;
            }
        }

        if (!canShootWavyDropEyeballs)
        {
            if (shootWavyDropEyeballsTimer < shootWavyDropEyeballsCooldown)
            {
                shootWavyDropEyeballsTimer += Time.deltaTime;
            }
            else
            {
                shootWavyDropEyeballsTimer = 0.0f;
                canShootWavyDropEyeballs = true;
            }
        }

        // When the cooldown elapses, the laser is armed and a 2 s charge with particles 2 and 3
        // begins at the same moment. The laser branch waits for that charge to end.
        if (!canShootLaser && shootLaserEnabled)
        {
            if (shootLaserTimer < shootLaserCooldown)
            {
                shootLaserTimer += Time.deltaTime;
            }
            else
            {
                shootLaserTimer = 0.0f;
                enemyBase.otherParticleSystems[2].Play();
                enemyBase.otherParticleSystems[3].Play();
                isChargingActive = true;
                laserChargingTimer = 2f;
                canShootLaser = true;
            }
        }

        if (!canfirePillar)
        {
            if (firePillarTimer < firePillarCooldown)
            {
                firePillarTimer += Time.deltaTime;
            }
            else
            {
                firePillarTimer = 0.0f;
                canfirePillar = true;
            }
        }

        if (!canReposition)
        {
            if (repositionTimer < repositionCooldown)
            {
                repositionTimer += Time.deltaTime;
            }
            else
            {
                repositionTimer = 0.0f;
                canReposition = true;
            }
        }
    }

    private void UnrestrictedTimers()
    {
        // These timers run even during attacks and flinches, because the sequences they drive are
        // started by animation events in the middle of an attack.
        if (eyeballShootingTimer > 0)
        {
            eyeballShootingTimer -= Time.deltaTime;
        }
        else if (!doOnceEyeballShoot)
        {
            doOnceEyeballShoot = true;
            EndShootEyeballs();
        }

        if (isSpawningWavyEyeballs)
        {
            if (wavyEyeballsDelayTimer > 0)
            {
                wavyEyeballsDelayTimer -= Time.deltaTime;
            }
            else
            {
                // Each step fires once the delay runs out and then rearms the delay. The counter
                // check ends the volley after 11 spawns and clears the drop-mode flag for the next
                // volley.
                wavyEyeballCounter++;
                if (wavyEyeballCounter < wavyEyeballsToSpawn)
                {
                    SpawnWavyEyeball();
                    wavyEyeballsDelayTimer = wavyEyeballsDelay;
                }
                else
                {
                    isDropWavyEyeballs = false;
                    isSpawningWavyEyeballs = false;
                }
            }
        }

        // This waits for the current bounce animation to end before setting "Bounce" again. With
        // numberOfEyeDrops 2, it re-triggers after the first drop and ends the chain after the
        // second, which lifts the block in HandleBossMainLogic.
        if (isEyeballDropping && !enemyBase.Attack)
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

        if (isChargingActive)
        {
            if (laserChargingTimer > 0)
            {
                laserChargingTimer -= Time.deltaTime;
            }
            else
            {
                // TeleportOut reads this flag to decide whether to restart the charge particles.
                isChargingActive = false;
            }

        }

        if (hasCastFirePillar)
        {
            if (firePillarDelayTimer > 0)
            {
                firePillarDelayTimer -= Time.deltaTime;
            }
            else
            {
                // The flag is cleared before casting, so the pillars are cast once, 1.5 s after
                // the warnings appear.
                hasCastFirePillar = false;
                CastFirePillars();
            }
        }
        // After the 0.3 s set by TeleportToPosition, TeleportOut runs exactly once, because
        // doTeleportOnce is set again first.
        if (teleportTimer > 0)
        {
            teleportTimer -= Time.deltaTime;
        }
        else if (!doTeleportOnce)
        {
            doTeleportOnce = true;
            TeleportOut();
        }
    }

    private void TeleportToPosition(Vector3 teleportPosition)
    {
        // The move is delayed, so the boss is hidden at its old position for 0.3 s, and
        // isTeleporting blocks all decisions during that time.
        newTeleportPosition = teleportPosition;
        teleportTimer = 0.3f;
        doTeleportOnce = false;
        if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
        {
            // For the Archer, every PlayerProjectile under the boss, including inactive ones, is
            // returned to the pool before the boss moves.
            PlayerProjectile[] projectiles = enemyBase.GetComponentsInChildren<PlayerProjectile>(true);
            foreach (PlayerProjectile projectile in projectiles)
            {
                projectile.DestroyPooledObject();
            }
        }
        enemyBase.SpawnDecalAtPosition("Overlord Teleport Out", enemyBase.transform.position);
        // Hiding the animator object hides the boss visuals until TeleportOut turns it back on.
        enemyBase.otherAnimators[0].gameObject.SetActive(false);
        isTeleporting = true;
        enemyBase.PlayRoundRobinAudio(16);
    }

    private void TeleportOut()
    {
        // Clearing Attack lets HasFinishedAttacking and the idle movement resume right after the
        // teleport.
        enemyBase.Attack = false;
        enemyBase.SpawnDecalAtPosition("Overlord Teleport In", newTeleportPosition);
        enemyBase.transform.position = newTeleportPosition;
        enemyBase.otherAnimators[0].gameObject.SetActive(true);
        // If a laser charge is still counting down, the charge particles are played again at the
        // new position.
        if (isChargingActive)
        {
            enemyBase.otherParticleSystems[2].Play();
            enemyBase.otherParticleSystems[3].Play();
        }

        isTeleporting = false;
        enemyBase.PlayRoundRobinAudio(17);
    }

    private void SpawnSmallEyeballs()
    {
        GameObject eyeball = enemyBase.objectPooler.GetObject("Eye Projectile Small");
        // The int overload of Random.Range excludes the maximum, so x is a whole number from -3 to
        // 2 at height 7.
        eyeball.transform.position = new Vector3(Random.Range(-3, 3), 7.0f, 0.0f);
        EnemyProjectile eyeballProjectile = eyeball.GetComponent<EnemyProjectile>();
        eyeballList.Add(eyeballProjectile);
        eyeballProjectile.enemyBase = enemyBase;
        eyeball.SetActive(true);
    }

    private void LocatePlayer()
    {
        // Every active eyeball is stopped and stops turning toward the player, and a red line is
        // drawn from it to the snapshot to show its path.
        playerPosStorage = enemyBase.Target.position;
        foreach (EnemyProjectile eyeball in eyeballList)
        {
            if (!eyeball.gameObject.activeInHierarchy) continue;
            eyeball.ZeroVelocity();
            eyeball.isProjectileRotateTowardsPlayer = false;
            GameObject lr = enemyBase.objectPooler.GetObject("Broken Line Renderer Red");
            LineRenderer lineRenderer = lr.GetComponent<LineRenderer>();
            lineRenderer.SetPosition(0, eyeball.transform.position);
            lineRenderer.SetPosition(1, playerPosStorage);
            lineRenderer.gameObject.SetActive(true);

        }
    }

    private void ShootEyeballs()
    {
        foreach (EnemyProjectile eyeball in eyeballList)
        {
            // Every listed eyeball is pushed at speed 40 toward the snapshot. Then
            // UnrestrictedTimers is armed to stop them 0.5 s later.
            eyeball.PushTowardPosition(40.0f, playerPosStorage);
        }
        doOnceEyeballShoot = false;
        eyeballShootingTimer = 0.5f;
    }

    private void EndShootEyeballs()
    {
        foreach (EnemyProjectile eyeball in eyeballList)
        {
            // This stops the eyeballs and lets them rotate toward the player again until the next
            // aim.
            eyeball.ZeroVelocity();
            eyeball.isProjectileRotateTowardsPlayer = true;
        }
    }

    private void ShootWavyEyeballs()
    {
        // Starts a volley that UnrestrictedTimers spaces out. A positive x direction selects the
        // "Curve Left" prefab in SpawnWavyEyeball.
        wavyEyeballCounter = 0;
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

    private void ShootWavyDropEyeballs()
    {
        // The flag must be set before the shared volley starts, so that every step of the volley
        // uses the drop branch.
        isDropWavyEyeballs = true;
        ShootWavyEyeballs();
    }

    private void SpawnWavyEyeball()
    {
        if (!isDropWavyEyeballs)
        {
            GameObject eyeball;
            if (wavyEyeballInitialDirection == 1)
            {
                eyeball = enemyBase.objectPooler.GetObject("Eye Projectile Curve Left");
            }
            else
            {
                eyeball = enemyBase.objectPooler.GetObject("Eye Projectile Curve");
            }

            EnemyProjectile eyeballProjectile = eyeball.GetComponent<EnemyProjectile>();
            eyeballProjectile.enemyBase = enemyBase;
            eyeball.SetActive(true);
        }
        else
        {
            // Each step spawns two variants at each of x = -12, 0 and 12 at height 24, which is
            // six projectiles per step and 66 per 11-step volley.
            Vector3[] spawnPositions = new Vector3[3];
            spawnPositions[0] = new Vector3(-12f, 24.0f, 0.0f);
            spawnPositions[1] = new Vector3(0.0f, 24.0f, 0.0f);
            spawnPositions[2] = new Vector3(12f, 24.0f, 0.0f);
            foreach (Vector3 spawnPosition in spawnPositions)
            {
                GameObject eyeball = enemyBase.objectPooler.GetObject("Eye Projectile Curve Down");
                GameObject eyeball2 = enemyBase.objectPooler.GetObject("Eye Projectile Curve Down 2");
                EnemyProjectile eyeballProjectile = eyeball.GetComponent<EnemyProjectile>();
                EnemyProjectile eyeballProjectile2 = eyeball2.GetComponent<EnemyProjectile>();
                eyeballProjectile.enemyBase = enemyBase;
                eyeballProjectile2.enemyBase = enemyBase;
                eyeballProjectile.transform.position = spawnPosition;
                eyeballProjectile2.transform.position = spawnPosition;
                eyeball.SetActive(true);
                eyeball2.SetActive(true);
            }
        }
    }

    private void SpawnEyeDropProjectiles()
    {
        int numberOfEyeballs = 0;
        int startX = 0;
        // Both patterns place 5 eyes spaced 8 apart: pattern 1 at x -18, -10, -2, 6, 14 and
        // pattern 2 at x -14, -6, 2, 10, 18, so they fill each other's gaps.
        if (isEyeballDropPattern1)
        {
            numberOfEyeballs = 5;
            startX = -18;
        }
        else
        {
            numberOfEyeballs = 5;
            startX = -14;
        }
        for (int i = 0; i < numberOfEyeballs; i++)
        {
            GameObject newEye;
            if (isEyeballDropPattern1)
            {
                newEye = enemyBase.objectPooler.GetObject("Eye Drop Projectile Large");
            }
            else
            {
                newEye = enemyBase.objectPooler.GetObject("Eye Drop Projectile Large 2");
            }

            // The eyes are positioned with localPosition and activated only after all five are
            // placed. The list is then cleared so it holds only this drop.
            newEye.transform.localPosition = new Vector3(startX, 9f, 0f);
            dropEyeballList.Add(newEye);
            startX += (4 * 2);
        }
        foreach (var drop in dropEyeballList)
        {
            drop.SetActive(true);
        }
        dropEyeballList.Clear();
        eyeballDropCount++;
        isEyeballDropPattern1 = !isEyeballDropPattern1;
    }

    private void ShootLaserSide()
    {
        // Changes over from the charge particles (2 and 3) to the beam particles (0 and 1) and
        // ends the charge early.
        enemyBase.otherParticleSystems[2].Stop();
        enemyBase.otherParticleSystems[3].Stop();
        isChargingActive = false;
        enemyBase.otherParticleSystems[0].Play();
        enemyBase.otherParticleSystems[1].Play();
        isLasersActive = true;
    }

    private void StopShootLaserSide()
    {
        enemyBase.otherParticleSystems[0].Stop();
        enemyBase.otherParticleSystems[1].Stop();
        isLasersActive = false;
    }

    private void SpawnFirePillarEffects()
    {
        // Ten slots sit at x = -18 + 4i. Gap 1 falls in slots 0 to 3 and gap 2 in slots 5 to 8,
        // because the int range excludes the maximum. Gap 3 is redrawn until it differs from both.
        int startX = -18;
        int nullSpawn1 = Random.Range(0, 4);
        int nullSpawn2 = Random.Range(5, 9);
        int nullSpawn3 = Random.Range(0, 9);
        int nullSpawn4 = Random.Range(0, 9);
        for (; nullSpawn3 == nullSpawn1 || nullSpawn3 == nullSpawn2; nullSpawn3 = Random.Range(0, 9)) { }
        // Only on Novice is a fourth distinct gap drawn and used, which gives 6 pillars instead of
        // 7. Slot 9 (x = 18) is never a gap.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Novice)
        {
            for (; nullSpawn4 == nullSpawn1 || nullSpawn4 == nullSpawn2 || nullSpawn4 == nullSpawn3; nullSpawn4 = Random.Range(0, 9)) { }
        }
        for (int i = 0; i < 10; i++)
        {
            // For example, gaps 2, 6 and 4 leave x = -10, 6 and -2 empty. startX still advances
            // for skipped slots so that every slot keeps its position.
            if (i == nullSpawn1 || i == nullSpawn2 || i == nullSpawn3 || (i == nullSpawn4 && GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Novice))
            {
                startX += 4;
            }
            else
            {
                GameObject newPillar = enemyBase.objectPooler.GetObject("Overlord Pillar Effect");
                newPillar.transform.position = new Vector3(startX, 0.0f, 0.0f);
                firePillarObjects.Add(newPillar);
                newPillar.SetActive(true);
                startX += 4;
            }
        }
        // Players get 1.5 s of warning before UnrestrictedTimers calls CastFirePillars.
        firePillarDelayTimer = 1.5f;
        hasCastFirePillar = true;
    }

    private void CastFirePillars()
    {
        foreach (var firePillar in firePillarObjects)
        {
            GameObject newPillar = enemyBase.objectPooler.GetObject("Overlord Pillar");
            EnemyProjectile newPillarProjectile = newPillar.GetComponent<EnemyProjectile>();
            newPillarProjectile.enemyBase = enemyBase;
            // Each pillar takes only the x of its warning effect and is placed at a fixed height
            // of -1.48.
            newPillar.transform.position = new Vector3(firePillar.transform.position.x, -1.48f, 0.0f);
            newPillar.SetActive(true);
        }
        firePillarObjects.Clear();
    }

    private void StartEyeballRain()
    {
    }

    private void SpawnEyeballRainObject()
    {
        // Picks a random force, with x from 6 to 12 and y from 8 to 15, and applies it to a pooled
        // "Eyeball Rain Small" after activating it. Its position is not set here.
        float minSpawnX = 6.0f;
        float maxSpawnX = 12.0f;
        float minSpawnY = 8.0f;
        float maxSpawnY = 15.0f;

        float spawnX = Random.Range(minSpawnX, maxSpawnX);
        float spawnY = Random.Range(minSpawnY, maxSpawnY);


        GameObject pillar = enemyBase.objectPooler.GetObject("Eyeball Rain Small");
        EnemyProjectile pillarProjectile = pillar.GetComponent<EnemyProjectile>();
        pillarProjectile.enemyBase = enemyBase;
        pillar.SetActive(true);
        pillarProjectile.PushUsingForce(spawnX, spawnY);
    }
}
