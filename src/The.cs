/*
 * Holds static references to the game's main scene components, so any script can reach them
 * through the class name without searching the scene.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The class assigns none of these fields itself; each stays null until some component stores
/// itself there.
/// </summary>
public class The : MonoBehaviour
{
    public static Background background;
    public static World world;
    public static GuiControl gameUI;
    public static GameLogic gameLogic;
    public static GameCamera gameCamera;
    public static Tutorial tutorial;
    public static OfflineBonus offlineBonus;
    public static Challenges challanges;
    public static RacingControl racingControl;
    public static FinishLine finishline;
    public static Purchaser purchaser;
    public static OptionsMenu optionsMenu;
    public static MissionScreen missionScreen;
    public static RewardScreen luckyFindScreen;
    public static ShopMenu shopMenu;
    public static Sunlight sunlight;
    /// <summary>
    /// Filled by Sound.Awake, so reads made before that Awake runs see null.
    /// </summary>
    public static Sound sound;
    public static ResourceManager resources;
    public static PlayerControl player;
    public static BotBoat leaderBot;
    public static Boss boss;
}
