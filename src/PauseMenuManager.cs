/*
 * Drives the pause menus, the yes/no confirmation prompt and the save/load selector from one
 * scene-wide instance, choosing panels by InputControlManager's tutorial, main-menu and battle
 * flags. UI callbacks work in pairs: a SetCurrent method stores the highlighted entry as an index
 * or enum, and the matching Select method later acts on that stored value, so the store must
 * happen before the confirm. Confirmed title, level-select, retry and tutorial-exit choices all go
 * through CorChangeScene, which starts a fade and then hands the load to LevelLoader. PauseGame
 * and ResumeGame stop or restart time through TimeManager, along with camera shake and controller
 * vibration.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.VR;
using UnityEngine.UI;

using TMPro;
using DG.Tweening;

public class PauseMenuManager : MonoBehaviour {

	/// <summary>
	/// Set by the first Awake to run; later copies destroy their own GameObject.
	/// </summary>
	public static PauseMenuManager instance { get; private set; }
	
	public GameObject mainMenuPauseMenu;
	public GameObject normalPauseMenu;
	public GameObject battlePauseMenu;
	public GameObject yesNoMenu;

	public GameObject saveLoadSelect;
	public GameObject saveLoadMenu;

	public GameObject controlsLabel;

	public GameObject assistMenu;

	[Space(10)]
	public int pauseBattleMenuIndex;
	public int pauseNormalMenuIndex;

	public Selectable[] battleMenuSelectables;
	public Selectable[] normalMenuSelectables;

	public CanvasGroup normalMainMenuCanvasGroup;
	public GameObject levelSelectBattleButton;
 	public GameObject mainMenuStoryButton;



 	public enum PAUSE_MENU_ITEMS
			{ RESUME, RETRY, OPTIONS, SAVE_LOAD, LEVELSELECT, MAINMENU, EXIT, ASSIST }

	/// <summary>
	/// Written by SetCurrentPauseMenu and reset to RESUME by SetPausePopupMenu and
	/// BackFromDeletePrompt; read by SelectPauseItem and HighlightCurrentPauseMenu.
	/// </summary>
	public PAUSE_MENU_ITEMS currentPauseMenu = PAUSE_MENU_ITEMS.RESUME;

	[Space(10)]
	[Header("Yes/No prompt")]
	public TextMeshProUGUI yesNoPromptText;
	public int yesNoPromptIndex;
	public Selectable[] yesNoPromptSelectables;

	private enum YES_NO_PROMPTS 
			{ TITLE, LEVELSELECT, EXIT, OVERWRITE, TUTORIAL, DELETESAVE }

	/// <summary>
	/// Chosen by OpenYesNoPrompt and read by SelectYesNoPrompt to decide what a "yes" does.
	/// </summary>
	private YES_NO_PROMPTS currentYesNoPrompt = YES_NO_PROMPTS.TITLE;

	private PopUpWindow popupWindow;

	[Space(10)]
	[Header("Save/Load Menu")]
	public int saveLoadSelectIndex;
	public int saveLoadMenuIndex;

	public Selectable[] saveLoadMenuSelectables;
	public Selectable[] saveLoadSelectSelectables;

	public Selectable saveloadMenuFirstSelected;

	public TextMeshProUGUI saveLoadMenuLabel;
	public bool isSave;

	public GameObject deleteLabelGroup;

	public bool isSaveLoadMenuActive;
	public bool deletePromptActive;

	public PlayerControl currentPlayerControl;

	//Tutorial

	public string afterTutorialLevel = "Level_0_HUB";
	/// <summary>
	/// When set, leaving the tutorial loads "Level_" plus levelAfterTutorialFreeMode instead of
	/// afterTutorialLevel.
	/// </summary>
	public bool isTutorialFromFreeMode;
	public int levelAfterTutorialFreeMode;

	/// <summary>
	/// Kept in step with TimeManager only by PauseGame and ResumeGame; IsGamePaused returns it.
	/// </summary>
	public bool isGamePaused;

	[Space(12)]
	public Button normalAssistButton;
	public Button battleAssistButton;

	private void Awake ()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			// Destroy is deferred, so the rest of this Awake still runs on the duplicate.
			Destroy(gameObject);
		}

		// The PopUpWindow on this same GameObject; several methods swap its objectToEnable to
		// choose the panel it shows.
		popupWindow = GetComponent<PopUpWindow>();
	}

	private void Update ()
	{
		// All four conditions must hold. deletePromptActive stops the prompt reopening every frame
		// while it is up, and an empty current slot has nothing to delete.
		if (isSaveLoadMenuActive && !deletePromptActive && InputControlManager.instance.playerNavigationActions.DeleteSave && !GameDataManager.instance.isCurrentSaveEmpty)
		{
			OpenDeleteSavePrompt();
		}
	}

	//------------------------------------------------------------------------------------

	public void SetCurrentPauseMenu(int index)
	{
		AudioManager.instance.PlayRoundRobinSFX(0);

		// The two menus order their buttons differently, e.g. index 2 is OPTIONS in battle but
		// ASSIST elsewhere. In battle, index 4 becomes LEVELSELECT in FREE mode and MAINMENU
		// otherwise. An index outside 0–4 leaves currentPauseMenu unchanged.
		if (InputControlManager.instance.isInBattle)
		{
			switch (index)
			{
				case 0: currentPauseMenu = PAUSE_MENU_ITEMS.RESUME; break;
				case 1: currentPauseMenu = PAUSE_MENU_ITEMS.RETRY; break;
				case 2: currentPauseMenu = PAUSE_MENU_ITEMS.OPTIONS; break;
				case 3: currentPauseMenu = PAUSE_MENU_ITEMS.ASSIST; break;
				case 4: 
					if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.FREE)
					{
						currentPauseMenu = PAUSE_MENU_ITEMS.LEVELSELECT;
					}
					else
					{
						currentPauseMenu = PAUSE_MENU_ITEMS.MAINMENU;
					}
					break;
			}
		}
		else
		{
			switch (index)
			{
				case 0: currentPauseMenu = PAUSE_MENU_ITEMS.RESUME; break;
				case 1: currentPauseMenu = PAUSE_MENU_ITEMS.OPTIONS; break;
				case 2: currentPauseMenu = PAUSE_MENU_ITEMS.ASSIST; break;
				case 3: currentPauseMenu = PAUSE_MENU_ITEMS.MAINMENU; break;
				case 4: currentPauseMenu = PAUSE_MENU_ITEMS.EXIT; break;
			}
		}
	}

	public void SelectPauseItem()
	{
		AudioManager.instance.PlayRoundRobinSFX(3);

		switch (currentPauseMenu)
		{
			case PAUSE_MENU_ITEMS.RESUME:
				InputControlManager.instance.CloseOptionsWindow();
				AudioManager.instance.PlayRoundRobinSFX(7);
				break;

			case PAUSE_MENU_ITEMS.RETRY: 
				ReloadButton(); 
				AudioManager.instance.PlayRoundRobinSFX(9);
				break;

			case PAUSE_MENU_ITEMS.LEVELSELECT: OpenYesNoPrompt(YES_NO_PROMPTS.LEVELSELECT); break;
			
			case PAUSE_MENU_ITEMS.OPTIONS: 
				// Options, save/load and assist each hide the pause panels first, then show their
				// own panel and set the matching InputControlManager flag.
				ClosePauseMenu();
				OptionsManager.instance.optionsMainPanel.SetActive(true);
				InputControlManager.instance.isInOptionsMenu = true;
				AudioManager.instance.PlayRoundRobinSFX(8);
				break;
			
			case PAUSE_MENU_ITEMS.SAVE_LOAD: 
				ClosePauseMenu();
				saveLoadSelect.SetActive(true); 
				InputControlManager.instance.isInSaveLoadSelect = true;
				AudioManager.instance.PlayRoundRobinSFX(8);
				break;

			case PAUSE_MENU_ITEMS.ASSIST:
				if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.ARCADE ||
					GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.BOSSRUSH)
				{
					// In ARCADE and BOSSRUSH the assist entry does nothing; ToggleAssistButton
					// also disables both assist buttons in those modes.
					return;
				}

				ClosePauseMenu();
				assistMenu.SetActive(true);
				InputControlManager.instance.isInAssistMenu = true;
				AudioManager.instance.PlayRoundRobinSFX(8);
				break;

			case PAUSE_MENU_ITEMS.MAINMENU: OpenYesNoPrompt(YES_NO_PROMPTS.TITLE); break;
			case PAUSE_MENU_ITEMS.EXIT: OpenYesNoPrompt(YES_NO_PROMPTS.EXIT); break;
		}
	}

	public void HighlightCurrentPauseMenu()
	{
		// Gives UI focus to the selectable for currentPauseMenu from the battle or the normal
		// array; an item with no case in the chosen switch selects nothing.
		if (InputControlManager.instance.isInBattle)
		{
			switch (currentPauseMenu)
			{
				case PAUSE_MENU_ITEMS.RESUME: battleMenuSelectables[0].Select(); break;
				case PAUSE_MENU_ITEMS.RETRY: battleMenuSelectables[1].Select(); break;
				case PAUSE_MENU_ITEMS.OPTIONS: battleMenuSelectables[2].Select(); break;
				case PAUSE_MENU_ITEMS.SAVE_LOAD: battleMenuSelectables[3].Select(); break;
				case PAUSE_MENU_ITEMS.ASSIST: battleMenuSelectables[3].Select(); break;
				case PAUSE_MENU_ITEMS.LEVELSELECT: battleMenuSelectables[4].Select(); break;
				case PAUSE_MENU_ITEMS.MAINMENU: battleMenuSelectables[5].Select(); break;
			}
		}
		else
		{
			switch (currentPauseMenu)
			{
				case PAUSE_MENU_ITEMS.RESUME: normalMenuSelectables[0].Select(); Debug.Log("Selected"); break;
				case PAUSE_MENU_ITEMS.OPTIONS: normalMenuSelectables[1].Select(); break;
				case PAUSE_MENU_ITEMS.SAVE_LOAD: normalMenuSelectables[2].Select(); break;
				case PAUSE_MENU_ITEMS.ASSIST: normalMenuSelectables[2].Select(); break;
				case PAUSE_MENU_ITEMS.MAINMENU: normalMenuSelectables[3].Select(); break;
				case PAUSE_MENU_ITEMS.EXIT: normalMenuSelectables[4].Select(); break;
			}
		}
	}

	public void SetPausePopupMenu ()
	{
		AudioManager.instance.PlayRoundRobinSFX(0);

		// Only sets which panel the popup will enable: the yes/no menu during a tutorial,
		// otherwise the main-menu, battle or normal pause panel, checked in that order.
		if (InputControlManager.instance.isInTutorial)
		{
			popupWindow.objectToEnable = yesNoMenu;
		}
		else
		{
			currentPauseMenu = PAUSE_MENU_ITEMS.RESUME;

			if (InputControlManager.instance.isInMainMenu)
			{
				popupWindow.objectToEnable = mainMenuPauseMenu;
			}
			else if (InputControlManager.instance.isInBattle)
			{
				popupWindow.objectToEnable = battlePauseMenu;
			}
			else
			{
				popupWindow.objectToEnable = normalPauseMenu;
			}
		}
	}

	/// <summary>
	/// Needs a MainMenuController in the scene, since the result of FindObjectOfType is used
	/// directly. Popup 0 is opened before the prompt text is filled in.
	/// </summary>
	private void OpenDeleteSavePrompt ()
	{
		// Set first so Update cannot fire again, and so both the yes and no paths in
		// SelectYesNoPrompt route back through BackFromDeletePrompt.
		deletePromptActive = true;

		var mainMenu = FindObjectOfType<MainMenuController>();

		mainMenu.startMenuPanel.SetActive(false);
		mainMenu.deleteLabel.SetActive(false);
		mainMenu.controlsLabel.SetActive(false);
		popupWindow.objectToEnable = yesNoMenu;

		PopUpManager.instance.OpenPopUp(0);
		OpenYesNoPrompt(YES_NO_PROMPTS.DELETESAVE);
	}

	/// <summary>
	/// Undoes OpenDeleteSavePrompt: restores the main-menu labels and start panel, hides the save
	/// selection entries, points the popup back at the main-menu pause panel and closes popup 0.
	/// </summary>
	private void BackFromDeletePrompt ()
	{
		deletePromptActive = false;
		InputControlManager.instance.isInYesNoPrompt = false;

		yesNoMenu.SetActive(false);

		var mainMenu = FindObjectOfType<MainMenuController>();

		mainMenu.controlsLabel.SetActive(true);
		mainMenu.deleteLabel.SetActive(true);

		foreach (var selectionItem in mainMenu.savemenuSelections)
		{
			selectionItem.SetActive(false);
		}

		mainMenu.startMenuPanel.SetActive(true);

		controlsLabel.SetActive(false);
		currentPauseMenu = PAUSE_MENU_ITEMS.RESUME;


		popupWindow.objectToEnable = mainMenuPauseMenu;
		PopUpManager.instance.ClosePopUp(0);
	}

	public void SetInBattleButton ()
	{
		// FREE mode shows the level-select button in place of the main-menu button; every other
		// mode shows the reverse.
		if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.FREE)
		{
			mainMenuStoryButton.SetActive(false);
			levelSelectBattleButton.SetActive(true);
		}
		else
		{
			mainMenuStoryButton.SetActive(true);
			levelSelectBattleButton.SetActive(false);
		}
	}

	public void OpenPauseMenu ()
	{
		// In a tutorial the exit-tutorial prompt takes the place of a pause panel.
		if (InputControlManager.instance.isInTutorial)
		{
			OpenYesNoPrompt(YES_NO_PROMPTS.TUTORIAL);
		}
		else
		{
			if (InputControlManager.instance.isInBattle)
			{
				battlePauseMenu.SetActive(true);
			}
			else
			{
				normalPauseMenu.SetActive(true);
			}
		}
	}

	public void ClosePauseMenu ()
	{
		// The yes/no menu is hidden only in a tutorial, where it stands in for the pause panel;
		// both pause panels are hidden in every case.
		if (InputControlManager.instance.isInTutorial)
		{
			yesNoMenu.SetActive(false);
		}

		battlePauseMenu.SetActive(false);
		normalPauseMenu.SetActive(false);
	}

	//-------------------------------
	// YES/NO PROMPT

	public void SetCurrentYesNoPrompt (int index)
	{
		AudioManager.instance.PlayRoundRobinSFX(0);
		// SelectYesNoPrompt treats index 0 as "yes" and any other index as "no".
		yesNoPromptIndex = index;
	}

	public void HighlightCurrentYesNoPrompt ()
	{
		yesNoPromptSelectables[yesNoPromptIndex].Select();
	}

	public void SelectYesNoPrompt ()
	{
		AudioManager.instance.PlayRoundRobinSFX(3);
		// Cleared before acting, so the flag is already down when scene changes or panel swaps
		// begin.
		InputControlManager.instance.isInYesNoPrompt = false;

		if (yesNoPromptIndex == 0)
		{
			switch (currentYesNoPrompt)
			{
				case YES_NO_PROMPTS.LEVELSELECT: AudioManager.instance.PlayRoundRobinSFX(9); LevelSelectButton(); break;
				case YES_NO_PROMPTS.TITLE: AudioManager.instance.PlayRoundRobinSFX(9); TitleScreenButton(); break;
				case YES_NO_PROMPTS.EXIT: AudioManager.instance.PlayRoundRobinSFX(9); Application.Quit(); break;

				case YES_NO_PROMPTS.OVERWRITE: break;

				case YES_NO_PROMPTS.TUTORIAL: 
					AudioManager.instance.PlayRoundRobinSFX(9); 
					
					// For example, levelAfterTutorialFreeMode 3 loads "Level_3". Otherwise the
					// character's tutorial is marked as played and afterTutorialLevel is recorded;
					// both writes happen before the coroutine's delayed load.
					if (isTutorialFromFreeMode)
					{
						StartCoroutine(CorChangeScene("Level_" + levelAfterTutorialFreeMode));
					}
					else
					{
						StartCoroutine(CorChangeScene(afterTutorialLevel));
						GameDataManager.instance.charactersData[(int)GameDataManager.instance.currentCharacter].isTutorialPlayed = true;
						GameDataManager.instance.lastLevelLoaded = afterTutorialLevel;
					}
					break;
					
				// Removes only the file for the current slot; the tidy-up below then runs
				// BackFromDeletePrompt because deletePromptActive is set.
				case YES_NO_PROMPTS.DELETESAVE: SaveLoadManager.DeleteData(GameDataManager.instance.currentSaveSlot); break;
			}

			// After a "yes", the prompt closes according to context. Outside a tutorial or the
			// delete flow only the yes/no menu is hidden, and the pause panel OpenYesNoPrompt hid
			// stays hidden.
			if (deletePromptActive)
			{
				BackFromDeletePrompt();
			}
			else if (InputControlManager.instance.isInTutorial)
			{
				ClosePauseMenu();
			}
			else
			{
				yesNoMenu.SetActive(false);
			}
		}
		else if (deletePromptActive)
		{
			BackFromDeletePrompt();
		}
		else if (InputControlManager.instance.isInTutorial)
		{
			InputControlManager.instance.CloseOptionsWindow();
		}
		else
		{
			CloseYesNoPrompt();
		}
	}

	private void OpenYesNoPrompt (YES_NO_PROMPTS newPrompt)
	{
		// The flag is raised outside a tutorial, or inside one only when in the main menu with the
		// save/load menu inactive.
		if (!InputControlManager.instance.isInTutorial || (!isSaveLoadMenuActive && InputControlManager.instance.isInMainMenu))
		{
			InputControlManager.instance.isInYesNoPrompt = true;
		}

		currentYesNoPrompt = newPrompt;

		switch (currentYesNoPrompt)
		{
			case YES_NO_PROMPTS.LEVELSELECT: yesNoPromptText.text = "Return to Level Select?"; break;
			case YES_NO_PROMPTS.TITLE: yesNoPromptText.text = "Return to Title Screen?"; break;
			case YES_NO_PROMPTS.EXIT: yesNoPromptText.text = "Exit Game?"; break;
			case YES_NO_PROMPTS.OVERWRITE: yesNoPromptText.text = "Overwrite Save File?"; break;

			case YES_NO_PROMPTS.TUTORIAL: yesNoPromptText.text = "Exit Tutorial?"; break;
			// Slots are shown 1-based, so slot 0 reads "Slot 1".
			case YES_NO_PROMPTS.DELETESAVE: yesNoPromptText.text = "Delete Save Data on Slot " + (GameDataManager.instance.currentSaveSlot + 1) + "?"; break;
		}

		// Hides only the pause panel for the current mode before showing the prompt.
		if (InputControlManager.instance.isInBattle)
		{
			battlePauseMenu.SetActive(false);
		}
		else
		{
			normalPauseMenu.SetActive(false);
		}

		yesNoMenu.SetActive(true);
	}

	public void CloseYesNoPrompt ()
	{
		AudioManager.instance.PlayRoundRobinSFX(3);
		// Hidden before branching so every path below ends without the prompt; the pause panel for
		// the current mode is shown again only outside the delete flow and tutorials.
		yesNoMenu.SetActive(false);

		if (deletePromptActive)
		{
			BackFromDeletePrompt();
		}
		else if (InputControlManager.instance.isInTutorial)
		{
			ClosePauseMenu();
			InputControlManager.instance.isInYesNoPrompt = false;
		}
		else
		{
			if (InputControlManager.instance.isInBattle)
			{
				battlePauseMenu.SetActive(true);
			}
			else
			{
				normalPauseMenu.SetActive(true);
			}

			InputControlManager.instance.isInYesNoPrompt = false;
		}
	}

	//-------------------------------
	// SAVE/LOAD SELECT

	public void SetCurrentSaveLoadSelect (int index)
	{
		saveLoadSelectIndex = index;
	}

	public void SelectSaveLoadSelect ()
	{
		AudioManager.instance.PlayRoundRobinSFX(3);

		// Index 0 means save and any other index means load; isSave and the label are set before
		// the selector is swapped for the menu and focus moves to its first entry.
		if (saveLoadSelectIndex == 0)
		{
			isSave = true;
			saveLoadMenuLabel.text = "Save Game";
		}
		else
		{
			isSave = false;
			saveLoadMenuLabel.text = "Load Game";
		}

		saveLoadSelect.SetActive(false);
		saveLoadMenu.SetActive(true);

		saveloadMenuFirstSelected.Select();
	}

	public void HighlightSaveLoadSelect ()
	{
		saveLoadSelectSelectables[saveLoadSelectIndex].Select();
	}

	public void BackFromSaveLoadSelect ()
	{
		AudioManager.instance.PlayRoundRobinSFX(7);

		saveLoadSelect.SetActive(false);
		deleteLabelGroup.SetActive(false);

		InputControlManager.instance.isInSaveLoadSelect = false;
		// Returns through OpenPauseMenu, which in a tutorial shows the exit prompt instead of a
		// pause panel.
		OpenPauseMenu();
	}

	//-------------------------------
	// SAVE/LOAD MENU

	public void SetCurrentSaveLoadMenu (int index)
	{
		AudioManager.instance.PlayRoundRobinSFX(0);
		saveLoadMenuIndex = index;
	}

	public void BackFromSaveLoadMenu ()
	{
		AudioManager.instance.PlayRoundRobinSFX(7);
		// Steps back one level to the save/load selector, not to the pause menu.
		saveLoadMenu.SetActive(false);

		saveLoadSelect.SetActive(true);
		InputControlManager.instance.isInSaveLoadSelect = true;
	}

	public void SelectSaveLoadMenu ()
	{
	}

	//-------------------------------
	// PAUSE GAME

	public void ResumeGame ()
	{
		TimeManager.instance.ResumeTime();
		isGamePaused = false;

		// A CameraShaker is optional; without one only time and the pause flag are restored.
		// Vibration restarts only if the shake is still running and vibrations are enabled.
		var cameraShaker = FindObjectOfType<CameraShaker>();
		if (cameraShaker)
		{
			cameraShaker.pauseShake = false;
			if (cameraShaker.isShaking && GameDataManager.instance.controllerVibrationsEnabled)
			{
				InputControlManager.instance.playerControllerActions.ActiveDevice.Vibrate(3f);
			}
		}
	}

	public void PauseGame ()
	{
		// Player movement is stopped before time is paused, and only when a PlayerControl has been
		// assigned.
		if (currentPlayerControl)
		{
			currentPlayerControl.StopPlayerMovement();
		}
		
		TimeManager.instance.PauseTime();
		isGamePaused = true;

		var cameraShaker = FindObjectOfType<CameraShaker>();
		if (cameraShaker)
		{
			// Shake is paused only if running, but vibration is stopped whenever a CameraShaker
			// exists and vibrations are enabled.
			if (cameraShaker.isShaking)
			{
				cameraShaker.pauseShake = true;
			}

			if (GameDataManager.instance.controllerVibrationsEnabled)
			{
				InputControlManager.instance.playerControllerActions.ActiveDevice.StopVibration();
			}
		}
	}

	public bool IsGamePaused ()
	{
		return isGamePaused;
	}

	//-------------------------------
	// BUTTONS

	private void TitleScreenButton ()
	{
		StartCoroutine(CorChangeScene("MainMenu"));
	}

	private void LevelSelectButton ()
	{
		StartCoroutine(CorChangeScene("Level Select"));
	}

	private void ReloadButton ()
	{
		StartCoroutine(CorChangeScene("reload"));
	}

	/// <summary>
	/// "reload" is a key for reloading the current level, not a scene name. Waits use real time, so
	/// they still pass when the time scale is zero. The total delay is 7.5 s in a tutorial and 3.5
	/// s otherwise, after which active dialogue is ended before the load.
	/// </summary>
	private IEnumerator CorChangeScene (string sceneName)
	{
		InputControlManager.instance.CloseOptionsWindow();
		InputControlManager.instance.isLoadingLevel = true;

		// The fade colour becomes black only for the main menu; other targets keep the current
		// colour.
		if (sceneName == "MainMenu")
		{
			FadeController.instance.ChangeColor(Color.black);
		}

		FadeController.instance.FadeIn();

		if (InputControlManager.instance.isInTutorial)
		{
			yield return new WaitForSecondsRealtime(7);
		}
		else
		{
			yield return new WaitForSecondsRealtime(3);
		}

		yield return new WaitForSecondsRealtime(0.5f);

		if (DialogueManager.instance.isDialogueActive)
		{
			DialogueManager.instance.EndDialogue();
		}

		if (sceneName == "reload")
		{
			LevelLoader.instance.ReloadLevel();
		}
		else
		{
			LevelLoader.instance.LoadLevel(sceneName);
		}
	}

	public void ToggleAssistButton ()
	{
		// Both assist buttons share one state: disabled in ARCADE and BOSSRUSH, enabled in every
		// other mode.
		if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.ARCADE ||
			GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.BOSSRUSH)
		{
			battleAssistButton.interactable = false;
			normalAssistButton.interactable = false;
		}
		else
		{
			battleAssistButton.interactable = true;
			normalAssistButton.interactable = true;
		}
	}
}
