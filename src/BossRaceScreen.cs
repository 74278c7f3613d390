/*
 * Runs the boss race menu: token progress toward a goal, a row of free race tries, a gem refill
 * once the tries run out, and collecting the boss boat when the goal is met. Open sets up the boss
 * ship and calls Refresh. Refresh picks one of three panels from Var state and starts a refill
 * countdown whenever the tries are below the maximum. The countdown reads a deadline that
 * SetNewRaceTime stored in PlayerPrefs, sets the gem price from the hours left, and restores all
 * tries when the deadline passes. Button handlers change Var counters, save, and run coroutines
 * that lock the back button and button group until they end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Localization;

public class BossRaceScreen : MenuScreen
{
    [Header("Boss Race")]

    public Image tokenIcon;
    public UIShipSkin shipSkin;
    public Image progressBarFill;
    public Image progressBarIncreaseFill;
    public Text progressBarText;
    public Text priceText;
    public Text winToGetText;
    public GameObject freeRaceContent;
    public GameObject gemRaceContent;
    public GameObject collectContent;
    public Image gemRaceButton;
    public GameObject progressBar;
    public GameObject triesHolder;
    public BossScreenShip[] tryObjects = new BossScreenShip[0];

    [Header("Buttons")]
    public CanvasGroup buttonGroup;
    public Button backButton;

    [Header("Texts")]
    public Text fullText;
    public Text timerText;

    /// <summary>
    /// Token count the bar currently shows. Refresh copies Var.currentTokens into it except during
    /// GameOver, so the bar can animate from this older value, and BarAnim copies it again once the
    /// animation ends.
    /// </summary>
    public static int currentTokens;

    /// <summary>
    /// Gem cost of a refill, set only by UpdateGemPrice from the countdown; it holds 0 until the
    /// countdown's first tick.
    /// </summary>
    int racePrice;

    /// <summary>
    /// Handle of the running IncrementTimer; null means no countdown runs, which Refresh checks
    /// before starting one.
    /// </summary>
    Coroutine timerCoroutine;
    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Back()
    {
        // The back key waits, as the back button does, while a race starts or a sequence runs.
        if (!backButton.interactable) return;

        // Open reads Var.currentBoss.skin, so a boss must be assigned again before this screen
        // next opens.
        Var.currentBoss = null;
        // The countdown must stop here, because its Refresh calls read Var.currentBoss, which was
        // just cleared.
        if (timerCoroutine != null)
        {
            StopCoroutine(timerCoroutine);
            timerCoroutine = null;
        }

        // When this screen was reached from game over, leaving it resets the game instead of
        // returning to the previous menu.
        if (The.gameLogic.gameState == GameState.GameOver)
        {
            The.gameUI.ResetGame();
        }
        else
        {
            base.Back();
        }
    }

    public override void Open(bool useAnimation = true, bool setPreviousMenu = true)
    {
        base.Open(useAnimation, setPreviousMenu);

        // set boat
        shipSkin.Setup(Var.currentBoss.skin, true);
        shipSkin.SetState(UIShipSkin.State.Normal);
        shipSkin.parentCanvas = canvasGroup;
        The.gameUI.HideProgressBar();
        The.gameUI.UnhideCurrency();

        Audio.PlayClip(The.resources.sounds.duelScreenPopup, 1, false);
        Refresh();
        
    }

    public void BackButton()
    {
        The.gameUI.ClickFeedback();
        Back();
    }

    public void CollectBoatButton()
    {
        The.gameUI.ClickFeedback();
        // Collecting needs the full token goal; below it the click gives only feedback.
        if (Var.currentTokens < Var.tokenGoal)
        {
            return;
        }

        // Tokens are reset, the boat is granted and selected, and the boss index is advanced and
        // saved before the unlock sequence starts, so the reward is stored even if that sequence
        // is cut short.
        Var.currentTokens = 0;
        The.gameLogic.BuySkin(Var.currentBoss.skin, false);
        Var.selectedShipName = Var.currentBoss.skin.name;

        Var.currentBossId++;
        Var.SaveData();

        StartCoroutine(CollectBoatSequence());
    }

    public void FreeRaceButton()
    {
        The.gameUI.ClickFeedback();
        if (Var.availableFreeRaces > 0)
        {
            // Spending the first try from a full set starts the refill clock: the deadline is
            // stored and a notification is scheduled for the same delay in hours, e.g. 120 minutes
            // gives 2.0.
            if (Var.availableFreeRaces == Var.FREE_RACE_MAX)
            {
                SetNewRaceTime();
                GameLogic.ScheduleNotifiaction("BOSS RACE AVAILABLE! \u26F5 🛥️", Var.minutesToNewBossRace / 60.0f, Color.blue, "FLIPPY RACE");
            }

            fullText.gameObject.SetActive(false);
            Var.availableFreeRaces--;
            Var.firstRunInSession = false;
            // Redraws the try ships with the reduced count while the start sequence waits before
            // the scene reloads.
            SetupTryObjects();
            StartCoroutine(StartBossRace());
            Var.SaveData();
        }
    }

    public void BuyRaceButton()
    {
        The.gameUI.ClickFeedback();
        // A refill takes its price in gems, restores every try and clears pending notifications,
        // since the refill clock no longer matters.
        if (Var.totalGems >= racePrice)
        {
            Var.totalGems -= racePrice;
            The.gameUI.RefreshCurrency();
            Var.availableFreeRaces = Var.FREE_RACE_MAX;
            Var.SaveData();
            GameLogic.ClearNotifications();
            StartCoroutine(TriesBoughtSequence());
        }
        else
        {
            // Without enough gems the countdown stops and the gem offer asks for the shortfall,
            // e.g. a price of 30 with 12 gems asks for 18; the next Refresh starts a new countdown
            // because the handle is null.
            StopCoroutine(timerCoroutine);
            timerCoroutine = null;
            The.gameUI.shopMenu.ShowGemOffer(racePrice - Var.totalGems);
        }
    }

    /// <summary>
    /// Locks the controls and hides the bar while the card's unlock plays for 1.5 seconds of scaled
    /// time.
    /// </summary>
    IEnumerator CollectBoatSequence()
    {
        backButton.interactable = false;
        buttonGroup.interactable = false;
        progressBar.SetActive(false);
        winToGetText.gameObject.SetActive(false);
        shipSkin.Unlock();

        yield return new WaitForSeconds(1.5f);
        // Outside game over the controls are restored and the boat is selected before Back runs,
        // since Back does nothing while the back button is not interactable.
        if (The.gameLogic.gameState != GameState.GameOver)
        {
            backButton.interactable = true;
            buttonGroup.interactable = true;
            progressBar.SetActive(true);
            winToGetText.gameObject.SetActive(true);
            The.gameLogic.SelectBoatToPlay(shipSkin.skin);
        }

        Back();
    }

    /// <summary>
    /// Plays the Refill trigger on each try ship 0.3 real seconds apart, then redraws the screen
    /// with the full tries before unlocking the controls.
    /// </summary>
    IEnumerator TriesBoughtSequence()
    {
        backButton.interactable = false;
        buttonGroup.interactable = false;
        timerText.gameObject.SetActive(false);
        Audio.PlayClip(The.resources.sounds.refillGasCan, 1, false);
        foreach (BossScreenShip tryobj in tryObjects)
        {
            tryobj.anim.SetTrigger("Refill");
            yield return new WaitForSecondsRealtime(0.3f);
        }
        Refresh();
        backButton.interactable = true;
        buttonGroup.interactable = true;
    }

    /// <summary>
    /// Waits in real time so a paused time scale cannot stall the start, fades to black, then
    /// reloads the active scene, and the race runs in that fresh load.
    /// </summary>
    IEnumerator StartBossRace()
    {
        backButton.interactable = false;
        buttonGroup.interactable = false;

        yield return new WaitForSecondsRealtime(1.7f);

        The.gameUI.fadeAnimator.SetTrigger("FadeToBlack");
        yield return new WaitForSecondsRealtime(0.25f);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void Refresh(bool animate = false)
    {
        // During game over the shown count keeps its older value, so with animate the increase bar
        // rises to the new one: with 2 shown, 3 in Var and a goal of 5, both fills start at 0.4
        // with "2/5", then BarAnim moves the increase fill to 0.6 and sets "3/5".
        if (The.gameLogic.gameState != GameState.GameOver)
        {
            currentTokens = Var.currentTokens;
        }

        tokenIcon.sprite = Var.currentBoss.tokenSprite;

        progressBarFill.fillAmount = (float)currentTokens / (float)Var.tokenGoal;
        progressBarIncreaseFill.fillAmount = (float)currentTokens / (float)Var.tokenGoal;
        progressBarText.text = currentTokens + "/" + Var.tokenGoal;

        freeRaceContent.SetActive(true);
        gemRaceContent.SetActive(false);
        if (animate)
        {
            StartCoroutine(BarAnim((float)currentTokens / (float)Var.tokenGoal, (float)Var.currentTokens / (float)Var.tokenGoal));
        }

        gemRaceContent.SetActive(false);
        freeRaceContent.SetActive(false);
        collectContent.SetActive(false);
        triesHolder.SetActive(true);

        // Only an exact match with the goal shows the collect panel. Otherwise the gem panel
        // appears when no tries are left, and the free race panel in every other case.
        if (Var.currentTokens == Var.tokenGoal)
        {
            collectContent.SetActive(true);
            triesHolder.SetActive(false);
            progressBarText.text = Var.tokenGoal + "/" + Var.tokenGoal;
        }
        else if (Var.availableFreeRaces == 0)
        {
            gemRaceContent.SetActive(true);
            priceText.text = LocalizationManager.Instance.GetLocalizedValue("refill", new string[]{racePrice.ToString()}).ToUpper();
            // The button is green when the refill is affordable and blue otherwise, the same test
            // BuyRaceButton applies.
            if (Var.totalGems >= racePrice)
            {
                gemRaceButton.sprite = The.resources.sprites.buttonGreen;
                The.gameUI.SetSpriteState(The.resources.sprites.buttonGreenPressed, gemRaceButton.GetComponent<Button>());
            }
            else
            {
                gemRaceButton.sprite = The.resources.sprites.buttonBlue;
                The.gameUI.SetSpriteState(The.resources.sprites.buttonBluePressed, gemRaceButton.GetComponent<Button>());
            }
        }
        else
        {
            freeRaceContent.SetActive(true);
        }

        fullText.gameObject.SetActive(false);
        timerText.gameObject.SetActive(false);
        // Below the maximum the countdown text shows and a countdown starts if none runs; a full
        // set shows the full text instead.
        if (Var.availableFreeRaces < Var.FREE_RACE_MAX)
        {
            timerText.gameObject.SetActive(true);
            if (timerCoroutine == null)
            {
                // StartCoroutine runs IncrementTimer up to its first wait, and during that its
                // UpdateGemPrice can call Refresh again, which sees a null handle and starts a
                // countdown of its own.
                Coroutine timer = StartCoroutine(IncrementTimer());
                // The first tick's Refresh may have started the timer already.
                if (timerCoroutine == null) timerCoroutine = timer; else StopCoroutine(timer);
            }
        }
        else
        {
            fullText.gameObject.SetActive(true);
        }

        SetupTryObjects();
    }

    /// <summary>
    /// Gives each try ship its index and enables the first availableFreeRaces of them; e.g. with
    /// three ships and one try left, only index 0 is enabled.
    /// </summary>
    void SetupTryObjects()
    {
        for (int i = 0; i < tryObjects.Length; i++)
        {
            tryObjects[i].id = i;
            if (Var.availableFreeRaces > i)
            {
                tryObjects[i].EnableShip();
            }
            else
            {
                tryObjects[i].DisableShip();
            }
        }
    }

    /// <summary>
    /// Stores now plus minutesToNewBossRace as a file time string under the same key IncrementTimer
    /// reads.
    /// </summary>
    public void SetNewRaceTime()
    {
        const string prefName = "bossRaceTime";
        System.DateTime time = System.DateTime.Now;
        time = time.AddMinutes(Var.minutesToNewBossRace);

        PlayerPrefs.SetString(prefName, time.ToFileTime().ToString());
        Var.SaveData();
    }

    /// <summary>
    /// After 0.5 real seconds, the increase fill is lerped along the mission screen's curve over
    /// about 0.4 seconds of scaled time. The shown count and text change only when the two values
    /// differ.
    /// </summary>
    private IEnumerator BarAnim(float oldVal, float newVal)
    {
        yield return new WaitForSecondsRealtime(0.5f);
        //play sound
        if (oldVal != newVal)
        {
            Audio.PlayClip(The.resources.sounds.getCrown, 1, false);

            float t = 0;

            while (t < 1)
            {
                float val = Mathf.Lerp(oldVal, newVal, The.missionScreen.curve.Evaluate(t));

                progressBarIncreaseFill.fillAmount = val;

                //increment normalized time
                t += Time.deltaTime / 0.4f;

                yield return null;
            }
            currentTokens = Var.currentTokens;
            progressBarText.text = currentTokens + "/" + Var.tokenGoal;
        }
    }

    IEnumerator IncrementTimer()
    {
        const string prefName = "bossRaceTime";
        // The default "1" marks a missing deadline; in that case the countdown runs from now for
        // minutesToNewBossRace.
        long preTime = long.Parse(PlayerPrefs.GetString(prefName, "1"));
        System.DateTime rewardTime = System.DateTime.FromFileTime(preTime);

        if (preTime == 1)
        {
            rewardTime = System.DateTime.Now.AddMinutes(Var.minutesToNewBossRace);
        }

        while (true)
        {
            System.DateTime currentTime = System.DateTime.Now;
            // Each real second the remaining time is shown and priced; once the deadline passes,
            // all tries are restored, the screen is redrawn and saved, and the loop ends.
            if (rewardTime.CompareTo(currentTime) > 0)
            {
                // Formats the hour, minute and second parts of what is left, e.g. 1 h 5 min 9 s
                // gives "01:05:09".
                string timeString = string.Format("{0:00}:{1:00}:{2:00}", rewardTime.Subtract(currentTime).Hours, rewardTime.Subtract(currentTime).Minutes, rewardTime.Subtract(currentTime).Seconds);

                timerText.text = "+1 " + LocalizationManager.Instance.GetLocalizedValue("freeIn", new string[] { timeString });

                UpdateGemPrice(rewardTime.Subtract(currentTime).Hours);
            }
            else
            {
                Var.availableFreeRaces = Var.FREE_RACE_MAX;
                Refresh();
                Var.SaveData();
                break;
            }

            yield return new WaitForSecondsRealtime(1);
        }
    }

    /// <summary>
    /// Any started hour counts in full: with 1 h 5 min left and 10 gems per hour, the price is (1 +
    /// 1) * 10 = 20. Refresh runs only when the price changes, not on every tick.
    /// </summary>
    void UpdateGemPrice(int hoursLeft)
    {
        if (racePrice != (hoursLeft + 1) * Var.bossPricePerHour)
        {
            racePrice = (hoursLeft + 1) * Var.bossPricePerHour;
            Refresh();
        }
    }
}
