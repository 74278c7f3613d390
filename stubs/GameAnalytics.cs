// Stand-in for the GameAnalytics SDK (namespace GameAnalyticsSDK): events are written to the log.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

    public static class GameAnalytics
    {
        public static void Initialize() => Debug.Log("GameAnalytics: Initialize");

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
            => Log(progressionStatus, null, progression01);
        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
            => Log(progressionStatus, score, progression01);
        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
            => Log(progressionStatus, null, progression01, progression02);
        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score)
            => Log(progressionStatus, score, progression01, progression02);
        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03)
            => Log(progressionStatus, null, progression01, progression02, progression03);
        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
            => Log(progressionStatus, score, progression01, progression02, progression03);

        static void Log(GAProgressionStatus status, int? score, params string[] progression)
            => Debug.Log("GameAnalytics: progression " + status + " " + string.Join(":", progression) + (score.HasValue ? " score " + score.Value : ""));
    }
}
