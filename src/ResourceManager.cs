  /*
   * Central inspector-filled asset registry that registers itself as The.resources in Awake.
   * Prefabs, sounds, effects, sprites and shaders are grouped into serializable nested classes.
   * Other scripts read them from there, for example The.resources.prefabs.bot in RacingControl and
   * the ramp prefabs in RampSpawner. OnValidate names each boat power entry after its type while
   * editing.
   */
  using System;
using UnityEngine;

public class ResourceManager : MonoBehaviour
{
  
  /// <summary>
  /// Spawn scripts read these through The.resources.prefabs. A field left empty makes the matching
  /// Instantiate call fail.
  /// </summary>
  [Serializable]
  public class Prefabs
  {
    [Header("Pawns")]
    public PlayerControl player;

    public BotBoat bot;
    public Boss boss;

    [Header("Ramps")]
    public JumpRamp smallRamp;

    public JumpRamp bigRamp;

    [Header("Obstacles")]
    public Obstacle barrel;   
    public Obstacle bigBouy;
    public Obstacle pole;
    public Obstacle net;
    public Obstacle smallTriangleBouy;
    public Obstacle smallRoundBouy;

    [Header("Items")]
    public CurrencyItem coin;
    public CurrencyItem gem;
    public MysteryBox mysteryBox;

    [Header("Pawn reward objects")]
    public RewardObject crownPawnReward;
    public RewardObject tokenPawnReward;

	}

  /// <summary>
  /// Sounds are either a single AudioClip or an AudioGroup of variants.
  /// </summary>
  [Serializable]
  public class Sounds
  {
    [Header("Physics")]
    public AudioGroup touchWater;
    public AudioGroup impactPawn;
    public AudioGroup impactOtherPawn;
    public AudioGroup crashing;
    public AudioGroup obstacleDestruction;
    public AudioGroup drowning;
    public AudioGroup flipping;

    public AudioClip perfectSound;
    public AudioClip waterSound;
    public AudioClip midAir;
    public AudioClip upgrade;
    public AudioClip takeOff;
    public AudioClip jumpRamp;

    public AudioGroup boostStart;

    public AudioClip getCrown;
    public AudioClip loseCrown;

    [Header("Collectibles")]
    public AudioClip coinCollect;
    public AudioClip gemCollect;
    public AudioClip fuelCollect;
    public AudioClip luckyFindCollect;

    [Header("UI")]
    public AudioClip challengeCompletedPopup;
    public AudioClip confettiBurst;
    public AudioClip coinExplosion;

    public AudioClip click;
    public AudioClip popup;
    public AudioClip coinCount;
    public AudioClip socialUnlock;

    public AudioClip shopInfoPopup;
    public AudioClip shopClick;
    public AudioClip shopNotEnoughCurrency;
    public AudioClip shopBuySkin;

    public AudioClip burnGasCan;
    public AudioClip refillGasCan;

	public AudioClip duelTokenWin;
	public AudioClip duelScreenPopup;

	[Header("Ambient")]
    public AudioClip ambientNormal;

    public AudioClip ambientBoss;
  }

  /// <summary>
  /// Visual effect prefabs, with impact smoke in three sizes.
  /// </summary>
  [Serializable]
  public class Effects
  {
    public FrontWaveEffect frontWave;

    public GameEffect waterSplashSmall;
    public GameEffect waterSplashBig;
    public GameEffect waterSplashPerfect;

    public GameEffect unsinkWater;
    public GameEffect explosion;
    public GameEffect obstacleExplosion;

    [Header("Collision impact")]
    public GameEffect impactSmokeSmall;

    public GameEffect impactSmokeMid;
    public GameEffect impactSmokeLarge;
  }

  /// <summary>
  /// Pairs a boat power type with its icon. Name is hidden and set by OnValidate, so each array
  /// element in the inspector is labelled with its power type.
  /// </summary>
  [Serializable]
  public class BoatPowerDetails
  {
    [HideInInspector]
    public string Name;
    public BoatPower.Type powerType;
    public Sprite icon;
  }

  /// <summary>
  /// Button sprites come as normal and pressed pairs. Card backgrounds and outlines come in the
  /// same four colours, blue, grey, violet and yellow.
  /// </summary>
  [Serializable]
  public class Sprites
  {
    [Header("Icons")]
    public Sprite facebookIcon;

    public Sprite facebookButtonIcon;
    public Sprite instagramIcon;
    public Sprite instagramButtonIcon;

    public Sprite twitterIcon;
    public Sprite twitterButtonIcon;
    public Sprite rateIcon;
    public Sprite rateButtonIcon;

    public Sprite gemIcon;
    public Sprite gemInactiveIcon;

    public Sprite coinIcon;
    public Sprite coinInactiveIcon;

    public Sprite buttonGreen; public Sprite buttonGreenPressed;
    public Sprite buttonBlue; public Sprite buttonBluePressed;

    [Header("Card Backgrounds")]
    public Sprite cardBgBlue;
    public Sprite cardBgGrey;
    public Sprite cardBgViolet;
    public Sprite cardBgYellow;

		[Header("Card Outlines")]
    public Sprite cardOutlineBlue;
    public Sprite cardOutlineGrey;
    public Sprite cardOutlineViolet;
    public Sprite cardOutlineYellow;

    [Header("Small Card Outlines")]
    public Sprite smallCardOutlineBlue;
    public Sprite smallCardOutlineGrey;
    public Sprite smallCardOutlineViolet;
    public Sprite smallCardOutlineYellow;
  }

  [Serializable]
  public class Shaders
  {
    public Shader standardOpaque;
    public Shader standardTransparent;
  }

  public Prefabs prefabs;
  public Sounds sounds;
  public Effects effects;
  public Sprites sprites;
  public Shaders shaders;

  /// <summary>
  /// One entry per boat power type, mapping each type to its icon.
  /// </summary>
  public BoatPowerDetails[] powers;

  void Awake()
  {
    // RampSpawner reads The.resources in its own Awake, so this Awake has to run first or the
    // lookup finds nothing.
    The.resources = this;
  }

  void OnValidate()
  {
    // Runs only when edited outside play mode. It rewrites every entry's Name from its powerType.
    if (!Application.isPlaying)
    {
      foreach (BoatPowerDetails powerItem in powers)
      {
        powerItem.Name = powerItem.powerType.ToString();
      }
    }
  }
}
