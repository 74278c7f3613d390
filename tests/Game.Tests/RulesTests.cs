// The game's rules run through its own code: number formatting, the settings in PlayerPrefs, the
// save and its reset, upgrade prices and the boss level clamps.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rennotra;
using UnityEngine;
using Xunit;
using M = Rennotra.Math.Math;

public class RulesTests : GameTest
{
    [Theory]
    [InlineData(999, 2, 0f, RoundingType.Default, "999")]
    [InlineData(1234, 2, 0f, RoundingType.Default, "1.23K")]
    [InlineData(1234, 2, 50f, RoundingType.Default, "1.23<size=50>K</size>")]
    [InlineData(1500000, 1, 0f, RoundingType.Default, "1.5M")]
    [InlineData(2500000000, 2, 40f, RoundingType.Default, "2.5<size=40>B</size>")]
    [InlineData(999999, 2, 0f, RoundingType.Default, "1M")]
    [InlineData(1239, 2, 0f, RoundingType.Down, "1.23K")]
    [InlineData(1231, 2, 0f, RoundingType.Up, "1.24K")]
    [InlineData(1150, 2, 0f, RoundingType.Down, "1.15K")] // exact values stay: 1.15 * 100 = 114.99...
    [InlineData(1100, 2, 0f, RoundingType.Up, "1.1K")]    // and 1.1 * 100 = 110.00...01
    [InlineData(999999, 2, 0f, RoundingType.Down, "999.99K")]
    public void NumbersAreShortenedWithASuffixAtTheShownPrecision(double value, int decimals, float size, RoundingType rounding, string expected)
    {
        // Worked rows: 1234 at two decimals gives 1.23K, and a nonzero size wraps only the suffix
        // in a size tag; 999999 rounds by default to 1M, but rounding down keeps 999.99K.
        Assert.Equal(expected, M.GetNumberWithSuffix(value, decimals, suffixSize: size, rounding: rounding));
    }

    [Theory]
    [InlineData(1, "st")] [InlineData(2, "nd")] [InlineData(3, "rd")] [InlineData(4, "th")]
    [InlineData(11, "th")] [InlineData(12, "th")] [InlineData(13, "th")] [InlineData(21, "st")]
    [InlineData(22, "nd")] [InlineData(101, "st")] [InlineData(111, "th")] [InlineData(112, "th")]
    public void OrdinalSuffixFollowsTheLastDigitsExceptTheTeens(int value, string expected)
    {
        // Eleven, twelve and thirteen take "th", and so do 111 and 112; 21 and 101 follow their
        // last digit.
        Assert.Equal(expected, M.GetLastIntegerSuffix(value));
    }

    // All off catches a key that load reads under another name (missing keys load as on); the
    // mixed rows catch two keys swapped.
    [Theory]
    [InlineData(false, false, false, false)]
    [InlineData(false, true, false, true)]
    [InlineData(false, false, true, true)]
    public void SettingsSavedToPrefsLoadBack(bool sound, bool music, bool audio, bool vibration)
    {
        Prefs.soundEnabled = sound; Prefs.musicEnabled = music; Audio.enabled = audio; Vibration.isEnabled = vibration;
        Prefs.SaveGameSettings();
        // All four values are flipped after saving, so they can only match again if
        // LoadGameSettings reads each one back from the prefs.
        Prefs.soundEnabled = !sound; Prefs.musicEnabled = !music; Audio.enabled = !audio; Vibration.isEnabled = !vibration;
        Prefs.LoadGameSettings();
        Assert.Equal(new[] { sound, music, audio, vibration },
            new[] { Prefs.soundEnabled, Prefs.musicEnabled, Audio.enabled, Vibration.isEnabled });
    }

    /// <summary>Every Var static the save keeps (each SaveData field names one), as name and value.</summary>
    static Dictionary<string, object> Saved() => typeof(SaveData).GetFields()
        .ToDictionary(f => f.Name, f => typeof(Var).GetField(f.Name).GetValue(null));

