/*
 * Drives a melee boss once the fight begins: Enter hooks animation events and scales stats,
 * cooldowns and animator speeds by difficulty, then Execute runs each frame while the target
 * lives. HandleBossMainLogic picks one action per frame from a priority chain: second attack,
 * first attack, crouch combo, charged attack, then retreat, approach or stand.
 * HandleRemainingHealth fires one-time music and dialogue cues at health thresholds, and Timers
 * refills the cooldown flags. Attack-end and landing events start a rest that blocks new attacks,
 * and the shared waitingTimer pauses the whole action chain.
 */
using UnityEngine;

public class PaladinEnemyPattern1 : IEnemyState
{
    private EnemyBase enemyBase;

    private float attackRestCooldown = 1.5f;
    private bool attackRest;
    private float attackRestTimer;

    private bool canAttack = true;
    private float attackCooldown = 1.5f;
    private float attackTimer;
    /// <summary>
    /// Counts first-attack triggers; at 2, the next grounded decision plays the second attack
    /// instead and resets it to 0.
    /// </summary>
    private int attackCounter;

    /// <summary>
    /// Starts false, so the charged attack and the crouch combo first become available only after
    /// Timers has run their full cooldowns once.
    /// </summary>
    private bool canChargedAttack;
    private float chargedAttackCooldown = 2.75f;
    private float chargedAttackTimer;

    private bool canCrouchCombo;
    private float crouchComboCooldown = 3f;
    private float crouchComboTimer;
    /// <summary>
    /// Set when a crouch combo starts, so the airborne follow-up in HandleBossMainLogic runs once
    /// the boss leaves the ground.
    /// </summary>
    private bool hasCrouchCombo;

    /// <summary>
    /// While above zero, the action chain is skipped; the crouch combo sets it to 1.1 s and each
    /// dialogue cue sets it to 2 s.
    /// </summary>
    private float waitingTimer;
    private float distInBetween;
    /// <summary>
    /// StopWalking sets this to 0.2 s, and only the retreat and approach branches count it down.
    /// </summary>
    private float waitBeforeAvoidTimer;

    // Cutscenes
    private bool cutsceneSpeech1;
    private bool cutsceneSpeech2;

    private bool doOnceChangeMusic1;
    private bool doOnceChangeMusic2;

    public void Enter(EnemyBase enemyBase)
    {
        this.enemyBase = enemyBase;

        // These handlers must be removed in Exit, including EvEndJump, so OnGrounded does not stay
        // subscribed after this state ends.
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;
        enemyBase.EvEndJump += OnGrounded;
        // This is the base speed; the difficulty blocks below multiply it, so Heroic gives 0.75 ×
        // 1.2 = 0.9.
        enemyBase.otherAnimators[0].speed = 0.75f;

        // A new array drops any earlier custom-event handlers; adding to the null element leaves
        // slot 0 holding only ChargedAttack.
        enemyBase.EvCustomEvents = new System.Action[1];
        enemyBase.EvCustomEvents[0] += ChargedAttack;

        // Difficulties other than Heroic and Nightmare keep the default health, damage, speeds and
        // cooldowns.
        float multiplierH = 0f;
        float multiplierD = 0f;

        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic)
        {
            multiplierH = 1.4f;
            multiplierD = 1.2f;

            attackRestCooldown = 0.75f;
            // Max health follows the scaled current health, so 1000 of 1000 becomes 1400 of 1400,
            // and the phase thresholds scale by the same factor.
            enemyBase.currentHealth *= multiplierH;
            enemyBase.maxHealth = enemyBase.currentHealth;

            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
            {
                enemyBase.phaseHPs[i] *= multiplierH;
            }

            enemyBase.minDamage *= multiplierD;
            enemyBase.maxDamage *= multiplierD;

            enemyBase.moveSpeed = 6f;
            enemyBase.MyAnim.speed = 1.2f;
            enemyBase.otherAnimators[0].speed = enemyBase.otherAnimators[0].speed * 1.2f;

            attackCooldown = 1f;
            chargedAttackCooldown = 2.25f;
            crouchComboCooldown = 2.5f;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare)
        {
            multiplierH = 1.7f;
            multiplierD = 1.3f;

            attackRestCooldown = 0.55f;
            enemyBase.currentHealth *= multiplierH;
            enemyBase.maxHealth = enemyBase.currentHealth;

            for (int i = 0; i < enemyBase.phaseHPs.Length; i++)
            {
                enemyBase.phaseHPs[i] *= multiplierH;
            }

            enemyBase.minDamage *= multiplierD;
            enemyBase.maxDamage *= multiplierD;

            enemyBase.moveSpeed = 6.2f;
            enemyBase.MyAnim.speed = 1.25f;
            enemyBase.otherAnimators[0].speed = enemyBase.otherAnimators[0].speed * 1.25f;

            attackCooldown = 0.75f;
            chargedAttackCooldown = 1.9f;
            crouchComboCooldown = 2f;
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

        // Cooldowns and rest advance only while the boss is neither attacking nor flinching, so an
        // attack's animation time does not count toward its cooldown.
        if (!enemyBase.Attack && !enemyBase.Flinch)
        {
            Timers();
        }

        UnrestrictedTimers();
    }

