// The boot job: GameScene built by the host, the save loaded or created, the loading screen, then
// the tutorial (first run) or the menus (tutorial done).
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void FreshDataFolderBootsIntoTheTutorialAndCreatesTheSave()
    {
        Boot();
        // Booting with no save creates both files in dataDir.
        Assert.True(File.Exists(Path.Combine(dataDir, "saveData.bin")));
        Assert.True(File.Exists(Path.Combine(dataDir, "ShopSave.dat")));
        // The game state is MainMenu even while the tutorial object is shown and the main screen
        // is not open.
        Assert.Equal(GameState.MainMenu, The.gameLogic.gameState);
        Assert.True(The.tutorial.tutorialObject.activeSelf);
        Assert.False(The.gameUI.loadingScreen.activeSelf);
        Assert.False(The.gameUI.mainScreen.open);
    }

    [Fact]
    public void SaveWithTutorialDoneOpensTheMissionsThenTheMainMenuWithCurrencies()
    {
        TutorialDone();
        Var.totalScore = 1234;
        Var.totalGems = 56;
        Var.SaveData();
        Boot();
        Assert.Equal(GameState.MainMenu, The.gameLogic.gameState);
        Assert.False(The.tutorial.tutorialObject.activeSelf);
        Assert.True(The.gameUI.missionScreen.open);
        // 1234 is shown as 1234 / 1000 = 1.234, cut to "1.23" with the K suffix in a rich-text
        // size tag. 56 stays below that range and is shown as is.
        Assert.Equal("1.23<size=50>K</size>", The.gameUI.primaryCurrencyText.text);
        Assert.Equal("56", The.gameUI.secondaryCurrencyText.text);

        // The missions screen comes up first on such a boot, and the main screen opens only a
        // second after it is closed.
        Press("MissionScreen.CloseButton");
        Seconds(1);
        Assert.True(The.gameUI.mainScreen.open);
    }

    [Fact]
    public void ReloadingTheSceneBuildsItAgainWithTheStaticsKept()
    {
        TutorialDone();
        Boot();
        GameLogic first = The.gameLogic;
        Var.totalGems = 7;
        Var.SaveData();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
        Seconds(1);
        // Unity-style == reports a destroyed object as null. So this checks that the GameLogic of
        // the first scene was destroyed by the reload, which Assert.Null on the C# reference would
        // not.
        Assert.True(first == null);
        Assert.NotNull(The.gameLogic);
        // The value set and saved before the reload is read back after it.
        Assert.Equal(7, Var.totalGems);
    }
}
