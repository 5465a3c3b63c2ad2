/*
 * Runs one attack pattern of a mushroom boss as an IEnemyState: Enter hooks handlers to the
 * enemy's events, scales stats by difficulty and saves gravity, Execute then runs once per frame,
 * and Exit detaches the handlers. Each frame HandleBossMainLogic picks a single action by priority
 * (active dive, dive setup after a jump, poison spore, punch, jump, walk toward, back away, idle),
 * HandleRemainingHealth watches for health reaching zero, and Timers re-arms the cooldown flags.
 * Starting an action clears its can- flag, and Timers sets it again. Events raised by enemyBase
 * call back into AttackEnded, JumpEnded and the spawn methods. A dive spans several frames: setup
 * freezes the boss in the air, AttackEnded sets isDiving, and the next frame applies the impulse.
 */
using UnityEngine;
using DG.Tweening;

public class MushroomPattern1 : IEnemyState
{
    /// <summary>
    /// Set in Enter; every other method reads it, so Enter must run first.
    /// </summary>
    EnemyBase enemyBase;

    bool attackRest;
    /// <summary>
    /// While attackRest is true, attackRestTimer counts down from attackRestCooldown, and Timers
    /// pauses every other cooldown until it runs out.
    /// </summary>
    float attackRestTimer, attackRestCooldown = 1f;

    bool canPunch;
    /// <summary>
    /// Cooldowns count up: the timer gains deltaTime until it reaches the cooldown, then resets to
    /// 0 and sets the matching can- flag. With punchCoolodwn at 1 and 60 fps, that takes about 60
    /// frames in which Timers runs.
    /// </summary>
    float punchTimer, punchCoolodwn = 1f;

    bool canPoisonSpore;
    float poisonSporeTimer, poisonSporeCooldown = 2f;

    bool poisonSporeEnabled;

    bool canPoisonPollen;
    float poisonPollenTimer, poisonPollenCooldown = 5f;
    bool hasPoisonPollen;
    bool poisonPollenEnabled;

    bool canDiveAttack;
    /// <summary>
    /// Not assigned in this state, so it stays 0 and canDiveAttack is re-armed on the first Timers
    /// tick after being cleared.
    /// </summary>
    float diveAttackCooldown;
    float diveAttackTimer;
    /// <summary>
    /// isDiveAttacking spans the whole dive from setup to landing. isDiving turns true only after
    /// AttackEnded, and doOnceIsDiveAttack limits the impulse to one frame.
    /// </summary>
    bool isDiveAttacking;
    bool isAngleDive;
    bool doOnceIsDiveAttack;
    bool isDiving;

    bool canJump;
    float jumpTimer, jumpCooldown = 1.5f;
    bool hasJump;
    bool jumpEnabled;

    /// <summary>
    /// Saved because dive setup sets gravity to 0, and the impulse step restores this value.
    /// </summary>
    float originalGravity;
    private Vector2 moveToPlayerPos;

    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;

        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;

        enemyBase.EvEndJump += JumpEnded;

        // A fresh array drops any handlers left by another state. Slot 4 stays null, and each
        // other index leads to one spawn or effect method below.
        enemyBase.EvCustomEvents = new System.Action[9];
        enemyBase.EvCustomEvents[0] += SpawnShockwaves;
        enemyBase.EvCustomEvents[1] += SpawnPoisonSporeOnSelf;
        enemyBase.EvCustomEvents[2] += SpawnMultipleSpores1;
        enemyBase.EvCustomEvents[3] += SpawnMultipleSpores2;
        enemyBase.EvCustomEvents[5] += PlayDeathParticle;
        enemyBase.EvCustomEvents[6] += StopDeathParticle;
        enemyBase.EvCustomEvents[7] += FinishedDiveAttacking;
        enemyBase.EvCustomEvents[8] += SpawnShockwaves2;

        originalGravity = enemyBase.MyRigidbody2D.gravityScale;


        // Normal difficulty skips both branches, so the field defaults stand and these zero
        // multipliers go unused.
        float healthMulti = 0f;
        float minMaxMulti = 0f;

        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            healthMulti = 1.4f;
            minMaxMulti = 1.2f;

            attackRestCooldown = .65f;

            // maxHealth is taken from the scaled current value, so a current 1000 becomes 1400 for
            // both. Phase thresholds get the same factor and keep their share of the bar.
            enemyBase.currentHealth *= healthMulti;
            enemyBase.maxHealth = enemyBase.currentHealth;


            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
            {
                enemyBase.phaseHPs[i] *= healthMulti;
            }

