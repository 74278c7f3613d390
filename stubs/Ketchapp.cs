// Stand-in for the Ketchapp promotion and consent SDK (namespace Ketchapp). The player is not in a
// GDPR country. A promotion request answers every active KetchappCallbackBehaviour in the scene on
// the next frame with a consent result (accepted) and then "no promotion to show"; the square
// promotion has nothing to show.
using System.Linq;
using UnityEngine;

namespace Ketchapp
{
    public static class KetchappPromo
    {
        public class OnGDPRResultArgs
        {
            public bool HasBeenAccepted { get; }
            public OnGDPRResultArgs(bool hasBeenAccepted) { HasBeenAccepted = hasBeenAccepted; }
        }

        public class OnPromotionResultArgs
        {
            public enum PromotionResultEnum { Success, AlreadyLoading, NoPromotionToShow, Error }
            public PromotionResultEnum PromotionResult { get; }
            public OnPromotionResultArgs(PromotionResultEnum result) { PromotionResult = result; }
        }

        static KetchappCallbackBehaviour[] Listeners() => Object.FindObjectsOfType<KetchappCallbackBehaviour>();

        public static bool IsInGDPRCountry() => false;

        /// <summary>The consent form; here the player accepts at once (answered next frame).</summary>
        public static void ShowGDPR()
        {
            Debug.Log("Ketchapp: ShowGDPR");
            NextFrame.Add(() => { foreach (var l in Listeners()) l.OnGDPRResult(new OnGDPRResultArgs(true)); });
        }

        public static void RequestKetchappPromo(bool showOnLoad)
        {
            Debug.Log("Ketchapp: RequestKetchappPromo (no promotion to show)");
            NextFrame.Add(() =>
            {
                foreach (var l in Listeners()) l.OnGDPRResult(new OnGDPRResultArgs(true));
                foreach (var l in Listeners())
                    l.OnPromotionLoadResult(new OnPromotionResultArgs(OnPromotionResultArgs.PromotionResultEnum.NoPromotionToShow));
            });
        }

        public static void FetchSquare() { }
        public static void RemoveSquare() { }
    }

    /// <summary>Receives the SDK's answers; the game overrides what it needs.</summary>
    public abstract class KetchappCallbackBehaviour : MonoBehaviour
    {
        public virtual void OnGDPRResult(KetchappPromo.OnGDPRResultArgs args) { }
        public virtual void OnPromotionLoadResult(KetchappPromo.OnPromotionResultArgs args) { }
        public virtual void OnPromotionClosed() { }
    }
}
