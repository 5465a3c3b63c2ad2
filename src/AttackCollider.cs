using UnityEngine;

/// <summary>
/// Hitbox for player or player-ally attacks. It damages enemies, enemy hit spots and falling
/// debris, then applies pushback, status effects, damage text, effects and sound.
/// </summary>
public class AttackCollider : MonoBehaviour {
    #region PUBLIC
    [Space(10)]
    public bool isParentPlayer = true;
    public bool isFromPlayerAlly = false;
    public EnemyBase playerAllyEnemyBase;

    public bool disableGameObjectOnStart = true;

    public bool disableOnHitSpot = false;
    public float hitInterval;

    public bool disableObjectAfterDelay = false;
    public float disableDelaySecs;

    [Space(10)]
    public bool isPushback;
    public float pushDuration;
    public float pushForceMultiplier;

    [Space(10)]
    public bool enableTimeStopOnHit;
    public bool disableObjectOnHit;
    public bool disableColliderOnHit;

    [Space(10)]
    public bool delayHit;
    public float delayAmount;

    [Space(10)]
    public bool spawnHitEffectOnHit;
    public string hitEffectObject;

    [Space(10)]
    public bool spawnCriticalEffectOnHit;
    public string criticalEffectObject;

    [Space(10)]
    [Header("Status Effects")]
    public bool applyBurnEffect;
    public float burnDuration;
    public float burnDPS;
    public Color enemyBurnTintColor;

    [Space(10)]
    public bool applySlowEffect;
    public float slowDuration;
    public float slowPercentage;
    public Color enemySlowTintColor;

    [Space(10)]
    [Header("Audio:")]
    public AudioClip[] audioClips;
    public RoundRobinAudio[] roundRobinAudioClips;

    [Space(10)]
    public bool playAudioOnHit;
    public bool isOnHitAudioRoundRobin;
    public int playAudioOnHitIndex;

    [Space(10)]
    public bool playAudioOnHitDebris;
    public bool isOnHitGroundRoundRobin;
    public int playAudioOnHitDebrisIndex;

    public float colliderDamageMultiplier = 1f;
    #endregion

    #region PRIVATE
    private float delayHitTimer;
    private bool finishedDelay;

    private bool canHitEnemyHitSpot = true;

    private float hitTimer;
    private float disableObjectDelayTimer;

    private PlayerControl playerControl;

    private Collider2D myCollider2D;

    private FallingDebris lastFallingDebris;
    #endregion

