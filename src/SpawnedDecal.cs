/*
 * Runs a pooled decal or effect from activation until it goes back to the ObjectPooler. OnEnable
 * restarts the fade-in, lifetime, random sprite, ground animation trigger and particle-stop timer.
 * Update counts the lifetime down, then fades the sprite out through TweenSpriteRendererAlpha and
 * pools the object once the fade ends, or pools it at once when there is no tween. Update can also
 * stop one particle system after a set time and, on the first frame after each enable, randomize
 * the scale; particle decals skip the sprite and scale handling.
 */
using UnityEngine;

public class SpawnedDecal : MonoBehaviour
{
    public float initialLifeTime;
    public bool hasTweenScript = true;
    public bool isParticleDecal;
    [Space(10)] public bool isRandomSprites;
    public Sprite[] sprites;
    [Space(10)] public bool randomizeXScale;
    public bool randomizeYScale;
    public Vector2 minScale;
    public Vector2 maxScale;
    /// <summary>
    /// When set, the object deactivates itself in Start and stays inactive until something enables
    /// it.
    /// </summary>
    public bool disableObjectOnStart;
    public bool isGroundFX;
    [Space(10)] public bool stopParticleAfterSecs;
    public float stopParticleSecs;
    public ParticleSystem particleToStop;

    [HideInInspector] public float lifeTime;
    private ObjectPooler objectPooler;
    private TweenSpriteRendererAlpha tweenSpriteRendererAlpha;
    private SpriteRenderer spriteRenderer;
    /// <summary>
    /// doOnce limits FadeOutSprite to one call per life and processScaleOnEnable limits the scale
    /// pick to one; OnEnable resets both.
    /// </summary>
    private bool doOnce = true;
    private bool processScaleOnEnable = true;
    private float stopParticleTimer;
    private bool doOnceStopParticle;


    void Awake()
    {
        objectPooler = FindObjectOfType<ObjectPooler>();

        // Particle decals never get a SpriteRenderer, so isRandomSprites must stay off for them.
        if(!isParticleDecal)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        if(hasTweenScript)
        {
            tweenSpriteRendererAlpha = GetComponent<TweenSpriteRendererAlpha>();
        }
    }

    void Start()
    {
        if(disableObjectOnStart)
        {
            gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        if(hasTweenScript)
        {
            // The tween reference comes from Awake, which runs before the first OnEnable, so it is
            // ready here.
            tweenSpriteRendererAlpha.FadeInSprite();
        }

        lifeTime = initialLifeTime;

        if(isRandomSprites)
        {
            // The integer Random.Range excludes its upper bound, so every index from 0 to
            // sprites.Length - 1 can come up.
            spriteRenderer.sprite = sprites[Random.Range(0, sprites.Length)];
        }

        processScaleOnEnable = true;
        doOnce = true;

        if(isGroundFX)
        {
            GetComponent<Animator>().SetTrigger("Grounded");
        }

        if(stopParticleAfterSecs)
        {
            stopParticleTimer = stopParticleSecs;
            doOnceStopParticle = false;
        }
    }

    void Update()
    {
        if(lifeTime > 0)
        {
            lifeTime -= Time.deltaTime;
        }
        else
        {
            if(hasTweenScript)
            {
                if(doOnce)
                {
                    doOnce = false;
                    tweenSpriteRendererAlpha.FadeOutSprite();
                }

                // After the fade starts this is checked every frame; the decal returns to the pool
                // on the first frame the tween's fadeOut flag reads false.
                if(!tweenSpriteRendererAlpha.fadeOut)
                {
                    objectPooler.DestroyObject(gameObject);
                }
            }
            else
            {
                objectPooler.DestroyObject(gameObject);
            }
        }

        if(stopParticleAfterSecs)
        {
            if(stopParticleTimer > 0)
            {
                stopParticleTimer -= Time.deltaTime;
            }
            else
            {
                // doOnceStopParticle keeps Stop from being called every frame once the timer has
                // run out.
                if(!doOnceStopParticle)
                {
                    doOnceStopParticle = true;
                    particleToStop.Stop();
                }
            }
        }

        // Returning here skips only the scale step; lifetime and particle handling above still run
        // for particle decals.
        if(isParticleDecal)
        {
            return;
        }

        // Scale is picked on the first Update after each enable; with minScale.x 0.8 and
        // maxScale.x 1.2, the x scale lands anywhere from 0.8 to 1.2, bounds included.
        if(processScaleOnEnable)
        {
            processScaleOnEnable = false;

            if(randomizeXScale)
            {
                gameObject.transform.localScale = new Vector3(Random.Range(minScale.x, maxScale.x), transform.localScale.y, transform.localScale.z);
            }

            if(randomizeYScale)
            {
                transform.localScale = new Vector3(transform.localScale.x, Random.Range(minScale.y, maxScale.y), transform.localScale.z);
            }
        }
    }
}
