using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Analytics;
using Analytics = UnityEngine.Analytics.Analytics;
using Rennotra.Math;
using System;
using Localization;

// Gameover screen logic and animations.
public class GameOverScreen : MenuScreen {

	#region Variables

	//---------------------------------------------
	// Section 0.	Public variables
	//---------------------------------------------

	[Header ("Game Over")]
	public RectTransform ketchappSquarePoint;

	public RectTransform contents;
	public VerticalLayoutGroup collectButtons;
	public Animator cupAnimator;
	public Transform cupCenter;

	[Header ("Description")]
	public GameObject crashedHolder;
	public GameObject placeHolder;
	public GameObject firstPlaceHolder;
	public GameObject tutorialHolder;
	public Text simplePlaceDescWinToAdvance;
	public Text simplePlaceDescMoreFlips;
	public Text dragCrashDesc;
	public Text avoidCrashDesc;
	public Text releaseCrashDesc;

	[Header ("Big Buttons")]
	public Button pointsButton;
	public Button removeAdsButton;
	public Button doubleButton;
	public Button buyBoatButton;
	public Button tryBoatButton;
	public Button gemsForAdsButton;
	public GameObject removeAdsShine;
	public GameObject removeAdsPurchased;

	public Transform gemsForAdsGem;
	public Text gemsForAdText;

	public Transform tryButtonGraphicsHolder;
	public Text tryBoatName;

	public Transform buyButtonGraphicsHolder;
	public Text buyCost;
	public Text buyBoatName;
	public GameObject buyDiamondIcon;
	public GameObject buyBoatShine;

	public GameObject doubleShine;
	public Image doubleCoinIcon;
	public GameObject doubleButtonShine;

	[Header ("Small Buttons")]
	public Button beaderboardsButton;
	public Button socialButton;
	public Button twitterButton;
	public Image socialButtonIcon;

	[Header ("Other")]
	public Text distanceText;
	public Text totalScoreText;
	public Text doubleText;
	public Transform coinStart;
	public Transform doubleCoinStart;

	public float collectTutorialOffset, tutorialOffset = -270;

	public GameObject earningsHolder;
	public GameObject smallButtonHolder;

	private ShipSkin skinToBuy;

	[HideInNormalInspector]
	public bool ketchappSquareActive;

	private static float lastInterstitialTime = -1000;

	#endregion

	#region Methods

	//----------------------------------------------
	// Section 1.	Public methods
	//----------------------------------------------