    private void AttackEntered()
    {

    }

    /// <summary>
    /// Raised by EvEndAttack; every finished attack starts the rest period.
    /// </summary>
    private void AttackEnded()
    {
        Rest();
    }

    public void Exit()
    {
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;
        enemyBase.EvEndJump -= OnGrounded;
        enemyBase.EvCustomEvents[0] -= ChargedAttack;
    }

    public void OnTriggerEnter(Collider2D other)
    {

    }

    private void HandleBossMainLogic()
    {
        // Calculate the distance in between the boss and the player
        distInBetween = Vector2.Distance(enemyBase.transform.position, enemyBase.Target.position);

        // ( -- Main logic -- )
        // Handle the boss's waiting time in between actions:
        // (Only wait if it's grounded)
        if (waitingTimer > 0)
        {
            // While this wait runs, no action, movement or animation change is chosen.
            waitingTimer -= Time.deltaTime;
        }
        else if (enemyBase.grounded)
        {
            // This is checked before the first attack and ignores canAttack, so after two first
            // attacks it fires as soon as the boss is free and within 12 units, e.g. at distance
            // 9, where the first attack would not fire.
            if (HasFinishedAttacking() && attackCounter == 2 && distInBetween < 12)
            {
                // Disable attackCounter (to cycle between attack1 and attack2)
                attackCounter = 0;

                // Attack 2 will push the player far back if hit
                // Attack 2 is a crowd control attack with knockback: this attack will be done after 2 tries of attack1
                enemyBase.MyAnim.SetTrigger("IsAttack2");
            }
            else if (canAttack && HasFinishedAttacking() && distInBetween < 5)
            {
                // Disable canAttack (attack1) and start the the attack1 timer ( cooldown )
                canAttack = false;

                // Attack 1 has a basic 2 combo attack
                enemyBase.MyAnim.SetTrigger("IsAttack1");
                attackCounter += 1;
            }
            else if (canCrouchCombo && HasFinishedAttacking() && distInBetween < 5)
            {
                // Disable canCrouchCombo (crouchCombo) and start the the attack1 timer ( cooldown )
                canCrouchCombo = false;

                // CrouchCombo has an attack which can stun the player for 2 hits: Then the boss will push the player far back
                enemyBase.MyAnim.SetTrigger("IsCrouchAttack2");

                // Holding the chain for 1.1 s keeps other actions from cutting into the combo; if
                // the boss is airborne when the wait ends, the hasCrouchCombo branch runs.
                waitingTimer = 1.1f;
                hasCrouchCombo = true;
            }
            else if (canChargedAttack && HasFinishedAttacking())
            {
                // Disable canChargedAttack (chargedAttack) and start the the attack1 timer ( cooldown )
                canChargedAttack = false;

                // Shoot a spinning wheel of light budgets at range
                enemyBase.otherAnimators[0].SetTrigger("StartAnim");
                // There is no distance check, so a ready charged attack fires from any range; its
                // projectile comes later from ChargedAttack through custom event 0.
                enemyBase.MyAnim.SetTrigger("IsAttack3");
            }
            else if (!enemyBase.Attack && !canAttack)
            {
                if (waitBeforeAvoidTimer > 0)
                {
                    waitBeforeAvoidTimer -= Time.deltaTime;
                }
                else
                {
                    // The boss stops past the arena edge (x beyond ±15) or when closer than 8
                    // units; otherwise it walks back, e.g. at distance 10 with x = 3.
                    if (enemyBase.transform.position.x > 15f || enemyBase.transform.position.x < -15f || distInBetween < 8)
                    {
                        StopWalking();
                    }
                    else
                    {
                        WalkBack();
                    }
                }
            }
            else if (!enemyBase.Attack && distInBetween > 5f)
            {
                if (waitBeforeAvoidTimer > 0)
                {
                    waitBeforeAvoidTimer -= Time.deltaTime;
                }
                else
                {
                    MoveTowards();
                }
            }
            else
            {
                StopWalking();
            }
        }
        else if (hasCrouchCombo)
        {
            hasCrouchCombo = false;
            enemyBase.PushDown(25f);

            enemyBase.MyAnim.SetTrigger("IsAttack2Air");
            enemyBase.PlayRoundRobinAudio(7);
        }
    }

