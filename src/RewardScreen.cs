/*
 * Runs the reward screen in one of two modes, picked at Open from whether Var.currentBoss is set.
 * A lucky box grants coins, gems or a gas can; a boss token screen shows the run's earnings and
 * the token result. SetReward draws the reward and, on the first box, credits it at once.
 * Collecting then plays a particle burst and count-up through CoinFlyEffect, and closes to the
 * mission or game over screen. The collecting, openingBox and collectedTwice flags block repeated
 * taps and decide whether a second, ad-funded box credits its reward at collect time.
 */
using Rennotra;
using Rennotra.Math;
using Heyzap;
using Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Math = Rennotra.Math.Math;

/// <summary>
/// Fixed reward for one of the first lucky boxes. Entry n-1 of startingRewards is used for box
/// number n.
/// </summary>
[Serializable]
public class LuckyFindReward
{
    public CurrencyType type = CurrencyType.Secondary;
    public int amount = 20;
}

public class RewardScreen : MenuScreen
{
    public enum Type
    {
        LuckyBox,
	    BossToken
    }

    [Header("Reward Screen")]
    public Text coinValueText;
    public Text gemValueText;
    public Text bossRaceSubtitle;
    public Text bossRaceRewardTitle;
    public Image[] currencyIcons;
    public CanvasGroup boxLayer;
    public Button doubleButton;
    public CanvasGroup collectButton;
    public CanvasGroup noThanksButton;
    public GameObject openAnotherHolder;
    public GameObject getTokensHolder;
    public GameObject buttonHolder;
    public Transform currencyRewardsHolder;

    [Header("Token")]
    public MeshRenderer tokenRenderer;
    public Text tokenTitle;
    public Text tokenDescription;

    //Lucky find rewards
    [Header("Rewards")]
    [Reorderable()]
    public LuckyFindReward[] startingRewards;
    /// <summary>
    /// Coin range before the earnings multiplier. SetReward draws within it, multiplies, then
    /// truncates to a multiple of 10.
    /// </summary>
    public float minCoinReward = 50;
    public float maxCoinReward = 200;
    /// <summary>
    /// Amount of the current box, set by SetReward and read again by CollectCurrency.
    /// </summary>
    int reward = 10;

    /// <summary>
    /// Accumulated yaw of the spinning token, in degrees.
    /// </summary>
    float rewardSpin;

    public Text getDoubleText;

    public Type screenType;

    CurrencyType currencyType;

    /// <summary>
    /// True while a collect or ad request is under way. CollectButton, CollectDoubleButton and
    /// CollectCurrency return early while it is set.
    /// </summary>
    bool collecting;
    bool currencyCollected;
    /// <summary>
    /// Set by OpenAnother for the second box. SetReward then skips crediting, and CollectCurrency
    /// credits the full amount instead.
    /// </summary>
    bool collectedTwice;
    /// <summary>
    /// Blocks OpenBox until OpeningBoxCoroutine or OpenAnother clears it.
    /// </summary>
    bool openingBox;
    bool winRewardRecieved;

    public override void Awake()
    {
        base.Awake();
        The.luckyFindScreen = this;
    }

    void LateUpdate()
    {
        if (tokenRenderer.gameObject.activeInHierarchy)
        {
            // Unscaled time keeps the token turning at 200 degrees per second even while the time
            // scale is paused.
            rewardSpin -= 200 * Time.unscaledDeltaTime;
            tokenRenderer.transform.localEulerAngles = new Vector3(90, rewardSpin, 0);
        }
    }

    public override void Open(bool useAnimation = true, bool setPreviousMenu = true)
    {
        base.Open(useAnimation, setPreviousMenu);

        The.gameUI.RefreshCurrency();
        The.gameUI.HideProgressBar();

        if (Var.currentBoss)
            screenType = Type.BossToken;
        else
            screenType = Type.LuckyBox;

        // Must run after base.Open and the screenType choice, because SetReward branches on
        // screenType.
        SetReward();
    }

