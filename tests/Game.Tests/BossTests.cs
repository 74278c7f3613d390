// The boss race: offered from the boss starting level, tries and tokens on the boss screen, the
// race against the boss in its level, the boss level rules, and the boss boat at the token goal.
using UnityEngine;
using Xunit;

public class BossTests : GameTest
{
    /// <summary>
    /// This only sets the starting level and boots to the main menu. Callers press
    /// MainMenu.BossButton themselves to reach the boss screen.
    /// </summary>
    static void OpenBossScreen(int stage)
    {
        Var.startingLevel = stage;
        BootToMainMenu();
    }

    /// <summary>Spends a free try, waits for the boss level to load and races it to the end.</summary>
    static void RaceTheBoss(bool overtake)
    {
        Press("BossRaceScreen.FreeRaceButton");
        Seconds(4);
        Press("GuiControl.StartGame");
        Race(20); // short of the line: the boss keeps its lead until the unpassable point
        // The callback puts the boss 20 units behind the player on z when overtake is true and 20
        // ahead otherwise. Callers expect that to end in WinRace or LoseRace respectively.
        FinishRace(() => The.boss.transform.position = The.player.transform.position + new Vector3(0f, 0f, overtake ? -20f : 20f));
    }

    [Fact]
    public void BossRaceIsOfferedFromTheBossStartingLevelOnly()
    {
        // One level below bossStartingLevel, the main menu hides the boss race button.
        OpenBossScreen(Var.bossStartingLevel - 1);
        Assert.False(The.gameUI.mainScreen.bossRaceButton.activeSelf);

        // The second half saves the new level and reloads the scene instead of booting again. The
        // missions screen then opens first and must be closed before the main screen is checked.
        Var.startingLevel = Var.bossStartingLevel;
        Var.SaveData();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
        Seconds(3);
        Press("MissionScreen.CloseButton");
        Seconds(1);
        Assert.True(The.gameUI.mainScreen.bossRaceButton.activeSelf);
    }

    [Fact]
    public void FreeRaceSpendsATryAndRacesTheBossInItsLevel()
    {
        OpenBossScreen(Var.bossStartingLevel);
        Press("MainMenu.BossButton");
        Assert.True(The.gameUI.bossRaceScreen.open);
        // With no tokens, the bar text reads "0/" followed by the goal.
        Assert.Equal("0/" + Var.tokenGoal, The.gameUI.bossRaceScreen.progressBarText.text);

        Press("BossRaceScreen.FreeRaceButton");
        // A free race takes one try off FREE_RACE_MAX and schedules exactly one Android
        // notification.
        Assert.Equal(Var.FREE_RACE_MAX - 1, Var.availableFreeRaces);
        Assert.Single(AndroidNotifications.scheduled);
        Input.PressKey(KeyCode.Escape); // the back key waits for the race
        Seconds(4);
        // After four seconds the world's current level is the very level object of the first boss
        // (Assert.Same compares references).
        Assert.Same(The.gameLogic.bosses[0].level, The.world.currentlevel);
        Press("GuiControl.StartGame");
        Seconds(5);
        Assert.NotNull(The.boss);
        // Five seconds into the race, the boss is ahead of the player on z and has joined the
        // pawns.
        Assert.True(The.boss.transform.position.z > The.player.transform.position.z);
        Assert.Contains(The.boss, The.gameLogic.pawns);
    }

    [Fact]
    public void TheBossKeepsItsLeadUntilTheUnpassablePoint()
    {
        OpenBossScreen(Var.bossStartingLevel);
        Press("MainMenu.BossButton");
        Press("BossRaceScreen.FreeRaceButton");
        Seconds(4);
        Press("GuiControl.StartGame");
        // Raced with the player's own controls to half the track, short of the least unpassable point.
        while (The.player.transform.position.z < 0.5f * Var.levelCompleteDistance && The.gameLogic.gameState == GameState.Gameplay) Race(0.5f);
        // The least unpassable point lies past half the track, so stopping at half keeps the
        // player before it. The loop also stops if the game leaves Gameplay, so it cannot run on
        // after the race ends.
        Assert.True(Var.GetBossUnpassableValue() > 0.5f);
        Assert.True(The.boss.transform.position.z > The.player.transform.position.z);
        // Position 2 means the player is second, behind the boss.
        Assert.Equal(2, The.player.racePosition);
    }

