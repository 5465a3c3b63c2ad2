/*
 * Relays calls from objects under an enemy to the EnemyBase that owns them, covering attacks,
 * movement, effects, camera shakes and audio. Awake looks for EnemyBase on the root transform and
 * falls back to the first one in the scene. Every relay does nothing if no EnemyBase was found,
 * and all but PlayRoundRobinVoiceRNG also do nothing while a dialogue is active.
 */
using UnityEngine;

public class EnemyBaseHelper : MonoBehaviour
{
    /// <summary>
    /// Set once in Awake and never refreshed, so an EnemyBase added later is not picked up.
    /// </summary>
    private EnemyBase enemyBase;

    private void Awake()
    {
        enemyBase = transform.root.GetComponent<EnemyBase>();
        if (!enemyBase)
        {
            // Fallback for objects outside the enemy's hierarchy; with several enemies in the
            // scene it returns whichever one FindObjectOfType finds first.
            enemyBase = FindObjectOfType<EnemyBase>();
        }
    }

    public void SpawnProjectile(int index)
    {
        // The && short-circuits, so DialogueManager.instance is read only when an EnemyBase
        // exists; a call made while dialogue runs is dropped, not queued.
        if (enemyBase && !DialogueManager.instance.isDialogueActive)
        {
            enemyBase.SpawnProjectile(index);
        }
    }

    public void TriggerCustomEvent(int index)
    {
        if (enemyBase && !DialogueManager.instance.isDialogueActive)
        {
            enemyBase.CustomEventTrigger(index);
        }
    }

    public void StartMakeRainAtPlayerPos()
    {
        if (enemyBase && !DialogueManager.instance.isDialogueActive)
        {
            enemyBase.StartMakeRainAtPlayerPos();
        }
    }

    public void EnableAttackCollider(int index)
    {
        if (enemyBase && !DialogueManager.instance.isDialogueActive)
        {
            // The index selects one of the enemy's attack collider objects; here it is only
            // forwarded.
            enemyBase.EnableAttackColliderObject(index);
        }
    }

    public void DisableAttackCollider(int index)
    {
        if (enemyBase && !DialogueManager.instance.isDialogueActive)
        {
            enemyBase.DisableAttackColliderObject(index);
        }
    }

    public void PushDown(float forceAmt)
    {
        if (enemyBase && !DialogueManager.instance.isDialogueActive)
        {
            // Force amounts pass through unchanged, with no scaling added by this relay.
            enemyBase.PushDown(forceAmt);
        }
    }

    public void ZeroVelocity()
    {
        if (enemyBase && !DialogueManager.instance.isDialogueActive)
        {
            enemyBase.ZeroVelocity();
        }
    }

    public void PushTowardEnemyPosition(float force)
    {
        if (enemyBase && !DialogueManager.instance.isDialogueActive)
        {
            enemyBase.PushTowardEnemyPosition(force);
        }
    }

    public void PushForward(float forceAmt)
    {
        if (enemyBase && !DialogueManager.instance.isDialogueActive)
        {
            enemyBase.PushForward(forceAmt);
        }
    }

    public void SetInvincible(int value)
    {
        if (enemyBase && !DialogueManager.instance.isDialogueActive)
        {
            // Takes an int rather than a bool and forwards it as is.
            enemyBase.SetInvincible(value);
        }
    }

    public void PlayOtherParticleSystem(int index)
    {
        if (enemyBase && !DialogueManager.instance.isDialogueActive)
        {
            enemyBase.PlayOtherParticleSystem(index);
        }
    }

    public void StopOtherParticleSystem(int index)
    {
        if (enemyBase && !DialogueManager.instance.isDialogueActive)
        {
            enemyBase.StopOtherParticleSystem(index);
        }
    }

    public void ClearOtherParticleSystem(int index)
    {
        if (enemyBase && !DialogueManager.instance.isDialogueActive)
        {
            enemyBase.ClearOtherParticleSystem(index);
        }
    }

    public void LightShake()
    {
        if (enemyBase && !DialogueManager.instance.isDialogueActive)
        {
            // The shake strength is chosen by which method is called; none of the shake relays
            // take parameters.
            enemyBase.LightShake();
        }
    }
    public void WeakShake()
    {
        if (enemyBase && !DialogueManager.instance.isDialogueActive)
        {
            enemyBase.WeakShake();
        }
    }

    public void MediumShake()
    {
        if (enemyBase && !DialogueManager.instance.isDialogueActive)
        {
            enemyBase.MediumShake();
        }
    }

    public void StrongShake()
    {
        if (enemyBase && !DialogueManager.instance.isDialogueActive)
        {
            enemyBase.StrongShake();
        }
    }

    public void ContinousShake()
    {
        if (enemyBase && !DialogueManager.instance.isDialogueActive)
        {
            enemyBase.ContinousShake();
        }
    }

    public void StopShake()
    {
        if (enemyBase && !DialogueManager.instance.isDialogueActive)
        {
            enemyBase.StopShake();
        }
    }

    public void PlayRoundRobinNoPitchChange(int index)
    {
        if (enemyBase && !DialogueManager.instance.isDialogueActive)
        {
            enemyBase.PlayRoundRobinAudioNoPitchChange(index);
        }
    }

    public void PlayRoundRobinVoice(int index)
    {
        if (enemyBase && !DialogueManager.instance.isDialogueActive)
        {
            enemyBase.PlayRoundRobinVoice(index);
        }
    }

    public void PlayRoundRobinVoiceRNG(int index)
    {
        // Unlike every other relay, this one has no dialogue check, so this voice can play during
        // dialogue.
        if (enemyBase)
        {
            enemyBase.PlayRoundRobinVoiceRNG(index);
        }
    }

    public void PlayRoundRobinAudio(int index)
    {
        if (enemyBase && !DialogueManager.instance.isDialogueActive)
        {
            enemyBase.PlayRoundRobinAudio(index);
        }
    }

    public void StopLoopingSource(int index)
    {
        if (enemyBase && !DialogueManager.instance.isDialogueActive)
        {
            enemyBase.StopLoopingSource(index);
        }
    }
}
