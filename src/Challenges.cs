/*
 * Tracks the challenge counters that unlock boats. It maps each challenge type to its counter in
 * Var, builds localized descriptions and resets the counters. A days-in-a-row check also unlocks
 * qualifying skins and collects them for the unlocked-boat popup.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public enum ChallengeType {
    TotalFlips, CoinsTotal, CoinsOnTrack, CoinsFromFlips, DoubleFlips, TripleFlips, Jumps, RampJumps, WaveJumps, OvertakeOpponents, BumpOpponents, CollectXLuckyFinds, GetCrownsXTimes, Wins, ReachFinishXTimes, CrashOutXTimes, GetXSecondCurrencyDaily, PlayDaysInARow, WinXTimesInARow, Facebook, Twitter, Instagram
}

public class Challenges : MonoBehaviour
{

    /// <summary>
    /// Skins unlocked by the checks here, collected so the UI can present them.
    /// </summary>
    public List<ShipSkin> unlockedShips;

    void Awake() {
        The.challanges = this;
    }

    void Start()
    {
        unlockedShips = new List<ShipSkin> ();
    }

    /// <summary>
    /// Unlocks every skin that is not yet bought, whose challenge is PlayDaysInARow and whose
    /// challengeValue is reached. For example, a value of 3 with Var.daysInARow = 3 unlocks the
    /// skin. Nothing is checked before the tutorial is done.
    /// </summary>
    public void CheckPlaysDaysCompleteChallenges() {
        if (!Var.tutorialCompleted) {
            return;
        }
        foreach (ShipSkin skin in The.gameLogic.shipSkins) {
            if (!Var.boughtShips.Contains (skin.name) &&
                skin.challengeType == ChallengeType.PlayDaysInARow &&
                Var.daysInARow >= skin.challengeValue) {
                The.gameLogic.UnlockSkin (skin);
                unlockedShips.Add (skin);
            }
        }
        // The popup is shown only when unlockedShips holds at least one skin; the list is not
        // cleared here.
        if (unlockedShips.Count > 0) {
            The.gameUI.ShowUnlockedBoat ();
        }
    }

    public void CheckGameOverChallanges() {
        if (!Var.tutorialCompleted) {
            return;
        }
        foreach (ShipSkin skin in The.gameLogic.shipSkins) {
            if (!Var.boughtShips.Contains (skin.name) && skin.challengeValue > 0 &&
                GetProgress (skin.challengeType) >= skin.challengeValue) {
                The.gameLogic.UnlockSkin (skin);
                unlockedShips.Add (skin);
            }
        }        
    }

    /// <summary>
    /// Returns an empty string when no LocalizationManager exists. Otherwise it looks up the text
    /// keyed by the enum name, passing the target value as text.
    /// </summary>
    public static string GetDescription(ChallengeType type, double val) {
        if (!Localization.LocalizationManager.Instance) {
            Debug.LogError ("No Localization Manager in scene. Challenge strings are not loaded.");
            return "";
        }
        return Localization.LocalizationManager.Instance.GetLocalizedValue(type.ToString(), val.ToString());
    }

    /// <summary>
    /// Types with no case here, such as PlayDaysInARow, WinXTimesInARow and
    /// GetXSecondCurrencyDaily, report 0 progress.
    /// </summary>
    public static double GetProgress(ChallengeType type) {
        switch (type) {
            case ChallengeType.BumpOpponents:
                return Var.timesBumpedOppenent;
            case ChallengeType.CoinsFromFlips:
                return Var.coinsFromFlips;
            case ChallengeType.CoinsOnTrack:
                return Var.coinsCollectedOnTrack;
            case ChallengeType.CoinsTotal:
                return Var.coinsEarned;
            case ChallengeType.CollectXLuckyFinds:
                return Var.luckyFindCount;
            case ChallengeType.CrashOutXTimes:
                return Var.timesCrashed;
            case ChallengeType.DoubleFlips:
                return Var.doubleFlips;
            case ChallengeType.GetCrownsXTimes:
                return Var.crownRecievedTimes;
            case ChallengeType.Jumps:
                return Var.jumps;
            case ChallengeType.OvertakeOpponents:
                return Var.overtakes;
            case ChallengeType.RampJumps:
                return Var.rampJumps;
            case ChallengeType.ReachFinishXTimes:
                return Var.timesFinished;
            case ChallengeType.TotalFlips:
                return Var.flipCount;
            case ChallengeType.TripleFlips:
                return Var.tripleFlips;
            case ChallengeType.WaveJumps:
                return Var.waveJumps;
            case ChallengeType.Wins:
                return Var.timesWon;
        }
        return 0;
    }

    /// <summary>
    /// Zeroes the per-challenge counters only; Var.daysInARow and running totals such as
    /// Var.rampJumpsTotal are left unchanged.
    /// </summary>
    public static void ResetChallenges () {
        Var.crownRecievedTimes = 0;
        Var.secondCurrencyRecievedDaily = 0;
        Var.flipCount = 0;
        Var.timesWon = 0;
        Var.timesFinished = 0;
        Var.timesCrashed = 0;
        Var.coinsEarned = 0;
        Var.coinsCollectedOnTrack = 0;
        Var.coinsFromFlips = 0;
        Var.doubleFlips = 0;
        Var.tripleFlips = 0;
        Var.jumps = 0;
        Var.waveJumps = 0;
        Var.rampJumps = 0;
        Var.overtakes = 0;
        Var.timesBumpedOppenent = 0;
        Var.luckyFindCount = 0;
    }

}
