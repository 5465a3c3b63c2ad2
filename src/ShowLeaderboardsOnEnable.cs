/*
 * Opens the leaderboards through LeaderboardsManager each time this object is enabled, if that
 * manager exists.
 */
using UnityEngine;

public class ShowLeaderboardsOnEnable : MonoBehaviour
{
    void OnEnable()
    {
        if(LeaderboardsManager.instance)
        {
            LeaderboardsManager.instance.OpenSteamLeaderboards();
        }
    }
}
