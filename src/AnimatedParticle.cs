/*
 * Holds this object at the height it had when first woken: the y read in Awake is restored on each
 * enable, and also every frame while UseInitialYPosition is set; DisableGameObject deactivates it.
 */
using UnityEngine;
using DG.Tweening;

public class AnimatedParticle : MonoBehaviour 
{

	public bool UseInitialYPosition;

	private Transform myTransform;
	private float initialYPosition;

	void Awake()
	{
		myTransform = GetComponent<Transform>();
		initialYPosition = myTransform.position.y;
	}

	void OnEnable()
	{
		myTransform.position = new Vector3 (myTransform.position.x, initialYPosition, myTransform.position.z);
	}

	void Update()
	{
		if (UseInitialYPosition) {
			myTransform.position = new Vector3 (myTransform.position.x, initialYPosition, myTransform.position.z);
		}
	}

	public void DisableGameObject()
	{
		gameObject.SetActive (false);
	}
}