    void SetReward()
    {
        coinValueText.gameObject.SetActive(true);
        gemValueText.gameObject.SetActive(false);
        coinValueText.gameObject.SetActive(false);
        gemValueText.gameObject.SetActive(false);
        noThanksButton.gameObject.SetActive(false);

        switch (screenType)
        {
            case Type.LuckyBox:
                boxLayer.alpha = 1;
                collectButton.alpha = 0;
                boxLayer.gameObject.SetActive(true);
                collectButton.transform.SetAsLastSibling();

                bool adsAvailable = HZIncentivizedAd.IsAvailable() || Application.isEditor;
                doubleButton.gameObject.SetActive(!collectedTwice);
                doubleButton.interactable = adsAvailable;
                openAnotherHolder.SetActive(true);
                getTokensHolder.SetActive(false);
                buttonHolder.SetActive(true);
                bossRaceSubtitle.gameObject.SetActive(false);
                The.gameUI.HideCurrency();
                title.text = LocalizationManager.Instance.GetLocalizedValue("luckyFind");
                anim.Play("OpenWithBox");

                // The first boxes use the fixed list, indexed by the 1-based box count, so count 1
                // reads entry 0. The count must therefore be at least 1 here.
                if (Var.luckyFindCountTotal <= startingRewards.Length)
                {
                    currencyType = startingRewards[Var.luckyFindCountTotal - 1].type;
                    reward = startingRewards[Var.luckyFindCountTotal - 1].amount;
                }
                else
                {
                    //Toss a coin to decide if we get gas can, gems, or coins.
					if (Var.BossRaceAvailable() && Var.availableFreeRaces < Var.FREE_RACE_MAX && UnityEngine.Random.value * 100 < Var.gasCanChance)
					{
						// Gas can is chosen only when boss races exist, free races are below the
						// cap, and a 0-100 roll falls under gasCanChance. It grants one free race.
						currencyType = CurrencyType.GasCan;
						reward = 1;
                        Analytics.CustomEvent("gasCan_shown", new Dictionary<string, object>
                        {
                            { "currency", "gasCan" }
                        });
                    }
					else if (Var.secondCurrencyRecievedDaily + Var.minSecondReward < Var.maxDailySecondCurrency && UnityEngine.Random.value > 0.5f)
					{
						currencyType = CurrencyType.Secondary;
                        // The gem draw is clamped to what is left of today's cap, then truncated
                        // to tens. With 30 left and a draw of 47: min(30, 47) = 30 → 3 → 30. With
                        // 57 left: 47 → 4.7 → 4 → 40.
                        reward = (int)(Mathf.Min(Var.maxDailySecondCurrency - Var.secondCurrencyRecievedDaily, Mathf.Round(UnityEngine.Random.Range(Var.minSecondReward, Var.maxSecondReward))) / 10) * 10;
                        Analytics.CustomEvent("doubleUp_shown", new Dictionary<string, object>
                        {
                            { "currency", "gems" }
                        });
                    }
					else if (Var.secondCurrencyRecievedDaily + Var.minSecondReward >= Var.maxDailySecondCurrency && (UnityEngine.Random.value * 100) < Var.luckyFindExtraGemsChance)
					{
						currencyType = CurrencyType.Secondary;
                        // Once the daily cap is nearly reached, a small gem amount is given
                        // instead. The integer overload of Random.Range gives 5-9, and dividing by
                        // 5, rounding and multiplying back gives 5 or 10. For example, 7 → 1.4 → 1
                        // → 5, and 8 → 1.6 → 2 → 10.
                        reward = (int)Mathf.Round(UnityEngine.Random.Range(5, 10) / 5f) * 5;
                        Analytics.CustomEvent("doubleUp_shown", new Dictionary<string, object>
                        {
                            { "currency", "gems" }
                        });
                    }
					else
					{
						currencyType = CurrencyType.Primary;
                        // The fallback coin amount is truncated to tens. A draw of 123.4 with
                        // multiplier 2 gives 246.8 → 24.68 → 24 → 240.
                        reward = (int)(UnityEngine.Random.Range(minCoinReward, maxCoinReward) * Var.GetEarningsMultiplier(Var.earningLevel) / 10) * 10;
                        Analytics.CustomEvent("doubleUp_shown", new Dictionary<string, object>
                        {
                            { "currency", "coins" }
                        });
                    }
                }

                coinValueText.text = Math.GetNumberWithSuffix(reward, 1, false, Var.suffixSize);
                coinValueText.gameObject.SetActive(true);

                // Only the first box credits here, and the label is shown with the reward already
                // added. CollectCurrency later subtracts this counted amount so it is not credited
                // twice.
                if (!collectedTwice)
                {
                    switch (currencyType)
                    {
                        case CurrencyType.Primary:
                            // The coin label shows the total minus the run's whole score, floored,
                            // plus the reward.
                            double currentTotal = System.Math.Floor(Var.totalScore - (int)Var.scoreInRun) + reward;
                            The.gameUI.primaryCurrencyText.text = Math.GetNumberWithSuffix(currentTotal, 2, false, Var.suffixSize, false, RoundingType.Down);
                            Var.totalScore += reward;
                            Var.SaveData();
                            break;
                        case CurrencyType.Secondary:
                            double currentGemTotal = Var.totalGems + (double)reward;
                            The.gameUI.secondaryCurrencyText.text = Math.GetNumberWithSuffix(currentGemTotal, 2, false, Var.suffixSize, false, RoundingType.Down);
                            Var.totalGems += reward;
                            Var.SaveData();
                            break;
                        case CurrencyType.GasCan:
                            Var.availableFreeRaces += 1;
                            Var.SaveData();
                            break;
                    }
                }

                SetIcons();
                // The daily gem tally also counts second-box gems, and the cap checks above read
                // it.
                if (screenType == Type.LuckyBox && currencyType == CurrencyType.Secondary)
                    Var.secondCurrencyRecievedDaily += reward;
                break;
            case Type.BossToken:
                getTokensHolder.SetActive(true);
                openAnotherHolder.SetActive(false);
                buttonHolder.SetActive(false);
                bossRaceRewardTitle.text = LocalizationManager.Instance.GetLocalizedValue("reward") + ":";
                title.text = LocalizationManager.Instance.GetLocalizedValue("duelRace");

                // The coroutine runs across later frames, while the lines below fill in the run's
                // coin and gem labels in this frame.
                StartCoroutine(BossTokenSequence());

                if (Var.scoreInRun > 0)
                {
                    coinValueText.text = Math.GetNumberWithSuffix(Var.scoreInRun, 1, false, Var.suffixSize);
                    coinValueText.gameObject.SetActive(true);
                    currencyIcons[0].sprite = The.gameUI.activeCoinSprite;
                }

                if (Var.gemsInRun > 0)
                {
                    gemValueText.text = Math.GetNumberWithSuffix(Var.gemsInRun, 1, false, Var.suffixSize);
                    gemValueText.gameObject.SetActive(true);
                    currencyIcons[1].sprite = The.gameUI.activeGemSprite;
                }
                break;
        }

        Var.SaveData();
    }

