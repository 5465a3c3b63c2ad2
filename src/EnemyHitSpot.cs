/*
 * Models a separately damageable part of an enemy with its own hit points. DealDamage flashes the
 * listed renderers with flashEffectMaterial for 0.1 s on every hit, and when HP reaches zero or
 * below it marks the spot dead and calls Dead; otherwise it plays the optional hit sound. Dead
 * disables the collider, shatters the spot through Explodable and ExplosionForce when present,
 * plays the optional destroy sound and can raise a custom event on the owning EnemyBase.
 */
using System.Collections;
using System.Collections.Generic;
using Anima2D;
using UnityEngine;

public class EnemyHitSpot : MonoBehaviour
{
    public EnemyBase enemyBase;
    public bool isWeakness;

    public bool canGetMeleeHit;

    /// <summary>
    /// When false, DealDamage ignores every hit, the flash included.
    /// </summary>
    public bool hasHP;
    public float currentHP;
    public float maxHP;

    public bool customEventCallbackOnDeath;
    public int customEventIndex;

    //Sprite Renderers:
    public SpriteRenderer[] spriteRenderers;
    public SpriteMeshInstance[] spriteMeshInstanceRenderers;

    public Material defaultSpriteMaterial;  // material we normally want our sprite to have.
    public Material flashEffectMaterial;

    [Space(10)]
    [Header("Audio:")]
    public AudioClip[] audioClips;
    public RoundRobinAudio[] roundRobinAudioClips;
    [Space(10)]
    public bool playAudioOnHit;
    public bool isOnHitAudioRoundRobin;
    public int playAudioOnHitIndex;
    public bool playAudioOnDestroySpot;
    public bool isONDestroySpotRoundRobin;
    public int playOnDestroySpotIndex;

    public bool isDead;

    private Explodable explodable;
    private Collider2D myCollider2D;

    enum AUDIO_TYPE { ONHIT, ONDESTROYSPOT }
    // Start is called before the first frame update
    void Awake()
    {
        explodable = GetComponent<Explodable>();
        myCollider2D = GetComponent<Collider2D>();
    }

    private void PlayRoundRobinAudio(AUDIO_TYPE audioType)
    {
        int index = 0;
        int aIndex = 0;
        if (audioType == AUDIO_TYPE.ONHIT)
        {
            aIndex = playAudioOnHitIndex;

        }
        else if (audioType == AUDIO_TYPE.ONDESTROYSPOT)
        {
            aIndex = playOnDestroySpotIndex;
        }
        if (roundRobinAudioClips[aIndex].audioClips.Length > 1)
        {
            index = Random.Range(0, roundRobinAudioClips[aIndex].audioClips.Length - 1);
        }
        AudioManager.instance.sfxSource.PlayOneShot
            (roundRobinAudioClips[aIndex].audioClips[index], AudioManager.instance.sfxVolume);
    }

    public void DealDamage(float damageAmt)
    {
        // Example: currentHP 10 and hits of 4 give 6, 2 and -2; the third hit kills, so it plays
        // the destroy sound instead of the hit sound. Later hits return here because isDead is
        // set.
        if (isDead || !hasHP)
        {
            return;
        }

        StopCoroutine(CorApplyMaskedHitEffect());
        StartCoroutine(CorApplyMaskedHitEffect());

        currentHP -= damageAmt;

        if (currentHP <= 0f)
        {
            isDead = true;
            Dead();
        } else
        {
            TryApplySound();
        }
    }

    public void TryApplySound()
    {
        // No hit sound plays once the owning enemy is dead.
        if (enemyBase.isDead)
        {
            return;
        }
        if (playAudioOnHit)
        {
            if (isOnHitAudioRoundRobin)
            {
                PlayRoundRobinAudio(AUDIO_TYPE.ONHIT);
            }
            else
            {
                AudioManager.instance.sfxSource.PlayOneShot(audioClips[playAudioOnHitIndex], AudioManager.instance.sfxVolume);
            }
        }
    }

    IEnumerator CorApplyMaskedHitEffect()
    {
        // Every listed renderer gets the flash material and then defaultSpriteMaterial after 0.1
        // s, whatever material it had before.
        SetSpriteRenderersMaterial(flashEffectMaterial);
        yield return new WaitForSeconds(0.1f);
        SetSpriteRenderersMaterial(defaultSpriteMaterial);
    }

    private void SetSpriteRenderersMaterial(Material mat)
    {
        if (spriteRenderers.Length > 0)
        {
            foreach (SpriteRenderer child in spriteRenderers)
            {
                child.material = mat;
            }
        }
        if (spriteMeshInstanceRenderers.Length > 0)
        {
            foreach (SpriteMeshInstance child in spriteMeshInstanceRenderers)
            {
                child.sharedMaterial = mat;
            }
        }
    }

    /// <summary>
    /// Public and callable directly; doing so skips the HP check and does not set isDead.
    /// </summary>
    public void Dead()
    {
        myCollider2D.enabled = false;
        if (explodable)
        {
            explodable.explode();
            // The explosion force comes from the first ExplosionForce in the scene, centered on
            // this spot.
            ExplosionForce ef = FindObjectOfType<ExplosionForce>();
            ef.doExplosion(transform.position);
        }

        if (playAudioOnDestroySpot)
        {
            if (isONDestroySpotRoundRobin)
            {
                PlayRoundRobinAudio(AUDIO_TYPE.ONDESTROYSPOT);
            }
            else
            {
                AudioManager.instance.sfxSource.PlayOneShot(audioClips[playOnDestroySpotIndex], AudioManager.instance.sfxVolume);
            }
        }

        if (customEventCallbackOnDeath)
        {
            enemyBase.CustomEventTrigger(customEventIndex);
        }
    }
}
