/*
 * Everything the game keeps between sessions; Var.SaveData writes it to Var.savePath with
 * BinaryFormatter and Var.LoadData reads it back. CreateSaveData copies the Var statics that must
 * last into it, ApplyData copies them back into Var, and a new SaveData holds the values of a
 * fresh game (what Var.ResetData writes), the same values Var declares.
 */
using System;

/// <summary>
/// BinaryFormatter throws for types without [Serializable]. It also fills a loaded object from the
/// stream without running the field initializers below, so those defaults apply only to a SaveData
/// made with new.
/// </summary>
[Serializable]
public class SaveData
{
    // Progress and currency
    public double totalScore = 0;
    /// <summary>
    /// totalScore is kept as a double and the gem count as an int, so the coin total can carry
    /// fractions that gems cannot.
    /// </summary>
    public int totalGems = 0;
    public double totalDistance = 0;
    /// <summary>
    /// Upgrade levels start at 1 in a fresh game, while startingLevel starts at 0.
    /// </summary>
    public int speedLevel = 1;
    public int boostLevel = 1;
    public int earningLevel = 1;
    public int offlinePointLevel = 1;
    public int startingLevel = 0;
    /// <summary>
    /// The fresh game's boat name is read from Var.defaultiOSShip when the SaveData is constructed,
    /// not when a save is loaded.
    /// </summary>
    public string selectedShipName = Var.defaultiOSShip;
    public bool tutorialCompleted = false;
    public bool recievedUpdate2 = false;

    // Bests and the current level
    public double bestDistance = 0;
    /// <summary>
    /// Bests are only stored and restored here; nothing in this class compares a new result with
    /// them.
    /// </summary>
    public double bestTravelDistance = 0;
    public double bestEndOfRunScore = 0;
    public int bestFlipsInRun = 0;
    public int perfectLandingStreak = 0;
    /// <summary>
    /// A fresh game's best race position is 1000 rather than 0, unlike the other bests.
    /// </summary>
    public int bestRacePosition = 1000;
    public int timesUpgradedInLevel = 0;

    // Missions and daily limits
    public int missionsSeen = 0;
    public int gameCount = 0;
    public int lostRaceCount = 0;
    public int missionDate = 500;
    public int lastDay = 0;
    public int daysInARow = 0;
    public int currentYear = 2018;
    /// <summary>
    /// The daily counters are stored and restored as they are; nothing here resets them when the
    /// day changes.
    /// </summary>
    public int gemsForAdsToday = 0;
    public int secondCurrencyRecievedDaily = 0;
    public int tryBoatSpecialPopupPerDay = 0;

    // Flags, settings and ads
    public bool firstRunEver = true;
    public bool ketchappGdprOptIn = false;
    /// <summary>
    /// firstRunEver above and adsEnabled below are the only flags in this group that start true.
    /// </summary>
    public bool needsSpecialBoatPopup = false;
    public bool needsRateUsPopup = false;
    public bool rateUsPopUpShown = false;
    public bool adsEnabled = true;
    /// <summary>
    /// Settings share the object with progress, so a fresh SaveData carries the default sensitivity
    /// of 3300 along with zeroed progress.
    /// </summary>
    public float controlSensitivity = 3300;
    public int interstitialCount = 0;
    public int ketchappSquareWaits = 0;
    /// <summary>
    /// The ad and popup counters start at 0 and are copied unchanged both ways.
    /// </summary>
    public int sinkInARow = 0;
    public int upgradeForAdNotificationCount = 0;
    public bool upgradeForAdUsed = false;
    public int timesRateUsShown = 0;

    // Boss races
    public int bossLevel = 5;
    /// <summary>
    /// Boss level and highest reached boss level both start at 5, so a fresh game has already
    /// reached the level it is on.
    /// </summary>
    public int maxReachedBossLevel = 5;
    /// <summary>
    /// A fresh game starts with Var.FREE_RACE_MAX free races, read from Var at construction.
    /// </summary>
    public int availableFreeRaces = Var.FREE_RACE_MAX;
    public int currentTokens = 0;
    public int currentBossId = 0;

