/*
 * Runs one attack pattern of a boss as a state that EnemyBase drives: Enter hooks attack, landing
 * and animation events and sets cooldowns by difficulty, Execute runs every frame, and Exit
 * unhooks the same handlers. Each frame, HandleBossMainLogic chooses at most one action, either on
 * the ground or in flight, by checking ready flags in a fixed priority order and setting an
 * animator trigger or bool. Timers turns those flags back on when their cooldowns run out, but
 * only while the boss is not attacking, flinching, teleporting or diving. Animation events reach
 * the helpers through EvCustomEvents, and those helpers push forces, play particle systems or
 * spawn projectiles. A teleport takes two steps: TeleportToPosition stores the destination, and
 * UnrestrictedTimers moves the boss 0.3 s later through TeleportOut. AttackEnded and OnGrounded
 * start a short rest, and HasFinishedAttacking blocks new attacks until the rest is over.
 */
using UnityEngine;

public class DarkestEchoPattern3 : IEnemyState {

    /// <summary>
    /// Set in Enter and used by every other method, so Enter must run before Execute or any event
    /// handler.
    /// </summary>
    private EnemyBase enemyBase;

    //bool
    bool attackRest;

    /// <summary>
    /// Each can-flag means its attack is ready. Timers sets it when the cooldown is full, and the
    /// choosing branch clears it in the same frame it fires the attack.
    /// </summary>
    bool canRushAttack;
    bool canUppercutCombo;
    /// <summary>
    /// True from the moment the uppercut is triggered until landing (OnGrounded) or until 2 s have
    /// been spent on the ground. While it is true, GroundedVersion chooses no other attack.
    /// </summary>
    bool hasUpperCut;
    /// <summary>
    /// Makes the flying kick trigger fire only once for each uppercut, even though the height check
    /// passes on many frames.
    /// </summary>
    bool doFlyingKickOnce;
    bool canSpinAttack;
    bool canMultipunch;
    /// <summary>
    /// An Enabled flag stops both the cooldown in Timers and the choice of that attack, so a false
    /// flag leaves the attack out completely.
    /// </summary>
    bool multipunchEnabled;

    bool canShadowHandsFloor;
    bool shadowHandsEnabled;

    bool canYoyoProjectile;
    bool yoyoProjectileEnabled;

    bool canChargeLaser;
    bool chargeLaserEnabled;

    bool canShootLaser;
    bool shootLaserEnabled;

    bool canSpawnSpears;
    bool spawnSpearsEnabled;

    bool canReposition;
    bool repositionEnabled;

    bool canBackstep;

    bool canDiveAttack;
    /// <summary>
    /// Set when a dive is chosen and cleared on landing. While it is true, Execute does not run
    /// Timers and FlyingVersion returns early.
    /// </summary>
    bool isDivingAttack;
    /// <summary>
    /// True when the horizontal gap to the target is more than 4 units. StartDive then pushes along
    /// the aim vector instead of straight down.
    /// </summary>
    bool isDiagonal;
    bool diveAttackEnabled;

    bool canProjectileBarrage;
    /// <summary>
    /// Tells AttackEnded to lock flipping in the air again after the barrage animation.
    /// </summary>
    bool hasProjectileBarrage;
    bool projectileBarrageEnabled;

    bool canShockwaveAttack;
    /// <summary>
    /// Set when a shockwave is chosen and cleared in AttackEnded. Both versions choose nothing
    /// while it is true.
    /// </summary>
    bool isShockwaveAttacking;
    bool shockwaveAttackEnabled;

    bool changeModeEnabled;

    /// <summary>
    /// Starts true so that UnrestrictedTimers does not move the boss before any destination has
    /// been set. A false value means a teleport is waiting to finish.
    /// </summary>
    bool doTeleportOnce = true;

    /// <summary>
    /// True from TeleportToPosition until TeleportOut. It pauses Timers and GroundedVersion.
    /// </summary>
    bool isTeleporting;

    /// <summary>
    /// Decides between FlyingVersion and GroundedVersion and between the two cooldown groups. Only
    /// ToggleFlying changes it.
    /// </summary>
    bool isFlying;

    //float
    float attackRestTimer;
    /// <summary>
    /// Cooldowns are in seconds. These starting values hold unless Enter replaces them for Heroic
    /// or Nightmare.
    /// </summary>
    float attackRestCooldown = 0.75f;

    /// <summary>
    /// Each attack timer counts up from 0 to its cooldown and then resets to 0. attackRestTimer,
    /// teleportTimer, waitingTimer and changeModeTimer count down instead.
    /// </summary>
    float rushAttackTimer;
    float rushAttackCooldown = 1f;

    float uppercutComboTimer;
    float uppercutComboCooldown = 1.8f;

