/*
 * Drives the game's user interface from one scene object. Awake registers it as The.gameUI, looks
 * up the named menu screens it needs, and loads or migrates shop data. Start builds the place
 * labels, rolls the mystery-box run, starts ads, and picks which popup or screen opens first. Each
 * frame, Update moves the distance bar, keeps the in-game screen open during play, and shows or
 * hides the background fade. StartGame begins a run; ResetGame either shows queued boat unlocks or
 * fades out and reloads the Game scene. Visibility flags keep animator triggers from repeating,
 * and the debug sliders write static tuning values.
 */
using System.Collections;
using System.Collections.Generic;
using GameAnalyticsSDK;
using Ketchapp;
using Localization;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Rennotra.Math;
using Heyzap;

public class GuiControl : MonoBehaviour
{
	public Canvas mainCanvas;

	public Animator backgroundFadeAnimator;

	public Camera UICamera;

	public GameObject interactivityBlocker;

	public GameObject playButton;

	/// <summary>
	/// Mirror the state last requested from the currency, progress bar and background fade
	/// animators, so the Hide and Unhide methods fire a trigger only when the state actually
	/// changes.
	/// </summary>
	bool currencyVisible       = true;
	bool progressBarVisible    = true;
	bool backgroundFadeVisible;

	//
	// Currency
	//

	[Header("Currency")]
	public Sprite activeCoinSprite;

	public Sprite inactiveCoinSprite;

	public Sprite activeGemSprite;

	public Sprite inactiveGemSprite;

	public Sprite gasCanSprite;

	public Animator currencyAnimator;

	public Animator primaryCurrencyAnimator;

	public Animator secondaryCurrencyAnimator;

	public Text primaryCurrencyText;

	public Text secondaryCurrencyText;

	public CurrencyParticle currencyParticle;

	public Image primaryCurencyImage;

	public Image SecondaryCurrencyImage;

	//
	// Loading screen
	//

	[Header("Loading Screen")]
	public GameObject loadingScreen;

	public RectTransform loadingBar;

	[HideInNormalInspector]
	public Dictionary<int, string> placeTexts = new Dictionary<int, string>();

	/// <summary>
	/// Id of the pending LeanTween auto-close call from ShowBlocker, so a newer blocker can cancel
	/// the older timer; -1 until the first blocker is shown.
	/// </summary>
	int popupID = -1;

	/// <summary>
	/// True while the loading coroutine runs; StartGame refuses to begin a run until it clears.
	/// </summary>
	internal bool loadingScreenEnabled;

	//
	// Other
	//

	[Header("Other")]
	public RectTransform ketchappSquarePoint;

	public Transform challangeCompleteShipPos;

	//
	// In Game
	//

	[Header("In Game")]
	public GameObject topPanel;

	public Animator progressBarAnimator;

	public Animator fadeAnimator;

	public Image fadeImage;

	public Text offlineCoinsPerH;

	public Text stageText;

	public GameObject bossStageText;

	//
	// Tutorial
	//

	[Header("Tutorial")]
	public GameObject tutorialUI;

	//
	// Distance Bar
	//
	[Header("Distance Bar")]
	public RectTransform distanceFillArea;

	public RectTransform distanceSlider;

	public RectTransform bestPositionRect;

	//
	// Integrations
	//
	[Header("Integrations")]
	public Text integrationBlockerText;

	public GameObject ketchappFade;

	public Text errorText;

	//
	// Debug menu
	//

	[Header("Debug menu")]
	public GameObject debugConsole;

	public GameObject debugMenu;

	public Text debugConsloeText;

	/// <summary>
	/// Static, so it survives the scene reload in ResetGame: the console text is copied here before
	/// the reload and restored in Start.
	/// </summary>
	static string debugText = "Debug console";

	public Text debugSensitivityText;

	public Slider debugSensitivitySlider;

	public Text debugMaxAngleText;

	public Slider debugMaxAngleSlider;

	public Text debugAirSensitivityText;

	public Slider debugAirSensitivitySlider;

	public Text debugDragText;

	public Slider debugDragSlider;

	public Text debugSpeedMultiplierText;

	public Slider debugSpeedMultiplierSlider;

	public Text debugminSpeedText;

	public Slider debugMinSpeedSlider;

	public Text debugAccelerationText;

	public Slider debugAccelerationSlider;

	public Text debugBoostText;

	public Slider debugBoostSlider;

	public Text debugTutorialSlowdownText;

	public Slider debugTutorialSlowdownSlider;

	public Text debugJumpMultiplierText;

	public Slider debugJumpMultiplierSlider;

	public Toggle disableAdsToggle;

	public Image gdprState;

	public ShipSkin testSkin;

	string socialWebLink = "";
	string socialAppLink = "";

	/// <summary>
	/// Last seen race position; Update compares against it so the position text is rebuilt only
	/// when the place changes.
	/// </summary>
	int prevPlayerPosition;
	/// <summary>
	/// Primary currency at the previous Refresh; a higher current total makes Refresh flash the
	/// counter. It starts at 0, so the first Refresh flashes whenever any coins are held.
	/// </summary>
	double oldScore;

	internal bool fading;

	internal ShopMenu shopMenu;
	internal StoreScreen storeMenu;
	internal MissionScreen missionScreen;
	internal RewardScreen rewardScreen;
	internal OptionsMenu optionsMenu;
	internal MenuScreen chellangeCompletePopup;
	internal DuckyPopup specialBoatPopup;
	internal MainMenu mainScreen;
	internal BossRaceScreen bossRaceScreen;
	internal InGameScreen inGameScreen;
	internal GameOverScreen gameOverScreen;
	internal OfferPopup offerPopup;

	/// <summary>
	/// Set by ShowUnlockedBoat and read by CloseBoatPopup, so the popup must have been shown before
	/// it is closed with equip.
	/// </summary>
	private ShipSkin currentlyUnlockedSkin;

