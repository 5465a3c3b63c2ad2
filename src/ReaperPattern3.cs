/*
 * Runs one boss attack state: Enter hooks the enemy's animation-event delegates to the handlers
 * below and scales cooldowns by difficulty, Execute runs every frame, and Exit unhooks the same
 * handlers. Each frame HandleBossMainLogic picks at most one action through an if/else chain in
 * fixed priority: invisible slash, ground cast in progress, phase-out teleport, scythes, ground
 * cast, phase out, cast, spin slash, slash, avoid, chase, idle. Each action clears its own ready
 * flag, and Timers sets the flag again once that action's cooldown has passed. Animation events
 * feed results back: AttackEnded starts a rest, MakeRainEnded and GroundEnd end a ground cast, and
 * Damaged counts hits taken during one.
 */
using UnityEngine;
using DG.Tweening;

public class ReaperPattern3 : IEnemyState
{
    /// <summary>
    /// Assigned only in Enter, and every other method uses it, so Enter must run before Execute or
    /// any event handler.
    /// </summary>
    private EnemyBase enemyBase;
    
    /// <summary>
    /// While true, Timers counts attackRestTimer down from attackRestCooldown and returns early, so
    /// no other cooldown advances during a rest.
    /// </summary>
    private bool attackRest;
    private float attackRestTimer;
    private float attackRestCooldown = 1f;

    /// <summary>
    /// Ready flags follow one pattern: true means the action may start, the action sets it false,
    /// and Timers counts the paired timer up to the cooldown, then sets the flag back and zeroes
    /// the timer.
    /// </summary>
    private bool canAttack1 = true;
    private float attack1Timer;
    private float attack1Cooldown = 1f;
    
    /// <summary>
    /// Starts false, so the first spin slash only comes after a full cooldown spent in melee range.
    /// </summary>
    private bool canSpinSlash = false;
    private float spinSlashTimer;
    private float spinSlashCooldown = 1f;

    /// <summary>
    /// hasPhaseOut is true from the fade-out until the fade-in finishes, and hasFadeIn marks the
    /// second half of that span.
    /// </summary>
    private bool phaseOutEnabled = false;
    private bool canPhaseOut = true;
    private bool hasPhaseOut;
    private bool hasFadeIn;
    private float phaseOutTimer;
    private float phaseOutCooldown = 3f;
    private bool speedAnimationFromPhaseOut;

    /// <summary>
    /// The enable flags start false and are set only at the end of Enter, so Timers can't advance
    /// these cooldowns before then.
    /// </summary>
    private bool enableCanCast1 = false;
    private bool canCast1 = true;
    private float cast1Timer;
    private float cast1Cooldown = 5f;
    private bool isCasting1;

    /// <summary>
    /// castingGroundDelay builds up to a 0.5 second hover at the top before the rain starts, and
    /// doOnceCastDelay sets the CastingGround animator bool just once per cast.
    /// </summary>
    private bool enableCastingGround = false;
    private bool canCastGround = true;
    private bool castingGround;
    private bool doOnceCastDelay;
    private float castingGroundTimer;
    private float castingGroundCooldown = 8f;
    private float castingGroundDelay;

    private bool enableCanSpawnScythes = false;
    private bool canSpawnScythes = true;
    private float spawnScythesTimer;
    private float spawnScythesCooldown = 6f;

    /// <summary>
    /// Counts hits taken only while castingGround is true. The second hit can cause a flinch and
    /// the third a fall.
    /// </summary>
    private int damageCounter = 0;
    private int requiredHitsToFlinch = 2;
    private int requiredHitsToFall = 3;

    private bool phase2Once = false;
    private bool phase3Once = false;
    private bool phase4Once = false;

    private bool hasInvisibleSlash = false;

