// Stand-in for the SpriteGlow outline-glow component, old global-namespace version (SpriteGlow not available here).
using UnityEngine;

/// <summary>A glow outline around a sprite; the game only turns it on and off through enabled. Nothing is drawn.</summary>
public class SpriteGlow : MonoBehaviour
{
}
