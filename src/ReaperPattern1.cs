/*
 * Runs a flying boss's fight: Enter hooks attack, rain, damage and ground events, fills
 * custom-event slots 0 and 2, and scales stats and animator speed by difficulty. Each Execute,
 * HandleBossMainLogic takes the first matching branch of a priority chain: hold during a ground
 * cast, continue a fade-out teleport, spawn scythes, cast at the ground, start a phase-out, cast,
 * spin slash, slash, then retreat or approach. HandleRemainingHealth starts the phase change at
 * zero health, and Timers refills cooldown flags only while the boss is free and not resting. Hits
 * during a ground cast can knock the boss down, and landing or rain end clears the cast.
 */
using UnityEngine;

public class ReaperPattern1 : IEnemyState
{
    private EnemyBase enemyBase;

    // Normal motions
    private float attackRestCooldown = 1f;
    private bool attackRest;
    private float attackRestTimer;

    private bool canAttack1 = true;
    private float attack1Cooldown = 1f;
    private float attack1Timer;

    /// <summary>
    /// Starts false, so the spin slash first becomes available after a full cooldown counted while
    /// in melee range.
    /// </summary>
    private bool canSpinSlash;
    private float spinSlashCooldown = 1.6f;
    private float spinSlashTimer;

    // Phase out
    private bool phaseOutEnabled;
    /// <summary>
    /// hasPhaseOut covers the whole fade-out, teleport and fade-in; hasFadeIn marks that the
    /// fade-in has begun.
    /// </summary>
    private bool hasPhaseOut;
    private bool hasFadeIn;
    private bool canPhaseOut = true;
    private float phaseOutCooldown = 5f;
    private float phaseOutTimer;
    /// <summary>
    /// Set when a phase-out ends, so later attack ends restore animator speed 1 after the 1.2
    /// speed-up.
    /// </summary>
    private bool speedAnimationFromPhaseOut;

    // Casting 1
    private bool enableCanCast1;
    private bool canCast1 = true;
    private float cast1Cooldown = 8f;
    private float cast1Timer;

    private bool enableCastingGround;
    private bool canCastGround = true;
    /// <summary>
    /// True from the start of the rain until MakeRainEnded or GroundEnd clears it; Damaged counts
    /// hits only in this window.
    /// </summary>
    private bool castingGround;
    private bool doOnceCastDelay;
    private float castingGroundCooldown = 12f;
    private float castingGroundTimer;
    /// <summary>
    /// Seconds already spent holding the casting pose at altitude; the rain starts once this
    /// reaches 0.5.
    /// </summary>
    private float castingGroundDelay = 0f;

    private bool enableCanSpawnScythes;
    private bool canSpawnScythes = true;
    private float spawnScythesCooldown = 7f;
    private float spawnScythesTimer;

    /// <summary>
    /// Hits taken during the current ground cast; it resets when a new cast starts and after the
    /// third hit.
    /// </summary>
    private int damageCounter;
    private int requiredHitsToFlinch = 2;
    private int requiredHitsToFall = 3;

    // Phases
    private bool phase2Once;
    private bool phase3Once;
    private bool phase4Once;

    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;

        enemyBase.MyAnim.SetBool("IsWalking", false);

        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEndMakeRain += MakeRainEnded;
        enemyBase.EvDamaged += Damaged;
        enemyBase.EvGroundEnd += GroundEnd;

        // A new array drops any handlers of a previous state: slot 0 spawns scythes, slot 2 pushes
        // forward, and slot 1 is left without a handler.
        enemyBase.EvCustomEvents = new System.Action[3];
        enemyBase.EvCustomEvents[0] += SpawnScythes;
        enemyBase.EvCustomEvents[2] += PushOnScytheAttack;


        float multiplierH = 0f;
        float multiplierD = 0f;

        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            multiplierH = 1.4f;
            multiplierD = 1.3f;

            attackRestCooldown = 0.6f;
            // Max health follows the scaled current health, so 1000 of 1000 becomes 1400 of 1400,
            // with phase thresholds scaled alike.
            enemyBase.currentHealth *= multiplierH;
            enemyBase.maxHealth = enemyBase.currentHealth;

            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
            {
                enemyBase.phaseHPs[i] *= multiplierH;
            }

            enemyBase.minDamage *= multiplierD;
            enemyBase.maxDamage *= multiplierD;

            enemyBase.moveSpeed = 4.8f;
            enemyBase.MyAnim.speed = 1.3f;

