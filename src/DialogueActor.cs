/*
 * Drives one portrait in the dialogue UI. It plays DOTween animations by id for entering, leaving,
 * shaking and bumping, and swaps sprites for the head, eyebrows, eyes and mouth. SetExpression
 * maps an ACTOREXPRESSIONS value to sprite indices and decides whether the eyes may blink, while
 * Update counts down the blink interval and the talk time. A DialogueBox starts and ends talking
 * through StartTalking and EndTalking, and CorStartTalk cycles mouth sprites while isTalking
 * holds. SetPosition has to run before a dialogue is opened through this actor, since it picks
 * currentDialogueBox.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogueActor : MonoBehaviour
{

    /// <summary>
    /// Looked up on the same GameObject in Awake; every animation in this class goes through it by
    /// string id.
    /// </summary>
    private DOTweenAnimation doTweenInstance;


    /// <summary>
    /// Unity serializes enum fields such as currentExpression as their integer value, so inserting
    /// a value in the middle shifts what saved scenes and prefabs select.
    /// </summary>
    public enum ACTOREXPRESSIONS
    {
        NORMAL,
        FROWN,
        PROUD,
        WORRIED,
        PAIN,
        SAD,
        INDIFFERENT,
        SMIRK,
        PROUDLAUGH,
        GRIN,
        LAUGH,
        INTRIGUED,
        SMUG,
        DOUBT,
        SCARED,
        MAD,
        WEAK,
        DOWN,
        SHAME,
        HAPPY,
        HAPPYLAUGH,
        NORMALCLOSED,
        EVILGRIN,
        EVILLAUGH
    }

    public enum ACTORPOSITIONS 
    {
        LEFT,
        RIGHT
    }

    /// <summary>
    /// True between StartTalking and EndTalking. While it is set, Update counts down talkingTimer
    /// instead of the blink interval, and CorStartTalk keeps looping.
    /// </summary>
    public bool isTalking;

    public string actorName;
    public string[] actorAliases;
    public Color nameTextColor;

    public ACTORPOSITIONS currentPosition;


    public DialogueBox leftDialogueBox;
    public DialogueBox rightDialogueBox;


    /// <summary>
    /// When false, SetExpression only resets the mouth to moutheSprites[0], and Start and OnEnable
    /// pick the intro tween by side.
    /// </summary>
    public bool isCharacter;
    /// <summary>
    /// For characters, every SetExpression call rewrites this: true for expressions with fixed eye
    /// sprites, false otherwise. An inspector value therefore holds only until the first expression
    /// change.
    /// </summary>
    public bool disableEyeAnimation;
    /// <summary>
    /// When true, StartTalking and EndTalking return at once, and no mouth sprite is assigned by
    /// SetExpression.
    /// </summary>
    public bool disableMouthAnimation;
    public bool disableEyebrowAnimation;

    public ACTOREXPRESSIONS currentExpression;


    public Image headImage;
    public Image eyebrowsImage;
    public Image eyesImage;
    public Image mouthImage;
    public Image mouthImage2;

    public GameObject shadowOnFace;

    /// <summary>
    /// The indices read from these arrays are fixed in code. Characters need at least four eye and
    /// four mouth sprites and three eyebrow sprites. The "DarkestEcho" path reads eyes up to index
    /// 5, and a "Merchant" reads head sprites up to index 3.
    /// </summary>
    public Sprite[] headSprites;
    public Sprite[] eyebrowsSprites;
    public Sprite[] eyesSprites;
    public Sprite[] moutheSprites;

    /// <summary>
    /// CorStartTalk reads each talk array at indices 0 to 2, so each needs at least three sprites
    /// for the expressions that use it.
    /// </summary>
    public Sprite[] normalTalkSprites;
    public Sprite[] frownTalkSprites;
    public Sprite[] grinTalkSprites;
    public Sprite[] laughTalkSprites;


    /// <summary>
    /// Seconds of talking left. StartTalking sets it and UnrestrictedTimers counts it down, calling
    /// EndTalking once it is zero or less.
    /// </summary>
    private float talkingTimer;

    private bool doOnceBlink;
    /// <summary>
    /// Gap between blink frames, 0.1 s per step; Blink advances only when this is zero or less.
    /// </summary>
    private float blinkDelayTimer;
    /// <summary>
    /// Seconds until the next blink starts. It begins at 2 and is reset to 3 or 4 whole seconds
    /// after each blink, because the integer Random.Range excludes its upper bound.
    /// </summary>
    private float blinkInterval = 2.0f;
    /// <summary>
    /// Step of the current blink, from 0 to 5; Blink and NormalBlink map each step to a frame.
    /// </summary>
    private int blinkIndex;
    /// <summary>
    /// Keeps UnrestrictedTimers from requesting a second blink while one is running. It is cleared
    /// together with startBlink when the blink finishes.
    /// </summary>
    private bool doStartBlinkOnce;
    private bool startBlink;

    /// <summary>
    /// One-shot flag set by DontTalk and consumed by the next StartTalking, which then skips its
    /// talk animation.
    /// </summary>
    private bool dontTalk;

    /// <summary>
    /// When this is true at OnFinishedEntering, the box opens 0.3 s later and the flag is cleared,
    /// so it fires once per setting.
    /// </summary>
    [HideInInspector]
    public bool openDialogueAfterAppearing;
    /// <summary>
    /// True from OnFinishedEntering until ExitActor.
    /// </summary>
    [HideInInspector]
    public bool actorIsActive;

    /// <summary>
    /// Chosen by SetPosition from the left or right box and stays null until SetPosition runs.
    /// CorOpenDialogueAfterDelay calls into it.
    /// </summary>
    [HideInInspector]
    public DialogueBox currentDialogueBox;
    private DialogueManager dialogueManager;


    /// <summary>
    /// Created in OnEnable. StartTalking and EndTalking stop and start this same enumerator rather
    /// than a new one.
    /// </summary>
    private IEnumerator corStartTalking;

    void Awake()
    {
        doTweenInstance = GetComponent<DOTweenAnimation>();

        dialogueManager = FindObjectOfType<DialogueManager>();

    }

    /// <summary>
    /// On the first activation Unity runs OnEnable before Start, so the fade-in and intro move are
    /// restarted a second time here. Among characters, a "Merchant" on the left uses INTROMOVELEFT
    /// and every other character uses INTROMOVE.
    /// </summary>
    private void Start()
    {
        doTweenInstance.DORestartById("FADEIN");
        if (isCharacter)
        {
            doTweenInstance.DORestartById(actorName == "Merchant" && currentPosition == ACTORPOSITIONS.LEFT ? "INTROMOVELEFT" : "INTROMOVE");
        }
        else
        {
            // Non-characters slide in from their own side.
            if (currentPosition == ACTORPOSITIONS.LEFT)
            {
                doTweenInstance.DORestartById("INTROMOVELEFT");
            }
            else if(currentPosition == ACTORPOSITIONS.RIGHT)
            {
                doTweenInstance.DORestartById("INTROMOVERIGHT");
            }

        }
    }

    private void OnEnable()
    {
        // Gives each enable a new enumerator that starts CorStartTalk from its first line.
        corStartTalking = CorStartTalk();

        doTweenInstance.DORestartById("FADEIN");
        if (isCharacter)
        {
            if(actorName == "Merchant")
            {
                if(currentPosition == ACTORPOSITIONS.LEFT)
                {
                    doTweenInstance.DORestartById("INTROMOVELEFT");
                }
                else
                {
                    doTweenInstance.DORestartById("INTROMOVE");
                }
            }
            else
            {
                doTweenInstance.DORestartById("INTROMOVE");
            }
        }
        else
        {
            if (currentPosition == ACTORPOSITIONS.LEFT)
            {
                doTweenInstance.DORestartById("INTROMOVELEFT");
            }
            else if (currentPosition == ACTORPOSITIONS.RIGHT)
            {
                doTweenInstance.DORestartById("INTROMOVERIGHT");
            }

        }
        // Reapplies the stored expression so the face sprites match currentExpression on every
        // enable.
        SetExpression(currentExpression);
    }


    // Update is called once per frame
    void Update()
    {
        UnrestrictedTimers();
    }

    /// <summary>
    /// Runs every frame. While idle it counts down blinkInterval and raises startBlink once it
    /// expires; while talking it counts down talkingTimer and ends the talk at zero. The blink
    /// delay and Blink itself run regardless of talking, so a blink already under way finishes even
    /// if talking starts.
    /// </summary>
    private void UnrestrictedTimers()
    {
        if (!isTalking)
        {
            if (!disableEyeAnimation)
            {
                // Example: with the initial 2.0 s at 60 fps, about 120 frames pass before
                // startBlink is set.
                if(blinkInterval > 0.0f)
                {
                    blinkInterval -= Time.deltaTime;
                }
                else
                {
                    // The guard stops the expired interval from requesting a blink every frame
                    // until Blink resets it.
                    if (!doStartBlinkOnce)
                    {
                        doStartBlinkOnce = true;
                        startBlink = true;
                        
                    }
                }

                
            }
        }
        else
        {
            if(talkingTimer > 0.0f)
            {
                talkingTimer -= Time.deltaTime;
            }
            else
            {
                // A timer that reaches zero, or starts at zero, ends the talk on the next frame.
                // That also resets the face through SetExpression.
                EndTalking();
            }
        }

        if(blinkDelayTimer > 0.0f)
        {
            blinkDelayTimer -= Time.deltaTime;
        }

        if (startBlink)
        {
            Blink();
        }

    }


    /// <summary>
    /// Binds the actor to the box on the chosen side and places it at local x -300 for left or 300
    /// for right.
    /// </summary>
    public void SetPosition(ACTORPOSITIONS newPos)
    {
        if(newPos == ACTORPOSITIONS.LEFT)
        {
            currentDialogueBox = leftDialogueBox;
            transform.localPosition = new Vector3(-300.0f, transform.position.y, transform.position.z);
        }
        else if(newPos == ACTORPOSITIONS.RIGHT)
        {
            currentDialogueBox = rightDialogueBox;
            transform.localPosition = new Vector3(300.0f, transform.position.y, transform.position.z);
        }

        // ExitActor, Start and OnEnable read this to choose which side's tween to play.
        currentPosition = newPos;
    }

    /// <summary>
    /// Fades and slides out toward the current side and marks the actor inactive at once, without
    /// waiting for the tweens to finish.
    /// </summary>
    public void ExitActor()
    {
        doTweenInstance.DORestartById("FADEOUT");
        if (currentPosition == ACTORPOSITIONS.LEFT)
        {
            doTweenInstance.DORestartById("MOVEOUTLEFT");
        }
        else if (currentPosition == ACTORPOSITIONS.RIGHT)
        {
            doTweenInstance.DORestartById("MOVEOUTRIGHT");
        }
        actorIsActive = false;
    }

    public void StartShake()
    {
        doTweenInstance.DORestartById("SHAKE");
    }
    public void StopShake()
    {
        // Pauses the SHAKE tweens rather than rewinding them, so the actor keeps whatever offset
        // it had at that moment.
        doTweenInstance.DOPauseAllById("SHAKE");
    }
    public void Bump()
    {
        doTweenInstance.DORestartById("BUMP");
    }

    /// <summary>
    /// Marks the actor active. If openDialogueAfterAppearing is set, opens currentDialogueBox 0.3 s
    /// later through a coroutine.
    /// </summary>
    public void OnFinishedEntering()
    {
        actorIsActive = true;
        if (openDialogueAfterAppearing)
        {
            // Cleared before the coroutine starts, so a second call does not queue another open.
            openDialogueAfterAppearing = false;
            StartCoroutine(CorOpenDialogueAfterDelay(0.3f));
        }
    }

    /// <summary>
    /// Starts the mouth animation for talkTime seconds; DialogueBox calls it with its talk time.
    /// The order of the early returns matters: with mouth animation disabled, a pending DontTalk
    /// flag stays set; otherwise the flag is consumed and this call does nothing else.
    /// </summary>
    public void StartTalking(float talkTime)
    {
        if (disableMouthAnimation) { return; }



        if (dontTalk) { dontTalk = false; return; }
        talkingTimer = talkTime;
        isTalking = true;
        // Stopping first keeps two coroutines from stepping the same enumerator when StartTalking
        // is called while already talking.
        StopCoroutine(corStartTalking);

        StartCoroutine(corStartTalking);
    }
    /// <summary>
    /// Clears isTalking, stops the mouth loop mid-cycle and restores the resting mouth, eyes and
    /// eyebrows of currentExpression.
    /// </summary>
    public void EndTalking()
    {
        if (disableMouthAnimation) { return; }

        isTalking = false;
        StopCoroutine(corStartTalking);
        SetExpression(currentExpression);
    }

    /// <summary>
    /// Maps the expression onto four separate lookups: eye sprite and whether blinking is allowed,
    /// mouth sprite, eyebrow sprite, and face shadow, plus name-based special cases. Only
    /// characters update currentExpression here.
    /// </summary>
    public void SetExpression(ACTOREXPRESSIONS newExpression)
    {
        // The "DarkestEcho" actor has its own eye layout, so none of the lookups below apply to
        // it.
        if(actorName == "DarkestEcho")
        {
            SetDarkestEchoExpressions(newExpression);
            return;
        }

        // Example: SetExpression(SAD) on a non-character sets moutheSprites[0] and leaves
        // currentExpression unchanged.
        if (!isCharacter)
        {
            if (!disableMouthAnimation)
            {
                mouthImage.sprite = moutheSprites[0];
            }
            return;
        }

        currentExpression = newExpression;

        if (actorName == "Merchant")
        {
            headImage.sprite = headSprites[0];
        }

        // These expressions show closed or fixed eyes and stop blinking through
        // disableEyeAnimation, which both Blink and UnrestrictedTimers check. PAIN and
        // NORMALCLOSED use eyesSprites[2], the same frame a normal blink shows at step 2.
        if (currentExpression == ACTOREXPRESSIONS.PAIN || currentExpression == ACTOREXPRESSIONS.NORMALCLOSED || currentExpression == ACTOREXPRESSIONS.PAIN || currentExpression == ACTOREXPRESSIONS.PAIN)
        {
            eyesImage.sprite = eyesSprites[2];
            disableEyeAnimation = true;
        }
        else if (currentExpression == ACTOREXPRESSIONS.SMUG || currentExpression == ACTOREXPRESSIONS.DOUBT || currentExpression == ACTOREXPRESSIONS.WEAK || currentExpression == ACTOREXPRESSIONS.DOWN || currentExpression == ACTOREXPRESSIONS.SHAME)
        {
            eyesImage.sprite = eyesSprites[1];
            disableEyeAnimation = true;
        }
        else if(currentExpression == ACTOREXPRESSIONS.HAPPY || currentExpression == ACTOREXPRESSIONS.HAPPYLAUGH)
        {
            eyesImage.sprite = eyesSprites[3];
            disableEyeAnimation = true;
        }
        else
        {
            // Every other expression, NORMAL included, shows the open eyes and re-enables
            // blinking.
            eyesImage.sprite = eyesSprites[0];
            disableEyeAnimation = false;
        }


        // INTRIGUED matches none of the mouth branches, so its mouth sprite stays as it was. For
        // "Fritz", the second mouth image is shown instead.
        if (currentExpression == ACTOREXPRESSIONS.NORMAL || currentExpression == ACTOREXPRESSIONS.INDIFFERENT || currentExpression == ACTOREXPRESSIONS.PROUD || currentExpression == ACTOREXPRESSIONS.HAPPY || currentExpression == ACTOREXPRESSIONS.HAPPYLAUGH || currentExpression == ACTOREXPRESSIONS.NORMALCLOSED)
        {
            if (!disableMouthAnimation)
            {
                mouthImage.sprite = moutheSprites[0];
            }
        }
        else if (currentExpression == ACTOREXPRESSIONS.FROWN || currentExpression == ACTOREXPRESSIONS.WORRIED || currentExpression == ACTOREXPRESSIONS.PAIN || currentExpression == ACTOREXPRESSIONS.SAD || currentExpression == ACTOREXPRESSIONS.DOUBT || currentExpression == ACTOREXPRESSIONS.SCARED || currentExpression == ACTOREXPRESSIONS.MAD || currentExpression == ACTOREXPRESSIONS.WEAK || currentExpression == ACTOREXPRESSIONS.DOWN || currentExpression == ACTOREXPRESSIONS.SHAME)
        {
            if (!disableMouthAnimation)
            {
                mouthImage.sprite = moutheSprites[1];
            }
        }
        else if (currentExpression == ACTOREXPRESSIONS.SMIRK || currentExpression == ACTOREXPRESSIONS.SMUG)
        {
            if (!disableMouthAnimation)
            {
                mouthImage.sprite = moutheSprites[2];
            }
        }
        else if (currentExpression == ACTOREXPRESSIONS.GRIN || currentExpression == ACTOREXPRESSIONS.PROUDLAUGH || currentExpression == ACTOREXPRESSIONS.LAUGH || currentExpression == ACTOREXPRESSIONS.EVILGRIN || currentExpression == ACTOREXPRESSIONS.EVILLAUGH)
        {
            if (!disableMouthAnimation)
            {
                mouthImage.sprite = moutheSprites[3];
            }
        }

        // Only the "Fritz" actor uses mouthImage2, toggled so that exactly one of the two mouth
        // images is visible.
        if (actorName == "Fritz")
        {
            if(currentExpression == ACTOREXPRESSIONS.INTRIGUED)
            {
                mouthImage.gameObject.SetActive(false);
                mouthImage2.gameObject.SetActive(true);
            }
            else
            {
                mouthImage.gameObject.SetActive(true);
                mouthImage2.gameObject.SetActive(false);
            }
        }

        // Every expression falls into exactly one of the three eyebrow groups: 8 use index 0, 12
        // use index 1 and 4 use index 2.
        if (currentExpression == ACTOREXPRESSIONS.NORMAL || currentExpression == ACTOREXPRESSIONS.INDIFFERENT || currentExpression == ACTOREXPRESSIONS.WORRIED || currentExpression == ACTOREXPRESSIONS.LAUGH || currentExpression == ACTOREXPRESSIONS.WEAK || currentExpression == ACTOREXPRESSIONS.HAPPY || currentExpression == ACTOREXPRESSIONS.HAPPYLAUGH || currentExpression == ACTOREXPRESSIONS.NORMALCLOSED)
        {
            if (!disableEyebrowAnimation)
            {
                eyebrowsImage.sprite = eyebrowsSprites[0];
            }
        }
        else if (currentExpression == ACTOREXPRESSIONS.FROWN || currentExpression == ACTOREXPRESSIONS.PROUD || currentExpression == ACTOREXPRESSIONS.PAIN || currentExpression == ACTOREXPRESSIONS.SMUG || currentExpression == ACTOREXPRESSIONS.DOUBT || currentExpression == ACTOREXPRESSIONS.SMIRK || currentExpression == ACTOREXPRESSIONS.GRIN || currentExpression == ACTOREXPRESSIONS.PROUDLAUGH || currentExpression == ACTOREXPRESSIONS.INTRIGUED || currentExpression == ACTOREXPRESSIONS.MAD || currentExpression == ACTOREXPRESSIONS.EVILGRIN || currentExpression == ACTOREXPRESSIONS.EVILLAUGH)
        {
            if (!disableEyebrowAnimation)
            {
                eyebrowsImage.sprite = eyebrowsSprites[1];
            }
        }
        else if (currentExpression == ACTOREXPRESSIONS.SAD || currentExpression == ACTOREXPRESSIONS.SCARED || currentExpression == ACTOREXPRESSIONS.DOWN || currentExpression == ACTOREXPRESSIONS.SHAME)
        {
            if (!disableEyebrowAnimation)
            {
                eyebrowsImage.sprite = eyebrowsSprites[2];
            }
        }

        // shadowOnFace is optional; Unity's object truth test skips this block when it is
        // unassigned.
        if (shadowOnFace)
        {
            if(currentExpression == ACTOREXPRESSIONS.INDIFFERENT || currentExpression == ACTOREXPRESSIONS.SCARED || currentExpression == ACTOREXPRESSIONS.MAD || currentExpression == ACTOREXPRESSIONS.SHAME || currentExpression == ACTOREXPRESSIONS.EVILGRIN || currentExpression == ACTOREXPRESSIONS.EVILLAUGH)
            {
                shadowOnFace.SetActive(true);
            }
            else
            {
                shadowOnFace.SetActive(false);
            }
        }
    }


    /// <summary>
    /// Only NORMAL and FROWN change the eyes, to eyesSprites[2] and [5], the sprites Blink shows at
    /// step 2 of this actor's two sequences. Other values store the expression, leave the sprites
    /// as they were and do not touch disableEyeAnimation.
    /// </summary>
    public void SetDarkestEchoExpressions(ACTOREXPRESSIONS newExpression)
    {
        currentExpression = newExpression;
        Debug.Log("Current Expression: " + newExpression);
         if (newExpression == ACTOREXPRESSIONS.NORMAL)
        {
            eyesImage.sprite = eyesSprites[2];
        }
        else if (newExpression == ACTOREXPRESSIONS.FROWN)
        {
            eyesImage.sprite = eyesSprites[5];
        }
    }


    /// <summary>
    /// Advances one blink step every 0.1 s while startBlink is set. Steps 0, 2, 3 and 4 set a
    /// sprite and step 1 holds the previous one, so a normal blink shows eyes 1, 1, 2, 1, 0 over
    /// about half a second. At step 5 it resets the index, draws the next interval and clears both
    /// blink flags.
    /// </summary>
    private void Blink()
    {
        // Returns without resetting startBlink. A blink requested before an expression fixed the
        // eyes stays pending and resumes from the same step once blinking is allowed again.
        if (disableEyeAnimation) { return; }
        
        if(blinkDelayTimer <= 0.0f)
        {
            // The "DarkestEcho" actor has two eye sets: NORMAL blinks through sprites 1, 2, 1, 0
            // and FROWN through 4, 5, 4, 3. Any other expression changes no sprite but still steps
            // the counter.
            if (actorName == "DarkestEcho")
            {
                if(currentExpression == ACTOREXPRESSIONS.NORMAL)
                {


                    if (blinkIndex == 0)
                    {
                        eyesImage.sprite = eyesSprites[1];
                    }
                    else if (blinkIndex == 2)
                    {
                        eyesImage.sprite = eyesSprites[2];
                    }
                    else if (blinkIndex == 3)
                    {
                        eyesImage.sprite = eyesSprites[1];
                    }
                    else if (blinkIndex == 4)
                    {
                        eyesImage.sprite = eyesSprites[0];
                    }
                }
                else if (currentExpression == ACTOREXPRESSIONS.FROWN)
                {
                    if (blinkIndex == 0)
                    {
                        eyesImage.sprite = eyesSprites[4];
                    }
                    else if (blinkIndex == 2)
                    {
                        eyesImage.sprite = eyesSprites[5];
                    }
                    else if (blinkIndex == 3)
                    {
                        eyesImage.sprite = eyesSprites[4];
                    }
                    else if (blinkIndex == 4)
                    {
                        eyesImage.sprite = eyesSprites[3];
                    }
                }
            }
            else
            {
                NormalBlink();
            }

            if (blinkIndex == 5)
            {
                blinkIndex = 0;
                blinkInterval = Random.Range(3, 5);
                startBlink = false;
                doStartBlinkOnce = false;
            }

            if (blinkIndex != 5)
            {
                blinkIndex++;
                blinkDelayTimer = 0.1f;
            }
        }
    }

    /// <summary>
    /// Frame table for every actor other than "DarkestEcho". Steps 0 and 3 show eyesSprites[1],
    /// step 2 shows [2] and step 4 returns to [0]; steps 1 and 5 leave the sprite alone.
    /// </summary>
    private void NormalBlink()
    {
        if (blinkIndex == 0)
        {
            eyesImage.sprite = eyesSprites[1];
        }
        else if (blinkIndex == 2)
        {
            eyesImage.sprite = eyesSprites[2];
        }
        else if (blinkIndex == 3)
        {
            eyesImage.sprite = eyesSprites[1];
        }
        else if (blinkIndex == 4)
        {
            eyesImage.sprite = eyesSprites[0];
        }
    }


    /// <summary>
    /// WaitForSeconds uses scaled time, so the delay stretches with Time.timeScale.
    /// </summary>
    private IEnumerator CorOpenDialogueAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        currentDialogueBox.OpenDialogue();
    }

    /// <summary>
    /// Loops while isTalking is set. Each pass plays a full mouth cycle of 0.08 or 0.13 second
    /// frames, so the talking stops only at the end of a cycle. An expression that matches no
    /// branch waits one frame per pass.
    /// </summary>
    private IEnumerator CorStartTalk()
    {
        // Cycle lengths: the NORMAL, FROWN and GRIN groups run five 0.08 s frames, 0.4 s in all.
        // PROUDLAUGH, LAUGH and EVILLAUGH run two 0.13 s frames, 0.26 s. HAPPYLAUGH and the
        // "Fritz" INTRIGUED case run four 0.08 s frames, 0.32 s.
        while (isTalking)
        {
            // SMIRK and SMUG share this cycle but start on normalTalkSprites[2], giving frames 2,
            // 1, 2, 1, 0.
            if (currentExpression == ACTOREXPRESSIONS.NORMAL || currentExpression == ACTOREXPRESSIONS.PROUD || currentExpression == ACTOREXPRESSIONS.INDIFFERENT || currentExpression == ACTOREXPRESSIONS.SMIRK || currentExpression == ACTOREXPRESSIONS.SMUG || currentExpression == ACTOREXPRESSIONS.NORMALCLOSED)
            {
                if (currentExpression == ACTOREXPRESSIONS.SMIRK || currentExpression == ACTOREXPRESSIONS.SMUG)
                {
                    mouthImage.sprite = normalTalkSprites[2];
                }
                else
                {
                    mouthImage.sprite = normalTalkSprites[0];

                }
                // A "Merchant" moves its head in step with the mouth, using the same index as the
                // mouth frame.
                if (actorName == "Merchant")
                {
                    headImage.sprite = headSprites[0];
                }
                yield return new WaitForSeconds(0.08f);
                mouthImage.sprite = normalTalkSprites[1];
                if (actorName == "Merchant")
                {
                    headImage.sprite = headSprites[1];
                }
                yield return new WaitForSeconds(0.08f);
                mouthImage.sprite = normalTalkSprites[2];
                if (actorName == "Merchant")
                {
                    headImage.sprite = headSprites[2];
                }
                yield return new WaitForSeconds(0.08f);
                mouthImage.sprite = normalTalkSprites[1];
                if (actorName == "Merchant")
                {
                    headImage.sprite = headSprites[1];
                }
                yield return new WaitForSeconds(0.08f);
                mouthImage.sprite = normalTalkSprites[0];
                if (actorName == "Merchant")
                {
                    headImage.sprite = headSprites[0];
                }
                yield return new WaitForSeconds(0.08f);
            }
            else if (currentExpression == ACTOREXPRESSIONS.FROWN || currentExpression == ACTOREXPRESSIONS.PAIN || currentExpression == ACTOREXPRESSIONS.SAD || currentExpression == ACTOREXPRESSIONS.WORRIED || currentExpression == ACTOREXPRESSIONS.DOUBT || currentExpression == ACTOREXPRESSIONS.MAD || currentExpression == ACTOREXPRESSIONS.WEAK || currentExpression == ACTOREXPRESSIONS.SCARED || currentExpression == ACTOREXPRESSIONS.DOWN || currentExpression == ACTOREXPRESSIONS.SHAME || currentExpression == ACTOREXPRESSIONS.HAPPY)
            {
                mouthImage.sprite = frownTalkSprites[0];
                if (actorName == "Merchant")
                {
                    headImage.sprite = headSprites[0];
                }
                yield return new WaitForSeconds(0.08f);
                mouthImage.sprite = frownTalkSprites[1];
                if (actorName == "Merchant")
                {
                    headImage.sprite = headSprites[1];
                }
                yield return new WaitForSeconds(0.08f);
                mouthImage.sprite = frownTalkSprites[2];
                if (actorName == "Merchant")
                {
                    headImage.sprite = headSprites[2];
                }
                yield return new WaitForSeconds(0.08f);
                mouthImage.sprite = frownTalkSprites[1];
                if (actorName == "Merchant")
                {
                    headImage.sprite = headSprites[1];
                }
                yield return new WaitForSeconds(0.08f);
                mouthImage.sprite = frownTalkSprites[0];
                if (actorName == "Merchant")
                {
                    headImage.sprite = headSprites[0];
                }
                yield return new WaitForSeconds(0.08f);
            }
            else if (currentExpression == ACTOREXPRESSIONS.GRIN || currentExpression == ACTOREXPRESSIONS.EVILGRIN)
            {
                mouthImage.sprite = grinTalkSprites[0];
                if (actorName == "Merchant")
                {
                    headImage.sprite = headSprites[0];
                }
                yield return new WaitForSeconds(0.08f);
                mouthImage.sprite = grinTalkSprites[1];
                if (actorName == "Merchant")
                {
                    headImage.sprite = headSprites[1];
                }
                yield return new WaitForSeconds(0.08f);
                mouthImage.sprite = grinTalkSprites[2];
                if (actorName == "Merchant")
                {
                    headImage.sprite = headSprites[2];
                }
                yield return new WaitForSeconds(0.08f);
                mouthImage.sprite = grinTalkSprites[1];
                if (actorName == "Merchant")
                {
                    headImage.sprite = headSprites[1];
                }
                yield return new WaitForSeconds(0.08f);
                mouthImage.sprite = grinTalkSprites[0];
                if (actorName == "Merchant")
                {
                    headImage.sprite = headSprites[0];
                }
                yield return new WaitForSeconds(0.08f);
            }
            else if (currentExpression == ACTOREXPRESSIONS.PROUDLAUGH || currentExpression == ACTOREXPRESSIONS.LAUGH || currentExpression == ACTOREXPRESSIONS.EVILLAUGH)
            {
                // Laughing alternates laugh frames 1 and 2 and, for a "Merchant", head frames 2
                // and 3, which is why headSprites needs four entries.
                mouthImage.sprite = laughTalkSprites[1];
                if (actorName == "Merchant")
                {
                    headImage.sprite = headSprites[2];
                }
                yield return new WaitForSeconds(0.13f);
                mouthImage.sprite = laughTalkSprites[2];
                if (actorName == "Merchant")
                {
                    headImage.sprite = headSprites[3];
                }
                yield return new WaitForSeconds(0.13f);
            }
            else if (currentExpression == ACTOREXPRESSIONS.HAPPYLAUGH)
            {
                mouthImage.sprite = laughTalkSprites[0];
                if (actorName == "Merchant")
                {
                    headImage.sprite = headSprites[0];
                }
                yield return new WaitForSeconds(0.08f);
                mouthImage.sprite = laughTalkSprites[1];
                if (actorName == "Merchant")
                {
                    headImage.sprite = headSprites[1];
                }
                yield return new WaitForSeconds(0.08f);
                mouthImage.sprite = laughTalkSprites[2];
                if (actorName == "Merchant")
                {
                    headImage.sprite = headSprites[2];
                }
                yield return new WaitForSeconds(0.08f);
                mouthImage.sprite = laughTalkSprites[1];
                if (actorName == "Merchant")
                {
                    headImage.sprite = headSprites[1];
                }
                yield return new WaitForSeconds(0.08f);
            }
            else if(currentExpression == ACTOREXPRESSIONS.INTRIGUED && actorName == "Fritz")
            {
                mouthImage.gameObject.SetActive(true);
                mouthImage2.gameObject.SetActive(false);
                mouthImage.sprite = normalTalkSprites[1];
                yield return new WaitForSeconds(0.08f);
                mouthImage.sprite = normalTalkSprites[2];
                yield return new WaitForSeconds(0.08f);
                mouthImage.gameObject.SetActive(false);
                mouthImage2.gameObject.SetActive(true);
                yield return new WaitForSeconds(0.08f);
                mouthImage.gameObject.SetActive(true);
                mouthImage2.gameObject.SetActive(false);
                mouthImage.sprite = normalTalkSprites[1];
                yield return new WaitForSeconds(0.08f);
            }
            else
            {
                // Without this yield, an unmatched expression would loop forever inside a single
                // frame.
                yield return null;
            }



        }
        // Restores the resting face when the loop exits because isTalking, a public field, was
        // cleared without the coroutine being stopped.
        if (!isTalking)
        {
            SetExpression(currentExpression);
        }
    }


    /// <summary>
    /// Suppresses only the next StartTalking call; repeated calls in between do not stack.
    /// </summary>
    public void DontTalk()
    {
        dontTalk = true;
    }

}