	Coroutine socialCoroutine;

	[HideInInspector]
	public ShipSkin skinToUnlock;

	bool socialHasApp;

	/// <summary>
	/// Static queue of boats to offer for trial, refilled only when empty and kept across scene
	/// reloads, so successive offers cycle through the list instead of repeating the first.
	/// </summary>
	static Queue<ShipSkin> triableBoatShipSkins = new Queue<ShipSkin>();

	/// <summary>
	/// Time.time of the last trial-boat popup. Starting at -1000 lets the first offer pass the
	/// delay check, unless the configured delay is 1000 seconds or more.
	/// </summary>
	static float lastTryBoatPopupTime = -1000f;

	void Awake()
	{
		Application.targetFrameRate = 120;
		// Registered before anything else so that code reached from the rest of Awake can already
		// reach this object through The.gameUI.
		The.gameUI = this;
		Ads.waititngForAd = false;

		topPanel.gameObject.SetActive(true);

		// Must run before the GetByName lookups below. The casts throw if a screen of that name
		// has a different component type; the challenge popup is kept as a plain MenuScreen.
		MenuScreen.SetupMenuScreens(transform);

		bossRaceScreen = (BossRaceScreen)MenuScreen.GetByName("BossRaceScreen");
		mainScreen = (MainMenu)MenuScreen.GetByName("MainScreen");
		inGameScreen = (InGameScreen)MenuScreen.GetByName("InGame");
		gameOverScreen = (GameOverScreen)MenuScreen.GetByName("GameOver");
		storeMenu = (StoreScreen)MenuScreen.GetByName("Store");
		shopMenu = (ShopMenu)MenuScreen.GetByName("Shop");
		missionScreen = (MissionScreen)MenuScreen.GetByName("MissionScreen");
		optionsMenu = (OptionsMenu)MenuScreen.GetByName("Options");
		rewardScreen = (RewardScreen)MenuScreen.GetByName("RewardScreen");
		chellangeCompletePopup = MenuScreen.GetByName("ChallengeCompletePopup");
		specialBoatPopup = (DuckyPopup)MenuScreen.GetByName("SpecialBoatPopup");
		offerPopup = (OfferPopup)MenuScreen.GetByName("OfferPopup");

		The.shopMenu = shopMenu;

		The.missionScreen = missionScreen;

		// One-time migration: the first launch without the recievedUpdate2 flag resets owned ships
		// to the default ship, zeroes the flip, streak and best-score counters, and saves. Later
		// launches only load the saved shop data.
		if (!Var.recievedUpdate2)
		{
			Var.boughtShips = new List<string> { Var.defaultAndroidShip };
			Var.selectedShipName = Var.defaultAndroidShip;
			Var.recievedUpdate2 = true;

			Var.flipCount = 0;
			Var.perfectLandingStreak = 0;
			Var.bestFlipsInRun = 0;
			Var.bestEndOfRunScore = 0;
			Var.SaveShopData();
		}
		else
		{
			Var.LoadShopData();
		}

		// Started on gameLogic rather than on this object, and the blocker is raised for 0.25
		// seconds of real time so no button reacts while the scene settles.
		The.gameLogic.StartCoroutine(TempDisableInteractivity());
	}

	public void StartAds()
	{
		// Outside GDPR countries consent is granted automatically; inside them it stays whatever
		// the player chose, and that value is handed to Heyzap before ads start.
		if (!KetchappPromo.IsInGDPRCountry())
		{
			Var.ketchappGdprOptIn = true;
		}

		HeyzapAds.SetGdprConsent(Var.ketchappGdprOptIn);

		Ads.StartAds();
	}

	IEnumerator WaitForGDPR()
	{
		// Polls every 0.2 seconds of real time, unaffected by timeScale, until consent is given;
		// only then do the loading screen and the fade to the game start.
		while (!Var.ketchappGdprOptIn)
		{
			yield return new WaitForSecondsRealtime(0.2f);
		}
		ShowLoadingScreen(2f);
		fadeAnimator.SetTrigger("FadeToGame");
	}