    // Challenge counters
    public int crownRecievedTimes = 0;
    /// <summary>
    /// Each counter in this group has a total partner below (crownRecievedTimes with
    /// crownRecievedTotal, flipCount with totalFlips, the rest with Total added to the name); both
    /// are saved, and nothing in this class keeps them in step.
    /// </summary>
    public int flipCount = 0;
    public int timesWon = 0;
    public int timesFinished = 0;
    public int timesCrashed = 0;
    public int coinsEarned = 0;
    public int coinsCollectedOnTrack = 0;
    public int coinsFromFlips = 0;
    public int doubleFlips = 0;
    public int tripleFlips = 0;
    public int jumps = 0;
    public int waveJumps = 0;
    public int rampJumps = 0;
    public int overtakes = 0;
    public int timesBumpedOppenent = 0;
    public int luckyFindCount = 0;

    // Running totals
    public int crownRecievedTotal = 0;
    public int totalFlips = 0;
    public int timesWonTotal = 0;
    public int timesFinishedTotal = 0;
    public int timesCrashedTotal = 0;
    public int coinsEarnedTotal = 0;
    public int coinsCollectedOnTrackTotal = 0;
    public int coinsFromFlipsTotal = 0;
    public int doubleFlipsTotal = 0;
    public int tripleFlipsTotal = 0;
    public int jumpsTotal = 0;
    public int waveJumpsTotal = 0;
    public int rampJumpsTotal = 0;
    public int overtakesTotal = 0;
    public int timesBumpedOppenentTotal = 0;
    public int luckyFindCountTotal = 0;

    // Sign-in and social follows
    public bool hadSuccessfulLogin = false;
    /// <summary>
    /// Follow flags start false and are copied one to one like the others.
    /// </summary>
    public bool rennotraFbFollow = false;
    public bool rennotraInstagramFollow = false;
    public bool rennotraTwitterFollow = false;
    public bool telbetorFbFollow = false;
    public bool telbetorInstagramFollow = false;
    public bool telbetorTwitterFollow = false;

