// Stand-in for the Heyzap ads SDK (namespace Heyzap). Nothing is displayed: Fetch makes an ad
// available; Show consumes it and, from the next frame on, reports to the display listener:
// rewarded "show", then "incentivized_result_complete" and "hide"; interstitial "show", then
// "hide"; a banner reports "loaded". Showing with no ad fetched reports "failed".
using System;
using UnityEngine;

namespace Heyzap
{
    /// <summary>Display callback: the ad state ("show", "hide", ...) and the placement tag.</summary>
    public delegate void AdDisplayListener(string state, string tag);
    /// <summary>Mediation callback: the network name and the event.</summary>
    public delegate void NetworkCallbackListener(string network, string callback);

    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;
        public const string DefaultTag = "default";
        public static bool started { get; private set; }
        public static bool gdprConsent { get; private set; }
        static NetworkCallbackListener networkListener;

        public static void Start(string publisherId, int options)
        {
            started = true;
            Debug.Log("Heyzap: started");
        }

        public static void SetNetworkCallbackListener(NetworkCallbackListener listener) => networkListener = listener;
        public static void HideDebugLogs() { }
        public static void ShowMediationTestSuite() => Debug.Log("Heyzap: ShowMediationTestSuite");

        public static void SetGdprConsent(bool consent)
        {
            gdprConsent = consent;
            Debug.Log("Heyzap: GDPR consent " + consent);
        }
    }

    /// <summary>The shared state of one ad format.</summary>
    internal sealed class AdSlot
    {
        readonly string format;
        bool available;
        public AdDisplayListener listener;
        public AdSlot(string format) { this.format = format; }

        public void Fetch() => available = true;
        public bool IsAvailable() => available;

        void Report(string state, string tag)
        {
            Debug.Log("Heyzap: " + format + " " + state);
            listener?.Invoke(state, tag);
        }

        /// <summary>Consumes the ad and reports "show" next frame, then the other states the frame after.</summary>
        public void Show(string tag, params string[] after)
        {
            tag ??= HeyzapAds.DefaultTag;
            if (!available) { NextFrame.Add(() => Report("failed", tag)); return; }
            available = false;
            NextFrame.Add(() =>
            {
                Report("show", tag);
                NextFrame.Add(() => { foreach (string state in after) Report(state, tag); });
            });
        }

        public void Loaded(string tag) => NextFrame.Add(() => Report("loaded", tag ?? HeyzapAds.DefaultTag));
    }

    public static class HZIncentivizedAd
    {
        static readonly AdSlot slot = new AdSlot("rewarded video");
        public static void Fetch() => slot.Fetch();
        public static bool IsAvailable() => slot.IsAvailable();
        public static void Show() => slot.Show(null, "incentivized_result_complete", "hide");
        public static void SetDisplayListener(AdDisplayListener listener) => slot.listener = listener;
    }

    public static class HZInterstitialAd
    {
        static readonly AdSlot slot = new AdSlot("interstitial");
        public static void Fetch() => slot.Fetch();
        public static bool IsAvailable() => slot.IsAvailable();
        public static void Show() => slot.Show(null, "hide");
        public static void SetDisplayListener(AdDisplayListener listener) => slot.listener = listener;
    }

    public class HZBannerShowOptions
    {
        public string Position = "bottom";
    }

    public static class HZBannerAd
    {
        static readonly AdSlot slot = new AdSlot("banner");
        public static bool showing { get; private set; }

        public static void SetDisplayListener(AdDisplayListener listener) => slot.listener = listener;

        public static void ShowWithOptions(HZBannerShowOptions options)
        {
            showing = true;
            slot.Loaded(null);
        }

        /// <summary>Nothing is drawn, so the banner has no size.</summary>
        public static bool GetCurrentBannerDimensions(ref Rect banner)
        {
            banner = new Rect(0f, 0f, 0f, 0f);
            return showing;
        }

        public static void Destroy()
        {
            showing = false;
            Debug.Log("Heyzap: banner destroyed");
        }
    }
}
