/*
 * Offers one special boat, either for sale (for gems or through a store purchase) or as a free
 * try, depending on tryBoat. Open closes at once if the boat is owned. Otherwise it hides the
 * no-thanks control for three seconds and styles the card for try or buy mode. A gem purchase
 * spends gems, grants and selects the boat, then CompletePurchase unlocks the card and
 * CloseSequence closes or resets. ClosePopup returns to the game over screen, the boss race or the
 * main screen, depending on the game state.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DuckyPopup : MenuScreen
{

    [Header("Special Boat Popup")]

    public UIShipSkin shipSkin;
    public Text buyButtonText;
    public GameObject gemIcon;
    public GameObject gradient;
    public Button buyButton;
    public Button mainButton;
    public Button tryButton;
    public CanvasGroup noThanksButton;
    public GameObject glowingCircle;

    [HideInNormalInspector]
    public bool tryBoat;

    public override void Open(bool useAnimation = true, bool setPreviousMenu = true)
    {
        if (Var.boughtShips.Contains(shipSkin.skin.name))
        {
            ClosePopup(false);
            return;
        }

        base.Open(useAnimation, setPreviousMenu);
        noThanksButton.interactable = false;
        noThanksButton.alpha = 0;
        // Runs on the game logic object, so the fade-in does not depend on this popup's object
        // staying active.
        The.gameLogic.StartCoroutine(EnableNoThanks());

        gradient.SetActive(false);

        // tryShip is raised only around Setup, so the card is built in its try form, and is
        // cleared again at the end of Open.
        shipSkin.skin.tryShip = true;
        shipSkin.Setup(shipSkin.skin, false);
        shipSkin.parentCanvas = canvasGroup;

        if (tryBoat)
        {
            glowingCircle.SetActive(true);
            tryButton.gameObject.SetActive(true);
            mainButton.gameObject.SetActive(false);
            shipSkin.SetState(UIShipSkin.State.Special);
            Color32 white = Color.white;
            // The card background gets 153 of 255 alpha, about 60% opacity, and the power icon a
            // dark grey.
            Color32 halfAlpha = new Color32(255, 255, 255, 153);
            Color32 darkGrey = new Color32(77, 77, 77, 255);
            // Each card part is optional and is recoloured only when assigned.
            if (shipSkin.cardOutlineImage)
            {
                shipSkin.cardOutlineImage.color = white;
            }
            if (shipSkin.powerBackground)
            {
                shipSkin.powerBackground.color = white;
                shipSkin.powerDescription.icon.color = darkGrey;
            }
            if(shipSkin.cardBackgroundImage)
            {
                shipSkin.cardBackgroundImage.color = halfAlpha;
            }
        }
        else
        {
            glowingCircle.SetActive(false);
            tryButton.gameObject.SetActive(false);
            mainButton.gameObject.SetActive(true);
            // Store-bought boats show the store price; gem boats show a suffix-formatted gem price
            // and a green or blue button, depending on whether the player can afford it.
            if (shipSkin.skin.buyForRealCurrency)
            {
                SetPriceString();
            }
            else
            {
                buyButtonText.text = Rennotra.Math.Math.GetNumberWithSuffix(shipSkin.skin.price, 1, false, Var.suffixSize, false, RoundingType.Default);

                if (shipSkin.skin.price > Var.totalGems)
                {
                    buyButton.GetComponent<Image>().sprite = The.resources.sprites.buttonBlue;
                    The.gameUI.SetSpriteState(The.resources.sprites.buttonBluePressed, buyButton);
                }
                else
                {
                    buyButton.GetComponent<Image>().sprite = The.resources.sprites.buttonGreen;
                    The.gameUI.SetSpriteState(The.resources.sprites.buttonGreenPressed, buyButton);
                }
            }

            // The gem icon shows only for gem-priced boats.
            gemIcon.SetActive(!shipSkin.skin.buyForRealCurrency);
            shipSkin.SetState(UIShipSkin.State.Locked);
        }

        shipSkin.skin.tryShip = false;
    }

    public void BuyBoat()
    {
        // An owned boat cannot be bought twice; a store purchase is handed to the purchaser with
        // the boat's purchase string.
        if (Var.boughtShips.Contains(shipSkin.skin.name))
        {
            return;
        }

        if (shipSkin.skin.buyForRealCurrency)
        {
            The.purchaser.BuyBoat(shipSkin.skin.androidPurchaseString);
        }
        else
        {
            if (Var.totalGems >= shipSkin.skin.price)
            {
                Var.totalGems -= shipSkin.skin.price;
                The.gameLogic.BuySkin(shipSkin.skin, false);
                Var.selectedShipName = shipSkin.skin.name;
                // Both buy buttons are disabled before completing, so a second click during the
                // close sequence cannot buy again.
                The.gameUI.gameOverScreen.buyBoatButton.GetComponent<Button>().interactable = false;
                buyButton.interactable = false;
                CompletePurchase();
            }
            else
            {
                // Too few gems opens the gem offer for the shortfall.
                The.gameUI.shopMenu.ShowGemOffer(shipSkin.skin.price - Var.totalGems);
            }
        }
    }

    public void TryBoat()
    {
        The.gameLogic.TryBoat(shipSkin.skin);
    }

    void SetPriceString()
    {
        string price = "";
        price = The.purchaser.GetPrice(shipSkin.skin.androidPurchaseString);

        // When the purchaser gives back null or a blank price, the button reads "BUY".
        if (price == null || price.Trim() == "")
        {
            price = "BUY";
        }

        buyButtonText.text = price;
    }

    public void CompletePurchase()
    {
        shipSkin.Unlock();
        // During game over only the run score is zeroed. Otherwise the player's ship switches to
        // the new skin once the tutorial is complete, and the data is saved.
        if (The.gameLogic.gameState == GameState.GameOver)
        {
            Var.scoreInRun = 0;
        }
        else
        {
            if (Var.tutorialCompleted && shipSkin && shipSkin.skin)
            {
                The.player.SetSkin(shipSkin.skin);
                Var.selectedShipName = shipSkin.skin.name;
            }
            Var.SaveData();
        }
        StartCoroutine(CloseSequence());

    }



    /// <summary>
    /// Blocks the interface for 1.5 real seconds while the unlock shows, then resets the game after
    /// game over or closes the popup and unblocks input.
    /// </summary>
    IEnumerator CloseSequence()
    {
        The.gameUI.DisableInteractivity();
        yield return new WaitForSecondsRealtime(1.5f);
        if (The.gameLogic.gameState == GameState.GameOver)
        {
            The.gameUI.ResetGame();
        }
        else
        {
            ClosePopup(true);
            The.gameUI.EnableInteractivity();
        }
    }

    /// <summary>
    /// After three real seconds the no-thanks control fades from 0 to 1 over 0.5 s with estimated
    /// time, so it also runs while time is paused; it becomes clickable as the fade starts.
    /// </summary>
    IEnumerator EnableNoThanks()
    {
        yield return new WaitForSecondsRealtime(3);

        LeanTween.value(gameObject, val =>
        {
            noThanksButton.alpha = val;
        }, 0, 1, 0.5f).setEaseOutQuad().setUseEstimatedTime(true);
        noThanksButton.interactable = true;
    }

    public void ClosePopup(bool useAnimation = true)
    {
        Close(useAnimation);
        shipSkin.skin.tryShip = false;
        // The next screen depends on the game state: game over reopens its screen, the main menu
        // goes to the boss race when a boss is set and to the main screen otherwise, and any other
        // state opens nothing.
        if (The.gameLogic.gameState == GameState.GameOver)
        {
            currentMenu = The.gameUI.gameOverScreen;
            The.gameUI.gameOverScreen.anim.SetTrigger("Open");
        }
        else if (The.gameLogic.gameState == GameState.MainMenu)
        {
            if (Var.currentBoss)
            {
                The.gameUI.inGameScreen.OpenBossRaceScreen();
            }
            else
            {
                Open(The.gameUI.mainScreen);
            }
        }
    }
}
