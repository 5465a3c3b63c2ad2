/*
 * Runs the Overlord boss's fourth attack pattern as a per-frame enemy state. Enter subscribes
 * handlers to enemyBase.EvCustomEvents, applies difficulty cooldowns and teleports the boss to (0,
 * 20, 20). Execute then drives everything. The first arrival starts waves of eyeballs that rise
 * from the sea, and a charged giant laser fires after the last wave. From then on,
 * HandleBossMainLogic picks one ready attack per frame by a fixed priority, Timers refills each
 * attack's ready flag after its cooldown, and the EvCustomEvents handlers do the spawning.
 * Teleports take two steps: TeleportToPosition hides the boss and starts a 0.3 s timer, and
 * TeleportOut moves it and plays whichever attack flag was pending.
 */
using System.Collections.Generic;
using UnityEngine;
using DG;
using DG.Tweening;
using System;

public class OverlordPattern4 : IEnemyState
{
    private EnemyBase enemyBase;

    //Cooldown
    float attackRestCooldown = 1.5f;
    /// <summary>
    /// At 9999 seconds these two cooldowns need that much unpaused Timers time before
    /// canSpawnEyeball or canShootEyeball turn true. SpawnSmallEyeballs, LocatePlayer and
    /// ShootEyeballs are run through EvCustomEvents, not through these flags.
    /// </summary>
    float spawnEyeballCooldown = 9999f;
    float shootEyeballCooldown = 9999f;
    float firePillarCooldown = 1.3f;
    float repositionCooldown = 2f;

    //Conditions
    bool attackRest;
    bool canSpawnEyeball, spawnEyeballEnabled;
    bool canShootEyeball, shootEyeballEnabled;
    bool doOnceEyeballShoot;
    bool doOnceLocatePlayer;
    bool canfirePillar;


    //Async
    bool hasCastFirePillar;
    bool firePillarEnabled;
    bool doTeleportOnce = true;


    bool canReposition;
    bool isTeleporting;
    bool canEyeballRain;
    bool isEyeballRain;
    /// <summary>
    /// Set by StartEyeballRain and cleared by StopEyeballRain. While it is true,
    /// HandleBossMainLogic starts no other attack and UnrestrictedTimers spawns one rain projectile
    /// every eyeballRainDelayValue seconds.
    /// </summary>
    bool isEyeballRaining; //netong Bool na to eh pang highlight lang na bago magtreating sa Eyeballs yung update logic muna kasi kailangan ng delay and hindi kayang pumasok sa loop ng treat, nagiging inactive kasi yung Enemy prematurely
    int eyeballRainCount;
    bool canDropGiantEyeball;
    bool castDropGiantEyeball;

    bool canEyeballSides;

    /// <summary>
    /// Flipped after each SpawnEyeballSides call, so the right eye alternates between height 1 and
    /// 5.5.
    /// </summary>
    bool isFirstCast = true;

    bool isInitialSummonEyeballsFromSea;
    float initialEyeballsFromSeaIntervalTimer;
    float initialEyeballsFromSeaIntervalCooldown = 4f;
    int eyeballsFromSeaSpawnAmount = 5;
    float initialEyeballSeaInbetweenTimer; //This is the downtime inbetween waves or from initial sea attack to laser 
    bool hasFinishedEyeballSeaMovement;
    /// <summary>
    /// Holds the 0.3 s pause between the end of a wave's rise and ActivateEyeballsFromSea. The
    /// initial wave interval does not advance while this is above zero.
    /// </summary>
    float finishedEyeballSeaMovementTimer;
    bool canSummonEyeballsFromSea;
    float summonEyeballsFromSeaTimer;
    float summonEyeballsFromSeaCooldown = 2.5f;
    float eyeballsFromSeaMovementTimer;
    bool hasSpawnedEyeballsFromSea;
    //Phase based variables
    int initialPhase4EyeballSeaWavesCounter;
    /// <summary>
    /// The counter starts at 0 and is checked before it is incremented, so six waves spawn in all:
    /// five raise the counter to 5, and the sixth takes the branch that starts the giant laser.
    /// </summary>
    int initialPhase4EyeballSeaWaves = 5;
    bool initialPhase4WavesDone = false;

    //Giant Laser Charging
    bool canShootGiantLaser;
    float giantLaserTimer;
    float giantLaserCooldown = 3f;
    bool isGiantLasering;
    bool giantLaserIsCharging;
    bool giantLaserIsShooting;
    float giantLaserChargingTimer;
    float giantLaserShootingTimer;

