// Stand-in for the Google Play Games plugin (GooglePlayGames.PlayGamesPlatform): Activate makes it
// Social.Active; it signs in a local player, keeps reported scores in Social.bestScores and logs
// the leaderboard it is asked to show. No service is reached.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        static PlayGamesPlatform instance;
        public static PlayGamesPlatform Instance => instance ??= new PlayGamesPlatform();
        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            if (DebugLogEnabled) Debug.Log("PlayGamesPlatform: activated");
            return Instance;
        }

        public void ShowLeaderboardUI(string leaderboardId) => Debug.Log("PlayGamesPlatform: ShowLeaderboardUI " + leaderboardId);

        public void SignOut()
        {
            SignOutUser();
            Debug.Log("PlayGamesPlatform: signed out");
        }
    }
}
