using UnityEngine;
using GooglePlayGames;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Rennotra.Math;

using Heyzap;
using UnityEngine.Analytics;

public class GameLogic : MonoBehaviour
{
    #region Variables

    public List<Pawn> pawns = new List<Pawn>();
    public GameState gameState;
    public GameOverType gameOverType;
    public bool allCoinsCollected = true;
    internal List<CurrencyItem> generatedCoins = new List<CurrencyItem>();
    [HideInNormalInspector]
    public double scoreGained = 10;
    [HideInNormalInspector]
    public bool canCollectCoins = true;
    public Pawn.SpecificCrashType initialCrashType;
    public float[] perfectBoostValues;
    public float[] placeBonuses;

    [Header("Bosses")]
    public BossData testBoss;
    [Reorderable]
    public BossData[] bosses;

    [Header("Layer Masks")]
    public LayerMask waterLayer;
    public LayerMask groundLayers;
    public LayerMask solidLayers;

    [Reorderable]
    public ShipSkin[] shipSkins;
    public ShipSkin twitterSkin;
    public ShipSkin instagramSkin;
    public ShipSkin facebookSkin;

    [Header("Missions")]
    [Reorderable]
    public MissionData[] easyMissions;
    [Reorderable]
    public MissionData[] mediumMissions;
    [Reorderable]
    public MissionData[] hardMissions;

    [Header("Offers")]
    public OfferData[] gemOffers;

    internal string trySkin;
    [HideInNormalInspector]
    public bool interstitialShown = false;
    [HideInNormalInspector]
    public bool coinsCollected = false;
    [HideInNormalInspector]
    public bool usedDoubleScore = false;
    [HideInNormalInspector]
    public bool scoreAdded;
    [HideInNormalInspector]
    public bool challangesShow = false;
    [HideInNormalInspector]
    public bool rewardScreenShown = false;

    [HideInNormalInspector]
    public bool launchedApp;
    [HideInNormalInspector]
    public bool clikedSocialButton;
    #endregion

    #region MonoBehaviour LifeCycle

    private void Awake()
    {
        The.gameLogic = this;
        Rennotra.Prefs.LoadGameSettings();

        BotBoat.usedSkins = new Queue<int>(4);
        BotBoat.usedSkins.Enqueue(-1);
        BotBoat.usedSkins.Enqueue(-1);
        BotBoat.usedSkins.Enqueue(-1);
        BotBoat.usedSkins.Enqueue(-1);

        Var.LoadData();
        if (Var.firstRunInSession)
            StartCoroutine(Var.GetRemoteSettings(Time.time));

        if (Var.hadSuccessfulLogin && !Var.loggedIn)
            SocialLogIn(false);

        Var.mysteryBoxCollected = false;

        BotBoat.difficultyLevel = 0;
        BotBoat.started = false;
    }

    private void Start()
    {
        if (!Var.tutorialCompleted)
            allCoinsCollected = false;

        int day = DateTime.Now.DayOfYear;
        if (Var.lastDay != day)
            NewDayDetected();
        if (!Var.firstRunInSession) // on a first run OfflineBonus.SetDaysInARow compares with it first
            Var.lastDay = day;

        Var.SaveData();
    }

    private void Update()
    {
        if (gameState == GameState.Racing || gameState == GameState.Gameplay)
        {
            var positions = new Dictionary<Pawn, float>();
            pawns.ForEach(p => positions.Add(p, p.transform.position.z));
            pawns = positions.OrderByDescending(pair => pair.Value).Select(p => p.Key).ToList();

            for (int i = 0; i < pawns.Count; i++)
                pawns[i].SetPosition(i + The.racingControl.racerCount - The.racingControl.racersSpawned + 1);
        }
    }

    private void OnApplicationPause()
    {
        if (clikedSocialButton)
        {
            clikedSocialButton = false;
            launchedApp = true;
        }

        if (MenuScreen.GetByName("IntegrationLoading").open)
            MenuScreen.GetByName("IntegrationLoading").Close(true);
    }

    public IEnumerator CheckApp(string webLink)
    {
        yield return new WaitForSeconds(0.5f);

        if (!The.gameLogic.launchedApp)
        {
            Application.OpenURL(webLink);
            The.gameLogic.launchedApp = false;
        }
    }
    #endregion

