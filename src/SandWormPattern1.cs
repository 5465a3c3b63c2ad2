/*
 * Runs the sand worm boss as a per-frame state whose attacks are all started by triggers on its
 * first extra animator. Enter scales health, phase thresholds, damage, animation speed and
 * cooldowns by difficulty and hooks animation events. Each frame, Execute notes which side of x =
 * 0 the player is on, picks at most one action, checks for death and advances cooldowns. Every
 * attack end starts a rest, and nothing new is chosen during a rest or an attack. Burrowing in and
 * out is a two-step cycle whose timers also move the worm while it is underground.
 */
using UnityEngine;

public class SandWormPattern1 : IEnemyState {
    EnemyBase enemyBase;

    bool attackRest;
    float attackRestTimer;
    float attackRestCooldown = 1f;

    /// <summary>
    /// True when the target is right of x = 0; RepositionWorm uses it to surface on the other side.
    /// </summary>
    bool isPlayerAtRight;
    //Burrow In
    bool canBurrowIn;
    float burrowInCooldown = 3f;
    float burrowInTimer;
    bool isBurrowedIn;

    //Burrow Out
    bool canBurrowOut;
    float burrowOutCooldown = 3f;
    float burrowOutTimer;
    /// <summary>
    /// Limits the underground move to once per burrow.
    /// </summary>
    bool doOnceBurrowOutReposition;

    //Poison Spit Horizontal
    bool canPoisonSpitHorizontal;
    float poisonSpitHorizontalCooldown = 1f;
    float poisonSpitHorizontalTimer;

    //Poison Spit Vertical
    bool canPoisonSpitVertical;
    float poisonSpitVerticalCooldown = 2f;
    float poisonSpitVerticalTimer;

    //Body Slam
    bool canBodySlam;
    float bodySlamCooldown = 1f;
    float bodySlamTimer;

    //Body Slam Sideways
    bool canBodySlamSideways;
    float bodySlamSidewaysCooldown = 3f;
    float bodySlamSidewaysTimer;

    /// <summary>
    /// Makes the zero-health reaction run only once.
    /// </summary>
    bool doOnce;
    bool isDeath;
    

