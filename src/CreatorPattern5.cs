/*
 * Runs one attack pattern of the Creator boss. It counts down a rest after each attack and a short
 * cooldown, then picks three magic effects whose circle indices differ and starts a cast
 * animation. The animator's custom events then show the matching magic circles (event 1) and fire
 * the effects (event 0). Some effects finish over later frames through timers that tick every
 * frame: functions, the second protocol shot and the beams. After the casting timer runs out, the
 * cast ends and the circles are hidden. A teleport sequence can also pause the main logic while
 * waitingTimer counts down.
 */
using UnityEngine;
using DG.Tweening;

public class CreatorPattern5 : IEnemyState
{
    private EnemyBase enemyBase;

    private float attackRestCooldown = 1f;
    private bool attackRest;
    private float attackRestTimer;

    private float creatorPhase4SetCooldown = 1.2f;
    private bool canCreatorPhase4Set;
    private float creatorPhase4SetTimer;

    private int functionCount = 2;
    private bool spawningFunctions;
    private float spawnFunctionDelay = 0.3f;
    private float spawnFunctionDelayTimer;
    private int functionCounter;
    private bool creatorFunctionEnabled;

    int protocolCounter;
    Vector3 protocolPos1;
    Vector3 protocolPos2;
    float protocolDelayTimer;
    bool castingProtocol;
    bool protocolEnabled = false;

    float creatorBeamDelayTimer;
    bool castingCreatorBeam;
    Vector3 creatorBeamPos;
    Vector3 creatorBeamPos2;
    bool creatorBeamEnabled;

    private float teleportTimer;
    private Vector3 newTeleportPosition;
    private bool isTeleporting;
    private bool doTeleportOnce = true;

    private float repositionTimer;
    private float repositionCooldown = 5;
    private bool canReposition;

    private float waitingTimer;
    private float waitingDuration = 2;

    private float waitBeforeAvoidTimer;

    private int magicCircleIndex;
    private int magicCircleIndex2;
    private int magicCircleIndex3;

    private int magicIndex1;
    private int magicIndex2;
    private int magicIndex3;

    private int randomAnimIndex;
    private bool isCastingMagic;
    private float castingTimer;
    private float castingDelay = 12;

    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;

        this.enemyBase.EvEndAttack += AttackEnded;
        this.enemyBase.EvEnterAttack += AttackEntered;

        // A new eight-slot array replaces any handlers already on EvCustomEvents, so only slots 0
        // and 1 are wired here, and Exit removes them again.
        this.enemyBase.EvCustomEvents = new System.Action[8];
        this.enemyBase.EvCustomEvents[0] += Phase4Magic;
        this.enemyBase.EvCustomEvents[1] += ShowMagicCircles;

