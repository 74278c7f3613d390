/*
 * Shows the three daily missions. When the day of the year changes, it replaces them with a new
 * set; otherwise it reloads the saved set through Var. Open goes through CheckNewMissions. From
 * the main menu it then redraws the rows at once. After a game it animates each row's progress
 * before revealing the close button. A realtime coroutine counts down to 23:59:59 and, once the
 * day has changed, swaps in new missions and restarts itself. Close stops whichever timer instance
 * is current. CloseButton returns to the main menu, shows the game over screen or resets the game,
 * depending on the game state.
 */
using Localization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System;
using Rennotra.Math;

public class MissionScreen : MenuScreen
{
    public Text titleText;

    public RectTransform missionTimerHolder;
    public LocalizedText missionTimerText;
    public Text timerText;

    public LocalizedText missionAvailableText;

    public Button backButton;
    public Button closeButton;
    public Text okCloseButtonText;
    public Text nextCloseButtonText;

    public AnimationCurve curve;

    public RectTransform missionHolder;
    public GameObject allCompleteEffect;

    /// <summary>
    /// CoinFlyEffect counts the gem display up to Var.totalGems, starting from totalGems minus this
    /// value.
    /// </summary>
    [HideInInspector]
    public int pointsGained;

    [HideInInspector]
    public List<MissionObjectUI> missions = new List<MissionObjectUI>();

    /// <summary>
    /// Base pause after each bar animation in MissionUpdateSequence. Extra time is added per row on
    /// top of it.
    /// </summary>
    internal float animTime = 0.25f;

    [HideInInspector]
    public bool needsBack;
	
    /// <summary>
    /// Handle of the running IncrementTimer so that Close can stop it. Each restart of the timer
    /// overwrites it with the new instance.
    /// </summary>
    Coroutine incrementTimerCoroutine;

    public override void Awake()
    {
        The.missionScreen = this;
        base.Awake();
    }

	public void CheckNewMissions(bool firstTime = false)
	{
		// Only the day of the year is compared, so missions change at most once per calendar day.
		int currentDay = DateTime.Now.DayOfYear;

		if(Var.tutorialCompleted)
		{
            // A missionsSeen value of zero forces a new set even on the same day. This also covers
            // LoadMissions resetting it to zero when no saved data exists.
            if (currentDay != Var.missionDate || Var.missionsSeen == 0)
            {
                Var.missionDate = currentDay;
                Var.tryBoatSpecialPopupPerDay = 0;

                SetMissions();
            }
            else
            {
                LoadMissions(firstTime);
            }
		}
	}

	public void LoadMissions(bool firstTime = false)
	{
        CurrentMissions cm = Var.LoadMissionData();

        // Without saved data, a set is built but not saved. missionsSeen is left at zero, so the
        // next CheckNewMissions builds a fresh set and saves it.
        if (cm == null)
        {
            Var.missionsSeen = 0;
            SetMissions(false);
            return;
        }

        // Expects three saved missions, matching the first three rows one to one.
        for (int i = 0; i < 3; i++)
        {
            missions[i].LoadMission(cm.missions[i], firstTime);
        }
	}

    public void SetMissions(bool save = true)
    {
        Challenges.ResetChallenges();

        // Each tier is taken in order while missionsSeen is below its length, and at random after
        // that. With five easy missions, missionsSeen 2 gives element 2, while missionsSeen 7
        // gives a random index from 0 to 4, because integer Random.Range excludes its upper bound.
        if (Var.missionsSeen < The.gameLogic.easyMissions.Length)
        {
            missions[0].SetNewMission(The.gameLogic.easyMissions[Var.missionsSeen]);
        }

        else
        {
            missions[0].SetNewMission(The.gameLogic.easyMissions[UnityEngine.Random.Range(0, The.gameLogic.easyMissions.Length)]);
        }

        if (Var.missionsSeen < The.gameLogic.mediumMissions.Length)
        {
            missions[1].SetNewMission(The.gameLogic.mediumMissions[Var.missionsSeen]);
        }

        else
        {
            missions[1].SetNewMission(The.gameLogic.mediumMissions[UnityEngine.Random.Range(0, The.gameLogic.mediumMissions.Length)]);
        }

        if (Var.missionsSeen < The.gameLogic.hardMissions.Length)
        {
            missions[2].SetNewMission(The.gameLogic.hardMissions[Var.missionsSeen]);
        }

        else
        {
            missions[2].SetNewMission(The.gameLogic.hardMissions[UnityEngine.Random.Range(0, The.gameLogic.hardMissions.Length)]);
        }

        // Only a saved set counts toward missionsSeen, which moves the fixed order on for the next
        // day.
        if (save)
        {
            Var.missionsSeen++;

            Var.SaveData();
            Var.SaveMissionData();
        }
    }