    /// <summary>
    /// Copies each field from the Var static of the same name, in declaration order, so the object
    /// is a snapshot of Var at the time of the call; a change to Var made later needs another call
    /// before saving. A field added to the class needs a line here and in ApplyData, or it is saved
    /// with its default or never restored.
    /// </summary>
    public void CreateSaveData()
    {
        totalScore = Var.totalScore;
        totalGems = Var.totalGems;
        totalDistance = Var.totalDistance;
        speedLevel = Var.speedLevel;
        boostLevel = Var.boostLevel;
        earningLevel = Var.earningLevel;
        offlinePointLevel = Var.offlinePointLevel;
        startingLevel = Var.startingLevel;
        selectedShipName = Var.selectedShipName;
        // Both methods copy with plain assignment, so each Var static and its field here must have
        // types that assign to each other both ways.
        tutorialCompleted = Var.tutorialCompleted;
        recievedUpdate2 = Var.recievedUpdate2;
        bestDistance = Var.bestDistance;
        bestTravelDistance = Var.bestTravelDistance;
        bestEndOfRunScore = Var.bestEndOfRunScore;
        bestFlipsInRun = Var.bestFlipsInRun;
        perfectLandingStreak = Var.perfectLandingStreak;
        bestRacePosition = Var.bestRacePosition;
        timesUpgradedInLevel = Var.timesUpgradedInLevel;
        missionsSeen = Var.missionsSeen;
        gameCount = Var.gameCount;
        lostRaceCount = Var.lostRaceCount;
        missionDate = Var.missionDate;
        lastDay = Var.lastDay;
        daysInARow = Var.daysInARow;
        currentYear = Var.currentYear;
        gemsForAdsToday = Var.gemsForAdsToday;
        secondCurrencyRecievedDaily = Var.secondCurrencyRecievedDaily;
        tryBoatSpecialPopupPerDay = Var.tryBoatSpecialPopupPerDay;
        firstRunEver = Var.firstRunEver;
        ketchappGdprOptIn = Var.ketchappGdprOptIn;
        needsSpecialBoatPopup = Var.needsSpecialBoatPopup;
        needsRateUsPopup = Var.needsRateUsPopup;
        rateUsPopUpShown = Var.rateUsPopUpShown;
        adsEnabled = Var.adsEnabled;
        controlSensitivity = Var.controlSensitivity;
        interstitialCount = Var.interstitialCount;
        ketchappSquareWaits = Var.ketchappSquareWaits;
        sinkInARow = Var.sinkInARow;
        upgradeForAdNotificationCount = Var.upgradeForAdNotificationCount;
        upgradeForAdUsed = Var.upgradeForAdUsed;
        timesRateUsShown = Var.timesRateUsShown;
        bossLevel = Var.bossLevel;
        maxReachedBossLevel = Var.maxReachedBossLevel;
        // The free-race count is saved as it stands, so a game saved with races used up loads with
        // the same count.
        availableFreeRaces = Var.availableFreeRaces;
        currentTokens = Var.currentTokens;
        currentBossId = Var.currentBossId;
        crownRecievedTimes = Var.crownRecievedTimes;
        flipCount = Var.flipCount;
        timesWon = Var.timesWon;
        timesFinished = Var.timesFinished;
        timesCrashed = Var.timesCrashed;
        coinsEarned = Var.coinsEarned;
        coinsCollectedOnTrack = Var.coinsCollectedOnTrack;
        coinsFromFlips = Var.coinsFromFlips;
        doubleFlips = Var.doubleFlips;
        tripleFlips = Var.tripleFlips;
        jumps = Var.jumps;
        waveJumps = Var.waveJumps;
        rampJumps = Var.rampJumps;
        overtakes = Var.overtakes;
        timesBumpedOppenent = Var.timesBumpedOppenent;
        luckyFindCount = Var.luckyFindCount;
        crownRecievedTotal = Var.crownRecievedTotal;
        totalFlips = Var.totalFlips;
        timesWonTotal = Var.timesWonTotal;
        timesFinishedTotal = Var.timesFinishedTotal;
        timesCrashedTotal = Var.timesCrashedTotal;
        coinsEarnedTotal = Var.coinsEarnedTotal;
        coinsCollectedOnTrackTotal = Var.coinsCollectedOnTrackTotal;
        coinsFromFlipsTotal = Var.coinsFromFlipsTotal;
        doubleFlipsTotal = Var.doubleFlipsTotal;
        tripleFlipsTotal = Var.tripleFlipsTotal;
        jumpsTotal = Var.jumpsTotal;
        waveJumpsTotal = Var.waveJumpsTotal;
        rampJumpsTotal = Var.rampJumpsTotal;
        overtakesTotal = Var.overtakesTotal;
        timesBumpedOppenentTotal = Var.timesBumpedOppenentTotal;
        luckyFindCountTotal = Var.luckyFindCountTotal;
        hadSuccessfulLogin = Var.hadSuccessfulLogin;
        rennotraFbFollow = Var.rennotraFbFollow;
        rennotraInstagramFollow = Var.rennotraInstagramFollow;
        rennotraTwitterFollow = Var.rennotraTwitterFollow;
        telbetorFbFollow = Var.telbetorFbFollow;
        telbetorInstagramFollow = Var.telbetorInstagramFollow;
        telbetorTwitterFollow = Var.telbetorTwitterFollow;
    }