	void Start()
	{
		placeTexts = new Dictionary<int, string>();

		// One extra slot beyond the racer count, and a second when racing a boss. For example, 5
		// racers with no boss gives keys 0 to 6, which is 7 labels.
		int extraPlaces = 1;
		if (Var.currentBoss)
		{
			extraPlaces++;
		}

		for (int i = 0; i <= The.racingControl.racerCount + extraPlaces; i++)
		{
			placeTexts.Add(i, LocalizationManager.Instance.GetLocalizedValue("placeNumber", i.ToString()));
		}

		missionScreen.CheckNewMissions(true);

		if (Var.firstRunInSession)
		{
			ShowLoadingScreen(2f);

			// With ads enabled, GDPR countries and players who finished the tutorial get the promo
			// request first. A new player outside GDPR starts ads directly, as does the
			// ads-disabled path.
			if (Var.adsEnabled)
			{
				if (KetchappPromo.IsInGDPRCountry())
				{
					KetchappPromo.RequestKetchappPromo(false);
				}
				else
				{
					if (Var.tutorialCompleted)
					{
						KetchappPromo.RequestKetchappPromo(false);
					}
					else
					{
						StartAds();
					}
				}

			}
			else
			{
				StartAds();
			}
		}

		if (Var.tutorialCompleted)
		{
			if (The.player.currentSkin.GetSpecificPower(BoatPower.Type.MoreLuckyFind) != null)
			{
				// Random.value lies in 0 to 1, so a chance of 30 makes about 30 percent of runs
				// mystery-box runs. The lucky-find power swaps in its own chance value.
				Var.mysteryBoxRun = Var.mysteryBoxPowerChance >= Random.value * 100;
			}
			else
			{
				Var.mysteryBoxRun = Var.mysteryBoxChance >= Random.value * 100;
			}

		}

		Var.mysteryBoxSpawned = false;

		// Boss races mark the box as already spawned and collected, so no mystery box appears in
		// them.
		if (Var.currentBoss != null)
		{
			Var.mysteryBoxSpawned = true;
			Var.mysteryBoxRun = true;
			Var.mysteryBoxCollected = true;
		}

		inGameScreen.racePositionText.text = The.player.racePosition + Math.GetLastIntegerSuffix(The.player.racePosition);
		debugConsloeText.text = debugText;

		inGameScreen.boostText.gameObject.SetActive(false);
		bestPositionRect.gameObject.SetActive(false);

		Refresh();

		The.gameLogic.gameState = GameState.MainMenu;

		// Pushes the distance fill fully left, to empty, before the first Update moves it.
		distanceSlider.offsetMax = new Vector2(-distanceFillArea.rect.width, 0);

		inGameScreen.racePositionText.gameObject.SetActive(Var.tutorialCompleted);
		inGameScreen.bossRaceText.gameObject.SetActive(false);

		if (Var.tutorialCompleted)
		{
			ShipSkin triedShip = The.gameLogic.GetSkinByName(Var.triedShipName);

			// Startup popup priority: missions on the first run of a session (when some are
			// unfinished and there is no boss), then the rate-us popup, then a special boat,
			// otherwise the main screen. Rate-us also clears the special-boat flag so both never
			// show together.
			if (Var.firstRunInSession && !missionScreen.AllMissionsComplete() && Var.currentBoss == null)
			{
				MenuScreen.Open(missionScreen, true);
				EnableInteractivity();
				ShowBackgroundFade(true);
			}
			else if (Var.needsRateUsPopup)
			{
				Var.needsRateUsPopup = false;
				Var.rateUsPopUpShown = true;
				MenuScreen.Close(mainScreen);
				MenuScreen.Open(MenuScreen.GetByName("RateUs"), true);
				EnableInteractivity();
				ShowBackgroundFadeImmediately();

				if (Var.needsSpecialBoatPopup)
				{
					Var.needsSpecialBoatPopup = false;
				}
			}
			else if (Var.needsSpecialBoatPopup)
            {
				Var.needsSpecialBoatPopup = false;

				if (!Var.needsRateUsPopup)
				{
					// A boat the player just tried is offered first and its name cleared.
					// Otherwise a trial boat is offered only when a rewarded ad is available (or
					// in the editor), the delay since the last offer has passed, and no temporary
					// ship is selected.
					if (triedShip != null)
					{
						ShowBackgroundFadeImmediately();
						specialBoatPopup.shipSkin.skin = triedShip;
						specialBoatPopup.Open(true, true);
						Var.triedShipName = null;
						HideProgressBarImmediate();
						EnableInteractivity();
					}
					else if (HZIncentivizedAd.IsAvailable() || Application.isEditor)
					{
						if (lastTryBoatPopupTime + Var.tryBoatSpecialPopupDelay < Time.time
							&& Var.tempSelectedShip == null)
						{
							if (triableBoatShipSkins.Count == 0)
							{
								// Refills the static queue; if GetTriableBoats returns nothing the
								// queue stays empty and the main screen opens instead.
								The.gameLogic.GetTriableBoats(true).ForEach(t => triableBoatShipSkins.Enqueue(t));
							}

							if (triableBoatShipSkins.Count > 0)
							{
								lastTryBoatPopupTime = Time.time;
								Var.tryBoatSpecialPopupPerDay++;
								ShipSkin skin = triableBoatShipSkins.Dequeue();

								ShowBackgroundFadeImmediately();
								specialBoatPopup.shipSkin.skin = skin;
								Var.triedShipName = null;
								specialBoatPopup.tryBoat = true;
								specialBoatPopup.Open(true, true);
								HideProgressBarImmediate();
								EnableInteractivity();
							}
							else
							{
								OpenMainScreen();
							}
						}
						else
						{
							OpenMainScreen();
						}
                    }
                    else
                    {
						OpenMainScreen();
					}
				}
			}
			else
			{
				OpenMainScreen();
			}
		}
		else
		{
			HideBackgroundFade(true);
		}

		if (Var.firstRunEver)
		{
			Var.firstRunEver = false;
			Var.SaveData();
		}

		UpdateOfflineCoinsPerH();
	}

	void OpenMainScreen()
	{
		// Boss runs skip the main menu and go straight to the boss race screen.
		if (Var.currentBoss != null)
		{
			inGameScreen.OpenBossRaceScreen();
		}
		else
		{
			MenuScreen.Open(mainScreen, true);
			EnableInteractivity();
			HideBackgroundFade(true);
		}
	}

	public void UpdateOfflineCoinsPerH()
	{
		offlineCoinsPerH.text = "+" + Var.GetOfflineCoinAmount() + "/h";
	}

	public void AddDistance(float distance)
	{
	}

	public void CheckGdprState()
	{
		if (Var.ketchappGdprOptIn)
		{
			gdprState.color = Color.green;
			return;
		}
		gdprState.color = Color.red;
	}

	public void SetupDebugMenu()
	{
		// Outside debug builds the menu stays hidden and no tuning value is touched.
		if(!Debug.isDebugBuild)
		{
			return;
		}
		debugMenu.SetActive(true);

		debugSensitivitySlider.value = Var.controlSensitivity;
		debugAirSensitivitySlider.value = Var.airControlSensitivity;
		debugSpeedMultiplierSlider.value = Pawn.speedMultiplier;
		debugDragSlider.value = Pawn.drag;
		debugMinSpeedSlider.value = PlayerControl.playerStartingSpeed;
		debugAccelerationSlider.value = Pawn.acceleration;
		debugBoostSlider.value = PlayerControl.boostMultiplier;
		debugTutorialSlowdownSlider.value = ShipSkin.tutorialSlowdown;
		debugJumpMultiplierSlider.value = JumpRamp.jumpBoostMultiplier;

		// Each setter writes its static value back and formats the label, so calling them here
		// with the current values only refreshes the texts.
		SetSensitivity(Var.controlSensitivity);
		SetAirSensitivity(Var.airControlSensitivity);
		SetDrag(Pawn.drag);
		SetSpeedMultiplier(Pawn.speedMultiplier);
		SetMinSpeed(PlayerControl.playerStartingSpeed);
		SetAcceleration(Pawn.acceleration);
		SetBoost(PlayerControl.boostMultiplier);
		SetSlowdown(ShipSkin.tutorialSlowdown);
		SetJumpBoost(JumpRamp.jumpBoostMultiplier);

		disableAdsToggle.isOn = Cheats.noAds;

		CheckGdprState();
	}

