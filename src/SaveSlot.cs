/*
 * Drives one save-slot button in the save/load menu. Each time the slot is enabled, it reads that
 * slot's file. It then shows either the empty label, or a summary line plus character icons up to
 * the highest unlocked index. Selecting the slot tells the manager which slot is current and
 * whether it is empty. Clicking it loads the file or resets the manager, then opens character
 * select. A file read with no character data is flagged corrupted and ignores clicks.
 */
using UnityEngine;
using TMPro;

public class SaveSlot : MonoBehaviour
{
    public int saveSlotIndex;
    public bool hasSave;
    public TextMeshProUGUI emptySaveSlotLabel;
    public TextMeshProUGUI saveSlotLabel;
    public GameObject[] charactersIcons;
    public GameObject[] enemyIcons;
    public GameObject deleteLabel;

    private MainMenuController mainMenuController;
    private bool fileCorrupted;

    // Start is called before the first frame update
    void Start()
    {
        mainMenuController = FindObjectOfType<MainMenuController>();
}

    /// <summary>
    /// Unity calls OnEnable before Start on the first activation, so the refresh must not depend on
    /// mainMenuController.
    /// </summary>
    private void OnEnable()
    {
        RefreshSaveSlot();
    }

    public void OnSelectSaveSlot()
    {
        if (GameDataManager.instance.FileExists(saveSlotIndex))
        {
            GameDataManager.instance.isCurrentSaveEmpty = false;
        }
        else
        {
            GameDataManager.instance.isCurrentSaveEmpty = true;
            GameDataManager.instance.ResetGameDataManager();
        }

        GameDataManager.instance.currentSaveSlot = saveSlotIndex;
    }

    public void OnClickSaveSlot()
    {
        if (fileCorrupted)
        {
            return;
        }
        deleteLabel.SetActive(false);

        AudioManager.instance.PlayRoundRobinSFX((int)AudioManager.OTHERS.Interact1);

        if (GameDataManager.instance.FileExists(saveSlotIndex))
        {
            GameDataManager.instance.LoadGame(saveSlotIndex);

            GameDataManager.instance.isCurrentSaveEmpty = false;
        }
        else
        {
            // Outside the main menu, an empty slot is still reset, but isCurrentSaveEmpty keeps
            // its previous value.
            if (InputControlManager.instance.isInMainMenu)
            {
                GameDataManager.instance.isCurrentSaveEmpty = true;
            }

            GameDataManager.instance.ResetGameDataManager();
        }

        mainMenuController.OpenCharacterSelect();

        PauseMenuManager.instance.isSaveLoadMenuActive = false;
    }

    private void RefreshSaveSlot()
    {
        ResetSaveSlot();

        GameData data = GameDataManager.instance.LoadData(saveSlotIndex);

        if (data != null)
        {
            hasSave = true;

            emptySaveSlotLabel.gameObject.SetActive(false);

            // For saveSlotIndex 0 the label reads "01", a line break, then the GetTimeElapsed
            // text, a space and the difficulty enum name.
            saveSlotLabel.text = "0" + (saveSlotIndex + 1) + "\n" + GameDataManager.instance.GetTimeElapsed(data.timeElapsed) + " " + data.difficulty.ToString() ;

            saveSlotLabel.gameObject.SetActive(true);

            int characterCounter = 0;

            if (data.charactersData == null)
            {
                Debug.Log("Save file corrupted");
                saveSlotLabel.text = "0" + (saveSlotIndex + 1) + "\nSAVE FILE CORRUPTED.";
                fileCorrupted = true;
            }
            else
            {
                fileCorrupted = false;

                // Finds the highest unlocked index, not a count. Flags true,false,true,false give
                // 2, so icons 0 to 2 are shown. With none unlocked, the counter stays 0 and icon 0
                // still shows.
                for (int i = 0; i < data.charactersData.Length; i++)
                {
                    if (data.charactersData[i].isUnlocked)
                    {
                        characterCounter = i;
                    }
                }

                for (int i = 0; i <= characterCounter; i++)
                {
                    charactersIcons[i].SetActive(true);
                }
            }
        }
        else
        {
            hasSave = false;
        }
    }

    private void ResetSaveSlot()
    {
        emptySaveSlotLabel.gameObject.SetActive(true);
        saveSlotLabel.gameObject.SetActive(false);
        for (int i = 0; i < charactersIcons.Length; i++)
        {
            charactersIcons[i].SetActive(false);
        }
        for (int i = 0; i < enemyIcons.Length; i++)
        {
            enemyIcons[i].SetActive(false);
        }
    }
}