    IEnumerator BossTokenSequence()
    {
        // Records whether run earnings were collected, which picks the animation used to move on
        // to the token.
        bool currencyToSuck = false;
        collectButton.gameObject.SetActive(false);
        doubleButton.gameObject.SetActive(false);

        if (The.gameLogic.gameOverType == GameOverType.WinRace)
        {
            // Doubling is offered only while tokens are still below the goal, and only when an ad
            // is available or in the editor.
            if (Var.currentTokens < Var.tokenGoal)
            {
                getDoubleText.text = LocalizationManager.Instance.GetLocalizedValue("get", "2").ToUpper();
                doubleButton.gameObject.SetActive(HZIncentivizedAd.IsAvailable() || Application.isEditor);
            }

            bossRaceSubtitle.text = LocalizationManager.Instance.GetLocalizedValue("youWon");
            tokenTitle.text = Var.currentBoss.tokenSprite.name.ToUpper();

            // Reaching the goal exactly shows the unlock text. Otherwise the remaining count is
            // passed, so a goal of 5 with 3 held gives 2.
            if (Var.currentTokens == Var.tokenGoal)
            {
                tokenDescription.text = LocalizationManager.Instance.GetLocalizedValue("bossRaceEnoughTokens", Var.currentBoss.skin.shipTitle.ToUpper());
            }
            else
            {
                tokenDescription.text = LocalizationManager.Instance.GetLocalizedValue("bossRaceNotEnoughTokens", (Var.tokenGoal - Var.currentTokens).ToString(), Var.currentBoss.skin.shipTitle.ToUpper());
            }
        }
        else
        {
            bossRaceSubtitle.text = LocalizationManager.Instance.GetLocalizedValue("tryAgain");
        }

        // Run earnings are collected first, with scaled-time waits of 0.5 and 2 seconds around the
        // currency display.
        if (Var.scoreInRun > 0 || Var.gemsInRun > 0)
        {
            anim.Play("EndIdle");
            yield return new WaitForSeconds(0.5f);
            The.gameUI.UnhideCurrency();
            CollectCurrency();
            yield return new WaitForSeconds(2);
            The.gameUI.HideCurrency();
            currencyToSuck = true;
        }

        if (The.gameLogic.gameOverType == GameOverType.WinRace)
        {
            if (currencyToSuck)
                anim.SetTrigger("NextReward");
            else
                anim.Play("SwitchToOther", 0);

            Audio.PlayClip(The.resources.sounds.duelTokenWin);

            buttonHolder.SetActive(true);
            collectButton.interactable = true;
            doubleButton.interactable = true;
        }
        else
        {
            // A lost race skips the token part and goes straight to game over.
            CloseToGameOver();
        }
    }

