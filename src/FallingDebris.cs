/*
 * Drives a pooled hazard that falls to a ground height, hurts the player or boss on contact, can
 * be damaged, and hands itself back to the ObjectPooler when destroyed. OnEnable resets health,
 * material and ground state each time the object leaves the pool, and runs the scene lookups on
 * the first enable only. Update moves the debris down until groundY or a ground contact, then once
 * per enable makes physics ignore the boss's colliders and may spawn a pooled object. DealDamage
 * and the flash coroutine gate destruction, and the collision callbacks choose damage, text and
 * audio by the other collider's tag, with hasHitGround deciding whether contact still hurts.
 */
using UnityEngine;
using System.Collections;

public class FallingDebris : MonoBehaviour 
{
	/// <summary>
	/// When false, Update skips movement and landing; health, sorting and collisions still work.
	/// </summary>
	public bool isFallingDebris;
    public bool useMarginOfError;
    /// <summary>
    /// With useMarginOfError set, any frame spent above this y clears hasHitGround, so a contact
    /// recorded higher up does not stop the fall.
    /// </summary>
    public float marginOfErrorY;
	/// <summary>
	/// Without it, touching an Enemy-tagged collider returns before any damage or destruction.
	/// </summary>
	public bool canHitEnemy;

    public float fallSpeed;
	/// <summary>
	/// World y where falling stops; the position is clamped to it so one large step never ends
	/// below it.
	/// </summary>
	public float groundY;
	public float health;
	/// <summary>
	/// Scales the boss's GetDamage value; an enemy hit takes half of the scaled value.
	/// </summary>
	public float damageMultiplier;

	[Space(10)]
	public bool spawnObjectOnDeath;
	public bool isSpawnedObjectIsParticle;
	/// <summary>
	/// Pooler key spawned at the debris position plus spawnedObjectOffset when DestroyObject runs.
	/// </summary>
	public string objectToSpawnOnDeathName;
	public Vector2 spawnedObjectOffset;

	[Space(10)]
	public bool spawnObjectOnHitGround;
	public bool isSpawnedObjectOnGroundisParticle;
	/// <summary>
	/// Pooler key spawned at the landing position plus spawnedGroundObjectOffset, once per enable.
	/// </summary>
	public string objectToSpawnonHitGroundName;
	public Vector2 spawnedGroundObjectOffset;

	//audio
	[Space(10)]
	[Header("Audio:")]
	//impact sounds
	public AudioClip[] audioClips;
	/// <summary>
	/// Read with the play*Index fields when the matching round-robin flag is set; audioClips takes
	/// the same indices otherwise.
	/// </summary>
	public RoundRobinAudio[] roundRobinAudioClips;
	/// <summary>
	/// Selects which index field PlayRoundRobinAudio reads; ONHITLEVEL serves both Level and Debris
	/// contacts.
	/// </summary>
	private enum PLAY_AUDIO{ONENABLE, ONHIT, ONHITLEVEL, ONDESTROY};
	//enable
	[Space(10)]
	public bool playAudioOnEnable;
	public bool isOnEnableAudioRoundRobin;
	public int playAudioOnEnableIndex;
	//take damage by player
	[Space(10)]
	public bool playAudioOnHit;
	public bool isOnHitAudioRoundRobin;
	public int playAudioOnHitIndex;
	//hit ground
	[Space(10)]
	public bool playAudioOnHitGround;
	public bool isOnHitGroundRoundRobin;
	public int playAudioOnHitGroundIndex;
	//destroy
	[Space(10)]
	public bool playAudioOnDestroy;
	public bool isOnDestroyRoundRobin;
	public int playAudioOnDestroyIndex;

	private float currentHealth;
	/// <summary>
	/// Set after the first Initialize, so the lookups run once across pool reuses.
	/// </summary>
	private bool isInitialized;
	/// <summary>
	/// First EnemyBase found in the scene; it supplies damage values and the colliders to toggle,
	/// so one must exist before the first enable.
	/// </summary>
	private EnemyBase enemyBase;
	private Collider2D myCollider;

	private Transform myTransform;
	private ObjectPooler objectPooler;

	private SpriteRenderer spriteRenderer;
	private Material defaultMaterial;
	/// <summary>
	/// False only while the hit flash runs; Update waits for it before destroying, so the last
	/// hit's flash is seen.
	/// </summary>
	private bool hasFinishedFlashing = true;
	public Material flashMaterial;

	private float lastSortingOrder = 999;

