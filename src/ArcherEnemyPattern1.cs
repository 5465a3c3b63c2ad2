/*
 * Runs an archer boss's fight. Enter scales health, damage, speed and cooldowns by difficulty and
 * binds the five shooting methods to EnemyBase's custom event slots. Each Execute call then does
 * three things: HandleBossMainLogic picks one action by fixed priority (retreat after a roll,
 * jump, roll, jump back, charged shot, normal shot, then walking), HandleRemainingHealth fires
 * one-time music and dialogue changes at health thresholds, and Timers refills the can-flags that
 * gate those actions. The can-flags are shared state: Timers sets each flag true once its cooldown
 * is full, and the branch that uses it clears it. AttackEnded, subscribed to EvEndAttack, starts
 * the rest period or the post-roll retreat, and Exit undoes every subscription Enter made.
 */
using UnityEngine;

public class ArcherEnemyPattern1 : IEnemyState
{
    /// <summary>
    /// Host enemy set in Enter; every other method reads it, so Enter must run first.
    /// </summary>
    private EnemyBase enemyBase;

    //Attack Rest
    private bool attackRest;
    /// <summary>
    /// Counts down from attackRestCooldown after Rest. While attackRest is set,
    /// HasFinishedAttacking is false and most cooldowns in Timers pause.
    /// </summary>
    private float attackRestTimer;
    private float attackRestCooldown = 1.5f;

    //Normal Attack
    private bool canAttack = false;
    private float attackCooldown = 1.5f;
    private float attackTimer;

    //Jump Back
    private bool canJumpBack;
    private float jumpBackCooldown = 3f;
    private float jumpBackTimer;
    /// <summary>
    /// Delay set by difficulty when a jump back becomes ready. It only counts down while no jump
    /// back is ready, and jumpBackTimer cannot build up until it reaches 0.
    /// </summary>
    private float jumpBackRefreshTimer;
    private bool hasjumpBack;

    //Jump
    private bool canJump = false;
    private float jumpTimer;
    private float jumpCooldown = 3.5f;
    /// <summary>
    /// Reset only by the ground jump branch. While it is false and the archer is airborne,
    /// HandleBossMainLogic performs the double jump.
    /// </summary>
    private bool hasDoubleJumped;

    //Roll
    private bool canRoll = false;
    private float rollTimer;
    private float rollCooldown = 3f;
    private bool hasRolled;
    /// <summary>
    /// Set by AttackEnded after a roll: for up to avoidAfterRollTimer seconds the archer walks at
    /// 1.4x speed with flipping disabled. tempMoveSpeedHolder keeps the normal speed so it can be
    /// restored afterwards.
    /// </summary>
    private bool isAvoidingAfterRoll;
    private float avoidAfterRollTimer;
    private float tempMoveSpeedHolder;

    //Charged Attack
    private bool canChargedAttack;
    private float chargedAttackTimer;
    private float chargedAttackCooldown = 3.7f;

    /// <summary>
    /// While positive, HandleBossMainLogic only counts it down and takes no action; it is set after
    /// jumps, double jumps and battle dialogue.
    /// </summary>
    private float waitingTimer;
    private float waitingDuration = 2f;
    /// <summary>
    /// Short delay, re-armed to 0.2 s whenever the archer stands idle, before walking toward or
    /// away from the target resumes.
    /// </summary>
    private float waitBeforeAvoidTimer;
    private float distInBetween;
    /// <summary>
    /// Counts grounded normal shots: the first two play IsAttack1, the third plays IsAttack2, and
    /// then the count resets to 0.
    /// </summary>
    private int attackInGroundCounter;

    /// <summary>
    /// Counts air shots across jumps: two single shots, then the spread on the third jump, then
    /// back to 0.
    /// </summary>
    private int shootInAirCounter;
    private bool hasAttackInAir;

    //Cutscene Speech
    private bool cutsceneSpeech1;
    private bool cutsceneSpeech2;

