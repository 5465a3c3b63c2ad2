using UnityEngine;
using Platform;

/// <summary>
/// The game's side of the platform leaderboard for arcade runs: the finished run's total is sent
/// under the signed-in user's name (the board keeps each user's best), and the board can be shown.
/// </summary>
public class LeaderboardsManager : MonoBehaviour
{
    public static LeaderboardsManager instance { get; private set; }

    public string leaderboardName = "Arcade";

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

    public void AddScoreToLeaderboards(int score)
    {
        if (!PlatformServices.IsAvailable)
        {
            Debug.LogWarning("Leaderboards are not available; score " + score + " not sent.");
            return;
        }

        PlatformServices.UploadScore(leaderboardName, PlatformServices.UserName, score);
        Debug.Log("Score sent to " + leaderboardName + ": " + score);
    }

    /// <summary>
    /// Shows the leaderboard's page on the platform overlay.
    /// </summary>
    public void OpenSteamLeaderboards()
    {
        if (!PlatformServices.IsAvailable)
        {
            Debug.LogWarning("Leaderboards are not available.");
            return;
        }

        PlatformServices.OpenOverlay(leaderboardName);
    }
}
