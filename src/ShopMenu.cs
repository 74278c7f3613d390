/*
 * Shows the boat shop: a scrolling grid of boat cards grouped by collection, and an info page for
 * one selected boat with buttons to use or try it. Open loads the shop data and calls Refresh.
 * Refresh lays the grid out only on first use or when the number of visible boats changes, and it
 * refreshes every card each time. Close saves the data and raises the static hasNewShips flag if
 * any unbought boat is now affordable. The selection is shared state: currentSkin and
 * currentUISkin must both be set before OpenInfoPage or RefreshSkinInfoScreen show anything, and
 * CloseInfoPage clears them. TryBoatSelected branches on whether the game is at the main menu or
 * at game over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class ShopMenu : MenuScreen
{
    [Header("Shop")]
    public GameObject shopPage;
    public GameObject infoPage;
    public Text distanceText;
    public CanvasGroup shipCanvasGroup;
    public ScrollRect scrollRect;
    public RectTransform skinHolderRect;
    public RectTransform positionBar;
    public RectTransform positionDot;

    [Header("Shop templates")]
    public ShopSmallCard smallCardTemplate;
    public RectTransform emptySmallCardTemplate;
    public Text sectionTitleTemplate;
    public RectTransform sectionBackgroundTemplate;

    [Header("Boat info screen")]
    public UIShipSkin bigSkinCard;
    public Text collectionTitleText;
    public Text shipCountText;
    public UseSkinButton useButton;
    public TrySkinButton tryButton;

    [Header("Other")]
    public OfferData[] gemOffers;

    public int shipCount;
    /// <summary>
    /// Cards built by Refresh; each is refreshed and reset on every Refresh and destroyed by
    /// ClearSkins.
    /// </summary>
    private List<ShopSmallCard> generatedCards = new List<ShopSmallCard>();
    /// <summary>
    /// Holds everything else Refresh instantiates (filler cards, section titles and the first
    /// section's background), so ClearSkins removes all of it in one pass.
    /// </summary>
    private List<RectTransform> generatedEmptyCards = new List<RectTransform>();
    public Vector2 distanceDotTarget;
    private int previousPosition = 1;
    /// <summary>
    /// Static, so it outlives this screen; cleared when the shop opens and set on Close when some
    /// unbought boat costs no more than the gems held.
    /// </summary>
    public static bool hasNewShips;

    /// <summary>
    /// Besides the main-menu trial, holds the skin found by name in the game-over branch of
    /// TryBoatSelected.
    /// </summary>
    public ShipSkin trySkin;
    internal ShipSkin currentSkin;
    internal ShopSmallCard currentUISkin;

    /// <summary>
    /// False until Refresh has built the grid once; while false, Refresh always builds it.
    /// </summary>
    bool skinsHaveGenerated;

    public override void Awake()
    {
        base.Awake();

        // Templates are only cloned, so they are hidden to keep them out of the grid.
        smallCardTemplate.gameObject.SetActive(false);
        emptySmallCardTemplate.gameObject.SetActive(false);
        sectionTitleTemplate.gameObject.SetActive(false);
        sectionBackgroundTemplate.gameObject.SetActive(false);

        // The shop starts on the grid with no boat selected.
        CloseInfoPage();
    }

    public override void Open(bool useAnimation = true, bool setPreviousMenu = true)
    {
        base.Open(useAnimation, setPreviousMenu);

        DehighlightAllCards();
        hasNewShips = false;
        // Loaded before Refresh, because Refresh counts visible boats and builds cards from the
        // bought list.
        Var.LoadShopData();
        Refresh();
        The.gameUI.HideProgressBar();
        AnalyticsEvent.StoreOpened(StoreType.Premium);
    }

    public void CloseInfoPage()
    {
        infoPage.SetActive(false);
        // Returns the selected card to its grid look before the selection is forgotten.
        if (currentUISkin)
        {
            currentUISkin.ZoomIn();
            currentUISkin = null;
        }
        currentSkin = null;
    }

    public void OpenInfoPage()
    {
        infoPage.SetActive(true);
        useButton.button.interactable = true;

        if (currentSkin)
        {
            // The big card is filled only when a boat is selected; RefreshSkinInfoScreen also
            // returns early without one.
            bigSkinCard.Setup(currentSkin, false);
            bigSkinCard.parentCanvas = canvasGroup;
        }

        RefreshSkinInfoScreen();
    }

    public override void Close(bool useAnimation = true)
    {
        base.Close(useAnimation);
        Var.SaveShopData();

        // Stops at the first unbought boat whose price is at most totalGems. Example: with 300
        // gems, an unbought boat priced 250 sets the flag.
        foreach (var skin in The.gameLogic.shipSkins)
        {
            if (!Var.boughtShips.Contains(skin.name) && Var.totalGems >= skin.price)
            {
                hasNewShips = true;
                break;
            }
        }
    }

    public void BuySkinAfterSocial(ShipSkin skin)
    {
        // Needs a selected card, since currentUISkin is used without a check.
        Audio.PlayClip(The.resources.sounds.socialUnlock, 1, false);
        The.gameLogic.UnlockSkin(skin);
        currentUISkin.Unlock();
        RefreshSkinInfoScreen();
    }

    private void OnDisable()
    {
        // Leaving the shop by any path drops the selection, so the next visit starts on the grid.
        CloseInfoPage();
    }

    public void InfoPageBackButton()
    {
        The.gameUI.ClickFeedback();
        CloseInfoPage();
    }

    public void BackButton()
    {
        The.gameUI.ClickFeedback();

        // From the info page, Back only returns to the grid; otherwise the shop is left for the
        // main screen.
        if (infoPage.activeSelf)
        {
            CloseInfoPage();
        }
        else
        {
            The.gameUI.Refresh();
            MenuScreen.Open(The.gameUI.mainScreen);
            The.gameUI.EnableInteractivity();
        }
    }

    public void TrySkinButton()
    {
        The.gameUI.ClickFeedback();
        // Does nothing when no boat is selected.
        if (currentSkin)
        {
            The.gameLogic.TryBoat(currentSkin);
        }
    }

    public void ShowGemOffer(int gemsNeeded)
    {
        // Picks the first offer whose gems reach gemsNeeded. If none does, the loop leaves the
        // last offer; with an empty array, the fresh OfferData is kept. Example: offers of 100,
        // 500 and 1200 with gemsNeeded 300 give 500, and with 2000 they give 1200.
        OfferData offerToShow = new OfferData();
        foreach (var offer in gemOffers)
        {
            offerToShow = offer;
            if (offer.gems >= gemsNeeded)
            {
                break;
            }
        }
        // The popup's previous menu is the first open screen in this order, falling back to
        // whatever menu is current.
        MenuScreen parent = MenuScreen.currentMenu;

        if(The.gameUI.shopMenu.open)
            parent = The.gameUI.shopMenu;
        else if(The.gameUI.storeMenu.open)
            parent = The.gameUI.storeMenu;
        else if (The.gameUI.gameOverScreen.open)
            parent = The.gameUI.gameOverScreen;
        else if (The.gameUI.mainScreen.open)
            parent = The.gameUI.mainScreen;
        else if (The.gameUI.specialBoatPopup.open)
            parent = The.gameUI.specialBoatPopup;

        MenuScreen.Open(The.gameUI.offerPopup);
        The.gameUI.offerPopup.previousMenu = parent;
        // Gems come from the chosen offer; only the Android purchase id is passed.
        The.gameUI.offerPopup.Setup(CurrencyType.Secondary, offerToShow.gems, 0, offerToShow.purchaseIdAndroid);
    }

    /// <summary>
    /// This is called from a button on the info page.
    /// </summary>
    public void TryBoatSelected()
    {
        if (The.gameLogic.gameState == GameState.MainMenu)
        {
            // Main-menu branch: marks the selected boat as a trial, picks it to play and fades
            // into a run. currentSkin must be set here.
            trySkin = currentSkin;

            // RefreshSkinInfoScreen compares against this temporary pick to hide the try button.
            Var.tempSelectedShip = currentSkin.name;
            if (currentUISkin)
            {
                currentUISkin.Unlock();
            }
            // The trial flag lives on the skin itself; the field is only a handle here and is
            // cleared at once.
            trySkin.tryShip = true;
            trySkin = null;
            RefreshSkinInfoScreen();
            The.gameLogic.SelectBoatToPlay(currentSkin);

            if (The.gameUI.storeMenu.open)
            {
                // Coming from the store, the main screen is opened only when no boss is set.
                if (!Var.currentBoss)
                {
                    MenuScreen.Open(The.gameUI.mainScreen);
                }
                The.gameUI.EnableInteractivity();
            }

            The.gameUI.fadeAnimator.SetTrigger("FadeToGame");
        }
        else if (The.gameLogic.gameState == GameState.GameOver)
        {
            // Game-over branch: The.gameLogic.trySkin holds a boat name. The matching skin is
            // flagged as a trial, then the game is reset with a zero score.
            if (The.gameLogic.trySkin != null)
            {
                foreach (var skin in The.gameLogic.shipSkins)
                {
                    if (skin.name == The.gameLogic.trySkin)
                    {
                        trySkin = skin;
                        break;
                    }
                }

                Var.tempSelectedShip = The.gameLogic.trySkin;
                // If no boat has that name, trySkin keeps whatever it held before.
                trySkin.tryShip = true;

                Var.scoreInRun = 0;
                The.gameLogic.trySkin = null;
                The.gameUI.ShowBlocker("connecting");
                The.gameUI.ResetGame();
            }
        }
    }

    public void ShowUnlockEffect()
    {
        // Does nothing when no card is selected.
        if (!currentUISkin) return;

        currentUISkin.Unlock();
    }

    /// <summary>
    /// Clones the card template under parent and zeroes its local position, rotation and scale. It
    /// then names the clone after the boat and fills it in. The canvas group is passed on only when
    /// one is given.
    /// </summary>
    public ShopSmallCard CreateShopItem(Transform parent, ShipSkin ship, CanvasGroup CGroup = null)
    {
        ShopSmallCard newItem = GameObject.Instantiate(smallCardTemplate, parent);
        newItem.transform.localPosition = Vector3.zero;
        newItem.transform.localRotation = Quaternion.identity;
        newItem.transform.localScale = Vector3.one;
        newItem.gameObject.SetActive(true);
        if(CGroup != null)
        {
            newItem.parentCanvas = CGroup;
        }

        newItem.gameObject.name = ship.name;
        newItem.Setup(ship, false);

        return newItem;
    }

    /// <summary>
    /// Same as CreateShopItem, but for the blank filler card that pads short rows.
    /// </summary>
    public RectTransform CreateEmptyShopItem(Transform parent)
    {
        RectTransform emptyItem = GameObject.Instantiate(emptySmallCardTemplate, parent);
        emptyItem.localPosition = Vector3.zero;
        emptyItem.localRotation = Quaternion.identity;
        emptyItem.localScale = Vector3.one;
        emptyItem.gameObject.SetActive(true);
        return emptyItem;
    }

    /// <summary>
    /// Places the background at pos and stretches it to height, keeping the template's width.
    /// </summary>
    public RectTransform CreateSectionBackground(Transform parent, Vector2 pos, float height)
    {
        RectTransform back = GameObject.Instantiate(sectionBackgroundTemplate, parent);
        back.anchoredPosition = pos;
        back.localRotation = Quaternion.identity;
        back.localScale = Vector3.one;
        back.sizeDelta = new Vector2(back.sizeDelta.x, height);
        back.gameObject.SetActive(true);
        return back;
    }

    /// <summary>
    /// Visible boats are those that are not secret or are already bought. The grid is rebuilt only
    /// when none exists yet or when their count differs from shipCount, and the rebuild recounts
    /// it.
    /// </summary>
    public void Refresh()
    {
        // Laid out again when a secret boat has been won or lost since, so its card shows or goes.
        if (!skinsHaveGenerated || shipCount != The.gameLogic.shipSkins.Count(skin => !skin.isSecret || Var.boughtShips.Contains(skin.name)))
        {
            // Everything from the previous layout is destroyed before new items are placed.
            ClearSkins();
            shipCount = 0;

            string currentShipName = The.player.currentSkin.gameObject.name;
            RectTransform cardTransform = (RectTransform)smallCardTemplate.transform;
            // A fixed four-column grid with 20-unit gaps; every cell has the template card's size.
            int columns = 4;
            Vector2 cardGapSize = new Vector2(20, 20);

            // Centres the row: half the width of four cells, moved in by half a gap. Example: a
            // 160-wide card makes each cell 180, so x starts at -360 + 10 = -350 and the columns
            // sit at -350, -170, 10 and 190.
            Vector2 startAt = new Vector2(-((cardTransform.sizeDelta.x + cardGapSize.x) * columns) * 0.5f + cardGapSize.x * 0.5f, 0);
            Vector2 offset = Vector2.zero;

            // One section per CollectionType name, in enum order; skins match by comparing their
            // collection's name with this string.
            string[] collections = Enum.GetNames(typeof(ShipSkin.CollectionType));
            for (int i = 0; i < collections.Length; i++)
            {
                int lineCounter = 0;
                // Counts the card rows in the section and is used only to size the background.
                int lineTotal = 1;
                RectTransform lastCard = null;
                RectTransform bg = null;

                string sectionText = ShipSkin.GetLocalizedCollectionString(collections[i]).ToUpper();

                Text title = Instantiate(sectionTitleTemplate, skinHolderRect);
                title.gameObject.name = collections[i];
                title.text = sectionText;
                RectTransform titleTransform = title.rectTransform;
                // The title sits one gap below the current offset, at the first column's x.
                titleTransform.anchoredPosition3D = new Vector3(startAt.x, startAt.y + offset.y - cardGapSize.y, 0);
                titleTransform.gameObject.SetActive(true);
                // Titles and the background are cleared with the empty cards.
                generatedEmptyCards.Add(titleTransform);

                offset.x = 0;
                offset.y -= titleTransform.sizeDelta.y + cardGapSize.y;

                // Only the first section gets a background.
                if (i == 0)
                {
                    bg = CreateSectionBackground(skinHolderRect, new Vector2(0, titleTransform.anchoredPosition.y), 100);
                    generatedEmptyCards.Add(bg);
                }

                foreach (ShipSkin skin in The.gameLogic.shipSkins)
                {
                    if (skin.collection.ToString() != collections[i]) continue;
                    // Secret boats appear only once bought.
                    if (skin.isSecret && !Var.boughtShips.Contains(skin.name)) continue;

                    shipCount++;

                    ShopSmallCard ui = CreateShopItem(skinHolderRect, skin, canvasGroup);
                    RectTransform transform = (RectTransform)ui.transform;
                    lastCard = transform;

                    // A fifth card in a row wraps: the counter resets and the offset moves down
                    // one card height plus a gap.
                    if (lineCounter >= columns)
                    {
                        lineCounter = 0;
                        offset.y -= transform.sizeDelta.y + cardGapSize.y;
                        lineTotal++;
                    }

                    // For the 160-wide example, columns 0 to 3 get x offsets 0, 180, 360 and 540.
                    offset.x = (transform.sizeDelta.x + cardGapSize.x) * lineCounter;
                    lineCounter++;

                    transform.anchoredPosition = startAt + offset;
                    // Records the card's resting position right after it is placed.
                    ui.origPosition = ui.transform.localPosition;
                    generatedCards.Add(ui);
                }

                // Pads the last row with blanks up to four columns. A full last row (counter at 4)
                // gets none, and a section with no boats gets a whole row of four.
                if (lineCounter < columns)
                {
                    int count = columns - lineCounter;

                    for (int j = 0; j < count; j++)
                    {
                        RectTransform transform = CreateEmptyShopItem(skinHolderRect);
                        offset.x = (transform.sizeDelta.x + cardGapSize.x) * lineCounter;
                        lineCounter++;

                        transform.anchoredPosition = startAt + offset;

                        generatedEmptyCards.Add(transform);
                    }
                    lineCounter = 0;
                }

                // Moves below the last card row, but only if the section had a boat.
                if (lastCard)
                {
                    offset.y -= lastCard.sizeDelta.y + cardGapSize.y;
                }

                if(bg)
                {
                    RectTransform c = (RectTransform)smallCardTemplate.transform;
                    // Each row adds card height + gap + half the title height. Example: card 200
                    // and title 40 give 2 × (200 + 20 + 20) = 480 for two rows.
                    bg.sizeDelta = new Vector2(bg.sizeDelta.x, (lineTotal * (c.sizeDelta.y + cardGapSize.y + title.rectTransform.sizeDelta.y * 0.5f)));
                }
            }

            Vector2 shipScreenSize = skinHolderRect.sizeDelta;
            // The holder height covers all laid-out content plus a fixed 650 units.
            shipScreenSize.y = -offset.y + 650;
            skinHolderRect.sizeDelta = shipScreenSize;
            skinsHaveGenerated = true;
        }
        // Runs even without a rebuild, so the info page follows any change in bought state.
        RefreshSkinInfoScreen();

        foreach(var card in generatedCards)
        {
            card.Refresh();
            card.ResetTransform();
        }
    }

    public void RefreshAllCards()
    {
        foreach(var card in generatedCards)
        {
            card.Refresh();
        }
    }

    public void DehighlightAllCards()
    {
        foreach(var card in generatedCards)
        {
            if (card == this) continue;
            card.ToggleHighlight(false);
        }
    }

    public void RefreshSkinInfoScreen()
    {
        // Needs both a selected boat and its card; otherwise nothing on the page changes.
        if (!currentSkin || !currentUISkin) return;
        
        useButton.gameObject.SetActive(true);
        // The try button starts hidden and is shown below only when every condition holds.
        tryButton.gameObject.SetActive(false);

        useButton.skin = currentSkin;
        useButton.UiSkin = currentUISkin;
        bigSkinCard.SetState(currentUISkin.state);

        collectionTitleText.text = ShipSkin.GetLocalizedCollectionString(currentSkin.collection).ToUpper();

        // totalCount counts every boat in the collection, secret ones included; countControll
        // counts the bought names in it, giving text such as "3/8".
        int totalCount = 0;
        int countControll = 0;

        foreach (var skin in The.gameLogic.shipSkins)
        {
            if (skin.collection == currentSkin.collection)
            {
                totalCount++;
            }
        }

        foreach (var skin in Var.boughtShips)
        {
            if(The.gameLogic.GetSkinByName(skin).collection == currentSkin.collection)
                countControll++;
        }

        shipCountText.text = countControll + "/" + totalCount;

        useButton.Refresh();
        // A boat the use button offers to play gets no try button.
        if (useButton.type == UseSkinButtonType.Play)
        {
            tryButton.gameObject.SetActive(false);
        }
        else
        {
            // Try is offered only for a boat that has powers and allows trials, and that is
            // neither the player's current boat nor the temporary pick.
            bool shouldDisplayTryButton = currentSkin.HasPowers() && currentSkin.canTry && currentSkin.name != The.player.currentSkin.name && currentSkin.name != Var.tempSelectedShip;
            tryButton.gameObject.SetActive(shouldDisplayTryButton);

            // Clickable only while a Heyzap incentivized ad is available.
            if(tryButton.gameObject.activeSelf)
                tryButton.button.interactable = Heyzap.HZIncentivizedAd.IsAvailable();
        }
    }

    public void ClearSkins()
    {
        // Null or empty lists are skipped; each list is cleared after its objects are destroyed.
        if (generatedCards != null && generatedCards.Count != 0)
        {
            foreach (ShopSmallCard card in generatedCards)
            {
                Destroy(card.gameObject);
            }

            generatedCards.Clear();
        }

        if (generatedEmptyCards != null && generatedEmptyCards.Count != 0)
        {
            foreach (RectTransform card in generatedEmptyCards)
            {
                Destroy(card.gameObject);
            }

            generatedEmptyCards.Clear();
        }
    }
}
