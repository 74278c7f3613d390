/*
 * Initializes Fabric, GameAnalytics and the Facebook SDK once per app run, guarded by
 * Var.analyticsInit. It then signals an app activation either immediately or after the Facebook
 * init callback succeeds.
 */
using Facebook.Unity;
using UnityEngine;

using GameAnalyticsSDK;
using Fabric.Runtime;

public class AnalyticsInit : MonoBehaviour
{
    void Awake()
    {
        if (Var.analyticsInit) {
            // Clearing the flag first means that when this object appears again in a later scene,
            // it skips all initialization.
            Var.analyticsInit = false;
            Fabric.Runtime.Fabric.Initialize ();
            GameAnalytics.Initialize ();
            if (!FB.IsInitialized) {
                // Initialize the Facebook SDK
                FB.Init (InitCallback, null);
            } else {
                // Already initialized, signal an app activation App Event
                FB.ActivateApp ();
            }
        }
    }
    
    private void InitCallback () {

        if (FB.IsInitialized) {
            // Signal an app activation App Event
            FB.ActivateApp ();
        } else {
            Debug.Log ("Failed to Initialize the Facebook SDK");
        }
    }
}
