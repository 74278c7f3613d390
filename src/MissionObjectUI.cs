/*
 * Draws one mission row: description, progress text, reward and two fill bars. SetNewMission or
 * LoadMission sets the challenge, goal, reward and current progress, and Setup draws the row from
 * challangeOldValue. If animate is set, BarAnim moves the upper bar from the old progress to the
 * current one. When the goal is first reached at the end of that animation, the reward gems are
 * added and, two seconds later, the row turns complete, an analytics event is sent and all rows
 * are checked for completion.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class MissionObjectUI : MonoBehaviour
{

    // Refs

    #region Public Fields

    public Text missionDescription;
    public Text missionDescriptionComplete;
    public Text completionPercent;
    public Text rewardText;
    public Image gemIcon;

    public ChallengeType challenge;
    [HideInInspector]
    public double challangeCompleteValue;
    [HideInInspector]
    public double challangeCurrentValue;
    /// <summary>
    /// Baseline progress the bars start from; in this class it is assigned only by LoadMission on a
    /// first load.
    /// </summary>
    [HideInInspector]
    public double challangeOldValue;
    /// <summary>
    /// Set once the goal is reached, so the reward is paid once; CheckAllComplete reads it across
    /// all rows.
    /// </summary>
    [HideInInspector]
    public bool complete;

    public RectTransform distanceFillArea;
    public Image distanceSlider;
    public Image maximumSlider;

    [Header("graphics")]
    public Image frame;
    public Sprite completeFrameSprite;
    public Sprite inProgressFrameSprite;
    public Image endButton;
    public Sprite completeEndBtnSprite;
    public Sprite inProgressEndBtnSprite;
    public GameObject fillBar;
    public Sprite inProgressBarSprite;
    public GameObject inProgressObjects;
    public GameObject completedObjects;

    #endregion

    #region Private Fields

    [HideInInspector]
    public int reward;
    /// <summary>
    /// Row index passed in by Setup and sent with the analytics event.
    /// </summary>
    private int missionNumber;

    #endregion

    /// <summary>
    /// Animates the challange completion.
    /// </summary>
    public void Setup(int id, bool animate = true)
    {
        //set the old value as a percentage

        float p = (float)(challangeOldValue / challangeCompleteValue);
        SetDistanceSlider(p, distanceSlider);
        missionNumber = id;

        //set the texts
        completionPercent.text = challangeOldValue.ToString("F0") + "/" + challangeCompleteValue.ToString("F0");
        rewardText.text = reward.ToString();

        // Progress is capped at the goal, e.g. 140 against a goal of 100 becomes 100.
        challangeCurrentValue = System.Math.Min(challangeCompleteValue, Challenges.GetProgress(challenge));

        SetDistanceSlider(0, maximumSlider);

        //when setting up, check if the challenge is already complete, and set the values appropriately
        if (challangeOldValue >= challangeCompleteValue)
        {
            complete = true;
        }

        if (animate)
        {
            AnimateBar();
        }

        SetCompletionState();

        missionDescription.text = Challenges.GetDescription(challenge, challangeCompleteValue);
        missionDescriptionComplete.text = missionDescription.text;

    }

    public void AnimateBar()
    {
        //update the texts
        completionPercent.text = challangeCurrentValue.ToString("F0") + "/" + challangeCompleteValue.ToString("F0");

        //calculate the percentages the bar has to travel
        float oldVal = (float)(challangeOldValue / challangeCompleteValue);
        float newVal = Mathf.Clamp01((float)(challangeCurrentValue / challangeCompleteValue));

        //start the animation
        StartCoroutine(BarAnim(oldVal, newVal));
    }

    /// <summary>
    /// Both bars start at the old fraction. After animTime real seconds the upper bar is lerped
    /// along the mission screen's curve over animTime of scaled time.
    /// </summary>
    private IEnumerator BarAnim(float oldVal, float newVal)
    {
        SetDistanceSlider(oldVal, distanceSlider);
        SetDistanceSlider(oldVal, maximumSlider);

        yield return new WaitForSecondsRealtime(The.missionScreen.animTime);
        //play sound
        if (oldVal != newVal)
        {
            Audio.PlayClip(The.resources.sounds.getCrown, 1, false);
        }

        float t = 0;

        while (t < 1)
        {
            //animate between both values over the course of the mission time
            float val = Mathf.Lerp(oldVal, newVal, The.missionScreen.curve.Evaluate(t));

            SetDistanceSlider(val, maximumSlider);

            //increment normalized time
            t += Time.deltaTime / The.missionScreen.animTime;

            yield return null;
        }

        //check if the mission is complete
        //complete
        if (challangeCurrentValue >= challangeCompleteValue && !complete)
        {
            complete = true;
            Var.totalGems += reward;
            The.missionScreen.pointsGained += reward;
            StartCoroutine(The.missionScreen.CoinFlyEffect(gemIcon.transform.position, reward));
            //send analytics
            yield return new WaitForSeconds(2);
            SetCompletionState();

            Analytics.CustomEvent("mission_completed", new Dictionary<string, object>
            {
                { "Set number", Var.missionsSeen },
                { "Mission number", missionNumber.ToString() },
                { "Mission objective", challenge.ToString() },
            });

            // The all-complete check is skipped while the game has not started.
            if (The.gameLogic.gameState != GameState.NotStarted)
            {
                CheckAllComplete();
            }
        }
    }

    private void SetDistanceSlider(float value, Image sliderImage)
    {
        sliderImage.fillAmount = value;
    }

    /// <summary>
    /// Swaps the frame and end sprites, sets the end button's alpha to 0.25 when complete or 0.5 in
    /// progress, and shows only the matching set of objects.
    /// </summary>
    private void SetCompletionState()
    {

        if (complete)
        {
            frame.sprite = completeFrameSprite;
            endButton.sprite = completeEndBtnSprite;
            endButton.color = new Color(1, 1, 1, 0.25f);
        }
        else
        {
            frame.sprite = inProgressFrameSprite;
            endButton.sprite = inProgressEndBtnSprite;
            endButton.color = new Color(1, 1, 1, 0.5f);
        }


        completedObjects.SetActive(complete);
        inProgressObjects.SetActive(!complete);

        fillBar.SetActive(!complete);
    }

    /// <summary>
    /// Stops at the first incomplete row; the effect starts only if it is not already active, so it
    /// plays once.
    /// </summary>
    private void CheckAllComplete()
    {
        bool allComplete = true;
        foreach (MissionObjectUI mission in The.missionScreen.missions)
        {
            if (!mission.complete)
            {
                allComplete = false;
                break;
            }
        }

        if (allComplete && !The.missionScreen.allCompleteEffect.activeSelf)
        {
            The.missionScreen.allCompleteEffect.SetActive(true);
            The.gameCamera.FinishlineEffects();
        }
    }

    public void SetNewMission(MissionData mission)
    {
        challenge = mission.misionType;

        challangeCompleteValue = mission.challangeCompleteValue;

        // Coin goals scale with the earnings multiplier, floored at 1 and then rounded: a base of
        // 500 with a multiplier of 2.5 becomes 1250, and with 0.8 it stays 500.
        if (challenge == ChallengeType.CoinsFromFlips || challenge == ChallengeType.CoinsOnTrack || challenge == ChallengeType.CoinsTotal)
        {
            challangeCompleteValue = System.Math.Round(Mathf.Max(1, Var.GetEarningsMultiplier(Var.earningLevel)) * challangeCompleteValue);
        }

        challangeCurrentValue = 0;
        reward = mission.reward;
        complete = false;
    }

    /// <summary>
    /// Current progress is capped at the saved goal. On a first load with no baseline yet, the
    /// baseline becomes the current progress, so the bar does not animate gains made before this
    /// load.
    /// </summary>
    public void LoadMission(MissionSaveData mission, bool firstTIme = false)
    {
        challenge = mission.challenge;
        challangeCompleteValue = mission.challangeCompleteValue;
        challangeCurrentValue = System.Math.Min(mission.challangeCompleteValue, Challenges.GetProgress(challenge));

        if (firstTIme && challangeOldValue == 0)
        {
            challangeOldValue = challangeCurrentValue;
        }
        complete = mission.complete;
        reward = mission.reward;
    }

}
