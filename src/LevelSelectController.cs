/*
 * Drives the two overlay panels of the level-select screen once a level on the tower is picked.
 * LevelSelector calls SelectLevel with the chosen index, which fills in the boss stats and fades
 * in the difficulty panel. Confirming a difficulty switches to the character panel, and picking a
 * character fades the screen and loads the level. Hover handlers write the difficulty and
 * character into GameDataManager as the player moves over buttons, so the values in place at
 * confirm time are the ones used. currentUIState decides which panel Update fades each frame,
 * while currentLevelWindow tells BackButton which step to undo.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class LevelSelectController : MonoBehaviour {

    public CanvasGroup difficultySelectCanvasGroup;
    public CanvasGroup characterSelectCanvasGroup;

    public Material levelTowerMaterial;

    public GameObject levelSelectControls;

    [Space(10)]
    [Header ("Difficulty Select:")]
    public string[] areaNames;
    public EnemyStatsUI[] enemyStatsUI;
    public Sprite[] bossPortraitSprites;
    public Sprite[] areaPreviewSprites;

    public TextMeshProUGUI areaNameText;
    public Image areaPreview;
    public Image bossPortrait;
    public TextMeshProUGUI bossName;
    public TextMeshProUGUI bossStats;

    public Selectable initialDifficultySelected;
    public Selectable initialCharacterSelected;
    private Selectable currentDifficultySelected;
    private Selectable currentCharacterSelected;

    /// <summary>
    /// Starts at LEVEL so that both panels fade toward zero until a level is picked.
    /// </summary>
    private UI_STATE currentUIState = UI_STATE.LEVEL;

    public GameObject controlsLabel;

    public bool levelTowerInteractable = true; //Inorder to not click the back button multiple times

    private int currentLevelIndex;

    private int currentLevelWindow; //0: difficulty select, 1: character select

    private bool hasInitiatedTutorial;
    /// <summary>
    /// Set once a character is chosen and never cleared in this class, so from then on back
    /// presses, the tutorial shortcut and further character picks are ignored while the level
    /// loads.
    /// </summary>
    private bool hasSelectedCharacter;

    private UITransitionsHandler uiTransitionHandler;

    private LevelSelector levelSelector;
    private EventSystem eventSystem;

    enum UI_STATE{
        DIFFICULTY,
        CHARACTER,
        LEVEL
    }

	// Use this for initialization
	void Start () {
        uiTransitionHandler = new UITransitionsHandler();
        levelSelector = FindObjectOfType<LevelSelector>();
        eventSystem = FindObjectOfType<EventSystem>();

        // Resets the tower material to opaque white.
        levelTowerMaterial.SetColor("_Color", Color.white);

        FadeController.instance.FadeOut();

        // Clears every InputControlManager mode flag so input handling starts from the
        // level-select state, whatever scene came before.
        InputControlManager.instance.isCGScene = false;
        InputControlManager.instance.isInTutorial = false;
        InputControlManager.instance.isInMainMenu = false;
        InputControlManager.instance.isLevelSelected = false;
        InputControlManager.instance.isInBattle = false;
        InputControlManager.instance.isBattleConcluded = false;

        PauseMenuManager.instance.SetPausePopupMenu();

        AudioManager.instance.PlayAmbientMusic(1);
    }

    // Update is called once per frame
    void Update () {
        ProcessUIState();
		// The tutorial shortcut works only in the character window and only once; it stores the
		// current level so the pause menu knows where to return after the tutorial.
		if(InputControlManager.instance.playerNavigationActions.Tutorial && currentLevelWindow == 1
           && !hasInitiatedTutorial && !hasSelectedCharacter){
            hasInitiatedTutorial = true;
            PauseMenuManager.instance.isTutorialFromFreeMode = true;
            PauseMenuManager.instance.levelAfterTutorialFreeMode = currentLevelIndex;
			StartCoroutine(CorToTutorial());
		}
	}

    public void SelectLevel(int levelIndex){
        currentLevelIndex = levelIndex;

        // Every level pick restarts at the difficulty step.
        currentLevelWindow = 0;

        InputControlManager.instance.isInMainMenu = false;
        
        levelSelectControls.SetActive(false);

        // Without a GameDataManager the boss and panel setup are skipped, but isLevelSelected
        // below is still set.
        if(GameDataManager.instance){
            GameDataManager.instance.SetCurrentBoss(currentLevelIndex);
            StartCoroutine(CorSelectLevel());
        }

        InputControlManager.instance.isLevelSelected = true;
    }

    public void BackButton(){
        // Undoes one step: from difficulty it returns to the tower, and from character it returns
        // to difficulty.
        if(hasSelectedCharacter)
            return;

        if(currentLevelWindow == 0){
            StartCoroutine(CorBackButton());
        }else if(currentLevelWindow == 1){
            StartCoroutine(CorBackFromCharacterSelect());
        }
    }

    public void SettingsButton(){
        PopUpManager.instance.OpenPopUp(0);
    }

    public void ConfirmDifficultyButton(){
        // All three difficulty buttons share this path. The difficulty itself was already stored
        // by the matching Hover method, so confirming only advances the window.
        currentLevelWindow = 1;
        StartCoroutine(CorSelectDifficulty());
        AudioManager.instance.PlayRoundRobinSFX(3);
    }

    public void NormalDifficultyButton(){
        ConfirmDifficultyButton();
    }

    public void HeroicDifficultyButton(){
        ConfirmDifficultyButton();
    }

    public void NightmareDifficultyButton(){
        ConfirmDifficultyButton();
    }

    public void HoverNormal(){
        AudioManager.instance.PlayRoundRobinSFX(0);
        // Storing the difficulty on hover and refreshing the stats right away makes the boss panel
        // preview each difficulty before it is confirmed.
        GameDataManager.instance.currentDifficulty = GameDataManager.DIFFICULTY.Novice;
        UpdateStats();
    }

    public void HoverHeroic(){
        AudioManager.instance.PlayRoundRobinSFX(0);
        GameDataManager.instance.currentDifficulty = GameDataManager.DIFFICULTY.Heroic;
        UpdateStats();
    }

    public void HoverNightmare(){
        AudioManager.instance.PlayRoundRobinSFX(0);
        GameDataManager.instance.currentDifficulty = GameDataManager.DIFFICULTY.Nightmare;
        UpdateStats();
    }

    public void UpdateStats(){
        // areaNames, bossPortraitSprites, areaPreviewSprites and enemyStatsUI are all indexed by
        // currentLevelIndex, so each needs an entry for every selectable level.
        areaNameText.text = areaNames[currentLevelIndex];
        if(bossPortrait.sprite != bossPortraitSprites[currentLevelIndex])
            bossPortrait.sprite = bossPortraitSprites[currentLevelIndex];

        if(areaPreview.sprite != areaPreviewSprites[currentLevelIndex])
            areaPreview.sprite = areaPreviewSprites[currentLevelIndex];

        // Each branch writes the name and five stat lines. Health, damage and range become rows of
        // sprite icons through SymbolConverter, while type and special are plain text. Heroic and
        // Nightmare names are wrapped in orange or red rich-text color tags, and a difficulty
        // outside these three leaves the previous text in place.
        if(GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Novice){
            bossName.text = enemyStatsUI[currentLevelIndex].enemyName;
            bossStats.text = SymbolConverter(0, enemyStatsUI[currentLevelIndex].normalHealth)
                + "\n" + SymbolConverter(0, enemyStatsUI[currentLevelIndex].normalDamage)
                + "\n" + SymbolConverter(0, enemyStatsUI[currentLevelIndex].normalRange)
                + "\n" + enemyStatsUI[currentLevelIndex].normalType
                + "\n" + enemyStatsUI[currentLevelIndex].normalSpecial;

        }else if(GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Heroic){
            bossName.text = "<color=orange>Heroic " + enemyStatsUI[currentLevelIndex].enemyName + "</color>";
            bossStats.text = SymbolConverter(0, enemyStatsUI[currentLevelIndex].heroicHealth)
                + "\n" + SymbolConverter(0, enemyStatsUI[currentLevelIndex].heroicDamage)
                + "\n" + SymbolConverter(0, enemyStatsUI[currentLevelIndex].heroicRange)
                + "\n" + enemyStatsUI[currentLevelIndex].heroicType
                + "\n" + enemyStatsUI[currentLevelIndex].heroicSpecial;

        }else if(GameDataManager.instance.currentDifficulty == GameDataManager.DIFFICULTY.Nightmare){
            bossName.text = "<color=red>Nightmare " + enemyStatsUI[currentLevelIndex].enemyName + "</color>";
            bossStats.text = SymbolConverter(0, enemyStatsUI[currentLevelIndex].nightmareHealth)
                + "\n" + SymbolConverter(0, enemyStatsUI[currentLevelIndex].nightmareDamage)
                + "\n" + SymbolConverter(0, enemyStatsUI[currentLevelIndex].nightmareRange)
                + "\n" + enemyStatsUI[currentLevelIndex].nightmareType
                + "\n" + enemyStatsUI[currentLevelIndex].nightmareSpecial;

        }
    }

    /// <summary>
    /// Builds a TextMeshPro rich-text string with one sprite tag per unit of amout. For example,
    /// symbolIndex 0 and amout 3 give "&lt;sprite=0&gt;&lt;sprite=0&gt;&lt;sprite=0&gt;", and zero
    /// or negative amounts give an empty string.
    /// </summary>
    string SymbolConverter(int symbolIndex, int amout){
        string returnString = string.Empty;

        for(int i = 0; i < amout; i++){
            returnString += "<sprite=" + symbolIndex + ">";
        }

        return returnString;
    }

    public void SelectCharacter(int index){
        if(hasSelectedCharacter)
            return;

        // Turning the panel off at once, along with the flag below, stops further picks during the
        // two-second fade.
        characterSelectCanvasGroup.interactable = false;
        StartCoroutine(CorToNextLevel());
        AudioManager.instance.PlayRoundRobinSFX(3);
        AudioManager.instance.PlayRoundRobinSFX(9);
        hasSelectedCharacter = true;
    }

    public void HoverPaladin(){
        // SelectCharacter sets no character, so the value left here by the last hover is what
        // GameDataManager holds when the level loads.
        GameDataManager.instance.currentCharacter = GameDataManager.CHARACTERS.Paladin;
        AudioManager.instance.PlayRoundRobinSFX(0);
    }

    public void HoverArcher(){
        GameDataManager.instance.currentCharacter = GameDataManager.CHARACTERS.Archer;
        AudioManager.instance.PlayRoundRobinSFX(0);
    }

    public void HoverMage(){
        GameDataManager.instance.currentCharacter = GameDataManager.CHARACTERS.Mage;
        AudioManager.instance.PlayRoundRobinSFX(0);
    }

    public void HoverAssassin(){
        GameDataManager.instance.currentCharacter = GameDataManager.CHARACTERS.Assassin;
        AudioManager.instance.PlayRoundRobinSFX(0);
    }

    public void SetCurrentlySelectedDifficulty(Selectable selected){
        // Remembers a difficulty button so SelectDifficultyUI can focus it again when the panel
        // reopens.
        currentDifficultySelected = selected;
    }

    /// <summary>
    /// Moves panel alphas toward the state's targets at 3 units per unscaled second, so a full fade
    /// takes about a third of a second and still runs while time is paused. In every state the
    /// panel not in use fades toward 0.
    /// </summary>
    void ProcessUIState(){
        if(currentUIState == UI_STATE.LEVEL){
            if(difficultySelectCanvasGroup.alpha > 0){
                difficultySelectCanvasGroup.alpha -= Time.unscaledDeltaTime * 3;
            }

            if(characterSelectCanvasGroup.alpha > 0){
                characterSelectCanvasGroup.alpha -= Time.unscaledDeltaTime * 3;
            }
        }else if(currentUIState == UI_STATE.DIFFICULTY){
            if(difficultySelectCanvasGroup.alpha < 1){
                difficultySelectCanvasGroup.alpha += Time.unscaledDeltaTime * 3;
            }

            if(characterSelectCanvasGroup.alpha > 0){
                characterSelectCanvasGroup.alpha -= Time.unscaledDeltaTime * 3;
            }
        }else if(currentUIState == UI_STATE.CHARACTER){
            if(difficultySelectCanvasGroup.alpha > 0){
                difficultySelectCanvasGroup.alpha -= Time.unscaledDeltaTime * 3;
            }

            if(characterSelectCanvasGroup.alpha < 1){
                characterSelectCanvasGroup.alpha += Time.unscaledDeltaTime * 3;
            }
        }
	}

	IEnumerator CorToNextLevel(){

        FadeController.instance.FadeIn();

        // Unlike the realtime waits of the panel switches, this wait uses scaled time, so the fade
        // runs for two game seconds before the music stops and the level loads.
        yield return new WaitForSeconds(2.0f);
        AudioManager.instance.FadeoutMusic();
        AudioManager.instance.StopAmbientMusic();
        LevelLoader.instance.LoadLevelFromIndex(currentLevelIndex);
	}

    IEnumerator CorToTutorial()
    {
        FadeController.instance.FadeIn();

        yield return new WaitForSeconds(2.0f);
        AudioManager.instance.FadeoutMusic();
        AudioManager.instance.StopAmbientMusic();
        LevelLoader.instance.LoadLevel("Tutorial");
    }

    IEnumerator CorBackFromCharacterSelect(){

        // Steps run in this order: focus moves, the old panel stops taking input, the state flips
        // so Update starts the cross-fade, and only after half a real second does the new panel
        // accept input.
        AudioManager.instance.PlayRoundRobinSFX(7);

        SelectDifficultyUI();
        characterSelectCanvasGroup.interactable = false;
        characterSelectCanvasGroup.blocksRaycasts = false;
        currentUIState = UI_STATE.DIFFICULTY;
        yield return new WaitForSecondsRealtime(0.5f);

        difficultySelectCanvasGroup.interactable = true;
        difficultySelectCanvasGroup.blocksRaycasts = true;

        // The window returns to 0 only after the wait, so a back press during it is still handled
        // as leaving character select.
        currentLevelWindow = 0;
    }

    /// <summary>
    /// Mirrors CorBackFromCharacterSelect in the other direction; ConfirmDifficultyButton has
    /// already set currentLevelWindow to 1 before this runs.
    /// </summary>
    IEnumerator CorSelectDifficulty(){
        AudioManager.instance.PlayRoundRobinSFX(7);
        SelectCharacterUI();
        difficultySelectCanvasGroup.interactable = false;
        difficultySelectCanvasGroup.blocksRaycasts = false;
        currentUIState = UI_STATE.CHARACTER;
        yield return new WaitForSecondsRealtime(0.5f);

        characterSelectCanvasGroup.interactable = true;
        characterSelectCanvasGroup.blocksRaycasts = true;

    }

    IEnumerator CorSelectLevel(){

        controlsLabel.SetActive(true);

        levelTowerInteractable = false;

        // Stats are filled in before the fade-in, using whatever difficulty GameDataManager
        // already holds.
        UpdateStats();

        currentUIState = UI_STATE.DIFFICULTY;
        yield return new WaitForSecondsRealtime(0.5f);

        difficultySelectCanvasGroup.interactable = true;
        difficultySelectCanvasGroup.blocksRaycasts = true;

        // Focus is set only after the wait, once the panel takes input.
        SelectDifficultyUI();
    }

    IEnumerator CorBackButton(){

        levelSelectControls.SetActive(true);

        AudioManager.instance.PlayRoundRobinSFX(7);
        controlsLabel.SetActive(false);

        difficultySelectCanvasGroup.interactable = false;
        difficultySelectCanvasGroup.blocksRaycasts = false;
        currentUIState = UI_STATE.LEVEL;
        yield return new WaitForSecondsRealtime(0.5f);

        // Control goes back to LevelSelector only after the half-second fade-out, so tower
        // navigation resumes once the panel has faded.
        levelTowerInteractable = true;
        InputControlManager.instance.isLevelSelected = false;
        levelSelector.BackToLevelSelect();
    }

    IEnumerator CorFadeOutLevel(){
        // Changes the tower material's alpha by 2 per second, one step per frame, keeping RGB
        // white until alpha crosses the bound.
        while(levelTowerMaterial.GetColor("_Color").a > 0){
            Color nextColor = new Color(1, 1, 1, (levelTowerMaterial.GetColor("_Color").a - (Time.deltaTime * 2)));
            levelTowerMaterial.SetColor("_Color", nextColor);
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator CorFadeInLevel(){
        while(levelTowerMaterial.GetColor("_Color").a < 1){
            Color nextColor = new Color(1, 1, 1, (levelTowerMaterial.GetColor("_Color").a + (Time.deltaTime * 2)));
            levelTowerMaterial.SetColor("_Color", nextColor);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// The first opening focuses the initial button and remembers it; later openings focus the last
    /// remembered button.
    /// </summary>
    void SelectDifficultyUI(){
        if(currentDifficultySelected == null){
            initialDifficultySelected.Select();
            currentDifficultySelected = initialDifficultySelected;
        }else{
            currentDifficultySelected.Select();
        }
    }

    void SelectCharacterUI()
    {
        if (currentCharacterSelected == null)
        {
            initialCharacterSelected.Select();
            currentCharacterSelected = initialCharacterSelected;
        }
        else
        {
            currentCharacterSelected.Select();
        }
    }

    public void PlayRoundRobinSFX(int index){
        AudioManager.instance.PlayRoundRobinSFX(index);
    }

    public void SetCurrentlySelectedCharacter(Selectable selected)
    {
        currentCharacterSelected = selected;
    }

}