	// Shows the game over screen upon player death or win.
	public void ShowGameOver(GameOverType type, bool showInt = true)
	{
		// A game over already shown is not counted again (a double tap, a late interstitial).
		if(open) return;

		bool showBuyBoatButton = false;
		bool showAd = false;
		if(showInt)
		{
			The.gameUI.tutorialUI.SetActive(false);

			if(Var.tutorialCompleted)
			{
				//Create new incoming interstitial
				float normalisedDist = (The.player.transform.position.z - Var.levelDistanceStart) / Var.levelCompleteDistance;

				int gainAmount = Var.interstitialGain0to20;
				if(normalisedDist < 0.2f)
					gainAmount = Var.interstitialGain0to20;
				else if(normalisedDist < 0.4f)
					gainAmount = Var.intersitialGain20to40;
				else if(normalisedDist < 0.6f)
					gainAmount = Var.interstitialGain40to60;
				else if(normalisedDist < 0.8f)
					gainAmount = Var.interstitialGain60to80;
				else if(normalisedDist < 1f)
					gainAmount = Var.interstitialGain80to100;
				else if(The.gameLogic.gameOverType == GameOverType.LoseRace ||
						The.gameLogic.gameOverType == GameOverType.WinRace)
					gainAmount = Var.interstitialGain100;

				Var.interstitialCount += gainAmount;
			}        


			if(!Cheats.noAds && Var.adsEnabled && Var.bestDistance >= 35)
			{
				showAd = Heyzap.HZInterstitialAd.IsAvailable();
				if(!showAd)
					Heyzap.HZInterstitialAd.Fetch();
			}

			bool willShowFrequencyAllows = lastInterstitialTime + Var.interstitialTimeFrequency <= Time.time;

			if(GameLogic.CheckInternetConnection() && !Cheats.noAds && Var.adsEnabled && showAd &&
				(Var.interstitialCount >= Var.interstitialFrequency || (The.gameLogic.gameOverType == GameOverType.WinRace && !The.gameLogic.usedDoubleScore)) &&
				!The.gameLogic.interstitialShown && Var.bestDistance >= 35 && !Var.needsRateUsPopup
				&& willShowFrequencyAllows)
			{
				lastInterstitialTime = Time.time;
				Var.interstitialCount = 0;
				The.gameLogic.interstitialShown = true;
				Ads.waititngForAd = true;
				Heyzap.HZInterstitialAd.Show();
				
				LeanTween.delayedCall(3, () => { 
					if(Ads.waititngForAd) 
					{
						ShowGameOver(The.gameLogic.gameOverType, true); 
					}
				}).setUseEstimatedTime(true);
				return;
			}
		}

		if(Var.currentBoss != null)
		{
			MenuScreen.Open(The.gameUI.bossRaceScreen);
			The.gameUI.bossRaceScreen.Refresh(true);
			return;
		}

		removeAdsPurchased.SetActive(!Var.adsEnabled);

		// hide direction indicator on eventual win
		if(The.player.racePosition == 1)
		{
			The.player.ToggleRewardObject(false);
		}


		//show ad
		{
			Var.ketchappSquareWaits ++;

			if(!Cheats.noAds && Var.adsEnabled && Var.ketchappSquareWaits >= Var.ketchappSquareWaitTime)
			{
				KetchappSquareShow();
			}		
		}
		The.gameUI.UnhideCurrency();

		if(type != GameOverType.Crash)
			Vibration.Notification(IosTapticFeedback.NotificationFeedback.Success);

		if(The.player.totalFlipCount > Var.bestFlipsInRun)
			Var.bestFlipsInRun = The.player.totalFlipCount;

		if(Var.scoreInRun > Var.bestEndOfRunScore)
			Var.bestEndOfRunScore = Var.scoreInRun; 

		// fade out engine sound
		{
			var eng = The.player.engineGameSound;
			LeanTween.value(gameObject,(float val)=>{
				eng.volume = val;
			}, eng.volume,0,1).setEaseInQuad();
		}
		Var.bestDistance = System.Math.Max(Var.bestDistance, The.player.distance); 

		Var.bestRacePosition = Mathf.Min(Var.bestRacePosition, The.player.racePosition);

		//Open up 
		distanceText.text = The.gameUI.placeTexts[The.player.racePosition];
		Open(true, true);
		Var.currentBoss = null;

		The.gameUI.EnableInteractivity();

		showAd = Heyzap.HZIncentivizedAd.IsAvailable() || Application.isEditor;

		if(Var.tutorialCompleted)
		{

			float normalisedDist = Mathf.Clamp01((The.player.transform.position.z - Var.levelDistanceStart) / Var.levelCompleteDistance);

			//For win conditions we play a coin earning animation
			if(!Var.adsEnabled || !showAd || Var.startingLevel < 3 || normalisedDist < 0.2f)
				showBuyBoatButton = true;
			anim.SetBool("Instant",showBuyBoatButton);
		}
		else
			anim.SetBool("Instant",true);

		anim.SetBool("FirstPlace", type == GameOverType.WinRace);
		anim.SetTrigger("Open");

        

		The.gameUI.UnhideProgressBar();

		totalScoreText.text = Rennotra.Math.Math.GetNumberWithSuffix(Var.scoreInRun, 2, false, Var.suffixSize, false, RoundingType.Default);

		SetTotalScoreText(Var.scoreInRun);

		if(type == GameOverType.LoseRace || type == GameOverType.WinRace)
			StartCoroutine(GameOverCoinCountSequence(type));

		string scoreText;
		scoreText = Rennotra.Math.Math.GetNumberWithSuffix(GetDoubleScoreAmount(), 2, false, Var.suffixSize, false, RoundingType.Default);
		doubleText.text = Localization.LocalizationManager.Instance.GetLocalizedValue("get", scoreText).ToUpper();        

		The.player.GameOver();

		Button.ButtonClickedEvent bc = socialButton.onClick;

		//Reset some stuff
		crashedHolder.SetActive(false);
	    placeHolder.SetActive(false);
	    firstPlaceHolder.SetActive(false);
	    tutorialHolder.SetActive(false);

		switch(type)
		{
			case GameOverType.Crash:
				RandomChooseSocialButton();

				crashedHolder.SetActive(true);
				AnalyticsEvent.LevelFail(Var.startingLevel);

				switch(The.gameLogic.initialCrashType)
				{
					case Pawn.SpecificCrashType.None:
						break;
					case Pawn.SpecificCrashType.SolidCrash:
						dragCrashDesc.gameObject.SetActive(true);
						releaseCrashDesc.gameObject.SetActive(false);
						avoidCrashDesc.gameObject.SetActive(false);
						break;
					case Pawn.SpecificCrashType.ObstacleCrash:
						releaseCrashDesc.gameObject.SetActive(true);
						dragCrashDesc.gameObject.SetActive(false);
						avoidCrashDesc.gameObject.SetActive(false);
						break;
					case Pawn.SpecificCrashType.Sinking:
						releaseCrashDesc.gameObject.SetActive(true);
						dragCrashDesc.gameObject.SetActive(false);
						avoidCrashDesc.gameObject.SetActive(false);
						break;
				}

				break;
			case GameOverType.LoseRace:
				RandomChooseSocialButton();

				placeHolder.SetActive(true);
				AnalyticsEvent.LevelComplete(Var.startingLevel);

				if(Rennotra.Math.Math.IsEven(Var.lostRaceCount)) //flipping
				{
					simplePlaceDescMoreFlips.gameObject.SetActive(true);
					simplePlaceDescWinToAdvance.gameObject.SetActive(false);
				}
				else
				{
					simplePlaceDescWinToAdvance.gameObject.SetActive(true);
					simplePlaceDescMoreFlips.gameObject.SetActive(false);
				}
				break;
			case GameOverType.WinRace:
				LeanTween.delayedCall(0.5f, () => { The.gameCamera.FinishlineEffects(); });

				AnalyticsEvent.LevelUp(Var.startingLevel);
				AnalyticsEvent.LevelComplete(Var.startingLevel);
				GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "Track completed", Var.startingLevel);

				Var.startingLevel++;

				Var.bestRacePosition = 1000;
				Var.bestTravelDistance = 0;
				Var.timesUpgradedInLevel = 0;


				firstPlaceHolder.SetActive(true);
				socialButtonIcon.sprite = The.resources.sprites.rateIcon;

				bc.AddListener(()=>{
					The.gameUI.RateButton();
				});

				if(Var.hadSuccessfulLogin)
					GameLogic.OnAddScoreToLeaderborad(Var.startingLevel);

				Debug.Log ("Race won!");
				break;
			
			case GameOverType.None:
				break;
		}

