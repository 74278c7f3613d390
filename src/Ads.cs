/*
 * Starts the attribution, banner, interstitial and rewarded-video services once per session and
 * handles their callbacks. Showing an ad mutes audio and sets the time scale to zero, and the
 * matching result or hide callback restores both. Callers set the pending reward kind through
 * ShowRewardedAd. The rewarded hide callback then reads it, together with adCompleted, to either
 * grant the reward or reopen the UI that asked for the ad. Each granted reward is logged as a
 * Facebook app event.
 */
using Facebook.Unity;
using Heyzap;
using System;
using System.Collections.Generic;
using UnityEngine;
using GameAnalyticsSDK;
using UnityEngine.Analytics;

/// <summary>
/// Identifies the reward a rewarded video was shown for; the rewarded hide callback switches on it.
/// </summary>
public enum AdType {
    None,
    Revive,
    RewardDouble,
    OfflineDouble,
    DoublePoints,
    FreeUpgrade,
    TryBoat,
    GemsForAd,
}

public class Ads : MonoBehaviour {

    /// <summary>
    /// Set true only by the "incentivized_result_complete" callback, read when the ad hides, then
    /// reset to false after every hide.
    /// </summary>
    public static bool adCompleted = false;
    /// <summary>
    /// Must be set before HZIncentivizedAd.Show, because the hide callback has no other way to know
    /// which reward to grant.
    /// </summary>
    private static AdType adType;
    public static bool HasGdprConsent = true;
    public static string TenjinApiKey = "YOUR_TENJIN_API_KEY";
    /// <summary>
    /// Cleared when an interstitial actually starts showing.
    /// </summary>
    public static bool waititngForAd = false;