    /// <summary>
    /// The reverse of CreateSaveData: every listed Var static is overwritten, settings and flags
    /// included, so calling it on a fresh SaveData puts Var back to new-game values and calling it
    /// on a loaded one restores the saved session. Nothing is checked or clamped on the way.
    /// </summary>
    public void ApplyData()
    {
        Var.totalScore = totalScore;
        Var.totalGems = totalGems;
        Var.totalDistance = totalDistance;
        Var.speedLevel = speedLevel;
        Var.boostLevel = boostLevel;
        Var.earningLevel = earningLevel;
        Var.offlinePointLevel = offlinePointLevel;
        Var.startingLevel = startingLevel;
        // The ship name is copied as stored; whether a boat by that name exists is not checked
        // here.
        Var.selectedShipName = selectedShipName;
        Var.tutorialCompleted = tutorialCompleted;
        Var.recievedUpdate2 = recievedUpdate2;
        Var.bestDistance = bestDistance;
        Var.bestTravelDistance = bestTravelDistance;
        Var.bestEndOfRunScore = bestEndOfRunScore;
        Var.bestFlipsInRun = bestFlipsInRun;
        Var.perfectLandingStreak = perfectLandingStreak;
        Var.bestRacePosition = bestRacePosition;
        Var.timesUpgradedInLevel = timesUpgradedInLevel;
        Var.missionsSeen = missionsSeen;
        Var.gameCount = gameCount;
        Var.lostRaceCount = lostRaceCount;
        Var.missionDate = missionDate;
        Var.lastDay = lastDay;
        Var.daysInARow = daysInARow;
        Var.currentYear = currentYear;
        Var.gemsForAdsToday = gemsForAdsToday;
        Var.secondCurrencyRecievedDaily = secondCurrencyRecievedDaily;
        Var.tryBoatSpecialPopupPerDay = tryBoatSpecialPopupPerDay;
        Var.firstRunEver = firstRunEver;
        Var.ketchappGdprOptIn = ketchappGdprOptIn;
        Var.needsSpecialBoatPopup = needsSpecialBoatPopup;
        Var.needsRateUsPopup = needsRateUsPopup;
        Var.rateUsPopUpShown = rateUsPopUpShown;
        Var.adsEnabled = adsEnabled;
        // Sensitivity and adsEnabled come back with progress, so loading a save also restores
        // these settings.
        Var.controlSensitivity = controlSensitivity;
        Var.interstitialCount = interstitialCount;
        Var.ketchappSquareWaits = ketchappSquareWaits;
        Var.sinkInARow = sinkInARow;
        Var.upgradeForAdNotificationCount = upgradeForAdNotificationCount;
        Var.upgradeForAdUsed = upgradeForAdUsed;
        Var.timesRateUsShown = timesRateUsShown;
        Var.bossLevel = bossLevel;
        Var.maxReachedBossLevel = maxReachedBossLevel;
        // Counts are taken as stored: a free-race count above Var.FREE_RACE_MAX or a negative
        // counter in the save passes straight into Var.
        Var.availableFreeRaces = availableFreeRaces;
        Var.currentTokens = currentTokens;
        Var.currentBossId = currentBossId;
        Var.crownRecievedTimes = crownRecievedTimes;
        Var.flipCount = flipCount;
        Var.timesWon = timesWon;
        Var.timesFinished = timesFinished;
        Var.timesCrashed = timesCrashed;
        Var.coinsEarned = coinsEarned;
        Var.coinsCollectedOnTrack = coinsCollectedOnTrack;
        Var.coinsFromFlips = coinsFromFlips;
        Var.doubleFlips = doubleFlips;
        Var.tripleFlips = tripleFlips;
        Var.jumps = jumps;
        Var.waveJumps = waveJumps;
        Var.rampJumps = rampJumps;
        Var.overtakes = overtakes;
        Var.timesBumpedOppenent = timesBumpedOppenent;
        Var.luckyFindCount = luckyFindCount;
        // Running totals are restored separately from the per-challenge counters above, so the two
        // can differ after loading.
        Var.crownRecievedTotal = crownRecievedTotal;
        Var.totalFlips = totalFlips;
        Var.timesWonTotal = timesWonTotal;
        Var.timesFinishedTotal = timesFinishedTotal;
        Var.timesCrashedTotal = timesCrashedTotal;
        Var.coinsEarnedTotal = coinsEarnedTotal;
        Var.coinsCollectedOnTrackTotal = coinsCollectedOnTrackTotal;
        Var.coinsFromFlipsTotal = coinsFromFlipsTotal;
        Var.doubleFlipsTotal = doubleFlipsTotal;
        Var.tripleFlipsTotal = tripleFlipsTotal;
        Var.jumpsTotal = jumpsTotal;
        Var.waveJumpsTotal = waveJumpsTotal;
        Var.rampJumpsTotal = rampJumpsTotal;
        Var.overtakesTotal = overtakesTotal;
        Var.timesBumpedOppenentTotal = timesBumpedOppenentTotal;
        Var.luckyFindCountTotal = luckyFindCountTotal;
        Var.hadSuccessfulLogin = hadSuccessfulLogin;
        Var.rennotraFbFollow = rennotraFbFollow;
        Var.rennotraInstagramFollow = rennotraInstagramFollow;
        Var.rennotraTwitterFollow = rennotraTwitterFollow;
        Var.telbetorFbFollow = telbetorFbFollow;
        Var.telbetorInstagramFollow = telbetorInstagramFollow;
        Var.telbetorTwitterFollow = telbetorTwitterFollow;
    }
}