    /// <summary>Sets each saved Var static to another value than the one given for it.</summary>
    static void SetOther(Dictionary<string, object> from)
    {
        // i grows across fields, so two fields with the same number or string get different new
        // values: two int fields at 0 become 7 and 8, which shows up fields that were saved under
        // each other's keys. Bools are only negated, and a field of any other type throws
        // NotSupportedException with its name.
        int i = 0;
        foreach (var (name, value) in from)
            typeof(Var).GetField(name).SetValue(null, value switch
            {
                int n => n + 7 + i++, double d => d + 1.5 + i++, float f => f + 2.5f + i++,
                bool b => !b, string s => s + i++, _ => throw new System.NotSupportedException(name),
            });
    }

    [Fact]
    public void SaveAndShopKeepEveryValueAndLoadRestoresThem()
    {
        SetOther(Saved());
        var saved = Saved();
        // The bought ships are saved by SaveShopData, not by SaveData, so they are set and checked
        // on their own.
        Var.boughtShips = new List<string> { Var.defaultAndroidShip, "Speedboat2" };
        Var.SaveData();
        Var.SaveShopData();

        // Every saved value is moved away from the snapshot again, and the ship list is nulled, so
        // the loads have to restore all of them.
        SetOther(saved);
        Var.boughtShips = null;
        Var.LoadData();
        Var.LoadShopData();

        Assert.Equal(saved, Saved());
        Assert.Equal(new[] { Var.defaultAndroidShip, "Speedboat2" }, Var.boughtShips);
    }

    [Fact]
    public void ResetLoadsTheFreshGameWithTheDefaultShipOnly()
    {
        // The snapshot is taken before anything is changed, so it holds the values a fresh game
        // loads.
        var fresh = Saved();
        SetOther(fresh);
        Var.SaveData();
        Var.boughtShips = new List<string> { Var.defaultAndroidShip, "Speedboat2" };
        Var.SaveShopData();
        PlayerPrefs.SetInt("SoundEnabled", 0);

        Var.ResetData();
        // After the reset, memory is moved away from the fresh values once more, so equality
        // proves that the reset save itself loads as fresh, with only the default ship, and that
        // the sound key was deleted.
        SetOther(fresh);
        Var.LoadData();
        Var.LoadShopData();

        Assert.Equal(fresh, Saved());
        Assert.Equal(new[] { Var.defaultAndroidShip }, Var.boughtShips);
        Assert.False(PlayerPrefs.HasKey("SoundEnabled"));
    }

    [Theory]
    [InlineData(1, 200)]
    [InlineData(7, 1400)]
    [InlineData(50, 10000)]
    public void UpgradePriceIsTwoHundredPerLevel(int level, double price)
    {
        // The price is 200 times the level: level 7 costs 1400 and level 50 costs 10000.
        Assert.Equal(price, Var.GetUpgradePrice(level));
    }

    [Theory]
    [InlineData(5, 5, 2, 7, 7)]
    [InlineData(5, 7, 2, 7, 7)]
    [InlineData(9, 9, 5, 10, 10)]
    public void BossLevelRisesUpToTenAndBecomesTheMaxReached(int level, int max, int amount, int expLevel, int expMax)
    {
        Var.bossLevel = level; Var.maxReachedBossLevel = max;
        // Traced: 5 plus 2 is 7 and raises the max from 5 to 7; 9 plus 5 would be 14 but stops at
        // 10, which also becomes the max.
        Var.IncreaseBossLevel(amount);
        Assert.Equal((expLevel, expMax), (Var.bossLevel, Var.maxReachedBossLevel));
    }

    [Theory]
    [InlineData(7, 7, 1, false, 6, 7)]
    [InlineData(7, 7, 5, false, 5, 7)]   // no lower than two under the max reached
    [InlineData(7, 7, 1, true, 6, 6)]    // the flag lowers the max reached with it...
    [InlineData(7, 7, 5, true, 2, 3)]    // ...but not under 3
    [InlineData(2, 3, 3, true, 1, 3)]
    public void BossLevelFallsNoLowerThanTwoUnderTheMaxReached(int level, int max, int amount, bool lowerMax, int expLevel, int expMax)
    {
        Var.bossLevel = level; Var.maxReachedBossLevel = max;
        // Traced: 7 minus 5 would be 2 but stops at 5, two under a max of 7; with the flag, the
        // max falls with the level, so 7 minus 1 gives 6 and 6, and 7 minus 5 gives 2 with the max
        // held at 3.
        Var.DecreaseBossLevel(amount, lowerMax);
        Assert.Equal((expLevel, expMax), (Var.bossLevel, Var.maxReachedBossLevel));
    }
}