    private void Start() {
        //Gets the player control script
        if (isParentPlayer) {
            // Expects this object to sit two levels below the object holding PlayerControl.
            playerControl = transform.parent.transform.parent.GetComponent<PlayerControl>();
        } else {
            playerControl = FindObjectOfType<PlayerControl>();
        }

        //Gets the collider for the attack collider
        myCollider2D = GetComponent<Collider2D>();

        //If object should be disabled on start, is disabled
        if (disableGameObjectOnStart) {
            // Start runs once, so later activations of this object stay enabled.
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs on every activation and rearms the timers, so each swing starts fresh.
    /// </summary>
    private void OnEnable() {
        //If the attack is delayed, set delay timer
        if (delayHit) {
            delayHitTimer = delayAmount;
            // Off during the delay; Update switches it on, so a target already inside is entered then.
            GetComponent<Collider2D>().enabled = false;
        }
        finishedDelay = false;

        // A hit spot may be struck again on each new activation.
        canHitEnemyHitSpot = true;

        hitTimer = 0f;

        if (disableObjectAfterDelay) {
            disableObjectDelayTimer = disableDelaySecs;
        }
    }

    private void Update() {
        if (!finishedDelay) {
            if (delayHitTimer > 0f) {
                delayHitTimer -= Time.deltaTime;
            } else {
                finishedDelay = true;

                if (!myCollider2D.enabled) {
                    myCollider2D.enabled = true;
                }
            }
        }

        // hitTimer counts down from hitInterval. While it is above zero, new contacts are ignored,
        // so with hitInterval 0.2 one activation lands at most one hit per 0.2 s.
        if (hitTimer > 0f) {
            hitTimer -= Time.deltaTime;
        }

        if (disableObjectAfterDelay) {
            if (disableObjectDelayTimer > 0f) {
                disableObjectDelayTimer -= Time.deltaTime;
            } else {
                disableObjectDelayTimer = 0f;
                // Once disableDelaySecs has elapsed the object turns itself off. OnEnable restarts
                // the countdown next time.
                gameObject.SetActive(false);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if (delayHit && !finishedDelay) { return; }

        //If attack has hit already, return
        if (hitTimer > 0f) { return; }

        if (other.tag == "Enemy") {
            // Objects tagged "Enemy" must carry EnemyBase, or the checks below fail on null.
            EnemyBase enemyBase = other.GetComponent<EnemyBase>();

            //Ignore enemies that are on hold, far, invincible, dead or allied
            if (enemyBase.isOnHold || enemyBase.isFar || enemyBase.invincible || enemyBase.isDead) { return; }

            if (enemyBase.playerAlly) { return; }

            EnemyHit(enemyBase, other, null);
        } else if (other.tag == "EnemyHitSpot") {
            if (!canHitEnemyHitSpot) { return; }
            // The flag is cleared before the ignore checks, so an ignored spot still uses up the
            // single allowed spot hit.
            if (disableOnHitSpot) { canHitEnemyHitSpot = false; }

            EnemyHitSpot enemyHitSpot = other.GetComponent<EnemyHitSpot>();

            //Ignore hit spots whose enemy is on hold, far, invincible or allied
            if (enemyHitSpot.enemyBase.isOnHold || enemyHitSpot.enemyBase.isFar || enemyHitSpot.enemyBase.invincible || enemyHitSpot.enemyBase.playerAlly) { return; }

            //If the collider can get melee hit, go through with the enemy hit
            if (enemyHitSpot.canGetMeleeHit) {
                EnemyHit(enemyHitSpot.enemyBase, other, enemyHitSpot);
            }
        } else if (other.tag == "Debris") {
            FallingDebris fallingDebris = other.GetComponent<FallingDebris>();

            HitDebris(fallingDebris, other);
        }
    }

    //Hitting an enemy
    private void EnemyHit(EnemyBase enemyBase, Collider2D other, EnemyHitSpot enemyHitSpot) {
        //Sets hit timer to the time interval
        if (hitTimer <= 0f) {
            // Starts the cooldown before any damage is worked out.
            hitTimer = hitInterval;
        }

        int damageAmount = 0;
        bool isCrit = false;

        if (!enemyBase.isDead) {
            //Enemy hit spot is dead
            if (enemyHitSpot != null && enemyHitSpot.isDead) {
                // A dead hit spot returns before pushback, damage, effects and audio.
                return;
            }

            //If the collider is not for an enemy ally, get damage from player
            if (!isFromPlayerAlly) {
                //Checks for crit
                isCrit = playerControl.IsCrit();

                //Calculates the amount of damage to deal, and if it's a crit or not
                damageAmount = playerControl.CalculateCritDamage(playerControl.CheckRawWeaponDamage(playerControl.currentClass), isCrit);

                // The cast truncates toward zero. For example, 15 * 1.5 = 22.5 becomes 22.
                damageAmount = (int) (damageAmount * colliderDamageMultiplier);

                if (isCrit) {
                    playerControl.cameraShaker.LightShake();
                }
            } else {
                // Ally hitboxes take damage from the ally enemy, with no crit and no camera shake.
                damageAmount = (int)(playerAllyEnemyBase.GetDamage() * colliderDamageMultiplier);
            }

            //If damage text is enabled, spawn damage text
            if (GameDataManager.instance.damageTextEnabled) {
                GameObject damageTextObject;

                if (!isFromPlayerAlly) {
                    //Gets a damage text object from the player objects pooler
                    damageTextObject = playerControl.objectPooler.GetObject("Damage Text");
                } else {
                    damageTextObject = playerAllyEnemyBase.objectPooler.GetObject("Damage Text");
                }
                
                DamageText damageText;
                damageText = damageTextObject.GetComponent<DamageText>();

                //Sets the text
                damageText.SetTextDetails(damageAmount.ToString(), isCrit);

                //Position damage text
                if (enemyHitSpot == null) {
                    damageText.transform.position = enemyBase.gameObject.transform.position;
                } else {
                    damageText.transform.position = enemyHitSpot.gameObject.transform.position;
                }

                //Displays the damage text
                damageTextObject.gameObject.SetActive(true);
            }
        }

        //If weapon is pushback, push back enemy
        if (isPushback) {
            // A dead enemy skips the damage calculation above, so it still gets pushback and a
            // DealDamage call with 0.
            enemyBase.InitializePushback(pushDuration, pushForceMultiplier);
        }

        //If the collider is not for an enemy ally, deal damage from the player on the enemy base
        if (!isFromPlayerAlly) {
            //If the enemy hit spot is not attached to the collider, then deal damage to the enemy base
            if (enemyHitSpot == null) {
                enemyBase.DealDamage(damageAmount, playerControl.GetDirection(), enableTimeStopOnHit, false);
            } else //If hit spot has HP, then deal the HP implementation
              {
                if (!enemyHitSpot.hasHP) {
                    // The last argument is true when the hit came through a spot that has no HP of
                    // its own.
                    enemyBase.DealDamage(damageAmount, playerControl.GetDirection(), enableTimeStopOnHit, true);
                } else {
                    //Else, deals damage to hit spot hp
                    enemyHitSpot.DealDamage(damageAmount);
                }
            }
        } else { //If the collider is an enemy ally, deal the damage from the player ally enemy base on the enemy base
            //If the enemy hit spot is not attached to the collider, then deal damage to the enemy base
            if (enemyHitSpot == null) {
                // The ally's facing comes from the x of its direction vector, truncated to an int.
                enemyBase.DealDamage(damageAmount, (int)playerAllyEnemyBase.GetDirection().x, enableTimeStopOnHit, false);
            } else //If hit spot has HP, then deal the HP implementation
              {
                if (!enemyHitSpot.hasHP) {
                    //Else, deals damage to enemy
                    enemyBase.DealDamage(damageAmount, (int)playerAllyEnemyBase.GetDirection().x, enableTimeStopOnHit, true);
                } else {
                    //Else, deals damage to hit spot hp
                    enemyHitSpot.DealDamage(damageAmount);
                }
            }
        }

        // The crit effect replaces the normal hit effect, so at most one of them spawns.
        if (spawnCriticalEffectOnHit && isCrit && !enemyBase.isDead) {
            GameObject criticalEffect;

            if (!isFromPlayerAlly) {
                criticalEffect = playerControl.objectPooler.GetObject(criticalEffectObject);
            } else {
                criticalEffect = playerAllyEnemyBase.objectPooler.GetObject(criticalEffectObject);
            }

            //Positions the critcal effect and activates it
            criticalEffect.transform.position = transform.position;
            criticalEffect.SetActive(true);
        } else if (spawnHitEffectOnHit) {
            GameObject hitEffect;

            if (!isFromPlayerAlly) {
                hitEffect = playerControl.objectPooler.GetObject(hitEffectObject);
            } else {
                hitEffect = playerAllyEnemyBase.objectPooler.GetObject(hitEffectObject);
            }

            //Positions hit effect and activates it
            hitEffect.transform.position = transform.position;
            hitEffect.SetActive(true);
        }

        if (playAudioOnHit) {
            if (isOnHitAudioRoundRobin) {
                PlayRoundRobinAudio(true);
            } else {
                // playAudioOnHitIndex must be a valid index into audioClips.
                AudioManager.instance.sfxSource.PlayOneShot(audioClips[playAudioOnHitIndex], AudioManager.instance.sfxVolume);
            }
        }

        if (applyBurnEffect) {
            enemyBase.ApplyBurningEffect(burnDuration, burnDPS, enemyBurnTintColor);
        }

        if (applySlowEffect) {
            enemyBase.ApplySlowEffect(slowDuration, slowPercentage, enemySlowTintColor);
        }

        // An enemy with no target turns to the player, even when an ally landed the hit.
        if (enemyBase.Target == null) {
            enemyBase.Target = playerControl.transform;
        }

        if (disableColliderOnHit) {
            // The collider is re-enabled only through the delay branch in Update.
            myCollider2D.enabled = false;
        }

        if (disableObjectOnHit) {
            gameObject.SetActive(false);
        }
    }

    //Hitting a debris
    private void HitDebris(FallingDebris fallingDebris, Collider2D other) {
        // Debris that is already taking damage is skipped, and no cooldown is set.
        if (fallingDebris.isTakingDamage) { return; }

        // Only the most recent debris hit is kept.
        lastFallingDebris = fallingDebris;

        int damageAmount;

        //Checks for crit
        bool isCrit = playerControl.IsCrit();

        damageAmount = playerControl.CalculateCritDamage(playerControl.CheckRawWeaponDamage(playerControl.currentClass), isCrit);

        // Debris damage always comes from the player, even on an ally hitbox.
        damageAmount = (int) (damageAmount * colliderDamageMultiplier);

        //If crit, shake camera
        if (isCrit) {
            playerControl.cameraShaker.LightShake();
        }

        if (GameDataManager.instance.damageTextEnabled) {
            //Gets a damage text object from the player objects pooler
            GameObject damageTextObject = playerControl.objectPooler.GetObject("Damage Text");
            DamageText damageText = damageTextObject.GetComponent<DamageText>();

            //Sets the text
            damageText.SetTextDetails(damageAmount.ToString(), isCrit);

            //Position damage text
            damageText.transform.position = other.gameObject.transform.position;

            //Displays the damage text
            damageTextObject.gameObject.SetActive(true);
        }

        fallingDebris.DealDamage(damageAmount);

        if (spawnHitEffectOnHit) {
            //Gets a hit effect object from the player objects pooler
            GameObject hitEffect = playerControl.objectPooler.GetObject(hitEffectObject);

            //Positions hit effect and activates it
            hitEffect.transform.position = transform.position;
            hitEffect.SetActive(true);
        }

        if (playAudioOnHitDebris) {
            if (isOnHitGroundRoundRobin) {
                PlayRoundRobinAudio(false);
            } else {
                AudioManager.instance.sfxSource.PlayOneShot(audioClips[playAudioOnHitDebrisIndex], AudioManager.instance.sfxVolume);
            }
        }

        if (disableColliderOnHit) {
            myCollider2D.enabled = false;
        }

        if (disableObjectOnHit) {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// isHit chooses which index picks the roundRobinAudioClips entry: the enemy-hit index or the
    /// debris index.
    /// </summary>
    private void PlayRoundRobinAudio(bool isHit) {
        int rand = 0;
        int horizontalAttackIndex = 0;

        if (isHit) {
            horizontalAttackIndex = playAudioOnHitIndex;
        } else {
            horizontalAttackIndex = playAudioOnHitDebrisIndex;
        }

        //If horizontal attack has more than one sound, randomly select it
        if (roundRobinAudioClips[horizontalAttackIndex].audioClips.Length > 1) {
            rand = Random.Range(0, roundRobinAudioClips[horizontalAttackIndex].audioClips.Length - 1);
        }

        //Horizontal attack audio
        AudioManager.instance.sfxSource.PlayOneShot(
            roundRobinAudioClips[horizontalAttackIndex].audioClips[rand],
            AudioManager.instance.sfxVolume
        );
    }
}
