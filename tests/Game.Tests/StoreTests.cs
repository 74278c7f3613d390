// Upgrades, the coins offer, the free upgrade for an ad, and the store: purchases answered unpaid,
// restore, free gems on a timer, gems for ads.
using System;
using System.Linq;
using Localization;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests : GameTest
{
    /// <summary>Boots a save with these coins and gems, its tutorial done, to the main menu.</summary>
    static void Menu(double coins, int gems = 0)
    {
        // The balances are set before the boot, so the main menu shows them from the start.
        Var.totalScore = coins; Var.totalGems = gems;
        BootToMainMenu();
    }

    /// <summary>
    /// First throws if no upgrade button has that type.
    /// </summary>
    static UpgradeButton Upgrade(UpgradeType t) => The.gameUI.mainScreen.upgradeButtons.First(b => b.type == t);

    static StoreCard Card(Func<StoreCard, bool> f) => UnityEngine.Object.FindObjectsOfType<StoreCard>().First(f);

    /// <summary>
    /// The expected texts go through the localization manager, so the checks hold in whatever
    /// language is loaded.
    /// </summary>
    static string Text(string key) => LocalizationManager.Instance.GetLocalizedValue(key);

    [Fact]
    public void AnAffordableUpgradeTakesItsPriceRaisesTheLevelAndSaves()
    {
        // With 1000 coins the 200-coin upgrade leaves 800, moves to level 2, shows
        // GetUpgradePrice(2) as its new price and reads 110%.
        Menu(1000);
        Assert.Equal("200", Upgrade(UpgradeType.Earnings).priceText.text);
        Press("EarningsButton UpgradeButton.BuyUpgrade");
        Assert.Equal(800, Var.totalScore);
        Assert.Equal(2, Var.earningLevel);
        Assert.Equal(Var.GetUpgradePrice(2).ToString(), Upgrade(UpgradeType.Earnings).priceText.text);
        Assert.Equal("110%", Upgrade(UpgradeType.Earnings).levelText.text);

        // Both values are reset in memory before loading, so the pair can only return from the
        // save.
        Var.totalScore = 0; Var.earningLevel = 1;
        Var.LoadData();
        Assert.Equal((800d, 2), (Var.totalScore, Var.earningLevel));
    }

    [Fact]
    public void AFuelCapacityUpgradeTakesItsPriceAndRaisesTheTankLevel()
    {
        Menu(1000);
        // The FlipBoost button's type is switched to FuelCapacity, so pressing that button buys
        // fuel capacity; the test expects boostLevel to reach 2.
        Upgrade(UpgradeType.FlipBoost).type = UpgradeType.FuelCapacity;
        Press("FlipBoostButton UpgradeButton.BuyUpgrade");
        Assert.Equal((800d, 2), (Var.totalScore, Var.boostLevel));
    }

    [Fact]
    public void TooFewCoinsOpenTheCoinsOfferWhichSellsTheMissingCoinsForGems()
    {
        // With 150 coins against a price of 200 nothing is bought, and the offer sells the missing
        // 50 coins for 5 of the 10 gems.
        Menu(150, 10);
        Press("EarningsButton UpgradeButton.BuyUpgrade");
        Assert.True(The.gameUI.offerPopup.open);
        Assert.Equal((150d, 10, 1), (Var.totalScore, Var.totalGems, Var.earningLevel));
        Assert.Equal("50", The.gameUI.offerPopup.rewardAmountText.text);
        Assert.Equal("5", The.gameUI.offerPopup.rewardCostText.text);

        Press("OfferPopup.PurchaseOfferButton");
        // After the offer there are 200 coins and 5 gems, exactly enough for the upgrade, which
        // leaves 0 coins and level 2.
        Assert.Equal((200d, 5), (Var.totalScore, Var.totalGems));
        Seconds(3);
        Assert.False(The.gameUI.offerPopup.open);
        Press("EarningsButton UpgradeButton.BuyUpgrade");
        Assert.Equal((0d, 2), (Var.totalScore, Var.earningLevel));
    }

    [Fact]
    public void WithTooFewGemsTheCoinsOfferTurnsToAGemPackThatAnswersUnpaid()
    {
        // Three gems cannot pay the 5-gem coins offer, so the first press turns the popup into the
        // first gem pack, and the second press buys that pack.
        Menu(150, 3);
        Press("EarningsButton UpgradeButton.BuyUpgrade");
        Press("OfferPopup.PurchaseOfferButton");
        Seconds(1);
        Assert.Equal(The.shopMenu.gemOffers[0].gems.ToString(), The.gameUI.offerPopup.rewardAmountText.text);
        Press("OfferPopup.PurchaseOfferButton");
        Seconds(1);
        Assert.True(MenuScreen.GetByName("ErrorPopup").open);
        Assert.Equal(Text("purchaseNotCompleted"), The.gameUI.errorText.text);
        // The unpaid answer shows the not-completed text and leaves both balances where they were.
        Assert.Equal((150d, 3), (Var.totalScore, Var.totalGems));
    }

    [Fact]
    public void EveryFewGamesOneButtonOffersAFreeUpgradeForAnAdThatTakesNoCoins()
    {
        // The game count is at the threshold and upgradeForAdUsed is true: only the FlipBoost
        // button shows the free ad graphics.
        Var.gameCount = Var.gamesToFreeUpgrade;
        Var.upgradeForAdUsed = true;
        Menu(0);
        Assert.True(Upgrade(UpgradeType.FlipBoost).freeAdGraphics.activeSelf);
        Assert.False(Upgrade(UpgradeType.Earnings).freeAdGraphics.activeSelf);

        // With 0 coins the press still raises the level through the ad, takes no coins, opens no
        // offer and hides the free graphics.
        Press("FlipBoostButton UpgradeButton.BuyUpgrade");
        Seconds(1);
        Assert.Equal((2, 0d), (Var.boostLevel, Var.totalScore));
        Assert.False(Upgrade(UpgradeType.FlipBoost).freeAdGraphics.activeSelf);
        Assert.False(The.gameUI.offerPopup.open);
    }

    [Fact]
    public void BeforeItsGamesNoFreeUpgradeIsOfferedOnceOneWasUsed()
    {
        // One game short of the threshold no button shows the free graphics, so with 0 coins the
        // press opens the offer and the level stays 1.
        Var.gameCount = Var.gamesToFreeUpgrade - 1;
        Var.upgradeForAdUsed = true;
        Menu(0);
        Assert.All(The.gameUI.mainScreen.upgradeButtons, b => Assert.False(b.freeAdGraphics.activeSelf));
        Press("FlipBoostButton UpgradeButton.BuyUpgrade");
        Assert.True(The.gameUI.offerPopup.open);
        Assert.Equal(1, Var.boostLevel);
    }

    [Fact]
    public void TheStoreShowsItsOffersAndEveryPurchaseAnswersUnpaidGrantingNothing()
    {
        Menu(0);
        Press("MainMenu.OpenStoreButton");
        var packs = The.gameUI.storeMenu.regularOffers.Select(o => Card(c => c.data == o)).ToList();
        // Each regular pack reads BUY, the ad card shows the gems an ad gives, and the first daily
        // offer is bought with gems.
        Assert.All(packs, c => Assert.Equal("BUY", c.priceText.text));
        Assert.Equal("+" + Var.gemsForAd, Card(c => c.buttonType == StoreCard.ButtonType.WatchAd).gemsRewardText.text);
        Assert.Equal(StoreCard.ButtonType.BuyWithGems, Card(c => c.data == The.gameUI.storeMenu.dailyOffers[0]).buttonType);

        // An unpaid pack shows the error popup and grants no gems, and closing the error returns
        // to the store.
        packs[1].Click();
        Seconds(1);
        Assert.True(MenuScreen.GetByName("ErrorPopup").open);
        Assert.Equal(Text("purchaseNotCompleted"), The.gameUI.errorText.text);
        Assert.Equal(0, Var.totalGems);
        Press("Purchaser.CloseErrorPopup");
        Assert.True(The.gameUI.storeMenu.open);

        // An unpaid remove-ads purchase leaves ads on, and restoring purchases shows its own
        // message but grants nothing.
        Card(c => c.data.removeAds).Click();
        Seconds(1);
        Assert.Equal(Text("purchaseNotCompleted"), The.gameUI.errorText.text);
        Assert.True(Var.adsEnabled);

        Press("Purchaser.RestorePurchases");
        Assert.Equal(Text("purchasesRestored"), The.gameUI.errorText.text);
        Assert.True(Var.adsEnabled);
        Assert.Equal(0, Var.totalGems);
    }

    [Fact]
    public void PaidByATestAGemPackAddsItsGems()
    {
        Menu(0);
        Press("MainMenu.OpenStoreButton");
        // With paid set before the click, the 500-gem pack is expected to add its gems with no
        // error popup.
        StandInStore.paid = true;
        Card(c => c.data.name == "Gems500").Click();
        Seconds(1);
        Assert.Equal(500, Var.totalGems);
        Assert.False(MenuScreen.GetByName("ErrorPopup").open);
    }

    [Fact]
    public void FreeGemsWaitTheirHoursShowingTheTimeLeft()
    {
        Menu(0);
        Press("MainMenu.OpenStoreButton");
        StoreCard free = Card(c => c.data.timedOffer);
        Seconds(1);
        // Before the first claim the free button is disabled and the timer is shown, counting down
        // from under ten minutes.
        Assert.False(free.freeButton.interactable);
        Assert.True(free.timerHolder.activeSelf);
        Assert.StartsWith("00:0", free.timerText.text); // a first claim waits minutes

        // The last claim time is stored as a file time just over the wait ago, so the next refresh
        // finds the gems ready.
        PlayerPrefs.SetString("lastGemsTime", DateTime.Now.AddHours(-Var.freeGemsWaitTime - 0.1).ToFileTime().ToString());
        Seconds(1);
        Assert.True(free.freeButton.interactable);
        free.Click();
        Assert.Equal(Var.gemsForTime, Var.totalGems);
        // The card is looked up again before the next checks, and after the claim its button is
        // disabled again with a timer reading 03:59.
        free = Card(c => c.data.timedOffer);
        Seconds(1.5f);
        Assert.False(free.freeButton.interactable);
        Assert.StartsWith("03:59", free.timerText.text);
    }

    [Fact]
    public void GemsForAnAdAreGrantedUpToTheDailyCap()
    {
        // One ad under the daily cap: the ad grants gemsForAd gems, brings the count to the cap
        // and takes the ad card out of the store.
        Var.gemsForAdsToday = Var.gemsForAdsDayMax - 1;
        Var.lastDay = DateTime.Now.DayOfYear; // counted today
        Menu(0);
        Press("MainMenu.OpenStoreButton");
        Card(c => c.buttonType == StoreCard.ButtonType.WatchAd).Click();
        Seconds(1);
        Assert.Equal(Var.gemsForAd, Var.totalGems);
        Assert.Equal(Var.gemsForAdsDayMax, Var.gemsForAdsToday);
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<StoreCard>(), c => c.buttonType == StoreCard.ButtonType.WatchAd);
    }
}
