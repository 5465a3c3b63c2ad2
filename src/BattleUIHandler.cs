/*
 * Drives the on-screen boss battle HUD and the start and phase-change sequences around it. Update
 * waits until the player exists, the screen fade has cleared and, outside tutorials, an enemy
 * exists. It then runs the start sequence once other code sets battleStart, or runs the tutorial
 * start right away. Other scripts push changes through the public Update*, Damage*, Show/Hide and
 * NextPhase calls, which scale bar widths, flash outlines or fade dynamicCanvasGroup. NextPhase
 * refills both bars, uses up one phase icon, advances phaseCounter and hands the boss its next
 * attack pattern.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BattleUIHandler : MonoBehaviour
{
    /// <summary>
    /// When true, Awake skips building the phase icon caches and Update runs the short tutorial
    /// start instead of the full battle start, so phase-change code must not run in this mode.
    /// </summary>
    public bool isTutorial;

    /// <summary>
    /// The start, end, show and hide coroutines fade this group between alpha 0 and 1, and alpha is
    /// the only thing they change on it.
    /// </summary>
    public CanvasGroup dynamicCanvasGroup;

    public PlayerControl playerControl;
    public EnemyBase enemyBase;

    public Image playerIcon;

    public Image playerHPBar;
    public Image playerEnergyBar;

    public Image enemyIcon;
    public Image enemyHPBar;

    public Outline playerHPOutline;
    public Outline playerStaminaOutline;
    public Outline enemyHPOutline;

    /// <summary>
    /// Cleared for the length of the battle start sequence and set back once controls are released;
    /// this class only writes it.
    /// </summary>
    public bool playerShouldMove = true;

    public Text enemyNameText;

    public Sprite[] playerIconSprites;
    public Sprite[] enemyIconSprites;

    /// <summary>
    /// Phase icons are used from the highest index downward: the start sequence reveals them
    /// upward, and each phase change blacks out the current one and steps currentPhaseIndex down.
    /// </summary>
    public Image[] phaseImages;
    /// <summary>
    /// Enemy HP bar color per phase. Element 0 is applied in Awake and element phaseCounter after
    /// each change, so when not empty it needs one entry per boss phase.
    /// </summary>
    public Color[] enemyHPPhaseColors;

    public int phaseCount;
    /// <summary>
    /// Index into phaseImages of the icon for the boss's current phase, or -1 when no icon remains.
    /// </summary>
    public int currentPhaseIndex;

    public GameObject battleStartObject;

    /// <summary>
    /// Set once by Update and never cleared here. The Update* bar methods do nothing until then,
    /// because playerControl or enemyBase may not be assigned yet.
    /// </summary>
    public bool isInitialized;
    /// <summary>
    /// Set by other code. Update starts the battle start sequence once this and isInitialized are
    /// both true, and Close/Hide/ShowBattleUI ignore calls while it is false.
    /// </summary>
    public bool battleStart;
    public bool battleEnd;

    public Transform enemyPortrait;

    /// <summary>
    /// Puts the enemy on hold only on the first initialized frame.
    /// </summary>
    private bool doOnce;
    /// <summary>
    /// Guards both start coroutines so that only one of them runs, and only once.
    /// </summary>
    private bool doOnceBattleStart;

    /// <summary>
    /// Number of phase transitions completed so far. It indexes enemyHPPhaseColors and
    /// enemyBase.phaseHPs and selects the boss pattern in ChangeEnemyPhase.
    /// </summary>
    private int phaseCounter;

    /// <summary>
    /// Per-icon components cached in Awake so the phase coroutines can toggle them; left null in
    /// tutorials.
    /// </summary>
    private AnimateScale[] phaseAnimateScales;
    private Outline[] phaseOutlines;

    private CameraController cameraController;
    private BattleManager battleManager;
    private LevelManager levelManager;
    private BattleMusicManager battleMusicManager;

    private void Awake()
    {
        // initialize
        cameraController = FindObjectOfType<CameraController>();
        battleManager = FindObjectOfType<BattleManager>();
        VictoryScreenManager.instance.currentBattleUIHandler = this;
        levelManager = FindObjectOfType<LevelManager>();
        battleMusicManager = FindObjectOfType<BattleMusicManager>();

        if (!isTutorial)
        {
            // get the animate scale script on phase icon
            phaseAnimateScales = new AnimateScale[phaseImages.Length];
            phaseOutlines = new Outline[phaseImages.Length];
            for (int i = 0; i < phaseImages.Length; i++)
            {
                // Each phase icon needs an AnimateScale and an Outline component, which the start
                // and phase-change coroutines toggle.
                phaseAnimateScales[i] = phaseImages[i].GetComponent<AnimateScale>();
                phaseOutlines[i] = phaseImages[i].GetComponent<Outline>();
            }

            // change enemy HP color for first phase
            if (enemyHPPhaseColors.Length > 0)
            {
                // Tints the bar for the first phase; later phases take
                // enemyHPPhaseColors[phaseCounter].
                enemyHPBar.color = enemyHPPhaseColors[0];
            }
        }

        // check if current character is caster to change mana bar color
        if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Mage)
            playerEnergyBar.color = Color.cyan;
    }

    // Update is called once per frame
    private void Update()
    {
        if (isInitialized)
        {
            // Holding the boss on the first initialized frame keeps it still until the start
            // sequence releases it.
            if (!doOnce)
            {
                doOnce = true;
                if (!isTutorial)
                {
                    enemyBase.isOnHold = true;
                }
            }
        } else
        {
            // This works out to "enemyBase present or in a tutorial". Initialization then also
            // waits for the player and for the screen fade to be fully transparent.
            if (enemyBase && !isTutorial || isTutorial)
            {
                if (playerControl && FadeController.instance.fadeCanvasGroup.alpha <= 0)
                {
                    isInitialized = true;
                }
            }
        }

        // Normal battles need battleStart from outside before the sequence runs, while tutorials
        // start as soon as they are initialized. doOnceBattleStart makes either coroutine run a
        // single time.
        if (isInitialized && battleStart && !isTutorial)
        {
            if (!doOnceBattleStart)
            {
                doOnceBattleStart = true;
                StartCoroutine(CorBattleStart());
            }
        } else if (isInitialized && isTutorial && !doOnceBattleStart)
        {
            doOnceBattleStart = true;
            StartCoroutine(CorTutorialStart());
        }
    }

    // called to update player HP
    public void UpdatePlayerHP()
    {
        if (!isInitialized)
            return;

        // The health ratio is clamped to 0..1 and written to the x scale, so the bar's pivot
        // decides which side it shrinks toward. For example, 75 of 100 health gives x = 0.75, and
        // -10 health gives 0.
        float tempPercentage = playerControl.currentHealth / playerControl.maxHealth;
        if (tempPercentage < 0)
            tempPercentage = 0;
        if (tempPercentage > 1)
            tempPercentage = 1;
        playerHPBar.transform.localScale = new Vector3(tempPercentage, playerHPBar.transform.localScale.y, playerHPBar.transform.localScale.z);
    }

    // called to update player stamina
    public void UpdatePlayerEnergy()
    {
        if (!isInitialized)
            return;

        // Uses the same clamped ratio as the HP bar; for example, 30 of 120 energy gives x = 0.25.
        float tempPercentage = playerControl.currentEnergy / playerControl.maxEnergy;
        if (tempPercentage < 0)
            tempPercentage = 0;
        if (tempPercentage > 1)
            tempPercentage = 1;
        playerEnergyBar.transform.localScale = new Vector3(tempPercentage, playerEnergyBar.transform.localScale.y, playerEnergyBar.transform.localScale.z);
    }

    // called to update enemy HP
    public void UpdateEnemyHP()
    {
        if (!isInitialized)
            return;

        float current = enemyBase.currentHealth;
        float max = enemyBase.maxHealth;

        // The ratio is negated, clamped to -1..0 and negated back, so the net result is the ratio
        // clamped to 0..1. For example, 45 of 60 health gives -0.75 and a scale of 0.75, and
        // health below zero gives 0.
        float tempPercentage = -1 * (current / max);
        if (tempPercentage > 0)
            tempPercentage = 0;
        if (tempPercentage < -1)
            tempPercentage = -1;

        enemyHPBar.transform.localScale = new Vector3(-tempPercentage, enemyHPBar.transform.localScale.y, enemyHPBar.transform.localScale.z);
    }

    // called to update player icon
    public void UpdatePlayerIcon(string value)
    {
        // Sprite order in playerIconSprites is Paladin, Archer, Mage, Assassin; any other string
        // leaves the icon unchanged.
        switch (value)
        {
            case "Paladin":
                playerIcon.sprite = playerIconSprites[0];
                break;

            case "Archer":
                playerIcon.sprite = playerIconSprites[1];
                break;

            case "Mage":
                playerIcon.sprite = playerIconSprites[2];
                break;

            case "Assassin":
                playerIcon.sprite = playerIconSprites[3];
                break;
        }
    }

    // called to update enemy icon
    public void UpdateEnemyIcon(int index)
    {
        enemyIcon.sprite = enemyIconSprites[index];
        // Indices of 11 and up also mirror the portrait horizontally and move it to x = -150;
        // lower indices leave the portrait as it is.
        if (index >= 11 && enemyPortrait)
        {
            enemyPortrait.localScale = new Vector3(-1, 1, 1);
            enemyPortrait.GetComponent<RectTransform>().localPosition = new Vector3(-150, 0, 0);
        }
    }

    // called to update enemy name
    public void UpdateEnemyName()
    {
        // The difficulty enum's name is put in front of the boss name, so a Heroic Minotaur reads
        // "Heroic Minotaur". Bosses without a case keep the previous text.
        switch (GameDataManager.instance.currentBoss)
        {
            case GameDataManager.BOSSES.SlimeKing:
                enemyNameText.text = GameDataManager.instance.currentDifficulty + " Slime King";
                break;
            case GameDataManager.BOSSES.Minotaur:
                enemyNameText.text = GameDataManager.instance.currentDifficulty + " Minotaur";
                break;
            case GameDataManager.BOSSES.Reaper:
                enemyNameText.text = GameDataManager.instance.currentDifficulty + " Reaper";
                break;
            case GameDataManager.BOSSES.Golem:
                enemyNameText.text = GameDataManager.instance.currentDifficulty + " Ethereal Guardian";
                break;
            case GameDataManager.BOSSES.SandWorm:
                enemyNameText.text = GameDataManager.instance.currentDifficulty + " Sand Worm";
                break;
            case GameDataManager.BOSSES.Goblin:
                enemyNameText.text = GameDataManager.instance.currentDifficulty + " Swindler";
                break;
            case GameDataManager.BOSSES.Mushroom:
                enemyNameText.text = GameDataManager.instance.currentDifficulty + " Kio";
                break;
            case GameDataManager.BOSSES.Samurai:
                enemyNameText.text = GameDataManager.instance.currentDifficulty + " Lightning Samurai";
                break;
            case GameDataManager.BOSSES.Angel:
                enemyNameText.text = GameDataManager.instance.currentDifficulty + " Rileth the Pure";
                break;
            case GameDataManager.BOSSES.Overlord:
                enemyNameText.text = GameDataManager.instance.currentDifficulty + " Eternal Watcher";
                break;
            case GameDataManager.BOSSES.Wolf:
                enemyNameText.text = GameDataManager.instance.currentDifficulty + " Giga Frost Wolf";
                break;
            case GameDataManager.BOSSES.ArcherEnemy:
                enemyNameText.text = GameDataManager.instance.currentDifficulty + " Faindrel Ashelm";
                break;
            case GameDataManager.BOSSES.PaladinEnemy:
                enemyNameText.text = GameDataManager.instance.currentDifficulty + " Lionel Blueheart";
                break;
            case GameDataManager.BOSSES.MageEnemy:
                enemyNameText.text = GameDataManager.instance.currentDifficulty + " Lord Snicklefritz";
                break;
            case GameDataManager.BOSSES.AssassinEnemy:
                enemyNameText.text = GameDataManager.instance.currentDifficulty + " \"Dark Echo\"";
                break;
            case GameDataManager.BOSSES.DarkestEcho:
                enemyNameText.text = GameDataManager.instance.currentDifficulty + " \"DARKEST ECHO\"";
                break;
            case GameDataManager.BOSSES.MerchantEnemy:
                enemyNameText.text = GameDataManager.instance.currentDifficulty + " Crazed Guy";
                break;
            case GameDataManager.BOSSES.Creator:
                enemyNameText.text = GameDataManager.instance.currentDifficulty + " The Creator";
                break;
        }
    }

    // triggered when player clicks the pause button
    public void PauseButton()
    {
        PauseMenuManager.instance.PauseGame();
    }

    // triggered when enemy is switching to another phase
    public void NextPhase()
    {
        // Freezes the boss and turns off its attack colliders before the transition, so its
        // attacks cannot land while the coroutine animates the bars.
        enemyBase.DisableAttackColliders();
        enemyBase.isOnHold = true;
        enemyBase.timeManager.SlowDownTime(1f, 0.3f);
        StartCoroutine(CorNextPhase());
    }

    // called to trigger damage to enemy
    public void DamageEnemy()
    {
        // Outline flashes are skipped when the battle UI is disabled in game data; the same check
        // gates DamagePlayer and NotEnoughEnergy.
        if (GameDataManager.instance.isBattleUIEnabled)
            StartCoroutine(CorDamageEnemy());
    }

    // called to trigger damage to player
    public void DamagePlayer()
    {
        if (GameDataManager.instance.isBattleUIEnabled)
            StartCoroutine(CorDamagePlayer());
    }

    // called to trigger outline to stamina, which means player has attempted to use skill without stamina
    public void NotEnoughEnergy()
    {
        // The sound plays even when the UI flash is skipped.
        AudioManager.instance.PlayRoundRobinSFX(15);

        if (GameDataManager.instance.isBattleUIEnabled)
            StartCoroutine(CorNotEnoughEnergy());
    }

    // called to close the battle UI
    public void CloseBattleUI()
    {
        // Until the battle start is allowed, close, hide and show requests are ignored.
        if (!battleStart)
            return;

        StartCoroutine(CorBattleEnd());
    }

    // called to hide the battle UI
    public void HideBattleUI()
    {
        if (!battleStart)
            return;
        // Both fades are started and stopped by name, which lets each call cancel the opposite
        // fade still in progress; StopCoroutine with a string only stops coroutines started by
        // that name.
        StopCoroutine("CorShowUI");
        StartCoroutine("CorHideUI");
    }

    // called to show the battle UI
    public void ShowBattleUI()
    {
        if (!battleStart)
            return;

        // if battle has concluded, do not bring up ui
        if (battleManager.hasConcluded)
            return;

        StopCoroutine("CorHideUI");
        StartCoroutine("CorShowUI");
    }

    /// <summary>
    /// Runs once per battle. It holds the player and allies, waits in tutorials, fades the HUD in
    /// and reveals the phase icons. It then shows the start banner for 3 seconds, points the camera
    /// at the player and releases every combatant.
    /// </summary>
    IEnumerator CorBattleStart()
    {
        // indicate that player has arrived at boss level
        BattleManager battleManager = FindObjectOfType<BattleManager>();
        battleManager.UnlockFreeModeLevel();

        // play battle music
        battleMusicManager.PlayBattleMusic(0);

        // remove the dialogue blackBackground
        DialogueManager.instance.RemoveBlackBG();

        DialogueManager.instance.hasFocused = false;

        playerControl.isOnHold = true;
        playerShouldMove = false;

        // Allies are held when game data says they are present; they are released later based on
        // battleManager.spawnAllies.
        if (GameDataManager.instance.isWithAllies && battleManager)
        {
            battleManager.enemyBaseAlly1.isOnHold = true;
            battleManager.enemyBaseAlly2.isOnHold = true;
            battleManager.enemyBaseAlly3.isOnHold = true;
        }

        PauseMenuManager.instance.SetPausePopupMenu();

        // if in tutorial, wait a while before bringing up the battle UI
        float delayTimer = 0;
        // The tutorial delay counts unscaled time, so it lasts 6 real seconds whatever
        // Time.timeScale is.
        if (InputControlManager.instance.isInTutorial)
        {
            while (delayTimer < 6f)
            {
                delayTimer += Time.unscaledDeltaTime;
                yield return new WaitForEndOfFrame();
            }
        }

        if (GameDataManager.instance.isBattleUIEnabled)
        {
            // The fade-in uses scaled time, so it takes about one second at normal time scale and
            // stalls while time is stopped.
            while (dynamicCanvasGroup.alpha < 1)
            {
                dynamicCanvasGroup.alpha += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
        }

        // activate number of phases in UI
        int numOfPhases = enemyBase.phases - 1; // -1 to reduced to 0-index
        // Reveals one icon per phase change still to come, half a second apart. For example,
        // phases = 3 shows icons 0 and 1 and makes 1 current, while phases = 1 shows none and
        // leaves currentPhaseIndex at -1.
        int counter = 0;
        while (counter < numOfPhases)
        {
            phaseImages[counter].transform.parent.gameObject.SetActive(true);
            AudioManager.instance.PlayRoundRobinSFX(12);
            yield return new WaitForSeconds(0.5f);

            counter++;
        }
        currentPhaseIndex = counter - 1;
        // Only the current icon pulses, and there is none to animate when the boss has a single
        // phase.
        if (currentPhaseIndex >= 0)
            phaseAnimateScales[currentPhaseIndex].enabled = true;

        yield return new WaitForSeconds(0.5f);
        battleStartObject.SetActive(true);

        AudioManager.instance.PlayRoundRobinSFX(11);

        yield return new WaitForSeconds(3f);

        // Golem and Angel fights follow the player's transform directly; every other boss uses the
        // player's camera anchor.
        if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Golem || GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Angel)
            cameraController.targetTransofrm = playerControl.transform;
        else
            cameraController.targetTransofrm = playerControl.cameraTransformPosition;
        cameraController.startBattle = true;
        battleStartObject.SetActive(false);
        playerControl.disableMobileControls = false;
        playerControl.disablePCControls = false;
        enemyBase.isOnHold = false;
        playerControl.isOnHold = false;

        if (battleManager.spawnAllies)
        {
            battleManager.enemyBaseAlly1.isOnHold = false;
            battleManager.enemyBaseAlly2.isOnHold = false;
            battleManager.enemyBaseAlly3.isOnHold = false;
        }
        playerShouldMove = true;

        // startBattle is set on every EnemyBase in the scene, not only on enemyBase and the three
        // allies.
        EnemyBase[] enemyBases = FindObjectsOfType<EnemyBase>();
        foreach (EnemyBase enemy in enemyBases)
        {
            enemy.startBattle = true;
        }
    }

    IEnumerator CorTutorialStart()
    {
        if (GameDataManager.instance.isBattleUIEnabled)
        {
            while (dynamicCanvasGroup.alpha < 1)
            {
                // This fade uses unscaled time, so it completes even when time is slowed or
                // stopped.
                dynamicCanvasGroup.alpha += Time.unscaledDeltaTime;
                yield return new WaitForEndOfFrame();
            }
        }
        cameraController.startBattle = true;
        playerControl.isOnHold = false;
    }

    IEnumerator CorBattleEnd()
    {
        // Flagged at once, before the fade. The fade runs on scaled time at double speed, so it
        // takes about half a second.
        battleEnd = true;

        while (dynamicCanvasGroup.alpha > 0)
        {
            dynamicCanvasGroup.alpha -= Time.deltaTime * 2;
            yield return new WaitForEndOfFrame();
        }
    }

    // triggered when boss transitions into next phase
    IEnumerator CorNextPhase()
    {
        // The player's phase-change flag stays set for the whole transition; it is cleared only
        // after the new pattern and camera have been restored.
        playerControl.isChangingPhase = true;

        // set camera focus to enemy boss
        cameraController.targetTransofrm = enemyBase.transform;
        // save camera LERP limit to temp, restore value later
        Vector2 tempCamMin = cameraController.minCamTransformValue;
        Vector2 tempCamMax = cameraController.maxCamTransformValue;
        // set LERP limit to focus camera at character, so it'll be able to zoom camera further
        cameraController.minCamTransformValue = new Vector2(-7.25f, 1.5f);
        // Keeps the original y maximum; only the x limits and the y minimum are overridden.
        cameraController.maxCamTransformValue = new Vector2(7.25f, tempCamMax.y);
        // start camera zoom
        enemyBase.cameraController.StartChangeFOV(78f, 60f, 0f);

        // disable "animate scale" script of hp
        phaseAnimateScales[currentPhaseIndex].enabled = false;
        // make current phase X bigger and transition to black
        phaseImages[currentPhaseIndex].transform.localScale = new Vector3(1.85f, 1.85f, 1.85f);

        int redFlashCounter = 0;
        // Ten toggles 0.2 s apart make the outline blink for 2 seconds. The outline is then forced
        // off, whatever state it ended in.
        while (redFlashCounter < 10)
        {
            if (phaseOutlines[currentPhaseIndex].enabled)
            {
                phaseOutlines[currentPhaseIndex].enabled = false;
            } else
            {
                phaseOutlines[currentPhaseIndex].enabled = true;
            }

            redFlashCounter++;
            yield return new WaitForSeconds(0.2f);
        }

        // transition to black background
        phaseOutlines[currentPhaseIndex].enabled = false;
        phaseImages[currentPhaseIndex].color = Color.black;

        // switch boss to next phase
        enemyBase.currentPhase--;

        // increment phase
        currentPhaseIndex--;
        // currentPhaseIndex walks down through the icons while phaseCounter walks up through
        // colors, HP values and patterns. For example, a three-phase boss goes from index 1 /
        // counter 0 to index 0 / counter 1, then to -1 / 2.
        phaseCounter++;

        // change the outlines to green to indicate a positive change
        playerHPOutline.effectColor = Color.green;
        playerHPOutline.enabled = true;
        enemyHPOutline.effectColor = Color.green;
        enemyHPOutline.enabled = true;

        // change color of enemy hp bar to indicate that the boss is in a new phase
        if (enemyHPPhaseColors.Length > 0)
        {
            enemyHPBar.color = enemyHPPhaseColors[phaseCounter];
        }

        // catch udner HP bars
        float healAmount = 0;
        // The player heal is a fraction of max health that depends on difficulty: 40% on Novice,
        // 25% on Heroic, and none on Nightmare or any other difficulty.
        switch (GameDataManager.instance.currentDifficulty)
        {
            case GameDataManager.DIFFICULTY.Novice:
                healAmount = 0.4f;
                break;
            case GameDataManager.DIFFICULTY.Heroic:
                healAmount = 0.25f;
                break;
            case GameDataManager.DIFFICULTY.Nightmare:
                healAmount = 0.0f;
                break;
        }
        // Capped at max health. For example, 70 of 100 on Novice becomes 100 (ratio 1), and 50 of
        // 100 on Heroic becomes 75 (ratio 0.75).
        float finalCharacterHP = playerControl.currentHealth + (playerControl.maxHealth * healAmount) > playerControl.maxHealth ? playerControl.maxHealth : playerControl.currentHealth + (playerControl.maxHealth * healAmount);
        float finalCharacterHPPercentage = finalCharacterHP / playerControl.maxHealth;

        // Each frame both bars grow by half the frame time, so a bar fills its full width in about
        // 2 seconds of scaled time. The loop runs until the enemy bar reaches 1 and the player bar
        // reaches its target, and the player outline goes off as soon as the player bar is done.
        while (enemyHPBar.transform.localScale.x < 1 || playerHPBar.transform.localScale.x < finalCharacterHPPercentage)
        {
            if (playerHPBar.transform.localScale.x < finalCharacterHPPercentage)
            {
                playerHPBar.transform.localScale = new Vector3(playerHPBar.transform.localScale.x + Time.deltaTime / 2f, playerHPBar.transform.localScale.y, playerHPBar.transform.localScale.z);
            } else
            {
                if (playerHPOutline.enabled)
                    playerHPOutline.enabled = false;
            }

            if (enemyHPBar.transform.localScale.x < 1f)
            {
                enemyHPBar.transform.localScale = new Vector3(enemyHPBar.transform.localScale.x + Time.deltaTime / 2f, enemyHPBar.transform.localScale.y, enemyHPBar.transform.localScale.z);
            }

            yield return new WaitForEndOfFrame();
        }

        // The last step can overshoot 1, so the enemy bar is snapped to exactly full.
        enemyHPBar.transform.localScale = new Vector3(1f, enemyHPBar.transform.localScale.y, enemyHPBar.transform.localScale.z);
        enemyHPOutline.enabled = false;
        playerHPOutline.enabled = false;

        // enable animscale scripts on hp
        if (currentPhaseIndex >= 0)
            phaseAnimateScales[currentPhaseIndex].enabled = true;

        // catch up over HP
        enemyBase.currentHealth = enemyBase.phaseHPs[phaseCounter];
        // Current and max are both set to phaseHPs[phaseCounter], so the new phase starts at full
        // health, matching the bar just filled. The player's real health is applied only now,
        // after its bar animation.
        enemyBase.maxHealth = enemyBase.phaseHPs[phaseCounter];
        playerControl.currentHealth = finalCharacterHP;

        // Must come after phaseCounter is incremented, since the pattern is picked from it.
        ChangeEnemyPhase(); // change enemy state

        // change camera back to focus on character
        cameraController.minCamTransformValue = tempCamMin;
        cameraController.maxCamTransformValue = tempCamMax;
        // Reverses the zoom started at the beginning of the transition.
        enemyBase.cameraController.StartChangeFOV(60f, 78f, 0.3f);

        // After a phase change only Golem follows the player's transform; other bosses return to
        // the player's camera anchor.
        if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Golem)
            cameraController.targetTransofrm = playerControl.transform;
        else
            cameraController.targetTransofrm = playerControl.cameraTransformPosition;

        // Releases the boss before the story dialogue below, which may hold it again.
        enemyBase.isOnHold = false;

        playerControl.isChangingPhase = false;

        // check if boss will scold player during phase transition
        if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.STORY)
        {
            if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.DarkestEcho)
            {
                // Each story dialogue plays only at its own phaseCounter value and only while its
                // Dialoguer global boolean is still false; the boss is then held for the dialogue.
                if (!Dialoguer.GetGlobalBoolean(187) && phaseCounter == 1)
                {
                    DialogueManager.instance.PlayDialogue(184);
                    StopEnemyMovementDarkestEcho();
                }

                else if (!Dialoguer.GetGlobalBoolean(190) && phaseCounter == 2)
                {
                    DialogueManager.instance.PlayDialogue(186);
                    StopEnemyMovementDarkestEcho();
                }

                else if (!Dialoguer.GetGlobalBoolean(192) && phaseCounter == 3)
                {
                    DialogueManager.instance.PlayDialogue(188);
                    StopEnemyMovementDarkestEcho();
                }
            }

            else if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Creator)
            {
                if (!Dialoguer.GetGlobalBoolean(208) && phaseCounter == 1)
                {
                    DialogueManager.instance.PlayDialogue(219);
                    StopEnemyMovementDarkestEcho();
                }

                else if (!Dialoguer.GetGlobalBoolean(209) && phaseCounter == 3)
                {
                    // The Creator's dialogue at this phase is delayed by 0.4 s through a separate
                    // coroutine.
                    StartCoroutine(CorCreatorPhase4());
                }
            }
        }
    }

    IEnumerator CorCreatorPhase4()
    {
        yield return new WaitForSeconds(0.4f);

        DialogueManager.instance.PlayDialogue(220);
        StopEnemyMovementDarkestEcho();
    }

    /// <summary>
    /// Used for both DarkestEcho and Creator. It holds the boss, flags in-battle dialogue, clears
    /// the walk animator bools so the boss idles, and holds and idles the allies too. Nothing in
    /// this class releases them afterward.
    /// </summary>
    void StopEnemyMovementDarkestEcho()
    {
        // make boss go back to idle
        enemyBase.isOnHold = true; // stop boss movement AI
        
        DialogueManager.instance.isInBattleDialogue = true;

        if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.DarkestEcho)
        {
            enemyBase.MyAnim.SetBool("IsWalking", false); // enable idle state
            enemyBase.MyAnim.SetBool("IsWalkingBack", false); // enable idle state
        }

        else if (GameDataManager.instance.currentBoss == GameDataManager.BOSSES.Creator)
        {
            // Creator's walk parameters are set on its first entry in otherAnimators rather than
            // on MyAnim.
            enemyBase.otherAnimators[0].SetBool("IsWalking", false); // enable idle state
            enemyBase.otherAnimators[0].SetBool("IsWalkingBack", false); // enable idle state
        }

        enemyBase.customBools[0] = true; // stop boss idle state

        if (GameDataManager.instance.isWithAllies)
        {
            BattleManager battleManager = FindObjectOfType<BattleManager>();
            if (battleManager)
            {
                battleManager.enemyBaseAlly1.isOnHold = true;
                battleManager.enemyBaseAlly1.MyAnim.SetBool("IsWalking", false); // enable idle state
                battleManager.enemyBaseAlly1.MyAnim.SetBool("IsWalkingBack", false); // enable idle state

                battleManager.enemyBaseAlly2.isOnHold = true;
                battleManager.enemyBaseAlly2.MyAnim.SetBool("IsWalking", false); // enable idle state
                battleManager.enemyBaseAlly2.MyAnim.SetBool("IsWalkingBack", false); // enable idle state

                battleManager.enemyBaseAlly3.isOnHold = true;
                battleManager.enemyBaseAlly3.MyAnim.SetBool("IsWalking", false); // enable idle state
                battleManager.enemyBaseAlly3.MyAnim.SetBool("IsWalkingBack", false); // enable idle state
            }
        }
    }

    // triggered everytime enemy gets damaged, will flash enemy hp
    IEnumerator CorDamageEnemy()
    {
        // Flashes red for 0.1 s. Overlapping calls share one outline, so the first coroutine to
        // finish turns it off.
        enemyHPOutline.effectColor = Color.red;
        enemyHPOutline.enabled = true;
        yield return new WaitForSeconds(0.1f);
        enemyHPOutline.enabled = false;
    }

    // triggered everytime player gets damaged, will flash player hp
    IEnumerator CorDamagePlayer()
    {
        playerHPOutline.effectColor = Color.red;
        playerHPOutline.enabled = true;
        yield return new WaitForSeconds(0.1f);
        playerHPOutline.enabled = false;
    }

    // triggered when player attempts to use skill but has no stamina
    IEnumerator CorNotEnoughEnergy()
    {
        playerStaminaOutline.effectColor = Color.red;
        playerStaminaOutline.enabled = true;
        yield return new WaitForSeconds(0.1f);
        playerStaminaOutline.enabled = false;
    }

    // called to slowly hide Battle UI
    IEnumerator CorHideUI()
    {
        // Runs on unscaled time at double speed, so from full it takes half a real second and
        // still runs during pause or slow motion.
        while (dynamicCanvasGroup.alpha > 0)
        {
            dynamicCanvasGroup.alpha -= Time.unscaledDeltaTime * 2;
            yield return new WaitForEndOfFrame();
        }
    }

    // called to slowly show Battle UI
    IEnumerator CorShowUI()
    {
        // Mirrors CorHideUI: half a real second from empty, unaffected by time scale.
        while (dynamicCanvasGroup.alpha < 1)
        {
            dynamicCanvasGroup.alpha += Time.unscaledDeltaTime * 2;
            yield return new WaitForEndOfFrame();
        }
    }

    // called to change the enemy's attack pattern for the new phase
    void ChangeEnemyPhase()
    {
        // phaseCounter 1 selects each boss's second pattern, 2 its third, and so on. Counts
        // without a branch, and bosses without a case such as ArcherEnemy, keep their current
        // state.
        switch (GameDataManager.instance.currentBoss)
        {
            case GameDataManager.BOSSES.SlimeKing:
                if (phaseCounter == 1)
                {
                    enemyBase.ChangeState(new SlimeBossPattern2());
                }
                break;

            case GameDataManager.BOSSES.Minotaur:
                if (phaseCounter == 1)
                {
                    enemyBase.ChangeState(new MinotaurPattern2());
                } else if (phaseCounter == 2)
                {
                    enemyBase.ChangeState(new MinotaurPattern3());
                }
                break;

            case GameDataManager.BOSSES.Reaper:
                if (phaseCounter == 1)
                {
                    enemyBase.ChangeState(new ReaperPattern2());
                } else if (phaseCounter == 2)
                {
                    enemyBase.ChangeState(new ReaperPattern3());
                }
                break;

            case GameDataManager.BOSSES.Golem:
                if (phaseCounter == 1)
                {
                    enemyBase.ChangeState(new GolemPattern2());
                }
                break;

            case GameDataManager.BOSSES.SandWorm:
                if (phaseCounter == 1)
                {
                    enemyBase.ChangeState(new SandWormPattern2());
                }
                else if (phaseCounter == 2)
                {
                    enemyBase.ChangeState(new SandWormPattern3());
                }
                break;

            case GameDataManager.BOSSES.Goblin:
                if (phaseCounter == 1)
                {
                    enemyBase.ChangeState(new GoblinPattern2());
                }
                else if (phaseCounter == 2)
                {
                    enemyBase.ChangeState(new GoblinPattern3());
                }
                break;

            case GameDataManager.BOSSES.Mushroom:
                if (phaseCounter == 1)
                {
                    enemyBase.ChangeState(new MushroomPattern2());
                }
                if (phaseCounter == 2)
                {
                    enemyBase.ChangeState(new MushroomPattern3());
                }
                break;

            case GameDataManager.BOSSES.Samurai:
                if (phaseCounter == 1)
                {
                    enemyBase.ChangeState(new SamuraiPattern2());
                }
                else if (phaseCounter == 2)
                {
                    enemyBase.ChangeState(new SamuraiPattern3());
                }
                else if (phaseCounter == 3)
                {
                    enemyBase.ChangeState(new SamuraiPattern4());
                }
                break;

            case GameDataManager.BOSSES.Angel:
                if (phaseCounter == 1)
                {
                    enemyBase.ChangeState(new AngelPattern2());
                }
                else if (phaseCounter == 2)
                {
                    enemyBase.ChangeState(new AngelPattern3());
                }
                else if (phaseCounter == 3)
                {
                    enemyBase.ChangeState(new AngelPattern4());
                }
                break;

            case GameDataManager.BOSSES.Overlord:
                if (phaseCounter == 1)
                {
                    enemyBase.ChangeState(new OverlordPattern2());
                }
                else if (phaseCounter == 2)
                {
                    enemyBase.ChangeState(new OverlordPattern3());
                }
                else if (phaseCounter == 3)
                {
                    enemyBase.ChangeState(new OverlordPattern4());
                }
                break;

            case GameDataManager.BOSSES.Wolf:
                if (phaseCounter == 1)
                {
                    enemyBase.ChangeState(new WolfPattern2());
                }
                break;

            case GameDataManager.BOSSES.DarkestEcho:
                if (phaseCounter == 1)
                {
                    enemyBase.ChangeState(new DarkestEchoPattern2());
                }
                else if (phaseCounter == 2)
                {
                    enemyBase.ChangeState(new DarkestEchoPattern3());
                }
                else if (phaseCounter == 3)
                {
                    enemyBase.ChangeState(new DarkestEchoPattern4());
                }
                else if (phaseCounter == 4)
                {
                    enemyBase.ChangeState(new DarkestEchoPattern5());
                }
                break;

            case GameDataManager.BOSSES.Creator:
                if (phaseCounter == 1)
                {
                    enemyBase.ChangeState(new CreatorPattern2());
                }
                else if (phaseCounter == 2)
                {
                    enemyBase.ChangeState(new CreatorPattern3());
                }
                else if (phaseCounter == 3)
                {
                    enemyBase.ChangeState(new CreatorPattern4());
                }
                else if (phaseCounter == 4)
                {
                    enemyBase.ChangeState(new CreatorPattern5());
                }
                break;
        }
    }
}
