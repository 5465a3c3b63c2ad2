/*
 * Turns particle collisions on this object into player damage: each collision adds a random amount
 * to a running total, and once the total reaches 1 its whole part is dealt to the boss's target
 * and the total resets. It can also turn toward that target on the horizontal plane and later
 * restore the rotation it started with.
 */
using UnityEngine;

public class ParticleTrigger : MonoBehaviour 
{
	public EnemyBase enemyBase;
	public bool detectIframes;
	public bool damagePlayerOnHit;
	public float minDamge;
	public float maxDamge;
	public bool lookTowardsTarget;
	public bool getReferenceOnHit;

	//audio
	[Space(10)]
	[Header("Audio:")]
	//impact sounds
	public AudioClip[] audioClips;
	public RoundRobinAudio[] roundRobinAudioClips;
	//take damage by player
	[Space(10)]
	public bool playAudioOnHit;
	public bool isOnHitAudioRoundRobin;
	public int playAudioOnHitIndex;

	private PlayerControl playerControl;

	private Vector3 initialRotation;

	/// <summary>
	/// Collects fractional damage across collisions: rolls of 0.4, 0.3 and 0.5 sum to 1.2, so 1 is
	/// dealt on the third hit.
	/// </summary>
	private float damageTotal;


	void Start()
	{
		// Captured once so ResetRotation can restore it.
		initialRotation = transform.rotation.eulerAngles;
		enemyBase = FindObjectOfType<EnemyBase> ();
	}
	void Update()
	{
		if (lookTowardsTarget && enemyBase) 
		{
			Vector3 relativePos = enemyBase.Target.position - transform.position;
			// Zeroing y keeps the turn about the vertical axis only.
			relativePos.y = 0;			
			 // the second argument, upwards, defaults to Vector3.up
			Quaternion rot = Quaternion.LookRotation(relativePos);
			// Slerp by deltaTime times 2 eases part of the remaining angle each frame instead of
			// snapping.
			transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime * 2);
		}
	}

	public void ResetRotation()
	{
		transform.eulerAngles = initialRotation;
	}

	void OnParticleCollision()
	{
		if (getReferenceOnHit && !enemyBase) 
		{
			enemyBase = FindObjectOfType<EnemyBase> ();
		}
		if (!playerControl) 
		{
			// The player is taken from the boss's TargetController once and cached.
			playerControl = enemyBase.TargetController;
		}
		if (damagePlayerOnHit)
		{
			float dmg = Random.Range(minDamge,maxDamge);
			damageTotal += dmg;

			if (damageTotal >= 1) 
			{
				if (!playerControl.isDead) 
				{
					// Reads as (timer at or below 0 and detectIframes) or not detectIframes, so
					// with detectIframes off the invulnerability timer is ignored.
					if (playerControl.iFrameTimer <= 0 && detectIframes || !detectIframes) 
					{
						// The total is truncated, so 1.7 deals 1.
						playerControl.DamagePlayer ((int)damageTotal, 0, Vector2.zero, true);


						if (playAudioOnHit) 
						{
							if (isOnHitAudioRoundRobin) 
							{
								int roundRobinNumber = 0;
								if (roundRobinAudioClips [playAudioOnHitIndex].audioClips.Length > 1) 
								{
									roundRobinNumber = Random.Range (0, roundRobinAudioClips [playAudioOnHitIndex].audioClips.Length - 1);
								}
								AudioManager.instance.sfxSource.PlayOneShot (roundRobinAudioClips [playAudioOnHitIndex].audioClips [roundRobinNumber], AudioManager.instance.sfxVolume);
							}
							else 
							{
								AudioManager.instance.sfxSource.PlayOneShot (audioClips [playAudioOnHitIndex], AudioManager.instance.sfxVolume);
							}
						}

					}

				}
				// Resets even when the player is dead or invulnerable, so that damage and any
				// fraction above the whole part are dropped.
				damageTotal = 0;
			}
		}
	}
}