    public override void Open(bool useAnimation = true, bool setPreviousMenu = true)
    {
        base.Open(useAnimation, setPreviousMenu);

        CheckNewMissions();

        The.gameUI.RefreshCurrency();
		The.gameUI.HideProgressBar();

		The.gameUI.UnhideCurrency();

		// From the main menu, the rows are redrawn at once and the OK label shows. After a game,
		// the Next label shows and both buttons stay hidden; MissionUpdateSequence reveals the
		// close button once progress has animated.
		if (The.gameLogic.gameState == GameState.MainMenu)
		{
			backButton.gameObject.SetActive(needsBack);
			closeButton.gameObject.SetActive(true);

			HardRefresh();

			closeButton.gameObject.SetActive(true);

			if (okCloseButtonText.gameObject.activeSelf == false)
			{
				okCloseButtonText.gameObject.SetActive(true);
			}

			if (nextCloseButtonText.gameObject.activeSelf)
			{
				nextCloseButtonText.gameObject.SetActive(false);
			}

			closeButton.animator.Play("Idle", 0);
		}

		else
		{
			backButton.gameObject.SetActive(false);
			closeButton.gameObject.SetActive(false);

			if (okCloseButtonText.gameObject.activeSelf)
			{
				okCloseButtonText.gameObject.SetActive(false);
			}

			if (nextCloseButtonText.gameObject.activeSelf == false)
			{
				nextCloseButtonText.gameObject.SetActive(true);
			}

			for (int i = 0; i < missions.Count; i++)
			{
				// The rows are set up without the hard refresh used from the main menu, and the
				// sequence started below animates any gain.
				missions[i].Setup(i + 1, false);
			}

			StartCoroutine(MissionUpdateSequence());
		}

        // The countdown runs in both states, and Close stops it.
        incrementTimerCoroutine = StartCoroutine(IncrementTimer());
    }

    public override void Close(bool useAnimation = true)
    {
        base.Close(useAnimation);

        if (incrementTimerCoroutine != null)
        {
            StopCoroutine(incrementTimerCoroutine);
        }

        if (The.gameLogic.gameState == GameState.MainMenu)
        {
            The.gameUI.UnhideProgressBar();
        }
    }

    public override void Back()
    {
        base.Back();

        The.gameUI.mainScreen.Open();
    }

    /// <summary>
    /// Returns true for an empty list. The loop stops at the first row whose current value is below
    /// its goal.
    /// </summary>
    public bool AllMissionsComplete()
    {
        bool allComplete = true;

        foreach (MissionObjectUI m in missions)
        {
            if (m.challangeCurrentValue < m.challangeCompleteValue)
            {
                allComplete = false;
                break;
            }
        }

		return allComplete;
    }

    void HardRefresh()
    {
        for (int i = 0; i < missions.Count; i++)
        {
            missions[i].Setup(i + 1, true);
        }
    }

    IEnumerator MissionUpdateSequence()
    {
        bool valuesChanged = false;

        foreach (MissionObjectUI m in missions)
        {
            // A change is detected when progress, capped at the goal, exceeds the stored old
            // value. The cap means progress beyond a goal already met does not count as a change.
            if (System.Math.Min(m.challangeCompleteValue, Challenges.GetProgress(m.challenge)) > m.challangeOldValue)
            {
                valuesChanged = true;
            }
        }

        yield return new WaitForSeconds(0.1f);

        if (valuesChanged)
        {
            foreach (MissionObjectUI m in missions)
            {
                // Rows animate one after another. A row that reaches its goal is followed by a
                // 1.75 s pause (animTime 0.25 plus 1.5); other rows get 0.45 s.
                if (m.challangeCurrentValue > m.challangeOldValue)
                {
                    m.AnimateBar();

                    if (m.challangeCurrentValue >= m.challangeCompleteValue)
                    {
                        yield return new WaitForSeconds(animTime + 1.5f);
                    }

                    else
                    {
                        yield return new WaitForSeconds(animTime + 0.2f);
                    }
                }
            }

            yield return new WaitForSeconds(0.1f);
        }

        // The close button appears whether or not any value changed.
        closeButton.gameObject.SetActive(true);
    }


