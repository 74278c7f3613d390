/*
 * Shows the gem store: an optional daily boat offer, three paid gem packs, and free cards for
 * watching an ad, for waiting and for removing ads. Open picks the daily offer, starts the
 * two-page daily scroller at a random end and calls Refresh. Refresh destroys every card and page
 * icon it made before and builds them again from the offer data and Var settings. Update fades the
 * two page icons with the scroll position and, while nothing is pressed, pushes the scroller
 * toward the nearer end. Timed free gems are tracked by a file-time string in PlayerPrefs, read by
 * TimedGemsWaitTimeHours and written by SetGemTime.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Analytics;

using UnityEngine.SocialPlatforms;

using System.Text;

public class StoreScreen : MenuScreen
{
    [Header("Store")]
    public RectTransform dailyOffersSection;
    public RectTransform gemsSection;
    public RectTransform freeOffersSection;
    public RectTransform adsOffersSection;
    public ScrollRect dailyScrollRect;
    public Image pageIconTemplate;
    public StoreCard storeCardTemplate;
    public Transform storeContentsHolder;

    public RectTransform dailyCardsHolder;
    public RectTransform coinCardsHolder;
    public RectTransform gemCardsHolder;
    public RectTransform freeCardsHolder;

    /// <summary>
    /// Static. When false, the next Open keeps the previous daily offer; RandomizeDailyOffers then
    /// sets it back to true, so only one re-roll is skipped.
    /// </summary>
    public static bool shouldRefreshBoatOffer = true;
    [Header("Data")]
    public OfferData removeAdsOffer;
    public OfferData[] dailyOffers;
    public OfferData[] dailyOffersSlot1;
    public OfferData[] dailyOffersSlot2;
    public OfferData[] regularOffers;
    private List<Image> pageIcons = new List<Image>();
    private List<StoreCard> generatedCards = new List<StoreCard>();

    [Header("Graphics")]
    public CardBackground[] cardBackgrounds;

    private System.Random rnd;
    /// <summary>
    /// Null when no daily offer is available, which hides the daily section.
    /// </summary>
    private OfferData dailyOffer;

    [Serializable]
    public class CardBackground
    {
        [HideInInspector]
        public string Name;
        public CardColorType color;
        public Sprite backgroundSprite;
        public Sprite borderSprite;
    }

    override public void Open(bool useAnimation = true, bool setPreviousMenu = true)
    {
        base.Open(useAnimation, setPreviousMenu);

        // Templates are hidden on every open so only clones show.
        pageIconTemplate.gameObject.SetActive(false);
        storeCardTemplate.gameObject.SetActive(false);

        RandomizeDailyOffers();

        //Random order of offer sections
        dailyScrollRect.normalizedPosition = Vector2.zero;
        // Half the time, the daily scroller starts at the right end instead of the left.
        if (UnityEngine.Random.value > 0.5)
        {
            dailyScrollRect.normalizedPosition = new Vector2(1, 0);
        }
        // Velocity is cleared so the snapping in Update starts from rest.
        dailyScrollRect.velocity = Vector2.zero;

        The.gameUI.HideProgressBar();
        Refresh();
    }

    private void Update()
    {
        int count = pageIcons.Count;
        for (int i = 0; i < count; i++)
        {
            float alpha = 0;

            // Icon 0 is brightest at the left end and the others at the right; alpha 0 to 1 maps
            // to opacity 0.3 to 1. Example: at x = 0.25, icon 0 gets 0.825 and icon 1 gets 0.475.
            if (i == 0)
                alpha = 1 - dailyScrollRect.normalizedPosition.x;
            else
                alpha = dailyScrollRect.normalizedPosition.x;

            Color c = Color.white;
            c.a = Mathf.Lerp(0.3f, 1, alpha);
            pageIcons[i].color = c;
        }

        // While nothing is pressed, a position strictly between an end and the middle is pushed
        // toward the nearer end, adding 3000 units per second to the velocity each frame. Exactly
        // 0, 0.5 or 1 is left alone.
        if (Input.GetMouseButton(0) == false)
        {
            if (dailyScrollRect.normalizedPosition.x < 0.5f && dailyScrollRect.normalizedPosition.x > 0)
            {
                dailyScrollRect.velocity += new Vector2(3000*Time.deltaTime, 0);
            }
            else if (dailyScrollRect.normalizedPosition.x > 0.5f && dailyScrollRect.normalizedPosition.x < 1)
            {
                dailyScrollRect.velocity += new Vector2(-3000 * Time.deltaTime, 0);
            }
        }
    }

    public override void Close(bool useAnimation = true)
    {
        base.Close(useAnimation);
    }

    public void Refresh(bool refreshRandoms = false)
    {
        rnd = new System.Random(Var.lastDay);
        OfferData offer;

        foreach (var card in generatedCards)
        {
            Destroy(card.gameObject);
        }
        generatedCards.Clear();

        foreach (var icon in pageIcons)
        {
            Destroy(icon.gameObject);
        }
        pageIcons.Clear();

        // The daily section is shown only when there is an offer.
        if (dailyOffer != null)
        {
            dailyOffersSection.gameObject.SetActive(true);
            GenerateCard(storeCardTemplate, dailyOffer, CardColorType.Purple, 1, false, dailyCardsHolder, StoreCard.Design.Wide, StoreCard.ButtonType.Normal);
        }
        else
        {
            dailyOffersSection.gameObject.SetActive(false);
        }

        // Two page icons, matching the two alpha rules in Update.
        int pageCount = 2;
        for (int i = 0; i < pageCount; i++)
        {
            Image newIcon = GameObject.Instantiate(pageIconTemplate, pageIconTemplate.transform.parent);
            newIcon.transform.localPosition = Vector3.zero;
            newIcon.transform.localScale = Vector3.one;
            newIcon.gameObject.SetActive(true);
            newIcon.gameObject.name = "Page" + (i + 1);
            pageIcons.Add(newIcon);
        }

        for (int i = 0; i < 3; i++)
        {
            CardColorType color = CardColorType.Blue;
            bool popular = false;
            // The third pack is marked popular and drawn gold; each pack's index is passed as its
            // level.
            if (i == 2)
            {
                popular = true;
                color = CardColorType.Gold;
            }
            // regularOffers needs at least three entries.
            GenerateCard(storeCardTemplate, regularOffers[i], color, i, popular, gemCardsHolder, StoreCard.Design.Small, StoreCard.ButtonType.Normal);
        }

        // The ad card appears only while today's ad gems are below the daily maximum, and it is
        // built as a fresh OfferData.
        if (Var.gemsForAdsToday < Var.gemsForAdsDayMax)
        {
            offer = ScriptableObject.CreateInstance<OfferData>();
            offer.gems = Var.gemsForAd;
            offer.buttonType = StoreCard.ButtonType.WatchAd;
            GenerateCard(storeCardTemplate, offer, CardColorType.Purple, 1, false, freeCardsHolder, StoreCard.Design.Small, StoreCard.ButtonType.Free);
        }

        // The timed free-gems card is always added, waiting Var.freeGemsWaitTime hours.
        offer = ScriptableObject.CreateInstance<OfferData>();
        offer.gems = Var.gemsForTime;
        offer.buttonType = StoreCard.ButtonType.Free;
        offer.timedOffer = true;
        offer.offerWaitTimeHours = Var.freeGemsWaitTime;
        GenerateCard(storeCardTemplate, offer, CardColorType.Purple, 1, false, freeCardsHolder, StoreCard.Design.Small, StoreCard.ButtonType.Free);

        // The remove-ads card appears only while ads are enabled.
        if (Var.adsEnabled)
        {
            GenerateCard(storeCardTemplate, removeAdsOffer, CardColorType.Purple, 1, false, freeCardsHolder, StoreCard.Design.Small, StoreCard.ButtonType.Free);
        }

        // Forces this screen's layout to be recomputed immediately, twenty times in a row, so the
        // new cards are placed this frame.
        for (int i = 0; i < 20; i++)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform);
        }
    }

    private void GenerateCard(StoreCard cardTemplate, OfferData data, CardColorType colorType, int level, bool popular, RectTransform holder, StoreCard.Design design, StoreCard.ButtonType buttonType)
    {
        StoreCard card = GameObject.Instantiate(cardTemplate, holder);
        card.transform.localPosition = Vector3.zero;
        card.transform.localScale = Vector3.one;

        card.buttonType = data.buttonType;

        // Any offer carrying a skin other than "Duck" becomes a buy-with-gems card; all others
        // keep the offer's own button type.
        if (data.skin != null && data.skin.name != "Duck")
        {
            card.buttonType = StoreCard.ButtonType.BuyWithGems;
        }
        else
        {
            card.buttonType = data.buttonType;
        }

        card.design = design;
        card.data = data;
        card.level = level;
        card.isPopular = popular;
        card.colorType = colorType;
        card.gameObject.SetActive(true);
        card.Refresh();

        generatedCards.Add(card);
    }

    // -1 means first watch.
    public float TimedGemsWaitTimeHours()
    {
        // The stored value is a file time (100 ns ticks) as text; a non-numeric value makes
        // Int64.Parse throw.
        long lastClock = Int64.Parse(PlayerPrefs.GetString("lastGemsTime", "-1"));
        // With no stored time, a time 3 h 57 min in the past is saved and -1 returned, so the next
        // call reports about 3.95 hours.
        if (lastClock == -1)
        {
            DateTime oldDate = DateTime.Now.Subtract(new TimeSpan(3, 57, 0));
            PlayerPrefs.SetString("lastGemsTime", oldDate.ToFileTime().ToString());
            Var.SaveData();
            return -1;
        }
        else
        {
            // Ticks divided by 10,000,000 give seconds, and dividing by 3600 gives hours, capped
            // at 24. Example: 5400 s gives 1.5.
            long elapsedSeconds = (DateTime.Now.ToFileTime() - lastClock) / 10000000;
            return Mathf.Min(24, elapsedSeconds / 3600f);
        }
    }

    // Can also use for first gem ad.
    public void SetGemTime()
    {
        // Restarts the timed-gems wait from now.
        PlayerPrefs.SetString("lastGemsTime", DateTime.Now.ToFileTime().ToString());
        Var.SaveData();
    }

    void RandomizeDailyOffers()
    {
        if (shouldRefreshBoatOffer)
        {
            // Making a list of available boats (if player already has them, they won't be in the list).
            List<OfferData> offers = new List<OfferData>();
            foreach (var offer in dailyOffers)
            {
                // Only offers reporting IsAvailable compete, and each is equally likely to be
                // picked.
                bool available = offer.IsAvailable();
                if (available)
                {
                    offers.Add(offer);
                }
            }

            if (offers.Count > 0)
            {
                dailyOffer = offers[UnityEngine.Random.Range(0, offers.Count)];
            }
            else
            {
                dailyOffer = null;
            }
        }

        shouldRefreshBoatOffer = true;
    }

    private void OnValidate()
    {
        // Runs at edit time only; it sets each entry's Name to its colour so the inspector list is
        // labelled by colour.
        if (Application.isPlaying == false)
        {
            foreach (var card in cardBackgrounds)
            {
                card.Name = card.color.ToString();
            }
        }
    }

    public void BackButton()
    {
        The.gameUI.ClickFeedback();
        The.gameUI.Refresh();
        MenuScreen.Open(The.gameUI.mainScreen);
        The.gameUI.EnableInteractivity();
    }
}