    private void HandleRemainingHealth()
    {
        if (enemyBase.isDamaged)
        {
            float calculation = 0f;
            float current = enemyBase.currentHealth;
            float max = enemyBase.maxHealth;
            // Health as a percentage of max: 650 of 1000 gives 65, which meets the first
            // threshold.
            calculation = (current / max) * 100;

            // Thresholds are checked independently, so one hit from 70% to 30% triggers both music
            // phases in the same call; ally bosses never change the music.
            if (calculation <= 65f && !enemyBase.playerAlly && !doOnceChangeMusic1)
            {
                doOnceChangeMusic1 = true;
                enemyBase.battleMusicManager.ChangePhase(1);
            }

            if (calculation <= 35f && !enemyBase.playerAlly && !doOnceChangeMusic2)
            {
                doOnceChangeMusic2 = true;
                enemyBase.battleMusicManager.ChangePhase(2);
            }

            // The cue needs the boss grounded, story mode and global boolean 89 unset; while
            // airborne, it is rechecked on later damaged frames.
            if (calculation <= 65f && !cutsceneSpeech1 && enemyBase.grounded && GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.STORY && !Dialoguer.GetGlobalBoolean(89) && !enemyBase.playerAlly)
            {
                // Texts
                cutsceneSpeech1 = true;
                // The boss goes on hold for the dialogue, and waitingTimer suspends the action
                // chain for 2 s.
                enemyBase.isOnHold = true;

                DialogueManager.instance.isInBattleDialogue = true;
                DialogueManager.instance.PlayDialogue(260);

                // Stop boss animation
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);

                // Wait time
                waitingTimer = 2f;
            }
            if (calculation <= 35f && !cutsceneSpeech2 && enemyBase.grounded && GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.STORY && !Dialoguer.GetGlobalBoolean(90) && !enemyBase.playerAlly)
            {
                // Texts
                cutsceneSpeech2 = true;
                enemyBase.isOnHold = true;

                DialogueManager.instance.isInBattleDialogue = true;
                DialogueManager.instance.PlayDialogue(261);

                // Stop boss animation
                enemyBase.MyAnim.SetBool("IsWalking", false);
                enemyBase.MyAnim.SetBool("IsWalkingBack", false);

                // Wait time
                waitingTimer = 2f;
            }
        }
    }

    private void Timers()
    {
        // Count the time between attack spots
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

        // During rest, cooldowns freeze unless a waitingTimer is still running.
        if (attackRest && waitingTimer <= 0)
        {
            return;
        }

        // Manage the attack cooldowns based on the boss's patterns
        if (!canAttack)
        {
            // Each cooldown counts up to its limit, then resets and re-enables its move; at 1.5 s
            // and 60 fps that is about 90 counted frames.
            if (attackTimer < attackCooldown)
            {
                attackTimer += Time.deltaTime;
            }
            else
            {
                attackTimer = 0;
                canAttack = true;
            }
        }

        if (!canChargedAttack)
        {
            if (chargedAttackTimer < chargedAttackCooldown)
            {
                chargedAttackTimer += Time.deltaTime;
            }
            else
            {
                chargedAttackTimer = 0;
                canChargedAttack = true;
            }
        }

        if (!canCrouchCombo)
        {
            if (crouchComboTimer < crouchComboCooldown)
            {
                crouchComboTimer += Time.deltaTime;
            }
            else
            {
                crouchComboTimer = 0;
                canCrouchCombo = true;
            }
        }
    }

    private void UnrestrictedTimers()
    {

    }

    /// <summary>
    /// Every attack branch requires this, so attacks wait for both the animation and the rest to
    /// end.
    /// </summary>
    private bool HasFinishedAttacking()
    {
        if (!enemyBase.Attack && !attackRest)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Raised by EvEndJump: landing starts a rest, like an attack end, and switches off the attack
    /// colliders.
    /// </summary>
    private void OnGrounded()
    {
        Rest();
        enemyBase.DisableAttackColliders();
    }

    private void MoveTowards()
    {
        enemyBase.MoveHorizontal();
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
        enemyBase.MyAnim.SetBool("IsWalking", true);
    }

    private void WalkBack()
    {
        enemyBase.AvoidTargetHorizontaly();
        enemyBase.MyAnim.SetBool("IsWalking", false);
        enemyBase.MyAnim.SetBool("IsWalkingBack", true);
    }

    private void StopWalking()
    {
        waitBeforeAvoidTimer = 0.2f;
        enemyBase.MyAnim.SetBool("IsWalking", false);
        enemyBase.MyAnim.SetBool("IsWalkingBack", false);
    }

    private void Rest()
    {
        // Restarting from the full cooldown means a landing and an attack end close together do
        // not add up.
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

    /// <summary>
    /// Spawn the boss spinning wheel of light at range
    /// </summary>
    private void ChargedAttack()
    {
        // An enemy boss fires ranged attack 0; an allied one spawns the ally projectile at its
        // first projectile position.
        if (!enemyBase.playerAlly)
        {
            enemyBase.ShootRangedAttack(0);
        }
        else
        {
            enemyBase.SpawnPlayerProjectileAtPosition("Paladin_ChargedAttack_Projectile(Ally)", enemyBase.projectilePositions[0].position);
        }
    }
}
