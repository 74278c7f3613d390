// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms and the
// GameCenter namespace). No service is reached: a local player signs in at once, and scores
// reported to a leaderboard keep the best one per leaderboard id in Social.bestScores.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
    }

    /// <summary>The player on this device; signing in always succeeds.</summary>
    public class LocalUser : ILocalUser
    {
        public string userName { get; private set; } = "";
        public string id { get; private set; } = "0";
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            userName = "Local Player";
            id = "local";
            Debug.Log("Social: signed in as " + userName);
            callback?.Invoke(true);
        }

        internal void SignOut() { authenticated = false; userName = ""; id = "0"; }
    }

    /// <summary>The default platform: a local player, scores kept in Social.bestScores.</summary>
    public class Local : ISocialPlatform
    {
        readonly LocalUser user = new LocalUser();
        public ILocalUser localUser => user;

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.authenticated || string.IsNullOrEmpty(board))
            {
                Debug.Log("Social: score " + score + " not reported to " + board + " (not signed in)");
                callback?.Invoke(false);
                return;
            }
            if (!Social.bestScores.TryGetValue(board, out long best) || score > best) Social.bestScores[board] = score;
            Debug.Log("Social: reported score " + score + " to " + board + " (best " + Social.bestScores[board] + ")");
            callback?.Invoke(true);
        }

        public void ShowLeaderboardUI() => Debug.Log("Social: ShowLeaderboardUI");

        protected void SignOutUser() => user.SignOut();
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    /// <summary>Present so that the namespace exists; nothing in it is called on Android.</summary>
    public class GameCenterPlatform : Local { }
}

namespace UnityEngine
{
    public static class Social
    {
        /// <summary>The best score reported to each leaderboard id in this process.</summary>
        public static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

        public static ISocialPlatform Active { get; set; } = new Local();
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }
}
