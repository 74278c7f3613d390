/// <summary>
/// Colour theme of a store card: Blue 0, Gold 1, Purple 2.
/// </summary>
public enum CardColorType
{
    Blue,
    Gold,
    Purple,
}
