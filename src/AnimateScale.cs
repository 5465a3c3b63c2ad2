/*
 * Grows and shrinks this object's x and y scale between two bounds while
 * isPingPongAnimateTransform is set, with one private flag holding the direction.
 */
using UnityEngine;

public class AnimateScale : MonoBehaviour 
{
	public bool isPingPongAnimateTransform;
	public float minScaleValue;
	public float maxScaleValue;
	public float smoothing;

	private bool reversePingPong;

	void Update()
	{
		if (isPingPongAnimateTransform) 
		{
			// Absolute values drop any mirroring sign, and z is pinned to 1, so a flipped sprite
			// is written back unflipped.
			Vector3 scaleVect = new Vector3 (Mathf.Abs (transform.localScale.x), Mathf.Abs (transform.localScale.y),1);
			if (reversePingPong) 
			{
				// Only x is tested against the bounds, and y moves by the same step, so y keeps
				// whatever offset from x it started with.
				if (scaleVect.x < minScaleValue) 
				{
					reversePingPong = false;
				} 
				else 
				{
					scaleVect = new Vector3 (scaleVect.x - Time.deltaTime * smoothing, scaleVect.y - Time.deltaTime * smoothing,1);
				}
			}
			else
			{
				if (scaleVect.x > maxScaleValue) {
					reversePingPong = true;
				} 
				else 
				{
					scaleVect = new Vector3 (scaleVect.x + Time.deltaTime*smoothing, scaleVect.y + Time.deltaTime*smoothing,1);
				}

			}
			transform.localScale = new Vector3 (scaleVect.x, scaleVect.y, 1);
		}
	}
}
