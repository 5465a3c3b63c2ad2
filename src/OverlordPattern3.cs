/*
 * Runs one boss phase as a state. Enter links animation events to the spawn methods here and sets
 * cooldowns by difficulty. Execute is polled each frame, and Exit unlinks the same events. Each
 * frame HandleBossMainLogic starts at most one ready attack in a fixed priority, either by setting
 * an animator trigger or by starting a short teleport, and the animation's custom events then call
 * back into the spawn methods. Timers refills the per-attack ready flags only while the boss is
 * idle and not resting, while UnrestrictedTimers always advances the teleport, pillar delay,
 * eyeball shot and eyeball rain sequences.
 */
using System.Collections.Generic;
using UnityEngine;

public class OverlordPattern3 : IEnemyState
{
    private EnemyBase enemyBase;
    /// <summary>
    /// True from the end of an attack until attackRestTimer runs out; while set, no attack may
    /// start and no cooldown advances.
    /// </summary>
    private bool attackRest;
    /// <summary>
    /// Default rest after each attack, lowered to 0.75 on Heroic and 0.5 on Nightmare in Enter.
    /// </summary>
    private float attackRestCooldown = 1.5f;
    private float attackRestTimer;
    private bool canSpawnEyeball;
    private float spawnEyeballTimer;
    private float spawnEyeballCooldown = 9999f;
    private bool spawnEyeballEnabled;
    private bool canShootEyeball;
    private float shootEyeballTimer;
    private float shootEyeballCooldown = 9999f;
    private bool shootEyeballEnabled;
    /// <summary>
    /// Counts down the 0.5 s burst started by ShootEyeballs; when it reaches zero,
    /// doOnceEyeballShoot lets EndShootEyeballs run once.
    /// </summary>
    private float eyeballShootingTimer;
    private bool doOnceEyeballShoot;
    private bool doOnceLocatePlayer;
    private bool canfirePillar;
    private float firePillarTimer;
    private float firePillarCooldown = 1.3f;
    /// <summary>
    /// Marker effects placed by SpawnFirePillarEffects, whose x positions CastFirePillars reads
    /// before clearing the list.
    /// </summary>
    private List<GameObject> firePillarObjects;
    private bool hasCastFirePillar;
    private float firePillarDelayTimer;
    private bool firePillarEnabled;
    private float repositionTimer;
    private float repositionCooldown = 2f;
    private bool canReposition;
    private float teleportTimer;
    /// <summary>
    /// True means no teleport is pending; TeleportToPosition clears it and UnrestrictedTimers sets
    /// it again when it calls TeleportOut.
    /// </summary>
    private bool doTeleportOnce = true;
    private Vector3 newTeleportPosition;
    private bool isTeleporting;
    private bool canEyeballRain;
    private bool isEyeballRain;
    private float eyeballRainTimer;
    private float eyeballRainCooldown = 3f;
    private float eyeballRainDelayTimer;
    private float eyeballRainDelayValue = 0.2f;
    private bool isEyeballRaining;
    private int eyeballRainCount;
    private bool canDropGiantEyeball;
    private float dropGiantEyeballTimer;
    private float dropGiantEyeballCooldown = 1.2f;
    /// <summary>
    /// Set before the teleport to the player's x so that TeleportOut fires the Giant Eyeball
    /// trigger on arrival.
    /// </summary>
    private bool castDropGiantEyeball;
    private bool canEyeballSides;
    private float eyeballSidesTimer;
    private float eyeballSidesCooldown = 2f;
    /// <summary>
    /// False until the first TeleportOut; it selects which of the two body animators is hidden,
    /// triggered or shown.
    /// </summary>
    private bool doPattern3Init;
    /// <summary>
    /// Alternates on each SpawnEyeballSides call to switch between the two side layouts.
    /// </summary>
    private bool isFirstCast = true;

