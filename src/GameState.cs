/// <summary>
/// Null comes first, so a GameState that is never set holds Null.
/// </summary>
public enum GameState {
    Null,
    Menu,
    Game,
    Tutorial,
    Pause,
    LevelAnimation
}