    void SetIcons()
    {
        // Every icon gets the same sprite, so a lucky box shows a single currency.
        foreach (Image icon in currencyIcons)
        {
            switch (currencyType)
            {
                case CurrencyType.Primary:
                    icon.sprite = The.gameUI.activeCoinSprite;
                    break;
                case CurrencyType.Secondary:
                    icon.sprite = The.gameUI.activeGemSprite;
                    break;
                case CurrencyType.GasCan:
                    icon.sprite = The.gameUI.gasCanSprite;
                    break;
            }
        }
    }

    public void CollectButton()
    {
        The.gameUI.ClickFeedback();
        // ClickFeedback plays even when the tap is ignored.
        if (collecting)
            return;

        switch (screenType)
        {
            case Type.LuckyBox:
                CollectCurrency();
                break;
            case Type.BossToken:
                // On the boss screen, collect just leaves, because earnings were already collected
                // in BossTokenSequence.
                CloseToGameOver();
                break;
        }
    }

    public void CollectDoubleButton()
    {
        The.gameUI.ClickFeedback();
        if (collecting)
            return;
        // collecting stays set until CollectDoubleConfirmed clears it, so other collect taps are
        // ignored meanwhile.
        collecting = true;
        Ads.ShowRewardedAd(AdType.RewardDouble);
    }

    void CollectCurrency()
    {
        if (collecting)
            return;

        collecting = true;
        collectButton.interactable = false;
        doubleButton.interactable = false;

        switch (screenType)
        {
            case Type.LuckyBox:
                // The first box's reward was counted when SetReward drew it.
                int counted = collectedTwice ? 0 : reward;
                switch (currencyType)
                {
                    case CurrencyType.Primary:
                        The.gameLogic.StartCoroutine(CoinFlyEffect(currencyRewardsHolder.position, The.gameUI.currencyParticle, System.Math.Floor(Var.totalScore - Var.scoreInRun) - counted, reward, The.gameUI.primaryCurrencyText, The.gameUI.primaryCurencyImage.transform, currencyType));
                        Var.totalScore += reward - counted;
                        Var.SaveData();
                        break;
                    case CurrencyType.Secondary:
                        The.gameLogic.StartCoroutine(CoinFlyEffect(currencyRewardsHolder.position, The.gameUI.currencyParticle, Var.totalGems - counted, reward, The.gameUI.secondaryCurrencyText, The.gameUI.SecondaryCurrencyImage.transform, currencyType));
                        Var.totalGems += reward - counted;
                        Var.SaveData();
                        break;
                    case CurrencyType.GasCan:
                        // The first gas can was added in SetReward, so only the second box adds
                        // one here. There is no fly effect, and the box closes directly.
                        if (collectedTwice) Var.availableFreeRaces += 1;
                        Var.SaveData();
                        The.gameLogic.StartCoroutine(CloseLuckyBox());
                        break;
                }
                
                break;
            case Type.BossToken:

                // Each earned currency flies from its own label, and the coin count-up starts from
                // the total minus the run's score.
                if (Var.scoreInRun > 0)
                {
                    The.gameLogic.StartCoroutine(CoinFlyEffect(coinValueText.transform.position, The.gameUI.currencyParticle, System.Math.Floor(Var.totalScore - Var.scoreInRun), Var.scoreInRun, The.gameUI.primaryCurrencyText, The.gameUI.primaryCurencyImage.transform, CurrencyType.Primary));
                }
                if (Var.gemsInRun > 0)
                {
                    The.gameLogic.StartCoroutine(CoinFlyEffect(gemValueText.transform.position, The.gameUI.currencyParticle, Var.totalGems, Var.gemsInRun, The.gameUI.secondaryCurrencyText, The.gameUI.SecondaryCurrencyImage.transform, CurrencyType.Secondary));
                    Var.totalGems += Var.gemsInRun;
                    Var.SaveData();

                }

                break;
        }
    }

    public void CollectDoubleConfirmed()
    {
        // Clearing collecting lets OpenAnother or the close proceed.
        collecting = false;
        switch (screenType)
        {
            case Type.LuckyBox:
                The.gameLogic.StartCoroutine(OpenAnother());
                break;
            case Type.BossToken:
                // Doubling a boss win adds one token before closing to game over.
                Var.currentTokens++;
                Var.SaveData();
                CloseToGameOver();
                break;
        }
    }

