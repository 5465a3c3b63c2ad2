/*
 * On each enable, fetches the LineRenderer, shows it at width 0.25 for one second, then widens it
 * by 3 per second until it reaches at least 1.25.
 */
using UnityEngine;
using System.Collections;

public class LaserObjectScript : MonoBehaviour
{
    public Transform laserEnd;

    private LineRenderer lineRenderer;

    private float lineWidth;
	// Use this for initialization
	void Start () 
    {
	
	}
	void OnEnable()
	{
		lineRenderer = GetComponent<LineRenderer>();

        // The coroutine runs to its first yield inside this call, so width 0 is replaced by 0.25
        // at once.
        lineWidth = 0;
        lineRenderer.widthMultiplier = lineWidth;
        StartCoroutine(CorDoLaserShoot());

	}
	private IEnumerator CorDoLaserShoot()
    {
        lineWidth = 0.25f;
        lineRenderer.widthMultiplier = lineWidth;

        yield return new WaitForSeconds(1f);
        // At 60 fps each frame adds 0.05, so 0.25 to 1.25 takes about 20 frames, a third of a
        // second.
        while(lineWidth < 1.25f)
        {
            lineWidth += Time.deltaTime * 3;
            lineRenderer.widthMultiplier = lineWidth;
            yield return new WaitForEndOfFrame();
        }
    }
}