        // Difficulty only shortens timings: Heroic rests 0.75 s, Nightmare rests 0.4 s and casts
        // for 10 s instead of 12; any other difficulty keeps the field defaults.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            attackRestCooldown = 0.75f;
            castingDelay = 12;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            attackRestCooldown = 0.4f;
            castingDelay = 10;
        }

        this.enemyBase.SetGravity(0);


        this.enemyBase.AdjustEnemyStats();
    }

    public void Execute()
    {
        if (enemyBase.TargetController.isDead) return;

        HandleBossMainLogic();

        HandleRemainingHealth();

        // Rest and the phase cooldown only advance while the boss is neither attacking nor
        // flinching, but effect timers in UnrestrictedTimers run regardless.
        if (!enemyBase.Attack && !enemyBase.Flinch)
            Timers();

        UnrestrictedTimers();  
    }

    private void AttackEntered()
    {

    }

    private void AttackEnded() {

        Rest();
    }

    public void Exit()
    {
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;

        enemyBase.EvCustomEvents[0] -= Phase4Magic;
        enemyBase.EvCustomEvents[1] -= ShowMagicCircles;
    }


    public void OnTriggerEnter(Collider2D other)
    {

    }

    private void HandleBossMainLogic()
    {
        float distance = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        // Main logic is gated in order: the post-teleport wait first, then an active cast, and
        // only then may a new magic set start.
        if (waitingTimer > 0)
        {
            waitingTimer -= Time.deltaTime;
            return;
        }
        
        if (isCastingMagic)
        {
            // castingTimer is loaded when the set is chosen, but it only counts down once
            // Phase4Magic has set isCastingMagic, so the casting time is measured from the moment
            // the effects fire.
            if (castingTimer > 0)
            {
                castingTimer -= Time.deltaTime;
                return;
            }
            else
            {
                if (randomAnimIndex == 0)
                {
                    enemyBase.otherAnimators[1].SetBool("IsCasting4", false);
                    enemyBase.otherAnimators[1].SetTrigger("EndCast4");
                }
                else if (randomAnimIndex == 1)
                {
                    enemyBase.otherAnimators[1].SetBool("IsCasting5", false);
                    enemyBase.otherAnimators[1].SetTrigger("EndCast5");
                }

                enemyBase.otherSpriteRenderers[1].gameObject.SetActive(false);
                enemyBase.otherSpriteRenderers[2].gameObject.SetActive(false);
                enemyBase.otherSpriteRenderers[3].gameObject.SetActive(false);

                isCastingMagic = false;
                return;
            }
        }


        if (canCreatorPhase4Set)
        {
            if (HasFinishedAttacking())
            {
                canCreatorPhase4Set = false;

                // The int overload excludes its upper bound, so each raw index is 0 to 10, never
                // 11.
                magicIndex1 = Random.Range(0, 11);
                magicIndex2 = Random.Range(0, 11);
                magicIndex3 = Random.Range(0, 11);

                // Rerolls until the three mapped circle indices are pairwise distinct. Because 0/6
                // and 1/7 both map to circle 0, side magic and slanted rain can never be picked
                // together. Example: indices 2, 8, 4 give circles 1, 1, 3, so magicIndex2 is
                // rerolled; after that, magicIndex3 is rerolled until it clashes with neither.
                while (GetCorrectMagicCircleIndex(magicIndex2) == GetCorrectMagicCircleIndex(magicIndex1)
                    || GetCorrectMagicCircleIndex(magicIndex2) == GetCorrectMagicCircleIndex(magicIndex3))
                {
                    magicIndex2 = Random.Range(0, 11);
                }

                while (GetCorrectMagicCircleIndex(magicIndex3) == GetCorrectMagicCircleIndex(magicIndex1)
                    || GetCorrectMagicCircleIndex(magicIndex3) == GetCorrectMagicCircleIndex(magicIndex2))
                {
                    magicIndex3 = Random.Range(0, 11);
                }

                // The circle indices start as copies of the raw indices. ShowMagicCircles later
                // converts them in place, while the magicIndex fields stay raw for ApplyMagic.
                magicCircleIndex = magicIndex1;
                magicCircleIndex2 = magicIndex2;
                magicCircleIndex3 = magicIndex3;
                // With the int overload, Random.Range(0, 1) returns 0.
                randomAnimIndex = Random.Range(0, 1);

                if (randomAnimIndex == 0)
                {
                    enemyBase.otherAnimators[1].SetBool("IsCasting4", true);
                    enemyBase.otherAnimators[1].SetTrigger("StartCast4");
                }
                else if (randomAnimIndex == 1)
                {
                    enemyBase.otherAnimators[1].SetBool("IsCasting5", true);
                    enemyBase.otherAnimators[1].SetTrigger("StartCast5");
                }

                castingTimer = castingDelay;

                return;
            }
        }
    }

    private void HandleRemainingHealth()
    {
        // A percentage of 0 or below means the boss is dead, so its velocity is zeroed. For
        // example, 0 / 500 * 100 = 0.
        if (enemyBase.isDamaged)
        {
            float healthInPercent = 0;
            float currentHealth = enemyBase.currentHealth;
            float maxHealth = enemyBase.maxHealth;

            healthInPercent = (currentHealth / maxHealth) * 100;

            if (healthInPercent <= 0)
            {
                enemyBase.ZeroVelocity();
            }
        }
    }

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
                enemyBase.enemyData.attackRest = false;

            }
        }

        // While resting, the phase cooldown below is frozen; it still advances during a
        // post-teleport wait or an active cast.
        if (attackRest && waitingTimer <= 0 && !isCastingMagic)
            return;

        if (!canCreatorPhase4Set)
        {
            // Accumulates frame time until it reaches creatorPhase4SetCooldown (1.2 s), then
            // resets and allows HandleBossMainLogic to choose a new magic set.
            if (creatorPhase4SetTimer < creatorPhase4SetCooldown)
            {
                creatorPhase4SetTimer += Time.deltaTime;
            }
            else
            {
                creatorPhase4SetTimer = 0;
                canCreatorPhase4Set = true;
            }
        }
    }

    private void UnrestrictedTimers()
    {
        // After TeleportToCenter's 0.3 s delay, TeleportOut runs once; doTeleportOnce stays true
        // afterwards, so it does not repeat.
        if (teleportTimer > 0)
        {
            teleportTimer -= Time.deltaTime;            
        }
        else if(!doTeleportOnce)
        {
            doTeleportOnce = true;
            TeleportOut();
        }


        if (spawningFunctions)
        {
            // The first function spawns 0.3 s after StartCreatorFunction. Resetting the timer to
            // -3 makes each later spawn wait 3.3 s. With functionCount 2, spawns come at 0.3 s and
            // 3.6 s, and on the next frame the counter resets and spawning stops.
            if (functionCounter < functionCount)
            {
                if (spawnFunctionDelayTimer < spawnFunctionDelay)
                {
                    spawnFunctionDelayTimer += Time.deltaTime;
                }
                else
                {
                    spawnFunctionDelayTimer = -3;
                    enemyBase.SpawnProjectile("Creator Function", new Vector3(0, 13, 0));
                    functionCounter++;
                }
            }
            else
            {
                functionCounter = 0;
                spawningFunctions = false;
            }
        }

        // Fires the second Protocol 1 shot at the mirrored negative-x position 1 s after the first
        // one from StartCreatorProtocol.
        if (castingProtocol)
        {
            if (protocolDelayTimer > 0)
            {
                protocolDelayTimer -= Time.deltaTime;
            }
            else
            {
                castingProtocol = false;
                enemyBase.SpawnProjectile("Creator Protocol 1", protocolPos2);
            }
        }

        if (castingCreatorBeam)
        {
            // The beam effect decals act as a 2-second warning; the beams then drop from y = 20 at
            // the same x positions.
            if (creatorBeamDelayTimer < 2)
            {
                creatorBeamDelayTimer += Time.deltaTime;
            }
            else
            {
                enemyBase.SpawnDecalAtPosition("Creator Beam", new Vector3(creatorBeamPos.x, 20, 0));
                enemyBase.SpawnDecalAtPosition("Creator Beam", new Vector3(creatorBeamPos2.x, 20, 0));
                castingCreatorBeam = false;
            }
        }

    }

    private bool HasFinishedAttacking()
    {
        // True only when no attack is running and the post-attack rest has expired.
        if (!enemyBase.Attack && !attackRest)
        {
            return true;
        }

        return false;
    }

    private void Rest()
    {
        // Called from the attack-ended event, so every finished attack starts a rest of
        // attackRestCooldown seconds that Timers counts down.
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

    /// <summary>
    /// Schedules TeleportOut after 0.3 s, hides both extra animators and plays the outgoing effect
    /// 1 unit above the current position. For the Archer, player projectiles parented under the
    /// boss are returned to their pool first.
    /// </summary>
    private void TeleportToCenter(Vector3 teleportPosition)
    {
        newTeleportPosition = teleportPosition;
        teleportTimer = 0.3f;
        doTeleportOnce = false;

        if(GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
        {
            PlayerProjectile[] projectilesChild = enemyBase.GetComponentsInChildren<PlayerProjectile>(true);

            foreach (PlayerProjectile projectile in projectilesChild)
            {
                projectile.DestroyPooledObject();
            }
        }

        enemyBase.SpawnDecalAtPosition("Creator Teleport Out", new Vector3(enemyBase.transform.position.x,
            enemyBase.transform.position.y + 1f, 0));
        enemyBase.otherAnimators[0].gameObject.SetActive(false);
        enemyBase.otherAnimators[1].gameObject.SetActive(false);

        isTeleporting = true;
    }

    private void TeleportOut()
    {
        // Only otherAnimators[1] is re-shown here. Setting waitingTimer holds HandleBossMainLogic
        // for waitingDuration (2 s) after arriving.
        enemyBase.Attack = false;
        enemyBase.SpawnDecalAtPosition("Creator Teleport In", new Vector3(newTeleportPosition.x, newTeleportPosition.y + 1f, 0));
        enemyBase.transform.position = newTeleportPosition;
        enemyBase.otherAnimators[1].gameObject.SetActive(true);
        enemyBase.PlayRoundRobinAudio(20);
        waitingTimer = waitingDuration;
        isTeleporting = false;
    }

    private void SpawnSideProjectiles()
    {
        // Puts the rain spawner on the negative-x side when the boss faces right and on the
        // positive-x side otherwise. The spawner's height is kept and only the sign of its x
        // changes.
        if (enemyBase.IsFacingRight())
        {
            enemyBase.enemyData.makeRainSpawner.transform.position = new Vector3(-Mathf.Abs(enemyBase.enemyData.makeRainSpawner.transform.position.x),
                enemyBase.enemyData.makeRainSpawner.transform.position.y, 0);
        }
        else
        {
            enemyBase.enemyData.makeRainSpawner.transform.position = new Vector3(Mathf.Abs(enemyBase.enemyData.makeRainSpawner.transform.position.x),
                enemyBase.enemyData.makeRainSpawner.transform.position.y, 0);
        }
        enemyBase.enemyData.makeRainSpawner.SpawnProjectilesRandomly(enemyBase.enemyData.makeRainDelay,
            enemyBase.enemyData.makeRainSpawnAmount, enemyBase.enemyData.isHorizontalMakeRain);
    }

    /// <summary>
    /// Bound to custom event 0, so it fires from the cast animation. All three chosen effects
    /// trigger together, and the casting countdown starts.
    /// </summary>
    private void Phase4Magic()
    {
        ApplyMagic(magicIndex1);
        ApplyMagic(magicIndex2);
        ApplyMagic(magicIndex3);

        isCastingMagic = true;
    }

    private void ApplyMagic(int index)
    {
        // Each effect has two raw indices, n and n + 6, so the 0..10 roll maps onto six effects.
        // Index 11 is handled here and in GetCorrectMagicCircleIndex, but the roll never produces
        // it.
        switch (index)
        {
            case 0:
            case 6:
                //Spawn side magic
                SpawnSideProjectiles();
                break;
            case 1:
            case 7:
                //Incoming magic
                StartMakeRainSlantProjectile();
                break;
            case 2:
            case 8:
                Hadouken(new Vector3(8, 5, 0));
                Hadouken(new Vector3(-8, 5, 0));
                //Hadoken magic
                break;
            case 3:
            case 9:
                //Creator function
                StartCreatorFunction();
                break;
            case 4:
            case 10:
                //Creator protocol
                StartCreatorProtocol();
                break;
            case 5:
            case 11:
                //Creator beam
                StartCreatorBeam();
                break;
        }
    }

    private void ShowMagicCircles()
    {
        // Converts the stored raw indices in place to circle indices, which select a color and
        // sprite for each of the three circle renderers. Example: raw 9 becomes circle 2, so it
        // uses myColors[2] and otherSprites[2].
        enemyBase.PlayRoundRobinAudio(8);

        magicCircleIndex = GetCorrectMagicCircleIndex(magicCircleIndex);
        magicCircleIndex2 = GetCorrectMagicCircleIndex(magicCircleIndex2);
        magicCircleIndex3 = GetCorrectMagicCircleIndex(magicCircleIndex3);

        enemyBase.otherSpriteRenderers[1].color = enemyBase.myColors[magicCircleIndex];
        enemyBase.otherSpriteRenderers[1].sprite = enemyBase.otherSprites[magicCircleIndex];

        enemyBase.otherSpriteRenderers[2].color = enemyBase.myColors[magicCircleIndex2];
        enemyBase.otherSpriteRenderers[2].sprite = enemyBase.otherSprites[magicCircleIndex2];

        enemyBase.otherSpriteRenderers[3].color = enemyBase.myColors[magicCircleIndex3];
        enemyBase.otherSpriteRenderers[3].sprite = enemyBase.otherSprites[magicCircleIndex3];

        enemyBase.otherSpriteRenderers[1].gameObject.SetActive(true);
        enemyBase.otherSpriteRenderers[2].gameObject.SetActive(true);
        enemyBase.otherSpriteRenderers[3].gameObject.SetActive(true);
    }

    private int GetCorrectMagicCircleIndex(int input)
    {
        // Maps a raw effect index to one of five circle visuals: effects 0/6 and 1/7 share circle
        // 0. Values outside 0..11 also fall back to 0.
        if (input == 0 || input == 6)
        {
            return 0;
        }
        else if (input == 1 || input == 7)
        {
            return 0;
        }
        else if (input == 2 || input == 8)
        {
            return 1;
        }
        else if (input == 3 || input == 9)
        {
            return 2;
        }
        else if (input == 4 || input == 10)
        {
            return 3;
        }
        else if (input == 5 || input == 11)
        {
            return 4;
        }

        return 0;
    }

    private void Hadouken(Vector3 newPos)
    {
        enemyBase.SpawnProjectile("Creator Hadouken Projectile", newPos);
    }

    private void StartMakeRainSlantProjectile()
    {
        // Passes 1, 10 and true in the same argument order as the call in SpawnSideProjectiles:
        // delay, amount and horizontal flag.
        ProjectileSpawner makeRainSpawner = enemyBase.GetMakeRainSpawner("Creator Slant Projectile");

        makeRainSpawner.SpawnProjectilesRandomly(1, 10, true);
    }

    private void StartCreatorFunction()
    {
        // Only arms the spawning; the actual spawns happen over time in UnrestrictedTimers.
        spawningFunctions = true;
        functionCounter = 0;
        spawnFunctionDelayTimer = 0;
    }

    private void StartCreatorProtocol()
    {
        // Rotates through three variants on successive casts: 0, 1, 2 and back to 0. Variant 0
        // fires one shot at x 8..12 now and queues a mirrored shot after 1 s.
        if(protocolCounter == 0)
        {
            float randNum = Random.Range(8, 13);
            float randNum2 = Random.Range(-8, -13);
            protocolPos1 = new Vector3(randNum, 8, 0);
            protocolPos2 = new Vector3(randNum2, 8, 0);
            protocolDelayTimer = 1;
            enemyBase.SpawnProjectile("Creator Protocol 1", protocolPos1);
            castingProtocol = true;
        }
        else if(protocolCounter == 1)
        {
            enemyBase.SpawnProjectile("Creator Protocol 2", new Vector3(10, -1.3f, 0));
        }
        else if(protocolCounter == 2)
        {
            enemyBase.SpawnProjectile("Creator Protocol 3", new Vector3(8, 8, 0));
        }

        protocolCounter++;

        if (protocolCounter > 2)
        {
            protocolCounter = 0;
        }
    }

    private void StartCreatorBeam()
    {
        // The int overloads give left x in -15..-11 and right x in 10..14. The effects mark the
        // ground at y -1.86 before the beams fall there.
        int posX = Random.Range(-15, -10);
        int posX2 = Random.Range(10, 15);
        creatorBeamPos = new Vector3(posX, -1.86f, 0);
        creatorBeamPos2 = new Vector3(posX2, -1.86f, 0);
        enemyBase.SpawnDecalAtPosition("Creator Beam Effect", creatorBeamPos);
        enemyBase.SpawnDecalAtPosition("Creator Beam Effect", creatorBeamPos2);
        creatorBeamDelayTimer = 0;
        castingCreatorBeam = true;
    }
}
