/*
 * Gathers the game's audio clips, set in the Inspector, on one component and publishes it as
 * The.sound on Awake so other scripts can play them. Array fields hold several clips for one kind
 * of sound.
 */
using UnityEngine;

public class Sound : MonoBehaviour
{
    public AudioClip[] drownSounds;
    public AudioClip[] flips;
    public AudioClip perfectSound;
    public AudioClip waterSound;
    public AudioClip midAir;
    public AudioClip[] upgradeSounds;
    public AudioClip takeOff;
    public AudioClip jumpRamp;
    public AudioClip[] boostStartSounds;
    public AudioClip getCrown;
    public AudioClip loseCrown;

    [Header("Physics")]
    public AudioClip[] touchWaterSounds;
    public AudioClip[] impactSounds;
    public AudioClip[] impactOtherSounds;
    public AudioClip[] crashSounds;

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

    void Awake()
    {
        // The last Sound to wake overwrites this reference, and scripts reading it in their own
        // Awake may find null, since Awake order between objects is not fixed.
        The.sound = this;
    }
}
