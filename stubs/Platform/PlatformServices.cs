// Stand-in for the game platform's (Steam's) achievements and leaderboards service (platform not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Platform
{
    /// <summary>
    /// The platform's achievements and leaderboards, kept in memory for the life of the process: what is sent
    /// is what it lists. Engine.WorldReset empties it, so each test starts from a blank platform account.
    /// </summary>
    public static class PlatformServices
    {
        private static readonly List<string> achievements = new List<string>();
        private static readonly Dictionary<string, Dictionary<string, int>> boards =
            new Dictionary<string, Dictionary<string, int>>();

        static PlatformServices()
        {
            Engine.WorldReset += Clear;
        }

        private static void Clear()
        {
            achievements.Clear();
            boards.Clear();
            UserName = "Player";
        }

        /// <summary>Whether the platform is running and signed in; always true here.</summary>
        public static bool IsAvailable
        {
            get { return true; }
        }

        /// <summary>The signed-in user's name, as leaderboards show it.</summary>
        public static string UserName { get; set; } = "Player";

        // ---- achievements ----

        /// <summary>Unlocks an achievement (again is harmless).</summary>
        public static void SetAchievement(string id)
        {
            if (!achievements.Contains(id))
            {
                achievements.Add(id);
            }
        }

        public static bool GetAchievement(string id)
        {
            return achievements.Contains(id);
        }

        /// <summary>The unlocked achievements, in the order they were unlocked.</summary>
        public static string[] ListAchievements()
        {
            return achievements.ToArray();
        }

        // ---- leaderboards ----

        /// <summary>Sends a score; the board keeps each user's best.</summary>
        public static void UploadScore(string board, string user, int score)
        {
            Dictionary<string, int> entries;
            if (!boards.TryGetValue(board, out entries))
            {
                entries = new Dictionary<string, int>();
                boards.Add(board, entries);
            }
            int best;
            if (!entries.TryGetValue(user, out best) || score > best)
            {
                entries[user] = score;
            }
        }

        /// <summary>The board's entries, best score first (ties by user name); empty for an unknown board.</summary>
        public static List<(string user, int score)> GetScores(string board)
        {
            Dictionary<string, int> entries;
            if (!boards.TryGetValue(board, out entries))
            {
                return new List<(string user, int score)>();
            }
            return entries
                .OrderByDescending(e => e.Value)
                .ThenBy(e => e.Key, StringComparer.Ordinal)
                .Select(e => (e.Key, e.Value))
                .ToList();
        }

        // ---- overlay ----

        /// <summary>
        /// Opens the platform overlay on a page: prints what it would show. "achievements" lists the unlocked
        /// achievements; a leaderboard's name lists its scores; anything else prints just the page name.
        /// </summary>
        public static void OpenOverlay(string what)
        {
            Debug.Log("Platform overlay: " + what);
            if (string.Equals(what, "achievements", StringComparison.OrdinalIgnoreCase))
            {
                Debug.Log("  unlocked: " + (achievements.Count == 0 ? "(none)" : string.Join(", ", achievements)));
            }
            else if (what != null && boards.ContainsKey(what))
            {
                int rank = 1;
                foreach ((string user, int score) in GetScores(what))
                {
                    Debug.Log("  " + rank + ". " + user + " " + score);
                    rank++;
                }
            }
        }
    }
}