    float spinAttackTimer;
    float spinAttackCooldown = 3f;

    float multipunchTimer;
    float multiPunchCooldown = 2.1f;

    float shadowHandsFloorTimer;
    float shadowHandsFloorCooldown = 2f;

    float yoyoProjectileTimer;
    float yoyoProjectileCooldown = 1.7f;

    float chargeLaserTimer;
    float chargeLaserCooldown = 2f;

    /// <summary>
    /// Counts only while the laser is charged, so it adds to the charge time instead of running
    /// alongside it.
    /// </summary>
    float shootLaserTimer;
    float shootLaserCooldown = 1.1f;

    float spawnSpearsTimer;
    float spawnSpearsCooldown = 1.35f;

    float repositionTimer;
    float repositionCooldown = 5f;

    float backstepTimer;
    float backstepCooldown = 3f;

    float diveAttackTimer;
    float diveAttackCooldown = 2.8f;

    float projectileBarrageTimer;
    float projectileBarrageCooldown = 1.9f;

    float shockwaveAttackTimer;
    float shockwaveAttackCooldown = 2.9f;

    /// <summary>
    /// While it is above zero, HandleBossMainLogic only counts it down, and the boss neither moves
    /// nor chooses attacks.
    /// </summary>
    float waitingTimer;

    float changeModeTimer;
    float changeModeCooldown = 5f;

    /// <summary>
    /// Recomputed at the start of every HandleBossMainLogic call, and every distance window below
    /// reads it.
    /// </summary>
    float distInBetween;
    /// <summary>
    /// StopWalking sets this to 0.2 s. The boss then waits that long before it walks toward, walks
    /// away from or flies away from the target.
    /// </summary>
    float waitBeforeAvoidTimer;

    /// <summary>
    /// Adds up time spent on the ground during an uppercut. At 2 s it clears the uppercut state so
    /// that attack choice can start again.
    /// </summary>
    float flyingKickFixTimer;

    float teleportTimer;

    //vector3
    Vector3 newTeleportPosition;

    //vector2
    Vector2 moveToPlayerPos;

