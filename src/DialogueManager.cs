/*
 * Turns Dialoguer conversations into what appears on screen. The handlers subscribed to the
 * library's start, end, text and message events drive actor portraits, dialogue boxes, subtitles,
 * choice buttons, camera focus, timelines, fades and audio. Each line of text arrives in
 * OnTextPhase, which shows it as a subtitle, in a speaking actor's box or as the choice panel.
 * Commands written into the dialogue arrive as strings in OnMessageEvent and are dispatched by
 * name. Input read in LateUpdate advances the conversation through NextDialogue, which waits for
 * textHasBeenDisplayed, closes the last box and asks Dialoguer to continue.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using TMPro;
using DG.Tweening;

/// <summary>
/// Holds the Inspector wiring for the dialogue UI together with the runtime flags that carry state
/// from one Dialoguer callback to the next.
/// </summary>
public class DialogueManager : MonoBehaviour
{
    
    /// <summary>
    /// Assigned by the first Awake to run. Any later DialogueManager destroys its own GameObject
    /// instead of replacing this reference.
    /// </summary>
    public static DialogueManager instance;

    /// <summary>
    /// Index last passed to StartDialogue. DialogueNotifierTimer compares it against a fixed set of
    /// indices to decide whether the skip notifiers appear. PlayDialogue starts dialogues without
    /// updating it.
    /// </summary>
    public int currentlyPlayingDialogue;

    [Space(10)]
    public bool playDialogueOnStart;
    /// <summary>
    /// Dialogue index that Start passes to StartDialogue when playDialogueOnStart is set.
    /// </summary>
    public int dialogueToPlay;
    [Space(10)]
    public bool isDialogueActive;
    /// <summary>
    /// True from the moment the choice panel is filled until ContinueDialogueWithChoice. While it
    /// is set, Controls does not call NextDialogue and CloseDialogues does not continue the
    /// dialogue.
    /// </summary>
    public bool isChoiceOpen;
    /// <summary>
    /// Gate for advancing. NextDialogue only closes boxes and continues when this is true, and
    /// resets it to false. In this class it is set by OnSubtitleDisplayed and by the branch in
    /// OnTextPhase that cannot match a speaker.
    /// </summary>
    public bool textHasBeenDisplayed;
    public bool hasFinishedClosing;
    /// <summary>
    /// When set, OnEnded releases the hold on the player, the battle enemy and, with allies
    /// enabled, the three ally enemies.
    /// </summary>
    public bool isInBattleDialogue;
    public DialogueActor[] actors;
    public Transform leftActorPosition;
    public Transform rightActorPosition;
    public Transform actor3Pos;
    public Transform actor4Pos;
    /// <summary>
    /// Actors instantiated by ActorEnter. ActorEnter reuses an entry with the same actorName
    /// instead of instantiating again. OnTextPhase searches this list for a few named speakers that
    /// occupy neither side.
    /// </summary>
    public List<DialogueActor> activeActorsList;
    public DOTweenAnimation choicesObjectDoTweenInstance;
    public Button[] choicesButtons;
    public TextMeshProUGUI[] choicesTexts;
    /// <summary>
    /// Restarted with the ids FADEIN and FADEOUT. blackBGActive records which of the two was played
    /// last, so each fade only restarts on a change of state.
    /// </summary>
    public DOTweenAnimation blackBGDoTweenInstance;

    public DOTweenAnimation leftNameDoTweenInstance;
    public DOTweenAnimation rightNameDotWeenInstance;
    public TextMeshProUGUI leftNameText;
    public TextMeshProUGUI rightNameText;

    public DOTweenAnimation subtitleTextDoTweenInstance;
    public TextMeshProUGUI subtitleText;

    /// <summary>
    /// Invoked at the end of OnEnded's fade handling. Start subscribes EndFocus, so any camera
    /// focus set during the dialogue is undone when it ends.
    /// </summary>
    public System.Action EvOnEndDialogue;
    public GameObject cutsceneFastForwardNotifier;
    public GameObject cutsceneSkipNotifier;
    public GameObject showControlsNotifier;

    /// <summary>
    /// Characters the camera can focus on. FocusCharacter and ChangeCameraTarget compare a
    /// requested name against each entry's names list.
    /// </summary>
    public List<DialogueCharacter> dialogueCharacters;
    /// <summary>
    /// Replaced by a new empty list in Start, so anything assigned in the Inspector is dropped. The
    /// cutscene-object methods below search this list by objectID.
    /// </summary>
    public List<CutsceneObject> cutsceneObjects;
    public List<Interactable> interactableObjects;
    public List<DialogueEventObject> dialogueEventTriggerObjects;


    /// <summary>
    /// Index 0 is used for lines that continue in the current window, index 1 for lines Dialoguer
    /// marks as newWindow, so the array needs at least two entries.
    /// </summary>
    public Sprite[] dialogueBoxSprites;
    /// <summary>
    /// Most recent actor placed on the LEFT side by ActorEnter. OnTextPhase checks it for the
    /// speaker before the right-side actor.
    /// </summary>
    private DialogueActor currentLeftActor;
    private DialogueActor currentRightActor;
    /// <summary>
    /// Speaker of the line being shown. OnTextPhase resets it to null at its start, and
    /// ChangeExpression reads it.
    /// </summary>
    private DialogueActor currentDialogueActor;
    /// <summary>
    /// Box that CloseDialogues closes before continuing. It becomes null after a subtitle line or a
    /// speaker that could not be matched.
    /// </summary>
    private DialogueActor lastDialogueActor;
    /// <summary>
    /// Copies of the latest DialoguerTextData fields. _metadata outlives the line so the
    /// CHANGECURRENTACTOREXPRESSION command can apply it again later.
    /// </summary>
    private string _text;
    private string[] _choices;
    private string _metadata;
    private string _portrait;
    /// <summary>
    /// Filled from data.theme, and read as "objectID,trigger" for a cutscene animation.
    /// </summary>
    private string _animation;
    private string _name;
    /// <summary>
    /// Recorded by SelectChoice and sent to Dialoguer by ContinueDialogueWithChoice.
    /// </summary>
    private int selectedChoice;
    /// <summary>
    /// Starts at 99, and Endcutscene puts it back to 99. StartCutscene sets it to the timeline
    /// index being played, which ProcessName compares against 6 and 7.
    /// </summary>
    private int currentCutsceneIndex = 99;
    private bool isFirstDialogue;
    [HideInInspector]
    public bool hasFocused;
    /// <summary>
    /// True when the previous line had no speaker name and was shown as a subtitle. It decides
    /// between a fade-in and a text change for the next subtitle, and whether a spoken line must
    /// fade the subtitle out first.
    /// </summary>
    private bool lastDialogueIsSubtitle;
    /// <summary>
    /// Text held until CorSwitchSubtitleTextAfterDelay writes it into the label partway through the
    /// CHANGE tween.
    /// </summary>
    private string _subtitleText;

    /// <summary>
    /// Starts true so the first spoken line does not play a subtitle FADEOUT. It keeps FADEOUT from
    /// being restarted on a subtitle that is already hidden.
    /// </summary>
    private bool subtitleFadedOut = true;
    
    /// <summary>
    /// Set by OnStarted and cleared by StopCutscene. While set, Controls handles the
    /// hold-to-fast-forward and intro-skip input.
    /// </summary>
    private bool isCutscene;
    /// <summary>
    /// Counts up while any key is held and is reset on release. Once it passes 1, fast-forward
    /// begins.
    /// </summary>
    private float skipTimeTimer;
    private bool blackBGActive;
    /// <summary>
    /// Set when an "ognimus" line starts its camera shake, so the next line can stop the shake
    /// before doing anything else.
    /// </summary>
    private bool lastIsOgnimusTalk;

    /// <summary>
    /// dialogueStarted, timeSinceDialogueStarted and doNotifySkipOnce are reset by OnStarted.
    /// DialogueNotifierTimer uses them to show the notifiers once per dialogue.
    /// </summary>
    private bool dialogueStarted;
    private float timeSinceDialogueStarted;
    private bool doNotifySkipOnce;

    /// <summary>
    /// Counts up while Skip is held in the Intro scene before the intro has been played. It is
    /// reset whenever no key is held.
    /// </summary>
    private float skipIntroTimer;

    [HideInInspector]
    public PlayerControl playerControl;
    [HideInInspector]
    public CameraController cameraController;
    [HideInInspector]
    public CameraShaker cameraShaker;

    /// <summary>
    /// When set, the next LateUpdate only clears it and returns. That frame skips both input
    /// handling and the notifier timer.
    /// </summary>
    public bool sleepOneFrame;

    /// <summary>
    /// colors[0] is the fade color used for the "red" option in ChangeFadeColor.
    /// </summary>
    public Color[] colors;
    /// <summary>
    /// Set by PLAYMOVIE and cleared by STOPMOVIE. While set, fast-forward also changes the video's
    /// playback speed and audio pitch.
    /// </summary>
    public MovieManager currentMovieManager;

    public GameObject toBeContinuedImage;
    /// <summary>
    /// A duplicate still calls Dialoguer.Initialize, because Destroy only takes effect at the end
    /// of the frame and does not stop the rest of Awake.
    /// </summary>
    void Awake(){
        if(instance == null){
            instance = this;
        }else{
            Destroy(gameObject);
        }
        Dialoguer.Initialize();
    }

    /// <summary>
    /// The subscriptions come before the optional StartDialogue call, so events raised by that
    /// dialogue reach these handlers.
    /// </summary>
    void Start(){
        // Only an empty list is replaced; characters assigned in the Inspector are kept.
        if (dialogueCharacters.Count <= 0)
        {
            dialogueCharacters = new List<DialogueCharacter>();
        }
        
        cutsceneObjects = new List<CutsceneObject>();
        
        Dialoguer.events.onStarted += OnStarted;
        Dialoguer.events.onEnded += OnEnded;
        Dialoguer.events.onTextPhase += OnTextPhase;
        Dialoguer.events.onMessageEvent += OnMessageEvent;
        EvOnEndDialogue += EndFocus;
       

        if (playDialogueOnStart)
        {
            StartDialogue(dialogueToPlay);
        }
    }

    /// <summary>
    /// With an InputControlManager present, Controls runs only while a dialogue is active and no
    /// menu is open. Without one, Controls runs every frame whatever isDialogueActive says. The
    /// notifier timer runs in both cases, except on a sleep frame.
    /// </summary>
    void LateUpdate()
    {
        if (sleepOneFrame)
        {
            sleepOneFrame = false;
            return;
        }

        if(InputControlManager.instance != null)
        {
            if (!InputControlManager.instance.isMenuActive && isDialogueActive)
            {
                Controls();
            }
        }
        else
        {
            Controls();
        }
        

        DialogueNotifierTimer();
    }

    /// <summary>
    /// Once a dialogue has run for one second, shows the fast-forward notifier a single time, and
    /// in the Intro scene the skip notifier as well. The timer adds Time.deltaTime, which is
    /// scaled, so it fills faster while time is sped up.
    /// </summary>
    void DialogueNotifierTimer()
    {
        if (dialogueStarted)
        {
            if(timeSinceDialogueStarted < 1)
            {
                timeSinceDialogueStarted += Time.deltaTime;
            }
            else
            {
                // The flag is set before the index check. A listed dialogue therefore shows
                // neither notifier, and the check does not run again until OnStarted clears the
                // flag.
                if (!doNotifySkipOnce)
                {
                    doNotifySkipOnce = true;
                    // Dialogues with these indices never show the fast-forward or skip notifier.
                    if (currentlyPlayingDialogue == 13 || currentlyPlayingDialogue == 14 || currentlyPlayingDialogue == 15 || currentlyPlayingDialogue == 16 || currentlyPlayingDialogue == 17 || currentlyPlayingDialogue == 236 ||
                        currentlyPlayingDialogue == 237 || currentlyPlayingDialogue == 238 || currentlyPlayingDialogue == 239 || currentlyPlayingDialogue == 240 || currentlyPlayingDialogue == 241 || currentlyPlayingDialogue == 242 ||
                        currentlyPlayingDialogue == 243 || currentlyPlayingDialogue == 244)
                    {
                        return;
                    }

                    cutsceneFastForwardNotifier.SetActive(true);
                    if(SceneManager.GetActiveScene().name == "Intro")
                    {
                        cutsceneSkipNotifier.SetActive(true);
                    }
                    
                }
            }
            
        }
    }

    /// <summary>
    /// Handles two kinds of input. A fresh key press advances the dialogue, and a held key during a
    /// cutscene either fast-forwards or, in an unplayed Intro, skips it.
    /// </summary>
    void Controls()
    {
        if(InputControlManager.instance && InputControlManager.instance.isMenuActive)
        {
            return;
        }
        // In the Intro scene, before the intro has been played, holding Skip blocks the
        // advance-on-press branch, so that input only feeds the skip timer below.
        if (SceneManager.GetActiveScene().name == "Intro" && InputControlManager.instance && InputControlManager.instance.playerNavigationActions.Skip && !GameDataManager.instance.hasPlayedIntro)
        {
            //dont skip in intro
        }
        else
        {
            // A new key press advances only while a dialogue is active and no choice panel is
            // open. NextDialogue still does nothing until the current text has been displayed.
            if (Input.anyKeyDown || (InputControlManager.instance && InputControlManager.instance.playerNavigationActions.AnyKey.IsPressed))
            {
                if (isDialogueActive)
                {
                    if (!isChoiceOpen)
                    {
                        NextDialogue();
                    }
                }
            }
        }
        

        // isCutscene is set for every dialogue by OnStarted, so this branch handles any held key
        // until StopCutscene clears it.
        if (isCutscene)
        {
            if(SceneManager.GetActiveScene().name == "Intro" && InputControlManager.instance && InputControlManager.instance.playerNavigationActions.Skip && !GameDataManager.instance.hasPlayedIntro)
            {
                // Adds the fixed timestep on each rendered frame rather than the frame's real
                // duration. With a fixed step of 0.02, the threshold of 1 is crossed after about
                // 50 frames of holding, whatever the frame rate.
                skipIntroTimer += Time.fixedUnscaledDeltaTime;
                // hasPlayedIntro is set before anything else, so this branch and the guard above
                // stop matching on later frames and CorSkipIntro starts only once.
                if(skipIntroTimer > 1f && !GameDataManager.instance.hasPlayedIntro)
                {
                    GameDataManager.instance.hasPlayedIntro = true;
                    AudioManager.instance.PlayRoundRobinSFX(9);
                    if (TimeManager.instance)
                    {
                        TimeManager.instance.NormalTime();
                        AudioManager.instance.musicSource.pitch = 1;
                    }
                    StartCoroutine(CorSkipIntro());
                }
            }
            else
            {
                // Any held key counts here, not just a new press.
                if (Input.anyKey || (InputControlManager.instance && InputControlManager.instance.playerNavigationActions.AnyKey))
                {
                    skipTimeTimer += Time.fixedUnscaledDeltaTime;
                    // After one second of holding, every frame sets the time manager's speed
                    // increase of 3, music pitch 3 and video speed 3, and calls NextDialogue.
                    // Lines then advance as fast as their text becomes displayed.
                    if (skipTimeTimer > 1)
                    {
                        if (TimeManager.instance)
                        {
                            TimeManager.instance.IncreaseTime(3f);
                            AudioManager.instance.musicSource.pitch = 3f;
                        }
                        if (currentMovieManager)
                        {
                            currentMovieManager.videoPlayer.playbackSpeed = 3;
                            currentMovieManager.videoAudioSource.pitch = 3;
                        }
                        NextDialogue();

                    }
                }
                else
                {
                    // Releasing the key resets both timers and restores normal time, pitch and
                    // video speed, so the one-second hold has to start again.
                    skipIntroTimer = 0;
                    skipTimeTimer = 0;
                    if (TimeManager.instance)
                    {
                        TimeManager.instance.NormalTime();
                        AudioManager.instance.musicSource.pitch = 1;
                    }
                    if (currentMovieManager)
                    {
                        currentMovieManager.videoPlayer.playbackSpeed = 1;
                        currentMovieManager.videoAudioSource.pitch = 1;
                    }
                }
            }
            
        }
    }

    /// <summary>
    /// Dialoguer start callback. It marks the dialogue active, holds the player in place, enables
    /// cutscene input and restarts the notifier timer for this dialogue.
    /// </summary>
    void OnStarted(){
        isDialogueActive = true;
        StopPlayerMovement();
        isCutscene = true;
        timeSinceDialogueStarted = 0;
        doNotifySkipOnce = false;
        dialogueStarted = true;
    }

    /// <summary>
    /// Dialoguer end callback. The backdrop and name labels are cleared before EvOnEndDialogue runs
    /// the camera EndFocus. Fast-forward is stopped, battle participants are released when
    /// isInBattleDialogue is set, and the game is saved at the end.
    /// </summary>
    void OnEnded(){
        isDialogueActive = false;
        if (blackBGActive)
        {
            blackBGActive = false;
            blackBGDoTweenInstance.DORestartById("FADEOUT");
        }
        leftNameDoTweenInstance.DORestartById("CLEAR");
        rightNameDotWeenInstance.DORestartById("CLEAR");
        
        if (EvOnEndDialogue != null)
        {
            EvOnEndDialogue();
            
        }

        lastDialogueIsSubtitle = false;

        StopCutscene();
        // The battle release clears isOnHold on the player, on the BattleManager's enemyBase and,
        // when isWithAllies is set, on its three ally slots. Each battle object is looked up only
        // if it exists in the scene.
        if (isInBattleDialogue)
        {
            if (!playerControl)
            {
                playerControl = FindObjectOfType<PlayerControl>();
            }
            var battleManager = FindObjectOfType<BattleManager>();
            if (GameDataManager.instance.isWithAllies && battleManager)
            {
                battleManager.enemyBaseAlly1.isOnHold = false;
                battleManager.enemyBaseAlly2.isOnHold = false;
                battleManager.enemyBaseAlly3.isOnHold = false;
            }
            var enemyBase = FindObjectOfType<EnemyBase>();

            
            if (playerControl)
            {
                playerControl.isOnHold = false;
            }
            if (battleManager)
            {
                battleManager.enemyBase.isOnHold = false;
            }
        }

        // Saves after every dialogue that ends, whenever a GameDataManager exists.
        if (GameDataManager.instance)
        {
            GameDataManager.instance.SaveGame();
        }

        dialogueStarted = false;
    }

    /// <summary>
    /// Dialoguer text callback, run once per line. A line with choices fills the choice panel. A
    /// line with no speaker name becomes a subtitle. Otherwise the raw name is matched to an actor,
    /// whose box gets the text, expression and talk time.
    /// </summary>
    void OnTextPhase(DialoguerTextData data){
        _text = data.text;
        _choices = data.choices;
        _metadata = data.metadata;
        _portrait = data.portrait;
        _animation = data.theme;
        _name = data.name;

        // Only the label text goes through ProcessName. Alias matching below uses the raw
        // data.name, so renaming a speaker here does not change which actor is chosen.
        _name = ProcessName(_name);

        // A shake started by an "ognimus" line is stopped as the next line begins.
        if (lastIsOgnimusTalk)
        {
            lastIsOgnimusTalk = false;
            StartCoroutine(CorStartShakeAfterDelay("STOPSHAKING", 0f));
        }

        if (!blackBGActive)
        {
            // && binds tighter than ||. The backdrop therefore fades in when the speaker name is
            // non-null, non-empty and not a single space, or whenever the line does not open a new
            // window.
            if (data.name != string.Empty && data.name != null && data.name != " " || !data.newWindow)
            {
                blackBGActive = true;
                blackBGDoTweenInstance.DORestartById("FADEIN");
            }
        }
        

        // Chosen from the text length, and metadata overrides it. For example, 10 characters give
        // 0.8 and 30 give 1.6. Exactly 20 characters, or 40 or more, fall through to 2.4.
        float talkTime = 1.5f;

        if(_text.Length < 20)
        {
            talkTime = 0.8f;
        }
        else if(_text.Length > 20 && _text.Length < 40)
        {
            talkTime = 1.6f;
        }
        else
        {
            talkTime = 2.4f;
        }

        // Laugh metadata overrides the length-based value: 1.95 for "laugh" and "proudlaugh", 2.56
        // for "happylaugh".
        if(_metadata == "laugh" || _metadata == "proudlaugh")
        {
            talkTime = 1.95f;
        }
        else if(_metadata == "happylaugh")
        {
            talkTime = 2.56f;
        }

        currentDialogueActor = null;


        // A null choices array means an ordinary line. Any non-null array, even an empty one,
        // takes the choice branch.
        if (_choices == null)
        {
            // The portrait is read as "name" or "name,fov". One part focuses the camera with FOV
            // 44, and two parts parse the second as an int FOV, so "Gil,30" focuses Gil at 30.
            // Three or more parts do nothing.
            if(_portrait != null || _portrait != string.Empty)
            {
                string[] splittedString = _portrait.Split(',');
                if (splittedString.Length == 1)
                {
                    FocusCharacter(_portrait, 44);
                }else if(splittedString.Length == 2)
                {
                    FocusCharacter(splittedString[0], int.Parse(splittedString[1]));
                }
            }

            // A theme longer than one character is read as "objectID,trigger" and sets that
            // trigger on the object's cutscene animators. A different part count logs an error
            // first.
            if(_animation != null || _animation != string.Empty || _animation != " ")
            {
                if (_animation.Length > 1)
                {
                    string[] splittedString = _animation.Split(',');
                    if (splittedString.Length != 2)
                    {
                        Debug.LogError("ActorEnter Should have at least 2 values in its metadata");
                    }
                    SetCutsceneObjectAnimation(splittedString[0], splittedString[1], false);
                }
            }
            
            // No speaker name means a subtitle. After a non-subtitle line it fades in. Between
            // consecutive subtitles it plays CHANGE and swaps the text 0.3 s of real time later,
            // during the tween.
            if (data.name == null || data.name == string.Empty || data.name == " ")
            {
                if (!lastDialogueIsSubtitle) {
                    subtitleText.text = _text;
                    subtitleTextDoTweenInstance.DORestartById("FADEIN");
                } else
                {
                    _subtitleText = _text;
                    StartCoroutine(CorSwitchSubtitleTextAfterDelay(0.3f));
                    subtitleTextDoTweenInstance.DORestartById("CHANGE");
                }
                

                AudioManager.instance.PlayRoundRobinSFX(17);

                // These flags decide the next line's subtitle transition, and whether a spoken
                // line has to fade the subtitle out first.
                lastDialogueIsSubtitle = true;
                subtitleFadedOut = false;

                if (_metadata != null || _metadata != string.Empty)
                {
                    switch (_metadata)
                    {
                        case "ognimus":
                            StartCoroutine(CorStartShakeAfterDelay("OGNIMUSSHAKE", 0f));
                            lastIsOgnimusTalk = true;
                            break;
                        default: break;
                    }
                }

            }
            else
            {
                // A spoken line hides a subtitle left visible by the previous line, once only.
                if (lastDialogueIsSubtitle)
                {
                    if (!subtitleFadedOut)
                    {
                        subtitleTextDoTweenInstance.DORestartById("FADEOUT");
                        subtitleFadedOut = true;
                    }
                }

                lastDialogueIsSubtitle = false;
                //Set the current dialogue actor based on what side the actor is in
                if (currentLeftActor != null)
                {
                    // The search does not stop at the first alias match. The left actor takes
                    // priority, because the right actor is only checked when the left found
                    // nothing.
                    foreach(string alias in currentLeftActor.actorAliases)
                    {
                        if(alias == data.name)
                        {
                            currentDialogueActor = currentLeftActor;
                            leftNameText.text = _name;
                        }
                    }
                }
                if(currentDialogueActor == null && currentRightActor != null)
                {
                    foreach (string alias in currentRightActor.actorAliases)
                    {
                        if (alias == data.name)
                        {
                            currentDialogueActor = currentRightActor;
                            rightNameText.text = _name;
                        }
                    }
                }
                if(currentDialogueActor == null)
                {
                    // Only these five raw names may speak from activeActorsList without holding
                    // the left or right slot. Their label is written on the right side, and a
                    // later match in the list overrides an earlier one.
                    if(data.name == "Interface" || data.name == "White Thing" || data.name == "Small Object" || data.name == "Mysterious Man" || data.name == "The Creator")
                    {
                        
                        foreach(DialogueActor dialogueActor in activeActorsList)
                        {
                            foreach(string alias in dialogueActor.actorAliases)
                            {
                                if(alias == data.name)
                                {
                                    currentDialogueActor = dialogueActor;
                                    rightNameText.text = _name;
                                }
                            }
                        }
                    }
                }
                
                // An unmatched speaker only logs an error. textHasBeenDisplayed is set so the
                // player can still advance past the line, and lastDialogueActor is cleared so
                // CloseDialogues closes nothing.
                if(currentDialogueActor == null)
                {
                    Debug.LogError("Current actor with name: " + data.name + " not found.");
                    lastDialogueActor = null;
                    textHasBeenDisplayed = true;
                    return;
                }

                // Expression names go to ChangeExpression, "shake" shakes the speaking actor,
                // "ognimus" starts the camera shake that the next line stops, and "bump" or any
                // other value changes nothing.
                if (_metadata != null || _metadata != string.Empty)
                {
                    switch (_metadata)
                    {
                        case "normal":
                        case "frown":
                        case "proud":
                        case "worried":
                        case "pain":
                        case "sad":
                        case "indifferent":
                        case "smirk":
                        case "proudlaugh":
                        case "grin":
                        case "laugh":
                        case "intrigued":
                        case "smug":
                        case "doubt":
                        case "scared":
                        case "mad":
                        case "weak":
                        case "down":
                        case "shame":
                        case "happy":
                        case "happylaugh":
                        case "normalclosed":
                        case "evilgrin":
                        case "evillaugh":
                            ChangeExpression(_metadata);
                            break;
                        case "shake":
                            currentDialogueActor.StartShake();
                            break;
                        case "bump":
                            break;
                        case "ognimus":
                            StartCoroutine(CorStartShakeAfterDelay("OGNIMUSSHAKE", 0f));
                            lastIsOgnimusTalk = true;
                            break;
                        default: break;
                    }
                }

                // An ellipsis line or a new-window line calls DontTalk on the speaking actor.
                if (_text == "..." || data.newWindow)
                {
                    currentDialogueActor.DontTalk();
                }

                // Talk time and box sprite are set on every spoken line, before the box is opened
                // or its text is queued.
                currentDialogueActor.currentDialogueBox.SetTalkTime(talkTime);
                if (data.newWindow)
                {
                    currentDialogueActor.currentDialogueBox.SetDialogueBoxSprite(dialogueBoxSprites[1]);
                }
                else
                {
                    currentDialogueActor.currentDialogueBox.SetDialogueBoxSprite(dialogueBoxSprites[0]);
                }
                

                // If the actor has not finished appearing, the text is stored on its box and
                // openDialogueAfterAppearing is set, so the box opens later. An already active
                // actor gets its box opened at once. While textHasBeenDisplayed is still true, an
                // inactive actor's text is not queued.
                if (!currentDialogueActor.actorIsActive)
                {
                    if (!textHasBeenDisplayed)
                    {
                        if (!currentDialogueActor.actorIsActive)
                        {
                            currentDialogueActor.currentDialogueBox.SetText(_text);
                            currentDialogueActor.openDialogueAfterAppearing = true;
                        }
                    }
                }
                else
                {
                    DisplayText();
                }

                

                
            }

            // Remembered so CloseDialogues can close this box when the player advances.
            lastDialogueActor = currentDialogueActor;
        }
        else
        {
            // Clears the event system selection before the choice buttons appear.
            if (InputControlManager.instance)
                InputControlManager.instance.currentEventSystem.SetSelectedGameObject(null);
            isChoiceOpen = true;
            // One button per choice. choicesTexts and choicesButtons need at least as many entries
            // as there are choices. Buttons beyond the count keep whatever active state they
            // already had.
            for(int i = 0; i < _choices.Length; i++)
            {
                choicesTexts[i].text = _choices[i];
                choicesButtons[i].gameObject.SetActive(true);
            }
            choicesObjectDoTweenInstance.DORestartById("FADEIN");
        }
    }

    /// <summary>
    /// Dialoguer message callback. The command name is upper-cased, so it matches regardless of
    /// case, while metadata is passed on as written. Numbers in metadata go through int.Parse or
    /// float.Parse in the current culture and throw on text that does not parse. Unknown commands
    /// are ignored.
    /// </summary>
    void OnMessageEvent(string message, string metadata)
    {
        message = message.ToUpper();
        switch (message)
        {
            // Metadata is "actorName,position", where position is LEFT or RIGHT and is compared
            // case-sensitively.
            case "ACTORENTER":
                string[] actorEnterValues = metadata.Split(',');
                if (actorEnterValues.Length != 2)
                {
                    Debug.LogError("ActorEnter Should have at least 2 values in its metadata");
                }
                ActorEnter(actorEnterValues[0], actorEnterValues[1]);
                break;
            case "ACTOREXIT":
                ActorExit(metadata);
                break;
            case "ACTOREXITALL":
                ExitAllActors();
                break;
            // Starts another dialogue through PlayDialogue, so currentlyPlayingDialogue keeps the
            // previous index.
            case "PLAYDIALOGUE":
                PlayDialogue(int.Parse(metadata));
                break;
            case "CLOSEDIALOGUE":
                CloseDialogue(metadata);
                break;
            case "STARTWOLFBATTLE":
                FindObjectOfType<LevelManager>().StartHUBWolfFight();
                break;
            // Same format as the portrait field: "name" for FOV 44, or "name,fov".
            case "FOCUS":
                string[] focusValues = metadata.Split(',');
                if (focusValues.Length == 1)
                {
                    FocusCharacter(metadata, 44);
                }
                else if (focusValues.Length == 2)
                {
                    FocusCharacter(focusValues[0], int.Parse(focusValues[1]));
                }
                break;
            // "index" plays a timeline from time 0. "index,start" also parses the start with
            // int.Parse, so "3,2" plays timeline 3 from 2 seconds and fractional starts fail to
            // parse.
            case "STARTCUTSCENE":
                string[] cutsceneValues = metadata.Split(',');
                if (cutsceneValues.Length == 1)
                {
                    StartCutscene(int.Parse(cutsceneValues[0]), 0f);
                }
                else if (cutsceneValues.Length == 2)
                {
                    StartCutscene(int.Parse(cutsceneValues[0]), int.Parse(cutsceneValues[1]));
                }
                break;
            case "PAUSECUTSCENE":
                PauseCutscene(int.Parse(metadata));
                break;
            case "RESUMECUTSCENE":
                ResumeCutscene(int.Parse(metadata));
                break;
            case "ENDCUTSCENE":
                Endcutscene(int.Parse(metadata));
                break;
            // Only the exact text "false" passes false; any other metadata, including an empty
            // string, passes true.
            case "STARTLEVELBATTLE":
                if (metadata == "false")
                {
                    FindObjectOfType<LevelManager>().StartLevelBattle(false);
                }
                else
                {
                    FindObjectOfType<LevelManager>().StartLevelBattle(true);
                }
                break;
            case "CHANGESCENE":
                ChangeLevel(metadata);
                break;
            case "CHANGEENEMY":
                ChangeCurrentEnemy(metadata);
                break;
            case "CHANGECAMERATARGET":
                ChangeCameraTarget(metadata);
                break;
            case "CHANGEFOV":
                AdjustFOV(int.Parse(metadata));
                break;
            // Metadata is "x,y". The command is ignored unless it has exactly two parts and
            // cameraController is already set.
            case "SETCAMERAPOSITION":
                string[] cameraPositionValues = metadata.Split(',');
                if (cameraController && cameraPositionValues.Length == 2)
                {
                    cameraController.SetCameraPosition(new Vector2(float.Parse(cameraPositionValues[0]), float.Parse(cameraPositionValues[1])));
                }
                break;
            case "ENABLECUTSCENEOBJECT":
                ToggleCutsceneObject(metadata, true);
                break;
            case "DISABLECUTSCENEOBJECT":
                ToggleCutsceneObject(metadata, false);
                break;
            // Metadata is "delaySeconds,objectID". The delay uses scaled time, so fast-forward
            // shortens it.
            case "ENABLECUTSCENEOBJECTDELAY":
                string[] delayedObjectValues = metadata.Split(',');
                if (delayedObjectValues.Length != 2)
                {
                    Debug.LogError("ENABLECUTSCENEOBJECTDELAY Should have at least 2 values in its metadata");
                }
                StartCoroutine(CorToggleCutsceneObjectOnDelay(float.Parse(delayedObjectValues[0]), delayedObjectValues[1], true));
                break;
            // Optional metadata is a delay in seconds, waited in real time. Empty or single-space
            // metadata means no delay.
            case "STRONGSHAKE":
            case "WEAKSHAKE":
            case "LIGHTSHAKE":
            case "MEDIUMSHAKE":
            case "CONTINUOUSSHAKE":
            case "STOPSHAKING":
            case "OGNIMUSSHAKE":
                float shakeDelay = 0f;
                if (!string.IsNullOrEmpty(metadata) && metadata != " ")
                {
                    shakeDelay = float.Parse(metadata);
                }
                StartCoroutine(CorStartShakeAfterDelay(message, shakeDelay));
                break;
            case "FADEOUT":
                FadeController.instance.FadeOut();
                break;
            case "FADEIN":
                FadeController.instance.FadeIn();
                break;
            case "LONGFADEOUT":
                FadeController.instance.LongFadeOut();
                break;
            case "LONGFADEIN":
                FadeController.instance.LongFadeIn();
                break;
            case "SHORTFADEIN":
                FadeController.instance.ShortFadeIn();
                break;
            case "SHORTFADEOUT":
                FadeController.instance.ShortFadeOut();
                break;
            case "CHANGEFADECOLOR":
                ChangeFadeColor(metadata);
                break;
            case "STOPPLAYERMOVEMENT":
                StopPlayerMovement();
                break;
            case "CHANGECUTSCENEANIM":
                string[] animValues = metadata.Split(',');
                if (animValues.Length != 2)
                {
                    Debug.LogError("CHANGECUTSCENEANIM Should have at least 2 values in its metadata");
                }
                SetCutsceneObjectAnimation(animValues[0], animValues[1], false);
                break;
            case "RESETCUTSCENEANIM":
                string[] resetAnimValues = metadata.Split(',');
                if (resetAnimValues.Length != 2)
                {
                    Debug.LogError("RESETCUTSCENEANIM Should have at least 2 values in its metadata");
                }
                SetCutsceneObjectAnimation(resetAnimValues[0], resetAnimValues[1], true);
                break;
            // Hides the subtitle, resets both subtitle flags, and fades out the backdrop if it is
            // showing.
            case "FADEOUTSUBTITLE":
            case "FADEOUTSUBTITLES":
                subtitleTextDoTweenInstance.DORestartById("FADEOUT");
                subtitleFadedOut = true;
                lastDialogueIsSubtitle = false;
                if (blackBGActive)
                {
                    blackBGActive = false;
                    blackBGDoTweenInstance.DORestartById("FADEOUT");
                }
                break;
            // Applies the last line's metadata again as an expression on the current speaker.
            case "CHANGECURRENTACTOREXPRESSION":
                ChangeExpression(_metadata);
                break;
            case "FADEOUTBLACKBG":
                if (blackBGActive)
                {
                    blackBGActive = false;
                    blackBGDoTweenInstance.DORestartById("FADEOUT");
                }
                break;
            case "FADEINBLACKBG":
                if (!blackBGActive)
                {
                    blackBGActive = true;
                    blackBGDoTweenInstance.DORestartById("FADEIN");
                }
                break;
            // Both commands take "objectID,tweenId". PLAYCUTSCENEDOTWEENANIM restarts the tween by
            // id on the found DOTweenAnimation, while TRIGGERDOTWEEN uses the restart-all variant
            // of the call.
            case "PLAYCUTSCENEDOTWEENANIM":
                string[] tweenValues = metadata.Split(',');
                if (tweenValues.Length != 2)
                {
                    Debug.LogError("PLAYCUTSCENEDOTWEENANIM Should have at least 2 values in its metadata");
                }
                PlayCutsceneDoTweenAnimation(tweenValues[0], tweenValues[1], false);
                break;
            case "TRIGGERDOTWEEN":
                string[] triggerTweenValues = metadata.Split(',');
                if (triggerTweenValues.Length != 2)
                {
                    Debug.LogError("PLAYCUTSCENEDOTWEENANIM Should have at least 2 values in its metadata");
                }
                PlayCutsceneDoTweenAnimation(triggerTweenValues[0], triggerTweenValues[1], true);
                break;
            // Metadata is "ID,type,variable,value". The value is only parsed for SETFLOAT, but all
            // four parts are read.
            case "MATERIALMANIPULATOR":
                string[] materialValues = metadata.Split(',');
                if (materialValues.Length != 4)
                {
                    Debug.LogError("MaterialManipulator Should have at least 4 values in its metadata");
                }
                MaterialManipulator(materialValues[0], materialValues[1], materialValues[2], materialValues[3]);
                break;
            // Metadata is "ID,action" or "ID,action,value". The value is a float alpha used by
            // SETALPHA, and it defaults to 0 when omitted.
            case "CHARACTERFADER":
                string[] faderValues = metadata.Split(',');
                if (faderValues.Length > 3 || faderValues.Length < 2)
                {
                    Debug.LogError("Character Fader Should have at least 2 or 3 values in its metadata");
                }
                if (faderValues.Length == 2)
                {
                    CharacterFader(faderValues[0], faderValues[1], 0f);
                }
                else if (faderValues.Length == 3)
                {
                    CharacterFader(faderValues[0], faderValues[1], float.Parse(faderValues[2]));
                }
                break;
            case "DISABLEENEMY":
                DisableEnemyObject();
                break;
            case "CHANGECAMERAFX":
                ChangePostProcessingProfile(metadata);
                break;
            // The audio commands pass their parsed index or volume straight to the AudioManager.
            case "PLAYMUSIC":
                PlayMusic(int.Parse(metadata));
                break;
            case "PLAYFADEINMUSIC":
                AudioManager.instance.PlayFadeInMusic(int.Parse(metadata));
                break;
            case "ADJUSTMUSICVOLUME":
                AudioManager.instance.AdjustMusicVolume(float.Parse(metadata));
                break;
            case "ADJUSTMUSICVOLUMEPERCENT":
                AudioManager.instance.AdjustMusicVolumePercent(float.Parse(metadata));
                break;
            case "CHANGEMUSIC":
                ChangeMusic(int.Parse(metadata));
                break;
            case "STOPMUSIC":
                StopMusic();
                break;
            case "SWITCHMUSIC":
                SwitchMusic(int.Parse(metadata));
                break;
            case "FADEINMUSIC":
                FadeInMusic();
                break;
            case "FADEOUTMUSIC":
                FadeOutMusic();
                break;
            case "PLAYPHASEDMUSIC":
                AudioManager.instance.PlayPhasedMusic(int.Parse(metadata));
                break;
            case "CHANGEPHASEDMUSICINDEX":
                AudioManager.instance.ChangePhasedMusicIndex(int.Parse(metadata));
                break;
            case "PLAYAMBIENT":
                PlayAmbient(int.Parse(metadata));
                break;
            case "CHANGEAMBIENT":
                ChangeAmbient(int.Parse(metadata));
                break;
            case "STOPAMBIENT":
                StopAmbient();
                break;
            case "SWITCHAMBIENT":
                SwitchAmbient(int.Parse(metadata));
                break;
            case "FADEINAMBIENT":
                FadeinAmbient();
                break;
            case "FADEOUTAMBIENT":
                FadeOutAmbient();
                break;
            case "INTROFINISHED":
                GameDataManager.instance.hasPlayedIntro = true;
                break;
            case "PLAYLEVELAMBIENT":
                AudioManager.instance.PlayAmbientOnLevel();
                break;
            case "PLAYSFX":
                AudioManager.instance.PlayRoundRobinSFX(int.Parse(metadata));
                break;
            // Uses the first MovieManager found and remembers it, so holding a key to fast-forward
            // also speeds the video.
            case "PLAYMOVIE":
                var movieManager = FindObjectOfType<MovieManager>();
                if (movieManager)
                {
                    currentMovieManager = movieManager;
                    movieManager.PlayVideo();
                }
                break;
            // The remembered movie is cleared even when no MovieManager is found.
            case "STOPMOVIE":
                var stopMovieManager = FindObjectOfType<MovieManager>();
                if (stopMovieManager)
                {
                    stopMovieManager.StopVideo();
                }
                currentMovieManager = null;
                break;
            case "SHOWCONTROLS":
                showControlsNotifier.SetActive(true);
                break;
            case "SAVEGAME":
                GameDataManager.instance.SaveGame();
                break;
            case "ENABLEALLIES":
                GameDataManager.instance.ToggleIsWithAllies(true);
                break;
            case "DISABLEALLIES":
                GameDataManager.instance.ToggleIsWithAllies(false);
                break;
            case "DISABLESPAWNEDALLIES":
                var battleManager = FindObjectOfType<BattleManager>();
                if (battleManager)
                {
                    battleManager.DisableSpawnedAllies();
                }
                break;
            // Enables the enemy's interactable if an enemy exists, then activates every listed
            // dialogue event trigger object.
            case "CREATORINTERACTABLES":
                var enemyBase = FindObjectOfType<EnemyBase>();
                if (enemyBase)
                {
                    enemyBase.EnableInteractable();
                }
                foreach (DialogueEventObject eventObject in dialogueEventTriggerObjects)
                {
                    eventObject.gameObject.SetActive(true);
                }
                break;
            case "ENABLETOBECONTINUED":
                toBeContinuedImage.SetActive(true);
                break;
            case "DISABLETOBECONTINUED":
                toBeContinuedImage.SetActive(false);
                break;
            // Achievement 19 is withheld when assistUsed is set; every other id unlocks
            // unconditionally.
            case "UNLOCKACHIEVEMENT":
                if (!(int.Parse(metadata) == 19 && GameDataManager.instance.assistUsed))
                {
                    AchievementManager.instance.UnlockAchievement(int.Parse(metadata));
                }
                break;
            // The notification only shows the first time; EnableBossRushMode is called every time
            // the command arrives.
            case "UNLOCKBOSSRUSH":
                if (!GameDataManager.instance.bossRushEnabled)
                {
                    EventNotifierManager.instance.StartNotify("Boss Rush Mode Unlocked!");
                }
                GameDataManager.instance.EnableBossRushMode();
                break;
        }
    }

    /// <summary>
    /// Picks the label text for a speaker from Dialoguer global float 0, the current boss, the
    /// current cutscene index and some global booleans. "Guill" always becomes "Gil". Other names
    /// pass through unchanged unless a rule matches. For example, with float 0 at 3, boss SandWorm
    /// and boolean 160 false, "Lord Snicklefritz" becomes "Rabbit Dude".
    /// </summary>
    string ProcessName(string nameInput)
    {
        if (nameInput == "Guill")
        {
            return "Gil";
        }

        // The float is compared exactly with 1, 2, 3 and 0. Any other value, such as 4, returns
        // the name unchanged.
        if(Dialoguer.GetGlobalFloat(0) == 1)
        {
            if(nameInput == "Hooded Girl" || nameInput == "Fain")
            {
                return "Faindrel";
            }else if(nameInput == "Lionel" && Dialoguer.GetGlobalBoolean(59) == false)
            {
                return "Armored Guy";
            }

            return nameInput;
        }
        else if (Dialoguer.GetGlobalFloat(0) == 2)
        {
            if(GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Golem && nameInput == "???")
            {
                return nameInput = "Lord Snicklefritz";
            }else if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Reaper && nameInput == "???")
            {
                return nameInput = "Lord Snicklefritz";
            }

            return nameInput;
        }
        else if (Dialoguer.GetGlobalFloat(0) == 3)
        {
            if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.SandWorm && nameInput == "Lord Snicklefritz")
            {
                if(Dialoguer.GetGlobalBoolean(160) == false)
                {
                    return nameInput = "Rabbit Dude";
                }
                else
                {
                    return nameInput = "Sneakerpits";
                }
                
            }else if(GameDataManager.instance.currentBoss == GameDataManager.BOSSES.SandWorm && nameInput == "???" && currentCutsceneIndex == 6)
            {
                return "\"Dark Echo\"";
            }else if(GameDataManager.instance.currentBoss == GameDataManager.BOSSES.SandWorm && nameInput == "Red Scarfed Man")
            {
                return "\"Dark Echo\"";
            }else if(GameDataManager.instance.currentBoss == GameDataManager.BOSSES.SandWorm && nameInput == "Faindrel" && Dialoguer.GetGlobalBoolean(210) == false)
            {
                return "Sleeping Girl";
            }else if(GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Mushroom && nameInput == "Lord Snicklefritz" && currentCutsceneIndex == 7)
            {
                return "Rabbit Dude";
            }
            return nameInput;
        }
        else if (Dialoguer.GetGlobalFloat(0) == 0)
        {
            if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Golem && nameInput == "???")
            {
                if(Dialoguer.GetGlobalBoolean(215) == true)
                {
                    return "Lord Snicklefritz";
                }
                else
                {
                    return "???";
                }
            }
            return nameInput;
        }

        return nameInput;
    }
    #region DIALOGUE
    /// <summary>
    /// DialogueNotifierTimer reads currentlyPlayingDialogue only after a one-second delay, so
    /// assigning it after the start call does not affect that check.
    /// </summary>
    public void StartDialogue(int dialogueIndex){
        Dialoguer.StartDialogue(dialogueIndex);
        currentlyPlayingDialogue = dialogueIndex;
    
    }

    public void ContinueDialogue(){
        Dialoguer.ContinueDialogue();
    }

    /// <summary>
    /// Exits every active actor and clears the backdrop and name labels before telling Dialoguer to
    /// end. The subtitle is cleared afterwards.
    /// </summary>
    public void EndDialogue(){
        ExitAllActors();
        if(blackBGActive)
        {
            blackBGActive = false;
            blackBGDoTweenInstance.DORestartById("FADEOUT");
        }
        leftNameDoTweenInstance.DORestartById("CLEAR");
        rightNameDotWeenInstance.DORestartById("CLEAR");
        
        Dialoguer.EndDialogue();

        subtitleTextDoTweenInstance.DORestartById("CLEAR");
    }

    /// <summary>
    /// Only records the index and plays a sound; nothing is sent to Dialoguer until
    /// ContinueDialogueWithChoice.
    /// </summary>
    public void SelectChoice(int index){
        selectedChoice = index;
        AudioManager.instance.PlayRoundRobinSFX(3);
    }

    /// <summary>
    /// Sends the recorded choice and lifts the choice block. The choice buttons and panel are not
    /// hidden here.
    /// </summary>
    public void ContinueDialogueWithChoice(){
        Dialoguer.ContinueDialogue(selectedChoice);
        isChoiceOpen = false;
    }

    /// <summary>
    /// Apart from the unmatched-speaker branch, this is the only place in this class that sets
    /// textHasBeenDisplayed. Any line therefore stays on screen until this is called.
    /// </summary>
    public void OnSubtitleDisplayed()
    {
        textHasBeenDisplayed = true;
    }

    public void RemoveBlackBG()
    {
        if (blackBGActive)
        {
            blackBGActive = false;
            blackBGDoTweenInstance.DORestartById("FADEOUT");
        }
        leftNameDoTweenInstance.DORestartById("CLEAR");
        rightNameDotWeenInstance.DORestartById("CLEAR");
    }
    

    /// <summary>
    /// Waits in real time, so the swap keeps its timing while fast-forward changes the time scale.
    /// </summary>
    IEnumerator CorSwitchSubtitleTextAfterDelay(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        subtitleText.text = _subtitleText;
    }

    /// <summary>
    /// Removes every entry whose actorName matches, not only the first.
    /// </summary>
    public void RemoveActorFromActiveList(string actorToRemove)
    {
        activeActorsList.RemoveAll(actor => actor.actorName == actorToRemove);
    }
    #endregion
    #region INTERNALS

    void DisplayText(){
        currentDialogueActor.currentDialogueBox.SetText(_text);
        currentDialogueActor.currentDialogueBox.OpenDialogue();
    }
 
    /// <summary>
    /// Finds the prefab in actors by name, reuses a live instance of the same name or instantiates
    /// one, and places it in the LEFT or RIGHT slot. The "Creator" actor goes into actor4Pos or
    /// actor3Pos instead. The name label shows the raw actorName, not ProcessName's version.
    /// </summary>
    void ActorEnter(string actorName, string position)
    {
        foreach (DialogueActor actor in actors)
        {
            if (actor.actorName == actorName)
            {
                GameObject obj = null;
                DialogueActor newActor = null;
                foreach(DialogueActor activeActor in activeActorsList)
                {
                    if (actorName == activeActor.actorName)
                    {
                        obj = activeActor.gameObject;
                        newActor = activeActor;
                    }
                }

                if (obj == null)
                {
                    // Instantiated only when no active actor has this name; otherwise the existing
                    // instance is moved and shown again.
                    obj = Instantiate(actor.gameObject);
                    newActor = obj.GetComponent<DialogueActor>();
                }

                // A position other than LEFT or RIGHT leaves the current side actors and labels
                // unchanged, but the instance is still activated and added below.
                if (position == "LEFT")
                {
                    currentLeftActor = newActor;
                    if(newActor.actorName == "Creator")
                    {
                        obj.transform.parent = actor4Pos;
                    }
                    else
                    {
                        obj.transform.parent = leftActorPosition;
                    }
                    
                    newActor.SetPosition(DialogueActor.ACTORPOSITIONS.LEFT);

                    leftNameText.text = actorName;
                    leftNameText.color = newActor.nameTextColor;
                    leftNameDoTweenInstance.DORestartById("INTROMOVE");
                }
                else if(position == "RIGHT")
                {
                    currentRightActor = newActor;
                    if(newActor.actorName == "Creator")
                    {
                        obj.transform.parent = actor3Pos;
                    }
                    else
                    {
                        obj.transform.parent = rightActorPosition;
                    }
                    
                    newActor.SetPosition(DialogueActor.ACTORPOSITIONS.RIGHT);
                    rightNameText.color = newActor.nameTextColor;
                    rightNameText.text = actorName;
                    rightNameDotWeenInstance.DORestartById("INTROMOVE");
                }

                if (!newActor.currentDialogueBox.isInitialized)
                {
                    newActor.currentDialogueBox.Initialize();
                }

                // Reparenting through transform.parent keeps the world transform, so the local
                // scale is reset to fit the new slot.
                obj.transform.localScale = Vector3.one;

                obj.SetActive(true);
                // Added on every call, even when an existing instance was reused, so re-entering
                // an actor adds it to the list again.
                activeActorsList.Add(newActor);
            }
        }
    }

    /// <summary>
    /// Forces the backdrop tween to its end before fading it out, then exits each active actor with
    /// the given name and slides out the name label for that actor's side. Actors stay in
    /// activeActorsList; RemoveActorFromActiveList removes them separately.
    /// </summary>
    void ActorExit(string actorName)
    {
        if (blackBGActive)
        {
            blackBGActive = false;
            blackBGDoTweenInstance.DOComplete();
            blackBGDoTweenInstance.DORestartById("FADEOUT");
        }
        foreach (DialogueActor actor in activeActorsList)
        {
            if(actor.actorName == actorName)
            {
                actor.ExitActor();
                if(activeActorsList.Count <= 0)
                {
                    if (blackBGActive)
                    {
                        blackBGActive = false;
                        blackBGDoTweenInstance.DORestartById("FADEOUT");
                    }
                }
                if(actor.currentPosition == DialogueActor.ACTORPOSITIONS.LEFT)
                {
                    leftNameDoTweenInstance.DORestartById("MOVEOUT");
                }
                else if(actor.currentPosition == DialogueActor.ACTORPOSITIONS.RIGHT)
                {
                    rightNameDotWeenInstance.DORestartById("MOVEOUT");
                }
                
            }
        }
    }

    /// <summary>
    /// Both name labels slide out even when only one side was in use.
    /// </summary>
    void ExitAllActors()
    {
        foreach (DialogueActor actor in activeActorsList)
        {
            actor.ExitActor();
        }
        leftNameDoTweenInstance.DORestartById("MOVEOUT");
        rightNameDotWeenInstance.DORestartById("MOVEOUT");
    }

    /// <summary>
    /// The "DarkestEcho" actor has its own expression path that handles only "normal" and "frown".
    /// For every other actor, unknown names leave the expression unchanged.
    /// </summary>
    void ChangeExpression(string newExpression)
    {
        if(currentDialogueActor.actorName == "DarkestEcho")
        {
            ChangeDarkestEchoExpressions(newExpression);
            return;
        }
        switch (newExpression){
            case "normal":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.NORMAL);
                break;
            case "frown":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.FROWN);
                break;
            case "proud":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.PROUD);
                break;
            case "worried":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.WORRIED);
                break;
            case "pain":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.PAIN);
                break;
            case "sad":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.SAD);
                break;
            case "indifferent":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.INDIFFERENT);
                break;
            case "proudlaugh":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.PROUDLAUGH);
                break;
            case "smirk":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.SMIRK);
                break;
            case "grin":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.GRIN);
                break;
            case "laugh":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.LAUGH);
                break;
            case "intrigued":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.INTRIGUED);
                break;
            case "smug":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.SMUG);
                break;
            case "doubt":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.DOUBT);
                break;
            case "scared":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.SCARED);
                break;
            case "mad":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.MAD);
                break;
            case "weak":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.WEAK);
                break;
            case "down":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.DOWN);
                break;
            case "shame":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.SHAME);
                break;
            case "happy":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.HAPPY);
                break;
            case "happylaugh":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.HAPPYLAUGH);
                break;
            case "normalclosed":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.NORMALCLOSED);
                break;
            case "evilgrin":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.EVILGRIN);
                break;
            case "evillaugh":
                currentDialogueActor.SetExpression(DialogueActor.ACTOREXPRESSIONS.EVILLAUGH);
                break;
        }
    }

    void ChangeDarkestEchoExpressions(string newExpression)
    {
        switch (newExpression)
        {
            case "normal":
                currentDialogueActor.SetDarkestEchoExpressions(DialogueActor.ACTOREXPRESSIONS.NORMAL);
                break;
            case "frown":
                currentDialogueActor.SetDarkestEchoExpressions(DialogueActor.ACTOREXPRESSIONS.FROWN);
                break;
        }
    }

    /// <summary>
    /// Starts a dialogue without recording its index, unlike StartDialogue.
    /// </summary>
    public void PlayDialogue(int dialogueIndex){
         Dialoguer.StartDialogue(dialogueIndex);
          Debug.Log("Playing Dialogue "+ dialogueIndex);
    }

    /// <summary>
    /// LEFT or RIGHT closes that side's box. Any other value closes whichever side actors exist. A
    /// visible subtitle is faded out either way, but the dialogue is not continued, unlike
    /// CloseDialogues.
    /// </summary>
    void CloseDialogue(string pos)
    {
        if(pos == "LEFT")
        {
            currentLeftActor.currentDialogueBox.CloseDialogue();
        }
        else if(pos == "RIGHT")
        {
            currentRightActor.currentDialogueBox.CloseDialogue();
        }
        else
        {
            if (currentLeftActor)
            {
                currentLeftActor.currentDialogueBox.CloseDialogue();
            }
            if (currentRightActor)
            {
                currentRightActor.currentDialogueBox.CloseDialogue();
            }
        }

        if (lastDialogueIsSubtitle)
        {
            if (!subtitleFadedOut)
            {
                subtitleTextDoTweenInstance.DORestartById("FADEOUT");
                subtitleFadedOut = true;
            }
        }


    }

    /// <summary>
    /// Advances the conversation. It closes the last speaker's box and fades the subtitle, then
    /// calls ContinueDialogue unless a choice is open, because the choice path continues through
    /// ContinueDialogueWithChoice.
    /// </summary>
    void CloseDialogues(){
        if (lastDialogueActor)
        {
            lastDialogueActor.currentDialogueBox.CloseDialogue();
        }

        // Read before continuing: the next line sets the flag for itself.
        if (lastDialogueIsSubtitle)
        {
            // lastDialogueIsSubtitle and subtitleFadedOut are left unchanged here; OnTextPhase
            // resets them for the next line.
            subtitleTextDoTweenInstance.DORestartById("FADEOUT");
        }

        if (!isChoiceOpen)
        {
            ContinueDialogue();
        }


    }

   
    /// <summary>
    /// Called from Controls on key input. Resetting the flag before closing means the next advance
    /// waits for the new line's text to be displayed.
    /// </summary>
    void NextDialogue()
    {

        if (textHasBeenDisplayed)
        {
            textHasBeenDisplayed = false;
            CloseDialogues();
        }
    }

    /// <summary>
    /// Finds the camera controller on first use. If several characters carry the name, the last
    /// match wins. The camera's FOV changes from 78 to the requested value, and hasFocused is set
    /// so EndFocus can undo it.
    /// </summary>
    void FocusCharacter(string charName, float newFOV)
    {
        if(cameraController == null)
        {
            cameraController = FindObjectOfType<CameraController>();
        }
        Transform charToGoTo = null;
        bool charIsFound = false;
        foreach (DialogueCharacter dialogueChar in dialogueCharacters)
        {
            foreach (string name in dialogueChar.names)
            {
                if(name == charName)
                {
                    charIsFound = true;
                    charToGoTo = dialogueChar.transform;
                    Debug.Log("Focusing on: " + name);
                }
            }
        }

        if (charIsFound)
        {
            
            cameraController.isFocusing = true;
            cameraController.targetTransofrm = charToGoTo;
            cameraController.StartChangeFOV(78, newFOV, 1f);
            
            hasFocused = true;
           
        }
    }

    /// <summary>
    /// Like FocusCharacter but leaves the FOV alone. It does not look up the camera controller, so
    /// cameraController has to be set already.
    /// </summary>
    public void ChangeCameraTarget(string charName)
    {
        Transform charToGoTo = null;
        bool charIsFound = false;
        foreach (DialogueCharacter dialogueChar in dialogueCharacters)
        {
            foreach (string name in dialogueChar.names)
            {
                if (name == charName)
                {
                    charIsFound = true;
                    charToGoTo = dialogueChar.transform;
                }
            }
        }

        if (charIsFound)
        {
            
            cameraController.isFocusing = true;
            cameraController.targetTransofrm = charToGoTo;
            hasFocused = true;

        }
    }

    /// <summary>
    /// Starts the FOV change from the camera's current FOV rather than from a fixed value.
    /// </summary>
    void AdjustFOV(int newFOV)
    {
        cameraController.StartChangeFOV(cameraController.gameCamera.fieldOfView, newFOV, 1f);
    }

    /// <summary>
    /// Returns the FOV from 44 to 78 and stops focusing, even when the focus used a different FOV.
    /// </summary>
    void EndFocus()
    {
        if (!hasFocused)
        {
            return;
        }
        cameraController.StartChangeFOV(44, 78, 1);
        cameraController.isFocusing = false;
        hasFocused = false;
    }

    /// <summary>
    /// Plays one of the TimelineManager's playables from startTime and records its index for
    /// ProcessName. A null slot logs an error instead, and a scene without a TimelineManager does
    /// nothing.
    /// </summary>
    void StartCutscene(int timelineManagerIndex, float startTime)
    {
        var cutsceneHolder = FindObjectOfType<TimelineManager>();
        if (cutsceneHolder)
        {
            if (cutsceneHolder.playables[timelineManagerIndex])
            {

                currentCutsceneIndex = timelineManagerIndex;
                cutsceneHolder.playables[timelineManagerIndex].time = startTime;
                cutsceneHolder.playables[timelineManagerIndex].Play();
                if (cameraController)
                {
                    cameraController.CutsceneMode(true);
                }
            }
            else
            {
                Debug.LogError("Playable under index " + timelineManagerIndex + " doesn't exist!");
            }
        }
    }

    /// <summary>
    /// Ends fast-forward and intro-skip handling and restores normal time. It is called by OnEnded
    /// and Endcutscene.
    /// </summary>
    void StopCutscene()
    {
        isCutscene = false;
        skipTimeTimer = 0;
        if (TimeManager.instance)
        {
            TimeManager.instance.NormalTime();
        }
    }

    void PauseCutscene(int timelineManagerIndex)
    {
        var cutsceneHolder = FindObjectOfType<TimelineManager>();
        if (cutsceneHolder)
        {
            if (cutsceneHolder.playables[timelineManagerIndex])
            {
                cutsceneHolder.playables[timelineManagerIndex].Pause();
            }
            else
            {
                Debug.LogError("Playable under index " + timelineManagerIndex + " doesn't exist!");
            }
        }
    }

    void ResumeCutscene(int timelineManagerIndex)
    {
        var cutsceneHolder = FindObjectOfType<TimelineManager>();
        if (cutsceneHolder)
        {
            if (cutsceneHolder.playables[timelineManagerIndex])
            {
                cutsceneHolder.playables[timelineManagerIndex].Resume();
            }
            else
            {
                Debug.LogError("Playable under index " + timelineManagerIndex + " doesn't exist!");
            }
        }
    }

    /// <summary>
    /// The index is reset to 99 only when a TimelineManager exists, but fast-forward is stopped in
    /// every case.
    /// </summary>
    void Endcutscene(int timelineManagerIndex)
    {
        var cutsceneHolder = FindObjectOfType<TimelineManager>();
        if (cutsceneHolder)
        {
            if (cutsceneHolder.playables[timelineManagerIndex])
            {
                cutsceneHolder.playables[timelineManagerIndex].Stop();
            }
            else
            {
                Debug.LogError("Playable under index " + timelineManagerIndex + " doesn't exist!");
            }
            currentCutsceneIndex = 99;
        }
        StopCutscene();
        
    }

    /// <summary>
    /// Sets the active state of every cutscene object with the given objectID. A null entry ends
    /// the search, so objects listed after it are not reached.
    /// </summary>
    public void ToggleCutsceneObject(string metadata, bool isEnabled)
    {
        foreach( CutsceneObject obj in cutsceneObjects)
        {
            if(obj == null)
            {
                return;
            }
            if(obj.objectID == metadata)
            {
                if (isEnabled)
                {
                    obj.gameObject.SetActive(true);
                }
                else
                {
                    obj.gameObject.SetActive(false);
                }
                Debug.Log("Cutscene Object " + metadata + " was found.");
            }
        }
    }

    /// <summary>
    /// Waits in scaled time, so fast-forward shortens the delay.
    /// </summary>
    IEnumerator CorToggleCutsceneObjectOnDelay(float delay, string metadata, bool isEnabled)
    {
        yield return new WaitForSeconds(delay);
        ToggleCutsceneObject(metadata, isEnabled);
    }

    /// <summary>
    /// Uses the DOTweenAnimation on the object itself, or else the first one among its children. As
    /// in ToggleCutsceneObject, a null entry ends the search.
    /// </summary>
    void PlayCutsceneDoTweenAnimation(string cutsceneID, string doTweenID, bool restartAll)
    {
        foreach (CutsceneObject obj in cutsceneObjects)
        {
            if(obj == null)
            {
                return;
            }
            if(obj.objectID == cutsceneID)
            {
                var doTweenInstance = obj.GetComponent<DOTweenAnimation>();
                if (!doTweenInstance)
                {
                    doTweenInstance = obj.GetComponentInChildren<DOTweenAnimation>();
                }
                if (doTweenInstance)
                {
                    if (restartAll)
                    {
                        doTweenInstance.DORestartAllById(doTweenID);
                    }
                    else
                    {
                        doTweenInstance.DORestartById(doTweenID);
                    }
                    Debug.Log("Playing DoTweenAnim " + doTweenID + " from object: " + cutsceneID);
                }
                else
                {
                    Debug.LogError("Unable to find DoTweenAnimObject");
                }
            }
        }
    }

    /// <summary>
    /// Sets or resets the trigger on every Transform tagged CutsceneAnimator under each matching
    /// object. GetComponentsInChildren skips inactive children by default, so animators on inactive
    /// children are left alone.
    /// </summary>
    void SetCutsceneObjectAnimation(string objectName, string AnimationTrigger, bool isReset)
    {
        foreach (CutsceneObject obj in cutsceneObjects)
        {
            if(obj.objectID == objectName)
            {
                Transform[] animators = obj.GetComponentsInChildren<Transform>();
                foreach (Transform animator in animators)
                {
                    if(animator.tag == "CutsceneAnimator")
                    {
                        Animator _anim = animator.GetComponent<Animator>();
                        if (!isReset)
                        {
                            _anim.SetTrigger(AnimationTrigger);
                        }
                        else
                        {
                            _anim.ResetTrigger(AnimationTrigger);
                        }
                        
                    }
                }
            }
        }
    }

    /// <summary>
    /// Normal time, music pitch and video speed are restored before the fade coroutine starts, so
    /// fast-forward does not shorten the wait or carry into the loaded level.
    /// </summary>
    void ChangeLevel(string levelName)
    {
        AudioManager.instance.StopAmbientMusic();
        if (TimeManager.instance)
        {
            TimeManager.instance.NormalTime();
            AudioManager.instance.musicSource.pitch = 1;
        }
        if (currentMovieManager)
        {
            currentMovieManager.videoPlayer.playbackSpeed = 1;
            currentMovieManager.videoAudioSource.pitch = 1;
        }
        StartCoroutine(CorChangeLevel(levelName));
    }

    /// <summary>
    /// Several names map to one boss: "Archer" and "Faindrel" to ArcherEnemy, "Mage" and
    /// "Snicklefritz" to MageEnemy. An unknown name leaves currentBoss unchanged.
    /// </summary>
    public void ChangeCurrentEnemy(string enemyName)
    {
        switch (enemyName)
        {
            case "Wolf":
                GameDataManager.instance.currentBoss = GameDataManager.BOSSES.Wolf;
                break;
            case "SlimeKing":
                GameDataManager.instance.currentBoss = GameDataManager.BOSSES.SlimeKing;
                break;
            case "Minotaur":
                GameDataManager.instance.currentBoss = GameDataManager.BOSSES.Minotaur;
                break;
            case "Reaper":
                GameDataManager.instance.currentBoss = GameDataManager.BOSSES.Reaper;
                break;
            case "Golem":
                GameDataManager.instance.currentBoss = GameDataManager.BOSSES.Golem;
                break;
            case "SandWorm":
                GameDataManager.instance.currentBoss = GameDataManager.BOSSES.SandWorm;
                break;
            case "Goblin":
                GameDataManager.instance.currentBoss = GameDataManager.BOSSES.Goblin;
                break;
            case "Mushroom":
                GameDataManager.instance.currentBoss = GameDataManager.BOSSES.Mushroom;
                break;
            case "Samurai":
                GameDataManager.instance.currentBoss = GameDataManager.BOSSES.Samurai;
                break;
            case "Angel":
                GameDataManager.instance.currentBoss = GameDataManager.BOSSES.Angel;
                break;
            case "Overlord":
                GameDataManager.instance.currentBoss = GameDataManager.BOSSES.Overlord;
                break;
            case "Archer":
            case "Faindrel":
                GameDataManager.instance.currentBoss = GameDataManager.BOSSES.ArcherEnemy;
                break;
            case "Paladin":
                GameDataManager.instance.currentBoss = GameDataManager.BOSSES.PaladinEnemy;
                break;
            case "Mage":
            case "Snicklefritz":
                GameDataManager.instance.currentBoss = GameDataManager.BOSSES.MageEnemy;
                break;
            case "Assassin":
                GameDataManager.instance.currentBoss = GameDataManager.BOSSES.AssassinEnemy;
                break;
            case "Merchant":
                GameDataManager.instance.currentBoss = GameDataManager.BOSSES.MerchantEnemy;
                break;
            case "Creator":
                GameDataManager.instance.currentBoss = GameDataManager.BOSSES.Creator;
                break;
            case "DarkestEcho":
                GameDataManager.instance.currentBoss = GameDataManager.BOSSES.DarkestEcho;
                break;
        }
    }

    /// <summary>
    /// "black" and "white" use the built-in colors and "red" uses colors[0]; any other name leaves
    /// the fade color unchanged.
    /// </summary>
    public void ChangeFadeColor(string colorName)
    {
        switch (colorName)
        {
            case "black":
                FadeController.instance.ChangeColor(Color.black);
                break;
            case "white":
                FadeController.instance.ChangeColor(Color.white);
                break;
            case "red":
                FadeController.instance.ChangeColor(colors[0]);
                break;
        }
    }

    /// <summary>
    /// Holds the player and zeroes horizontal velocity but keeps vertical velocity, so a player in
    /// the air keeps falling. The walking animation is also turned off.
    /// </summary>
    public void StopPlayerMovement()
    {
        if (!playerControl)
        {
            playerControl = FindObjectOfType<PlayerControl>();
        }
        if (playerControl)
        {
            playerControl.isOnHold = true;
            playerControl.MoveOnInput("default");
            playerControl.myRigidbody2D.velocity = new Vector2(0, playerControl.myRigidbody2D.velocity.y);
            playerControl.myAnimator.SetBool("IsWalking", false);
        }
    }

    /// <summary>
    /// The last MaterialManipulator whose ID matches is used. The type is compared
    /// case-insensitively, and the variable name is passed as written.
    /// </summary>
    void MaterialManipulator(string ID, string type, string varName, string metaValue)
    {
        MaterialManipulator[] mats = FindObjectsOfType<MaterialManipulator>();
        MaterialManipulator mat = new MaterialManipulator();
        foreach(MaterialManipulator mMat in mats)
        {
            if(mMat.ID == ID)
            {
                mat = mMat;
            }
        }

        type = type.ToUpper();
        switch (type)
        {
            case "ONETOZERO":
                mat.FloatOneToZero(varName);
                break;
            case "ZEROTOONE":
                mat.FloatZeroToOne(varName);
                break;
            case "SETFLOAT":
                mat.SetMaterialFloat(varName, float.Parse(metaValue));
                break;
        }
    }

    /// <summary>
    /// Unlike MaterialManipulator, this takes the first CharacterFader whose ID matches. The action
    /// is compared case-insensitively.
    /// </summary>
    void CharacterFader(string charID, string message, float metaValue)
    {
        CharacterFader[] fromFaders = FindObjectsOfType<CharacterFader>();
        CharacterFader fromFader = new CharacterFader();

        foreach(CharacterFader fader in fromFaders)
        {
            if(fader.ID == charID)
            {
                fromFader = fader;
                break;
            }
        }

        message = message.ToUpper();

        switch (message)
        {
            case "FADEIN":
                fromFader.FadeInSprites();
                break;
            case "FADEOUT":
                fromFader.FadeOutSprites();
                break;
            case "SETALPHA":
                fromFader.SetFadeCharacterAlpha(metaValue);
                break;
        }
    }

    /// <summary>
    /// Deactivates the first EnemyBase found, if the scene has one.
    /// </summary>
    void DisableEnemyObject()
    {
        if (FindObjectOfType<EnemyBase>())
        {
            FindObjectOfType<EnemyBase>().gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only "normal" and "malice" change the profile; other names and scenes without a
    /// PostProcessManager do nothing.
    /// </summary>
    void ChangePostProcessingProfile(string newProfile)
    {
        var ppm = FindObjectOfType<PostProcessManager>();
        if (ppm)
        {
            switch (newProfile)
            {
                case "normal":
                    ppm.ChangePostProcessBehaviour(PostProcessManager.POSTPROCESS_PROFILES.NORMAL);
                    break;
                case "malice":
                    ppm.ChangePostProcessBehaviour(PostProcessManager.POSTPROCESS_PROFILES.MALICE);
                    break;
            }
        }
    }

    void PlayMusic(int musicIndex)
    {
        AudioManager.instance.PlayMusic(musicIndex);
    }

    void ChangeMusic(int musicIndex)
    {
        AudioManager.instance.ChangeMusic(musicIndex);
    }

    void StopMusic()
    {
        AudioManager.instance.musicSource.Stop();
    }

    void SwitchMusic(int newMusicIndex)
    {
        AudioManager.instance.SwitchMusic(newMusicIndex);
    }

    void FadeInMusic()
    {
        AudioManager.instance.FadeInMusic();
    }

    void FadeOutMusic()
    {
        AudioManager.instance.FadeoutMusic();
    }

    void PlayAmbient(int index)
    {
        AudioManager.instance.PlayAmbientMusic(index);
    }

    void ChangeAmbient(int index)
    {
        AudioManager.instance.ChangeAmbient(index);
    }

    void StopAmbient()
    {
        AudioManager.instance.StopAmbientMusic();
    }

    void SwitchAmbient(int index)
    {
        AudioManager.instance.SwitchAmbient(index);
    }

    void FadeinAmbient()
    {
        AudioManager.instance.FadeInAmbient();
    }

    void FadeOutAmbient()
    {
        AudioManager.instance.FadeOutAmbient();
    }

    /// <summary>
    /// Waits in real time, then finds the CameraShaker on first use and runs the named shake.
    /// Unknown shake names and scenes without a shaker do nothing.
    /// </summary>
    IEnumerator CorStartShakeAfterDelay(string shakeType, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        if (!cameraShaker)
        {
            cameraShaker = FindObjectOfType<CameraShaker>();
        }
        if (cameraShaker)
        {
            switch (shakeType)
            {
                case "STRONGSHAKE":
                    cameraShaker.StrongShake();
                    break;
                case "WEAKSHAKE":
                    cameraShaker.WeakShake();
                    break;
                case "LIGHTSHAKE":
                    cameraShaker.LightShake();
                    break;
                case "MEDIUMSHAKE":
                    cameraShaker.MediumShake();
                    break;
                case "CONTINUOUSSHAKE":
                    cameraShaker.ContinousShake();
                    break;
                case "STOPSHAKING":
                    cameraShaker.StopShaking();
                    break;
                case "OGNIMUSSHAKE":
                    cameraShaker.OgnimusTalk();
                    break;
            }
        }
    }

    /// <summary>
    /// Fades before loading. In story mode with global boolean 196 set, a boss other than Wolf or
    /// Creator, and the Assassin character, it uses the short fade and 1 s. Any other case uses the
    /// long fade and 2 s. The wait is in scaled time, which ChangeLevel has already set back to
    /// normal.
    /// </summary>
    IEnumerator CorChangeLevel(string levelName)
    {
        if (levelName == "MainMenu")
        {
            FadeController.instance.ChangeColor(Color.black);
        }
        if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.STORY && Dialoguer.GetGlobalBoolean(196) == true && GameDataManager.instance.currentBoss != GameDataManager.BOSSES.Wolf
            && GameDataManager.instance.currentBoss != GameDataManager.BOSSES.Creator && GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Assassin)
        {
            FadeController.instance.ShortFadeIn();
            yield return new WaitForSeconds(1);
        }
        else
        {
            FadeController.instance.LongFadeIn();
            yield return new WaitForSeconds(2);
        }

        LevelLoader.instance.LoadLevel(levelName);
    }

    IEnumerator CorDisableFocusingAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        cameraController.isFocusing = false;
    }

    IEnumerator CorOpenDialogue(DialogueActor curActor)
    {
        yield return new WaitForSeconds(0.3f);
        curActor.currentDialogueBox.OpenDialogue();
    }

    /// <summary>
    /// Ends the dialogue and music, fades for 5 seconds of scaled time, then loads the character's
    /// first level through ChangeLevel. lastLevelLoaded is saved right after ChangeLevel starts its
    /// own fade, before the load runs.
    /// </summary>
    IEnumerator CorSkipIntro()
    {
        EndDialogue();
        StopMusic();
        FadeController.instance.LongFadeIn();
        yield return new WaitForSeconds(5);
        if (TimeManager.instance)
        {
            TimeManager.instance.NormalTime();
            AudioManager.instance.musicSource.pitch = 1;
        }
        // Archer goes to "Fain_CG_Scene1" and Mage to "Fritz_CG_Scene1". Paladin, Assassin and any
        // other character go to "Tutorial".
        string nextLevel = "Tutorial";
        if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Paladin)
        {
            nextLevel = "Tutorial";
        }else if(GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
        {
            nextLevel = "Fain_CG_Scene1";

        }else if(GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Mage)
        {
            nextLevel = "Fritz_CG_Scene1";
        }
        else if(GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Assassin)
        {
            nextLevel = "Tutorial";
        }
        ChangeLevel(nextLevel);

        GameDataManager.instance.lastLevelLoaded = nextLevel;
        GameDataManager.instance.SaveGame();

    }
    #endregion
}