    [Fact]
    public void LosingLowersTheBossLevelAndWinningAddsATokenAndRaisesIt()
    {
        // The assertions trace bossLevel from 4 to 3 after the loss and from 3 to 5 after the win.
        // Tokens stay 0 after the loss and become 1 after the win.
        Var.bossLevel = 4;
        OpenBossScreen(Var.bossStartingLevel);
        Press("MainMenu.BossButton");
        RaceTheBoss(false);
        Assert.Equal(GameOverType.LoseRace, The.gameLogic.gameOverType);
        Assert.Equal(3, Var.bossLevel);
        Assert.Equal(0, Var.currentTokens);

        Seconds(5);
        RaceTheBoss(true);
        Assert.Equal(GameOverType.WinRace, The.gameLogic.gameOverType);
        Assert.Equal(5, Var.bossLevel);
        Assert.Equal(1, Var.currentTokens);
    }

    [Fact]
    public void TheScreenShowsTheTokensHeldAndAWonTokenMovesTheBarFromTheOldCount()
    {
        Var.currentTokens = 1;
        OpenBossScreen(Var.bossStartingLevel);
        Press("MainMenu.BossButton");
        Assert.Equal("1/" + Var.tokenGoal, The.gameUI.bossRaceScreen.progressBarText.text);
        RaceTheBoss(true);
        Seconds(4);
        Press("RewardScreen.CollectButton");
        BossRaceScreen screen = The.gameUI.bossRaceScreen;
        // Right after collecting, the text still shows the old count of 1 and the increase fill
        // sits at 1/goal. The tuple compares both at once.
        Assert.Equal(("1/" + Var.tokenGoal, 1f / Var.tokenGoal), (screen.progressBarText.text, screen.progressBarIncreaseFill.fillAmount));
        Seconds(1);
        Assert.Equal("2/" + Var.tokenGoal, screen.progressBarText.text);
        // A second later the text shows 2 and the fill has risen to at least 1.9/goal, without
        // passing 2/goal.
        Assert.InRange(screen.progressBarIncreaseFill.fillAmount, 1.9f / Var.tokenGoal, 2f / Var.tokenGoal);
    }

    [Fact]
    public void TriesAreBoughtForGemsOrTheGemOfferOpens()
    {
        OpenBossScreen(Var.bossStartingLevel);
        Var.availableFreeRaces = 0;
        Press("MainMenu.BossButton");
        Seconds(1.5f);
        // With no free tries left, the timer text begins with "+1 " after a second and a half.
        Assert.StartsWith("+1 ", The.gameUI.bossRaceScreen.timerText.text);
        Assert.Equal(0, Var.totalGems);
        // With no gems, buying opens the gem offer and the tries stay at 0.
        Press("BossRaceScreen.BuyRaceButton");
        Assert.True(The.gameUI.offerPopup.open);
        Assert.Equal(0, Var.availableFreeRaces);

        Var.totalGems = 500;
        Press("OfferPopup.NoThanksButton");
        Seconds(1.5f);
        Assert.True(The.gameUI.bossRaceScreen.open);
        // After the offer is declined and 500 gems are given, buying adds three tries and takes
        // some gems.
        Press("BossRaceScreen.BuyRaceButton");
        Assert.Equal(3, Var.availableFreeRaces);
        Assert.True(Var.totalGems < 500);
    }

    [Fact]
    public void TheTokenGoalGivesTheBossBoatOwnedAndSelected()
    {
        Var.currentTokens = 30;
        OpenBossScreen(Var.bossStartingLevel);
        Press("MainMenu.BossButton");
        // Holding 30 tokens shows the collect content instead of the race controls.
        Assert.True(The.gameUI.bossRaceScreen.collectContent.activeSelf);
        Press("BossRaceScreen.CollectBoatButton");
        Seconds(2);
        // The boat comes from bosses[0]. Collecting it makes the boat bought, selected and worn by
        // the player, resets the tokens to 0 and leaves currentBossId at 1.
        ShipSkin bossBoat = The.gameLogic.bosses[0].skin;
        Assert.Contains(bossBoat.name, Var.boughtShips);
        Assert.Equal(bossBoat.name, Var.selectedShipName);
        Assert.Equal(bossBoat.name, The.player.currentSkin.name);
        Assert.Equal(0, Var.currentTokens);
        Assert.Equal(1, Var.currentBossId);
    }
}
