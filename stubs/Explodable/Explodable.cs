// Stand-in for the 2D Explodable package's Explodable component (package not available here).
using UnityEngine;

/// <summary>
/// Something that breaks apart. Here no fragments are cut: explode() hides the object and records that it
/// exploded; ExplosionForce pushes the bodies around it.
/// </summary>
public class Explodable : MonoBehaviour
{
    /// <summary>True once explode() has run.</summary>
    public bool hasExploded { get; private set; }

    public void explode()
    {
        hasExploded = true;
        gameObject.SetActive(false);
    }
}