    //TEMPORARY
    bool doPattern4Init;
    /// <summary>
    /// Makes only the first StartGiantLaser charge last 5 s; every later charge lasts 2 s.
    /// </summary>
    bool doOnceAddDelayAfterSpawnSea;


    //Timers
    float attackRestTimer;
    float spawnEyeballTimer;
    float shootEyeballTimer;
    float eyeballShootingTimer;
    float firePillarTimer;
    float firePillarDelayTimer;
    float repositionTimer;
    float teleportTimer;
    float eyeballRainCooldown = 3f;
    float eyeballRainTimer;
    float eyeballRainDelayValue = 0.2f;
    float eyeballRainDelayTimer;
    float dropGiantEyeballCooldown = 1.2f;
    float dropGiantEyeballTimer;
    float eyeballSidesCooldown = 2f;
    float eyeballSidesTimer;

    //Teleport
    private Vector3 newTeleportPosition;
    

    //LIST OF OBJECTS
    List<EnemyProjectile> eyeballList;
    /// <summary>
    /// Parallel lists: SpawnEyeballsFromSea adds one projectile and one speed per step, so index i
    /// in both refers to the same eyeball. Neither list is cleared in this class.
    /// </summary>
    List<EnemyProjectile> eyeballFromSeaList;
    List<float> eyeballFromSeaSpeedList;
    List<GameObject> firePillarObjects;

    //STORAGE
    Vector3 playerPosStorage;

    public void Enter(EnemyBase enemyBase)
    {
        eyeballList = new List<EnemyProjectile>();
        firePillarObjects = new List<GameObject>();
        eyeballFromSeaList = new List<EnemyProjectile>();
        eyeballFromSeaSpeedList = new List<float>();

        this.enemyBase = enemyBase;
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;
        // Assigning a fresh 15-slot array drops any handlers held in the previous array before
        // this state subscribes its own; slots 3 to 7 stay empty.
        enemyBase.EvCustomEvents = new Action[15];
        enemyBase.EvCustomEvents[0] += SpawnSmallEyeballs; //Misc Event 1
        enemyBase.EvCustomEvents[1] += LocatePlayer; //Misc Event 2
        enemyBase.EvCustomEvents[2] += ShootEyeballs; //Misc Event 3
        enemyBase.EvCustomEvents[8] += SpawnFirePillarEffects;
        enemyBase.EvCustomEvents[9] += StartEyeballRain;
        enemyBase.EvCustomEvents[10] += StopEyeballRain;
        enemyBase.EvCustomEvents[11] += SpawnGiantEyeball;
        enemyBase.EvCustomEvents[12] += SpawnShockwavesAtPosition;
        enemyBase.EvCustomEvents[13] += SpawnEyeballSides;
        enemyBase.EvCustomEvents[14] += EndSpawnEyeballSides;

        


        float randomVal = 0;
        float randomValMax = 0;

        // Heroic and Nightmare only shorten the rest, fire pillar and reposition cooldowns. Other
        // difficulties keep the field defaults of 1.5, 1.3 and 2 seconds.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic) //Heroic 
        {
            attackRestCooldown = .75f;
            firePillarCooldown = 1f;
            repositionCooldown = 1.2f;
        }

        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare) //Nightmare
        {
            attackRestCooldown = .5f;
            firePillarCooldown = .6f;
            repositionCooldown = .8f;
        }

        // Eyeball rain starts ready, while the other attack flags begin false and wait for their
        // Timers cooldowns.
        canEyeballRain = true;

