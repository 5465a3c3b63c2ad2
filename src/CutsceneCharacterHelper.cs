/*
 * Gives a cutscene character methods that forward camera shakes to the scene's CameraShaker and
 * play or stop extra particle systems by index, and forces the animator's IsGrounded true on each
 * enable when alwaysGrounded is set.
 */
using UnityEngine;

public class CutsceneCharacterHelper : MonoBehaviour 
{
	public bool alwaysGrounded;
	public ParticleSystem[] otherParticleSystems;
	private Animator myAnim;
	private CameraShaker cameraShaker;

	void Awake()
	{
		myAnim = GetComponent<Animator> ();
		// The shaker is looked up once in Awake and used by the shake methods with no null check,
		// so one must exist in the scene.
		cameraShaker = FindObjectOfType<CameraShaker> ();
	}

	void OnEnable()
	{
		if (alwaysGrounded) 
		{
			myAnim.SetBool ("IsGrounded", true);
		}
	}

	public void LightShake()
	{
		cameraShaker.LightShake ();
	}
	public void StrongShake()
	{
		cameraShaker.StrongShake ();
	}
	public void MediumShake()
	{
		cameraShaker.MediumShake ();
	}

	public void CustomEventTrigger(int dummy)
	{
		//for triggering an event
	}

	/// <summary>
	/// index must lie within otherParticleSystems, here and in StopOtherParticleSystem.
	/// </summary>
	public void PlayOtherParticleSystem(int index)
	{
		otherParticleSystems [index].Play ();
	}
	public void StopOtherParticleSystem(int index)
	{
		otherParticleSystems [index].Stop ();
	}
}