    /// <summary>
    /// Set to 5 seconds each time skulls spawn. When it runs out, UnrestrictedTimers stops the
    /// chase loop, and doOnceEndChaseLoop keeps that Stop call to a single call.
    /// </summary>
    private float skullChaseSoundTimer;
    private bool doOnceEndChaseLoop;
    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;
        enemyBase.MyAnim.SetBool("IsWalking", false);
        // Subscribe to delegate events for animation events
        enemyBase.EvEndAttack += AttackEnded;
        // Each subscription here has a matching removal in Exit. Without it, a later Enter would
        // add a second copy of every handler.
        enemyBase.EvEndMakeRain += MakeRainEnded;
        enemyBase.EvDamaged += Damaged;
        enemyBase.EvGroundEnd += GroundEnd;
        enemyBase.EvCustomEvents[0] += SpawnScythes;
        enemyBase.EvCustomEvents[1] += SpawnMultipleSkulls;
        enemyBase.EvCustomEvents[2] += PushOnScytheAttack;

        enemyBase.FadeInSprites();

        // Difficulties not listed here keep the field defaults. Nightmare leaves
        // attackRestCooldown at 1 second but runs the animator at 1.2 times speed.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            attackRestCooldown = 0.6f;
            enemyBase.moveSpeed = 4.8f;
            attack1Cooldown = 0.6f;
            spinSlashCooldown = 0.6f;
            phaseOutCooldown = 2f;
            cast1Cooldown = 3.3f;
            castingGroundCooldown = 5f;
            spawnScythesCooldown = 4f;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            enemyBase.moveSpeed = 5f;
            enemyBase.MyAnim.speed = 1.2f;
            attack1Cooldown = 0.4f;
            spinSlashCooldown = 0.4f;
            phaseOutCooldown = 1.1f;
            cast1Cooldown = 1.3f;
            castingGroundCooldown = 2.5f;
            spawnScythesCooldown = 2.8f;
        }

        enableCanCast1 = true;
        phaseOutEnabled = true;
        enableCastingGround = true;
        enableCanSpawnScythes = true;
    }

    public void Execute()
    {
        // With the target dead nothing runs, so cooldowns and the skull sound timer freeze as
        // well.
        if (enemyBase.TargetController.isDead)
            return;

        HandleBossMainLogic();
        HandleRemainingHealth();

        // Cooldowns pause while the boss flinches, attacks or is phased out, so these states add
        // to the time between actions.
        if (!enemyBase.Flinch && !enemyBase.Attack && !hasPhaseOut)
            Timers();

        // Runs apart from the gate above so the skull chase loop still stops on time during
        // attacks.
        UnrestrictedTimers();
    }

    private void HandleBossMainLogic()
    {
        // During the teleport slash, nothing else is chosen until AttackEnded clears the flag. The
        // only movement is backing away horizontally while the attack plays.
        if (hasInvisibleSlash)
        {
            if (enemyBase.isAvoidHorizontal && enemyBase.Attack)
            {
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", true);
                enemyBase.AvoidTargetHorizontaly();
            }

            return;
        }

        if (castingGround)
        {
            enemyBase.MyAnim.SetBool("IsWalking", false);
            enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        }
        else if (!isCasting1)
        {
            // Phase out runs in two steps. After the fade-out finishes, the boss teleports and
            // fades in; after the fade-in finishes, it slashes at once.
            if (hasPhaseOut)
            {
                if (hasFadeIn)
                {
                    if (enemyBase.finishedFadingInSprites)
                    {
                        hasFadeIn = false;
                        hasPhaseOut = false;
                        speedAnimationFromPhaseOut = true;
                        enemyBase.MyAnim.ResetTrigger("Slash1");
                        enemyBase.MyAnim.SetTrigger("Slash1");
                        hasInvisibleSlash = true;
                        enemyBase.MyAnim.SetBool("HasInvisibleSlash", true);
                    }
                }
                else
                {
                    if (enemyBase.finishedFadingOutSprites)
                    {
                        enemyBase.FadeInSprites();
                        int direction = enemyBase.TargetController.GetDirection();
                        // Places the boss 3 units on the far side of the target at height 1.2. For
                        // example, direction 1 with the target at x 10 gives x 7.
                        enemyBase.transform.position = new Vector3(enemyBase.Target.position.x + (-direction * 3), 1.2f, enemyBase.transform.position.z);
                        enemyBase.LookAtTarget();
                        hasFadeIn = true;
                    }
                }
            }
            else if (canSpawnScythes && enableCanSpawnScythes && !enemyBase.Attack && !attackRest && !castingGround && !hasPhaseOut)
            {
                if (enemyBase.transform.position.y < 4f)
                {
                    enemyBase.MyAnim.SetBool("IsWalking", false);
                    enemyBase.MyAnim.SetBool("IsWalkingBack", true);
                    enemyBase.MoveVerticaly();
                }
                else
                {
                    enemyBase.MyAnim.SetBool("IsWalking", false);
                    enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                    enemyBase.MyAnim.ResetTrigger("SpawnScythes");
                    enemyBase.MyAnim.SetTrigger("SpawnScythes");
                    canSpawnScythes = false;
                }
            }
            else if (canCastGround && enableCastingGround && !attackRest && !hasPhaseOut)
            {
                if (enemyBase.transform.position.y < 6f)
                {
                    enemyBase.MyAnim.SetBool("IsWalking", false);
                    enemyBase.MyAnim.SetBool("IsWalkingBack", true);
                    enemyBase.MoveVerticaly();
                }
                else if (castingGroundDelay < 0.5f)
                {
                    if (!doOnceCastDelay)
                    {
                        doOnceCastDelay = true;
                        enemyBase.MyAnim.SetBool("CastingGround", true);
                    }

                    castingGroundDelay += Time.deltaTime;
                }
                else
                {
                    damageCounter = 0;
                    enemyBase.StartMakeRainAtPlayerPos();
                    canCastGround = false;
                    doOnceCastDelay = false;
                    castingGroundDelay = 0f;
                    castingGround = true;
                }
            }
            else if (canPhaseOut && !enemyBase.Attack && phaseOutEnabled && !attackRest)
            {
                canPhaseOut = false;
                enemyBase.FadeOutSprites();
                hasPhaseOut = true;
            }
            else if (canCast1 && enableCanCast1 && !enemyBase.Attack && !attackRest && !hasPhaseOut)
            {
                if (enemyBase.transform.position.y < 4f)
                {
                    enemyBase.MyAnim.SetBool("IsWalking", false);
                    enemyBase.MyAnim.SetBool("IsWalkingBack", true);
                    enemyBase.MoveVerticaly();
                }
                else if (enemyBase.transform.position.y > 4f && Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) <= 3f)
                {
                    enemyBase.MyAnim.SetBool("IsWalking", true);
                    enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                    enemyBase.MoveHorizontal();
                }
                else
                {
                    enemyBase.MyAnim.SetBool("IsWalking", false);
                    enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                    enemyBase.MyAnim.ResetTrigger("Casting1");
                    enemyBase.MyAnim.SetTrigger("Casting1");
                    isCasting1 = true;
                    canCast1 = false;
                }
            }
            else if (canSpinSlash && !attackRest && !enemyBase.Attack && enemyBase.InMeleeRange && !hasPhaseOut)
            {
                canSpinSlash = false;
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkBack", false);
                enemyBase.MyAnim.ResetTrigger("SpinSlash");
                enemyBase.MyAnim.SetTrigger("SpinSlash");
            }
            else if (canAttack1 && enemyBase.InMeleeRange && !attackRest && !enemyBase.Attack && !hasPhaseOut)
            {
                canAttack1 = false;
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkBack", false);

                if (enemyBase.transform.position.y > 2.8f)
                {
                    enemyBase.MyAnim.ResetTrigger("SlashDown");
                    enemyBase.MyAnim.SetTrigger("SlashDown");
                }
                else
                {
                    enemyBase.MyAnim.ResetTrigger("Slash1");
                    enemyBase.MyAnim.SetTrigger("Slash1");
                }
            }
            else if (enemyBase.isAvoidHorizontal || (attackRest && !enemyBase.Attack))
            {
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", true);
                enemyBase.AvoidTarget();
            }
            else if (!enemyBase.InMeleeRange && !enemyBase.Attack && !attackRest && !enemyBase.Flinch && !enemyBase.isAvoidHorizontal)
            {
                enemyBase.MyAnim.SetBool("IsWalking", true);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                enemyBase.MoveTowardsTarget();
            }
            else
            {
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
            }
        }
    }

    private void HandleRemainingHealth()
    {
        if (enemyBase.isDamaged)
        {
            float remainingHealth = 0f;

            // Health as a percentage of the maximum: 0 of 500 gives 0, which ends this phase.
            remainingHealth = enemyBase.currentHealth / enemyBase.maxHealth * 100;

            // At zero or below, clears queued attack triggers so none fires late, tells the battle
            // UI to go to the next phase, and fades the sprites in in case the boss was phased
            // out.
            if (remainingHealth <= 0f)
            {
                enemyBase.MyAnim.ResetTrigger("Slash1");
                enemyBase.MyAnim.ResetTrigger("SlashDown");
                enemyBase.MyAnim.ResetTrigger("SpinSlash");
                enemyBase.MyAnim.ResetTrigger("Casting1");
                enemyBase.TargetController.battleUIHandler.NextPhase();
                enemyBase.FadeInSprites();
            }
        }
    }

    public void Exit()
    {
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEndMakeRain -= MakeRainEnded;
        enemyBase.EvDamaged -= Damaged;
        enemyBase.EvGroundEnd -= GroundEnd;
        enemyBase.EvCustomEvents[0] -= SpawnScythes;
        enemyBase.EvCustomEvents[1] -= SpawnMultipleSkulls;
        enemyBase.EvCustomEvents[2] -= PushOnScytheAttack;
    }

    public void OnTriggerEnter(Collider2D other) { }

    /// <summary>
    /// Called by animation event 1. Index i also selects from projectileNames and
    /// projectileRotations, so those arrays need at least as many entries as projectilePositions.
    /// </summary>
    private void SpawnMultipleSkulls()
    {
        for (int i = 0; i < enemyBase.projectilePositions.Length; i++)
        {
            // Restarts the loop on every pass and sets the 5 second timer that UnrestrictedTimers
            // counts down.
            enemyBase.loopingSources[0].volume = AudioManager.instance.sfxVolume;
            enemyBase.loopingSources[0].Play();
            skullChaseSoundTimer = 5f;
            doOnceEndChaseLoop = false;

            GameObject projectile = enemyBase.objectPooler.GetObject(enemyBase.projectileNames[i]);

            EnemyProjectile script = projectile.GetComponent<EnemyProjectile>();
            script.enemyBase = enemyBase;
            script.objectPooler = enemyBase.objectPooler;
            projectile.transform.position = enemyBase.projectilePositions[i].position;

            if (enemyBase.enableProjectileRotationOnMultiple)
                script.InitializeRotation(enemyBase.projectileRotations[i]);

            projectile.SetActive(true);
        }
    }

    /// <summary>
    /// Called by animation event 0.
    /// </summary>
    private void SpawnScythes()
    {
        enemyBase.SpawnMirroredProjectile("Spinning Scythe", 14, 15, 6f);
    }

    /// <summary>
    /// Hits count only during a ground cast. The second hit flinches a Samurai and delays the rain.
    /// The third hit drops the boss for any class and resets the count, so hits 1, 2, 3 lead to a
    /// fall and the next cast starts again from 0.
    /// </summary>
    private void Damaged()
    {
        if (castingGround)
        {
            damageCounter++;

            if (damageCounter == requiredHitsToFlinch && enemyBase.TargetController.currentClass == PlayerControl.CHARACTERCLASS.Samurai)
            {
                enemyBase.MyAnim.SetBool("Flinch", true);

                if (enemyBase.enemyData.makeRainSpawner)
                    enemyBase.enemyData.makeRainSpawner.SetDelayMakeRain(true);
            }

            if (damageCounter == requiredHitsToFall)
            {
                damageCounter = 0;
                enemyBase.MyAnim.SetBool("Flinch", false);
                enemyBase.MyAnim.SetBool("Fall", true);
                // Gravity pulls the boss down until GroundEnd sets it back to zero so it floats
                // again.
                enemyBase.MyRigidbody2D.gravityScale = 3f;
                enemyBase.isFalling = true;
                enemyBase.PlayRoundRobinAudio(7);

                if (enemyBase.enemyData.makeRainSpawner)
                    enemyBase.enemyData.makeRainSpawner.StopMakeRain();
            }
        }
    }

    /// <summary>
    /// Called when the fall ends. It clears the fall, cast and flinch animator bools and ends the
    /// ground cast.
    /// </summary>
    private void GroundEnd()
    {
        enemyBase.MyAnim.SetBool("Fall", false);
        enemyBase.MyAnim.SetBool("CastingGround", false);
        enemyBase.MyAnim.SetBool("Flinch", false);
        enemyBase.MyRigidbody2D.gravityScale = 0f;
        castingGround = false;
        enemyBase.isFalling = false;
    }

    /// <summary>
    /// Every attack end starts a rest of attackRestCooldown seconds and clears the casting and
    /// invisible-slash flags.
    /// </summary>
    private void AttackEnded()
    {
        attackRestTimer = attackRestCooldown;
        attackRest = true;
        enemyBase.enemyData.attackRest = true;
        enemyBase.isAvoidHorizontal = false;

        if (isCasting1)
        {
            isCasting1 = false;
        }

        if (hasInvisibleSlash)
        {
            hasInvisibleSlash = false;
            enemyBase.MyAnim.SetBool("HasInvisibleSlash", false);
        }
    }

    /// <summary>
    /// The rain finished without a fall, so the cast ends and the boss becomes free to pick a new
    /// action.
    /// </summary>
    private void MakeRainEnded()
    {
        castingGround = false;
        enemyBase.MyAnim.SetBool("CastingGround", false);
        enemyBase.MyAnim.SetBool("Flinch", false);
    }

    private void Timers()
    {
        if (attackRest)
        {
            // Counts down by frame time. The rest ends on the first frame that starts at or below
            // zero.
            if (attackRestTimer > 0f)
                attackRestTimer -= Time.deltaTime;
            else
                attackRest = false;
        }

        if (attackRest)
            return;

        if (!canAttack1)
        {
            if (attack1Timer < attack1Cooldown)
                attack1Timer += Time.deltaTime;
            else
            {
                canAttack1 = true;
                attack1Timer = 0f;
            }
        }

        // This cooldown advances only while the target is in melee range.
        if (!canSpinSlash && enemyBase.InMeleeRange)
        {
            if (spinSlashTimer < spinSlashCooldown)
                spinSlashTimer += Time.deltaTime;
            else
            {
                canSpinSlash = true;
                spinSlashTimer = 0f;
            }
        }

        if (!canPhaseOut && phaseOutEnabled && !enemyBase.Attack)
        {
            if (phaseOutTimer < phaseOutCooldown)
                phaseOutTimer += Time.deltaTime;
            else
            {
                canPhaseOut = true;
                phaseOutTimer = 0f;
            }
        }

        if (!canCast1 && enableCanCast1)
        {
            if (cast1Timer < cast1Cooldown)
                cast1Timer += Time.deltaTime;
            else
            {
                canCast1 = true;
                cast1Timer = 0f;
            }
        }

        // Doesn't advance during a cast, so the cooldown starts counting only after the cast ends.
        if (!canCastGround && enableCastingGround && !castingGround)
        {
            if (castingGroundTimer < castingGroundCooldown)
                castingGroundTimer += Time.deltaTime;
            else
            {
                canCastGround = true;
                castingGroundTimer = 0f;
            }
        }

        if (!canSpawnScythes && enableCanSpawnScythes)
        {
            if (spawnScythesTimer < spawnScythesCooldown)
                spawnScythesTimer += Time.deltaTime;
            else
            {
                canSpawnScythes = true;
                spawnScythesTimer = 0f;
            }
        }
    }

    /// <summary>
    /// Stops the skull chase loop once, after 5 seconds with no new skulls.
    /// </summary>
    private void UnrestrictedTimers()
    {
        if (skullChaseSoundTimer > 0f)
        {
            skullChaseSoundTimer -= Time.deltaTime;
        }
        else
        {
            if (!doOnceEndChaseLoop)
            {
                doOnceEndChaseLoop = true;
                enemyBase.loopingSources[0].Stop();
            }
        }
    }

    /// <summary>
    /// Called by animation event 2. It pushes the boss forward harder at higher difficulty, and any
    /// difficulty not listed gets no push.
    /// </summary>
    private void PushOnScytheAttack()
    {
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Novice)
            enemyBase.PushForward(1000f);
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
            enemyBase.PushForward(1200f);
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
            enemyBase.PushForward(1500f);
    }
}