    public void Enter(EnemyBase enemyBase) {
        this.enemyBase = enemyBase;
        
        enemyBase.EvEndAttack += AttackEnded;
        enemyBase.EvEnterAttack += AttackEntered;

        // Replaces the custom event array with 15 empty slots before subscribing, so handlers in
        // the former array are no longer reached; Exit removes the four added here.
        enemyBase.EvCustomEvents = new System.Action[15];
        enemyBase.EvCustomEvents[0] += VerticalSpit;
        enemyBase.EvCustomEvents[9] += SpawnSandCrack;
        enemyBase.EvCustomEvents[11] += TryRemoveArrows;
        enemyBase.EvCustomEvents[12] += SpawnPoisonEffectOnPoisonSpit;


        float hpMultiplier = 0f;
        float damageMultiplier = 0f;

        // Each difficulty scales current health and then sets max health to the result, so 1000
        // health becomes 1280 on Heroic. Phase thresholds and both damage bounds scale by the same
        // factors.
        if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic) {
            hpMultiplier = 1.28f;
            damageMultiplier = 1.3f;

            attackRestCooldown = 0.6f;

            enemyBase.currentHealth = enemyBase.currentHealth * hpMultiplier;
            enemyBase.maxHealth = enemyBase.currentHealth;
            for (int i = 0; i < enemyBase.phaseHPs.Length; i++) {
                enemyBase.phaseHPs[i] = enemyBase.phaseHPs[i] * hpMultiplier;
            }

            enemyBase.minDamage *= damageMultiplier;
            enemyBase.maxDamage *= damageMultiplier;

            enemyBase.otherAnimators[0].speed = 1.35f;
            burrowInCooldown = 2.75f;

            poisonSpitHorizontalCooldown = 0.6f;

            poisonSpitVerticalCooldown = 1.4f;

            bodySlamCooldown = 0.6f;

            bodySlamSidewaysCooldown = 3f;
        }
        else if (GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare) {
            hpMultiplier = 1.34f;
            damageMultiplier = 1.4f;

            attackRestCooldown = 0.4f;

            enemyBase.currentHealth = enemyBase.currentHealth * hpMultiplier;
            enemyBase.maxHealth = enemyBase.currentHealth;
            for (int i = 0; i < enemyBase.phaseHPs.Length; i++) {
                enemyBase.phaseHPs[i] = enemyBase.phaseHPs[i] * hpMultiplier;
            }

            enemyBase.minDamage *= damageMultiplier;
            enemyBase.maxDamage *= damageMultiplier;

            enemyBase.otherAnimators[0].speed = 1.45f;
            burrowInCooldown = 2.5f;

            poisonSpitHorizontalCooldown = 0.4f;

            poisonSpitVerticalCooldown = 1.2f;

            bodySlamCooldown = 0.4f;

            bodySlamSidewaysCooldown = 2f;
        }
        else {
            hpMultiplier = 1.1f;
            damageMultiplier = 1.1f;

            attackRestCooldown = 0.8f;

            enemyBase.currentHealth = enemyBase.currentHealth * hpMultiplier;
            enemyBase.maxHealth = enemyBase.currentHealth;
            for (int i = 0; i < enemyBase.phaseHPs.Length; i++) {
                enemyBase.phaseHPs[i] = enemyBase.phaseHPs[i] * hpMultiplier;
            }

            enemyBase.minDamage *= damageMultiplier;
            enemyBase.maxDamage *= damageMultiplier;

            enemyBase.otherAnimators[0].speed = 1.28f;
            burrowInCooldown = 2.75f;

            poisonSpitHorizontalCooldown = 0.8f;

            poisonSpitVerticalCooldown = 2f;

            bodySlamCooldown = 0.75f;

            bodySlamSidewaysCooldown = 4f;
        }

