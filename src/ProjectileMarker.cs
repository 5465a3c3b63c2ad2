/*
 * Keeps a warning marker lined up with an incoming threat and returns it to the ObjectPooler when
 * its time runs out. Vertical markers sit at a fixed height and follow the source's x, while side
 * markers sit sideOffset units from the camera's x and follow the source's y. The source is
 * enemyProjectile, else altTransform, or fallingDebris when fromFallingDebris is set;
 * custom-spawned markers instead stay where they were placed. OnEnable resets lifetime and
 * position, reading the source fields at once, so a pooled marker needs them set before it is
 * activated; Update repositions, counts down and cycles sprites.
 */
using UnityEngine;

public class ProjectileMarker : MonoBehaviour
{
    /// <summary>
    /// True follows the source's x at initialVerticalYPosition; false follows the source's y at the
    /// camera's x plus sideOffset.
    /// </summary>
    public bool isVertical = true;
    public float initialVerticalYPosition = 5f;
    public bool isCustomSpawnedMarker;
    public bool hasMultipleSprites;
    public float spriteSwapInterval;
    public Sprite[] sprites;
    [HideInInspector] public EnemyProjectile enemyProjectile;
    [HideInInspector] public FallingDebris fallingDebris;
    [HideInInspector] public bool fromFallingDebris;
    [HideInInspector] public Transform altTransform;
    public float spawnerXDir = 1f;
    public bool isSide;
    /// <summary>
    /// Seconds the marker lives after each enable; InitializeLifetime replaces it.
    /// </summary>
    public float initialLifetime = 2f;
    /// <summary>
    /// Horizontal distance from the camera's x for side markers; with the camera at x = 30 and the
    /// default 12, the marker sits at x = 42.
    /// </summary>
    public int sideOffset = 12;
    private SpriteRenderer spriteRenderer;
    private Transform cameraTransform;
    private CameraShaker cameraShaker;
    private ObjectPooler objectPooler;
    /// <summary>
    /// Remaining seconds of life, reset from initialLifetime in OnEnable.
    /// </summary>
    public float lifetime;
    /// <summary>
    /// Captured at the end of OnEnable; custom-spawned markers are put back at this position every
    /// frame they are repositioned.
    /// </summary>
    private Vector3 initialPosition;
    private int spriteIndex;
    private float spriteSwapTimer;

    void Awake()
    {
        // Side markers look up their SpriteRenderer on a child object, the others on this object.
        if(isSide)
        {
            spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }
        else
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        cameraTransform = Camera.main.transform;
        cameraShaker = FindObjectOfType<CameraShaker>();
        objectPooler = FindObjectOfType<ObjectPooler>();
    }

    void OnEnable()
    {
        lifetime = initialLifetime;

        // Custom-spawned markers skip source-based placement and keep whatever position they had
        // when enabled, for example one set through InitializePosition(Vector3).
        if(!isCustomSpawnedMarker)
        {
            InitializePosition();
        }

        if(hasMultipleSprites)
        {
            // Restarts the sprite cycle from the first frame each time a pooled marker is reused.
            spriteRenderer.sprite = sprites[0];
            spriteIndex = 0;
        }

        // Recorded after InitializePosition so the captured value is the placed position.
        initialPosition = transform.position;
    }

    void Update()
    {
        // Positioning pauses while the camera shakes; the marker keeps its last position until
        // shaking ends.
        if(!cameraShaker.isShaking)
        {
            PositionMarker();
        }

        if(!isCustomSpawnedMarker)
        {
            if(!fromFallingDebris)
            {
                // A marker tied to a projectile goes back to the pool as soon as that projectile
                // is deactivated, without waiting out its lifetime.
                if(enemyProjectile)
                {
                    if(!enemyProjectile.gameObject.activeInHierarchy)
                    {
                        objectPooler.DestroyObject(gameObject);
                    }
                }

                // Each branch counts lifetime down the same way; once it reaches zero or below,
                // the marker goes back to the pool.
                if(lifetime > 0)
                {
                    lifetime -= Time.deltaTime;
                }
                else
                {
                    objectPooler.DestroyObject(gameObject);
                }
            }
            else
            {
                if(lifetime > 0)
                {
                    lifetime -= Time.deltaTime;
                }
                else
                {
                    objectPooler.DestroyObject(gameObject);
                }
            }
        }
        else
        {
            if(lifetime > 0)
            {
                lifetime -= Time.deltaTime;
            }
            else
            {
                objectPooler.DestroyObject(gameObject);
            }
        }

        if(hasMultipleSprites)
        {
            // spriteSwapTimer is not reset in OnEnable, so the first swap after reuse happens once
            // the time left from the previous use runs out.
            if(spriteSwapTimer > 0)
            {
                spriteSwapTimer -= Time.deltaTime;
            }
            else
            {
                spriteIndex ++;

                // Wraps to the first sprite; with three sprites the order is 0, 1, 2, 0.
                if(spriteIndex > sprites.Length - 1)
                {
                    spriteIndex = 0;
                }

                spriteRenderer.sprite = sprites[spriteIndex];
                spriteSwapTimer = spriteSwapInterval;
            }
        }
    }

