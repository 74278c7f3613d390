/*
 * Holds the game's shared state as static fields: settings, progress, per-run and total stats,
 * flags and remotely tunable values. It also holds the helpers that derive gameplay numbers from
 * that state. Boss difficulty comes from bossLevel, which GetBossLevelPerc maps to 0–1, and
 * several Lerp getters turn that fraction into boss parameters. Progress is written with
 * BinaryFormatter to three files under Application.persistentDataPath: the main save through the
 * SaveData class, the bought-ship list, and the missions. LoadData copies old PlayerPrefs values
 * into the binary save when that file is missing. GetRemoteSettings is a coroutine that overwrites
 * the tunables once remote values arrive, and several helpers need The.gameLogic, The.player or
 * The.missionScreen to be set.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using System;
using Rennotra;

/// <summary>
/// Every member is static, so the whole game reads and writes one copy of this state, and a change
/// made anywhere is seen by every caller at once.
/// </summary>
public class Var
{
    #region Variables   

    #region Game Settings  
    public const string GAME_VERSION = "1.4.1";
    public static float coinsConversionFactor = 10;
    public static float freeGemsWaitTime = 4;
    public static int gamesToFreeUpgrade = 3;
    public static int missionDate = 500;
    public static float coinsPerFlip = 10;
    public static bool adsEnabled = true;
    public static int bestRacePosition = 1000;
    public static int interstitialCount = 0;
    public static float trackWidth = 14;
    public static bool lastRaceWasLost;
    public static float levelCompleteDistance;
    public static float levelDistanceStart;

    #endregion
    public static float tileLength = 28;
    public static float controlSensitivity = 3300;
    public static float airControlSensitivity = 1000;
    public static float boostTime = 4;

    public static double totalDistance = 0;
    public static double scoreInRun = 5;
    public static double totalScore = 0;
    public static int gemsInRun = 0;
    public static int totalGems = 0;
    /// <summary>
    /// Upgrade levels start at 1, the same defaults LoadData uses when reading PlayerPrefs. At
    /// level 1, GetSpeedMultiplier and GetEarningsMultiplier both return 1.0.
    /// </summary>
    public static int speedLevel = 1;
    public static int boostLevel = 1;
    public static int earningLevel = 1;
    public static int offlinePointLevel = 1;
    public static int sinkInARow = 0;
    public static bool firstRunInSession = true;

    public static bool analyticsInit = true;
    public static bool adsInit = false;

    #region Daily Gems
    public static int lastDay = 0;
    public static int daysInARow = 0;
    public static int currentYear = 2018;
    #endregion

    #region Flags
    public static bool tutorialCompleted = false;
    public static bool firstRunEver = true;
    public static bool ketchappGdprOptIn = false;
    public static bool needsSpecialBoatPopup = false;
    public static bool needsRateUsPopup = false;
    public static bool rateUsPopUpShown = false;
    public static bool mysteryBoxSpawned = false;
    public static bool mysteryBoxRun = false;
    public static bool mysteryBoxCollected = false;
    public static bool unsinkableActive = false;
    #endregion

    #region Leaderboards   
    public static double bestDistance = 0;
    public static double bestTravelDistance = 0;
    #endregion

    #region Boats/Tracks
    public static int rampSpawnGap = 7;
    #endregion

    #region Shop/Boats
    public static string defaultiOSShip = "Jetski4";
    public static string defaultAndroidShip = "Jetski4";
    /// <summary>
    /// Starts at the iOS default, but ClearShips and the PlayerPrefs branch of LoadData set it to
    /// the Android default.
    /// </summary>
    public static string selectedShipName = defaultiOSShip;
    public static string tempSelectedShip = null;
    public static string triedShipName = null;
    public static int startingLevel = 0;
    /// <summary>
    /// Stays null until LoadShopData or ClearShips assigns it. SaveShopData puts this same list
    /// reference into the shop file.
    /// </summary>
    public static List<string> boughtShips;
    #endregion

    #region MissionScreen
    public static int missionsSeen = 0;
    public static int gameCount = 0;
    public static int lostRaceCount = 0;
    #endregion

    #region Variables - Save/Leaderboards

    public static int perfectLandingStreak = 0;
    public static int bestFlipsInRun = 0;
    public static double bestEndOfRunScore = 0;
    public static bool recievedUpdate2 = false;
    /// <summary>
    /// Both file names begin with a slash because they are appended directly to
    /// Application.persistentDataPath.
    /// </summary>
    public static string shopSaveString = "/ShopSave.dat";
    public static string missionSaveString = "/MissionSave.dat";
    /// <summary>
    /// Built once when the class is first used. SaveData, LoadData and ResetData all read or
    /// overwrite this file.
    /// </summary>
    public static string savePath = Application.persistentDataPath + "/saveData.bin";
    #endregion

    #region Social Squares
    public static int ketchappSquareWaitTime = 6;
    public static int ketchappSquareWaits = 0;
    #endregion

    public static int secondCurrencyRecievedDaily = 0;

    public static int tryBoatSpecialPopupPerDay = 0;
    public static int tryBoatSpecialPopupDelay = 120;

	public const int FREE_RACE_MAX = 3;
    /// <summary>
    /// Maximum time in seconds, measured with Time.time, that GetRemoteSettings waits for remote
    /// values before it reads its defaults.
    /// </summary>
    static float Timeout = 8f;

	#region Boss Vars
	/// <summary>
	/// IncreaseBossLevel and DecreaseBossLevel keep this between 1 and 10. The difficulty getters
	/// below depend on that range through GetBossLevelPerc.
	/// </summary>
	public static int bossLevel = 5;
    /// <summary>
    /// DecreaseBossLevel will not drop bossLevel more than two below this value, so it acts as a
    /// floor that rises with progress.
    /// </summary>
    public static int maxReachedBossLevel = 5;
    public static BossData currentBoss;
    /// <summary>
    /// Reads the current boss's skin name through GetBossDataFromId(-1) and returns that boss's
    /// token goal. The four goals can be replaced by GetRemoteSettings, and any other skin name
    /// gives 30.
    /// </summary>
    public static int tokenGoal
    {
        get
        {
            switch (GetBossDataFromId(-1).skin.name)
            {
                case "Croc":
                    return bossEgyptTokenGoal;
                case "SirKraken":
                    return bossArcTokenGoal;
                case "Lightkeeper":
                    return bossTropicalTokenGoal;
                case "ChineseWarship":
                    return bossChinaTokenGoal;
            }
            return 30;
        }
    }
    public static int availableFreeRaces = FREE_RACE_MAX;
    public static int currentTokens = 0;
    public static int currentBossId = 0;
    public static int bossStartingLevel = 3;
	public const int BOSS_RACE_PRICE = 20;
	public static int bossPricePerHour = 20;
    public static int bossEgyptTokenGoal = 30;
    public static int bossArcTokenGoal = 30;
    public static int bossTropicalTokenGoal = 30;
    public static int bossChinaTokenGoal = 30;
    #endregion

    #region Stats Variables  
    public static int crownRecievedTimes = 0;
    public static int flipCount = 0;
    public static int timesWon = 0;
    public static int timesFinished = 0;
    public static int timesCrashed = 0;
    public static int coinsEarned = 0;
    public static int coinsCollectedOnTrack = 0;
    public static int coinsFromFlips = 0;
    public static int doubleFlips = 0;
    public static int tripleFlips = 0;
    public static int jumps = 0;
    public static int waveJumps = 0;
    public static int rampJumps = 0;
    public static int overtakes = 0;
    public static int timesBumpedOppenent = 0;
    public static int luckyFindCount = 0;

  	#endregion

    #region Total Stats Variables   
    public static int gemsForAdsToday = 0;
    public static int crownRecievedTotal = 0;
    public static int totalFlips = 0;
    public static int timesWonTotal = 0;
    public static int timesFinishedTotal = 0;
    public static int timesCrashedTotal = 0;
    public static int coinsEarnedTotal = 0;
    public static int coinsCollectedOnTrackTotal = 0;
    public static int coinsFromFlipsTotal = 0;
    public static int doubleFlipsTotal = 0;
    public static int tripleFlipsTotal = 0;
    public static int jumpsTotal = 0;
    public static int waveJumpsTotal = 0;
    public static int rampJumpsTotal = 0;
    public static int overtakesTotal = 0;
    public static int timesBumpedOppenentTotal = 0;
    public static int luckyFindCountTotal = 0;
    #endregion

    #region Remote Config Variables  
    /// <summary>
    /// These are defaults until GetRemoteSettings runs. Each remote read falls back to the field's
    /// current value, so a key missing from the server leaves the value unchanged.
    /// </summary>
    public static int luckyFindExtraGemsChance = 25;
    public static int gasCanChance = 25;
    public static int maxSecondReward = 10;
    public static int maxDailySecondCurrency = 100;
    public static int interstitialFrequency = 6;
    public static int interstitialSmallGain = 1;
    public static int interstitialBigRaceBonus = 1;
    public static int interstitialRewardedReduction = 1;
    public static int sinksNeededForDucky = 2;
    public static int maxUpgradeForAdNotifications = 3;
    public static int rateUsLevel = 1;
    public static int mysteryBoxChance = 50;
    public static int mysteryBoxPowerChance = 100;
    public static int highWallLevelCount = 1;
    public static int interstitialGain0to20 = 3;
    public static int intersitialGain20to40 = 3;
    public static int interstitialGain40to60 = 7;
    public static int interstitialGain60to80 = 7;
    public static int interstitialGain80to100 = 7;
    public static int interstitialGain100 = 5;
    public static float interstitialTimeFrequency = 0;

    public static int gemsForAd = 20;
    public static int gemsForTime = 5;
    public static int gemsForFollow = 10;
    public static int gemsForAdsDayMax = 10;

    public static bool remove_ads_with_purchase = false;

    public static bool useAdIcon = false;
    public static float AdRule_adForGemsPercentage = 0.2f;
    public static float AdRule_removeAdsPercentage = 0.13f;
    public static float AdRule_tryBoatPercentage = 0.7f;
    public static float AdRule_gemsForSocialPercentage = 0;
    public static float AdRule_boatsForGemsPercentage = 0.5f;

    public static int minutesToNewBossRace = 180;

    public static float minSecondReward = 10;
    #endregion

    #region Notification Variables 
    public static int upgradeForAdNotificationCount = 0;
    public static bool upgradeForAdUsed = false;
    public static int tryBoatSpecialPopupMax = 5;
    public static int timesUpgradedInLevel = 0;
    public static int timesRateUsShown = 0;
    #endregion

    #region Login/Social Variables  
    public static bool loggedIn = false;
    public static bool hadSuccessfulLogin = false;
    public static string leaderboardAndroid = "YOUR_ANDROID_LEADERBOARD_ID";
    public static string leaderboardIOS = "YOUR_IOS_LEADERBOARD_ID";
    public static float suffixSize = 50;
    public static string privacyPolicyLink = "https://privacy.example/privacypolicy";

    public static string instagramWebLink = "http://www.instagram.com/telbetor/";
    public static string instagramAppLink = "instagram://user?username=telbetor";
    public static string facebookWebLink = "http://www.facebook.com/telbetorgames/";
    public static string facebookAppLinkIOS = "fb://profile/100000000000001";
    public static string facebookAppLinkAndroid = "fb://page/100000000000001";
    public static string twitterWebLink = "http://twitter.com/telbetorgames";
    public static string twitterAppLink = "twitter://user?user_id=1000000001";

    public static string instagramWebLinkRennotra = "http://www.instagram.com/rennotra_games/";
    public static string instagramAppLinkRennotra = "instagram://user?username=rennotra_games";
    public static string facebookWebLinkRennotra = "http://www.facebook.com/rennotra/";
    public static string facebookAppLinkIOSRennotra = "fb://profile/100000000000002";
    public static string facebookAppLinkAndroidRennotra = "fb://page/100000000000002";
    public static string twitterWebLinkRennotra = "https://twitter.com/estotygames";
    public static string twitterAppLinkRennotra = "twitter://user?user_id=1000000002";

	#region Social Follow Variables

	/// <summary>
	/// SaveSocialFollow sets these when it receives the matching web link, and the two
	/// FollowAvailable checks read them.
	/// </summary>
	public static bool rennotraFbFollow = false;
    public static bool rennotraInstagramFollow = false;
    public static bool rennotraTwitterFollow = false;

    public static bool telbetorFbFollow = false;
    public static bool telbetorInstagramFollow = false;
    public static bool telbetorTwitterFollow = false;

    #endregion

    #region App Store Links    
    public static string playStoreLink = "https://play.google.com/store/apps/details?id=com.feavygames.flippyboat";
    public static string appStoreLink = "https://itunes.apple.com/us/app/flippy-boat/id0000000000?mt=8";
    #endregion

    #endregion

    #endregion

    #region Other 
    /// <summary>
    /// Returns null when The.gameLogic is not set, and callers must handle that. An id of -1 means
    /// currentBossId. The index is clamped only from above: with 4 bosses, id 7 returns bosses[3].
    /// </summary>
    public static BossData GetBossDataFromId( int id = -1 )
    {
        if (!The.gameLogic)
            return null;
        
        if( id == -1)
        {
            id = currentBossId;
        }    
        return ( The.gameLogic.bosses[ Mathf.Min( The.gameLogic.bosses.Length - 1, id ) ] );
    }  

    /// <summary>
    /// Mathf.InverseLerp clamps to 0–1, so level 1 gives 0, level 10 gives 1 and level 5 gives 4/9
    /// ≈ 0.444.
    /// </summary>
    public static float GetBossLevelPerc() {
    	return Mathf.InverseLerp(1, 10, bossLevel);
    }

    /// <summary>
    /// The new level is clamped to 1–10 before the maximum is updated, so maxReachedBossLevel never
    /// goes past 10 here. Example: level 9 plus 3 becomes 12, clamps to 10, and the maximum becomes
    /// 10.
    /// </summary>
    public static void IncreaseBossLevel(int amount) {
    	bossLevel += amount;
    	bossLevel = Mathf.Clamp(bossLevel, 1, 10);

    	maxReachedBossLevel = Mathf.Max(maxReachedBossLevel, bossLevel);
    }

    /// <summary>
    /// The order matters: the maximum is lowered first, and the floor of maxReachedBossLevel minus
    /// 2 is then applied to bossLevel. Example: maximum 8, level 7, amount 3 gives 4, which clamps
    /// to 6. With decreaseMaxReached set, the maximum becomes Clamp(4, 3, 10) = 4, the floor
    /// becomes 2, and the level stays 4.
    /// </summary>
    public static void DecreaseBossLevel(int amount, bool decreaseMaxReached = false) {

    	bossLevel -= amount;
    	if (decreaseMaxReached) {
    		maxReachedBossLevel = Mathf.Clamp(bossLevel, 3, 10);
    	}
    	bossLevel = Mathf.Clamp(bossLevel, maxReachedBossLevel-2, 10);

    }

    #region Boss LVL Calls - Unpassable
    public const float MIN_BOSS_UNPASSABLE_PERC = 0.63f;
    public const float MAX_BOSS_UNPASSABLE_PERC = 0.90f;

    /// <summary>
    /// Harder bosses get a higher value. At level 5 this is 0.63 + 0.27 × 0.444 ≈ 0.75.
    /// </summary>
    public static float GetBossUnpassableValue() {
    	return Mathf.Lerp(MIN_BOSS_UNPASSABLE_PERC, MAX_BOSS_UNPASSABLE_PERC, GetBossLevelPerc());
    }
   #endregion    
    #region Boss LVL Calls - Speed
    public const float MIN_BOSS_SPEED_PERC = 0.5f;
    public const float MAX_BOSS_SPEED_PERC = 1.0f;

    /// <summary>
    /// Runs from half speed at level 1 to full speed at level 10, and level 5 gives about 0.72.
    /// </summary>
    public static float GetBossSpeedMultiplier() {
    	return Mathf.Lerp(MIN_BOSS_SPEED_PERC, MAX_BOSS_SPEED_PERC, GetBossLevelPerc());
    }
    #endregion
    
    #region Boss LVL Calls - Throw Rate
    public const float MIN_BOSS_THROW_RATE_PERC = 1.0f;
    public const float MAX_BOSS_THROW_RATE_PERC = 0.5f;

    /// <summary>
    /// The endpoints are reversed, so the multiplier falls as the level rises: 1.0 at level 1,
    /// about 0.78 at level 5 and 0.5 at level 10.
    /// </summary>
    public static float GetBossThrowMultiplier() {
    	return Mathf.Lerp(MIN_BOSS_THROW_RATE_PERC, MAX_BOSS_THROW_RATE_PERC, GetBossLevelPerc());
    }
    #endregion

    #region Boss LVL Calls - Distance
    public const float MIN_BOSS_DISTANCE = 40f;
    public const float MAX_BOSS_DISTANCE = 70f;

    /// <summary>
    /// Level 5 gives 40 + 30 × 0.444 ≈ 53.3.
    /// </summary>
    public static float GetBossDistance() {
    	return Mathf.Lerp(MIN_BOSS_DISTANCE, MAX_BOSS_DISTANCE, GetBossLevelPerc());
    }
    #endregion

    #region Boss LVL Calls - Distance Power
    public const float MIN_BOSS_DISTANCE_POWER = 1.25f;
    public const float MAX_BOSS_DISTANCE_POWER = 1.5f;

    /// <summary>
    /// Level 5 gives 1.25 + 0.25 × 0.444 ≈ 1.36.
    /// </summary>
    public static float GetBossDistancePower() {
    	return Mathf.Lerp(MIN_BOSS_DISTANCE_POWER, MAX_BOSS_DISTANCE_POWER, GetBossLevelPerc());
    }
    #endregion

    /// <summary>
    /// Pow(lvl, 1) is lvl, so this is round(40·lvl) × 5. Because 40·lvl is already whole, the
    /// result is 200·lvl: level 3 costs 600 and level 0 costs 0.
    /// </summary>
    public static double GetUpgradePrice(int lvl)
    {
        return (System.Math.Round((200 * System.Math.Pow(lvl, 1d)) / 5)) * 5;
    }

    /// <summary>
    /// The two curves meet at the threshold: level 49 gives 10 × 49^0.2 ≈ 21.78, and level 50 gives
    /// 10 × (50^0.15 + 0.38) ≈ 21.78. Level 32 gives exactly 20.
    /// </summary>
    public static float GetBoostVal(int lvl)
    {
        //Function is 10x^0.2 for 0-49 lvl's, 
        //10(x^0.15 + 0.38) for lvl 50 and up
        float val = 0;
        if (lvl < 50)
        {
             val = 10 * Mathf.Pow(lvl, 0.2f);
        }
        else {
            val = 10 * (Mathf.Pow(lvl, 0.15f) + 0.38f);
        }
        // When a player with a skin exists, that skin's Boost power, if it has one, adjusts the
        // curve value. Otherwise the raw curve value is returned.
        if (The.player && The.player.currentSkin)
        {
            BoatPower bp = The.player.currentSkin.GetSpecificPower(BoatPower.Type.Boost);
            if (bp != null)
            {
                val = bp.ModifyValue(val);
            }
        }
        return val;
    }

    /// <summary>
    /// The multiplier goes up by 0.1 per level from 1.0 at level 1, so level 5 gives 1.4.
    /// </summary>
    public static float GetEarningsMultiplier(int lvl) {
    	return 0.9f + lvl * 0.1f;
    }

    /// <summary>
    /// Computes 0.5 × lvl^0.45 + 0.5, which gives 1.0 at level 1 and about 1.91 at level 10.
    /// </summary>
    public static float GetSpeedMultiplier(int lvl)
    {
        if (lvl < 51)
        {
            return 0.5f * Mathf.Pow(lvl, 0.45f) + 0.5f;
        }
        else
        {
            return 0.5f * Mathf.Pow(lvl, 0.45f) + 0.5f;
        }
    }

    public static float GetOfflineCoinAmount()
    {
        return 0;
    }

    /// <summary>
    /// The steps run in this order: reset the ship list, write it to the shop file, clear
    /// PlayerPrefs, then overwrite the main save with a new SaveData that has not been filled by
    /// CreateSaveData. Static fields other than the ship list, the selected ship and scoreInRun
    /// keep their values in memory here.
    /// </summary>
    public static void ResetData()
    {

        ClearShips();
        SaveShopData();
        PlayerPrefs.DeleteAll();

        using (Stream stream = File.Open(Var.savePath, FileMode.Create))
        {
            var bformatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            SaveData newdata = new SaveData();

            bformatter.Serialize(stream, newdata);
        }

        scoreInRun = 0;
    }

    public static void ClearShips()
    {
        // Makes a new list that contains only the default ship, so LoadShopData and ResetData both
        // start from a one-ship inventory.
        boughtShips = new List<string>(new string[] { defaultAndroidShip });
        selectedShipName = defaultAndroidShip;
    }

    public static void SaveData()
    {
        // FileMode.Create truncates any existing file, so the whole save is replaced on every
        // call.
        using (Stream stream = File.Open(Var.savePath, FileMode.Create))
        {
            var bformatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            SaveData newdata = new SaveData();

            // The new object is filled through CreateSaveData before it is written. Without this
            // step the file would hold a fresh SaveData object rather than the current progress.
            newdata.CreateSaveData();

            bformatter.Serialize(stream, newdata);
        }
    }

    /// <summary>
    /// When the binary file exists, ApplyData pushes the stored values back into the game state.
    /// Unlike LoadMissionData, this method does not catch an error from Deserialize, so it reaches
    /// the caller.
    /// </summary>
    public static void LoadData()
    {

        if (File.Exists(Var.savePath))
        {
            var bformatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            using (Stream stream = File.Open(Var.savePath, FileMode.Open))
            {
                SaveData data = (SaveData)bformatter.Deserialize(stream);

                data.ApplyData();
            }
        }
        else
        {

            // This branch runs when no binary save exists. It reads the older PlayerPrefs keys,
            // and some key names differ from the fields they fill.
            selectedShipName = PlayerPrefs.GetString("selectedShipName", defaultAndroidShip);
            recievedUpdate2 = Prefs.GetBool("recievedUpdate2", false);
            bestEndOfRunScore = Prefs.GetDouble("bestEndOfRunScore", 0);
            bestFlipsInRun = PlayerPrefs.GetInt("bestFlipsInRun", 0);
            perfectLandingStreak = PlayerPrefs.GetInt("perfectLandingStreak", 0);
            gameCount = PlayerPrefs.GetInt("gameCount", 0);
            missionsSeen = PlayerPrefs.GetInt("missionsSeen", 0);

            // The PlayerPrefs key totalFlips fills flipCount here, secondCurrency fills totalGems,
            // fuelTankLevel fills boostLevel, and flipPointLevel fills earningLevel. Renaming any
            // of these key strings would make the stored values unreadable.
            flipCount = PlayerPrefs.GetInt("totalFlips", 0);
            startingLevel = PlayerPrefs.GetInt("startingLevel", 0);

            totalScore = Prefs.GetDouble("totalScore", 0);
            totalGems = PlayerPrefs.GetInt("secondCurrency", 0);
            totalDistance = Prefs.GetDouble("totalDistance", 0);
            speedLevel = PlayerPrefs.GetInt("speedLevel", 1);
            boostLevel = PlayerPrefs.GetInt("fuelTankLevel", 1);
            earningLevel = PlayerPrefs.GetInt("flipPointLevel", 1);
            offlinePointLevel = PlayerPrefs.GetInt("offlinePointLevel", 1);
            bestDistance = Prefs.GetDouble("bestDistance", 0);
            bestTravelDistance = Prefs.GetDouble("bestTravelDistance", 0);
            tutorialCompleted = Prefs.GetBool("tutorialCompleted", false);

            // Writes the binary save right away, so the next LoadData takes the file branch.
            SaveData();
        }
    }

    /// <summary>
    /// Returns true while at least one of the three follows is still false.
    /// </summary>
    public static bool TelbetorFollowAvailable()
    {
        return (!telbetorFbFollow || !telbetorInstagramFollow || !telbetorTwitterFollow);
    }

    public static bool RennotraFollowAvailable()
    {
        return (!rennotraFbFollow || !rennotraInstagramFollow || !rennotraTwitterFollow);
    }

    /// <summary>
    /// Each check compares by exact string and stands on its own. A link that matches none sets no
    /// flag, but the progress is still saved.
    /// </summary>
    public static void SaveSocialFollow(string webLink)
    {
        if (webLink == Var.facebookWebLinkRennotra)
        {
            Var.rennotraFbFollow = true;
        }
        if (webLink == Var.instagramWebLinkRennotra)
        {
            Var.rennotraInstagramFollow = true;
        }
        if (webLink == Var.twitterWebLinkRennotra)
        {
            Var.rennotraTwitterFollow = true;
        }
        if (webLink == Var.facebookWebLink)
        {
            Var.telbetorFbFollow = true;
        }
        if (webLink == Var.instagramWebLink)
        {
            Var.telbetorInstagramFollow = true;
        }
        if (webLink == Var.twitterWebLink)
        {
            Var.telbetorTwitterFollow = true;
        }
        SaveData();
    }

    /// <summary>
    /// startTime should be the Time.time at which the coroutine was started. For example, if it
    /// starts at 2.0, waiting ends once remote settings hold any entry or once Time.time reaches
    /// 10.0.
    /// </summary>
    public static IEnumerator GetRemoteSettings(float startTime) {
        while (RemoteSettings.GetCount() == 0 && Time.time - startTime < Timeout) {
            yield return null;
        }

            // Every read passes the field's current value as the fallback, so keys that are absent
            // or not yet loaded keep the values already in place.
            Var.maxSecondReward = RemoteSettings.GetInt("lucky_find_max_gems", maxSecondReward);
            Var.maxDailySecondCurrency = RemoteSettings.GetInt("lucky_find_daily_gems", maxDailySecondCurrency);
            Var.sinksNeededForDucky = RemoteSettings.GetInt("ducky_fail_count", sinksNeededForDucky);
            Var.maxUpgradeForAdNotifications = RemoteSettings.GetInt("free_upgrade_wait_time", maxUpgradeForAdNotifications);
            Var.rateUsLevel = RemoteSettings.GetInt("rate_us_level", rateUsLevel);
            Var.luckyFindExtraGemsChance = RemoteSettings.GetInt("lucky_find_extra_gems_chance", luckyFindExtraGemsChance);
            Var.gasCanChance = RemoteSettings.GetInt("gas_can_find_chance", gasCanChance);
            // Besides this class's own fields, this line also updates SecretMenu.settingsVersion.
            SecretMenu.settingsVersion = RemoteSettings.GetInt("settings_version", SecretMenu.settingsVersion);
            Var.mysteryBoxChance = RemoteSettings.GetInt("mystery_box_chance", mysteryBoxChance);
            Var.gemsForAd = RemoteSettings.GetInt("gems_for_ad", gemsForAd);
            Var.gemsForTime = RemoteSettings.GetInt("gems_for_time", gemsForTime);
            Var.gemsForFollow = RemoteSettings.GetInt("gems_for_follow", gemsForFollow);
            Var.gemsForAdsDayMax = RemoteSettings.GetInt("gems_for_ads_day_total", gemsForAdsDayMax);

            interstitialGain0to20 = RemoteSettings.GetInt("interstitial_gain_0-20", interstitialGain0to20);
            intersitialGain20to40 = RemoteSettings.GetInt("interstitial_gain_20-40", intersitialGain20to40);
            interstitialGain40to60 = RemoteSettings.GetInt("interstitial_gain_40-60", interstitialGain40to60);
            interstitialGain60to80 = RemoteSettings.GetInt("interstitial_gain_60-80", interstitialGain60to80);
            interstitialGain80to100 = RemoteSettings.GetInt("interstitial_gain_80-100", interstitialGain80to100);
            interstitialGain100 = RemoteSettings.GetInt("interstitial_gain_100", interstitialGain100);
            // The remote key interstitial_total sets interstitialFrequency, and the key
            // free_upgrade_wait_time sets maxUpgradeForAdNotifications.
            interstitialFrequency = RemoteSettings.GetInt("interstitial_total", interstitialFrequency);

            interstitialTimeFrequency = RemoteSettings.GetFloat("interstitial_time_frequency", interstitialTimeFrequency);
            interstitialRewardedReduction = RemoteSettings.GetInt("interstitial_rewarded_subtraction", interstitialRewardedReduction);


            Var.highWallLevelCount = RemoteSettings.GetInt("high_wall_level_count", highWallLevelCount);

            Var.AdRule_adForGemsPercentage = RemoteSettings.GetFloat("gameover_offer_a_chance", Var.AdRule_adForGemsPercentage);
            Var.AdRule_removeAdsPercentage = RemoteSettings.GetFloat("gameover_offer_b_chance", Var.AdRule_removeAdsPercentage);
            Var.AdRule_tryBoatPercentage = RemoteSettings.GetFloat("gameover_offer_c_chance", Var.AdRule_tryBoatPercentage);
            Var.AdRule_gemsForSocialPercentage = RemoteSettings.GetFloat("gameover_offer_d_chance", Var.AdRule_gemsForSocialPercentage);
            Var.AdRule_boatsForGemsPercentage = RemoteSettings.GetFloat("gameover_offer_e_chance", Var.AdRule_boatsForGemsPercentage);

            Var.remove_ads_with_purchase = RemoteSettings.GetBool("remove_ads_with_purchase", remove_ads_with_purchase);

            Var.freeGemsWaitTime = RemoteSettings.GetFloat("free_gems_wait_hours", freeGemsWaitTime);
            Var.tryBoatSpecialPopupMax = RemoteSettings.GetInt("try_boat_special_max", tryBoatSpecialPopupMax);
            Var.tryBoatSpecialPopupDelay = RemoteSettings.GetInt("try_boat_special_delay", tryBoatSpecialPopupDelay);
            Var.useAdIcon = RemoteSettings.GetBool("use_ad_icon", useAdIcon);
            Var.minutesToNewBossRace = RemoteSettings.GetInt("minutes_to_new_boss_race", minutesToNewBossRace);
            Var.bossStartingLevel = RemoteSettings.GetInt("boss_starting_level", bossStartingLevel);
            Var.bossPricePerHour = RemoteSettings.GetInt("boss_price_hour", bossPricePerHour);

            Var.bossEgyptTokenGoal = RemoteSettings.GetInt("boss_egypt_token_goal", bossEgyptTokenGoal);
            Var.bossArcTokenGoal = RemoteSettings.GetInt("boss_arc_token_goal", bossArcTokenGoal);
            Var.bossTropicalTokenGoal = RemoteSettings.GetInt("boss_tropical_token_goal", bossTropicalTokenGoal);
            Var.bossChinaTokenGoal = RemoteSettings.GetInt("boss_china_token_goal", bossChinaTokenGoal);

            interstitialSmallGain = RemoteSettings.GetInt("interstitial_short_run_android", interstitialSmallGain);
            interstitialBigRaceBonus = RemoteSettings.GetInt("interstitial_long_run_bonus_android", interstitialBigRaceBonus);
    }

    /// <summary>
    /// With no shop file, ClearShips sets both the list and the selected ship. When the file
    /// exists, only boughtShips is replaced and selectedShipName is left unchanged.
    /// </summary>
    public static void LoadShopData()
    {
        if (File.Exists(Application.persistentDataPath + Var.shopSaveString))
        {
            var bformatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            ShopData data;
            using (Stream stream = File.Open(Application.persistentDataPath + Var.shopSaveString, FileMode.Open))
            {
                data = (ShopData)bformatter.Deserialize(stream);
            }

            boughtShips = data.boughtShips;

        }
        else
        {
            ClearShips();
        }
    }

    /// <summary>
    /// File.Create overwrites the previous shop file. The list written is the live Var.boughtShips
    /// reference.
    /// </summary>
    public static void SaveShopData()
    {
        var bformatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        Stream stream = File.Create(Application.persistentDataPath + Var.shopSaveString);

        ShopData data = new ShopData();

        data.boughtShips = Var.boughtShips;

        bformatter.Serialize(stream, data);
        stream.Close();
    }

    /// <summary>
    /// Returns null when the file is absent or cannot be deserialized, and callers must handle both
    /// cases. The stream is closed on both the success path and the failure path.
    /// </summary>
    public static CurrentMissions LoadMissionData()
    {
        if (File.Exists(Application.persistentDataPath + Var.missionSaveString))
        {
            var bformatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            Stream stream = File.Open(Application.persistentDataPath + Var.missionSaveString, FileMode.Open);

            CurrentMissions data;
            try
            {
                data = (CurrentMissions)bformatter.Deserialize(stream);
            }
            catch
            {
                stream.Close();
                return null;
            }

            stream.Close();

            return data;

        }

        return null;
    }

    /// <summary>
    /// Saves exactly the first three entries of The.missionScreen.missions, so the mission screen
    /// must exist and hold at least three missions.
    /// </summary>
    public static void SaveMissionData()
    {
        var bformatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        Stream stream = File.Create(Application.persistentDataPath + Var.missionSaveString);

        MissionSaveData[] saveData = new MissionSaveData[3];

        for (int i = 0; i < 3; i += 1)
        {
            saveData[i] = new MissionSaveData(The.missionScreen.missions[i].challenge,
                                                The.missionScreen.missions[i].challangeCompleteValue,
                                                The.missionScreen.missions[i].complete,
                                                The.missionScreen.missions[i].reward);
        }

        CurrentMissions data = new CurrentMissions(saveData);

        bformatter.Serialize(stream, data);
        stream.Close();
    }

    #endregion

    /// <summary>
    /// With testBoss set, a boss race is always offered. Otherwise startingLevel must reach
    /// bossStartingLevel and currentBossId must be a valid index. For example, with
    /// bossStartingLevel 3, a startingLevel of 2 returns false.
    /// </summary>
    public static bool BossRaceAvailable()
    {
        return (The.gameLogic.testBoss || (startingLevel >= Var.bossStartingLevel && currentBossId < The.gameLogic.bosses.Length ));
    }

}

/// <summary>
/// Serializable is required by BinaryFormatter. Renaming this type or its field would stop existing
/// shop files from loading.
/// </summary>
[Serializable]
public class ShopData
{
    public List<string> boughtShips;

    public ShopData()
    {

    }
}

/// <summary>
/// Wraps the saved mission array, and is the object that SaveMissionData writes and LoadMissionData
/// returns.
/// </summary>
[Serializable]
public class CurrentMissions
{
    public MissionSaveData[] missions;

    public CurrentMissions(MissionSaveData[] missions)
    {
        this.missions = missions;
    }
}

/// <summary>
/// Holds the state of one mission. BinaryFormatter stores field names, so renaming these fields
/// would break existing mission files.
/// </summary>
[Serializable]
public class MissionSaveData
{
    public ChallengeType challenge;
    public double challangeCompleteValue;
    public bool complete;
    public int reward;

    public MissionSaveData(ChallengeType challenge, double challangeCompleteValue, bool complete, int reward)
    {
        this.challenge = challenge;
        this.challangeCompleteValue = challangeCompleteValue;
        this.complete = complete;
        this.reward = reward;
    }
}
