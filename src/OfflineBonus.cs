/*
 * Tracks consecutive play days and pays coins for time spent away. SetDaysInARow updates the
 * streak once per change of the day of the year and saves it. AddOfflinePoints turns the file time
 * stored under lastSessionTime, which is written on pause, into a coin amount and opens the
 * OfflineCoins popup. Closing the popup, directly or after doubling, flies coins and counts the
 * score up before the popup closes.
 */
using System.Collections;
using System.Collections.Generic;
using Rennotra.Math;
using UnityEngine;
using UnityEngine.UI;
using System;
using Heyzap;

public class OfflineBonus : MonoBehaviour
{
    public Text pointsGained;
    float pointsToGain;
    public Text doublePointsText;
    public Transform coinPosition;
    public Button doublePointsButton;

    [HideInInspector]
    public bool used;

    void Awake()
    {
        The.offlineBonus = this;
    }

    public void SetDaysInARow()
	{
		int currentDay = DateTime.Now.DayOfYear;

		if (currentDay != Var.lastDay)
		{
			int currentYear = DateTime.Now.Year;

			Debug.Log("current year: " + Var.currentYear);

			// Within one year, the next day extends the streak and any larger gap resets it to 1.
			// Across a year change, the streak continues only from the stored year's last day to
			// day 1; for example, with lastDay 365 in a non-leap year and today on day 1, the
			// streak grows.
			if (currentYear == Var.currentYear)
			{
				if (currentDay == Var.lastDay + 1)
				{
					AddDayInARow();
				}

				if (currentDay > Var.lastDay + 1)
				{
					ResetDaysInARow();
				}
			}

			else
			{
				int daysInCurrentYear = 365;

				if (DateTime.IsLeapYear(Var.currentYear))
				{
					daysInCurrentYear = 366;
				}

				if (Var.lastDay == daysInCurrentYear && currentDay == 1)
				{
					AddDayInARow();
				}

				else
				{
					ResetDaysInARow();
				}
			}

			Var.currentYear = currentYear;
			Var.lastDay = currentDay;

			The.challanges.CheckPlaysDaysCompleteChallenges();
             
			Debug.Log("Current: " + currentDay + "Days in a row: " + Var.daysInARow);
			Var.SaveData();
		}
	}

	void ResetDaysInARow()
	{
		Var.daysInARow = 1;
	}

	void AddDayInARow()
	{
		Var.daysInARow++;
	}

	void AddOfflinePoints()
	{
		long last = long.Parse(PlayerPrefs.GetString("lastSessionTime", "-1"));

		if(last == -1)
		{
			return;
		}

		long now = DateTime.Now.ToFileTime();

		// File times count 100 ns ticks, so dividing by ten million gives seconds, and hours are
		// capped at 24. After 7200 s, two hours are multiplied by Var.GetOfflineCoinAmount and the
		// result is rounded.
		float secondsPassed = (now - last) / 10000000;
		float hoursPassed = Mathf.Min(24, secondsPassed / 3600);

		pointsToGain = Mathf.RoundToInt(Var.GetOfflineCoinAmount() * hoursPassed);

		if (pointsToGain >= 1)
        {
			pointsGained.text = Rennotra.Math.Math.GetNumberWithSuffix(pointsToGain, 1, false, Var.suffixSize);
			doublePointsText.text = Rennotra.Math.Math.GetNumberWithSuffix(pointsToGain * 2, 1, false, Var.suffixSize);

            MenuScreen.Open("OfflineCoins", true);
            The.gameUI.EnableInteractivity();

            // The stamp moves to now so that the same span is not paid a second time.
            PlayerPrefs.SetString("lastSessionTime", DateTime.Now.ToFileTime().ToString());
            PlayerPrefs.Save();
        }

        doublePointsButton.interactable = HZIncentivizedAd.IsAvailable() && Var.adsEnabled && !Cheats.noAds;
    }

    public void ClosePopup()
    {
		// used stops a second close from paying out twice.
		if (used)
		{
			return;
		}

        The.gameUI.ClickFeedback();
		used = true;

        The.gameUI.Refresh();

		StartCoroutine(CloseSequence());
    }

	IEnumerator CloseSequence()
	{
		The.gameUI.StartCoroutine(The.gameUI.CoinFlyEffect(coinPosition.position, The.gameUI.primaryCurencyImage.transform, false, (int)Mathf.Min(30f, pointsToGain), CurrencyType.Primary, true));

		float t = 0;
		double origScore = Var.totalScore;

        // The score moves from its starting value to the goal over about 0.925 s of unscaled time,
        // while the shown amount counts down to zero.
        double goalPoints = Var.totalScore + (int)Mathf.Round(pointsToGain);

		yield return new WaitForSeconds(1.0f);

        while (t < 1.0f)
        {
            t += Time.unscaledDeltaTime * (1.0f / 0.925f);

            Var.totalScore = origScore + (goalPoints - origScore) * Mathf.Clamp01(t);
            pointsGained.text = Rennotra.Math.Math.GetNumberWithSuffix((int)Mathf.Lerp(pointsToGain, 0, t), 1, false, Var.suffixSize);

            The.gameUI.Refresh();

            yield return null;
        }

		MenuScreen.Close("OfflineCoins", false, true);
	}

    public void DoublePointsButton()
    {
        Debug.Log("Double: Started");

        if (used)
        {
            return;
        }

        if (!Cheats.noAds)
        {
            Ads.ShowRewardedAd(AdType.OfflineDouble);
        }

        else
        {
            AddDoublePoints();
        }
    }

    public void AddDoublePoints()
    {
		// Resetting used keeps ClosePopup from returning early. The amount is then doubled, so 120
		// becomes 240.
		used = false;
		pointsToGain += (int)pointsToGain;
		ClosePopup();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // The pause time becomes the start of the next offline span.
            PlayerPrefs.SetString("lastSessionTime", DateTime.Now.ToFileTime().ToString());
            Var.SaveData();
        }
    }
}
