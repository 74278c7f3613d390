/*
 * Runs the settings screen. On opening it loads the sound and vibration toggles, the remove-ads
 * controls and the sensitivity slider from stored values. The button handlers flip a setting, save
 * it and animate its toggle. Closing calls Var.SaveData, and both Back and BackButton hand control
 * to the main screen.
 */
using Rennotra;
using IosTapticFeedback;
using Localization;
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenu : MenuScreen
{
    public Button soundButton;
    public Button vibrationButton;
    public Animator soundToggleAnimator;
    public Animator vibrationToggleAnimator;
    public Button removeAdsButton;
    public GameObject removeAdsActive, removeAdsInactive;
    public Slider sensitivitySlider;
    public Text sensitivityText;

    public override void Awake()
    {
        base.Start();
        The.optionsMenu = this;

        // Open never turns the button back on, so on iPad the vibration toggle stays hidden for
        // this screen's whole lifetime.
        if (Device.IsIpad())
            vibrationButton.gameObject.SetActive(false);
    }

    public override void Open(bool useAnimation = true, bool setPreviousMenu = true)
    {
        base.Open(useAnimation, setPreviousMenu);
        // Remove-ads is only clickable while Var.adsEnabled is true. Once ads are off, the
        // inactive overlay covers the button instead.
        removeAdsButton.interactable = Var.adsEnabled;
        // Passing false jumps straight to the On or Off state, so opening shows the stored value
        // without playing a transition.
        ToggleAnimator(vibrationToggleAnimator, Vibration.isEnabled, false);
        ToggleAnimator(soundToggleAnimator, Audio.enabled, false);

        removeAdsInactive.SetActive(!Var.adsEnabled);
        The.gameUI.HideProgressBar();

        // A stored sensitivity of exactly zero counts as unset, and the slider falls back to 3300.
        // Any other value is shown as saved.
        if (Var.controlSensitivity == 0.0f)
            sensitivitySlider.value = 3300f;
        else
            sensitivitySlider.value = Var.controlSensitivity;
    }

    public void BackButton()
    {
        The.gameUI.ClickFeedback();
        Close();
        The.gameUI.mainScreen.Open();
    }

    public void SecretMenuButton()
    {
        SecretMenu.Click();
    }

    public void DebugMenuButton()
    {
        The.gameUI.SetupDebugMenu();
    }

    public override void Close(bool useAnimation = true)
    {
        base.Close(useAnimation);
        // SetSensitivity only writes Var.controlSensitivity, and this save on close is where this
        // class stores it.
        Var.SaveData();
    }

    public void SetSensitivity(float sensitivity)
    {
        Var.controlSensitivity = sensitivity;
    }

    public void VibrateButton()
    {
        // The flag is flipped and saved before ClickFeedback and Impact run, so both see the new
        // setting.
        Vibration.isEnabled = !Vibration.isEnabled;
        Prefs.SaveGameSettings();
        The.gameUI.ClickFeedback();
        Vibration.Impact(ImpactFeedback.Heavy);
        ToggleAnimator(vibrationToggleAnimator, Vibration.isEnabled, true);
    }

    public void SoundButton()
    {
        Audio.enabled = !Audio.enabled;
        Prefs.SaveGameSettings();
        The.gameUI.ClickFeedback();
        ToggleAnimator(soundToggleAnimator, Audio.enabled, true);
    }

    public void RestorePurchasesButton()
    {
        The.gameUI.ClickFeedback();
        The.purchaser.RestorePurchases();
    }

    public void RemoveAdsButton()
    {
        The.gameUI.ClickFeedback();
        The.purchaser.BuyRemoveAds();
    }

    public void PrivaryInfoButton()
    {
        The.gameUI.ClickFeedback();
        The.gameUI.ShowPrivacyInfo();
    }

    public override void Back()
    {
        base.Back();
        The.gameUI.mainScreen.Open();
    }

    /// <summary>
    /// Trigger mode fires the On or Off trigger so the change animates. Otherwise Play jumps
    /// directly to the state of that name, so the animator needs triggers and states with both
    /// names.
    /// </summary>
    void ToggleAnimator(Animator anim, bool isOn, bool trigger)
    {
        if (trigger)
        {
            if (isOn)
                anim.SetTrigger("On");
            else
                anim.SetTrigger("Off");
        }
        else
        {
            if (isOn)
                anim.Play("On");
            else
                anim.Play("Off");
        }
    }
}
