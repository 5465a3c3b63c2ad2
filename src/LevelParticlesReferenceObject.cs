using UnityEngine;

/// <summary>
/// Holds a level's scene-wide particle systems so the boss of that level can play and stop them.
/// For the Overlord, index 0 is the giant laser and indexes 1 and 2 are stopped when it dies.
/// </summary>
public class LevelParticlesReferenceObject : MonoBehaviour
{
    public ParticleSystem[] levelParticleSystems;
}