    public void GameOver(GameOverType type, float uiDelayTime = 0.3f)
    {
        bool useMaxBonus = true;
        Var.lastRaceWasLost = false;

        SecretMenu.StopFpsCount();

        switch (type)
        {
            case GameOverType.LoseRace:
                Var.lostRaceCount++;
                Var.lastRaceWasLost = true;
                break;
            case GameOverType.WinRace:
                useMaxBonus = false;
                break;
            // nothing happens (shouldnt use)
            case GameOverType.None:
                break;
            // nothing happens
            case GameOverType.Crash:
                break;
        }

        switch (The.world.currentlevel.type)
        {
            case LevelData.Type.Boss:
                if (useMaxBonus)
                {
                    Var.DecreaseBossLevel(1);
                }
                else
                {
                    // They won. increase their level
                    Var.IncreaseBossLevel(2);
                    Var.currentTokens++;
                }
                break;
            case LevelData.Type.Normal:
                break;
        }
        foreach (var item in The.player.transform.GetComponentsInChildren<Renderer>()) item.gameObject.layer = 9;
        The.gameLogic.gameState = GameState.GameOver;
        The.gameLogic.gameOverType = type;

        if (The.player.transform.position.z > Var.bestTravelDistance)
            Var.bestTravelDistance = The.player.transform.position.z;

        if (!scoreAdded)
        {
            bool lost = type == GameOverType.LoseRace;
            bool won = type == GameOverType.WinRace;

            if (lost || won)
                Var.scoreInRun += The.gameLogic.placeBonuses[Mathf.Min(The.player.racePosition, The.gameLogic.placeBonuses.Length) - 1] * Var.GetEarningsMultiplier(Var.earningLevel);

            Var.totalScore += Var.scoreInRun;
            scoreAdded = true;

            if (Var.tempSelectedShip == The.player.currentSkin.name)
            {
                if (The.player.currentSkin.HasPowers() && The.player.currentSkin.tryShip)
                {
                    Var.needsSpecialBoatPopup = true;
                    Var.triedShipName = The.player.currentSkin.name;
                }
                Var.tempSelectedShip = null;
                foreach (var ship in The.gameLogic.shipSkins)
                    ship.tryShip = false;
            }
            else
                if (lost || type == GameOverType.Crash)
                {
                    if (Var.tryBoatSpecialPopupPerDay < Var.tryBoatSpecialPopupMax)
                        if (Var.currentBoss == null && Var.startingLevel > 1) 
                        Var.needsSpecialBoatPopup = true;
                }
        }

        if (!HZIncentivizedAd.IsAvailable())
            HZIncentivizedAd.Fetch();

        if (!rewardScreenShown && Var.tutorialCompleted)
        {
            if (Var.mysteryBoxCollected || Var.currentBoss != null)
            {
                rewardScreenShown = true;
                LeanTween.delayedCall(uiDelayTime, () =>
                {
                    MenuScreen.Open(The.gameUI.rewardScreen);
                    The.gameUI.EnableInteractivity();
                });
            }
        }

        if (!challangesShow && Var.tutorialCompleted)
        {
            challangesShow = true;

            if (The.gameLogic.gameOverType == GameOverType.WinRace || The.gameLogic.gameOverType == GameOverType.LoseRace)
            {
                if (!Var.rateUsPopUpShown)
                    if (Var.startingLevel == Var.rateUsLevel)
                        Var.needsRateUsPopup = true;

                if (Var.currentBoss == null)
                {
                    Var.timesFinished++;
                }

                Var.timesFinishedTotal++;
            }

            if (The.player.racePosition == 1)
            {
                if (Var.currentBoss == null)
                {
                    Var.timesWon++;
                }

                Var.timesWonTotal++;
            }

            if (Var.currentBoss == null)
            {
                Var.coinsEarned += (int)Var.scoreInRun;
            }
            Var.coinsEarnedTotal += (int)Var.scoreInRun;

            int jumpCount = Var.jumps - Var.rampJumps;

            if (Var.currentBoss == null)
                Var.waveJumps += jumpCount;

            Var.waveJumpsTotal += jumpCount;

            The.challanges.CheckGameOverChallanges();

            if (!rewardScreenShown)
            {
                if (The.gameUI.missionScreen.AllMissionsComplete() || Var.currentBoss != null)
                {
                    //game over no missions
                    LeanTween.delayedCall(uiDelayTime, () =>
                    {
                        The.gameUI.gameOverScreen.ShowGameOver(The.gameLogic.gameOverType);
                    });
                }
                else
                {
                    //game over with missions
                    LeanTween.delayedCall(uiDelayTime, () =>
                    {
                        The.gameUI.ShowBackgroundFade(false);
                        MenuScreen.Open(The.gameUI.missionScreen);
                        The.gameUI.EnableInteractivity();
                    });
                }
            }
        }
        else
            if (!rewardScreenShown)
            {
                if (type == GameOverType.Crash)
                {
                    LeanTween.delayedCall(uiDelayTime + .25f, () => 
                    {
                        Audio.PlayClip(The.resources.sounds.perfectSound);
                    });
                }

                LeanTween.delayedCall(uiDelayTime, () =>
                    {
                        The.gameUI.gameOverScreen.ShowGameOver(The.gameLogic.gameOverType);
                    });
            }

        //This happens each game end
        Var.SaveData();
    }