        firePillarEnabled = true;
        // The laser particle and sound start with the state, but the first TeleportOut sees
        // doPattern4Init false and starts the initial eyeball sea instead of a laser.
        enemyBase.levelParticlesReferenceObject.levelParticleSystems[0].Play(); //Giant Laser Particle
        enemyBase.loopingSources[0].Play(); //Laser Sound
        TeleportToPosition(new Vector3(0, 20, 20));


    }

    public void Execute()
    {
        // Nothing runs once the player is dead, not even the unrestricted timers.
        if (enemyBase.TargetController.isDead)
        {
            return;
        }
        HandleBossMainLogic();
        HandleRemainingHealth();
        // Cooldowns freeze while the boss attacks, flinches or runs the giant laser.
        // UnrestrictedTimers keeps running, so teleports, pillar delays and sea waves still
        // finish.
        if (!enemyBase.Attack && !enemyBase.Flinch && !isGiantLasering)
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

        // Every attack end starts the post-attack rest, which pauses Timers and makes
        // HasFinishedAttacking false until attackRestCooldown runs out.
        Rest();
        
    }
    public void Exit()
    {
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;
        enemyBase.EvCustomEvents[0] -= SpawnSmallEyeballs; //Misc Event 1
        enemyBase.EvCustomEvents[1] -= LocatePlayer; //Misc Event 2
        enemyBase.EvCustomEvents[2] -= ShootEyeballs; //Misc Event 3
        enemyBase.EvCustomEvents[8] -= SpawnFirePillarEffects;


    }

    public void OnTriggerEnter(Collider2D other)
    {

    }

    void HandleBossMainLogic()
    {
        float distance = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        // While a teleport is pending nothing else is chosen; TeleportOut ends this 0.3 s later.
        if (isTeleporting)
        {
            return;
        }

        

        // The else-if chain sets a fixed priority: rain in progress, the laser sequence, fire
        // pillar, laser start, eyeball sides, rain start, giant eyeball drop, then plain movement.
        // Only one branch runs per frame.
        if (isEyeballRaining)
        {

        }

        else if(isGiantLasering)
        {
            // Charging comes before shooting. StartGiantLaser sets the charge time, the shot then
            // lasts 5 s, and afterwards the boss teleports to (0, 5, 0).
            if (giantLaserIsCharging)
            {
                if (giantLaserChargingTimer > 0)
                {
                    giantLaserChargingTimer -= Time.deltaTime;
                }

                else
                {
                    // Moving from charge to shot swaps level particle 1 for particle 2 and stops
                    // the looping laser sound started in Enter or when the laser cooldown ended.
                    giantLaserIsCharging = false;
                    enemyBase.levelParticlesReferenceObject.levelParticleSystems[1].Stop();
                    enemyBase.levelParticlesReferenceObject.levelParticleSystems[2].Play();
                    enemyBase.loopingSources[0].Stop();
                    enemyBase.PlayRoundRobinAudioNoPitchChange(2);
                    giantLaserShootingTimer = 5;
                    giantLaserIsShooting = true;

                }
            }

            if (giantLaserIsShooting)
            {
                if (giantLaserShootingTimer > 0)
                {
                    giantLaserShootingTimer -= Time.deltaTime;
                }

                else
                {
                    giantLaserIsShooting = false;
                    enemyBase.levelParticlesReferenceObject.levelParticleSystems[2].Stop();
                    isGiantLasering = false;
                    TeleportToPosition(new Vector3(0, 5, 0)); 


                }
            }
        }
        else if (canfirePillar && HasFinishedAttacking()) //IDLE BEHAVIOR
        {
            // The pillar trigger waits until the boss is below y 4.75. Until then
            // MoveTowardsTarget runs each frame and canfirePillar stays true.
            if (enemyBase.transform.position.y >= 4.75)
            {
                enemyBase.MoveTowardsTarget();

            }
            else
            {
                canfirePillar = false;
                enemyBase.otherAnimators[1].SetTrigger("Flame Pillar");
            }

        }

        else if (canShootGiantLaser && HasFinishedAttacking())
        {
            // The laser needs a teleport first. Setting isGiantLasering now makes TeleportOut call
            // StartGiantLaser on arrival, and it also pauses Timers meanwhile.
            canShootGiantLaser = false;
            isGiantLasering = true;

            TeleportToPosition(new Vector3(0, 20, 20));
        }

        else if (canEyeballSides && HasFinishedAttacking())
        {
            canEyeballSides = false;
            enemyBase.otherAnimators[1].SetTrigger("Twin Eyeballs");
        }

        else if (canEyeballRain && HasFinishedAttacking())
        {
            // isEyeballRain makes TeleportOut fire the Summon Eyeball Rain trigger once the boss
            // reaches (0, 5, 0).
            canEyeballRain = false;
            TeleportToPosition(new Vector3(0, 5, 0));
            isEyeballRain = true;

        }

        else if (canfirePillar && HasFinishedAttacking() && firePillarEnabled)//2ND ATTACK BEHAVIOR
        {
            canfirePillar = false;
            enemyBase.otherAnimators[0].SetTrigger("Flame Pillar");

        }

        else if (canDropGiantEyeball && HasFinishedAttacking())
        {
            // The drop aims at the player's x at the moment of this call, because the Vector3
            // target is copied into newTeleportPosition now.
            canDropGiantEyeball = false;
            castDropGiantEyeball = true;
            TeleportToPosition(new Vector3(enemyBase.Target.position.x, 5, 0));

        }
        else if (!enemyBase.Attack) //MOVEMENT Behavior
        {
            // Movement keeps a band between 8 and 12 units, and only while the boss is above y 5.
            // At distance 6 it backs off, at 14 it closes in, and at 10 it stays put.
            if (enemyBase.transform.position.y > 5) //use this if to avoid moving before going into position
            {
                if (distance < 8)
                {

                    enemyBase.AvoidTarget();
                }
                else if (distance > 12)
                {
                    enemyBase.MoveTowardsTarget();
                }
            }
        }
    }

    void HandleRemainingHealth()
    {
        if (enemyBase.isDamaged)
        {
            float currentPercentHealth = 0;
            float remainingHealth = enemyBase.currentHealth;
            float maxHealth = enemyBase.maxHealth;
            // Health becomes a percentage, so 0 of 5000 gives 0. Only a value of 0 or less ends
            // the phase.
            currentPercentHealth = (remainingHealth / maxHealth) * 100;
            if (currentPercentHealth <= 0)
            {
                // Clears the pending attack triggers on animator 0 so only Flinch plays, then
                // stops the four boss particle systems, halts movement and moves the battle UI to
                // the next phase.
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
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    void Timers()
    {

        // The rest countdown runs first. While it lasts, the early return below freezes every
        // cooldown, so no ready flag refills during rest.
        if (attackRest)
        {
            if (attackRestTimer > 0)
            {
                attackRestTimer -= Time.deltaTime;
            }
            else
            {
                attackRest = false;
                // enemyData.attackRest is cleared along with the local flag; Rest sets only the
                // local one.
                enemyBase.enemyData.attackRest = false;
            }
        }

        if (attackRest)
        {
            return;
        }

        // Each block below follows one pattern: while the ready flag is false, frame time is added
        // until the cooldown is reached, then the timer resets and the flag is set.
        // HandleBossMainLogic clears the flag again when it uses the attack.
        if (!canSpawnEyeball)
        {

            if (spawnEyeballTimer < spawnEyeballCooldown)
            {
                spawnEyeballTimer += Time.deltaTime;
            }
            else
            {
                spawnEyeballTimer = 0;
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
                shootEyeballTimer = 0;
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
                firePillarTimer = 0;
                canfirePillar = true;
            }

        }

        if (!canReposition)
        {
            // Once doPattern4Init is true, which the first TeleportOut sets, this condition always
            // holds, so the reposition timer then runs during teleports too.
            if(!isTeleporting || doPattern4Init)
            {
                if (repositionTimer < repositionCooldown)
                {
                    repositionTimer += Time.deltaTime;
                }

                else
                {
                    repositionTimer = 0;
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
                eyeballRainTimer = 0;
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
                // The timer restarts at 1, not 0. Only the first wait takes the full 1.2 s; later
                // waits need about 0.2 s of unpaused time.
                dropGiantEyeballTimer = 1;
                canDropGiantEyeball = true;

            }
        }

        if (!canEyeballSides)
        {
            if(eyeballSidesTimer < eyeballSidesCooldown)
            {
                eyeballSidesTimer += Time.deltaTime;
            }

            else
            {
                eyeballSidesTimer = 0;
                canEyeballSides = true;

            }
        }

        if (!canSummonEyeballsFromSea && !isInitialSummonEyeballsFromSea)
        {
            if (summonEyeballsFromSeaTimer < summonEyeballsFromSeaCooldown)
            {
                summonEyeballsFromSeaTimer += Time.deltaTime;
            }

            else
            {
                summonEyeballsFromSeaTimer = 0;
                canSummonEyeballsFromSea = true;

            }
        }

        if (!canShootGiantLaser)
        {
            if(giantLaserTimer < giantLaserCooldown)
            {
                giantLaserTimer += Time.deltaTime;
            }

            else
            {
                giantLaserTimer = 0;
                canShootGiantLaser = true;
                // When the laser cooldown ends, its particle and looping sound start at once,
                // ahead of the teleport that HandleBossMainLogic begins after attacking has
                // finished.
                enemyBase.levelParticlesReferenceObject.levelParticleSystems[0].Play(); //Giant Laser Particle
                enemyBase.loopingSources[0].Play(); //Laser Sound

            }
        }



    }

    private void UnrestrictedTimers() //Special Unrestricted Timers here
    {
        // Counts down the 0.5 s shot set by ShootEyeballs, and doOnceEyeballShoot makes
        // EndShootEyeballs run once when it reaches zero. Both values start at their defaults, so
        // the first frame also calls it on the still empty list.
        if (eyeballShootingTimer > 0)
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

        if (hasCastFirePillar)
        {
            // Fire pillars strike 1.5 s after SpawnFirePillarEffects places their warnings.
            if (firePillarDelayTimer > 0)
            {
                firePillarDelayTimer -= Time.deltaTime;
            }

            else
            {
                hasCastFirePillar = false;
                CastFirePillars();
            }
        }


        // Completes a teleport 0.3 s after TeleportToPosition. doTeleportOnce keeps TeleportOut
        // from repeating while the timer sits at zero.
        if(teleportTimer > 0)
        {
            teleportTimer -= Time.deltaTime;
        }

        else
        {
            if (!doTeleportOnce)
            {
                doTeleportOnce = true;
                TeleportOut();
            }
            
        }

        if (isEyeballRaining)
        {
            if (eyeballRainDelayTimer > 0)
            {
                eyeballRainDelayTimer -= Time.deltaTime;
            }

            else
            {
                SpawnEyeballRainObject();
                eyeballRainDelayTimer = eyeballRainDelayValue;
            }
        }

        if (initialEyeballSeaInbetweenTimer > 0)
        {
            initialEyeballSeaInbetweenTimer -= Time.deltaTime;
        }

        // Initial waves advance only while no in-between pause and no post-rise pause is active.
        // Each wave waits 4 s of such time after the previous one.
        if (isInitialSummonEyeballsFromSea &&
            initialEyeballSeaInbetweenTimer <= 0 &&
            finishedEyeballSeaMovementTimer <= 0)
        {
            if(initialEyeballsFromSeaIntervalTimer < initialEyeballsFromSeaIntervalCooldown)
            {
                initialEyeballsFromSeaIntervalTimer += Time.deltaTime;
            }

            else
            {
                SpawnEyeballsFromSea();

                if (initialPhase4EyeballSeaWavesCounter < initialPhase4EyeballSeaWaves)
                {
                    initialPhase4EyeballSeaWavesCounter++;
                    initialEyeballsFromSeaIntervalTimer = 0;
                }

                else
                {
                    // After the last wave the laser starts in place, without a teleport.
                    initialEyeballSeaInbetweenTimer = 8;
                    initialPhase4WavesDone = true;
                    isInitialSummonEyeballsFromSea = false;
                    isGiantLasering = true;
                    StartGiantLaser();
                }
            }
        }

        // A wave rises for 0.4 s, each eyeball moving along its local y by its own speed per
        // second, so speed 25 gives about 10 units. A 0.3 s pause follows before activation.
        if (hasSpawnedEyeballsFromSea) //bool switch
        {
            if(eyeballsFromSeaMovementTimer > 0)
            {
                for(int i = 0; i < eyeballFromSeaList.Count; i++)
                {
                    eyeballFromSeaList[i].transform.Translate(0, eyeballFromSeaSpeedList[i] * Time.deltaTime, 0);
                }

                eyeballsFromSeaMovementTimer -= Time.deltaTime;
            }

            else
            {
                hasSpawnedEyeballsFromSea = false;
                finishedEyeballSeaMovementTimer = .3f;
                hasFinishedEyeballSeaMovement = true;
            }
        }

        if (hasFinishedEyeballSeaMovement)
        {
            if(finishedEyeballSeaMovementTimer > 0)
            {
                finishedEyeballSeaMovementTimer -= Time.deltaTime;
            }

            else
            {
                hasFinishedEyeballSeaMovement = false;
                ActivateEyeballsFromSea();
            }
        }

    }

    #region Additional Checkers Here

    bool HasFinishedAttacking()
    {
        // True only when no attack is running and the post-attack rest is over. Every attack start
        // in HandleBossMainLogic requires it.
        if (!enemyBase.Attack && !attackRest)
        {
            return true;
        }
        return false;
    }

    #endregion

    private void MoveTowards()
    {

        enemyBase.MoveHorizontal();
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        enemyBase.MyAnim.SetBool("IsWalking", true);

    }

    private void Rest()
    {
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

    

    void TeleportToPosition(Vector3 teleportPosition)
    {
        newTeleportPosition = teleportPosition;
        teleportTimer = .3f;
        doTeleportOnce = false;

        if(GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
        {
            // For the Archer, every PlayerProjectile under the boss, inactive ones included, is
            // returned to its pool before the boss vanishes.
            PlayerProjectile[] playerProjectileArr = enemyBase.GetComponentsInChildren<PlayerProjectile>(true);

            foreach(PlayerProjectile playerProjectile in playerProjectileArr)
            {
                playerProjectile.DestroyPooledObject();
            }
        }
       
        enemyBase.SpawnDecalAtPosition("Overlord Teleport Out", enemyBase.transform.position);
        // Hiding animator 1's object and setting isTeleporting keeps HandleBossMainLogic idle
        // until TeleportOut runs.
        enemyBase.otherAnimators[1].gameObject.SetActive(false);
        isTeleporting = true;
        enemyBase.PlayRoundRobinAudio(16);
    }

    void TeleportOut()
    {
        // Clearing Attack lets HasFinishedAttacking pass again once rest is over.
        enemyBase.Attack = false;
        enemyBase.SpawnDecalAtPosition("Overlord Teleport In", newTeleportPosition);
        enemyBase.transform.position = newTeleportPosition;
        enemyBase.otherAnimators[0].gameObject.SetActive(false);
        enemyBase.otherAnimators[1].gameObject.SetActive(true);

        // Only the first arrival after Enter starts the initial eyeball sea; doPattern4Init stays
        // true after that.
        if (!doPattern4Init)
        {
            enemyBase.otherAnimators[1].SetTrigger("Initial Eyeball Sea");
            isInitialSummonEyeballsFromSea = true;
            doPattern4Init = true;
        }

        // The flags set before the teleport choose what plays on arrival and are checked in turn.
        // Each is cleared here except isGiantLasering, which ends when the shot finishes.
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

        if (isGiantLasering)
        {
            StartGiantLaser();
        }

        isTeleporting = false;
        enemyBase.PlayRoundRobinAudio(17);

    }



    void StartGiantLaser()
    {
        
        // Swaps the laser particle 0 for the charging particle 1; HandleBossMainLogic later swaps
        // particle 1 for the firing particle 2.
        enemyBase.levelParticlesReferenceObject.levelParticleSystems[0].Stop();
        enemyBase.levelParticlesReferenceObject.levelParticleSystems[1].Play();
        if (!doOnceAddDelayAfterSpawnSea)
        {
            doOnceAddDelayAfterSpawnSea = true;
            giantLaserChargingTimer = 5;
        }
        else
        {
            giantLaserChargingTimer = 2;
        }

        giantLaserIsCharging = true;
        
        enemyBase.otherAnimators[1].SetTrigger("Giant Laser");
        enemyBase.PlayRoundRobinAudio(2);
    }

    void SpawnSmallEyeballs()
    {
        GameObject eyeProjectile = enemyBase.objectPooler.GetObject("Eye Projectile Small");
        // Integer Random.Range excludes its max, so eyeballs appear at x from -3 to 2, at height
        // 7. Each one is kept in eyeballList for the aim and shot events.
        eyeProjectile.transform.position = new Vector3(UnityEngine.Random.Range(-3, 3), 7, 0);
        EnemyProjectile currentProjectile = eyeProjectile.GetComponent<EnemyProjectile>();
        eyeballList.Add(currentProjectile);
        currentProjectile.enemyBase = enemyBase;

        eyeProjectile.SetActive(true);
    }

    void LocatePlayer()
    {
        // Must run before ShootEyeballs because it stores the target point both use. It also
        // freezes each active eyeball and draws a red guide line from it to that point.
        playerPosStorage = enemyBase.Target.position;
        foreach (EnemyProjectile eyeProjectile in eyeballList)
        {
            if (eyeProjectile.gameObject.activeInHierarchy)
            {
                eyeProjectile.ZeroVelocity();
                eyeProjectile.isProjectileRotateTowardsPlayer = false;
                GameObject lineObject = enemyBase.objectPooler.GetObject("Broken Line Renderer Red");
                LineRenderer brokenLine = lineObject.GetComponent<LineRenderer>();
                brokenLine.SetPosition(0, eyeProjectile.transform.position);
                brokenLine.SetPosition(1, playerPosStorage);

                brokenLine.gameObject.SetActive(true);
            }
        }
    }

    void ShootEyeballs()
    {
        foreach (EnemyProjectile eyeProjectile in eyeballList)
        {
            // Every eyeball in the list is pushed with force 40 toward the stored point, and
            // EndShootEyeballs stops them 0.5 s later.
            eyeProjectile.PushTowardPosition(40, playerPosStorage);
        }
        doOnceEyeballShoot = false;
        eyeballShootingTimer = .5f;
    }

    void EndShootEyeballs()
    {
        foreach (EnemyProjectile eyeProjectile in eyeballList)
        {
            // Stops each eyeball and lets it turn toward the player again, undoing LocatePlayer's
            // freeze.
            eyeProjectile.ZeroVelocity();
            eyeProjectile.isProjectileRotateTowardsPlayer = true;
        }
    }

    #region FIRE_PILLARS HERE

    void SpawnFirePillarEffects()
    {
        // Ten slots 4 units apart run from x -18 to 18. One gap is picked from slots 0-3, one from
        // 5-8, and a third from any slot 0-8 other than those two; Novice adds a fourth distinct
        // gap. Slot 9 at x 18 is never a gap, so 7 pillars appear, or 6 on Novice. For example,
        // gaps at slots 1, 6 and 3 leave x -14, 6 and -6 empty.
        int spawnX = -18;
        int firstIndex = UnityEngine.Random.Range(0, 4);
        int secondIndex = UnityEngine.Random.Range(5, 9);
        int thirdIndex = UnityEngine.Random.Range(0, 9);
        int fourthIndex = UnityEngine.Random.Range(0, 9);
        while(thirdIndex == firstIndex || thirdIndex == secondIndex)
        {
            thirdIndex = UnityEngine.Random.Range(0, 9);
        }

        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Novice)
        {
            while (fourthIndex == firstIndex || fourthIndex == secondIndex || fourthIndex == thirdIndex)
            {
                fourthIndex = UnityEngine.Random.Range(0, 9);
            }
        }
        
        for (int i = 0; i < 10; i++)
        {
            if (i == firstIndex || i == secondIndex || i == thirdIndex || (i == fourthIndex && GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Novice))
            {
                spawnX = spawnX + 4;
            }

            else
            {
                GameObject firePillarEffect = enemyBase.objectPooler.GetObject("Overlord Pillar Effect");
                firePillarEffect.transform.position = new Vector3(spawnX, 0, 0);
                // Each warning is stored so CastFirePillars can put a pillar at the same x when
                // the 1.5 s delay runs out.
                firePillarObjects.Add(firePillarEffect);
                firePillarEffect.SetActive(true);
                spawnX = spawnX + 4;
            }
        }

        firePillarDelayTimer = 1.5f;
        hasCastFirePillar = true;
    }

    void CastFirePillars()
    {
        foreach (GameObject firePillarEffect in firePillarObjects)
        {
            GameObject firePillar = enemyBase.objectPooler.GetObject("Overlord Pillar");
            EnemyProjectile enemyProjectile = firePillar.GetComponent<EnemyProjectile>();
            enemyProjectile.enemyBase = enemyBase;
            // Pillars take only the warning's x and sit at y -1.48. The list is cleared
            // afterwards, so the next cast starts empty.
            firePillar.transform.position = new Vector3(firePillarEffect.transform.position.x, -1.48f, 0);

            firePillar.SetActive(true);
        }

        firePillarObjects.Clear();
    }
    #endregion

    void StartEyeballRain()
    {
        eyeballRainDelayTimer = eyeballRainDelayValue;
        isEyeballRaining = true;
    }

    void StopEyeballRain()
    {
        isEyeballRaining = false;
    }

    void SpawnEyeballRainObject()
    {
        float xMin = -15;
        float xMax = 15;
        float yMin = 14;
        float yMax = 25;
        // Each rain projectile starts at the boss and gets a random push of -15 to 15 sideways and
        // 14 to 25 upward.
        float x = UnityEngine.Random.Range(xMin, xMax);
        float y = UnityEngine.Random.Range(yMin, yMax);
        GameObject eyeBallRainObject = enemyBase.objectPooler.GetObject("Eyeball Rain Small");
        EnemyProjectile enemyProjectile = eyeBallRainObject.GetComponent<EnemyProjectile>();
        enemyProjectile.enemyBase = enemyBase;
        eyeBallRainObject.transform.position = enemyBase.transform.position;
        eyeBallRainObject.SetActive(true);
        enemyProjectile.PushUsingForce(x, y);
    }

    void SpawnGiantEyeball()
    {
        GameObject eyeProjectile = enemyBase.objectPooler.GetObject("Eye Drop Projectile Giant");
        // Drops from height 9 straight above the boss; a giant eyeball teleport has already placed
        // the boss at the player's earlier x.
        eyeProjectile.transform.position = new Vector3(enemyBase.transform.position.x, 9, 0);

        eyeProjectile.SetActive(true);
    }

    void SpawnShockwavesAtPosition()
    {
        enemyBase.MediumShake();

        GameObject sw1 = enemyBase.objectPooler.GetObject("Overlord_Shockwave");
        GameObject sw2 = enemyBase.objectPooler.GetObject("Overlord_Shockwave");
        EnemyProjectile sw1Projectile = sw1.GetComponent<EnemyProjectile>();
        EnemyProjectile sw2Projectile = sw2.GetComponent<EnemyProjectile>();

        // Two shockwaves start at the boss's x at height 0.3 and travel in opposite directions at
        // the same speed, both dealing enemyBase.GetDamage().
        sw1Projectile.InitializeProjectile(enemyBase.GetDamage(), new Vector2(1, 0));
        sw2Projectile.InitializeProjectile(enemyBase.GetDamage(), new Vector2(-1, 0));

        sw1Projectile.InitializeProjectileSpeed(new Vector2(.23f, 0));
        sw2Projectile.InitializeProjectileSpeed(new Vector2(.23f, 0));

        sw1.transform.position = new Vector3(enemyBase.transform.position.x, .3f, 0);
        sw2.transform.position = new Vector3(enemyBase.transform.position.x, .3f, 0);

        sw1.SetActive(true);
        sw2.SetActive(true);

    }

    void SpawnEyeballSides()
    {
        // otherGameObjects 0 and 1 stay hidden until EndSpawnEyeballSides shows them again.
        enemyBase.otherGameObjects[0].SetActive(false);
        enemyBase.otherGameObjects[1].SetActive(false);

        GameObject eyeL = enemyBase.objectPooler.GetObject("Eye Sides L");
        GameObject eyeR = enemyBase.objectPooler.GetObject("Eye Sides R");

        // The left eye always appears at (-12, 1). The right one alternates, low at height 1 on
        // one cast and high at 5.5 on the next.
        if (isFirstCast)
        {
            eyeL.transform.position = new Vector3(-12, 1, 0);
            eyeR.transform.position = new Vector3(12, 1, 0);
        }
        else
        {
            eyeL.transform.position = new Vector3(-12, 1, 0);
            eyeR.transform.position = new Vector3(12, 5.5f, 0);
        }

        eyeL.SetActive(true);
        eyeR.SetActive(true);
        isFirstCast = !isFirstCast;
    }

    void EndSpawnEyeballSides()
    {
        enemyBase.otherGameObjects[0].SetActive(true);
        enemyBase.otherGameObjects[1].SetActive(true);
    }

    void SpawnEyeballsFromSea()
    {
        // Seven projectiles 12 units apart cover x -34 to 38 at y 0. Because integer Random.Range
        // excludes its max, each gets a random depth of 15 to 19 and a random speed of 24 to 29.
        int spawnAmount = 7;
        int spawnInitialPosX = -34;

        enemyBase.PlayRoundRobinAudio(1);
        
        for (int i = 0; i < spawnAmount; i++)
        {
            GameObject eyeProjectile = enemyBase.objectPooler.GetObject("Overlord Far Projectile");
            EnemyProjectile enemyProjectile = eyeProjectile.GetComponent<EnemyProjectile>();
            enemyProjectile.enemyBase = enemyBase;
            enemyProjectile.isMovementActive = false;
            eyeballFromSeaList.Add(enemyProjectile);

            eyeballFromSeaSpeedList.Add(UnityEngine.Random.Range(24, 30));
            eyeProjectile.transform.position = new Vector3(spawnInitialPosX, 0, UnityEngine.Random.Range(15, 20));
            spawnInitialPosX = spawnInitialPosX + 12;

            eyeProjectile.SetActive(true);
            
        }

        eyeballsFromSeaMovementTimer = .4f;
        hasSpawnedEyeballsFromSea = true;
    }

    void ActivateEyeballsFromSea()
    {
        // Hands the whole projectile and speed lists to enemyBase once the rise and its 0.3 s
        // pause are over.
        enemyBase.ActivateSeaballs(eyeballFromSeaList, eyeballFromSeaSpeedList);
    }
}