    /// <summary>
    /// Once true, contact no longer hurts the player or an enemy and the fall stops; landing and
    /// Debris contacts set it, while leaving a Debris trigger, rising above marginOfErrorY or
    /// DestroyObject clear it.
    /// </summary>
    public bool hasHitGround;
    /// <summary>
    /// Limits the landing actions to one per enable.
    /// </summary>
    private bool doOnce;

	[HideInInspector]
	public bool isTakingDamage;
	/// <summary>
	/// Reads the default material before any flash can swap it, so it can be restored later.
	/// </summary>
	private void Initialize()
	{
		enemyBase = FindObjectOfType<EnemyBase> ();
		myCollider = GetComponent<Collider2D>();

		myTransform = GetComponent<Transform>();
		spriteRenderer = GetComponent<SpriteRenderer>();
		objectPooler = FindObjectOfType<ObjectPooler>();
		defaultMaterial = spriteRenderer.material;

		isInitialized = true;
	}
	void OnEnable()
	{
        doOnce = false;


		if (!isInitialized) 
		{
			Initialize ();
		}

        // Passing false stops ignoring contacts between this debris and the boss's colliders,
        // undoing the ignore set at the previous landing.
        ToggleCollisionToEnemy(false);


		currentHealth = health;
		// Restores the normal material in case the object went back to the pool mid-flash.
		spriteRenderer.material = defaultMaterial;
		isTakingDamage = false;
		hasFinishedFlashing = true;

        hasHitGround = false;

		if (playAudioOnEnable) 
		{
			if (isOnEnableAudioRoundRobin) 
			{
				PlayRoundRobinAudio (PLAY_AUDIO.ONENABLE);
			}
			else 
			{
				AudioManager.instance.sfxSource.PlayOneShot(audioClips[playAudioOnEnableIndex],AudioManager.instance.sfxVolume);
			}
		}
	}

	void Update()
	{
		if (isFallingDebris) 
		{
			// Runs before the fall test so a height above the margin overrides any ground contact
			// recorded by the callbacks.
			if (myTransform.position.y > marginOfErrorY && useMarginOfError)
            {
                hasHitGround = false;
            }

            if (myTransform.position.y > groundY && hasHitGround == false ) 
			{
				myTransform.Translate (new Vector3 (0, -fallSpeed * Time.deltaTime));
				// The clamp to groundY..100 keeps the step from passing below ground: a piece 0.05
				// above groundY with fallSpeed 10 and a 0.02 s frame would move 0.15 below and is
				// lifted back to groundY.
				myTransform.position = new Vector3 (myTransform.position.x, Mathf.Clamp (myTransform.position.y,groundY,100), myTransform.position.z);
			}
			else 
			{
                // Reached at groundY and also when a contact set hasHitGround while still above
                // groundY.
                hasHitGround = true;
                
                if (doOnce == false)
                {
                    doOnce = true;
                    // From landing on, physics ignores contacts with the boss's colliders except
                    // those tagged EnemyAttackCollider, which keep their current state.
                    ToggleCollisionToEnemy(true);
                    //when on ground or if not falling debris
                    if (spawnObjectOnHitGround) {
                        GameObject spawnedObject = objectPooler.GetObject(objectToSpawnonHitGroundName);
                        if (isSpawnedObjectOnGroundisParticle) {
                            // A particle spawn is handed this debris's pooler reference before it
                            // is shown.
                            ProjectileParticle projectile = spawnedObject.GetComponent<ProjectileParticle>();
                            projectile.particleObjectPooler = objectPooler;
                        }

                        spawnedObject.transform.position = new Vector3(myTransform.position.x + spawnedGroundObjectOffset.x, myTransform.position.y + spawnedGroundObjectOffset.y, myTransform.position.z);

                        spawnedObject.SetActive(true);
                    }
                }

			}
		}


		// Health at or below zero removes the object only once the running flash ends.
		if (hasFinishedFlashing && currentHealth <= 0) 
		{
			DestroyObject ();
		}

		// Sorting order is |y| times 100, rounded; y = -2.34 gives 234, so below y = 0 a lower
		// piece draws in front.
		spriteRenderer.sortingOrder = Mathf.RoundToInt(Mathf.Abs(transform.position.y)*100);
	}

