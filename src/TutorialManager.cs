/*
 * Sets up and runs the tutorial scene. Start loads the current character's scene additively, sets
 * the input manager's flags for tutorial mode and subscribes to controller-setting changes. Update
 * then polls for the player, the battle HUD and the camera. Once all three exist, it places the
 * player, wires the HUD and camera, shows the character's action panel and calls FadeOut.
 * RefreshButtons redraws the controller and keyboard hint graphics from the current InControl
 * bindings, both at start and whenever those settings change.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Where the player is placed once Update finds it.
    /// </summary>
    public Transform playerStartPosition;
    public GameObject paladinActionsPanel;
    public GameObject archerActionsPanel;
    public GameObject mageActionsPanel;
    public GameObject assassinActionsPanel;
    public GameObject controlsObject;

    /// <summary>
    /// Each action gets two graphics. The ...1 graphic shows its first binding; the ...2 graphic
    /// shows the second and is hidden when there is no second binding.
    /// </summary>
    [Header("ButtonUIGraphics")]
    public UIButtonGraphic moveLeftButton1;
    public UIButtonGraphic moveLeftButton2;
    public UIButtonGraphic moveRightButton1;
    public UIButtonGraphic moveRightButton2;
    public UIButtonGraphic CrouchButton1;
    public UIButtonGraphic CrouchButton2;
    public UIButtonGraphic jumpButton1;
    public UIButtonGraphic jumpButton2;
    public UIButtonGraphic dodgeButton1;
    public UIButtonGraphic dodgeButton2;
    public UIButtonGraphic InteractButton1;
    public UIButtonGraphic InteractButton2;
    public UIButtonGraphic Attack1Button1;
    public UIButtonGraphic Attack1Button2;
    public UIButtonGraphic Attack2Button1;
    public UIButtonGraphic Attack2Button2;
    public UIButtonGraphic Attack3Button1;
    public UIButtonGraphic Attack3Button2;

    /// <summary>
    /// Keyboard counterparts show binding names as text rather than sprites.
    /// </summary>
    [Header("KeyboardUIGraphics")]
    [Space(10.0f)]
    public UIButtonGraphic moveLeftKeyboard1;
    public UIButtonGraphic moveLeftKeyboard2;
    public UIButtonGraphic moveRightKeyboard1;
    public UIButtonGraphic moveRightKeyboard2;
    public UIButtonGraphic CrouchKeyboard1;
    public UIButtonGraphic CrouchKeyboard2;
    public UIButtonGraphic jumpKeyboard1;
    public UIButtonGraphic jumpKeyboard2;
    public UIButtonGraphic dodgeKeyboard1;
    public UIButtonGraphic dodgeKeyboard2;
    public UIButtonGraphic InteractKeyboard1;
    public UIButtonGraphic InteractKeyboard2;
    public UIButtonGraphic Attack1Keyboard1;
    public UIButtonGraphic Attack1Keyboard2;
    public UIButtonGraphic Attack2Keyboard1;
    public UIButtonGraphic Attack2Keyboard2;
    public UIButtonGraphic Attack3Keyboard1;
    public UIButtonGraphic Attack3Keyboard2;

    /// <summary>
    /// isInitialized gates the polling in Update. doOnceOnInitialize keeps the one-time setup from
    /// repeating after all three references are found.
    /// </summary>
    private bool isInitialized;
    private bool doOnceOnInitialize;
    private PlayerControl playerControl;
    private BattleUIHandler battleHUD;
    private CameraController cameraController;

    private void Start()
    {
        Initialize();

        // Subscribed after Initialize, which has already drawn the buttons once; later
        // controller-setting changes redraw them.
        OptionsManager.instance.EvOnChangeControllerSettings += RefreshButtons;
    }

    private void OnDestroy()
    {
        // Unsubscribing keeps the options event from calling RefreshButtons on a destroyed
        // manager.
        OptionsManager.instance.EvOnChangeControllerSettings -= RefreshButtons;
    }

    private void Initialize()
    {
        // The scene name is the enum member's name, so each character's scene must be named
        // exactly like its CHARACTERS value, e.g. Archer.
        LevelLoader.instance.LoadSceneAdditive(GameDataManager.instance.currentCharacter.ToString());

        RefreshButtons();   //Resfresh UI buttons indicators

        // Clears the other mode flags and sets isInTutorial, so input handling is in tutorial mode
        // wherever the player came from.
        InputControlManager.instance.isCGScene = false;
        InputControlManager.instance.isInBattle = false;
        InputControlManager.instance.isInMainMenu = false;
        InputControlManager.instance.isLevelSelected = false;
        InputControlManager.instance.isBattleConcluded = false;
        InputControlManager.instance.isInTutorial = true;

        PauseMenuManager.instance.SetPausePopupMenu();
    }

    private void Update()
    {
        if (!isInitialized)
        {
            // Lookups repeat every frame until each reference is found. Setup therefore still
            // happens if the player, HUD or camera appear some frames after Start, for example
            // once the additive scene is in.
            if (!playerControl)
            {
                playerControl = FindObjectOfType<PlayerControl>();
            }

            if (!battleHUD)
            {
                battleHUD = FindObjectOfType<BattleUIHandler>();
            }

            if (!cameraController)
            {
                cameraController = FindObjectOfType<CameraController>();
            }

            if (playerControl && battleHUD && cameraController)
            {
                if (!doOnceOnInitialize)
                {
                    doOnceOnInitialize = true;

                    playerControl.transform.position = playerStartPosition.position;
                    playerControl.isChangingPhase = true;
                    battleHUD.playerControl = playerControl;
                    battleHUD.UpdatePlayerIcon(GameDataManager.instance.currentCharacter.ToString());
                    // Points the camera at otherTargets[0], which must exist or this throws.
                    cameraController.targetTransofrm = cameraController.otherTargets[0];

                    // The first enum value is matched by its index 0, while Archer, Mage and
                    // Assassin are matched by name. Any other value shows no panel.
                    if ((int)GameDataManager.instance.currentCharacter == 0)
                    {
                        paladinActionsPanel.SetActive(true);
                    }
                    else if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
                    {
                        archerActionsPanel.SetActive(true);
                    }
                    else if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Mage)
                    {
                        mageActionsPanel.SetActive(true);
                    }
                    else if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Assassin)
                    {
                        assassinActionsPanel.SetActive(true);
                    }
                  
                    // FadeOut runs only after the player, HUD and camera are set up.
                    FadeController.instance.FadeOut();
                }
            }
        }
    }

    /// <summary>
    /// Each line pairs one InControl action with its two hint graphics; the Up actions feed the
    /// Interact graphics.
    /// </summary>
    public void RefreshButtons()
    {
        //controller buttons
        SetButtonGraphics(InputControlManager.instance.playerControllerActions.LeftController, moveLeftButton1, moveLeftButton2);
        SetButtonGraphics(InputControlManager.instance.playerControllerActions.RightController, moveRightButton1, moveRightButton2);
        SetButtonGraphics(InputControlManager.instance.playerControllerActions.DownController, CrouchButton1, CrouchButton2);
        SetButtonGraphics(InputControlManager.instance.playerControllerActions.JumpController, jumpButton1, jumpButton2);
        SetButtonGraphics(InputControlManager.instance.playerControllerActions.DodgeController, dodgeButton1, dodgeButton2);
        SetButtonGraphics(InputControlManager.instance.playerControllerActions.UpController, InteractButton1, InteractButton2);
        SetButtonGraphics(InputControlManager.instance.playerControllerActions.Attack1Controller, Attack1Button1, Attack1Button2);
        SetButtonGraphics(InputControlManager.instance.playerControllerActions.Attack2Controller, Attack2Button1, Attack2Button2);
        SetButtonGraphics(InputControlManager.instance.playerControllerActions.Attack3Controller, Attack3Button1, Attack3Button2);

        //keyboard buttons
        SetKeyboardGraphics(InputControlManager.instance.playerControllerActions.LeftPC, moveLeftKeyboard1, moveLeftKeyboard2);
        SetKeyboardGraphics(InputControlManager.instance.playerControllerActions.RightPC, moveRightKeyboard1, moveRightKeyboard2);
        SetKeyboardGraphics(InputControlManager.instance.playerControllerActions.DownPC, CrouchKeyboard1, CrouchKeyboard2);
        SetKeyboardGraphics(InputControlManager.instance.playerControllerActions.JumpPC, jumpKeyboard1, jumpKeyboard2);
        SetKeyboardGraphics(InputControlManager.instance.playerControllerActions.DodgePC, dodgeKeyboard1, dodgeKeyboard2);
        SetKeyboardGraphics(InputControlManager.instance.playerControllerActions.UpPC, InteractKeyboard1, InteractKeyboard2);
        SetKeyboardGraphics(InputControlManager.instance.playerControllerActions.Attack1PC, Attack1Keyboard1, Attack1Keyboard2);
        SetKeyboardGraphics(InputControlManager.instance.playerControllerActions.Attack2PC, Attack2Keyboard1, Attack2Keyboard2);
        SetKeyboardGraphics(InputControlManager.instance.playerControllerActions.Attack3PC, Attack3Keyboard1, Attack3Keyboard2);
    }

    /// <summary>
    /// Shows sprites for the first two controller bindings only, so with three bindings the third
    /// is not shown. With one binding, the second graphic is hidden and the first is updated; with
    /// none, the first keeps its old sprite.
    /// </summary>
    private void SetButtonGraphics(PlayerAction pAction, UIButtonGraphic button1, UIButtonGraphic button2)
    {
        // An action with zero bindings also lands here; binding 0 is read only when it exists.
        if (pAction.Bindings.Count <= 1)
        {
            button2.gameObject.SetActive(false);
            if (pAction.Bindings.Count > 0)
                button1.SetButtonSprite(pAction.Bindings[0]);
        }
        else
        {
            button2.gameObject.SetActive(true);
            button1.SetButtonSprite(pAction.Bindings[0]);
            button2.SetButtonSprite(pAction.Bindings[1]);
        }
    }

    /// <summary>
    /// Same layout as SetButtonGraphics, but sets each keyboard graphic's text to the binding's
    /// Name. With no bindings, the second graphic is hidden and the first keeps its old text.
    /// </summary>
    private void SetKeyboardGraphics(PlayerAction PCAction, UIButtonGraphic keyboard1, UIButtonGraphic keyboard2)
    {
        if (PCAction.Bindings.Count <= 1)
        {
            keyboard2.gameObject.SetActive(false);
            if (PCAction.Bindings.Count > 0)
                keyboard1.SetText(PCAction.Bindings[0].Name);
        }
        else
        {
            keyboard2.gameObject.SetActive(true);
            keyboard1.SetText(PCAction.Bindings[0].Name);
            keyboard2.SetText(PCAction.Bindings[1].Name);
        }
    }
}