    IEnumerator IncrementTimer()
    {
        // The target is 23:59:59 today. At 22:30:15 the remaining span formats as 01:29:44. Only
        // the hours, minutes and seconds parts are read, which is enough because the target lies
        // on the same day.
        DateTime newMissionDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
        int initialDay = DateTime.Now.DayOfYear;

        while(true)
        {
            if (newMissionDate > DateTime.Now)
            {
                string timerString = string.Format("{0:00}:{1:00}:{2:00}",
                    newMissionDate.Subtract(System.DateTime.Now).Hours,
                    newMissionDate.Subtract(System.DateTime.Now).Minutes,
                    newMissionDate.Subtract(System.DateTime.Now).Seconds);

                missionTimerText.UpdateText("");
                timerText.text = timerString;

                if (missionTimerHolder.gameObject.activeSelf == false)
                {
                    missionTimerHolder.gameObject.SetActive(true);
                }

                if (missionAvailableText.gameObject.activeSelf)
                {
                    missionAvailableText.gameObject.SetActive(false);
                }
            }

            else if (DateTime.Now.DayOfYear != initialDay)
            {
                if (missionTimerHolder.gameObject.activeSelf)
                {
                    missionTimerHolder.gameObject.SetActive(false);
                }

                if (missionAvailableText.gameObject.activeSelf == false)
                {
                    missionAvailableText.gameObject.SetActive(true);
                }

                // Both buttons stay disabled while the Refresh animation plays and the new
                // missions load. They are enabled again after the replacement timer has started.
                backButton.interactable = false;
                closeButton.interactable = false;

                anim.SetTrigger("Refresh");

                yield return new WaitForSecondsRealtime(0.5f);

                CheckNewMissions();
                HardRefresh();

                yield return new WaitForSecondsRealtime(0.5f);

                // A new coroutine computes the next day's target. The loop then breaks, so this
                // instance ends and only the new handle stays stored.
                incrementTimerCoroutine = StartCoroutine(IncrementTimer());

                backButton.interactable = true;
                closeButton.interactable = true;

                break;
            }

            // Realtime waits keep the countdown independent of the time scale.
            yield return new WaitForSecondsRealtime(1);
        }
    }

	public IEnumerator CoinFlyEffect(Vector3 pos, int pointsToAdd)
	{
        Audio.PlayClip(The.resources.sounds.coinExplosion);

		// At most 15 particles fly, and fewer for small rewards. Each particle starts in a random
		// direction at speed 4 to 8. Its z component is made negative and tripled, and its y
		// component gets an added 0 to 14.
		for (int i = 0; i < Mathf.Min(15, pointsToAdd); i++)
		{
			CurrencyParticle cp = The.gameUI.CreateCurrencyParticle(pos, The.gameUI.SecondaryCurrencyImage.transform, CurrencyType.Secondary);
			cp.velocity = UnityEngine.Random.insideUnitSphere.normalized * UnityEngine.Random.Range(4, 9);
			cp.velocity.z = -Mathf.Abs(cp.velocity.z);
			cp.velocity.z *= 3;
			cp.velocity.y += UnityEngine.Random.Range(0, 15);
		}

		yield return new WaitForSecondsRealtime(1f);

		float t = 0;
		double oldScore = Var.totalScore;

		while (t < 1.0f)
		{
			// The gem text rises from totalGems minus pointsGained to totalGems over half a
			// second, since t grows by twice the frame time. RefreshCurrency then sets the exact
			// final value.
			t += Time.deltaTime * (1f / 0.5f);

			oldScore = System.Math.Round(Mathf.Lerp(Var.totalGems - pointsGained, Var.totalGems, t));
			The.gameUI.secondaryCurrencyText.text = Rennotra.Math.Math.GetNumberWithSuffix(oldScore, 2, false, Var.suffixSize);

			yield return null;
		}

		The.gameUI.RefreshCurrency();
	}

	public void BackButton()
    {
        The.gameUI.ClickFeedback();
        MenuScreen.Close(The.gameUI.missionScreen, false, true);
        MenuScreen.Open(The.gameUI.mainScreen, true);
        The.gameUI.StartCoroutine(The.gameUI.TempDisableInteractivity(0.25f));
    }

    public void CloseButton()
    {
        Close();

        // GameOverCoinsCollected and Gameplay both reset the game. Any other state only closes
        // this screen.
        switch (The.gameLogic.gameState)
        {
            case GameState.MainMenu:
                MenuScreen.Open(The.gameUI.mainScreen, true);
                The.gameUI.EnableInteractivity();
                break;

            case GameState.GameOver:
				The.gameUI.gameOverScreen.ShowGameOver(The.gameLogic.gameOverType, true);
                break;

			case GameState.GameOverCoinsCollected:
				The.gameUI.ResetGame();
				break;

            case GameState.Gameplay:
                The.gameUI.ResetGame();
                break;
        }
    }
}