	/// <summary>
	/// Subtracts damage at most once per flash window and starts the flash; destruction happens
	/// later in Update, not here.
	/// </summary>
	public void DealDamage(float damage)
	{
		if (isTakingDamage) {
			return;
		}
		isTakingDamage = true;
		currentHealth -= damage;

		StopCoroutine (CorApplyHitEffect ());		
		// Unity will not start a coroutine on an inactive object, so the flash starts only while
		// active.
		if (gameObject.activeInHierarchy) 
		{
			StartCoroutine (CorApplyHitEffect ());
		}
	}

    /// <summary>
    /// true makes physics ignore contacts between this debris and each boss child collider not
    /// tagged EnemyAttackCollider; false restores them.
    /// </summary>
    private void ToggleCollisionToEnemy(bool value)
    {

        Collider2D[] cols = enemyBase.GetComponentsInChildren<Collider2D>();
        foreach (Collider2D col in cols)
        {
            if (col.tag != "EnemyAttackCollider")
                Physics2D.IgnoreCollision(col, myCollider, value);
        }
    }

	/// <summary>
	/// Swaps to flashMaterial for 0.1 s, then restores the default material and reopens DealDamage.
	/// </summary>
	private IEnumerator CorApplyHitEffect()
	{
		hasFinishedFlashing = false;
		spriteRenderer.material = flashMaterial;

		yield return new WaitForSeconds (0.1f);

		spriteRenderer.material = defaultMaterial;
		hasFinishedFlashing = true;
		isTakingDamage = false;
	}

	/// <summary>
	/// Spawns the death object and plays destroy audio from this position, clears hasHitGround,
	/// then hands the object to ObjectPooler.DestroyObject.
	/// </summary>
	public void DestroyObject()
	{
		if (spawnObjectOnDeath) 
		{
			GameObject spawnedObject = objectPooler.GetObject(objectToSpawnOnDeathName);
			if (isSpawnedObjectIsParticle) 
			{
				ProjectileParticle projectile = spawnedObject.GetComponent<ProjectileParticle>();
				projectile.particleObjectPooler = objectPooler;
			}

			spawnedObject.transform.position = new Vector3 (myTransform.position.x + spawnedObjectOffset.x ,myTransform.position.y + spawnedObjectOffset.y, myTransform.position.z);

			spawnedObject.SetActive (true);
		}

		if (playAudioOnDestroy) 
		{
			if (isOnDestroyRoundRobin) 
			{
				PlayRoundRobinAudio (PLAY_AUDIO.ONDESTROY);
			}
			else 
			{
				AudioManager.instance.sfxSource.PlayOneShot(audioClips[playAudioOnDestroyIndex],AudioManager.instance.sfxVolume);
			}
		}

        hasHitGround = false;

		objectPooler.DestroyObject (this.gameObject);
	}

	/// <summary>
	/// Chooses the index field for the event, then one clip from that RoundRobinAudio set, played
	/// on the shared sfx source at sfx volume.
	/// </summary>
	private void PlayRoundRobinAudio(PLAY_AUDIO audioType)
	{
		int randomNumber = 0;
		int audioIndex = 0;
		if (audioType == PLAY_AUDIO.ONENABLE) {
			audioIndex = playAudioOnEnableIndex;
		} 
		else if (audioType == PLAY_AUDIO.ONHIT)
		{
			audioIndex = playAudioOnHitIndex;
		}
		else if (audioType == PLAY_AUDIO.ONDESTROY)
		{
			audioIndex = playAudioOnDestroyIndex;
		}
		else
		{
			audioIndex = playAudioOnHitGroundIndex;
		}
		// A set with one clip plays entry 0; with more, Random.Range picks the entry.
		if (roundRobinAudioClips [audioIndex].audioClips.Length > 1) 
		{
			randomNumber = Random.Range (0, roundRobinAudioClips [audioIndex].audioClips.Length - 1);
		}
		AudioManager.instance.sfxSource.PlayOneShot (roundRobinAudioClips [audioIndex].audioClips[randomNumber],AudioManager.instance.sfxVolume);
	}


