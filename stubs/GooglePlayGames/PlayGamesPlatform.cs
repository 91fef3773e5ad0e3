// Stand-in for the Google Play Games sign-in and achievements plug-in. Nothing goes to a server:
// the local user signs in at once, reported achievements and scores are kept in memory, and
// LoadAchievements returns those reported at 100 as completed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback?.Invoke(true);
            }
        }

        class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
            public bool completed { get { return percentCompleted >= 100; } }
        }

        readonly LocalUser user = new LocalUser();
        readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();

        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance { get; private set; }

        /// <summary>Every achievement report, in order.</summary>
        public readonly List<string> Reported = new List<string>();

        /// <summary>Last score reported per leaderboard.</summary>
        public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

        /// <summary>
        /// The configuration argument is ignored here, whereas the real plug-in uses it to set up
        /// its client.
        /// </summary>
        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration)
        {
            Instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            if (Instance == null)
                Instance = new PlayGamesPlatform();
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return user; } }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!achievements.TryGetValue(achievementID, out Achievement a))
                achievements[achievementID] = a = new Achievement { id = achievementID };
            a.percentCompleted = Math.Max(a.percentCompleted, progress);
            Reported.Add(achievementID);
            callback?.Invoke(user.authenticated);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Scores[board] = score;
            callback?.Invoke(user.authenticated);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback?.Invoke(achievements.Values.Where(a => a.completed).ToArray<IAchievement>());
        }

        /// <summary>
        /// The real plug-in opens the platform's achievements screen; this stub only writes the
        /// achievement IDs to the log.
        /// </summary>
        public void ShowAchievementsUI() { Debug.Log("Achievements: " + string.Join(", ", achievements.Keys)); }

        public void ShowLeaderboardUI() { Debug.Log("Leaderboards: " + string.Join(", ", Scores.Select(s => s.Key + " " + s.Value))); }
    }
}
