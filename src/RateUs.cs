/*
 * Shows a star-rating prompt. Tapping a star fills it and every star before it, then swaps the
 * bottom panel to the post-rate controls. Opening resets the stars, hides the cancel button until
 * it fades in after three seconds, and logs a visit. OpenStore passes high ratings on, logs the
 * rating and closes through CloseMenu, which logs a failure only when no rating was submitted.
 */
using Rennotra;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class RateUs : MenuScreen
{
    [System.Serializable]
    public class Star
    {
        public Image icon;
        public Animator animator;
    }

    public Sprite fullStar;

    public Sprite emptyStar;

    public Star[] stars;

    int rating;

    public GameObject preRateBottom, postRateBottom;
    public CanvasGroup cancelButton;

    bool rated = false;

    public void StarClick(int id)
    {
        // id is zero-based, so clicking the third star (id 2) gives a rating of 3.
        rating = id + 1;
        for (int i = 0; i < stars.Length; i++)
        {
            if (i > id)
            {
                stars[i].icon.sprite = emptyStar;
                stars[i].animator.SetBool("Active", false);
            }
            else
            {
                stars[i].icon.sprite = fullStar;
                stars[i].animator.SetBool("Active", true);
                // The normalized start time staggers the shine: star 0 starts at 1.0, star 1 at
                // 0.8 and star 2 at 0.6. The divisor is fixed at 5 whatever the array length.
                stars[i].animator.Play("Shine", 0, 1f - ((float)i / 5f));
            }
        }
        preRateBottom.SetActive(false);
        postRateBottom.SetActive(true);
    }

    public override void Open(bool useAnimation = true, bool setPreviousMenu = true)
    {
        base.Open(useAnimation, setPreviousMenu);
        foreach (Star star in stars)
            star.icon.sprite = emptyStar;

        preRateBottom.SetActive(true);
        postRateBottom.SetActive(false);
        rated = false;
        cancelButton.gameObject.SetActive(false);
        // Estimated time keeps the delay and fade running on unscaled time, even while the time
        // scale is paused.
        LeanTween.delayedCall(3f, () =>
        {
            cancelButton.alpha = 0f;
            LeanTween.value(gameObject, val =>
            {
                cancelButton.alpha = val;
            }, 0f, 1f, 0.5f).setEaseOutQuad().setUseEstimatedTime(true);
            cancelButton.gameObject.SetActive(true);
        }).setUseEstimatedTime(true);
        Analytics.CustomEvent("rate_visit");
    }

    public void CloseMenu()
    {
        if (!rated)
        {
            Analytics.CustomEvent("rate_fail");
        }
        The.gameUI.ClickFeedback();
        Close(true);
        The.gameUI.mainScreen.Open();
    }

    public void OpenStore()
    {
        // Only ratings of 4 or 5 reach RateButton; every rating is still logged below.
        if (rating > 3)
        {
            The.gameUI.RateButton();
        }
        Analytics.CustomEvent("rate_complete", new Dictionary<string, object>
        {
            {"stars", rating }
        });
        // Set before CloseMenu so a submitted rating does not also send rate_fail.
        rated = true;
        CloseMenu();
    }
}