	/// <summary>
	/// Handling follows the other collider's tag: Player and Enemy contacts count only before
	/// landing and destroy the debris, Level contacts only play landing audio, and Debris contacts
	/// play it and mark this piece landed.
	/// </summary>
	void OnCollisionEnter2D(Collision2D col)
	{
		if (col.collider.tag == "Player" && !hasHitGround) 
		{
			PlayerControl player = col.collider.GetComponent<PlayerControl> ();
			// Boss damage times damageMultiplier, truncated to int: 25 times 1.3 is 32.5 and
			// becomes 32.
			float dmg = enemyBase.GetDamage ()*damageMultiplier;
			int damage = (int)dmg;

			if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Paladin) 
			{
				// A Paladin shield dashing or in a Crouching-tagged state takes half, truncated:
				// 32 gives 16 and 33 gives 16.
				if (player.shieldDashing || player.myAnimator.GetCurrentAnimatorStateInfo (0).IsTag ("Crouching")) {
					damage = (int)(damage - (damage * 0.5f));
					player.PlayRoundRobinAudio (15);
					player.SpawnDecalAtPositionDirection("Blocked",new Vector3(player.transform.position.x,player.transform.position.y,0));
				}
			}

			player.DamagePlayer (damage, 0, Vector2.zero, false);
			if (GameDataManager.instance.damageTextEnabled) 
			{
				GameObject damageTextSpawned = player.objectPooler.GetObject ("Damage Text");


				DamageText damageText = damageTextSpawned.GetComponent<DamageText> ();
				damageText.SetTextDetails (damage.ToString (),false);
				damageText.transform.position = col.gameObject.transform.position;
				damageTextSpawned.SetActive (true);
			}
			if (playAudioOnHit) 
			{
				// Reads the on-hit round-robin flag.
				if (isOnHitAudioRoundRobin) 
				{
					PlayRoundRobinAudio (PLAY_AUDIO.ONHIT);
				}
				else 
				{
					AudioManager.instance.sfxSource.PlayOneShot(audioClips[playAudioOnHitIndex],AudioManager.instance.sfxVolume);
				}
			}
			// The debris leaves play right after a player hit, so it hurts once.
			DestroyObject ();

		}
		else if (col.collider.tag == "Enemy" && !hasHitGround) 
		{
			if (!canHitEnemy) {
				return;
			}

			// Enemy hits take half the scaled value: 25 times 1.3 times 0.5 is 16.25 and becomes
			// 16.
			float dmg = enemyBase.GetDamage ()*damageMultiplier*0.5f;
			int damage = (int)dmg;
			enemyBase.DealDamage (damage,0,false,false);
           
			// Contact also disables the boss's attack colliders and triggers its Flinch animation.
			enemyBase.DisableAttackColliders ();
			enemyBase.MyAnim.SetTrigger ("Flinch");

			if (GameDataManager.instance.damageTextEnabled) 
			{
				GameObject damageTextSpawned = objectPooler.GetObject ("Damage Text");


				DamageText damageText = damageTextSpawned.GetComponent<DamageText> ();
				damageText.SetTextDetails (damage.ToString (),false);
				damageText.transform.position = col.gameObject.transform.position;
				damageTextSpawned.gameObject.SetActive (true);
			}
			if (playAudioOnHit) 
			{
				if (isOnHitAudioRoundRobin) 
				{
					PlayRoundRobinAudio (PLAY_AUDIO.ONHIT);
				}
				else 
				{
					AudioManager.instance.sfxSource.PlayOneShot(audioClips[playAudioOnHitIndex],AudioManager.instance.sfxVolume);
				}
			}
			DestroyObject ();
		}
		else if (col.collider.tag == "Debris")
		{
			if (playAudioOnHitGround) 
			{
				if (isOnHitGroundRoundRobin) 
				{
					PlayRoundRobinAudio (PLAY_AUDIO.ONHITLEVEL);
				}
				else 
				{
					AudioManager.instance.sfxSource.PlayOneShot(audioClips[playAudioOnHitGroundIndex],AudioManager.instance.sfxVolume);
				}
			}
            // Resting on another piece stops this one's fall in Update, even above groundY.
            hasHitGround = true;
		}
		else if (col.collider.tag == "Level")
		{
			if (playAudioOnHitGround) 
			{
				if (isOnHitGroundRoundRobin) 
				{
					PlayRoundRobinAudio (PLAY_AUDIO.ONHITLEVEL);
				}
				else 
				{
					AudioManager.instance.sfxSource.PlayOneShot(audioClips[playAudioOnHitGroundIndex],AudioManager.instance.sfxVolume);
				}
			}

		}
	}

    /// <summary>
    /// Overlapping a Debris trigger counts as landed, so the fall stops there.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Debris")
        {
            hasHitGround = true;
        }
    }

    /// <summary>
    /// Leaving a Debris trigger clears the landed state so the piece can fall again.
    /// </summary>
    void OnTriggerExit2D(Collider2D col)
    {
        if (col.tag == "Debris")
        {
            hasHitGround = false;
        }
    }

}
