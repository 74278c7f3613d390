// The game over screen's jobs after a race: collect the run, double it by an ad, gems for an ad,
// interstitials, remove ads, the offered boats, the leaderboard and the social follows.
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class GameOverTests : GameTest
{
    /// <summary>
    /// An expression-bodied property, so it reads the game over screen of whichever scene is loaded
    /// now and stays correct after a reload.
    /// </summary>
    GameOverScreen Screen => The.gameUI.gameOverScreen;

    /// <summary>
    /// Runs after the base constructor has restored the statics, so both mystery box chances stay
    /// at zero for every test in this class.
    /// </summary>
    public GameOverTests() { Var.mysteryBoxChance = Var.mysteryBoxPowerChance = 0; }

    [Fact]
    public void CollectAfterAWonRaceAddsTheRunOnceAndPlaysTheNextStage()
    {
        StartRace();
        FinishRace();
        // Two seconds let the mission screen open after the finish; the first close then leads to
        // the game over screen.
        Seconds(2);
        Press("MissionScreen.CloseButton");
        Press("MissionScreen.CloseButton"); // a double tap shows the game over once
        Seconds(1);
        Assert.Equal(GameOverType.WinRace, The.gameLogic.gameOverType);
        // The run is read before collecting; the total must equal it exactly after two presses,
        // which shows the second press added nothing.
        double run = Var.scoreInRun;
        Press("GameOverScreen.CollectScoreButton");
        Collect(); // a second press adds nothing
        Assert.Equal(run, Var.totalScore);
        Assert.Equal(1, Var.startingLevel);
        Assert.True(The.gameUI.mainScreen.open);
        // Reloading from the save file shows the total and the stage were written to disk and not
        // only held in the statics.
        Var.LoadData();
        Assert.Equal((run, 1), (Var.totalScore, Var.startingLevel));
    }

    [Fact]
    public void DoubleCollectAfterTheCompletedAdPaysWhatItShowsCountingUpFromTheOldTotal()
    {
        // The starting total of 100 is the floor the count-up must not go below; 100 plus the
        // minimum double of 50 gives the 150 asserted below.
        Var.totalScore = 100;
        StartRace();
        Rhythm(1.2f, 0.3f); // held through each take-off and flight: the boat lands upside down
        Seconds(3);
        if (The.gameUI.missionScreen.open) Press("MissionScreen.CloseButton");
        Seconds(1);
        // Program.State() is the failure message, so a failed check prints the game's state.
        Assert.True(Var.scoreInRun < 25, Program.State()); // the double is the minimum, 50
        Assert.Equal("GET 50", Screen.doubleText.text);
        Press("GameOverScreen.CollectDoubleScoreButton");
        double low = 1e9;
        // Samples the currency label every frame for four seconds (240 frames of 1/60 s) and keeps
        // the lowest number parsed, skipping text that does not parse; a low of 100 means the
        // count starts at the old total and never dips below it.
        for (int f = 0; f < 240; f++) { Seconds(1 / 60f); if (double.TryParse(The.gameUI.primaryCurrencyText.text, out double c)) low = System.Math.Min(low, c); }
        Assert.Equal((100d, 150d), (low, Var.totalScore));
    }

    [Fact]
    public void GemsForAnAdAddTheirGemsUntilTheDailyCap()
    {
        // With the remove ads, try boat and boats for gems percentages at zero, the gems-for-ad
        // button is the offer this test expects.
        Var.AdRule_removeAdsPercentage = Var.AdRule_tryBoatPercentage = Var.AdRule_boatsForGemsPercentage = 0;
        StartRace();
        EndRace();
        Assert.True(Screen.gemsForAdsButton.gameObject.activeSelf);
        Collect("GemsForAdsButton");
        // One ad pays Var.gemsForAd once and counts one ad for today.
        Assert.Equal((Var.gemsForAd, 1), (Var.totalGems, Var.gemsForAdsToday));

        // Setting today's count to the daily maximum must hide the button at the next game over.
        Var.gemsForAdsToday = Var.gemsForAdsDayMax;
        Press("GuiControl.StartGame");
        EndRace();
        Assert.False(Screen.gemsForAdsButton.gameObject.activeSelf);
    }

    [Fact]
    public void InterstitialsFollowTheGameCountLessTheRewardedAdsAndNeverWithNoAds()
    {
        Var.bestDistance = 100;
        Var.interstitialFrequency = 10;
        StartRace();
        // EndRace(false) places a bot just short of the finish so the player loses; after a loss
        // the count rises by interstitialGain100.
        EndRace(false);
        Assert.Equal(Var.interstitialGain100, Var.interstitialCount);
        Collect("CollectDoubleScoreButton"); // a rewarded ad takes one off the count
        Press("GuiControl.StartGame");
        EndRace(false);
        // After the rewarded ad took one off, the second loss does not reach the frequency, so no
        // interstitial shows.
        Assert.False(The.gameLogic.interstitialShown);
        Collect();
        Press("GuiControl.StartGame");
        EndRace(false);
        // The third loss reaches it: the interstitial shows and the count goes back to 0.
        Assert.True(The.gameLogic.interstitialShown);
        Assert.Equal(0, Var.interstitialCount);
        Collect();

        // A won race shows one whatever the count, unless ads are off.
        Cheats.noAds = true;
        Press("GuiControl.StartGame");
        EndRace();
        Assert.False(The.gameLogic.interstitialShown);
    }

    [Fact]
    public void RemoveAdsUnpaidShowsTheErrorAndKeepsTheAdsPaidRemovesThem()
    {
        StartRace();
        EndRace();
        // The base constructor leaves StandInStore.paid false, so this purchase fails.
        Press("GameOverScreen.RemoveAdsButton");
        Assert.True(MenuScreen.IsOpen("ErrorPopup"));
        // The expected text comes from the localization manager, so the check holds whatever table
        // is loaded.
        Assert.Equal(Localization.LocalizationManager.Instance.GetLocalizedValue("purchaseNotCompleted"), The.gameUI.errorText.text);
        Assert.True(Var.adsEnabled);
        Press("Purchaser.CloseErrorPopup");
        // Closing the error popup leaves the game over screen open and usable.
        Assert.True(Screen.open);

        StandInStore.paid = true;
        Press("GameOverScreen.RemoveAdsButton");
        Assert.False(Var.adsEnabled);
        Assert.True(Screen.removeAdsPurchased.activeSelf);
    }

    [Fact]
    public void TheOfferedBoatIsTriedAfterTheAdOrBoughtInItsPopupWithTheRunCountedOnce()
    {
        Var.AdRule_removeAdsPercentage = Var.AdRule_boatsForGemsPercentage = 0;
        // Only the try boat percentage is non-zero, so the try boat button is the offer.
        Var.AdRule_tryBoatPercentage = 1;
        StartRace();
        EndRace();
        double run = Var.scoreInRun;
        // Trying the boat after the ad still adds the run exactly once and equips Ducky.
        Collect("TryBoatButton");
        Assert.Equal(run, Var.totalScore);
        Assert.Equal("Ducky", The.player.currentSkin.name);

        Var.AdRule_tryBoatPercentage = 0;
        Var.AdRule_boatsForGemsPercentage = 1;
        Var.totalGems = 200; // the speedboat alone
        Press("GuiControl.StartGame");
        EndRace();
        // The second race's run is added, so the total must equal the sum of both runs.
        run += Var.scoreInRun;
        Press("GameOverScreen.BuyBoatButton");
        // The boat popup opens over the game over screen, which stays open beneath it.
        Assert.True(The.gameUI.specialBoatPopup.open && Screen.open);
        Press("DuckyPopup.BuyBoat");
        // Four seconds let the purchase finish and the scene reload to the main menu.
        Seconds(4);
        Assert.Equal(run, Var.totalScore);
        Assert.Equal("Speedboat", The.player.currentSkin.name);
        Assert.Contains("Speedboat", Var.boughtShips);
    }

    [Fact]
    public void LeaderboardSignsInShowsAndThenTheStageIsReportedFromTheMenuAndOnAWin()
    {
        Social.bestScores.Clear();
        StartRace();
        EndRace();
        // Console output is redirected only around the press and restored at once, so the log
        // holds just what the leaderboard press printed.
        var (log, output) = (new System.IO.StringWriter(), System.Console.Out);
        System.Console.SetOut(log);
        Press("GameOverScreen.LeaderboardButton");
        System.Console.SetOut(output);
        Assert.True(Var.loggedIn && Social.localUser.authenticated);
        Assert.Contains("ShowLeaderboardUI", log.ToString());
        // Signing in and showing the board reports no score.
        Assert.Empty(Social.bestScores);

        Collect();
        Press("MainMenu.LeaderboardButton");
        // Opening the board from the main menu reports stage 1 under the Android leaderboard id.
        Assert.Equal(1, Social.bestScores[Var.leaderboardAndroid]);
        Press("GuiControl.StartGame");
        EndRace();
        // The next won race reports stage 2 straight away.
        Assert.Equal(2, Social.bestScores[Var.leaderboardAndroid]);
    }

    [Fact]
    public void SocialFollowOpensTheWebLinkAndUnlocksItsBoatOnlyIfTheAppWasLeft()
    {
        StartRace();
        EndRace();
        Press("GameOverScreen.FacebookButton");
        Assert.Equal(Var.facebookWebLink, Application.lastOpenedURL);
        // The link opened but the app was never paused, so after a second no Facebook boat is
        // unlocked.
        Seconds(1);
        Assert.DoesNotContain("FacebookBoat", Var.boughtShips);

        Press("GameOverScreen.InstagramButton");
        Assert.Equal(Var.instagramWebLink, Application.lastOpenedURL);
        // A pause followed by a resume stands for leaving the app and coming back; only after it
        // is the Instagram boat unlocked.
        Engine.ApplicationPause(true);
        Engine.ApplicationPause(false);
        Seconds(1);
        Assert.Contains("InstagramBoat", Var.boughtShips);
        Assert.True(Var.telbetorInstagramFollow);
        Assert.True(The.gameUI.chellangeCompletePopup.open);
        // The command's argument "true" is passed to CloseBoatPopup; after collecting, the
        // reloaded scene equips the new boat.
        Press("GuiControl.CloseBoatPopup true");
        Collect();
        Assert.Equal("InstagramBoat", The.player.currentSkin.name);
    }
}