	public void SetBoost(float boost)
	{
		PlayerControl.boostMultiplier = boost;
		debugBoostText.text = "Boost: " + PlayerControl.boostMultiplier.ToString("F2");
	}

	public void SetJumpBoost(float multiplier)
	{
		JumpRamp.jumpBoostMultiplier = multiplier;
		debugJumpMultiplierText.text = "Ramp jump Boost: " + JumpRamp.jumpBoostMultiplier.ToString("F2");
	}

	public void SetSlowdown(float slowdown)
	{
		ShipSkin.tutorialSlowdown = slowdown;
		debugTutorialSlowdownText.text = "Tutorial slowdown: " + ShipSkin.tutorialSlowdown.ToString("F2");
	}

	public void SetAirSensitivity(float sensitivity)
	{
		Var.airControlSensitivity = sensitivity;
		debugAirSensitivityText.text = "Air sensitivity: " + Var.airControlSensitivity;
	}

	public void SetAcceleration(float acceleration)
	{
		Pawn.acceleration = acceleration;
		debugAccelerationText.text = "Acceleration: " + Pawn.acceleration.ToString("F2");
	}

	public void SetMinSpeed(float speed)
	{
		PlayerControl.playerStartingSpeed = speed;
		debugminSpeedText.text = "Minimum speed: " + PlayerControl.playerStartingSpeed.ToString("F2");
		// Also applied to the live player, because changing the static starting speed alone would
		// only affect later runs.
		The.player.normalSpeed = speed;
	}

	public void SetSensitivity(float sensitivity)
	{
		Var.controlSensitivity = sensitivity;
		debugSensitivityText.text = "Sensitivity: " + Var.controlSensitivity;
	}

	public void SetMaxAngle(float maxAngle)
	{
		// Truncated toward zero, so a slider value of 44.9 becomes 44.
		Pawn.maxAngle = (int)maxAngle;
		debugMaxAngleText.text = "Max turn angle: " + Pawn.maxAngle;
	}

	public void SetDrag(float drag)
	{
		Pawn.drag = drag;
		debugDragText.text = "Drag: " + Pawn.drag.ToString("F2");
	}

	public void SetSpeedMultiplier(float speed)
	{
		Pawn.speedMultiplier = speed;
		debugSpeedMultiplierText.text = "Speed multiplier: " + Pawn.speedMultiplier.ToString("F2");
	}

	public void ShowBlocker(string textKey = "contactingAppStore")
	{
		// Reopening the blocker cancels the previous timer through popupID, so only the newest
		// 10-second auto-close runs and an older one cannot close a newer blocker early.
		MenuScreen.Open("IntegrationLoading", true);
		EnableInteractivity();
		integrationBlockerText.text = LocalizationManager.Instance ? LocalizationManager.Instance.GetLocalizedValue(textKey) : "No Localization Manager in Scene";

		LeanTween.cancel(popupID);

		float timeToAutoClose = 10;
		
		popupID = LeanTween.delayedCall(timeToAutoClose, () =>
		{
			if (MenuScreen.GetByName("IntegrationLoading").open)
			{
				MenuScreen.GetByName("IntegrationLoading").Close(true);
			}
        }).id;
	}

	public void ShowLoadingScreen(float loadingTime = 2f)
	{
		loadingScreenEnabled = true;
		loadingScreen.SetActive(true);
		StartCoroutine(LoadingScreen(loadingTime));
	}

	IEnumerator LoadingScreen(float loadingTime = 2f)
	{
		CanvasGroup loadingCanvas = loadingScreen.GetComponent<CanvasGroup>();
		RectTransform barParent = (RectTransform)loadingBar.parent;
		// Audio is muted for the whole bar fill and faded back in during the 0.2-second alpha
		// fade.
		AudioListener.volume = 0;
		loadingCanvas.alpha = 1;

		float t = 0;

		while (t < 1)
		{
			t += Time.deltaTime / loadingTime;
			// Bar fill: offsetMax.x moves from minus the parent width (empty) to 0 (full). With
			// loadingTime 2 at 60 fps, t grows by about 0.0083 per frame.
			float val = Mathf.Lerp(-barParent.sizeDelta.x, 0, t);
			loadingBar.offsetMax = new Vector2(val, 0);
			yield return null;
		}

		t = 0;

		while (t < 1)
		{
			t += Time.deltaTime / 0.2f;
			loadingCanvas.alpha = 1 - t;
			AudioListener.volume = t;
			yield return null;
		}

		loadingScreen.SetActive(false);
		loadingScreenEnabled = false;

		if (Var.adsEnabled)
		{
			HZBannerAd.ShowWithOptions(new HZBannerShowOptions() { Position = "bottom" });
		}

		// Runs only while firstRunInSession is still set; StartGame clears that flag.
		if (Var.firstRunInSession)
		{
			The.offlineBonus.SetDaysInARow();
		}
	}

