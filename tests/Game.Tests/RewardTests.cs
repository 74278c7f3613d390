// The reward screen: the lucky find box picked up in a race, opened and paid once, the second box
// by a rewarded ad, and the boss token of a boss race.
using UnityEngine.SceneManagement;
using Xunit;

public class RewardTests : GameTest
{
    /// <summary>
    /// An expression-bodied property, so each use reads the screen through The.gameUI again rather
    /// than keeping one reference.
    /// </summary>
    static RewardScreen Screen => The.gameUI.rewardScreen;

    /// <summary>Coins, gems and gas cans together: a reward adds its amount to one of them.</summary>
    static double Wealth() => Var.totalScore + Var.totalGems + Var.availableFreeRaces;

    /// <summary>The drawn reward, as the screen shows it.</summary>
    static int Drawn() => int.Parse(Screen.coinValueText.text);

    /// <summary>Races to the finish with a box laid on the track; the wealth once the run is counted.</summary>
    static double RaceWithABox()
    {
        StartRace();
        // The box flag is set between the start and the finish, and the assertion below checks
        // that the finish counted the box as collected.
        Var.mysteryBoxRun = true;
        FinishRace();
        Assert.True(Var.mysteryBoxCollected);
        // The baseline is read before the two seconds the reward screen takes to open, so callers
        // can compare the wealth against it plus the drawn reward alone.
        double before = Wealth();
        Seconds(2);
        return before;
    }

    [Theory]
    [InlineData("RewardScreen.CollectButton")]
    [InlineData("RewardScreen.NoThanksButton")]
    public void BoxPickedUpInARaceOpensTheRewardScreenAndItsRewardIsCountedOnceAndSaved(string button)
    {
        double before = RaceWithABox();
        Assert.True(Screen.open);
        // The reward screen comes first; the game over and mission screens are expected only after
        // it closes.
        Assert.False(The.gameUI.gameOverScreen.open || The.gameUI.missionScreen.open);
        int reward = Drawn();
        Assert.True(reward > 0);

        Press("RewardScreen.OpenBox");
        // While the box opens the no-thanks button is hidden, and within 5.5 seconds it is shown,
        // so either parameterised button can then be pressed.
        Assert.False(Screen.noThanksButton.gameObject.activeSelf);
        Seconds(5.5f);
        Assert.True(Screen.noThanksButton.gameObject.activeSelf);
        Press(button);
        Seconds(3);
        Assert.False(Screen.open);
        Assert.True(The.gameUI.missionScreen.open || The.gameUI.gameOverScreen.open);
        // Both buttons pay the drawn amount exactly once: with a baseline of 100 and a draw of 30,
        // the wealth must be 130 whichever button closed the screen.
        Assert.Equal(before + reward, Wealth());

        // The three balances are zeroed in memory first, so matching sums after LoadData can only
        // come from what was saved.
        Var.totalScore = 0; Var.totalGems = 0; Var.availableFreeRaces = 0;
        Var.LoadData();
        Assert.Equal(before + reward, Wealth());
    }

    [Fact]
    public void CollectDoubleShowsAnAdAndOpensASecondBoxPaidWhenCollected()
    {
        double before = RaceWithABox();
        int first = Drawn();
        Press("RewardScreen.OpenBox");
        Seconds(3);
        Press("RewardScreen.CollectDoubleButton");
        Seconds(3);
        // After the double, the first reward is already paid, the screen stays open with a second
        // box, the lucky find count reaches 2 and the double is no longer offered.
        Assert.True(Screen.open);
        Assert.Equal(2, Var.luckyFindCountTotal);
        Assert.False(Screen.doubleButton.gameObject.activeSelf);
        int second = Drawn();
        Assert.Equal(before + first, Wealth());

        Press("RewardScreen.OpenBox");
        Seconds(3);
        Press("RewardScreen.CollectButton");
        Seconds(3);
        Assert.False(Screen.open);
        // The second box pays on top of the first: the baseline plus both drawn amounts.
        Assert.Equal(before + first + second, Wealth());
    }

    [Fact]
    public void ALaterBoxDrawsNoMoreGemsThanTheDayHasLeft()
    {
        BootToMainMenu();
        // Setting the count past the length of startingRewards makes the draw a later box; a
        // second reward of up to 50 is more than the 15 gems left for the day.
        Var.luckyFindCountTotal = Screen.startingRewards.Length + 1;
        Var.maxSecondReward = 50;
        for (int i = 0; i < 20; i++)
        {
            // The daily total is reset before each of the twenty openings, so every draw starts 15
            // under the cap and must never push the total past it.
            Var.secondCurrencyRecievedDaily = Var.maxDailySecondCurrency - 15;
            MenuScreen.Open(Screen);
            Assert.InRange(Var.secondCurrencyRecievedDaily, Var.maxDailySecondCurrency - 15, Var.maxDailySecondCurrency);
            Screen.Close(false);
        }
    }

    [Theory]
    [InlineData(GameOverType.WinRace, "RewardScreen.CollectButton", 1)]
    [InlineData(GameOverType.WinRace, "RewardScreen.CollectDoubleButton", 2)]
    [InlineData(GameOverType.LoseRace, null, 0)]
    public void BossRaceRewardCollectsTheRunAndAWonRaceAddsATokenTheDoubleOneMore(GameOverType end, string button, int tokens)
    {
        TutorialDone();
        Boot();
        // The boss is chosen before the Game scene loads, and the level type is checked to be Boss
        // before the race starts.
        Var.currentBoss = The.gameLogic.bosses[0];
        SceneManager.LoadScene("Game");
        Seconds(3);
        Assert.Equal(LevelData.Type.Boss, The.world.currentlevel.type);
        Press("GuiControl.StartGame");
        Seconds(1);
        Var.gemsInRun = 5;
        // As the finish line ends the race.
        The.gameLogic.GameOver(end, 1.25f);
        // Coins are read right after the game over, and the later equality shows that the boss
        // reward screen adds no coins.
        double coins = Var.totalScore;
        Seconds(2);
        Assert.True(Screen.open);
        Assert.Equal(RewardScreen.Type.BossToken, Screen.screenType);
        Seconds(3);
        // The five gems of the run must reach the total whether the race was won or lost.
        Assert.Equal(5, Var.totalGems);
        Assert.Equal(coins, Var.totalScore);
        // A lost race has no button: the screen is expected to close by itself while the boss race
        // screen opens.
        if (button != null)
        {
            Assert.Contains((Var.tokenGoal - 1).ToString(), Screen.tokenDescription.text);
            Press(button);
            Seconds(2);
        }
        Assert.False(Screen.open);
        Assert.True(The.gameUI.bossRaceScreen.open);

        // Tokens are set to -1 so that a load which fails to set them cannot match any expected 0,
        // 1 or 2.
        Var.totalGems = 0; Var.currentTokens = -1;
        Var.LoadData();
        Assert.Equal(tokens, Var.currentTokens);
        Assert.Equal(5, Var.totalGems);
    }
}
