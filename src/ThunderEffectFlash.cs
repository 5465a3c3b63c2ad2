/*
 * Produces random lightning flashes by toggling thunderObject. Update waits a random time between
 * minWaitTime and maxWaitTime, then ApplyThunderEffect shows the object, plays round-robin sound
 * 18 and starts CorApplyThunder, which flashes 1 to 3 times with random durations and 0.1-second
 * dark gaps. EndThunderEffect hides the object, draws a new wait and reopens the doOnceThunderWait
 * gate so the cycle repeats.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
 
 
 public class ThunderEffectFlash : MonoBehaviour
 {
 public GameObject thunderObject;
 public float minDuration;
 public float maxDuration;
 public float minWaitTime;
 public float maxWaitTime;
 private float thunderEffectTimer;
 private float thunderDuration;
 private float resetThunderDuration;
 private int thunderCount;
 private int thunderCounter;
 private bool doOnceThunderWait;
 
 /// <summary>
 /// Invoking this event also starts a flash sequence, apart from the wait timer.
 /// </summary>
 public System.Action EvThunderEffect; //listener for thunder
 
 void Start()
 {
 EvThunderEffect += ApplyThunderEffect; //subscribe to thunder event
 thunderEffectTimer = Random.Range(minWaitTime, maxWaitTime);
 }
 
 void Update()
 {
 if(thunderEffectTimer > 0)
 {
 thunderEffectTimer -= Time.deltaTime;
 }
 else
 {
 if(!doOnceThunderWait)
 {
 // The gate holds while a sequence plays, since the timer stays at or below zero until
 // EndThunderEffect draws a new wait.
 doOnceThunderWait = true;
 ApplyThunderEffect();
 }
 }
 }
 
 private void ApplyThunderEffect()
 {
 thunderObject.SetActive(true);
 // The integer Random.Range excludes 4, so a strike has 1, 2 or 3 flashes.
 thunderCount = Random.Range(1, 4);
 thunderCounter = 0;
 thunderDuration = Random.Range(minDuration, maxDuration);
 StartCoroutine(CorApplyThunder());
 AudioManager.instance.PlayRoundRobinSFX(18);
 }
 
 private void EndThunderEffect()
 {
 thunderObject.SetActive(false);
 thunderEffectTimer = Random.Range(minWaitTime, maxWaitTime);
 doOnceThunderWait = false;
 }
 
 private IEnumerator CorApplyThunder()
 {
 // With thunderCount 2: the first flash lasts its duration, a 0.1-second gap follows, the second
 // flash runs with a new duration, then EndThunderEffect ends the sequence.
 while (thunderCounter < thunderCount)
 {
 yield return new WaitForSeconds(thunderDuration);
 thunderCounter++;
 if(thunderCounter < thunderCount)
 {
  thunderObject.SetActive(false);
  yield return new WaitForSeconds(0.1f);
  thunderObject.SetActive(true);
  thunderDuration = Random.Range(minDuration, maxDuration);
 }
 else
 {
  EndThunderEffect();
 }
 }
 }
 }