    //MUSIC
    private bool doOnceChangeMusic1;
    private bool doOnceChangeMusic2;

    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;
        // Every subscription made here has a matching removal in Exit, so the handlers detach when
        // the state is replaced.
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;
        // A new array replaces any existing one, dropping handlers added earlier. Slot order ties
        // each index to its shot, and Exit removes handlers from these same slots.
        enemyBase.EvCustomEvents = new System.Action[5];
        enemyBase.EvCustomEvents[0] += ShootForward;
        enemyBase.EvCustomEvents[1] += ShootSpread;
        enemyBase.EvCustomEvents[2] += ShootInAir;
        enemyBase.EvCustomEvents[3] += ShootInAirSpread;
        enemyBase.EvCustomEvents[4] += ShootChargedArrow;

        // For difficulties other than Heroic and Nightmare the multipliers are never applied, so
        // those difficulties keep the field defaults.
        float healthMultiplier = 0f;
        float damageMultiplier = 0f;

        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            healthMultiplier = 1.4f;
            damageMultiplier = 1.2f;

            attackRestCooldown = 0.75f;

            // Example: currentHealth 1000 becomes 1400, and maxHealth is set to match, so the boss
            // starts at full health. phaseHPs entries are scaled by the same factor, keeping their
            // ratio to max health.
            enemyBase.currentHealth *= healthMultiplier;
            enemyBase.maxHealth = enemyBase.currentHealth;
            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
                enemyBase.phaseHPs[i] *= healthMultiplier;

            enemyBase.minDamage *= damageMultiplier;
            enemyBase.maxDamage *= damageMultiplier;

            enemyBase.moveSpeed = 6.0f;
            attackCooldown = 1.0f;
            jumpBackCooldown = 2.5f;
            jumpCooldown = 3f;
            rollCooldown = 2.5f;
            chargedAttackCooldown = 3.2f;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            healthMultiplier = 1.7f;
            damageMultiplier = 1.3f;

            attackRestCooldown = 0.4f;

            enemyBase.currentHealth *= healthMultiplier;
            enemyBase.maxHealth = enemyBase.currentHealth;
            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
                enemyBase.phaseHPs[i] *= healthMultiplier;

            enemyBase.minDamage *= damageMultiplier;
            enemyBase.maxDamage *= damageMultiplier;

