// The boat shop: the cards, buying with gems, the gem offer, trying a boat by an ad, playing a
// boat, the special boat popup and the social boats.
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
    static ShopMenu Shop => The.gameUI.shopMenu;

    /// <summary>Boots a save with the tutorial done and these gems, and opens the shop from the main menu.</summary>
    static void OpenShop(int gems)
    {
        // The gems are set before Boot, and the boot is expected to show the mission screen, which
        // is closed before the shop button is pressed.
        Var.totalGems = gems;
        TutorialDone();
        Boot();
        Press("MissionScreen.CloseButton");
        Seconds(1);
        Press("MainMenu.OpenShopButton");
    }

    /// <summary>
    /// LINQ's First throws if no card in the scene has that name, so a missing card fails the test
    /// here.
    /// </summary>
    static ShopSmallCard Card(string name) => Object.FindObjectsOfType<ShopSmallCard>().First(c => c.name == name);

    [Fact]
    public void BuyingABoatTakesItsPriceAndPlayingItSwitchesTheBoatAndSurvivesAReload()
    {
        OpenShop(300);
        Assert.True(Shop.open);
        Press("Speedboat ShopSmallCard.Click");
        Assert.True(Shop.infoPage.activeSelf);
        Assert.Equal("SPEEDBOAT", Shop.bigSkinCard.boatTitle.text);
        // The Speedboat costs 200 and the save starts with 300, so the purchase goes through and
        // leaves 100.
        Assert.Equal("200", Shop.useButton.priceText.text);

        Press("useButton UseSkinButton.Click");
        Assert.Equal(100, Var.totalGems);
        Assert.Contains("Speedboat", Var.boughtShips);
        Assert.Equal(UseSkinButtonType.Play, Shop.useButton.type);
        // The list is cleared in memory before LoadShopData, so the boat can only be found again
        // if the purchase was saved.
        Var.boughtShips.Clear();
        Var.LoadShopData();
        Assert.Contains("Speedboat", Var.boughtShips);

        Seconds(2);
        // The same button now reads Play; pressing it selects the boat, returns to the main screen
        // and records the boat's name.
        Press("useButton UseSkinButton.Click");
        Seconds(1);
        Assert.True(The.gameUI.mainScreen.open);
        Assert.Equal("Speedboat", The.player.currentSkin.name);
        Assert.Equal("Speedboat", Var.selectedShipName);

        // A different boat is written into memory and then the save is loaded, so the Speedboat
        // reappearing after the scene reload comes from the save.
        Var.selectedShipName = "Jetski4";
        Var.LoadData();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
        Seconds(1);
        Assert.Equal("Speedboat", The.player.currentSkin.name);
    }

    [Fact]
    public void CardsShowOwnedAndAffordableBoatsAndSecretOnesOnlyWhenOwned()
    {
        Var.totalGems = 250;
        TutorialDone();
        Boot();
        // Tug is marked secret after boot but before the shop is opened, and the unowned secret
        // boat must then have no card.
        The.gameLogic.shipSkins.First(s => s.name == "Tug").isSecret = true;
        Press("MissionScreen.CloseButton");
        Seconds(1);
        Press("MainMenu.OpenShopButton");
        Assert.DoesNotContain(Object.FindObjectsOfType<ShopSmallCard>(), c => c.name == "Tug");
        Assert.Equal(UIShipSkin.State.Normal, Card("Jetski4").state);
        // With 250 gems the 200-gem Speedboat is still Locked, but its outline turns orange, while
        // Raft's outline stays white.
        Assert.Equal(UIShipSkin.State.Locked, Card("Speedboat").state);
        Assert.Equal(new Color32(255, 157, 18, 255), (Color32)Card("Speedboat").cardOutlineImage.color);
        Assert.Equal(Color.white, Card("Raft").cardOutlineImage.color);

        Press("Ducky ShopSmallCard.Click");
        Assert.Equal("More lucky finds", Shop.bigSkinCard.powerDescription.descriptionText.text);
        Assert.True(Shop.tryButton.gameObject.activeSelf);
    }

    [Fact]
    public void ASecretBoatWonAfterTheShopWasOpenedHasItsCardAtTheNextOpening()
    {
        OpenShop(0);
        Press("ShopMenu.BackButton");
        // The shop has already been opened once before BossBoat is unlocked, so reopening it must
        // add exactly one card for it rather than a duplicate or none.
        The.gameLogic.UnlockSkin(The.gameLogic.GetSkinByName("BossBoat"));
        Press("MainMenu.OpenShopButton");
        Seconds(1);
        Assert.Single(Object.FindObjectsOfType<ShopSmallCard>(), c => c.name == "BossBoat");
        // Its section is laid out once, its old title gone.
        Assert.Single(Object.FindObjectsOfType<UnityEngine.UI.Text>(), t => t.name == ShipSkin.CollectionType.Powerboat.ToString());
    }

    [Fact]
    public void TooFewGemsOpensTheOfferForTheMissingGemsAndTakesNothing()
    {
        // Fifty gems are short of the 200 price: the offer popup opens with a 500-gem pack, and
        // neither the gems nor the boat list change.
        OpenShop(50);
        Press("Speedboat ShopSmallCard.Click");
        Press("useButton UseSkinButton.Click");
        Assert.True(The.gameUI.offerPopup.open);
        Assert.Equal("500", The.gameUI.offerPopup.rewardAmountText.text);
        Assert.Equal(50, Var.totalGems);
        Assert.DoesNotContain("Speedboat", Var.boughtShips);

        // Buying the offer is expected to end in the error popup with the gems left at 50.
        Press("OfferPopup.PurchaseOfferButton");
        Seconds(1);
        Assert.True(MenuScreen.GetByName("ErrorPopup").open);
        Assert.Equal(50, Var.totalGems);
    }

    /// <summary>Collects the run from whichever screen the game over shows, which reloads the scene.</summary>
    static void CollectRun()
    {
        // Either the reward screen, the mission screen or both may come first after a race; each
        // is closed only if open, with the reward screen before the mission screen, before the run
        // is collected.
        Seconds(3);
        if (The.gameUI.rewardScreen.open) { Press("RewardScreen.NoThanksButton"); Seconds(3); }
        if (The.gameUI.missionScreen.open) { Press("MissionScreen.CloseButton"); Seconds(2); }
        Press("GameOverScreen.CollectScoreButton");
        Seconds(3);
    }

    [Fact]
    public void ATriedBoatIsPlayedForOneRaceAndThenOfferedForGems()
    {
        // Trying the Ducky puts it on the player without buying it, for one race only.
        OpenShop(1000);
        Press("Ducky ShopSmallCard.Click");
        Press("ShopMenu.TrySkinButton");
        Seconds(1);
        Assert.True(The.gameUI.mainScreen.open);
        Assert.Equal("Ducky", The.player.currentSkin.name);
        Assert.DoesNotContain("Ducky", Var.boughtShips);

        Press("GuiControl.StartGame");
        FinishRace();
        CollectRun();
        DuckyPopup popup = The.gameUI.specialBoatPopup;
        // After that race the popup offers the boat for sale, not as a try, and the player is back
        // on Jetski4.
        Assert.True(popup.open && !popup.tryBoat);
        Assert.Equal("Ducky", popup.shipSkin.skin.name);
        Assert.Equal("Jetski4", The.player.currentSkin.name);

        double gems = Var.totalGems;
        Press("DuckyPopup.BuyBoat");
        Seconds(2);
        // Buying from the popup takes 300 gems, adds the Ducky to the owned boats, equips it and
        // returns to the main screen.
        Assert.Equal(gems - 300, Var.totalGems);
        Assert.Contains("Ducky", Var.boughtShips);
        Assert.Equal("Ducky", The.player.currentSkin.name);
        Assert.True(The.gameUI.mainScreen.open);
    }

    [Fact]
    public void ChoosingAnOwnedBoatEndsATryForTheNextRacesToo()
    {
        OpenShop(0);
        Press("Ducky ShopSmallCard.Click");
        Press("ShopMenu.TrySkinButton");
        Seconds(1);
        Press("MainMenu.OpenShopButton");
        Press("Jetski4 ShopSmallCard.Click");
        // Pressing the owned Jetski4's own button during a try ends the try, and the race after it
        // still runs on Jetski4.
        Card("Jetski4").useButton.Click();
        Seconds(1);
        Assert.Equal("Jetski4", The.player.currentSkin.name);
        Press("GuiControl.StartGame");
        FinishRace();
        CollectRun();
        Assert.Equal("Jetski4", The.player.currentSkin.name);
    }

    [Fact]
    public void ALostRaceBringsThePopupWithABoatToTryAndNoThanksGoesBackToTheMenu()
    {
        // Starting at level 2 and crashing on purpose gives a lost race, after which the popup
        // offers the Ducky as a boat to try.
        Var.startingLevel = 2;
        StartRace();
        Rhythm(1.2f, 0.3f); // held through each take-off and flight: the boat lands upside down
        Assert.Equal(GameOverType.Crash, The.gameLogic.gameOverType);
        CollectRun();
        DuckyPopup popup = The.gameUI.specialBoatPopup;
        Assert.True(popup.open && popup.tryBoat);
        Assert.Equal("Ducky", popup.shipSkin.skin.name);

        Seconds(4);
        Press("DuckyPopup.ClosePopup");
        Seconds(1);
        Assert.True(The.gameUI.mainScreen.open);
    }

    [Fact]
    public void ASocialBoatUnlocksWhenTheFollowLeavesTheGameForTheApp()
    {
        OpenShop(0);
        Press("InstagramBoat ShopSmallCard.Click");
        Assert.Equal(UseSkinButtonType.Social, Shop.useButton.type);
        // The first press alone unlocks nothing, while the game keeps running.
        Press("useButton UseSkinButton.Click");
        Seconds(1);
        Assert.DoesNotContain("InstagramBoat", Var.boughtShips);

        Seconds(1);
        Press("useButton UseSkinButton.Click");
        // Only a press followed by the application pausing unlocks the boat and turns the button
        // to Play.
        Engine.ApplicationPause(true);
        Seconds(1);
        Assert.Contains("InstagramBoat", Var.boughtShips);
        Assert.Equal(UseSkinButtonType.Play, Shop.useButton.type);
    }
}
