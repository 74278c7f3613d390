/*
 * Shows one store offer from its OfferData and handles its buy button. Refresh rebuilds the card
 * each time. It hides every optional part, shows reward texts and piles for nonzero coins and
 * gems, picks sprites by colorType, lays the card out for its Design, shows the button that
 * matches buttonType, and replaces the 3D boat preview. Update fades that preview's materials with
 * the store menu each frame. LateUpdate locks timed free offers until their wait time passes and
 * runs a countdown that calls Refresh when it ends. Click and WatchAd carry out the purchase, free
 * claim, ad reward or gem purchase for the button type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreCard : MonoBehaviour
{
    public enum Design
    {
        Small,
        Medium,
        Wide
    }

    public enum ButtonType
    {
        Normal,
        Free,
        WatchAd,
        BuyWithGems
    }

    public CardColorType colorType;

    /// <summary>
    /// Index into coinPiles and gemPiles that picks the pile shown when only one currency is
    /// rewarded.
    /// </summary>
    public int level;

    public bool isPopular;
    public RectTransform rect;

    [Header("Design")]
    public Design design;
    public RectTransform underButtonRect;
    public RectTransform insideButtonRect;
    public RectTransform rewardRect;
    public HorizontalLayoutGroup rewardHorLayoutGroup;
    public HorizontalLayoutGroup rewardTextHorLayoutGroup;

    [Header("Buy Button")]
    public ButtonType buttonType;
    public RectTransform buttonHolder;
    public Button invisibleBuyButton;
    public Button normalBuyButton;
    public Button watchAdButton;
    public Button buyWithGemsButton;
    public Button tryNowButton;
    public Button freeButton;
    public Image gemIconImage;

    [Header("Info")]
    public Text boatNameText;
    public Text gemsRewardText;
    public GameObject gemsRewardHolder;
    public GameObject rewardSeperator;
    public GameObject rewardBoatSeperator;
    public Text coinsRewardText;
    public GameObject coinsRewardHolder;
    public PowerDescription powerDescription;
    public GameObject timerHolder;
    public Text timerText;

    [Header("Graphics")]
    public Transform boatGraphics;
    public Transform boatHolder;
    public RectTransform boatContents;
    public Text gemsPriceText;
    public Text priceText;
    public GameObject indicator;
    public Image backgroundImage;
    public Image borderImage;
    public GameObject removeAdsGraphics;
    public GameObject[] coinPiles;
    public GameObject[] gemPiles;
    public GameObject gemsAndCoinsPile;
    public GameObject popularGraphics;
    public GameObject bigPopularGraphics;

    /// <summary>
    /// The offer shown. Refresh does nothing while it is null.
    /// </summary>
    internal OfferData data;

    /// <summary>
    /// Boat preview under boatHolder. Each Refresh destroys it and spawns a new one.
    /// </summary>
    private Transform spawnedBoat;

    /// <summary>
    /// Static, so it is shared by every card. It is set to the button holder of the card whose free
    /// or ad gem reward was claimed last.
    /// </summary>
    public static Transform currentOffer;

    /// <summary>
    /// Countdown handle. LateUpdate starts a countdown only while this is null. A free claim and
    /// the countdown's own end both clear it.
    /// </summary>
    private Coroutine timerCoroutine;

    /// <summary>
    /// Mesh renderers of the spawned boat. Update fades them and Refresh destroys their materials.
    /// </summary>
    private List<MeshRenderer> rends = new List<MeshRenderer>();

    /// <summary>
    /// CanvasGroup alpha does not reach mesh renderers, so the store menu's alpha is copied into
    /// _Visibility on every boat material each frame. This makes the 3D preview fade together with
    /// the UI.
    /// </summary>
    private void Update()
    {
        var alpha = The.gameUI.storeMenu.canvasGroup.alpha;

        foreach (var rend in rends)
        {
            foreach (var m in rend.materials)
            {
                m.SetFloat("_Visibility", alpha);
            }
        }
    }

    public void Refresh()
    {
        if (data == null) return;

        // The previous boat's material copies go with it.
        foreach (var rend in rends)
        {
            if (rend) foreach (var m in rend.materials) Destroy(m);
        }
        rends.Clear();

        gemsRewardHolder.gameObject.SetActive(false);
        rewardSeperator.SetActive(false);
        rewardBoatSeperator.SetActive(false);
        coinsRewardHolder.gameObject.SetActive(false);
        boatNameText.gameObject.SetActive(false);
        timerHolder.SetActive(false);

        foreach (var pile in coinPiles)
        {
            pile.SetActive(false);
        }

        foreach (var pile in gemPiles)
        {
            pile.SetActive(false);
        }

        gemsAndCoinsPile.SetActive(false);

        // A "+" marks rewards gained for free or by watching an ad. For example, 50 coins on a
        // WatchAd card reads "+50", while a paid card shows "50".
        var prefix = "";
        if (buttonType == ButtonType.Free || buttonType == ButtonType.WatchAd) 
        {
            prefix = "+";
        }

        if (data.coins > 0 && coinsRewardText && coinsRewardHolder)
        {
            coinsRewardHolder.gameObject.SetActive(true);
            coinsRewardText.text = prefix + data.coins;
        }

        if (data.gems > 0 && gemsRewardText && gemsRewardHolder)
        {
            gemsRewardHolder.gameObject.SetActive(true);
            gemsRewardText.text = prefix + data.gems;
        }

        if (data.skin != null)
        {
            boatNameText.text = data.skin.shipTitle.ToUpper();
            boatNameText.gameObject.SetActive(true);

            // The separator between the boat name and the currencies appears only when the offer
            // also gives coins or gems.
            if (data.coins > 0 || data.gems > 0)
            {
                rewardBoatSeperator.SetActive(true);
            }
        }

        // With both currencies, one combined pile and a separator between the two texts are shown.
        // Otherwise the level-indexed pile is shown for whichever currency is nonzero.
        if (data.gems > 0 && data.coins > 0)
        {
            if (rewardSeperator) rewardSeperator.SetActive(true);
            if (gemsAndCoinsPile) gemsAndCoinsPile.gameObject.SetActive(true);
        }
        else
        {
            if (data.coins > 0 && (coinPiles != null && coinPiles.Length > 0)) coinPiles[level].SetActive(true);
            if (data.gems > 0 && (gemPiles != null && gemPiles.Length > 0)) gemPiles[level].SetActive(true);
        }

        removeAdsGraphics.SetActive(data.removeAds);

        // The first background entry whose color equals colorType supplies both sprites. If none
        // match, the sprites already set are kept.
        foreach (var bg in The.gameUI.storeMenu.cardBackgrounds)
        {
            if (bg.color == colorType)
            {
                backgroundImage.sprite = bg.backgroundSprite;
                borderImage.sprite = bg.borderSprite;
                break;
            }
        }

        popularGraphics.SetActive(false);
        bigPopularGraphics.SetActive(false);

        // Each design sets card size, reward-area insets, alignment, boat offset and scale, and
        // where the button holder sits. Small and Medium place it at underButtonRect and Wide at
        // insideButtonRect. A popular Small card gets the small badge, the other designs the big
        // one.
        switch (design)
        {
            case Design.Small:

                if (isPopular)
                {
                    popularGraphics.SetActive(true);
                }

                rect.sizeDelta = new Vector2(226, 303);

                rewardRect.offsetMin = new Vector2(0, 0);
                rewardRect.offsetMax = new Vector2(0, -46);

                rewardHorLayoutGroup.childAlignment = TextAnchor.MiddleCenter;
                rewardTextHorLayoutGroup.padding.right = 35;

                boatContents.anchoredPosition = Vector2.zero;
                boatContents.localScale = Vector3.one;

                SetRectHolder(buttonHolder, underButtonRect);

                break;
            case Design.Medium:

                if (isPopular)
                {
                    bigPopularGraphics.SetActive(true);
                }

                rect.sizeDelta = new Vector2(474, 303);

                rewardRect.offsetMin = new Vector2(0, 0);
                rewardRect.offsetMax = new Vector2(0, -68);

                rewardHorLayoutGroup.childAlignment = TextAnchor.MiddleLeft;

                boatContents.anchoredPosition = new Vector2(0, -15);
                boatContents.localScale = Vector3.one * 0.8f;

                SetRectHolder(buttonHolder, underButtonRect);
                break;
            case Design.Wide:

                if (isPopular)
                {
                    bigPopularGraphics.SetActive(true);
                }

                rect.sizeDelta = new Vector2(722, 321);

                rewardRect.offsetMin = new Vector2(34, 0);
                rewardRect.offsetMax = new Vector2(-261, -26);

                rewardHorLayoutGroup.childAlignment = TextAnchor.MiddleLeft;

                boatContents.anchoredPosition = Vector2.zero;
                boatContents.localScale = Vector3.one;

                SetRectHolder(buttonHolder, insideButtonRect);
                break;
        }

        normalBuyButton.gameObject.SetActive(false);
        watchAdButton.gameObject.SetActive(false);
        buyWithGemsButton.gameObject.SetActive(false);
        freeButton.gameObject.SetActive(false);
        indicator.gameObject.SetActive(false);

        switch (buttonType)
        {
            case ButtonType.Normal:
                normalBuyButton.gameObject.SetActive(true);
                priceText.text = GetPriceText();
                break;
            case ButtonType.Free:
                freeButton.gameObject.SetActive(true);
                break;
            case ButtonType.WatchAd:
                watchAdButton.gameObject.SetActive(true);
                // The ad button and the invisible buy button are usable only while an incentivized
                // ad is available.
                watchAdButton.interactable = Heyzap.HZIncentivizedAd.IsAvailable();
                invisibleBuyButton.interactable = watchAdButton.interactable;
                break;
            case ButtonType.BuyWithGems:
                buyWithGemsButton.gameObject.SetActive(true);

                // Green sprites mean the skin is affordable, blue that it is not. Both the normal
                // and pressed sprites are swapped. The button stays clickable either way, because
                // Click handles a shortfall.
                if (Var.totalGems >= data.skin.price)
                {
                    buyWithGemsButton.GetComponent<Image>().sprite = The.resources.sprites.buttonGreen;
                    var spriteState = buyWithGemsButton.spriteState;
                    spriteState.pressedSprite = The.resources.sprites.buttonGreenPressed;
                    buyWithGemsButton.spriteState = spriteState;
                }
                else
                {
                    buyWithGemsButton.GetComponent<Image>().sprite = The.resources.sprites.buttonBlue;
                    var spriteState = buyWithGemsButton.spriteState;
                    spriteState.pressedSprite = The.resources.sprites.buttonBluePressed;
                    buyWithGemsButton.spriteState = spriteState;
                }

                gemsPriceText.text = GetPriceText();

                if (data.skin)
                {
                    buyWithGemsButton.interactable = true;
                    invisibleBuyButton.interactable = true;

                    gemIconImage.sprite = The.gameUI.activeGemSprite;
                }

                break;
        }

        boatGraphics.gameObject.SetActive(false);
        
        if (spawnedBoat != null) Destroy(spawnedBoat.gameObject);

        // The boat preview area is visible only for skin offers.
        boatHolder.parent.gameObject.SetActive(data.skin != null);

        // Try-now shows for currency-only offers or skins other than the one in use, and only
        // while an ad is available.
        var canTry = (!data.skin) || (data.skin && data.skin.name != The.player.currentSkin.name);
        canTry = canTry && Heyzap.HZIncentivizedAd.IsAvailable();
        
        tryNowButton.gameObject.SetActive(canTry);

        powerDescription.gameObject.SetActive(false);
        if (data.skin != null)
        {
            boatGraphics.gameObject.SetActive(true);

            spawnedBoat = Instantiate(data.skin, boatHolder).transform;
            spawnedBoat.localPosition = data.skin.uiOffset;
            spawnedBoat.localScale = Vector3.one;
            spawnedBoat.localRotation = Quaternion.identity;

            // Each renderer moves to layer 5, Unity's built-in UI layer. Each material gets the
            // opaque UI shader, _Curve 0 and render queue 3100, which is after the standard
            // transparent queue at 3000.
            foreach (var rend in spawnedBoat.GetComponentsInChildren<MeshRenderer>())
            {
                rends.Add(rend);

                rend.gameObject.layer = 5;

                foreach (var m in rend.materials)
                {
                    m.shader = The.resources.shaders.standardOpaque;
                    m.SetFloat("_Curve", 0);
                    m.renderQueue = 3100;
                }
            }


            // Only the first power is described, and only when its type is not None.
            if (data.skin.powers != null && data.skin.powers.Count > 0)
            {
                if (data.skin.powers[0].type != BoatPower.Type.None)
                {
                    powerDescription.gameObject.SetActive(true);
                    powerDescription.SetPower(data.skin.powers[0]);
                }
            }
        }
    }

    /// <summary>
    /// For timed offers, the card becomes available once TimedGemsWaitTimeHours exceeds
    /// offerWaitTimeHours. Then the timer hides and the free buttons enable. Otherwise the buttons
    /// lock, the timer shows and a countdown starts if none is running. This runs every frame, so
    /// it overrides button states that Refresh sets. The indicator follows freeButton.
    /// </summary>
    private void LateUpdate()
    {
        if (data != null && data.timedOffer)
        {
            if ((The.gameUI.storeMenu.TimedGemsWaitTimeHours() > data.offerWaitTimeHours))
            {
                timerHolder.SetActive(false);

                freeButton.interactable = true;
                invisibleBuyButton.interactable = true;
            }
            else
            {
                timerHolder.SetActive(true);

                freeButton.interactable = false;
                invisibleBuyButton.interactable = false;

                if (timerCoroutine == null)
                {
                    timerCoroutine = StartCoroutine(TimerCoroutine());
                }
            }

            indicator.SetActive(freeButton.interactable);
        }
    }

    /// <summary>
    /// Normal uses the store price for the Android purchase id, or "BUY" when that is blank. Free
    /// gives "FREE" and WatchAd gives nothing. Gems give the skin price, or "???" when there is no
    /// skin.
    /// </summary>
    private string GetPriceText()
    {
        switch (buttonType)
        {
            case ButtonType.Normal:
                string price = null;
                price = The.purchaser.GetPrice(data.purchaseIdAndroid);
                if (string.IsNullOrWhiteSpace(price))
                {
                    price = "BUY";
                }
                return price;
            case ButtonType.Free:
                return "FREE";
            case ButtonType.WatchAd:
                return "";
            case ButtonType.BuyWithGems:
                if (data.skin != null)
                {
                    return data.skin.price.ToString();
                }
                return "???";
        }
        return "";
    }

    /// <summary>
    /// Moves sourceRect beside targetRect and copies its layout so it takes the target's place.
    /// Anchors are copied before offsets because offsets are measured from the anchors, so the
    /// order yields the target's exact rectangle.
    /// </summary>
    private void SetRectHolder(RectTransform sourceRect, RectTransform targetRect)
    {
        sourceRect.SetParent(targetRect.parent);

        sourceRect.anchorMax = targetRect.anchorMax;
        sourceRect.anchorMin = targetRect.anchorMin;

        sourceRect.offsetMax = targetRect.offsetMax;
        sourceRect.offsetMin = targetRect.offsetMin;

        sourceRect.anchoredPosition3D = targetRect.anchoredPosition3D;
    }

    public void Click()
    {
        switch (buttonType)
        {
            case ButtonType.Normal:
                var purchaseId = "";

                purchaseId = data.purchaseIdAndroid;

                // A skin offer is bought only when it is flagged buyForRealCurrency. Otherwise a
                // remove-ads or consumable purchase runs. An offer that matches none of these does
                // nothing.
                if (data.skin != null)
                {
                    if (data.skin.buyForRealCurrency)
                        The.purchaser.BuyBoat(purchaseId, data.coins, data.gems, buttonHolder);
                }
                else if (data.removeAds)
                {
                    The.purchaser.BuyRemoveAds(data.coins, data.gems, buttonHolder);
                }
                else if (data.consumable)
                {
                    The.purchaser.BuyConsumable(purchaseId, data.coins, data.gems, buttonHolder);
                }

                break;
            case ButtonType.Free:
                // Grants the timed gems and stores the new gem time, then refreshes. The button is
                // locked and the countdown handle cleared, so the next LateUpdate starts a fresh
                // countdown from the new time. Last, the whole store menu is refreshed.
                currentOffer = buttonHolder.transform;

                The.gameUI.GemsForTimeComplete();
                The.gameUI.storeMenu.SetGemTime();

                Refresh();

                freeButton.interactable = false;
                invisibleBuyButton.interactable = false;
                timerHolder.SetActive(true);
                indicator.SetActive(false);

                if (timerCoroutine != null) StopCoroutine(timerCoroutine);
                timerCoroutine = null;

                The.gameUI.storeMenu.Refresh(false);

                break;
            case ButtonType.WatchAd:
                WatchAd();
                break;
            case ButtonType.BuyWithGems:
                // If the skin is affordable it is bought and selected. Otherwise a gem offer
                // covers the shortfall; for example, a price of 500 with 320 gems asks for 180.
                if (Var.totalGems >= data.skin.price)
                {
                    The.gameLogic.BuySkin(data.skin, true);
                    The.gameUI.shopMenu.currentSkin = data.skin;
                    The.gameLogic.SelectBoatToPlay(data.skin);
                }
                else
                {
                    StoreScreen.shouldRefreshBoatOffer = false;
                    The.shopMenu.ShowGemOffer(data.skin.price - Var.totalGems);
                }
                break;
        }
    }

    /// <summary>
    /// Needs an internet connection and shows the couldNotConnect error without one. A currency
    /// offer grants gems for the ad and refreshes. A skin offer starts a trial of that boat.
    /// </summary>
    public void WatchAd()
    {
        if (!GameLogic.CheckInternetConnection())
        {
            The.purchaser.ShowError("couldNotConnect");
            return;
        }

        if (data.skin == null)
        {
            currentOffer = buttonHolder.transform;

            The.gameLogic.GemsForAds();

            Refresh();
        }
        else
        {
            The.gameLogic.TryBoat(data.skin);
        }
    }

    IEnumerator TimerCoroutine()
    {
        var rewardTime = new System.DateTime(long.Parse(PlayerPrefs.GetString("lastGemsTime", "0"))); ;
        // The stored string is read as a file-time tick count. The offer's wait hours are then
        // added to get the time the reward unlocks.
        rewardTime = System.DateTime.FromFileTime(long.Parse(PlayerPrefs.GetString("lastGemsTime", "0")));
        rewardTime = rewardTime.AddHours(data.offerWaitTimeHours);

        while (true)
        {
            if (System.DateTime.Now.CompareTo(rewardTime) >= 0) break;
            // Shows the remaining time as HH:MM:SS, updated every real second regardless of time
            // scale. For example, 1 h 5 min 9 s left reads "01:05:09".
            timerText.text = (rewardTime.Subtract(System.DateTime.Now).Hours).ToString("00") + ":" + (rewardTime.Subtract(System.DateTime.Now).Minutes).ToString("00") + ":" + (rewardTime.Subtract(System.DateTime.Now).Seconds).ToString("00");
            yield return new WaitForSecondsRealtime(1);
        }

        // When the countdown ends, the stored time is reset to "0", the handle is cleared and the
        // card rebuilds.
        PlayerPrefs.SetString("lastGemsTime", "0");

        timerCoroutine = null;

        Refresh();
    }    
}
