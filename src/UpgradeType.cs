/// <summary>
/// What an upgrade button raises: FuelCapacity 0, FlipBoost 1 (both Var.boostLevel), Earnings 2
/// (Var.earningLevel), OfflineEarnings 3 (Var.offlinePointLevel).
/// </summary>
public enum UpgradeType
{
    FuelCapacity,
    FlipBoost,
    Earnings,
    OfflineEarnings,
}