    public static void StartAds () {

        // Guarded so the SDKs start and the listeners are registered only on the first run of a
        // session; later calls do nothing.
        if (Var.firstRunInSession) {

            BaseTenjin instance = Tenjin.getInstance (TenjinApiKey);

            // Consent is passed to Tenjin before Connect, so the opt-in or opt-out is already in
            // place when the session is sent.
            if (Var.ketchappGdprOptIn) {
                instance.OptIn ();
            } else {
                instance.OptOut ();
            }

            instance.Connect ();

            HeyzapAds.SetNetworkCallbackListener ((network, callback) => {
                Debug.Log (string.Format ("[{0}]: {1}", network, callback));
            });

            HeyzapAds.HideDebugLogs ();
            HeyzapAds.Start ("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);

            // Banner and interstitial listeners are skipped when ads are off or the noAds cheat is
            // set, but rewarded videos below are always set up.
            if (Var.adsEnabled && !Cheats.noAds) {
                HZBannerAd.SetDisplayListener ((adState, adTag) => {
                    if (adState == "loaded") {
                        Rect rect = new Rect ();
                        HZBannerAd.GetCurrentBannerDimensions (ref rect);
                        Debug.Log (string.Format ("    (x,y): ({0},{1}) - WxH: {2}x{3}", rect.x, rect.y, rect.width, rect.height));
                    }
                    bool error = adState == "error";
                    bool clicked = adState == "click";
                    Debug.Log ("BANNER: " + adState + " Tag " + ": " + adTag);
                });

                HZInterstitialAd.Fetch ();
                HZInterstitialAd.SetDisplayListener ((adState, adTag) => {
                    // Muting audio and setting timeScale to 0 freezes gameplay behind the
                    // interstitial; "hide" undoes both.
                    if (adState.Equals ("show")) {
                        waititngForAd = false;
                        AudioListener.volume = 0f;
                        Time.timeScale = 0f;
                        Analytics.CustomEvent ("interstitial_shown");
                        LogAdsEvent ("interstitial_" + SecretMenu.settingsVersion.ToString ().Replace (".", "_"), "interstitial");
                    }
                    if (adState.Equals ("hide")) {
                        // The next interstitial is fetched right away so one is ready for the
                        // following game over.
                        HZInterstitialAd.Fetch ();
                        AudioListener.volume = 1f;
                        Time.timeScale = 1f;

                        // The game over screen is shown 0.1 s after the interstitial closes, with
                        // false as its second argument.
                        LeanTween.delayedCall (0.1f, () => {
                            The.gameUI.gameOverScreen.ShowGameOver (The.gameLogic.gameOverType, false);
                        });
                    }
                });
            }
            HZIncentivizedAd.Fetch ();
            HZIncentivizedAd.SetDisplayListener ((adState, adTag) => {
                float delay = 0.2f;
                // On the session's first run, a loaded rewarded video enables the offline bonus
                // double button.
                if (adState.Equals ("available") && Var.firstRunInSession) {
                    The.offlineBonus.doublePointsButton.interactable = true;
                }

                if (adState.Equals ("available")) {
                    // Only these placement tags pause the game; the pause lasts until a complete
                    // or incomplete result restores volume and time scale.
                    if (adTag == "revive" || adTag == "double" || adTag == "luckyDouble" || adTag == "offlineDouble" || adTag == "freeUpgrade" || adTag == "gemsForAd") {
                        AudioListener.volume = 0f;
                        Time.timeScale = 0f;
                    }
                }

                if (adState.Equals ("incentivized_result_complete")) {
                    AudioListener.volume = 1f;
                    Time.timeScale = 1f;
                    adCompleted = true;
                }
                if (adState.Equals ("incentivized_result_incomplete")) {
                    AudioListener.volume = 1f;
                    Time.timeScale = 1f;
                    adCompleted = false;
                }

                if (adState.Equals ("hide")) {
                    if (adCompleted) {
                        // A watched rewarded video lowers the interstitial counter, clamped at
                        // zero; for example, a count of 2 with a reduction of 3 gives max(-1, 0) =
                        // 0.
                        Var.interstitialCount = Math.Max (Var.interstitialCount - Var.interstitialRewardedReduction, 0);
                        switch (adType) {
                            case AdType.Revive:
                                The.gameLogic.interstitialShown = true;
                                LogAdsEvent ("rewarded_video_" + SecretMenu.settingsVersion.ToString ().Replace (".", "_"), "Revive");
                                break;
                            case AdType.DoublePoints:
                                // setUseEstimatedTime(true) makes this delay run on unscaled time,
                                // so it still fires if the time scale has not been restored.
                                LeanTween.delayedCall (delay, The.gameUI.gameOverScreen.CollectDoubleScore).setUseEstimatedTime (true);
                                LogAdsEvent ("rewarded_video_" + SecretMenu.settingsVersion.ToString ().Replace (".", "_"), "DoublePoints");
                                break;
                            case AdType.OfflineDouble:
                                LeanTween.delayedCall (delay, The.offlineBonus.AddDoublePoints);
                                LogAdsEvent ("rewarded_video_" + SecretMenu.settingsVersion.ToString ().Replace (".", "_"), "OfflineDouble");
                                break;
                            case AdType.RewardDouble:
                                The.gameLogic.interstitialShown = true;
                                LeanTween.delayedCall (delay, The.luckyFindScreen.CollectDoubleConfirmed).setUseEstimatedTime (true);
                                LogAdsEvent ("rewarded_video_" + SecretMenu.settingsVersion.ToString ().Replace (".", "_"), "RewardDouble");
                                break;
                            // The button's graphics are turned off at once and the upgrade is
                            // added 0.5 s later through the same static button.
                            case AdType.FreeUpgrade:
                                if (UpgradeButton.freeUpgBtn != null) {
                                    UpgradeButton.freeUpgBtn.DisableFreeGraphics ();
                                    LeanTween.delayedCall (0.5f, () => {
                                        UpgradeButton.freeUpgBtn.AddUpgrade (true);
                                    });
                                    Var.upgradeForAdUsed = true;
                                    Var.upgradeForAdNotificationCount = 0;
                                }
                                LogAdsEvent ("rewarded_video_" + SecretMenu.settingsVersion.ToString ().Replace (".", "_"), "FreeUpgrade");
                                break;
                            case AdType.TryBoat:
                                The.shopMenu.TryBoatSelected ();
                                LogAdsEvent ("rewarded_video_" + SecretMenu.settingsVersion.ToString ().Replace (".", "_"), "TryBoat");
                                break;
                            case AdType.GemsForAd:
                                The.gameLogic.GemsForAdsCallback();
                                LogAdsEvent ("rewarded_video_" + SecretMenu.settingsVersion.ToString ().Replace (".", "_"), "GemsForAd");
                                break;

                        }
                    } else {
                        // If the video was not completed, whatever was consumed or disabled when
                        // the ad was requested is restored, so the player can try again or go on
                        // without it.
                        switch (adType) {
                            case AdType.Revive:
                                // A failed revive goes straight to the game over screen, with true
                                // as the second argument.
                                LeanTween.delayedCall(delay, () => {
                                    The.gameUI.gameOverScreen.ShowGameOver(The.gameLogic.gameOverType, true);
                                });
                                break;
                            case AdType.DoublePoints:
                                The.gameLogic.coinsCollected = false;
                                break;
                            case AdType.OfflineDouble:
                                The.offlineBonus.used = false;
                                break;
                            case AdType.RewardDouble:
                                if (The.gameUI.rewardScreen.screenType == RewardScreen.Type.BossToken) {
                                    LeanTween.delayedCall (delay, The.gameUI.rewardScreen.CloseToGameOver);
                                } else {
                                    LeanTween.delayedCall (delay, The.gameUI.rewardScreen.NoThanksButton);
                                }
                                break;
                            case AdType.FreeUpgrade:
                                if (UpgradeButton.freeUpgBtn != null) {
                                    // The request spent the offer but left its graphics up, so they are reset
                                    // first; EnableFreeGraphics then restores the offer itself.
                                    UpgradeButton.freeUpgBtn.DisableFreeGraphics ();
                                    UpgradeButton.freeUpgBtn.EnableFreeGraphics ();
                                }
                                break;
                            case AdType.TryBoat:
                                The.gameUI.specialBoatPopup.tryButton.interactable = true;
                                break;
                            case AdType.GemsForAd:
                                The.gameUI.gameOverScreen.gemsForAdsButton.interactable = true;
                                break;
                        }
                        // Re-enables UI interactivity after a skipped video; completed rewards
                        // leave this to their own handlers.
                        The.gameUI.EnableInteractivity ();
                    }
                    adCompleted = false;
                    // Fetching after every hide keeps a rewarded video loaded for the next
                    // request.
                    HZIncentivizedAd.Fetch ();
                }

            });
            HZIncentivizedAd.IsAvailable ();
        }
    }

    /// <summary>
    /// Records the reward kind first, then shows the video; the reward is handled asynchronously in
    /// the hide callback.
    /// </summary>
    public static void ShowRewardedAd (AdType type) {
        adType = type;
        HZIncentivizedAd.Show ();
    }

    public static float getPixelToPointFactor () {
        return 1;
    }

    /// <summary>
    /// Sends a Facebook app event named ads_type with the placement as a parameter; for example,
    /// settings version 1.2 becomes the event "rewarded_video_1_2".
    /// </summary>
    public static void LogAdsEvent (string ads_type, string ads_placement) {
        var tutParams = new Dictionary<string, object> ();
        tutParams["ads_placement"] = ads_placement;
        FB.LogAppEvent (ads_type, null, tutParams);
    }
}
