/*
 * Drives the main menu screen. Each button handler gives click feedback and opens another screen
 * through the shared The.gameUI references. On start, CheckFreeUpgrade decides whether to offer a
 * free upgrade for an ad and picks the target button. Update then polls every frame until an
 * incentivized ad is ready, marks that button and saves. Open fetches such an ad when one is
 * wanted but not loaded, and sets the boss race button and its indicator from Var.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Rennotra.Math;
using Heyzap;
using Localization;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;


/// <summary>
/// Deals with the main menu of the game scene.
/// Handles its button clicks and the free upgrade and boss race indicators.
/// </summary>
public class MainMenu : MenuScreen
{
	[Header("Main Menu")]

    public GameObject shopIndicator;
    public GameObject storeIndicator;
    public GameObject tutorialBar;
    public UpgradeButton[] upgradeButtons;
    public GameObject bossRaceButton;
    public GameObject bossRaceIndicator;

    /// <summary>
    /// Set by CheckFreeUpgrade and cleared by Update once an ad is ready. While it stays set,
    /// Update keeps polling every frame.
    /// </summary>
    internal bool shouldAddFreeUpgrade;
    internal UpgradeButton freeUpgradeTargetButton;

    public override void Start()
    {
        base.Start();

        tutorialBar.SetActive(true);
        CheckFreeUpgrade();
    }

    public override void Open(bool useAnimation = true, bool setPreviousMenu = true)
    {
        base.Open(useAnimation, setPreviousMenu);

		The.gameUI.UnhideProgressBar();

        // An ad is requested only while a free upgrade is pending, so that Update's availability
        // check can eventually succeed.
        if (shouldAddFreeUpgrade && !HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.Fetch();
        }

        CheckBossRace();
    }


    void CheckBossRace()
    {
        bossRaceButton.SetActive(Var.BossRaceAvailable());
        bossRaceIndicator.SetActive(Var.availableFreeRaces > 0);

        // With no free races left, the indicator is still shown once the file time stored under
        // bossRaceTime lies in the past. A missing key reads as 1, which is replaced by a time
        // minutesToNewBossRace ahead, so in that case the indicator stays off.
        if (Var.availableFreeRaces == 0)
        {
            long lastBossRaceTime = long.Parse(PlayerPrefs.GetString("bossRaceTime", "1"));
            DateTime supossedRaceBarTime = DateTime.FromFileTime(lastBossRaceTime);

            if (lastBossRaceTime == 1)
            {
                supossedRaceBarTime = DateTime.Now.AddMinutes(Var.minutesToNewBossRace);
            }

            DateTime cTime = DateTime.Now;

            if (supossedRaceBarTime.CompareTo(cTime) < 0)
            {
                bossRaceIndicator.SetActive(true);
            }
        }
    }

    void CheckFreeUpgrade()
    {
        // Before gamesToFreeUpgrade games have been played, the offer is skipped once the
        // notification limit is reached or the offer was used. From that game count on, it is
        // always evaluated.
        if (Var.gameCount < Var.gamesToFreeUpgrade)
        {
            if (Var.upgradeForAdNotificationCount >= Var.maxUpgradeForAdNotifications || Var.upgradeForAdUsed)
            {
                return;
            }
        }


        List<UpgradeButton> targets = new List<UpgradeButton>();
        foreach (UpgradeButton b in upgradeButtons)
        {
            Debug.Log("checking! score: " + Var.totalScore + " price: " + Var.GetUpgradePrice(b.GetLevel()));
            // Buttons whose next upgrade costs more than the current score are collected in array
            // order. With a score of 50 and prices 40, 80 and 120, the second and third buttons
            // qualify, and the second becomes the target.
            if (Var.totalScore < Var.GetUpgradePrice(b.GetLevel()))
            {
                targets.Add(b);
                Debug.Log("found expensive button!");
            }
        }

        // The counter is checked before the increment below, so the event fires whenever no
        // notification has been counted yet.
        if (Var.upgradeForAdNotificationCount == 0)
        {
            Analytics.CustomEvent("upgradeAd_shown");
        }

        if (targets.Count > 0)
        {
            shouldAddFreeUpgrade = true;
            Var.upgradeForAdNotificationCount++;
            freeUpgradeTargetButton = targets[0];
        }
    }

    void Update()
    {
        if (shouldAddFreeUpgrade)
        {
            // In the editor no ad is needed, so the target is marked at once. Resetting gameCount
            // restarts the game-count gate that CheckFreeUpgrade uses.
            if (HZIncentivizedAd.IsAvailable() || Application.isEditor)
            {
                shouldAddFreeUpgrade = false;
                Var.gameCount = 0;

                foreach (UpgradeButton g in upgradeButtons)
                {
                    if (g == freeUpgradeTargetButton)
                    {
                        g.EnableFreeGraphics();
                    }

                    else
                    {
                        g.DisableFreeGraphics();
                    }
                }

                Var.SaveData();
            }

            else
            {
                // Until an ad is available, every button is kept without the free look.
                foreach (UpgradeButton g in upgradeButtons)
                {
                    g.DisableFreeGraphics();
                }
            }
        }
    }

    public void BossButton()
    {
        The.gameUI.ClickFeedback();

        // A test boss set on game logic takes precedence over the boss returned by
        // Var.GetBossDataFromId(-1).
        if (The.gameLogic.testBoss != null)
        {
            Var.currentBoss = The.gameLogic.testBoss;
        }

        else
        {
			Var.currentBoss = Var.GetBossDataFromId(-1);
        }

        MenuScreen.Open(The.gameUI.bossRaceScreen, true);
        The.gameUI.bossRaceScreen.Refresh(false);
    }

    public void OpenShopButton()
    {
        The.gameUI.ClickFeedback();

        MenuScreen.Open(The.gameUI.shopMenu, true);
        The.gameUI.shopMenu.CloseInfoPage();

        // Input is blocked for a quarter second while the screens swap.
        The.gameUI.StartCoroutine(The.gameUI.TempDisableInteractivity(0.25f));
    }

    public void OpenStoreButton()
    {
        The.gameUI.ClickFeedback();
        MenuScreen.Open(The.gameUI.storeMenu, true);
        The.gameUI.StartCoroutine(The.gameUI.TempDisableInteractivity(0.25f));

        The.gameUI.mainScreen.storeIndicator.SetActive(false);
    }

    public void OpenMissionButton()
    {
        The.gameUI.ClickFeedback();

        MenuScreen.Close(The.gameUI.mainScreen, false, true);
		// needsBack makes MissionScreen.Open show its back button while the game is in the main
		// menu state.
		The.gameUI.missionScreen.needsBack = true;
        MenuScreen.Open(The.gameUI.missionScreen, true);
        The.gameUI.StartCoroutine(The.gameUI.TempDisableInteractivity(0.25f));
    }

    public void OpenOptionsButton()
    {
        The.gameUI.ClickFeedback();
        The.gameUI.StartCoroutine(The.gameUI.TempDisableInteractivity(0.25f));
        The.gameUI.mainScreen.Close();
        The.gameUI.optionsMenu.Open();
    }


    public void LeaderboardButton()
    {
        The.gameUI.ClickFeedback();

        The.gameUI.StartCoroutine(The.gameUI.TempDisableInteractivity(0.25f));

        // The score for Var.startingLevel is submitted before the board is shown, and a blocker
        // covers the UI while the board opens.
        GameLogic.OnAddScoreToLeaderborad(Var.startingLevel);
        GameLogic.ShowLeaderboard();
        The.gameUI.ShowBlocker("openingLeaderboard");
    }
}