            attack1Cooldown = 0.6f;
            spinSlashCooldown = 1.1f;
            // The rain delay on enemyData is 0.75 s here, 0.5 s on Nightmare and 1 s on other
            // difficulties.
            enemyBase.enemyData.makeRainDelay = 0.75f;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            multiplierH = 1.7f;
            multiplierD = 1.5f;

            attackRestCooldown = 0.4f;
            enemyBase.currentHealth *= multiplierH;
            enemyBase.maxHealth = enemyBase.currentHealth;

            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
            {
                enemyBase.phaseHPs[i] *= multiplierH;
            }

            enemyBase.minDamage *= multiplierD;
            enemyBase.maxDamage *= multiplierD;

            enemyBase.moveSpeed = 5f;
            enemyBase.MyAnim.speed = 1.4f;

            attack1Cooldown = 0.4f;
            spinSlashCooldown = 0.4f;
            enemyBase.enemyData.makeRainDelay = 0.5f;
        }
        else
        {
            enemyBase.enemyData.makeRainDelay = 1f;
            enemyBase.MyAnim.speed = 1.1f;
        }
        enemyBase.AdjustEnemyStats();
    }

    public void Execute()
    {
        if (enemyBase.TargetController.isDead)
        {
            return;
        }

        HandleBossMainLogic();
        HandleRemainingHealth();

        // Cooldowns and rest freeze during flinches, attacks and the whole phase-out sequence.
        if (!enemyBase.Flinch && !enemyBase.Attack && !hasPhaseOut)
        {
            Timers();
        }
    }

    private void HandleBossMainLogic()
    {
        // While the rain cast runs, the boss only keeps its walk animations off, and every other
        // action waits until castingGround clears.
        if (castingGround)
        {
            enemyBase.MyAnim.SetBool("IsWalking", false);
            enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        }
        else if (hasPhaseOut)
        {
            // Second stage: once the fade-in finishes, the phase-out ends with a Slash1 at
            // animator speed 1.2.
            if (hasFadeIn)
            {
                if (enemyBase.finishedFadingInSprites)
                {
                    // Finish Phase Out
                    hasFadeIn = false;
                    hasPhaseOut = false;

                    enemyBase.MyAnim.speed = 1.2f;
                    speedAnimationFromPhaseOut = true;

                    enemyBase.MyAnim.ResetTrigger("Slash1");
                    enemyBase.MyAnim.SetTrigger("Slash1");
                }
            }
            else
            {
                // First stage: once fully faded out, the boss starts fading in and teleports
                // beside the target.
                if (enemyBase.finishedFadingOutSprites)
                {
                    enemyBase.FadeInSprites();

                    // Position and look at the target
                    int direction = enemyBase.TargetController.GetDirection();
                    // The boss lands 3 units opposite the target's direction at height 1.2; a
                    // target at x = 10 with direction 1 puts it at x = 7.
                    enemyBase.transform.position = new Vector3(enemyBase.Target.position.x + (-direction * 3), 1.2f, enemyBase.transform.position.z);
                    enemyBase.LookAtTarget();

                    // Finishing touch: Fade in
                    hasFadeIn = true;
                }
            }
        }
        /// ---------------------------
        /// MAIN LOGIC
        /// ---------------------------
        else if (canSpawnScythes && enableCanSpawnScythes && !enemyBase.Attack && !attackRest && !castingGround && !hasPhaseOut)
        {
            // The boss rises with MoveVerticaly until y reaches 4, then stops and triggers the
            // animation; SpawnScythes does the spawn through custom event 0.
            if (enemyBase.transform.position.y < 4)
            {
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", true);
                enemyBase.MoveVerticaly();
            }
            else
            {
                // Stop animation
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);

                // Execute action
                enemyBase.MyAnim.ResetTrigger("SpawnScythes");
                enemyBase.MyAnim.SetTrigger("SpawnScythes");
                canSpawnScythes = false;
            }
        }
        else if (canCastGround && enableCastingGround && !attackRest && !hasPhaseOut)
        {
            // The climb goes to height 6, above the 4 used by scythes and Cast1.
            if (enemyBase.transform.position.y < 6)
            {
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", true);
                enemyBase.MoveVerticaly();
            }
            else
            {
                // The CastingGround pose is held for 0.5 s of frame time before the rain;
                // doOnceCastDelay sets the pose bool only on the hold's first frame.
                if (castingGroundDelay < 0.5f)
                {
                    // Stop animation
                    if (!doOnceCastDelay)
                    {
                        doOnceCastDelay = true;
                        enemyBase.MyAnim.SetBool("CastingGround", true);
                    }
                    castingGroundDelay += Time.deltaTime;
                }
                else
                {
                    // Starting the rain resets the hit count and sets castingGround, which sends
                    // later frames into the first branch and stops the ground-cast cooldown until
                    // the cast ends.
                    damageCounter = 0;

                    // Execute action
                    enemyBase.StartMakeRainAtPlayerPos();

                    // Finish
                    canCastGround = false;
                    doOnceCastDelay = false;
                    castingGroundDelay = 0f;
                    castingGround = true;
                }
            }
        }
        else if (canPhaseOut && !enemyBase.Attack && phaseOutEnabled && !attackRest)
        {
            // Starts the fade-out; later frames go through the hasPhaseOut branches until the
            // fade-in completes.
            canPhaseOut = false;
            enemyBase.FadeOutSprites();
            hasPhaseOut = true;
        }
        else if (canCast1 && enableCanCast1 && !enemyBase.Attack && !attackRest && !hasPhaseOut)
        {
            if (enemyBase.transform.position.y < 4)
            {
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", true);

                enemyBase.MoveVerticaly();
            }
            else
            {
                // At exactly y = 4 the check above fails but this one also fails, so the boss
                // casts; above 4 and within 3 units, it moves horizontally first.
                if (enemyBase.transform.position.y > 4 && Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position) <= 3)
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
                    canCast1 = false;
                }
            }
        }
        else if (canSpinSlash && !attackRest && !enemyBase.Attack && enemyBase.InMeleeRange && !hasPhaseOut)
        {
            canSpinSlash = false;
            enemyBase.MyAnim.SetBool("IsWalking", false);
            enemyBase.MyAnim.SetBool("IsWalkingBack", false);

            enemyBase.MyAnim.ResetTrigger("SpinSlash");
            enemyBase.MyAnim.SetTrigger("SpinSlash");
        }
        else if (canAttack1 && enemyBase.InMeleeRange && !attackRest && !enemyBase.Attack && !hasPhaseOut)
        {
            canAttack1 = false;
            enemyBase.MyAnim.SetBool("IsWalking", false);
            enemyBase.MyAnim.SetBool("IsWalkingBack", false);

            // Above height 2.8 the boss uses the downward slash, otherwise the ground slash.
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
        /// ---------------------------
        /// MOVEMENT
        /// ---------------------------
        else if (enemyBase.isAvoidHorizontal && enemyBase.Attack)
        {
            enemyBase.MyAnim.SetBool("IsWalking", false);
            enemyBase.MyAnim.SetBool("IsWalkingBack", true);

            enemyBase.AvoidTargetHorizontaly();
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

    private void HandleRemainingHealth()
    {
        if (enemyBase.isDamaged)
        {
            float calculation = 0f;
            float current = enemyBase.currentHealth;
            float max = enemyBase.maxHealth;
            // Only health at zero or below triggers anything in this state.
            calculation = (current / max) * 100;

            // Phase change
            if (calculation <= 0f)
            {
                enemyBase.ZeroVelocity();

                // Reset other mid things
                enemyBase.MyAnim.ResetTrigger("Slash1");
                enemyBase.MyAnim.ResetTrigger("SlashDown");
                enemyBase.MyAnim.ResetTrigger("SpinSlash");

                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);

                enemyBase.MyAnim.SetTrigger("ChangePhase");
                enemyBase.battleMusicManager.ChangePhase(1);

                enemyBase.PlayRoundRobinAudio(15);
                enemyBase.PlayRoundRobinVoice(12);

                enemyBase.TargetController.battleUIHandler.NextPhase();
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
        enemyBase.EvCustomEvents[2] -= PushOnScytheAttack;
    }

    public void OnTriggerEnter(Collider2D other)
    {

    }

    /// <summary>
    /// Raised through custom-event slot 0.
    /// </summary>
    private void SpawnScythes()
    {
        // BMT: Purple (14) Mana: Orange (15)
        enemyBase.SpawnMirroredProjectile("Spinning Scythe", 14, 15, 6f);
    }

    /// <summary>
    /// Only hits during a ground cast count. The second hit flinches the boss only for the Assassin
    /// class; the third always makes it fall and stops the rain.
    /// </summary>
    private void Damaged()
    {
        if (castingGround)
        {
            damageCounter += 1;
            // The second hit flinches the boss and delays the rain only when the target's class is
            // Assassin.
            if (damageCounter == requiredHitsToFlinch)
            {
                if (enemyBase.TargetController.currentClass == PlayerControl.CHARACTERCLASS.Assassin)
                {
                    enemyBase.MyAnim.SetBool("Flinch", true);
                    if (enemyBase.enemyData.makeRainSpawner)
                    {
                        enemyBase.enemyData.makeRainSpawner.SetDelayMakeRain(true);
                    }
                }
            }
            // On the third hit, the counter resets, the boss falls with gravity scale 3, and any
            // running rain stops; GroundEnd later sets gravity back to 0.
            if (damageCounter == requiredHitsToFall)
            {
                damageCounter = 0;

                enemyBase.MyAnim.SetBool("Flinch", false);
                enemyBase.MyAnim.SetBool("Fall", true);

                enemyBase.MyRigidbody2D.gravityScale = 3f;
                enemyBase.isFalling = true;

                if (enemyBase.enemyData.makeRainSpawner)
                {
                    enemyBase.enemyData.makeRainSpawner.StopMakeRain();
                }
            }
        }
    }

    /// <summary>
    /// Raised by EvGroundEnd: clears the fall, cast and flinch poses, sets gravity scale back to 0
    /// and ends the ground cast.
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

    private void AttackEnded()
    {
        // Raised by EvEndAttack: starts the rest, copies it into enemyData and ends horizontal
        // avoidance.
        attackRestTimer = attackRestCooldown;
        attackRest = true;
        enemyBase.enemyData.attackRest = true;

        enemyBase.isAvoidHorizontal = false;

        // After the first completed phase-out, every attack end sets animator speed to 1,
        // replacing the speed set in Enter.
        if (speedAnimationFromPhaseOut)
        {
            enemyBase.MyAnim.speed = 1f;
        }
    }

    private void MakeRainEnded()
    {
        // Ending the ground cast here lets its cooldown in Timers start counting.
        castingGround = false;
        enemyBase.MyAnim.SetBool("CastingGround", false);
        enemyBase.MyAnim.SetBool("Flinch", false);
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
            }
        }

        // No cooldown advances during rest.
        if (attackRest)
        {
            return;
        }

        // Normal Motions
        if (!canAttack1)
        {
            if (attack1Timer < attack1Cooldown)
            {
                attack1Timer += Time.deltaTime;
            }
            else
            {
                canAttack1 = true;
                attack1Timer = 0;
            }
        }

        // The spin-slash cooldown counts only while the target is in melee range.
        if (!canSpinSlash && enemyBase.InMeleeRange)
        {
            if (spinSlashTimer < spinSlashCooldown)
            {
                spinSlashTimer += Time.deltaTime;
            }
            else
            {
                canSpinSlash = true;
                spinSlashTimer = 0;
            }
        }

        // Phase out
        if (!canPhaseOut && phaseOutEnabled && !enemyBase.Attack)
        {
            if (phaseOutTimer < phaseOutCooldown)
            {
                phaseOutTimer += Time.deltaTime;
            }
            else
            {
                canPhaseOut = true;
                phaseOutTimer = 0;
            }
        }

        // Castings
        if (!canCast1 && enableCanCast1)
        {
            if (cast1Timer < cast1Cooldown)
            {
                cast1Timer += Time.deltaTime;
            }
            else
            {
                canCast1 = true;
                cast1Timer = 0;
            }
        }

        // The 12 s ground-cast cooldown counts only after the cast has ended.
        if (!canCastGround && enableCastingGround && !castingGround)
        {
            if (castingGroundTimer < castingGroundCooldown)
            {
                castingGroundTimer += Time.deltaTime;
            }
            else
            {
                canCastGround = true;
                castingGroundTimer = 0;
            }
        }

        if (!canSpawnScythes && enableCanSpawnScythes)
        {
            if (spawnScythesTimer < spawnScythesCooldown)
            {
                spawnScythesTimer += Time.deltaTime;
            }
            else
            {
                canSpawnScythes = true;
                spawnScythesTimer = 0;
            }
        }
    }

    /// <summary>
    /// Raised by custom event 2: push force rises with difficulty, from 1000 on Novice to 1500 on
    /// Nightmare, and other difficulties get no push.
    /// </summary>
    private void PushOnScytheAttack()
    {
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Novice)
        {
            enemyBase.PushForward(1000);
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            enemyBase.PushForward(1200f);
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            enemyBase.PushForward(1500f);
        }
    }
}