    public IEnumerator CoinFlyEffect(Vector3 origin, CurrencyParticle particle, double current, double toAdd, Text currencyText, Transform target, CurrencyType type)
    {
        Audio.PlayClip(The.resources.sounds.coinExplosion);

        // At most 20 particles spawn, however large the amount: 5 gives 5 particles, 0 gives none.
        for(int i = 0; i < System.Math.Min(toAdd, 20); i++)
        {
            CurrencyParticle p = The.gameUI.CreateCurrencyParticle(origin, target, type);
            p.velocity = UnityEngine.Random.insideUnitSphere.normalized * UnityEngine.Random.Range(7, 14);
            // z is forced negative and tripled, and y gains up to 15, so the burst heads toward
            // negative z and upward.
            p.velocity.z = -Mathf.Abs(p.velocity.z);
            p.velocity.z *= 3;
            p.velocity.y += UnityEngine.Random.Range(0, 15);
        }

        yield return new WaitForSecondsRealtime(1);

        
        float t = 0;
        double val = current;
        while (t < 1)
        {
            // t reaches 1 after about half a second of scaled time. Lerp clamps t, so the last
            // frame lands exactly on current + toAdd. Values pass through float on the way.
            t += Time.deltaTime / 0.5f;
            val = System.Math.Round(Mathf.Lerp((float)current, (float)(toAdd + current), t));


            currencyText.text = Math.GetNumberWithSuffix(val, 2, false, Var.suffixSize, false, RoundingType.Down);
            yield return null; // yield every frame to let the routine start again from the top (at the while statement)
        }

        // A lucky box closes only after the count-up ends, and collecting is cleared after that.
        if (screenType == Type.LuckyBox)
            yield return CloseLuckyBox();

        collecting = false;
    }

    public void NoThanksButton()
    {
        The.gameLogic.StartCoroutine(CloseLuckyBox());
    }

    IEnumerator CloseLuckyBox()
    {
        // Closing happens first. After 0.15 s of real time it shows game over if all missions are
        // done, and the mission screen otherwise.
        Close();
        yield return new WaitForSecondsRealtime(0.15f);

        if (The.gameUI.missionScreen.AllMissionsComplete())
        {
            The.gameUI.gameOverScreen.ShowGameOver(The.gameLogic.gameOverType);
        }
        else
        {
            The.gameUI.missionScreen.Open();
        }
    }

    public IEnumerator OpenAnother()
    {
        // Marks the second box, closes, clears the guards and raises luckyFindCountTotal before
        // reopening. The reopened SetReward then reads the next box's reward and skips crediting
        // it.
        collectedTwice = true;
        yield return new WaitForSecondsRealtime(0.25f);
        Close();
        yield return new WaitForSecondsRealtime(0.15f);
        openingBox = false;
        collecting = false;

        yield return new WaitForSecondsRealtime(0.3f);
        Var.luckyFindCountTotal++;
        Var.SaveData();

        Open(true, false);
        doubleButton.gameObject.SetActive(false);
    }

    public void OpenBox()
    {
        if (openingBox)
            return;
        openingBox = true;
        anim.SetTrigger("OpenBox");

        bool adsAvailable = HZIncentivizedAd.IsAvailable() || Application.isEditor;

        // With no ad, or on the second box, collect is visible at once. Otherwise collect stays
        // transparent and No Thanks fades in after 5 seconds.
        if (collectedTwice | !adsAvailable)
        {
            collectButton.interactable = true;
            collectButton.alpha = 1;
            noThanksButton.gameObject.SetActive(false);
            doubleButton.gameObject.SetActive(false);
        }
        else
        {
            collectButton.alpha = 0;
            noThanksButton.interactable = false;
            LeanTween.delayedCall(5, () =>
            {
                noThanksButton.alpha = 0;
                noThanksButton.interactable = true;
                LeanTween.value(gameObject, val =>
                {
                    noThanksButton.alpha = val;
                }, 0f, 1f, 0.5f).setEaseOutQuad().setUseEstimatedTime(true);
                noThanksButton.gameObject.SetActive(true);
            }).setUseEstimatedTime(true);
        }
        The.gameLogic.StartCoroutine(OpeningBoxCoroutine());
    }

    /// <summary>
    /// The counters appear 1.5 s into the opening, and OpenBox stays blocked for 3 s of real time.
    /// </summary>
    private IEnumerator OpeningBoxCoroutine()
    {
        yield return new WaitForSecondsRealtime(1.5f);
        The.gameUI.UnhideCurrency();

        yield return new WaitForSecondsRealtime(1.5f);
        openingBox = false;
        collecting = false;
    }

    /// <summary>
    /// Reached from a lost race, from collect on the boss screen, and after doubling adds a token.
    /// </summary>
    public void CloseToGameOver()
    {
        Close();
        The.gameUI.gameOverScreen.ShowGameOver(The.gameLogic.gameOverType);
    }
}
