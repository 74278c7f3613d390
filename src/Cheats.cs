/*
 * Global debug switches; noAds stops Ads from setting up banners and interstitials.
 */
using UnityEngine;

public static class Cheats {

    public static bool alwaysPerfect;
    public static bool godmode;
    public static bool noAds;

}
