/*
 * Shows gameplay tips in a TextMeshPro text and swaps them on a timer. Start appends the current
 * character's tip array to tips and shows the last entry. Update waits initialWaitTimer seconds,
 * then every tipsCycleTime seconds starts SwapText, which fades the text out, picks a different
 * random tip and fades it back in. tipsDelayTimer adds 1.5 seconds after each swap starts, so the
 * one-second swap finishes before the cycle timer runs again.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
 
 
 public class TipsHandler : MonoBehaviour
 {
 public int tipIndex;
 public TextMeshProUGUI tipsText;
 public float tipsCycleTime;
 /// <summary>
 /// Tips set in the inspector stay at the front, and the character's tips are appended after them.
 /// </summary>
 public List<string> tips;
 public DG.Tweening.DOTweenAnimation textSwapAnim;
 [Space(10)] public string[] lionelTips;
 public string[] faindrelTips;
 public string[] fritzTips;
 public string[] DETips;
 private float tipsTimer;
 private float tipsDelayTimer;
 private float initialWaitTimer = 4;
  
 void Start()
 {
 tipsTimer = tipsCycleTime;
 
 if(GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Paladin)
 {
  foreach (string tip in lionelTips)
  {
  tips.Add(tip);
  }
 }
 else if(GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
 {
  foreach (string tip in faindrelTips)
  {
  tips.Add(tip);
  }
 }
 else if(GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Mage)
 {
  foreach (string tip in fritzTips)
  {
  tips.Add(tip);
  }
 }
 else if(GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Assassin)
 {
  foreach (string tip in DETips)
  {
  tips.Add(tip);
  }
 }
 
 // tips must hold at least one entry here; starting on the last entry shows a character tip first
 // whenever that character's array is not empty.
 tipIndex = tips.Count - 1;
 tipsText.text = tips[tipIndex];
 }
 
 void Update()
 {
 if(initialWaitTimer > 0)
 {
 initialWaitTimer -= Time.deltaTime;
 }
 else
 {
 if(tipsDelayTimer > 0)
 {
  tipsDelayTimer -= Time.deltaTime;
 }
 else
 {
  if(tipsTimer > 0)
  {
  tipsTimer -= Time.deltaTime;
  }
  else
  {
  tipsTimer = tipsCycleTime;
  tipsDelayTimer = 1.5f;
  StartCoroutine(SwapText());
  }
 }
 }
 }
 
 private IEnumerator SwapText()
 {
 // FADEOUT and FADEIN must match ids set on the DOTweenAnimation for the text to fade.
 textSwapAnim.DORestartById("FADEOUT");
 yield return new WaitForSeconds(0.5f);
 
 int newTipIndex = Random.Range(0, tips.Count);
 
 // The loop only runs with two or more tips, so a single tip is shown again instead of looping
 // forever.
 while(tips.Count > 1 && newTipIndex == tipIndex)
 {
 newTipIndex = Random.Range(0, tips.Count);
 }
 
 tipIndex = newTipIndex;
 tipsText.text = tips[tipIndex];
 
 yield return new WaitForSeconds(0.5f);
 textSwapAnim.DORestartById("FADEIN");
 }
 }
