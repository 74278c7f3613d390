/*
 * Shows one upgrade's level and price, and buys it either with total score or, while a free
 * upgrade is pending, through a rewarded ad. Refresh takes the level from GetLevel, which reads
 * shared Var fields, then recomputes the price and redraws the texts and animator. AddUpgrade
 * raises the level, sends analytics, plays effects and refreshes every UpgradeButton in the scene,
 * since they share that Var state. The static freeUpgBtn records which button started a
 * free-upgrade ad.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rennotra.Math;
using Analytics = UnityEngine.Analytics.Analytics;

public class UpgradeButton : MonoBehaviour {

	/// <summary>
	/// Shared by all instances: the last button that started a FreeUpgrade ad.
	/// </summary>
	public static UpgradeButton freeUpgBtn;

	public UpgradeType type;

	public Text levelText;
	public Text priceText;

	public CanvasGroup contentsGroup;

	Button button;
	Animator anim;

	[Header("Graphics")]
	public GameEffect upgradeEffect;

	public Animator iconAnimator;
	public Animator arrowsAnimator;

	public GameObject normalGraphics;
	public GameObject freeAdGraphics;

	double price;
	/// <summary>
	/// True while this button's next purchase goes through a rewarded ad instead of score.
	/// </summary>
	bool hasFreeUpgrade;

	bool hasUpgradeGraphic;


	void Awake () {
		button = GetComponent<Button>();
		anim = GetComponent<Animator>();
	}

	void OnEnable () {
		Refresh();
	}

	void Start () {
		// && binds before ||, so the button pulses when it is interactable after a lost race, or
		// whenever a free upgrade is pending.
		if (button.interactable && Var.lastRaceWasLost || hasFreeUpgrade) {
			StartPulsing();
		}
	}

	/// <summary>
	/// Switches to the ad look once; hasUpgradeGraphic blocks repeat calls until
	/// DisableFreeGraphics clears it.
	/// </summary>
	public void EnableFreeGraphics () {
		if (hasUpgradeGraphic) {
			return;
		}
		hasUpgradeGraphic = true;
		button.interactable = true;
		anim.SetTrigger("Normal");
		hasFreeUpgrade = true;
		normalGraphics.SetActive(false);
		freeAdGraphics.SetActive(true);
		anim.SetBool("Disabled", false);

		StartPulsing();

		contentsGroup.gameObject.SetActive(false);

		Refresh();
	}

	/// <summary>
	/// Returns early when the normal graphics are already active.
	/// </summary>
	public void DisableFreeGraphics () {
		if (normalGraphics.activeSelf) return;
		hasUpgradeGraphic = false;
		normalGraphics.SetActive(true);
		freeAdGraphics.SetActive(false);
		contentsGroup.gameObject.SetActive(true);
		Refresh();
	}

	/// <summary>
	/// PulsingAmount 1 starts the pulse. FlipBoost also restarts its Normal state from half-way
	/// through.
	/// </summary>
	void StartPulsing () {
		anim.SetFloat("PulsingAmount", 1);
		if (type == UpgradeType.FlipBoost) {
			anim.Play("Normal", 0, 0.5f);
		}
	}

	/// <summary>
	/// FuelCapacity and FlipBoost both read Var.boostLevel, so buying either raises the level and
	/// price shown by both. Any other type counts as level 1.
	/// </summary>
	public int GetLevel () {
		switch (type) {
			case UpgradeType.FuelCapacity: 		return Var.boostLevel;
			case UpgradeType.FlipBoost:	 		return Var.boostLevel;
			case UpgradeType.Earnings:	 		return Var.earningLevel;
			case UpgradeType.OfflineEarnings:	return Var.offlinePointLevel;
			default: 							return 1;
		}
	}

	public Image buttonImage;

	public void Refresh () 
	{
		price = Var.GetUpgradePrice(GetLevel());

		float multiplier = 1f;
		// FlipBoost shows 90% plus 10 points per level; for example, level 3 gives 0.9+0.3=1.2,
		// shown as 120%. Other types besides Earnings show 100%.
		if (type == UpgradeType.FlipBoost) multiplier = 0.9f + 0.1f * GetLevel();
		else if (type == UpgradeType.Earnings) multiplier = Var.GetEarningsMultiplier(GetLevel());

		levelText.text = Math.GetNumberWithSuffix(100 * multiplier, 1) + "%";
		priceText.text = Math.GetNumberWithSuffix(price, 2, false, Var.suffixSize);

		iconAnimator.SetBool("Active", true);

		button.interactable = true;
		// The button stays clickable even when the player cannot afford it; Disabled changes only
		// its look, and BuyUpgrade sends a shortfall to the offer popup.
		anim.SetBool("Disabled", Var.totalScore < price);

		anim.SetTrigger("Normal");

		arrowsAnimator.enabled = false;
		// Turns the arrows animator off and, after 0.1 s, back on each time the button refreshes.
		LeanTween.delayedCall(0.1f, () => arrowsAnimator.enabled = true);
	}

	public void Update () {
		// While a free upgrade is pending, the ad graphics show only when a rewarded ad is
		// available, checked every frame.
		if (hasFreeUpgrade) {
			bool available = Heyzap.HZIncentivizedAd.IsAvailable ();
			normalGraphics.SetActive (!available);
			freeAdGraphics.SetActive (available);
		}
	}

	public void BuyUpgrade () {

		// Input is blocked for 0.25 s. If no ad is available or there is no connection, the method
		// returns before the UI refresh.
		StartCoroutine(The.gameUI.TempDisableInteractivity(0.25f));

		if (hasFreeUpgrade) {
			if (Heyzap.HZIncentivizedAd.IsAvailable ()) {
				if (!GameLogic.CheckInternetConnection()) {
					The.purchaser.ShowError("couldNotConnect");
					return;
				} else {
					hasFreeUpgrade = false;
					// Records this button as the one that started the FreeUpgrade ad.
					freeUpgBtn = this;
					Ads.ShowRewardedAd(AdType.FreeUpgrade);
				}
			} else {
				return;
			}

			hasFreeUpgrade = false;
		
		} else {

			// Score path: deducts the price, applies the upgrade and saves; for example, score 500
			// with price 300 leaves 200.
			if (Var.totalScore >= price) {

				Var.totalScore -= price;
				AddUpgrade();
				Var.SaveData();

			} else {

				The.gameUI.offerPopup.Open(true);
				SetupCoinsForGemOffer();
			}
		}

		

		The.gameUI.Refresh();
	}

	void SetupCoinsForGemOffer ()
	{
		// Converts the shortfall into whole gems, rounded up, and offers the coins those gems buy,
		// which can exceed the shortfall. For example, a shortfall of 250 with pointValue 100
		// gives ceil(2.5)=3 gems and 300 coins.
		double remainingPoints = price - Var.totalScore;
		float pointValue = Var.GetEarningsMultiplier(Var.earningLevel) * Var.coinsConversionFactor;
		int gemCost = (int) Mathf.Ceil((float) remainingPoints / pointValue);
		int coinAmount = (int) (gemCost * pointValue);

		The.gameUI.offerPopup.Setup(CurrencyType.Primary, coinAmount, gemCost);
	}

	/// <summary>
	/// fromAd only picks the analytics event name for Earnings and FlipBoost; the level rises the
	/// same way either way.
	/// </summary>
	public void AddUpgrade (bool fromAd = false) {

		anim.SetFloat("PulsingAmount", 0);

		switch (type) {

			case UpgradeType.Earnings:

				Audio.PlayClip(The.resources.sounds.upgrade);
				Var.earningLevel ++;

				GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "Coin Value Upgraded", Var.earningLevel);

				if (fromAd) {
					Analytics.CustomEvent("upgradeAd_complete", new Dictionary<string, object>() {
						{ "type", "coin value" }, { "level", Var.earningLevel },
                    });
				} else {
					Analytics.CustomEvent("upgrade_purchased", new Dictionary<string, object>() {
						{ "type", "coin value" }, { "level", Var.earningLevel },
                    });
				}

				break;

			case UpgradeType.FuelCapacity:

				Audio.PlayClip(The.resources.sounds.upgrade);
				Var.boostLevel ++;

				break;

			case UpgradeType.FlipBoost:

				Audio.PlayClip(The.resources.sounds.upgrade);
				Var.boostLevel ++;
				// Counts upgrades toward timesUpgradedInLevel, capped at 5.
				Var.timesUpgradedInLevel = Mathf.Min (Var.timesUpgradedInLevel + 1, 5);

				GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "Flip Boost Upgraded", Var.boostLevel);

				if (fromAd) {
					Analytics.CustomEvent("upgradeAd_complete", new Dictionary<string, object>() {
						{ "type", "flip boost" }, { "level", Var.boostLevel },
                    });
				} else {
					Analytics.CustomEvent("upgrade_purchased", new Dictionary<string, object>() {
						{ "type", "flip boost" }, { "level", Var.boostLevel },
                    });
				}

				break;

			case UpgradeType.OfflineEarnings:

				Audio.PlayClip(The.resources.sounds.upgrade);
				Var.offlinePointLevel ++;

				break;
		}

		Vibration.Impact(IosTapticFeedback.ImpactFeedback.Heavy);

		// Updates prices on buttons without a pending free upgrade; the last loop, after
		// DisableFreeGraphics, refreshes every button.
		foreach (UpgradeButton b in FindObjectsOfType<UpgradeButton>()) {
			if (!b.hasFreeUpgrade) b.Refresh();
		}

		The.gameUI.primaryCurrencyText.text = Rennotra.Math.Math.GetNumberWithSuffix(Var.totalScore, 2, false, Var.suffixSize, false, RoundingType.Down);

		// The effect is spawned under the game UI, given a random name suffix, placed at the level
		// text, then reparented to this button.
		var eff = Instantiate(upgradeEffect, The.gameUI.transform);
		eff.name += Random.value;
		eff.transform.position = levelText.transform.position;
		eff.transform.parent = transform;
		eff.gameObject.SetActive(true);

		// Returns this button to its normal graphics after a free upgrade. Buttons already showing
		// them skip this step.
		DisableFreeGraphics();

		foreach (UpgradeButton b in FindObjectsOfType<UpgradeButton>()) {
			b.Refresh();
		}
	}
}
