// Stand-in for the 2D Explodable package's ExplosionForce component (package not available here).
using UnityEngine;

/// <summary>Pushes the dynamic Rigidbody2D bodies within <see cref="radius"/> of a point away from it.</summary>
public class ExplosionForce : MonoBehaviour
{
    public float force = 50f;
    public float radius = 5f;
    /// <summary>Extra upward push, scaled like the outward one.</summary>
    public float upliftModifier = 5f;

    public void doExplosion(Vector3 position)
    {
        Vector2 centre = new Vector2(position.x, position.y);
        foreach (Rigidbody2D body in FindObjectsOfType<Rigidbody2D>())
        {
            if (body.isKinematic)
            {
                continue;
            }
            Vector3 p = body.transform.position;
            Vector2 away = new Vector2(p.x, p.y) - centre;
            float distance = away.magnitude;
            if (distance > radius)
            {
                continue;
            }
            float falloff = radius > 0f ? 1f - distance / radius : 1f;
            Vector2 direction = distance > 0f ? away / distance : Vector2.up;
            Vector2 push = direction * (force * falloff) + Vector2.up * (upliftModifier * falloff);
            body.AddForce(push, ForceMode2D.Impulse);
        }
    }
}
