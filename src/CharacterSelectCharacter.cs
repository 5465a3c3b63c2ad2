/*
 * Drives one entry on the character select screen. UpdateCharacter shows either the character's
 * name on a white portrait or "???" on a black one, depending on the unlock flag in
 * GameDataManager.charactersData. Selecting and deselecting fire animator triggers. Selecting also
 * makes this the manager's current character, and in story mode it refreshes the progress text of
 * every active entry. Clicking an unlocked entry opens the difficulty menu or, in story mode once
 * a difficulty is chosen, hides the screen and runs CorStartGame to fade out and load a scene
 * picked from intro, tutorial and save state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CharacterSelectCharacter : MonoBehaviour
{

    /// <summary>
    /// Position of this character in GameDataManager.charactersData. It is also the value written
    /// to dialogue global float 0, and the key that picks the ladder UpdateProgress reads; only 0
    /// to 3 have ladders, and any other index leaves progressText unchanged.
    /// </summary>
    public int characterIndex;
    public Animator charAnimator;
    /// <summary>
    /// Both name labels always receive the same text from UpdateCharacter.
    /// </summary>
    public TextMeshProUGUI charNameText;
    public TextMeshProUGUI charNameText2;
    /// <summary>
    /// Toggled only when both storyName and otherName are assigned: storyName shows in story mode,
    /// otherName in every other mode.
    /// </summary>
    public GameObject storyName;
    public GameObject otherName;
    /// <summary>
    /// Optional; UpdateProgress returns at once when it is unassigned.
    /// </summary>
    public TextMeshProUGUI progressText;
    public string characterName;
    /// <summary>
    /// Shown in place of the character select canvas whenever a click must first ask for a
    /// difficulty.
    /// </summary>
    public GameObject difficultyMenu;
    /// <summary>
    /// Optional overlay, shown only while the character is locked.
    /// </summary>
    public GameObject lockObject;
    public RawImage charImage;

    [Space(10)]
    public bool isInTitleMenu;

    /// <summary>
    /// The whole select screen. The story start path hides it through alpha and interactable, while
    /// the difficulty paths deactivate its GameObject.
    /// </summary>
    public CanvasGroup characterSelectCanvasGroup;
    public GameObject blackBGObject;

    private void OnEnable()
    {
        if(storyName && otherName)
        {
            if(GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.STORY)
            {
                storyName.SetActive(true);
                otherName.SetActive(false);
            }
            else
            {
                storyName.SetActive(false);
                otherName.SetActive(true);
            }
        }
        // The animated portrait lives only while this entry is enabled; OnDisable deactivates it
        // again.
        charAnimator.gameObject.SetActive(true);
    }

    void OnDisable()
    {
        // The null check lets OnDisable run even when the animator reference is unassigned or
        // already destroyed during teardown.
        if (charAnimator != null)
        {
            charAnimator.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Nothing is cached: each call re-reads isUnlocked, so the entry reflects whatever
    /// charactersData holds at that moment.
    /// </summary>
    public void UpdateCharacter()
    {
        if(GameDataManager.instance.charactersData[characterIndex].isUnlocked)
        {
            if (lockObject)
            {
                lockObject.SetActive(false);
            }
            charImage.color = Color.white;
            charNameText.text = characterName;
            charNameText2.text = characterName;
        }
        else
        {
            if (lockObject)
            {
                lockObject.SetActive(true);
            }
            // A black tint multiplies the texture to black, leaving only a silhouette of the
            // portrait.
            charImage.color = Color.black;
            charNameText.text = "???";
            charNameText2.text = "???";
        }
    }

    public void OnClickCharacter()
    {
        // Locked entries ignore clicks entirely, with no sound and no state change.
        if (!GameDataManager.instance.charactersData[characterIndex].isUnlocked) return;
        AudioManager.instance.PlayRoundRobinSFX(8);

        if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.STORY)
        {
            // Repeats the write done in OnSelectCharacter, so global float 0 holds the clicked
            // index even if no select event preceded the click.
            Dialoguer.SetGlobalFloat(0, characterIndex);

            // With a difficulty already chosen, the game starts straight away; otherwise the
            // difficulty menu opens and the start happens elsewhere.
            if (GameDataManager.instance.hasSelectedDifficulty)
            {
                InputControlManager.instance.isInSaveLoadSelect = false;
                GameDataManager.instance.hasSelectedDifficulty = true;
                GameDataManager.instance.isGameActive = true;
                GameDataManager.instance.LoadLevelData();
                // Coroutines stop when their GameObject is deactivated. Hiding through alpha and
                // interactable, rather than deactivating, keeps CorStartGame running if this entry
                // sits under the canvas group.
                characterSelectCanvasGroup.alpha = 0;
                InputControlManager.instance.isInSaveLoadSelect = false;
                characterSelectCanvasGroup.interactable = false;
                UnityEngine.EventSystems.EventSystem eventSys = FindObjectOfType<UnityEngine.EventSystems.EventSystem>();
                // Clears the UI selection so navigation input stops reaching the hidden buttons
                // during the fade.
                eventSys.SetSelectedGameObject(null);

                // A save that has never played the intro always goes to "Intro", whatever the
                // tutorial and last level state.
                if (!GameDataManager.instance.hasPlayedIntro)
                {
                    StartCoroutine(CorStartGame("Intro"));
                }
                else
                {
                    // The default "Intro" is overwritten in every branch below, so it never
                    // reaches CorStartGame from this path.
                    string nextScene = "Intro";
                    GameDataManager.instance.LoadLevelData();

                    // The tutorial flag comes from this entry's charactersData slot, but the scene
                    // choice reads the manager's currentCharacter. Archer leads to Fain_CG_Scene1,
                    // Mage to Fritz_CG_Scene1, and any other character to Tutorial.
                    if (!GameDataManager.instance.charactersData[characterIndex].isTutorialPlayed)
                    {
                        if(GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Archer)
                        {
                            nextScene = "Fain_CG_Scene1";
                        }
                        else if (GameDataManager.instance.currentCharacter == GameDataManager.CHARACTERS.Mage)
                        {
                            nextScene = "Fritz_CG_Scene1";
                        }
                        else
                        {
                            nextScene = "Tutorial";
                        }
                    }
                    else
                    {
                        // Resumes at the level the manager reports as last loaded. It is read
                        // after the LoadLevelData call above.
                        nextScene = GameDataManager.instance.lastLevelLoaded;
                    }

                    StartCoroutine(CorStartGame(nextScene));
                }
            }
            else
            {
                // Deactivating the canvas GameObject hides every entry at once while the
                // difficulty menu takes over.
                characterSelectCanvasGroup.gameObject.SetActive(false);
                difficultyMenu.SetActive(true);
            }
        }
        else if(GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.ARCADE || GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.BOSSRUSH)
        {
            // Arcade and boss rush always go through the difficulty menu. Any other non-story mode
            // does nothing after the click sound.
            characterSelectCanvasGroup.gameObject.SetActive(false);
            difficultyMenu.SetActive(true);
        }
    }

    /// <summary>
    /// The Selected trigger fires only for unlocked entries whose animator object is active.
    /// SetCurrentCharacter runs for locked entries too, so browsing onto a locked character still
    /// changes the current character.
    /// </summary>
    public void OnSelectCharacter()
    {   
        if(GameDataManager.instance.charactersData[characterIndex].isUnlocked && charAnimator.gameObject.activeInHierarchy)
        {
            charAnimator.SetTrigger("Selected");
        }

        GameDataManager.instance.SetCurrentCharacter(characterIndex);

        if (GameDataManager.instance.currentGameMode == GameDataManager.GAMEMODES.STORY)
        {
            Dialoguer.SetGlobalFloat(0, characterIndex);
            // FindObjectsOfType returns only active instances, so entries on inactive objects keep
            // their old progress text.
            var cs = FindObjectsOfType<CharacterSelectCharacter>();
            foreach(var c in cs)
            {
                c.UpdateProgress();
            }
        }
    }

    /// <summary>
    /// Each character index has its own ladder of dialogue global booleans, checked from the
    /// highest percentage downward. The first flag that is true sets the text, and if none is true
    /// it reads "0%". Example for index 0: with flags 33 and 27 set and flags 212 and 39 clear, the
    /// chain stops at 33 and shows "89%", even though 27 is also set.
    /// </summary>
    public void UpdateProgress()
    {
        if (!progressText) return;

        // The rank of a flag comes from its place in the chain, not from its number: here flag 44
        // ranks between 27 and 24, and 41 between 6 and 3.
        if(characterIndex == 0)
        {
            if (Dialoguer.GetGlobalBoolean(212))
            {
                progressText.text = "100%";
            }
            else if (Dialoguer.GetGlobalBoolean(39))
            {
                progressText.text = "96%";
            }
            else if (Dialoguer.GetGlobalBoolean(33))
            {
                progressText.text = "89%";
            }
            else if (Dialoguer.GetGlobalBoolean(30))
            {
                progressText.text = "82%";
            }
            else if (Dialoguer.GetGlobalBoolean(27))
            {
                progressText.text = "75%";
            }
            else if (Dialoguer.GetGlobalBoolean(44))
            {
                progressText.text = "72%";
            }
            else if (Dialoguer.GetGlobalBoolean(24))
            {
                progressText.text = "68%";
            }
            else if (Dialoguer.GetGlobalBoolean(20))
            {
                progressText.text = "56%";
            }
            else if (Dialoguer.GetGlobalBoolean(17))
            {
                progressText.text = "47%";
            }
            else if (Dialoguer.GetGlobalBoolean(15))
            {
                progressText.text = "40%";
            }
            else if (Dialoguer.GetGlobalBoolean(43))
            {
                progressText.text = "34%";
            }
            else if (Dialoguer.GetGlobalBoolean(10))
            {
                progressText.text = "29%";
            }
            else if (Dialoguer.GetGlobalBoolean(6))
            {
                progressText.text = "18%";
            }
            else if (Dialoguer.GetGlobalBoolean(41))
            {
                progressText.text = "12%";
            }
            else if (Dialoguer.GetGlobalBoolean(3))
            {
                progressText.text = "8%";
            }
            else if (Dialoguer.GetGlobalBoolean(35))
            {
                progressText.text = "5%";
            }
            else
            {
                progressText.text = "0%";
            }
        }
        else if(characterIndex == 1)
        {
            if (Dialoguer.GetGlobalBoolean(213))
            {
                progressText.text = "100%";
            }
            else if (Dialoguer.GetGlobalBoolean(91))
            {
                progressText.text = "95%";
            }
            else if (Dialoguer.GetGlobalBoolean(87))
            {
                progressText.text = "90%";
            }
            else if (Dialoguer.GetGlobalBoolean(84))
            {
                progressText.text = "86%";
            }
            else if (Dialoguer.GetGlobalBoolean(81))
            {
                progressText.text = "81%";
            }
            else if (Dialoguer.GetGlobalBoolean(78))
            {
                progressText.text = "77%";
            }
            else if (Dialoguer.GetGlobalBoolean(95))
            {
                progressText.text = "60%";
            }
            else if (Dialoguer.GetGlobalBoolean(72))
            {
                progressText.text = "48%";
            }
            else if (Dialoguer.GetGlobalBoolean(67))
            {
                progressText.text = "37%";
            }
            else if (Dialoguer.GetGlobalBoolean(64))
            {
                progressText.text = "31%";
            }
            else if (Dialoguer.GetGlobalBoolean(94))
            {
                progressText.text = "25%";
            }
            else if (Dialoguer.GetGlobalBoolean(61))
            {
                progressText.text = "18%";
            }
            else if (Dialoguer.GetGlobalBoolean(55))
            {
                progressText.text = "15%";
            }
            else if (Dialoguer.GetGlobalBoolean(52))
            {
                progressText.text = "10%";
            }
            else if (Dialoguer.GetGlobalBoolean(49))
            {
                progressText.text = "6%";
            }
            else
            {
                progressText.text = "0%";
            }
        }

        else if (characterIndex == 2)
        {
            if (Dialoguer.GetGlobalBoolean(214))
            {
                progressText.text = "100%";
            }
            else if (Dialoguer.GetGlobalBoolean(136))
            {
                progressText.text = "95%";
            }
            else if (Dialoguer.GetGlobalBoolean(133))
            {
                progressText.text = "85%";
            }
            else if (Dialoguer.GetGlobalBoolean(129))
            {
                progressText.text = "74%";
            }
            else if (Dialoguer.GetGlobalBoolean(131))
            {
                progressText.text = "67%";
            }
            else if (Dialoguer.GetGlobalBoolean(123))
            {
                progressText.text = "56%";
            }
            else if (Dialoguer.GetGlobalBoolean(120))
            {
                progressText.text = "50%";
            }
            else if (Dialoguer.GetGlobalBoolean(117))
            {
                progressText.text = "41%";
            }
            else if (Dialoguer.GetGlobalBoolean(114))
            {
                progressText.text = "33%";
            }
            else if (Dialoguer.GetGlobalBoolean(111))
            {
                progressText.text = "25%";
            }
            else if (Dialoguer.GetGlobalBoolean(109))
            {
                progressText.text = "18%";
            }
            else if (Dialoguer.GetGlobalBoolean(105))
            {
                progressText.text = "12%";
            }
            else if (Dialoguer.GetGlobalBoolean(100))
            {
                progressText.text = "6%";
            }
            else
            {
                progressText.text = "0%";
            }
        }

        else if (characterIndex == 3)
        {
            if (Dialoguer.GetGlobalBoolean(202))
            {
                progressText.text = "100%";
            }
            else if (Dialoguer.GetGlobalBoolean(200))
            {
                progressText.text = "96%";
            }
            else if (Dialoguer.GetGlobalBoolean(199))
            {
                progressText.text = "94%";
            }
            else if (Dialoguer.GetGlobalBoolean(196))
            {
                progressText.text = "90%";
            }
            else if (Dialoguer.GetGlobalBoolean(185))
            {
                progressText.text = "85%";
            }
            else if (Dialoguer.GetGlobalBoolean(180))
            {
                progressText.text = "80%";
            }
            else if (Dialoguer.GetGlobalBoolean(178))
            {
                progressText.text = "72%";
            }
            else if (Dialoguer.GetGlobalBoolean(174))
            {
                progressText.text = "69%";
            }
            else if (Dialoguer.GetGlobalBoolean(172))
            {
                progressText.text = "62%";
            }
            else if (Dialoguer.GetGlobalBoolean(168))
            {
                progressText.text = "55%";
            }
            else if (Dialoguer.GetGlobalBoolean(165))
            {
                progressText.text = "46%";
            }
            else if (Dialoguer.GetGlobalBoolean(162))
            {
                progressText.text = "38%";
            }
            else if (Dialoguer.GetGlobalBoolean(158))
            {
                progressText.text = "31%";
            }
            else if (Dialoguer.GetGlobalBoolean(155))
            {
                progressText.text = "22%";
            }
            else if (Dialoguer.GetGlobalBoolean(152))
            {
                progressText.text = "16%";
            }
            else if (Dialoguer.GetGlobalBoolean(143))
            {
                progressText.text = "12%";
            }
            else if (Dialoguer.GetGlobalBoolean(149))
            {
                progressText.text = "8%";
            }
            else if (Dialoguer.GetGlobalBoolean(146))
            {
                progressText.text = "4%";
            }
            else
            {
                progressText.text = "0%";
            }
        }
    }

    /// <summary>
    /// Only fires the animator trigger. The current character stays whatever the last
    /// OnSelectCharacter set.
    /// </summary>
    public void OnDeselectCharacter()
    {
        if (charAnimator != null)
        {
            if (GameDataManager.instance.charactersData[characterIndex].isUnlocked && charAnimator.gameObject.activeInHierarchy)
            {
                charAnimator.SetTrigger("Deselect");
            }
        }
    }

    /// <summary>
    /// Sets the fade colour to black, fades in, fades out the music and stops ambient sound, then
    /// loads the scene after a three-second wait. isGameActive is set again after the load call.
    /// </summary>
    IEnumerator CorStartGame(string nextScene)
    {
        DialogueManager.instance.ChangeFadeColor("black");
        FadeController.instance.FadeIn();
        AudioManager.instance.FadeoutMusic();
        AudioManager.instance.StopAmbientMusic();
        // Gives the fade and music fadeout time to play before the scene change.
        yield return new WaitForSeconds(3);

        LevelLoader.instance.LoadLevel(nextScene);
        GameDataManager.instance.isGameActive = true;
        yield return null;
    }
}
