/*
 * Drives an enemy's attack hitbox. On trigger contact it damages the player, a falling debris
 * piece or a body on the PlayerAlly layer, using the owning EnemyBase's damage scaled by
 * damageMultiplier. Start caches the collider, finds the owning EnemyBase and can switch the
 * object off until something activates it. Each OnEnable rearms three optional one-shot timers
 * that Update counts down to hide the object or turn its collider on or off. After a hit the
 * object or its collider can be shut off, and hit audio comes from a fixed clip or a random pick
 * from a round-robin group.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyAttackCollider : MonoBehaviour
{
    /// <summary>
    /// When set, Start replaces the root lookup with the first EnemyBase found anywhere in the
    /// scene.
    /// </summary>
    public bool findEnemyBaseOnStart;

    /// <summary>
    /// Scales EnemyBase.GetDamage() for every target type before the product is truncated to int.
    /// </summary>
    public float damageMultiplier = 1;
    public bool disableOnHit = true;

    [Space(10)]
    [Header("OnEnable Events")]
    public bool disableObjectAfterDelay;
    public float disableObjectDelaySecs;
    /// <summary>
    /// Each *Timer field holds the seconds left for its delay; OnEnable loads it from the matching
    /// *Secs value and Update counts it down.
    /// </summary>
    private float disableObjectDelayTimer;
    public bool enableColliderAfterDelay;
    public float enableColliderDelaySecs;
    private float enableColliderDelayTimer;
    public bool disableColliderAfterDelay;
    public float disableColliderDelaySecs;
    private float disableColliderDelayTimer;

    /// <summary>
    /// Set once the matching timed action has fired, so it runs only once per activation; OnEnable
    /// clears the flag again.
    /// </summary>
    private bool doOnceDisableObject;
    private bool doOnceEnableCollider;
    private bool doOncedisableCollider;

    public bool disableOnStart = true;
    /// <summary>
    /// When true, the hit is skipped while the player has cantGetRollDamaged set, so rolling passes
    /// through this attack.
    /// </summary>
    public bool canGetRolled = true;

    /// <summary>
    /// Passed to PlayerControl.DamagePlayer along with the enemy's x direction.
    /// </summary>
    public Vector2 attackForce;

    public bool tempDisableCollision;
    public bool disableColliderOnHit;

    [Space(10)]
    public bool spawnHitEffectOnHit;
    /// <summary>
    /// Name used to fetch the effect from an object pooler: the player's pooler for player hits,
    /// the enemy's pooler for ally hits.
    /// </summary>
    public string hitEffectObject;



    [Space(10)]
    [Header("Audio:")]
    public AudioClip[] audioClips;
    public RoundRobinAudio[] roundRobinAudioClips;
    [Space(10)]
    public bool playAudioOnHit;
    public bool isOnHitAudioRoundRobin;
    /// <summary>
    /// Index into audioClips when isOnHitAudioRoundRobin is false, or into roundRobinAudioClips
    /// when it is true; the debris index below follows the same rule.
    /// </summary>
    public int playAudioOnHitIndex;
    [Space(10)]
    public bool playAudioOnHitDebris;
    public bool isOnHitDebrisdRoundRobin;
    public int playAudioOnHitDebrisIndex;



    [HideInInspector]
    public EnemyBase enemyBase;

    /// <summary>
    /// Last debris piece damaged; another contact with the same piece is ignored until a different
    /// piece is hit. It is kept across activations.
    /// </summary>
    private FallingDebris lastFallingDebris;
    private Collider2D myCollider;
    /// <summary>
    /// Mirrors the enabled state, so Update does nothing between OnDisable and the next OnEnable.
    /// </summary>
    private bool objectEnabled;
    [Space(10)]
    [Header("Status Effects:")]
    [Space(10)]
    [Header("Goldify:")]
    public bool goldifyEnabled;
    public bool triggerEventonGoldify;
    public int eventIndex;
    [Space(10)]
    [Header("Burn:")]
    public bool applyBurnEffect;
    public float burnDuration;
    public float burnDPS;
    public Color playerBurnTintColor;
    [Space(10)]
    [Header("Slow Effect:")]
    public bool slowEnabled;
    public float slowDuration;
    public float slowPercent;
    public Color colorToChangeTo;
    public bool isFrost;

    // Start is called before the first frame update
    void Start()
    {
        // myCollider is assigned only here, so the timers, the hit handling and the
        // animation-event toggles rely on Start having run.
        myCollider = GetComponent<Collider2D>();

        if (!enemyBase)
        {
            enemyBase = transform.root.GetComponent<EnemyBase>();
        }

        // Deactivating here leaves the hitbox off from the start; Start still finishes the lookup
        // below in the same call, and OnEnable rearms the timers when the object is switched on
        // later.
        if (disableOnStart)
        {
            gameObject.SetActive(false);
        }

        if (findEnemyBaseOnStart)
        {
            enemyBase = FindObjectOfType<EnemyBase>();
        }
    }

    private void OnEnable()
    {
        if (disableObjectAfterDelay)
        {
            // Timers are reset only for delays whose flag is on; a timer whose flag is off keeps
            // its old value.
            disableObjectDelayTimer = disableObjectDelaySecs;
            doOnceDisableObject = false;
        }

        if (enableColliderAfterDelay)
        {
            enableColliderDelayTimer = enableColliderDelaySecs;
            doOnceEnableCollider = false;
        }

        if (disableColliderAfterDelay)
        {
            disableColliderDelayTimer = disableColliderDelaySecs;
            doOncedisableCollider = false;
        }


        objectEnabled = true;
    }

    private void OnDisable()
    {
        objectEnabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (!objectEnabled)
        {
            return;
        }

        // Example: with disableObjectDelaySecs 0.3 the timer drops by deltaTime each frame, and on
        // the first Update where it is at or below zero the object is hidden once. A delay of 0
        // fires on the first Update after activation.
        if (disableObjectAfterDelay)
        {
            if (disableObjectDelayTimer > 0f)
            {
                disableObjectDelayTimer -= Time.deltaTime;
            } else
            {
                if (!doOnceDisableObject)
                {
                    doOnceDisableObject = true;
                    disableObjectDelayTimer = 0f;
                    gameObject.SetActive(false);
                }
            }
        }

        // The enable and disable collider timers run independently; if both are set, the later
        // delay decides the final state, so enabling at 0.1 s and disabling at 0.4 s opens a 0.3 s
        // hit window.
        if (enableColliderAfterDelay)
        {
            if (enableColliderDelayTimer > 0f)
            {
                enableColliderDelayTimer -= Time.deltaTime;
            }
            else
            {
                if (!doOnceEnableCollider)
                {
                    doOnceEnableCollider = true;
                    enableColliderDelayTimer = 0f;
                    myCollider.enabled = true;
                }
            }
        }

        if (disableColliderAfterDelay)
        {
            if (disableColliderDelayTimer > 0f)
            {
                disableColliderDelayTimer -= Time.deltaTime;
            }
            else
            {
                if (!doOncedisableCollider)
                {
                    doOncedisableCollider = true;
                    disableColliderDelayTimer = 0f;
                    myCollider.enabled = false;
                }
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // The owner is resolved lazily in case Start has not run yet or the root has no EnemyBase;
        // the scene-wide search is the last fallback.
        if (!enemyBase)
        {
            enemyBase = transform.root.GetComponent<EnemyBase>();
        }
        if (!enemyBase)
        {
            enemyBase = FindObjectOfType<EnemyBase>();
        }

        if (other.tag == "Player")
        {
            // Enemies that are paused, dead or fighting on the player's side never hurt the
            // player.
            if (enemyBase.isOnHold || enemyBase.isDead || enemyBase.playerAlly)
            {
                return;
            }

            PlayerControl player = other.GetComponent<PlayerControl>();

            // Invulnerability frames, or a roll against an attack that can be rolled, cancel the
            // whole hit, status effects included.
            if (player.iFrameTimer > 0f
                || (player.cantGetRollDamaged && canGetRolled))
            {
                return;
            }

            // Status effects are applied before the damage step and do not depend on
            // player.isDead.
            if (goldifyEnabled)
            {
                player.GoldifyPlayer();
                if (triggerEventonGoldify)
                {
                    enemyBase.CustomEventTrigger(eventIndex);
                }
            }

            if (slowEnabled)
            {
                player.SlowPlayer(slowDuration, slowPercent, colorToChangeTo, isFrost);
            }

            if (applyBurnEffect)
            {
                player.ApplyBurningEffect(burnDuration, burnDPS, playerBurnTintColor);
            }

            if (!player.isDead && !(player.cantGetRollDamaged && canGetRolled))
            {
                // The product is truncated: GetDamage 15 with multiplier 1.5 gives 22.5, stored as
                // 22.
                int damage = (int)(enemyBase.GetDamage() * damageMultiplier);
                if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Paladin)
                {
                        // A Paladin blocks while shield dashing or while the base animator layer
                        // is in a state tagged Crouching.
                        if (player.shieldDashing || player.myAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Crouching"))
                    {
                        // Subtracting the truncated half makes the remainder round up: 15 becomes
                        // 15 - 7 = 8, and 22 becomes 11.
                        damage -= (int)(damage * 0.5f);
                        player.PlayRoundRobinAudio(15);
                        player.SpawnDecalAtPositionDirection("Blocked",
                            new Vector3(player.transform.position.x, player.transform.position.y, 0));
                    }
                }

                if (GameDataManager.instance.damageTextEnabled)
                {
                    // The damage text is built after the block, so it shows the reduced number.
                    GameObject damageTextGO = player.objectPooler.GetObject("Damage Text");
                    DamageText damageTextScript = damageTextGO.GetComponent<DamageText>();
                    damageTextScript.SetTextDetails(damage.ToString(), false);
                    damageTextScript.transform.position = player.gameObject.transform.position;
                    damageTextGO.gameObject.SetActive(true);
                }

                // The x component of the enemy's direction is truncated to int and passed as the
                // hit direction.
                player.DamagePlayer(damage, (int)enemyBase.GetDirection().x, attackForce, false);
            }

            // Each player collider ignores the enemy body right away and collides again 0.5 s
            // later. Both coroutines run on the player, so disabling this object during that window
            // does not stop the re-enable step.
            if (tempDisableCollision)
            {
                foreach (Collider2D playerCol in player.playerColliders)
                {
                    player.StartCoroutine(ToggleIgnoreCollision(enemyBase.MyCollider2D, playerCol, true, 0f));
                    player.StartCoroutine(ToggleIgnoreCollision(enemyBase.MyCollider2D, playerCol, false, 0.5f));
                }
            }

            if (spawnHitEffectOnHit)
            {
                GameObject hitEffect = player.objectPooler.GetObject(hitEffectObject);
                hitEffect.transform.position = player.transform.position;
                hitEffect.SetActive(true);
            }

            if (playAudioOnHit)
            {
                if (isOnHitAudioRoundRobin)
                {
                    
                    PlayRoundRobinAudio(true);
                } else
                {
                    AudioManager.instance.sfxSource.PlayOneShot(audioClips[playAudioOnHitIndex], AudioManager.instance.sfxVolume);
                }
            }

            // Deactivating the object does not end this call, so the collider step below still
            // runs.
            if (disableOnHit)
            {
                gameObject.SetActive(false);
            }

            if (disableColliderOnHit)
            {
                myCollider.enabled = false;
            }
        } else if (other.tag == "Debris")
        {
            FallingDebris debris = other.GetComponent<FallingDebris>();
            // Debris that is already taking damage, or the piece hit last, is skipped, so repeated
            // contacts with one piece deal damage once.
            if (debris.isTakingDamage || debris == lastFallingDebris)
            {
                return;
            }

            lastFallingDebris = debris;

            // A charging enemy destroys the debris outright, with no damage text, audio or hitbox
            // shut-off.
            if (enemyBase.isCharging)
            {
                debris.DestroyObject();
                return;
            }

            int damage = (int)(enemyBase.GetDamage() * damageMultiplier);

            if (GameDataManager.instance.damageTextEnabled)
            {
                // Debris hits use the enemy's pooler and show the number at the debris position.
                GameObject damageTextGO = enemyBase.objectPooler.GetObject("Damage Text");
                DamageText damageTextScript = damageTextGO.GetComponent<DamageText>();
                damageTextScript.SetTextDetails(damage.ToString(), false);
                damageTextScript.transform.position = other.gameObject.transform.position;
                damageTextGO.gameObject.SetActive(true);
            }

            debris.DealDamage(damage);

            if (playAudioOnHitDebris)
            {
                if (isOnHitDebrisdRoundRobin)
                {
                    
                    PlayRoundRobinAudio(false);
                }
                else
                {
                    AudioManager.instance.sfxSource.PlayOneShot(audioClips[playAudioOnHitDebrisIndex], AudioManager.instance.sfxVolume);
                }
            }

            if (disableOnHit)
            {
                gameObject.SetActive(false);
            }

            if (disableColliderOnHit)
            {
                myCollider.enabled = false;
            }
        } else if (other.gameObject.layer == LayerMask.NameToLayer("PlayerAlly"))
        {
            // Ally hits need the collider to be present and enabled, so a hitbox switched off by
            // the timers or an animation event does not damage allies.
            if (!myCollider)
            {
                return;
            }

            if (!myCollider.enabled)
            {
                return;
            }

            EnemyBase allyEBase = other.GetComponent<EnemyBase>();

            if (allyEBase.isOnHold || allyEBase.isDead)
            {
                return;
            }

            PlayerAllyHit(allyEBase, other);
        }
    }
    //Adding this for the Enemy Ally.
    private void PlayerAllyHit(EnemyBase ebase, Collider2D other)
    {
        // Uses the same damage formula as the player path, but with no block, status effects,
        // immunity checks or collision toggling; the ally's DealDamage receives the enemy's x
        // direction as an int.
        if (!ebase.isDead)
        {
            int damage = 0;
            damage = (int)(enemyBase.GetDamage() * damageMultiplier);
            if (GameDataManager.instance.damageTextEnabled)
            {
                GameObject damageTextGO = enemyBase.objectPooler.GetObject("Damage Text");
                DamageText damageTextScript = damageTextGO.GetComponent<DamageText>();
                damageTextScript.SetTextDetails(damage.ToString(), false);
                damageTextScript.transform.position = ebase.gameObject.transform.position;
                damageTextGO.gameObject.SetActive(true);
            }
            ebase.DealDamage(damage, (int)enemyBase.GetDirection().x, false, false);
            if (spawnHitEffectOnHit)
            {
                GameObject hitEffect = enemyBase.objectPooler.GetObject(hitEffectObject);
                hitEffect.transform.position = ebase.gameObject.transform.position;
                hitEffect.SetActive(true);
            }
            if (playAudioOnHit)
            {
                if (isOnHitAudioRoundRobin)
                {
                    
                    PlayRoundRobinAudio(true);
                }
                else
                {
                    AudioManager.instance.sfxSource.PlayOneShot(audioClips[playAudioOnHitIndex], AudioManager.instance.sfxVolume);
                }
            }
            if (disableOnHit)
            {
                gameObject.SetActive(false);
            }
            if (disableColliderOnHit)
            {
                myCollider.enabled = false;
            }
            // With disableOnHit the object is also passed to the enemy pooler's DestroyObject
            // after it was deactivated above.
            if (disableOnHit)
            {
                enemyBase.objectPooler.DestroyObject(gameObject);
            }
        }
    }

    /// <summary>
    /// Waits waitTime seconds, then sets or clears the ignore flag between the two colliders; the
    /// caller chooses which MonoBehaviour runs it.
    /// </summary>
    IEnumerator ToggleIgnoreCollision(Collider2D host, Collider2D receiver, bool value,
        float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        Physics2D.IgnoreCollision(host, receiver, value);
    }

    //for current attack anim events:
    public void EnableAttackCollider()
    {
        // These switch only the collider and leave the object and its timers as they are.
        myCollider.enabled = true;
    }

    public void DisableAttackCollider()
    {
        myCollider.enabled = false;
    }

    /// <summary>
    /// isHit picks playAudioOnHitIndex, otherwise playAudioOnHitDebrisIndex, as the group in
    /// roundRobinAudioClips; a group with one clip always plays that clip, and larger groups play a
    /// clip chosen by Random.Range.
    /// </summary>
    private void PlayRoundRobinAudio(bool isHit)
    {
        int index = 0;
        int aIndex = 0;
        if (isHit)
        {
            aIndex = playAudioOnHitIndex;
        }
        else
        {
            aIndex = playAudioOnHitDebrisIndex;
        }
        if (roundRobinAudioClips[aIndex].audioClips.Length > 1)
        {
            index = Random.Range(0, roundRobinAudioClips[aIndex].audioClips.Length - 1);
        }
        AudioManager.instance.sfxSource.PlayOneShot
            (roundRobinAudioClips[aIndex].audioClips[index], AudioManager.instance.sfxVolume);
    }
}
