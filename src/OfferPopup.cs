/*
 * Shows a single offer: either coins bought with gems, or a gem pack bought through the purchaser.
 * When the player cannot afford a coin offer, that offer is copied into the prev fields and the
 * content fades over to the first gem offer from the shop. Back then fades the stored offer back
 * in instead of closing. canClick blocks repeated taps while a purchase, fade or close is in
 * progress, and Open resets it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rennotra.Math;
using Heyzap;
using UnityEngine;
using UnityEngine.UI;

public class OfferPopup : MenuScreen
{
    [Header("Offer popup")]

    public Text titleTextNotEnoughCoins;
    public Text titleTextNotEnoughGems;
    public Image rewardTypeIcon;
    public Image buttonImage;

    public Text rewardAmountText;
    public GameObject gemPile;
    public GameObject coinPile;

    public Text rewardCostText;
    public GameObject rewardCostIcon; 

    public CanvasGroup contentCanvasGroup;
    public AnimationCurve fadeCurve;

    bool canClick = true;
    CurrencyType currencyType;
    int rewardAmount;
    int cost;

    string offerString;

    /// <summary>
    /// Set only when switching from an unaffordable coin offer to a gem offer. It is cleared when
    /// Back restores that offer or when No Thanks is pressed.
    /// </summary>
    bool hasPrevOffer;
    CurrencyType prevRewardType;
    int prevRewardAmount;
    int prevCost;
    string prevOfferString;

    public Animator shineAnim;

    public override void Open(bool useAnimation = true, bool setPreviousMenu = true)
    {
        base.Open(useAnimation, setPreviousMenu);

        canClick = true;

        The.gameUI.HideProgressBar();
        The.gameUI.ShowBackgroundFade(false);
    }

    public override void Back()
    {
        // Restores the earlier coin offer in place and keeps the popup open.
        if (hasPrevOffer)
        {
            StartCoroutine(ChangeOffer(prevRewardType, prevRewardAmount, prevCost, prevOfferString));
            hasPrevOffer = false;
        }

        else
        {
            // The progress bar comes back only if the menu underneath is the main screen.
            if (MenuScreen.currentMenu == The.gameUI.mainScreen)
            {
                The.gameUI.UnhideProgressBar();
            }

            The.gameUI.EnableInteractivity();
            base.Back();
        }
    }

    public void Setup(CurrencyType currencyType, int rewardAmount, int cost = 0, string offerString = "")
    {
        this.currencyType = currencyType;
        this.rewardAmount = rewardAmount;
        this.cost = cost;
        this.offerString = offerString;

        Refresh();
    }

    void Refresh()
    {
        switch (currencyType)
        {
            case CurrencyType.Primary:
                titleTextNotEnoughCoins.gameObject.SetActive(true);
                titleTextNotEnoughGems.gameObject.SetActive(false);
                coinPile.SetActive(true);
                gemPile.SetActive(false);

                rewardTypeIcon.sprite = The.resources.sprites.coinIcon;
                rewardCostIcon.SetActive(true);

                rewardAmountText.text = Rennotra.Math.Math.GetNumberWithSuffix(rewardAmount, 2, false, -1f, false, RoundingType.Default);
                rewardCostText.text = Rennotra.Math.Math.GetNumberWithSuffix(cost, 2, false, Var.suffixSize, false, RoundingType.Up);

                // The coin offer is paid in gems. The button is green when the current gem total
                // covers the cost and blue otherwise; for example, 40 gems against a cost of 50
                // gives blue.
                if(Var.totalGems >= cost)
                {
                    buttonImage.sprite = The.resources.sprites.buttonGreen;
                    The.gameUI.SetSpriteState(The.resources.sprites.buttonGreenPressed, buttonImage.GetComponent<Button>());
                }

                else
                {
                    buttonImage.sprite = The.resources.sprites.buttonBlue;
                    The.gameUI.SetSpriteState(The.resources.sprites.buttonBluePressed, buttonImage.GetComponent<Button>());
                }

                break;

            case CurrencyType.Secondary:
                titleTextNotEnoughCoins.gameObject.SetActive(false);
                titleTextNotEnoughGems.gameObject.SetActive(true);
                coinPile.SetActive(false);
                gemPile.SetActive(true);

                rewardTypeIcon.sprite = The.resources.sprites.gemIcon;
                rewardCostIcon.SetActive(false);

                
					string priceString = "";

					// A gem pack shows the store price for offerString. A null or blank price
					// falls back to the literal BUY label.
					priceString = The.purchaser.GetPrice(this.offerString);

					if (priceString == null || priceString.Trim() == "")
					{
						priceString = "BUY";
					}
                    
                    rewardAmountText.text = rewardAmount.ToString();
					rewardCostText.text = priceString;
                

                buttonImage.sprite = The.resources.sprites.buttonGreen;
                The.gameUI.SetSpriteState(The.resources.sprites.buttonGreenPressed, buttonImage.GetComponent<Button>());

                break;
        }

		// Rebinding resets the shine animator so that its animation starts over with the new
		// content.
		if (shineAnim)
			shineAnim.Rebind();
    }

    public void PurchaseOfferButton()
    {
        The.gameUI.ClickFeedback();

        // After a coin purchase, canClick stays false until the popup reopens. After a switch to a
        // gem offer, it stays false until the fade ends. After a gem purchase, it stays false for
        // 3 s.
        if (canClick)
        {
            canClick = false;

            switch (currencyType)
            {
                case CurrencyType.Primary:

                    if (Var.totalGems >= cost)
                    {
                        Var.totalGems -= cost;
                        The.gameUI.RefreshCurrency();

                        CoinFlyEffect();
                    }

                    else
                    {
                        // The current offer is saved before fading to the first shop gem offer.
                        // That offer is set up with zero cost and its purchaseIdAndroid as the
                        // offer id.
                        OfferData gemOffer = The.shopMenu.gemOffers[0];

                        prevRewardType = currencyType;
                        prevRewardAmount = rewardAmount;
                        prevCost = cost;
                        prevOfferString = offerString;

                        hasPrevOffer = true;

                        StartCoroutine(
                            ChangeOffer(CurrencyType.Secondary, gemOffer.gems, 0, gemOffer.purchaseIdAndroid)
                        );
                    }

                    break;

                case CurrencyType.Secondary:

					// The purchase result is not waited for here; taps are allowed again after 3 s
					// either way.
					The.purchaser.BuyConsumable(offerString, 0, rewardAmount, gemPile.transform);

					LeanTween.delayedCall(3.0f, delegate () {
						canClick = true;
					});

                    break;
            }
        }
    }

	public void NoThanksButton()
	{
        The.gameUI.ClickFeedback();

        if (canClick)
        {
            // Clearing hasPrevOffer makes Back close the popup instead of restoring a stored coin
            // offer.
            hasPrevOffer = false;
            canClick = false;
            Back();
        }

	}

	IEnumerator ChangeOffer(CurrencyType currencyType, int currencyAmount, int cost = 0, string offerString = "")
	{
		canClick = false;

		float t = 0;

		// Each fade takes about 0.2 s, because t grows by five times the frame time. Setup swaps
		// the content while it is fully faded out.
		while (t < 1.0f)
		{
			t += Time.deltaTime * 5;
			contentCanvasGroup.alpha = 1f - fadeCurve.Evaluate(t);

			yield return null;
		}

		Setup(currencyType, currencyAmount, cost, offerString);


		t = 0;

		while (t < 1.0f)
		{
			t += Time.deltaTime * 5;
			contentCanvasGroup.alpha = fadeCurve.Evaluate(t);

			yield return null;
		}

		canClick = true;
	}

    public void CoinFlyEffect()
    {
        Text target = The.gameUI.primaryCurrencyText;
        StartCoroutine(The.gameUI.CoinFlyEffect(coinPile.transform.position, target.transform, false, 20, CurrencyType.Primary));

        StoreCard.currentOffer = null;

        // The score is raised and saved at once. Only the text lags: after a 1 s delay it tweens
        // from the old total to the new one over 1.2 s. Back runs at 2.2 s, when that tween has
        // ended.
        Var.totalScore += rewardAmount;

        LeanTween.delayedCall(1, delegate ()
        {
            LeanTween.value(gameObject, delegate (float val)
            {
                target.text = Rennotra.Math.Math.GetNumberWithSuffix(val, 2, false, Var.suffixSize, false, RoundingType.Down);

            }, (float)(Var.totalScore - rewardAmount), (float)Var.totalScore, 1.2f).setEaseOutQuad();
        });

        Var.SaveData();

        LeanTween.delayedCall(2.2f, delegate () 
        {
            Back();
        });
    }
}
