/*
 * Keeps a shadow under parentObject by casting a ray straight down onto groundMask layers, up to
 * maxDistance. The shadow is placed at the hit's height plus shadowOffset.y and shrinks as the
 * parent rises further than parentToShadowOffset above the ground.
 */
using UnityEngine;

public class ShadowObject : MonoBehaviour
{
    public LayerMask groundMask;
    public Vector2 shadowOffset;
    public float parentToShadowOffset;
    public float maxShadowDistance;
    public float maxDistance = 20f;
    public Transform parentObject;
    private float distanceBetween;

    void Start()
    {
        distanceBetween = maxShadowDistance - parentToShadowOffset;
    }

    void Update()
    {
        RaycastHit2D hit = Physics2D.Raycast(parentObject.position, Vector2.down, maxDistance, groundMask);
        transform.position = new Vector3(parentObject.position.x, hit.point.y + shadowOffset.y, transform.position.z);

        if(hit.collider != null)
        {
            if(hit.distance > parentToShadowOffset)
            {
                // With maxShadowDistance 3 and parentToShadowOffset 1, distanceBetween is 2; a hit
                // 4 units below gives scale 0.5, and any distance up to 2 clamps to 1.
                float zeroToOne = Mathf.Clamp01(distanceBetween/hit.distance);
                transform.localScale = new Vector3(zeroToOne, zeroToOne, zeroToOne);
            }
            else
            {
                // Full size is restored only when the scale differs, once the parent is within
                // parentToShadowOffset of the ground.
                if(transform.localScale.x != 1)
                {
                    transform.localScale = new Vector3(1, 1, 1);
                }
            }
        }
    }
}