    private void NewDayDetected()
    {
        Var.gemsForAdsToday = 0;
    }

    #region Google Play Games -> Leaderboard


    public static void ShowLeaderboard()
    {
        if (!Var.loggedIn)
        {
            SocialLogIn(true);
            return;
        }

        if (MenuScreen.GetByName("IntegrationLoading").open)
            MenuScreen.GetByName("IntegrationLoading").Close(true);


        ((PlayGamesPlatform)Social.Active).ShowLeaderboardUI(Var.leaderboardAndroid);
    }

    public static void ScheduleNotifiaction(string notificationText, float hoursDelay, Color color, string title = "")
    {
        AndroidNotifications.SendWithAppIcon(new TimeSpan((int)hoursDelay, (int)((hoursDelay % 1) * 60), 0), title, notificationText, color, NotificationIcon.Bell);
    }

    public static void ClearNotifications()
    {
        AndroidNotifications.CancelAll();
    }

    public static void OnAddScoreToLeaderborad(long score)
    {
        if (Var.loggedIn)
        {
            if (Social.localUser.authenticated)
            {
                string leaderBoardId = Var.leaderboardIOS;
#if UNITY_ANDROID
                leaderBoardId = Var.leaderboardAndroid;
#endif
                Social.ReportScore(score, leaderBoardId, success =>
                {
                    if (success)
                        Debug.Log("LEADERBOARD: successfully added score");
                    else
                        Debug.Log("LEADERBOARD: coouldnt add score");
                });
            }
        }
    }

