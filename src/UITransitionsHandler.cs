/*
 * Coroutines that fade a CanvasGroup's alpha in or out by fadeSpeed per second of unscaled time,
 * so fades keep running while Time.timeScale is zero. They are plain iterators and must be started
 * by a MonoBehaviour with StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
 
 public class UITransitionsHandler
 {
 public IEnumerator CorDoFadeIn(CanvasGroup groupToFade, float fadeSpeed)
 {
 while (groupToFade.alpha < 1f)
 {
 // With fadeSpeed 2, a full fade from 0 takes about half a second of real time.
 groupToFade.alpha += Time.unscaledDeltaTime * fadeSpeed;
 yield return new WaitForEndOfFrame();
 }
 yield return null;
 }
 
 public IEnumerator CorDoFadeOut(CanvasGroup groupToFade, float fadeSpeed)
 {
 while (groupToFade.alpha > 0)
 {
 groupToFade.alpha -= Time.unscaledDeltaTime * fadeSpeed;
 yield return new WaitForEndOfFrame();
 }
 yield return null;
 }
 }
