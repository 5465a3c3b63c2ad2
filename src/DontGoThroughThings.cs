using UnityEngine;

/// <summary>
/// Keeps a fast projectile from passing through colliders between two physics steps. Each step it
/// casts a ray from where the object was on the previous step to where it is now; when the move
/// was longer than the object's own size and the ray meets another collider, it raises Collided
/// with that collider, so the projectile's own trigger handler runs as if they had touched.
/// (After the Unify wiki script of the same name, in 2D and with an event.)
/// </summary>
public class DontGoThroughThings : MonoBehaviour
{
    public delegate void CollidedDelegate(Collider2D other);

    public event CollidedDelegate Collided;

    /// <summary>
    /// Layers the ray can meet; all by default.
    /// </summary>
    public int layerMask = ~0;

    private const int IgnoreRaycastLayer = 2;

    private Collider2D myCollider;
    private Rigidbody2D myRigidbody;
    private Vector2 previousPosition;
    private bool hasPreviousPosition;

    void Awake()
    {
        myCollider = GetComponent<Collider2D>();
        myRigidbody = GetComponent<Rigidbody2D>();
    }

    void OnEnable()
    {
        // A pooled projectile is moved while inactive; the jump to its new place is not a move.
        hasPreviousPosition = false;
    }

    void FixedUpdate()
    {
        Vector2 currentPosition = transform.position;

        if (!hasPreviousPosition)
        {
            previousPosition = currentPosition;
            hasPreviousPosition = true;
            return;
        }

        Vector2 movement = currentPosition - previousPosition;
        float movementMagnitude = movement.magnitude;

        // A move shorter than the object's smallest half-size cannot have skipped a collider: the
        // normal trigger contacts see it.
        if (movementMagnitude > GetMinimumExtent())
        {
            // The ray starts inside this object's own collider, so the object is moved to the
            // ignored layer while casting.
            int ownLayer = gameObject.layer;
            gameObject.layer = IgnoreRaycastLayer;
            RaycastHit2D hit = Physics2D.Raycast(previousPosition, movement, movementMagnitude, layerMask & ~(1 << IgnoreRaycastLayer));
            gameObject.layer = ownLayer;

            if (hit.collider != null && !IsOwnCollider(hit.collider) && Collided != null)
            {
                Collided(hit.collider);
            }
        }

        previousPosition = currentPosition;
    }

    float GetMinimumExtent()
    {
        if (myCollider == null)
        {
            return 0f;
        }

        Vector3 extents = myCollider.bounds.extents;
        return Mathf.Min(extents.x, extents.y);
    }

    bool IsOwnCollider(Collider2D other)
    {
        if (other.gameObject == gameObject)
        {
            return true;
        }

        return myRigidbody != null && other.attachedRigidbody == myRigidbody;
    }
}
