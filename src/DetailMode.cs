/// <summary>
/// Level of detail of a boat or item model: High 0, Low 1.
/// </summary>
public enum DetailMode
{
    High,
    Low,
}