    /// <summary>
    /// Social Login from Google Play
    /// </summary>
    public static bool SocialLogIn(bool openLeaderBoard = false)
    {
        Debug.Log("LEADERBOARD: starting to log in");

        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();

        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                if (openLeaderBoard)
                    if (!Var.loggedIn)
                    {
                        Var.loggedIn = true;
                        ShowLeaderboard();
                    }

                Var.loggedIn = true;
                Var.hadSuccessfulLogin = true;
                Var.SaveData();
                Debug.Log("LEADERBOARD: user logged in");
            }
            else
            {
                Var.loggedIn = false;
                Debug.Log("LEADERBOARD: login failed");
            }
        });

        return Var.loggedIn;
    }

    public void OnLogOut()
    {
        ((PlayGamesPlatform)Social.Active).SignOut();
    }

    #endregion

    //Ads

    public void GemsForAds()
    {
        The.gameUI.DisableInteractivity();
        Ads.ShowRewardedAd(AdType.GemsForAd);
    }

    public void GemsForAdsCallback()
    {
        Var.gemsForAdsToday++;
        if (The.gameLogic.gameState == GameState.GameOver || The.gameLogic.gameState == GameState.GameOverCoinsCollected)
        {
            The.gameUI.gameOverScreen.CollectScore(false);
            StartCoroutine(The.gameUI.CoinFlyEffect(The.gameUI.gameOverScreen.gemsForAdsGem.position, The.gameUI.secondaryCurrencyText.transform, false, 20, CurrencyType.Secondary));
        }
        else
        {
            if (StoreCard.currentOffer != null)
            {
                StartCoroutine(The.gameUI.CoinFlyEffect(StoreCard.currentOffer.position, The.gameUI.secondaryCurrencyText.transform, false, 20, CurrencyType.Secondary));
            }
            StoreCard.currentOffer = null;
        }
        Var.totalGems += Var.gemsForAd;
        LeanTween.delayedCall(.8f, () =>
        {
            LeanTween.value(gameObject, v =>
            {
                The.gameUI.secondaryCurrencyText.text = Rennotra.Math.Math.GetNumberWithSuffix(v, 2, false, Var.suffixSize);
            }
            , Var.totalGems - Var.gemsForAd, Var.totalGems, 1.2f)
              .setEaseOutQuad();
        });

        if (The.gameUI.storeMenu.open)
            The.gameUI.storeMenu.Refresh();

        Var.SaveData();
        The.gameUI.EnableInteractivity();
    }

    #region Facebook, Twitter and Instagram
    public void UseSocial(string webLink, string appLink, bool hasApp, Action<bool> callback)
    {
        if (coinsCollected)
        {
            return;
        }

        StartCoroutine(The.gameUI.TempDisableInteractivity(.25f));

        clikedSocialButton = true;
        Debug.LogError("MY_LOG: has app: " + hasApp.ToString());

        if (hasApp)
        {
            Application.OpenURL(appLink);
        }
        else
        {
            Application.OpenURL(webLink);   
        }

        LeanTween.delayedCall(.5f, () =>
        {
            if (launchedApp)
            {
                Var.SaveSocialFollow(webLink);
            }

            callback.Invoke(launchedApp);
            launchedApp = false;
        });
    }

    #endregion

    public void ShowGemOffer(int gemsNeeded)
    {

        OfferData suitableOffer = new OfferData();
        foreach (var offer in gemOffers)
        {
            suitableOffer = offer;
            if (offer.gems >= gemsNeeded)
                break;
        }

        // Get the menu we want to come back after purchase
        MenuScreen backMenu = MenuScreen.currentMenu;

        if (The.gameUI.shopMenu.open)
            backMenu = The.gameUI.shopMenu;
        else if (The.gameUI.storeMenu.open)
            backMenu = The.gameUI.storeMenu;
        else if (The.gameUI.gameOverScreen.open)
            backMenu = The.gameUI.gameOverScreen;
        else if (The.gameUI.mainScreen.open)
            backMenu = The.gameUI.mainScreen;
        else if (The.gameUI.specialBoatPopup.open)
            backMenu = The.gameUI.specialBoatPopup;

        MenuScreen.Open(The.gameUI.offerPopup);
        The.gameUI.offerPopup.previousMenu = backMenu;

        The.gameUI.offerPopup.Setup(CurrencyType.Secondary, suitableOffer.gems, 0, suitableOffer.purchaseIdAndroid);
    }

    public ShipSkin GetSkinByName(string skinName)
    {
        if (string.IsNullOrEmpty(skinName))
            return null;

        string finder = skinName.ToLower();
        foreach (var skin in shipSkins)
            if (skin.name.ToLower() == finder)
                return skin;

        return null;
    }

    public void BuySkin(ShipSkin targetSkin, bool boughtForGems = true)
    {
        if (Var.tutorialCompleted && targetSkin != null)
        {
            Audio.PlayClip(The.resources.sounds.shopBuySkin);
            Vibration.Notification(IosTapticFeedback.NotificationFeedback.Success);
        }
        if (boughtForGems)
        {
            Var.totalGems -= targetSkin.price;
            The.gameUI.RefreshCurrency();
        }
        The.gameUI.Refresh();

        UnlockSkin(targetSkin);

        ShopMenu shopMenu = The.gameUI.shopMenu;
        if (shopMenu.open && shopMenu.infoPage.activeSelf)
        {
            if (shopMenu.currentSkin && shopMenu.bigSkinCard.skin == shopMenu.currentSkin)
            {
                shopMenu.bigSkinCard.Unlock();
                shopMenu.useButton.SetType(UseSkinButtonType.Play);
                shopMenu.tryButton.gameObject.SetActive(false);
            }
        }
    }

    public void UnlockSkin(ShipSkin targetSkin)
    {
        if (targetSkin != null && !Var.boughtShips.Contains(targetSkin.name))
        {
            Var.boughtShips.Add(targetSkin.name);

            AnalyticsEvent.ItemAcquired(AcquisitionType.Soft, targetSkin.shipTitle, 1, targetSkin.name);
        }

        Var.SaveShopData();
        if (The.gameUI.shopMenu.open)
            The.gameUI.shopMenu.RefreshAllCards();

        The.gameUI.UpdateOfflineCoinsPerH();
    }

    public void TryBoat(ShipSkin targetSkin)
    {
        The.gameUI.shopMenu.currentSkin = targetSkin;
        trySkin = targetSkin.name;
        Ads.ShowRewardedAd(AdType.TryBoat);
    }

    public void SelectBoatToPlay(ShipSkin targetSkin)
    {
        SwitchSkin(targetSkin);
        if (Var.currentBoss)
        {
            The.gameUI.inGameScreen.OpenBossRaceScreen();
        }
        else
        {
            MenuScreen.Open(The.gameUI.mainScreen);
        }

        Vibration.Impact(IosTapticFeedback.ImpactFeedback.Light);
        Var.tempSelectedShip = null;
        if (Var.boughtShips.Contains(targetSkin.name))
            Var.selectedShipName = targetSkin.name;
        else Var.tempSelectedShip = targetSkin.name;
        Var.SaveData();
    }

    public void SwitchSkin(ShipSkin newSkin)
    {
        The.player.SetSkin(newSkin);

        if (newSkin.GetSpecificPower(BoatPower.Type.MoreLuckyFind) != null)
            Var.mysteryBoxRun = Var.mysteryBoxPowerChance >= UnityEngine.Random.value*100f;

        Vector3 playerPos = The.player.transform.position;
        playerPos.y = 2f;
        The.player.transform.position = playerPos;

        The.player.currentSkin.animator.SetTrigger("Appear");
    }

    public static bool CheckInternetConnection()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public ShipSkin GetTryBoat()
    {
        List<ShipSkin> skinsWithPower = new List<ShipSkin>();
        foreach (var item in shipSkins)
            if (item.HasPowers() && item.canTry && item.name != The.player.currentSkin.name)
                skinsWithPower.Add(item);

        int[] indList = new int[skinsWithPower.Count];
        for (int i = 0; i < indList.Length; i++)
            indList[i] = i;

        int n = indList.Length;
        while (n > 1)
        {
            n--;
            int k = UnityEngine.Random.Range(0, n + 1);
            int value = indList[k];
            indList[k] = indList[n];
            indList[n] = value;
        }

        for (int i = 0; i < indList.Length; i++)
        {
            ShipSkin randomTryShip = skinsWithPower[indList[i]];
            if (!Var.boughtShips.Contains(randomTryShip.name) && randomTryShip.challengeType != ChallengeType.Facebook && randomTryShip.challengeType != ChallengeType.Twitter && randomTryShip.challengeType != ChallengeType.Instagram)
                return randomTryShip;
        }

        return null;
    }

    public List<ShipSkin> GetTriableBoats(bool shuffle = false)
    {
        List<ShipSkin> skinsWithPower = new List<ShipSkin>();
        foreach (var item in shipSkins)
            if (item.HasPowers() && item.canTry && item.name != The.player.currentSkin.name)
                skinsWithPower.Add(item);

        int[] indList = new int[skinsWithPower.Count];
        for (int i = 0; i < indList.Length; i++)
            indList[i] = i;

        int n = indList.Length;
        while (n > 1)
        {
            n--;
            int k = UnityEngine.Random.Range(0, n + 1);
            int value = indList[k];
            indList[k] = indList[n];
            indList[n] = value;
        }

        List<ShipSkin> result = new List<ShipSkin>();
        for (int i = 0; i < indList.Length; i++)
        {
            ShipSkin item = skinsWithPower[indList[i]];
            if (!Var.boughtShips.Contains(item.name) && item.challengeType != ChallengeType.Facebook && item.challengeType != ChallengeType.Twitter && item.challengeType != ChallengeType.Instagram)
                result.Add(item);
        }

        if (shuffle)
            return result.OrderBy(a => Guid.NewGuid()).ToList();

        return result;
    }
}
