/// <summary>
/// Rom state.
/// </summary>
public enum ROMState
{
    /// <summary>
    /// These are the game's lifecycle states.
    /// </summary>
    GAME_START,
    LEVEL_ENDED,
    GAME_OVER
}
