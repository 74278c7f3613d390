/// <summary>
/// Rewarded ad kinds, numbered in declaration order from zero, so Revive is 0.
/// </summary>
public enum AdType
{
    Revive,
    DoublePoints,
    RewardDouble,
    OfflineDouble,
    FreeUpgrade,
    TryBoat,
    GemsForAd,
};
