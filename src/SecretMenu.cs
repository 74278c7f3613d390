/*
 * A hidden debug panel appears once a button has been clicked enough times. It shows build details
 * from VersionInfo and the FPS results of the last measured run. StartFpsCount and StopFpsCount
 * bracket that run, and Update counts frames between them. The run figures and the on/off state of
 * the FPS counter are static, so they carry over to later instances.
 */
using UnityEngine;
using UnityEngine.UI;

public class SecretMenu : MonoBehaviour
{
    public Text versionText;
    private int clickCount = 0;
    /// <summary>
    /// `clickCount` is never reset, so from the tenth click on, every click reopens the panel and
    /// refreshes its text.
    /// </summary>
    private int clicksNeeded = 10;
    public GameObject secretMenu;
    public VersionInfo versionInfo;

    public static int settingsVersion = 1;


    public Text fpsCount;
    public GameObject fpsObject;
    private float deltaTime = 0.0f;
    private float criticalFpsTreshold = 30f;
    private static float lastRunFps = 0;
    private static int criticalFPSCount = 0;

    private static float frameCount = 0;
    private static float time = 0;
    private static bool inRun = false;

    /// <summary>
    /// Static so the next instance's Awake restores the same counter visibility.
    /// </summary>
    private static bool fpsCounterEnabled = false;


    public static SecretMenu instance;
    public void Awake()
    {
        instance = this;

        if (fpsObject != null)
            fpsObject.SetActive(fpsCounterEnabled);
    }

    public static void Click()
    {
        if (instance)
            instance.SecretButtonClick();
    }
    public void SecretButtonClick()
    {
        clickCount++;
        if (clickCount < clicksNeeded)
        {
            return;
        }

        secretMenu.SetActive(true);
        versionText.text = "Version:\nDate: " +
            versionInfo.buildDate + " " + versionInfo.buildTime +
            "\nBuild device:" + versionInfo.buildDevice +
            "\nBuild number:" + versionInfo.buildCount + 
            "\nSettings version: " + settingsVersion + 
            "\nLast run fps: " + lastRunFps.ToString("F2") +
            "\nLast run critical fps: " + criticalFPSCount;
    }

    public void ToggleFpsCounter()
    {
        fpsCounterEnabled = !fpsCounterEnabled;
        fpsObject.SetActive(fpsCounterEnabled);
    }

    public static void StartFpsCount()
    {
        inRun = true;
        lastRunFps = 0;
        criticalFPSCount = 0;
        frameCount = 0;
        time = 0;
    }

    public static void StopFpsCount()
    {
        inRun = false;

        // Average FPS over the run, for example 600 frames in 10 s gives 60.
        lastRunFps = frameCount / time;       
    }

    void Update()
    {
        // Exponential moving average with weight 0.1. From 0.016 s, a 0.05 s frame moves it to
        // 0.0194 s, about 51.5 fps.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
        float fps = 1.0f / deltaTime;

        if (inRun)
        {
            frameCount++;
            // Run time uses scaled deltaTime, while the smoothed fps above uses unscaled time.
            time += Time.deltaTime;

            // Counts frames whose smoothed fps is below 30.
            if (fps < criticalFpsTreshold)
                criticalFPSCount++;
        }

        if (fpsCount && fpsObject && fpsObject.activeSelf)
        {
            fpsCount.text = fps.ToString("F1");
        }
    }
}
