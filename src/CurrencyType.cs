/// <summary>
/// Three currencies, numbered by default: Primary 0, Secondary 1, GasCan 2.
/// </summary>
public enum CurrencyType
{
    Primary,
    Secondary,
    GasCan
}