    /// <summary>
    /// Places the marker from scratch: unlike PositionMarker, a vertical marker's y is set to
    /// initialVerticalYPosition rather than kept.
    /// </summary>
    public void InitializePosition()
    {
        if(isVertical)
        {
            if(!fromFallingDebris)
            {
                if(enemyProjectile)
                {
                    // x comes from the source's localPosition, so the marker lines up with it only
                    // when both share the same parent space.
                    transform.localPosition = new Vector3(enemyProjectile.transform.localPosition.x, initialVerticalYPosition, transform.position.z);
                }
                else
                {
                    transform.localPosition = new Vector3(altTransform.localPosition.x, initialVerticalYPosition, transform.position.z);
                }
            }
            else
            {
                transform.localPosition = new Vector3(fallingDebris.transform.localPosition.x, initialVerticalYPosition, transform.position.z);
            }
        }
        else
        {
            if(!fromFallingDebris)
            {
                if(enemyProjectile)
                {
                    // y comes from the source's world position, while x comes from the camera's
                    // local x plus sideOffset.
                    transform.localPosition = new Vector3 (cameraTransform.localPosition.x + sideOffset, enemyProjectile.transform.position.y, transform.position.z);
                }
                else
                {
                    transform.localPosition = new Vector3 (cameraTransform.localPosition.x + sideOffset, altTransform.position.y, transform.position.z);
                }
            }
            else
            {
                transform.localPosition = new Vector3 (cameraTransform.localPosition.x + sideOffset, fallingDebris.transform.position.y, transform.position.z);
            }
        }
    }

    /// <summary>
    /// Sets the world position directly; for a custom-spawned marker it must be called before
    /// activation, because once enabled PositionMarker returns the marker to the position captured
    /// in OnEnable.
    /// </summary>
    public void InitializePosition(Vector3 pos)
    {
        transform.position = pos;
    }

    /// <summary>
    /// Sets both the stored default and the running countdown, so the new value also applies to
    /// later reuses from the pool.
    /// </summary>
    public void InitializeLifetime(float newLifetime)
    {
        initialLifetime = newLifetime;
        lifetime = initialLifetime;
    }

    /// <summary>
    /// Per-frame follow with the same source choice as InitializePosition, but a vertical marker
    /// keeps its current y so only x tracks the source.
    /// </summary>
    void PositionMarker()
    {
        if(isCustomSpawnedMarker)
        {
            transform.position = initialPosition;
        }
        else
        {
            if(isVertical)
            {
                if(!fromFallingDebris)
                {
                    if(enemyProjectile)
                    {
                        transform.localPosition = new Vector3(enemyProjectile.transform.localPosition.x, transform.position.y, transform.position.z);
                    }
                    else
                    {
                        transform.localPosition = new Vector3(altTransform.localPosition.x, transform.position.y, transform.position.z);
                    }
                }
                else
                {
                    transform.localPosition = new Vector3(fallingDebris.transform.localPosition.x, transform.position.y, transform.position.z);
                }
            }
            else
            {
                if(!fromFallingDebris)
                {
                    if(enemyProjectile)
                    {
                        transform.localPosition = new Vector3 (cameraTransform.localPosition.x + sideOffset, enemyProjectile.transform.position.y, transform.position.z);
                    }
                    else
                    {
                        transform.localPosition = new Vector3 (cameraTransform.localPosition.x + sideOffset, altTransform.position.y, transform.position.z);
                    }
                }
                else
                {
                    transform.localPosition = new Vector3 (cameraTransform.localPosition.x + sideOffset, fallingDebris.transform.position.y, transform.position.z);
                }
            }
        }
    }
}
