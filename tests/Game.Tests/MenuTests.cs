// The menus: options, the secret and debug menus, the back button, rate us, the language, and the
// developer console.
using System.Linq;
using Localization;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Presses a key, then runs a second of frames so the menus have answered before the next
    /// check.
    /// </summary>
    static void Key(KeyCode key)
    {
        Input.PressKey(key);
        Seconds(1);
    }

    /// <summary>
    /// Looks a menu screen up by its name on every call, so it follows scene reloads.
    /// </summary>
    static MenuScreen Screen(string name) => MenuScreen.GetByName(name);

    /// <summary>
    /// Makes a one-second mono clip at 44100 Hz, plays it through Audio and returns the source
    /// playing it, or null if none is; null means the sound is off.
    /// </summary>
    static AudioSource PlayTestClip()
    {
        AudioClip clip = AudioClip.Create("test", 44100, 1, 44100, false);
        Audio.PlayClip(clip);
        return Object.FindObjectsOfType<AudioSource>().FirstOrDefault(s => s.clip == clip && s.isPlaying);
    }

    [Fact]
    public void SoundAndVibrationSwitchedOffStayOffAfterARestartAndSilenceTheClips()
    {
        BootToMainMenu();
        Assert.NotNull(PlayTestClip());
        Press("MainMenu.OpenOptionsButton");
        Press("OptionsMenu.SoundButton");
        Press("OptionsMenu.VibrateButton");

        // The engine reset and the statics set back to true stand for a new process, so Boot must
        // read both switches from the save; false afterwards shows they were written.
        Engine.Reset();
        Audio.enabled = true; Vibration.isEnabled = true; // a new process
        Boot();
        Assert.False(Audio.enabled);
        Assert.False(Vibration.isEnabled);
        Assert.Null(PlayTestClip());
    }

    [Fact]
    public void OptionsSetTheSensitivityOpenThePrivacyLinkAndGoBackToTheMainMenu()
    {
        BootToMainMenu();
        Press("MainMenu.OpenOptionsButton");
        // The slider starts at the default sensitivity of 3300.
        Assert.Equal(3300f, The.optionsMenu.sensitivitySlider.value);
        // The slider is set directly; the saved 2000 is read back at the end.
        The.optionsMenu.sensitivitySlider.value = 2000f;
        Press("OptionsMenu.PrivaryInfoButton");
        Assert.Equal(Var.privacyPolicyLink, Application.lastOpenedURL);
        Press("OptionsMenu.RemoveAdsButton");
        Seconds(1);
        Assert.True(Var.adsEnabled);
        Assert.True(Screen("ErrorPopup").open);
        Press("Purchaser.CloseErrorPopup");
        Press("OptionsMenu.BackButton");
        Assert.True(The.gameUI.mainScreen.open);
        Assert.False(The.optionsMenu.open);
        // Zeroed before loading so that 2000 can only come from the save file.
        Var.controlSensitivity = 0;
        Var.LoadData();
        Assert.Equal(2000f, Var.controlSensitivity);
    }

    [Fact]
    public void EnoughSecretTapsOpenTheSecretMenuAndTheDebugMenuCheats()
    {
        BootToMainMenu();
        Press("MainMenu.OpenOptionsButton");
        // Nine taps are not enough; the tenth opens the secret menu.
        for (int i = 0; i < 9; i++) Press("OptionsMenu.SecretMenuButton");
        Assert.False(SecretMenu.instance.secretMenu.activeSelf);
        Press("OptionsMenu.SecretMenuButton");
        Assert.True(SecretMenu.instance.secretMenu.activeSelf);
        Assert.Contains("Build number:1", SecretMenu.instance.versionText.text);
        Press("SecretMenu.ToggleFpsCounter");
        Assert.True(SecretMenu.instance.fpsObject.activeSelf);

        Press("OptionsMenu.DebugMenuButton");
        Assert.True(The.gameUI.debugMenu.activeSelf);
        // The number after the command is its argument, so the sensitivity becomes 1234.
        Press("GuiControl.SetSensitivity 1234");
        Press("GuiControl.AddCoinsCheat");
        Press("GuiControl.AddSecondCurrencyCheat");
        // The boss level is read before the increase; the debug menu's text must show one more.
        int bossLevel = Var.bossLevel;
        Press("DebugMenu.IncreaseBossLevel");
        Press("DebugMenu.AddBossToken");
        // One tuple checks the four cheat results together: 1234 sensitivity, 6000 coins, 1000
        // gems and one boss token.
        Assert.Equal((1234f, 6000d, 1000, 1), (Var.controlSensitivity, Var.totalScore, Var.totalGems, Var.currentTokens));
        Assert.Equal((bossLevel + 1).ToString(), The.gameUI.debugMenu.GetComponent<DebugMenu>().bossLevelText.text);
    }

    [Fact]
    public void TheBackButtonOpensTheExitPopupInTheMainMenuGoesBackElsewhereAndWaitsInARace()
    {
        BootToMainMenu();
        Press("MainMenu.OpenShopButton");
        Seconds(1);
        // Escape in the shop goes back to the main menu.
        Key(KeyCode.Escape);
        Assert.False(The.gameUI.shopMenu.open);
        Assert.True(The.gameUI.mainScreen.open);

        // Escape in the main menu opens the exit popup over it, and the main menu stays open.
        Key(KeyCode.Escape);
        Assert.True(Screen("ExitPopup").open);
        Assert.True(The.gameUI.mainScreen.open);
        Press("GuiControl.CancelQuit");
        Assert.False(Screen("ExitPopup").open);

        Press("MainMenu.OpenOptionsButton");
        Seconds(1);
        Key(KeyCode.Escape);
        Assert.False(The.optionsMenu.open);
        Assert.True(The.gameUI.mainScreen.open);

        Press("MainMenu.OpenOptionsButton");
        // Restoring purchases with the unpaid store opens the error popup; Escape then closes only
        // the popup.
        Press("OptionsMenu.RestorePurchasesButton");
        Seconds(1);
        Assert.True(Screen("ErrorPopup").open);
        Key(KeyCode.Escape);
        Assert.False(Screen("ErrorPopup").open);
        Press("OptionsMenu.BackButton");

        Press("GuiControl.StartGame");
        Seconds(1);
        // In a race Escape neither opens the exit popup nor leaves gameplay.
        Key(KeyCode.Escape);
        Assert.False(Screen("ExitPopup").open);
        Assert.Equal(GameState.Gameplay, The.gameLogic.gameState);
    }

    [Fact]
    public void TheBackButtonLeavesTheStoreAfterItsErrorPopupIsClosed()
    {
        BootToMainMenu();
        Press("MainMenu.OpenStoreButton");
        // The arguments give the product id, 0 and 500; the unpaid store fails, and after its
        // popup is closed Escape must leave the store.
        Press("Purchaser.BuyConsumable android_gems500 0 500");
        Seconds(2);
        Press("Purchaser.CloseErrorPopup");
        Key(KeyCode.Escape);
        Assert.False(The.gameUI.storeMenu.open);
        Assert.True(The.gameUI.mainScreen.open);
    }

    [Fact]
    public void AFinishedRaceAtTheRateUsLevelOpensRateUsOnceAndFiveStarsOpenTheStore()
    {
        // StartRace saves through TutorialDone, so the save it boots from already holds the rate
        // us level.
        Var.startingLevel = Var.rateUsLevel;
        Var.mysteryBoxChance = Var.mysteryBoxPowerChance = 0;
        StartRace();
        EndRace();
        Collect();
        Assert.True(Screen("RateUs").open);

        // Opening an empty link clears lastOpenedURL, so the next check sees only what the rate us
        // screen opens.
        Application.OpenURL("");
        // The star argument is an index from zero: 4 lights all five stars, which opens the store.
        Press("RateUs.StarClick 4");
        Press("RateUs.OpenStore");
        Assert.Equal(Var.playStoreLink, Application.lastOpenedURL);
        Assert.True(The.gameUI.mainScreen.open);
        Assert.False(Screen("RateUs").open);

        // The level is at the rate us level again, yet rate us must not open a second time.
        Var.startingLevel = Var.rateUsLevel;
        Press("GuiControl.StartGame");
        EndRace();
        Collect();
        Assert.False(Screen("RateUs").open);
    }

    [Fact]
    public void ThreeStarsOrFewerCloseRateUsWithoutTheStore()
    {
        BootToMainMenu();
        MenuScreen.Open(Screen("RateUs"));
        Application.OpenURL("");
        Press("RateUs.StarClick 2");
        // Index 2 lights the first three stars and no more.
        Assert.Equal(new[] { true, true, true, false, false }, ((RateUs)Screen("RateUs")).stars.Select(s => s.animator.GetBool("Active")));
        Press("RateUs.OpenStore");
        // An empty lastOpenedURL shows three stars opened nothing.
        Assert.Equal("", Application.lastOpenedURL);
        Assert.True(The.gameUI.mainScreen.open);
    }

    [Fact]
    public void TheSystemLanguagePicksTheTableAndTheDebugMenuSwitchesIt()
    {
        Application.systemLanguage = SystemLanguage.German;
        TutorialDone();
        Boot();
        Assert.Equal("german", LocalizationManager.Instance.currentLanguage);
        // The mission text and the timer label both come from the German table.
        Assert.Equal("Mache 3 Saltos", The.missionScreen.missions[0].missionDescription.text);
        Assert.Equal("Neue Missionen in", The.missionScreen.missionTimerText.TextComponent.text);

        Press("MissionScreen.CloseButton");
        Seconds(1);
        Press("MainMenu.OpenOptionsButton");
        Press("OptionsMenu.DebugMenuButton");
        // Language 0 switches to English; two seconds let the texts redraw, and a count of 1 gives
        // the singular "flip".
        Press("DebugMenu.ChangeLanguage 0");
        Seconds(2);
        Assert.Equal("Do 3 flips", The.missionScreen.missions[0].missionDescription.text);
        Assert.Equal("New missions in", The.missionScreen.missionTimerText.TextComponent.text);
        Assert.Equal("Do 1 flip", Challenges.GetDescription(ChallengeType.TotalFlips, 1));
    }

    [Fact]
    public void AnUnsupportedLanguageFallsBackToEnglishAndAnyChineseToChinese()
    {
        Application.systemLanguage = SystemLanguage.Swedish;
        Boot();
        Assert.Equal("english", LocalizationManager.Instance.currentLanguage);

        // The engine is reset between the boots so the second boot picks its language afresh.
        Engine.Reset();
        Application.systemLanguage = SystemLanguage.ChineseTraditional;
        Boot();
        Assert.Equal("chinese", LocalizationManager.Instance.currentLanguage);
    }

    [Fact]
    public void ConsoleCommandsDoTheirWorkAndReportItAndABadNumberIsReported()
    {
        BootToMainMenu();
        var console = Rennotra.Console.instance;
        // Runs one console line, waits a tenth of a second and returns the newest log entry's
        // text, or null when the log is empty.
        string Run(string line)
        {
            Rennotra.Console.instance.ExecuteCommand(line);
            Seconds(0.1f);
            return Rennotra.Console.instance.entryHolder.GetComponentsInChildren<ConsoleLogEntry>().LastOrDefault()?.textField.text;
        }

        Assert.Equal("FPS counter " + Rennotra.Console.wordEnabled, Run("fps"));
        Assert.True(console.fpsText.gameObject.activeSelf);
        Assert.Equal("FPS counter " + Rennotra.Console.wordDisabled, Run("toggle fps"));
        Assert.Equal("Max FPS set to 30", Run("max fps 30"));
        Assert.Equal(30, Application.targetFrameRate);
        // A bad number is reported with the whole line wrapped in the console's colour tags, and
        // the frame rate stays at 30.
        Assert.Equal("Not a valid number in " + Rennotra.Console.colorVariable + "max fps abc" + Rennotra.Console.endFormat, Run("max fps abc"));
        Assert.Equal(30, Application.targetFrameRate);
        Run("time scale 0.5");
        Assert.Equal(0.5f, Time.timeScale);
        Assert.Equal("Not a valid number in " + Rennotra.Console.colorVariable + "time speed x" + Rennotra.Console.endFormat, Run("time speed x"));
        Assert.Equal("All scenes listed", Run("list scenes"));
        Assert.Equal("Type a command and press Return.", Run("title"));
        // cls clears the log, so no entry is left to read.
        Assert.Null(Run("cls"));
        Assert.Equal("Unknown command " + Rennotra.Console.colorVariable + "bogus" + Rennotra.Console.endFormat, Run("bogus"));

        // The old GameLogic is kept; Unity's == treats a destroyed object as null, so before ==
        // null shows the scene was reloaded.
        GameLogic before = The.gameLogic;
        Run("restart");
        Seconds(1);
        Assert.True(before == null);
        // The restart also puts the time scale back to 1 from the 0.5 set above.
        Assert.Equal(1f, Time.timeScale);
        before = The.gameLogic;
        Run("map Game");
        Seconds(1);
        Assert.True(before == null);

        Assert.Equal("Quitting the game...", Run("exit"));
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void TheOpenConsoleTakesTheBoatsInput()
    {
        StartRace();
        // With the button held the boat has input; while the console is open the same held button
        // gives none.
        Input.SetMouseButton(true);
        Seconds(0.1f);
        Assert.True(The.player.ActionInput());
        Key(KeyCode.BackQuote);
        Assert.True(Rennotra.Console.isEnabled);
        Assert.False(The.player.ActionInput());
        Key(KeyCode.BackQuote);
        Assert.True(The.player.ActionInput());
        Input.SetMouseButton(false);
    }
}
