/*
 * Runs the last sand worm phase as an IEnemyState with the same Enter, Execute and Exit wiring as
 * the earlier phase, built around a dive attack. A dive puts the worm underground and is tracked
 * through AttackEntered and AttackEnded across two attack ends; only after that does the surfacing
 * timer start. Above ground it chooses between dive, melee slam and downward spit by priority,
 * while the animation-event handlers spawn the spits, shockwaves, markers and dive projectiles. On
 * Heroic and Nightmare only, UnrestrictedTimers also runs a repeating tail strike once an 8 s
 * delay has passed, pausing it during dives.
 */
using System;
using DG.Tweening;
using TarodevController;
using UnityEngine;
using Random = UnityEngine.Random;

public class SandWormPattern3 : IEnemyState
{
    private EnemyBase enemyBase;

    //When boss is in boss mode, this will be true after an attack ended
    private bool attackRest;
    private float attackRestTimer;
    private float attackRestCooldown = 0.7f;


    private bool isPlayerAtRight;

    /// <summary>
    /// Set when a dive starts and cleared on surfacing; while true, Timers advances only the
    /// surfacing countdown.
    /// </summary>
    private bool isBurrowedIn;
    
    private bool canBurrowOut;
    /// <summary>
    /// Surfacing wait after the dive has finished; the worm is moved once at 1 s.
    /// </summary>
    private float burrowOutCooldown = 3f;
    private float burrowOutTimer;
    private bool doOnceBurrowOutReposition;

    private bool canPoisonSpitDownward;
    private float poisonSpitDownwardCooldown = 0.7f;
    private float poisonSpitDownwardTimer;
    
    private bool canSlamAttack;
    private float slamAttackCooldown = 0.7f;
    private float slamAttackTimer;
    
    private bool canDiveAttack;
    /// <summary>
    /// Base dive cooldown; it counts five times faster while the target stands beyond x = ±15.
    /// </summary>
    private float diveAttackCooldown = 2f;
    private float diveAttackTimer;
    /// <summary>
    /// True from dive start until the second attack end of the dive; divingAttackCounter counts
    /// those ends.
    /// </summary>
    private bool isDivingAttack;
    private int divingAttackCounter;
    /// <summary>
    /// Set once the dive's attacks are done; the surfacing timer waits for it.
    /// </summary>
    private bool hasFinishedDiving;
    
    private bool spawnDelayedTail;
    private float spawnTailDelayTimer;
    private float spawnTailDelay = 3f;
    private bool doOnceSpawnTail;

    /// <summary>
    /// Alternates the marker variant on each dive marker event, starting with false.
    /// </summary>
    private bool isDiveDownwards;
    /// <summary>
    /// Number of dive markers placed in the current dive; capped at five.
    /// </summary>
    private int diveCounter;
    
    private bool introWaitFinished;
    private float introWaitTimer = 2f;

    /// <summary>
    /// Enables the periodic tail strike; only Heroic and Nightmare turn it on.
    /// </summary>
    private bool isSpawningTail = false;
    /// <summary>
    /// Counts up to 3.5 s between tail strikes; reset to zero when a dive starts.
    /// </summary>
    private float spawnTailTimer;
    private bool canSpawnTail = true;
    /// <summary>
    /// Counted down once; no tail strike is armed before it runs out.
    /// </summary>
    private float spawnTailIntroDelay = 8f;
    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;

        // The custom-event handlers below are removed again in Exit; slots 9 and 11 are bound to
        // the same kinds of handler as in the earlier phase.
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;

        enemyBase.EvCustomEvents[3] += PoisonSpit1;
        enemyBase.EvCustomEvents[4] += PoisonSpit2;
        enemyBase.EvCustomEvents[5] += PoisonSpit3;
        enemyBase.EvCustomEvents[6] += PoisonSpit4;
        enemyBase.EvCustomEvents[7] += PoisonSpit5;
        enemyBase.EvCustomEvents[8] += PositionWormToPlayer;
        enemyBase.EvCustomEvents[9] += SpawnSandCrack;
        enemyBase.EvCustomEvents[10] += SpawnShockwaves;
        enemyBase.EvCustomEvents[11] += TryRemoveArrows;
        enemyBase.EvCustomEvents[13] += SpawnMarkerAtPlayerPositionPosition;
        enemyBase.EvCustomEvents[14] += PoisonSpitDiveAttack;
        
