/*
 * Holds the sprites, buttons and off colour for the sound and vibration toggles. Every handler is
 * empty, so calling them does nothing.
 */
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;

public class SettingsUI : MonoBehaviour
{
  public Sprite VibrationOn, VibrationOff, SoundOn, SoundOff;
  public Button SoundButton, VibrationButton;
  public Color BtnOffColor;

  public void ToggleSound()
  {
  }

  public void ToggleVibration()
  {
  }

  public void ShowSettings()
  {
  }

  public void HideSettings()
  {
  }

  public void RefreshSettings()
  {
  }
}
