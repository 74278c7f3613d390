// Stand-in for the Facebook SDK for Unity (namespace Facebook.Unity): Init succeeds at once and
// calls its callback; app events are written to the log. Nothing is sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            Debug.Log("Facebook: Init");
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => Debug.Log("Facebook: ActivateApp");

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string data = parameters == null || parameters.Count == 0 ? "" : " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
            Debug.Log("Facebook: LogAppEvent " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : "") + data);
        }
    }
}