            enemyBase.moveSpeed = 6.2f;
            attackCooldown = 0.75f;
            jumpBackCooldown = 2.0f;
            jumpCooldown = 2.5f;
            rollCooldown = 2.1f;
            chargedAttackCooldown = 2.8f;
        }
        // Runs for every difficulty, after any scaling above.
        enemyBase.AdjustEnemyStats();
    }

    public void Execute()
    {
        // Once the target is dead nothing else runs, so timers and dialogue checks freeze.
        if (enemyBase.TargetController.isDead)
            return;

        HandleBossMainLogic();
        HandleRemainingHealth();
        // Cooldowns only advance while the archer is neither attacking nor flinching, so an attack
        // or a hit pauses them.
        if (!enemyBase.Attack && !enemyBase.Flinch)
            Timers();
        UnrestrictedTimers();
    }

    private void AttackEntered()
    {

    }
    /// <summary>
    /// A finished roll skips the rest period and starts the retreat instead: velocity is zeroed
    /// and, for example, a move speed of 6.0 becomes 8.4 for up to 1 s, restored in
    /// HandleBossMainLogic. A finished jump back only has its leftover velocity zeroed.
    /// </summary>
    void AttackEnded()
    {
        if (!hasRolled)
            Rest();

        if (hasRolled)
        {
            hasRolled = false;
            enemyBase.ZeroVelocity();
            avoidAfterRollTimer = 1f;
            enemyBase.disableFlip = true;
            isAvoidingAfterRoll = true;
            tempMoveSpeedHolder = enemyBase.moveSpeed;
            enemyBase.moveSpeed = tempMoveSpeedHolder * 1.4f;
        }

        if (hasjumpBack)
        {
            hasjumpBack = false;
            enemyBase.ZeroVelocity();
        }
    }

    /// <summary>
    /// Mirrors Enter's subscriptions; the custom slots are unsubscribed from the same array Enter
    /// created.
    /// </summary>
    public void Exit()
    {
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;

        enemyBase.EvCustomEvents[0] -= ShootForward;
        enemyBase.EvCustomEvents[1] -= ShootSpread;
        enemyBase.EvCustomEvents[2] -= ShootInAir;
        enemyBase.EvCustomEvents[3] -= ShootInAirSpread;
        enemyBase.EvCustomEvents[4] -= ShootChargedArrow;
    }

    public void OnTriggerEnter(Collider2D other)
    {

    }

    //Other Methods
    private void HandleBossMainLogic()
    {
        // Recomputed on every call before any branch runs. The distance bands below (6, 12, 18)
        // read it, and Timers uses this same value for its 2 and 8 unit checks.
        distInBetween = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        // Only the first matching branch runs per call. The order is: the waiting pause, then the
        // grounded actions in priority order, then the airborne double jump, then a single air
        // shot.
        if (waitingTimer > 0)
            waitingTimer -= Time.deltaTime;
        else if (enemyBase.grounded)
        {
            if (isAvoidingAfterRoll)
            {
                if (avoidAfterRollTimer > 0)
                    avoidAfterRollTimer -= Time.deltaTime;
                // The retreat ends when the archer leaves the x range -15 to 15 or the 1 s timer
                // runs out; either way the else branch restores flipping and speed.
                if (enemyBase.transform.position.x <= 15f && enemyBase.transform.position.x >= -15f && avoidAfterRollTimer > 0)
                {
                    enemyBase.MoveHorizontal();
                    enemyBase.MyAnim.SetBool("IsWalking", true);
                    enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                }
                else
                {
                    isAvoidingAfterRoll = false;
                    enemyBase.disableFlip = false;
                    enemyBase.MyAnim.SetBool("IsWalking", false);
                    enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                    enemyBase.moveSpeed = tempMoveSpeedHolder;
                }
            }
            else if (canJump && HasFinishedAttacking())
            {
                // hasDoubleJumped and hasAttackInAir are cleared so this jump gets one double jump
                // and one air shot. The 0.2 s wait delays the next decision until after take-off.
                canJump = false;
                enemyBase.flipDisabled = true;
                enemyBase.ZeroVelocity();
                // A target more than 6 units away gets a straight vertical jump (0, 20); a nearer
                // one adds horizontal force (15, 20).
                if (distInBetween > 6f)
                    enemyBase.PushUsingCustomForce(new Vector2(0f, 20f));
                else //Jump to player
                    enemyBase.PushUsingCustomForce(new Vector2(15f, 20f));
                enemyBase.MyAnim.SetTrigger("IsJump");
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                waitingTimer = 0.2f;
                hasDoubleJumped = false;
                hasAttackInAir = false;
            }
            else if (canRoll && HasFinishedAttacking() && distInBetween < 6f)
            {
                // Only taken within 6 units of the target. hasRolled makes AttackEnded start the
                // retreat instead of the rest period.
                canRoll = false;
                enemyBase.ZeroVelocity();
                enemyBase.PushForward(20f);
                enemyBase.MyAnim.SetTrigger("IsRoll");
                hasRolled = true;
            }
            else if (canJumpBack && HasFinishedAttacking())
            {
                // Pushes backward; hasjumpBack makes AttackEnded stop the leftover motion.
                canJumpBack = false;
                enemyBase.ZeroVelocity();
                enemyBase.PushForward(-25f);
                enemyBase.MyAnim.SetTrigger("JumpBack");
                hasjumpBack = true;
            }
            else if (canChargedAttack && HasFinishedAttacking())
            {
                canChargedAttack = false;
                // otherAnimators[0] plays alongside the charged shot, and the projectile itself is
                // spawned by ShootChargedArrow through slot 4.
                enemyBase.otherAnimators[0].SetTrigger("StartAnim");
                enemyBase.MyAnim.SetTrigger("IsAttack3");
            }
            else if (canAttack && HasFinishedAttacking())
            {
                canAttack = false;
                // Example: the counter goes to 1 (Attack1), 2 (Attack1), 3 (Attack2, then reset to
                // 0).
                attackInGroundCounter += 1;

                if (attackInGroundCounter <= 2)
                    enemyBase.MyAnim.SetTrigger("IsAttack1");
                else
                {
                    enemyBase.MyAnim.SetTrigger("IsAttack2");
                    attackInGroundCounter = 0;
                }
            }
            else if (!enemyBase.Attack && distInBetween > 18f)
            {
                // More than 18 units away, the archer walks with MoveHorizontal once the 0.2 s
                // idle delay has run out.
                if (waitBeforeAvoidTimer > 0)
                    waitBeforeAvoidTimer -= Time.deltaTime;
                else
                {
                    enemyBase.MoveHorizontal();
                    enemyBase.MyAnim.SetBool("IsWalking", true);
                    enemyBase.MyAnim.SetBool("IsWalkingBack", false);
                }

            }
            else if (!enemyBase.Attack && distInBetween < 12f)
            {
                // Closer than 12 units, it backs away from the target with the walk-back
                // animation, again after the idle delay.
                if (waitBeforeAvoidTimer > 0)
                    waitBeforeAvoidTimer -= Time.deltaTime;
                else
                {
                    enemyBase.AvoidTargetHorizontaly();
                    enemyBase.MyAnim.SetBool("IsWalking", false);
                    enemyBase.MyAnim.SetBool("IsWalkingBack", true);
                }

            }
            else
            {
                // Reached between 12 and 18 units or while an attack plays. The archer stands
                // still and re-arms the 0.2 s delay.
                waitBeforeAvoidTimer = 0.2f;
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);
            }
        }
        else if (!hasDoubleJumped)
        {
            // Runs on the first airborne call after waitingTimer ends. Example: a target 4 units
            // away gives force (20, 20); one 10 units away gives (0, 20).
            hasDoubleJumped = true;
            enemyBase.ZeroVelocity();

            if (distInBetween > 6f)
                enemyBase.PushUsingCustomForce(new Vector2(0f, 20f));
            else //Jump to player
                enemyBase.PushUsingCustomForce(new Vector2(20f, 20f));

            enemyBase.MyAnim.SetTrigger("IsDoubleJump");
            // After this pause, the air-shot branch below runs.
            waitingTimer = 0.3f;
        }
        else if (!hasAttackInAir)
        {
            // Flipping was locked at take-off; it is restored here before the air shot.
            if (enemyBase.flipDisabled)
                enemyBase.flipDisabled = false;

            if (HasFinishedAttacking())
            {
                // Counter values 0 and 1 give single air shots; at 2 the spread plays and the
                // counter resets. hasAttackInAir blocks a second shot in the same jump.
                if (shootInAirCounter <= 1)
                {
                    shootInAirCounter += 1;
                    enemyBase.MyAnim.SetTrigger("IsAirAttack");
                    hasAttackInAir = true;
                }
                else
                {
                    enemyBase.MyAnim.SetTrigger("IsAttack2Air");
                    shootInAirCounter = 0;
                    hasAttackInAir = true;
                }
            }
        }
    }

    void HandleRemainingHealth()
    {
        // Only runs on calls where isDamaged is set.
        if (enemyBase.isDamaged)
        {
            float enemyCurHp = 0f;
            enemyCurHp = enemyBase.currentHealth;
            float enemyMaxHp = enemyBase.maxHealth;
            // Health as a percentage. Example: 600 of 1400 gives about 42.9, which passes the 65
            // threshold but not the 35 one.
            enemyCurHp = (enemyCurHp / enemyMaxHp) * 100f;

            //MUSIC
            if (enemyCurHp <= 65f && !enemyBase.playerAlly && !doOnceChangeMusic1)
            {
                // Each music phase change fires once, and an allied archer skips both. If one hit
                // drops health past both thresholds, phase 1 and then phase 2 are requested in the
                // same call.
                doOnceChangeMusic1 = true;
                enemyBase.battleMusicManager.ChangePhase(1);
            }

            if (enemyCurHp <= 35f && !enemyBase.playerAlly && !doOnceChangeMusic2)
            {
                doOnceChangeMusic2 = true;
                enemyBase.battleMusicManager.ChangePhase(2);
            }

            //CUTSCENE SPEECH - BATTLE DIALOGUE
            if (enemyCurHp <= 65f && !cutsceneSpeech1 && enemyBase.grounded && GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.STORY
                && !Dialoguer.GetGlobalBoolean(37) && GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Paladin && !enemyBase.playerAlly)
            {
                // Dialogue 61 plays only in story mode, with the Paladin character, while
                // grounded, not allied, and with global boolean 37 unset. If the archer is
                // airborne, the check waits for a later damaged call. isOnHold and the 2 s
                // waitingTimer hold the boss while the dialogue plays.
                cutsceneSpeech1 = true;

                enemyBase.isOnHold = true;
                DialogueManager.instance.isInBattleDialogue = true;
                DialogueManager.instance.PlayDialogue(61);
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);

                waitingTimer = waitingDuration;
            }

            if (enemyCurHp <= 35f && !cutsceneSpeech2 && enemyBase.grounded && GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.STORY
                && !Dialoguer.GetGlobalBoolean(38) && GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Paladin && !enemyBase.playerAlly)
            {
                // Same gating as the first speech, but at 35% health, with dialogue 62 and global
                // boolean 38.
                cutsceneSpeech2 = true;

                enemyBase.isOnHold = true;
                DialogueManager.instance.isInBattleDialogue = true;
                DialogueManager.instance.PlayDialogue(62);
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);

                waitingTimer = waitingDuration;
            }

            if (enemyCurHp <= 0f)
            {

            }
        }
    }

    private void Timers()
    {
        //Rest Timer
        if (attackRest)
        {
            // When the timer reaches 0 the rest ends, and enemyData.attackRest is cleared along
            // with it.
            if (attackRestTimer > 0)
                attackRestTimer -= Time.deltaTime;
            else
            {
                attackRest = false;
                enemyBase.enemyData.attackRest = false;
            }
        }

        //Jump Back Timer
        if (!canJumpBack)
        {
            //Refresh Timer
            if (distInBetween <= 8f && jumpBackRefreshTimer <= 0)
            {
                // A jump back charges only while the target is within 8 units and the refresh
                // delay is over; otherwise the charge resets to 0. Heroic example: after a jump
                // back, 0.75 s of refresh plus 2.5 s at close range, so at least 3.25 s in all.
                // Other difficulties leave the refresh value unchanged.
                if (jumpBackTimer < jumpBackCooldown)
                    jumpBackTimer += Time.deltaTime;
                else
                {
                    jumpBackTimer = 0;
                    canJumpBack = true;
                    if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Novice)
                        jumpBackRefreshTimer = 1f;
                    else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
                        jumpBackRefreshTimer = 0.75f;
                    else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
                        jumpBackRefreshTimer = 0.40f;
                }
            }
            else
                jumpBackTimer = 0f;

            if (jumpBackRefreshTimer > 0)
                jumpBackRefreshTimer -= Time.deltaTime;
        }

        //Check if Resting
        if (attackRest && waitingTimer <= 0)
            return;

        // The check above pauses the remaining cooldowns while resting, unless waitingTimer is
        // still running; the rest and jump-back timers keep going. Within 2 units the jump charges
        // 1.5x faster, so a 3.5 s cooldown fills in about 2.33 s.
        if (!canJump)
        {
            if (jumpTimer < jumpCooldown)
            {
                if (distInBetween <= 2f)
                    jumpTimer += Time.deltaTime * 1.5f;
                else
                    jumpTimer += Time.deltaTime;
            }
            else
            {
                jumpTimer = 0f;
                canJump = true;
            }
        }

        // Each remaining cooldown fills with real time. When full, it resets to 0 and sets its
        // flag, which stays set until its branch in HandleBossMainLogic uses it.
        if (!canRoll)
        {
            if (rollTimer < rollCooldown)
                rollTimer += Time.deltaTime;
            else
            {
                rollTimer = 0f;
                canRoll = true;
            }
        }

        if (!canAttack)
        {
            if (attackTimer < attackCooldown)
                attackTimer += Time.deltaTime;
            else
            {
                attackTimer = 0f;
                canAttack = true;
            }
        }

        if (!canChargedAttack)
        {
            if (chargedAttackTimer < chargedAttackCooldown)
                chargedAttackTimer += Time.deltaTime;
            else
            {
                chargedAttackTimer = 0f;
                canChargedAttack = true;
            }
        }
    }

    private void UnrestrictedTimers()
    {

    }

    private bool HasFinishedAttacking()
    {
        // True only when no attack animation plays and no rest period is active. Every grounded
        // action branch requires it; walking does not.
        return (!enemyBase.Attack && !attackRest) ? true : false;
    }

    private void OnGrounded()
    {
        Rest();
    }

    private void MoveTowards()
    {
        enemyBase.MoveHorizontal();
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        enemyBase.MyAnim.SetBool("IsWalking", true);
    }

    private void Rest()
    {
        // Restarts the rest countdown from attackRestCooldown, which Enter may have lowered for
        // the difficulty.
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

    private void ShootForward()
    {
        // Slot 0: one nearly flat shot from projectilePositions[0].
        FireArrow(enemyBase.projectilePositions[0], new Vector2(35f, 3f), 2f);
    }

    private void ShootSpread()
    {
        // Slot 1: three arrows from position 2 with rising forces, so they fan out.
        FireArrow(enemyBase.projectilePositions[2], new Vector2(35f, 13f), 5f);
        FireArrow(enemyBase.projectilePositions[2], new Vector2(37f, 14f), 5f);
        FireArrow(enemyBase.projectilePositions[2], new Vector2(41f, 15f), 5f);
    }
    private void ShootInAir()
    {
        // Slot 2: a single downward shot from position 1 for the air attack.
        FireArrow(enemyBase.projectilePositions[1], new Vector2(40f, -15f), 3.0f);
    }

    private void ShootInAirSpread()
    {
        // Slot 3: three downward arrows with y forces from -13 to -29, so they spread.
        FireArrow(enemyBase.projectilePositions[1], new Vector2(40f, -13f), 3f);
        FireArrow(enemyBase.projectilePositions[1], new Vector2(40f, -21f), 3f);
        FireArrow(enemyBase.projectilePositions[1], new Vector2(40f, -29f), 3f);
    }

    private void FireArrow(Transform pos, Vector2 projForce, float gravityScale)
    {
        // The pool key and the projectile component both depend on playerAlly, so an allied archer
        // fires player-side arrows.
        string objectKey = string.Empty;

        if (enemyBase.playerAlly)
            objectKey = "Archer_Arrow";
        else
            objectKey = "Archer_Arrow(Enemy)";

        //Create Projectile Object
        GameObject projObj = enemyBase.objectPooler.GetObject(objectKey);
        // Position and settings are applied before the SetActive call at the end, so the arrow is
        // configured before it is activated.
        projObj.transform.position = pos.position;

        if (!enemyBase.playerAlly)
        {
            EnemyProjectile enemyProj = projObj.GetComponent<EnemyProjectile>();
            //Set Properties
            enemyProj.InitializeProjectileSpeed(projForce);
            enemyProj.InitializeGravity(gravityScale);
            // Only the horizontal facing component is passed, with y zeroed; the arc comes from
            // projForce and the gravity scale.
            enemyProj.InitializeProjectile(new Vector2(enemyBase.GetDirection().x, 0f));
        }
        else
        {
            PlayerProjectile playerProj = projObj.GetComponent<PlayerProjectile>();

            playerProj.InitializeForce(projForce, false, Vector2.zero);
            playerProj.InitializeGravity(gravityScale);
            playerProj.InitializeProjectile(new Vector2(enemyBase.GetDirection().x, 0f));
        }

        projObj.SetActive(true);
    }

    private void ShootChargedArrow()
    {
        // Slot 4: the charged shot is spawned by name through EnemyBase helpers instead of
        // FireArrow, with the ally or enemy projectile chosen by playerAlly.
        if (enemyBase.playerAlly)
            enemyBase.SpawnPlayerProjectileAtPosition("Archer_ChargedAttack_Projectile(Ally)", enemyBase.projectilePositions[0].position);
        else
            enemyBase.SpawnProjectile("Archer Enemy Charged Attack", enemyBase.projectilePositions[0].position);
    }
}
