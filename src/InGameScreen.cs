/*
 * Drives the race overlay: floating currency pop-ups, the race position text, boost messages and
 * the boss race label. ShowActionMessage turns landing events into boost messages and flip counts
 * into coin pop-ups. A new pop-up sends the previous one its Disappear trigger, and a new boost
 * message stops the running one, so one of each leads at a time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Localization;

public class InGameScreen : MenuScreen
{

    [Header("In Game")]
    public CoinAddEffect coinAddEffect;
    internal CoinAddEffect currentCoinAddEffect;
    public Text boostText;
    public Animator boostTextAnimator;
    public Text racePositionText;
    public Animator racePositionTextAnimator;
    public Text bossRaceText;

    public enum ActionMessageType
    {

        Landing,
        LandingPerfect,
        FlipCount

    }

    Coroutine boostMessageCoroutine;

    public override void Awake()
    {
        base.Awake();

        // The pop-up is a template: clones copy its inactive state, which lets
        // CreateCurrencyAddEffect place a clone before it is shown.
        coinAddEffect.gameObject.SetActive(false);
        boostText.gameObject.SetActive(false);

        // Replaces any animator set in the inspector with the one on the position text.
        racePositionTextAnimator = racePositionText.GetComponent<Animator>();
    }

    public void OpenBossRaceScreen()
    {
        Open(this);
        GuiControl ui = The.gameUI;
        ui.EnableInteractivity();
        ui.HideBackgroundFade();
        ui.UnhideProgressBar();
        bossRaceText.gameObject.SetActive(true);
    }

    public void CreateCurrencyAddEffect(double value, CurrencyType currencyType)
    {
        // The previous pop-up is only told to disappear; it is not destroyed here.
        if (currentCoinAddEffect)
        {
            currentCoinAddEffect.anim.SetTrigger("Disappear");
        }
        //create a coin effect near the player
        currentCoinAddEffect = Instantiate(coinAddEffect, coinAddEffect.transform.parent);

        currentCoinAddEffect.transform.localPosition = Vector3.zero;
        currentCoinAddEffect.transform.localRotation = Quaternion.identity;

        // The value is rounded to a whole number with .NET's default rounding, e.g. 2.5 shows
        // "+2".
        currentCoinAddEffect.text.text = "+" + System.Math.Round(value);
        if (currentCoinAddEffect.icon)
        {
            switch (currencyType)
            {
                case CurrencyType.Primary:
                    currentCoinAddEffect.icon.sprite = The.resources.sprites.coinIcon;
                    break;
                case CurrencyType.Secondary:
                    currentCoinAddEffect.icon.sprite = The.resources.sprites.gemIcon;
                    break;
            }
        }

        //raise the effect to it's first position before it's first rendered so there's no obvious jump
        currentCoinAddEffect.FixedUpdate();
        //also update the worldToCanvasRect immediately
        currentCoinAddEffect.worldToCanvasRect.Refresh();
        currentCoinAddEffect.gameObject.SetActive(true);
    }

    public void UpdatePositionText()
    {
        // The player's race position is used directly as an index into placeTexts.
        racePositionText.text = The.gameUI.placeTexts[The.player.racePosition];
        racePositionTextAnimator.SetTrigger("Flash");
    }

    public void ShowActionMessage(ActionMessageType message, int value = 0)
    {
        string msgPostfix = "";
        if(value > 1)
        {
            msgPostfix = " x" + value;
        }
        // Text size grows with the multiplier: a value of 1 or less gives 60, 2 gives 70, and 3 or
        // more gives 80; " x2" and above is appended only for values over 1.
        int sizeIncrease = (Mathf.Clamp(value, 1, 3) - 1) * 10;
        string sizeAdjust = "<size=" + (60 + sizeIncrease) + ">";
        string msg = "";
        switch (message)
        {
            case ActionMessageType.Landing:
                // Plain landings show nothing until the tutorial is complete.
                if (Var.tutorialCompleted)
                {
                    msg = sizeAdjust + (LocalizationManager.Instance ? LocalizationManager.Instance.GetLocalizedValue("flipBoost", null) : "No Localization Manager in Scene") + msgPostfix + "</size>";
                    ShowBoostMessage(msg);
                }
                return;
            case ActionMessageType.LandingPerfect:
                msg = sizeAdjust + (LocalizationManager.Instance ? LocalizationManager.Instance.GetLocalizedValue("superFlipBoost", null) : "No Localization Manager in Scene") + msgPostfix + "</size>";
                ShowBoostMessage(msg);
                break;
            case ActionMessageType.FlipCount:
                // Flip counts below 1 make no pop-up.
                if (value >= 1)
                {
                    CreateCurrencyAddEffect(value, CurrencyType.Primary);
                }
                break;
        }

    }

    void ShowBoostMessage(string txt)
    {
        // The running sequence is stopped so its timed hide cannot cut the new message short.
        if (boostMessageCoroutine != null)
        {
            StopCoroutine(boostMessageCoroutine);
        }

        boostMessageCoroutine = StartCoroutine(BoostMessageSequence(txt));

    }

    /// <summary>
    /// Shows the text for 1.5 seconds of scaled time, then hides it.
    /// </summary>
    IEnumerator BoostMessageSequence(string txt)
    {
        boostText.gameObject.SetActive(true);
        boostText.text = txt;
        boostTextAnimator.SetTrigger("Appear");
        yield return new WaitForSeconds(1.5f);
        boostText.gameObject.SetActive(false);
    }
}
