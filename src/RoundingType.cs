/// <summary>
/// How Rennotra.Math.Math.GetNumberWithSuffix rounds at the shown precision: Default 0 to the
/// nearest (halves away from zero), Down 1 towards minus infinity, Up 2 towards plus infinity.
/// </summary>
public enum RoundingType
{
    Default,
    Down,
    Up,
}