		doubleButton.gameObject.SetActive(false);
		removeAdsButton.gameObject.SetActive(false);
		buyBoatButton.gameObject.SetActive(false);
		tryBoatButton.gameObject.SetActive(false);
		gemsForAdsButton.gameObject.SetActive(false);

		if(Var.tutorialCompleted)
		{
			skinToBuy = GetAffordableBoat();
			var skinToTry = The.gameLogic.GetTryBoat();

			if(Var.adsEnabled && (UnityEngine.Random.value < Var.AdRule_removeAdsPercentage))
			{
				removeAdsButton.gameObject.SetActive(true);
			}
			else if(showAd && skinToTry != null && UnityEngine.Random.value < Var.AdRule_tryBoatPercentage)
			{
				SetupTryBoatButton(skinToTry);
			}
			else if(UnityEngine.Random.value < Var.AdRule_boatsForGemsPercentage && skinToBuy != null)
			{
				SetupBuyBoatButton(skinToBuy);
			}
			else if(showAd && Var.gemsForAdsToday < Var.gemsForAdsDayMax)
			{
				gemsForAdText.text = "+" + Var.gemsForAd + " " + (LocalizationManager.Instance? LocalizationManager.Instance.GetLocalizedValue("gems") : "Gems");
				gemsForAdsButton.gameObject.SetActive(true);
			}
			else if(skinToBuy != null)
			{
				SetupBuyBoatButton(skinToBuy);
			}
			else if(Var.adsEnabled)
			{
				removeAdsButton.gameObject.SetActive(true);
			}
		}	
		else
		{
			placeHolder.SetActive(false);
			firstPlaceHolder.SetActive(false);
			tutorialHolder.SetActive(true);

            
			AnalyticsEvent.TutorialComplete();

			doubleButton.gameObject.SetActive(false);
			smallButtonHolder.SetActive(false);
			contents.anchoredPosition = new Vector2(0,tutorialOffset);
			collectButtons.childAlignment = TextAnchor.UpperCenter;

			Var.tutorialCompleted = true;

			Challenges.ResetChallenges();
		}

