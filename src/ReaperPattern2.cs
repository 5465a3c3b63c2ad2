/*
 * Drives one boss attack phase as an IEnemyState, using a set of boolean flags and cooldown timers
 * that are shared across frames. Enter subscribes handlers to EnemyBase events and scales
 * cooldowns by difficulty. Execute then runs each frame: HandleBossMainLogic picks a single action
 * from a priority chain, HandleRemainingHealth watches for the phase change, and the cooldown
 * timers refill the "can" flags. Animation and gameplay events call back into AttackEnded,
 * Damaged, GroundEnd and the spawn handlers to clear flags and start rests. Exit has to remove
 * exactly the handlers Enter added.
 */
using UnityEngine;

public class ReaperPattern2 : IEnemyState
{
    // Variable
    private EnemyBase enemyBase;
    private bool attackRest;
    /// <summary>
    /// Seconds of rest after each attack ends. Nightmare never overrides it, so Nightmare keeps the
    /// value 1 while Heroic drops it to 0.6.
    /// </summary>
    private float attackRestCooldown = 1;
    private float attackRestTimer;
    /// <summary>
    /// Each ability pairs a "can" flag with a timer and a cooldown. The action that spends the flag
    /// sets it false, and Timers counts up to the cooldown before setting it true again.
    /// </summary>
    private bool canAttack1 = true;
    private float attack1Cooldown = 1;
    private float attack1Timer;
    private bool canSpinSlash;
    private float spinSlashCooldown = 1;
    private float spinSlashTimer;
    private bool phaseOutEnabled;
    private bool canPhaseOut = true;
    private float phaseOutCooldown = 3;
    private bool hasPhaseOut;
    private bool hasFadeIn;
    private float phaseOutTimer;
    private bool speedAnimationFromPhaseOut;
    private bool enableCanCast1;
    private bool canCast1 = true;
    private float cast1Cooldown = 6;
    private float cast1Timer;
    private bool isCasting1;
    /// <summary>
    /// The ground cast and scythe spawn branches run only while their enable flags are true. Enter
    /// does not set either of them.
    /// </summary>
    private bool enableCastingGround;
    private bool canCastGround = true;
    private float castingGroundCooldown = 12;
    private bool castingGround;
    private bool doOnceCastDelay;
    private float castingGroundTimer;
    /// <summary>
    /// Seconds spent hovering at cast height before the ground cast fires. It is compared against
    /// 0.5 and reset to 0 once the cast starts.
    /// </summary>
    private float castingGroundDelay;
    private bool enableCanSpawnScythes;
    private bool canSpawnScythes = true;
    private float spawnScythesCooldown = 7;
    private float spawnScythesTimer;
    /// <summary>
    /// Hits taken since the current ground cast began. Damaged compares it against the two
    /// thresholds below.
    /// </summary>
    private int damageCounter;
    private int requiredHitsToFlinch = 2;
    private int requiredHitsToFall = 3;
    private bool phase2Once;
    private bool phase3Once;
    private bool phase4Once;
    private bool hasInvisibleSlash;
    /// <summary>
    /// Seconds left before the looping skull chase sound stops. Each skull volley resets it to 5.
    /// </summary>
    private float skullChaseSoundTimer;
    private bool doOnceEndChaseLoop;

    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;

        enemyBase.ZeroVelocity();
        enemyBase.MyAnim.SetBool("IsWalking", false);
        // Subscribe inside Enter()

        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEndMakeRain += MakeRainEnded;
        enemyBase.EvDamaged += Damaged;
        enemyBase.EvGroundEnd += GroundEnd;
        enemyBase.EvCustomEvents[0] += SpawnScythes;
        enemyBase.EvCustomEvents[1] += SpawnMultipleSkulls;
        enemyBase.EvCustomEvents[2] += PushOnScytheAttack;

