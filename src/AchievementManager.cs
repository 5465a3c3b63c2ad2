using UnityEngine;
using Platform;

/// <summary>
/// The game's side of the platform achievements. Achievements are numbered 0 to 19 as in
/// GameDataManager's saved list; on the platform each one is "ACH_" plus its number. Unlocking
/// records the achievement in both places, and reconciling copies each side's unlocks to the
/// other.
/// </summary>
public class AchievementManager : MonoBehaviour
{
    public static AchievementManager instance { get; private set; }

    /// <summary>
    /// Same size as GameDataManager's saved achievement list.
    /// </summary>
    public int achievementCount = 20;
    public string achievementIdPrefix = "ACH_";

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
    }

    /// <summary>
    /// Unlocks on the platform and in the saved data; unlocking again does nothing. Numbers
    /// outside 0 to achievementCount - 1 are ignored.
    /// </summary>
    public void UnlockAchievement(int index)
    {
        if (index < 0 || index >= achievementCount)
        {
            Debug.LogWarning("No achievement " + index);
            return;
        }

        string achievementId = GetAchievementId(index);
        if (!PlatformServices.GetAchievement(achievementId))
        {
            PlatformServices.SetAchievement(achievementId);
            Debug.Log("Achievement unlocked: " + achievementId);
        }

        if (!GameDataManager.instance.GetAchievementState(index))
        {
            GameDataManager.instance.UnlockAchievement(index);
            GameDataManager.instance.SaveSystemSettings();
        }
    }

    /// <summary>
    /// Makes the platform and the saved data agree: an achievement unlocked on either side ends
    /// unlocked on both. Runs each time the game data is initialized.
    /// </summary>
    public void ReconcileWithGameDataManager()
    {
        bool savedDataChanged = false;

        for (int i = 0; i < achievementCount; i++)
        {
            string achievementId = GetAchievementId(i);
            bool unlockedOnPlatform = PlatformServices.GetAchievement(achievementId);
            bool unlockedInSave = GameDataManager.instance.GetAchievementState(i);

            if (unlockedInSave && !unlockedOnPlatform)
            {
                PlatformServices.SetAchievement(achievementId);
            }
            else if (unlockedOnPlatform && !unlockedInSave)
            {
                GameDataManager.instance.UnlockAchievement(i);
                savedDataChanged = true;
            }
        }

        if (savedDataChanged)
        {
            GameDataManager.instance.SaveSystemSettings();
        }
    }

    /// <summary>
    /// Shows the platform's achievements page.
    /// </summary>
    public void OpenAchievementsPanel()
    {
        if (!PlatformServices.IsAvailable)
        {
            Debug.LogWarning("Achievements are not available.");
            return;
        }

        PlatformServices.OpenOverlay("achievements");
    }

    private string GetAchievementId(int index)
    {
        return achievementIdPrefix + index;
    }
}
