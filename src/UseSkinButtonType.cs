/// <summary>
/// Skin button modes in declaration order: Play 0, Buy 1, Social 2.
/// </summary>
public enum UseSkinButtonType
{
    Play,
    Buy,
    Social,
}
