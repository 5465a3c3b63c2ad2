/*
 * Drives the options menu. It has a main panel with five entries and four submenus: game, video,
 * audio and controls. Every setting is kept twice: in local fields and in
 * GameDataManager.instance. Game toggles and volume steps are written to GameDataManager and saved
 * at once. Video changes stay in local fields until ApplyVideoSettings commits them. The UI first
 * calls SetCurrentOptionMenu to pick an entry, then SelectOption to open it and BackFromSubOptions
 * to close it. The controls submenu shows each binding with prefab graphics, which are reused
 * through open and used pools instead of being destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System;
using System.Linq;

/// <summary>
/// Singleton component that UI events and other managers reach through instance; its submenu index
/// fields decide which setter SubmenuItem runs.
/// </summary>
public class OptionsManager : MonoBehaviour {
    /// <summary>
    /// Set by the first Awake to run; any later copy destroys its own GameObject.
    /// </summary>
    public static OptionsManager instance { get; private set; }
    /// <summary>
    /// Local mirrors of the game toggles. Initialize overwrites them from GameDataManager, so these
    /// initializers only hold before Start.
    /// </summary>
    private bool isScreenShakeEnabled = true;
    private bool isBattleUIEnabled = true;
    private bool damageTextEnabled = true;
    private bool controllerVibrationsEnabled = true;

    /// <summary>
    /// Pending video values. The toggles below change them, but GameDataManager only sees them in
    /// ApplyVideoSettings, and RefreshVideoMenu resets them from it.
    /// </summary>
    private bool isFullScreen = true;
    private bool is60FPS = true;
    private bool isPostprocessingEnabled = true;

    /// <summary>
    /// Volumes run from 0 to 100 in steps of 10 and are divided by 100 before reaching
    /// AudioManager. Initialize loads music and SFX only; ambient and voice arrive through
    /// SetLocalAudioValues.
    /// </summary>
    private float musicValue = 100f;
    private float sfxValue = 100f;
    private float ambientValue = 100f;
    private float voiceValue = 100f;

    public bool isControlsShown = true;

    /// <summary>
    /// The order gives the indices 0 to 4 that SetCurrentOptionMenu maps from and that
    /// HighlightCurrentOption uses on optionSelectables.
    /// </summary>
    public enum OPTIONS_MENU_ITEMS {
        RETURN, GAME, VIDEO, AUDIO, CONTROLS
    }

    private enum LANGUAGES {
        English
    }

    public GameObject optionsMainPanel;
    public GameObject gameOptionsPanel;
    public GameObject videoOptionsPanel;
    public GameObject audioOptionsPanel;
    public GameObject controlsOptionsPanel;
    /// <summary>
    /// Indexed by (int)currentOptionMenu, so the inspector order must match OPTIONS_MENU_ITEMS and
    /// hold at least five entries.
    /// </summary>
    public Selectable[] optionSelectables;


    [Space(10)]
    [Header("Game Menu")]
    public GameObject[] gameMenuSelections;
    /// <summary>
    /// Picks the toggle SubmenuItem runs: 0 language, 1 screen shake, 2 battle UI, 3 show FPS, 4
    /// damage text, 5 vibrations. SelectOption resets it to 0 when the submenu opens.
    /// </summary>
    public int gameMenuIndex = 0;
    public Selectable gameMenuFirstSelected;
    public TextMeshProUGUI languageValue;
    public TextMeshProUGUI screenShakeValue;
    public TextMeshProUGUI battleUIValue;
    public TextMeshProUGUI showFPSValue;
    public TextMeshProUGUI damageTextValue;
    public TextMeshProUGUI ControllerVibrationsValue;
    /// <summary>
    /// Active only while isShowFPSEnabled is on; Update rewrites its text each frame while it is
    /// active.
    /// </summary>
    public TextMeshProUGUI screenFPSDisplay;
    private LANGUAGES currentLanguage;
    private int currentLanguageIndex;
    private bool isShowFPSEnabled = false;

    [Space(10)]
    [Header("Video Menu")]
    public int videoMenuIndex;
    public Selectable videoMenuFirstSelected;
    public TextMeshProUGUI fullscreenValue;
    public TextMeshProUGUI resolutionValue;
    public TextMeshProUGUI framerateValue;
    public TextMeshProUGUI postprocessingValue;
    public TextMeshProUGUI vsyncValue;
    public GameObject[] videoSelections;

    /// <summary>
    /// Distinct width and height pairs, filled only outside the editor, which is why each access to
    /// it is guarded by Application.isEditor.
    /// </summary>
    private Resolution[] gameResolutions;
    /// <summary>
    /// resolutionIndex is the applied entry and tempResolutionIndex the pending one moved by
    /// SetResolution. ApplyVideoSettings copies pending to applied, and RefreshVideoMenu copies
    /// applied back to pending.
    /// </summary>
    private int resolutionIndex;
    private int tempResolutionIndex;
    private bool isVsyncEnabled;

    [Space(10)]
    [Header("Audio Menu")]
    public int audioMenuIndex = 0;
    public Selectable audioMenuFirstSelected;
    public TextMeshProUGUI musicVolumeValue;
    public TextMeshProUGUI sfxVolumeValue;
    public TextMeshProUGUI ambientVolumeValue;
    public TextMeshProUGUI voiceVolumeValue;
    public GameObject[] audioMenuSelections;

    public Action<float> Ev_OnSFXChanged;

    [Space(10)]
    [Header("Controls Menu")]
    public Selectable[] controlsMenuSelectables;
    public GameObject[] controlsMenuSelections;
    /// <summary>
    /// Passed unchanged to ChangeBinding as the binding number, so it must stay within 0 to 9 for
    /// RebindSelected to start a rebind.
    /// </summary>
    public int controlsMenuIndex = 0;
    public Selectable controlsFirstSelected;
    /// <summary>
    /// Shown from RebindSelected until EndBinding.
    /// </summary>
    public GameObject keyBindNotifier;
    /// <summary>
    /// Controller bindings spawn from this prefab and keyboard bindings from keyboardGraphic,
    /// whenever the matching open pool is empty.
    /// </summary>
    public UIButtonGraphic buttonGraphic;
    public UIButtonGraphic keyboardGraphic;
    /// <summary>
    /// In each position array, the i-th binding of an action is parented to element i. An action
    /// with more bindings than slots throws an index error while spawning.
    /// </summary>
    public Transform[] moveLeftControllerPositions;
    public Transform[] moveRightControllerPositions;
    public Transform[] crouchControllerPositions;
    public Transform[] jumpControllerPositions;
    public Transform[] attack1ControllerPositions;
    public Transform[] attack2ControllerPositions;
    public Transform[] attack3ControllerPositions;
    public Transform[] dodgeControllerPositions;
    public Transform[] interactControllerPositions;
    public Transform[] moveLeftPCPositions;
    public Transform[] moveRightPCPositions;
    public Transform[] crouchPCPositions;
    public Transform[] jumpPCPositions;
    public Transform[] attack1PCPositions;
    public Transform[] attack2PCPositions;
    public Transform[] attack3PCPositions;
    public Transform[] dodgePCPositions;
    public Transform[] interactPCPositions;
    
    /// <summary>
    /// Invoked at the end of EndBinding, after the binding graphics are rebuilt.
    /// </summary>
    public Action EvOnChangeControllerSettings;

    /// <summary>
    /// Holds the main entry picked last; it defaults to RETURN, the enum's zero value.
    /// </summary>
    public OPTIONS_MENU_ITEMS currentOptionMenu = 0;
    private int currentOptionMenuIndex = 0;

    /// <summary>
    /// The pools are created here so the spawn and remove methods find empty lists the first time
    /// the controls submenu opens.
    /// </summary>
    private void Awake() {
        if (instance == null) {
            instance = this;
        } else {
            Destroy(gameObject);
        }

        openGraphicPoolPC = new List<GameObject>();
        usedGraphicPoolPC = new List<GameObject>();
        openGraphicPoolController = new List<GameObject>();
        usedGraphicPoolController = new List<GameObject>();
    }

    /// <summary>
    /// Start runs after every Awake in the scene, so the other managers' singletons exist when
    /// Initialize reads them.
    /// </summary>
    private void Start() {
        Initialize();
    }

    /// <summary>
    /// Only touches the label when the setting is on and the label is active. It prints
    /// Application.targetFrameRate, for example "FPS: 60" under a 60 cap.
    /// </summary>
    private void Update() {
        if (isShowFPSEnabled) {
            if (screenFPSDisplay.gameObject.activeInHierarchy) {
                screenFPSDisplay.text = "FPS: " + Application.targetFrameRate;
            }
        }
    }

    /// <summary>
    /// Reads the saved settings from GameDataManager into the local fields and applies the frame
    /// cap and vsync. It must run after GameDataManager.instance and MainGameController.instance
    /// exist.
    /// GameDataManager.Initialize runs it again once the system file is loaded. It also shows the
    /// FPS display when that setting is on.
    /// </summary>
    public void Initialize() {
        // In the editor the resolution list stays empty, resolutionIndex stays at its current
        // value, and the label is left as it is.
        if (!Application.isEditor) {
            // Each entry is copied with only width and height set, so modes that differ only in
            // refresh rate become equal and Distinct keeps one. For example, 1920x1080 at 60 Hz
            // and at 144 Hz give a single entry.
            gameResolutions = Screen.resolutions.Select(resolution => {
                return new Resolution { width = resolution.width, height = resolution.height };
            }).Distinct().ToArray();

            // Finds the entry that matches the current screen. If none matches, both indices and
            // the label keep their previous values.
            for (int i = 0; i < gameResolutions.Length; i++) {
                if (gameResolutions[i].width == Screen.currentResolution.width) {
                    if (gameResolutions[i].height == Screen.currentResolution.height) {
                        resolutionIndex = i;
                        tempResolutionIndex = resolutionIndex;
                        resolutionValue.text = gameResolutions[i].width + " x " + gameResolutions[i].height;
                        break;
                    }
                }
            }
        }

        // Applies the saved frame cap: 60 when is60FPS is set, otherwise 30.
        if (GameDataManager.instance.is60FPS) {
            Application.targetFrameRate = 60;
        } else {
            Application.targetFrameRate = 30;
        }

        // vSyncCount 1 waits for every vertical blank and 0 turns it off.
        if (GameDataManager.instance.vsyncEnabled) {
            QualitySettings.vSyncCount = 1;
        } else {
            QualitySettings.vSyncCount = 0;
        }
        framerateValue.text = Application.targetFrameRate.ToString();

        // Fullscreen comes from the live Screen state here, while RefreshVideoMenu reads
        // GameDataManager.isFullscreen instead.
        isFullScreen = Screen.fullScreen;
        is60FPS = GameDataManager.instance.is60FPS;
        isPostprocessingEnabled = GameDataManager.instance.postProcessingEnabled;
        isVsyncEnabled = GameDataManager.instance.vsyncEnabled;
        isScreenShakeEnabled = GameDataManager.instance.isScreenShakeEnabled;
        isBattleUIEnabled = GameDataManager.instance.isBattleUIEnabled;
        isShowFPSEnabled = GameDataManager.instance.isShowFPSEnabled;
        damageTextEnabled = GameDataManager.instance.damageTextEnabled;
        controllerVibrationsEnabled = GameDataManager.instance.controllerVibrationsEnabled;
        screenFPSDisplay.gameObject.SetActive(isShowFPSEnabled);

        // SetFramerate is only called for the 60 case; a 30 cap makes no call to
        // MainGameController.
        if (is60FPS) {
            MainGameController.instance.SetFramerate(60);
        }

        musicValue = GameDataManager.instance.musicValue;
        sfxValue = GameDataManager.instance.sfxValue;
        
    }

    /// <summary>
    /// Maps a UI index of 0 to 4 onto the enum. Any other index still plays the sound but leaves
    /// currentOptionMenu unchanged.
    /// </summary>
    public void SetCurrentOptionMenu(int index) {
        AudioManager.instance.PlayRoundRobinSFX(0);
        switch (index) {
            case 0:
                currentOptionMenu = OPTIONS_MENU_ITEMS.RETURN;
                break;
            case 1:
                currentOptionMenu = OPTIONS_MENU_ITEMS.GAME;
                break;
            case 2:
                currentOptionMenu = OPTIONS_MENU_ITEMS.VIDEO;
                break;
            case 3:
                currentOptionMenu = OPTIONS_MENU_ITEMS.AUDIO;
                break;
            case 4:
                currentOptionMenu = OPTIONS_MENU_ITEMS.CONTROLS;
                break;
        }
    }

    /// <summary>
    /// Opens whatever SetCurrentOptionMenu last chose. Each submenu case resets its index,
    /// refreshes its labels, shows its panel and selects its first item, in that order. RETURN
    /// leaves the main panel as it is and hands off to OptionsMenuBack.
    /// </summary>
    public void SelectOption() {
        AudioManager.instance.PlayRoundRobinSFX(3);
        if (currentOptionMenu != OPTIONS_MENU_ITEMS.RETURN) {
            optionsMainPanel.SetActive(false);
        }

        switch (currentOptionMenu) {
            case OPTIONS_MENU_ITEMS.RETURN:
                OptionsMenuBack();
                AudioManager.instance.PlayRoundRobinSFX(7);
                break;
            case OPTIONS_MENU_ITEMS.GAME:
                gameMenuIndex = 0;
                RefreshGameSettings();
                gameOptionsPanel.SetActive(true);
                gameMenuFirstSelected.Select();
                AudioManager.instance.PlayRoundRobinSFX(8);
                break;
            case OPTIONS_MENU_ITEMS.VIDEO:
                videoMenuIndex = 0;
                RefreshVideoMenu();
                videoOptionsPanel.SetActive(true);
                videoMenuFirstSelected.Select();
                AudioManager.instance.PlayRoundRobinSFX(8);
                break;
            case OPTIONS_MENU_ITEMS.AUDIO:
                audioMenuIndex = 0;
                RefreshAudioMenu();
                audioOptionsPanel.SetActive(true);
                audioMenuFirstSelected.Select();
                AudioManager.instance.PlayRoundRobinSFX(8);
                break;
            case OPTIONS_MENU_ITEMS.CONTROLS:
                controlsMenuIndex = 0;
                RefreshControlSettings();
                controlsOptionsPanel.SetActive(true);
                controlsFirstSelected.Select();
                AudioManager.instance.PlayRoundRobinSFX(8);
                break;
        }
        // isInOptionsSubmenu is set only when a submenu was opened; BackFromSubOptions clears it.
        if (currentOptionMenu != OPTIONS_MENU_ITEMS.RETURN) {
            InputControlManager.instance.isInOptionsSubmenu = true;
        }
    }

    /// <summary>
    /// Puts the highlight back on the main entry for currentOptionMenu, which after
    /// BackFromSubOptions is the submenu just closed.
    /// </summary>
    public void HighlightCurrentOption() {
        optionSelectables[(int)currentOptionMenu].Select();
    }

    /// <summary>
    /// Shows the main panel again, then hides the open submenu and its selection markers.
    /// </summary>
    public void BackFromSubOptions() {
        AudioManager.instance.PlayRoundRobinSFX(7);
        InputControlManager.instance.isInOptionsSubmenu = false;
        optionsMainPanel.SetActive(true);
        switch (currentOptionMenu) {
            case OPTIONS_MENU_ITEMS.GAME:
                foreach (GameObject go in gameMenuSelections) {
                    go.SetActive(false);
                }
                gameOptionsPanel.SetActive(false);
                break;
            case OPTIONS_MENU_ITEMS.VIDEO:
                videoOptionsPanel.SetActive(false);
                foreach (GameObject go in videoSelections) {
                    go.SetActive(false);
                }
                break;
            case OPTIONS_MENU_ITEMS.AUDIO:
                foreach (GameObject go in audioMenuSelections) {
                    go.SetActive(false);
                }
                audioOptionsPanel.SetActive(false);
                break;
            case OPTIONS_MENU_ITEMS.CONTROLS:
                // The graphics must go back to the open pools here; otherwise the next
                // RefreshControlSettings adds a second set on top of the first.
                RemoveControlGraphics();
                foreach (GameObject go in controlsMenuSelections) {
                    go.SetActive(false);
                }
                controlsOptionsPanel.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// From the main menu, closing is handed to InputControlManager. In game, the panel is hidden,
    /// isInOptionsMenu is cleared and the pause menu opens again.
    /// </summary>
    public void OptionsMenuBack() {
        if (InputControlManager.instance.isInMainMenu) {
            InputControlManager.instance.CloseOptionsWindow();
        } else {
            optionsMainPanel.SetActive(false);
            InputControlManager.instance.isInOptionsMenu = false;
            PauseMenuManager.instance.OpenPauseMenu();
        }
    }

    /************** GENERIC OPTIONS CONTROL **************/

    public void SubmenuItem(string value) {
        AudioManager.instance.PlayRoundRobinSFX(10);
        switch (currentOptionMenu) {
            case OPTIONS_MENU_ITEMS.GAME:
                switch (gameMenuIndex) {
                    case 0:
                        SetLanguage();
                        break;
                    case 1:
                        SetScreenShake();
                        break;
                    case 2:
                        SetBattleUI();
                        break;
                    case 3:
                        SetShowFPS();
                        break;
                    case 4:
                        SetDamageText();
                        break;
                    case 5:
                        SetControllerVibrations();
                        break;
                }
                break;
            case OPTIONS_MENU_ITEMS.VIDEO:
                switch (videoMenuIndex) {
                    case 0:
                        SetFullScreen();
                        break;
                    case 1:
                        SetResolution(value);
                        break;
                    case 2:
                        SetFramerate();
                        break;
                    case 3:
                        SetPostProcessing();
                        break;
                    case 4:
                        SetVsync();
                        break;
                }
                break;
            case OPTIONS_MENU_ITEMS.AUDIO:
                switch (audioMenuIndex) {
                    case 0:
                        SetMusicVolume(value);
                        break;
                    case 1:
                        SetSFXVolume(value);
                        break;
                    case 2:
                        SetAmbientVolume(value);
                        break;
                    case 3:
                        SetVoiceVolume(value);
                        break;
                }
                break;
            case OPTIONS_MENU_ITEMS.CONTROLS:
                break;
        }
    }

    /************** GAME OPTIONS CONTROLS **************/

    public void GameSettingsSelected(int index) {
        AudioManager.instance.PlayRoundRobinSFX(2);
        gameMenuIndex = index;
    }

    public void SetLanguage() {
        
    }

    /// <summary>
    /// Each game toggle follows the same pattern: flip the local field, write it to
    /// GameDataManager, then RefreshGameSettings updates the labels, applies the change to the
    /// scene and saves.
    /// </summary>
    public void SetScreenShake() {
        isScreenShakeEnabled = !isScreenShakeEnabled;
        GameDataManager.instance.isScreenShakeEnabled = isScreenShakeEnabled;
        RefreshGameSettings();
    }

    public void SetBattleUI() {
        isBattleUIEnabled = !isBattleUIEnabled;
        GameDataManager.instance.isBattleUIEnabled = isBattleUIEnabled;
        RefreshGameSettings();
    }

    public void SetShowFPS() {
        isShowFPSEnabled = !isShowFPSEnabled;
        GameDataManager.instance.isShowFPSEnabled = isShowFPSEnabled;
        RefreshGameSettings();
    }

    public void SetDamageText() {
        damageTextEnabled = !damageTextEnabled;
        GameDataManager.instance.damageTextEnabled = damageTextEnabled;
        RefreshGameSettings();
    }

    public void SetControllerVibrations() {
        controllerVibrationsEnabled = !controllerVibrationsEnabled;
        GameDataManager.instance.controllerVibrationsEnabled = controllerVibrationsEnabled;
        RefreshGameSettings();
    }
    
    /// <summary>
    /// Reads GameDataManager rather than the local fields. The scene lookups return null when no
    /// such object exists, so those effects are skipped and only the labels change. Turning shake
    /// off stops any shake that is running; turning it on starts none.
    /// </summary>
    public void RefreshGameSettings() {
        var camShake = FindObjectOfType<CameraShaker>();
        if (GameDataManager.instance.isScreenShakeEnabled) {
            screenShakeValue.text = "Enabled";         
        } else {
            screenShakeValue.text = "Disabled";
            if (camShake) {
                camShake.StopShaking();
            }
        }

        var battleUIHandler = FindObjectOfType<BattleUIHandler>();
        if (GameDataManager.instance.isBattleUIEnabled) {
            battleUIValue.text = "Enabled";
            if (battleUIHandler) {
                battleUIHandler.ShowBattleUI();
            }
        } else {
            battleUIValue.text = "Disabled";
            if (battleUIHandler) {
                battleUIHandler.HideBattleUI();
            }
        }

        if (GameDataManager.instance.isShowFPSEnabled) {
            screenFPSDisplay.gameObject.SetActive(true);
            showFPSValue.text = "Enabled";
        } else {
            screenFPSDisplay.gameObject.SetActive(false);
            showFPSValue.text = "Disabled";
        }

        if (GameDataManager.instance.damageTextEnabled) {
            damageTextValue.text = "Enabled";
        } else {
            damageTextValue.text = "Disabled";
        }

        if (GameDataManager.instance.controllerVibrationsEnabled) {
            ControllerVibrationsValue.text = "Enabled";
        } else {
            ControllerVibrationsValue.text = "Disabled";
        }

        // Saves on every call, so every toggle and the defaults button each write the system
        // settings once.
        GameDataManager.instance.SaveSystemSettings();
    }

    /// <summary>
    /// Writes the defaults into both GameDataManager and the local fields. If the locals were left
    /// stale, the next toggle would flip the old value instead of the default.
    /// </summary>
    public void SetGameSettingsDefault() {
        AudioManager.instance.PlayRoundRobinSFX(3);
        currentLanguage = LANGUAGES.English;
        GameDataManager.instance.isScreenShakeEnabled = true;
        GameDataManager.instance.isBattleUIEnabled = true;
        GameDataManager.instance.isShowFPSEnabled = false;
        GameDataManager.instance.damageTextEnabled = true;
        GameDataManager.instance.controllerVibrationsEnabled = true;
        
        isScreenShakeEnabled = true;
        isBattleUIEnabled = true;
        isShowFPSEnabled = false;
        damageTextEnabled = true;
        controllerVibrationsEnabled = true;

        RefreshGameSettings();
    }

    /************** VIDEO OPTIONS CONTROLS **************/

    public void VideoSettingSelected(int index) {
        AudioManager.instance.PlayRoundRobinSFX(2);
        videoMenuIndex = index;        
    }

    /// <summary>
    /// Fills in the pending defaults and commits them. ApplyVideoSettings must run before
    /// RefreshVideoMenu, because the refresh reloads the locals from GameDataManager and would
    /// otherwise wipe the defaults. If no resolution matches defaultResolution, the current indices
    /// stay.
    /// </summary>
    public void SetVideoDefaults() {
        AudioManager.instance.PlayRoundRobinSFX(3);
        isFullScreen = true;
        if (!Application.isEditor) {
            for (int i = 0; i < gameResolutions.Length; i++) {
                if (gameResolutions[i].width == GameDataManager.instance.defaultResolution.width) {
                    if (gameResolutions[i].height == GameDataManager.instance.defaultResolution.height) {
                        resolutionIndex = i;
                        tempResolutionIndex = resolutionIndex;
                        break;
                    }
                }
            }
        }

        is60FPS = true;
        isPostprocessingEnabled = true;
        isVsyncEnabled = false;

        ApplyVideoSettings();
        RefreshVideoMenu();
    }

    /// <summary>
    /// This and the other video toggles change only the pending value and its label; nothing
    /// reaches the screen until ApplyVideoSettings.
    /// </summary>
    public void SetFullScreen() {
        isFullScreen = !isFullScreen;
        if (isFullScreen) {
            fullscreenValue.text = "Enabled";
        } else {
            fullscreenValue.text = "Disabled";
        }
    }

    /// <summary>
    /// Moves the pending index by one and clamps at both ends without wrapping. For example, with
    /// three entries and index 2, "+" gives 3, which is clamped back to 2. Returns early in the
    /// editor, where the list is never filled.
    /// </summary>
    public void SetResolution(string value) {
        if (Application.isEditor) {
            return;
        }
        if (value == "+") {
            tempResolutionIndex++;
            if (tempResolutionIndex > gameResolutions.Length - 1) {
                tempResolutionIndex = gameResolutions.Length - 1;
            }
        } else {
            tempResolutionIndex--;
            if (tempResolutionIndex < 0) {
                tempResolutionIndex = 0;
            }
        }
        resolutionValue.text = gameResolutions[tempResolutionIndex].width + " x " + gameResolutions[tempResolutionIndex].height;
    }

    public void SetFramerate() {
        is60FPS = !is60FPS;
        if (is60FPS) {
            framerateValue.text = "60";
        } else {
            framerateValue.text = "30";
        }
    }

    public void SetPostProcessing() {
        isPostprocessingEnabled = !isPostprocessingEnabled;
        if (isPostprocessingEnabled) {
            postprocessingValue.text = "Enabled";
        } else {
            postprocessingValue.text = "Disabled";
        }
    }

    public void SetVsync() {
        isVsyncEnabled = !isVsyncEnabled;
        if (isVsyncEnabled) {
            vsyncValue.text = "Enabled";
        }
        else {
            vsyncValue.text = "Disabled";
        }
    }

    /// <summary>
    /// The local fields and labels are reset from GameDataManager, so changes that were not
    /// applied are dropped when the menu reopens.
    /// </summary>
    public void RefreshVideoMenu() {
        isFullScreen = GameDataManager.instance.isFullscreen;
        // Drops a pending resolution that was never applied.
        tempResolutionIndex = resolutionIndex;
        is60FPS = GameDataManager.instance.is60FPS;
        isPostprocessingEnabled = GameDataManager.instance.postProcessingEnabled;
        isVsyncEnabled = GameDataManager.instance.vsyncEnabled;

        if (GameDataManager.instance.isFullscreen) {
            fullscreenValue.text = "Enabled";
        } else {
            fullscreenValue.text = "Disabled";
        }

        // Skipped in the editor because gameResolutions is only filled outside it.
        if (!Application.isEditor) {
            resolutionValue.text = gameResolutions[resolutionIndex].width + " x " + gameResolutions[resolutionIndex].height;
        }
        if (GameDataManager.instance.is60FPS) {
            framerateValue.text = "60";
        } else {
            framerateValue.text = "30";
        }

        if (GameDataManager.instance.postProcessingEnabled) {
            postprocessingValue.text = "Enabled";
        } else {
            postprocessingValue.text = "Disabled";
        }

        if (GameDataManager.instance.vsyncEnabled) {
            vsyncValue.text = "Enabled";
        } else {
            vsyncValue.text = "Disabled";
        }


    }

    /// <summary>
    /// Commits the pending video values. Outside the editor, each branch calls Screen.SetResolution
    /// with the chosen entry and isFullScreen as the fullscreen flag. Next come the frame cap and
    /// the MainGameController calls, then the values are written to GameDataManager and saved.
    /// resolutionIndex is updated only in this component and is not written to GameDataManager
    /// here.
    /// </summary>
    public void ApplyVideoSettings() {
        AudioManager.instance.PlayRoundRobinSFX(3);
        resolutionIndex = tempResolutionIndex;
        if (!Application.isEditor) {
            if (isFullScreen && !Screen.fullScreen) {
                Screen.SetResolution(gameResolutions[resolutionIndex].width, gameResolutions[resolutionIndex].height, true);
            } else if (isFullScreen && Screen.fullScreen) {
                Screen.SetResolution(gameResolutions[resolutionIndex].width, gameResolutions[resolutionIndex].height, true);
            } else if (!isFullScreen) {
                Screen.SetResolution(gameResolutions[resolutionIndex].width, gameResolutions[resolutionIndex].height, false);
            }
        }

        if (is60FPS) {
            Application.targetFrameRate = 60;
        } else {
            Application.targetFrameRate = 30;
        }

        MainGameController.instance.SetPostprocessing(isPostprocessingEnabled);
        MainGameController.instance.SetVSync(isVsyncEnabled);
        GameDataManager.instance.isFullscreen = isFullScreen;
        GameDataManager.instance.is60FPS = is60FPS;
        GameDataManager.instance.postProcessingEnabled = isPostprocessingEnabled;
        GameDataManager.instance.vsyncEnabled = isVsyncEnabled;
        GameDataManager.instance.SaveSystemSettings();
    }

    /************** AUDIO OPTIONS CONTROLS **************/

    public void AudioSettingSelected(int index) {
        AudioManager.instance.PlayRoundRobinSFX(2);
        audioMenuIndex = index;
    }

    /// <summary>
    /// Steps music by 10 within 0 to 100; for example, 100 with "+" becomes 110, which is clamped
    /// to 100. AudioManager receives a fraction such as 0.7 for 70. A BattleMusicManager in the
    /// scene gets the same fraction, and RefreshAudioMenu then saves.
    /// </summary>
    public void SetMusicVolume(string value) {
        if (value == "+") {
            musicValue += 10;
            if (musicValue > 100) {
                musicValue = 100;
            }
        } else {
            musicValue -= 10;
            if (musicValue < 0) {
                musicValue = 0;
            }
        }
        GameDataManager.instance.musicValue = musicValue;
        AudioManager.instance.SetMusicVolume(musicValue / 100f);

        if (FindObjectOfType<BattleMusicManager>()) {
            var battleMusic = FindObjectOfType<BattleMusicManager>();
            battleMusic.SetVolume(musicValue / 100f);
        }

        RefreshAudioMenu();
    }

    /// <summary>
    /// Same stepping and clamping as music, applied to AudioManager's SFX volume.
    /// </summary>
    public void SetSFXVolume(string value) {
        if (value == "+") {
            sfxValue += 10;
            if (sfxValue > 100) {
                sfxValue = 100;
            }
        } else {
            sfxValue -= 10;
            if (sfxValue < 0) {
                sfxValue = 0;
            }
        }
        GameDataManager.instance.sfxValue = sfxValue;
        AudioManager.instance.SetSFXVolume(sfxValue / 100f);
        RefreshAudioMenu();
    }

    /// <summary>
    /// Same stepping and clamping, sent to AudioManager's ambient music volume.
    /// </summary>
    public void SetAmbientVolume(string value) {
        if (value == "+") {
            ambientValue += 10;
            if (ambientValue > 100) {
                ambientValue = 100;
            }
        } else {
            ambientValue -= 10;
            if (ambientValue < 0) {
                ambientValue = 0;
            }
        }
        GameDataManager.instance.ambientValue = ambientValue;
        AudioManager.instance.SetAmbientMusicVolume(ambientValue / 100f);
        RefreshAudioMenu();
    }

    /// <summary>
    /// Same stepping and clamping, sent to AudioManager's voice volume.
    /// </summary>
    public void SetVoiceVolume(string value) {
        if (value == "+") {
            voiceValue += 10;
            if (voiceValue > 100) {
                voiceValue = 100;
            }
        } else {
            voiceValue -= 10;
            if (voiceValue < 0) {
                voiceValue = 0;
            }
        }
        GameDataManager.instance.voiceValue = voiceValue;
        AudioManager.instance.SetVoiceVolume(voiceValue / 100f);
        RefreshAudioMenu();
    }

    /// <summary>
    /// Labels show the float's default ToString, for example "70". The save here makes every volume
    /// step persist on its own.
    /// </summary>
    public void RefreshAudioMenu() {
        musicVolumeValue.text = musicValue.ToString();
        sfxVolumeValue.text = sfxValue.ToString();
        ambientVolumeValue.text = ambientValue.ToString();
        voiceVolumeValue.text = voiceValue.ToString();

        GameDataManager.instance.SaveSystemSettings();
    }

    /// <summary>
    /// Updates only the local fields. Nothing reaches AudioManager, GameDataManager or the labels
    /// until the next step or RefreshAudioMenu.
    /// </summary>
    public void SetLocalAudioValues(float musicV, float sfxV, float ambientV, float voiceV) {
        musicValue = musicV;
        sfxValue = sfxV;
        ambientValue = ambientV;
        voiceValue = voiceV;
    }

    /************** CONTROLS OPTIONS CONTROLS **************/

    public void ControlSettingSelected(int value) {
        AudioManager.instance.PlayRoundRobinSFX(2);
        controlsMenuIndex = value;        
    }

    /// <summary>
    /// Turns off the current EventSystem, shows the notifier and sets isRebindingKey. EndBinding
    /// undoes all three. A row outside 0 to 9 starts no binding but still leaves this state set.
    /// </summary>
    public void RebindSelected() {
        AudioManager.instance.PlayRoundRobinSFX(3);
        InputControlManager.instance.currentEventSystem.enabled = false;
        keyBindNotifier.SetActive(true);
        InputControlManager.instance.isRebindingKey = true;
        switch (controlsMenuIndex) {
            case 0:
                InputControlManager.instance.playerControllerActions.ChangeBinding(InputControlManager.instance.playerControllerActions, 0);
                break;
            case 1:
                InputControlManager.instance.playerControllerActions.ChangeBinding(InputControlManager.instance.playerControllerActions, 1);
                break;
            case 2:
                InputControlManager.instance.playerControllerActions.ChangeBinding(InputControlManager.instance.playerControllerActions, 2);
                break;
            case 3:
                InputControlManager.instance.playerControllerActions.ChangeBinding(InputControlManager.instance.playerControllerActions, 3);
                break;
            case 4:
                InputControlManager.instance.playerControllerActions.ChangeBinding(InputControlManager.instance.playerControllerActions, 4);
                break;
            case 5:
                InputControlManager.instance.playerControllerActions.ChangeBinding(InputControlManager.instance.playerControllerActions, 5);
                break;
            case 6:
                InputControlManager.instance.playerControllerActions.ChangeBinding(InputControlManager.instance.playerControllerActions, 6);
                break;
            case 7:
                InputControlManager.instance.playerControllerActions.ChangeBinding(InputControlManager.instance.playerControllerActions, 7);
                break;
            case 8:
                InputControlManager.instance.playerControllerActions.ChangeBinding(InputControlManager.instance.playerControllerActions, 8);
                break;
            case 9:
                InputControlManager.instance.playerControllerActions.ChangeBinding(InputControlManager.instance.playerControllerActions, 9);
                break;
        }
    }

    /// <summary>
    /// Spawns graphics for all nine actions, for controller and PC alike; the interact slots show
    /// the Up actions. It assumes the previous graphics were already returned with
    /// RemoveControlGraphics, then saves.
    /// </summary>
    public void RefreshControlSettings() {
        SpawnControllerUIGraphics(InputControlManager.instance.playerControllerActions.LeftController, moveLeftControllerPositions);
        SpawnPCUIGraphics(InputControlManager.instance.playerControllerActions.LeftPC, moveLeftPCPositions);
        SpawnControllerUIGraphics(InputControlManager.instance.playerControllerActions.RightController, moveRightControllerPositions);
        SpawnPCUIGraphics(InputControlManager.instance.playerControllerActions.RightPC, moveRightPCPositions);
        SpawnControllerUIGraphics(InputControlManager.instance.playerControllerActions.DownController, crouchControllerPositions);
        SpawnPCUIGraphics(InputControlManager.instance.playerControllerActions.DownPC, crouchPCPositions);
        SpawnControllerUIGraphics(InputControlManager.instance.playerControllerActions.JumpController, jumpControllerPositions);
        SpawnPCUIGraphics(InputControlManager.instance.playerControllerActions.JumpPC, jumpPCPositions);
        SpawnControllerUIGraphics(InputControlManager.instance.playerControllerActions.Attack1Controller, attack1ControllerPositions);
        SpawnPCUIGraphics(InputControlManager.instance.playerControllerActions.Attack1PC, attack1PCPositions);
        SpawnControllerUIGraphics(InputControlManager.instance.playerControllerActions.Attack2Controller, attack2ControllerPositions);
        SpawnPCUIGraphics(InputControlManager.instance.playerControllerActions.Attack2PC, attack2PCPositions);
        SpawnControllerUIGraphics(InputControlManager.instance.playerControllerActions.Attack3Controller, attack3ControllerPositions);
        SpawnPCUIGraphics(InputControlManager.instance.playerControllerActions.Attack3PC, attack3PCPositions);
        SpawnControllerUIGraphics(InputControlManager.instance.playerControllerActions.DodgeController, dodgeControllerPositions);
        SpawnPCUIGraphics(InputControlManager.instance.playerControllerActions.DodgePC, dodgePCPositions);
        SpawnControllerUIGraphics(InputControlManager.instance.playerControllerActions.UpController, interactControllerPositions);
        SpawnPCUIGraphics(InputControlManager.instance.playerControllerActions.UpPC, interactPCPositions);

        GameDataManager.instance.SaveSystemSettings();
    }

    /// <summary>
    /// Restores the state RebindSelected changed, highlights the rebound row again, rebuilds the
    /// graphics from the new bindings and then notifies any listeners.
    /// </summary>
    public void EndBinding() {
        AudioManager.instance.PlayRoundRobinSFX(3);
        InputControlManager.instance.currentEventSystem.enabled = true;
        InputControlManager.instance.isRebindingKey = false;
        controlsMenuSelectables[controlsMenuIndex].Select();
        keyBindNotifier.SetActive(false);
        RemoveControlGraphics();
        RefreshControlSettings();
        if (EvOnChangeControllerSettings != null) {
            EvOnChangeControllerSettings();
        }
    }

    /// <summary>
    /// After the bindings are reset, the old graphics return to the pools and new ones are built
    /// from the reset bindings.
    /// </summary>
    public void ResetBindings() {
        AudioManager.instance.PlayRoundRobinSFX(3);
        InputControlManager.instance.playerControllerActions.Reset();
        RemoveControlGraphics();
        RefreshControlSettings();
    }

    /// <summary>
    /// Each pair splits inactive graphics ready for reuse (open) from those on screen (used). PC
    /// and controller have separate pairs because they come from different prefabs.
    /// </summary>
    public List<GameObject> openGraphicPoolPC;
    public List<GameObject> usedGraphicPoolPC;

    public List<GameObject> openGraphicPoolController;
    public List<GameObject> usedGraphicPoolController;

    /// <summary>
    /// For each binding, takes the front open graphic or makes a new one, moves it into the used
    /// pool, and sets its sprite from the binding. For example, two bindings with one pooled
    /// graphic reuse that one and instantiate one more.
    /// </summary>
    private void SpawnControllerUIGraphics(InControl.PlayerAction pa, Transform[] parentObjects) {
        for (int i = 0; i < pa.Bindings.Count; i++) {
            GameObject go;
            if (openGraphicPoolController.Count > 0) {
                go = openGraphicPoolController[0];
                openGraphicPoolController.RemoveAt(0);
                usedGraphicPoolController.Add(go);
            } else {
                go = Instantiate(buttonGraphic.gameObject) as GameObject;
                usedGraphicPoolController.Add(go);
            }
            // Setting parent keeps the world position, so the local position is zeroed afterwards
            // to snap the graphic onto its slot.
            go.transform.parent = parentObjects[i];
            go.transform.localPosition = Vector3.zero;
            UIButtonGraphic uibg = go.GetComponent<UIButtonGraphic>();
            uibg.SetButtonSprite(pa.Bindings[i]);
            go.SetActive(true);
        }
    }

    /// <summary>
    /// Same pooling as the controller version, but uses keyboardGraphic and shows each binding's
    /// Name as text.
    /// </summary>
    private void SpawnPCUIGraphics(InControl.PlayerAction pa, Transform[] parentObjects) {
        for (int i = 0; i < pa.Bindings.Count; i++) {
            GameObject go;
            if (openGraphicPoolPC.Count > 0) {
                go = openGraphicPoolPC[0];
                openGraphicPoolPC.RemoveAt(0);
                usedGraphicPoolPC.Add(go);
            } else {
                go = Instantiate(keyboardGraphic.gameObject) as GameObject;
                usedGraphicPoolPC.Add(go);
            }
            go.transform.parent = parentObjects[i];
            go.transform.localPosition = Vector3.zero;
            UIButtonGraphic uibg = go.GetComponent<UIButtonGraphic>();
            uibg.SetText(pa.Bindings[i].Name);
            go.SetActive(true);
        }
    }

    /// <summary>
    /// Deactivates each used graphic and moves it to its open pool. The used list is replaced only
    /// after the loop, because the foreach is still running over it.
    /// </summary>
    private void RemoveControlGraphics() {
        foreach (GameObject go in usedGraphicPoolController) {
            go.SetActive(false);
            openGraphicPoolController.Add(go);
        }
        usedGraphicPoolController = new List<GameObject>();
        foreach (GameObject go in usedGraphicPoolPC) {
            go.SetActive(false);
            openGraphicPoolPC.Add(go);
        }
        usedGraphicPoolPC = new List<GameObject>();
    }
}
