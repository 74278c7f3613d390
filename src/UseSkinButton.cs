/*
 * Drives the shop button for one ship skin through three modes: Play, Buy and Social. Refresh
 * picks the mode from ownership, the current selection and the skin's challenge type. SetType then
 * swaps the visible content, sprites and interactivity for that mode, and Click sends the tap to
 * game logic, the purchaser or the social flow according to the stored type. Update keeps the
 * price label current every frame, using the priceString that SetType fills for real-money skins.
 * skin must be assigned before Refresh or SetType runs.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using IosTapticFeedback;
using System.Collections;

#pragma warning disable 108

public class UseSkinButton : GameButton {

	public bool useExlamationMark = true;
	public Animator exclamationMark;
	public GameObject currencyIconHolder;
	public Text priceText;
	[Header("Content type")]
	public GameObject buyButtonContent;
	public GameObject playButtonContent;
	public GameObject socialButtonContent;

	[Header("Social button")]
	public Text socialText;
	public Image socialIcon;

	[HideInNormalInspector]
	public ShipSkin skin;
	[HideInNormalInspector]
	public UIShipSkin UiSkin;
	[HideInNormalInspector]
	public UseSkinButtonType type;

	string priceString;

	public override void Awake() {

		base.Awake();

		if(!useExlamationMark) {
			exclamationMark.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Rewrites the price label every frame. Real-money skins show the store price fetched in
	/// SetType, or "BUY" while that is empty; other skins show GetBtnText, which also formats the
	/// gem price.
	/// </summary>
	private void Update() {

		if(skin) {

			if(skin.buyForRealCurrency) {

				if(string.IsNullOrEmpty(priceString)) {
					priceString = "BUY";
				}

				priceText.text = priceString;
			}
			else {
				priceText.text = GetBtnText(skin.challengeType);
			}
		}
	}

	public void Refresh() {
		// Owned, equipped or temporarily selected skins take precedence over the social and
		// purchase modes, so an owned social skin still shows Play.
		if(Var.boughtShips.Contains(skin.name) || The.player.currentSkin.name == skin.name || Var.tempSelectedShip == skin.name) {
			SetType(UseSkinButtonType.Play);
		}
		else if(skin.challengeType == ChallengeType.Facebook || skin.challengeType == ChallengeType.Twitter || skin.challengeType == ChallengeType.Instagram) {
			SetType(UseSkinButtonType.Social);
		}
		else {
			SetType(UseSkinButtonType.Buy);
		}
	}

	public override void Click() {
		Audio.PlayClip(The.resources.sounds.shopClick);
		// Blocks repeat taps for 1.5 seconds of scaled time while the chosen action runs.
		StartCoroutine(TemporarilyDisable());
		switch(type) {
			case UseSkinButtonType.Play : The.gameLogic.SelectBoatToPlay(skin); break;
			case UseSkinButtonType.Buy : {

				if(skin.buyForRealCurrency) {
					The.purchaser.BuyBoat(skin.androidPurchaseString);
				}
				else {
					// When gems fall short, the offer receives the shortfall: a price of 500 with
					// 320 gems asks for 180.
					if(Var.totalGems >= skin.price) {
						if(UiSkin) {
							UiSkin.Unlock();
						}
						The.gameLogic.BuySkin(skin);
					}
					else {
						The.gameLogic.ShowGemOffer(skin.price - Var.totalGems);
					}
				}
			}
			break;
			case UseSkinButtonType.Social : {
				switch(skin.challengeType) {
					// Each social case stores the skin on gameUI before handing UnlockSkinSocial
					// to UseSocial as the callback.
					case ChallengeType.Instagram : The.gameUI.skinToUnlock = skin; The.gameLogic.UseSocial(Var.instagramWebLink, Var.instagramAppLink, MobileUtility.CheckInstagram(), The.gameUI.UnlockSkinSocial); break;
					case ChallengeType.Facebook : The.gameUI.skinToUnlock = skin; The.gameLogic.UseSocial(Var.facebookWebLink, Var.facebookAppLinkAndroid, false, The.gameUI.UnlockSkinSocial); break;
					case ChallengeType.Twitter : The.gameUI.skinToUnlock = skin; The.gameLogic.UseSocial(Var.twitterWebLink, Var.twitterAppLink, MobileUtility.CheckTwitter(), The.gameUI.UnlockSkinSocial); break;
				}

			}
			break;
		}
	}

	IEnumerator TemporarilyDisable() {

		button.interactable = false;
		yield return new WaitForSeconds(1.5f);
		button.interactable = true;
	}

	public void SetType(UseSkinButtonType targetState) {

		type = targetState;

		// SpriteState is a struct, so edits go to this copy and only take effect once it is
		// assigned back to the button.
		SpriteState sState = button.spriteState;
		bool activeExclamationPoint = false;

		// All three content groups are hidden first, and the switch then shows the one for the
		// chosen mode.
		playButtonContent.SetActive(false);
		buyButtonContent.SetActive(false);
		socialButtonContent.SetActive(false);

		switch(targetState) {

			case UseSkinButtonType.Play : {

				playButtonContent.SetActive(true);
				sState.pressedSprite = The.resources.sprites.buttonGreenPressed;
				button.spriteState = sState;
				button.GetComponent<Image>().sprite = The.resources.sprites.buttonGreen;
				button.interactable = true;
			}
			break;
			case UseSkinButtonType.Buy : {
				button.GetComponent<Image>().sprite = GetBtnSprite(skin.challengeType);
				sState.pressedSprite = GetPressedBtnSprite(skin.challengeType);
				buyButtonContent.SetActive(true);
				// The currency icon holder is hidden for real-money skins, whose label shows a
				// store price instead.
				currencyIconHolder.SetActive(!skin.buyForRealCurrency);

				if(skin.buyForRealCurrency) {
					priceString = The.purchaser.GetPrice(skin.androidPurchaseString);
				}
				else {
					// Gem skins the player can afford turn green and raise the exclamation mark,
					// while ones they cannot afford turn blue.
					if(Var.totalGems >= skin.price) {
						activeExclamationPoint = true;
						sState.pressedSprite = The.resources.sprites.buttonGreenPressed;
						button.spriteState = sState;
						button.GetComponent<Image>().sprite = The.resources.sprites.buttonGreen;
					}
					else {
						sState.pressedSprite = The.resources.sprites.buttonBluePressed;
						button.spriteState = sState;
						button.GetComponent<Image>().sprite = The.resources.sprites.buttonBlue;
					}
				}
				button.interactable = true;
			}
			break;
			case UseSkinButtonType.Social : {
				socialButtonContent.SetActive(true);
				socialText.text = GetBtnText(skin.challengeType);
				socialIcon.sprite = GetIcon(skin.challengeType);
				// Social actions need a network connection, so the button is disabled when none is
				// reachable.
				button.interactable = Application.internetReachability != NetworkReachability.NotReachable;
			}
			break;
		}

		button.spriteState = sState;

		// The mark shows only for an affordable gem purchase, and only when useExlamationMark is
		// set.
		exclamationMark.gameObject.SetActive(activeExclamationPoint && useExlamationMark);
	}

	Sprite GetIcon(ChallengeType type) {
		switch(type) {
			case ChallengeType.Instagram : return The.resources.sprites.instagramIcon;
			case ChallengeType.Facebook : return The.resources.sprites.facebookIcon;
			case ChallengeType.Twitter : return The.resources.sprites.twitterIcon;
			default : return The.resources.sprites.gemIcon;
		}
	}

	Sprite GetBtnSprite(ChallengeType type) {
		switch(type) {
			case ChallengeType.Instagram : return The.resources.sprites.instagramButtonIcon;
			case ChallengeType.Facebook : return The.resources.sprites.facebookButtonIcon;
			case ChallengeType.Twitter : return The.resources.sprites.twitterButtonIcon;
			default : return The.resources.sprites.buttonGreen;
		}
	}

	string GetBtnText(ChallengeType type) {
		switch(type) {
			case ChallengeType.Instagram : return "FOLLOW";
			case ChallengeType.Facebook : return "LIKE";
			case ChallengeType.Twitter : return "FOLLOW";
			// Besides returning the formatted price, this writes it straight into priceText.
			default : return priceText.text = Rennotra.Math.Math.GetNumberWithSuffix(skin.price, 1, false, Var.suffixSize);
		}
	}

	Sprite GetPressedBtnSprite(ChallengeType type) {
		switch(type) {
			case ChallengeType.Instagram : return The.resources.sprites.instagramButtonIcon;
			case ChallengeType.Facebook : return The.resources.sprites.facebookButtonIcon;
			case ChallengeType.Twitter : return The.resources.sprites.twitterButtonIcon;
			default : return The.resources.sprites.buttonGreenPressed;
		}
	}
}