    /// <summary>
    /// Small eyeballs spawned by event 0, which LocatePlayer, ShootEyeballs and EndShootEyeballs
    /// act on as a group.
    /// </summary>
    private List<EnemyProjectile> eyeballList;
    private List<EnemyProjectile> eyeballFromSeaList;
    private List<float> eyeballFromSeaSpeedList;
    /// <summary>
    /// Player position captured by LocatePlayer, so the telegraph lines and the shot aim at the
    /// same point even if the player moves.
    /// </summary>
    private Vector3 playerPosStorage;

    public void Enter(EnemyBase enemyBase)
    {
        // The lists are created here, not at declaration, so each entry into the state starts with
        // empty lists.
        eyeballList = new List<EnemyProjectile>();
        firePillarObjects = new List<GameObject>();
        eyeballFromSeaList = new List<EnemyProjectile>();

        this.enemyBase = enemyBase;

        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;

        // A new 15-slot array replaces whatever was there, so only the handlers below are bound to
        // it. Slot numbers must match the custom event indices that the animations fire, and slots
        // 3 to 7 stay empty.
        enemyBase.EvCustomEvents = new System.Action[15];
        enemyBase.EvCustomEvents[0] += SpawnSmallEyeballs;
        enemyBase.EvCustomEvents[1] += LocatePlayer;
        enemyBase.EvCustomEvents[2] += ShootEyeballs;
        enemyBase.EvCustomEvents[8] += SpawnFirePillarEffects;
        enemyBase.EvCustomEvents[9] += StartEyeballRain;
        enemyBase.EvCustomEvents[10] += StopEyeballRain;
        enemyBase.EvCustomEvents[11] += SpawnGiantEyeball;
        enemyBase.EvCustomEvents[12] += SpawnShockwavesAtPosition;
        enemyBase.EvCustomEvents[13] += SpawnEyeballSides;
        enemyBase.EvCustomEvents[14] += EndSpawnEyeballSides;

        float attackRestDecrease = 0f;
        float repositionCooldownDecrease = 0f;

        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            attackRestCooldown = 0.75f;
            firePillarCooldown = 1f;
            repositionCooldown = 1.2f;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            attackRestCooldown = 0.5f;
            firePillarCooldown = 0.6f;
            repositionCooldown = 0.8f;
        }

        enemyBase.disableFlip = true;
        // Flips once if the boss faces right (x == 1), so it enters facing left; disableFlip then
        // keeps that facing.
        if (enemyBase.GetDirection().x == 1f)
        {
            enemyBase.DoFlip();
        }

