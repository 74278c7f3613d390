/// <summary>
/// Where the game is: NotStarted 0 (the default), MainMenu, Gameplay, Racing, GameOver, then
/// GameOverCoinsCollected once the run's coins are taken.
/// </summary>
public enum GameState
{
    NotStarted,
    MainMenu,
    Gameplay,
    Racing,
    GameOver,
    GameOverCoinsCollected,
}
