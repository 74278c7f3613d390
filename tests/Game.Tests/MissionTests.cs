// Missions and challenges: the three missions, their bars and gem rewards after a race, their save,
// the boats that challenges unlock at game over, and the days in a row.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MissionTests : GameTest
{
    /// <summary>
    /// Copies the current scene's missions into an array each time it is read.
    /// </summary>
    static MissionObjectUI[] Missions => The.gameUI.missionScreen.missions.ToArray();

    public MissionTests() => Var.mysteryBoxChance = 0; // no lucky box: its reward may be gems

    /// <summary>Races to the end and leaves the missions for the game over screen, then collects the run.</summary>
    static void FinishAndCollect()
    {
        // Eight seconds let the mission bars finish filling before the screen is closed and the
        // run collected.
        FinishRace();
        Seconds(8);
        Press("MissionScreen.CloseButton");
        Press("GameOverScreen.CollectScoreButton");
        Seconds(5);
    }

    [Fact]
    public void RaceThatCompletesMissionsPaysTheirGemsOnceAndTheyLoadBack()
    {
        StartRace();
        // With the seed StartRace sets, the first draw is always these three challenges.
        Assert.Equal(new[] { ChallengeType.TotalFlips, ChallengeType.ReachFinishXTimes, ChallengeType.Wins }, Missions.Select(m => m.challenge));
        Var.flipCount = 3; Var.timesFinished = 1; Var.timesWon = 1; // earlier races today
        FinishRace();
        Seconds(2);
        Assert.True(The.gameUI.missionScreen.open);
        Seconds(8);
        // Flips read 3/3, and finishes read 2/2: one earlier finish plus this one.
        Assert.Equal(new[] { "3/3", "2/2" }, Missions.Take(2).Select(m => m.completionPercent.text));
        Assert.All(Missions.Take(2), m => Assert.True(m.complete && m.maximumSlider.fillAmount > 0.9f));
        Assert.False(Missions[2].complete);
        // The wins bar only partly fills: one earlier win plus this one is short of its target.
        Assert.InRange(Missions[2].maximumSlider.fillAmount, 0.15f, 0.45f);
        Assert.False(The.gameUI.missionScreen.allCompleteEffect.activeSelf);
        // The two completed missions pay 15 gems between them.
        Assert.Equal(15, Var.totalGems);

        Press("MissionScreen.CloseButton");
        Assert.True(The.gameUI.gameOverScreen.open);
        Press("GameOverScreen.CollectScoreButton");
        Seconds(5);
        Press("MainMenu.OpenMissionButton");
        Seconds(3);
        Assert.Equal(new[] { ChallengeType.TotalFlips, ChallengeType.ReachFinishXTimes, ChallengeType.Wins }, Missions.Select(m => m.challenge));
        Assert.Equal(new[] { true, true, false }, Missions.Select(m => m.complete));
        Assert.Matches(@"^\d\d:\d\d:\d\d$", The.gameUI.missionScreen.timerText.text);
        // Opening the missions again pays nothing more.
        Assert.Equal(15, Var.totalGems);
        Press("MissionScreen.BackButton");
        Assert.True(The.gameUI.mainScreen.open);

        Var.totalGems = 0;
        // The gems are zeroed before loading, so 15 can only come from the save file.
        Var.LoadData();
        Assert.Equal(15, Var.totalGems);
    }

    [Fact]
    public void AllThreeCompleteShowTheAllCompleteEffect()
    {
        StartRace();
        Var.flipCount = 3; Var.timesFinished = 1; Var.timesWon = 5;
        FinishRace();
        Seconds(8);
        Assert.All(Missions, m => Assert.True(m.complete));
        Assert.True(The.gameUI.missionScreen.allCompleteEffect.activeSelf);
        // With all three complete the gems are 35, so the wins mission pays 20 on top of the other
        // two's 15.
        Assert.Equal(35, Var.totalGems);
    }

    [Fact]
    public void NewDayDrawsNewMissionsWithFreshCountersAndABrokenSaveDrawsThemAgain()
    {
        TutorialDone();
        Boot();
        Assert.Equal(1, Var.missionsSeen);
        Var.flipCount = 2;
        // Dating the missions to yesterday and saving makes the next boot draw a second set with
        // its counters back at zero.
        Var.missionDate = DateTime.Now.DayOfYear - 1;
        Var.SaveData();
        Boot();
        Assert.Equal(2, Var.missionsSeen);
        Assert.Equal(0, Var.flipCount);

        // The mission save is overwritten with text that cannot be read as a save.
        File.WriteAllText(Path.Combine(dataDir, "MissionSave.dat"), "broken");
        Boot();
        Assert.Equal(1, Var.missionsSeen); // drawn again from the first, and saved
        Assert.Equal(ChallengeType.TotalFlips, Var.LoadMissionData().missions[0].challenge);
    }

    [Fact]
    public void ChallengeBoatUnlocksAtGameOverAndThePopupEquipsIt()
    {
        StartRace();
        ShipSkin raft = The.gameLogic.GetSkinByName("Raft");
        // The Raft's challenge is changed to one finish, so this race reaches it.
        raft.challengeType = ChallengeType.ReachFinishXTimes; raft.challengeValue = 1;
        FinishAndCollect();
        // Only the reached challenge: not the days-in-a-row boat, the social boats nor unreached ones.
        Assert.Equal(new[] { Var.defaultAndroidShip, "Raft" }, Var.boughtShips);
        Assert.True(The.gameUI.chellangeCompletePopup.open);

        // The popup is closed with argument true, then the game resets and the reloaded player
        // uses the Raft.
        Press("GuiControl.CloseBoatPopup true");
        Press("GuiControl.ResetGame");
        Seconds(3);
        Assert.Equal("Raft", The.player.currentSkin.name);
    }

    [Fact]
    public void DaysInARowGrowOnTheNextDayUnlockTheirBoatAndResetAfterAGap()
    {
        // Last played yesterday in this year with one day in a row, so the boot makes it two and
        // unlocks the Tug.
        Var.lastDay = DateTime.Now.DayOfYear - 1; Var.currentYear = DateTime.Now.Year; Var.daysInARow = 1;
        TutorialDone();
        Boot();
        Assert.Equal(2, Var.daysInARow);
        Assert.Contains("Tug", Var.boughtShips);
        Assert.True(The.gameUI.chellangeCompletePopup.open);

        // Three days back is a gap; with a new session flagged, the test expects the streak back
        // to 1.
        Var.lastDay = DateTime.Now.DayOfYear - 3; Var.firstRunInSession = true;
        Var.SaveData();
        Boot();
        Assert.Equal(1, Var.daysInARow);
    }
}