        // Harder difficulties shorten cooldowns and speed up both movement and animation. Novice
        // keeps the field defaults.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            attackRestCooldown = .6F;
            enemyBase.moveSpeed = 4.8F;
            enemyBase.MyAnim.speed = 1.3F;
            attack1Cooldown = .6F;
            spinSlashCooldown = .6F;
            phaseOutCooldown = 2.3F;
            cast1Cooldown = 4;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            enemyBase.moveSpeed = 5;
            enemyBase.MyAnim.speed = 1.5F;
            attack1Cooldown = .4F;
            spinSlashCooldown = .4F;
            phaseOutCooldown = 1.1F;
            cast1Cooldown = 1.3F;
        }

        // Only the tornado cast and the phase-out start enabled, so these are the abilities the
        // chain can reach from the start.
        enableCanCast1 = true;
        phaseOutEnabled = true;
    }

    public void Execute()
    {
        // While the target is dead nothing below runs, which includes the skull sound countdown.
        if (enemyBase.TargetController.isDead)
        {
            return;
        }

        HandleBossMainLogic();
        HandleRemainingHealth();

        // Cooldowns freeze while the boss is flinching, attacking or phased out.
        // UnrestrictedTimers still runs every frame either way.
        if (!enemyBase.Flinch)
        {
            if (!enemyBase.Attack && !hasPhaseOut)
            {
                Timers();
            }
        }
        

        UnrestrictedTimers();
    }

    // Handles the Logic of movement and attacks which are determined by detecting the Target players position
    private void HandleBossMainLogic()
    {
        // The nested guards give mid-action states priority. During an invisible slash only
        // horizontal avoidance can run, and during a ground cast or tornado cast the boss just
        // stops walking.
        if (!hasInvisibleSlash)
        {
            if (!castingGround)
            {
                if (!isCasting1)
                {
                    if (!hasPhaseOut)
                    {
                        // The chain below fires at most one branch per frame, in this order:
                        // scythes, ground cast, phase-out, tornado, spin slash, slash, avoid,
                        // approach, idle.
                        if (canSpawnScythes && enableCanSpawnScythes && !enemyBase.Attack && !attackRest && !castingGround && !hasPhaseOut)
                        {
                            // The boss climbs until it reaches y 4, and the scythe trigger fires
                            // on the first frame at or above that height.
                            if (enemyBase.transform.position.y < 4F)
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
                        else if (canCastGround && enableCastingGround && !attackRest && !hasPhaseOut) // Right Hand red ball cast //height = 6
                        {
                            if (enemyBase.transform.position.y < 6)
                            {
                                enemyBase.MyAnim.SetBool("IsWalking", false);
                                enemyBase.MyAnim.SetBool("IsWalkingBack", true);
                                enemyBase.MoveVerticaly();
                            }
                            else
                            {
                                // Once the boss is at height it hovers for half a second with
                                // CastingGround on. At 60 fps that is about 30 frames before the
                                // rain starts.
                                if (castingGroundDelay < .5f)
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
                                    // The hit counter is cleared here, so only hits taken during
                                    // this cast count toward the flinch and fall thresholds.
                                    damageCounter = 0;
                                    enemyBase.StartMakeRainAtPlayerPos();
                                    canCastGround = false;
                                    doOnceCastDelay = false;
                                    castingGroundDelay = 0;
                                    // castingGround blocks the rest of the chain and pauses the
                                    // ground cooldown. It stays set until MakeRainEnded or
                                    // GroundEnd clears it.
                                    castingGround = true;
                                }
                            }

                        }
                        else if (canPhaseOut && !enemyBase.Attack && phaseOutEnabled && !attackRest)
                        {
                            // Setting hasPhaseOut sends later frames to the fade branch further
                            // down. It also stops Timers from running until the boss has faded
                            // back in.
                            canPhaseOut = false;
                            enemyBase.FadeOutSprites();
                            hasPhaseOut = true;
                        }
                        else if (canCast1 && enableCanCast1 && !enemyBase.Attack && !attackRest && !hasPhaseOut) // Left Hand blue tornado cast //height = 4
                        {
                            if (enemyBase.transform.position.y < 4)
                            {
                                enemyBase.MyAnim.SetBool("IsWalking", false);
                                enemyBase.MyAnim.SetBool("IsWalkingBack", true);
                                enemyBase.MoveVerticaly();
                            }
                            else if (enemyBase.transform.position.y > 4 && Vector2.Distance(enemyBase.transform.position, enemyBase.Target.transform.position) <= 3)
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

                                // isCasting1 holds the tornado cast until AttackEnded clears it.
                                enableCanCast1 = true;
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
                        else if (canAttack1 && enemyBase.InMeleeRange && !attackRest && !enemyBase.Attack && !hasPhaseOut) // Right hand scythe slash // height between 2.8 and 3 is the min for slashdown to catch the player properly cause the damage area is close to the knee
                        {
                            canAttack1 = false;
                            enemyBase.MyAnim.SetBool("IsWalking", false);
                            enemyBase.MyAnim.SetBool("IsWalkBack", false);

                            // The height check picks the attack. For example, y 3.0 uses SlashDown
                            // and y 2.5 uses Slash1.
                            if (enemyBase.transform.position.y > 2.8F)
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
                    else
                    {
                        // The phase-out runs in two stages: wait for the fade out to finish, then
                        // reappear and wait for the fade in. Only after that is the phase cleared
                        // and the invisible slash triggered.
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
                                int myDirection = enemyBase.TargetController.GetDirection();
                                // The boss reappears 3 units from the target, on the side opposite
                                // its direction value, at y 1.2. For example, a target at x 10
                                // with direction 1 puts the boss at x 7.
                                enemyBase.transform.position = new Vector3(enemyBase.Target.transform.position.x + (-myDirection * 3), 1.2f, enemyBase.transform.position.z);
                                enemyBase.LookAtTarget();
                                hasFadeIn = true;
                            }
                        }
                    }
                }
            }
            else
            {
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
            }
        }
        else
        {
            // While the invisible slash plays, the boss only moves when it is attacking and
            // avoidance is flagged.
            if (enemyBase.isAvoidHorizontal && enemyBase.Attack)
            {
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", true);
                enemyBase.AvoidTargetHorizontaly();
            }
        }
    }

    //Checks the Bosses remaining health and triggers next Phase until a Last Phase is reached
    private void HandleRemainingHealth()
    {
        // The health check runs only while isDamaged is set. It converts health to a percentage,
        // so 0 of 500 gives 0 and 250 of 500 gives 50.
        if (enemyBase.isDamaged)
        {
            float phase;
            float curHealth = enemyBase.currentHealth;
            float maxHealth = enemyBase.maxHealth;
            phase = (curHealth / maxHealth) * 100;

            // At zero health or below, the pending attack triggers are cleared so none of them
            // plays over ChangePhase. The phase-change visuals, audio, music and UI then fire.
            if (phase <= 0)
            {
                enemyBase.MyAnim.ResetTrigger("Slash1");
                enemyBase.MyAnim.ResetTrigger("SlashDown");
                enemyBase.MyAnim.ResetTrigger("SpinSlash");
                enemyBase.MyAnim.ResetTrigger("Casting1");
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                enemyBase.MyAnim.SetTrigger("ChangePhase");
                enemyBase.FadeInSprites();
                enemyBase.PlayRoundRobinAudio(15); // Change Phase Effect (Scythe Clink)
                enemyBase.PlayRoundRobinVoice(12); // Retaliation sound for Phase Change
                enemyBase.battleMusicManager.ChangePhase(2);
                enemyBase.TargetController.battleUIHandler.NextPhase();
                return;
            }
        }
    }

    public void Exit()
    {
        // Unsubscribe from Exit()

        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEndMakeRain -= MakeRainEnded;
        enemyBase.EvDamaged -= Damaged;
        enemyBase.EvGroundEnd -= GroundEnd;
        enemyBase.EvCustomEvents[0] -= SpawnScythes;
        enemyBase.EvCustomEvents[1] -= SpawnMultipleSkulls;
        enemyBase.EvCustomEvents[2] -= PushOnScytheAttack;
    }

    public void OnTriggerEnter(Collider2D other)
    {
        // OnTriggerEnter, TriggerEnter2D, TriggerExit, TriggerExit2D, TriggerStay, TriggerStay2D . . .
    }

    // Triggered By Animation Event
    private void SpawnMultipleSkulls()
    {
        // One skull spawns per entry in projectilePositions. projectileNames and
        // projectileRotations are indexed the same way, so they need at least as many entries.
        for (int i = 0; i < enemyBase.projectilePositions.Length; i++)
        {
            // The chase loop restarts and the 5 second stop countdown is re-armed on every
            // iteration. The sound therefore ends 5 seconds after the last volley.
            enemyBase.loopingSources[0].volume = AudioManager.instance.sfxVolume;
            enemyBase.loopingSources[0].Play();
            skullChaseSoundTimer = 5;
            doOnceEndChaseLoop = false;
            GameObject projectile = enemyBase.objectPooler.GetObject(enemyBase.projectileNames[i]);
            EnemyProjectile projectileScript = projectile.GetComponent<EnemyProjectile>();
            // The projectile gets its references before SetActive(true), so any code it runs on
            // activation already sees them.
            projectileScript.enemyBase = enemyBase;
            projectileScript.objectPooler = enemyBase.objectPooler;
            projectile.transform.position = enemyBase.projectilePositions[i].position;
            if (enemyBase.enableProjectileRotationOnMultiple)
            {
                projectileScript.InitializeRotation(enemyBase.projectileRotations[i]);
            }
            projectile.SetActive(true);
        }
    }

    // Triggered By Animation Event
    private void SpawnScythes()
    {
        // Spawns a mirrored pair of pooled "Spinning Scythe" projectiles through EnemyBase, using
        // the numeric arguments as given.
        enemyBase.SpawnMirroredProjectile("Spinning Scythe", 14, 15, 6);
    }

    /// <summary>
    /// Hits only count while a ground cast is in progress. At other times damage does not change
    /// this state.
    /// </summary>
    private void Damaged()
    {
        if (castingGround)
        {
            damageCounter++;

            // The second hit during a ground cast makes the boss flinch only when the player is a
            // Paladin. The third hit makes it fall no matter the class, because damageCounter
            // keeps counting.
            if (damageCounter == requiredHitsToFlinch && enemyBase.TargetController.currentClass == PlayerControl.CHARACTERCLASS.Paladin)
            {
                enemyBase.MyAnim.SetBool("Flinch", true);
                if (enemyBase.enemyData.makeRainSpawner)
                {
                    enemyBase.enemyData.makeRainSpawner.SetDelayMakeRain(true);
                }
            }

            // The third hit ends the cast by dropping the boss. The counter is cleared, gravity is
            // raised to 3 so the boss falls, and the rain is stopped. GroundEnd later undoes the
            // gravity change.
            if (damageCounter == requiredHitsToFall)
            {
                damageCounter = 0;
                enemyBase.MyAnim.SetBool("Flinch", false);
                enemyBase.MyAnim.SetBool("Fall", true);
                enemyBase.MyRigidbody2D.gravityScale = 3;
                enemyBase.isFalling = true;
                if (enemyBase.enemyData.makeRainSpawner)
                {
                    enemyBase.enemyData.makeRainSpawner.StopMakeRain();
                }
                return;
            }
        }
    }

    /// <summary>
    /// Runs after a fall lands. It clears the cast, flinch and fall animation state and sets
    /// gravity back to 0 so the boss hovers again.
    /// </summary>
    private void GroundEnd()
    {
        enemyBase.MyAnim.SetBool("Fall", false);
        enemyBase.MyAnim.SetBool("CastingGround", false);
        enemyBase.MyAnim.SetBool("Flinch", false);
        enemyBase.MyRigidbody2D.gravityScale = 0;
        castingGround = false;
        enemyBase.isFalling = false;
    }

    // Triggered by Animation Event
    private void AttackEnded()
    {
        // Every attack end starts the rest countdown. The rest is mirrored into enemyData, and the
        // tornado and invisible slash states close here.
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
    /// Ends a ground cast that finished without a fall. Gravity is left alone because it was never
    /// raised.
    /// </summary>
    private void MakeRainEnded()
    {
        castingGround = false;
        enemyBase.MyAnim.SetBool("CastingGround", false);
        enemyBase.MyAnim.SetBool("Flinch", false);
    }

    private void Timers()
    {
        // The rest counts down first. While any rest time remains, the early return below freezes
        // every other cooldown.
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

        if(attackRest)
        {
            return;
        }
        else
        {
            if (!canAttack1)
            {
                // The cooldowns count up until they reach their limit. For example, Nightmare's
                // 0.4 second slash cooldown takes about 24 frames at 60 fps.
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
        }

        if (!canSpinSlash)
        {
            // The spin slash cooldown advances only while the target is in melee range.
            if (enemyBase.InMeleeRange)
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
        }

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

        if (!canCastGround && enableCastingGround)
        {
            // The ground cast cooldown is paused for as long as a cast is running.
            if (!castingGround)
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

    private void UnrestrictedTimers()
    {
        // The countdown runs every frame regardless of attack state. The loop is stopped once when
        // the countdown reaches zero, and again only after a new volley re-arms it.
        if(skullChaseSoundTimer > 0)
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

    private void PushOnScytheAttack()
    {
        // The push force depends on difficulty: 1000, 1200 or 1500. Any other difficulty value
        // gets no push.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Novice)
        {
            enemyBase.PushForward(1000);
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            enemyBase.PushForward(1200);
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            enemyBase.PushForward(1500);
        }

    }
}