            // Damage grows less than health, by 1.2 against 1.4.
            enemyBase.minDamage *= minMaxMulti;
            enemyBase.maxDamage *= minMaxMulti;
            enemyBase.MyAnim.speed = 1.2f;

            enemyBase.moveSpeed = 4f;

            punchCoolodwn = .65f;

            poisonSporeCooldown = 1.5f;

            poisonPollenCooldown = 3;

            jumpCooldown = .95f;

        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            // Same steps as Heroic with larger factors: 1000 health becomes 1700, and the rest and
            // attack cooldowns shrink further.
            healthMulti = 1.7f;
            minMaxMulti = 1.3f;

            attackRestCooldown = .4f;

            enemyBase.currentHealth *= healthMulti;
            enemyBase.maxHealth = enemyBase.currentHealth;


            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
            {
                enemyBase.phaseHPs[i] *= healthMulti;
            }

            enemyBase.minDamage *= minMaxMulti;
            enemyBase.maxDamage *= minMaxMulti;
            enemyBase.MyAnim.speed = 1.3f;

            enemyBase.moveSpeed = 4.5f;

            punchCoolodwn = .4f;

            poisonSporeCooldown = 0.8f;

            poisonPollenCooldown = 2;

            jumpCooldown = 0.65f;
        }


        // Both gates open in every difficulty, and nothing in this state closes them.
        jumpEnabled = true;
        poisonSporeEnabled = true;

        enemyBase.AdjustEnemyStats();
    }

    public void Execute()
    {
        // Once the target is dead the whole pattern freezes, timers included.
        if (enemyBase.TargetController.isDead)
            return;

        HandleBossMainLogic();

        HandleRemainingHealth();

        // Cooldowns advance only outside attacks and flinches, so the length of an attack never
        // counts toward the next cooldown.
        if (!enemyBase.Attack && !enemyBase.Flinch)
            Timers();

        UnrestrictedTimers();

    }

    void AttackEntered()
    {

    }
    void AttackEnded()
    {
        // An ordinary attack ending starts the rest. The dive wind-up ending instead begins the
        // fall.
        if (!isDiveAttacking && !hasPoisonPollen)
        {
            attackRestTimer = attackRestCooldown;
            attackRest = true;
        }

        if (isDiveAttacking)
        {
            // isDiving is what lets HandleBossMainLogic apply the dive impulse on the next frame.
            enemyBase.MyAnim.SetBool("Diving Attack", true);
            isDiving = true;
        }

        if (hasPoisonPollen)
        {
            attackRestTimer = attackRestCooldown;
            attackRest = true;
        }

    }

    void JumpEnded()
    {
        // If the jump ends before the boss reaches dive height, the dive-setup branch can no
        // longer run for this jump.
        if (hasJump)
        {
            hasJump = false;
        }
    }

    public void Exit()
    {
        // Detaches the attack and jump handlers and custom slots 0 to 3 and 5 to 7.
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;
        enemyBase.EvEndJump -= JumpEnded;

        enemyBase.EvCustomEvents[0] -= SpawnShockwaves;
        enemyBase.EvCustomEvents[1] -= SpawnPoisonSporeOnSelf;
        enemyBase.EvCustomEvents[2] -= SpawnMultipleSpores1;
        enemyBase.EvCustomEvents[3] -= SpawnMultipleSpores2;
        enemyBase.EvCustomEvents[5] -= PlayDeathParticle;
        enemyBase.EvCustomEvents[6] -= StopDeathParticle;
        enemyBase.EvCustomEvents[7] -= FinishedDiveAttacking;
    }

    public void OnTriggerEnter(Collider2D other)
    {

    }

    private void HandleBossMainLogic()
    {
        // Straight-line distance to the target. The spore, punch and walk branches compare it
        // against 5 and 12 units.
        float distance = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        // Only the first matching branch runs each frame, so an active dive blocks every other
        // action.
        if (isDiveAttacking)
        {
            // Runs once per dive, after AttackEnded has set isDiving. Gravity comes back and
            // velocity is cleared, so the impulse alone sets the motion.
            if (!doOnceIsDiveAttack && isDiving)
            {
                doOnceIsDiveAttack = true;

                enemyBase.MyRigidbody2D.gravityScale = originalGravity;
                enemyBase.ZeroVelocity();

                if (isAngleDive)
                {
                    // moveToPlayerPos is normalized, so the push is 1100 at any distance. A target
                    // 3 left and 4 below gives (-0.6, -0.8), an impulse of (-660, -880).
                    enemyBase.MyRigidbody2D.AddForce(moveToPlayerPos.normalized * 1100f, ForceMode2D.Impulse);

                }
                else {

                    enemyBase.MyRigidbody2D.AddForce(new Vector2(0f, -500), ForceMode2D.Impulse);
                }

            }

            // Checked on every dive frame, not only once isDiving is set. Landing clears the dive
            // flags and lets Timers count the jump cooldown again.
            if (enemyBase.grounded)
            {
                isDiveAttacking = false;
                isDiving = false;
                enemyBase.MyAnim.SetBool("Diving Attack", false);
            }
        }

        else if (hasJump && !enemyBase.Attack && !attackRest)
        {
            if (canDiveAttack)
            {
                // The dive starts only once the boss has risen to y 7.7. Gravity 0 and zero
                // velocity hold it in place during the wind-up.
                if (enemyBase.transform.position.y >= 7.7f)
                {
                    hasJump = false;

                    canDiveAttack = false;
                    enemyBase.MyRigidbody2D.gravityScale = 0f;
                    enemyBase.ZeroVelocity();
                    doOnceIsDiveAttack = false;

                    var moveTo = enemyBase.transform.position - enemyBase.Target.position;
                    // The horizontal gap picks the dive. Boss x 2 and target x 5 give 3, a
                    // straight drop. Target x 8 gives 6, above 4.25, an angled dive.
                    float xMove = Mathf.Abs(moveTo.x);

                    // The target direction is captured now, not when the impulse is applied.
                    SetMoveToPos();

                    if (xMove <= 4.25)
                    {
                        enemyBase.MyAnim.SetTrigger("Dive Downwards");
                        isAngleDive = false;

                    }
                    else
                    {
                        enemyBase.MyAnim.SetTrigger("Angle Dive");
                        isAngleDive = true;

                    }
                    isDiveAttacking = true;

                    // Enabled for the dive. FinishedDiveAttacking and the zero-health branch turn
                    // it off.
                    enemyBase.otherColliders[0].enabled = true;

                }
            }
        }

        else if (canPoisonSpore && FinishedAttacking() && distance <= 5f && poisonSporeEnabled)
        {
            canPoisonSpore = false;
            enemyBase.MyAnim.SetTrigger("Release Poison Spore");

        }
        else if (canPunch && FinishedAttacking() && distance <= 12f)
        {
            canPunch = false;
            enemyBase.MyAnim.SetTrigger("Punch");
        }
        else if (canJump && !enemyBase.Attack && !attackRest && jumpEnabled)
        {
            canJump = false;

            hasJump = true;
            enemyBase.MyAnim.SetTrigger("Jump");

            // Reset here; dive setup picks the real value.
            isAngleDive = false;
        }
        else if (distance > 5f && canPunch && !enemyBase.Attack)
        {
            enemyBase.MoveHorizontal();
            enemyBase.MyAnim.SetBool("IsWalking", true);
            enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        }
        else if (!enemyBase.Attack && attackRest)
        {
            enemyBase.AvoidTargetHorizontaly();
            enemyBase.MyAnim.SetBool("IsWalking", false);
            enemyBase.MyAnim.SetBool("IsWalkingBack", true);

        }
        else
        {
            enemyBase.MyAnim.SetBool("IsWalking", false);
            enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        }

    }
    private void HandleRemainingHealth()
    {
        // Checked only on frames where enemyBase reports damage. Health becomes a percentage, so 0
        // of 1400 gives 0 and starts the phase change.
        if (enemyBase.isDamaged)
        {
            float healthPercentage = 0f;
            float currentHealth = enemyBase.currentHealth;
            float maxHealth = enemyBase.maxHealth;

            healthPercentage = (currentHealth / maxHealth) * 100f;

            if (healthPercentage <= 0f)
            {
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                enemyBase.MyAnim.SetBool("IsFalling", false);
                // Every queued trigger and dive bool is cleared before Flinch, so no pending
                // attack or dive plays after it.
                enemyBase.MyAnim.ResetTrigger("Punch");
                enemyBase.MyAnim.ResetTrigger("Jump");
                enemyBase.MyAnim.ResetTrigger("Dive Downwards");
                enemyBase.MyAnim.ResetTrigger("Angle Dive");
                enemyBase.MyAnim.SetBool("Diving Attack", false);
                enemyBase.MyAnim.ResetTrigger("Release Poison Spore");
                enemyBase.MyAnim.ResetTrigger("Release Poison Pollen");

                enemyBase.MyAnim.SetTrigger("Flinch");
                enemyBase.ZeroVelocity();
                enemyBase.SetGravity(5);

                enemyBase.MyAnim.ResetTrigger("Angle Dive");
                enemyBase.MyAnim.ResetTrigger("Dive Downwards");

                // Turns off the dive collider in case the boss is hit mid-dive.
                enemyBase.otherColliders[0].enabled = false;

                enemyBase.PlayRoundRobinAudio(12);
                // Moves the music and the target's battle UI on to the next phase.
                enemyBase.battleMusicManager.ChangePhase(1);
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }

        }

    }
    private void Timers()
    {
        // The rest counts down. When it runs out, the flag is cleared both here and in enemyData.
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


        // While resting, every cooldown below stays paused.
        if (attackRest)
        {
            return;

        }
        if (!canPunch)
        {
            if (punchTimer < punchCoolodwn)
            {
                punchTimer += Time.deltaTime;
            }
            else
            {
                punchTimer = 0;
                canPunch = true;
            }

        }
        // The jump cooldown also waits for a dive to land.
        if (!canJump && !isDiveAttacking)
        {
            if (jumpTimer < jumpCooldown)
            {
                jumpTimer += Time.deltaTime;

            }
            else
            {
                jumpTimer = 0;
                canJump = true;
            }

        }
        if (!canPoisonSpore)
        {
            if (poisonSporeTimer < poisonSporeCooldown)
            {
                poisonSporeTimer += Time.deltaTime;

            }
            else
            {
                poisonSporeTimer = 0;
                canPoisonSpore = true;

            }

        }
        if (!canPoisonPollen)
        {
            if (poisonPollenTimer < poisonPollenCooldown)
            {
                poisonPollenTimer += Time.deltaTime;

            }
            else
            {
                poisonPollenTimer = 0;
                canPoisonPollen = true;

            }

        }
        // With diveAttackCooldown at 0, the first tick finds 0 < 0 false and re-arms at once.
        if (!canDiveAttack)
        {
            if (diveAttackTimer < diveAttackCooldown)
            {
                diveAttackTimer += Time.deltaTime;
            }
            else
            {
                diveAttackTimer = 0;
                canDiveAttack = true;
            }
        }

    }

    private void UnrestrictedTimers()
    {
    }

    /// <summary>
    /// Spawns two pooled shockwaves: the first travels the way the boss faces, the second the other
    /// way. Any direction x other than exactly -1 counts as facing right.
    /// </summary>
    private void SpawnShockwaves()
    {
        GameObject shockwaveProjectile1 = enemyBase.objectPooler.GetObject("Mushroom_Shockwave");
        GameObject shockwaveProjectile2 = enemyBase.objectPooler.GetObject("Mushroom_Shockwave");

        EnemyProjectile enemyProjectile1 = shockwaveProjectile1.GetComponent<EnemyProjectile>();
        EnemyProjectile enemyProjectile2 = shockwaveProjectile2.GetComponent<EnemyProjectile>();

        if (enemyBase.GetDirection().x == -1)
        {
            enemyProjectile1.InitializeProjectile(enemyBase.GetDamage(), new Vector2(-1, 0));
            enemyProjectile2.InitializeProjectile(enemyBase.GetDamage(), new Vector2(1, 0));


        }
        else
        {
            enemyProjectile1.InitializeProjectile(enemyBase.GetDamage(), new Vector2(1, 0));
            enemyProjectile2.InitializeProjectile(enemyBase.GetDamage(), new Vector2(-1, 0));
        }


        // Position is set before SetActive, so each shockwave becomes active already at its spawn
        // point.
        shockwaveProjectile1.transform.position = enemyBase.projectilePositions[0].position;
        shockwaveProjectile2.transform.position = enemyBase.projectilePositions[1].position;

        shockwaveProjectile1.SetActive(true);
        shockwaveProjectile2.SetActive(true);


    }

    /// <summary>
    /// The same pair of shockwaves, launched from projectilePositions 7 and 8 instead of 0 and 1.
    /// </summary>
    private void SpawnShockwaves2()
    {
        GameObject shockwaveProjectile1 = enemyBase.objectPooler.GetObject("Mushroom_Shockwave");
        GameObject shockwaveProjectile2 = enemyBase.objectPooler.GetObject("Mushroom_Shockwave");

        EnemyProjectile enemyProjectile1 = shockwaveProjectile1.GetComponent<EnemyProjectile>();
        EnemyProjectile enemyProjectile2 = shockwaveProjectile2.GetComponent<EnemyProjectile>();

        if (enemyBase.GetDirection().x == -1)
        {
            enemyProjectile1.InitializeProjectile(enemyBase.GetDamage(), new Vector2(-1, 0));
            enemyProjectile2.InitializeProjectile(enemyBase.GetDamage(), new Vector2(1, 0));


        }
        else
        {
            enemyProjectile1.InitializeProjectile(enemyBase.GetDamage(), new Vector2(1, 0));
            enemyProjectile2.InitializeProjectile(enemyBase.GetDamage(), new Vector2(-1, 0));
        }


        shockwaveProjectile1.transform.position = enemyBase.projectilePositions[7].position;
        shockwaveProjectile2.transform.position = enemyBase.projectilePositions[8].position;

        shockwaveProjectile1.SetActive(true);
        shockwaveProjectile2.SetActive(true);


    }

    /// <summary>
    /// One pooled explosion at the boss's own position, given a zero direction.
    /// </summary>
    private void SpawnPoisonSporeOnSelf()
    {
        GameObject poisonProjectile1 = enemyBase.objectPooler.GetObject("Poison Explosion");
        EnemyProjectile enemyProjectile1 = poisonProjectile1.GetComponent<EnemyProjectile>();

        enemyProjectile1.InitializeProjectile(enemyBase.GetDamage(), Vector2.zero);

        poisonProjectile1.transform.position = enemyBase.transform.position;

        poisonProjectile1.SetActive(true);
    }

    /// <summary>
    /// Five spores from projectilePositions 2 to 6, each with its own speed from
    /// customProjectileSpeeds 0 to 4.
    /// </summary>
    private void SpawnMultipleSpores1()
    {

        enemyBase.SpawnProjectile("Mushroom Spore", enemyBase.projectilePositions[2].position, enemyBase.customProjectileSpeeds[0]);
        enemyBase.SpawnProjectile("Mushroom Spore", enemyBase.projectilePositions[3].position, enemyBase.customProjectileSpeeds[1]);
        enemyBase.SpawnProjectile("Mushroom Spore", enemyBase.projectilePositions[4].position, enemyBase.customProjectileSpeeds[2]);
        enemyBase.SpawnProjectile("Mushroom Spore", enemyBase.projectilePositions[5].position, enemyBase.customProjectileSpeeds[3]);
        enemyBase.SpawnProjectile("Mushroom Spore", enemyBase.projectilePositions[6].position, enemyBase.customProjectileSpeeds[4]);

    }
    
     /// <summary>
     /// The same five spawn points with speeds 5 to 9, so customProjectileSpeeds needs at least ten
     /// entries.
     /// </summary>
     private void SpawnMultipleSpores2()
    {

        enemyBase.SpawnProjectile("Mushroom Spore", enemyBase.projectilePositions[2].position, enemyBase.customProjectileSpeeds[5]);
        enemyBase.SpawnProjectile("Mushroom Spore", enemyBase.projectilePositions[3].position, enemyBase.customProjectileSpeeds[6]);
        enemyBase.SpawnProjectile("Mushroom Spore", enemyBase.projectilePositions[4].position, enemyBase.customProjectileSpeeds[7]);
        enemyBase.SpawnProjectile("Mushroom Spore", enemyBase.projectilePositions[5].position, enemyBase.customProjectileSpeeds[8]);
        enemyBase.SpawnProjectile("Mushroom Spore", enemyBase.projectilePositions[6].position, enemyBase.customProjectileSpeeds[9]);

    }


    /// <summary>
    /// Custom events 5 and 6 start and stop the first extra particle system.
    /// </summary>
    private void PlayDeathParticle()
    {
        enemyBase.otherParticleSystems[0].Play();
    }

    private void StopDeathParticle()
    {
        enemyBase.otherParticleSystems[0].Stop();
    }
    /// <summary>
    /// True only when no attack animation, rest or dive is in progress. The spore and punch
    /// branches require it.
    /// </summary>
    private bool FinishedAttacking()
    {
        if (!enemyBase.Attack && !attackRest && !isDiveAttacking)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Custom event 7 turns the dive collider off.
    /// </summary>
    private void FinishedDiveAttacking()
    {
        enemyBase.otherColliders[0].enabled = false;

    }

    /// <summary>
    /// Vector from boss to target, the opposite sign of moveTo in dive setup. The angled dive uses
    /// only its direction.
    /// </summary>
    private void SetMoveToPos()
    {
        moveToPlayerPos = enemyBase.Target.position - enemyBase.transform.position;

    }


}
