/*
 * Spins the object about its z axis at rotateSpeed degrees per second, times direction, while
 * rotateEnabled is set. EnableObjectOnDelay turns rotation on after a delay and can start a
 * looping sound along with it, which OnDisable stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RotateObject : MonoBehaviour
{
    public bool rotateEnabled;
    public float rotateSpeed;
    [Space(10)] public bool playLoopingSourceOnStartRotate;
    public AudioSource loopingSource;
    private Transform myTransform;
    /// <summary>
    /// Sign of the spin; with rotateSpeed 90 and direction -1 the z angle falls by 90 each second.
    /// </summary>
    public int direction = 1;

    void Awake()
    {
        myTransform = GetComponent<Transform>();
    }

    void Update()
    {
        if(rotateEnabled)
        {
            myTransform.Rotate(new Vector3(0, 0, 1) * (direction) * (rotateSpeed) * (Time.deltaTime));
        }
    }

    void OnDisable()
    {
        if(playLoopingSourceOnStartRotate)
        {
            loopingSource.Stop();
        }
    }

    public void EnableObjectOnDelay(float delay)
    {
        // Cancels any pending start so repeated calls restart the delay instead of queuing several
        // starts.
        StopAllCoroutines();
        StartCoroutine(CorEnableObject(delay));
    }

    IEnumerator CorEnableObject(float delay)
    {
        yield return new WaitForSeconds(delay);

        rotateEnabled = true;

        if(playLoopingSourceOnStartRotate)
        {
            // Volume is read from sfxVolume at the moment the loop starts.
            loopingSource.volume = AudioManager.instance.sfxVolume;
            loopingSource.Play();
        }
    }
}
