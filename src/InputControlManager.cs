/*
 * Owns the player's input action sets and routes menu input each frame according to public state
 * flags. Update skips everything while loading, in credits or in the preloader. Otherwise it
 * toggles the controls overlay with a pause, then sends input to OnMenuActive in the main menu or
 * an open menu, and to OnMenuInactive during play. OpenMenu pauses play and opens the system popup
 * through OpenSystemMenu, and CloseOptionsWindow reverses that and resumes. Attaching a device
 * rebuilds the action sets while keeping their bindings, and detaching one during play opens the
 * menu.
 */
using UnityEngine;
using InControl;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InputControlManager : MonoBehaviour
{
    public static InputControlManager instance;
    /// <summary>
    /// Of these flags, only isMenuActive is set inside this class. The others are read here as
    /// gates, so a flag left true keeps the matching input blocked.
    /// </summary>
    public bool isInMainMenu = true;
    public bool isMenuActive;
    public bool isLoadingLevel;
    public bool isInMainMenuSuboptions;
    public bool isInTutorial;
    public bool isLevelSelected;
    public bool isInBattle;
    public bool isBattleConcluded;
    public bool isInSaveLoadSelect;
    public bool isInYesNoPrompt;
    public bool isInOptionsMenu;
    public bool isInOptionsSubmenu;
    public bool isInAssistMenu;
    public bool isRebindingKey;
    public bool isCGScene;
    public bool isInCredits;
    public bool isInPreloader;

    public GameObject gameControlTips;
    public EventSystem currentEventSystem;

    public enum INPUTSCHEME { MainMenu, LevelSelect, Battle }
    public INPUTSCHEME currentInputScheme;

    private InputDevice device;
    private MainMenuController mainMenuController;

    [HideInInspector]
    public PlayerControllerActions playerControllerActions;

    [HideInInspector]
    public PlayerNavigationActions playerNavigationActions;

    /// <summary>
    /// Whether the controls overlay is shown; while true, both menu handlers return early.
    /// </summary>
    private bool isControlerShowing;
    private bool floorSelection;

    void Awake()
    {

        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // Created with default bindings. GameDataManager later loads saved bindings into
        // playerControllerActions, so these must exist before it does.
        playerControllerActions = PlayerControllerActions.CreateWithDefaultBindings();
        playerNavigationActions = PlayerNavigationActions.CreateWithDefaultBindings();
        
        Initialize();

        InputManager.OnDeviceAttached += (InputDevice inputDevice) => OnDeviceAttatched(inputDevice.Name);
        InputManager.OnDeviceDetached += (InputDevice inputDevice) => OnDeviceDetached(inputDevice.Name);
        InputManager.OnActiveDeviceChanged += (InputDevice inputDevice) => Debug.Log("Switched: " + inputDevice.Name);
    }

    private void OnDeviceAttatched(string inputName)
    {
        Debug.Log("Attached: " + inputName);


        // Any device attach rebuilds both action sets, carrying over the bindings loaded earlier.
        string controllerBindings = playerControllerActions.Save();
        string navigationBindings = playerNavigationActions.Save();
        playerControllerActions.Destroy();
        playerNavigationActions.Destroy();
        playerControllerActions = PlayerControllerActions.CreateWithDefaultBindings();
        playerNavigationActions = PlayerNavigationActions.CreateWithDefaultBindings();
        playerControllerActions.Load(controllerBindings);
        playerNavigationActions.Load(navigationBindings);
    }

    private void OnDeviceDetached(string inputName)
    {

        Debug.Log("Detached: " + inputName);

        // Opens the menu only during play, not in the main menu, in level select, or when a menu
        // is already open.
        if (!isInMainMenu && !isLevelSelected && !isMenuActive)
        {
            OpenMenu();
        }

    }

    void Update()
    {
        // No input is handled in these states.
        if (isLoadingLevel || isInCredits || isInPreloader) return;

        if (!isInMainMenu && !isMenuActive)
        {
            // Showing the overlay pauses the game and hiding it resumes, each only when the pause
            // state has to change.
            if (!isInTutorial && playerNavigationActions.DisplayControls.WasPressed)
            {
                isControlerShowing = !isControlerShowing;

                if (isControlerShowing)
                {
                    gameControlTips.SetActive(true);

                    if (!PauseMenuManager.instance.isGamePaused)
                    {
                        PauseMenuManager.instance.PauseGame();
                    }
   
                }
                else
                {

                    gameControlTips.SetActive(false);
                    if (PauseMenuManager.instance.isGamePaused)
                    {
                        PauseMenuManager.instance.ResumeGame();
                    }
                }

            }
            
        }



        // The main menu always uses menu handling; during play, the handler depends on whether a
        // menu is open.
        if (isInMainMenu)
        {
            OnMenuActive();
        }
        else
        {

            if (isMenuActive)
            {
                OnMenuActive();
            }
            else
            {
                OnMenuInactive();
            }


        }
        
    }

    void Initialize()
    {
        

    }

    void OnMenuActive()
    {
        // Prompts, save/load select, level select, main-menu suboptions and the controls overlay
        // each stop this handler.
        if (isLevelSelected) return;
        if (isInYesNoPrompt) return;
        if (isInSaveLoadSelect) return;

        if (isInMainMenuSuboptions) return;

        if (isControlerShowing) return;
        
        // In an options submenu or the assist menu, left and right become "-" and "+" steps;
        // rebinding a key blocks the submenu steps.
        if (isInOptionsSubmenu)
        {
            if (isRebindingKey) return;
            if(playerNavigationActions.NavigateRight.WasPressed)
            {
                OptionsManager.instance.SubmenuItem("+");
            }
            else if (playerNavigationActions.NavigateLeft.WasPressed)
            {
                OptionsManager.instance.SubmenuItem("-");
            }
        }
        else if (isInAssistMenu)
        {
            if (playerNavigationActions.NavigateRight.WasPressed)
            {
                AssistManager.instance.AssistMenuItem("+");
            }
            else if (playerNavigationActions.NavigateLeft.WasPressed)
            {
                AssistManager.instance.AssistMenuItem("-");
            }
        }
        else
        {
            if (isInOptionsMenu) return;
            else
            {
                // Menu, or Cancel in the tutorial, closes the window unless the options menu is
                // open.
                if (playerNavigationActions.Menu.WasPressed || (isInTutorial && playerNavigationActions.Cancel.WasPressed))
                {
                    CloseOptionsWindow();

                    
                    if (isInMainMenu)
                    {

                        AudioManager.instance.PlayRoundRobinSFX(7);
                    }
                }
            }
        }
    }

    public void OnMenuInactive()
    {
        if (isLevelSelected) return;
        if (isBattleConcluded) return;
        if (isControlerShowing) return;
        if (DialogueManager.instance.isChoiceOpen) return;

        // Reset every frame during play, so the options and pause menus open on their return and
        // resume items.
        OptionsManager.instance.currentOptionMenu = OptionsManager.OPTIONS_MENU_ITEMS.RETURN;
        PauseMenuManager.instance.currentPauseMenu = PauseMenuManager.PAUSE_MENU_ITEMS.RESUME;

        if (playerNavigationActions.Menu.WasPressed)
        {
            // A Menu press while already paused does nothing.
            if (PauseMenuManager.instance.IsGamePaused()) return;

            OpenMenu();
        }

    }

    public void OpenSystemMenu()
    {
        // Popup 0 is the one CloseOptionsWindow closes again.
        PopUpManager.instance.OpenPopUp(0);

        // In the tutorial, the controls panel is hidden and the pause menu opened. Otherwise the
        // main menu's canvas group is made non-interactable on the title screen and interactable
        // elsewhere.
        if (isInTutorial)
        {
            TutorialManager tutorialManager = FindObjectOfType<TutorialManager>();
            tutorialManager.controlsObject.SetActive(false);
            PauseMenuManager.instance.OpenPauseMenu();
        }
        else if (isInMainMenu)
        {
            PauseMenuManager.instance.normalMainMenuCanvasGroup.interactable = false;
        }
        else
        {
            PauseMenuManager.instance.normalMainMenuCanvasGroup.interactable = true;
        }

        if (isInMainMenu)
        {
            MainMenuController mainMenuController = FindObjectOfType<MainMenuController>();
            mainMenuController.titleScreenCanvasGroup.interactable = false;
        }

        PauseMenuManager.instance.SetInBattleButton();
                
        isMenuActive = true;


    }

    public void BackFromOptionsMenu()
    {
        OptionsManager.instance.optionsMainPanel.SetActive(false);
        PauseMenuManager.instance.OpenPauseMenu();

    }

    public void CloseOptionsWindow()
    {
        PopUpManager.instance.ClosePopUp(0);
        PauseMenuManager.instance.ClosePauseMenu();
        isMenuActive = false;
        DialogueManager.instance.sleepOneFrame = true;

        LevelSelectController levelSelectController = FindObjectOfType<LevelSelectController>();
        if (levelSelectController)
        {
            levelSelectController.levelSelectControls.SetActive(true);
        }

        if (isInMainMenu)
        {


            // The controller is found once and cached in the field.
            if (mainMenuController == null)
            {
                mainMenuController = FindObjectOfType<MainMenuController>();
            }
            mainMenuController.mainMenuControlsLabel.SetActive(true);
            mainMenuController.optionsButton.Select();
            mainMenuController.titleScreenCanvasGroup.interactable = true;

        }
        else if (isInTutorial)
        {
            TutorialManager tutorialManager = FindObjectOfType<TutorialManager>();
            tutorialManager.controlsObject.SetActive(true);
        }

        // Resuming happens only during play, matching OpenMenu, which pauses only outside the main
        // menu.
        if (!isInMainMenu)
        {
            PauseMenuManager.instance.ResumeGame();
        }

    }

    public void OpenMenu()
    {
        // Pauses only during play; level select and the main menu keep running.
        if (!isInMainMenu && !isLevelSelected) PauseMenuManager.instance.PauseGame();

        LevelSelectController levelSelectController = FindObjectOfType<LevelSelectController>();
        if (levelSelectController)
        {
            // Level select controls are hidden while the menu is open and shown again by
            // CloseOptionsWindow.
            levelSelectController.levelSelectControls.SetActive(false);
        }

        PauseMenuManager.instance.ToggleAssistButton();
        OpenSystemMenu();
    }
}