    #region State Methods
    /// <summary>
    /// Sets up the state: stores the owner, hooks the events, replaces the custom event slots, sets
    /// difficulty cooldowns, and makes the spear, shadow hands and yoyo attacks ready at once.
    /// </summary>
    public void Enter(EnemyBase enemyBase) {
        this.enemyBase = enemyBase;

        //----------event attachment----------
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;
        enemyBase.EvStartEndJump += OnGrounded;

        //custom events
        enemyBase.EvCustomEvents = new System.Action[8];

        // Each handler goes into one slot of the new eight-slot array. Exit removes the same
        // handler from the same index, so the two lists must stay in step.
        enemyBase.EvCustomEvents[0] += PushFlyingKick;
        enemyBase.EvCustomEvents[1] += EndFlyingKickAim;
        enemyBase.EvCustomEvents[2] += StartMultipunch;
        enemyBase.EvCustomEvents[3] += Reposition;
        enemyBase.EvCustomEvents[4] += YoyoProjectile;
        enemyBase.EvCustomEvents[5] += ShootLaser;
        enemyBase.EvCustomEvents[6] += SummonDarkestSpears;
        enemyBase.EvCustomEvents[7] += StartDive;

        // Only these cooldowns change with difficulty. Charge laser, backstep, dive, barrage,
        // shockwave and mode change keep their starting values on every difficulty.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic) {
            attackRestCooldown = 0.55f;
            rushAttackCooldown = 0.65f;
            uppercutComboCooldown = 1.25f;
            spinAttackCooldown = 2f;
            multiPunchCooldown = 1.7f;
            yoyoProjectileCooldown = 1.45f;
            repositionCooldown = 3.5f;
            shootLaserCooldown = 0.9f;
            shadowHandsFloorCooldown = 1.6f;
            spawnSpearsCooldown = 0.85f;
        } else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare) {
            attackRestCooldown = 0.35f;
            rushAttackCooldown = 0.45f;
            uppercutComboCooldown = 0.8f;
            spinAttackCooldown = 1.6f;
            multiPunchCooldown = 1.35f;
            yoyoProjectileCooldown = 1.05f;
            repositionCooldown = 2.7f;
            shootLaserCooldown = 0.9f;
            shadowHandsFloorCooldown = 1.6f;
            spawnSpearsCooldown = 0.85f;
        }

        enemyBase.AdjustEnemyStats();

        // Only the ground abilities listed here are switched on here. The other Enabled flags keep
        // the value they already hold.
        chargeLaserEnabled = true;
        multipunchEnabled = true;
        repositionEnabled = true;
        shadowHandsEnabled = true;
        shootLaserEnabled = true;
        spawnSpearsEnabled = true;
        yoyoProjectileEnabled = true;

        // These three can be used on the first free frame. All other attacks must first wait
        // through a full cooldown in Timers, for example rush after rushAttackCooldown seconds.
        canYoyoProjectile = true;
        canShadowHandsFloor = true;
        canSpawnSpears = true;

        // Starts the mode-switch countdown full, so the first switch between flying and ground
        // comes one whole changeModeCooldown after entering.
        if(changeModeEnabled) {
            changeModeTimer = changeModeCooldown;
        }

        // A one-time flag on the owner. Reading it also clears it, and the boss then stands idle
        // for 2 s before acting.
        if(enemyBase.customBools[0]) {
            enemyBase.customBools[0] = false;
            waitingTimer = 2f;
        }
    }

    /// <summary>
    /// Chooses actions first and then checks health. Cooldowns refill only when the boss is free.
    /// UnrestrictedTimers runs every frame, so a pending teleport still finishes during attacks,
    /// flinches and dives.
    /// </summary>
    public void Execute() {
        if (enemyBase.TargetController.isDead)
            return;

        HandleBossMainLogic();
        HandleRemainingHealth();

        if (!enemyBase.Attack && !enemyBase.Flinch && !isTeleporting && !isDivingAttack)
            Timers();

        UnrestrictedTimers();
    }

    private void AttackEntered() {
    }

    /// <summary>
    /// Every finished attack starts a rest. A barrage also locks in-air flipping again, and a
    /// shockwave clears its flag so that attack choice can start again.
    /// </summary>
    private void AttackEnded() {
        Rest();

        if(hasProjectileBarrage) {
            hasProjectileBarrage = false;
            enemyBase.enemyData.disableFlipInAir = true;
            enemyBase.DisableFlipOnAttack();
        }
        if(isShockwaveAttacking) {

            isShockwaveAttacking = false;
        }
    }

    /// <summary>
    /// Removes exactly the handlers Enter added, from the same slots, so a later state does not get
    /// callbacks from this one.
    /// </summary>
    public void Exit() {
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;
        enemyBase.EvStartEndJump -= OnGrounded;

        enemyBase.EvCustomEvents[0] -= PushFlyingKick;
        enemyBase.EvCustomEvents[1] -= EndFlyingKickAim;
        enemyBase.EvCustomEvents[2] -= StartMultipunch;
        enemyBase.EvCustomEvents[3] -= Reposition;
        enemyBase.EvCustomEvents[4] -= YoyoProjectile;
        enemyBase.EvCustomEvents[5] -= ShootLaser;
        enemyBase.EvCustomEvents[6] -= SummonDarkestSpears;
        enemyBase.EvCustomEvents[7] -= StartDive;
    }

    public void OnTriggerEnter(Collider2D other) {
    }
    #endregion

    #region Main Methods
    /// <summary>
    /// The idle wait comes before both versions, so nothing else runs until waitingTimer has run
    /// out.
    /// </summary>
    private void HandleBossMainLogic() {
        distInBetween = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        if(waitingTimer > 0f) {
            waitingTimer -= Time.deltaTime;
        } else if(isFlying) {
            FlyingVersion();
        } else {
            GroundedVersion();
        }
    }

    /// <summary>
    /// Priority is shockwave, then barrage, then dive, then flying away. Once a dive or shockwave
    /// is under way, nothing is chosen until it ends.
    /// </summary>
    private void FlyingVersion() {
        if (isDivingAttack)
            return;

        if (isShockwaveAttacking)
            return;

        if (canShockwaveAttack && HasFinishedAttacking() && shockwaveAttackEnabled) {
            canShockwaveAttack = false;
            isShockwaveAttacking = true;

            // Random.Range with floats picks an x within 1 unit on either side of the target, at
            // height 5. The shockwave trigger itself is set later, in TeleportOut, after the boss
            // arrives.
            TeleportToPosition(new Vector3(Random.Range(enemyBase.Target.position.x - 1f, enemyBase.Target.position.x + 1f), 5f, 0f));

        } else if (canProjectileBarrage && HasFinishedAttacking() && projectileBarrageEnabled) {
            // The flag stays set while the boss climbs, so this branch keeps winning every frame
            // until y reaches 7 and the barrage trigger fires.
            if (enemyBase.transform.position.y < 7f) {
                enemyBase.MoveVerticaly();
            } else {
                canProjectileBarrage = false;

                enemyBase.enemyData.disableFlipInAir = false;
                enemyBase.EnableFlipOnAttack();

                enemyBase.MyAnim.SetTrigger("ProjectileBarrage");

                hasProjectileBarrage = true;
            }

        } else if (canDiveAttack && HasFinishedAttacking() && diveAttackEnabled) {
            canDiveAttack = false;

            // Moves straight up to height 10 above the current x. TeleportOut then spawns spears,
            // aims and triggers the dive.
            TeleportToPosition(new Vector3(enemyBase.transform.position.x, 10f, 0f));

            enemyBase.MyAnim.SetBool("IsDivingAttack", true);

            // This is the absolute horizontal gap. For example, boss x 0 and target x 6 give 6,
            // which is above 4, so the dive is diagonal. A target x of 3 gives a straight dive.
            float distance = 0f;

            if (enemyBase.Target.position.x > enemyBase.transform.position.x) {
                distance = enemyBase.Target.position.x - enemyBase.transform.position.x;
            } else {
                distance = enemyBase.transform.position.x - enemyBase.Target.position.x;
            }

            if (distance <= 4f) {
                isDiagonal = false;
            } else {
                isDiagonal = true;
            }

            enemyBase.MyAnim.SetBool("IsDiagonal", isDiagonal);

            isDivingAttack = true;

            enemyBase.enemyData.disableFlipInAir = false;
        } else {
            // When nothing else is chosen and the target is closer than 7, the boss flies away
            // after the short delay.
            if(!enemyBase.Attack && distInBetween < 7f) {
                if(waitBeforeAvoidTimer > 0f) {
                    waitBeforeAvoidTimer -= Time.deltaTime;
                } else {
                    FlyBack();
                }
            }
        }
    }

    /// <summary>
    /// Does nothing during a teleport. An uppercut takes over the whole frame. Otherwise the
    /// attacks are tried in a fixed priority order and movement comes last.
    /// </summary>
    private void GroundedVersion() {
        if (isTeleporting)
            return;

        // The uppercut lifts the boss. The first frame at height 8 or more stops gravity and
        // velocity, frees flipping and fires the flying kick.
        if(hasUpperCut) {
            if(enemyBase.transform.position.y >= 8f && !doFlyingKickOnce) {
                doFlyingKickOnce = true;

                enemyBase.SetGravity(0);
                enemyBase.ZeroVelocity();

                enemyBase.enemyData.disableFlipInAir = false;
                enemyBase.EnableFlipOnAttack();

                enemyBase.MyAnim.SetTrigger("FlyingKick");
            }

            // While on the ground during the uppercut, the boss stands still and adds up time.
            // After 2 s it drops the uppercut state and allows flipping again, so the else branch
            // can choose attacks.
            if(enemyBase.IsGrounded()) {
                StopWalking();

                flyingKickFixTimer += Time.deltaTime;

                if(flyingKickFixTimer >= 2f) {
                    flyingKickFixTimer = 0f;

                    hasUpperCut = false;
                    enemyBase.disableFlip = false;
                }
            }
        } else {
            if (isShockwaveAttacking)
                return;

            // Shockwave and dive use the same logic as the flying version but come first here,
            // ahead of every ground attack.
            if (canShockwaveAttack && HasFinishedAttacking() && shockwaveAttackEnabled) {
                canShockwaveAttack = false;
                isShockwaveAttacking = true;

                TeleportToPosition(new Vector3(Random.Range(enemyBase.Target.position.x - 1f, enemyBase.Target.position.x + 1f), 5f, 0f));

            } else if (canDiveAttack && HasFinishedAttacking() && diveAttackEnabled) {
                canDiveAttack = false;

                TeleportToPosition(new Vector3(enemyBase.transform.position.x, 10f, 0f));

                enemyBase.MyAnim.SetBool("IsDivingAttack", true);

                float distance = 0f;

                if (enemyBase.Target.position.x > enemyBase.transform.position.x) {
                    distance = enemyBase.Target.position.x - enemyBase.transform.position.x;
                } else {
                    distance = enemyBase.transform.position.x - enemyBase.Target.position.x;
                }

                if (distance <= 4f) {
                    isDiagonal = false;
                } else {
                    isDiagonal = true;
                }

                enemyBase.MyAnim.SetBool("IsDiagonal", isDiagonal);

                isDivingAttack = true;

                enemyBase.enemyData.disableFlipInAir = false;
            } else if (canSpawnSpears && HasFinishedAttacking() && spawnSpearsEnabled) {
                canSpawnSpears = false;

                enemyBase.MyAnim.SetTrigger("SpawnSpears");
            } else if (canShootLaser && HasFinishedAttacking() && shootLaserEnabled) {
                canShootLaser = false;
                canChargeLaser = false;

                enemyBase.otherParticleSystems[2].Stop();

                enemyBase.MyAnim.SetTrigger("ShootLaser");
            } else if (canShadowHandsFloor && HasFinishedAttacking() && shadowHandsEnabled) {
                canShadowHandsFloor = false;

                enemyBase.MyAnim.SetTrigger("ShadowHands");
            } else if (canYoyoProjectile && HasFinishedAttacking() && yoyoProjectileEnabled) {
                canYoyoProjectile = false;

                enemyBase.MyAnim.SetTrigger("YoyoProjectile");
            } else if (canReposition && !enemyBase.Attack && distInBetween >= 7f && repositionEnabled) {
                canReposition = false;

                enemyBase.MyAnim.SetTrigger("Teleport");
            } else if (canBackstep && !enemyBase.Attack && distInBetween <= 5f) {
                canBackstep = false;

                enemyBase.MyAnim.SetTrigger("Backstep");
            } else if (canMultipunch && HasFinishedAttacking() && distInBetween <= 6f && multipunchEnabled) {
                canMultipunch = false;

                enemyBase.MyAnim.SetTrigger("Multipunch");
            } else if (canSpinAttack && HasFinishedAttacking() && distInBetween >= 8f) {
                canSpinAttack = false;

                enemyBase.MyAnim.SetTrigger("SpinAttack");
            } else if (canRushAttack && HasFinishedAttacking() && distInBetween <= 12f) {
                canRushAttack = false;

                enemyBase.MyAnim.SetTrigger("RushAttack");
            } else if (canUppercutCombo && HasFinishedAttacking() && distInBetween <= 6f) {
                canUppercutCombo = false;

                enemyBase.MyAnim.SetTrigger("UpperCut");
                // Setting hasUpperCut sends the following frames into the uppercut block above
                // until the uppercut ends.
                hasUpperCut = true;
                doFlyingKickOnce = false;
                flyingKickFixTimer = 0f;
            } else if (enemyBase.grounded) {
                if (!enemyBase.Attack && attackRest) {
                    if (waitBeforeAvoidTimer > 0f) {
                        waitBeforeAvoidTimer -= Time.deltaTime;
                    } else if (distInBetween < 7f) {
                        WalkBack();
                    }
                } else if (!enemyBase.Attack && distInBetween > 3.7f) {
                    if (waitBeforeAvoidTimer > 0f) {
                        waitBeforeAvoidTimer -= Time.deltaTime;
                    } else {
                        MoveTowards();
                    }
                } else {
                    StopWalking();
                }
            }
        }
    }

    /// <summary>
    /// While the owner reports damage, works out health as a percentage. At zero or below it stops
    /// the pattern's animations, moves to the next music and UI phase and teleports to the centre.
    /// </summary>
    private void HandleRemainingHealth() {
        //Checks if damaged and go next pattern if conditions are met
        if (enemyBase.isDamaged) {
            float remainingHP = 0f;
            float HP1 = enemyBase.currentHealth;
            float HP2 = enemyBase.maxHealth;

            // For example, 0 of 500 gives 0 and enters the block below, while 1 of 500 gives 0.2
            // and does not.
            remainingHP = (HP1 / HP2) * 100;

            //If <=0% goes next phase
            if (remainingHP <= 0) {
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);

                //Resets all triggers
                enemyBase.MyAnim.ResetTrigger("RushAttack");
                enemyBase.MyAnim.ResetTrigger("UpperCut");
                enemyBase.MyAnim.ResetTrigger("SpinAttack");
                enemyBase.MyAnim.ResetTrigger("Backstep");
                enemyBase.MyAnim.ResetTrigger("FlyingKick");
                enemyBase.MyAnim.ResetTrigger("Multipunch");
                enemyBase.MyAnim.ResetTrigger("Teleport");
                enemyBase.MyAnim.ResetTrigger("YoyoProjectile");
                enemyBase.MyAnim.ResetTrigger("ShadowHands");
                enemyBase.MyAnim.ResetTrigger("ShootLaser");
                enemyBase.MyAnim.ResetTrigger("SpawnSpears");

                enemyBase.MyAnim.SetTrigger("IsFlinch");
                enemyBase.PlayRoundRobinAudio(29);

                enemyBase.battleMusicManager.ChangePhase(3);

                // Uses the same delayed teleport as the attacks. UnrestrictedTimers still
                // completes it 0.3 s later.
                TeleportToPosition(new Vector3(0f, 7f, 0f));

                enemyBase.otherParticleSystems[0].Stop();
                enemyBase.otherParticleSystems[1].Stop();

                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    /// <summary>
    /// First counts down the rest. Then, unless the rest holds it, it runs the mode switch and
    /// refills only the cooldowns for the current mode.
    /// </summary>
    private void Timers() {
        // When the rest runs out, both the local flag and the owner's enemyData copy are cleared.
        if (attackRest) {
            if (attackRestTimer > 0f) {
                attackRestTimer -= Time.deltaTime;
            } else {
                attackRest = false;
                enemyBase.enemyData.attackRest = false;
            }
        }

        // During a rest the cooldowns stay frozen. While waitingTimer is still above zero they
        // keep running through the rest.
        if (attackRest && waitingTimer <= 0f)
            return;

        // When enabled, switches between flying and ground every changeModeCooldown seconds.
        if (changeModeEnabled) {
            if (changeModeTimer > 0f) {
                changeModeTimer -= Time.deltaTime;
            } else {
                changeModeTimer = changeModeCooldown;

                if (isFlying) {
                    ToggleFlying(false);
                } else {
                    ToggleFlying(true);
                }
            }
        }

        // Only the cooldowns for the current mode advance. The other group keeps its progress
        // until the mode switches back.
        if (!isFlying) {
            #region Ground
            // For example, with a 1 s cooldown the timer adds deltaTime each free frame. The first
            // frame at which it is 1 or more resets it to 0 and makes rush ready.
            if (!canRushAttack) {
                if (rushAttackTimer < rushAttackCooldown) {
                    rushAttackTimer += Time.deltaTime;
                } else {
                    rushAttackTimer = 0f;
                    canRushAttack = true;
                }
            }

            if (!canUppercutCombo) {
                if (uppercutComboTimer < uppercutComboCooldown) {
                    uppercutComboTimer += Time.deltaTime;
                } else {
                    uppercutComboTimer = 0f;
                    canUppercutCombo = true;
                }
            }

            if (!canSpinAttack) {
                if (spinAttackTimer < spinAttackCooldown) {
                    spinAttackTimer += Time.deltaTime;
                } else {
                    spinAttackTimer = 0f;
                    canSpinAttack = true;
                }
            }

            if (!canMultipunch && multipunchEnabled) {
                if (multipunchTimer < multiPunchCooldown) {
                    multipunchTimer += Time.deltaTime;
                } else {
                    multipunchTimer = 0f;
                    canMultipunch = true;
                }
            }

            if (!canReposition) {
                // Reposition refills only while the boss is at height 7 or lower.
                if (enemyBase.transform.position.y <= 7f && repositionEnabled) { //turn off if flying
                    if (repositionTimer < repositionCooldown) {
                        repositionTimer += Time.deltaTime;
                    } else {
                        repositionTimer = 0f;
                        canReposition = true;
                    }
                }
            }

            if (!canBackstep) {
                if (backstepTimer < backstepCooldown) {
                    backstepTimer += Time.deltaTime;
                } else {
                    backstepTimer = 0f;
                    canBackstep = true;
                }
            }

            if (!canShadowHandsFloor && shadowHandsEnabled) {
                if (shadowHandsFloorTimer < shadowHandsFloorCooldown) {
                    shadowHandsFloorTimer += Time.deltaTime;
                } else {
                    shadowHandsFloorTimer = 0f;
                    canShadowHandsFloor = true;
                }
            }

            if (!canYoyoProjectile && yoyoProjectileEnabled) {
                if (yoyoProjectileTimer < yoyoProjectileCooldown) {
                    yoyoProjectileTimer += Time.deltaTime;
                } else {
                    yoyoProjectileTimer = 0f;
                    canYoyoProjectile = true;
                }
            }

            // The charge fills first and plays the charge particle, and then the shot cooldown
            // runs. On the default values, the laser is ready about 2 + 1.1 = 3.1 free seconds
            // after the last shot.
            if (!canChargeLaser && chargeLaserEnabled) {
                if (chargeLaserTimer < chargeLaserCooldown) {
                    chargeLaserTimer += Time.deltaTime;
                } else {
                    chargeLaserTimer = 0f;

                    enemyBase.otherParticleSystems[2].Play();

                    canChargeLaser = true;
                }
            }

            if (canChargeLaser && !canShootLaser && shootLaserEnabled) {
                if (shootLaserTimer < shootLaserCooldown) {
                    shootLaserTimer += Time.deltaTime;
                } else {
                    shootLaserTimer = 0f;
                    canShootLaser = true;
                }
            }

            if (!canSpawnSpears && spawnSpearsEnabled) {
                if (spawnSpearsTimer < spawnSpearsCooldown) {
                    spawnSpearsTimer += Time.deltaTime;
                } else {
                    spawnSpearsTimer = 0f;
                    canSpawnSpears = true;
                }
            }
            #endregion
        } else {
            #region Flying
            // Flying cooldowns. They follow the same count-up-and-reset pattern as the ground
            // ones.
            if(!canDiveAttack && diveAttackEnabled) {
                if (diveAttackTimer < diveAttackCooldown) {
                    diveAttackTimer += Time.deltaTime;
                } else {
                    diveAttackTimer = 0f;
                    canDiveAttack = true;
                }
            }

            if(!canProjectileBarrage && projectileBarrageEnabled) {
                if(projectileBarrageTimer < projectileBarrageCooldown) {
                    projectileBarrageTimer += Time.deltaTime;
                } else {
                    projectileBarrageTimer = 0f;
                    canProjectileBarrage = true;
                }
            }

            if(!canShockwaveAttack && shockwaveAttackEnabled) {
                if(shockwaveAttackTimer < shockwaveAttackCooldown) {
                    shockwaveAttackTimer += Time.deltaTime;
                } else {
                    shockwaveAttackTimer = 0f;
                    canShockwaveAttack = true;
                }
            }

            #endregion
        }
    }

    /// <summary>
    /// Runs every frame whatever the state. For example, 0.3 s after TeleportToPosition the timer
    /// reaches zero, and the next frame calls TeleportOut once; doTeleportOnce stops it from being
    /// called again.
    /// </summary>
    private void UnrestrictedTimers() {
        if(teleportTimer > 0f) {
            teleportTimer -= Time.deltaTime;
        } else if(!doTeleportOnce) {
            doTeleportOnce = true;
            TeleportOut();
        }
    }

    /// <summary>
    /// True only when no attack is playing and the rest after the last attack has ended.
    /// </summary>
    private bool HasFinishedAttacking() {
        if (!enemyBase.Attack && !attackRest)
            return true;

        return false;
    }

    /// <summary>
    /// Landing starts a rest and ends an uppercut or dive: it stops motion, frees flipping or
    /// clears the dive bool, and turns off attack colliders.
    /// </summary>
    private void OnGrounded() {
        Rest();

        if(hasUpperCut) {
            hasUpperCut = false;

            enemyBase.ZeroVelocity();
            enemyBase.disableFlip = false;
        }

        if(isDivingAttack) {
            isDivingAttack = false;
            enemyBase.MyAnim.SetBool("IsDivingAttack", false);
            enemyBase.ZeroVelocity();
        }

        enemyBase.DisableAttackColliders();
    }
    #endregion

    #region Helper Methods
    /// <summary>
    /// Walks toward the target and makes sure only the forward walk bool is set.
    /// </summary>
    private void MoveTowards() {
        enemyBase.MoveHorizontal();

        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        enemyBase.MyAnim.SetBool("IsWalking", true);
    }

    /// <summary>
    /// Walks away from the target horizontally, with the backward walk animation.
    /// </summary>
    private void WalkBack() {
        enemyBase.AvoidTargetHorizontaly();

        enemyBase.MyAnim.SetBool("IsWalking", false);
        enemyBase.MyAnim.SetBool("IsWalkingBack", true);
    }

    private void FlyBack() {
        enemyBase.AvoidTarget();
    }

    /// <summary>
    /// Stops both walk animations and resets the 0.2 s delay, so a new walk waits at least that
    /// long after any stop.
    /// </summary>
    private void StopWalking() {
        waitBeforeAvoidTimer = 0.2f;

        enemyBase.MyAnim.SetBool("IsWalking", false);
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
    }

    /// <summary>
    /// Starts the full rest. HasFinishedAttacking then blocks attacks until Timers counts it down.
    /// </summary>
    private void Rest() {
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

    /// <summary>
    /// Flying turns gravity off. Landing sets the gravity scale to 4.
    /// </summary>
    private void ToggleFlying(bool value) {
        isFlying = value;

        if (isFlying) {
            enemyBase.MyRigidbody2D.gravityScale = 0f;
        } else {
            enemyBase.MyRigidbody2D.gravityScale = 4f;
        }

        enemyBase.MyAnim.SetBool("IsFlying", isFlying);
    }

    /// <summary>
    /// Applies an impulse of 80 along the direction stored in moveToPlayerPos, which
    /// EndFlyingKickAim must have set earlier.
    /// </summary>
    private void PushFlyingKick() {            
        enemyBase.MyRigidbody2D.AddForce(moveToPlayerPos.normalized * 80f, ForceMode2D.Impulse);
    }

    /// <summary>
    /// Locks flipping and saves the direction to the target at this moment. Assigning a Vector3
    /// difference to a Vector2 drops z.
    /// </summary>
    private void EndFlyingKickAim() {
        enemyBase.DisableFlipOnAttack();

        moveToPlayerPos = enemyBase.Target.position - enemyBase.transform.position;

        enemyBase.enemyData.disableFlipInAir = true;
        enemyBase.disableFlip = true;
    }

    /// <summary>
    /// The particle system is chosen by facing: index 0 when facing right, index 1 when facing
    /// left.
    /// </summary>
    private void StartMultipunch() {
        if(enemyBase.IsFacingRight()) {
            enemyBase.otherParticleSystems[0].Play();
        } else {
            enemyBase.otherParticleSystems[1].Play();
        }
    }

    /// <summary>
    /// Teleports to 2 units from the target on the side toward the arena centre, keeping the
    /// current height. For example, boss x 3 and target x 1 give x -1; boss x -3 gives x 3.
    /// </summary>
    private void Reposition() {
        if (enemyBase.transform.position.x > 0) {
            TeleportToPosition(new Vector3(enemyBase.Target.position.x - 2f, enemyBase.transform.position.y, 0f));
        } else {
            TeleportToPosition(new Vector3(enemyBase.Target.position.x + 2f, enemyBase.transform.position.y, 0f));
        }
    }

    /// <summary>
    /// Stores the destination, starts the 0.3 s delay and marks the teleport as pending. It also
    /// spawns the leaving decal at the current position.
    /// </summary>
    private void TeleportToPosition(Vector3 teleportPosition) {
        newTeleportPosition = teleportPosition;

        teleportTimer = 0.3f;
        doTeleportOnce = false;

        // When the player is the Archer, every PlayerProjectile under the enemy, inactive ones
        // included, is returned through DestroyPooledObject before the move.
        if(GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer) {
            PlayerProjectile[] projectiles = enemyBase.GetComponentsInChildren<PlayerProjectile>(true);

            foreach(PlayerProjectile projectile in projectiles) {
                projectile.DestroyPooledObject();
            }
        }

        enemyBase.SpawnDecalAtPosition("Darkest Echo Teleport Out", enemyBase.transform.position);
        isTeleporting = true;
    }

    /// <summary>
    /// Moves the boss to the stored position with the arrival decal. Then it either starts a
    /// pending dive or shockwave, or clears Attack.
    /// </summary>
    private void TeleportOut() {
        enemyBase.SpawnDecalAtPosition("Darkest Echo Teleport In", newTeleportPosition);

        enemyBase.transform.position = newTeleportPosition;
        isTeleporting = false;

        if(isDivingAttack) {
            SummonSpearsOnDive();
            enemyBase.enemyData.disableFlipInAir = true;

            // The dive is aimed from the arrival point, and StartDive later pushes along this
            // direction.
            moveToPlayerPos = enemyBase.Target.position - enemyBase.transform.position;

            enemyBase.MyAnim.SetTrigger("IsDiveAttack");
        }else if(isShockwaveAttacking) {
            enemyBase.MyAnim.SetTrigger("ShockwaveAttack");
        } else {
            enemyBase.Attack = false;
        }
    }

    /// <summary>
    /// Spawns the right- or left-facing projectile from the first projectile position, matching the
    /// boss's facing.
    /// </summary>
    private void YoyoProjectile() {
        if (enemyBase.IsFacingRight()) {
            enemyBase.SpawnProjectile("DE_Projectile_R", enemyBase.projectilePositions[0].position);
        } else {
            enemyBase.SpawnProjectile("DE_Projectile_L", enemyBase.projectilePositions[0].position);
        }
    }

    /// <summary>
    /// Plays laser particle system 3 when facing right, or 4 when facing left.
    /// </summary>
    private void ShootLaser() {
        if (enemyBase.IsFacingRight()) {
            enemyBase.otherParticleSystems[3].Play();
        } else {
            enemyBase.otherParticleSystems[4].Play();
        }
    }

    /// <summary>
    /// Drops three spears tied to the target: one straight above at height 11, and one 5 units to
    /// each side at height 9.
    /// </summary>
    private void SummonDarkestSpears() {
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.Target.position.x, 11f, 0f));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.Target.position.x - 5f, 9f, 0f));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.Target.position.x + 5f, 9f, 0f));
    }

    /// <summary>
    /// Spawns five spears around the boss's current position: one 5 above, two 5 to each side, and
    /// two 3 across and 3 up.
    /// </summary>
    private void SummonSpearsOnDive() {
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x, enemyBase.transform.position.y + 5f, 0f));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x - 5f, enemyBase.transform.position.y, 0f));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x + 5f, enemyBase.transform.position.y, 0f));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x + 3f, enemyBase.transform.position.y + 3f, 0f));
        enemyBase.SpawnProjectile("Darkest Echo Spear", new Vector3(enemyBase.transform.position.x - 3f, enemyBase.transform.position.y + 3f, 0f));
    }

    /// <summary>
    /// Called by animation event 7. A diagonal dive uses an impulse of 80 toward the stored aim,
    /// while a straight dive uses PushDown with 60.
    /// </summary>
    private void StartDive() {
        if(isDiagonal) {
            enemyBase.MyRigidbody2D.AddForce(moveToPlayerPos.normalized * 80f, ForceMode2D.Impulse);
        } else {
            enemyBase.PushDown(60f);
        }
    }
    #endregion
}
