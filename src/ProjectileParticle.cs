using UnityEngine;

/// <summary>
/// A pooled hit or impact effect. Once its particles have all died (or after maxLifeTime, for a
/// looping one) it gives its pooled object back to the pooler that spawned it, as SpawnedDecal
/// does for decals.
/// </summary>
public class ProjectileParticle : MonoBehaviour
{
    /// <summary>
    /// Set by whoever takes the effect from a pool, before activating it.
    /// </summary>
    public ObjectPooler particleObjectPooler;
    public ParticleSystem particle;
    public float maxLifeTime = 5f;

    private float lifeTime;
    private bool hasBeenAlive;

    void Awake()
    {
        if (particle == null)
        {
            particle = GetComponentInChildren<ParticleSystem>(true);
        }
    }

    void OnEnable()
    {
        // Reset on each enable because the object is reused from the pool.
        lifeTime = maxLifeTime;
        hasBeenAlive = false;

        if (particle && !particle.isPlaying)
        {
            particle.Play();
        }
    }

    void Update()
    {
        if (particle)
        {
            // Only a system that has been seen alive counts as finished when it dies.
            if (particle.IsAlive())
            {
                hasBeenAlive = true;
            }
            else if (hasBeenAlive)
            {
                ReturnToPool();
                return;
            }
        }

        if (lifeTime > 0)
        {
            lifeTime -= Time.deltaTime;
        }
        else
        {
            ReturnToPool();
        }
    }

    void ReturnToPool()
    {
        if (particleObjectPooler == null)
        {
            particleObjectPooler = FindObjectOfType<ObjectPooler>();
        }

        if (particleObjectPooler == null)
        {
            gameObject.SetActive(false);
            return;
        }

        particleObjectPooler.DestroyObject(GetPooledObject());
    }

    /// <summary>
    /// This effect may sit on a child of the pooled object; the pooled object is the one directly
    /// under the pooler.
    /// </summary>
    GameObject GetPooledObject()
    {
        Transform current = transform;
        while (current.parent != null)
        {
            if (current.parent == particleObjectPooler.transform)
            {
                return current.gameObject;
            }

            current = current.parent;
        }

        return gameObject;
    }
}
