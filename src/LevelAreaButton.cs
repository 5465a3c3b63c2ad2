/*
 * Turns a mouse release on a level area into a level selection, but only when the drag camera is
 * not moving, the level tower is interactable and no popup window is open.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

public class LevelAreaButton : MonoBehaviour
{
    public int levelIndex;

    LevelSelectController levelSelectController;

    DragCamera dragCamera;

    void Awake()
    {
        levelSelectController = FindObjectOfType<LevelSelectController>();
        dragCamera = FindObjectOfType<DragCamera>();
    }

    public void OnMouseUp()
    {
        if (!dragCamera.isMoving && levelSelectController.levelTowerInteractable && PopUpManager.instance.currentWindow == PopUpManager.POPUP_WINDOWS.Closed)
        {
            levelSelectController.SelectLevel(levelIndex);
        }
    }
}
