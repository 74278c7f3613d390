/*
 * Haptic feedback for taps, hits and results. It vibrates only while isEnabled is set (the options
 * menu toggles it and Rennotra.Prefs saves it). Android has one kind of vibration, so every impact
 * strength and notification gives the same Handheld.Vibrate.
 */
using UnityEngine;
using IosTapticFeedback;

public static class Vibration
{
    public static bool isEnabled = true;

    public static void Impact(ImpactFeedback feedback)
    {
        if (isEnabled)
        {
            Handheld.Vibrate();
        }
    }

    public static void Notification(NotificationFeedback feedback)
    {
        if (isEnabled)
        {
            Handheld.Vibrate();
        }
    }
}