		Var.SaveData();
	}

	// Called when collecting points without gaining double score.
	public void CollectScore(bool isDouble)
	{
		if(The.gameLogic.coinsCollected) return;

		StartCoroutine(The.gameUI.TempDisableInteractivity(0.25f));

		if(Var.scoreInRun < 1)
		{
			The.gameUI.ResetGame();
		}

		The.gameUI.ClickFeedback();

		The.gameLogic.coinsCollected = true;

		if(doubleButton.interactable)
		{
			SpriteState ss = doubleButton.spriteState;
			ss.disabledSprite = null;
			doubleButton.spriteState = ss;
		}
		{
			SpriteState ss = removeAdsButton.spriteState;
			ss.disabledSprite = null;
			removeAdsButton.spriteState = ss;
		}
		
		doubleButton.interactable = false;
		pointsButton.interactable = false;
		removeAdsButton.interactable = false;

		doubleShine.SetActive(false);
		removeAdsShine.SetActive(false);

		Vector3 startPos = coinStart.position;

		if(isDouble)
			startPos = doubleCoinStart.position;

		//Coin counting sequence
		LeanTween.value(
			gameObject, 
			(float val) => { 
				totalScoreText.text = Rennotra.Math.Math.GetNumberWithSuffix(val, 2, false, Var.suffixSize, false, RoundingType.Down);
			}, 
			(float)Var.scoreInRun, 
			0,
			1.2f
		).setEaseOutQuad();

		The.gameLogic.scoreGained = Var.scoreInRun;

		//Spawn particles and fly and them at the end
		StartCoroutine(The.gameUI.CoinFlyEffect(startPos, The.gameUI.primaryCurencyImage.transform, true,
			(int)Mathf.Min(30, (float)Var.scoreInRun), CurrencyType.Primary));

		The.gameUI.DisableInteractivity();
	}

	public void CollectDoubleScore()
	{
		Var.totalScore += GetDoubleScoreAmount() - Var.scoreInRun;
		Var.scoreInRun = GetDoubleScoreAmount();

		//Analytics
		Analytics.CustomEvent("doubleUp_complete", new System.Collections.Generic.Dictionary<string, object>(){
			{"currency", "coins"}
		});

		CollectScore(true);
		The.gameLogic.usedDoubleScore = true;
	}

	private float GetDoubleScoreAmount()
	{
		return Mathf.Max(50 * Var.GetEarningsMultiplier(Var.earningLevel), Mathf.Round((float)Var.scoreInRun) * 2f);
	}

	private void SetTotalScoreText(double value)
	{
		totalScoreText.text = Rennotra.Math.Math.GetNumberWithSuffix(
			value, 
			2, 
			false, 
			Var.suffixSize,
			false, 
			RoundingType.Default
        );
	}

	private void RandomChooseSocialButton()
	{
		Button.ButtonClickedEvent bc = socialButton.onClick;

		if(UnityEngine.Random.value > 0.5f)
		{
			socialButtonIcon.sprite = The.resources.sprites.facebookIcon;

			bc.AddListener(()=>{
				FacebookButton();
			});
		}
		else
		{
			socialButtonIcon.sprite = The.resources.sprites.instagramIcon;

			bc.AddListener(()=>{
				InstagramButton();
			});
		}

	}

	#endregion
	#region Button Events

	//---------------------------------------------
	// Section 2.	Game over button events
	//---------------------------------------------

	// Call this when collecting points without gaining double score.
	public void CollectScoreButton()
	{
		The.gameUI.ClickFeedback();
		if(The.gameLogic.coinsCollected) return;

		CollectScore(false);
	}

	// Call this when collecting points with gaining double score.
	public void CollectDoubleScoreButton()
	{
		The.gameUI.ClickFeedback();

		if(The.gameLogic.coinsCollected || !The.gameLogic.canCollectCoins) return;

		The.gameLogic.canCollectCoins = false;

		LeanTween.delayedCall(1, () => {
			The.gameLogic.canCollectCoins = true;
		}).setUseEstimatedTime(true);

#if !FORCE_ADS_OFF
		if(Cheats.noAds == false)
		{
			Ads.ShowRewardedAd(AdType.DoublePoints);
		}
		else
		{
			CollectDoubleScore();
		}
#else
		CollectDoubleScore();
#endif

		The.gameUI.DisableInteractivity();
	}

	// Call this when buying the removal of ads.
	public void RemoveAdsButton()
	{
		The.gameUI.ClickFeedback();
		if(The.gameLogic.coinsCollected) return;

		The.purchaser.BuyRemoveAds();
	}

	public void TryBoatButton()
	{
		The.gameUI.ClickFeedback();
		if(The.gameLogic.coinsCollected) return;

		Ads.ShowRewardedAd(AdType.TryBoat);
	}

	public void BuyBoatButton()
	{
		The.gameUI.ClickFeedback();
		if(The.gameLogic.coinsCollected) return;

		The.gameUI.specialBoatPopup.shipSkin.skin = skinToBuy;

		anim.ResetTrigger("Open");
		anim.SetBool("FirstPlace", false);
		anim.SetTrigger("Hide");

		var tryBoat = The.gameUI.specialBoatPopup.tryBoat;
		The.gameUI.specialBoatPopup.tryBoat = false;

		MenuScreen.Open(The.gameUI.specialBoatPopup);

		The.gameUI.specialBoatPopup.tryBoat = tryBoat;

		if(ketchappSquareActive)
		{
			Ketchapp.KetchappPromo.RemoveSquare();
		}
	}

	public void GemsForAdsButton()
	{
		The.gameUI.ClickFeedback();
		if(The.gameLogic.coinsCollected) return;

		The.gameLogic.GemsForAds();
	}
		
	// Instagram button pushed in game over screen.
	public void InstagramButton()
	{
		The.gameUI.ClickFeedback();
		if(The.gameLogic.coinsCollected) return;

		The.gameUI.skinToUnlock = The.gameLogic.instagramSkin;
		The.gameLogic.UseSocial(Var.instagramWebLink, Var.instagramAppLink, MobileUtility.CheckInstagram(), The.gameUI.UnlockSkinSocial);

		AnalyticsEvent.SocialShare(UnityEngine.Analytics.ShareType.None, SocialNetwork.Instagram);
	}

	// Facebook button pushed in game over screen.
	public void FacebookButton()
	{
		The.gameUI.ClickFeedback();
		if(The.gameLogic.coinsCollected) return;

		AnalyticsEvent.SocialShare(UnityEngine.Analytics.ShareType.None, SocialNetwork.Facebook);
		The.gameUI.skinToUnlock = The.gameLogic.facebookSkin;
		The.gameLogic.UseSocial(Var.facebookWebLink, Var.facebookAppLinkAndroid, false, The.gameUI.UnlockSkinSocial);
	}

	// Twitter button pushed in game over screen.
	public void TwitterButton()
	{
		The.gameUI.ClickFeedback();
		if(The.gameLogic.coinsCollected) return;

		AnalyticsEvent.SocialShare(UnityEngine.Analytics.ShareType.None, SocialNetwork.Twitter);
		The.gameUI.skinToUnlock = The.gameLogic.twitterSkin;
		The.gameLogic.UseSocial(Var.twitterWebLink, Var.twitterAppLink, MobileUtility.CheckTwitter(), The.gameUI.UnlockSkinSocial);
	}

	// Leaderboard button pushed in game over screen.
	public void LeaderboardButton()
	{
		The.gameUI.ClickFeedback();
		if(The.gameLogic.coinsCollected) return;

		GameLogic.ShowLeaderboard();
	}

	private void SetupBuyBoatButton(ShipSkin skinToBuy)
	{
		buyBoatButton.gameObject.SetActive(true);
		buyBoatName.text = skinToBuy.shipTitle;

		if(skinToBuy.buyForRealCurrency)
		{
			string price = "";
#if UNITY_ANDROID
			price = The.purchaser.GetPrice(skinToBuy.androidPurchaseString);
#elif UNITY_IOS
			 price = The.purchaser.GetPrice(skinToBuy.iosPurchaseString);

#endif

			if(price == null || price.Trim() == "")
		 		price = LocalizationManager.Instance? LocalizationManager.Instance.GetLocalizedValue("buy") : "No Localization Manager";

		 	buyCost.text = price;

		 	buyDiamondIcon.SetActive(false);
		}
		else
		{
			buyCost.text = skinToBuy.price.ToString();
			buyDiamondIcon.SetActive(true);
		}

		var instance = InstantiateBoatOnButton(skinToBuy, buyButtonGraphicsHolder);
        buyBoatShine.transform.position = instance.GetComponent<ShipSkin>().graphicsCenter.position;
       
    }

	private void SetupTryBoatButton(ShipSkin skinToTry)
	{
		The.gameLogic.trySkin = skinToTry.name;
		tryBoatButton.gameObject.SetActive(true);
		string loc = LocalizationManager.Instance? LocalizationManager.Instance.GetLocalizedValue("try") : "No Localization Manager";
		tryBoatName.text = loc + " " + skinToTry.shipTitle;
		InstantiateBoatOnButton(skinToTry, tryButtonGraphicsHolder);
	}

	private Transform InstantiateBoatOnButton(ShipSkin skin,Transform parent)
	{
		foreach(Transform child in parent)
		{
			GameObject.Destroy(child.gameObject);
		}
		
		//Instantiate new one
		var ins = Instantiate(skin,parent).transform;
        ins.localPosition = skin.uiOffset;
        ins.localRotation = Quaternion.identity;
        ins.localScale = Vector3.one * skin.uiScale;

        //Set necessary values
        foreach(Transform ch in ins.GetComponentsInChildren<Transform>(true))
        {
			ch.gameObject.layer = 5;
        }
		foreach(MeshRenderer rend in ins.GetComponentsInChildren<MeshRenderer>(true))
        {
			foreach(Material mat in rend.materials)
			{
				mat.shader = The.resources.shaders.standardOpaque;
				mat.SetFloat("_Curve", 0);
			}
        }
		
		return ins;
	}

	//Game over animation sequence
	private IEnumerator GameOverCoinCountSequence(GameOverType type)
	{
		float t = 0;
		double val = 0;
		
		yield return new WaitForSecondsRealtime(0.25f);

		cupAnimator.SetTrigger("Pour");
		SetTotalScoreText(val);

		yield return new WaitForSecondsRealtime(0.2f);

		if(type == GameOverType.WinRace && Var.startingLevel > 1)
		{
			StartCoroutine(GameOverCoinPouringSequence());
		}

		yield return new WaitForSecondsRealtime(0.2f);

		while(t < 1)
		{
			t += Time.unscaledDeltaTime / 0.50f;
			val = Mathf.Lerp(0, (float)Var.scoreInRun, t);

			SetTotalScoreText(val);

			yield return null;
		}

		cupAnimator.SetTrigger("StopPouring");
	}

	private IEnumerator GameOverCoinPouringSequence()
	{
		float t = 0;
	
		while(t < 1)
		{
			var particle = The.gameUI.CreateCurrencyParticle(cupCenter.position, totalScoreText.transform, CurrencyType.Primary);
			particle.pauseBeforeMovement = false;
			particle.targetSpeed = 3;
			particle.velocity = new Vector3(UnityEngine.Random.Range(1,6),-3,0);

			t += Time.unscaledDeltaTime / 0.10f;
			yield return new WaitForSecondsRealtime(0.05f);
		}
	
	}

	private ShipSkin GetAffordableBoat()
	{
		//Get an array of indices
		int[] arr = new int[The.gameLogic.shipSkins.Length];

		for(int i = 0; i < arr.Length; i++)
			arr[i] = i;

		//Shuffle them
		int n = arr.Length;  
		while (n > 1) 
		{  
			n--;  
			int k = UnityEngine.Random.Range(0, n + 1);  
			int temp = arr[k];  
			arr[k] = arr[n];  
			arr[n] = temp;  
		}

		//Loop and choose the first one that can be afforded
		for(int i = 0; i < arr.Length; i++)
		{
			var skinToCheck = The.gameLogic.shipSkins[arr[i]];
			if(	!Var.boughtShips.Contains(skinToCheck.name) && 
				Var.totalGems >= skinToCheck.price &&
				!skinToCheck.buyForRealCurrency &&
				skinToCheck.challengeType != ChallengeType.Facebook &&
				skinToCheck.challengeType != ChallengeType.Twitter &&
				skinToCheck.challengeType != ChallengeType.Instagram &&
				!skinToCheck.isSecret &&
				skinToCheck.type != ShipSkin.Type.Boss
			)
			{
				return skinToCheck;
			}
		}

		//At this point none is available
		return null;
	}

	public void KetchappSquareShow () {
	}
	#endregion

}
