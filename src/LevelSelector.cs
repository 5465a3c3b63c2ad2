/*
 * Moves a highlight up and down a tower of level markers, keeps it within the unlocked range, and
 * hands the chosen index to LevelSelectController. That controller takes over until its back flow
 * calls BackToLevelSelect. Awake reads the unlock limit and shows the lock objects and cloud
 * height for it, and OnEnable then restores the last selected level and points the camera at it.
 */
using DG.Tweening;
using UnityEngine;

public class LevelSelector : MonoBehaviour {

    public bool isDemo;
    public bool isLevelSelectActive;
    public int currentLevelIndex;
    public Transform[] levelSelectionTransforms;
    public GameObject[] lockedObjects;
    public Transform cloudsTransform;
    public float[] cloudYValues;
    CameraController cameraController;
    LevelSelectController levelSelectController;
    SpriteGlow[] spriteGlowEffects;

    /// <summary>
    /// Replaced in Awake by the GameDataManager limit, or by 2 in demo mode.
    /// </summary>
    private int maxLevelIndex = 12;
    SpriteGlow lastSpriteGlow;

    // Use this for initialization
    void Awake () {
        levelSelectController = FindObjectOfType<LevelSelectController>();
        cameraController = FindObjectOfType<CameraController>();

        currentLevelIndex = 1;

        // Fixed at 13 slots, so levelSelectionTransforms may hold at most 13 entries.
        spriteGlowEffects = new SpriteGlow[13];
        for(int i = 0; i < levelSelectionTransforms.Length; i++){
            spriteGlowEffects[i] = levelSelectionTransforms[i].GetComponent<SpriteGlow>();
        }

        maxLevelIndex = GameDataManager.instance.maxFreeModeEnabled;

        if(isDemo){
            maxLevelIndex = 2;
        }

        ProcessLockedLevels();
    }

    void OnEnable(){
        // Restores the last selection, which must index into levelSelectionTransforms.
        currentLevelIndex = GameDataManager.instance.lastLevelSelected;
        isLevelSelectActive = true;
        spriteGlowEffects[currentLevelIndex].enabled = true;
        cameraController.targetTransofrm = levelSelectionTransforms[currentLevelIndex];
    }

    // Update is called once per frame
    void Update () {
        // Navigation is ignored while a menu is open and after a level has been picked.
        if(isLevelSelectActive && !InputControlManager.instance.isMenuActive){
            if(InputControlManager.instance.playerNavigationActions.NavigateUp.WasPressed){
                MoveSelected(1);

            }else if(InputControlManager.instance.playerNavigationActions.NavigateDown.WasPressed){
                MoveSelected(-1);
            }

            if(InputControlManager.instance.playerNavigationActions.Accept.WasPressed){
                SelectLevel();
            }
        }
    }

    /// <summary>
    /// Clamps the index to 0..maxLevelIndex and plays the move sound only when it changed. For
    /// example, with maxLevelIndex 2 at index 2, pressing up gives 3, which is pulled back to 2,
    /// and no sound plays.
    /// </summary>
    void MoveSelected(int direction){
        spriteGlowEffects[currentLevelIndex].enabled = false;

        if(direction > 0){
            currentLevelIndex++;
            if(currentLevelIndex > maxLevelIndex){
                currentLevelIndex = maxLevelIndex;
            }else{
                AudioManager.instance.PlayRoundRobinSFX(1);
            }
        }else{
            currentLevelIndex--;
            if(currentLevelIndex < 0){
                currentLevelIndex = 0;
            }else{
                AudioManager.instance.PlayRoundRobinSFX(1);
            }
        }

        spriteGlowEffects[currentLevelIndex].enabled = true;
        cameraController.targetTransofrm = levelSelectionTransforms[currentLevelIndex];

        GameDataManager.instance.lastLevelSelected = currentLevelIndex;
    }

    void SelectLevel(){
        AudioManager.instance.PlayRoundRobinSFX(8);
        isLevelSelectActive = false;
        spriteGlowEffects[currentLevelIndex].enabled = false;
        if(currentLevelIndex > -1)
            levelSelectController.SelectLevel(currentLevelIndex);
	}

    public void BackToLevelSelect(){
        isLevelSelectActive = true;
        spriteGlowEffects[currentLevelIndex].enabled = true;
    }

    void ProcessLockedLevels(){

        // Shows the lock marker for each index above maxLevelIndex, for example 6 through 12 when
        // it is 5; lockedObjects needs 13 entries.
        for(int i = maxLevelIndex + 1; i < 13; i ++){
            if (i != 0)
            {
                lockedObjects[i].SetActive(true);
            }
        }

        // Cloud height depends only on the unlock limit.
        cloudsTransform.position = new Vector3(cloudsTransform.position.x, cloudYValues[maxLevelIndex], 0);
    }
}
