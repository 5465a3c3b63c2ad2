/*
 * Drives the main menu as a chain of panels: title screen, game mode, the story save menu,
 * character select, difficulty, then a scene load. The public methods are UI callbacks. Each one
 * toggles panel active states, updates the InputControlManager and PauseMenuManager flags that
 * record which menu is open, and plays feedback sounds by round-robin index. The chosen mode and
 * difficulty are stored in GameDataManager. Scene loads run in coroutines that fade the screen,
 * wait three seconds and then call LevelLoader. Start resets the shared flags and audio so the
 * menu opens in a known state.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour
{
    public Selectable titleScreenFirstSelected;
    public CanvasGroup titleScreenCanvasGroup;
    public GameObject mainMenuSubMenuObject;
    public Selectable mainMenuSubMenuFirstSelected;
    public Button startButton;
    public Button optionsButton;
    public GameObject mainMenuControlsLabel;

    [Space(10)]
    [Header("Save Menu")]
    public GameObject startMenuPanel;
    public Selectable startMenuPanelFirstSelected;
    public GameObject[] savemenuSelections;

    [Space(10)]
    [Header("Mode Selection")]
    public GameObject gameModePanel;
    public TextMeshProUGUI modeDescriptionText;
    public GameObject bossRushLock;
    public CanvasGroup bossRushCanvas;

    [Space(10)]
    [Header("Character Selection")]
    public GameObject characterSelectPanel;
    /// <summary>
    /// Each entry is refreshed through UpdateCharacter every time SelectGameMode is called.
    /// </summary>
    public CharacterSelectCharacter[] characterSelectCharacters;
    public GameObject characterStoryTip;

    [Space(10)]
    [Header("Difficulty Selection")]
    public GameObject difficultySelectPanel;
    public TextMeshProUGUI difficultyDescriptionText;

    [Space(10)]

    public bool storyModeEnabled;
    public bool freeModeEnabled;
    public bool bossRushModeEnabled;
    public bool arcadeModeEnabled;

    [Space(10)]
    public GameObject controlsLabel;
    public GameObject deleteLabel;

    IEnumerator fadeTitlePageCoroutine;
    private UITransitionsHandler transitionHandler;
    
    /// <summary>
    /// Sets the InputControlManager state flags so input handling treats this scene as the main
    /// menu, whatever the previous scene left set.
    /// </summary>
    void Start()
    {
        InputControlManager.instance.isInTutorial = false;
        InputControlManager.instance.isInBattle = false;
        InputControlManager.instance.isLevelSelected = false;
        InputControlManager.instance.isInMainMenu = true;
        InputControlManager.instance.isBattleConcluded = false;
        InputControlManager.instance.isInPreloader = false;
        PauseMenuManager.instance.SetPausePopupMenu();

        // The fade-out reveals the menu. Dialogue variables and game data are reset here, before
        // any menu choice reads them.
        FadeController.instance.LongFadeOut();
        MainGameController.instance.ResetDialoguerVariables();
        GameDataManager.instance.Initialize();

        AudioManager.instance.PlayAmbientMusic(0);
        AudioManager.instance.PlayMusic(22);
        DialogueManager.instance.subtitleTextDoTweenInstance.DORestartById("CLEAR");

        // Restores normal time and music pitch, which a previous scene may have changed.
        TimeManager.instance.ResumeTime();
        AudioManager.instance.musicSource.pitch = 1f;
    }

    /// <summary>
    /// Leaves the title screen for the mode panel. Boss Rush is shown at half alpha with its lock
    /// icon unless GameDataManager.bossRushEnabled is true. The dimming is only visual;
    /// SelectGameMode checks the same flag again.
    /// </summary>
    public void StartGameButton()
    {
        InputControlManager.instance.isInSaveLoadSelect = true;

        titleScreenCanvasGroup.gameObject.SetActive(false);

        if (GameDataManager.instance.bossRushEnabled)
        {
            bossRushCanvas.alpha = 1f;
            bossRushLock.SetActive(false);
        }
        else
        {
            bossRushCanvas.alpha = 0.5f;
            bossRushLock.SetActive(true);
        }

        gameModePanel.SetActive(true);

        AudioManager.instance.PlayRoundRobinSFX(3);
        AudioManager.instance.PlayRoundRobinSFX(8);
    }

    /// <summary>
    /// Returns from the save menu to mode selection and clears isSaveLoadMenuActive, which
    /// SelectGameMode and BackFromCharSelect set whenever they show the save menu.
    /// </summary>
    public void BackFromStartGame()
    {
        startMenuPanel.SetActive(false);
        gameModePanel.SetActive(true);
        PauseMenuManager.instance.isSaveLoadMenuActive = false;
        AudioManager.instance.PlayRoundRobinSFX(7);
    }

    /// <summary>
    /// Fades to black and stops both music tracks, then loads nextScene after a fixed 3 seconds of
    /// scaled time.
    /// </summary>
    IEnumerator CorStartGame (string nextScene)
    {
        DialogueManager.instance.ChangeFadeColor("black");
        FadeController.instance.FadeIn();
        AudioManager.instance.FadeoutMusic();
        AudioManager.instance.StopAmbientMusic();
        yield return new WaitForSeconds(3);
        LevelLoader.instance.LoadLevel(nextScene);
        yield return null;
    }

    public void OptionsMenuButton()
    {
        InputControlManager.instance.OpenSystemMenu();
        AudioManager.instance.PlayRoundRobinSFX(3);
    }

    public void ExitGame()
    {
        AudioManager.instance.PlayRoundRobinSFX(3);
        Application.Quit();
    }

    public void PlayRoundRobinSFX(int index)
    {
        AudioManager.instance.PlayRoundRobinSFX(index);
    }

    /// <summary>
    /// Only records the highlighted mode and its description; nothing is confirmed until
    /// SelectGameMode runs. Indices outside 0–3 change nothing, so the previous mode stays current.
    /// </summary>
    public void SetGameMode(int index)
    {
        switch(index)
        {
            case 0:
                GameDataManager.instance.currentGameMode = GameDataManager.GAMEMODES.STORY;
                modeDescriptionText.text = "Play four different storylines";
                break;
            case 1:
                GameDataManager.instance.currentGameMode = GameDataManager.GAMEMODES.ARCADE;
                modeDescriptionText.text = "Play the Tower without the tale";
                break;
            case 2:
                GameDataManager.instance.currentGameMode = GameDataManager.GAMEMODES.FREE;
                modeDescriptionText.text = "Play any unlocked level with any unlocked characters";
                break;
            case 3:
                GameDataManager.instance.currentGameMode = GameDataManager.GAMEMODES.BOSSRUSH;
                modeDescriptionText.text = "Test your might in an unlimited random boss rush mode";
                break;

        }
    }

    /// <summary>
    /// Confirms the mode stored by SetGameMode. Story opens the save menu, Free fades straight to
    /// the Level Select scene, and Arcade and Boss Rush go to character select. The mode panel is
    /// hidden only when a branch reaches its break.
    /// </summary>
    public void SelectGameMode()
    {
        // Characters are refreshed before any branch runs, even when the chosen mode is then
        // rejected.
        foreach (var characterSelect in  characterSelectCharacters)
        {
            characterSelect.UpdateCharacter();
        }

        // This confirm sound plays even if the mode is rejected below.
        AudioManager.instance.PlayRoundRobinSFX(3);
        switch(GameDataManager.instance.currentGameMode)
        {
            case GameDataManager.GAMEMODES.STORY:
                if (!storyModeEnabled)
                    return;
                    
                characterStoryTip.SetActive(true);
                
                AudioManager.instance.PlayRoundRobinSFX(3);
                AudioManager.instance.PlayRoundRobinSFX(8);
                startMenuPanel.SetActive(true);
                PauseMenuManager.instance.isSaveLoadMenuActive = true;
                break;
            case GameDataManager.GAMEMODES.FREE:
                if (!freeModeEnabled)
                    return;

                DialogueManager.instance.ChangeFadeColor("black");
                AudioManager.instance.PlayRoundRobinSFX(9);
                StartCoroutine(CorFreeMode());
                break;
            case GameDataManager.GAMEMODES.BOSSRUSH:
                // Boss Rush needs both the inspector switch and the unlock flag from
                // GameDataManager. Confirming it while locked leaves the mode panel open.
                if (!bossRushModeEnabled || !GameDataManager.instance.bossRushEnabled)
                    return;

                characterStoryTip.SetActive(false);
                DialogueManager.instance.ChangeFadeColor("black");
                AudioManager.instance.PlayRoundRobinSFX(8);
                OpenCharacterSelect();
                break;
            case GameDataManager.GAMEMODES.ARCADE:
                if (!arcadeModeEnabled)
                    return;

                characterStoryTip.SetActive(false);
                AudioManager.instance.PlayRoundRobinSFX(8);
                OpenCharacterSelect();
                DialogueManager.instance.ChangeFadeColor("black");
                break;
        }

        gameModePanel.SetActive(false);
    }

    /// <summary>
    /// Free mode clears isInSaveLoadSelect itself, because it never reaches SelectDifficulty, which
    /// clears that flag for the other modes.
    /// </summary>
    IEnumerator CorFreeMode()
    {
        InputControlManager.instance.isInSaveLoadSelect = false;
        FadeController.instance.FadeIn();
        yield return new WaitForSeconds(3);
        LevelLoader.instance.LoadLevel("Level Select");
        yield return null;
    }

    /// <summary>
    /// Reverses StartGameButton. Focus goes back to the title screen's first selectable, so
    /// keyboard and gamepad navigation have a target again.
    /// </summary>
    public void BackFromSelectGameMode()
    {
        gameModePanel.SetActive(false);
        titleScreenCanvasGroup.gameObject.SetActive(true);
        titleScreenFirstSelected.Select();
        InputControlManager.instance.isInSaveLoadSelect = false;

        AudioManager.instance.PlayRoundRobinSFX(7);
    }

    /// <summary>
    /// The save menu is hidden as well, because story mode reaches character select from there,
    /// while Arcade and Boss Rush come from the mode panel.
    /// </summary>
    public void OpenCharacterSelect()
    {
        startMenuPanel.SetActive(false);
        characterSelectPanel.SetActive(true);
    }

    /// <summary>
    /// Goes back to the panel chosen by the current mode: Story returns to the save menu, and
    /// Arcade and Boss Rush return to the mode panel. For Free, no panel is reopened.
    /// </summary>
    public void BackFromCharSelect()
    {
        characterSelectPanel.SetActive(false);
        if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.STORY)
        {
            startMenuPanel.SetActive(true);
            PauseMenuManager.instance.isSaveLoadMenuActive = true;
        }
        else if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.ARCADE || 
            GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.BOSSRUSH)
        {
            gameModePanel.SetActive(true);
        }
        AudioManager.instance.PlayRoundRobinSFX(7);
    }

    /// <summary>
    /// Index 0, 1 and 2 map to Novice, Heroic and Nightmare, and the same number is also stored as
    /// Dialoguer global float 2. Other indices change nothing.
    /// </summary>
    public void SetDifficulty(int index)
    {
        switch (index)
        {
            case 0:
                GameDataManager.instance.currentDifficulty = GameDataManager.DIFFICULTY.Novice;
                if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.STORY)
                {
                    difficultyDescriptionText.text = "For beginners or casual players who want to experience the story";
                }
                else
                {
                    difficultyDescriptionText.text = "For beginners or casual players";
                }
                
                Dialoguer.SetGlobalFloat(2, 0);
                break;
            case 1:
                GameDataManager.instance.currentDifficulty = GameDataManager.DIFFICULTY.Heroic;
                difficultyDescriptionText.text = "For players who have experience playing similar games";
                Dialoguer.SetGlobalFloat(2, 1);
                break;
            case 2:
                GameDataManager.instance.currentDifficulty = GameDataManager.DIFFICULTY.Nightmare;
                difficultyDescriptionText.text = "Play the game as intended by the developer, Good luck :)";
                Dialoguer.SetGlobalFloat(2, 2);
                break;
        }
    }

    /// <summary>
    /// Confirms the difficulty and chooses the scene to load from the current mode. Free mode falls
    /// through every branch, so only the sound, the flag reset and the panel hiding happen.
    /// </summary>
    public void SelectDifficulty()
    {
        AudioManager.instance.PlayRoundRobinSFX(9);
        InputControlManager.instance.isInSaveLoadSelect = false;
        difficultySelectPanel.SetActive(false);
         
        if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.STORY)
        {
            GameDataManager.instance.hasSelectedDifficulty = true;
            GameDataManager.instance.isGameActive = true;
            // Story always loads Intro until hasPlayedIntro is set. After that, Archer loads
            // Fain_CG_Scene1, Mage loads Fritz_CG_Scene1, and any other character loads Tutorial,
            // so the initial Intro value is always overwritten.
            if (!GameDataManager.instance.hasPlayedIntro)
                StartCoroutine(CorStartGame("Intro"));
            else
            {
                string nextLevel = "Intro";

                if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
                {
                    nextLevel = "Fain_CG_Scene1";
                } 
                else if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Mage)
                {
                    nextLevel = "Fritz_CG_Scene1";
                }
                else
                {
                    nextLevel = "Tutorial";
                }
                
                StartCoroutine(CorStartGame(nextLevel));
            }
        }
        else if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.BOSSRUSH)
        {
            // Called before the index is read, because the scene name is built afterwards from
            // bossRushLevels[bossRushLevelIndex]. For example, an entry of 3 yields Level_3.
            BossRushScreenManager.instance.SetNextBossRushEnemy();
            StartCoroutine(CorStartGame("Level_" + BossRushScreenManager.instance.bossRushLevels[BossRushScreenManager.instance.bossRushLevelIndex]));
            AssistManager.instance.ResetAssistValues();
            BossRushScreenManager.instance.bossRushStarted = true;
        }
        else if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.ARCADE )
        {
            // Arcade always starts on Level_0, with Wolf set as the current boss.
            GameDataManager.instance.currentBoss = GameDataManager.BOSSES.Wolf;
            StartCoroutine(CorStartGame("Level_0"));
            AssistManager.instance.ResetAssistValues();
        }
    }

    /// <summary>
    /// Does nothing in Free mode; in every other mode it goes back to character select.
    /// </summary>
    public void BackFromSelectDifficulty()
    {
        if (GameDataManager.instance.currentGameMode != GameDataManager.GAMEMODES.FREE)
        {
            difficultySelectPanel.SetActive(false);
            characterSelectPanel.SetActive(true);

            AudioManager.instance.PlayRoundRobinSFX(7);
        }
    }

    /// <summary>
    /// Opens the extras submenu. The first entry gets its material change and its MOVE_LEFT tween
    /// replayed before Select, so this needs both ChangeUIMaterial and DOTweenAnimation on
    /// mainMenuSubMenuFirstSelected.
    /// </summary>
    public void ExtrasButton()
    {
        InputControlManager.instance.isInMainMenuSuboptions = true;
        titleScreenCanvasGroup.gameObject.SetActive(false);
        mainMenuControlsLabel.SetActive(true);
        controlsLabel.SetActive(false);
        mainMenuSubMenuObject.SetActive(true);
        mainMenuSubMenuFirstSelected.GetComponent<ChangeUIMaterial>().ChangeToNewMaterial();
        mainMenuSubMenuFirstSelected.GetComponent<DOTweenAnimation>().DORestartById("MOVE_LEFT");
        AudioManager.instance.PlayRoundRobinSFX(3);
        mainMenuSubMenuFirstSelected.Select();
    }

    public void GalleryButton()
    {
        InputControlManager.instance.isInMainMenuSuboptions = false;

        AudioManager.instance.PlayRoundRobinSFX(3);
    }

    /// <summary>
    /// Hides the submenu and starts the fade to the Credits scene.
    /// </summary>
    public void CreditsButton()
    {
        InputControlManager.instance.isInMainMenuSuboptions = false;
        mainMenuSubMenuObject.SetActive(false);

        AudioManager.instance.PlayRoundRobinSFX(9);
        StartCoroutine(CorToCredits());
    }

    /// <summary>
    /// Swaps the two controls labels and hands over to AchievementManager; isInMainMenuSuboptions
    /// is left unchanged here.
    /// </summary>
    public void AchievementsButton()
    {
        mainMenuSubMenuObject.SetActive(false);
        mainMenuControlsLabel.SetActive(false);
        controlsLabel.SetActive(true);
        AudioManager.instance.PlayRoundRobinSFX(3);
        AudioManager.instance.PlayRoundRobinSFX(8);
        AchievementManager.instance.OpenAchievementsPanel();

    }

    public void BackFromSubMainMenu()
    {
        InputControlManager.instance.isInMainMenuSuboptions = false;
        mainMenuSubMenuObject.SetActive(false);
        titleScreenCanvasGroup.gameObject.SetActive(true);
        titleScreenFirstSelected.Select();

        AudioManager.instance.PlayRoundRobinSFX(3);
    }


    /// <summary>
    /// Unlike CorStartGame, the music stops only after the 3-second wait, and the fade color is not
    /// set here.
    /// </summary>
    IEnumerator CorToCredits()
    {
        FadeController.instance.FadeIn();
        yield return new WaitForSeconds(3);
        AudioManager.instance.FadeoutMusic();
        AudioManager.instance.StopAmbientMusic();
        LevelLoader.instance.LoadLevel("Credits");
        yield return null;
    }

    

}
