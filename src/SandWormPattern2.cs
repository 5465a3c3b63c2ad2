/*
 * Runs one boss phase of the sand worm as an IEnemyState: Enter hooks animation events and tunes
 * cooldowns by difficulty, Execute runs every tick, and Exit unhooks the same custom and attack
 * handlers. Each tick HandleBossMainLogic picks at most one action and only fires an animator
 * trigger; the projectiles themselves are spawned later by the animation-event handlers. Timers
 * refills the cooldown flags but is skipped while attacking or flinching, while UnrestrictedTimers
 * drives the intro wait and the delayed tail strike regardless of state. The attackRest flag, set
 * on every attack end, holds back new actions until its countdown expires.
 */
using System;
using DG.Tweening;
using TarodevController;
using UnityEngine;
using Array = System.Array;
using Random = UnityEngine.Random;

public class SandWormPattern2 : IEnemyState { //Quicksand

    private EnemyBase enemyBase;
    /// <summary>
    /// True from the end of an attack until attackRestCooldown runs out; while set,
    /// HandleBossMainLogic starts nothing and Timers advances no other cooldown.
    /// </summary>
    private bool attackRest;
    private float attackRestTimer;
    private float attackRestCooldown = 0.8f;
    /// <summary>
    /// Set each tick from the target's x against zero; RepositionWorm uses it to surface on the
    /// opposite half of the arena.
    /// </summary>
    private bool isPlayerAtRight;
    /// <summary>
    /// Seconds before a burrow can start; this wait counts twice as fast while the target is in
    /// melee range.
    /// </summary>
    private float burrowInCooldown = 3.5f;
    private bool canBurrowIn;
    private float burrowInTimer;
    private bool isBurrowedIn;
    /// <summary>
    /// Seconds spent underground before surfacing; the worm is moved one second in.
    /// </summary>
    private float burrowOutCooldown = 4f;
    private bool canBurrowOut;
    private float burrowOutTimer;
    /// <summary>
    /// Limits RepositionWorm to a single call per burrow; cleared when a new burrow starts.
    /// </summary>
    private bool doOnceBurrowOutReposition;
    private bool canPoisonSpitHorizontal;
    private float poisonSpitHorizontalTimer;
    private float poisonSpitHorizontalCooldown = 0.8f;
    private bool canPoisonSpitVertical;
    private float poisonSpitVerticalTimer;
    private float poisonSpitVerticalCooldown = 1.1f;
    private bool canSpawnTail;
    private float spawnTailTimer;
    private float spawnTailCooldown = 0.8f;
    /// <summary>
    /// Set by SpawnTail and not cleared in this class; doOnceSpawnTail is what stops the tail
    /// strike from repeating.
    /// </summary>
    private bool spawnDelayedTail;
    private float spawnTailDelayTimer;
    private float spawnTailDelay = 1.7f;
    private bool doOnceSpawnTail;
    private bool doOnce;
    private bool isDeath;
    /// <summary>
    /// Flips on each VerticalSpit call to alternate between two sets of six projectile speeds.
    /// </summary>
    private bool isAlternate;
    private bool introWaitFinished;
    /// <summary>
    /// Seconds after Enter before the boss may act; counted down in UnrestrictedTimers.
    /// </summary>
    private float introWaitTimer = 2f;
    public void Enter(EnemyBase enemyBase)
    {
        // The handlers added below are removed again in Exit; the two lists must stay matched so
        // none keeps firing on the shared EnemyBase after the state changes.
        this.enemyBase = enemyBase;
        
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;

        enemyBase.EvCustomEvents[1] += VerticalSpit;
        enemyBase.EvCustomEvents[2] += HorizontalSpit;
        enemyBase.EvCustomEvents[9] += SpawnSandCrack;
        enemyBase.EvCustomEvents[11] += TryRemoveArrows;
        enemyBase.EvCustomEvents[12] += SpawnPoisonEffectOnPoisonSpit;
        
        // Heroic and Nightmare shorten the rest and attack cooldowns and lengthen the burrow wait
        // to 4 s; any other difficulty keeps the field defaults.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            attackRestCooldown = 0.6f;
            burrowInCooldown = 4f;
            poisonSpitHorizontalCooldown = 0.6f;
            poisonSpitVerticalCooldown = 0.9f;
            spawnTailCooldown = 0.6f;
        }else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            attackRestCooldown = 0.4f;
            burrowInCooldown = 4f;
            poisonSpitHorizontalCooldown = 0.4f;
            poisonSpitVerticalCooldown = 0.7f;
            spawnTailCooldown = 0.4f;
        }

        // Turns on the arena wind through the battle manager's first misc object, with a scroll
        // speed of 5.
        var wind = enemyBase.battleManager.miscObjects[0].GetComponent<WindController>();
        wind.windEffectObject.scrollSpeed = 5f;
        wind.isWindActive = true;
        // Starts with the tail ready, so the tail strike is available as soon as the intro wait
        // ends; only a ready burrow outranks it.
        canSpawnTail = true;
    }

    public void Execute()
    {
        // Nothing runs, timers included, while the player is dead, so every cooldown pauses.
        if (enemyBase.TargetController.isDead) return;
        
        
        // An x of exactly zero counts as the left side.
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
        // Cooldowns freeze during attacks and flinches, so each one measures free time between
        // actions rather than time since the action was chosen.
        if (!enemyBase.Attack && !enemyBase.Flinch)
        {
            Timers();
        }
        // Runs every tick whatever the attack state, so the intro wait and the tail delay keep
        // real time.
        UnrestrictedTimers();
    }
    

    private void AttackEntered()
    {
    }
    private void AttackEnded()
    {
        // Every attack end starts the rest window, whichever action it was.
        attackRestTimer = attackRestCooldown;
        attackRest = true;
        // Once the death sequence has begun, the next attack end tells the worm animator the death
        // animation is done.
        if (isDeath)
        {
            enemyBase.otherAnimators[1].SetBool("Finished Death 2 Anim", true);
        }
    }

    public void Exit()
    {
        // Removes the same handlers added in Enter so the next state can bind these event slots.
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;

        enemyBase.EvCustomEvents[1] -= VerticalSpit;
        enemyBase.EvCustomEvents[2] -= HorizontalSpit;
        enemyBase.EvCustomEvents[9] -= SpawnSandCrack;
        enemyBase.EvCustomEvents[11] -= TryRemoveArrows;
        enemyBase.EvCustomEvents[12] -= SpawnPoisonEffectOnPoisonSpit;
    }

    

    public void OnTriggerEnter(Collider2D other)
    {
        
    }

    private void HandleBossMainLogic()
    {
        // No new action while an attack animation plays, during the rest window, or before the
        // intro wait ends.
        if(enemyBase.Attack || attackRest || !introWaitFinished) return;


        // Underground the only possible action is surfacing; above ground the checks run in fixed
        // priority of burrow, tail, vertical spit, then horizontal spit, and only one fires per
        // tick.
        if (isBurrowedIn)
        {
            if (canBurrowOut)
            {
                // The crack decal goes at the worm's current x, which RepositionWorm has already
                // moved away from the player during the burrow.
                canBurrowOut = false;
                isBurrowedIn = false;
                SpawnSandCrack();
                enemyBase.otherAnimators[1].SetTrigger("BurrowOut");
            }
        }
        else
        {
            if (canBurrowIn)
            {
                canBurrowIn = false;
                isBurrowedIn = true;
                // Re-arms the single reposition for this burrow.
                doOnceBurrowOutReposition = false;
                enemyBase.otherAnimators[1].SetTrigger("BurrowIn");

            }else if (canSpawnTail)
            {
                canSpawnTail = false;
                enemyBase.otherAnimators[1].SetTrigger("P2 Spawn Tail");
                // Only arms the delayed strike; the projectile lands spawnTailDelay seconds later
                // at wherever the target is at that moment.
                SpawnTail();
            } else if (canPoisonSpitVertical)
            {
                canPoisonSpitVertical = false;
                enemyBase.otherAnimators[1].SetTrigger("P2 Spit Vertical");
            }else if (!enemyBase.InMeleeRange)
            {
                if (canPoisonSpitHorizontal)
                {
                    canPoisonSpitHorizontal = false;
                    enemyBase.otherAnimators[1].SetTrigger("P2 Spit Forward");
                }
                
            }
                
        }
        
        



    }

    private void HandleRemainingHealth()
    {
        // Only evaluated on ticks where the enemy registers damage.
        if (enemyBase.isDamaged)
        {
            float constantPercentage = 0f;
            var maxHealthofAI = enemyBase.currentHealth;
            var currentMaxHealth = enemyBase.maxHealth;
            // Current health as a percentage of max health; the branch below runs when it reaches
            // zero or less.
            constantPercentage = (maxHealthofAI / currentMaxHealth) * 100;

            if (constantPercentage <= 0f)
            {
                // doOnce keeps the death animation, audio, music phase change and UI phase advance
                // to a single run even if damage keeps arriving.
                if (!doOnce)
                {
                    doOnce = true;
                    isDeath = true;

                    enemyBase.otherAnimators[1].SetBool("P2 Death", true);
                    enemyBase.PlayRoundRobinAudio(22);
                    enemyBase.battleMusicManager.ChangePhase(2);
                    enemyBase.TargetController.battleUIHandler.NextPhase();
                }
            }


        }
    }

    private void Timers()
    {
        // The rest countdown runs first and, while active, blocks every other cooldown below.
        if (attackRest)
        {
            if (attackRestTimer > 0)
            {
                attackRestTimer -= Time.deltaTime;
            }
            else
            {
                attackRest = false;
                // Clears the matching flag on enemyData as well so both stay in step.
                enemyBase.enemyData.attackRest = false;
            }
        }

        if (attackRest) return;
        // The burrow wait only advances above ground and only while no burrow is already pending.
        if (!canBurrowIn)
        {
            if (!isBurrowedIn)
            {
                if (burrowInTimer < burrowInCooldown)
                {
                    if (enemyBase.InMeleeRange)
                    {
                        // In melee range the wait halves: with the 3.5 s default a burrow becomes
                        // ready after 1.75 s.
                        burrowInTimer += Time.deltaTime * 2;
                    }
                    else
                    {
                        burrowInTimer += Time.deltaTime;
                    }
                    
                }
                else
                {
                    // Resetting here means the next burrow's wait starts from zero once this one
                    // is used.
                    burrowInTimer = 0;
                    canBurrowIn = true;
                }
            }
        }
        if (!canBurrowOut)
        {
            // Counts only underground; with the 4 s default the worm is moved at just past 1 s and
            // may surface at 4 s.
            if (isBurrowedIn)
            {
                if (burrowOutTimer < burrowOutCooldown)
                {
                    burrowOutTimer += Time.deltaTime;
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

        // Each attack cooldown below refills on its own and only restarts counting once
        // HandleBossMainLogic uses up its flag.
        if (!canPoisonSpitHorizontal)
        {
            if (poisonSpitHorizontalTimer < poisonSpitHorizontalCooldown)
            {
                poisonSpitHorizontalTimer += Time.deltaTime;
            }
            else
            {
                poisonSpitHorizontalTimer = 0f;
                canPoisonSpitHorizontal = true;
            }
        }
        
        if (!canPoisonSpitVertical)
        {
            if (poisonSpitVerticalTimer < poisonSpitVerticalCooldown)
            {
                poisonSpitVerticalTimer += Time.deltaTime;
            }
            else
            {
                poisonSpitVerticalTimer = 0f;
                canPoisonSpitVertical = true;
            }
        }
        
        if (!canSpawnTail)
        {
            if (spawnTailTimer < spawnTailCooldown)
            {
                spawnTailTimer += Time.deltaTime;
            }
            else
            {
                spawnTailTimer = 0f;
                canSpawnTail = true;
            }
        }
        
    }
    

    private void UnrestrictedTimers()
    {
        //This lets us spawn the tail after a certain time, without the timer being affected by current state
        if (spawnDelayedTail)
        {
            // Counts down from the spawnTailDelay value set in SpawnTail.
            if (spawnTailDelayTimer > 0)
            {
                spawnTailDelayTimer -= Time.deltaTime;
            }
            else
            {
                // Fires once per SpawnTail call; the marker and the projectile both use the
                // target's current x and z, with the projectile at height 1.55.
                if (!doOnceSpawnTail)
                {
                    doOnceSpawnTail = true;
                    SpawnProjectileMarker();
                    enemyBase.SpawnProjectile("Worm Tail Projectile", new Vector3(enemyBase.Target.position.x, 1.55f, enemyBase.Target.position.z));
                }
            }
        }

        if (!introWaitFinished)
        {
            // The 2 s intro wait; when it ends a ground crack appears, the first two of
            // otherGameObjects swap visibility and SetInvincible is called.
            if (introWaitTimer > 0)
            {
                introWaitTimer -= Time.deltaTime;
            }
            else
            {
                introWaitFinished = true;
                SpawnSandCrack();
                enemyBase.otherGameObjects[0].SetActive(false);
                enemyBase.otherGameObjects[1].SetActive(true);
                enemyBase.SetInvincible(1);
            }
        }
        
    }

    private void RepositionWorm()
    {
        // Surfaces on the half away from the player: integer Random.Range excludes its max, so x
        // is -14 to -2 when the player is right of zero and 1 to 13 otherwise.
        float spawnPosX = 0f;
        if (isPlayerAtRight)
        {
            spawnPosX = Random.Range(-14, -1);
        }
        else
        {
            spawnPosX = Random.Range(1, 14);
        }
        enemyBase.transform.position = new Vector3(spawnPosX, enemyBase.transform.position.y, enemyBase.transform.position.z);
        
        // Shows a marker at the new x and height 4, passing 2f and false where the tail marker
        // passes 3f and true.
        enemyBase.SpawnProjectileMarker(2f, new Vector3(spawnPosX, 4f, 0f), false);
    }

    private void VerticalSpit()
    {
        // Animation-event handler: six projectiles share muzzle 3, using speeds 0 to 5 on one call
        // and 11 to 16 on the next, so consecutive vertical spits scatter differently.
        if (!isAlternate)
        {
            enemyBase.SpawnProjectile("PoisonSpit- Physics 2", enemyBase.projectilePositions[3].position, enemyBase.customProjectileSpeeds[0]);
            enemyBase.SpawnProjectile("PoisonSpit- Physics 2", enemyBase.projectilePositions[3].position, enemyBase.customProjectileSpeeds[1]);
            enemyBase.SpawnProjectile("PoisonSpit- Physics 2", enemyBase.projectilePositions[3].position, enemyBase.customProjectileSpeeds[2]);
            enemyBase.SpawnProjectile("PoisonSpit- Physics 2", enemyBase.projectilePositions[3].position, enemyBase.customProjectileSpeeds[3]);
            enemyBase.SpawnProjectile("PoisonSpit- Physics 2", enemyBase.projectilePositions[3].position, enemyBase.customProjectileSpeeds[4]);
            enemyBase.SpawnProjectile("PoisonSpit- Physics 2", enemyBase.projectilePositions[3].position, enemyBase.customProjectileSpeeds[5]);
        }
        else
        {
            enemyBase.SpawnProjectile("PoisonSpit- Physics 2", enemyBase.projectilePositions[3].position, enemyBase.customProjectileSpeeds[11]);
            enemyBase.SpawnProjectile("PoisonSpit- Physics 2", enemyBase.projectilePositions[3].position, enemyBase.customProjectileSpeeds[12]);
            enemyBase.SpawnProjectile("PoisonSpit- Physics 2", enemyBase.projectilePositions[3].position, enemyBase.customProjectileSpeeds[13]);
            enemyBase.SpawnProjectile("PoisonSpit- Physics 2", enemyBase.projectilePositions[3].position, enemyBase.customProjectileSpeeds[14]);
            enemyBase.SpawnProjectile("PoisonSpit- Physics 2", enemyBase.projectilePositions[3].position, enemyBase.customProjectileSpeeds[15]);
            enemyBase.SpawnProjectile("PoisonSpit- Physics 2", enemyBase.projectilePositions[3].position, enemyBase.customProjectileSpeeds[16]);
        }
        isAlternate = !isAlternate;
    }

    private void HorizontalSpit()
    {
        // A single projectile from muzzle 2, fired by its animation event.
        enemyBase.SpawnProjectile("PoisonSpit 2", enemyBase.projectilePositions[2].position);
    }
    private void SpawnTail()
    {
        // Arms the delayed strike that UnrestrictedTimers completes; clearing doOnceSpawnTail lets
        // it fire again.
        doOnceSpawnTail = false;
        spawnTailDelayTimer = spawnTailDelay;
        spawnDelayedTail = true;
    }
    private void SpawnProjectileMarker()
    {
        // Warns of the tail at the target's x and z, height 5.
        enemyBase.SpawnProjectileMarker(3f, new Vector3(enemyBase.Target.position.x, 5f, enemyBase.Target.position.z), true);
    }

    private void SpawnSandCrack()
    {
        // Gives the previous crack a 30 s lifetime before the reference is replaced, so only the
        // newest crack is tracked.
        if (enemyBase.lastSpawnedDecal)
        {
            enemyBase.lastSpawnedDecal.lifeTime = 30f;
        }
        // Taken from the pool, placed at the worm's x and height 1.8, then activated.
        var decal = enemyBase.objectPooler.GetObject("Sand Crack");
        var comp = decal.GetComponent<SpawnedDecal>();
        decal.transform.position = new Vector3(enemyBase.transform.position.x, 1.8f, 0);
        decal.SetActive(true);
        enemyBase.lastSpawnedDecal = comp;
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
    private void SpawnPoisonEffectOnPoisonSpit()
    {
        // A positive facing x picks the right effect and anything else, zero included, the left
        // one; both sit at muzzle 2's x and muzzle 0's height with z 0.
        if (enemyBase.GetDirection().x > 0)
        {
           var spawnObj = enemyBase.objectPooler.GetObject("Poison Spit Effect R");
           spawnObj.transform.position = new Vector3(enemyBase.projectilePositions[2].position.x, enemyBase.projectilePositions[0].position.y, 0);
           spawnObj.SetActive(true);
        }
        else
        {
           var spawnObj = enemyBase.objectPooler.GetObject("Poison Spit Effect L");
           spawnObj.transform.position = new Vector3(enemyBase.projectilePositions[2].position.x, enemyBase.projectilePositions[0].position.y, 0);
           spawnObj.SetActive(true);
        }
    }
}
