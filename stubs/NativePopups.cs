// Stand-in for the native popups plugin (global namespace): a popup is written to the log.
using UnityEngine;

public static class NativePopups
{
    public static void ShowMessagePopup(string title, string message) => Debug.Log("Popup: " + title + " - " + message);
}