	void Update()
	{
		switch (The.gameLogic.gameState)
		{
			case GameState.Gameplay:
				float offset = 0;

				if(!Var.tutorialCompleted)
				{
					// During the tutorial the denominator shrinks by 15, so the bar fills before
					// the full distance is reached.
					offset = -15;
				}

				// Fraction of the track covered. With start 100, length 500 and player z 350 it is
				// 250 / 500 = 0.5, and a 400-wide fill area gives offsetMax.x = -200.
				float prc = Mathf.Clamp01((The.player.transform.position.z - Var.levelDistanceStart) / (Var.levelCompleteDistance + offset));
				distanceSlider.offsetMax = new Vector2(Mathf.Lerp(-distanceFillArea.rect.width, 0, prc), 0);

				if (prevPlayerPosition != The.player.racePosition)
				{
					inGameScreen.UpdatePositionText();
				}
				prevPlayerPosition = The.player.racePosition;

				// Forces the in-game screen back if the main screen is still open or the in-game
				// screen was closed while playing.
				if (mainScreen.open || !inGameScreen.open)
				{
					MenuScreen.CloseAll();
					MenuScreen.Open(inGameScreen, true);
				}

				break;
			case GameState.GameOver:
				if (The.gameLogic.gameOverType == GameOverType.LoseRace)
				{
					distanceSlider.offsetMax = new Vector2(0, 0);
				}
				else if (The.gameLogic.gameOverType == GameOverType.WinRace)
				{
					distanceSlider.offsetMax = new Vector2(0, 0);
				}
				break;
			case GameState.MainMenu:

				break;
			case GameState.GameOverCoinsCollected:
				break;
			default:
				break;
		}

		// Called every frame, but ShowBackgroundFade and HideBackgroundFade return early when
		// nothing changes, so the trigger fires only on transitions. The fade shows when game over
		// is open or no main, in-game or tutorial view is visible.
		if(mainScreen.open || inGameScreen.open || tutorialUI.activeSelf)
        {
			if(!gameOverScreen.open)
            {
				HideBackgroundFade();
			}
			else
			{
				ShowBackgroundFade();
			}
		}
		else
		{
			ShowBackgroundFade();
		}

		// Escape is also what Unity reports for the Android back button.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			BackButton();
		}
	}

	public void BackButton()
	{
		// Back does nothing while coins cannot be collected, the blocker or reward screen is up,
		// the store-contacting blocker is open, or a run is in progress.
		if(!The.gameLogic.canCollectCoins || interactivityBlocker.activeSelf || rewardScreen.open || MenuScreen.GetByName("IntegrationLoading").open || The.gameLogic.gameState == GameState.Gameplay)
		{
			return;
		}

		// The trailing "|| specialBoatPopup.open" binds loosest, so an open special boat popup
		// alone opens the exit popup. Otherwise the exit popup needs no screen or an auto-ordered
		// one, with no shop, store, boss, menu-time missions or error popup open.
		if ((!MenuScreen.activeScreen || MenuScreen.activeScreen.autoOrder)
			&& !shopMenu.open
			&& !storeMenu.open && !bossRaceScreen.open && (!missionScreen.open || The.gameLogic.gameState != GameState.MainMenu) && !MenuScreen.GetByName("ErrorPopup").open || specialBoatPopup.open)
		{
			MenuScreen.activeScreen = MenuScreen.Open("ExitPopup");
		}
		else if(MenuScreen.GetByName("ErrorPopup").open)
		{
			The.purchaser.CloseErrorPopup();
		}
		else
		{
			(MenuScreen.activeScreen ? MenuScreen.activeScreen : MenuScreen.screens.FindLast(s => s.open)).Back();
		}
	}

	public void CloseGame()
	{
		// Killing the process sends no pause, so the game saves first.
		Var.SaveData();
		System.Diagnostics.Process.GetCurrentProcess().Kill();
	}

	public void CancelQuit()
	{
		MenuScreen.Close("ExitPopup", false, true);
	}

	public void ShowPrivacyInfo()
	{
		ClickFeedback();

		if(KetchappPromo.IsInGDPRCountry())
		{
			KetchappPromo.ShowGDPR();
		}
		else
		{
			Application.OpenURL(Var.privacyPolicyLink);
		}
	}

	void RefreshBestDistance()
	{
		if (Var.bestTravelDistance > 0)
		{
			if (!bestPositionRect.gameObject.activeSelf)
			{
				bestPositionRect.gameObject.SetActive(true);
			}

			// Places the best-distance marker on a bar whose anchor runs from -half to +half
			// width. With width 400 and prc 0.25 the x is -200 + 0.25 × 400 = -100.
			float prc = Mathf.Clamp01((float)(Var.bestTravelDistance - Var.levelDistanceStart) / Var.levelCompleteDistance);
			float halfBarLength = distanceFillArea.rect.width * 0.5f;
			bestPositionRect.anchoredPosition = new Vector2(Mathf.Lerp(-halfBarLength, halfBarLength, prc), bestPositionRect.anchoredPosition.y);
		}
	}

	public void HideProgressBar()
	{
		if (!progressBarVisible)
		{
			return;
		}

		progressBarVisible = false;
		progressBarAnimator.SetTrigger("Hide");
	}

	public void HideProgressBarImmediate()
	{
		// Deactivates the object outright instead of animating; UnhideProgressBar then reactivates
		// it rather than firing Unhide.
		progressBarAnimator.gameObject.SetActive(false);
		progressBarVisible = false;
	}

	public void UnhideProgressBar()
	{
		if (progressBarVisible)
		{
			return;
		}

		if(!progressBarAnimator.gameObject.activeSelf)
        {
			progressBarAnimator.gameObject.SetActive(true);
		}
		else
        {
			progressBarAnimator.SetTrigger("Unhide");
		}

		progressBarVisible = true;
	}

	public void HideCurrency()
	{
		if (!currencyVisible)
		{
			return;
		}
		currencyVisible = false;
		currencyAnimator.SetTrigger("Hide");
	}

	public void UnhideCurrency()
	{
		if (currencyVisible)
		{
			return;
		}
		currencyVisible = true;
		currencyAnimator.SetTrigger("Unhide");
	}

	/// <summary>
	/// force sends the trigger even when the flag says the fade is already hidden, resyncing the
	/// animator with the flag.
	/// </summary>
	public void HideBackgroundFade(bool force = false)
	{
		if (!backgroundFadeVisible && !force)
		{
			return;
		}
		backgroundFadeVisible = false;
		backgroundFadeAnimator.SetTrigger("Hide");
	}

	public void ShowBackgroundFade(bool force = false)
	{
		if (backgroundFadeVisible && !force)
		{
			return;
		}
		backgroundFadeVisible = true;
		backgroundFadeAnimator.SetTrigger("Unhide");
	}

	public void ShowBackgroundFadeImmediately()
    {
		backgroundFadeVisible = true;
		// Plays the state directly, skipping the transition; the flag is still updated so later
		// Show or Hide calls stay consistent.
		backgroundFadeAnimator.Play("Visible");
	}

	public void HideBackgroundFadeImmediately()
    {
		backgroundFadeVisible = false;
		backgroundFadeAnimator.Play("Hidden");
	}

	public void ToggleDebugConsole()
	{
		debugConsole.SetActive(!debugConsole.activeSelf);
	}

	public void ClearDebugConsole()
	{
		debugConsloeText.text = "";
	}

	public void PrintDebugConsole(string text)
	{
		// Each line is prefixed with seconds since startup, measured in real time.
		debugConsloeText.text += "\n" + Time.realtimeSinceStartup + " " + text;
	}

	public void StartGame()
	{
		// A run starts only from the main menu with no loading screen, store, shop or boat popup
		// open, the player grounded and the blocker down.
		if (loadingScreenEnabled || storeMenu.open || shopMenu.open || specialBoatPopup.open || The.gameLogic.gameState != GameState.MainMenu || The.player.inAir || interactivityBlocker.activeSelf)
		{
			return;
		}

		inGameScreen.bossRaceText.gameObject.SetActive(false);
		StartCoroutine(TempDisableInteractivity());
		playButton.SetActive(false);

		Var.gemsInRun = 0;
		Var.scoreInRun = 0;

		SecretMenu.StartFpsCount();

		if (Var.tutorialCompleted)
		{
			AnalyticsEvent.LevelStart(Var.startingLevel);
		}
		else
		{
			AnalyticsEvent.TutorialStart();
		}


		HideCurrency();
		UnhideProgressBar();

		optionsMenu.Close(true);

		// With a wait time of 5, the square is fetched once 3 or more waits have passed; noAds and
		// adsEnabled must also allow it.
		if (Var.ketchappSquareWaits >= Var.ketchappSquareWaitTime - 2 && !Cheats.noAds && Var.adsEnabled)
		{
			KetchappPromo.FetchSquare();
		}

		if (Var.firstRunInSession)
		{
			// Runs once per session, before firstRunInSession is cleared and saved just below.
			LeanTween.init(1500);
		}

		Var.firstRunInSession = false;

		MenuScreen.Open(inGameScreen, true);
		EnableInteractivity();

		The.gameLogic.gameState = GameState.Gameplay;
		Var.SaveData();

		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "game");

		foreach (Pawn p in The.gameLogic.pawns)
		{
			p.StartMoving();
		}

		BoatPower headStart = The.player.currentSkin.GetSpecificPower(BoatPower.Type.HeadStart);

		if (headStart != null)
		{
			// Head start replaces the player's velocity with a pure forward speed equal to the
			// power value. Index 2 of the boost clips is the default sound unless the skin has its
			// own.
			The.player.body.velocity = new Vector3(0, 0, headStart.value);
			The.player.PlayBoostParticles(true);
			Vibration.Impact(IosTapticFeedback.ImpactFeedback.Heavy);

			AudioClip clip = The.resources.sounds.boostStart.clipList[2];

			if (The.player.currentSkin.startBoostSound != null)
			{
				clip = The.player.currentSkin.startBoostSound;
			}

			Audio.PlayClip(clip, 1f);
			The.gameCamera.BoostParticles(2);
		}
	}

	public void ResetGame()
	{
		fading = true;
		// Set first, so the state is no longer Gameplay or GameOver before the reload.
		The.gameLogic.gameState = GameState.GameOverCoinsCollected;
		Var.scoreInRun = 0f;

		// Pending unlocks take precedence: the popup shows and the scene is not reloaded here, and
		// gameCount is not incremented.
		if (The.challanges.unlockedShips.Count > 0)
		{
			ShowUnlockedBoat();
		}
		else
		{
			Var.gameCount += 1;
			Var.SaveData();

			if (!Cheats.noAds && Var.adsEnabled)
			{
				KetchappPromo.RemoveSquare();
			}

			fadeAnimator.SetTrigger("FadeToBlack");
			// Saved into the static field so Start can restore the console after the reload.
			debugText = debugConsloeText.text;
			Debug.Log("score at game over: " + The.gameLogic.scoreGained);

			GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "Game over. Track " + Var.startingLevel, "Type " + The.gameLogic.gameOverType.ToString(), "Double used " + The.gameLogic.usedDoubleScore.ToString(), (int)The.gameLogic.scoreGained);

			// Estimated time keeps the 0.2-second delay running even when timeScale is 0. All
			// tweens are cancelled just before the Game scene reloads.
			LeanTween.delayedCall(0.2f, () =>
			{
				LeanTween.cancelAll();
				SceneManager.LoadScene("Game");
			}).setUseEstimatedTime(true);
		}
	}

	public IEnumerator CoinFlyEffect(Vector3 pos, Transform target, bool reset, int coinsToShow = 30, CurrencyType type = CurrencyType.Primary, bool useCounter = true)
	{
		Audio.PlayClip(The.resources.sounds.coinExplosion, 1f);

		for (int i = 0; i < coinsToShow; i++)
		{
			CurrencyParticle c = CreateCurrencyParticle(pos, target, type);
			// Integer Random.Range gives speeds 7 to 13 and an upward boost of 0 to 14. The z
			// component is forced negative and tripled, so coins burst backward and up.
			c.velocity = Random.insideUnitSphere.normalized * Random.Range(7, 14);
			c.velocity.z = -Mathf.Abs(c.velocity.z);
			c.velocity.z *= 3;
			c.velocity.y += Random.Range(0, 15);
		}

		yield return new WaitForSecondsRealtime(0.6f);

		if (type == CurrencyType.Primary && useCounter)
		{
			float t = 0;
			double oldValue = Var.totalScore;

			while (t < 1)
			{
				t += Time.deltaTime / 1f;
				// Counts from the pre-run total up to the current total over one second; with a
				// total of 1500 and a run score of 500 the text climbs from 1000 to 1500.
				oldValue = System.Math.Round(Mathf.Lerp((float)(Var.totalScore - Var.scoreInRun), (float)Var.totalScore, t));
				primaryCurrencyText.text = Math.GetNumberWithSuffix(oldValue, 2, false, Var.suffixSize, false, RoundingType.Down);
				yield return null;
			}
		}
		else
		{
			yield return new WaitForSecondsRealtime(1f);
		}

		yield return new WaitForSecondsRealtime(0.25f);

		// Only the end-of-run call passes reset, so the store offer animation in
		// GemsForTimeComplete never reloads the scene.
		if (reset)
		{
			ResetGame();
		}
	}

	public CurrencyParticle CreateCurrencyParticle(Vector3 pos, Transform target, CurrencyType type)
	{
		// Parented to this object; type and target are set before Refresh so the particle can pick
		// its look from them.
		CurrencyParticle particle = Instantiate(currencyParticle, pos, Quaternion.identity, transform);
		particle.type = type;
		particle.target = target;
		particle.Refresh();

		return particle;
	}

	public void ResetProgress()
	{
		Var.ResetData();
		// Challenge progress lives in a separate challenges.bin file, so it is deleted alongside
		// Var.ResetData before the scene reloads.
		string filepath = Application.persistentDataPath + "/challenges.bin";

		if (System.IO.File.Exists(filepath))
		{
			System.IO.File.Delete(filepath);
		}
		SceneManager.LoadScene("Game");
	}

	public void UnlockSkinSocial(bool lauchedApp)
	{
		if (The.gameLogic.launchedApp)
		{
			// At game over, an unowned and not yet queued skin is unlocked, queued and shown at
			// once. From the main menu the shop completes the purchase instead.
			if (The.gameLogic.gameState == GameState.GameOver && !Var.boughtShips.Contains(skinToUnlock.name) && !The.challanges.unlockedShips.Contains(skinToUnlock))
			{
				The.gameLogic.UnlockSkin(skinToUnlock);
				The.challanges.unlockedShips.Add(skinToUnlock);
				ShowUnlockedBoat();
			}

			if (The.gameLogic.gameState == GameState.MainMenu)
			{
				shopMenu.BuySkinAfterSocial(skinToUnlock);
			}
		}
		skinToUnlock = null;
	}

	public void GoogleLogin()
	{
		GameLogic.SocialLogIn(false);
	}

	public void GoogleLeaderboards()
	{
		GameLogic.ShowLeaderboard();
	}

	public void KetchappPromoShow()
	{
		KetchappPromo.RequestKetchappPromo(false);
	}

	public void KetchappSquareFetch()
	{
		KetchappPromo.FetchSquare();
	}

	public void ShowUnlockedBoat()
	{
		// Shows the oldest queued unlock and removes it from the queue after its shop item is
		// built, so repeated calls walk through the queue one at a time.
		if (The.challanges.unlockedShips.Count > 0)
		{
			Audio.PlayClip(The.resources.sounds.challengeCompletedPopup, 1f);
			Vibration.Notification(IosTapticFeedback.NotificationFeedback.Success);
			chellangeCompletePopup.gameObject.SetActive(false);
			MenuScreen.Open(chellangeCompletePopup, true);
			EnableInteractivity();
			currentlyUnlockedSkin = The.challanges.unlockedShips[0];
			GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "Boat Unlocked", currentlyUnlockedSkin.name, Var.startingLevel);
			challangeCompleteShipPos.localScale = Vector3.zero;

			// The ship preview starts at scale 0 and, after 0.1 seconds, grows to 1 over 0.4
			// seconds with an ease-out-back overshoot.
			LeanTween.delayedCall(0.1f, () => LeanTween.value(gameObject, (float val) => { challangeCompleteShipPos.localScale = Vector3.one * val; }, 0, 1, 0.4f).setEaseOutBack());
			shopMenu.CreateShopItem(challangeCompleteShipPos, currentlyUnlockedSkin, chellangeCompletePopup.gameObject.GetComponent<CanvasGroup>());

			The.challanges.unlockedShips.RemoveAt(0);
		}
	}

	public void CloseBoatPopup(bool equipBoat)
	{
		if (equipBoat)
		{
			Var.selectedShipName = currentlyUnlockedSkin.name;

			// The visible skin is swapped immediately only in the main menu; otherwise the saved
			// selection takes effect when the scene reloads.
			if (The.gameLogic.gameState == GameState.MainMenu)
			{
				The.player.SetSkin(Var.selectedShipName);
			}
			Var.SaveData();
		}
		MenuScreen.Close(chellangeCompletePopup);
	}

	public void AddAllShips()
	{
		foreach (ShipSkin skin in The.gameLogic.shipSkins)
		{
			if (!Var.boughtShips.Contains(skin.name))
			{
				Var.boughtShips.Add(skin.name);
				Debug.Log("Bought ships CHEAT!");
			}
		}
		Var.SaveShopData();
	}

	public void ClearAllShips()
	{
		Var.ClearShips();
		// Relies on Var.ClearShips leaving at least one owned ship, since index 0 becomes the
		// selection and the player's skin.
		Var.selectedShipName = Var.boughtShips[0];
		Var.tempSelectedShip = null;
		The.player.SetSkin(Var.boughtShips[0]);
		Debug.Log("Remove ships CHEAT!");
		Var.SaveShopData();
	}

	public void GemsForTimeComplete()
	{
		if (StoreCard.currentOffer != null)
		{
			StartCoroutine(CoinFlyEffect(StoreCard.currentOffer.position, secondaryCurrencyText.transform, false, 15, CurrencyType.Secondary));
		}
		StoreCard.currentOffer = null;
		Var.totalGems += Var.gemsForTime;
		// The gem counter animates from the old total to the new one over 1.2 seconds, starting
		// after 0.8 seconds so the gem particles arrive first.
		LeanTween.delayedCall(0.8f, () => LeanTween.value(gameObject, (float val) => { secondaryCurrencyText.text = Math.GetNumberWithSuffix(val, 2, false, Var.suffixSize, false, RoundingType.Down); }, Var.totalGems - Var.gemsForTime, Var.totalGems, 1.2f).setEaseOutQuad());

		if (The.gameUI.storeMenu.open)
		{
			The.gameUI.storeMenu.Refresh(false);
		}
		Var.SaveData();
	}

	public void ShowMediationSuite()
	{
		HeyzapAds.ShowMediationTestSuite();
	}

	public void AddCoinsCheat()
	{
		// Adds 30 times the upgrade price at the highest of the four upgrade levels.
		Var.totalScore += Var.GetUpgradePrice(Mathf.Max(Var.earningLevel, Var.boostLevel, Var.speedLevel, Var.offlinePointLevel)) * 30;
		Refresh();
	}

	public void AddSecondCurrencyCheat()
	{
		Var.totalGems += 1000;
		Refresh();
	}

	public void Refresh()
	{
		if (oldScore < Var.totalScore)
		{
			primaryCurrencyAnimator.SetTrigger("Flash");
		}
		RefreshCurrency();
		UpgradeButton[] uiButtons = FindObjectsOfType<UpgradeButton>();

		foreach (UpgradeButton ub in uiButtons)
		{
			ub.Refresh();
		}

		oldScore = Var.totalScore;

		RefreshLevel();

		foreach (ShipSkin skin in The.gameLogic.shipSkins)
		{
			// Only sets the new-ships flag, never clears it: any unowned ship affordable with gems
			// marks the shop.
			if (!Var.boughtShips.Contains(skin.name) && Var.totalGems >= skin.price)
			{
				ShopMenu.hasNewShips = true;
				break;
			}
		}

		// The store indicator lights once the hours since the last timed gems reach the free-gem
		// wait time.
		bool freeGem = storeMenu.TimedGemsWaitTimeHours() >= Var.freeGemsWaitTime;

		mainScreen.storeIndicator.SetActive(freeGem);
	}

	public void RefreshCurrency()
	{
		if (The.gameLogic.gameState == GameState.GameOver || The.gameLogic.gameState == GameState.Gameplay)
		{
			// During a run or at game over the run's earnings are subtracted so CoinFlyEffect can
			// count the display up to the real total.
			primaryCurrencyText.text = Math.GetNumberWithSuffix((Var.totalScore - Var.scoreInRun), 2, false, Var.suffixSize, false, RoundingType.Down);
		}
		else
		{
			primaryCurrencyText.text = Math.GetNumberWithSuffix(Var.totalScore, 2, false, Var.suffixSize, false, RoundingType.Down);
		}

		secondaryCurrencyText.text = Math.GetNumberWithSuffix(Var.totalGems, 2, false, Var.suffixSize, false, RoundingType.Down);
	}

	public void RefreshLevel()
	{
		stageText.gameObject.SetActive(Var.currentBoss == null);
		bossStageText.SetActive(Var.currentBoss != null);
		stageText.text = Var.startingLevel.ToString();
	}

	public void DebugSkipLevel()
	{
		Var.startingLevel++;
		ResetGame();
	}

	public void RateButton()
	{
		if (The.gameLogic.coinsCollected)
		{
			return;
		}

		AnalyticsEvent.Custom("rate_click");
		Application.OpenURL(Var.playStoreLink);
		The.gameUI.ClickFeedback();
	}

	public void SetSpriteState(Sprite pressedSprite, Button button)
	{
		// SpriteState is a struct, so it is copied, changed and assigned back; editing
		// button.spriteState in place would not compile.
		SpriteState ss = button.spriteState;
		ss.pressedSprite = pressedSprite;
		button.spriteState = ss;
	}

	public void TogglePerfectCheat(bool newValue)
	{
		Cheats.alwaysPerfect = newValue;
	}

	public void ToggleGodmodeCheat(bool newValue)
	{
		Cheats.godmode = newValue;
	}

	public void ToggleAds(bool newValue)
	{
		Cheats.noAds = newValue;
	}

	public void EnableInteractivity()
	{
		interactivityBlocker.SetActive(false);
	}

	public void DisableInteractivity()
	{
		interactivityBlocker.SetActive(true);
	}

	public IEnumerator TempDisableInteractivity(float waitTime = 0.25f)
	{
		DisableInteractivity();
		// Waits in real time, so the blocker lifts even when the game is paused through timeScale.
		yield return new WaitForSecondsRealtime(waitTime);
		EnableInteractivity();
	}

	public void ClickFeedback()
	{
		// Plays the default click sound along with a light haptic tap.
		ClickFeedback(The.resources.sounds.click);
	}

	public void ClickFeedback(AudioClip clip)
	{
		Audio.PlayClip(clip, 1);
		Vibration.Impact(IosTapticFeedback.ImpactFeedback.Light);
	}

	public enum SocialType
	{
		None,
		Rate,
		Facebook,
		Instagram,
		Twitter
	}	
}
