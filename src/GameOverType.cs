/// <summary>
/// How a run ended: None 0, Crash 1, LoseRace 2, WinRace 3.
/// </summary>
public enum GameOverType
{
    None,
    Crash,
    LoseRace,
    WinRace,
}
