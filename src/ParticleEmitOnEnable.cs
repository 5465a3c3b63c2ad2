/*
 * Each time the object is enabled, emits a single particle from its ParticleSystem and then stops
 * further emission.
 */
using UnityEngine;

public class ParticleEmitOnEnable : MonoBehaviour 
{
	private ParticleSystem myParticleSystem;


	// Use this for initialization
	void Awake () 
	{
		myParticleSystem = GetComponent<ParticleSystem> ();
	}
	
	void OnEnable () 
	{
		myParticleSystem.Emit (1);
		myParticleSystem.Stop ();
	}
}