        // Starts invincible with the intro, leaves a sand crack where it stands, applies the
        // adjusted stats and arms the body slam as the first melee option.
        enemyBase.SetInvincible(1);
        enemyBase.otherAnimators[0].SetTrigger("Intro");
        SpawnSandCrack();
        enemyBase.AdjustEnemyStats();
        canBodySlam = true;
        
    }

    

    public void Execute() {
        if (enemyBase.TargetController.isDead) {
            return;
        }
        // The arena is split at x = 0.
        if (enemyBase.Target.position.x > 0) {
            isPlayerAtRight = true;
        }
        else {
            isPlayerAtRight = false;
        }
        HandleBossMainLogic();

        HandleRemainingHealth();

        if (!enemyBase.Attack && !enemyBase.Flinch) {
            Timers();
        }
        UnrestrictedTimers();
    }



    private void AttackEntered() {
        
    }


    private void AttackEnded() {
        
        // Every attack end starts a rest of attackRestCooldown seconds.
        attackRestTimer = attackRestCooldown;
        attackRest = true;
    }

    public void Exit() {
        enemyBase.EvEndAttack -= AttackEnded;
        enemyBase.EvEnterAttack -= AttackEntered;

        
        enemyBase.EvCustomEvents[0] -= VerticalSpit;
        enemyBase.EvCustomEvents[9] -= SpawnSandCrack;
        enemyBase.EvCustomEvents[11] -= TryRemoveArrows;
        enemyBase.EvCustomEvents[12] -= SpawnPoisonEffectOnPoisonSpit;
    }

    public void OnTriggerEnter(Collider2D other) {
        
    }

    void HandleBossMainLogic() {
        // Nothing is chosen while an attack plays or during rest.
        if (enemyBase.Attack || attackRest) {
            return;
        }

       

        // While burrowed, surfacing is the only action, and it leaves a new sand crack.
        if (isBurrowedIn) {
            if (canBurrowOut) {
                canBurrowOut = false;
                isBurrowedIn = false;
                SpawnSandCrack();
                enemyBase.otherAnimators[0].SetTrigger("BurrowOut");
            }
            return;
        }

        // Once armed, burrowing takes priority over every attack.
        if (canBurrowIn) {
            canBurrowIn = false;
            isBurrowedIn = true;
            doOnceBurrowOutReposition = false;
            enemyBase.otherAnimators[0].SetTrigger("BurrowIn");
            return;
        }
        // In melee range the body slam is tried before the sideways slam, and if neither is armed
        // no spit is used either. Out of range, horizontal spit is preferred over vertical.
        if (enemyBase.InMeleeRange) {
            if (canBodySlam) {
                canBodySlam = false;
                enemyBase.otherAnimators[0].SetTrigger("Body Slam");
            }
            else if (canBodySlamSideways) {
                canBodySlamSideways = false;
                enemyBase.otherAnimators[0].SetTrigger("Body Slam Sideways");
            }
            
        }
        else if (canPoisonSpitHorizontal) {
            canPoisonSpitHorizontal = false;
            enemyBase.otherAnimators[0].SetTrigger("Poison Spit Horizontal");
        }
        else if (canPoisonSpitVertical) {
            canPoisonSpitVertical = false;
            enemyBase.otherAnimators[0].SetTrigger("Poison Spit Vertical");
        }



    }

    void HandleRemainingHealth() {
        if (enemyBase.isDamaged) {
            float currentPercentage = 0f;
            float toPercent1 = enemyBase.currentHealth;
            float toPercent2 = enemyBase.maxHealth;

            currentPercentage = (toPercent1 / toPercent2) * 100;

            // Gated by doOnce, so the death animation, audio, music phase change and UI phase
            // change happen once.
            if (currentPercentage <= 0f && doOnce == false) {
                doOnce = true;
                enemyBase.otherAnimators[0].SetBool("Toungue Death", true);
                enemyBase.PlayRoundRobinAudio(22);
                enemyBase.battleMusicManager.ChangePhase(1);
                enemyBase.TargetController.battleUIHandler.NextPhase();
            }
        }
    }

    void Timers() {

        if (attackRest) {
            if (attackRestTimer > 0) {
                attackRestTimer -= Time.deltaTime;
            }
            else {
                attackRest = false;
                enemyBase.enemyData.attackRest = false;
            }
        }

        if (attackRest) {
            return;
        }

        // Burrow-in charges twice as fast in melee range: a 3 s cooldown fills in 1.5 s there.
        if (!canBurrowIn && !isBurrowedIn) {
            if (burrowInTimer < burrowInCooldown) {
                if (enemyBase.InMeleeRange) {
                    burrowInTimer += Time.deltaTime * 2f;
                }
                else {
                    burrowInTimer += Time.deltaTime;
                }
            }
            else {
                burrowInTimer = 0f;
                canBurrowIn = true;
            }
        }
        // Runs only underground. One second in, the worm is moved once, and it surfaces when the 3
        // s cooldown completes.
        if (!canBurrowOut && isBurrowedIn) {

            if (burrowOutTimer < burrowOutCooldown) {
                burrowOutTimer += Time.deltaTime;

                if (burrowOutTimer > 1f && doOnceBurrowOutReposition == false) {
                    doOnceBurrowOutReposition = true;
                    RepositionWorm();
                }
            }
            else {
                burrowOutTimer = 0f;
                canBurrowOut = true;
            }
        }

        // The remaining cooldowns count up, then re-arm their flag and reset their timer.
        if (!canPoisonSpitHorizontal) {
            if (poisonSpitHorizontalTimer < poisonSpitHorizontalCooldown) {
                poisonSpitHorizontalTimer += Time.deltaTime;
            }
            else {
                poisonSpitHorizontalTimer = 0f;
                canPoisonSpitHorizontal = true;
            }
        }
        if (!canPoisonSpitVertical) {
            if (poisonSpitVerticalTimer < poisonSpitVerticalCooldown) {
                poisonSpitVerticalTimer += Time.deltaTime;
            }
            else {
                poisonSpitVerticalTimer = 0f;
                canPoisonSpitVertical = true;
            }
        }
        if (!canBodySlam) {
            if (bodySlamTimer < bodySlamCooldown) {
                bodySlamTimer += Time.deltaTime;
            }
            else {
                bodySlamTimer = 0f;
                canBodySlam = true;
            }
        }
        if (!canBodySlamSideways) {
            if (bodySlamSidewaysTimer < bodySlamSidewaysCooldown) {
                bodySlamSidewaysTimer += Time.deltaTime;
            }
            else {
                bodySlamSidewaysTimer = 0f;
                canBodySlamSideways = true;
            }
        }
    }

    void UnrestrictedTimers() {
        
    }


    //Functions


    void RepositionWorm() {
        float x = 0f;
        if (isPlayerAtRight) {
            // Integer Random.Range excludes the upper bound, so the worm lands between -14 and -2
            // when the player is on the right, and between 1 and 13 otherwise. A marker is spawned
            // at height 4 above the spot.
            x = Random.Range(-14, -1);
        }
        else {
            x = Random.Range(1, 14);
        }
        enemyBase.transform.position = new Vector3(x, enemyBase.transform.position.y, enemyBase.transform.position.z);
        enemyBase.SpawnProjectileMarker(2f, new Vector3(x, 4f, 0f), false);
    }

    void VerticalSpit() {
        // Fires four physics spit projectiles from the same point; their spread comes only from
        // customProjectileSpeeds entries 0 to 3.
        enemyBase.SpawnProjectile("PoisonSpit- Physics", enemyBase.projectilePositions[1].position, enemyBase.customProjectileSpeeds[0]);
        enemyBase.SpawnProjectile("PoisonSpit- Physics", enemyBase.projectilePositions[1].position, enemyBase.customProjectileSpeeds[1]);
        enemyBase.SpawnProjectile("PoisonSpit- Physics", enemyBase.projectilePositions[1].position, enemyBase.customProjectileSpeeds[2]);
        enemyBase.SpawnProjectile("PoisonSpit- Physics", enemyBase.projectilePositions[1].position, enemyBase.customProjectileSpeeds[3]);
    }

    void SpawnSandCrack() {
        // The previous crack's lifetime is set to 30 before the reference moves on; the new crack
        // comes from the pool at the worm's x and height 1.8.
        if (enemyBase.lastSpawnedDecal) {
            enemyBase.lastSpawnedDecal.lifeTime = 30f;
        }
        GameObject ob = enemyBase.objectPooler.GetObject("Sand Crack");
        SpawnedDecal sandCrack = ob.GetComponent<SpawnedDecal>();
        ob.transform.position = new Vector3(enemyBase.transform.position.x, 1.8f, 0f);
        ob.SetActive(true);
        enemyBase.lastSpawnedDecal = sandCrack;
    }

    void TryRemoveArrows() {
        // Only for the Archer: removes player projectiles parented under the worm, inactive ones
        // included.
        if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer) {
            PlayerProjectile[] arrows = enemyBase.GetComponentsInChildren<PlayerProjectile>(true);
            foreach (PlayerProjectile arrow in arrows) {
                arrow.DestroyPooledObject();
            }
        }
    }

    void SpawnPoisonEffectOnPoisonSpit() {
        // Picks the right- or left-facing effect by facing direction and places it at the first
        // projectile point with z set to 0.
        if (enemyBase.GetDirection().x > 0f) {
            GameObject effect = enemyBase.objectPooler.GetObject("Poison Spit Effect R");
            effect.transform.position = new Vector3(enemyBase.projectilePositions[0].position.x, enemyBase.projectilePositions[0].position.y, 0f);
            effect.SetActive(true);
        }
        else {
            GameObject effect = enemyBase.objectPooler.GetObject("Poison Spit Effect L");
            effect.transform.position = new Vector3(enemyBase.projectilePositions[0].position.x, enemyBase.projectilePositions[0].position.y, 0f);
            effect.SetActive(true);
        }
    }
    
}