        // Harder difficulties shorten every cooldown and switch on the periodic tail strike, which
        // stays off otherwise.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            attackRestCooldown = 0.6f;
            poisonSpitDownwardCooldown = 0.6f;
            slamAttackCooldown = 0.6f;
            diveAttackCooldown = 1.75f;
            isSpawningTail = true;
        }else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            attackRestCooldown = 0.4f;
            poisonSpitDownwardCooldown = 0.4f;
            slamAttackCooldown = 0.4f;
            diveAttackCooldown = 1.3f;
            isSpawningTail = true;
        }
        
        // Clears the earlier phase's animator flag; IsPhase3 is set only when the intro wait ends.
        enemyBase.otherAnimators[1].SetBool("IsPhase2", false);
    }

    public void Execute()
    {
        // Nothing runs, timers included, while the player is dead.
        if (enemyBase.TargetController.isDead) return;

        
        if (enemyBase.Target.transform.position.x > 0)
        {
            isPlayerAtRight = true;
        }
        else
        {
            isPlayerAtRight = false;
        }
        HandleBossMainLogic();
        HandleRemainingHealth();
        // Cooldowns freeze while an attack plays or the worm flinches.
        if (!enemyBase.Attack && !enemyBase.Flinch)
        {
            Timers();
        }

        UnrestrictedTimers();
    }
    

    private void AttackEntered()
    {
        // Keeps the animator in its diving branch for each attack that begins during a dive.
        if(isDivingAttack)
            enemyBase.otherAnimators[1].SetBool("IsDivingAttack", true);
    }
    private void AttackEnded()
    {
        attackRestTimer = attackRestCooldown;
        attackRest = true;

        // A dive spans two attack ends: the first raises divingAttackCounter from 0 to 1, the
        // second clears the diving flags and sets hasFinishedDiving so the surfacing timer can
        // start.
        if (isDivingAttack)
        {
            if (divingAttackCounter < 1)
            {
                divingAttackCounter++;
            }
            else
            {
                isDivingAttack = false;
                enemyBase.otherAnimators[1].SetBool("IsDivingAttack", false);
                hasFinishedDiving = true;
            }
        }
        
        
    }

    public void Exit()
    {
        enemyBase.EvCustomEvents[3] -= PoisonSpit1;
        enemyBase.EvCustomEvents[4] -= PoisonSpit2;
        enemyBase.EvCustomEvents[5] -= PoisonSpit3;
        enemyBase.EvCustomEvents[6] -= PoisonSpit4;
        enemyBase.EvCustomEvents[7] -= PoisonSpit5;
        enemyBase.EvCustomEvents[8] -= PositionWormToPlayer;
        enemyBase.EvCustomEvents[9] -= SpawnSandCrack;
        enemyBase.EvCustomEvents[10] -= SpawnShockwaves;
        enemyBase.EvCustomEvents[11] -= TryRemoveArrows;
        enemyBase.EvCustomEvents[13] -= SpawnMarkerAtPlayerPositionPosition;
        enemyBase.EvCustomEvents[14] -= PoisonSpitDiveAttack;
    }

    

    public void OnTriggerEnter(Collider2D other)
    {
        
    }

    private void HandleBossMainLogic()
    {
        // Blocked during attacks, the rest window and the intro wait.
        if(enemyBase.Attack || attackRest || !introWaitFinished) return;
        
        // Underground, only surfacing is considered; above ground the priority is dive, then slam
        // in melee range, then downward spit outside it.
        if (isBurrowedIn)
        {
            if (canBurrowOut)
            {
                canBurrowOut = false;
                isBurrowedIn = false;
                SpawnSandCrack();
                enemyBase.otherAnimators[1].SetTrigger("P3 BurrowOut");
            }
        }
        else
        {
            // Starting a dive resets all per-dive state, marks the worm as burrowed so the
            // above-ground cooldowns stop, and restarts the tail interval.
            if (canDiveAttack)
            {
                canDiveAttack = false;
                enemyBase.otherAnimators[1].SetTrigger("P3 Dive Attack");
                doOnceBurrowOutReposition = false;
                diveCounter = 0;
                divingAttackCounter = 0;
                hasFinishedDiving = false;
                isDiveDownwards = false;
                isDivingAttack = true;
                isBurrowedIn = true;
                spawnTailTimer = 0;
            }else if (enemyBase.InMeleeRange)
            {
                if (canSlamAttack)
                {
                    canSlamAttack = false;
                    // Integer range 0 to 8: 0 to 4 gives a head slam (5 in 9) and 5 to 8 a body
                    // slam (4 in 9).
                    var rand = Random.Range(0, 9);
                    if (rand <= 4)
                    {
                        enemyBase.otherAnimators[1].SetTrigger("P3 Head Slam");
                        
                    }
                    else
                    {
                        enemyBase.otherAnimators[1].SetTrigger("P3 Body Slam");
                    }
                }
            }else if (canPoisonSpitDownward)
            {
                canPoisonSpitDownward = false;
                enemyBase.otherAnimators[1].SetTrigger("P3 Poison Spit Down");
            }
        }
        
        



    }

    private void HandleRemainingHealth()
    {
        if (enemyBase.isDamaged)
        {
            float constantPercentage = 0f;
            var maxHealthofAI = enemyBase.currentHealth;
            var currentMaxHealth = enemyBase.maxHealth;
            constantPercentage = (maxHealthofAI / currentMaxHealth) * 100;
        }
    }

    private void Timers()
    {
        // The rest countdown runs first; while resting nothing else counts.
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

        if (attackRest) return;
        
        // Surfacing only counts after the dive is finished, so the worm stays under for the whole
        // dive plus burrowOutCooldown.
        if (!canBurrowOut)
        {
            if (isBurrowedIn && hasFinishedDiving)
            {
                if (burrowOutTimer < burrowOutCooldown)
                {
                    burrowOutTimer += Time.deltaTime;
                    // Just past one second into the wait the worm is moved to a random arena edge,
                    // once per dive.
                    if(burrowOutTimer > 1f)
                        if (!doOnceBurrowOutReposition)
                        {
                            doOnceBurrowOutReposition = true;
                            RepositionWorm();
                        }
                }
                else
                {
                    burrowOutTimer = 0;
                    canBurrowOut = true;
                }
            }
        }

        // While burrowed, the spit, slam and dive cooldowns all hold their values.
        if (isBurrowedIn) return;

        if (!canPoisonSpitDownward)
        {
            if (poisonSpitDownwardTimer < poisonSpitDownwardCooldown)
            {
                poisonSpitDownwardTimer += Time.deltaTime;
            }
            else
            {
                poisonSpitDownwardTimer = 0f;
                canPoisonSpitDownward = true;
            }
        }
        
        if (!canSlamAttack)
        {
            if (slamAttackTimer < slamAttackCooldown)
            {
                slamAttackTimer += Time.deltaTime;
            }
            else
            {
                slamAttackTimer = 0f;
                canSlamAttack = true;
            }
        }
        
        if (!canDiveAttack)
        {
            if (diveAttackTimer < diveAttackCooldown)
            {
                // When the target is beyond x = ±15 the dive refills five times faster: the 2 s
                // default becomes 0.4 s.
                if (enemyBase.Target.position.x < -15 || enemyBase.Target.position.x > 15)
                {
                    if (!isDivingAttack)
                    {
                        diveAttackTimer += Time.deltaTime*5;
                    }
                    else
                    {
                        diveAttackTimer += Time.deltaTime;
                    }
                }
                else
                {
                    diveAttackTimer += Time.deltaTime;
                }
                
            }
            else
            {
                diveAttackTimer = 0f;
                canDiveAttack = true;
            }
        }
        
    }
    

    private void UnrestrictedTimers()
    {
        // The 8 s delay runs before any tail logic, independent of attack or intro state.
        if (spawnTailIntroDelay > 0)
        {
            spawnTailIntroDelay -= Time.deltaTime;
        }
        else
        {
            // Tail cycle, paused during dives: canSpawnTail gates a 3.5 s wait, SpawnTail then
            // arms a 3 s delay, and the strike lands at the target and re-enables the wait, about
            // 6.5 s per strike.
            if (!isDivingAttack)
            {
                //This lets us spawn the tail after a certain time, without the timer being affected by current state
                if (isSpawningTail)
                {
                    if (spawnDelayedTail)
                    {
                        if (spawnTailDelayTimer > 0)
                        {
                            spawnTailDelayTimer -= Time.deltaTime;
                        }
                        else
                        {
                            if (!doOnceSpawnTail)
                            {
                                // Clearing spawnDelayedTail returns the cycle to the waiting
                                // branch on the next tick.
                                spawnDelayedTail = false;
                                doOnceSpawnTail = true;
                                SpawnProjectileMarker();
                                enemyBase.SpawnProjectile("Worm Tail Projectile", new Vector3(enemyBase.Target.position.x, 1.55f, enemyBase.Target.position.z));
                                canSpawnTail = true;
                            }
                        }
                    }
                    else
                    {
                        if (canSpawnTail)
                        {
                            if(spawnTailTimer < 3.5f) spawnTailTimer += Time.deltaTime;
                            else
                            {
                                canSpawnTail = false;
                                spawnTailTimer = 0f;
                                SpawnTail();
                                enemyBase.PlayRoundRobinAudioNoPitchChange(13);
                            }
                            
                        }
                    }
                }
            }
        }
        

        if (!introWaitFinished)
        {
            // After the 2 s intro the animator enters phase 3, the worm moves to an edge, a crack
            // marks the spot, and the intro animation plays.
            if (introWaitTimer > 0)
            {
                introWaitTimer -= Time.deltaTime;
            }
            else
            {
                introWaitFinished = true;
                enemyBase.otherAnimators[1].SetBool("IsPhase3", true);
                RepositionWorm();
                SpawnSandCrack();
                enemyBase.otherAnimators[1].SetTrigger("P3 Intro");
                enemyBase.SetInvincible(1);
                
            }
        }
    }

    private void RepositionWorm()
    {
        
        float spawnPosX = 0f;
        // Picks an edge without regard to the player: 0 to 3 (4 in 9) gives x -15 to -12 and 4 to
        // 8 (5 in 9) gives 11 to 14, since integer Random.Range excludes its max.
        var rand = Random.Range(0, 9);
        if (rand < 4)
        {
            spawnPosX = Random.Range(-15, -11);
        }
        else
        {
            spawnPosX = Random.Range(11, 15);
        }

        
        enemyBase.transform.position = new Vector3(spawnPosX, enemyBase.transform.position.y, enemyBase.transform.position.z);
        // Marker at the new x and height 4.
        enemyBase.SpawnProjectileMarker(2f, new Vector3(spawnPosX, 4f, 0f), false);
    }
    private void SpawnTail()
    {
        // Arms the delayed strike; clearing doOnceSpawnTail lets UnrestrictedTimers fire it once.
        doOnceSpawnTail = false;
        spawnTailDelayTimer = spawnTailDelay;
        spawnDelayedTail = true;
    }

    private void PositionWormToPlayer()
    {
        // Animation-event handler that snaps the worm's x to the target's and keeps its own y and
        // z; skipped when the target reference is missing or destroyed.
        if (enemyBase.Target)
        {
            enemyBase.transform.position = new Vector3(enemyBase.Target.position.x,
                enemyBase.transform.position.y, enemyBase.transform.position.z);
        }
    }
    
    private void SpawnProjectileMarker()
    {
        // Tail warning at the target's x and z, height 4.
        enemyBase.SpawnProjectileMarker(3f, new Vector3(enemyBase.Target.position.x, 4f, enemyBase.Target.position.z), true);
    }

    private void PoisonSpit1()
    {
        // Each of the five spit events pairs one muzzle with one speed, muzzles 4 to 8 with speeds
        // 6 to 10, plus a spit effect at that muzzle.
        SpawnPoisonEffectOnPoisonSpit(enemyBase.projectilePositions[4].position);
        enemyBase.SpawnProjectile("PoisonSpit- Physics 2", enemyBase.projectilePositions[4].position, enemyBase.customProjectileSpeeds[6]);
    }
    private void PoisonSpit2()
    {
        SpawnPoisonEffectOnPoisonSpit(enemyBase.projectilePositions[5].position);
        enemyBase.SpawnProjectile("PoisonSpit- Physics 2", enemyBase.projectilePositions[5].position, enemyBase.customProjectileSpeeds[7]);
    }
    private void PoisonSpit3()
    {
        SpawnPoisonEffectOnPoisonSpit(enemyBase.projectilePositions[6].position);
        enemyBase.SpawnProjectile("PoisonSpit- Physics 2", enemyBase.projectilePositions[6].position, enemyBase.customProjectileSpeeds[8]);
    }
    private void PoisonSpit4()
    {
        SpawnPoisonEffectOnPoisonSpit(enemyBase.projectilePositions[7].position);
        enemyBase.SpawnProjectile("PoisonSpit- Physics 2", enemyBase.projectilePositions[7].position, enemyBase.customProjectileSpeeds[9]);
    }
    private void PoisonSpit5()
    {
        SpawnPoisonEffectOnPoisonSpit(enemyBase.projectilePositions[8].position);
        enemyBase.SpawnProjectile("PoisonSpit- Physics 2", enemyBase.projectilePositions[8].position, enemyBase.customProjectileSpeeds[10]);
    }
    private void PoisonSpitDiveAttack()
    {
        // Four projectiles from muzzle 10 with speeds 17 to 20.
        enemyBase.SpawnProjectile("PoisonSpit- Physics 3", enemyBase.projectilePositions[10].position, enemyBase.customProjectileSpeeds[17]);
        enemyBase.SpawnProjectile("PoisonSpit- Physics 3", enemyBase.projectilePositions[10].position, enemyBase.customProjectileSpeeds[18]);
        enemyBase.SpawnProjectile("PoisonSpit- Physics 3", enemyBase.projectilePositions[10].position, enemyBase.customProjectileSpeeds[19]);
        enemyBase.SpawnProjectile("PoisonSpit- Physics 3", enemyBase.projectilePositions[10].position, enemyBase.customProjectileSpeeds[20]);

    }
    private void SpawnSandCrack()
    {
        // The old crack gets a 30 s lifetime and the new one, at the worm's x and height 1.8,
        // becomes the tracked decal.
        if (enemyBase.lastSpawnedDecal)
        {
            enemyBase.lastSpawnedDecal.lifeTime = 30f;
        }
        var decal = enemyBase.objectPooler.GetObject("Sand Crack");
        var comp = decal.GetComponent<SpawnedDecal>();
        decal.transform.position = new Vector3(enemyBase.transform.position.x, 1.8f, 0);
        decal.SetActive(true);
        enemyBase.lastSpawnedDecal = comp;
    }

    private void SpawnShockwaves()
    {
        // Two pooled shockwaves start at muzzle 9 with the same damage and opposite directions,
        // one right and one left.
        var obj1 = enemyBase.objectPooler.GetObject("Worm_Shockwave");
        var obj2 = enemyBase.objectPooler.GetObject("Worm_Shockwave");
        var proj1 = obj1.GetComponent<EnemyProjectile>();
        var proj2 = obj2.GetComponent<EnemyProjectile>();
        proj1.InitializeProjectile(enemyBase.GetDamage(), new Vector2(1, 0));
        proj2.InitializeProjectile(enemyBase.GetDamage(), new Vector2(-1, 0));
        obj1.transform.position = enemyBase.projectilePositions[9].position;
        obj2.transform.position = enemyBase.projectilePositions[9].position;
        obj1.SetActive(true);
        obj2.SetActive(true);
    }

    private void TryRemoveArrows()
    {
        // Archer only: calls DestroyPooledObject on every PlayerProjectile under the worm,
        // inactive ones included.
        if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
         {
             var projectiles = enemyBase.GetComponentsInChildren<PlayerProjectile>(true);
            foreach (var proj in projectiles)
            {
                proj.DestroyPooledObject();
            }
         }
    }

    private void SpawnPoisonEffectOnPoisonSpit(Vector3 newPos)
    {
        // A positive facing x picks the right effect and anything else, zero included, the left
        // one; the effect sits at the given muzzle with z forced to 0.
        if (enemyBase.GetDirection().x > 0)
        {
           var spawnObj = enemyBase.objectPooler.GetObject("Poison Spit Effect R");
           spawnObj.transform.position = new Vector3(newPos.x, newPos.y, 0);
           spawnObj.SetActive(true);
        }
        else
        {
           var spawnObj = enemyBase.objectPooler.GetObject("Poison Spit Effect L");
           spawnObj.transform.position = new Vector3(newPos.x, newPos.y, 0);
           spawnObj.SetActive(true);
        }
    }

    private void SpawnMarkerAtPlayerPositionPosition()
    {
        // Raised by an animation event during the dive; after five markers it does nothing until a
        // new dive resets diveCounter.
        if(diveCounter >= 5) return;

        // Markers go at the worm's own x and height 6, alternating false and true for the last
        // argument, starting with false.
        if (!isDiveDownwards)
        {
            enemyBase.SpawnProjectileMarker(2f, new Vector3(enemyBase.transform.position.x, 6f, 0f), false);
            
        }
        else
        {
            enemyBase.SpawnProjectileMarker(2f, new Vector3(enemyBase.transform.position.x, 6f, 0f), true);    
        }

        isDiveDownwards = !isDiveDownwards;
        diveCounter++;
    }
}