        // Rain starts ready while the other attacks start on cooldown, so the first action is
        // always the eyeball-rain teleport.
        canEyeballRain = true;
    }

    public void Execute()
    {
        // Stops all logic and timers once the player is dead, so the boss freezes in place.
        if (enemyBase.TargetController.isDead)
            return;

        HandleBossMainLogic();
        HandleRemainingHealth();

        // Cooldowns pause during attacks and flinches, but UnrestrictedTimers still runs so
        // teleports, pillar delays and rain finish mid-attack.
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
    /// Called when an attack animation ends; it starts the rest period that HasFinishedAttacking
    /// and Timers wait on.
    /// </summary>
    private void AttackEnded()
    {
        Rest();
    }

    public void Exit()
    {
        // Every subscription here mirrors one made in Enter; leaving one out would keep this
        // state's handlers running after a state change.
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;

        enemyBase.EvCustomEvents[0] -= SpawnSmallEyeballs;
        enemyBase.EvCustomEvents[1] -= LocatePlayer;
        enemyBase.EvCustomEvents[2] -= ShootEyeballs;
        enemyBase.EvCustomEvents[8] -= SpawnFirePillarEffects;
        enemyBase.EvCustomEvents[9] -= StartEyeballRain;
        enemyBase.EvCustomEvents[10] -= StopEyeballRain;
        enemyBase.EvCustomEvents[11] -= SpawnGiantEyeball;
        enemyBase.EvCustomEvents[12] -= SpawnShockwavesAtPosition;
        enemyBase.EvCustomEvents[13] -= SpawnEyeballSides;
        enemyBase.EvCustomEvents[14] -= EndSpawnEyeballSides;
    }

    public void OnTriggerEnter(Collider2D other)
    {

    }

    private void HandleBossMainLogic()
    {
        // Computed before the early return but only used for the movement branch at the end.
        float distanceFromPlayer = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        // While a teleport is in flight or rain is falling, no new attack is chosen and the boss
        // does not move.
        if (isTeleporting || isEyeballRaining)
            return;

        // The else-if chain sets the priority: twin eyeballs, then rain, then fire pillar, then
        // giant eyeball, then movement. At most one branch runs per frame, and each clears its own
        // ready flag so it cannot repeat until its cooldown refills.
        if (canEyeballSides && HasFinishedAttacking())
        {
            canEyeballSides = false;
            enemyBase.otherAnimators[1].SetTrigger("Twin Eyeballs");
        }
        else if (canEyeballRain && HasFinishedAttacking())
        {
            canEyeballRain = false;
            // Rain teleports to the arena's top centre first; the Summon Eyeball Rain trigger is
            // set later by TeleportOut when isEyeballRain is true.
            TeleportToPosition(new Vector3(0f, 5f, 0f));
            isEyeballRain = true;
        }
        else if (canfirePillar && HasFinishedAttacking() && firePillarEnabled)
        {
            canfirePillar = false;
            // Uses the second body animator once the first teleport has switched the boss to it.
            enemyBase.otherAnimators[doPattern3Init ? 1 : 0].SetTrigger("Flame Pillar");
        }
        else if (canDropGiantEyeball && HasFinishedAttacking())
        {
            canDropGiantEyeball = false;
            castDropGiantEyeball = true;
            // Teleports above the player's current x, so the giant eyeball spawned later falls at
            // that column.
            TeleportToPosition(new Vector3(enemyBase.Target.position.x, 5f, 0f));
        }
        else if (!enemyBase.Attack)
        {
            // Moves only when higher than y = 5. It backs away inside 8 units, closes in beyond
            // 12, and holds still between them.
            if (enemyBase.transform.position.y > 5f)
            {
                if (distanceFromPlayer < 8f)
                {
                    enemyBase.AvoidTarget();
                }
                else if (distanceFromPlayer > 12f)
                {
                    enemyBase.MoveTowardsTarget();
                }
            }
        }
    }

    private void HandleRemainingHealth()
    {
        if (enemyBase.isDamaged)
        {
            float percentageHealth = 0f;
            float currentHealth = enemyBase.currentHealth;
            float maxHealth = enemyBase.maxHealth;

            // For example, 0 of 500 health gives 0 %, which enters the branch below; any positive
            // health skips it.
            percentageHealth = currentHealth / maxHealth * 100;

            if (percentageHealth <= 0f)
            {
                // Clears every attack trigger that may be queued so none plays after the Flinch,
                // then stops the boss and moves the music and battle UI to the next phase.
                enemyBase.otherAnimators[1].ResetTrigger("Summon Eyeball Rain");
                enemyBase.otherAnimators[1].ResetTrigger("Giant Eyeball");
                enemyBase.otherAnimators[1].ResetTrigger("Twin Eyeballs");
                enemyBase.otherAnimators[1].ResetTrigger("Flame Pillar");
                enemyBase.otherAnimators[1].ResetTrigger("Initial Eyeball Sea");
                enemyBase.otherAnimators[1].SetTrigger("Flinch");
                enemyBase.ZeroVelocity();
                enemyBase.PlayRoundRobinAudio(20);
                enemyBase.battleMusicManager.ChangePhase(3);
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    private void Timers()
    {
        if (attackRest)
        {
            if (attackRestTimer > 0f)
            {
                attackRestTimer -= Time.deltaTime;
            }
            else
            {
                // The local flag and enemyData.attackRest are cleared together so other code
                // reading enemyData sees the rest end at the same time.
                attackRest = false;
                enemyBase.enemyData.attackRest = false;
            }
        }

        // During rest, none of the cooldowns below advance, so rest time is added to every
        // attack's wait.
        if (attackRest)
            return;
        #region Phase2

        // Each block below follows one pattern: while the ready flag is false, add frame time
        // until the cooldown is reached, then reset the timer and set the flag.
        // HandleBossMainLogic clears the flag again when it uses the attack.
        if (!canSpawnEyeball)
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

        if (!canShootEyeball)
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

        if (!canfirePillar)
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

        if (!canReposition)
        {
            if (!isTeleporting || doPattern3Init)      //do not run if still teleporting, until the teleport ends before executing the teleport cd timer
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
        }

        if (!canEyeballRain)
        {
            if (eyeballRainTimer < eyeballRainCooldown)
            {
                eyeballRainTimer += Time.deltaTime;
            }
            else
            {
                eyeballRainTimer = 0f;
                canEyeballRain = true;
            }
        }

        if (!canDropGiantEyeball)
        {
            if (dropGiantEyeballTimer < dropGiantEyeballCooldown)
            {
                dropGiantEyeballTimer += Time.deltaTime;
            }
            else
            {
                // The timer restarts at 1 instead of 0, so after the first use each later wait
                // needs only about 0.2 s (1.2 − 1) of unpaused time.
                dropGiantEyeballTimer = 1f;
                canDropGiantEyeball = true;
            }
        }

        if (!canEyeballSides)
        {
            if (eyeballSidesTimer < eyeballSidesCooldown)
            {
                eyeballSidesTimer += Time.deltaTime;
            }
            else
            {
                eyeballSidesTimer = 0f;
                canEyeballSides = true;
            }
        }
        #endregion Phase2
    }

    private void UnrestrictedTimers()
    {
        #region Phase2 

        // On the first frame this timer is already zero and eyeballList is empty, so the single
        // EndShootEyeballs call does nothing.
        if (eyeballShootingTimer > 0f)
        {
            eyeballShootingTimer -= Time.deltaTime;
        }
        else
        {
            if (!doOnceEyeballShoot)
            {
                doOnceEyeballShoot = true;
                EndShootEyeballs();
            }
        }

        // Runs out the 1.5 s delay set by SpawnFirePillarEffects, giving the player time to read
        // the markers before the pillars appear.
        if (hasCastFirePillar)
        {
            if (firePillarDelayTimer > 0f)
            {
                firePillarDelayTimer -= Time.deltaTime;
            }
            else
            {
                hasCastFirePillar = false;
                CastFirePillars();
            }
        }

        // After the 0.3 s set by TeleportToPosition, TeleportOut runs once; doTeleportOnce stops
        // it from repeating on later frames.
        if (teleportTimer > 0f)
        {
            teleportTimer -= Time.deltaTime;
        }
        else if (!doTeleportOnce)
        {
            doTeleportOnce = true;
            TeleportOut();
        }

        if (isEyeballRaining)
        {
            // Spawns one rain eyeball every eyeballRainDelayValue (0.2 s) until event 10 clears
            // isEyeballRaining, which is about five per second.
            if (eyeballRainDelayTimer > 0f)
            {
                eyeballRainDelayTimer -= Time.deltaTime;
            }
            else
            {
                SpawnEyeballRainObject();
                eyeballRainDelayTimer = eyeballRainDelayValue;
            }
        }
        #endregion Phase2
    }

    private bool HasFinishedAttacking()
    {
        // The boss counts as free only when it is not in an attack and not resting after one.
        if (!enemyBase.Attack && !attackRest)
        {
            return true;
        }

        return false;
    }

    private void MoveTowards()
    {
        // Moves horizontally and sets the walk animator flags for forward walking.
        enemyBase.MoveHorizontal();
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        enemyBase.MyAnim.SetBool("IsWalking", true);

    }
    // Resets the timer and put bool to attackRest on exit
    private void Rest()
    {
        // AttackEnded calls this, and Timers counts attackRestTimer down to end the rest.
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

    private void TeleportToPosition(Vector3 teleportPosition)
    {
        newTeleportPosition = teleportPosition;
        // The boss reappears after 0.3 s, when UnrestrictedTimers calls TeleportOut.
        teleportTimer = 0.3f;
        doTeleportOnce = false;

        // For the Archer, player projectiles held as children of the boss are returned to their
        // pool so they do not travel with it to the new position.
        if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
        {
            PlayerProjectile[] playerProjectileList = enemyBase.GetComponentsInChildren<PlayerProjectile>(true);

            foreach (PlayerProjectile playerProjectile in playerProjectileList)
            {
                playerProjectile.DestroyPooledObject();
            }
        }

        enemyBase.SpawnDecalAtPosition("Overlord Teleport Out", enemyBase.transform.position);

        // Hides whichever body animator is active at this point: the first one before phase-3
        // init, the second one after it.
        if (!doPattern3Init)
        {
            enemyBase.otherAnimators[0].gameObject.SetActive(false);
        }
        else
        {
            enemyBase.otherAnimators[1].gameObject.SetActive(false);
        }

        isTeleporting = true;
        enemyBase.PlayRoundRobinAudio(16);
    }

    private void TeleportOut()
    {
        // Clears the attack flag so HasFinishedAttacking is not blocked after the move.
        enemyBase.Attack = false;
        enemyBase.SpawnDecalAtPosition("Overlord Teleport In", newTeleportPosition);
        enemyBase.transform.position = newTeleportPosition;

        enemyBase.otherAnimators[0].gameObject.SetActive(false);
        // From here on the second body animator is the visible one, whichever was used before.
        enemyBase.otherAnimators[1].gameObject.SetActive(true);

        if (!doPattern3Init)
        {
            doPattern3Init = true;
        }

        // Attack triggers set before teleporting are held back until arrival, so the attack plays
        // at the new position.
        if (castDropGiantEyeball)
        {
            castDropGiantEyeball = false;
            enemyBase.otherAnimators[1].SetTrigger("Giant Eyeball");
        }

        if (isEyeballRain)
        {
            isEyeballRain = false;
            enemyBase.otherAnimators[1].SetTrigger("Summon Eyeball Rain");
        }

        isTeleporting = false;
        enemyBase.PlayRoundRobinAudio(17);
    }

    private void SpawnSmallEyeballs()
    {
        GameObject currentObject = enemyBase.objectPooler.GetObject("Eye Projectile Small");
        // The integer Random.Range excludes its upper bound, so x is a whole number from -3 to 2.
        currentObject.transform.position = new Vector3(Random.Range(-3, 3), 7f, 0f);
        EnemyProjectile currentProjectile = currentObject.GetComponent<EnemyProjectile>();
        eyeballList.Add(currentProjectile);
        currentProjectile.enemyBase = enemyBase;

        currentObject.SetActive(true);
    }

    private void LocatePlayer()
    {
        // Captures the target once so the lines drawn here and the later shot in ShootEyeballs use
        // the same point.
        playerPosStorage = enemyBase.Target.position;

        foreach (EnemyProjectile ep in eyeballList)
        {
            // Inactive eyeballs are skipped so no telegraph line is drawn for one that is no
            // longer in play.
            if (!ep.gameObject.activeInHierarchy)
                continue;

            ep.ZeroVelocity();
            ep.isProjectileRotateTowardsPlayer = false;

            GameObject lr = enemyBase.objectPooler.GetObject("Broken Line Renderer Red");
            LineRenderer lrComponent = lr.GetComponent<LineRenderer>();
            lrComponent.SetPosition(0, ep.transform.position);
            lrComponent.SetPosition(1, playerPosStorage);
            lrComponent.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Called by event 2 after LocatePlayer. It sends every listed eyeball toward the stored point
    /// at speed 40, and after 0.5 s EndShootEyeballs stops them again.
    /// </summary>
    private void ShootEyeballs()
    {
        foreach (EnemyProjectile ep in eyeballList)
        {
            ep.PushTowardPosition(40f, playerPosStorage);
        }
        doOnceEyeballShoot = false;
        eyeballShootingTimer = 0.5f;
    }

    private void EndShootEyeballs()
    {
        // Stops each eyeball and lets it turn toward the player again, ready for the next
        // locate-and-shoot cycle.
        foreach (EnemyProjectile ep in eyeballList)
        {
            ep.ZeroVelocity();
            ep.isProjectileRotateTowardsPlayer = true;
        }
    }

    /// <summary>
    /// Places up to ten pillar markers 4 units apart at x = -18, -14, …, 18, leaving gaps at random
    /// slots. Skips 0 (0–3), 1 (5–8) and 2 (0–8, different from both) are used on every difficulty,
    /// and Nightmare adds skip 3, giving 7 pillars or 6. For example, skips 2, 4 and 6 leave
    /// markers at -18, -14, -6, 2, 10, 14 and 18.
    /// </summary>
    private void SpawnFirePillarEffects()
    {
        int xPos = -18;

        int hardModeSkip0 = Random.Range(0, 4);
        int hardModeSkip1 = Random.Range(5, 9);

        int nightmareModeSkip2 = Random.Range(0, 9);
        int nightmareModeSkip3 = Random.Range(0, 9);
        // Rerolls until skip 2 differs from both other skips, so there are always three different
        // gaps.
        while (nightmareModeSkip2 == hardModeSkip0 || nightmareModeSkip2 == hardModeSkip1)
        {
            nightmareModeSkip2 = Random.Range(0, 9);
        }

        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            while (nightmareModeSkip3 == hardModeSkip0 || nightmareModeSkip3 == hardModeSkip1 || nightmareModeSkip3 == nightmareModeSkip2)
            {
                nightmareModeSkip3 = Random.Range(0, 9);
            }
        }

        for (int i = 0; i < 10; i++)
        {
            // Slot 9 (x = 18) can never be skipped, because every random range excludes 9.
            if (i == hardModeSkip0 || i == hardModeSkip1 || i == nightmareModeSkip2 || (i == nightmareModeSkip3 && GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare))
            {
                xPos += 4;
            }
            else
            {
                GameObject currentObject = enemyBase.objectPooler.GetObject("Overlord Pillar Effect");
                currentObject.transform.position = new Vector3(xPos, 0f, 0f);

                firePillarObjects.Add(currentObject);

                currentObject.SetActive(true);

                xPos += 4;
            }
        }

        // CastFirePillars runs once UnrestrictedTimers has counted this 1.5 s delay down.
        firePillarDelayTimer = 1.5f;
        hasCastFirePillar = true;
    }

    private void CastFirePillars()
    {
        // Each pillar takes its x from a marker and uses a fixed ground height of -1.48. Clearing
        // the list afterwards stops the next cast from reusing old markers.
        foreach (GameObject firePillarObj in firePillarObjects)
        {
            GameObject currentObject = enemyBase.objectPooler.GetObject("Overlord Pillar");
            EnemyProjectile currentProjectile = currentObject.GetComponent<EnemyProjectile>();
            currentProjectile.enemyBase = enemyBase;
            currentObject.transform.position = new Vector3(firePillarObj.transform.position.x, -1.48f, 0f);

            currentObject.SetActive(true);
        }

        firePillarObjects.Clear();
    }

    /// <summary>
    /// Bound to event 9; the first rain eyeball appears after one delay interval rather than at
    /// once.
    /// </summary>
    private void StartEyeballRain()
    {
        eyeballRainDelayTimer = eyeballRainDelayValue;
        isEyeballRaining = true;
    }

    private void StopEyeballRain()
    {
        isEyeballRaining = false;
    }

    private void SpawnEyeballRainObject()
    {
        // Each drop is launched with random sideways force from -15 to 15 and upward force from 14
        // to 25, so it spreads in an arc from the boss.
        float forceXmin = -15f;
        float forceXmax = 15f;
        float forceYmin = 14f;
        float forceYmax = 25f;

        float forceX = Random.Range(forceXmin, forceXmax);
        float forceY = Random.Range(forceYmin, forceYmax);

        GameObject currentObject = enemyBase.objectPooler.GetObject("Eyeball Rain Small");
        EnemyProjectile currentProjectile = currentObject.GetComponent<EnemyProjectile>();
        currentProjectile.enemyBase = enemyBase;
        currentObject.transform.position = enemyBase.transform.position;

        currentObject.SetActive(true);

        currentProjectile.PushUsingForce(forceX, forceY);
    }

    private void SpawnGiantEyeball()
    {
        GameObject currentObject = enemyBase.objectPooler.GetObject("Eye Drop Projectile Giant");
        // Spawns at y = 9 above the boss, which teleported to the player's x before this attack.
        currentObject.transform.position = new Vector3(enemyBase.transform.position.x, 9f, 0f);
        currentObject.SetActive(true);
    }

    /// <summary>
    /// Bound to event 12. It shakes the camera and sends one shockwave right and one left from
    /// under the boss at y = 0.3, both using the boss's current damage.
    /// </summary>
    private void SpawnShockwavesAtPosition()
    {
        enemyBase.MediumShake();
        GameObject currentObjectR = enemyBase.objectPooler.GetObject("Overlord_Shockwave");
        GameObject currentObjectL = enemyBase.objectPooler.GetObject("Overlord_Shockwave");
        EnemyProjectile currentProjectileR = currentObjectR.GetComponent<EnemyProjectile>();
        EnemyProjectile currentProjectileL = currentObjectL.GetComponent<EnemyProjectile>();

        currentProjectileR.InitializeProjectile(enemyBase.GetDamage(), new Vector2(1f, 0f));
        currentProjectileL.InitializeProjectile(enemyBase.GetDamage(), new Vector2(-1f, 0f));
        currentProjectileR.InitializeProjectileSpeed(new Vector2(0.23f, 0f));
        currentProjectileL.InitializeProjectileSpeed(new Vector2(0.23f, 0f));
        currentObjectR.transform.position = new Vector3(enemyBase.transform.position.x, 0.3f, 0f);
        currentObjectL.transform.position = new Vector3(enemyBase.transform.position.x, 0.3f, 0f);

        currentObjectR.SetActive(true);
        currentObjectL.SetActive(true);
    }

    private void SpawnEyeballSides()
    {
        // Hides the first two extra objects for the length of the attack; EndSpawnEyeballSides,
        // bound to event 14, shows them again.
        enemyBase.otherGameObjects[0].SetActive(false);
        enemyBase.otherGameObjects[1].SetActive(false);

        GameObject currentObjectLeft = enemyBase.objectPooler.GetObject("Eye Sides L");
        GameObject currentObjectRight = enemyBase.objectPooler.GetObject("Eye Sides R");

        // On the first cast both sides spawn low at y = 1. On the next cast the right one spawns
        // high at y = 5.5, and the two layouts then alternate.
        if (isFirstCast)
        {
            currentObjectLeft.transform.position = new Vector3(-12f, 1f, 0f);
            currentObjectRight.transform.position = new Vector3(12f, 1f, 0f);
        }
        else
        {
            currentObjectLeft.transform.position = new Vector3(-12f, 1f, 0f);
            currentObjectRight.transform.position = new Vector3(12f, 5.5f, 0f);
        }

        currentObjectLeft.SetActive(true);
        currentObjectRight.SetActive(true);

        isFirstCast = !isFirstCast;
    }

    private void EndSpawnEyeballSides()
    {
        enemyBase.otherGameObjects[0].SetActive(true);
        enemyBase.otherGameObjects[1].SetActive(true);
    }
}
